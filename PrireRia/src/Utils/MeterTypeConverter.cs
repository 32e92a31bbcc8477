/*
 * Maps a meter type to its layout name and, going back, finds the type whose layout name equals
 * the edited text.
 */
namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using PrireRia.Meters;

    /// <summary>
    /// Shows a meter type (the enum or its number) by the name of its path layout.
    /// </summary>
    [ValueConversion(typeof(eMeterType), typeof(string))]
    public class MeterTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;
            // Non-enum values are read as numbers first, so 3 or "3" both show the name of
            // (eMeterType)3.
            var type = value is eMeterType ? (eMeterType)value : (eMeterType)System.Convert.ToInt32(value, culture);
            return MeterPathTypeConfigurations.GetMeterTypeName(type);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Linear search where the first matching name wins and a non-string value compares as
            // null; with no match, Binding.DoNothing leaves the source unchanged.
            foreach (PathConfigurations c in MeterPathTypeConfigurations.GetAllConfigurations())
            {
                if (c.MeterTypeName == value as string)
                    return c.MeterType;
            }
            return Binding.DoNothing;
        }
    }
}
