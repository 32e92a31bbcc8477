/*
 * Shows a value in one label and its unit in a second label beside it, in a grid whose columns
 * split 1:20. Each public property forwards to one of the two inner labels. The dependency
 * properties let XAML bind them, and their change callbacks copy each new value onto the matching
 * label, so binding and direct assignment give the same display. A value whose text is "ERROR"
 * hides the unit label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PrireRia.UserControls
{
    /// <summary>
    /// Interaction logic for LabelUnit.xaml
    /// </summary>
    public partial class LabelUnit : UserControl
    {
        #region - Dependency Properties

        /// <summary>
        /// ChangeValue runs on every real change, including changes from bindings. Setting the same
        /// value again does not call it.
        /// </summary>
        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Object), typeof(LabelUnit),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeValue)));

        public static DependencyProperty LabelForegroundProperty = DependencyProperty.Register("LabelForeground", typeof(Brush),
            typeof(LabelUnit), new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeForeground)));

        public static DependencyProperty UnitTextProperty = DependencyProperty.Register("UnitText", typeof(String), typeof(LabelUnit),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeUnitText)));

        /// <summary>
        /// Takes a thickness as a string such as "0,0,0,6" and applies it to the unit label's
        /// margin, not to the value label's margin.
        /// </summary>
        public static DependencyProperty LabelMargin = DependencyProperty.Register("LabelMargin", typeof(String), typeof(LabelUnit),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeLabelMargin)));

        #endregion - Dependency Properties

        #region - Common properties

        public double UnitLabelHeight
        {
            get { return ucLabelUnit.Height; }
            set { ucLabelUnit.Height = value; }
        }

        /// <summary>
        /// Exposes the inner value label itself, so callers can style it beyond the forwarded
        /// properties.
        /// </summary>
        public System.Windows.Controls.Label UCLabelValue
        {
            get { return ucLabelValue; }
            set { ucLabelValue = value; }
        }

        public double UnitLabelWidth
        {
            get { return ucLabelUnit.Width; }
            set { ucLabelUnit.Width = value; }
        }

        public double ValueLabelHeight
        {
            get { return ucLabelValue.Height; }
            set { ucLabelValue.Height = value; }
        }

        public double ValueLabelWidth
        {
            get { return ucLabelValue.Width; }
            set { ucLabelValue.Width = value; }
        }

        public System.Windows.Thickness UnitLabelMargin
        {
            get { return ucLabelUnit.Margin; }
            set { ucLabelUnit.Margin = value; }
        }

        public System.Windows.Thickness ValueLabelMargin
        {
            get { return ucLabelValue.Margin; }
            set { ucLabelValue.Margin = value; }
        }

        public System.Windows.Media.Brush LabelForeground
        {
            get { return (Brush)GetValue(LabelForegroundProperty); }
            set
            {
                SetValue(LabelForegroundProperty, value);
                // SetValue has already run ChangeForeground, which sets this same brush, so this
                // assignment repeats it.
                ucLabelValue.Foreground = value;
            }
        }

        public String UnitText
        {
            get { return (String)GetValue(UnitTextProperty); }
            set
            {
                SetValue(UnitTextProperty, value);
                // Unlike ChangeUnitText, this line also writes a null value to the label, which
                // clears the unit.
                ucLabelUnit.Content = value;
            }
        }

        public Object Value
        {
            get { return GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                // SetValue has already run ChangeValue, which sets the content and the unit
                // label's visibility, so this line sets the content a second time.
                ucLabelValue.Content = value;

                // Through this setter, an "ERROR" value hides the unit label, as ChangeValue does,
                // and the unit text survives while it is hidden.
                if (value != null && value.ToString() == "ERROR")
                {
                    ucLabelUnit.Visibility = Visibility.Hidden;
                }
            }
        }

        public String Unit
        {
            get
            {
                if (ucLabelUnit.Content != null)
                {
                    return ucLabelUnit.Content.ToString();
                }
                else
                    return string.Empty;
            }
            set
            {
                ucLabelUnit.Content = value;
            }
        }

        /// <summary>
        /// Text writes the label content without touching the Value dependency property. After it
        /// is set, Value and the displayed text can differ, and the ERROR check does not run.
        /// </summary>
        public String Text
        {
            get
            {
                if (ucLabelValue.Content != null)
                {
                    return ucLabelValue.Content.ToString();
                }
                else
                    return string.Empty;
            }
            set
            {
                ucLabelValue.Content = value;
            }
        }

        /// <summary>
        /// Setting ContentStringFormat or Padding on this control is forwarded to the value label
        /// only. For example, ContentStringFormat "0.00" shows a numeric Value of 3.14159 as 3.14.
        /// The unit label keeps its own padding.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);

                if (e.Property == Label.ContentStringFormatProperty)
                {
                    this.ucLabelValue.ContentStringFormat = (String)e.NewValue;
                }
                else if (e.Property == Label.PaddingProperty)
                {
                    this.ucLabelValue.Padding = (Thickness)e.NewValue;
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }

        #endregion - Common properties

        #region - Dependency property change callbacks

        private static void ChangeUnitText(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // A null unit text leaves the previous unit shown.
            if (e.NewValue != null)
            {
                ((LabelUnit)source).ucLabelUnit.Content = e.NewValue.ToString();
            }
        }

        private static void ChangeValue(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LabelUnit control = source as LabelUnit;
            if (control != null)
            {
                control.ucLabelValue.Content = e.NewValue;

                // Only the visibility changes here. Hidden keeps the unit column's space, and any
                // other value makes the unit label visible again.
                if (control.ucLabelValue.Content != null && control.ucLabelValue.Content.ToString() == "ERROR")
                {
                    control.ucLabelUnit.Visibility = Visibility.Hidden;
                }
                else
                {
                    control.ucLabelUnit.Visibility = Visibility.Visible;
                }
            }
        }

        private static void ChangeForeground(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LabelUnit control = source as LabelUnit;
            if (control != null)
            {
                control.ucLabelValue.Foreground = (Brush)e.NewValue;
            }
        }

        private static void ChangeLabelMargin(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LabelUnit control = source as LabelUnit;
            if (control != null && e.NewValue != null)
            {
                // ThicknessConverter accepts one, two or four comma-separated numbers, so "5"
                // gives a margin of 5 on every side.
                control.UnitLabelMargin = (Thickness)new ThicknessConverter().ConvertFromString((String)e.NewValue);
            }
        }

        #endregion - Dependency property change callbacks

        /// <summary>
        /// LabelUnit constructor
        /// </summary>
        public LabelUnit()
        {
            InitializeComponent();
        }
    }
}
