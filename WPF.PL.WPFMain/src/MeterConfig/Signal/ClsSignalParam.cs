/*
 * Holds one path's signal-detection settings for binding, and converts between the raw detection
 * threshold and the threshold shown on screen. Setting ConfigDetectionThreshold works out the raw
 * DetectionThreshold, may switch DetectionMethod, and raises PropertyChanged. DetectionMethodType
 * and ZeroCross accept either an index string or a display label, and they store an index into
 * their label arrays. Because the threshold mapping reads DetectionMethodType and DetectionMethod,
 * set those two first. Only ConfigDetectionThreshold and DetectionMethod notify bound views.
 */
using PrireRia;
using PrireRia.ISS;
using System;
using System.ComponentModel;
using System.Linq;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig.Signal
{
    public class ClsSignalParam : INotifyPropertyChanged
    {
        #region "Member Variables"
        public WPFIssTag detectioncriteriatag;
        public WPFIssTag detectionmethodtag;
        public WPFIssTag detectionmethodtypetag;
        public WPFIssTag detectionthresholdtag;
        public WPFIssTag signalinverttag;
        public WPFIssTag zerocrosstag;
        public int configdetectionthreshold;
        public int detectioncriteria;
        public int detectionthreshold;
        public int signalinvert;
        public int zerocross;
        /// <summary>
        /// Position in each label array is the index that the matching int field or setter stores,
        /// so the order of entries matters.
        /// </summary>
        public string[] DetectionMethodTypes = new[] { "QSonic 4", "Pseudo Env." };
        public string[] DetectionMethods = new[] { "3 Peak", "4 Peak" };
        public string[] ZeroCrossValues = new[] { "1st", "2nd" };
        public string detectionmethod = String.Empty;
        /// <summary>
        /// Defaults to 0, so DetectionMethodType reads as the first label until it is set.
        /// </summary>
        private int detectionmethodtype;
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        public WPFIssTag DetectionCriteriaTag
        { get { return detectioncriteriatag; } set { detectioncriteriatag = value; } }
        public WPFIssTag DetectionMethodTag
        { get { return detectionmethodtag; } set { detectionmethodtag = value; } }
        public WPFIssTag DetectionMethodTypeTag
        { get { return detectionmethodtypetag; } set { detectionmethodtypetag = value; } }
        public WPFIssTag DetectionThresholdTag
        { get { return detectionthresholdtag; } set { detectionthresholdtag = value; } }
        public WPFIssTag SignalInvertTag
        { get { return signalinverttag; } set { signalinverttag = value; } }
        public WPFIssTag ZeroCrossTag
        { get { return zerocrosstag; } set { zerocrosstag = value; } }
        public int ConfigDetectionThreshold
        {
            get
            {
                return configdetectionthreshold;
            }
            set
            {
                // For the second method type the value goes unchanged into both thresholds, with
                // no peak offset and no method change.
                if (DetectionMethodType == DetectionMethodTypes[1])
                {
                    detectionthreshold = value;
                    configdetectionthreshold = value;
                }
                else if (value > 100)
                {
                    // A value above 100 forces 4 Peak, and the display value is the raw value
                    // minus 100. For example, 150 stores raw 150 and display 50. Anything over 200
                    // is clamped to raw 200 and display 100.
                    if (value > 200)
                    {
                        detectionthreshold = 200;
                        configdetectionthreshold = 100;
                    }
                    else
                    {
                        detectionthreshold = value;
                        configdetectionthreshold = value - 100;
                    }
                    DetectionMethod = "4 Peak";
                }
                else if (DetectionMethod == "4 Peak")
                {
                    // When already in 4 Peak, a value of 100 or less is taken as a display value,
                    // and the raw value is offset by 100. For example, 30 becomes raw 130.
                    configdetectionthreshold = value;
                    detectionthreshold = value + 100;
                    DetectionMethod = "4 Peak";
                }
                else
                {
                    // Otherwise the method is 3 Peak, and the raw and display values are equal.
                    DetectionMethod = "3 Peak";
                    configdetectionthreshold = value;
                    detectionthreshold = value;
                }
                NotifyPropertyChanged("ConfigDetectionThreshold");
            }
        }
        public int DetectionCriteria
        { get { return detectioncriteria; } set { detectioncriteria = value; } }
        public string DetectionMethod
        {
            get
            {
                return detectionmethod;
            }
            set
            {
                // A value that is not in DetectionMethods leaves the current method as it was, but
                // the change notification is still raised.
                for (int loop = 0; loop < DetectionMethods.Count(); loop++)
                {
                    if (value == DetectionMethods[loop])
                    {
                        detectionmethod = DetectionMethods[loop];
                        break;
                    }
                }
                NotifyPropertyChanged("DetectionMethod");
            }
        }
        public string DetectionMethodType
        {
            get
            {
                // Reading this throws if the index is outside the array.
                return DetectionMethodTypes[detectionmethodtype];
            }
            set
            {
                // "0" or "1" is read as an index, and after that a matching label overrides it.
                // Any other string keeps the previous index, and no notification is raised.
                if (value == "0" || value == "1")
                {
                    detectionmethodtype = Convert.ToInt32(value);
                }
                for (int loop = 0; loop < DetectionMethodTypes.Count(); loop++)
                {
                    if (value == DetectionMethodTypes[loop])
                    {
                        detectionmethodtype = loop;
                        break;
                    }
                }
            }
        }
        public int DetectionThreshold
        { get { return detectionthreshold; } set { detectionthreshold = value; } }
        public string PathName { get; set; }
        public int PathNumber { get; set; }
        public int SignalInvert
        { get { return signalinvert; } set { signalinvert = value; } }
        public string ZeroCross
        {
            // zerocross is a public field, so a value other than 0 or 1 makes this getter throw.
            get { return ZeroCrossValues[zerocross]; }
            set
            {
                // Accepts an index string or a label in the same way as DetectionMethodType, also
                // without raising a notification.
                if (value == "0" || value == "1")
                {
                    zerocross = Convert.ToInt32(value);
                }
                for (int loop = 0; loop < ZeroCrossValues.Count(); loop++)
                {
                    if (value == ZeroCrossValues[loop])
                    {
                        zerocross = loop;
                        break;
                    }
                }
            }
        }

        private void NotifyPropertyChanged(string propertyname)
        {
            // With no subscribers the event is null, so the check lets setters run before any view
            // binds.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    }
}
