namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Adds the pressure kind to a pressure unit: the value is the unit text (e.g. "bar", "psi"), the
    /// parameter the pressure type (Utils.PressureGauge or Utils.PressureAbsolute); gauge gives "barg"
    /// / "psig", absolute "bara" / "psia". Units other than bar and psi are passed on.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class PressureUnitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string unit = value as string;
            string type = parameter as string;
            if (string.IsNullOrEmpty(unit) || string.IsNullOrEmpty(type))
                return unit;
            string lower = unit.ToLowerInvariant();
            if (lower != "bar" && lower != "psi")
                return unit;
            return unit + (type.ToUpperInvariant() == Utils.PressureGauge ? "g" : "a");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string unit = value as string;
            if (unit != null && unit.Length > 3 && (unit.EndsWith("g") || unit.EndsWith("a")))
                return unit.Substring(0, unit.Length - 1);
            return unit;
        }
    }
}
