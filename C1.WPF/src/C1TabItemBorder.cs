using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
	/// <summary>
	/// Defines a content control that can optionally be styled as a tab item.
	/// </summary>
	/// <remarks>
	/// The <see cref="C1TabItemBorder" /> can be used to display a rounded border or a sloped border as well as the standard rectangle border.
	/// </remarks>
	[TemplateVisualState (Name="Ribbon", GroupName="ShapeStates")]
	[TemplateVisualState (Name="Rectangle", GroupName="ShapeStates")]
	[TemplateVisualState (Name="Rounded", GroupName="ShapeStates")]
	[TemplateVisualState (Name="Sloped", GroupName="ShapeStates")]
	public class C1TabItemBorder : ContentControl
	{
		#region Dependency Properties

		#region Shape

		/// <summary>
		/// Identifies the Shape dependency property.
		/// </summary>
		public static readonly DependencyProperty ShapeProperty =
			DependencyProperty.Register("Shape", typeof(C1TabItemShape), typeof(C1TabItemBorder),
			new PropertyMetadata(new PropertyChangedCallback(OnShapePropertyChanged)));

		/// <summary>
		/// Gets or sets the Shape property.
		/// </summary>
		public C1TabItemShape Shape
		{
			get { return (C1TabItemShape)GetValue(ShapeProperty); }
			set { SetValue(ShapeProperty, value); }
		}

		private static void OnShapePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var combo = d as C1TabItemBorder;
			combo.ChangeVisualStateShape(true);
		}
		#endregion Shape

		#region CornerRadius

		/// <summary>
		/// Identifies the CornerRadius dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register("CornerRadius", typeof(double), typeof(C1TabItemBorder),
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

		#endregion Dependency Properties

		/// <summary>
		/// Initializes a new instance of the <see cref="C1TabItemBorder" /> class.
		/// </summary>
		public C1TabItemBorder()
		{
			DefaultStyleKey = typeof(C1TabItemBorder);
			this.Loaded += (s, a) => { ChangeVisualStateShape(false); };
		}

		internal bool _isLoaded;

		/// <summary>
		/// Applies the template to the <see cref="C1TabItemBorder" />.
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
						"Template cannot be applied to C1TabItemBorder.\nDetails: {0}", templateProblems));
			}
			else
			{
				ChangeVisualStateShape(false);
			}
		}

		/// <summary>
		/// Changes the visual state of the shape of the <see cref="C1TabItemBorder" />.
		/// </summary>
		/// <param name="useTransitions">If true, use transitions when going to that visual state.</param>
		protected void ChangeVisualStateShape(bool useTransitions)
		{
			if (Shape == C1TabItemShape.Sloped)
				VisualStateHelper.GoToState(this, "Sloped", useTransitions);
			if (Shape == C1TabItemShape.Ribbon)
				VisualStateHelper.GoToState(this, "Ribbon", useTransitions);
			if (Shape == C1TabItemShape.Rectangle)
				VisualStateHelper.GoToState(this, "Rectangle", useTransitions);
			if (Shape == C1TabItemShape.Rounded)
				VisualStateHelper.GoToState(this, "Rounded", useTransitions);
		}
	}
}
