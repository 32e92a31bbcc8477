/*
 * The program's meter: a PrireRia Meter (connection, tags, parameters, submeters and status, all
 * kept by the base class) together with everything the main window's screens hang on it. The
 * managers for data logs, signal (MPC) files, archives, customer-service packages and reference
 * cases are made on first use, because each of them reads the meter's Name and Preferences, which
 * MeterList sets only after construction. One health-care test manager and one default (system)
 * log belong to each submeter, keyed by its I0 number. The meter's own windows (configuration,
 * preferences, configuration report) are opened from here, as are the saved tag configurations
 * (MeterConfig.xml and the user's exports), the tag writes and the background signal timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Xml;
using EvdeNia;
using HealthCareDataModel;
using ISSLib;
using ISSLib.Tag;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors;
using WPF.PL.WPFMain.Windows.Main.MeterConfig;

namespace WPF.PL.WPFMain.Windows.Main
{
    public class SonicMeter : Meter
    {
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
            XmlDocument doc = new XmlDocument { XmlResolver = null };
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
        /// Writes one value to the meter; see the array form.
        /// </summary>
        public EQuality[] WriteTagValue(IssTag tag, object value, int timeout = 5000)
        {
            return WriteTagValue(new[] { tag }, new[] { value }, timeout);
        }

        /// <summary>
        /// Writes the values to the meter's tags, waiting up to timeout milliseconds, and returns
        /// one quality a tag; null when the meter is not connected.
        /// </summary>
        public EQuality[] WriteTagValue(IssTag[] tags, object[] values, int timeout)
        {
            if (Client == null || Client.Client == null || !IsConnectedToMeter)
            {
                return null;
            }
            return Client.Client.WriteTags(Name, tags, values, timeout);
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
