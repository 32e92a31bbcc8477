using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF
{
    public partial class C1RangeSlider
    {
        #region Dependecy Properties.

        /// <summary>
        /// Identifies the Maximum dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(double),
                typeof(C1RangeSlider),
                new PropertyMetadata(100.0, OnMaximumPropertyChanged));

        /// <summary>
        /// Gets or sets the maximum selected value.
        /// </summary>
        public double Maximum
        {
            get
            {
                return (double)this.GetValue(MaximumProperty);
            }
            set
            {
                this.SetValue(MaximumProperty, value);
            }
        }

        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;

            c1RangeSlider.OnMaximumChanged(oldValue);
        }

        /// <summary>
        /// Identifies the Minimum dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(double),
                typeof(C1RangeSlider),
                new PropertyMetadata(0.0, OnMinimumPropertyChanged));

        /// <summary>
        /// Gets or sets the minimum selected value.
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)this.GetValue(MinimumProperty);
            }
            set
            {
                this.SetValue(MinimumProperty, value);
            }
        }

        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;

            c1RangeSlider.OnMinimumChanged(oldValue);
        }

        /// <summary>
        /// Identifies the LowerValue dependency property.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty = 
            DependencyProperty.Register(
                "LowerValue",
                typeof(double),
                typeof(C1RangeSlider),
                new PropertyMetadata(0.0, OnLowerValuePropertyChanged));

        /// <summary>
        /// Gets or sets the start of the selected values.
        /// </summary>
        public double LowerValue
        {
            get
            {
                return (double)this.GetValue(LowerValueProperty);
            }
            set
            {
                this.SetValue(LowerValueProperty, value);
            }
        }

        private static void OnLowerValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;

            c1RangeSlider.OnLowerValueChanged(oldValue);
        }

        /// <summary>
        /// Identifies the UpperValue dependency property.
        /// </summary>
        public static readonly DependencyProperty UpperValueProperty =
            DependencyProperty.Register(
                "UpperValue",
                typeof(double),
                typeof(C1RangeSlider),
                new PropertyMetadata(100.0, OnUpperValuePropertyChanged));

        /// <summary>
        /// Gets or sets the end of the selected value.
        /// </summary>
        public double UpperValue
        {
            get
            {
                return (double)this.GetValue(UpperValueProperty);
            }
            set
            {
                this.SetValue(UpperValueProperty, value);
            }
        }

        private static void OnUpperValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;
            var oldValue = (double)e.OldValue;

            c1RangeSlider.OnUpperValueChanged(oldValue);
        }

        /// <summary>
        /// Identifies the ValueChange dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueChangeProperty =
            DependencyProperty.Register(
                "ValueChange",
                typeof(double),
                typeof(C1RangeSlider),
                new PropertyMetadata(10.0));

        /// <summary>
        /// Gets or sets the amount of change when the left or right repeat button is pressed (in units).
        /// </summary>
        public double ValueChange
        {
            get
            {
                return (double)this.GetValue(ValueChangeProperty);
            }
            set
            {
                this.SetValue(ValueChangeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Delay dependency property.
        /// </summary>
        public static readonly DependencyProperty DelayProperty =
            DependencyProperty.Register(
                "Delay",
                typeof(int),
                typeof(C1RangeSlider),
                new PropertyMetadata(300));

        /// <summary>
        /// Gets or sets the delay for the repeat button.
        /// </summary>
        public int Delay
        {
            get
            {
                return (int)this.GetValue(DelayProperty);
            }
            set
            {
                this.SetValue(DelayProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Interval dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register(
                "Interval",
                typeof(int),
                typeof(C1RangeSlider),
                new PropertyMetadata(50));

        /// <summary>
        /// Gets or sets the repeat button interval.
        /// </summary>
        public int Interval
        {
            get
            {
                return (int)this.GetValue(IntervalProperty);
            }
            set
            {
                this.SetValue(IntervalProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation",
                typeof(Orientation),
                typeof(C1RangeSlider),
                new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        /// <summary>
        /// Gets or sets the orientation of the Slider.
        /// </summary>
        public Orientation Orientation
        {
            get 
            {
                return (Orientation)this.GetValue(OrientationProperty);
            }
            set 
            {
                this.SetValue(OrientationProperty, value); 
            }
        }
        public event EventHandler<PropertyChangedEventArgs<Orientation>> OrientationChanged;
        private bool _throwOrientationChanged;

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;

            if (c1RangeSlider.OrientationChanged != null && c1RangeSlider._throwOrientationChanged)
            {
                c1RangeSlider.OrientationChanged(c1RangeSlider, new PropertyChangedEventArgs<Orientation>()
                {
                    OldValue = (Orientation)e.OldValue,
                    NewValue = (Orientation)e.NewValue
                });
            }
        }

        /// <summary>
        /// Identifies the SmallValueChange dependency property.
        /// </summary>
        public static readonly DependencyProperty SmallValueChangeProperty =
            DependencyProperty.Register(
                "SmallValueChange",
                typeof(double),
                typeof(C1RangeSlider),
                new PropertyMetadata(0.1));

        /// <summary>
        /// Gets or sets the amount of change when the arrow keys are pressed.
        /// </summary>
        public double SmallValueChange
        {
            get
            {
                return (double)this.GetValue(SmallValueChangeProperty); 
            }
            set 
            { 
                this.SetValue(SmallValueChangeProperty, value);
            }
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;
        private bool _throwIsMouseOverChanged;

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;

            if (c1RangeSlider.IsMouseOverChanged != null && c1RangeSlider._throwIsMouseOverChanged)
            {
                c1RangeSlider.IsMouseOverChanged(c1RangeSlider, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }

            //Change the visual state
            c1RangeSlider.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control is forced to the mouse over state.
        /// </summary>
        internal bool ForceMouseOver
        {
            get
            {
                return (bool)this.GetValue(ForceMouseOverProperty); 
            }
            set 
            {
                this.SetValue(ForceMouseOverProperty, value);
            }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;

            //Change the visual state to mouse over or normal.
            c1RangeSlider.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Identifies the ForceMouseOver dependency property.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register(
            "ForceMouseOver",
            typeof(bool),
            typeof(C1RangeSlider),
            new PropertyMetadata(OnForceMouseOverPropertyChanged));

        /// <summary>
        /// Identifies the ValidationDecorationStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty = DependencyProperty.Register(
            "ValidationDecoratorStyle",
            typeof(Style),
            typeof(C1RangeSlider),
            null);

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c1RangeSlider = d as C1RangeSlider;

            //Change the visual state to focus or unfocused.
            c1RangeSlider.ChangeVisualStateFocus(true);
        }
        
        /// <summary>
        /// Gets or sets a Style that is applied to a C1ValidationDecorator to decorate the control.
        /// </summary>
        public Style ValidationDecoratorStyle
        {
            get
            {
                return (Style)this.GetValue(ValidationDecoratorStyleProperty);
            }
            set
            {
                this.SetValue(ValidationDecoratorStyleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the MouseOverBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register(
                "MouseOverBrush",
                typeof(Brush),
                typeof(C1RangeSlider),
                null);

        /// <summary>
        /// Gets or sets the brush used when the control is hovered.
        /// </summary>
        public Brush MouseOverBrush
        {
            get 
            {
                return (Brush)this.GetValue(MouseOverBrushProperty);
            }
            set 
            {
                this.SetValue(MouseOverBrushProperty, value);
            }
        }

        /// <summary>
        /// Identifies the PressedBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register(
                "PressedBrush",
                typeof(Brush),
                typeof(C1RangeSlider),
                null);

        /// <summary>
        /// Gets or sets the brush used when the control is pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get 
            {
                return (Brush)this.GetValue(PressedBrushProperty);
            }
            set 
            {
                this.SetValue(PressedBrushProperty, value);
            }
        }

        /// <summary>
        /// Identifies the FocusBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register(
                "FocusBrush",
                typeof(Brush),
                typeof(C1RangeSlider),
                null);

        /// <summary>
        /// Gets or sets the brush used when the control is focused.
        /// </summary>
        public Brush FocusBrush
        {
            get 
            {
                return (Brush)this.GetValue(FocusBrushProperty);
            }
            set 
            {
                this.SetValue(FocusBrushProperty, value);
            }
        }

        #endregion
    }
}
