/*
 * Holds the header of one data log and announces its changes to bound WPF views through
 * PropertyChanged. The setters for start, end and last-update times also raise "ElapsedTime", so a
 * view re-reads a value that is computed rather than stored. The Add methods append annotations,
 * log segments and process-condition entries. Configuration parameters come from ParameterTags:
 * InitConfigurationParameters must run before GetConfigurationAsTagList, because
 * ConfigurationParameters stays null until then. The fields marked NonSerialized, and the header's
 * event, are not carried through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Midafen.Languages;
using EvdeNia;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;
using SonicExplorerUtils.TagMap;
using Application = System.Windows.Application;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    /// <summary>
    /// A timed text note on the log; each property setter raises PropertyChanged with its own name.
    /// </summary>
    [Serializable]
    public class LogAnnotation : INotifyPropertyChanged
    {
        private DateTime _entryTime;
        private string _text;

        public LogAnnotation(string text, DateTime entryTime)
        {
            Text = text;
            EntryTime = entryTime;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime EntryTime
        {
            get
            {
                return _entryTime;
            }
            set
            {
                _entryTime = value;
                RaisePropertyChanged("EntryTime");
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                RaisePropertyChanged("Text");
            }
        }

        /// <summary>
        /// Joins the entry time, formatted with Utils.Info and passed through
        /// Utils.ConvertToFileNameDate, to the note text with a single space.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{0} {1}", Utils.ConvertToFileNameDate(EntryTime.ToString(Utils.Info)), Text);
        }

        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    [Serializable]
    public class DataLoggingHeader : INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor sets this field; binary deserialization does not run the constructor, so
        /// a deserialized header keeps it null.
        /// </summary>
        [NonSerialized]
        private LanguageManager mLanguage;
        /// <summary>
        /// Must be assigned before InitConfigurationParameters, which loops over it; it is not
        /// serialized.
        /// </summary>
        [NonSerialized]
        public WPFIssTagList ParameterTags;

        public ObservableCollection<LogAnnotation> Annotations;
        public List<ConfigurationParameter> ConfigurationParameters;
        public List<DataLoggingHeaderItem> Items;
        public List<LogSegment> LogSegments;
        
        /// <summary>
        /// Counts the used slots in ProcessConditionsEntries and is the index of the next free
        /// slot.
        /// </summary>
        public int NumProcessConditionsEntries;
        public ProcessConditionsLogEntry[] ProcessConditionsEntries;
        public DateTime mEndTime;
        private DateTime mLastPauseTime;
        /// <summary>
        /// Starts at MinValue; ElapsedTime never reads it, so setting it only prompts views to
        /// refresh.
        /// </summary>
        private DateTime mLastUpdateTime = DateTime.MinValue;
        public DateTime mStartTime;
        public int mTotalDataRows;

        public DataLoggingHeader(string units, string sMeterName, eMeterType meterType, int numPaths, bool isSystemLog)
        {
            // Needs Application.Current; the as-cast leaves mLanguage null if the "LangNew"
            // resource is not a LanguageManagerEx.
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            Units = units;
            MeterName = sMeterName;
            MeterType = meterType;
            NumPaths = numPaths;
            TotalDataRows = 0;
            IsSystemLog = isSystemLog;

            Items = new List<DataLoggingHeaderItem>();
            Annotations = new ObservableCollection<LogAnnotation>();
            LogSegments = new List<LogSegment>();
            ChangedParameterNotes = new List<DataLoggingParameterChangedNote>();

            NumProcessConditionsEntries = 0;
            // Initial capacity of 20 entries; AddProcessConditionsEntry grows the array when it is
            // full.
            ProcessConditionsEntries = new ProcessConditionsLogEntry[20];
        }

        public string Units { get; set; }

        public DateTime EndTime
        {
            get
            {
                return mEndTime;
            }
            set
            {
                mEndTime = value;
                RaisePropertyChanged("EndTime");
                RaisePropertyChanged("ElapsedTime");
            }
        }

        public bool IsSystemLog { get; set; }

        public DateTime LastPauseTime
        {
            get
            {
                return mLastPauseTime;
            }
            // Unlike the other time setters, this one raises no PropertyChanged, so bound views
            // learn of a new ElapsedTime only on a later notification.
            set
            {
                mLastPauseTime = value;
            }
        }

        public DateTime LastUpdateTime
        {
            get
            {
                return mLastUpdateTime;
            }
            set
            {
                mLastUpdateTime = value;
                RaisePropertyChanged("LastUpdateTime");
                RaisePropertyChanged("ElapsedTime");
            }
        }

        public string MeterName { get; set; }

        public eMeterType MeterType { get; set; }

        public int NumPaths { get; set; }

        public DateTime StartTime
        {
            get
            {
                return mStartTime;
            }
            set
            {
                mStartTime = value;
                RaisePropertyChanged("StartTime");
                RaisePropertyChanged("ElapsedTime");
            }
        }

        public int TotalDataRows
        {
            get
            {
                return mTotalDataRows;
            }
            set
            {
                mTotalDataRows = value;
                RaisePropertyChanged("TotalDataRows");
            }
        }


        public List<DataLoggingParameterChangedNote> ChangedParameterNotes { get; set; }
        /// <summary>
        /// Order of precedence: a pause time wins, then a live run with no end time, then the
        /// recorded end time.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                TimeSpan ret;
                // Example: start 10:00, pause 10:15 and end 10:40 gives 15 minutes, because the
                // pause is checked first.
                if (LastPauseTime != DateTime.MinValue)
                {
                    ret = LastPauseTime - mStartTime;
                }
                else if (mEndTime == DateTime.MinValue)
                {
                    // With no end time set, the value grows with the clock, so it changes each
                    // time it is read.
                    ret = DateTime.Now - mStartTime;
                }
                else
                {
                    ret = mEndTime - mStartTime;
                }
                return ret;
            }
        }
        /// <summary>
        /// The field: target keeps subscribers, often views, out of the serialized graph.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises no notification, unlike the other Add methods.
        /// </summary>
        public void Add(DataLoggingHeaderItem item)
        {
            Items.Add(item);
        }

        public LogAnnotation AddAnnotation(string text, DateTime entryTime)
        {
            var annotation = new LogAnnotation(text, entryTime);
            Annotations.Add(annotation);
            // The ObservableCollection already reports the insert to its own listeners; this also
            // tells bindings on the Annotations property.
            RaisePropertyChanged("Annotations");
            return annotation;
        }

        public LogSegment AddLogSegment(DateTime startTime, DateTime? endTime, double vog, string stringnote, int recordCount)
        {
            // The header's current Units are copied into each segment as it is created.
            var newLogSegment = new LogSegment(Units, startTime, endTime, stringnote, vog, recordCount);
            LogSegments.Add(newLogSegment);
            // LogSegments is a plain List, so this notification is the only signal that a segment
            // was added.
            RaisePropertyChanged("LogSegments");
            return newLogSegment;
        }

        public void AddProcessConditionsEntry(ColGasComposition gasComp, string pressureType, double basePressure, double baseTemperature,
            double pressure, double temperature, string units, DateTime entryTime)
        {
            if (NumProcessConditionsEntries >= ProcessConditionsEntries.Length)
            {
                Array.Resize(ref ProcessConditionsEntries, Math.Max(1, ProcessConditionsEntries.Length * 2));
            }
            // The post-increment stores the entry in slot N and then makes the count N+1.
            ProcessConditionsEntries[NumProcessConditionsEntries++] =
                new ProcessConditionsLogEntry(gasComp, pressureType, basePressure, baseTemperature, pressure, temperature, units, entryTime);
        }

        /// <summary>
        /// Throws if ConfigurationParameters is still null; each tag is added with false as the
        /// second argument.
        /// </summary>
        public WPFIssTagList GetConfigurationAsTagList(TagNameMap namemap)
        {
            var tagList = new WPFIssTagList(mLanguage);
            foreach (ConfigurationParameter myParam in ConfigurationParameters)
            {
                tagList.Add(myParam.GetAsTag(namemap), false);
            }
            return tagList;
        }

        /// <summary>
        ///     This routine initializes the ConfigurationParameters with one
        ///     entry for each of the parameter tags.
        /// </summary>
        /// <param name="instance"></param>
        public void InitConfigurationParameters(int instance)
        {
            // Replaces any earlier list, so each call rebuilds the parameters from scratch.
            ConfigurationParameters = new List<ConfigurationParameter>();

            foreach (WPFIssTag myTag in ParameterTags)
            {
                // Builds the instance text that is matched as "$" + text + "$" inside tag names.
                string instanceNum = PathParsing.GetI0String(instance);
                if (myTag.Name.Contains("MeasAppl") && myTag.Name.Contains("$" + instanceNum + "$"))
                {
                    ConfigurationParameters.Add(new ConfigurationParameter(myTag));
                }
                else
                {
                    ConfigurationParameters.Add(new ConfigurationParameter(myTag));                    
                }
            }
        }


        /// <summary>
        /// Public, so callers can raise change notices for fields such as Items that have no
        /// notifying setter.
        /// </summary>
        public void RaisePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
        }
    }
}
