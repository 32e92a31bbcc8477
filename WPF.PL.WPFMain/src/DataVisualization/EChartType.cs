namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// The chart kinds a SonicTestChart can show; each maps to a chart type of the chart control.
    /// </summary>
    public enum EChartType
    {
        Line,
        LineSmoothed,
        LineStacked,
        Bar,
        XYPlot
    }
}
