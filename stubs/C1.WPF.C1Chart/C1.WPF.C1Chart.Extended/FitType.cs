// Stand-in for FitType (the chart library's C1.WPF.C1Chart.Extended): a plain version with only the members this program calls.
namespace C1.WPF.C1Chart.Extended
{
    /// <summary>How a trend line is fitted to the values of its series.</summary>
    public enum FitType
    {
        /// <summary>A level line at the smallest value.</summary>
        MinY,
        /// <summary>A level line at the largest value.</summary>
        MaxY
    }
}
