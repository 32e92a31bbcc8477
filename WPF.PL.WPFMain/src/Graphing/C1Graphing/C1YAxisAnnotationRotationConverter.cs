using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using C1.WPF.C1Chart;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// Turns the annotations of a Y axis upright along the axis: a rotation of -90 degrees, or of
    /// the angle given as parameter.
    /// </summary>
    public class C1YAxisAnnotationRotationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double angle = -90;
            if (parameter != null)
            {
                angle = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            }
            if (targetType == typeof(double))
            {
                return angle;
            }
            return new RotateTransform(angle);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
