using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using C1.WPF.C1Chart;
using EvdeNia;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// Colours a health-care outcome: passed green, warning yellow, failed red, not performed gray.
    /// Takes the outcome itself, its text, or an axis point whose data is an AxisAnnotation.
    /// </summary>
    public class HealthCareOutcomeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AxisPoint ap = value as AxisPoint;
            if (ap != null && ap.DataObject is AxisAnnotation)
            {
                value = ((AxisAnnotation)ap.DataObject).Outcome;
            }
            string outcome = value == null ? string.Empty : value.ToString().ToUpperInvariant();
            switch (outcome)
            {
                case "PASSED":
                    return Brushes.Green;
                case "WARNING":
                    return Brushes.Yellow;
                case "FAILED":
                    return Brushes.Red;
                default:
                    return Brushes.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
