using System.IO;
using WPF.PL.WPFMain.Windows.Main.Graphing;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// A customer-service file (a CSV the service package wrote) in the data-source tree. Dropped
    /// on the chart area it opens as a grid ("CSVFile_Format", its path as data and, as tag, that
    /// the first line holds the column titles).
    /// </summary>
    public class CSFileView
    {
        public const string DragFormat = "CSVFile_Format";

        public CSFileView(CSFile file, SonicMeter meter, string parentName)
        {
            File = file;
            Meter = meter;
        }

        public CSFile File { get; private set; }

        public SonicMeter Meter { get; private set; }

        public string Name
        {
            get { return File.Name; }
        }

        public string FilePath
        {
            get { return File.FilePath; }
        }

        public bool Exists
        {
            get { return System.IO.File.Exists(FilePath); }
        }

        /// <summary>
        /// The event data that opens the file as a grid.
        /// </summary>
        public CreateVisualizationEventArgs GetGridEventArgs()
        {
            return new CreateVisualizationEventArgs() { Format = DragFormat, Data = FilePath, Tag = true };
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
