/*
 * Lets a user edit an ElDouble value as text. The control exposes a two-way bindable Value
 * dependency property, and DoubleConverter turns that value into a culture-formatted string and
 * parses typed text back into a new ElDouble.
 */
using PrireRia.Utils;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace PrireRia.UserControls
{
    /// <summary>A text box for an ElDouble value (Value), shown and read through DoubleConverter.</summary>
    public partial class MidafenDoubleBox : UserControl
    {
        /// <summary>
        /// Registered with a null default and BindsTwoWayByDefault, so a binding on Value writes
        /// edits back to its source without an explicit Mode.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(ElDouble), typeof(MidafenDoubleBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public MidafenDoubleBox()
        {
            InitializeComponent();
        }

        public ElDouble Value
        {
            get { return (ElDouble)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    [ValueConversion(typeof(ElDouble), typeof(String))]
    public class DoubleConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            var dcVal = value as ElDouble;
            // Formats with ten decimals, then trims trailing zeros and then any trailing decimal
            // separator: 2.5 gives "2.5000000000" then "2.5", and 10 gives "10.0000000000", then
            // "10.", then "10". Null or infinite values show as an empty string.
            if ((dcVal != null) && (!dcVal.IsInfinity()))
                return ((double)dcVal).ToString("F" + 10, CultureInfo.CurrentCulture.NumberFormat).TrimEnd('0').TrimEnd(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray());
            else
                return String.Empty;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value.ToString().Length > 0)
            {
                double dNewVal;
                // Text that fails to parse returns UnsetValue, so the binding passes no value to
                // the source; empty text instead yields a default-constructed ElDouble.
                if (!double.TryParse(value as String, NumberStyles.Any, CultureInfo.CurrentCulture.NumberFormat, out dNewVal))
                    return DependencyProperty.UnsetValue;
                return new ElDouble(dNewVal);
            }
            else
                return new ElDouble();
        }
    }
}
