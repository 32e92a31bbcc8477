/*
 * Wraps a waveform capture file for display. It turns the file's entries into one path view per
 * pair of entries, and exposes the file's name, location, date and counts for binding. Path names
 * come from the meter's path configurations, or from eight localized generic names when no meter
 * is set, and two B1 names are appended for an XM-type meter. The constructor and LoadMPCFileView
 * both build PathViews this way; the latter replaces both the wrapped file and the list. A change
 * to the wrapped file's FilePath is passed on as notifications for FilePath and Name.
 */
using PrireRia.Meters;
using PrireRia.Utils;
using Midafen.Languages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using WPF.PL.WPFMain.Windows.Main.Graphing;


namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class MPCFileView : INotifyPropertyChanged
    {
        private LanguageManager mLanguage;
        public Windows.Main.Graphing.MPCFile mMPCFile;

        public MPCFileView(Windows.Main.Graphing.MPCFile mpcFile, SonicMeter meter)
        {
            // The resource is cast with "as", so mLanguage is null if it is missing or of another
            // type. It is read only when no meter is set.
            mLanguage = global::System.Windows.Application.Current.Resources["LangNew"] as PrireRia.LanguageManagerEx;
            // Meter must be assigned before GetPathNames, which reads it to choose configured or
            // generic names.
            Meter = meter;

            List<string> paths = GetPathNames();

            if (Meter != null)
            {
                if (Meter.MeterType == eMeterType.eCMM_XM)
                {
                    paths.Add("B1-CW");
                    paths.Add("B1-CCW");
                }
            }

            string[] pathNames = paths.ToArray();

            PathViews = new List<MPCFilePathView>();

            mMPCFile = mpcFile;
            mMPCFile.PropertyChanged += new PropertyChangedEventHandler(mMPCFile_PropertyChanged);

            // Entries are taken two at a time: the even index is the first of a pair and index + 1
            // the second. The file is therefore expected to hold an even number of entries.
            for (int index = 0; index < mMPCFile.Count; index += 2) //Sonic files have 2 paths per waveMergeNum
            {
                // Only pairs whose first entry has more than 512 samples become path views; a pair
                // with exactly 512 is skipped, and NumPaths counts only the kept ones.
                if (mMPCFile[index].Samples.Count() > 512) //make sure that the path actually has waveforms we can look at
                {
                    // Channel is 1-based and must lie within the name list. For example, with four
                    // configured paths on an XM meter, the names are four labels plus B1-CW and
                    // B1-CCW, so channel 5 gives "B1-CW".
                    string pathName = pathNames[mMPCFile[index].Channel - 1];

                    PathViews.Add(new MPCFilePathView(mMPCFile[index].Channel, mMPCFile[index], mMPCFile[index + 1], 
                        pathName, mpcFile[index].MPCFileNumber));
                }
            }

        } // end MPCFileView

        public event PropertyChangedEventHandler PropertyChanged;
        #region Properties
        /// <summary>
        /// Find the first waveform in the file and extract the date from it.
        /// </summary>
        /// 
        public string Date
        {
            // Uses the first entry's date in the general "G" pattern under Utils.Info, or an empty
            // string when the file has no entries.
            get
            {
                string date = string.Empty;

                if (mMPCFile.Count > 0)
                {
                    date = mMPCFile[0].Date.ToString("G", Utils.Info);                    
                }

                return date;
            }
        }

        /// <summary>
        /// Path of the .mpc file
        /// </summary>
        public string FilePath
        {
            get
            {
                return mMPCFile.FilePath;
            }
        }

        public SonicMeter Meter { get; set; }

        /// <summary>
        /// The name of the .mpc file
        /// </summary>
        public string Name
        {
            get
            {
                return global::System.IO.Path.GetFileNameWithoutExtension(this.FilePath);
            }
        }

        /// <summary>
        /// Number of paths on the file
        /// </summary>
        public int NumPaths
        {
            get
            {
                // Counts the path views that passed the sample filter, not the raw entries in the
                // file.
                return PathViews.Count();
            }
        }

        /// <summary>
        /// Number of samples per row in the .mpc file
        /// </summary>
        public int NumSamplesPerRow
        {
            get
            {
                return mMPCFile.NumSamplesPerRow;
            }
        }

        public List<MPCFilePathView> PathViews { get; set; }

        public string Tooltip
        {
            get
            {
                return this.FilePath;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the view for another file using the current Meter. Unlike the constructor, it
        /// appends the two B1 names whatever the meter type.
        /// </summary>
        public void LoadMPCFileView(Windows.Main.Graphing.MPCFile mpcFile)
        {
            List<string> paths = GetPathNames();

            if (Meter != null && Meter.MeterType == eMeterType.eCMM_XM)
            {
                paths.Add("B1-CW");
                paths.Add("B1-CCW");
                
            }
            else
            {
                paths.Add("B1-CW");
                paths.Add("B1-CCW");
            }

            string[] pathNames = paths.ToArray();

            PathViews = new List<MPCFilePathView>();

            if (mMPCFile != null)
            {
                mMPCFile.PropertyChanged -= mMPCFile_PropertyChanged;
            }

            mMPCFile = mpcFile;
            mMPCFile.PropertyChanged += new PropertyChangedEventHandler(mMPCFile_PropertyChanged);

            for (int index = 0; index < mMPCFile.Count; index += 2) //Sonic files have 2 paths per waveMergeNum
            {
                if (mMPCFile[index].Samples.Count() > 512) //make sure that the path actually has waveforms we can look at
                {
                    string pathName = pathNames[mMPCFile[index].Channel - 1];

                    // Here the name is chosen by pair position rather than channel. For example,
                    // index 6 is pair 3, so with six names it becomes pathNames[3]. When the
                    // position is past the end of the list, the channel-based name is kept.
                    int pathNameIndex = index / 2;
                    
                    if (pathNameIndex < pathNames.Length)
                    {
                       pathName = pathNames[pathNameIndex];
                    }
                    
                    
                    PathViews.Add(new MPCFilePathView(mMPCFile[index].Channel, mMPCFile[index], mMPCFile[index + 1], 
                        pathName, mpcFile[index].MPCFileNumber));
                }
            }
        }

        /// <summary>
        /// Returns a new list on every call, so callers can append to it without affecting later
        /// calls. With no meter it yields the localized "Pathspace" text followed by 1 to 8.
        /// </summary>
        private List<string> GetPathNames()
        {
            List<string> paths = new List<string>();
            if (this.Meter != null)
            {
                foreach (PathConfiguration path in Meter.PathConfigurations.Paths)
                {
                    paths.Add(path.PathLabel);
                }
            }
            else
            {
                for (int i = 1; i <= 8; i++)
                {
                    paths.Add(mLanguage.GetText("Pathspace") + i.ToString());
                }
            }

            return paths;
        }

        #region OnPropertyChanged Handlers

        public void RaisePropertyChanged(string sProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(sProperty));
        }

        public void mMPCFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Name is derived from FilePath, so a FilePath change is announced under both
                // property names.
                if (e.PropertyName == "FilePath")
                {
                    RaisePropertyChanged("FilePath");
                    RaisePropertyChanged("Name");
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
        #endregion
    }
}
