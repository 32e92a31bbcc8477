/*
 * Runs the main window's startup, shutdown and menu commands for a desktop tool that services
 * meters. The constructor claims a named mutex and opens the database context. It then copies
 * shipped configuration into the per-device data folders, runs a one-time post-install file and
 * SQLite migration, purges old temporary data, and loads language, units and the communication
 * engine; FrmMain_Loaded later builds users and meters on that state. Command handlers open
 * secondary windows or start one of two zip exports on the shared MainWorker, whose progress goes
 * to the shared frmmainworking window. The meter export exchanges requests and callbacks with the
 * device, one at a time, through an AutoResetEvent. Closing stops logs, logs out and disconnects
 * every meter, then ends the process.
 */
using System.Windows.Controls;
using System.Xml;
using C1.WPF.C1Chart;
using Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;
using HealthCareDataModel;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using Midafen.CommManager.Protocols.Mms.MMSBase.VMD;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Styles;
using WPF.PL.WPFMain.Windows.Main;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using WPF.PL.WPFMain.Windows.Main.Security;
using System.Text;
using System.Xml.Serialization;
//END USING STATEMENTS

namespace WPF.PL.WPFMain.Windows.Main
{
    /// <summary>
    /// Interaction logic for FrmMain.xaml
    /// </summary>
    public partial class FrmMain : SonicWindow
    {
        #region MutEx
        /// <summary>
        /// Named system mutex, created without an owner; every process that opens this name shares
        /// it. The constructor takes ownership with a five-second wait and FrmMain_Closing releases
        /// it. A second copy of the program started while the first one runs therefore fails the
        /// wait and shuts itself down before doing any file or database work.
        /// </summary>
        private static readonly System.Threading.Mutex sonic = new System.Threading.Mutex(false, "sonicexplorer");
        #endregion
        #region Commands

        /// <summary>
        /// Static routed commands owned by FrmMain. The handlers named after each command below
        /// decide when it is enabled and what it does. CmdLogin_OnExecuted returns a string array,
        /// so it cannot be attached as an ExecutedRoutedEventHandler.
        /// </summary>
        public static RoutedUICommand CmdViewLog = new RoutedUICommand("View Log", "CmdViewLog", typeof(FrmMain));
        public static RoutedUICommand CmdViewActivity = new RoutedUICommand("View Activity", "CmdViewActivity", typeof(FrmMain));
        public static RoutedUICommand CmdLoadCommDetails = new RoutedUICommand("Load comm details", "CmdLoadCommDetails", typeof(FrmMain));
        public static RoutedUICommand CmdAbout = new RoutedUICommand("About", "CmdAbout", typeof(FrmMain));
        public static RoutedUICommand CmdDebugExport = new RoutedUICommand("DebugExport", "CmdDebugExport", typeof(FrmMain));
        public static RoutedUICommand CmdMeterExport = new RoutedUICommand("MeterExport", "CmdMeterExport", typeof(FrmMain));
        public static RoutedUICommand CmdDataVisualization = new RoutedUICommand("Data Visualization", "CmdDataVisualization", typeof(FrmMain));
        public static RoutedUICommand CmdConfigViewer = new RoutedUICommand("Config Viewer", "CmdConfigViewer", typeof(FrmMain));
        public static RoutedUICommand CmdPreferences = new RoutedUICommand("Preferences", "CmdPreferences", typeof(FrmMain));
        public static RoutedUICommand CmdLogin = new RoutedUICommand("Login", "CmdLogin", typeof(FrmMain));
        public static RoutedUICommand CmdLogout = new RoutedUICommand("Logout", "CmdLogout", typeof(FrmMain));
        #endregion
        #region Fields

        /// <summary>
        /// Progress window shared by the meter export and the debug export. Each command creates a
        /// new one before it starts the worker. MainWorker_ProgressChanged and the two completion
        /// handlers use whichever instance was created last.
        /// </summary>
        private WorkingIndicator frmmainworking;
        /// <summary>
        /// Handshake between MeterExport_DoWork and the meter callbacks. The worker waits on it
        /// after each directory or file request. MeterExport_DirectoryRead or MeterExport_FileRead
        /// sets it in its finally block, so only one request is outstanding at a time.
        /// </summary>
        private AutoResetEvent meterFolderReadEvent;
        /// <summary>
        /// UI dispatcher, captured once in the constructor. Client_InformationReportReceived posts
        /// its message box through it, whatever thread raised the report.
        /// </summary>
        private Dispatcher frmmaindispatcher;

        public delegate void UpdateTagList(Meter meter);
        #endregion
        #region Constructor

