/*
 * Gives an axis point's tooltip as two lines, the AxisAnnotation's Text above its Outcome. Any
 * value that is not an axis point carrying an annotation gets null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using C1.WPF.C1Chart;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// The tooltip of an axis annotation: its text and, below it, the test outcome.
    /// </summary>
    public class C1ChartAnnotationTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AxisPoint ap = value as AxisPoint;
            AxisAnnotation annotation = ap == null ? null : ap.DataObject as AxisAnnotation;
            if (annotation == null)
            {
                return null;
            }
            // A null Text or Outcome formats as an empty string, so the tooltip still has both
            // lines, one of them blank.
            return string.Format("{0}\r\n{1}", annotation.Text, annotation.Outcome);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
