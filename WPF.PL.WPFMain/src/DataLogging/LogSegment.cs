/*
 * Holds one logged measurement segment: its time span, VOG value, standard deviation, note, record
 * count and units. Every property raises PropertyChanged when set, so a bound grid row refreshes.
 * Saving and loading go through ISerializable: GetObjectData writes each backing field under a
 * fixed key, and the serialization constructor reads the same keys back, so the NonSerialized
 * marks on the fields do not keep them out of the saved data.
 */
using System;
using System.Text;
using System.Windows;
using C1.WPF.FlexGrid;
using C1.WPF;
using System.ComponentModel;
using Midafen.Languages;
using PrireRia.Utils;


namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    [Serializable]
    public class LogSegment : INotifyPropertyChanged, System.Runtime.Serialization.ISerializable
    {
        [NonSerialized]
        private string mUnits;
        public string Units
        {
            get 
            {
                return mUnits;
            }
            set 
            { 
                mUnits = value;
                RaisePropertyChanged("Units");
            }
        }

        [NonSerialized]
        private DateTime mStartTime;
        public DateTime StartTime {
            get
            {
                return mStartTime;
            }
            set
            {
                mStartTime = value;
                RaisePropertyChanged("StartTime");
            
            }
        }
        /// <summary>
        /// Null when the segment has no end time; ToString then prints nothing between the dash and
        /// "VOG".
        /// </summary>
        [NonSerialized]
        private DateTime? mEndTime;

        public DateTime? EndTime {
            get
            {
                return mEndTime;
            }
            set
            {
                mEndTime = value;
                RaisePropertyChanged("EndTime");
            
            }
        }

        [NonSerialized]
        private double mVOG;

        public double VOG
        {
            get
            {
                return mVOG;
            }
            set
            {
                mVOG = value;
                RaisePropertyChanged("VOG");
            }
        }

        [NonSerialized]
        private double mStdDev;

        public double StdDev
        {
            get
            {
                return mStdDev;
            }
            set
            {
                mStdDev = value;
                RaisePropertyChanged("StdDev");
            }
        }

        [NonSerialized]
        private string mNote;
        public string Note
        {
            get
            {
                return mNote;
            }
            set
            {
                mNote = value;
                RaisePropertyChanged("Note");
            }
        }


        [NonSerialized]
        private int mRecordCount;

        public int RecordCount
        {
            get
            {
                return mRecordCount;
            }
            set
            {
                mRecordCount = value;
                RaisePropertyChanged("RecordCount");
            }
        }

        /// <summary>
        /// Called by the formatter when loading. The keys and types must match those written in
        /// GetObjectData, and a key missing from the saved data makes the SerializationInfo getter
        /// throw.
        /// </summary>
        public LogSegment(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            mStartTime = info.GetDateTime("StartTime");
            mEndTime = (DateTime?)info.GetValue("EndTime", typeof(DateTime?));
            mVOG = info.GetDouble("VOG");
            mStdDev = info.GetDouble("StdDev");
            mNote = info.GetString("Note");
            mRecordCount = info.GetInt32("RecordCount");
            // Unlike the lines above, this goes through the property and so raises
            // PropertyChanged, which has no listeners while the object is still being built.
            Units = info.GetString("Units");
        }

        /// <summary>
        /// Takes no standard deviation, so StdDev stays 0 until it is set. Every assignment here
        /// raises PropertyChanged, though nothing can be subscribed yet.
        /// </summary>
        public LogSegment(string units, DateTime startTime, DateTime? endTime, string note, double vog, int recordCount)
        {
            StartTime = startTime;
            EndTime = endTime;
            VOG = vog;
            Note = note;
            RecordCount = recordCount;
            Units = units;
        }

        public override string ToString()
        { 
               // The start time is formatted with Utils.Info, while the end time and VOG use their
               // default forms. A null EndTime becomes empty text, giving "<start> -  VOG: <vog>".
               return string.Format("{0} - {1} VOG: {2}", StartTime.ToString(Utils.Info), EndTime, VOG);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks for subscribers first, so setting a property on a segment that nothing observes
        /// is just a field write.
        /// </summary>
        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }


        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("StartTime", mStartTime);
            // A null end time is stored as null, and the constructor reads it back as a DateTime?
            // again.
            info.AddValue("EndTime", mEndTime);
            info.AddValue("VOG", mVOG);
            info.AddValue("StdDev", mStdDev);
            info.AddValue("Note", mNote);
            info.AddValue("RecordCount", mRecordCount);
            info.AddValue("Units", mUnits);
        }
    }
}
