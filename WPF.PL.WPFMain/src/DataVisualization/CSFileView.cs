using System;
using System.Collections.ObjectModel;
using System.IO;
using C1.C1Zip;
using WPF.PL.WPFMain.Windows.Main.Graphing;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// A customer-service file (a CSV the service package wrote) in the data-source tree. Dropped
    /// on the chart area it opens as a grid ("CSVFile_Format", its path as data and, as tag, that
    /// the first line holds the column titles). A package (.zip) lists its CSV entries instead.
    /// </summary>
    public class CSFileView
    {
        public const string DragFormat = "CSVFile_Format";

        public CSFileView(CSFile file, SonicMeter meter, string parentName)
        {
            File = file;
            Meter = meter;
            if (FilePath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                Children = new ObservableCollection<CSFileView>();
            }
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
        /// A package's CSV entries (filled by LoadEntries); null for a CSV file.
        /// </summary>
        public ObservableCollection<CSFileView> Children { get; private set; }

        /// <summary>
        /// Extracts the package's CSV entries into a folder named after it in the temp folder and
        /// lists each as a CSV file; once only.
        /// </summary>
        public void LoadEntries()
        {
            if (Children == null || Children.Count > 0)
            {
                return;
            }
            string folder = Path.Combine(Path.GetTempPath(), Name);
            C1ZipFile zip = new C1ZipFile();
            zip.Open(FilePath);
            foreach (C1ZipEntry entry in zip.Entries)
            {
                if (entry.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Path.Combine(folder, entry.FileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.Extract(path);
                    Children.Add(new CSFileView(new CSFile(path), Meter, Name));
                }
            }
            zip.Close();
        }

        /// <summary>
        /// The event data that opens the file as a grid; none for a package.
        /// </summary>
        public CreateVisualizationEventArgs GetGridEventArgs()
        {
            if (Children != null)
            {
                return null;
            }
            return new CreateVisualizationEventArgs() { Format = DragFormat, Data = FilePath, Tag = true };
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
