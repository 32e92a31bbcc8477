/*
 * One path of a measuring unit at run time: its position, its type, the live diagnostic-bits tag of
 * the path and whether the path is in use. Status follows the tag: 0 means the path is fine.
 */
using System.ComponentModel;
using PrireRia.ISS;

namespace PrireRia.Meters
{
    public class Path : INotifyPropertyChanged
    {
        public Path(int number, ePathType pathType, WPFIssTag diagBits, bool active)
        {
            Number = number;
            PathType = pathType;
            DiagBits = diagBits;
            Active = active;
            if (DiagBits != null)
                DiagBits.PropertyChanged += DiagBits_PropertyChanged;
        }

        public int Number { get; private set; }

        public ePathType PathType { get; private set; }

        /// <summary>The path's DiagBits tag (MeasAppl$I0x$Results$DiagBits$DiagBits_n$Val); null when the list has none.</summary>
        public WPFIssTag DiagBits { get; private set; }

        public bool Active { get; set; }

        /// <summary>The diagnostic bits of the path; 0 when there is no value.</summary>
        public long Status
        {
            get
            {
                long bits;
                if (DiagBits == null || DiagBits.Value == null || !long.TryParse(DiagBits.Value.ToString(), out bits))
                    return 0;
                return bits;
            }
        }

        public bool IsOk
        {
            get { return Status == 0; }
        }

        private void DiagBits_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                NotifyPropertyChanged("Status");
                NotifyPropertyChanged("IsOk");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
