namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Binds a group of radio buttons to one integer: each button passes its number as parameter and
    /// is checked when the value equals it; checking a button sets the value to its number.
    /// </summary>
    public class RadioBoolToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;
            return System.Convert.ToString(value, culture) == System.Convert.ToString(parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
                return System.Convert.ToInt32(parameter, culture);
            return Binding.DoNothing;
        }
    }
}
