/*
 * Builds a zipped customer service package for one meter through a chain of callbacks.
 * BuildPackage clears the collected file lists and opens a healthcare window for instance 1. Each
 * finished report opens the next instance until the MeasAppl count is reached. ReportReady then
 * writes parameter, log, configuration-report and reference-case files and starts signal capture.
 * When the signal countdown reaches zero, or capture fails, PackageFiles zips every collected path
 * that exists, offers to email it, and reports the outcome through PackageReady or PackageError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.IO;
using C1.C1Zip;
using PrireRia;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Windows.Main.Graphing;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare;
using PrireRia.Utils;
using PrireRia.Meters;
using Midafen.Languages;
using Microsoft.Win32;
using WPF.PL.WPFMain.CustomControls;
using System.Configuration;
using WPF.PL.WPFMain.Windows.Main.MeterConfig;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.Reports;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag
{
    public class CustomerServicePackageManager
    {
        #region  events
        /// <summary>
        /// Raised from EmailCSP, after the user has answered the send prompt, with the path of the
        /// zip just written.
        /// </summary>
        public delegate void PackageReadyHandler(object sender, string path);
        public event PackageReadyHandler PackageReady;
        /// <summary>
        /// Raised from the catch block of PackageFiles with the exception message, after a partly
        /// written zip has been closed.
        /// </summary>
        public delegate void PackageErrorHandler(object sender, String message);
        public event PackageErrorHandler PackageError;
        #endregion

        #region properties
        /// <summary>
        /// Zip packages in the CS folder. It is filled from the existing *.zip files at
        /// construction and gains an entry for each new package, and being observable lets bound
        /// views see the additions.
        /// </summary>
        public ObservableCollection<CSFile> CSFiles { get; private set; }
        public SonicMeter Meter { get; set; }

        /// <summary>
        /// Paths gathered during one BuildPackage run. BuildPackage replaces this list and the
        /// other per-run lists with new empty ones at the start of each run.
        /// </summary>
        private List<String> HealthCareReports { get; set; } = new List<String>();
        private List<String> HealthCareSampleData { get; set; } = new List<String>();
        private List<String> HealthCareSampleDataConfig { get; set; } = new List<String>();
        private List<String> ConfigurationReports { get; set; } = new List<String>();
        #endregion
        #region general
        private LanguageManagerEx languagemanager;
        #endregion
        /// <summary>
        /// Reference case paths, one for each instance that has a matching submeter; each is
        /// recorded before its export runs.
        /// </summary>
        private List<string> mRefCasePath;
        /// <summary>
        /// Signal file paths reported during capture, zipped under Signal Files.
        /// </summary>
        public List<string> MPCFiles;
        /// <summary>
        /// Cleared by GetSignals and set by the capture-failure handler.
        /// </summary>
        private bool mCanceledDownload;
        /// <summary>
        /// Countdown of signals still expected. It is loaded from the
        /// NumCustomerServicePackageSignals app setting and decremented per created file, and
        /// packaging starts when it reaches exactly zero.
        /// </summary>
        private int mNumSigsToCaputre;
        /// <summary>
        /// 1-based instance whose healthcare report is being generated; BuildPackage resets it to
        /// -1 and RunHealthcare sets it.
        /// </summary>
        int currenthealthcareinstance = -1;
        /// <summary>
        /// Owner window from BuildPackage, handed to RequestSignals.
        /// </summary>
        Window mainwindow;
        /// <summary>
        /// Set by PackageFiles and read afterwards by EmailCSP and RaisePackageReady, so those only
        /// see a valid path once PackageFiles has run.
        /// </summary>
        private string mPackagePath;
        /// <summary>
        /// Holds two paths per logging session: the CSV export and the session's own output file.
        /// </summary>
        private List<string> logfilelocations = new List<string>();
        private string ParFileLocation;
        /// <summary>
        /// Healthcare window for the current instance; its ReportReady event drives the report
        /// loop.
        /// </summary>
        private tabHealthCare healthcare;
        #region constructors
        /// <summary>
        /// The language manager comes from the LangNew application resource through an as-cast, so
        /// it is null if that resource is absent or of another type. InitCSFiles reads
        /// Meter.Preferences, so a null meter throws here.
        /// </summary>
        public CustomerServicePackageManager(SonicMeter meter)
        {
            languagemanager = System.Windows.Application.Current.Resources["LangNew"] as LanguageManagerEx;
            this.Meter = meter;
            logfilelocations = new List<string>();
            ParFileLocation = string.Empty;
            InitCSFiles();
        }
        #endregion

        #region public members
        /// <summary>
        /// Starts a package run and returns once the first healthcare window is shown; everything
        /// after that proceeds through event handlers. All per-run state is reset first, so each
        /// run starts from empty lists.
        /// </summary>
        public void BuildPackage(Window owner)
        {
            try
            {
                // Records the start of the run in the activity log; PackageFiles records the
                // finish.
                DataBaseUtils.WriteToActivity(Meter.MCE,string.Empty,"Running CS Pack",Meter.Name);
                mainwindow = owner;
                currenthealthcareinstance = -1;
                HealthCareReports = new List<String>();
                HealthCareSampleData = new List<String>();
                HealthCareSampleDataConfig = new List<String>();
                ConfigurationReports = new List<String>();
                mRefCasePath = new List<string>();
                MPCFiles = new List<string>();
                logfilelocations = new List<string>();
                ParFileLocation = string.Empty;
                // Instances are 1-based, matching SubMeters[instance - 1] and the MeasAppl count
                // used as the last instance.
                RunHealthcare(1);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
        #endregion

        #region member logic
        /// <summary>
        /// Creates a fresh window for each instance and subscribes HealthcareReport_Ready before
        /// Show. If anything here throws, the remaining instances are skipped and ReportReady goes
        /// on with the other package contents.
        /// </summary>
        private void RunHealthcare(int instance)
        {
            try
            {
                healthcare = new tabHealthCare();
                currenthealthcareinstance = instance;
                healthcare.Init(Meter, instance, true);
                healthcare.ReportReady += HealthcareReport_Ready;
                healthcare.Show();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                ReportReady();
            }
        }

        /// <summary>
        /// Writes a PDF configuration report for a 1-based instance. The path is recorded before
        /// the report is built, so a failed build still leaves its path in ConfigurationReports;
        /// AddFilesToZip later skips files that do not exist.
        /// </summary>
        public void ExportConfigurationReport(int instance)
        {
            try
            {
                String foldername = Utils.GetConfigurationReportsFolder(Meter);
                Utils.EnsureDirectoryExists(foldername);
                Utils.EnsureLastChar(ref foldername, '\\');
                string time = Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info));
                // Index guard: instance 1 needs Count >= 1 and instance 3 needs Count >= 3. An
                // instance beyond the submeters produces no report and no path.
                if (Meter.SubMeters.Count > instance - 1)
                {
                    String filetype = Meter.SubMeters[instance - 1].PathConfigurations.MeterTypeName;
                    // Example: meter M1, type name X and time stamp T give
                    // M1_Configuration_X_T.pdf.
                    String filename = Meter.Name + "_Configuration_" + filetype + "_" + time + ".pdf";
                    String fullfilename = foldername + filename;
                    ConfigurationReports.Add(fullfilename);
                    MeterConfig.ReportManager.BuildConfigurationReport(fullfilename, Meter.ParmTreeManager, Meter, instance);
                }
            }
            catch (Exception exception)
            {
                Utils.WriteException(exception);
            }
        }

        /// <summary>
        /// Exports the active reference case for a 1-based instance to an .rcs file in the
        /// reference case folder. It uses the same submeter guard and the same record-then-write
        /// order as ExportConfigurationReport.
        /// </summary>
        private void GetRefCase(int instance)
        {
            try
            {
                String folder = Meter.Preferences.RefCaseFolder;
                Utils.EnsureDirectoryExists(folder);
                Utils.EnsureLastChar(ref folder, '\\');
                string time = Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info));
                if (Meter.SubMeters.Count > instance - 1)
                {
                    String filetype = Meter.SubMeters[instance - 1].PathConfigurations.MeterTypeName;
                    String filename = Meter.Name + "_" + filetype + "_" + time + ".rcs";
                    String fullfilename = folder + filename;
                    mRefCasePath.Add(fullfilename);
                    Meter.ReferenceCaseManager.ExportReferenceCase(Meter.ReferenceCaseManager.GetActiveReferenceCase(Meter.Name, instance), fullfilename);
                }
            }
            catch (Exception exception)
            {
                Utils.WriteException(exception);
            }
        }

        /// <summary>
        /// Exports each default logging session as comma-separated CSV into the log folder. All
        /// files from one call share one time stamp, so only the submeter type name tells them
        /// apart. A throw stops the remaining sessions but keeps the paths already recorded.
        /// </summary>
        private void CreateLogFiles()
        {
            try
            {
                DirectoryInfo dirinfo = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\AFB");
                string time = Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info));
                foreach (DataLoggingSession session in Meter.DefaultLogs.Values)
                {
                    String filetype = MeterPathTypeConfigurations.GetMeterTypeName(session.SubMeter.MeterType);
                    string filename = Meter.Preferences.LogFolder + "\\" + Meter.Name + "_" + filetype + "_" + time + ".csv";
                    // Recorded before the export runs; paths that never get written are skipped
                    // when zipping.
                    logfilelocations.Add(filename);
                    logfilelocations.Add(session.OutputFile);
                    session.ExportData_CSV(filename, ',',true);
                }
            }
            catch (Exception exception)
            {
                Utils.WriteException(exception);
            }
        }
        /// <summary>
        /// Exports a parameter file per submeter into the parameters folder. ParFileLocation is
        /// overwritten on each iteration, so after the loop it holds the file name for the last
        /// submeter, and that is the one PackageFiles adds.
        /// </summary>
        private void CreateParFile()
        {
            try
            {
                // The AFB folder under the meter's configuration folder is passed to
                // ExportParameterFile on every iteration.
                DirectoryInfo dirinfo = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\AFB");
                string time = Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info));
                foreach (SubMeter submeter in Meter.SubMeters)
                {
                    String filetype = MeterPathTypeConfigurations.GetMeterTypeName(submeter.MeterType);
                    string filename = Meter.Preferences.ParametersFolder + "\\" + Meter.Name + "_" + filetype + "_" + time + ".par";
                    ParFileLocation = filename;
                    Meter.ParmTreeManager.ExportParameterFile(filename, dirinfo, false);
                }
            }
            catch (Exception exception)
            {
                Utils.WriteException(exception);
            }
        }
        /// <summary>
        /// Removing both handlers before adding them leaves exactly one subscription of each, even
        /// if GetSignals runs again while an earlier subscription is still attached. Results arrive
        /// through the two handlers. If the request throws, packaging goes ahead at once without
        /// signal files.
        /// </summary>
        public void GetSignals()
        {
            try
            {
                mCanceledDownload = false;
                Meter.MPCFileManager.MPCFileCreated -= new SignalDataMgr.MPCFileCreatedDelegate(SignalDataManager_MPCFileCreated);
                Meter.MPCFileManager.MPCFileCreateFailed -= new SignalDataMgr.MPCFileCreateFailedDelegate(SignalDataManager_MPCFileCreateFailed);
                Meter.MPCFileManager.MPCFileCreated += new SignalDataMgr.MPCFileCreatedDelegate(SignalDataManager_MPCFileCreated);
                Meter.MPCFileManager.MPCFileCreateFailed += new SignalDataMgr.MPCFileCreateFailedDelegate(SignalDataManager_MPCFileCreateFailed);
                Meter.MPCFileManager.RequestSignals(true, mNumSigsToCaputre, mainwindow, true, false);

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                PackageFiles();
            }
        }

        /// <summary>
        /// Lists existing packages: every *.zip directly inside CSFilepath, because a patterned
        /// GetFiles searches only the top folder. If the preferences or the folder are missing, the
        /// collection stays empty.
        /// </summary>
        private void InitCSFiles()
        {
            CSFiles = new ObservableCollection<CSFile>();
            if (Meter.Preferences != null && Directory.Exists(Meter.Preferences.CSFilepath))
            {
                string[] allfiles = Directory.GetFiles(Meter.Preferences.CSFilepath, "*.zip");
                foreach (string str in allfiles)
                {
                    CSFiles.Add(new CSFile(str));
                }
            }
        }
        #region Zip Logic
        /// <summary>
        /// Adds each listed path that exists at call time; a null list, a null zip and missing
        /// files are skipped without error. With a folder, the entry is named folder/filename,
        /// which flattens any source directory structure.
        /// </summary>
        private void AddFilesToZip(C1ZipFile zipfile, List<string> files, string folder = "")
        {
            if (files != null && zipfile != null)
            {
                foreach (string att in files)
                {
                    if (File.Exists(att))
                    {
                        if (String.IsNullOrEmpty(folder))
                        {
                            zipfile.Entries.Add(att);
                        }
                        else
                        {
                            FileInfo info = new FileInfo(att);
                            zipfile.Entries.Add(att, folder + "/" + info.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes {meter}_{time}.zip into CSFilepath and groups the collected paths into folders
        /// inside it. The three healthcare lists share Healthcare Reports, and up to five debug
        /// logs go under Debug. After closing, the package is listed in CSFiles and EmailCSP runs
        /// on the UI thread. It is reached from the success handler through the dispatcher and
        /// directly from GetSignals' catch and the failure handler.
        /// </summary>
        private void PackageFiles()
        {
            C1ZipFile zip = null;
            try
            {
                mPackagePath = Meter.Preferences.CSFilepath + String.Format(@"\{0}_{1}.zip", Meter.Name, Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)));
                FileInfo fi = new FileInfo(mPackagePath);
                DirectoryInfo di = fi.Directory;
                if (!Directory.Exists(di.FullName))
                {
                    Directory.CreateDirectory(di.FullName);
                }
                zip = new C1ZipFile();
                zip.Create(mPackagePath);
                AddFilesToZip(zip, HealthCareReports, "Healthcare Reports");
                AddFilesToZip(zip, HealthCareSampleData, "Healthcare Reports");
                AddFilesToZip(zip, HealthCareSampleDataConfig, "Healthcare Reports");
                AddFilesToZip(zip, ConfigurationReports, "Configuration Reports");
                // ParFileLocation is empty when there are no submeters or when CreateParFile threw
                // before its first assignment.
                if (!String.IsNullOrEmpty(ParFileLocation) && File.Exists(ParFileLocation))
                {
                    AddFilesToZip(zip, new List<string>() { ParFileLocation }, "Parameter Files");
                }
                AddFilesToZip(zip, logfilelocations, "Log Files");
                AddFilesToZip(zip, mRefCasePath, "Reference Cases");
                AddFilesToZip(zip, MPCFiles, "Signal Files");
                GetDebugFiles(zip);
                zip.Close();
                CSFiles.Add(new CSFile(mPackagePath));
                DataBaseUtils.WriteToActivity(Meter.MCE,string.Empty,"Finished CS Pack",Meter.Name);
                // Dispatcher.Invoke waits for EmailCSP, which raises PackageReady, so PackageReady
                // fires before PackageFiles returns.
                Application.Current.Dispatcher.Invoke(new Action(EmailCSP), new object[] { });
            }
            catch (Exception exception)
            {
                Utils.WriteException(exception);
                // zip is still null if the failure came earlier, for example while building the
                // path. A failure while closing is only logged, so PackageError is still raised.
                if (zip != null)
                {
                    try
                    {
                        zip.Close();
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex);
                    }
                }
                RaisePackageError(exception.Message);
            }
        }

        /// <summary>
        /// On Yes, tries to email the package to the support address. On No, or on any failed
        /// attempt, it calls OpenWindowsFolder with the package path instead. It then raises
        /// PackageReady whichever branch was taken.
        /// </summary>
        private void EmailCSP()
        {
            if (MessageBoxResult.Yes == WPF.PL.WPFMain.CustomControls.MidafenMessageBox.ShowDialog(languagemanager.GetText("sendcspack"), languagemanager.GetText("cspackcomplete"), MessageBoxButton.YesNo))
            {
                try
                {
                    // Registry.GetValue returns "none" when the default value of this key is
                    // missing and null when the key itself is missing; either means no mail client
                    // is registered.
                    Object path = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail", String.Empty, "none");
                    if (path != null && (String)path != String.Empty && (String)path != "none")
                    {
                        // A nonzero return from SendEMail counts as failure, and the user is sent
                        // to the package location instead.
                        if (Utils.SendEMail(new string[] { Meter.Preferences.MidafenSupportEmailAddress }, new string[0], new string[0], String.Format(languagemanager.GetText("CustomerServicePackageformeter"), Meter.Name), string.Empty, new string[1] { mPackagePath }) != 0)
                        {
                            MidafenMessageBox.ShowDialog(languagemanager.FormatText("CSEmailCantLocateError", Meter.Preferences.MidafenSupportEmailAddress), languagemanager.GetText("CantLocateEMail"), MessageBoxButton.OK);
                            Utils.OpenWindowsFolder(mPackagePath);
                        }
                    }
                    else
                    {
                        MidafenMessageBox.ShowDialog(languagemanager.FormatText("CSEmailCantLocateError", Meter.Preferences.MidafenSupportEmailAddress), languagemanager.GetText("CantLocateEMail"), MessageBoxButton.OK);
                        Utils.OpenWindowsFolder(mPackagePath);
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex);
                    MidafenMessageBox.ShowDialog(languagemanager.FormatText("CSPackError", Meter.Preferences.MidafenSupportEmailAddress), languagemanager.GetText("ErrorSendingCustomerServicePackage"), MessageBoxButton.OK);
                    Utils.OpenWindowsFolder(mPackagePath);
                }
            }
            else
            {
                //Show the folder
                Utils.OpenWindowsFolder(mPackagePath);
            }
            RaisePackageReady();
        }

        /// <summary>
        /// Adds the five most recently created files from the folder holding the current log file.
        /// Files are sorted oldest first and then reversed, so the loop sees the newest first and
        /// the countdown stops it after five: eight files yield the newest five, three files yield
        /// all three. Errors are logged and do not stop packaging.
        /// </summary>
        private static void GetDebugFiles(C1ZipFile zip)
        {
            try
            {
                var logpath = Utils.GetCurrentLogFilePath();
                FileInfo logfile = new FileInfo(Utils.GetCurrentLogFilePath());
                List<FileInfo> files = logfile.Directory.GetFiles().OrderBy(f => f.CreationTime).Reverse().ToList();
                if (files != null && files.Count > 0)
                {
                    int count = 5;
                    foreach (FileInfo info in files)
                    {
                        zip.Entries.Add(info.FullName, "Debug/" + info.Name);
                        count--;
                        if (count <= 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
        #endregion
        #region event raisers
        private void RaisePackageError(string message)
        {
            if (PackageError != null)
            {
                PackageError(this, message);
            }
        }

        private void RaisePackageReady()
        {
            if (PackageReady != null)
            {
                PackageReady(this, mPackagePath);
            }
        }
        #endregion
        #region event handlers
        /// <summary>
        /// Runs once after the last healthcare report, or early if the report loop fails, and
        /// gathers the remaining contents. The order is par file, logs, then configuration reports
        /// and reference cases for instances 1 to the MeasAppl count, then signal capture on the UI
        /// thread. A throw anywhere here still leads to GetSignals, so a package is built from
        /// whatever was collected.
        /// </summary>
        public void ReportReady()
        {
            try
            {
                // The window for the last instance is still open here; earlier ones were closed by
                // HealthcareReport_Ready.
                if (healthcare != null)
                {
                    healthcare.Close();
                }
                int instances = Meter.ParmTreeManager.AFBCountByName("MeasAppl");
                CreateParFile();
                CreateLogFiles();
                for (int i = 1; i <= instances; i++)
                {
                    ExportConfigurationReport(i);
                }
                for (int i = 1; i <= instances; i++)
                {
                    GetRefCase(i);
                }
                // If the setting is missing or not an integer, int.Parse throws and the catch
                // below still calls GetSignals, with mNumSigsToCaputre unchanged.
                mNumSigsToCaputre = int.Parse(ConfigurationManager.AppSettings["NumCustomerServicePackageSignals"]);
                Application.Current.Dispatcher.Invoke(new Action(GetSignals), new object[] { });
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                Application.Current.Dispatcher.Invoke(new Action(GetSignals), new object[] { });
            }
        }

        /// <summary>
        /// Stops listening for signal events and packages whatever signal files arrived before the
        /// failure. PackageFiles is called directly on the raising thread, whereas the success path
        /// goes through Dispatcher.Invoke.
        /// </summary>
        public void SignalDataManager_MPCFileCreateFailed(object sender, string message)
        {
            try
            {
                //remove event listener
                Meter.MPCFileManager.MPCFileCreated -= new SignalDataMgr.MPCFileCreatedDelegate(SignalDataManager_MPCFileCreated);
                Meter.MPCFileManager.MPCFileCreateFailed -= new SignalDataMgr.MPCFileCreateFailedDelegate(SignalDataManager_MPCFileCreateFailed);
                if (!mCanceledDownload)
                {
                    mCanceledDownload = true;
                }
                Utils.WriteDebug("Error getting Signals in CSP: " + message);
                PackageFiles();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Collects each signal file and counts down mNumSigsToCaputre. With a setting of 3, the
        /// third call reaches 0, removes both handlers, closes an open acquisition window and
        /// packages on the UI thread.
        /// </summary>
        public void SignalDataManager_MPCFileCreated(object sender, string filePath, bool addfile)
        {
            try
            {
                if (MPCFiles == null)
                {
                    MPCFiles = new List<string>();
                }
                MPCFiles.Add(filePath);
                mNumSigsToCaputre--;
                if (mNumSigsToCaputre == 0)
                {
                    Meter.MPCFileManager.MPCFileCreated -= new SignalDataMgr.MPCFileCreatedDelegate(SignalDataManager_MPCFileCreated);
                    Meter.MPCFileManager.MPCFileCreateFailed -= new SignalDataMgr.MPCFileCreateFailedDelegate(SignalDataManager_MPCFileCreateFailed);

                    // A non-null mSigAcqProgress is taken to mean an acquisition window is open;
                    // each link before it is checked for null first.
                    if (Meter != null && Meter.MPCFileManager != null && Meter.MPCFileManager.SignalDataMgr != null && Meter.MPCFileManager.SignalDataMgr.mSigAcqProgress != null)
                    {
                        Meter.MPCFileManager.SignalDataMgr.KillSigAcqWindow();
                    }

                    Application.Current.Dispatcher.Invoke(new Action(PackageFiles), new object[] { });
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                // zip the remaining data
                PackageFiles();
            }
        }

        /// <summary>
        /// Stores one instance's report plus two sample-data paths derived from it with the boolean
        /// false and true, then opens the next instance or finishes. With two MeasAppl instances,
        /// instance 1 reports and 1 &lt; 2, so window 1 closes and instance 2 runs; instance 2
        /// reports and 2 &gt;= 2, so ReportReady follows. Unsubscribing first keeps a repeated
        /// event from this window from being handled again.
        /// </summary>
        public void HealthcareReport_Ready(object sender, String reportPath)
        {
            try
            {
                healthcare.ReportReady -= HealthcareReport_Ready;
                HealthCareReports.Add(reportPath);
                HealthCareSampleData.Add(reportPath.ConvertHealthCarePathToSampleDataPath("csv", false));
                HealthCareSampleDataConfig.Add(reportPath.ConvertHealthCarePathToSampleDataPath("csv",true));
                int instances = Meter.ParmTreeManager.AFBCountByName("MeasAppl");
                if (currenthealthcareinstance >= instances)
                {
                    // there are no more reports to generate
                    ReportReady();
                }
                else
                {
                    healthcare.Close();
                    currenthealthcareinstance++;
                    RunHealthcare(currenthealthcareinstance);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                // something wrong with report? skip and move on and see if we can get more reports
                ReportReady();
            }
        }
        #endregion
        #endregion
    }
}

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
    #region AGA10
    /// <summary>
    /// Property bag of pressure, temperature and unit values with a gas composition. Only GasComp
    /// is initialized; the doubles default to 0 and the strings to null.
    /// </summary>
    public class AGA10Data
    {
        public AGA10Data()
        {
            this.GasComp = new EvdeNia.ColGasComposition();
        }

        /// <summary>
        /// Passes the language manager through to the gas composition; the parameterless
        /// constructor builds it without one.
        /// </summary>
        public AGA10Data(Midafen.Languages.LanguageManager languageManager)
        {
            this.GasComp = new EvdeNia.ColGasComposition(languageManager);
        }

        public double AtmosphericPressure { get; set; }
        public double BasePressure { get; set; }
        public double BaseTemperature { get; set; }
        public EvdeNia.ColGasComposition GasComp { get; set; }
        public double Pressure { get; set; }
        public string PressureType { get; set; }
        public double Temperature { get; set; }
        public string Units { get; set; }
    }
    #endregion
}
