/*
 * Counts the paths in the path layout of a meter type for display, one way only, since ConvertBack
 * throws.
 */
namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using PrireRia.Meters;

    /// <summary>
    /// Gives the number of paths of a meter type (the enum or its number).
    /// </summary>
    [ValueConversion(typeof(eMeterType), typeof(int))]
    public class MeterNumPathsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return 0;
            // A number or numeric text such as "3" is converted with the binding culture and cast
            // to the enum.
            var type = value is eMeterType ? (eMeterType)value : (eMeterType)System.Convert.ToInt32(value, culture);
            return MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(type).Paths.Count;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("MeterNumPathsConverter::ConvertBack is not implemented");
        }
    }
}
