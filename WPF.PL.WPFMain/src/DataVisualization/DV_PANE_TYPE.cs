namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// What a chart pane of the data visualization window shows, kept in the chart's Tag; it
    /// decides which dragged data the pane accepts (NONE accepts any).
    /// </summary>
    public enum DV_PANE_TYPE
    {
        NONE,
        LIVE_DATA_GRAPH,
        LOG_DATA_GRAPH,
        SIGNAL_DATA_GRAPH
    }
}
