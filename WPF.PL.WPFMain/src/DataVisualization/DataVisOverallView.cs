/*
 * Builds the root node of the data-visualization tree, which has a localized name and a Children
 * collection. Its first child is the meter list and its second is a file-system node. The
 * file-system node is parent to four typed lists exposed as properties, but only the logs and MPC
 * files lists are placed in its Items. All display strings come from the LanguageManagerEx stored
 * in application resources under LangNew.
 */
using System.Collections.ObjectModel;


using PrireRia;
using Midafen.Languages;
using PrireRia.Meters;
using System.ComponentModel;
using System.Windows;
using Midafen;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class DataVisOverallView
    {
        private LanguageManager mLanguage;
        public DataVisOverallView(ObservableCollection<DataVisMeterView> meters)
        {
            // The as-cast yields null if the resource is absent or of another type, and the
            // GetText call on the next line then throws.
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            Name = mLanguage.GetText("DataSources");

            Children = new ObservableCollection<object>();
            // This runs before the file-system node is added, which keeps Meters at index 0 of
            // Children.
            InitMeterViews(meters);

            string csString = mLanguage.GetText("CustServFiles");
            string mpcString = mLanguage.GetText("MPCFiles");
            string fsString = mLanguage.GetText("FileSystem");
            string logString = mLanguage.GetText("LogFiles");
            string archiveString = mLanguage.GetText("Archives");
            DataVisItemList<object> fsRoot = new DataVisItemList<object>(this, null, fsString);
            FileSystemLogs = new DataVisItemList<DataVisLogView>(fsRoot, null, logString);
            FileSystemMPCFiles = new DataVisItemList<MPCFileView>(fsRoot, null, mpcString);
            FileSystemCSFiles = new DataVisItemList<CSFileView>(fsRoot, null, csString);
            FileSystemArchiveFiles = new DataVisItemList<ArchiveFileView>(fsRoot, null, archiveString);

            // Only these two lists go into fsRoot.Items, so the CS and archive lists can be
            // reached only through their properties.
            fsRoot.Items.Add(FileSystemLogs);
            fsRoot.Items.Add(FileSystemMPCFiles);
            Children.Add(fsRoot);
        }

        public ObservableCollection<object> Children { get; set; }
        public DataVisItemList<CSFileView> FileSystemCSFiles { get; set; }
        public DataVisItemList<ArchiveFileView> FileSystemArchiveFiles { get; set; }
        public DataVisItemList<DataVisLogView> FileSystemLogs { get; set; }
        public DataVisItemList<MPCFileView> FileSystemMPCFiles { get; set; }
        public DataVisItemList<DataVisMeterView> Meters { get; set; }
        public string Name { get; set; }

        private void InitMeterViews(ObservableCollection<DataVisMeterView> meters)
        {
            this.Meters = new DataVisItemList<DataVisMeterView>(this, meters, mLanguage.GetText("Meters"));
            this.Children.Add(this.Meters);
        }

        /// <summary>
        /// Sets Children to null and then back to the same collection, but only when the changed
        /// property is IsConnectedToMeter. Any other property name is ignored.
        /// </summary>
        void meter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnectedToMeter")
            {
                ObservableCollection<object> children = this.Children;
                this.Children = null;
                this.Children = children;
            }
        }
    }
}
