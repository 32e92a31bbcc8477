using System;
using System.Windows.Data;

namespace C1.WPF
{
    /// <summary>
    /// Converter for custom converter functions.
    /// </summary>
    /// <remarks>
    /// Used, for example, for bindings.
    /// </remarks>
    public class CustomConverter : IValueConverter
    {
        private Func<object, Type, object, System.Globalization.CultureInfo, object> _converterFunction;

        private CustomConverter(Func<object, Type, object, System.Globalization.CultureInfo, object> converterFunction)
        {
            this._converterFunction = converterFunction;
        }

        /// <summary>
        /// Gets converter instance with a specified function.
        /// </summary>
        /// <param name="converterFunction">Function to convert values.</param>
        /// <returns>Converter instance.</returns>
        public static IValueConverter Create(Func<object, Type, object, System.Globalization.CultureInfo, object> converterFunction)
        {
            return new CustomConverter(converterFunction);
        }

        /// <summary>
        /// Converts value.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">Type to convert value to.</param>
        /// <param name="parameter">Convertation parameter.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (_converterFunction != null)
            {
                return _converterFunction.Invoke(value, targetType, parameter, culture);
            }

            return null;
        }

        /// <summary>
        /// Converts value back.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">Type to convert value to.</param>
        /// <param name="parameter">Convertation parameter.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (_converterFunction != null)
            {
                return _converterFunction.Invoke(value, targetType, parameter, culture);
            }

            return null;
        }
    }
}
