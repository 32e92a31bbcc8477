namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Create Visualization New Tab Event Args
    /// </summary>
    public class CreateVisualizationEventArgs
    {
        #region PROPERTIES

        /// <summary>
        /// Add To Home Tab
        /// </summary>
        public bool AddToHomeTab { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Format
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Tag
        /// </summary>
        public object Tag { get; set; }

        #endregion
    }
}
