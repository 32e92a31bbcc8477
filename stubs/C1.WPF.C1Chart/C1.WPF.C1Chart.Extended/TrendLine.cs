// Stand-in for TrendLine (the chart library's C1.WPF.C1Chart.Extended): a plain version with only the members this program calls.
namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// A series drawn as a line fitted to the values it is bound to: for MinY and MaxY a level
    /// line at the smallest or largest of them, across all points.
    /// </summary>
    public class TrendLine : XYDataSeries
    {
        /// <summary>Gets or sets how the line is fitted.</summary>
        public FitType FitType { get; set; }

        /// <summary>The bound values with every Y replaced by the fitted level; NaN values are ignored.</summary>
        internal override double[,] FitValues(double[,] values)
        {
            if (values == null)
                return null;
            int n = values.GetLength(1);
            double level = double.NaN;
            for (int i = 0; i < n; i++)
            {
                double v = values[0, i];
                if (double.IsNaN(v))
                    continue;
                if (double.IsNaN(level) || (FitType == FitType.MaxY ? v > level : v < level))
                    level = v;
            }
            var res = (double[,])values.Clone();
            for (int i = 0; i < n; i++)
                res[0, i] = level;
            return res;
        }
    }
}
