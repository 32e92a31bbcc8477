/*
 * Provides WPF binding converters for chart tooltips, axis labels, annotation placement and
 * limit-state coloring. HealthCareConverters holds one shared instance of each converter so XAML
 * can reference them statically. Each converter works one way only, and ConvertBack throws.
 * Results depend on the data behind a chart point (XYNameData or plain int/double arrays), on the
 * application's "StandardChartFont" style, and on the brush resources for each limit state.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Globalization;
using C1.WPF.C1Chart;
using System.Windows;
using System.Collections.ObjectModel;
using EvdeNia;
using System.Windows.Media;
using System.Linq;
using System.Windows.Controls;
using PrireRia.Utils;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// Shared converter instances, created once when the class is first used and meant for static
    /// references from XAML.
    /// </summary>
    public static class HealthCareConverters
    {
        public static DataPointToolTipConverter DataPointToolTipConverter = new DataPointToolTipConverter();
        public static XYNameDataObjectConverter XYNameDataObjectConverter = new XYNameDataObjectConverter();
        public static HealthCareLimitColorConverter HealthCareLimitColorConverter = new HealthCareLimitColorConverter();
        public static HealthCareOutcomeColorConverter HealthCareOutcomeColorConverter = new HealthCareOutcomeColorConverter();
        public static C1ChartAnnotationTextConverter C1ChartAnnotationTextConverter = new C1ChartAnnotationTextConverter();
        public static C1YAxisAnnotationRotationConverter C1YAxisAnnotationRotationConverter = new C1YAxisAnnotationRotationConverter();
        public static C1YAxisAnnotationMarginConverter C1YAxisAnnotationMarginConverter = new C1YAxisAnnotationMarginConverter();
        public static C1ChartAnnotationTooltipConverter C1ChartAnnotationTooltipConverter = new C1ChartAnnotationTooltipConverter();
    }

    /// <summary>
    /// Builds tooltip text for a chart DataPoint, with a format chosen by the series' source type;
    /// it returns an empty string for null input or an unrecognized source.
    /// </summary>
    public class DataPointToolTipConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            StringBuilder builder = new StringBuilder();
            DataPoint dp = value as DataPoint;
            if (dp != null)
            {
                if (dp.Series.ItemsSource is ObservableCollection<XYNameData>)
                {
                    ObservableCollection<XYNameData> source = (ObservableCollection<XYNameData>)dp.Series.ItemsSource;
                    // X holds an OLE Automation date, shown as a time of day. The min, max and
                    // standard deviation cover the whole series, not just the hovered point.
                    builder.AppendFormat("X: {0:HH:mm:ss}\r\n", DateTime.FromOADate(source[dp.PointIndex].X));
                    // The pattern always shows at least one decimal and at most five: 3 gives
                    // "3.0", and 2.123456 gives "2.12346".
                    builder.AppendFormat("Y: {0:#####0.0####}\r\n", dp.Value);
                    builder.AppendFormat("Min: {0:#####0.0####}\r\n", source.Min(v => v.Y));
                    builder.AppendFormat("Max: {0:#####0.0####}\r\n", source.Max(v => v.Y));
                    builder.AppendFormat("Std. Dev: {0:#####0.0####}\r\n", Utils.CalcStdDev(source.Select(v => v.Y).ToArray()));
                }
                else if (dp.Series.ValuesSource is int[])
                {
                    int[] source = (int[])dp.Series.ValuesSource;
                    // For plain arrays, X is just the point index.
                    builder.AppendFormat("X: {0}\r\nY: {1}", dp.PointIndex, source[dp.PointIndex]);
                }
                else if (dp.Series.ValuesSource is double[])
                {
                    double[] source = (double[])dp.Series.ValuesSource;
                    builder.AppendFormat("X: {0}\r\nY: {1:#####0.0###}", dp.PointIndex, source[dp.PointIndex]);
                }
            }
            return builder.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    /// <summary>
    /// Returns one field of an AxisPoint's XYNameData, chosen by the string parameter "X", "Y" or
    /// "Name". X comes back as a DateTime converted from an OLE Automation date.
    /// </summary>
    public class XYNameDataObjectConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            AxisPoint ap = value as AxisPoint;
            string valueName = parameter as string;
            object ret = null;
            if (ap != null && ap.DataObject is XYNameData)
            {
                XYNameData xyMinMax = ap.DataObject as XYNameData;
                if (valueName == "X")
                {
                    ret = DateTime.FromOADate(xyMinMax.X);
                }
                else if (valueName == "Y")
                {
                    ret = xyMinMax.Y;
                }
                else if (valueName == "Name")
                {
                    ret = xyMinMax.Name;
                }
            }
            // An unknown parameter, a different data object or a null Name all give an empty
            // string instead of null.
            if (ret == null)
            {
                ret = string.Empty;
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
           CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Computes a left offset for a Y-axis annotation label from its text width in the chart font.
    /// </summary>
    public class C1YAxisAnnotationMarginConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness ret = new Thickness();
            try
            {
                string text = ((value as C1.WPF.C1Chart.AxisPoint).DataObject as AxisAnnotation).Text;

                double fontsize;
                Typeface tf = GetTypeface(out fontsize);
                if (text == null)
                {
                    text = string.Empty;
                }
                FormattedText ft = new FormattedText(text, culture, FlowDirection.LeftToRight, tf, fontsize, Brushes.Black);
                FormattedText ft1 = new FormattedText("B", culture, FlowDirection.LeftToRight, tf, fontsize, Brushes.Black);
                // Shifts the label left by half its text width and back right by the width of one
                // "B"; a 40 px text with an 8 px "B" gives -12.
                ret.Left = -(ft.Width/2) + ft1.Width ;
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Reads FontFamily, FontWeight and FontSize from the "StandardChartFont" style's setters;
        /// First throws if one is missing, which Convert catches.
        /// </summary>
        private Typeface GetTypeface(out double fontSize)
        {
            Style s = Application.Current.FindResource("StandardChartFont") as Style;
            string s1 = ((Setter)(s.Setters.First(v => v is Setter && ((Setter)v).Property.Name == "FontFamily"))).Value.ToString();
            FontWeight s2 = (FontWeight)((Setter)(s.Setters.First(v => v is Setter && ((Setter)v).Property.Name == "FontWeight"))).Value;
            fontSize = (double)((Setter)(s.Setters.First(v => v is Setter && ((Setter)v).Property.Name == "FontSize"))).Value;
            return new Typeface(new FontFamily(s1), FontStyles.Normal, s2, FontStretches.Normal);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    /// <summary>
    /// Picks a brush by where values[0] falls in the HealthCareLimits passed as values[1]; both
    /// casts throw if the bindings deliver other types.
    /// </summary>
    public class HealthCareLimitColorConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double value = (double)values[0];
            // Any state not listed below falls back to the alarm brush.
            string resource = "LimitAlarmSolidBrush";
            EvdeNia.HealthCareLimits limits = (EvdeNia.HealthCareLimits)values[1];
            EvdeNia.HealthCareLimits.LimitState state = limits.GetLimitState(value);
            switch (state)
            {
                case HealthCareLimits.LimitState.HighLimit:
                case HealthCareLimits.LimitState.LowLimit:
                    resource = "LimitAlarmSolidBrush";
                    break;
                case HealthCareLimits.LimitState.HighWarning:
                case HealthCareLimits.LimitState.LowWarning:
                    resource = "LimitWarningSolidBrush";
                    break;
                case HealthCareLimits.LimitState.Nominal:
                    resource = "LimitNominalSolidBrush";
                    break;
            }

            // FindResource throws for a missing key; the as cast yields null if the resource is
            // not a LinearGradientBrush.
            return Application.Current.FindResource(resource) as LinearGradientBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
