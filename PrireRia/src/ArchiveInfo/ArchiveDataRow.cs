/*
 * Holds one archive record: its identifiers, time fields and an observable list of cell values
 * that bound views can follow.
 */
using System.Collections.ObjectModel;

namespace PrireRia.ArchiveInfo
{
    public class ArchiveDataRow
    {
        public string ID { get; set; }
        public string TimeString { get; set; }
        public int UTC { get; set; }
        public int ExtraUTC { get; set; }
        public System.DateTime DataTimeStamp { get; set; }

        /// <summary>
        /// The constructor creates an empty DataItems collection, so cells can be added without a
        /// null check.
        /// </summary>
        public ArchiveDataRow()
        {
            DataItems = new ObservableCollection<ArchiveDataItem>();
        }

        public ObservableCollection<ArchiveDataItem> DataItems { get; set; }

    }

}
