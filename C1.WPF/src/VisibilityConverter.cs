using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
    /// <summary>
    /// Resolves visibility value using specified value.
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the VisibilityConverter.
        /// </summary>
        public VisibilityConverter()
        {
            Opposite = false;
        }

        /// <summary>
        /// Gets or sets the value indicating whether convertation value should be inverted.
        /// </summary>
        public bool Opposite { get; set; }

        /// <summary>
        /// Converts value.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">Type to convert value to.</param>
        /// <param name="parameter">Convertation parameter.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isOpposite = object.Equals(parameter, "not") || Opposite;

            if (value is bool && targetType == typeof(Visibility))
            {
                return ((bool)value != isOpposite) ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (value is Visibility && targetType.GetNonNullableType() == typeof(bool))
            {
                return ((Visibility)value == Visibility.Visible) == isOpposite ? false : true;
            }

            return value;
        }

        /// <summary>
        /// Converts value back.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">Type to convert value to.</param>
        /// <param name="parameter">Convertation parameter.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
