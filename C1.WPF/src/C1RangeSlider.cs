using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using C1.Util.Licensing;

namespace C1.WPF
{
    /// <summary>
    /// Represents a control that allows users to select a range of values by moving the slider thumb.
    /// </summary>
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "ValidationStatesStates", Name = "Valid")]
    [TemplateVisualState(GroupName = "ValidationStatesStates", Name = "InvalidUnfocused")]
    [TemplateVisualState(GroupName = "ValidationStatesStates", Name = "InvalidFocused")]
    [StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
    [TemplatePart(Name = "LowerThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "UpperThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "MiddleThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "DecreaseRepeatButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "IncreaseRepeatButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "VerticalLowerThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "VerticalUpperThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "VerticalMiddleThumb", Type = typeof(Thumb))]
    [TemplatePart(Name = "VerticalDecreaseRepeatButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "VerticalIncreaseRepeatButton", Type = typeof(RepeatButton))]
    [TemplatePart(Name = "HorizontalTemplate", Type = typeof(Grid))]
    [TemplatePart(Name = "VerticalTemplate", Type = typeof(Grid))]
    [LicenseProvider()]
    public partial class C1RangeSlider : Control
    {
        #region Template part names.

        internal const string LowerThumbElementName = "LowerThumb";
        internal const string UpperThumbElementName = "UpperThumb";
        internal const string DecreaseRepeatButtonElementName = "DecreaseRepeatButton";
        internal const string IncreaseRepeatButtonElementName = "IncreaseRepeatButton";

        internal const string MiddleThumbElementName = "MiddleThumb";
        internal const string VerticalLowerThumbElementName = "VerticalLowerThumb";
        internal const string VerticalUpperThumbElementName = "VerticalUpperThumb";
        internal const string VerticalMiddleThumbElementName = "VerticalMiddleThumb";
        internal const string VerticalDecreaseRepeatButtonElementName = "VerticalDecreaseRepeatButton";
        internal const string VerticalIncreaseRepeatButtonElementName = "VerticalIncreaseRepeatButton";

        internal const string HorizontalTemplateElementName = "HorizontalTemplate";
        internal const string VerticalTemplateElementName = "VerticalTemplate";

        #endregion

        #region Global fields.

        private double _dragValue;
        private bool _isTrackUpdateAllowed;
        private bool _isEventFiringAllowed;
        private double _middleDragValue;
        private bool _isCoercingValue;

        internal bool _isLoaded;

        internal Thumb _elementLowerThumb;
        internal Thumb _elementUpperThumb;
        internal RepeatButton _elementDecreaseRepeatButton;
        internal RepeatButton _elementIncreaseRepeatButton;

        internal Thumb _elementMiddleThumb;
        internal Thumb _elementVerticalLowerThumb;
        internal Thumb _elementVerticalUpperThumb;
        internal Thumb _elementVerticalMiddleThumb;
        internal RepeatButton _elementVerticalDecreaseRepeatButton;
        internal RepeatButton _elementVerticalIncreaseRepeatButton;

        internal Grid _elementHorizontalTemplate;
        internal Grid _elementVerticalTemplate;

        #endregion

        #region Ctor.

        /// <summary>
        /// Creates an instance of the <see cref="C1RangeSlider"/> class.
        /// </summary>
        public C1RangeSlider()
        {
            _throwOrientationChanged = true;
            _throwIsMouseOverChanged = true;

            DefaultStyleKey = typeof(C1RangeSlider);

            // When the control is constructed, a Loaded event is handled
            // and the visual state is selected then.
            Loaded += (s, e) =>
            {
                this.ChangeVisualStateCommon(false);
                this.ChangeVisualStateFocus(false);
            };

            // When an IsEnable value is changed, specific visual state
            // is selected for the new value.
            IsEnabledChanged += (s, e) =>
            {
                this.ChangeVisualStateCommon(true);
            };

            // Sets all custom default values for the control.
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Initializes private fields.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // Prepare a license.
            LicenseHelper.License(typeof(C1RangeSlider), this);

            // Default values for private fields.
            _isTrackUpdateAllowed = true;
            _isEventFiringAllowed = true;

            // Process the OrientationChanged event.
            this.OrientationChanged += OnOrientationChanged;

            // Track layout should be refreshed on size changes of the C1RangeSlider.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                SizeChangedEventHandler handler = (s, e) =>
                    {
                        PlatformIndependent.C1BeginInvoke(this, new Action(() =>
                            {
                                this.UpdateTrackLayout();
                            }));
                    };
                this.SizeChanged += handler;
            }
        }

        #endregion

        #region Part initializers.

        /// <summary>
        /// Initializes the LowerThumb part.
        /// </summary>
        private void InitializeLowerThumbPart()
        {
            _elementLowerThumb.DragStarted += (s, e) =>
            {
                this.OnThumbDragStarted(_elementLowerThumb, e, true);
            };
            _elementLowerThumb.DragDelta += (s, e) =>
            {
                this.OnThumbDragDelta(e, true);
            };
            _elementLowerThumb.KeyDown += _elementThumb_KeyDown;

            this.BindTabStop(_elementLowerThumb);
        }

        /// <summary>
        /// Initializes the VerticalLowerThumb part.
        /// </summary>
        private void InitializeVerticalLowerThumbPart()
        {
            _elementVerticalLowerThumb.DragStarted += (s, e) =>
            {
                this.OnThumbDragStarted(_elementVerticalLowerThumb, e, true);
            };
            _elementVerticalLowerThumb.DragDelta += (s, e) =>
            {
                this.OnThumbDragDelta(e, true);
            };
            _elementVerticalLowerThumb.KeyDown += _elementThumb_KeyDown;

            this.BindTabStop(_elementVerticalLowerThumb);
        }

        /// <summary>
        /// Initializes thumb of UpperThumb part.
        /// </summary>
        private void InitializeUpperThumbPart()
        {
            _elementUpperThumb.DragStarted += (s, e) =>
            {
                this.OnThumbDragStarted(_elementUpperThumb, e, false);
            };
            _elementUpperThumb.DragDelta += (s, e) =>
            {
                this.OnThumbDragDelta(e, false);
            };
            _elementUpperThumb.KeyDown += _elementThumb_KeyDown;
            this.BindTabStop(_elementUpperThumb);
        }

        /// <summary>
        /// Initializes thumb of VerticalUpperThumb part.
        /// </summary>
        private void InitializeVerticalUpperThumbPart()
        {
            _elementVerticalUpperThumb.DragStarted += (s, e) =>
            {
                this.OnThumbDragStarted(_elementVerticalUpperThumb, e, false);
            };
            _elementVerticalUpperThumb.DragDelta += (s, e) =>
            {
                this.OnThumbDragDelta(e, false);
            };
            _elementVerticalUpperThumb.KeyDown += _elementThumb_KeyDown;
            this.BindTabStop(_elementVerticalUpperThumb);
        }

        /// <summary>
        /// Initializes the MiddleThumb part.
        /// </summary>
        private void InitializeMiddleThumbPart()
        {
            _elementMiddleThumb.DragStarted += (s, e) =>
            {
                this.Focus();
                _middleDragValue = this.LowerValue;
            };
            _elementMiddleThumb.DragDelta += (s, e) =>
            {
                this.OnMiddleThumbDragDelta(e);
            };
        }

        /// <summary>
        /// Initializes the VerticalMiddleThumb part.
        /// </summary>
        private void InitializeVerticalMiddleThumbPart()
        {
            _elementVerticalMiddleThumb.DragStarted += (s, e) =>
            {
                this.Focus();
                _middleDragValue = this.LowerValue;
            };
            _elementVerticalMiddleThumb.DragDelta += (s, e) =>
            {
                this.OnMiddleThumbDragDelta(e);
            };
        }

        /// <summary>
        /// Initializes the DecreaseRepeatButton part.
        /// </summary>
        private void InitializeDecreaseRepeatButtonPart()
        {
            _elementDecreaseRepeatButton.Click += (s, e) =>
            {
                this.LowerValue -= this.ValueChange;
            };
            _elementDecreaseRepeatButton.Delay = this.Delay;
            _elementDecreaseRepeatButton.Interval = this.Interval;
        }

        /// <summary>
        /// Initializes the VerticalDecreaseRepeatButton part.
        /// </summary>
        private void InitializeVerticalDecreaseRepeatButtonPart()
        {
            _elementVerticalDecreaseRepeatButton.Click += (s, e) =>
            {
                this.LowerValue -= this.ValueChange;
            };
            _elementVerticalDecreaseRepeatButton.Delay = this.Delay;
            _elementVerticalDecreaseRepeatButton.Interval = this.Interval;
        }

        /// <summary>
        /// Initializes the IncreaseRepeatButton part.
        /// </summary>
        private void InitializeIncreaseRepeatButtonPart()
        {
            _elementIncreaseRepeatButton.Click += (s, e) =>
            {
                this.UpperValue += this.ValueChange;
            };
            _elementIncreaseRepeatButton.Delay = this.Delay;
            _elementIncreaseRepeatButton.Interval = this.Interval;
        }

        /// <summary>
        /// Initializes the VerticalIncreaseRepeatButton part.
        /// </summary>
        private void InitializeVerticalIncreaseRepeatButtonPart()
        {
            _elementVerticalIncreaseRepeatButton.Click += (s, e) =>
            {
                this.UpperValue += this.ValueChange;
            };
            _elementVerticalIncreaseRepeatButton.Delay = this.Delay;
            _elementVerticalIncreaseRepeatButton.Interval = this.Interval;
        }

        #endregion

        #region Utility.

        /// <summary>
        /// Initializes binding between TabStop property to replace focus on the same underlying elements.
        /// </summary>
        /// <param name="control">
        /// Control to bind TabStop property.
        /// </param>
        private void BindTabStop(Control control)
        {
            // set TabStop binding
            Binding tabStopBinding = new Binding("IsTabStop");
            tabStopBinding.Source = this;
            control.SetBinding(Control.IsTabStopProperty, tabStopBinding);
        }

        /// <summary>
        /// Occurs when the UpperValue property changes.
        /// </summary>
        public event EventHandler UpperValueChanged;

        /// <summary>
        /// Raises the UpperValueChanged event.
        /// </summary>
        /// <param name="e">
        ///  Event arguments used by an event handler for an event that does not generate data.
        /// </param>
        protected virtual void OnUpperValueChanged(EventArgs e)
        {
            if (this.UpperValueChanged != null)
            {
                this.UpperValueChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when LowerValue property changes.
        /// </summary>
        public event EventHandler LowerValueChanged;

        /// <summary>
        /// Raises the LowerValueChanged event.
        /// </summary>
        /// <param name="e">
        ///  Event arguments used by an event handler for an event that does not generate data.
        /// </param>
        protected virtual void OnLowerValueChanged(EventArgs e)
        {
            if (this.LowerValueChanged != null)
            {
                this.LowerValueChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when LowerValue or UpperValue has changed.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        /// <param name="e">
        ///  Event arguments used by an event handler for an event that does not generate data.
        /// </param>
        protected virtual void OnValueChanged(EventArgs e)
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, e);
            }
        }

        #endregion

        #region Thumbs'/MiddleThumb's processing.

        /// <summary>
        /// Processes DragDelta event of any middle Thumb (horizontal or vertical).
        /// </summary>
        /// <param name="e">
        /// Event data.
        /// </param>
        private void OnMiddleThumbDragDelta(DragDeltaEventArgs e)
        {
            double change;
            if (this.Orientation == Orientation.Horizontal)
            {
                change = this.PixelsToUnits(e.HorizontalChange);
            }
            else
            {
                change = this.PixelsToUnits(-e.VerticalChange);
            }

            if (!double.IsNaN(change) && !double.IsInfinity(change))
            {
                _middleDragValue += change;

                double val1 = this.Minimum;
                double val2 = this.Maximum - (this.UpperValue - this.LowerValue);
                double val = Math.Min(val2, Math.Max(val1, (_middleDragValue)));

                if (val != this.LowerValue)
                {
                    double diff = Math.Abs(this.LowerValue - val);
                    _isTrackUpdateAllowed = _isEventFiringAllowed = false;
                    if (val < this.LowerValue)
                    {
                        this.LowerValue = Math.Round(this.LowerValue - diff, 10);
                        this.UpperValue = Math.Round(this.UpperValue - diff, 10);
                    }
                    else
                    {
                        this.UpperValue = Math.Round(this.UpperValue + diff, 10);
                        this.LowerValue = Math.Round(this.LowerValue + diff, 10);
                    }

                    _isTrackUpdateAllowed = _isEventFiringAllowed = true;
                    this.OnUpperValueChanged(EventArgs.Empty);
                    this.OnLowerValueChanged(EventArgs.Empty);
                    this.OnValueChanged(EventArgs.Empty);
                    this.UpdateTrackLayout();
                }
            }
        }

        /// <summary>
        /// Processes DragStarted event for standard Thumbs (excluding MiddleThumb).
        /// </summary>
        /// <param name="sender">
        /// Thumb, which is called event.
        /// </param>
        /// <param name="e">
        /// Event data.
        /// </param>
        /// <param name="lower">
        /// If true, indicates that drag is processing for LowerThumb or VerticalLoverThumb.
        /// Otherwise, it is assumed that drag is processing for UpperThumb or VerticalUpperThumb.
        /// </param>
        private void OnThumbDragStarted(Thumb sender, DragStartedEventArgs e, bool lower)
        {
            sender.Focus();
            _dragValue = lower ? this.LowerValue : this.UpperValue;
        }

        /// <summary>
        /// Processes DragDelta event for standard Thumbs (excluding MiddleThumb).
        /// </summary>
        /// <param name="e">
        /// Event data.
        /// </param>
        /// <param name="lower">
        /// If true, indicates that drag is processing to LowerThumb or VerticalLoverThumb.
        /// Otherwise, it is assumed that drag is processing to UpperThumb or VerticalUpperThumb.
        /// </param>
        private void OnThumbDragDelta(DragDeltaEventArgs e, bool lower)
        {
            double change;
            if (this.Orientation == Orientation.Horizontal)
            {
                change = this.PixelsToUnits(e.HorizontalChange);
            }
            else
            {
                change = this.PixelsToUnits(-e.VerticalChange);
            }

            if (!double.IsNaN(change) && !double.IsInfinity(change))
            {
                _dragValue += change;

                double val1 = lower ? this.Minimum : this.LowerValue;
                double val2 = lower ? this.UpperValue : this.Maximum;
                double val = Math.Min(val2, Math.Max(val1, _dragValue));

                if (lower && val != this.LowerValue)
                {
                    this.LowerValue = val;
                    _middleDragValue = val;
                }
                else if (!lower && val != this.UpperValue)
                {
                    this.UpperValue = val;
                }
            }
        }

        #endregion

        #region Property change implementing handlers.

        /// <summary>
        /// This method is called when dependency property Maximum is changed.
        /// </summary>
        /// <param name="oldValue">
        /// Old value of this property.
        /// </param>
        private void OnMaximumChanged(double oldValue)
        {
            double val = Math.Max(this.Minimum, this.Maximum);
            if (this.Maximum != oldValue)
            {
                _isTrackUpdateAllowed = false;
                if (this.Maximum != val)
                {
                    this.Maximum = val;
                }

                this.LowerValue = Math.Min(this.LowerValue, this.Maximum);
                this.UpperValue = Math.Min(this.UpperValue, this.Maximum);
                _isTrackUpdateAllowed = true;
                this.UpdateTrackLayout();
            }
        }

        /// <summary>
        /// This method is called when dependency property Minimum is changed.
        /// </summary>
        /// <param name="oldValue">
        /// Old value of this property.
        /// </param>
        private void OnMinimumChanged(double oldValue)
        {
            double val = Math.Min(this.Maximum, this.Minimum);
            if (this.Minimum != oldValue)
            {
                _isTrackUpdateAllowed = false;
                if (this.Minimum != val)
                {
                    this.Minimum = val;
                }

                this.UpperValue = Math.Max(this.UpperValue, this.Minimum);
                this.LowerValue = Math.Max(this.LowerValue, this.Minimum);
                _isTrackUpdateAllowed = true;
                this.UpdateTrackLayout();
            }
        }

        /// <summary>
        /// This method is called when dependency property LowerValue is changed.
        /// </summary>
        /// <param name="oldValue">
        /// Old value of this property.
        /// </param>
        private void OnLowerValueChanged(double oldValue)
        {
            if (!_isCoercingValue)
            {
                this.ValidateValueChanged(oldValue, this.LowerValue, true);
            }
        }

        /// <summary>
        /// This method is called when dependency property UpperValue is changed.
        /// </summary>
        /// <param name="oldValue">
        /// Old value of this property.
        /// </param>
        private void OnUpperValueChanged(double oldValue)
        {
            if (!_isCoercingValue)
            {
                this.ValidateValueChanged(oldValue, this.UpperValue, false);
            }
        }

        /// <summary>
        /// Performs actions after calling ApplyTemlate() method.
        /// </summary>
        /// <remarks>
        /// Is called after initialization parts.
        /// </remarks>
        private void OnAfterApplyTemplate()
        {
            this.OnOrientationChanged(null, null);
            this.UpdateTrackLayout();
        }

        /// <summary>
        /// This method is called when dependency property Orientation is changed.
        /// </summary>
        /// <param name="sender">
        /// Sender of the method call.
        /// </param>
        /// <param name="e">
        /// Event data.
        /// </param>
        private void OnOrientationChanged(object sender, PropertyChangedEventArgs<Orientation> e)
        {
            if (_isLoaded)
            {
                if (this._elementHorizontalTemplate != null)
                {
                    this._elementHorizontalTemplate.Visibility = ((this.Orientation == Orientation.Horizontal) ? Visibility.Visible : Visibility.Collapsed);
                }

                if (this._elementVerticalTemplate != null)
                {
                    this._elementVerticalTemplate.Visibility = ((this.Orientation == Orientation.Horizontal) ? Visibility.Collapsed : Visibility.Visible);
                }

                this.UpdateTrackLayout();
            }
        }

        #endregion

        #region Event handling infrastructure.

        private void _elementThumb_KeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && this.IsEnabled)
            {
                bool isLower = (sender == this._elementLowerThumb || sender == this._elementVerticalLowerThumb);
                bool isUpper = (sender == this._elementUpperThumb || sender == this._elementVerticalUpperThumb);

                if (e.Key == Key.Left || e.Key == Key.Down)
                {
                    if (isLower)
                    {
                        this.LowerValue -= this.SmallValueChange;
                    }
                    else if (isUpper)
                    {
                        this.UpperValue -= this.SmallValueChange;
                    }
                }
                else if (e.Key == Key.Right || e.Key == Key.Up)
                {
                    if (isLower)
                    {
                        this.LowerValue += this.SmallValueChange;
                    }
                    else if (isUpper)
                    {
                        this.UpperValue += this.SmallValueChange;
                    } 
                }
                else if (e.Key == Key.Home)
                {
                    if (isLower)
                    {
                        this.LowerValue = this.Minimum;
                    }
                    else if (isUpper)
                    {
                        this.UpperValue = this.Minimum;
                    }
                }
                else if (e.Key == Key.End)
                {
                    if (isLower)
                    {
                        this.LowerValue = this.Maximum;
                    }
                    else if (isUpper)
                    {
                        this.UpperValue = this.Maximum;
                    }
                }
            }
        }

        #endregion

        #region Utility.

        /// <summary>
        /// Changes control property (LowerValue or UpperValue) to acceptable value in the specified boundaries.
        /// </summary>
        /// <param name="oldValue">
        /// Old control property value.
        /// </param>
        /// <param name="newValue">
        /// New control property value.
        /// </param>
        /// <param name="lower">
        /// If true, it is assumed that LowerValue control property is validated, otherwise UpperValue is validated.
        /// </param>
        private void ValidateValueChanged(double oldValue, double newValue, bool lower)
        {
            _isCoercingValue = true;
            double val1 = lower ? this.Minimum : this.LowerValue;
            double val2 = lower ? this.UpperValue : this.Maximum;
            double val = Math.Min(val2, Math.Max(val1, newValue));

            if (newValue != oldValue)
            {
                if (lower)
                {
                    this.LowerValue = val;
                    this.UpdateTrackLayout();
                    if (val != oldValue && _isEventFiringAllowed)
                    {
                        this.OnLowerValueChanged(EventArgs.Empty);
                        this.OnValueChanged(EventArgs.Empty);
                    }
                }
                else
                {
                    this.UpperValue = val;
                    this.UpdateTrackLayout();
                    if (val != oldValue && _isEventFiringAllowed)
                    {
                        this.OnUpperValueChanged(EventArgs.Empty);
                        this.OnValueChanged(EventArgs.Empty);
                    }
                }
            }

            _isCoercingValue = false;
        }

        #endregion 

        /// <summary>
        /// Updates layout of the horizontal middle track and horizontal thumbs track according
        /// to the current control property values (LowerValue and UpperValue).
        /// </summary>
        private void UpdateHorizontalTrackLayout()
        {
            // WPF only!!
            if (this._elementHorizontalTemplate.ColumnDefinitions != null && this._elementHorizontalTemplate.ColumnDefinitions.Count == 5)
            {
                this._elementHorizontalTemplate.ColumnDefinitions[0].Width = new GridLength(this.LowerValue - this.Minimum, GridUnitType.Star);
                this._elementHorizontalTemplate.ColumnDefinitions[2].Width = new GridLength(this.UpperValue - this.LowerValue, GridUnitType.Star);
                this._elementHorizontalTemplate.ColumnDefinitions[4].Width = new GridLength(this.Maximum - this.UpperValue, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Updates layout of the vertical middle track and vertical thumbs track according
        /// to the current control property values (LowerValue and UpperValue).
        /// </summary>
        private void UpdateVerticalTrackLayout()
        {
            // WPF only!!
            if (this._elementVerticalTemplate.RowDefinitions != null && this._elementVerticalTemplate.RowDefinitions.Count == 5)
            {
                this._elementVerticalTemplate.RowDefinitions[4].Height = new GridLength(this.LowerValue - this.Minimum, GridUnitType.Star);
                this._elementVerticalTemplate.RowDefinitions[2].Height = new GridLength(this.UpperValue - this.LowerValue, GridUnitType.Star);
                this._elementVerticalTemplate.RowDefinitions[0].Height = new GridLength(this.Maximum - this.UpperValue, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Updates layout of thumbs tracks according to the current control property values (LowerValue and UpperValue).
        /// </summary>
        protected virtual void UpdateTrackLayout()
        {
            // UpdateTrack layout should be called only if C1RangeSlider has been loaded and 
            // _isTrackUpdateAllowed has been enabled.
            if (this._isLoaded && this._isTrackUpdateAllowed)
            {
                // UpdateTrack values for horizontal drawing.
                if (this.Orientation == Orientation.Horizontal && this._elementHorizontalTemplate != null)
                {
                    UpdateHorizontalTrackLayout();
                }

                // UpdateTrack values for vertical drawing.
                if (this.Orientation == Orientation.Vertical && this._elementVerticalTemplate != null)
                {
                    UpdateVerticalTrackLayout();
                }
            }
        }

        /// <summary>
        /// Converts mouse drag CHANGE (in pixels) to the difference between Maximum and Minimum control values (in units).
        /// </summary>
        /// <param name="pixels">
        /// Pixels drag change.
        /// </param>
        /// <returns>
        /// Convertion result in units.
        /// </returns>
        private double PixelsToUnits(double pixels)
        {
            double length = this.Orientation == Orientation.Vertical ? this.ActualHeight : this.ActualWidth;

            length -= this.Orientation == Orientation.Vertical ? this._elementVerticalLowerThumb.ActualHeight : this._elementLowerThumb.ActualWidth;
            length -= this.Orientation == Orientation.Vertical ? this._elementVerticalUpperThumb.ActualHeight : this._elementUpperThumb.ActualWidth;

            return pixels * (this.Maximum - this.Minimum) / length;
        }

        /// <summary>
        /// Changes visual state (CommonStates group) of the C1RangeSlider according use of "MouseOver" and "Normal" state.
        /// </summary>
        /// <param name="useTransitions">
        /// Indicates whether animation transition should be used in changing states. 
        /// </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!this.IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }

            if (this.IsEnabled && (this.IsMouseOver || this.ForceMouseOver))
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }

            if (this.IsEnabled && !this.IsMouseOver && !this.ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Changes visual state (FocusStates group) of the C1RangeSlider according use of "Focus" and "Unfocus" state.
        /// </summary>
        /// <param name="useTransitions">
        /// Indicates whether animation transition should be used in changing states. 
        /// </param>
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
    }
}
