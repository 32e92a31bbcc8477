namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// MPC file path drag drop info
    /// </summary>
    public class MPCFilePathDragDropInfo
    {
        /// <summary>
        /// File name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Path view
        /// </summary>
        public MPCFilePathView PathView { get; set; }
    }
}
