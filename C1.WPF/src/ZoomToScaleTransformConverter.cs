using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Converting a zoom value into <see cref="T:System.Windows.Media.ScaleTransform" />.
    /// </summary>
    public class ZoomToScaleTransformConverter : IValueConverter
    {
        /// <summary>
        /// Converting values for 2 same transforms on X-axe and Y-axe.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>ScaleTransform.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double && targetType.IsAssignableFrom(typeof(ScaleTransform)))
            {
                double val = (double)value;
                ScaleTransform scaleTransform = new ScaleTransform();
                scaleTransform.ScaleX = val;
                scaleTransform.ScaleY = val;
                return scaleTransform;
            }

            return null;
        }

        /// <summary>
        /// Converts a ScaleTransform back to its X-axe scale value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>DependencyProperty value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ScaleTransform scaleTransform = value as ScaleTransform;

            if (scaleTransform != null && targetType.IsAssignableFrom(typeof(double)))
            {
                return scaleTransform.ScaleX;
            }

            return null;
        }
    }
}
