using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Globalization;
#if !SILVERLIGHT
#endif

namespace C1.WPF
{
	/// <summary>
	/// Represents a standard Item control of a <see cref="C1TabControl"/>.
	/// </summary>
	[TemplatePart(Name = CloseButtonElementName, Type = typeof(Button))]

	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
	[TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
	[TemplateVisualState(Name = "TopTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "RightTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "BottomTabStripPlacement", GroupName = "TabStripPlacementStates")]
	[TemplateVisualState(Name = "LeftTabStripPlacement", GroupName = "TabStripPlacementStates")]
	public class C1TabItem : ContentControl
	{
		#region Overrides

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			if (TabControlParent != null && IsSelected)
				TabControlParent.SelectedContent = Content;
		}

		/// <summary>
		/// Builds the visual tree for the <see cref="C1TabItem"/> when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errors = string.Empty;
			base.OnApplyTemplate();
			_isLoaded = true;
			_elementCloseButton = GetTemplateChild<Button>(CloseButtonElementName, false, ref errors);
			if (!string.IsNullOrEmpty(errors))
			{
				_isLoaded = false;
				if (!DesignerProperties.GetIsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1TabItem.\nDetails: {0}", errors));
			}
			else
			{
				ChangeVisualStateCommon(false);
				OnAfterApplyTemplate();
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == UIElement.IsMouseOverProperty)
				OnIsMouseOverPropertyChanged(this, e);
		}
		#endregion // Overrides

		#region Public Properties

		#region Header

		/// <summary>
		/// Identifies the Header dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register("Header", typeof(object), typeof(C1TabItem), new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
			 {
				 C1TabItem item = (C1TabItem)s;
				 item.RemoveLogicalChild(e.OldValue);
				 item.AddLogicalChild(e.NewValue);
			 }));

		/// <summary>
		/// Gets or sets the header displayed in the <see cref="C1TabItem"/>.
		/// </summary>
		/// <remarks>
		/// The object assigned to this property will be formatted into a string and
		/// displayed inside the tab item's visible header.
		/// </remarks>
		/// <seealso cref="HeaderProperty" />
		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		#endregion // Header

		#region HeaderTemplate

		/// <summary>
		/// Identifies the HeaderTemplate dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderTemplateProperty =
			DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1TabItem), new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
			{
				C1TabItem item = (C1TabItem)s;
				item.OnHeaderTemplatePropertyChanged();
			}));

		/// <summary>
		/// Gets or sets the <see cref="DataTemplate"/> used to display the header of the <see cref="C1TabItem"/>.
		/// </summary>
		/// <seealso cref="HeaderTemplateProperty" />
		public DataTemplate HeaderTemplate
		{
			get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
			set { SetValue(HeaderTemplateProperty, value); }
		}

		internal virtual void OnHeaderTemplatePropertyChanged()
		{

		}

		#endregion // HeaderTemplate

		#region VisualState

		internal virtual void UpdateVisualState()
		{
			if (IsSelected)
				VisualStateManager.GoToState(this, "Selected", false);
			else
				VisualStateManager.GoToState(this, "Unselected", false);

			VisualStateManager.GoToState(this, ActualTabStripPlacement + "TabStripPlacement", false);
		}

		#endregion // VisualState

		internal C1TabControl TabControlParent
		{
			get
			{
				if (Parent is C1TabControl)
					return Parent as C1TabControl;

				if (_tabControlParent == null)
					return null;

				if (!_tabControlParent.Items.Contains(this))
					return null;

				return _tabControlParent;
			}
		}

		#region IsSelected

		/// <summary>
		/// Identifies the IsSelected dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(C1TabItem), new PropertyMetadata(OnIsSelectedChanged));

		/// <summary>
		/// Gets or sets a value indicating whether a <see cref="C1TabItem"/> is selected.
		/// </summary>
		/// <seealso cref="IsSelectedProperty" />
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1TabItem source = d as C1TabItem;
			bool value = (bool)e.NewValue;
			RoutedEventArgs routedEventArgs = new RoutedEventArgs();
			if (value)
				source.OnSelected(routedEventArgs);
			else
				source.OnUnselected(routedEventArgs);

			source.IsTabStop = value;
			source.UpdateVisualState();
		}

		/// <summary>
		/// Called when the IsSelected property changes from false to true.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnSelected(RoutedEventArgs e)
		{
			if (!IsSelectable)
			{
				IsSelected = false;
				return;
			}

			if (TabControlParent != null)
				TabControlParent.SelectedItem = this;
		}

		/// <summary>
		/// Called when the IsSelected property changes from true to false.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected virtual void OnUnselected(RoutedEventArgs e)
		{
			if (this.TabControlParent != null && this.TabControlParent.SelectedItem == this)
				this.TabControlParent.SelectedIndex = -1;
		}

		#endregion // IsSelected

		#region Events

		#region Closed

		// Event for the close button
		internal event EventHandler Closed;

		#endregion // Closed

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			if (TabControlParent == null)
				return;
			C1TabItem nextTabItem = null;
			int step = 0;
			int index = this.TabControlParent.Items.IndexOf(this);

			switch (e.Key)
			{
				case Key.Right:
				case Key.Down:
					step = 1;
					break;
				case Key.Left:
				case Key.Up:
					step = -1;
					break;
				default:
					return;
			}
			nextTabItem = TabControlParent.FindNextTabItem(index, step);
			if (nextTabItem != null && nextTabItem != TabControlParent.SelectedItem)
			{
				e.Handled = true;
				TabControlParent.SelectedItem = nextTabItem;
				nextTabItem.Focus();
			}
		}

		#endregion // Events
		#endregion // Public Properties

		#region Constructor

		/// <summary>
		/// Create a new instance of the <see cref="C1TabItem"/> class.
		/// </summary>
		public C1TabItem()
		{
			DefaultStyleKey = typeof(C1TabItem);
			Loaded += delegate(object a, RoutedEventArgs b)
			{
				ChangeVisualStateCommon(false);
			};
			IsEnabledChanged += delegate(object s, DependencyPropertyChangedEventArgs a)
			{
				ChangeVisualStateCommon(true);
			};
			SetCustomDefaultValues();
		}
		#endregion // Constructor

		#region Implementation

		private void SetCustomDefaultValues()
		{
			//licensing
			C1.Util.Licensing.LicenseHelper.License(typeof(C1TabItem), this);
		}

		private void OnAfterApplyTemplate()
		{
			UpdateVisualState();
			UpdateCloseButton();
			if (_elementCloseButton != null)
				_elementCloseButton.Click += (s, a) => OnClosed();
		}

		#region Reordering
		internal void Reorder(UIElement element, MouseEventArgs e)
		{
			C1TabItem ti = element as C1TabItem;
			C1TabControl tabControl = (C1TabControl)Parent;
			if (ti == null || ti == this || ti.Parent != tabControl)
				return;

			Orientation orientation = tabControl.ActualTabStripPlacement.GetOrientation().Opposite();
			
			Point position = e.GetPosition(ti);
			var at = this.ActualSize();
			var nextAt = ti.ActualSize();

			if (at.Width == 0 && at.Height == 0)
			{
				return;
			}

			int sourceIndex = tabControl.Items.IndexOf(this);

			// Remove
			Orphan(this);

			int targetIndex = tabControl.Items.IndexOf(ti);
			int index;
			if (orientation == Orientation.Vertical)
			{
				if (sourceIndex <= targetIndex)
				{
					if (at.Height < nextAt.Height - position.Y)
						index = targetIndex;
					else
					{
						index = targetIndex + 1;
					}
				}
				else
				{
					if (position.Y < at.Height)
						index = targetIndex;
					else
						index = targetIndex + 1;
				}
			}
			else
			{
				if (sourceIndex <= targetIndex)
				{
					if (at.Width < nextAt.Width - position.X)
						index = targetIndex;
					else
						index = targetIndex + 1;
				}
				else
				{
					if (position.X < at.Width)
						index = targetIndex;
					else
						index = targetIndex + 1;
				}
			}
			tabControl.Items.Insert(index, this);
		}


		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			if (this.IsEnabled && IsSelectable && TabControlParent != null)
			{
				if (e.Handled)
					return;
				this.IsSelected = true;
				this.IsTabStop = true;
				e.Handled = Focus();

				if (TabControlParent.CanUserReorder && this.TryCaptureMouse())
				{
					this.MouseMove+=C1TabItem_MouseMove;
					this.LostMouseCapture += C1TabItem_LostMouseCapture;
					this.MouseLeftButtonUp += C1TabItem_MouseLeftButtonUp;	
				}
			}
		}

		private void C1TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ReleaseMouseCapture();
		}

		private void C1TabItem_MouseMove(object sender, MouseEventArgs e)
		{
            var tt = e.GetPosition(null);
            var parentUI = (Parent as UIElement);
            if (parentUI == null)
                return;

            var elements = parentUI.HitTestProjectionWorkaround(tt);
            foreach (UIElement element in elements) Reorder(element, e);
		}

		private void C1TabItem_LostMouseCapture(object sender, MouseEventArgs e)
		{
			this.MouseMove -=  C1TabItem_MouseMove;
			this.LostMouseCapture -= C1TabItem_LostMouseCapture;
			this.MouseLeftButtonUp -= C1TabItem_MouseLeftButtonUp;	
		}

		#endregion // Reordering

		/// <summary>
		/// Gets the actual tab strip placement.
		/// </summary>
		private Dock ActualTabStripPlacement
		{
			get
			{
				if (TabControlParent == null)
					return Dock.Left;

				return TabControlParent.ActualTabStripPlacement;
			}
		}

		#region CanUserClose

		/// <summary>
		/// Identifies the CanUserClose dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUserCloseProperty =
			DependencyProperty.Register("CanUserClose", typeof(bool), typeof(C1TabItem), new PropertyMetadata(true,
				new PropertyChangedCallback(OnCanUserClosePropertyChanged)));

		/// <summary>
		/// Gets or sets a value indicating whether the tab item allows the user close.
		/// </summary>
		/// <seealso cref="CanUserCloseProperty"/>
		public bool CanUserClose
		{
			get { return (bool)GetValue(CanUserCloseProperty); }
			set { SetValue(CanUserCloseProperty, value); }
		}

		private static void OnCanUserClosePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1TabItem obj = d as C1TabItem;
			bool oldValue = (bool)e.OldValue;
			obj.OnCanUserCloseChanged(oldValue);
		}

		/// <summary>
		/// This is the default implementation for OnCanUserCloseChanged.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		private void OnCanUserCloseChanged(bool oldValue)
		{
			UpdateCloseButton();
		}

		internal void UpdateCloseButton()
		{
			if (TabControlParent == null)
				return;

			if (_elementCloseButton != null)
			{
				if (TabControlParent.TabItemClose == C1TabItemCloseOptions.InEachTab && CanUserClose)
					_elementCloseButton.Visibility = Visibility.Visible;
				else
					_elementCloseButton.Visibility = Visibility.Collapsed;
			}
		}

		#endregion // CanUserClose

		#region IsSelectable

		/// <summary>
		/// Identifies the IsSelectable dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectableProperty =
			DependencyProperty.Register("IsSelectable", typeof(bool), typeof(C1TabItem), new PropertyMetadata(true));

		/// <summary>
		/// Gets or sets a value indicating whether the tab item can be selected.
		/// </summary>
		/// <seealso cref="IsSelectableProperty"/>
		public bool IsSelectable
		{
			get { return (bool)GetValue(IsSelectableProperty); }
			set { SetValue(IsSelectableProperty, value); }
		}
		#endregion // IsSelectable

		#region Closed
		private void OnClosed()
		{
			if (Closed != null)
				Closed(this, EventArgs.Empty);

			C1TabControl tabControl = Parent as C1TabControl;
			if (tabControl != null)
				tabControl.OnTabItemClosing(this);
		}

		private static void Orphan(FrameworkElement element)
		{
			// Remove the item from its parent's items collection.
			//
			// Also, recurse up the tree pruning empty parents unless they have a name attribute.
			while (true)
			{
				ItemsControl parent = (ItemsControl)element.Parent;
				if (parent == null)
					return;
				parent.Items.Remove(element);
				if (parent.Items.Count > 0)
					break;
				if (parent.Name.Length > 0)
					return;
				element = parent;
			}
		}

		#endregion // Closed
        #endregion // Implementation


        #region MyRegion
        #region TabShape

        /// <summary>
        /// Identifies the tabShape dependency property.
        /// </summary>
        public static readonly DependencyProperty TabShapeProperty =
            DependencyProperty.Register("TabShape", typeof(C1TabItemShape), typeof(C1TabItem), null);

        /// <summary>
        /// Gets or sets the shape of the tab.
        /// </summary>
        public C1TabItemShape TabShape
        {
            get { return (C1TabItemShape)GetValue(TabShapeProperty); }
            set { SetValue(TabShapeProperty, value); }
        }
        #endregion // TabShape
        #endregion

        #region Visual State

        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!IsEnabled)
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);

            if (IsEnabled && (IsMouseOver || ForceMouseOver))
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);

            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
        }

        #endregion // Visual State

        #region IsMouseOverChanged

        #region ForceMouseOver

        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register(
            "ForceMouseOver",
            typeof(bool),
            typeof(C1TabItem),
            new PropertyMetadata(OnForceMouseOverPropertyChanged));

        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as C1TabItem;
            // make the checks in change visual state common.
            obj.ChangeVisualStateCommon(true);
        }
        #endregion // ForceMouseOver


        /// <summary>
        /// Occurs when the state of the mouse over state changes for the item.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        private bool _throwIsMouseOverChanged = true;

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as C1TabItem;
            if (obj.IsMouseOverChanged != null && obj._throwIsMouseOverChanged)
                obj.IsMouseOverChanged(obj, new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });

            obj.ChangeVisualStateCommon(true);
        }
        #endregion // IsMouseOverChanged

        #region Mouse States

        #region MouseOverBrush

        /// <summary>
        /// Identifies the MouseOverBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TabItem), null);

        /// <summary>
		/// Gets or sets the background color of the mouse over state.
		/// </summary> 
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }
        #endregion

        #region PressedBrush

        /// <summary>
        /// Identifies the PressedBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1TabItem), null);

        /// <summary>
		/// Gets or sets the background color of the pressed state of an unselected tab item.
		/// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }
        #endregion

        #region SelectedBackground

        /// <summary>
        /// Identifies the SelectedBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1TabItem), null);

        /// <summary>
		/// Gets or sets the background color of the pressed state of the selected tab item.
		/// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }
        #endregion

        #endregion // Mouse States


        #region Template Helpers

        T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(childName);

            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);

            return child as T;
        }

        static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];

            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);

            return resource as T;
        }

        static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion // Template Helpers

        internal bool _isLoaded = false;

        internal Button _elementCloseButton;

        internal const string CloseButtonElementName = "CloseButton";

        internal C1TabControl _tabControlParent;
    }
}
