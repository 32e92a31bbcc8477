/*
 * The program's meter: a PrireRia Meter (connection, tags, parameters, submeters and status, all
 * kept by the base class) together with everything the main window's screens hang on it. The
 * managers for data logs, signal (MPC) files, archives, customer-service packages and reference
 * cases are made on first use, because each of them reads the meter's Name and Preferences, which
 * MeterList sets only after construction. One health-care test manager and one default (system)
 * log belong to each submeter, keyed by its I0 number. The meter's own windows (configuration,
 * preferences, configuration report) are opened from here, as are the saved tag configurations
 * (MeterConfig.xml and the user's exports), the tag writes and the background signal timer.
 * Life cycle: on connect the meter's AFB files (/SDCard/Current/AFB) are copied into its
 * configuration folder (the tag list reads their .def files); once the client has read the meter's
 * tag list, the parameter tree is read from them, one SubMeter is made for each measuring unit
 * (MeasAppl$I0n) found in the tags, and the meter reports MSTConnected; the main window's tiles
 * follow these events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Xml;
using EvdeNia;
using HealthCareDataModel;
using ISSLib.Delegates;
using ISSLib.Enums;
using ISSLib.Tag;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using Midafen.CommManager.Protocols.Mms.MMSBase.VMD;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors;
using WPF.PL.WPFMain.Windows.Main.MeterConfig;

namespace WPF.PL.WPFMain.Windows.Main
{
    public class SonicMeter : Meter
    {
        /// <summary>
        /// Where the meter keeps its AFB files.
        /// </summary>
        public const string MeterAFBFolder = "/SDCard/Current/AFB";

        public SonicMeter()
        {
            EventStatus = new ObservableCollection<WPFIssTag>();
            PropertyChanged += SonicMeter_PropertyChanged;
        }

        #region Life cycle

        private bool downloading;
        private int pendingreads;
        private HealthCareDataModel.MeasConEntities2 mce;

        /// <summary>
        /// Raised when the submeters have been made (data: the meter).
        /// </summary>
        public event DataEventHandler SubMetersAdded;

        /// <summary>
        /// Raised on every change of Status (data: the new status).
        /// </summary>
        public event DataEventHandler StatusChanged;

        /// <summary>
        /// Raised when the connection to the meter is lost.
        /// </summary>
        public event DataEventHandler Disconnected;

        /// <summary>
        /// Raised when the meter's files have been read into the parameter tree.
        /// </summary>
        public event DataEventHandler FilesReadComplete;

        /// <summary>
        /// The program's database (the main window's context unless one is set).
        /// </summary>
        public HealthCareDataModel.MeasConEntities2 MCE
        {
            get
            {
                if (mce == null)
                {
                    FrmMain main = Application.Current == null ? null : Application.Current.MainWindow as FrmMain;
                    if (main != null)
                    {
                        mce = main.MCE;
                    }
                }
                return mce;
            }
            set { mce = value; }
        }

        /// <summary>
        /// True once the meter has its client to the local ISS engine (InitMeter).
        /// </summary>
        public bool ISSEngineLoaded
        {
            get { return Client != null; }
        }

        /// <summary>
        /// How far the meter's static (parameter) tags are: READ_COMPLETE once the tag list is read,
        /// Valid once the parameter tree has been read from the meter's files.
        /// </summary>
        public StaticTagStatus StaticTagState { get; set; }

        /// <summary>
        /// The event tags that are active (kept by the meter's tile).
        /// </summary>
        public ObservableCollection<WPFIssTag> EventStatus { get; private set; }

        /// <summary>
        /// The serial number of the meter body, from its parameters.
        /// </summary>
        public string ResourceTicketSN
        {
            get
            {
                ParmItem item = ParmTreeManager == null ? null : ParmTreeManager.Listofparmitems["MeasAppl$I01$Parameter$SpoolPiece$MeterBodySerialNumber"] as ParmItem;
                return item == null ? string.Empty : item.Val;
            }
        }

        /// <summary>
        /// The path layout of the meter's type.
        /// </summary>
        public PathConfigurations PathConfigurations
        {
            get { return MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(MeterType); }
        }

        /// <summary>
        /// True while the meter's calibration switch is closed (its CalSwitch tag is set): the
        /// meter then refuses parameter changes.
        /// </summary>
        public bool CalSwitch
        {
            get
            {
                WPFIssTag tag = Tags == null ? null : Tags["CalSwitch"];
                if (tag == null || tag.Value == null)
                {
                    return false;
                }
                string value = tag.Value.ToString();
                int number;
                return value.Equals("true", StringComparison.OrdinalIgnoreCase) || (int.TryParse(value, out number) && number != 0);
            }
        }

        /// <summary>
        /// The client of a replayed log (null for a real meter).
        /// </summary>
        private WPFLogFileClient LogClient
        {
            get { return Client as WPFLogFileClient; }
        }

        /// <summary>
        /// The timer that plays a replayed log back; its interval is the playback speed.
        /// </summary>
        public Timer SimulatorTagUpdateDelayTimer
        {
            get { return LogClient == null ? null : LogClient.UpdateTimer; }
        }

        /// <summary>
        /// The row of a replayed log that is played next (1 = the first row); setting it jumps there.
        /// </summary>
        public int CurrentLogRow
        {
            get { return LogClient == null ? 0 : LogClient.CurrentRecord + 1; }
            set
            {
                if (LogClient != null)
                {
                    LogClient.CurrentRecord = Math.Max(0, value - 1);
                }
                NotifyPropertyChanged("CurrentLogRow");
            }
        }

        public override void InitMeter(string issEngineAddress, WPFMMSClient client, bool connect)
        {
            base.InitMeter(issEngineAddress, client, connect);
            Client.TagListRead += Client_TagListRead;
            Client.DirectoryRead += Client_DirectoryRead;
            Client.FileRead += Client_FileRead;
            // The tag list the client builds next reads the AFB .def files from the local AFB folder:
            // they are downloaded on connect, before it.
            Client.MeterConnect += (s, e) => DownloadMeterFiles();
            Client.MeterDisconnect += (s, e) =>
            {
                StaticTagState = StaticTagStatus.NotRead;
                Disconnected?.Invoke(this, null);
            };
        }

        private void SonicMeter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status")
            {
                StatusChanged?.Invoke(this, Status);
            }
        }

        private void Client_TagListRead(object sender, WPFIssTagList tags)
        {
            try
            {
                StaticTagState = StaticTagStatus.READ_COMPLETE;
                // The meter's tag list holds its parameter tags (spool-piece path lengths and angles) too.
                ParameterTags = tags;
                if (LogClient != null && LogClient.LogData != null)
                {
                    logdata = new MeterLogData();
                    foreach (System.Data.DataRow row in LogClient.LogData.Rows)
                    {
                        logdata.DataItems.Add(row.ItemArray);
                    }
                    LogClient.UpdateTimer.Elapsed += (s, e) => NotifyPropertyChanged("CurrentLogRow");
                    // A replayed log plays back only the tags subscribed to its client: those the log holds a
                    // column for (the header's configuration tags have none, TagId -1, and keep their values).
                    LogClient.SubscribeTagList(tags.Cast<WPFIssTag>().Where(t => t.TagId >= 0).Select(t => t.GenericName).ToList());
                }
                // The meter's files were downloaded on connect: the parameters are read from the local copy.
                RefreshParameters(false);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// On connect: copies the meter's AFB files into the local AFB folder (a replayed log has no
        /// files on a meter: its parameters are the local copy).
        /// </summary>
        private void DownloadMeterFiles()
        {
            InitMeterConfigFiles(false);
            if (!(Client is WPFLogFileClient) && Preferences.DownloadMeterFiles)
            {
                RefreshParameters(true);
            }
        }

        /// <summary>
        /// Makes sure the meter's configuration folder and its AFB folder exist; refresh=true
        /// marks the local copy for a new download from the meter.
        /// </summary>
        public void InitMeterConfigFiles(bool refresh)
        {
            Directory.CreateDirectory(LocalAFBFolder);
            if (refresh)
            {
                ReloadParms = true;
            }
        }

        /// <summary>
        /// Removes the local instance folders (I01, I02 ...) of one AFB, so that the next download
        /// brings exactly the instances the meter has now.
        /// </summary>
        public void ScrambleInstances(string afbname)
        {
            string afbfolder = Path.Combine(LocalAFBFolder, afbname);
            if (!Directory.Exists(afbfolder))
            {
                return;
            }
            foreach (string instance in Directory.GetDirectories(afbfolder, "I0*"))
            {
                Utils.SetAttributesNormal(new DirectoryInfo(instance));
                Directory.Delete(instance, true);
            }
        }

        /// <summary>
        /// Reads the meter's parameters: with download=true the meter's AFB files are copied into
        /// the local AFB folder first (the parameters are read when the last file has arrived),
        /// otherwise the local copy is read at once. FilesReadComplete follows.
        /// </summary>
        public void RefreshParameters(bool download)
        {
            if (download && IsConnectedToMeter)
            {
                downloading = true;
                pendingreads = 1;
                Client.ReadDirectory(MeterAFBFolder);
            }
            else
            {
                ReadParameters();
            }
        }

        private string LocalAFBFolder
        {
            get { return Utils.GetDevicesMeterConfigurationFolder(Name) + "\\AFB"; }
        }

        private void Client_DirectoryRead(object sender, VmdNode directory)
        {
            if (!downloading || directory == null || directory.Path == null ||
                !directory.Path.StartsWith(MeterAFBFolder, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            foreach (VmdNode child in directory.Childs)
            {
                pendingreads++;
                if (child.IsDirectory)
                {
                    Client.ReadDirectory(child.Path);
                }
                else
                {
                    Client.ReadFile(child.Path);
                }
            }
            ReadDone();
        }

        private void Client_FileRead(object sender, object data)
        {
            VmdFileNode file = data as VmdFileNode;
            if (!downloading || file == null || file.Path == null ||
                !file.Path.StartsWith(MeterAFBFolder + "/", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            try
            {
                string relative = file.Path.Substring(MeterAFBFolder.Length + 1).Replace('/', '\\');
                string local = Path.GetFullPath(Path.Combine(LocalAFBFolder, relative));
                if (local.StartsWith(Path.GetFullPath(LocalAFBFolder), StringComparison.OrdinalIgnoreCase))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(local));
                    if (File.Exists(local))
                    {
                        Utils.SetFileAttributesNormal(new FileInfo(local));
                    }
                    File.WriteAllBytes(local, file.Data ?? new byte[0]);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            ReadDone();
        }

        private void ReadDone()
        {
            if (--pendingreads == 0)
            {
                downloading = false;
                // The download on connect comes before the tag list: TagListRead reads the parameters then.
                if (StaticTagState != StaticTagStatus.NotRead)
                {
                    ReadParameters();
                }
            }
        }

        private void ReadParameters()
        {
            try
            {
                CommStatus = CommunicationStatus.ReadingMeterParameters;
                // The AFBs installed on the meter with their versions (Utils.GetVersion); a replayed log has no meter.
                if (!(Client is WPFLogFileClient))
                {
                    AFBs = Client.GetAFBs(Name).GroupBy(afb => afb.Name).Select(g => new AFBFile { Name = g.Key, Version = g.First().Version, Instances = g.Select(afb => afb.Instance).ToList() }).ToList();
                }
                ParmTreeManager = new ParmTreeManager(this, LocalAFBFolder);
                // The meter's tag list holds its parameter tags along with the results.
                ParameterTags = Tags;
                ReloadParms = false;
                StaticTagState = StaticTagStatus.Valid;
                FilesReadComplete?.Invoke(this, ParmTreeManager);
                CommStatus = CommunicationStatus.SubMeterInitializing;
                SubMeters.Clear();
                CreateSubMeters(true);
                CommStatus = CommunicationStatus.MSTConnected;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Gives the meter's tags the values of the parameter tree (tag name = parameter name +
        /// "$Val"); overwrite=false fills only tags that have no value yet.
        /// </summary>
        public void SetDefaultTagValues(bool overwrite)
        {
            if (Tags == null || ParmTreeManager == null)
            {
                return;
            }
            foreach (WPFIssTag tag in Tags)
            {
                if (tag.Name == null || !tag.Name.EndsWith("$Val") || (!overwrite && tag.TagValue != null))
                {
                    continue;
                }
                ParmItem item = ParmTreeManager.Listofparmitems[tag.Name.Substring(0, tag.Name.Length - 4)] as ParmItem;
                if (item != null)
                {
                    tag.TagValue = item.Val;
                }
            }
        }

        /// <summary>
        /// Fills the meter's AFB and SFB lists from its parameter tree, reading the local AFB
        /// folder first when no tree has been read (the meter is not connected).
        /// </summary>
        public void InitAFBManager()
        {
            if (ParmTreeManager == null || ReloadParms)
            {
                InitMeterConfigFiles(false);
                ParmTreeManager = new ParmTreeManager(this, LocalAFBFolder);
                ReloadParms = false;
            }
            AFBs = ParmTreeManager.AFBs;
            SFBs = ParmTreeManager.SFBs;
        }

        /// <summary>
        /// Shows the meter's tags (and its units' live tags) in the program's unit system
        /// (WPFIssTag.GlobalUnit, the main window's choice).
        /// </summary>
        public void SetUnits()
        {
            Units = WPFIssTag.GlobalUnit;
            foreach (SubMeter submeter in SubMeters)
            {
                if (submeter.LiveValues != null)
                {
                    submeter.LiveValues.Unit = WPFIssTag.GlobalUnit;
                }
            }
        }

        /// <summary>
        /// The name a unit key (e.g. UnBar) has in the meter's unit table
        /// (AFB\UnitService\PhyUnitConv.xml); the key itself when the table does not name it.
        /// UnNone shows as nothing.
        /// </summary>
        public string GetDisplayUnit(string unitkey, string unitsystem)
        {
            if (string.IsNullOrEmpty(unitkey) || unitkey == "UnNone")
            {
                return string.Empty;
            }
            string table = Path.Combine(LocalAFBFolder, "UnitService", "PhyUnitConv.xml");
            if (File.Exists(table))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(table);
                foreach (XmlNode key in doc.GetElementsByTagName("Key"))
                {
                    if (key.InnerText == unitkey && key.ParentNode != null)
                    {
                        XmlNode name = key.ParentNode.SelectSingleNode("Name") ?? key.ParentNode.SelectSingleNode("Label");
                        if (name != null)
                        {
                            return name.InnerText;
                        }
                    }
                }
            }
            return unitkey;
        }

        /// <summary>
        /// Makes one SubMeter for each measuring unit (MeasAppl$I0n) in the meter's tags, with
        /// its live tags, paths and status, its test manager and (live meter) its system log;
        /// notify=true raises SubMetersAdded for the tiles.
        /// </summary>
        public void CreateSubMeters(bool notify)
        {
            if (Tags == null)
            {
                return;
            }
            SortedSet<int> units = new SortedSet<int>();
            foreach (WPFIssTag tag in Tags)
            {
                int number;
                if (tag.Name != null && tag.Name.StartsWith("MeasAppl$I0") && tag.Name.Length > 11 &&
                    int.TryParse(tag.Name.Substring(11, 1), out number))
                {
                    units.Add(number);
                }
            }
            foreach (int number in units)
            {
                SubMeter submeter = new SubMeter(number);
                // The unit's type is its instrument type parameter, else the meter's.
                WPFIssTag instrumenttype = Tags["MeasAppl$I0" + number + "$Parameter$General$InstrumentType$Val"];
                submeter.MeterType = instrumenttype != null && instrumenttype.TagValue != null ? (eMeterType)Convert.ToInt32(instrumenttype.TagValue) : MeterType;
                submeter.LiveValues = Tags.GetTagListByRegEx("^MeasAppl\\$I0" + number + "\\$", true);
                submeter.InitalizeOpStatus();
                SubMeters.Add(submeter);
                if (!TestManagers.ContainsKey(number))
                {
                    // Each unit's health-care tests collect Preferences.NumberOfDataPoints samples
                    // from the start, with the limits of the database (as after a preference change).
                    int numberofdatapoints;
                    if (!int.TryParse(Preferences.NumberOfDataPoints, out numberofdatapoints))
                    {
                        numberofdatapoints = 120;
                    }
                    MasterTestManager manager = new MasterTestManager(MCE, this, submeter.PathConfigurations, Units, numberofdatapoints, number);
                    TestManagers[number] = manager;
                    try
                    {
                        manager.InitLimits(false);
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex, "");
                    }
                    manager.Start();
                }
                // A live meter records each unit in its system log (the health-care screen and the
                // customer-service package read it); a replayed log is its own record.
                if (!DefaultLogs.ContainsKey(number) && LogClient == null && IsConnectedToMeter)
                {
                    string logfile = Path.Combine(Utils.GetDataLogFolderPath(this), "System", Name + "_I0" + number + "_System.dat");
                    Directory.CreateDirectory(Path.GetDirectoryName(logfile));
                    DefaultLogs[number] = DataLoggingManager.NewLog(logfile, this, submeter, true, false, false);
                }
            }
            if (notify)
            {
                SubMetersAdded?.Invoke(this, this);
            }
        }

        #endregion

        #region Managers

        private DataLoggingManager dataloggingmanager;
        private MPCFileManager mpcfilemanager;
        private ArchiveFileManager archivefilemanager;
        private CustomerServicePackageManager cspackagemanager;
        private ReferenceCaseManager referencecasemanager;
        private ObservableCollection<ReferenceCase> referencecases;

        /// <summary>
        /// The meter's data logs (user and system logs) and their views.
        /// </summary>
        public DataLoggingManager DataLoggingManager
        {
            get
            {
                if (dataloggingmanager == null)
                {
                    dataloggingmanager = new DataLoggingManager(this, MeterManagerDispatcher ?? Application.Current.Dispatcher);
                }
                return dataloggingmanager;
            }
        }

        /// <summary>
        /// The signal files in the meter's MPC folder and the signal acquisition.
        /// </summary>
        public MPCFileManager MPCFileManager
        {
            get
            {
                if (mpcfilemanager == null)
                {
                    mpcfilemanager = new MPCFileManager(this);
                }
                return mpcfilemanager;
            }
        }

        public ArchiveFileManager ArchiveFileManager
        {
            get
            {
                if (archivefilemanager == null)
                {
                    archivefilemanager = new ArchiveFileManager(this);
                }
                return archivefilemanager;
            }
        }

        public CustomerServicePackageManager CSPackageManager
        {
            get
            {
                if (cspackagemanager == null)
                {
                    cspackagemanager = new CustomerServicePackageManager(this);
                }
                return cspackagemanager;
            }
        }

        public ReferenceCaseManager ReferenceCaseManager
        {
            get
            {
                if (referencecasemanager == null)
                {
                    referencecasemanager = new ReferenceCaseManager(MCE);
                }
                return referencecasemanager;
            }
        }

        /// <summary>
        /// The reference cases stored for this meter, read from the database on first use; the
        /// screens add the ones they create or import.
        /// </summary>
        public ObservableCollection<ReferenceCase> ReferenceCases
        {
            get
            {
                if (referencecases == null)
                {
                    referencecases = new ObservableCollection<ReferenceCase>();
                    if (MCE != null)
                    {
                        foreach (ReferenceCase rc in MCE.ReferenceCases.Where(rc => rc.Meter == Name))
                        {
                            referencecases.Add(rc);
                        }
                    }
                }
                return referencecases;
            }
        }

        /// <summary>
        /// One health-care test manager per submeter, keyed by the submeter's I0 number (1, 2 ...).
        /// </summary>
        public Dictionary<int, MasterTestManager> TestManagers { get; } = new Dictionary<int, MasterTestManager>();

        /// <summary>
        /// The system log that runs for each submeter, keyed by the submeter's I0 number.
        /// </summary>
        public Dictionary<int, DataLoggingSession> DefaultLogs { get; } = new Dictionary<int, DataLoggingSession>();

        /// <summary>
        /// The gas composition last used on the health-care screen; offered again the next time.
        /// </summary>
        public EvdeNia.ColGasComposition LastUsedGasComp { get; set; }

        /// <summary>
        /// Set by the configuration screens when the parameter files must be read again before the
        /// next edit.
        /// </summary>
        public bool ReloadParms { get; set; }

        /// <summary>
        /// Set by the configuration screen when the values written equal the meter's values.
        /// </summary>
        public bool SameValues { get; set; }

        #endregion

        #region Windows

        /// <summary>
        /// Opens the configuration screen of this meter, or brings its open one to the front
        /// (the windows carry the meter's name in their title).
        /// </summary>
        public void EditConfiguration(int tabindex)
        {
            Window open = Utils.GetCurrentWindow(Name, new List<Type> { typeof(MeterConfiguration) });
            if (open != null)
            {
                open.Activate();
                return;
            }
            MeterConfiguration frmconfig = new MeterConfiguration(this);
            frmconfig.Show();
        }

        /// <summary>
        /// Opens this meter's preferences on the first tab, or brings the open window to the front.
        /// </summary>
        public void EditPreferences()
        {
            Window open = Utils.GetCurrentWindow(Name, new List<Type> { typeof(FrmPreferences) });
            if (open != null)
            {
                open.Activate();
                return;
            }
            FrmPreferences frmpref = new FrmPreferences(0, this);
            frmpref.Show();
        }

        /// <summary>
        /// Writes the configuration report (PDF) of one submeter into the meter's configuration
        /// reports folder and opens it. ptm is an imported parameter set; null reports the meter's
        /// own parameters.
        /// </summary>
        public void ShowConfigurationReport(ParmTreeManager ptm, int instance)
        {
            try
            {
                string folder = Utils.GetConfigurationReportsFolder(this);
                Utils.EnsureDirectoryExists(folder);
                string filename = folder + "\\" + Name + "_ConfigurationReport_" + Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)) + ".pdf";
                ReportManager.BuildConfigurationReport(filename, ptm ?? ParmTreeManager, this, instance);
                if (System.IO.File.Exists(filename))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filename));
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        #endregion

        #region Saved configurations

        /// <summary>
        /// Writes the names and values of the given tags to an XML file, one Tag element each.
        /// LoadConfiguration2 reads the file back.
        /// </summary>
        public void SaveConfiguration(string filepath, WPFIssTagList tags)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            using (XmlWriter writer = XmlWriter.Create(filepath, settings))
            {
                writer.WriteStartElement("Configuration");
                writer.WriteAttributeString("Meter", Name ?? string.Empty);
                if (tags != null)
                {
                    foreach (WPFIssTag tag in tags)
                    {
                        writer.WriteStartElement("Tag");
                        writer.WriteAttributeString("Name", tag.Name ?? string.Empty);
                        writer.WriteAttributeString("Value", tag.TagValue == null ? string.Empty : tag.TagValue.ToString());
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a file written by SaveConfiguration into a new tag list of this meter. A missing
        /// file gives an empty list.
        /// </summary>
        public WPFIssTagList LoadConfiguration2(string filepath)
        {
            WPFIssTagList tags = new WPFIssTagList(languageManager);
            tags.MeterName = Name;
            if (!System.IO.File.Exists(filepath))
            {
                return tags;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(filepath);
            foreach (XmlElement element in doc.GetElementsByTagName("Tag"))
            {
                IssTag tag = new IssTag(element.GetAttribute("Name"));
                tag.Definition.DeviceName = Name;
                tag.TagValue = element.GetAttribute("Value");
                tags.Add(new WPFIssTag(tag, languageManager));
            }
            return tags;
        }

        #endregion

        #region Writing tags

        /// <summary>
        /// Writes one value to a tag of the meter, waiting up to timeout milliseconds; the
        /// quality of the write comes back (null when the meter has no connection).
        /// </summary>
        public EQuality[] WriteTagValue(IssTag tag, object value, int timeout = 5000)
        {
            return WriteTagValue(new[] { tag }, new[] { value }, timeout);
        }

        #endregion

        #region Background signals

        /// <summary>
        /// The window that owns the progress window of a background signal acquisition.
        /// </summary>
        public Window BackgroundSignalsOwner { get; set; }

        private Timer runsignalstimer;

        /// <summary>
        /// Fires every Preferences.BackgroundSignalsTimer minutes while background signals are on;
        /// each tick collects Preferences.BackgroundSignalsAmount signal files. It is stopped while
        /// a collection runs and started again when the collection ends (SignalDataMgr.Stop).
        /// </summary>
        public Timer RunSignalsTimer
        {
            get
            {
                if (runsignalstimer == null)
                {
                    runsignalstimer = new Timer { AutoReset = false };
                    runsignalstimer.Elapsed += RunSignalsTimer_Elapsed;
                }
                return runsignalstimer;
            }
        }

        public void StartBackgroundSignalsTimer()
        {
            RunSignalsTimer.Interval = Math.Max(1, Preferences.BackgroundSignalsTimer) * 60000.0;
            RunSignalsTimer.Start();
        }

        public void StopBackgroundSignalsTimer()
        {
            if (runsignalstimer != null)
            {
                runsignalstimer.Stop();
            }
        }

        private void RunSignalsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!IsConnectedToMeter || !Preferences.BackgroundSignals)
                {
                    return;
                }
                Window owner = BackgroundSignalsOwner;
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    MPCFileManager.RequestSignals(true, Math.Max(1, Preferences.BackgroundSignalsAmount), owner, false, true)));
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        #endregion
    }
}
