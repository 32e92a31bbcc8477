/*
 * Negates numbers in either direction; negation is its own inverse, so ConvertBack reuses Convert.
 */
namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Negates a number both ways (e.g. to mirror a margin or an offset).
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class NegatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            double d;
            // Going through text accepts any numeric type or numeric string, e.g. "2,5" under a
            // comma culture gives -2.5.
            if (!double.TryParse(System.Convert.ToString(value, culture), NumberStyles.Float, culture, out d))
                return value;
            // The result takes the target type, or double for object: 5 bound to an int target
            // gives -5.
            return System.Convert.ChangeType(-d, targetType == typeof(object) ? typeof(double) : targetType, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
