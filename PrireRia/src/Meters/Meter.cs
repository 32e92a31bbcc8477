/*
 * Base of every meter the program manages (WPF.PL.WPFMain's SonicMeter derives from it; MeterList<MeterT> keeps
 * them). It holds what the parameter code and the views share: name, address, type, units,
 * preferences, the AFB/SFB lists, the measuring units (SubMeters) and the MMS client with its live
 * tag list. InitMeter creates the client (or takes the log-file client handed in), follows its
 * connection events into CommStatus and Status, and starts the connection through the local ISS
 * engine. Every change of CommStatus / TwinStatus raises CommStatusChanged / TwinStatusChanged with
 * the new value as data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Threading;
using ISSLib.Delegates;
using ISSLib.Enums;
using ISSLib.Tag;
using Midafen.Languages;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.Utils;
using SonicExplorerUtils.TagMap;

namespace PrireRia.Meters
{
    [Serializable]
    public class Meter : INotifyPropertyChanged
    {
        #region Enums

        public enum CommunicationStatus
        {
            NoConnectionToISSEngine = 0,
            EstablishingCommunicationWithISSEngine,
            ConnectedToISSEngine,
            InitiaizingMeter,
            ReadingMeterParameters,
            SubMeterInitializing,
            MeterInitialized,
            MSTConnected,
            Online
        }

        public enum MeterStatus
        {
            UNKNOWN_STATUS = 0,
            OK,
            REDUCED_ACCURACY,
            ERROR_NON_FISCAL,
            ERROR_NO_MEASUREMENT,
            ERROR_NON_FISCAL_HIGH_SWIRL,
            ERROR_DSP_STOP,
            OPERATIONAL_INIT,
            OPERATIONAL_PARMETERIZING,
            OPERATIONAL_SENDING_DIAGNOSTICS,
            ISSENGINE_ERROR,
            DISCONNECTED,
            CONNECTING,
            SECOND_CONNECT,
            NoConnectionToISSEngine,
            DisconnectedFromMeter,
            EstablishingCommunicationWithMeter,
            CommunicatingWithMeter,
            ReducedAccuracyError,
            Non_FiscalError,
            NoMeasurementError,
            Non_FiscalErrorHighSwirl,
            UnknownStatusError,
            DSP_Stopped,
            SubmeterIPCommunicationStarted,
            Restarting,
            Online,
            Offline
        }

        public enum TwinSonicStatus
        {
            None = 0,
            Uninitialized,
            InitRequired,
            Initializing,
            SendCalTimeOut,
            WaitCalTimeOut
        }

        /// <summary>How far the meter's static (parameter) tags are read: READ_COMPLETE once the tag list is
        /// read, Valid once the parameters have been read from the meter's files.</summary>
        public enum StaticTagStatus
        {
            NotRead = 0,
            READ_COMPLETE,
            Valid
        }

        #endregion Enums

        [NonSerialized]
        public LanguageManager languageManager;

        /// <summary>Address of the local ISS engine the client connects through.</summary>
        public string issengineipaddress;

        private MeterStatus mStatus = MeterStatus.DISCONNECTED;
        private CommunicationStatus mCommStatus = CommunicationStatus.NoConnectionToISSEngine;
        private TwinSonicStatus mTwinStatus = TwinSonicStatus.None;
        private Preferences mPreferences;
        private string mUnits;

        public Meter()
        {
            AFBs = new List<AFBFile>();
            SFBs = new List<AFBFile>();
            SubMeters = new List<SubMeter>();
        }

        #region Properties

        public string Name { get; set; }

        /// <summary>Address of the meter (host[:port]) or, for a log-file meter, the log file.</summary>
        public string IPAddress { get; set; }

        public eMeterType MeterType { get; set; }

        public bool SimulationMode { get; set; }

        [field: NonSerialized]
        public Dispatcher MeterManagerDispatcher { get; set; }

        [field: NonSerialized]
        public WPFMMSClient Client { get; set; }

        /// <summary>The live tags of the meter (those of its client).</summary>
        public WPFIssTagList Tags
        {
            get { return Client == null ? null : Client.Tags; }
        }

        /// <summary>The meter's parameter tags (path lengths, angles ... of the spool piece), as loaded with its parameters.</summary>
        [field: NonSerialized]
        public WPFIssTagList ParameterTags { get; set; }

        /// <summary>Number of paths of all its sub-meters (measurement applications).</summary>
        public int NumPaths
        {
            get { return SubMeters == null ? 0 : SubMeters.Sum(sm => sm.NumPaths); }
        }

        public bool IsConnectedToMeter
        {
            get { return Client != null && Client.IsConnectedToMeter; }
        }

        /// <summary>The meter's preferences; read from its configuration folder on first use.</summary>
        public Preferences Preferences
        {
            get
            {
                if (mPreferences == null && Name != null)
                    mPreferences = new Preferences(true, Name, false);
                return mPreferences;
            }
            set { mPreferences = value; }
        }

        /// <summary>Units the values are shown in: "US" or "METRIC" (the main window sets them; until then those of the tag list).</summary>
        public string Units
        {
            get { return mUnits ?? (Tags != null && Tags.Unit != null ? Tags.Unit : Utils.Utils.UnitsMetric); }
            set
            {
                mUnits = value;
                if (Tags != null)
                    Tags.Unit = value;
                NotifyPropertyChanged("Units");
            }
        }

        /// <summary>True when the meter's core AFB is version 2.8 or later.</summary>
        public bool Version28
        {
            get { return Utils.Utils.CompareVersions(this, new Version("2.8"), true); }
        }

        public List<AFBFile> AFBs { get; set; }

        public List<AFBFile> SFBs { get; set; }

        public List<SubMeter> SubMeters { get; set; }

        [field: NonSerialized]
        public ParmTreeManager ParmTreeManager { get; set; }

        public bool UserLoggedIn { get; set; }

        /// <summary>The rows of the log a replayed (log-file) meter plays back; null for a real meter.</summary>
        [field: NonSerialized]
        public MeterLogData logdata { get; set; }

        public MeterStatus Status
        {
            get { return mStatus; }
            set
            {
                if (mStatus == value)
                    return;
                mStatus = value;
                NotifyPropertyChanged("Status");
            }
        }

        public CommunicationStatus CommStatus
        {
            get { return mCommStatus; }
            set
            {
                mCommStatus = value;
                NotifyPropertyChanged("CommStatus");
                var evnt = CommStatusChanged;
                if (evnt != null)
                    evnt(this, value);
            }
        }

        public TwinSonicStatus TwinStatus
        {
            get { return mTwinStatus; }
            set
            {
                mTwinStatus = value;
                NotifyPropertyChanged("TwinStatus");
                var evnt = TwinStatusChanged;
                if (evnt != null)
                    evnt(this, value);
            }
        }

        #endregion Properties

        #region Communication

        /// <summary>
        /// Creates the meter's client (or uses the one handed in, e.g. a log-file client), follows its
        /// connection events and starts the connection through the ISS engine.
        /// </summary>
        public virtual void InitMeter(string issEngineAddress, WPFMMSClient client, bool connect)
        {
            issengineipaddress = issEngineAddress;
            Client = client ?? new WPFMMSClient(Name, IPAddress, new TagNameMap(true), languageManager);
            Client.SimulationMode = SimulationMode;
            Client.ISSEngineConnect += (s, e) => { CommStatus = CommunicationStatus.ConnectedToISSEngine; ConnectToMeter(); };
            Client.ISSEngineDisconnect += (s, e) => { CommStatus = CommunicationStatus.NoConnectionToISSEngine; Status = MeterStatus.ISSENGINE_ERROR; };
            Client.MeterConnect += (s, e) => { CommStatus = CommunicationStatus.InitiaizingMeter; Status = MeterStatus.CONNECTING; };
            Client.MeterDisconnect += (s, e) => { Status = MeterStatus.DISCONNECTED; };
            Client.TagListRead += (s, tags) => { CommStatus = CommunicationStatus.MeterInitialized; Status = MeterStatus.OK; };
            if (connect)
            {
                CommStatus = CommunicationStatus.EstablishingCommunicationWithISSEngine;
                Client.ConnectISS(issEngineAddress);
            }
        }

        /// <summary>Connects the client to the meter (called once the ISS engine is reached).</summary>
        public virtual void ConnectToMeter()
        {
            if (Client != null && !Client.IsConnectedToMeter)
            {
                Status = MeterStatus.CONNECTING;
                Client.Connect(Name);
            }
        }

        /// <summary>Writes values to tags of the meter; the quality of each write comes back in order.</summary>
        public EQuality[] WriteTagValue(IssTag[] tags, object[] values, int timeout)
        {
            if (Client == null || Client.Client == null)
                return null;
            foreach (IssTag tag in tags)
                if (string.IsNullOrEmpty(tag.Definition.DeviceName))
                    tag.Definition.DeviceName = Name;
            return Client.Client.WriteTagValue(tags, values, timeout);
        }

        #endregion Communication

        #region Events

        [field: NonSerialized]
        public event DataEventHandler CommStatusChanged;

        [field: NonSerialized]
        public event DataEventHandler TwinStatusChanged;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string property)
        {
            var evnt = PropertyChanged;
            if (evnt != null)
                evnt(this, new PropertyChangedEventArgs(property));
        }

        #endregion Events

        public override string ToString()
        {
            return Name;
        }
    }
}
