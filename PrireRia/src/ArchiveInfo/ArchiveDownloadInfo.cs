using System.Collections.ObjectModel;

namespace PrireRia.ArchiveInfo
{
    public class ArchiveDownloadInfo
    {
        public ArchiveDownloadInfo()
        {
            MMSArchive = false;
            ArchiveColumns = new ObservableCollection<ArchiveColumnInfo>();
            ArchiveRows = new ObservableCollection<ArchiveDataRow>();
        }
        public string ID { get; set; }
        public string Max { get; set; }
        public string Name { get; set; }
        public string AGName { get; set; }
        public string TableName { get; set; }
        public bool MMSArchive { get; set; } // there is no specific way to determine if the DOT type ie. ASTARCHIVE is a MMS style archive or not, disregarding the new RECPILE archive type which is an old style but contains intervals, really the TYPE (attribute of AgtArchive::AgdRecord::AttrFormat::AttrItem::Format::MMSArchive) should be able to make this determination so that other archive types may be supported
        public ObservableCollection<ArchiveColumnInfo> ArchiveColumns { get; set; }
        public ObservableCollection<ArchiveDataRow> ArchiveRows { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
