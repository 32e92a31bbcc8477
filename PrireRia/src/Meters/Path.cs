/*
 * One path of a measuring unit at run time: its number (position in the path configuration), its
 * type, the live diagnostic-bits tag of the path and whether the path is in use. Status is the
 * tag's value as a whole number (0 = no diagnostic bit set); it and StatusDescription follow the
 * tag's value changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PrireRia.ISS;

namespace PrireRia.Meters
{
    public class Path : INotifyPropertyChanged
    {
        public Path(int pathNumber, ePathType pathType, WPFIssTag pathDiagTag, bool active)
        {
            PathNumber = pathNumber;
            PathType = pathType;
            PathDiagTag = pathDiagTag;
            Active = active;
            if (PathDiagTag != null)
                PathDiagTag.PropertyChanged += PathDiagTag_PropertyChanged;
        }

        public int PathNumber { get; private set; }

        public ePathType PathType { get; private set; }

        /// <summary>The path's DiagBits tag (MeasAppl$I0x$Results$DiagBits$DiagBits_n$Val); null when the list has none.</summary>
        public WPFIssTag PathDiagTag { get; private set; }

        public bool Active { get; set; }

        /// <summary>The diagnostic bits of the path; 0 when there is no value.</summary>
        public int Status
        {
            get
            {
                int bits;
                if (PathDiagTag == null || PathDiagTag.Value == null || !int.TryParse(PathDiagTag.Value.ToString(), out bits))
                    return 0;
                return bits;
            }
        }

        /// <summary>"OK" when no diagnostic bit is set, else the numbers of the bits that are set.</summary>
        public string StatusDescription
        {
            get
            {
                int status = Status;
                if (status == 0)
                    return "OK";
                var bits = new List<string>();
                for (int bit = 0; bit < 32; bit++)
                    if ((status & (1 << bit)) != 0)
                        bits.Add(bit.ToString());
                return "Diagnostic bits set: " + string.Join(", ", bits.ToArray());
            }
        }

        private void PathDiagTag_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                NotifyPropertyChanged("Status");
                NotifyPropertyChanged("StatusDescription");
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
