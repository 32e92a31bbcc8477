namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Formats a value with the format string given as parameter (e.g. "{0:F2} m/s"); without a
    /// parameter the value's own text.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class FormattingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string format = parameter as string;
            if (value == null)
                return string.Empty;
            if (string.IsNullOrEmpty(format))
                return value.ToString();
            return string.Format(culture, format.Contains("{") ? format : "{0:" + format + "}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("FormattingConverter::ConvertBack is not implemented");
        }
    }
}
