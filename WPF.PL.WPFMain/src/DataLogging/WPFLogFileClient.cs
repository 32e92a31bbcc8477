using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using PrireRia.ISS;
using PrireRia.Utils;
using ISSLib.Tag;
using SonicExplorerUtils.TagMap;
using Midafen.Languages;

/// <summary>
/// Replacement for WpfMmsClient that can use an ISS CDL log file
/// </summary>

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    public class WPFLogFileClient : WPFMMSClient
    {
        private DataLoggingSession mDataLoggingSession;
        private int mCurrentRecord;
        private Timer mUpdateTimer; 
        private DataTable mLogData;
        private Hashtable mSubscribedTags = new Hashtable();

        /// <summary>
        /// Update rate in milliseconds
        /// </summary>
        public int UpdateSpeed { get; set; }

        /// <summary>
        /// State of log playback
        /// </summary>
        public ELogPlaybackState LogPlaybackState { get; set; }

        /// <summary>
        /// The playback timer; its interval is the playback speed (set up when the tag list is read).
        /// </summary>
        public Timer UpdateTimer { get { return mUpdateTimer; } }

        /// <summary>
        /// The row played back next (0-based).
        /// </summary>
        public int CurrentRecord { get { return mCurrentRecord; } set { mCurrentRecord = value; } }

        /// <summary>
        /// The log's rows (read on connect).
        /// </summary>
        public DataTable LogData { get { return mLogData; } }

        /// <summary>
        /// Initialize the update timer
        /// </summary>
        private void InitTimer()
        {
            UpdateSpeed = 2000; // Use a 2 second update.
            mUpdateTimer = new Timer(UpdateSpeed);
            mUpdateTimer.Enabled = true;
            mUpdateTimer.Elapsed += new ElapsedEventHandler(mUpdateTimer_Elapsed);
            mUpdateTimer.Start();
        }

        /// <summary>
        /// Increments the log playback to the next row of data
        /// </summary>
        public void IncrementToNextRecord()
        {
            if (++mCurrentRecord >= mDataLoggingSession.Header.TotalDataRows)
            {
                mCurrentRecord = 0;
            }
        }

        /// <summary>
        /// Does the next update procedure for the log playback
        /// </summary>
        public void DoNextUpdate()
        {
            try
            {
                SetTagsToCurrentValues();
                IncrementToNextRecord();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Event triggered when the update timer elapses
        /// </summary>
        /// <param name="sender">Timer ticking</param>
        /// <param name="e">Ticking arguments</param>
        public void mUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Timer timer = (Timer)sender;
            timer.Enabled = false;
            DoNextUpdate();
            if (timer == mUpdateTimer)
            {
                timer.Enabled = true;
                timer.Start();
            }
        }

        public WPFLogFileClient(string meterName, 
                                string logFilePath,
                                TagNameMap tagMap,
                                LanguageManager language)
            : base(meterName, tagMap, language)
        {
            DeviceAddress = logFilePath;
        }

        /// <summary>
        /// Overridden Connect method should not be used by this implementation.
        /// </summary>
        /// <param name="issIPAddress"></param>
        public override void ConnectISS(string issIPAddress)
        {
            // Do not explicitly connect. All connection tasks will be done in Connect(metername,tags)
            MMSClient_ClientConnected(null, null);
        }

        public override void Connect(string metername, TagList dynamictags = null)
        {
            devicename = metername;
            Utils.WriteDebug("Connect To Meter");
            mDataLoggingSession = new DataLoggingSession();
            Utils.WriteDebug("Connect To Meter");
            mDataLoggingSession.InitFromExistingFile(DeviceAddress, null, false);
            Utils.WriteDebug("Connect To Meter");
            mLogData = mDataLoggingSession.GetValuesAsDataTable(0, mDataLoggingSession.Header.TotalDataRows - 1);
            Utils.WriteDebug("Connect To Meter");
            MMSClient_DeviceConnected(null, null);
            GetTagList();
        }

        public override void Disconnect()
        {
            if (mUpdateTimer != null)
            {
                mUpdateTimer.Stop();
            }
            mUpdateTimer = null;
            mDataLoggingSession = null;
            mLogData = null;
            MMSClient_DeviceDisconnected(null, null);
        }

        public override void Stop()
        {
            if (IsConnectedToMeter)
            {
                Disconnect();
            }
        }

        public override void GetTagList()
        {
            Tags.Add(mDataLoggingSession.Tags);

            // Copy tags that poll footswitch, etc. This is done to get METERTYPE_T returned to WPFMMSClient
            WPFIssTagList meterHeaderTags = mDataLoggingSession.Header.GetConfigurationAsTagList(Tags.TagMap);
            WPFIssTag meterTypeTag = Tags["METERTYPE_T"]; // First remove the METERTYPE_T tag...
            Tags.Remove(meterTypeTag); // ...and then add the header tags...
            Tags.Add(meterHeaderTags); // ...so that the header also gets added

            // Set non-null MMSClient for each tag. This is done because WPFMMSClient contains values for Parity, StopBits, and Timeouts
            Tags.MmsClient = this;
            SetTagDOMNamesFromTagMap();
            InitColumnIndexes();
            ResetTagMultipliers();
            InitTimer();
            RaiseTagListRead();
        }

        /// <summary>
        /// Resets all tag multipliers to one
        /// </summary>
        private void ResetTagMultipliers()
        {
            foreach (WPFIssTag tag in Tags)
            {
                tag.Multiplier = 1;
            }
        }

        public SerializableHashtable<string, string> ReverseSerializableHashTable(SerializableHashtable<string, string> htb)
        {
            SerializableHashtable<string, string> retval = new SerializableHashtable<string, string>();
            foreach (Entry<string, string> pair in htb)
            {
                int colonLocation = pair.Value.IndexOf(':');
                string newKey = pair.Value.Substring(0, colonLocation == -1 ? pair.Value.Length : colonLocation).Trim();

                retval.Add(newKey, pair.Key);
            }
            return retval;
        }

        /// <summary>
        /// Sets Tag DOMNames from Tag generic name
        /// </summary>
        private void SetTagDOMNamesFromTagMap()
        {
            foreach (WPFIssTag tag in Tags)
            {
                KeyValuePair<string, TagName> entry = Tags.TagMap.FirstOrDefault(e => e.Value.Value == tag.GenericName);
                if (entry.Key != null)
                {
                    tag.Name = entry.Key;
                }
            }
        }

        /// <summary>
        /// Subscribes to a specified tag
        /// </summary>
        /// <param name="sTag"></param>
        public override void SubscribeTag(string sTag)
        {
            WPFIssTag tag = Tags[sTag];
            lock (mSubscribedTags)
            if (!mSubscribedTags.Contains(tag.GenericName))
            {
                mSubscribedTags.Add(tag.GenericName, tag);
            }
        }

        /// <summary>
        /// Unsubscribes from a specified tag
        /// </summary>
        /// <param name="sTag"></param>
        public override void UnsubscribeTag(string sTag)
        {
            WPFIssTag tag = Tags[sTag];
            lock (mSubscribedTags)
            if (mSubscribedTags.Contains(tag.GenericName))
            {
                mSubscribedTags.Remove(tag.GenericName);
            }
        }

        /// <summary>
        /// Performs placeholder requests on tags
        /// </summary>
        /// <param name="lstTagNames"></param>
        public override void RequestTagUpdate(List<string> lstTagNames)
        {
            if (!mUpdateTimer.Enabled)
            {
                mUpdateTimer.AutoReset = true;
                mUpdateTimer.Enabled = true;
                mUpdateTimer.Start();
            }

            WPFIssTagList tagList = Tags.GetSubSet(lstTagNames);
            TagList issTagList = new TagList();
            foreach (IssTag tag in tagList)
            {
                issTagList.Add(tag);
            }
        }

        /// <summary>
        /// SubscribedTagList not supported
        /// </summary>
        public override void SubscribeTagList()
        {
            throw new NotSupportedException();
        }

        public override void SubscribeTagList(List<string> lstTagNames)
        {
            foreach (WPFIssTag tag in Tags.GetSubSet(lstTagNames))
            {
                SubscribeTag(tag.GenericName);
            }
            RaiseTagListSubscribed();
            mUpdateTimer.Enabled = true;
            mUpdateTimer.Start();
        }

        /// <summary>
        /// Unsubscribes to a specified list of tag names
        /// </summary>
        /// <param name="lstTags"></param>
        public override void UnsubscribeTagList(WPFIssTagList tags = null)
        {
            if (tags == null)
            {
                tags = Tags;
            }
            foreach (WPFIssTag tag in tags)
            {
                try
                {
                    lock (mSubscribedTags)
                    mSubscribedTags.Remove(tag.GenericName);
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Initializes the column indexes for the log file session based on tag strings
        /// </summary>
        private void InitColumnIndexes()
        {
            foreach (WPFIssTag tag in Tags)
            {
                tag.TagId = mDataLoggingSession.GetTagIndexByName(tag.GenericName);
            }
        }

        /// <summary>
        /// Performs set value by setting all subscribed tags to their current value
        /// </summary>
        private void SetTagsToCurrentValues()
        {
            lock (mSubscribedTags)
            foreach (DictionaryEntry entry in mSubscribedTags)
            {
                try
                {
                    WPFIssTag tag = (WPFIssTag)entry.Value;
                    tag.Multiplier = 1;
                    tag.Value = GetCurrentTagValue(tag);
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Gets the tag value for the selected tag
        /// </summary>
        /// <param name="tag">Tag to get current value for</param>
        /// <returns></returns>
        private object GetCurrentTagValue(WPFIssTag tag)
        {
            return mLogData.AsDataView()[mCurrentRecord][tag.TagId + 1]; // Skip SampleNumber column
        }

        /// <summary>
        /// Logging playback state enumeration
        /// </summary>
        public enum ELogPlaybackState { STOPPED = 0, PAUSED = 1, RUNNING = 2 };
    }
}
