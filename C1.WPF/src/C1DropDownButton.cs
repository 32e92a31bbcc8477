/*
 * Implements a headered control whose template provides an arrow ToggleButton and a Popup that
 * holds the drop-down content. IsDropDownOpen is the single open/closed state. Checking the arrow,
 * the popup closing, a click elsewhere in the root visual and losing keyboard focus all write to
 * it. Its change handler then pushes the value back to the popup and arrow, with _isToggling
 * stopping the events this raises from feeding back. OnApplyTemplate must run first: until it sets
 * _isLoaded, changes to IsDropDownOpen are stored but not shown. Placement is delegated to a
 * C1RelativePopup, which asks GetPreferedLocations for candidate anchor pairs each time it
 * positions the popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Linq;


namespace C1.WPF
{
    /// <summary>
    /// Carries a drop-down width and height as plain auto properties, both 0 by default.
    /// </summary>
    public class PrepareDropDownEventArgs : EventArgs
    {
        public double DropDownWidth
        {
            get;
            set;
        }

        public double DropDownHeight
        {
            get;
            set;
        }

        public PrepareDropDownEventArgs()
        {
        }
    }

    /// <summary>
    /// C1DropDownButton
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Closed", GroupName = "DropDownOpenStates")]
    [TemplateVisualState(Name = "Opened", GroupName = "DropDownOpenStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    [TemplatePart(Name = ArrowToggleElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = DropDownPopupElementName, Type = typeof(Popup))]
    [StyleTypedPropertyAttribute(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    [LicenseProvider]
    public class C1DropDownButton : C1HeaderedContentControl
    {
        #region Nested Classes

        /// <summary>
        /// These names must match the x:Name values in the control template and the TemplatePart
        /// attributes above.
        /// </summary>
        internal const string ArrowToggleElementName = "ArrowToggle";
        internal const string DropDownPopupElementName = "DropDownPopup";

        #endregion ' Nested Classes

        #region fields
        /// <summary>
        /// Created once the popup part is found. It is asked to recompute the popup position just
        /// before each opening.
        /// </summary>
        private C1RelativePopup _relPopup;
        /// <summary>
        /// True only while UpdateIsDropDownOpen writes to the arrow and popup. arrow_Toggle and
        /// _popup_Closed check it so that the Checked, Unchecked and Closed events raised by those
        /// writes do not set IsDropDownOpen again.
        /// </summary>
        private bool _isToggling;

        private Popup _autoClosePopup;
        /// <summary>
        /// Root visual whose mouse and focus events are subscribed while the drop-down is open.
        /// Being non-null means those handlers are attached, so they are never attached twice.
        /// </summary>
        private FrameworkElement _root;
        private Canvas _canvas;
        #endregion

        /// <summary>
        /// True after a template step found no errors. UpdateIsDropDownOpen touches the template
        /// parts only while this is true, and both parts were looked up as required.
        /// </summary>
        internal bool _isLoaded = false;
        internal ToggleButton _elementArrowToggle;
        internal Popup _elementDropDownPopup;

        #region Properties

        #region IsDropDownOpen Property
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(C1DropDownButton), new PropertyMetadata(false, OnIsDropDownOpenPropertyChanged));

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

        /// <summary>
        /// The call below can itself change IsDropDownOpen, because a disabled control is forced
        /// closed, and that nested change runs this handler fully. Example: set true on a disabled,
        /// loaded control. The nested run closes the popup, raises true→false and goes to Closed.
        /// Back here, IsDropDownOpen is false while NewValue is true, so this outer run returns,
        /// and listeners never see the false→true that was overruled.
        /// </summary>
        private static void OnIsDropDownOpenPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as C1DropDownButton;

            var oldValue = (bool)e.OldValue;

            dropDownButton.OnIsDropDownOpenChanged(oldValue);
            if (dropDownButton.IsDropDownOpen != (bool)e.NewValue)
                return;


            // Listeners are notified only after the popup and arrow already reflect the new value.
            if (dropDownButton.IsDropDownOpenChanged != null && dropDownButton._throwIsDropDownOpenChanged)
            {
                dropDownButton.IsDropDownOpenChanged(dropDownButton, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }

            dropDownButton.ChangeVisualStateDropDownOpen(true);
        }


        private void OnIsDropDownOpenChanged(bool oldValue)
        {
            UpdateIsDropDownOpen();
        }

        /// <summary>
        /// Also handles a value set before the template existed: OnAfterApplyTemplate calls this
        /// method again once the parts are available.
        /// </summary>
        private void UpdateIsDropDownOpen()
        {
            // Enforces that a disabled control is never open. The assignment re-enters
            // OnIsDropDownOpenPropertyChanged before the code below runs.
            if (!IsEnabled)
                IsDropDownOpen = false;

            _isToggling = true;
            if (_isLoaded)
            {
                if (IsDropDownOpen)
                {
                    // Order matters when opening. The root handlers are attached first, the
                    // position is computed before IsOpen so the popup appears in place, and the
                    // arrow is checked last. Its Checked event is ignored because _isToggling is
                    // set.
                    ShowAutoClosePopup();
                    if (_relPopup != null) _relPopup.UpdateLocation(true);
                    _elementDropDownPopup.IsOpen = true;
                    _elementArrowToggle.IsChecked = true;
                }
                else
                {
                    HideAutoClosePopup();
                    // Closing the popup raises Closed, which _popup_Closed ignores while
                    // _isToggling is true.
                    if (_elementDropDownPopup != null)
                        _elementDropDownPopup.IsOpen = false;
                    _elementArrowToggle.IsChecked = false;
                }
            }

            _isToggling = false;
        }
        #endregion // IsDropDownOpen Property

        #region DropDownHeight Property
        /// <summary>
        /// Default NaN; the maximum sizes below default to infinity and the minimum sizes to 0.
        /// </summary>
        public static readonly DependencyProperty DropDownHeightProperty = DependencyProperty.Register(
            "DropDownHeight", typeof(Double), typeof(C1DropDownButton), new PropertyMetadata(Double.NaN));

        /// <summary>
        /// Gets or sets the height of the drop-down list.
        /// </summary>
        public Double DropDownHeight
        {
            get { return (Double)GetValue(DropDownHeightProperty); }
            set { SetValue(DropDownHeightProperty, value); }
        }
        #endregion // DropDownHeight Property

        #region DropDownWidth Property
        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register(
            "DropDownWidth", typeof(Double), typeof(C1DropDownButton), new PropertyMetadata(Double.NaN));

        /// <summary>
        /// Gets or sets the width of the drop-down list.
        /// </summary>
        public Double DropDownWidth
        {
            get { return (Double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }
        #endregion // DropDownWidth Property

        #region MaxDropDownHeight Property
        public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register(
            "MaxDropDownHeight", typeof(Double), typeof(C1DropDownButton), new PropertyMetadata(Double.PositiveInfinity));

        /// <summary>
        /// Gets or sets the maximum height of the drop-down list.
        /// </summary>
        public Double MaxDropDownHeight
        {
            get { return (Double)GetValue(MaxDropDownHeightProperty); }
            set { SetValue(MaxDropDownHeightProperty, value); }
        }
        #endregion // MaxDropDownHeight Property

        #region MaxDropDownWidth Property
        public static readonly DependencyProperty MaxDropDownWidthProperty = DependencyProperty.Register(
            "MaxDropDownWidth", typeof(Double), typeof(C1DropDownButton), new PropertyMetadata(Double.PositiveInfinity));

        /// <summary>
        /// Gets or sets the maximum width of the drop-down list.
        /// </summary>
        public Double MaxDropDownWidth
        {
            get { return (Double)GetValue(MaxDropDownWidthProperty); }
            set { SetValue(MaxDropDownWidthProperty, value); }
        }
        #endregion // MaxDropDownWidth Property

        #region MinDropDownHeight Property
        public static readonly DependencyProperty MinDropDownHeightProperty = DependencyProperty.Register(
            "MinDropDownHeight", typeof(Double), typeof(C1DropDownButton), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the minimum height of the drop-down list.
        /// </summary>
        public Double MinDropDownHeight
        {
            get { return (Double)GetValue(MinDropDownHeightProperty); }
            set { SetValue(MinDropDownHeightProperty, value); }
        }
        #endregion // MinDropDownHeight Property

        #region MinDropDownWidth Property
        public static readonly DependencyProperty MinDropDownWidthProperty = DependencyProperty.Register(
            "MinDropDownWidth", typeof(Double), typeof(C1DropDownButton), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the minimum width of the drop-down list.
        /// </summary>
        public Double MinDropDownWidth
        {
            get { return (Double)GetValue(MinDropDownWidthProperty); }
            set { SetValue(MinDropDownWidthProperty, value); }
        }
        #endregion // MinDropDownWidth Property

        #region DropDownDirection Property
        /// <summary>
        /// Read by GetPreferedLocations each time the popup is positioned, so a change takes effect
        /// on the next opening or relocation.
        /// </summary>
        public DropDownDirection DropDownDirection
        {
            get { return (DropDownDirection)GetValue(DropDownDirectionProperty); }
            set { SetValue(DropDownDirectionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DropDownDirection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DropDownDirectionProperty =
            DependencyProperty.Register("DropDownDirection", typeof(DropDownDirection), typeof(C1DropDownButton), new PropertyMetadata(DropDownDirection.BelowOrAbove, OnDropDownDirectionPropertyChanged));


        private static void OnDropDownDirectionPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as C1DropDownButton;

            var oldValue = (DropDownDirection)e.OldValue;

            dropDownButton.OnDropDownDirectionChanged(oldValue);
        }


        private void OnDropDownDirectionChanged(DropDownDirection oldValue)
        {

        }
        #endregion // DropDownDirection Property

        #region AutoClose Property
        /// <summary>
        /// Defaults to false. When false, clicks elsewhere in the root are ignored, but losing
        /// keyboard focus still closes the drop-down through root_LostKeyboardFocus.
        /// </summary>
        public bool AutoClose
        {
            get { return (bool)GetValue(AutoCloseProperty); }
            set { SetValue(AutoCloseProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AutoClose.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutoCloseProperty =
            DependencyProperty.Register("AutoClose", typeof(bool), typeof(C1DropDownButton), new PropertyMetadata(false));
        #endregion // AutoClose Property

        #region FocusCuesVisibility Property
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for FocusCuesVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1DropDownButton), new PropertyMetadata(Visibility.Visible));


        #endregion // FocusCuesVisibility Property

        #region DisabledCuesVisibility Property
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DisabledCuesVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1DropDownButton), new PropertyMetadata(Visibility.Visible));

        #endregion // DisabledCuesVisibility Property

        #region IsMouseOver Property

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        /// <summary>
        /// Called from OnPropertyChanged, because UIElement owns IsMouseOverProperty. It raises
        /// IsMouseOverChanged and then moves the common visual state.
        /// </summary>
        private static void OnIsMouseOverPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as C1DropDownButton;

            if (dropDownButton.IsMouseOverChanged != null && dropDownButton._throwIsMouseOverChanged)
            {
                dropDownButton.IsMouseOverChanged(dropDownButton, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }

            dropDownButton.ChangeVisualStateCommon(true);
        }
        #endregion // IsMouseOver Property

        #region ForceMouseOver Property
        /// <summary>
        /// When true, the MouseOver state is shown even without the pointer over the control. The
        /// metadata sets only a callback, so the default is false.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ForceMouseOver.  This enables animation, styling, binding, etc...
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1DropDownButton), new PropertyMetadata(OnForceMouseOverPropertyChanged));

        private static void OnForceMouseOverPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as C1DropDownButton;

            dropDownButton.ChangeVisualStateCommon(true);
        }
        #endregion // ForceMouseOver Property


        private static void OnIsFocusedPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as C1DropDownButton;

            dropDownButton.ChangeVisualStateFocus(true);
        }

        #region ValidationDecoratorStyle Property
        public Style ValidationDecoratorStyle
        {
            get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
            set { SetValue(ValidationDecoratorStyleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ValidationDecoratorStyle.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValidationDecoratorStyleProperty =
            DependencyProperty.Register("ValidationDecoratorStyle", typeof(Style), typeof(C1DropDownButton), null);
        #endregion // ValidationDecoratorStyle Property

        #region MouseOverBrush Property
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MouseOverBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1DropDownButton), null);
        #endregion // MouseOverBrush Property

        #region PressedBrush Property
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PressedBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1DropDownButton), null);
        #endregion // PressedBrush Property

        #region FocusBrush Property
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

        // Using a DependencyProperty as the backing store for FocusBrush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1DropDownButton), null);
        #endregion // FocusBrush Property

        #endregion Properties

        #region constructor
        /// <summary>
        /// The notify flags are set before anything can change a property, so every later change
        /// raises its event.
        /// </summary>
        public C1DropDownButton()
        {
            _throwIsDropDownOpenChanged = true;
            _throwIsMouseOverChanged = true;
            DefaultStyleKey = typeof(C1DropDownButton);
            // On load, states are applied without transitions, so the control appears in its
            // current state without animating into it.
            Loaded += (s, e) =>
            {
                ChangeVisualStateDropDownOpen(false);
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);
            };
            IsEnabledChanged += (s, e) =>
            {
                ChangeVisualStateCommon(true);
            };

            // Runs after the visual-state handler is attached, so two IsEnabledChanged handlers
            // exist: one updates the state and one closes the drop-down.
            SetCustomDefaultValues();
        }

        #endregion // constructor
        #region events

        #endregion // events
        #region overrides

        /// <summary>
        /// Called when the <see cref="C1DropDownButton"/> visual tree is attached
        /// to the document format presenter. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = String.Empty;

            base.OnApplyTemplate();

            // Set before the parts are looked up and cleared again if any lookup reported an
            // error. In design mode it just stays false, so the drop-down never opens there.
            _isLoaded = true;
            _elementArrowToggle = GetTemplateChild<ToggleButton>(ArrowToggleElementName, true, ref errors);
            if (_elementArrowToggle != null)
                InitializeArrowTogglePart();
            _elementDropDownPopup = GetTemplateChild<Popup>(DropDownPopupElementName, true, ref errors);
            if (_elementDropDownPopup != null)
                InitializeDropDownPopupPart();

            if (!String.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1DropDownButton.\nDetails: {0}", errors));
                }
            }
            else
            {
                // States are applied without transitions because the new template's visuals start
                // fresh.
                ChangeVisualStateDropDownOpen(false);

                ChangeVisualStateCommon(false);

                ChangeVisualStateFocus(false);

                // Applies an IsDropDownOpen value that was set before the template existed.
                OnAfterApplyTemplate();
            }
        }

        private void OnAfterApplyTemplate()
        {
            UpdateIsDropDownOpen();
        }

        private void SetCustomDefaultValues()
        {
            // IsEnabled is set before the close-on-disable handler is attached, so setting it here
            // does not run that handler.
            IsEnabled = true;
            IsTabStop = false;
            IsEnabledChanged += (a, b) => { IsDropDownOpen = false; };
        }

        private void InitializeArrowTogglePart()
        {
            // With three-state off, every click raises Checked or Unchecked, and those map
            // directly to open and close.
            _elementArrowToggle.IsThreeState = false;
            _elementArrowToggle.IsChecked = false;
            _elementArrowToggle.Checked += new RoutedEventHandler(arrow_Checked);
            _elementArrowToggle.Unchecked += new RoutedEventHandler(arrow_Unchecked);
        }

        private void InitializeDropDownPopupPart()
        {
            // The template's content is detached first because an element can have only one
            // logical parent. It can then become the content of the presenter that wraps it.
            var child = _elementDropDownPopup.Child;
            _elementDropDownPopup.Child = null;
            _elementDropDownPopup.Child = new C1RelativePopupPresenter
            {
                Content = child
            };
            _elementDropDownPopup.Closed += _popup_Closed;
            InitializeAutoClosePopup();
            // A callback is passed instead of a fixed list, so DropDownDirection is read again
            // each time a position is computed.
            _relPopup = new C1RelativePopup(this, () =>
            {
                return GetPreferedLocations();
            }, _elementDropDownPopup);

        }

        private void arrow_Unchecked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked are routed events. Checking OriginalSource skips events
            // bubbling up from toggle elements inside the arrow's content.
            if (e.OriginalSource == _elementArrowToggle)
                arrow_Toggle(false);
        }

        private void arrow_Checked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _elementArrowToggle)
                arrow_Toggle(true);
        }

        private void arrow_Toggle(bool open)
        {
            // Ignores the Checked or Unchecked events caused by UpdateIsDropDownOpen setting
            // IsChecked itself.
            if (_isToggling)
                return;
            IsDropDownOpen = open;
        }

        private void _popup_Closed(object sender, EventArgs e)
        {
            // Only a close from outside, for example by the popup's own StaysOpen handling, is
            // turned into IsDropDownOpen = false.
            if (!_isToggling)
                IsDropDownOpen = false;
        }

        /// <summary>
        /// Returns anchor pairs in order of preference. Each pair fixes a corner of this control to
        /// a corner of the popup; for example, BottomLeft to TopLeft puts the popup below and
        /// left-aligned. Directions that allow a fallback list four pairs, preferred side first;
        /// forced directions list two.
        /// </summary>
        protected virtual List<AnchorMatching> GetPreferedLocations()
        {
            var ret = new List<AnchorMatching>();
            switch (DropDownDirection)
            {
                case DropDownDirection.AboveOrBelow:
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.TopLeft,
                        MoveableElementAnchor = Anchor.BottomLeft
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.TopRight,
                        MoveableElementAnchor = Anchor.BottomRight
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.BottomLeft,
                        MoveableElementAnchor = Anchor.TopLeft
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.BottomRight,
                        MoveableElementAnchor = Anchor.TopRight
                    });
                    
                    break;
                case DropDownDirection.ForceAbove:
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.TopLeft,
                        MoveableElementAnchor = Anchor.BottomLeft
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.TopRight,
                        MoveableElementAnchor = Anchor.BottomRight
                    });
                    break;
                case DropDownDirection.BelowOrAbove:
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.BottomLeft,
                        MoveableElementAnchor = Anchor.TopLeft
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.BottomRight,
                        MoveableElementAnchor = Anchor.TopRight
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.TopLeft,
                        MoveableElementAnchor = Anchor.BottomLeft
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.TopRight,
                        MoveableElementAnchor = Anchor.BottomRight
                    });
                    break;
                case DropDownDirection.ForceBelow:
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.BottomLeft,
                        MoveableElementAnchor = Anchor.TopLeft
                    });
                    ret.Add(new AnchorMatching
                    {
                        FixedElementAnchor = Anchor.BottomRight,
                        MoveableElementAnchor = Anchor.TopRight
                    });
                    break;
            }
            // The first preference is appended again at the end. For example, BelowOrAbove yields
            // five entries, the last being BottomLeft/TopLeft. A direction with no case leaves the
            // list empty, and nothing is appended.
            if (ret.Count > 0)
                ret.Add(ret[0]);
            return ret;

        }

        private void HideAutoClosePopup()
        {
            // Does nothing when no handlers are attached, so closing twice is harmless.
            if (_root == null) return;
            _root.PreviewMouseLeftButtonDown -= root_MouseLeftButtonDown;
            _root.LostKeyboardFocus -= root_LostKeyboardFocus;
            _root = null;
        }

        private void ShowAutoClosePopup()
        {
            if (_root != null) return;
            // If the root visual is not a FrameworkElement, no handlers are attached and _root
            // stays null, so the next opening tries again.
            if ((_root = PlatformIndependent.C1GetRootVisual(this) as FrameworkElement) == null)
                return;
            _root.PreviewMouseLeftButtonDown += root_MouseLeftButtonDown;
            _root.LostKeyboardFocus += root_LostKeyboardFocus;
        }

        void root_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Closes only when no element holds keyboard focus at all. Moving focus to another
            // element keeps the drop-down open.
            if (Keyboard.FocusedElement == null)
                IsDropDownOpen = false;
        }

        private void InitializeAutoClosePopup()
        {
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AutoClose)
                _elementArrowToggle.IsChecked = false;
        }

        private void updateAutoClosePopupSize(object sender, SizeChangedEventArgs e)
        {
            var root = PlatformIndependent.C1GetRootVisual(this) as FrameworkElement;
            _canvas.Width = root.ActualWidth;
            _canvas.Height = root.ActualHeight;
        }

        /// <summary>
        /// Attached as a Preview handler on the root, so it runs before the clicked element sees
        /// the press.
        /// </summary>
        private void root_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!AutoClose || _elementDropDownPopup == null) return;
            var child = _elementDropDownPopup.Child;

            var orgSrc = e.OriginalSource as UIElement;
            // Clicks on the arrow are left to the toggle itself. Otherwise this handler would
            // close the drop-down and the toggle's click would reopen it.
            if (_elementArrowToggle != null && new Rect(_elementArrowToggle.RenderSize).Contains(e.GetPosition(_elementArrowToggle))) return;

            // A click counts as inside when the popup content is an ancestor of the clicked
            // element, or when the point falls within the content's bounds. With no content, any
            // click outside the arrow closes the drop-down.
            if (child == null || ((orgSrc == null || !child.IsAncestorOfPopupAware(orgSrc))
                && !new Rect(child.RenderSize).Contains(e.GetPosition(child))))
            {
                // Marking the press handled consumes it, so the click that closes the drop-down
                // does not also reach the element underneath.
                e.Handled = true;
                IsDropDownOpen = false;
            }
        }
        #endregion // overrides
        #region rendering methods
        /// <summary>
        /// Exactly one state of the DropDownOpenStates group is applied, matching IsDropDownOpen.
        /// </summary>
        protected void ChangeVisualStateDropDownOpen(bool useTransitions)
        {

            if (!IsDropDownOpen)
            {
                VisualStateHelper.GoToState(this, "Closed", useTransitions);
            }
            if (IsDropDownOpen)
            {
                VisualStateHelper.GoToState(this, "Opened", useTransitions);
            }
        }


        /// <summary>
        /// Disabled takes priority. An enabled control shows MouseOver when the pointer is over it
        /// or ForceMouseOver is set, and Normal otherwise, so exactly one state is chosen.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {

            if (!IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);

            }

            if (this.IsEnabled && (this.IsMouseOver || ForceMouseOver))
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);

            }

            if (this.IsEnabled && !this.IsMouseOver && !this.ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);

            }
        }

        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            if (!this.IsFocused)
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }
            if (this.IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
        }
        #endregion
        #region template methods
        /// <summary>
        /// Returns null when the child is missing or of another type. Any problem is appended to
        /// errors, and OnApplyTemplate checks that after all lookups.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        /// <summary>
        /// Looks the name up only in the given element's own Resources dictionary; the Storyboard
        /// overload below is a shorthand for this.
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            C1.WPF.ApplyTemplateHelper.VerifyTemplateChild(
                typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }


        /// <summary>
        /// Routes the inherited IsMouseOver and IsFocused changes to their handlers, because this
        /// class cannot register callbacks on those properties.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == UIElement.IsMouseOverProperty)
                OnIsMouseOverPropertyChanged(this, e);
            else if (e.Property == UIElement.IsFocusedProperty)
                OnIsFocusedPropertyChanged(this, e);
        }
        #endregion template methods
        #region internal variables
        /// <summary>
        /// Both are set true in the constructor; when false, the matching change event is not
        /// raised.
        /// </summary>
        private bool _throwIsDropDownOpenChanged;
        private bool _throwIsMouseOverChanged;
        #endregion // internal variables



    }
}
