using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using C1.Util.Licensing;

using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF
{
    /// <summary>
    /// The <see cref="C1TextBoxBase"/> type extends the <see cref="TextBox"/> class and offers
    /// more data typing related properties.
    /// </summary>
    [TemplatePart(Name = "ContentElement", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "RootElement", Type = typeof(FrameworkElement))]
    [TemplateVisualState(Name = "Unwatermarked", GroupName = "WatermarkStates")]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    [LicenseProvider]
    [TemplatePart(Name = "Watermark", Type = typeof(ContentControl))]
    [TemplatePart(Name = "FocusVisual", Type = typeof(FrameworkElement))]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    [TemplateVisualState(Name = "Watermarked", GroupName = "WatermarkStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    public class C1TextBoxBase : TextBox
    {

        /// <summary>
        /// Identifies the <see cref="SelectionBackground"/> dependency properties.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public static readonly DependencyProperty SelectionBackgroundProperty =
            DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(C1TextBoxBase));

        /// <summary>
        /// Identifies the <see cref="SelectionForeground"/> dependency properties.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static readonly DependencyProperty SelectionForegroundProperty =
            DependencyProperty.Register("SelectionForeground", typeof(Brush), typeof(C1TextBoxBase));

        private static readonly DependencyProperty InternalTextProperty =
            DependencyProperty.Register("InternalText", typeof(string), typeof(C1TextBoxBase),
            new PropertyMetadata(string.Empty, (d, args) => ((C1TextBoxBase)d).OnTextChanged(args)));

        private Flags _flags;

        static C1TextBoxBase()
        {
            TextProperty.OverrideMetadata(typeof(C1TextBoxBase), new FrameworkPropertyMetadata(OnTextPropertyChangedCallback));
        }

        //Called when KeyDown event is fired.
        /// <summary>
        /// Occurs when the an key is pressed. The default implementation of the
        /// <see cref="KeyDown"/> event will invoke the method attached.
        /// </summary>
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Gets or sets the selection background color.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selection foreground color.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public Brush SelectionForeground
        {
            get { return (Brush)GetValue(SelectionForegroundProperty); }
            set { SetValue(SelectionForegroundProperty, value); }
        }

        internal event EventHandler TextTranslation;

        internal virtual void OnTextTranslation()
        {
            if (TextTranslation != null)
                TextTranslation(this, EventArgs.Empty);
        }

        internal virtual void SelectOnFocus()
        {
            if (!string.IsNullOrEmpty(Text) &&
                SelectionStart == 0)
            {
                try
                {
                    Select(0, Text.Length);
                }
                catch (Exception)
                {
                    //Omit the Exception, because in RC3 there are issues when we call Select() method of TextBox
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, called when the <see cref="UIElement.IsFocusedProperty" /> value is changed.
        /// </summary>
        /// <param name="oldValue">The previous value of the <see cref="UIElement.IsFocusedProperty" />.</param>
        protected virtual void OnIsFocusedChanged(bool oldValue)
        {
            if (IsFocused && IsEnabled)
                SelectOnFocus();

            UpdateIsWatermarked();
        }

        /// <summary>
        /// Called when <see cref="TextBox.Text"/> property is changed.
        /// </summary>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance that contains the event data.</param>
        protected virtual void OnTextChanged(DependencyPropertyChangedEventArgs e)
        {
            if ((string)e.NewValue != (string)GetValue(C1TextProperty))
                SetValue(C1TextProperty, e.NewValue);

            UpdateIsWatermarked();
        }

        /// <summary>
        /// Update <see cref="IsWatermarked"/> property accordingly to current <see cref="C1TextBoxBase"/> state.
        /// </summary>
        protected void UpdateIsWatermarked()
        {
            IsWatermarked = GetIsWatermarked();
        }

        /// <summary>
        /// Determines, whether a watermark should be displayed.
        /// </summary>
        /// <returns><c>True</c>, if a watermark should be displayed; <c>False</c> otherwise.</returns>
        protected virtual bool GetIsWatermarked()
        {
            return !IsFocused && Text == string.Empty;
        }

        /// <summary>
        /// Raises the <see cref="KeyDown"/> event.
        /// </summary>
        /// <param name="e">Provides data for <see cref="KeyEventArgs"/>  class.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
                KeyDown(this, e);

            if (!e.Handled)
                base.OnKeyDown(e);
        }

        private bool? _isTabStop = null;

        private void OnIsEnabledChanged(bool oldValue)
        {
            if (IsEnabled)
            {
                if (_isTabStop.HasValue)
                    IsTabStop = _isTabStop.Value;
            }
            else
            {
                _isTabStop = IsTabStop;
                IsTabStop = false;
            }
        }

        internal virtual void OnWatermarkChanged(object oldValue)
        {
            if (_elementWatermark != null)
            {
                Control ctrl = Watermark as Control;
                if (ctrl != null)
                {
                    ctrl.IsTabStop = false; //Do not allow to focus watermark from keyboard
                    ctrl.IsHitTestVisible = false; //Do not allow to focus watermark from mouse
                }
            }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TextBoxBase textBoxBase = d as C1TextBoxBase;
            string text = e.NewValue as string;

            if (textBoxBase.Text != text)
                textBoxBase.Text = text ?? string.Empty;
        }

        /// <summary>
        /// Occurs when <see cref="TextBox.Text"/> is changed.
        /// </summary>
        /// <param name="sender">The object raising the event.</param>
        /// <param name="e">The information about the event and any user actions.</param>
        private void c1MaskedTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ProcessTextChangedEvent(e);
        }

        /// <summary>
        /// Handles TextChanged event, either raised directly or indirectly via TextProperty callback.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        private void ProcessTextChangedEvent(TextChangedEventArgs e)
        {
            if (GetFlag(Flags.ImeReplaceStarted))
            {
                SetFlag(Flags.ImeReplaceStarted, false);
                // in the case where IME that would have corrupted the chain:
                // user typed "abcd"
                // type en-US IME in FE 
                // got composition char of "f", and do not type any more key now.
                // getting a single textchange from "oldchain" => "f" without "abcd"
                // and lost keeping the chain un-updated
                // placing the first condition here to handle when IME replce strings
                return;
            }

            if (GetFlag(Flags.ImeUpdated))
            {
                SetFlag(Flags.ImeUpdated, false);
                // IME updates the Text property while composing
                return;
            }

            if (GetFlag(Flags.ImeStarted))
            {
                // IME composition just ended
                SetFlag(Flags.ImeStarted, false);
                SetFlag(Flags.TextChangedTriggered | Flags.CallbackTriggered, false);
                OnTextTranslation();
                return;
            }

            if (GetFlag(Flags.CallbackTriggered))
            {
                OnTextTranslation();
                SetFlag(Flags.CallbackTriggered, false);
                return;
            }

            SetFlag(Flags.TextChangedTriggered, true);
        }

        private void OnTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (GetFlag(Flags.ImeUpdated))
            {
                return;
            }
            else if (GetFlag(Flags.TextChangedTriggered))
            {
                OnTextTranslation();
                SetFlag(Flags.TextChangedTriggered, false);
                return;
            }
            else
            {
                SetFlag(Flags.CallbackTriggered, true);
            }
        }

        private static void OnTextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1TextBoxBase)d).OnTextPropertyChanged(e);
        }

        /// <summary>
        /// Invoked when input method begins inputing a string before raising text changed event.
        /// </summary>
        /// <param name="sender">sender of this event.</param>
        /// <param name="e">Information about the event.</param>
        private void C1MaskedTextBox_TextInputStart(object sender, TextCompositionEventArgs e)
        {
            SetFlag(Flags.ImeStarted, true);
            SetFlag(Flags.ImeReplaceStarted, !string.IsNullOrEmpty(e.TextComposition.CompositionText));
        }

        /// <summary>
        /// Invoked when input method update the inputing string before raising text changed event.
        /// </summary>
        /// <param name="sender">sender of this event.</param>
        /// <param name="e">Information about the event.</param>
        private void C1MaskedTextBox_TextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            SetFlag(Flags.ImeUpdated, !string.IsNullOrEmpty(e.TextComposition.CompositionText));
        }

        private bool GetFlag(Flags flag)
        {
            return (_flags & flag) == flag;
        }

        private void SetFlag(Flags flag, bool on)
        {
            if (on)
                _flags |= flag;
            else
                _flags &= ~flag;
        }

        [Flags]
        private enum Flags
        {
            // The IME has started feeding us composition characters (used for undo)
            ImeStarted = 0x04,

            // The IME has updated the text in this element (used for undo)
            ImeUpdated = 0x08,

            // The IME has sent us characters that completely replace the text in this 
            // element (used for undo)
            ImeReplaceStarted = 0x10,

            // This flag is needed for IME support.  When the IME is done composing text, it
            // will actually set the Text property which will clear the element's undo stack.
            IgnorePromptChange = 0x20,

            LASTCOMMON = 0x20,
            TextChangedTriggered = 0x40,
            CallbackTriggered = 0x80,
        }

        internal const string WatermarkElementName = "Watermark";
        internal const string ContentElementElementName = "ContentElement";
        internal const string FocusVisualElementName = "FocusVisual";
        internal const string RootElementElementName = "RootElement";

        internal Storyboard _currentState;

        /// <summary>
        /// Identifies the <see cref="C1Text"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty C1TextProperty =
            DependencyProperty.Register("C1Text", typeof(string), typeof(C1TextBoxBase), new PropertyMetadata(string.Empty, OnTextChanged));

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TextBoxBase sender = d as C1TextBoxBase;
            bool oldValue = (bool)e.OldValue;
            sender.OnIsFocusedChanged(oldValue);
        }

        private void SetCustomDefaultValues()
        {
            LicenseHelper.License(typeof(C1TextBoxBase), this);

            IsEnabled = true;

            UpdateIsWatermarked();

            TextChanged += (s, e) =>
            {
                if ((string)GetValue(C1TextProperty) != Text)
                    SetValue(C1TextProperty, Text);
            };

            AddHandler(TextCompositionManager.TextInputStartEvent, new TextCompositionEventHandler(C1MaskedTextBox_TextInputStart), false);
            AddHandler(TextCompositionManager.TextInputUpdateEvent, new TextCompositionEventHandler(C1MaskedTextBox_TextInputUpdate), false);
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(c1MaskedTextBox_TextChanged), true);
        }

        /// <summary>
        /// Template code to run just after the template has been applied.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            OnWatermarkChanged(null);
            SetBinding(InternalTextProperty, new Binding("Text") { Source = this });
            UpdateIsWatermarked();
        }
        protected void ChangeVisualStateWatermark(bool useTransitions)
        {
            if (IsWatermarked)
            {
                VisualStateHelper.GoToState(this, "Watermarked", useTransitions);
            }
            if (!IsWatermarked)
            {
                VisualStateHelper.GoToState(this, "Unwatermarked", useTransitions);
            }
        }

        internal ContentControl _elementWatermark;
        internal ScrollViewer _elementContentElement;
        internal FrameworkElement _elementFocusVisual;
        internal FrameworkElement _elementRootElement;

        /// <summary>
        /// Identifies the <see cref="Watermark"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(WatermarkElementName, typeof(object), typeof(C1TextBoxBase),
            new PropertyMetadata(OnWatermarkPropertyChanged));

        /// <summary>
        /// Gets or sets a watermark used when textbox has no content and is not focused.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        private static void OnWatermarkPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TextBoxBase sender = d as C1TextBoxBase;
            object oldValue = e.OldValue;
            sender.OnWatermarkChanged(oldValue);
        }

        /// <summary>
        /// Identifies the <see cref="IsWatermarked"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsWatermarkedProperty =
            DependencyProperty.Register("IsWatermarked", typeof(bool), typeof(C1TextBoxBase),
            new PropertyMetadata(OnIsWatermarkedPropertyChanged));

        /// <summary>
        /// Gets a value indicating watermark is visible.
        /// </summary>
        public bool IsWatermarked
        {
            get { return (bool)GetValue(IsWatermarkedProperty); }
            internal set { SetValue(IsWatermarkedProperty, value); }
        }

        private static void OnIsWatermarkedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TextBoxBase sender = d as C1TextBoxBase;

            sender.ChangeVisualStateWatermark(true);
        }

        /// <summary>
        /// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1TextBoxBase),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets a <see cref="Visibility"/> of some cues in different modes.
        /// </summary>
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1TextBoxBase),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets a <see cref="Visibility"/> of some cues in different modes.
        /// </summary>
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty =
            DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1TextBoxBase), null);

        /// <summary>
        /// Gets or sets the style that is used when rendering the <see cref="C1ValidationDecorator"/> template.
        /// </summary>
        public Style ValidationDecoratorStyle
        {
            get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
            set { SetValue(ValidationDecoratorStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TextBoxBase), null);

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> that is used when control is in the IsMouseOver VisualState.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FocusBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1TextBoxBase), null);

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> that is used when control is in the Focused VisualState.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

        public C1TextBoxBase()
        {

            this.DefaultStyleKey = typeof(C1TextBoxBase);

            this.Loaded += (a, b) => ChangeVisualStateWatermark(false);

            SetCustomDefaultValues();
        }
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;

            base.OnApplyTemplate();

            _elementWatermark = GetTemplateChild<ContentControl>(WatermarkElementName, false, ref errors);

            _elementContentElement = GetTemplateChild<ScrollViewer>(ContentElementElementName, true, ref errors);
            _elementFocusVisual = GetTemplateChild<FrameworkElement>(FocusVisualElementName, false, ref errors);
            _elementRootElement = GetTemplateChild<FrameworkElement>(RootElementElementName, true, ref errors);

            if (!string.IsNullOrEmpty(errors))
            {
                if (!DesignerProperties.GetIsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1TextBoxBase.\nDetails: {0}", errors));
            }
            else
            {
                ChangeVisualStateWatermark(false);
                OnAfterApplyTemplate();
            }
        }

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject templatePart = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templatePart, required, ref errors);
            return templatePart as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object templatePart = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, templatePart, required, ref errors);
            return templatePart as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == UIElement.IsFocusedProperty)
                OnIsFocusedPropertyChanged(this, e);
        }
    }
}
