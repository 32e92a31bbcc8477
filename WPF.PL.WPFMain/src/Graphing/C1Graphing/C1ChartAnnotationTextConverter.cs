using System;
using System.Globalization;
using System.Windows.Data;
using C1.WPF.C1Chart;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// The text of an axis annotation (an axis point whose data is an AxisAnnotation); empty otherwise.
    /// </summary>
    public class C1ChartAnnotationTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AxisPoint ap = value as AxisPoint;
            AxisAnnotation annotation = ap == null ? null : ap.DataObject as AxisAnnotation;
            return annotation == null || annotation.Text == null ? string.Empty : annotation.Text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
