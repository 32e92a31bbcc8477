using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF
{
  /// <summary>
  /// Represents the separator control to be used for the <see cref="C1Menu"/> control templates.
  /// </summary>
  [TemplatePart(Name = VerticalTemplateElementName, Type = typeof(FrameworkElement))]
  [TemplatePart(Name = HorizontalTemplateElementName, Type = typeof(FrameworkElement))]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
  public class C1Separator : Control
  {
    #region Constants.

    internal const string VerticalTemplateElementName = "VerticalTemplate";

    internal const string HorizontalTemplateElementName = "HorizontalTemplate";

    #endregion

    #region Common (Template Parts)

    internal FrameworkElement _elementVerticalTemplate;

    internal FrameworkElement _elementHorizontalTemplate;

    #endregion

    private bool _throwIsMouseOverChanged;

    #region Object Model

    #region Constructors

    /// <summary>
    /// Initializes an instance of the <see cref="C1Separator"/> class.
    /// </summary>
    public C1Separator()
    {
      _throwIsMouseOverChanged = true;

      this.DefaultStyleKey = typeof(C1Separator);

            this.Loaded += (a, b) => { ChangeVisualStateCommon(false); };
            this.IsEnabledChanged += (s, a) => { ChangeVisualStateCommon(true); };

      this.SetCustomDefaultValues();
    }
    #endregion Constructors

    #region Helpers

    private void SetCustomDefaultValues()
    {
      this.IsTabStop = false;
    }
    #endregion Helpers
    #endregion Object Model

    #region Template Parts Initialization

    private void InitializeHorizontalTemplatePart()
    {
      _elementHorizontalTemplate.SetBinding(FrameworkElement.VisibilityProperty,
        new System.Windows.Data.Binding("Orientation")
        {
          Source = this,
          Converter = CustomConverter.Create((value, type, parameter, culture) =>
            (Orientation)value == Orientation.Horizontal ? Visibility.Visible : Visibility.Collapsed)
        });
    }

    private void InitializeVerticalTemplatePart()
    {
      _elementVerticalTemplate.SetBinding(FrameworkElement.VisibilityProperty,
        new System.Windows.Data.Binding("Orientation")
        {
          Source = this,
          Converter = CustomConverter.Create((value, type, parameter, culture) =>
            (Orientation)value == Orientation.Vertical ? Visibility.Visible : Visibility.Collapsed)
        });
    }

    #endregion

    #region Visual States

        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }

            if (IsEnabled && (IsMouseOver || ForceMouseOver))
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }

            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

    #endregion

    #region public properties
    /// <summary>
    /// This member supports the Silverlight infrastructure and is not intended to be used directly from your code.
    /// </summary>
    [Obsolete("Use C1Menu.SeparatorStyle instead.")]
    public static readonly DependencyProperty FirstLevelTemplateProperty = DependencyPropertyHelper.Register<C1Separator, ControlTemplate>(
      o => o.FirstLevelTemplate, default(ControlTemplate));

    /// <summary>
    /// Gets or sets the template used for the first level of the Menu.
    /// </summary>
    [Obsolete("Use C1Menu.SeparatorStyle instead.")]
    public ControlTemplate FirstLevelTemplate
    {
      get { return (ControlTemplate)GetValue(FirstLevelTemplateProperty); }
      set { SetValue(FirstLevelTemplateProperty, value); }
    }

        public static readonly DependencyProperty OrientationProperty = DependencyPropertyHelper.Register<C1Separator, Orientation>(
          o => o.Orientation, Orientation.Horizontal);

        /// <summary>
        /// Gets or sets the orientation of <see cref="C1Separator"/>.
        /// </summary>
        public Orientation Orientation
        {
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }
    #endregion

    #region internal CLR properties. These properties are required only for separator rendering.

    /// <summary>
    /// This member supports the .NET infrastructure and is not intended to be used directly from your code.
    /// </summary>
    internal static readonly DependencyProperty ForceMouseOverProperty = DependencyPropertyHelper.Register<C1Separator, bool>(
      o => o.ForceMouseOver, false, OnForceMouseOverPropertyChanged);

    internal bool ForceMouseOver
    {
      get { return (bool)GetValue(ForceMouseOverProperty); }
      set { SetValue(ForceMouseOverProperty, value); }
    }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

    /// <summary>
    /// IsMouseOverChanged callback.
    /// </summary>
    /// <param name="d">Dependency object who's property is about to change.</param>
    /// <param name="e">Event arguments.</param>
    private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
            var osnv = d as C1Separator;
            if (osnv.IsMouseOverChanged != null && osnv._throwIsMouseOverChanged)
      {
                osnv.IsMouseOverChanged(osnv, 
          new PropertyChangedEventArgs<bool> 
          { 
                    OldValue = (bool)e.OldValue, 
                    NewValue = (bool)e.NewValue 
          });
      }

            osnv.ChangeVisualStateCommon(true);
    }

    /// <summary>
    /// ForceMouseOverChanged callback.
    /// </summary>
    /// <param name="d">Dependency object who's property is about to change.</param>
    /// <param name="e">Event arguments.</param>
    private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
            var osnv = d as C1Separator;
            osnv.ChangeVisualStateCommon(true);
    }
    #endregion internal CLR properties. These properties are required only for separator rendering.

    #region Events Processing Handlers
    /// <summary>
    /// Invoked when the template is applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
      string errors = String.Empty;

      base.OnApplyTemplate();

      this._elementVerticalTemplate = this.GetTemplateChild<FrameworkElement>(VerticalTemplateElementName, false, ref errors);
      if (this._elementVerticalTemplate != null)
      {
        this.InitializeVerticalTemplatePart();
      }

      this._elementHorizontalTemplate = this.GetTemplateChild<FrameworkElement>(HorizontalTemplateElementName, false, ref errors);
      if (this._elementHorizontalTemplate != null)
      {
        this.InitializeHorizontalTemplatePart();
      }

      if (!String.IsNullOrEmpty(errors))
      {
        if (!DesignerProperties.GetIsInDesignMode(this))
          throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1Separator.\nDetails: {0}", errors));
      }
            else
            {
                ChangeVisualStateCommon(false);
            }
    }
    #endregion


    #region Helpers

    /// <summary>
    /// Gets control part.
    /// </summary>
    /// <typeparam name="T">Specifies type of part.</typeparam>
    /// <param name="childName">Specifies part name.</param>
    /// <param name="required">Specifies required part or not.</param>
    /// <param name="errors">Returns errors occured during search.</param>
    /// <returns>A part found or null otherwise.</returns>
    private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
    {
      DependencyObject child = this.GetTemplateChild(childName);
      ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);

      return child as T;
    }

    /// <summary>
    /// Gets resource stored in visual states storyboard.
    /// </summary>
    /// <typeparam name="T">Type of resource.</typeparam>
    /// <param name="root">Specifies the element which stores resource.</param>
    /// <param name="resourceName">Resource name.</param>
    /// <param name="required">Specifies required resource or not.</param>
    /// <param name="errors">Returns errors occured during search.</param>
    /// <returns>Resource found or null otherwise.</returns>
    private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
    {
      object resource = root.Resources[resourceName];
      ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);

      return resource as T;
    }

    /// <summary>
    /// Gets Storyboard resource from tree.
    /// </summary>
    /// <param name="root">Specifies element which resources belongs to.</param>
    /// <param name="resourceName">Resource name.</param>
    /// <param name="required">Specifies required resource or not.</param>
    /// <param name="errors">Returns errors occured during search.</param>
    /// <returns>Resource found or null otherwise.</returns>
    private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
    {
      return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
    }
    #endregion Helpers

    #region Overridden methods

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == IsMouseOverProperty)
      {
        OnIsMouseOverPropertyChanged(this, e);
      }
    }

    #endregion Overridden methods
  }
}
