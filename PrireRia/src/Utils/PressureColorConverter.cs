namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Colours a pressure text: the default text colour for a value that is a number not below zero,
    /// red for a negative or unreadable value (an impossible absolute pressure).
    /// </summary>
    [ValueConversion(typeof(object), typeof(Brush))]
    public class PressureColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double d;
            if (value != null && double.TryParse(System.Convert.ToString(value, culture), NumberStyles.Float, culture, out d) && d >= 0)
                return Utils.defaultBrush;
            return Brushes.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("PressureColorConverter::ConvertBack is not implemented");
        }
    }
}
