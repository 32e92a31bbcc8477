using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Represents a validation decorator.
    /// </summary>
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    public class C1ValidationDecorator : Control
    {
        internal bool _isLoaded = false;

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the C1ValidationDecorator class.
        /// </summary>
        public C1ValidationDecorator()
            : base()
        {
            this.DefaultStyleKey = typeof(C1ValidationDecorator);
            this.Loaded += (a, b) =>
            {
                this.ChangeVisualStateValidationStates(false);
            };
        }

        #endregion Ctor

        #region Fields

        // Summary:
        //     Identifies the ValidationState dependency property.
        /// <summary>
        /// Gets or sets validation state.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ValidationStateProperty =
            DependencyProperty.Register("ValidationState", typeof(ValidationState), typeof(C1ValidationDecorator),
            new PropertyMetadata(OnValidationStatePropertyChanged));

        // Summary:
        //     Identifies the Target dependency property.
        /// <summary>
        /// When the validation state is invalid the red marker will be attached to this target even if the target belongs to another element.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(FrameworkElement), typeof(C1ValidationDecorator), null);

        // Summary:
        //     Identifies the CornerRadius dependency property.
        /// <summary>
        /// Gets or sets the collection that contains border's corner radius.
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ValidationDecorator), null);

        #endregion Fields

        #region Properties

        ///<summary>
        /// Gets the state of validation.
        /// This is a DependencyProperty.
        ///</summary>
        public ValidationState ValidationState
        {
            get { return (ValidationState)GetValue(ValidationStateProperty); }
            set { SetValue(ValidationStateProperty, value); }
        }

        private static void OnValidationStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as C1ValidationDecorator;
            owner.ChangeVisualStateValidationStates(true);
        }


        ///<summary>
        ///Gets the UI element that is the target of marker. 
        ///This is a DependencyProperty.
        ///</summary>
        public FrameworkElement Target
        {
            get { return (FrameworkElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        ///<summary>
        ///Gets the collection that contains border's corner radius. 
        ///This is a DependencyProperty.
        ///</summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        #endregion Properties

        #region Protected methods

        protected void ChangeVisualStateValidationStates(bool useTransitions)
        {

            if (this.ValidationState == ValidationState.InvalidUnfocused)
            {
                VisualStateHelper.GoToState(this, "InvalidUnfocused", useTransitions);
            }

            if (this.ValidationState == ValidationState.InvalidFocused)
            {
                VisualStateHelper.GoToState(this, "InvalidFocused", useTransitions);
            }

            if (this.ValidationState == ValidationState.Valid)
            {
                VisualStateHelper.GoToState(this, "Valid", useTransitions);
            }
        }

        public override void OnApplyTemplate()
        {
            var reason = string.Empty;
            base.OnApplyTemplate();
            this._isLoaded = true;
            if (!string.IsNullOrEmpty(reason))
            {
                this._isLoaded = false;
                if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ValidationDecorator.\nDetails: {0}", reason));
                }
            }
            else
            {
                this.ChangeVisualStateValidationStates(false);
            }
        }

        #endregion Protected methods
    }
}
