using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace C1.WPF
{
	/// <summary>
	/// Represents a selectable item in a <see cref="C1.WPF.C1TabControl" />.
	/// </summary>
	/// <remarks>
	/// The <see cref="C1.WPF.C1TabItemPresenter" /> can be used to provide richly styled
	/// items for a <see cref="C1.WPF.C1TabControl" />.  Using a C1TabItemPresenter, you can style a tab with a hover state,
	/// a selection state, an alternative border shape, a variable <see cref="C1.WPF.C1TabItemPresenter.TabShape" /> and tab-edge (for example, can be applied to simulate the illusion of depth on a <see cref="C1.WPF.C1TabItemShape.Ribbon" /> tab), and many other effects.
	/// </remarks>
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
	[TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
	[TemplateVisualState(Name = "LeftTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "TopTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "RightTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "BottomTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	public class C1TabItemPresenter : ContentControl
	{
		#region Dependency Properties

		#region IsSelected

		/// <summary>
		/// Identifies the IsSelected dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(C1TabItemPresenter),
			new PropertyMetadata(new PropertyChangedCallback(OnIsSelectedPropertyChanged)));

		/// <summary>
		/// Gets or sets the IsSelected property. This dependency property 
		/// indicates whether the <see cref="C1.WPF.C1TabItemPresenter" /> is selected or not.
		/// </summary>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tabItem = d as C1TabItemPresenter;
			tabItem.ChangeVisualStateSelection(true);
		}
		#endregion // IsSelected

		#region TabShape

		/// <summary>
		/// Identifies the TabShape dependency property.
		/// </summary>
		public static readonly DependencyProperty TabShapeProperty =
				DependencyProperty.Register("TabShape", typeof(C1TabItemShape), typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets the TabShape property. This dependency property 
		/// indicates the shape of the <see cref="C1.WPF.C1TabItemPresenter" />.
		/// </summary>
		public C1TabItemShape TabShape
		{
			get { return (C1TabItemShape)GetValue(TabShapeProperty); }
			set { SetValue(TabShapeProperty, value); }
		}
		#endregion // TabShape

		#region CornerRadius

		/// <summary>
		/// Identifies the CornerRadius dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius", typeof(double), typeof(C1TabItemPresenter),
			new PropertyMetadata(15.0));

		/// <summary>
		/// Gets or sets the CornerRadius property.
		/// </summary>
		public double CornerRadius
		{
			get { return (double)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}
		#endregion CornerRadius

		#region TabStripPlacement

		/// <summary>
		/// Identifies the TabStripPlacement dependency property.
		/// </summary>
		public static readonly DependencyProperty TabStripPlacementProperty =
			DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(C1TabItemPresenter),
			new PropertyMetadata(new PropertyChangedCallback(OnTabStripPlacementPropertyChanged)));

		/// <summary>
		/// Gets or sets the TabStripPlacement property. This dependency property 
		/// indicates the tab strip placement of the <see cref="C1.WPF.C1TabItemPresenter" />.
		/// </summary>
		public Dock TabStripPlacement
		{
			get { return (Dock)GetValue(TabStripPlacementProperty); }
			set { SetValue(TabStripPlacementProperty, value); }
		}

		private static void OnTabStripPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tabItem = d as C1TabItemPresenter;
			tabItem.ChangeVisualStateTabStripPlacement(true);
		}
		#endregion // TabStripPlacement

		#region ShowSelectedCues

		/// <summary>
		/// Identifies the ShowSelectedCues dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowSelectedCuesProperty =
				DependencyProperty.Register("ShowSelectedCues", typeof(bool), typeof(C1TabItemPresenter),
				new PropertyMetadata(true, new PropertyChangedCallback(OnShowSelectedCuesPropertyChanged)));

		/// <summary>
		/// Gets or sets the ShowSelectedCues property. This dependency property 
		/// indicates whether to display the selected state of the <see cref="C1.WPF.C1TabItemPresenter" /> or not.
		/// </summary>
		public bool ShowSelectedCues
		{
			get { return (bool)GetValue(ShowSelectedCuesProperty); }
			set { SetValue(ShowSelectedCuesProperty, value); }
		}

		private static void OnShowSelectedCuesPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			var tabItem = d as C1TabItemPresenter;
			tabItem.ChangeVisualStateSelection(true);
		}
		#endregion // ShowSelectedCues

		#region IsMouseOverChanged/IsMouseOverPropertyChanged

		/// <summary>
		/// Occurs when the property IsMouseOver has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var me = d as C1TabItemPresenter;
			if (me.IsMouseOverChanged != null && me._throwIsMouseOverChanged)
				me.IsMouseOverChanged(me, new PropertyChangedEventArgs<bool>
										{
											OldValue = (bool)e.OldValue,
											NewValue = (bool)e.NewValue
										});
			me.ChangeVisualStateCommon(true);
		}
		#endregion // IsMouseOverChanged/IsMouseOverPropertyChanged

		#region ForceMouseOver
		internal static readonly DependencyProperty ForceMouseOverProperty =
				DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1TabItemPresenter),
				new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));

		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}

		private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var tabItem = d as C1TabItemPresenter;
			tabItem.ChangeVisualStateCommon(true);
		}
		#endregion // ForceMouseOver

		#region MouseOverBrush

		/// <summary>
		/// Identifies the MouseOverBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
				DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets MouseOverBrush property.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}
		#endregion MouseOverBrush

		#region PressedBrush

		/// <summary>
		/// Identifies the PressedBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty =
				DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets PressedBrush property.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}
		#endregion PressedBrush

		#region SelectedBackground

		/// <summary>
		/// Identifies the SelectedBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty =
				DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1TabItemPresenter),
				null);

		/// <summary>
		/// Gets or sets SelectedBackground property.
		/// </summary>
		public Brush SelectedBackground
		{
			get { return (Brush)GetValue(SelectedBackgroundProperty); }
			set { SetValue(SelectedBackgroundProperty, value); }
		}
		#endregion SelectedBackground

		#endregion // DependencyProperties

		private bool _throwIsMouseOverChanged = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1.WPF.C1TabItemPresenter" /> class.
		/// </summary>
		public C1TabItemPresenter()
		{
			DefaultStyleKey = typeof(C1TabItemPresenter);
			this.Loaded += (s, a) =>
			{
				ChangeVisualStateSelection(false);
				ChangeVisualStateTabStripPlacement(false);
				ChangeVisualStateCommon(false);
			};
			IsEnabledChanged += (s, a) => { ChangeVisualStateCommon(true); };
		}

		internal bool _isLoaded;

		/// <summary>
		/// Applies the template to the <see cref="C1.WPF.C1TabItemPresenter" />.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string templateProblems = string.Empty;
			base.OnApplyTemplate();

			_isLoaded = true;

			if (!string.IsNullOrEmpty(templateProblems))
			{
				_isLoaded = false;
				if (!DesignerProperties.GetIsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
						"Template cannot be applied to C1TabItemPresenter.\nDetails: {0}", templateProblems));
			}
			else
			{
				ChangeVisualStateSelection(false);
				ChangeVisualStateTabStripPlacement(false);
				ChangeVisualStateCommon(false);
			}
		}

		/// <summary>
		/// Changes the visual state of the selection of the <see cref="C1.WPF.C1TabItemPresenter" />.
		/// </summary>
		/// <param name="useTransitions">If true, use transitions when going to that visual state.</param>
		protected void ChangeVisualStateSelection(bool useTransitions)
		{
			VisualStateHelper.GoToState(this, "Unselected", useTransitions);
			if (IsSelected && ShowSelectedCues)
				VisualStateHelper.GoToState(this, "Selected", useTransitions);
		}

		/// <summary>
		/// Changes the visual state of the tab strip placement of the <see cref="C1.WPF.C1TabItemPresenter" />.
		/// </summary>
		/// <param name="useTransitions">If true, use transitions when going to that visual state.</param>
		protected void ChangeVisualStateTabStripPlacement(bool useTransitions)
		{
			if (TabStripPlacement == Dock.Right)
				VisualStateHelper.GoToState(this, "RightTabStripPlacement", useTransitions);
			if (TabStripPlacement == Dock.Bottom)
				VisualStateHelper.GoToState(this, "BottomTabStripPlacement", useTransitions);
			if (TabStripPlacement == Dock.Left)
				VisualStateHelper.GoToState(this, "LeftTabStripPlacement", useTransitions);
			if (TabStripPlacement == Dock.Top)
				VisualStateHelper.GoToState(this, "TopTabStripPlacement", useTransitions);
		}

		/// <summary>
		/// Changes the common visual state of the <see cref="C1.WPF.C1TabItemPresenter" />.
		/// </summary>
		/// <param name="useTransitions">If true, use transitions when going to that visual state.</param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			if (!IsEnabled)
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);
			if (IsEnabled && (IsMouseOver || ForceMouseOver))
				VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
			if (IsEnabled && !IsMouseOver && !ForceMouseOver)
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
		}

        /// <summary>
        /// See <see cref="FrameworkElement.OnPropertyChanged"/>.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // OnIsMouseOverPropertyChanged MUST BE called manually
            // since this is internally generated event
            if (e.Property == IsMouseOverProperty)
                OnIsMouseOverPropertyChanged(this, e);
        }
	}
}