        //CONSTRUCTORS START
        /// <summary>
        /// Constructs the main window.
        /// </summary>
        public FrmMain()
        {
            //We want to make sure that only one instance of SonicExplorer is running at a time
            if (!sonic.WaitOne(TimeSpan.FromSeconds(5), false))
            {
                // Another instance still holds the mutex after five seconds. OnExplicitShutdown
                // stops window closings from deciding when the application ends, and Shutdown then
                // ends it. The early return skips all the initialisation below, so none of the
                // database or folder work runs in this second process.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Application.Current.Shutdown();
                return;
            }
            // Writes a startup banner and the executing assembly's version to the debug log, which
            // marks the start of each run in the log file.
            Utils.WriteDebug("********************** SonicExplorer Startup **********************");
            Utils.WriteDebug("Sonic Explorer Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // Registers this window as the main window before InitializeComponent. Code that
            // reaches Application.Current.MainWindow during construction, such as
            // GetLanguageManager with its cast to FrmMain, then finds this instance.
            Application.Current.MainWindow = this;
            // Stored for Client_InformationReportReceived, which queues its message box through
            // this dispatcher instead of touching the window directly.
            frmmaindispatcher = Dispatcher;
            Utils.WriteDebug("Initalizing Database");
            // The entity context has to exist before UpdateReferenceCases below, which reads and
            // saves through MCE. FrmMain_Loaded later replaces it with a fresh context, and the
            // users view model is built on that one.
            InitDatabase();
            Utils.WriteDebug("Creating Inital Directories");
            // Runs before the post-install update. On a first start the per-device Configuration
            // and Data folders then already hold the shipped defaults that
            // UpdateDataBaseAndConfigFiles migrates.
            CreateInitalDirectorys(); //Create any inital files being used.
            Utils.WriteDebug("Updating Database and config files");
            // Returns true only on the start that performs the one-time post-install update, when
            // the marker file was missing. Only on that start are the reference sets given their
            // direct-comparison limit rows through the entity context.
            if (UpdateDataBaseAndConfigFiles())
            {
                Utils.WriteDebug("Updating Reference Cases");
                UpdateReferenceCases();
            }
            Utils.WriteDebug("Clearing Import Files");
            // Deletes, in every device folder, each top-level folder under Configuration\AFB whose
            // name contains uploadparm.
            ClearImportFiles(); //Used to remove the AFB import files
            Utils.WriteDebug("Purging Signal Temp Data");
            // Each purge catches and logs its own errors, so a locked or missing folder does not
            // stop startup.
            PurgeSignalTempData(); //used to remove the old signal data.
            Utils.WriteDebug("Purging Sonic Log Data");
            // Deletes log files that were created 30 or more days ago from the shared
            // Configuration\Logs folder.
            PurgeSonicLogData();
            // The language manager is set to the thread's current culture. The lookup runs before
            // InitializeComponent, so LangNew can only be found among resources that are reachable
            // without the window's own XAML, such as application-level resources.
            var cul = System.Threading.Thread.CurrentThread.CurrentCulture;
            mLanguage = FindResource("LangNew") as LanguageManagerEx;
            if (mLanguage != null) mLanguage.Culture = cul; //Force the Language manager to match the system culture
            mLanguage.InitialLoad();
            mLanguage.Refresh();

            // Exceptions from XAML loading are logged and swallowed. The constructor then goes on
            // to language, unit and engine setup even if part of the layout failed to load.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            Utils.WriteDebug("Initializing Languages");
            // Needs mLanguage, which was set from the LangNew resource above.
            InitializeLanguages();

            Utils.WriteDebug("Initializing Units");
            // Must run before FrmMain_Loaded, because InitMeters copies the mainunits value that
            // this call reads from Unit.xml onto every meter.
            GetUnits();

            Utils.WriteDebug("Initializing Engine");
            // Preferences(true) supplies the EngineLogging flag that MmsCommLayer.Initialize
            // receives.
            InitializeISSEngine(new Preferences(true).EngineLogging); //Prepare the ISS Engine for intial use.
        }
        //END CONSTRUCTOR
        #endregion
        #region Purging Unwanted Files

        private static void PurgeActivityTable()
        {
            // Trims the ACTIVITY table of the shared MeasCon.db to its newest 500 rows by Date.
            // For example, 620 rows give todelete = 120, and the subquery picks the 120 oldest IDs
            // to delete; 500 rows or fewer leave the table untouched. Nothing happens when the
            // database file does not exist.
            try
            {
                string dbpath = Utils.GetDevicesMeterConfigurationFolder("") + "\\MeasCon.db";
                if (File.Exists(dbpath))
                {
                    // The inner try/finally closes the connection even when a query fails. The
                    // outer catch handles failures in building the path or the connection.
                    SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbpath);

                    try
                    {
                        conn.Open();
                        // System.Data.SQLite returns COUNT(*) as a 64-bit integer, hence the cast
                        // to long.
                        long curcount = (long)new SQLiteCommand("SELECT COUNT(*) FROM ACTIVITY", conn).ExecuteScalar();
                        if (curcount > 500)
                        {
                            long todelete = curcount - 500;
                            new SQLiteCommand("DELETE FROM ACTIVITY WHERE ID IN (SELECT ID FROM ACTIVITY ORDER BY Date ASC LIMIT " + todelete.ToString() + ")", conn).ExecuteNonQuery();
                        }

                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex, "");
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private static void PurgeSonicLogData()
        {
            try
            {
                // The log folder belongs to the shared device folder, the one
                // GetDevicesMeterFolder returns for an empty name. A file is deleted when its
                // creation time is at least 30 days before now. For example, at noon on day 40 a
                // file created at noon on day 10 is deleted, and one created a minute later stays.
                string logdirpath = Utils.GetDevicesMeterFolder("") + "\\Configuration\\Logs";

                DateTime last30days = DateTime.Now.AddDays(-30);

                DirectoryInfo dirInfo = new DirectoryInfo(logdirpath);
                Utils.SetAttributesNormal(new System.IO.DirectoryInfo(logdirpath));
                // A failure on any file jumps to the catch below and ends the loop. The remaining
                // old files are then handled on the next start.
                foreach (FileInfo file in dirInfo.GetFiles().Where(file => file.CreationTime <= last30days))
                {
                    File.Delete(file.FullName);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private static void PurgeSignalTempData()
        {
            try
            {
                // SignalDataPurgeDays comes from the appSettings of the application's
                // configuration file. A missing or non-numeric value makes int.Parse throw; the
                // catch logs it and nothing is purged.
                int daysold = int.Parse(System.Configuration.ConfigurationManager.AppSettings["SignalDataPurgeDays"]);

                // Cut-off point. With SignalDataPurgeDays = 7, every SignalData subfolder created
                // more than seven days before now is deleted with all its contents. Files lying
                // directly in SignalData are never touched, because only subfolders are
                // enumerated.
                DateTime datetodelete = DateTime.Now - TimeSpan.FromDays(daysold);
                // Every subfolder of Devices is visited; those without a Configuration\SignalData
                // folder are skipped.
                foreach (var temppath in Directory.GetDirectories(Utils.COMMON_APPLICATION_FILES + "\\Devices"))
                {
                    var signaldatapath = temppath + "\\Configuration" + "\\SignalData";
                    if (Directory.Exists(signaldatapath))
                    {
                        foreach (var dir in Directory.GetDirectories(signaldatapath))
                        {
                            // Compares the folder's own creation time, not the times of the files
                            // inside it.
                            if (Directory.GetCreationTime(dir) < datetodelete)
                            {
                                Utils.SetAttributesNormal(new DirectoryInfo(dir));
                                Directory.Delete(dir, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteDebug("Error purging old raw signal data files.");
                Utils.WriteException(ex, "");
            }
        }

        private static void ClearImportFiles()
        {
            try
            {
                // Directory.GetDirectories matches the *uploadparm* pattern, which on Windows
                // ignores case, and looks only at folders directly under AFB.
                foreach (var temppath in Directory.GetDirectories(Utils.COMMON_APPLICATION_FILES + "\\Devices"))
                {
                    var afbpath = temppath + "\\Configuration\\AFB";
                    if (Directory.Exists(afbpath))
                    {
                        foreach (var dir in Directory.GetDirectories(afbpath, "*uploadparm*", SearchOption.TopDirectoryOnly))
                        {
                            Utils.SetAttributesNormal(new DirectoryInfo(dir));
                            // A recursive delete that fails throws to the shared catch, which
                            // stops processing of all remaining device folders.
                            Directory.Delete(dir, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        #endregion
        #region Window Event Handlers

        private void FrmMain_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // okaytoquit stays true unless a meter has running user logs and the user answers
                // anything but Yes.
                bool okaytoquit = true;

                bool haslogs = false;
                // The question depends on HasRunningUserLogs, while the stop step below tests
                // HasRunningLogs on every meter. The scan ends at the first meter that reports
                // user logs.
                foreach (SonicMeter meter in Meters)
                {
                    if (meter.DataLoggingManager.HasRunningUserLogs())
                    {
                        haslogs = true;
                        break;
                    }
                }
                if (haslogs)
                {
                    // Both the prompt text and the caption come from the language manager, so they
                    // follow the selected language.
                    okaytoquit = (MidafenMessageBox.ShowDialog(mLanguage.GetText("ThereareactivedatalogsAreyousureyouwanttostopthelogsandquit"), mLanguage.GetText("ConfirmQuitActiveLogs"), MessageBoxButton.YesNo) == MessageBoxResult.Yes);
                }
                if (okaytoquit)
                {
                    // The mutex is released as soon as quitting is confirmed, before the slower
                    // disconnect work, so a new instance can start while this one shuts down. The
                    // release happens on the UI thread, the same thread that took the mutex in the
                    // constructor.
                    sonic.ReleaseMutex();
                    foreach (SonicMeter meter in Meters)
                    {
                        if (meter.DataLoggingManager.HasRunningLogs())
                            meter.DataLoggingManager.StopAllLogs();

                    }
                    // The logout request goes through meter.Client, so it is sent before that
                    // client is torn down below. Each meter's signal-data client and main client
                    // are closed in the same order: the wrapper's Disconnect, then the inner
                    // Client's Disconnect, StopCommunication and Dispose.
                    foreach (SonicMeter meter in MeterManager.Meters)
                    {
                        if (meter.UserLoggedIn)
                        {
                            meter.UserLoggedIn = false;
                            meter.Client.LogoutFromDevice(meter.Name);
                        }

                        // The signal-data client may be null. Its inner Client is checked on its
                        // own before it is stopped and disposed.
                        if (meter.MPCFileManager.SignalDataMgr.mClient != null)
                        {
                            meter.MPCFileManager.SignalDataMgr.mClient.Disconnect();
                            if (meter.MPCFileManager.SignalDataMgr.mClient.Client != null)
                            {
                                meter.MPCFileManager.SignalDataMgr.mClient.Client.Disconnect();
                                meter.MPCFileManager.SignalDataMgr.mClient.Client.StopCommunication();
                                meter.MPCFileManager.SignalDataMgr.mClient.Client.Dispose();
                            }
                        }

                        if (meter.Client != null)
                        {
                            meter.Client.Disconnect();
                            if (meter.Client.Client != null)
                            {
                                meter.Client.Client.Disconnect();
                                meter.Client.Client.StopCommunication();
                                meter.Client.Client.Dispose();
                            }
                        }
                    }

                    // Environment.Exit(0) ends the process at once, so no code after it and no
                    // later window-closing step runs. Everything that must happen before the
                    // process ends, such as releasing the mutex and closing connections, is done
                    // above.
                    MeterManager.Shutdown();
                    Environment.Exit(0);
                }
                else
                {
                    // Cancelling keeps the window and every connection open when the user does not
                    // agree to stop the active logs.
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // If anything in the shutdown path throws, it is logged and Environment.Exit is
                // never reached. The window then closes through WPF's normal path, because
                // e.Cancel was not set.
                Utils.WriteException(ex, "");
            }
        }

        #endregion
        #region Command Event Handlers
        private void LanguageItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                MenuItem item = sender as MenuItem;
                if (item == null) return;
                // The menu item's header holds the language name it was built with in
                // InitializeLanguages, and ChangeLanguage switches to that language.
                mLanguage.ChangeLanguage(item.Header.ToString());
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }


        /// <summary>
        /// Eanbles the Can Execute status of the Command Handler for CmdDataVisualization
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CmdDataVisualization_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
                // Allows one data-visualisation window at a time. The command is disabled while
                // Utils.GetCurrentWindow finds a window under the translated DataVisTitle title,
                // and it is enabled again once that window is gone.
                if (Utils.GetCurrentWindow(mLanguage.GetText("DataVisTitle")) != null)
                {
                    e.CanExecute = false;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Command Handler for CmdDataVisualization
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CmdDataVisualization_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The wait cursor is set before the window is built. Only the error path below
                // sets the arrow cursor back here.
                Mouse.SetCursor(Cursors.Wait);
                DataVisualization.DataVisualization frmdatavis = new DataVisualization.DataVisualization(true);
                frmdatavis.Show();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Command Handler for CmdConfigViewer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CmdConfigViewer_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // With no meter selected the command does nothing and shows no message.
                if (SelectedMeter != null)
                {
                    SelectedMeter.EditConfiguration(0);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// Enables the Can Execute status of the Command Handler for CmdConfigViewer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CmdConfigViewer_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Enables the Can Execute status for CmdViewLog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdViewLog_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Viewing the log is always allowed; CmdViewLog_OnExecuted itself handles a log
                // file that does not exist yet.
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Enables the Can Execute status for CmdViewActivity
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdViewActivity_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Enables the Can Execute status for CmdLoadCommDetails
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdLoadCommDetails_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Handles the Command for Viewing Activity
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdViewActivity_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The activity window receives the shared entity context MCE, so it reads the same
                // store that the WriteToActivity calls in this class write to.
                frmActivity viewActivity = new frmActivity(MCE);
                viewActivity.Show();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Handles the Command for Viewing the Log
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdViewLog_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The command handler already runs on the UI thread, so Dispatcher.Invoke runs the
            // body at once on this thread instead of queueing it.
            Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    string filepath = Utils.GetCurrentLogFilePath(); //Use the current active file just print it out.

                    // Nothing is opened when the current log file has not been created yet.
                    if (File.Exists(filepath))
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filepath));
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
            }));
        }

        /// <summary>
        /// Handles the Command for Loading the Communication Detials
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdLoadCommDetails_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Dispatcher.Invoke((Action)(() =>
            {
                try
                {
                    // The communication manager is opened before the logger's forms are started;
                    // both calls run on the UI thread through the Invoke above.
                    MmsCommLayer.OpenCommManager();
                    LogProvider.Logger.StartForms();
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
            }));
        }

        /// <summary>
        /// Enables the Can Execute status of the Command Handler for CmdAbout
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdAbout_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Enables the Can Execute status for CmdMeterExport
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdMeterExport_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // With no meter selected, e.CanExecute stays at its default of false. Exporting
                // therefore needs a selected meter that reports IsConnectedToMeter.
                if (SelectedMeter != null)
                {
                    if (SelectedMeter.IsConnectedToMeter)
                        e.CanExecute = true;
                    else
                        e.CanExecute = false;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        
        /// <summary>
        /// Meter-side file paths collected by MeterExport_DirectoryRead. The worker uses them from
        /// the front, removing each one before it waits for the answer.
        /// </summary>
        private List<string> meterdebugfiles = new List<string>();
        /// <summary>
        /// File contents collected by MeterExport_FileRead in the order the answers arrive. They
        /// are written to disk only after all reads have finished.
        /// </summary>
        private List<VmdFileNode> meterdebugfilesdata = new List<VmdFileNode>();
        /// <summary>
        /// Shared by both exports. Each command replaces it with a new worker before starting, and
        /// both DoWork methods report progress through this field, so it must refer to the worker
        /// that is running.
        /// </summary>
        private BackgroundWorker MainWorker = new BackgroundWorker();
        public enum ExportStatus { Success, Failed }
        /// <summary>
        /// Outcome read by the two completion handlers. DoWork sets it to Success at the start and
        /// to Failed in its catch blocks.
        /// </summary>
        private ExportStatus currentexportstatus;
        /// <summary>
        /// Runs on the worker thread. It clears the previous staging folder, asks the meter for its
        /// Log and Trace directories and downloads every syslog and trace file they list. It then
        /// writes those files under MeterExportFiles together with the parameter file, the FARC
        /// file and the AFB version list, zips the folder to the chosen path and deletes the
        /// folder. Progress runs from 0 to 75, the maximum set in CmdMeterExport_OnExecuted.
        /// </summary>
        private void MeterExport_DoWork(object sender, DoWorkEventArgs e)
        {
            Utils.WriteDebug("Starting Meter Export");
            if (e.Argument != null)
            {
                
                // Progress budget: 60 points are shared among the downloaded files, 5 go to each
                // directory read, 5 to the parameter file and 1 to each of the other steps.
                // Example with 7 files: increment = 60 / 7 = 8, so progress is 10 + 56 = 66 after
                // the downloads. It then goes to 67, 72, 73, 74 and 75, and ends with the explicit
                // 75 after the folder is deleted.
                int totalvalueforfiles = 60;
                int increment = 1;
                int percent = 0;
                MainWorker.ReportProgress(percent);
                currentexportstatus = ExportStatus.Success;
                //Pull out the Meter from the argument
                Tuple<SonicMeter, string> argument = e.Argument as Tuple<SonicMeter, string>;
                SonicMeter currentmeter = argument.Item1;

                try
                {
                    // Staging folder inside the meter's own device folder. It is removed first so
                    // that files from an earlier export never end up in the new zip.
                    string devicefolder = Utils.GetDevicesMeterFolder(currentmeter.Name) + "\\MeterExportFiles";
                    if (Directory.Exists(devicefolder))
                    {
                        Directory.Delete(devicefolder, true);
                    }

                    // Removing the handler before adding it keeps it from being attached twice
                    // when the export is repeated on the same client. Removing a handler that is
                    // not attached has no effect.
                    currentmeter.Client.DirectoryRead -= new PrireRia.ISS.WPFMMSClient.DirectoryReadCallback(MeterExport_DirectoryRead);
                    currentmeter.Client.DirectoryRead += new PrireRia.ISS.WPFMMSClient.DirectoryReadCallback(MeterExport_DirectoryRead);

                    List<string> foldertoask = new List<string>()
                    {
                        "/SDCard/Log","/SDCard/Trace"
                    };
                    // A new event, created non-signalled for each export, so a Set left over from
                    // an earlier run cannot release the first wait.
                    meterFolderReadEvent = new AutoResetEvent(false);
                    do
                    {
                        Utils.WriteDebug("Asking for Folder: " + foldertoask[0]);
                        // The request is sent and taken off the list before the wait. The
                        // DirectoryRead callback adds matching file paths to meterdebugfiles and
                        // then sets the event. If the meter does not answer, WaitOne returns false
                        // after two minutes and the TimeoutException ends the export as Failed.
                        currentmeter.Client.ReadDirectory(foldertoask[0]);
                        foldertoask.RemoveAt(0);
                        if (!meterFolderReadEvent.WaitOne(TimeSpan.FromMinutes(2))) throw new TimeoutException("No answer from the meter");
                        percent = percent + 5;
                        MainWorker.ReportProgress(percent);

                    }
                    while (foldertoask.Count > 0);
                    currentmeter.Client.FileRead -= new PrireRia.ISS.WPFMMSClient.FileReadCallback(MeterExport_FileRead);
                    currentmeter.Client.FileRead += new PrireRia.ISS.WPFMMSClient.FileReadCallback(MeterExport_FileRead);
                    // The guard prevents a division by zero when neither directory lists a syslog
                    // or trace file. In that case increment stays 1 and the file loop below does
                    // not run.
                    if (meterdebugfiles.Count > 0)
                        increment = totalvalueforfiles / meterdebugfiles.Count;
                    while (meterdebugfiles.Count > 0)
                    {
                        Utils.WriteDebug("Asking for File: " + meterdebugfiles[0]);
                        // The callback stores each answer in meterdebugfilesdata. Reads are issued
                        // strictly one after another, because each one waits for the callback's
                        // Set.
                        currentmeter.Client.ReadFile(meterdebugfiles[0], null);
                        meterdebugfiles.RemoveAt(0);
                        if (!meterFolderReadEvent.WaitOne(TimeSpan.FromMinutes(2))) throw new TimeoutException("No answer from the meter");
                        percent = percent + increment;
                        MainWorker.ReportProgress(percent);
                    }

                    // The staging folder and its Trace and Syslog subfolders are created only now,
                    // after all downloads, because the folder was deleted at the start.
                    if (!Directory.Exists(devicefolder))
                        Directory.CreateDirectory(devicefolder);
                    if (!Directory.Exists(devicefolder + "\\Trace"))
                        Directory.CreateDirectory(devicefolder + "\\Trace");
                    if (!Directory.Exists(devicefolder + "\\Syslog"))
                        Directory.CreateDirectory(devicefolder + "\\Syslog");

                    Utils.WriteDebug("Writing out meter Files");
                    foreach (VmdFileNode fileNode in meterdebugfilesdata)
                    {
                        // Files that arrived with no data are not written.
                        if (fileNode.Data.Length > 0)
                        {
                            String filepath = devicefolder + "\\" + fileNode.Name;
                            // Names ending in .TRACE go to Trace, other names containing SYSLOG go
                            // to Syslog, and everything else goes to the staging folder root. The
                            // tests use upper-cased names, so case does not matter. A name that
                            // matches both tests goes to Trace, because that test comes first.
                            if (fileNode.Name.ToUpper().EndsWith(".TRACE"))
                            {
                                filepath = devicefolder + "\\Trace\\" + fileNode.Name;
                            }
                            else if (fileNode.Name.ToUpper().Contains("SYSLOG"))
                            {
                                filepath = devicefolder + "\\Syslog\\" + fileNode.Name;
                            }
                            // A node name that resolves outside the staging folder, for example
                            // one with ..\ segments, is logged and not written.
                            if (!IsInsideFolder(devicefolder, filepath))
                            {
                                Utils.WriteDebug("Skipping meter file outside export folder: " + fileNode.Name);
                                continue;
                            }
                            // FileMode.Create replaces a same-named file written earlier in this
                            // loop.
                            using (FileStream stream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                            {
                                stream.Write(fileNode.Data, 0, fileNode.Data.Length);
                            }
                        }
                    }
                    percent++;
                    MainWorker.ReportProgress(percent);
                    //Export the configuration file to a location on the computer to be zipped up.
                    Utils.WriteDebug("Exporting Par file");
                    DirectoryInfo afbdir = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(currentmeter.Name) + "\\AFB");
                    // The parameter file is named after the meter plus a timestamp converted by
                    // Utils.ConvertToFileNameDate, and it is written straight into the staging
                    // folder.
                    var configfilename = devicefolder + "\\" + currentmeter.Name + "_" + Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)) + ".par";
                    currentmeter.ParmTreeManager.ExportParameterFile(configfilename, afbdir, false);
                    percent = percent + 5;
                    MainWorker.ReportProgress(percent);

                    //Export the FARC file.
                    Utils.WriteDebug("Copying FARC");
                    var farcname = Utils.GetDevicesMeterConfigurationFolder(currentmeter.Name) + "\\NGQ_Standard.farc";
                    // The FARC file and the latest AFB version list are optional. Either one is
                    // left out of the zip when the meter's configuration folder does not have it,
                    // and the version list is renamed to AFBVersions.xml in the export.
                    if (File.Exists(farcname))
                    {
                        File.Copy(farcname, devicefolder + "\\NGQ_Standard.farc");
                    }
                    percent++;
                    MainWorker.ReportProgress(percent);

                    //Get the latest AFB Versions
                    Utils.WriteDebug("Copying AFB Versions");
                    var latestafbvesions = Utils.GetDevicesMeterConfigurationFolder(currentmeter.Name) + "\\LatestAFBVersions.xml";
                    if (File.Exists(latestafbvesions))
                    {
                        File.Copy(latestafbvesions, devicefolder + "\\AFBVersions.xml");
                    }
                    percent++;
                    MainWorker.ReportProgress(percent);

                    Utils.WriteDebug("Creating Zip");
                    C1.C1Zip.C1ZipFile zip = new C1.C1Zip.C1ZipFile();
                    // Create starts a new archive at the save-dialog path, AddFolder adds the
                    // staging folder, and Close finishes the file. The zip is therefore complete
                    // before the staging folder is deleted.
                    zip.Create(argument.Item2);
                    zip.Entries.AddFolder(devicefolder);
                    zip.Close();
                    percent++;
                    MainWorker.ReportProgress(percent);

                    Utils.WriteDebug("Deleteing Folder");
                    Directory.Delete(devicefolder, true);
                    // Sets the bar to its maximum, whatever value the counted steps reached.
                    MainWorker.ReportProgress(75);



                    // Both handlers are detached here on success and again in the catch, so the
                    // client stops calling into this window once the export ends either way.
                    currentmeter.Client.DirectoryRead -= new PrireRia.ISS.WPFMMSClient.DirectoryReadCallback(MeterExport_DirectoryRead);
                    currentmeter.Client.FileRead -= new PrireRia.ISS.WPFMMSClient.FileReadCallback(MeterExport_FileRead);

                }
                catch (Exception ex)
                {
                    // Any failure, including a two-minute timeout, marks the export Failed. A
                    // staging folder left behind is deleted at the start of the next export.
                    currentexportstatus = ExportStatus.Failed;
                    currentmeter.Client.DirectoryRead -= new PrireRia.ISS.WPFMMSClient.DirectoryReadCallback(MeterExport_DirectoryRead);
                    currentmeter.Client.FileRead -= new PrireRia.ISS.WPFMMSClient.FileReadCallback(MeterExport_FileRead);

                    Utils.WriteException(ex, "");
                    
                }
            }

        }

        private void MeterExport_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                // BackgroundWorker raises RunWorkerCompleted on the thread that called
                // RunWorkerAsync, which is the UI thread here, so the progress window and message
                // boxes can be used directly.
                frmmainworking.Close();
                switch (currentexportstatus)
                {
                    case ExportStatus.Success:
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("GettingMeterMessageBoxDetail"), mLanguage.GetText("GettingMeterMessageBoxHeader"), MessageBoxButton.OK);
                        break;
                    case ExportStatus.Failed:
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("GettingMeterMessageBoxDetailError"), mLanguage.GetText("GettingMeterMessageBoxHeaderError"), MessageBoxButton.OK);
                        break;
                }
                // The activity entry names the meter that is selected when the export completes.
                DataBaseUtils.WriteToActivity(MCE, "", "Finished Meter Export", SelectedMeter.Name);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        /// <summary>
        /// Handles the Command for Exporting the current meters configuration files for R&D use
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdMeterExport_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The WinForms save dialog starts on the desktop with a default name that includes a
            // timestamp. Cancelling it starts nothing.
            System.Windows.Forms.SaveFileDialog exportdialog = new System.Windows.Forms.SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = "SonicMeterExport_" + Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)) + ".zip",
                Filter = "Zip Files (*.zip)|*.zip"
            };
            if (exportdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The progress window is built and shown before the worker starts, because
                // MainWorker_ProgressChanged writes to it from the first report on. Its maximum of
                // 75 matches the last value MeterExport_DoWork reports.
                frmmainworking = new WorkingIndicator
                {
                    WindowTitle = SelectedMeter.Name,
                    ShowProgressBar = true,
                    ShowInTaskbar = true,
                    Owner = this
                };
                frmmainworking.ShowCancel(false);
                frmmainworking.SetStatusText(mLanguage.GetText("GettingMeterFiles"));
                frmmainworking.ProgressBarStatus.Maximum = 75.0;
                frmmainworking.Show();

                // New lists for each export, so paths and data from a previous or failed run are
                // not exported again.
                meterdebugfiles = new List<string>();
                meterdebugfilesdata = new List<VmdFileNode>();

                DataBaseUtils.WriteToActivity(MCE, "", "Starting Meter Export", SelectedMeter.Name);

                // A new worker for each export keeps handlers attached to an earlier worker from
                // firing again. WorkerReportsProgress must be true, otherwise ReportProgress
                // throws.
                MainWorker = new BackgroundWorker { WorkerReportsProgress = true };
                MainWorker.DoWork += new DoWorkEventHandler(MeterExport_DoWork);
                MainWorker.ProgressChanged += new ProgressChangedEventHandler(MainWorker_ProgressChanged);
                MainWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(MeterExport_Completed);
                // The meter and the path are packed into a Tuple because RunWorkerAsync takes a
                // single argument.
                MainWorker.RunWorkerAsync(new Tuple<SonicMeter, string>(SelectedMeter, exportdialog.FileName));
            }
        }

        private void MainWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. The WPF progress bar keeps Value within its Minimum and
            // Maximum, so a report above the maximum shows a full bar.
            frmmainworking.ProgressBarStatus.Value = Convert.ToDouble(e.ProgressPercentage);
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // GetFullPath resolves . and .. segments, and the base path always ends in exactly one
            // separator. With folder C:\Exp, the path C:\Exp\Trace\x.trace gives true.
            // C:\Exp\..\x.trace resolves to C:\x.trace and gives false, and the sibling C:\Exp2\a
            // also gives false. The comparison ignores case.
            string basepath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basepath, StringComparison.OrdinalIgnoreCase);
        }

        private void MeterExport_FileRead(object sender, object data)
        {
            try
            {
                // The callback's data must be a VmdFileNode. Anything else fails the cast, is
                // logged and is not stored, but the finally block still releases the worker, so
                // the read counts as finished.
                VmdFileNode file = (VmdFileNode)data;
                meterdebugfilesdata.Add(file);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            finally
            {
                meterFolderReadEvent.Set();
            }
        }

        private void MeterExport_DirectoryRead(object sender, VmdNode arrFiles)
        {
            try
            {
                String basedir = "/SDCard/" + arrFiles.Name + "/";
                foreach (VmdNode file in arrFiles.Childs)
                {
                    // A file is queued when its upper-cased name contains SYSLOG or ends in
                    // .TRACE. For example, syslog.1 and a.trace are queued and a.txt is not. A
                    // name that matches both tests is still queued only once, because of the else
                    // branch.
                    if (file.Name.ToUpper().Contains("SYSLOG"))
                    {
                        meterdebugfiles.Add(basedir + file.Name);
                    }
                    else if (file.Name.ToUpper().EndsWith(".TRACE"))
                    {
                        meterdebugfiles.Add(basedir + file.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            finally
            {
                // Set in finally so the worker's two-minute wait ends even when the answer could
                // not be read.
                meterFolderReadEvent.Set();
            }
        }
        #region Export Debug Info

        /// <summary>
        /// Enables the Can Execute status for CmdDebugExport
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdDebugExport_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Runs on the worker thread and builds a zip at the chosen path. The zip holds the
        /// installed program's .config file, the shared database, recently accessed logs, the FARC
        /// and preference files, and copies of recently accessed device folders and the Global
        /// configuration subfolders, staged in a temporary folder under the common data folder. The
        /// start and finish are written to the activity log whatever happens.
        /// </summary>
        private void DebugExport_DoWork(object sender, DoWorkEventArgs e)
        {
            DataBaseUtils.WriteToActivity(MCE, "", "Started Debug Export", "");
            Utils.WriteDebug("Starting Debug Export");
            if (e.Argument != null)
            {
                try
                {
                    // Progress budget against a maximum of 68. The .config file, the database, the
                    // FARC file and the preferences add 1 each and the logs add 5, which makes 9.
                    // After that, curinc is added for each recent device folder, once for the
                    // Global folder and once at the end. curinc = 60 / (folders + 2): with 5
                    // recent folders it is 8, giving 9 + 40 + 8 + 8 = 65.
                    int curinc = 10;
                    int curvalue = 0;
                    MainWorker.ReportProgress(curvalue);
                    currentexportstatus = ExportStatus.Success;
                    string savepath = e.Argument as string;
                    // The .config file is looked up under the Program Files (x86) install path. If
                    // it is not there, the zip simply does not contain it.
                    string sonicconfigfile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Midafen\\SonicExplorer\\Bin" + "\\SonicExplorer.exe.config";
                    string maindirof = Utils.COMMON_APPLICATION_FILES;
                    string globalmyd = Utils.GetMyDocumentsLocation() + "\\Midafen\\SonicExplorer";

                    // The archive is created before any entries are gathered. Close below runs
                    // whether or not the gathering block fails, so an archive file is always left
                    // at the chosen path once this line succeeds.
                    C1.C1Zip.C1ZipFile zip = new C1.C1Zip.C1ZipFile();
                    zip.Create(savepath);

                    //Create a temp folder
                    string savedir = maindirof + "\\SonicExport";
                    Utils.WriteDebug("Deleting/Creating " + savedir);
                    // A staging folder left over from an interrupted export is deleted, and a
                    // fresh empty one is created.
                    if (Directory.Exists(savedir))
                        Directory.Delete(savedir, true);
                    if (!Directory.Exists(savedir))
                        Directory.CreateDirectory(savedir);

                    //Add the exe.config file for the version number
                    try
                    {
                        // The .config step has its own catch, so a failure here is logged without
                        // marking the export Failed.
                        Utils.WriteDebug("Adding File: " + sonicconfigfile);
                        if (File.Exists(sonicconfigfile))
                        {
                            zip.Entries.Add(sonicconfigfile);
                        }
                        curvalue++;
                        MainWorker.ReportProgress(curvalue);
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex, "");
                    }
                    try
                    {
                        //Add the MeasCon.db file to the zip
                        DirectoryInfo dirInfo;
                        // Configuration folder of the shared device folder. When it is missing,
                        // the database, logs, FARC and preferences are all skipped, but the device
                        // folders below are still collected.
                        var curconfigfolder = Utils.GetDevicesMeterFolder("") + "\\Configuration";
                        Utils.WriteDebug("Setting Dir: " + curconfigfolder);
                        if (Directory.Exists(curconfigfolder))
                        {
                            Utils.WriteDebug("Adding db: " + curconfigfolder + "\\MeasCon.db");
                            zip.Entries.Add(curconfigfolder + "\\MeasCon.db");
                            curvalue++;
                            MainWorker.ReportProgress(curvalue);

                            // Log files whose last access time is within five days are added
                            // directly to the zip. For example, for an export at noon on day 10, a
                            // log last read at noon on day 5 is included and one read earlier is
                            // not.
                            DateTime last5days = DateTime.Now.AddDays(-5);
                            dirInfo = new DirectoryInfo(curconfigfolder + "\\Logs");
                            // ReSharper disable once InconsistentNaming
                            var mylogfiles = dirInfo.GetFiles().Where(file => file.LastAccessTime >= last5days);
                            Utils.WriteDebug("Adding Logs: " + mylogfiles.Count() + " " + dirInfo.FullName);
                            foreach (var file in mylogfiles)
                            {
                                zip.Entries.Add(file.FullName);
                            }
                            curvalue += 5;
                            MainWorker.ReportProgress(curvalue);


                            Utils.WriteDebug("Adding FARC: " + curconfigfolder + "\\NGQ_Standard_2015_04.farc");
                            if (File.Exists(curconfigfolder + "\\NGQ_Standard_2015_04.farc"))
                                zip.Entries.Add(curconfigfolder + "\\NGQ_Standard_2015_04.farc");
                            curvalue++;
                            MainWorker.ReportProgress(curvalue);


                            Utils.WriteDebug("Adding Preferences: " + curconfigfolder + "\\Preferences.xml");
                            if (File.Exists(curconfigfolder + "\\Preferences.xml"))
                                zip.Entries.Add(curconfigfolder + "\\Preferences.xml");
                            curvalue++;
                            MainWorker.ReportProgress(curvalue);

                        }
                        //Copy all of the date in the Device Folder To the Temp Folder
                        string devicefolder = Utils.COMMON_APPLICATION_FILES + "\\Devices";
                        Utils.WriteDebug("Adding Device Folders: " + devicefolder);
                        if (Directory.Exists(devicefolder))
                        {
                            DirectoryInfo dirInfo2 = new DirectoryInfo(devicefolder);

                            DateTime last5days = DateTime.Now.AddDays(-5);

                            // ReSharper disable once InconsistentNaming

                            var mydevicefolders = dirInfo2.GetDirectories().Where(folder => folder.LastAccessTime >= last5days && !folder.Name.Contains("Global"));
                            // Device folders last accessed within five days are staged, except
                            // those whose name contains Global. The same filter is repeated in the
                            // count at curinc, so the progress share matches the number of folders
                            // copied.
                            Utils.WriteDebug("Adding Device Folders: " + mydevicefolders.Count());

                            curinc = 60 / (dirInfo2.GetDirectories().Count(folder => folder.LastAccessTime >= last5days && !folder.Name.Contains("Global"))
                                + 2);
                            foreach (var dir in mydevicefolders)
                            {
                                Utils.WriteDebug("Copying Device Folders: " + dir.FullName + " to " + savedir + "\\" + dir.Name);
                                // Each recent device folder is copied into the staging folder
                                // under its own name. The name list given to CopyAll is .svn and
                                // DODL, the same names the Global loop below filters out itself.
                                Utils.CopyAll(new DirectoryInfo(dir.FullName), new DirectoryInfo(savedir + "\\" + dir.Name), true,
                                                 new List<string>() { ".svn", "DODL" });
                                curvalue += curinc;
                                MainWorker.ReportProgress(curvalue);
                            }
                            // Each subfolder of Global\Configuration is staged as Global-<name>,
                            // except names containing .svn, DODL or Logs; files lying directly in
                            // that folder are not staged. If Global\Configuration is missing,
                            // GetDirectories throws, which marks the export Failed.
                            DirectoryInfo dirInfo3 = new DirectoryInfo(devicefolder + "\\Global\\Configuration");
                            Utils.WriteDebug("Adding Global Folder: " + dirInfo3);
                            foreach (var dir in dirInfo3.GetDirectories())
                            {
                                if (!dir.Name.Contains(".svn") && !dir.Name.Contains("DODL") && !dir.Name.Contains("Logs"))
                                {
                                    Utils.WriteDebug("Copying Device Folders: " + dir.FullName + " to " + savedir + "\\" + dir.Name);
                                    Utils.CopyAll(new DirectoryInfo(dir.FullName), new DirectoryInfo(savedir + "\\Global-" + dir.Name), false, new List<string>() { ".svn" });
                                }
                            }
                            curvalue += curinc;
                            MainWorker.ReportProgress(curvalue);
                            // The whole staging folder goes into the zip in one call, after all
                            // copies are done.
                            zip.Entries.AddFolder(savedir);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here marks the export Failed, but the zip is still closed and
                        // the staging folder removed below, so a partial archive stays at the
                        // chosen path.
                        currentexportstatus = ExportStatus.Failed;
                        Utils.WriteException(ex, "");
                    }
                    zip.Close();
                    Utils.WriteDebug("Removing temp folder: " + savedir);
                    if (Directory.Exists(savedir))
                        Directory.Delete(savedir, true);
                    curvalue += curinc;
                    MainWorker.ReportProgress(curvalue);
                }
                catch (Exception ex)
                {
                    currentexportstatus = ExportStatus.Failed;
                    Utils.WriteException(ex, "");
                }
            }
            // Logged on success and on failure, and also when the worker received no argument.
            DataBaseUtils.WriteToActivity(MCE, "", "Finished Debug Export", "");
            Utils.WriteDebug("Finished Debug Export");
        }

        private void DebugExport_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                // Same pattern as MeterExport_Completed, with the zipping texts and no activity
                // entry; it runs on the UI thread.
                frmmainworking.Close();
                switch (currentexportstatus)
                {
                    case ExportStatus.Success:
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("ZippingMessage"), mLanguage.GetText("ZippingHeader"), MessageBoxButton.OK);
                        break;
                    case ExportStatus.Failed:
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("ZippingMessageError"), mLanguage.GetText("ZippingHeaderError"), MessageBoxButton.OK);
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Command Handler for CmdDebugExport
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdDebugExport_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog exportdialog = new System.Windows.Forms.SaveFileDialog
                {
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    FileName = "SonicExport_" + Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)) + ".zip",
                    Filter = "Zip Files (*.zip)|*.zip"
                };
                // Only OK starts the export; the dialog's default name carries a converted
                // timestamp.
                if (exportdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // WindowTitle falls back to an empty string because, unlike the meter export,
                    // a debug export does not need a selected meter.
                    frmmainworking = new WorkingIndicator
                    {
                        WindowTitle = SelectedMeter != null ? SelectedMeter.Name : string.Empty
                    };
                    frmmainworking.ShowCancel(false);
                    frmmainworking.Owner = this;
                    frmmainworking.SetStatusText(mLanguage.GetText("ZippingFiles"));
                    frmmainworking.ShowProgressBar = true;
                    frmmainworking.ShowInTaskbar = true;
                    // The maximum of 68 matches the progress budget worked out in
                    // DebugExport_DoWork.
                    frmmainworking.ProgressBarStatus.Maximum = 68;
                    frmmainworking.Show();

                    MainWorker = new BackgroundWorker { WorkerReportsProgress = true };
                    MainWorker.DoWork += new DoWorkEventHandler(DebugExport_DoWork);
                    MainWorker.ProgressChanged += new ProgressChangedEventHandler(MainWorker_ProgressChanged);
                    MainWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DebugExport_Completed);
                    // The save path is the worker's only argument. If it were null,
                    // DebugExport_DoWork would only write its start and finish activity entries.
                    MainWorker.RunWorkerAsync(exportdialog.FileName);

                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        #endregion
        /// <summary>
        /// Handles the Command for About box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdAbout_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks until the About window is closed.
                FrmAbout about = new FrmAbout(mLanguage);
                about.ShowDialog();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Shows a modal, fixed-size login box centred on the screen. It returns the username and
        /// password that the UserLogin content holds after the box closes, as {username, password}.
        /// Both stay empty strings when anything throws.
        /// </summary>
        public string[] CmdLogin_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string[] UserPass = new string[] { String.Empty, String.Empty };

            try
            {
                SonicWindow LoginBox = new SonicWindow
                {
                    Owner = this,
                    Width = 325,
                    Height = 175,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Content = new UserLogin(UVM, mLanguage, MeterManager.SelectedMeter),
                    ResizeMode = ResizeMode.NoResize
                };
                // The Closing handler runs UserLogin.CleanUp while the dialog closes, which is
                // before the fields are read below.
                LoginBox.Closing += new System.ComponentModel.CancelEventHandler(LoginBox_Closing);
                LoginBox.ShowDialog();
                // The fields are read however the dialog was closed. The caller has to tell a
                // cancelled login apart from an entered one by the values alone.
                UserPass[0] = ((UserLogin)LoginBox.Content).username;
                UserPass[1] = ((UserLogin)LoginBox.Content).password;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }

            return UserPass;
        }

        void LoginBox_Closing(object sender, CancelEventArgs e)
        {
            ((UserLogin)((SonicWindow)sender).Content).CleanUp();
        }

        private void CmdLogout_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no selected meter, or no user logged in on it, CanExecute stays at its default
            // of false.
            if (SelectedMeter != null && SelectedMeter.UserLoggedIn)
            {
                e.CanExecute = true;
            }
        }

        public void CmdLogout_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                //Determine whether logout is MMS or AFB
                if (Utils.CompareVersions(SelectedMeter, new Version("2.8"), true))
                {
                    // When the version comparison against 2.8 succeeds, logout goes over the
                    // device connection. Any open meter configuration window is closed first and
                    // the report handler is attached once. The local flag and the activity log are
                    // updated right after the request is sent, not when the meter replies.
                    // Otherwise the users view model's Logout handles it.
                    var opencfgscrn = Utils.GetCurrentWindow("", new List<Type> { typeof(MeterConfig.MeterConfiguration) });
                    if (opencfgscrn != null) opencfgscrn.Close();

                    // Removing before adding keeps a single subscription.
                    // Client_InformationReportReceived detaches it again once a logout report
                    // arrives.
                    SelectedMeter.Client.InformationReportReceived -= new PrireRia.ISS.WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
                    SelectedMeter.Client.InformationReportReceived += new PrireRia.ISS.WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
                    SelectedMeter.Client.LogoutFromDevice(SelectedMeter.Name);
                    SelectedMeter.UserLoggedIn = false;
                    DataBaseUtils.WriteToActivity(UVM.MCE, String.Empty, mLanguage.GetText("LoggedOut"), SelectedMeter.Name);
                }
                else
                {
                    UVM.Logout();
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void Client_InformationReportReceived(object sender, object informationReport)
        {
            // Reports that are not MmsInformationReportInfo, or whose sender is not a
            // WPFMMSClient, are ignored. Only a message containing the lower-case word logout is
            // acted on, because Contains compares case-sensitively.
            MmsInformationReportInfo report = informationReport as MmsInformationReportInfo;
            if (report != null)
            {
                //First retrieve some information about who sent the information report
                WPFMMSClient reportclient = sender as WPFMMSClient;
                if (reportclient != null && (((MmsInformationReport)report).Message.Contains("logout")))
                {
                    // BeginInvoke queues the message box on the UI thread and returns at once, so
                    // the callback does not wait for the user to dismiss it.
                    frmmaindispatcher.BeginInvoke((Action)(() =>
                    {
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("LogOutSucessful"), mLanguage.GetText("LogOutUser"), MessageBoxButton.OK);
                    }));
                    // The sending client's devicename selects the meter whose subscription is
                    // dropped. That makes the handler fire once for each logout request.
                    Meter meter = Meters[reportclient.devicename];
                    if (meter != null)
                    {
                        meter.Client.InformationReportReceived -= new PrireRia.ISS.WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
                    }
                }
            }
        }


        private void CmdPreferences_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Handles the Command for FrmPreferences
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CmdPreferences_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // With a meter selected, that meter's own preferences are edited. Otherwise one
                // global preferences window is used: it is focused if Utils.GetCurrentWindow finds
                // it by the translated Global title and the FrmPreferences type, or it is created
                // with the current Unit.
                SonicMeter meter = MeterManager.SelectedMeter;
                if (meter != null)
                {
                    Utils.WriteDebug("Entering Preferences.");
                    meter.EditPreferences();
                }
                else
                {
                    Window currentWindow = Utils.GetCurrentWindow(mLanguage.GetText("Global"), new List<Type> { typeof(FrmPreferences) });
                    if (currentWindow != null)
                    {
                        currentWindow.Focus();
                    }
                    else
                    {
                        FrmPreferences frmpref = new FrmPreferences(Unit);
                        frmpref.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        #endregion
        #region Initialization

        /// <summary>
        /// Initializes the Meters and Units
        /// </summary>
        private void InitMeters()
        {
            try
            {
                // MeterManager.InitMeters builds the meter list. Each meter then gets mainunits,
                // which GetUnits read from Unit.xml in the constructor.
                MeterManager.InitMeters();
                Utils.WriteDebug("MeterManager Inited Meters");
                foreach (SonicMeter meter in MeterManager.Meters)
                {
                    meter.Units = mainunits;
                }
                Utils.WriteDebug("MM Units");
                // The last meter in the list becomes the selection; with three meters that is
                // index 2. With no meters the selection stays as MeterManager left it.
                if (MeterManager.Meters.Count >= 1)
                {
                    MeterManager.SelectedMeter = MeterManager.Meters[MeterManager.Meters.Count - 1];
                }
                Utils.WriteDebug("Select Meter");
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Property changed for the Selected Meter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyChangedEventArgs"></param>
        public void MeterManagerPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            try
            {
                // Makes WPF query every command's CanExecute again. Handlers that look at
                // SelectedMeter, such as meter export and logout, therefore update as soon as the
                // selection changes.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private static void InitializeISSEngine(bool enablelogging)
        {
            // Passes the EngineLogging preference to MmsCommLayer.Initialize. It is called once,
            // from the constructor, after the window has been built.
            MmsCommLayer.Initialize(enablelogging);
        }

        /// <summary>
        /// Initializes Languages for the Main Menu
        /// </summary>
        private void InitializeLanguages()
        {
            // Creates one MenuItem for each language name from the language manager, with a copied
            // header string and a click handler, LanguageItem_Click, that switches to the language
            // named in the header.
            foreach (string langpref in mLanguage.GetLanguages())
            {
                var item = new MenuItem
                {
                    Header = string.Copy(langpref),
                    Icon = string.Empty
                };
                item.Click += LanguageItem_Click;
            }
        }
        #endregion
        #region Units

        /// <summary>
        /// Sets the global unit and stores it in Unit.xml
        /// </summary>
        /// <param name="unit"></param>
        public void SetUnits(string unit)
        {
            // A null unit is replaced by METRIC before it is stored.
            if (unit == null)
            {
                unit = "METRIC";
            }
            // The global tag unit changes before the file is rewritten, so it takes effect even if
            // the write below fails.
            WPFIssTag.GlobalUnit = unit;
            string unitfile = Utils.GetDevicesMeterConfigurationFolder("") + "\\Unit.xml";
            Utils.SetFileAttributesNormal(new FileInfo(unitfile));
            // The old file is deleted and a new one is written. For METRIC the content is
            // <configuration><Unit>METRIC</Unit></configuration>. Errors while writing are logged,
            // and the writer is still flushed and closed.
            File.Delete(unitfile);
            // ASCII encoding writes any non-ASCII character in the unit name as a question mark.
            XmlTextWriter writer = new XmlTextWriter(unitfile, Encoding.ASCII);
            try
            {
                writer.WriteStartElement("configuration");
                writer.WriteStartElement("Unit");
                writer.WriteValue(unit);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            catch (Exception ex)
            {
                Utils.WriteDebug(string.Format("Error: {0}\r\nCallstack: {1}", ex.Message, ex.StackTrace));
            }
            finally
            {
                writer.Flush();
                writer.Close();
            }
        }

        /// <summary>
        /// Reads the global unit from Unit.xml
        /// </summary>
        public void GetUnits()
        {
            // If Unit.xml is missing, it is created first with METRIC through SetUnits, so the
            // reader below finds a file unless that write failed.
            string unitfile = Utils.GetDevicesMeterConfigurationFolder("") + "\\Unit.xml";
            string unit = string.Empty;
            if (!File.Exists(unitfile))
            {
                SetUnits("METRIC");
            }
            XmlTextReader reader = new XmlTextReader(unitfile);
            // With no resolver, the reader does not fetch external references while it parses the
            // file.
            reader.XmlResolver = null;
            try
            {
                // Reads through the whole document. After a Unit start tag, one more Read moves to
                // the next node, normally its text, whose Value is the unit. If there are several
                // Unit elements the last one wins, and an empty Unit element yields an empty
                // string.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Unit")
                    {
                        reader.Read();
                        unit = reader.Value;
                    }
                }
                // The field and the global tag unit are set only after the whole file has been
                // read. If reading fails, both keep their previous values.
                mainunits = unit;
                WPFIssTag.GlobalUnit = unit;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            finally
            {
                reader.Close();
            }
        }
        #endregion
        #region Properties
        public String LanguageCode { get; set; }
        /// <summary>
        /// Read-only access to the language manager loaded in the constructor.
        /// </summary>
        public PrireRia.LanguageManagerEx LanguageManager
        {
            get
            {
                return mLanguage;
            }
        }

        public UsersViewModel UVM { get; set; }

        /// <summary>
        /// UVM must exist, created in FrmMain_Loaded, before this is read.
        /// </summary>
        public User LoggedInUser
        {
            get
            {
                return UVM.LoggedInUser;
            }
        }
        #region Language
       /// <summary>
       /// Returns the main window's language manager when this window is a FrmMain and not in
       /// design mode. In the designer, or when the window is not a FrmMain, it returns null.
       /// </summary>
       public PrireRia.LanguageManagerEx GetLanguageManager()
        {
            PrireRia.LanguageManagerEx mylang = null;
            FrmMain mf = System.Windows.Window.GetWindow(this) as FrmMain;
            if (mf != null && !DesignerProperties.GetIsInDesignMode(mf))
            {
                mylang = ((FrmMain)Application.Current.MainWindow).LanguageManager;
            }
            return mylang;
        }
        
        /// <summary>
        /// Writes the language manager's source URIs, language, document base, XPath and loading
        /// flags to the debug log. Any exception while reading them is logged instead.
        /// </summary>
        private void OutputLanguage(PrireRia.LanguageManagerEx lang)
        {
            try
            {
                if (lang.Source != null)
                {
                    Utils.WriteDebug("Source (Local): " + lang.Source.LocalPath);
                    Utils.WriteDebug("Source (Absolute): " + lang.Source.AbsolutePath);
                    Utils.WriteDebug("Source (AbsoluteUri): " + lang.Source.AbsoluteUri);
                    Utils.WriteDebug("Source (IsAbsoluteUri): " + lang.Source.IsAbsoluteUri.ToString());
                }
                Utils.WriteDebug("Language: " + lang.Language);
                Utils.WriteDebug("Identification: " + lang.Identification);
                if (lang.Document != null)
                {
                    Utils.WriteDebug("XmlDoc (BaseURI): " + lang.Document.BaseURI);
                }
                if (lang.Data != null)
                {
                    Utils.WriteDebug("Data: " + lang.Data.ToString());
                }
                Utils.WriteDebug("Is InitalLoadEnabled: " + lang.IsInitialLoadEnabled.ToString());
                Utils.WriteDebug("XPath: " + lang.XPath);
                Utils.WriteDebug("XmlNamespace: " + (lang.XmlNamespaceManager != null ? lang.XmlNamespaceManager.ToString() : null));
                Utils.WriteDebug("IsAsync: " + lang.IsAsynchronous.ToString());
                Utils.WriteDebug("IsInitalLoad: " + lang.IsInitialLoadEnabled.ToString());
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        #endregion
        #region Meter Items

        public String ISSEngineIPAddress { get; set; }

        /// <summary>
        /// The list of the Meters downloaded into SonicExplorer at Startup
        /// </summary>
        public MeterList<SonicMeter> Meters
        {
            // Null until MeterManager exists. Callers that loop over Meters, such as
            // FrmMain_Closing, need it to be set.
            get
            {
                MeterList<SonicMeter> meterlist = null;
                if (MeterManager != null)
                {
                    meterlist = MeterManager.Meters;
                }
                return meterlist;
            }
        }

        /// <summary>
        /// Global unit string. GetUnits fills it and InitMeters copies it onto each meter.
        /// </summary>
        private string mainunits;

        /// <summary>
        /// The currently selected unit on SonicExplorer
        /// </summary>
        public String Unit
        {
            get
            {
                return mainunits;
            }
            // Setting Unit also rewrites Unit.xml and the global tag unit through SetUnits. A null
            // value stores METRIC in the file while the field keeps null.
            set
            {
                mainunits = value;
                SetUnits(mainunits);
            }
        }
#endregion
        #region Other Items
        /// <summary>
        /// Returns the SelectedMeter in MeterManager
        /// </summary>
        public SonicMeter SelectedMeter
        {
            // Reads MeterManager directly, so MeterManager must be set before this is used.
            get
            {
                return MeterManager.SelectedMeter;
            }
        }
        
        private LanguageManagerEx mLanguage;
        
        #region Security
        private void FrmMain_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs after the constructor. It creates a fresh database context that replaces
                // the constructor's, builds the users view model on it, and then loads the meters,
                // which need mainunits from GetUnits. Users come before meters, and the startup
                // activity entry is written last.
                InitDatabase();
                InitUsers();
                InitMeters();
                DataBaseUtils.WriteToActivity(MCE, "", "Starting SonicExplorer", "");
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        #endregion

        #endregion
        #endregion
        #region DATABASE
        /// <summary>
        /// Entity context shared by the activity log, the users view model and
        /// UpdateReferenceCases. InitDatabase replaces it each time it runs.
        /// </summary>
        public MeasConEntities2 MCE { get; set; }

        private void InitDatabase()
        {
            MCE = DataBaseUtils.GetNewMeasConEntities2Context();
        }

        private void InitUsers()
        {
            UVM = new UsersViewModel(MCE);
        }

        /// <summary>
        /// Updates the database and configuration files once after an install
        /// </summary>
        /// <returns>true when the update after install has been run</returns>
        private static bool UpdateDataBaseAndConfigFiles()
        {
            // Works only when Preferences.RuntimePrefs() is true and the marker
            // Configuration\InstallUpdated.txt under the common data folder is absent. Obsolete
            // files are deleted, fresh configuration files are copied into each device folder and
            // the SQLite migrations run, in that order. The marker is written only after all of
            // that, so an exception earlier leaves it missing and the update runs again on the
            // next start. updated is set before these steps, so the method returns true even when
            // one of them throws.
            bool updated = false;
            try
            {
                if (Preferences.RuntimePrefs())
                {
                    string datafolder = Utils.COMMON_APPLICATION_FILES;
                    if (!File.Exists(datafolder + "\\Configuration\\InstallUpdated.txt"))
                    {
                        // A text-only window stays on top while the update work runs on the UI
                        // thread.
                        WorkingIndicator updatingindicator = UpdatingFilesAfterInstall();
                        updatingindicator.Show();
                        updated = true;
                        CleanUpOldFiles();
                        UpdateDirectoryConfigFiles();
                        UpdateDataBase();
                        Directory.CreateDirectory(datafolder + "\\Configuration");
                        // File.Create returns an open stream, which is closed at once so the
                        // marker file is not held open.
                        File.Create(datafolder + "\\Configuration\\InstallUpdated.txt").Close();
                        updatingindicator.Close();
                    }
                    // Runs on every start under runtime preferences, not only after an install.
                    CleanupBadRecords();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return updated;
        }

        private static void CleanupBadRecords()
        {
            // NULL Active and SubMeterActive values in ReferenceCase are set to 0 only once the
            // table has the SubMeterActive column, which UpdateDataBase1080000 adds. On older
            // schemas, or without the database file, nothing changes.
            string dbpath = Utils.GetDevicesMeterConfigurationFolder("") + "\\MeasCon.db";
            if (File.Exists(dbpath))
            {
                SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbpath);
                try
                {
                    conn.Open();
                    if (CheckColumnStatus(conn, "ReferenceCase", "SubMeterActive"))
                    {
                        new SQLiteCommand("UPDATE ReferenceCase SET Active = 0 WHERE Active IS NULL", conn).ExecuteNonQuery();
                        new SQLiteCommand("UPDATE ReferenceCase SET SubMeterActive = 0 WHERE SubMeterActive IS NULL", conn).ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        private static WorkingIndicator UpdatingFilesAfterInstall()
        {
            // A centred, top-most window sized for one status line, with no cancel button.
            // ShowProgressBar is set to true and then to false, so the returned window shows no
            // bar, although its range is preset to 0–100.
            WorkingIndicator updatingindicator = new WorkingIndicator
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true,
                ShowProgressBar = true,
                ShowCircleIndicator = false,
                Height = 125
            };
            updatingindicator.ShowCancel(false);
            updatingindicator.SetStatusText("Sonic is updating files.  Please wait a moment...");
            updatingindicator.ProgressBarStatus.Minimum = 0;
            updatingindicator.ProgressBarStatus.Maximum = 100;
            updatingindicator.ShowProgressBar = false;
            return updatingindicator;
        }

        /// <summary>
        /// Checks whether a row with the given column values exists in a table
        /// </summary>
        private static bool CheckRowStatus(SQLiteConnection conn, string tablename, string columnname, string rowname, string columnname2 = null, string rowname2 = null, string columnname3 = null, string rowname3 = null)
        {
            // Builds SELECT EXISTS over one, two or three column = value conditions; the third
            // pair is used only together with the second. Values are bound as parameters and null
            // values become empty strings. For example, (conn, "MeterTypes", "MeterType", "70")
            // asks whether any MeterTypes row has MeterType equal to 70. The result is true only
            // when EXISTS returns 1; any error is logged and reported as false.
            bool rowexists = false;
            int existsvalue = 0;
            SQLiteCommand cmd;
            if (columnname3 != null)
            {
                cmd = new SQLiteCommand("SELECT EXISTS (SELECT 1 FROM " + tablename + " WHERE " + columnname + " = @row1 AND " + columnname2 + " = @row2 AND " + columnname3 + " = @row3);", conn);
                cmd.Parameters.AddWithValue("@row2", rowname2 ?? string.Empty);
                cmd.Parameters.AddWithValue("@row3", rowname3 ?? string.Empty);
            }
            else if (columnname2 != null)
            {
                cmd = new SQLiteCommand("SELECT EXISTS (SELECT 1 FROM " + tablename + " WHERE " + columnname + " = @row1 AND " + columnname2 + " = @row2);", conn);
                cmd.Parameters.AddWithValue("@row2", rowname2 ?? string.Empty);
            }
            else
            {
                cmd = new SQLiteCommand("SELECT EXISTS (SELECT 1 FROM " + tablename + " WHERE " + columnname + " = @row1);", conn);
            }
            cmd.Parameters.AddWithValue("@row1", rowname ?? string.Empty);
            try
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // EXISTS returns exactly one row holding 0 or 1.
                        existsvalue = Convert.ToInt32(reader[0]);
                    }
                }
                if (existsvalue == 1)
                {
                    rowexists = true;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            finally
            {
                cmd.Dispose();
            }
            return rowexists;
        }

        /// <summary>
        /// Checks whether a column exists in a table
        /// </summary>
        private static bool CheckColumnStatus(SQLiteConnection conn, string tablename, string columnname)
        {
            SQLiteDataReader reader = new SQLiteCommand("PRAGMA table_info('" + tablename + "')", conn).ExecuteReader();
            bool columnexists = false;
            try
            {
                while (reader.Read())
                {
                    if (reader.GetValue(1).ToString() == columnname)
                    {
                        columnexists = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            finally
            {
                reader.Close();
            }
            return columnexists;
        }

        /// <summary>
        /// Checks whether a table exists
        /// </summary>
        private static bool CheckTableStatus(SQLiteConnection conn, string tablename)
        {
            bool tableexists = false;
            // Looks the name up in sqlite_master, which lists indexes, views and triggers as well
            // as tables, so a row of any kind with that name counts. The comparison is
            // case-sensitive.
            SQLiteCommand cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE NAME=@name", conn);
            cmd.Parameters.AddWithValue("@name", tablename ?? string.Empty);
            SQLiteDataReader reader = cmd.ExecuteReader();
            try
            {
                tableexists = reader.HasRows;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            finally
            {
                reader.Close();
            }
            return tableexists;
        }

        private static void UpdateDataBase1010001(SQLiteConnection conn)
        {
            try
            {
                // Each step checks the schema or the data first, so the method can run again on a
                // database that is already migrated. UpdateDataBase calls it on every post-install
                // update.
                if (!CheckColumnStatus(conn, "TestConfigurationValue", "Label"))
                {
                    new SQLiteCommand("ALTER TABLE TestConfigurationValue ADD Label varchar(50)", conn).ExecuteNonQuery();
                }

                if (!CheckTableStatus(conn, "ConfigurationReportInfo"))
                {
                    new SQLiteCommand("CREATE TABLE IF NOT EXISTS ConfigurationReportInfo(MeterName NVARCHAR(50) NOT NULL, MeterType NVARCHAR(50) NOT NULL, MeterIPAddress NVARCHAR(50) NOT NULL, MeterSerialNumber NVARCHAR(50) NOT NULL, CustomerID NVARCHAR(50) NOT NULL, RunDate DATETIME NOT NULL, EngineerName NVARCHAR(50) NOT NULL);", conn).ExecuteNonQuery();
                }

                // Removes IsPercentage by copying the other nine columns into a temporary backup
                // table, dropping the table, recreating it without that column and with TestName
                // as VARCHAR(50), and copying the rows back. IDs are kept.
                if (CheckColumnStatus(conn, "ReferenceSetLimitFactors", "IsPercentage"))
                {
                    new SQLiteCommand("CREATE TEMPORARY TABLE ReferenceSetLimitFactors_backup(ID integer,ReferenceSet_ID integer, TestName VARCHAR, AlarmHigh float, AlarmLow float, WarnHigh float, WarnLow float, DefaultValue float, IsCalculated bit, PRIMARY KEY(ID));", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO ReferenceSetLimitFactors_backup (ID,ReferenceSet_ID,TestName,AlarmHigh,AlarmLow,WarnHigh,WarnLow,DefaultValue,IsCalculated) SELECT ID, ReferenceSet_ID, TestName, AlarmHigh, AlarmLow, WarnHigh, WarnLow, DefaultValue, IsCalculated FROM ReferenceSetLimitFactors;", conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE ReferenceSetLimitFactors;", conn).ExecuteNonQuery();
                    new SQLiteCommand("CREATE TABLE ReferenceSetLimitFactors(ID integer,ReferenceSet_ID integer, TestName VARCHAR(50), AlarmHigh float, AlarmLow float, WarnHigh float, WarnLow float, DefaultValue float, IsCalculated bit, PRIMARY KEY(ID));", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO ReferenceSetLimitFactors SELECT ID,ReferenceSet_ID,TestName,AlarmHigh,AlarmLow,WarnHigh,WarnLow,DefaultValue,IsCalculated FROM ReferenceSetLimitFactors_backup;", conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE ReferenceSetLimitFactors_backup;", conn).ExecuteNonQuery();
                }
                // Unlike the step above, this rebuild runs whenever the table exists. It recreates
                // TestConfigurationValue with Name widened to VARCHAR(128) and Value set to
                // VARCHAR(50), keeping the (TestRun_ID, Name) key and all rows. Both copies name
                // the Label column, so the first step, which adds Label, must run before this one.
                if (CheckTableStatus(conn, "TestConfigurationValue"))
                {
                    new SQLiteCommand("CREATE TEMPORARY TABLE TestConfigurationValue_backup(TestRun_ID integer,Name VARCHAR, Value VARCHAR, Unit CHAR(10), Label VARCHAR(50), PRIMARY KEY(TestRun_ID, NAME));", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO TestConfigurationValue_backup (TestRun_ID,Name,Value,Unit,Label) SELECT TestRun_ID, Name, Value, Unit, Label FROM TestConfigurationValue;",conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE TestConfigurationValue;",conn).ExecuteNonQuery();
                    new SQLiteCommand("CREATE TABLE TestConfigurationValue(TestRun_ID integer,Name VARCHAR(128), Value VARCHAR(50), Unit CHAR(10), Label VARCHAR(50), PRIMARY KEY(TestRun_ID, NAME));",conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO TestConfigurationValue (TestRun_ID,Name,Value,Unit,Label) SELECT TestRun_ID, Name, Value, Unit, Label FROM TestConfigurationValue_backup;",conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE TestConfigurationValue_backup;",conn).ExecuteNonQuery();
                }
                // Missing columns are added one at a time: the meter's serial number and customer
                // ID, then the two version columns on TestRun.
                if (!CheckColumnStatus(conn, "Meters", "SerialNumber"))
                {
                    new SQLiteCommand("ALTER TABLE Meters ADD SerialNumber nvarchar(50)", conn).ExecuteNonQuery();
                }

                if (!CheckColumnStatus(conn, "Meters", "CustomerID"))
                {
                    new SQLiteCommand("ALTER TABLE Meters ADD CustomerID nvarchar(50)", conn).ExecuteNonQuery();
                }
                if (!CheckColumnStatus(conn, "TestRun", "SonicExplorerVersion"))
                {
                    new SQLiteCommand("ALTER TABLE TestRun ADD SonicExplorerVersion varchar(50)", conn).ExecuteNonQuery();
                }
                if (!CheckColumnStatus(conn, "TestRun", "MeterSoftwareVersion"))
                {
                    new SQLiteCommand("ALTER TABLE TestRun ADD MeterSoftwareVersion varchar(50)", conn).ExecuteNonQuery();
                }
                // Adding the on/off row at Sequence 1 moves the existing channel 1 rows to 2
                // through 11 in their old order. Rows are inserted as (value name, display name,
                // group, sequence), the same column order that the three-column checks in
                // UpdateDataBase1010011 use.
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1OnOff"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1OnOff','FreqOutCh1OnOff','FreqOutCh1', 1);", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 2 WHERE TestConfigurationValue_Name='FreqOutCh1_Name';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 3 WHERE TestConfigurationValue_Name='FreqOutCh1_PhysQuant';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 4 WHERE TestConfigurationValue_Name='FreqOutCh1_PhysUnit';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 5 WHERE TestConfigurationValue_Name='FreqOutCh1_Frequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 6 WHERE TestConfigurationValue_Name='FreqOutCh1_AdjFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 7 WHERE TestConfigurationValue_Name='FreqOutCh1_MaxFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 8 WHERE TestConfigurationValue_Name='FreqOutCh1_SetMinFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 9 WHERE TestConfigurationValue_Name='FreqOutCh1_SetMaxFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 10 WHERE TestConfigurationValue_Name='FreqOutCh1_SetOutAssignAtMinFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 11 WHERE TestConfigurationValue_Name='FreqOutCh1_SetOutAssignAtMaxFrequency';", conn).ExecuteNonQuery();
                }
                // The same insertion and renumbering for channel 2.
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2OnOff"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2OnOff','FreqOutCh2OnOff','FreqOutCh2', 1);", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 2 WHERE TestConfigurationValue_Name='FreqOutCh2_Name';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 3 WHERE TestConfigurationValue_Name='FreqOutCh2_PhysQuant';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 4 WHERE TestConfigurationValue_Name='FreqOutCh2_PhysUnit';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 5 WHERE TestConfigurationValue_Name='FreqOutCh2_Frequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 6 WHERE TestConfigurationValue_Name='FreqOutCh2_AdjFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 7 WHERE TestConfigurationValue_Name='FreqOutCh2_MaxFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 8 WHERE TestConfigurationValue_Name='FreqOutCh2_SetMinFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 9 WHERE TestConfigurationValue_Name='FreqOutCh2_SetMaxFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 10 WHERE TestConfigurationValue_Name='FreqOutCh2_SetOutAssignAtMinFrequency';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 11 WHERE TestConfigurationValue_Name='FreqOutCh2_SetOutAssignAtMaxFrequency';", conn).ExecuteNonQuery();
                }
                // The same pattern for the geometry-correction group: its on/off row takes
                // Sequence 1 and the five geometry rows move to 2 through 6. The value name is
                // spelled exactly as stored, GeomertyCorrectionOnOff, and later checks use that
                // spelling.
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomertyCorrectionOnOff"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomertyCorrectionOnOff','Geometry Correction','GeomCorr', 1);", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 2 WHERE TestConfigurationValue_Name='GeometryCorrectionMode';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 3 WHERE TestConfigurationValue_Name='GeometryWallThickness';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 4 WHERE TestConfigurationValue_Name='GeometryBodyYoungMod';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 5 WHERE TestConfigurationValue_Name='GeomBodyBodyThermExpCoeff';", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Sequence = 6 WHERE TestConfigurationValue_Name='GeometryPoissonRatio';", conn).ExecuteNonQuery();
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private static void UpdateDataBase1010011(SQLiteConnection conn)
        {
            try
            {
                // Every MeasSampleRate row is removed first. The two three-column checks further
                // down therefore find nothing, and both the VModuleParameters row (Sequence 5) and
                // the DSP row (Sequence 9) are inserted again on every run. Every other row is
                // inserted only when its value name is missing.
                new SQLiteCommand("DELETE FROM TestConfigurationValueNameMap WHERE TestConfigurationValue_Name ='MeasSampleRate'", conn).ExecuteNonQuery();
                
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "VOffset")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('VOffset','Velocity Offset','AdjustFactors',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationErrorCoefficientForwardB0")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationErrorCoefficientForwardB0','B0','AdjustFactors',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationErrorCoefficientForwardB1")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationErrorCoefficientForwardB1','B1','AdjustFactors',6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationErrorCoefficientForwardB2")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationErrorCoefficientForwardB2','B2','AdjustFactors',7);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationErrorCoefficientReverseB0")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationErrorCoefficientReverseB0','B0','AdjustFactors',8);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationErrorCoefficientReverseB1")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationErrorCoefficientReverseB1','B1','AdjustFactors',9);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationErrorCoefficientReverseB2")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationErrorCoefficientReverseB2','B2','AdjustFactors',10);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LowFlowCutOff")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LowFlowCutOff','Low Flow Cut-Off ','AdjustFactors',11);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LowPressureCutoff")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LowPressureCutoff','Low Pressure Cut-Off','AdjustFactors',13);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "AdjustFactorForward")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('AdjustFactorForward','Adjust Factor Forward','AdjustFactors',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "AdjustFactorReverse")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('AdjustFactorReverse','Adjust Factor Reverse','AdjustFactors',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationMode")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationMode','Linearization Mode','AdjustFactors',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "VModVOSLowLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('VModVOSLowLimit','Lower Limit','VModuleParameters',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "VModVOSHighLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('VModVOSHighLimit','Upper Limit','VModuleParameters',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "VModVOGLowLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('VModVOGLowLimit','Lower Limit','VModuleParameters',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "VModVOGHighLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('VModVOGHighLimit','Upper Limit','VModuleParameters',4);", conn).ExecuteNonQuery();
                // A three-column check, because MeasSampleRate is kept once per group:
                // VModuleParameters here and DSP below, each with its own display name.
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "MeasSampleRate", "Display_Name", "Sample Rate", "GroupName", "VModuleParameters")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('MeasSampleRate','Sample Rate','VModuleParameters',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "CMBStartFreq")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('CMBStartFreq','Start Frequency','DSP',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "CMBStopFreq")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('CMBStopFreq','Stop Frequency','DSP',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "CMBNumSBPulses")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('CMBNumSBPulses','Number SB Pulses','DSP',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "CMBNumFreq")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('CMBNumFreq','Number Frequencies','DSP',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "CMBNumTransFreq")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('CMBNumTransFreq','Number Transition Frequencies','DSP',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "CMBNumPulses")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('CMBNumPulses','Number CMB Pulses','DSP',6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "CMBNumRepetion")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('CMBNumRepetion','Number Repetitions','DSP',7);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "none")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('none',' ','DSP',8);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "MeasSampleRate", "Display_Name", "Measurement Sample Rate", "GroupName", "DSP")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('MeasSampleRate','Measurement Sample Rate','DSP',9);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "MeasCycle")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('MeasCycle','Measurement Cycle','DSP',10);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "VModMinSNR")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('VModMinSNR','SNR Limit','DSP',11);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "TransitTimeFilterMode")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('TransitTimeFilterMode','Trans Time Filter Mode','DSP',12);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "TemperatureOutOfService")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('TemperatureOutOfService','Out Of Service','Temperature',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "TemperaturePhysicalUnit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('TemperaturePhysicalUnit','Physical Unit','Temperature',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "TemperatureLowerLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('TemperatureLowerLimit','Lower Limit','Temperature',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "TemperatureUpperLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('TemperatureUpperLimit','Upper Limit','Temperature',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressureOutOfService")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressureOutOfService','Out Of Service','Pressure',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressurePhysicalUnit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressurePhysicalUnit','Physical Unit','Pressure',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressureLowerLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressureLowerLimit','Lower Limit','Pressure',7);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressureUpperLimit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressureUpperLimit','Upper Limit','Pressure',8);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressureSetPointMinVoltage")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressureSetPointMinVoltage','Setpoint Min. Voltage','Pressure',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressureSetPointMaxVoltage")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressureSetPointMaxVoltage','Setpoint Max. Voltage','Pressure',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressureSetPointPhysValueAtMin")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressureSetPointPhysValueAtMin','Set. Physical value min.','Pressure',5);", conn).ExecuteNonQuery();
                // Inserted with a NULL group; UpdateDataBase1035000 moves it into the Pressure
                // group.
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PressureSetPointPhysValueAtMax")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PressureSetPointPhysValueAtMax','Set. Phisical value max.',NULL,6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM1_Name")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM1_Name','Name','COM1',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM1_LineMode")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM1_LineMode','Line Mode','COM1',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM1_Baudrate")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM1_Baudrate','Baudrate','COM1',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM1_DataBits")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM1_DataBits','DataBits','COM1',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM1_Parity")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM1_Parity','Parity','COM1',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM1_StopBits")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM1_StopBits','StopBits','COM1',6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_Name")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_Name','Name','FreqOutCh1',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_PhysQuant")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_PhysQuant','Physical Quantity','FreqOutCh1',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_PhysUnit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_PhysUnit','Physical Unit','FreqOutCh1',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_Frequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_Frequency','Frequency','FreqOutCh1',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_AdjFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_AdjFrequency','Adjusted Frequency','FreqOutCh1',6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_MaxFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_MaxFrequency','Max. Frequency','FreqOutCh1',7);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_SetMinFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_SetMinFrequency','Setpoint Min. Frequency','FreqOutCh1',8);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_SetMaxFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_SetMaxFrequency','Setpoint Max. Frequency','FreqOutCh1',9);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_SetOutAssignAtMinFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_SetOutAssignAtMinFrequency','Output Assign at Freq. Min.','FreqOutCh1',10);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_SetOutAssignAtMaxFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_SetOutAssignAtMaxFrequency','Output Assign at Freq. Max.','FreqOutCh1',11);", conn).ExecuteNonQuery();
                
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_Name")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_Name','Name','FreqOutCh2',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_PhysQuant")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_PhysQuant','Physical Quantity','FreqOutCh2',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_PhysUnit")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_PhysUnit','Physical Unit','FreqOutCh2',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_Frequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_Frequency','Frequency','FreqOutCh2',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_AdjFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_AdjFrequency','Adjusted Frequency','FreqOutCh2',6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_MaxFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_MaxFrequency','Max. Frequency','FreqOutCh2',7);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_SetMinFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_SetMinFrequency','Setpoint Min. Frequency','FreqOutCh2',8);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_SetMaxFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_SetMaxFrequency','Setpoint Max. Frequency','FreqOutCh2',9);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_SetOutAssignAtMinFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_SetOutAssignAtMinFrequency','Output Assign at Freq. Min.','FreqOutCh2',10);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_SetOutAssignAtMaxFrequency")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_SetOutAssignAtMaxFrequency','Output Assign at Freq. Max.','FreqOutCh2',11);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensityViscosity_Mode")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensityViscosity_Mode','Density & Viscosity Mode','DensVisc',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "StaticGasDensity")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('StaticGasDensity','Static density','DensVisc',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "StaticGasViscosity")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('StaticGasViscosity','Static viscosity','DensVisc',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "PT_Mode")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('PT_Mode','Pressure & Temperature Mode','DensVisc',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscStaticPressure")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscStaticPressure','Static pressure','DensVisc',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscStaticTemperature")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscStaticTemperature','Static temperature','DensVisc',6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeometryCorrectionMode")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeometryCorrectionMode','Geometry Correction Mode','GeomCorr',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeometryWallThickness")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeometryWallThickness','Wall thickness','GeomCorr',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeometryBodyYoungMod")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeometryBodyYoungMod','Body material Young''s modulus','GeomCorr',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomBodyBodyThermExpCoeff")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomBodyBodyThermExpCoeff','Body thermal expansion coefficient','GeomCorr',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeometryPoissonRatio")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeometryPoissonRatio','Poisson''s ratio body material','GeomCorr',6);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM2_Name")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM2_Name','Name','COM2',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM2_LineMode")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM2_LineMode','Line Mode','COM2',2);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM2_Baudrate")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM2_Baudrate','Baudrate','COM2',3);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM2_DataBits")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM2_DataBits','DataBits','COM2',4);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM2_Parity")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM2_Parity','Parity','COM2',5);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "COM2_StopBits")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('COM2_StopBits','StopBits','COM2',6);", conn).ExecuteNonQuery();
                // These three on/off rows repeat the inserts of UpdateDataBase1010001 and add only
                // the rows that are still missing after it.
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1OnOff")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1OnOff','FreqOutCh1OnOff','FreqOutCh1',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2OnOff")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2OnOff','FreqOutCh2OnOff','FreqOutCh2',1);", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomertyCorrectionOnOff")) new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomertyCorrectionOnOff','Geometry Correction','GeomCorr',1);", conn).ExecuteNonQuery();

                // Display names are reset on every run, so rows that already existed match the
                // inserts above. The last statement replaces the 'Low Flow Cut-Off ' name inserted
                // above, which has a trailing space, with the trimmed form.
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name='B0' WHERE TestConfigurationValue_Name='LinearizationErrorCoefficientForwardB0'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name='B1' WHERE TestConfigurationValue_Name='LinearizationErrorCoefficientForwardB1'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name='B2' WHERE TestConfigurationValue_Name='LinearizationErrorCoefficientForwardB2'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name='B0' WHERE TestConfigurationValue_Name='LinearizationErrorCoefficientReverseB0'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name='B1' WHERE TestConfigurationValue_Name='LinearizationErrorCoefficientReverseB1'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name='B2' WHERE TestConfigurationValue_Name='LinearizationErrorCoefficientReverseB2'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name='Low Flow Cut-Off' WHERE TestConfigurationValue_Name='LowFlowCutOff'", conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }


        //EXPOSING PRIVATE MEMBERS NEEDED FOR DM TRANSITION
        public static void UpdateDataBase1035000(SQLiteConnection conn)
        {
            try
            {
                // Moves the pressure set-point row that was inserted with a NULL group into the
                // Pressure group. It runs each time and has no further effect once applied.
                new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET GroupName = 'Pressure' WHERE TestConfigurationValue_Name = 'PressureSetPointPhysValueAtMax'", conn).ExecuteNonQuery();
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "LinearizationOnOff"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('LinearizationOnOff', 'Linearization On/Off', 'AdjustFactors', 14)", conn).ExecuteNonQuery();
                }
                // Path layouts are added per meter type, and only when no row for that type exists
                // yet. Each row holds the meter type, a path number counted from 0, a label and
                // two descriptive values. A type that already has any row gets nothing added.
                if(!CheckRowStatus(conn, "PathConfiguration", "MeterType", "Q-Sonic Max"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 0 , 'B1CW' ,'Swirl' ,'Clockwise')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 1 , 'D-RT' ,'Direct' ,'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 2 , 'D-LT' ,'Direct' ,'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 3 , 'A1' ,'Axial' ,'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 4 , 'A2' ,'Axial' ,'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 5 , 'D-RB' ,'Direct' ,'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 6 , 'D-LB' ,'Direct' ,'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Max', 7 , 'B1-CCW' ,'Swirl' ,'CounterClockwise')", conn).ExecuteNonQuery();
                }
                if(!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX3"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX3', 0 , 'D-T', 'Direct' , 'None')",conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX3', 1 , 'A1', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX3', 2 , 'D-B' , 'Direct' , 'None')", conn).ExecuteNonQuery();
                }
                // MeterTypes rows pair a numeric type code with its label; each code is added only
                // if it is missing.
                if(!CheckRowStatus(conn, "MeterTypes", "MeterType", "71"))
                {
                    new SQLiteCommand("INSERT INTO MeterTypes VALUES (71, 'CheckSonic VX3')", conn).ExecuteNonQuery();
                }
                if(!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic 2"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic 2', 0 , 'A1', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic 2', 1 , 'A2', 'Axial' , 'None')", conn).ExecuteNonQuery();
                }
                if(!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic 1"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic 1', 0 , 'A1', 'Axial' , 'None')", conn).ExecuteNonQuery();
                }
                if(!CheckRowStatus(conn, "PathConfiguration", "MeterType", "Q-Sonic 3"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 3', 0 , 'B1CW', 'Swirl' , 'Clockwise')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 3', 1 , 'A1', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 3', 2 , 'B1CCW', 'Swirl' , 'CounterClockwise')", conn).ExecuteNonQuery();
                }
                if(!CheckRowStatus(conn, "PathConfiguration", "MeterType", "Q-Sonic Atom"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Atom', 0 , 'B1CW', 'Swirl' , 'Clockwise')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Atom', 1 , 'A1', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Atom', 2 , 'A2', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic Atom', 3 , 'B1CCW', 'Swirl' , 'CounterClockwise')", conn).ExecuteNonQuery();
                }
                if(!CheckRowStatus(conn, "PathConfiguration", "MeterType", "Q-Sonic 5"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 5', 0 , 'B1CW', 'Swirl' , 'Clockwise')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 5', 1 , 'A1', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 5', 2 , 'A2', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 5', 3 , 'A3', 'Axial' , 'None')", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('Q-Sonic 5', 4 , 'B1CCW', 'Swirl' , 'CounterClockwise')", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "MeterTypes", "MeterType", "62"))
                {
                    new SQLiteCommand("INSERT INTO MeterTypes VALUES (62, 'CheckSonic 2')", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "MeterTypes", "MeterType", "61"))
                {
                    new SQLiteCommand("INSERT INTO MeterTypes VALUES (61, 'CheckSonic 1')", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "MeterTypes", "MeterType", "63"))
                {
                    new SQLiteCommand("INSERT INTO MeterTypes VALUES (63, 'QSonic 3')", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "MeterTypes", "MeterType", "64"))
                {
                    new SQLiteCommand("INSERT INTO MeterTypes VALUES (64, 'QSonic Atom')", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "MeterTypes", "MeterType", "65"))
                {
                    new SQLiteCommand("INSERT INTO MeterTypes VALUES (65, 'QSonic 5')", conn).ExecuteNonQuery();
                }
                // If rows under the new label already exist, rows still carrying the old label are
                // deleted; otherwise they are renamed. UpdateDataBase1020000 runs earlier in
                // UpdateDataBase's sequence and inserts rows under the new label, so the delete
                // branch is the one normally taken there.
                if (CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX6"))
                {
                    new SQLiteCommand("DELETE FROM PathConfiguration WHERE MeterType = 'CheckSonic VX'", conn).ExecuteNonQuery();
                }
                else
                {
                    new SQLiteCommand("UPDATE PathConfiguration SET MeterType = 'CheckSonic VX6' WHERE MeterType = 'CheckSonic VX'", conn).ExecuteNonQuery();
                }
                new SQLiteCommand("UPDATE PathConfiguration SET MeterType = 'CheckSonic VX6' WHERE MeterType = 'CheckSonic VX'", conn).ExecuteNonQuery();
                // Type code 70, added by UpdateDataBase1020000 under its old label, gets the new
                // label.
                new SQLiteCommand("UPDATE MeterTypes SET Label = 'CheckSonic VX6' WHERE MeterType = 70", conn).ExecuteNonQuery();

                //Update Turbulence_Test AGC Level Ratio to 4%
                new SQLiteCommand("UPDATE TestLimit SET AlarmHigh = 4 WHERE TestName = 'Turbulence_Test' AND TestLimits_ID = 30", conn).ExecuteNonQuery();
                // Replaces the -2 to 2 band that UpdateDataBase1020000 writes for limit set 30
                // earlier in the sequence, so the final band there is 0 to 4.
                new SQLiteCommand("UPDATE TestLimit SET AlarmLow = 0 WHERE TestName = 'Turbulence_Test' AND TestLimits_ID = 30", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestLimit SET WarnHigh = 4 WHERE TestName = 'Turbulence_Test' AND TestLimits_ID = 30", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE TestLimit SET WarnLow = 0 WHERE TestName = 'Turbulence_Test' AND TestLimits_ID = 30", conn).ExecuteNonQuery();

                // The same 0 to 4 alarm and warning band is written for reference sets 1, 2 and 3.
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET AlarmHigh = 4 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 1", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET AlarmLow = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 1", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET WarnHigh = 4 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 1", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET WarnLow = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 1", conn).ExecuteNonQuery();

                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET AlarmHigh = 4 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 2", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET AlarmLow = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 2", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET WarnHigh = 4 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 2", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET WarnLow = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 2", conn).ExecuteNonQuery();

                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET AlarmHigh = 4 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 3", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET AlarmLow = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 3", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET WarnHigh = 4 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 3", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET WarnLow = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 3", conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        public static void UpdateDataBase1060000(SQLiteConnection conn)
        {
            try
            {
                // Adds a Meter column to Activity by rebuilding the table inside a transaction.
                // The rows are copied to a temporary table, every copied row gets an empty Meter
                // value, and the table is recreated with the new column and filled again with its
                // IDs kept. The Activity table itself is created without Meter by
                // UpdateDataBase1050000, which runs before this method.
                if (!CheckColumnStatus(conn, "Activity", "Meter"))
                {
                    new SQLiteCommand("BEGIN TRANSACTION;", conn).ExecuteNonQuery();
                    new SQLiteCommand("CREATE TEMPORARY TABLE Activity_backup(ID integer NOT NULL PRIMARY KEY, User NVARCHAR(50), Data Text(2147483647), Date  DATETIME NOT NULL, Meter NVARCHAR(50));", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO Activity_backup (ID,User,Data,Date) SELECT ID, User, Data, Date FROM Activity;", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE Activity_backup SET Meter='';", conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE Activity;", conn).ExecuteNonQuery();
                    new SQLiteCommand("CREATE TABLE Activity(ID integer NOT NULL PRIMARY KEY, User NVARCHAR(50), Data Text(2147483647), Date  DATETIME NOT NULL, Meter NVARCHAR(50));", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO Activity SELECT ID, User, Data, Date, Meter FROM Activity_backup;", conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE Activity_backup;", conn).ExecuteNonQuery();
                    new SQLiteCommand("COMMIT;", conn).ExecuteNonQuery();
                }
                // Default chart ranges that apply to all meters, the '(default)' rows: turbulence
                // 0 to 4 and asymmetry 0.95 to 1.05.
                new SQLiteCommand("UPDATE ChartLimit SET Minimum = 0 WHERE ChartName = 'Turbulence_Test' AND Meter = '(default)'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ChartLimit SET Maximum = 4 WHERE ChartName = 'Turbulence_Test' AND Meter = '(default)'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ChartLimit SET Minimum = 0.95 WHERE ChartName = 'Asymmetry_Test' AND Meter = '(default)'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ChartLimit SET Maximum = 1.05 WHERE ChartName = 'Asymmetry_Test' AND Meter = '(default)'", conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        public static void UpdateDataBase1070000(SQLiteConnection conn)
        {
            try
            {
                // The turbulence factors of reference sets 1 to 3 get a default value of 0 and are
                // marked as not calculated.
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET DefaultValue = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 1", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET IsCalculated = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 1", conn).ExecuteNonQuery();

                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET DefaultValue = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 2", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET IsCalculated = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 2", conn).ExecuteNonQuery();

                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET DefaultValue = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 3", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET IsCalculated = 0 WHERE TestName = 'Turbulence_Test' AND ReferenceSet_ID = 3", conn).ExecuteNonQuery();

                // The chart row for the new direct-comparison test is added once, checked by chart
                // name only.
                if (!CheckRowStatus(conn, "ChartLimit", "ChartName", "AGCLevel_DirectComparison_Test"))
                {
                    new SQLiteCommand("INSERT INTO ChartLimit VALUES('AGCLevel_DirectComparison_Test', 0.0, 2.5, 1.0, '(default)')", conn).ExecuteNonQuery();
                }

                if (!CheckRowStatus(conn, "HealthCareTests", "TestName", "AGCLevel_DirectComparison_Test"))
                {
                    // HealthCareTests rows for the two direct-path tests are added with IDs 21 and
                    // 22 when their names are missing.
                    new SQLiteCommand("INSERT INTO HealthCareTests VALUES (21, 'AGCLevel_DirectComparison_Test', 1, 0.0, 0, 0, NULL, 2.0, 0.5, 1.5, 0.66, 'Direct Path AGC Level Comparison')", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "HealthCareTests", "TestName", "VelocityPathRatio_Direct_Test"))
                {
                    new SQLiteCommand("INSERT INTO HealthCareTests VALUES (22, 'VelocityPathRatio_Direct_Test', 1, 0.995, 1, 0, 1, 0.02, -0.02, 0.01, -0.01, 'Direct Velocity path ratio''s')", conn).ExecuteNonQuery();
                }

                // Every TestLimits set gets a limit row for the new AGC test unless it already has
                // one. The check is per set, so sets 1 and 30 both lacking the row receive one
                // insert each. The reader stays open while the check and the insert run on the
                // same connection.
                SQLiteDataReader reader = new SQLiteCommand("SELECT ID FROM TestLimits", conn).ExecuteReader();
                while (reader.Read())
                {
                    long curtestlimitid = (long)reader[0];
                    if (!CheckRowStatus(conn, "TestLimit", "TestName", "AGCLevel_DirectComparison_Test", "TestLimits_ID", curtestlimitid.ToString()))
                    {
                        new SQLiteCommand("INSERT INTO TestLimit Values(" + curtestlimitid.ToString() + ", 'AGCLevel_DirectComparison_Test', 2.0, 1.5, 0.66, 0.5, 5.0, NULL)", conn).ExecuteNonQuery();
                    }
                }
                reader.Close();

                SQLiteDataReader reader2 = new SQLiteCommand("SELECT ID FROM TestLimits", conn).ExecuteReader();
                while (reader2.Read())
                {
                    long curtestlimitid = (long)reader2[0];
                    if (!CheckRowStatus(conn, "TestLimit", "TestName", "VelocityPathRatio_Direct_Test", "TestLimits_ID", curtestlimitid.ToString()))
                    {
                        new SQLiteCommand("INSERT INTO TestLimit Values(" + curtestlimitid.ToString() + ", 'VelocityPathRatio_Direct_Test', 1.015, 1.005, 0.985, 0.975, 5.0, NULL)", conn).ExecuteNonQuery();
                    }
                }
                reader2.Close();

                // Each reference set likewise gets limit factors for both new tests. ID is left
                // out of the column list, so SQLite assigns it from the integer primary key.
                reader = new SQLiteCommand("SELECT ID FROM ReferenceSet", conn).ExecuteReader();
                while (reader.Read())
                {
                    long currefsetid = (long)reader["ID"];
                    if (!CheckRowStatus(conn, "ReferenceSetLimitFactors", "TestName", "AGCLevel_DirectComparison_Test", "ReferenceSet_ID", currefsetid.ToString()))
                    {
                        new SQLiteCommand("INSERT INTO ReferenceSetLimitFactors (ReferenceSet_ID, TestName, AlarmHigh, AlarmLow, WarnHigh, WarnLow, DefaultValue, IsCalculated) VALUES (" + currefsetid.ToString() + " , 'AGCLevel_DirectComparison_Test', 2.0, 0.5, 1.5, 0.66, 0.0, 0)", conn).ExecuteNonQuery();
                    }
                }
                reader.Close();

                reader = new SQLiteCommand("SELECT ID FROM ReferenceSet", conn).ExecuteReader();
                while (reader.Read())
                {
                    long currefsetid = (long)reader["ID"];
                    if (!CheckRowStatus(conn, "ReferenceSetLimitFactors", "TestName", "VelocityPathRatio_Direct_Test", "ReferenceSet_ID", currefsetid.ToString()))
                    {
                        // The velocity factor repeats the numbers of the HealthCareTests row
                        // above: ±0.02 for alarms, ±0.01 for warnings, a default of 0.995 and
                        // IsCalculated set to 1.
                        new SQLiteCommand("INSERT INTO ReferenceSetLimitFactors (ReferenceSet_ID, TestName, AlarmHigh, AlarmLow, WarnHigh, WarnLow, DefaultValue, IsCalculated) VALUES (" + currefsetid.ToString() + " , 'VelocityPathRatio_Direct_Test', 0.02, -0.02, 0.01, -0.01, 0.995, 1)", conn).ExecuteNonQuery();
                    }
                }
                reader.Close();

                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh1_SetOutAssignFError"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh1_SetOutAssignFError', 'Output Assign at Freq. Error', 'FreqOutCh1', 12)", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "FreqOutCh2_SetOutAssignFError"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('FreqOutCh2_SetOutAssignFError', 'Output Assign at Freq. Error', 'FreqOutCh2', 12)", conn).ExecuteNonQuery();
                }
                
                // Swaps the path numbers of A1 and B1CW for this meter type, with 4 as a parking
                // value: A1 at 0 moves to 4, B1CW at 1 moves to 0, and A1 at 4 moves to 1.
                // Starting from the order UpdateDataBase1040000 leaves (A1 0, B1CW 1, B1CCW 2),
                // the result is B1CW 0, A1 1, B1CCW 2. On a second run nothing matches, and A1
                // stays at 1.
                new SQLiteCommand("UPDATE PathConfiguration SET PathNumber = 4 WHERE MeterType LIKE 'Q-Sonic 3' AND Label LIKE 'A1' AND PathNumber = 0", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE PathConfiguration SET PathNumber = 0 WHERE MeterType LIKE 'Q-Sonic 3' AND Label LIKE 'B1CW' AND PathNumber = 1", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE PathConfiguration SET PathNumber = 1 WHERE MeterType LIKE 'Q-Sonic 3' AND Label LIKE 'A1' AND PathNumber = 4", conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        public static void UpdateDataBase1080000(SQLiteConnection conn)
        {
            try
            {
                // SubMeterActive starts as a copy of Active cast to integer, so existing reference
                // cases keep their active state for sub-meters. CleanupBadRecords later sets any
                // NULLs left in either column to 0.
                if (!CheckColumnStatus(conn, "ReferenceCase", "SubMeterActive"))
                {
                    new SQLiteCommand("ALTER TABLE ReferenceCase ADD SubMeterActive integer;",conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE ReferenceCase SET SubMeterActive = CAST(Active as integer)", conn).ExecuteNonQuery();
                }
                if (CheckTableStatus(conn, "ReferenceCase_SubMeters"))
                {
                    new SQLiteCommand("DROP TABLE ReferenceCase_SubMeters;", conn).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        //END EXPOSURE
        public static void UpdateDataBase1050000(SQLiteConnection conn)
        {
            try
            {
                // Creates Activity without the Meter column when it is missing.
                // UpdateDataBase1060000, which runs after this method, rebuilds the table with
                // Meter.
                if (!CheckTableStatus(conn, "Activity"))
                {
                    new SQLiteCommand("CREATE TABLE IF NOT EXISTS Activity(ID integer NOT NULL PRIMARY KEY, User NVARCHAR(50), Data Text(2147483647), Date  DATETIME NOT NULL);", conn).ExecuteNonQuery();
                }

                //Insert new table data into the TestConfigurationValueNameMap here
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscInputsPressure"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscInputsPressure','Pressure','DensViscInputs',1);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscInputsPressure"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscInputsPressure','Pressure','DensViscInputs',1);", conn).ExecuteNonQuery();
                }
                // The \t escapes put tab characters between the values, outside the quoted
                // literals, where SQLite reads them as whitespace.
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscInputsTemp"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscInputsTemp',\t'Temperature',\t'DensViscInputs',\t2);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscInputsDensity"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscInputsDensity',\t'Density',\t'DensViscInputs',\t3);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscInputsViscosity"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscInputsViscosity',\t'Viscosity',\t'DensViscInputs',\t4);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "DensViscInputsStatus"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('DensViscInputsStatus',\t'Status', 'DensViscInputs', 5);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomCorrInputsGeomA"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomCorrInputsGeomA',\t'Geom A',\t'GeomCorrInputs',\t1);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomCorrInputsGeomB"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomCorrInputsGeomB',\t'Geom B',\t'GeomCorrInputs',\t2);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomCorrInputsGeomC"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomCorrInputsGeomC',\t'Geom C',\t'GeomCorrInputs',\t3);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomCorrInputsGeom"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomCorrInputsGeom',\t'Geom',\t'GeomCorrInputs',\t4);", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "TestConfigurationValueNameMap", "TestConfigurationValue_Name", "GeomCorrGeomStatus"))
                {
                    new SQLiteCommand("INSERT INTO TestConfigurationValueNameMap VALUES ('GeomCorrGeomStatus',\t'Status',\t'GeomCorrInputs',\t5);", conn).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        public static void UpdateDataBase1040000(SQLiteConnection conn)
        {
            try
            {
                //Update the PathConfiguration Received order
                new SQLiteCommand("UPDATE PathConfiguration SET PathNumber = 3 WHERE MeterType = 'Q-Sonic 3' AND Label = 'A1'", conn).ExecuteNonQuery();
                // Net effect on this meter type: A1 is first set to 3 and then, by the last
                // statement, to 0, so the order becomes A1 0, B1CW 1, B1CCW 2.
                // UpdateDataBase1070000 later swaps A1 and B1CW.
                new SQLiteCommand("UPDATE PathConfiguration SET PathNumber = 1 WHERE MeterType = 'Q-Sonic 3' AND Label = 'B1CW'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE PathConfiguration SET PathNumber = 2 WHERE MeterType = 'Q-Sonic 3' AND Label = 'B1CCW'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE PathConfiguration SET PathNumber = 0 WHERE MeterType = 'Q-Sonic 3' AND Label = 'A1'", conn).ExecuteNonQuery();

                //Update the IsReferenceTest columns to have value of 1 for all the Tests.
                new SQLiteCommand("UPDATE HealthCareTests SET IsReferenceTest = 1", conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private static void UpdateDataBase1020000(SQLiteConnection conn)
        {
            try
            {
                CheckColumnStatus(conn, "ReferenceSetLimitFactors", "TestName");
                if (CheckColumnStatus(conn, "TestLimit", "TestLimits_ID"))
                {
                    // Limit set 30's turbulence band becomes -2 to 2, with warnings at -1 and 1.
                    // UpdateDataBase1035000, later in the sequence, replaces it.
                    new SQLiteCommand("UPDATE TestLimit SET AlarmHigh = 2 WHERE TestLimits_ID = 30 AND TestName='Turbulence_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestLimit SET WarnHigh = 1 WHERE TestLimits_ID = 30 AND TestName='Turbulence_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestLimit SET AlarmLow = -2 WHERE TestLimits_ID = 30 AND TestName='Turbulence_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE TestLimit SET WarnLow = -1 WHERE TestLimits_ID = 30 AND TestName='Turbulence_Test'", conn).ExecuteNonQuery();
                }
                // Three-column check: the wet default reference case with ID 1 is set active only
                // if that exact row exists.
                if (CheckRowStatus(conn, "ReferenceCase", "Meter", "(default)", "CaseType", "Wet", "ID", "1"))
                {
                    new SQLiteCommand("UPDATE ReferenceCase SET Active = 1 WHERE Meter = '(default)' AND CaseType='Wet' AND ID=1", conn).ExecuteNonQuery();
                }
                //MeterType Table
                if (!CheckRowStatus(conn, "MeterTypes", "MeterType", "70"))
                {
                    // Type code 70 is added under its old label; UpdateDataBase1035000 gives it
                    // the new label.
                    new SQLiteCommand("INSERT INTO MeterTypes VALUES (70,'CheckSonic VX');", conn).ExecuteNonQuery();
                }
                //PathConfig
                if (!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX6", "PathNumber", "0"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX6',0,'D-RT','Direct','None');", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX6", "PathNumber", "1"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX6',1,'D-LT','Direct','None');", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX6", "PathNumber", "2"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX6',2,'A1','Axial','None');", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX6", "PathNumber", "3"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX6',3,'A2','Axial','None');", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX6", "PathNumber", "4"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX6',4,'D-RB','Direct','None');", conn).ExecuteNonQuery();
                }
                if (!CheckRowStatus(conn, "PathConfiguration", "MeterType", "CheckSonic VX6", "PathNumber", "5"))
                {
                    new SQLiteCommand("INSERT INTO PathConfiguration VALUES ('CheckSonic VX6',5,'D-LB','Direct','None');", conn).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Updated the SQLite Database for this iteration of Sonic Explorer
        /// </summary>
        /// <param name="conn"></param>
        private static void UpdateDataBase1000001(SQLiteConnection conn)
        {
            try
            {
                //Adds the DisplayName column to the HealthCareTest tests
                if (!CheckColumnStatus(conn, "HealthCareTests", "DisplayName"))
                {

                    // The DisplayName column and all display names are written only when the
                    // column is missing. Names changed later are therefore not overwritten on a
                    // second run.
                    new SQLiteCommand("ALTER TABLE HealthCareTests ADD DisplayName varchar", conn).ExecuteNonQuery();
                    //Updates all of the Display name's to the correct values
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Velocity of Sound check' WHERE TestName = 'VOS_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Path Performance' WHERE TestName = 'Performance_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'VoS Ratio''s' WHERE TestName = 'VOSRatio_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Profile factor Axial/HalfSquare' WHERE TestName = 'ProfileFactor_Axial_HalfSquare_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Profile factor Axial/Swirl' WHERE TestName = 'ProfileFactor_Axial_Swirl_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Profile factor Swirl/HalfSquare' WHERE TestName = 'ProfileFactor_Swirl_HalfSquare_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Asymmetry' WHERE TestName = 'Asymmetry_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Swirl angle' WHERE TestName = 'SwirlAngle_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Axial Velocity path ratio''s' WHERE TestName = 'VelocityPathRatio_Axial_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Swirl Velocity path ratio''s' WHERE TestName = 'VelocityPathRatio_Swirl_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'HalfSquare Velocity path ratio''s' WHERE TestName = 'VelocityPathRatio_HalfSquare_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Elevated AGC Level' WHERE TestName = 'AGCElevated_Level_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Axial Path AGC Level Comparison' WHERE TestName = 'AGCLevel_AxialComparison_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Swirl Path AGC Level Comparison' WHERE TestName = 'AGCLevel_SwirlComparison_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'HalfSquare Path AGC Level Comparison' WHERE TestName = 'AGCLevel_HalfSquareComparison_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Profile factor Swirl/Axial' WHERE TestName = 'ProfileFactor_Swirl_Axial_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'SNR' WHERE TestName = 'SNR_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Peak skip / Transit time' WHERE TestName = 'PeakSkipTransitTime_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'Turbulence' WHERE TestName = 'Turbulence_Test'", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE HealthCareTests SET DisplayName = 'AGC level A vs. B Mismatch' WHERE TestName = 'AGCRatioAvsB_Test'", conn).ExecuteNonQuery();
                }

                //Add the Meter column to the ChartLimit table
                if (!CheckColumnStatus(conn, "ChartLimit", "Meter"))
                {
                    //We need to make a series of database changes in this section of the code. Need to update the Database with the new column AND Update all of the child tables that use this table
                    new SQLiteCommand("BEGIN TRANSACTION;", conn).ExecuteNonQuery();
                    // Rebuilds ChartLimit inside a transaction with a Meter column and a
                    // (ChartName, Meter) key. Existing limits become the '(default)' entries,
                    // which later migrations select with Meter = '(default)'.
                    new SQLiteCommand("CREATE TEMPORARY TABLE ChartLimit_backup(ChartName VARCHAR(50),Meter VARCHAR(50), Minimum float, Maximum float, Origin float, PRIMARY KEY(ChartName, Meter));", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO ChartLimit_backup (ChartName,Minimum,Maximum,Origin) SELECT ChartName, Minimum, Maximum, Origin FROM ChartLimit;", conn).ExecuteNonQuery();
                    new SQLiteCommand("UPDATE ChartLimit_backup SET Meter='(default)';", conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE ChartLimit;", conn).ExecuteNonQuery();
                    new SQLiteCommand("CREATE TABLE ChartLimit(ChartName VARCHAR(50),Meter VARCHAR(50), Minimum float, Maximum float, Origin float, PRIMARY KEY(ChartName, Meter));", conn).ExecuteNonQuery();
                    new SQLiteCommand("INSERT INTO ChartLimit SELECT ChartName, Meter, Minimum, Maximum, Origin FROM ChartLimit_backup;", conn).ExecuteNonQuery();
                    new SQLiteCommand("DROP TABLE ChartLimit_backup;", conn).ExecuteNonQuery();
                    new SQLiteCommand("COMMIT;", conn).ExecuteNonQuery();
                }
                //Created the Users table if it doesn't exist
                if (!CheckTableStatus(conn, "Users"))
                {
                    // The Users table and its single ADMIN row are created only when the table is
                    // missing, so an existing user list is never seeded again.
                    new SQLiteCommand("CREATE TABLE IF NOT EXISTS Users(User VARCHAR, Password VARCHAR, Hint VARCHAR, AccessRights VARCHAR, PRIMARY KEY(User));", conn).ExecuteNonQuery();
                    //This is the default password and access rights for the ADMIN user, which will be used for midafen service personelle.
                    new SQLiteCommand("INSERT INTO Users VALUES ('ADMIN','<ADMIN_PASSWORD_HASH>','','ijVvFnODkE1t2zhWBywSggxCEpY77mmVFSKg+vdiYUM=');", conn).ExecuteNonQuery();
                }
                // On every run, the Performance_Test lower limits of all reference sets are set to
                // 0.20 for the alarm and 0.50 for the warning, written as text values.
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET AlarmLow = '0.20' WHERE TestName = 'Performance_Test'", conn).ExecuteNonQuery();
                new SQLiteCommand("UPDATE ReferenceSetLimitFactors SET WarnLow = '0.50' WHERE TestName = 'Performance_Test'", conn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void UpdateReferenceCases()
        {
            try
            {
                // Runs through the entity context after the SQL migrations. A reference set with
                // no AGCLevel_DirectComparison_Test factor gets a copy of its axial comparison
                // factor under the new test name, and the same is done for its TestLimits rows.
                // UpdateDataBase1070000 already inserts these rows with fixed values, so copies
                // are made only where that left gaps. Each added row is saved at once.
                foreach (var rs in MCE.ReferenceSets)
                {
                    long refsetid = rs.ID;
                    if (!rs.ReferenceSetLimitFactors.Any(rslf => rslf.TestName == "AGCLevel_DirectComparison_Test" && rslf.ReferenceSet_ID == refsetid))
                    {
                        // First throws when the set has no axial comparison factor. The catch then
                        // logs the error and the remaining sets are not processed.
                        var rslfaxial = rs.ReferenceSetLimitFactors.First(rslf => rslf.TestName == "AGCLevel_AxialComparison_Test");
                        var rslfdirect = MCE.ReferenceSetLimitFactors.CreateObject();
                        rslfdirect.AlarmHigh = rslfaxial.AlarmHigh;
                        rslfdirect.DefaultValue = rslfaxial.DefaultValue;
                        rslfdirect.AlarmLow = rslfaxial.AlarmLow;
                        rslfdirect.WarnHigh = rslfaxial.WarnHigh;
                        rslfdirect.WarnLow = rslfaxial.WarnLow;
                        rslfdirect.IsCalculated = rslfaxial.IsCalculated;
                        rslfdirect.ReferenceSet = rslfaxial.ReferenceSet;
                        rslfdirect.ReferenceSet_ID = rslfaxial.ReferenceSet_ID;
                        rslfdirect.TestName = "AGCLevel_DirectComparison_Test";
                        MCE.ReferenceSetLimitFactors.AddObject(rslfdirect);
                        MCE.SaveChanges();
                    }
                    // TestLimits rows are matched by the set's TestLimits_ID, so reference sets
                    // that share a limit set get one copy between them.
                    if (!MCE.TestLimits.Any(tl => tl.TestName == "AGCLevel_DirectComparison_Test" && tl.TestLimits_ID == rs.TestLimits_ID))
                    {
                        var testlimit = MCE.TestLimits.First(tl => tl.TestName == "AGCLevel_AxialComparison_Test" && tl.TestLimits_ID == rs.TestLimits_ID);
                        var newdirect = MCE.TestLimits.CreateObject();
                        newdirect.AlarmHigh = testlimit.AlarmHigh;
                        newdirect.AlarmLow = testlimit.AlarmLow;
                        newdirect.Path = testlimit.Path;
                        newdirect.TestLimits_ID = testlimit.TestLimits_ID;
                        newdirect.TestName = "AGCLevel_DirectComparison_Test";
                        newdirect.VOG = testlimit.VOG;
                        newdirect.WarnHigh = testlimit.WarnHigh;
                        newdirect.WarnLow = testlimit.WarnLow;
                        MCE.TestLimits.AddObject(newdirect);
                        MCE.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Updates the Database
        /// </summary>
        private static void UpdateDataBase()
        {
            // The shared database lives in the Configuration folder of the device folder with the
            // empty name. The migrations run in ascending order of the numbers in their names,
            // each with its own catch, so a failing migration is logged and the later ones still
            // run. Several steps depend on earlier ones; for example, the Activity rebuild needs
            // the table created by UpdateDataBase1050000. The connection is closed whatever
            // happens.
            string dbpath = Utils.GetDevicesMeterConfigurationFolder("") + "\\MeasCon.db";
            if (File.Exists(dbpath))
            {
                SQLiteConnection conn = new SQLiteConnection("Data Source=" + dbpath);

                try
                {
                    conn.Open();
                    UpdateDataBase1000001(conn);
                    UpdateDataBase1010001(conn);
                    UpdateDataBase1010011(conn);
                    UpdateDataBase1020000(conn);
                    UpdateDataBase1035000(conn);
                    UpdateDataBase1040000(conn);
                    UpdateDataBase1050000(conn);
                    UpdateDataBase1060000(conn);
                    UpdateDataBase1070000(conn);
                    UpdateDataBase1080000(conn);
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        private static void CleanUpOldFiles()
        {
            // For each device folder with a Configuration subfolder, deletes the listed obsolete
            // files by exact name and then removes any DODL subfolder. Folders whose path does not
            // contain Devices\Global also lose their own database, tag maps, unit file and
            // value-set file, so only the Global folder keeps those here.
            foreach (var temppath in Directory.GetDirectories(Utils.COMMON_APPLICATION_FILES + "\\Devices"))
            {
                if (Directory.Exists(temppath + "\\Configuration"))
                {
                    try
                    {
                        string[] dirs = Directory.GetDirectories(temppath + "\\Configuration");
                        string[] filestoupdate = Directory.GetFiles(temppath + "\\Configuration");
                        var filestodel = new List<string>
                        {
                            "ClearMeasConDB.sql",
                            "CPU3Names.txt",
                            "GraphTemplate_Default.xml",
                            "HealthCareDataCollectionChartLimits.xml",
                            "HealthCareGraphLayout_Default.xml",
                            "HealthCareReportTemplate.xls",
                            "HealthCareReportTemplatev2.xls" ,
                            "HealthCareResultsGraphLayout_Default.xml",
                            "HealthCareTestLimits.xml",
                            "taglist1.xml",
                            "TagNameMap_4.10.xml",
                            "MeasCon.dsn",
                            "SignalGraphTemplate.xml",
                            "TagBase.xml",
                            "TagNameMap.xml",
                            "SharedParameters.xml",
                            "MeterPathConfigurations.xml",
                            "HealthCareReport.rdlc",
                            "ConfigurationReport.rdlc"
                        };
                        if(!temppath.Contains("Devices\\Global"))
                        {
                            filestodel.Add("MeasCon.db");
                            filestodel.Add("TagLabelMap.xml");
                            filestodel.Add("TagSortOrder.csv");
                            filestodel.Add("Unit.xml");
                            filestodel.Add("ValueSets.xml");
                        }
                        foreach (string filepath in filestoupdate)
                        {
                            // The name is taken after the last backslash; for example,
                            // ...\Devices\A\Configuration\Unit.xml gives Unit.xml. The list lookup
                            // is case-sensitive.
                            var curfilename = filepath.Remove(0, filepath.LastIndexOf("\\") + 1);
                            if (filestodel.Contains(curfilename))
                            {
                                Utils.SetFileAttributesNormal(new FileInfo(filepath));
                                File.Delete(filepath);
                            }
                        }
                        // Errors while deleting DODL folders are swallowed without being logged,
                        // unlike errors in the file step.
                        try
                        {
                            var dirstodel = new List<string>
                            {
                                "DODL"
                            };
                            foreach (string dirpath in dirs)
                            {
                                var curdirname = dirpath.Remove(0, dirpath.LastIndexOf("\\") + 1);
                                if (dirstodel.Contains(curdirname))
                                {
                                    Utils.SetAttributesNormal(new DirectoryInfo(dirpath));
                                    Directory.Delete(dirpath, true);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex, "");
                    }
                }
            }
        }

        private static void UpdateDirectoryConfigFiles()
        {
            string datafolder = Utils.COMMON_APPLICATION_FILES;
            string devicefolder = Utils.COMMON_APPLICATION_FILES + "\\Devices";
            // The fresh files come from the common data folder, or from the running executable's
            // folder when the common data folder has no Configuration subfolder.
            if (!Directory.Exists(datafolder + "\\Configuration")) datafolder = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            if (Preferences.RuntimePrefs())
            {
                // For every device folder: its configuration files are overwritten from the
                // source, except the database and preferences, and matching subfolders are
                // refreshed. The shipped reference cases are copied in only when the device
                // already has a Data\ReferenceCases folder.
                foreach (var temppath in Directory.GetDirectories(devicefolder))
                {
                    if (Directory.Exists(temppath + "\\Configuration"))
                    {
                        try
                        {
                            string[] dirs = Directory.GetDirectories(temppath + "\\Configuration");
                            // Loops over the source's files, not the device's, so a device only
                            // receives files that the source provides.
                            UpdateFiles(Directory.GetFiles(datafolder + "\\Configuration"), temppath + "\\Configuration", datafolder + "\\Configuration");
                            UpdateDirectories(dirs, datafolder + "\\Configuration");
                        }
                        catch (Exception ex)
                        {
                            Utils.WriteException(ex, "");
                        }
                    }

                    //folder synchronization above
                    if (Directory.Exists(temppath + "\\Data\\ReferenceCases"))
                    {
                        DirectoryInfo installsourcedir = new DirectoryInfo(datafolder + "\\Data\\ReferenceCases");
                        DirectoryInfo installtargetdir = new DirectoryInfo(temppath + "\\Data\\ReferenceCases");
                        Utils.CopyAll(installsourcedir, installtargetdir, false);
                    }
                }
            }
        }

        private static void UpdateDirectories(IEnumerable<string> directories, string copypath)
        {
            foreach (var dir in directories)
            {
                // Keeps the leading backslash: ...\Configuration\Reports gives \Reports, which is
                // appended directly to the source path. Only device subfolders that also exist in
                // the source are refreshed, and names containing .svn or ending in AFB or
                // AFBEXPORT, in any case, are left alone. CopyAll receives the source folder first
                // and the device folder second.
                var curdirname = dir.Remove(0, dir.LastIndexOf("\\"));
                DirectoryInfo sourcedir = new DirectoryInfo(copypath + curdirname);
                DirectoryInfo dirInfo = new DirectoryInfo(dir);
                if (Directory.Exists(copypath + curdirname) && !curdirname.Contains(".svn") && !curdirname.ToUpper().EndsWith("AFB") && !curdirname.ToUpper().EndsWith("AFBEXPORT"))
                //Added this due to the new folder not existing in the previous version
                {
                    Utils.CopyAll(sourcedir, dirInfo, true);
                }
            }
        }

        private static void UpdateFiles(IEnumerable<string> files, string overwritepath, string copypath)
        {
            //We don't want to copy the db just the files
            foreach (var filepath in files)
            {
                // Keeps the leading backslash, as in UpdateDirectories. With copypath
                // C:\P\Configuration and the file C:\P\Configuration\Tags.xml, curfilename is
                // \Tags.xml and the file is copied over the device's copy. Names containing
                // MeasCon.db or Preferences.xml are never copied. Instead, a source
                // Preferences.xml makes UpdatePreferences edit the device's existing file, which
                // keeps the user's settings.
                var curfilename = filepath.Remove(0, filepath.LastIndexOf("\\"));
                if (!curfilename.Contains("MeasCon.db") && !curfilename.Contains("Preferences.xml"))
                {
                    if (File.Exists(copypath + curfilename))
                        File.Copy(copypath + "\\" + curfilename, overwritepath + "\\" + curfilename, true);
                }
                if (curfilename.Contains("Preferences.xml"))
                {
                    UpdatePreferences(overwritepath + curfilename);
                }
            }
        }

        private static void UpdatePreferences(string preffile)
        {
            // Loads the device's Preferences.xml, fills blank values, forces DownloadMeterFiles to
            // true, and appends any of thirteen missing settings to the Preferences element with
            // default values. It then saves over the same file. A missing file is left alone.
            var xmll = new XmlDocument();
            xmll.XmlResolver = null;
            if (File.Exists(preffile))
            {

                xmll.Load(preffile);
                bool haslanguage = false;
                bool haslangprefix = false;
                bool hasminvelocity = false;
                bool hasparmtree = false;
                bool hasthreed = false;
                bool hasservicescreen = false;
                bool haslivedatalayout = false;
                bool hasbgsignals = false;
                bool hasbgsignalsamount = false;
                bool hasbgsignalstimer = false;
                bool hasautorecon = false;
                bool hasenginelog = false;
                bool hassharedparams = false;
                // Looks at the children of each top-level node; the flags are not reset between
                // top-level nodes. Missing elements are added only under a top-level node named
                // Preferences. For example, a Preferences element without AutoReconnect gains
                // <AutoReconnect>false</AutoReconnect> at its end.
                foreach (XmlNode node in xmll.ChildNodes)
                {
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        switch (child.Name)
                        {
                            // A support address that is blank, equal to one of two fixed older
                            // values, or containing a particular mailbox prefix in any case is
                            // replaced by one fixed value; any other address is kept.
                            case "MidafenSupportEmailAddress":
                                if (child.InnerText.Trim() == "customersupport@legacy-vendor.example" || child.InnerText.Trim() == "" || child.InnerText.Trim() == "aftersales@legacy-vendor.example" || child.InnerText.Trim().ToUpper().Contains("AFTERSALES@"))
                                {
                                    child.InnerText = "aftersales@current-vendor.example";
                                }
                                break;
                            // Blank values for default temperature, data-point count, default
                            // pressure and pressure type get fixed defaults; values that are not
                            // blank are kept.
                            case "DefaultTempValue":
                                if (child.InnerText.Trim() == "")
                                {
                                    child.InnerText = "15.55556";
                                }
                                break;
                            case "NumberOfDataPoints":
                                if (child.InnerText.Trim() == "")
                                {
                                    child.InnerText = "120";
                                }
                                break;
                            case "DefaultPressValue":
                                if (child.InnerText.Trim() == "")
                                {
                                    child.InnerText = "1.01315";
                                }
                                break;
                            case "PressureType":
                                if (child.InnerText.Trim() == "")
                                {
                                    child.InnerText = "ABSOLUTE";
                                }
                                break;
                            case "Language":
                                haslanguage = true;
                                break;
                            case "LanguagePrefix":
                                haslangprefix = true;
                                break;
                            case "MinimumVelocity":
                                hasminvelocity = true;
                                break;
                            case "ParameterTree":
                                hasparmtree = true;
                                break;
                            case "DownloadMeterFiles":
                                child.InnerText = "true"; //override downloadmeterfiles to always be true
                                break;
                            case "ThreeDChart":
                                hasthreed = true;
                                break;
                            case "ServiceScreenUpdates":
                                hasservicescreen = true;
                                break;
                            case "HealthScreenUpdates":
                                haslivedatalayout = true;
                                break;
                            case "BackgroundSignals":
                                hasbgsignals = true;
                                break;
                            case "BackgroundSignalsAmount":
                                hasbgsignalsamount = true;
                                break;
                            case "BackgroundSignalsTimer":
                                hasbgsignalstimer = true;
                                break;
                            case "AutoReconnect":
                                hasautorecon = true;
                                break;
                            case "EngineLogging":
                                hasenginelog = true;
                                break;
                            case "CanEditSharedParameters":
                                hassharedparams = true;
                                break;
                        }
                    }
                    if (node.Name == "Preferences")
                    {
                        if (!haslanguage)
                        {
                            var nodelang = xmll.CreateElement("Language");
                            nodelang.InnerText = "English";
                            node.AppendChild(nodelang);
                        }
                        if (!haslangprefix)
                        {
                            var nodelangpre = xmll.CreateElement("LanguagePrefix");
                            nodelangpre.InnerText = "";
                            node.AppendChild(nodelangpre);
                        }
                        if (!hasminvelocity)
                        {
                            var nodemv = xmll.CreateElement("MinimumVelocity");
                            nodemv.InnerText = "1";
                            node.AppendChild(nodemv);
                        }
                        if (!hasparmtree)
                        {
                            var nodeparmtree = xmll.CreateElement("ParameterTree");
                            nodeparmtree.InnerText = "false";
                            node.AppendChild(nodeparmtree);
                        }
                        if (!hasthreed)
                        {
                            var node3d = xmll.CreateElement("ThreeDChart");
                            node3d.InnerText = "true";
                            node.AppendChild(node3d);
                        }
                        if (!hasservicescreen)
                        {
                            var nodess = xmll.CreateElement("ServiceScreenUpdates");
                            nodess.InnerText = "1";
                            node.AppendChild(nodess);
                        }
                        if (!haslivedatalayout)
                        {
                            var nodelds = xmll.CreateElement("HealthScreenUpdates");
                            nodelds.InnerText = "1";
                            node.AppendChild(nodelds);
                        }
                        if (!hasbgsignals)
                        {
                            var nodebgs = xmll.CreateElement("BackgroundSignals");
                            nodebgs.InnerText = "false";
                            node.AppendChild(nodebgs);
                        }
                        if (!hasbgsignalsamount)
                        {
                            var nodebgsamt = xmll.CreateElement("BackgroundSignalsAmount");
                            nodebgsamt.InnerText = "1";
                            node.AppendChild(nodebgsamt);
                        }
                        if (!hasbgsignalstimer)
                        {
                            var nodebdstimer = xmll.CreateElement("BackgroundSignalsTimer");
                            nodebdstimer.InnerText = "60";
                            node.AppendChild(nodebdstimer);
                        }
                        if (!hasautorecon)
                        {
                            var nodeautorecon = xmll.CreateElement("AutoReconnect");
                            nodeautorecon.InnerText = "false";
                            node.AppendChild(nodeautorecon);
                        }
                        if (!hasenginelog)
                        {
                            var nodeenginelog = xmll.CreateElement("EngineLogging");
                            nodeenginelog.InnerText = "false";
                            node.AppendChild(nodeenginelog);
                        }
                        if (!hassharedparams)
                        {
                            var nodeshared = xmll.CreateElement("CanEditSharedParameters");
                            nodeshared.InnerText = "false";
                            node.AppendChild(nodeshared);
                        }
                    }
                }
                xmll.Save(preffile);
            }
        }

        /// <summary>
        /// Creates the data directories within Program Data
        /// </summary>
        public void CreateInitalDirectorys()
        {
            try
            {
                string sourcemeterpath;
                //First we want to copy the Configuration Files from the local ADC install. This directory is outside of the normal program files directory
                if (Preferences.RuntimePrefs())
                {
                    sourcemeterpath = Utils.COMMON_APPLICATION_FILES;
                    //Without an installation the Configuration folder ships in the program's folder
                    if (!Directory.Exists(sourcemeterpath + "\\Configuration")) sourcemeterpath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                }
                else
                {
                    // Without runtime preferences, an upward search starts from the program's
                    // folder. Each folder from there up to, but not including, the drive root is
                    // checked for a direct child named Configuration, and the first match becomes
                    // the source. For example, an executable in C:\src\App\bin\Debug next to
                    // C:\src\App\Configuration gives C:\src\App. If nothing matches, the
                    // executable's own folder stays the source.
                    sourcemeterpath = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

                    if (sourcemeterpath != null)
                    {
                        bool configfound = false;
                        for (var dirInfo = new DirectoryInfo(sourcemeterpath); !configfound && dirInfo.Parent != null; dirInfo = dirInfo.Parent)
                        {
                            foreach (var directory in dirInfo.EnumerateDirectories())
                            {
                                if (directory.Name == "Configuration" && directory.Parent != null)
                                {
                                    sourcemeterpath = directory.Parent.FullName;
                                    configfound = true;
                                    break;
                                }
                            }
                        }
                    }
                }


                //Now we() want to copy that to the local appdata directory for Sonic.
                string localmeterpath = Utils.GetDevicesMeterFolder("");
                string localappdatapath = Utils.GetDevicesMeterFolder("Local");
                string defaultappdatapath = Utils.GetDevicesMeterFolder("Default");

                // The shared device folder, the one with the empty name, receives the
                // Configuration and Data folders from the source.
                Utils.CopyAll(new DirectoryInfo(sourcemeterpath + "\\Configuration"), new DirectoryInfo(localmeterpath + "\\Configuration"), false);
                Utils.CopyAll(new DirectoryInfo(sourcemeterpath + "\\Data"), new DirectoryInfo(localmeterpath + "\\Data"), false);


                // Only without runtime preferences are the Simulator folder and its AFB subfolder
                // copied into Configuration\Simulator.
                if (!Preferences.RuntimePrefs())
                {
                    Utils.CopyAll(new DirectoryInfo(sourcemeterpath + "\\Simulator"), new DirectoryInfo(localmeterpath + "\\Configuration\\Simulator"), false);
                    Utils.CopyAll(new DirectoryInfo(sourcemeterpath + "\\Simulator\\AFB"), new DirectoryInfo(localmeterpath + "\\Configuration\\Simulator\\AFB"), false);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and startup continues; the update steps that follow work
                // on whatever was copied.
                Utils.WriteException(ex, "");
            }
        }

        #endregion
    }
}
