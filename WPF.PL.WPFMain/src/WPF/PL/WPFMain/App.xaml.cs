/*
 * Starts the desktop application and keeps it to one running copy. Application_Startup ends a
 * second copy at once; otherwise it may start a splash form on its own STA thread and then calls
 * SC_FormClosing directly. SC_FormClosing picks the display language, from saved preferences or
 * English, and fixes the thread culture to en-US. It then calls RunSonic, which opens FrmMain as
 * the main window and passes it the languagecode gathered earlier. MoveOldFilesToNewDirectory
 * moves older databases, preferences, logs and per-device folders into the device configuration
 * folder, reporting progress through the moveoldfiles worker.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.IO;
using PrireRia.Utils;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WPF.PL.WPFMain.Windows;
using WPF.PL.WPFMain.Windows.Main;

namespace WPF.PL.WPFMain
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Assigned on the splash thread in StartSplashScreen. RunSonic sets it back to null on the
        /// startup thread, which drops the reference but does not close the form.
        /// </summary>
        public Windows.SplashScreen SplashScreen { get; private set; }

        /// <summary>
        /// RunSonic closes this indicator, when it is set, once the main window has been shown.
        /// </summary>
        public Windows.Main.WorkingIndicator working = null;
        /// <summary>
        /// Filled in SC_FormClosing from the language text "LanguageCode" and handed to
        /// FrmMain.LanguageCode in RunSonic, so SC_FormClosing must run before RunSonic.
        /// </summary>
        public string languagecode;
        /// <summary>
        /// MoveOldFilesToNewDirectory calls ReportProgress on this worker. It must be assigned with
        /// progress reporting enabled; otherwise the first report throws, and the catch there ends
        /// the move early.
        /// </summary>
        public System.ComponentModel.BackgroundWorker moveoldfiles;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The second copy quits without creating a window. The first copy keeps running
            // untouched.
            if (ProgramIsRunning())
            {
                Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                Current.Shutdown();
            }
            else
            {
                if (Preferences.RuntimePrefs())
                {
                    // The Windows Forms splash runs its own message loop on a separate STA thread,
                    // so it keeps painting while this thread loads the language and builds the
                    // main window.
                    Thread t = new Thread(StartSplashScreen);
                    t.SetApartmentState(System.Threading.ApartmentState.STA);
                    t.Name = "SplashScreen";
                    t.Start();
                }
                // Called directly, with null event arguments; the method reads neither argument.
                // No window exists yet at this point, so its body runs.
                SC_FormClosing(this, null);
            }
        }

        /// <summary>
        /// The count includes the current process, hence "&gt; 1". For example, one copy already
        /// open plus this one gives 2, so the method returns true. The match is by executable file
        /// name only, so any other process with the same name also counts.
        /// </summary>
        private static bool ProgramIsRunning()
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count() > 1;
        }

        private void StartSplashScreen()
        {
            SplashScreen = new Windows.SplashScreen { DisplayTime = 5000 };
            // A click closes the splash only while the left Alt key is held down. Otherwise it
            // stays open.
            SplashScreen.Click += (s, o) =>
            {
                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftAlt))
                {
                    SplashScreen.Close();
                }
            };
            SplashScreen.InitializeForm();
            // Application.Run blocks this splash thread until the form closes; the thread then
            // ends.
            System.Windows.Forms.Application.Run(SplashScreen);
        }

        /// <summary>
        /// Writes the language manager's source paths, language, identification, XPath and related
        /// values to the debug log. Any exception thrown while reading them is logged, not
        /// rethrown.
        /// </summary>
        private void OutputLanguage(Midafen.Languages.LanguageManager lang)
        {
            try
            {
                // Source, Document and Data are each checked for null before use, because their
                // members are dereferenced.
                if (lang.Source != null)
                {
                    Utils.WriteDebug("Source (Local): " + lang.Source.LocalPath);
                    Utils.WriteDebug("Source (Absolute): " + lang.Source.AbsolutePath);
                    Utils.WriteDebug("Source (AbsoluteUri): " + lang.Source.AbsoluteUri);
                    Utils.WriteDebug("Source (IsAbsoluteUri): " + (lang.Source.IsAbsoluteUri).ToString());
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
                // When XmlNamespaceManager is null, the null-conditional operator makes the line
                // log the label with nothing after it.
                Utils.WriteDebug("XmlNamespace: " + lang.XmlNamespaceManager?.ToString());
            }
            catch (Exception ex)
            {
                PrireRia.Utils.Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Does its work only while the application has no windows. Once FrmMain is shown, later
        /// calls, for example from a splash closing event, do nothing.
        /// </summary>
        public void SC_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (this.Windows.Count == 0)
            {

                // The device configuration folder decides the path. If it exists, the saved
                // preferences drive the language; if not, English is used and no preferences are
                // read or written.
                if (Directory.Exists(Utils.GetDevicesMeterConfigurationFolder()))
                {
                    Preferences preferences = new Preferences(true,null,false);
                    PrireRia.LanguageManagerEx lang = FindResource("LangNew") as PrireRia.LanguageManagerEx;
                    // An empty saved language is replaced by English with an empty prefix and
                    // saved at once, so the next start finds a value. A null Language does not
                    // match this comparison.
                    if (preferences.Language == string.Empty)
                    {
                        preferences.Language = "English";
                        preferences.LanguagePrefix = string.Empty;
                        preferences.SavePreferences();
                        if (lang != null)
                        {
                            lang.Language = "English";
                            lang.Identification = "Language";
                        }
                    }
                    // This default is set after the only SavePreferences call here, so this method
                    // does not write it to disk.
                    if (string.IsNullOrEmpty(preferences.MinimumVelocity))
                    {
                        preferences.MinimumVelocity = "1";
                    }

                    Utils.WriteDebug("Language Check");
                    Utils.WriteDebug("Before Setting");
                    if (lang != null)
                    {
                        // A failure while loading the chosen language is logged, and startup goes
                        // on with whatever state the language manager was left in.
                        try
                        {
                            Utils.WriteDebug("Setting to Pref");
                            lang.Language = preferences.Language;
                            lang.Identification = "Language";
                            this.languagecode = lang.GetText("LanguageCode");
                            Utils.WriteDebug("Inital Load Language:");
                            lang.InitialLoad();
                            Utils.WriteDebug("Refresh Language");
                            lang.Refresh();
                        }
                        catch (Exception ex)
                        {
                            Utils.WriteException(ex);
                        }
                    }
                }
                else
                {
                    Utils.WriteDebug("Language Check");
                    // Fallback when the device configuration folder is absent: the language is
                    // forced to English without touching preferences.
                    PrireRia.LanguageManagerEx lang = FindResource("LangNew") as PrireRia.LanguageManagerEx;
                    Utils.WriteDebug("Before Setting");
                    if (lang!=null)
                    {
                        Utils.WriteDebug("Setting to English");
                        lang.Language = "English";
                        lang.Identification = "Language";
                        Utils.WriteDebug("Setting to English");
                        lang.InitialLoad();
                        Utils.WriteDebug("Setting to English");
                        lang.Refresh();
                        this.languagecode = lang.GetText("LanguageCode");
                    }
                }

                // The culture is fixed to en-US whatever display language was chosen, so numbers
                // use "." as the decimal separator and "," for grouping. Only the current thread
                // is changed; the splash thread keeps its own culture.
                var cultInfo = new System.Globalization.CultureInfo("en-US");

                System.Threading.Thread.CurrentThread.CurrentCulture = cultInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultInfo;

                // Utils receives the tag "en-US", the matching CultureInfo, and the "." and ","
                // separators. Other code reading these values gets US formats.
                PrireRia.Utils.Utils.Culture = System.Threading.Thread.CurrentThread.CurrentCulture.IetfLanguageTag;
                PrireRia.Utils.Utils.Info = System.Globalization.CultureInfo.GetCultureInfo(PrireRia.Utils.Utils.Culture);
                PrireRia.Utils.Utils.DecimalSeperator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                PrireRia.Utils.Utils.CommaSeperator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator;

                var SonicDataDirectory = Utils.COMMON_APPLICATION_FILES;

                if (!File.Exists(SonicDataDirectory + "\\Configuration\\InstallUpdated.txt") && File.Exists(PrireRia.Utils.Utils.GetConfigurationFolderPath() + "\\MeasCon.db"))
                {

                    RunSonic();
                }
                else
                {
                    RunSonic();
                }
            }
        }

        private void RunSonic()
        {
            // Sets the default DesiredFrameRate of every Timeline to 10 for the whole process. WPF
            // allows this override only once per type, so a second call to RunSonic would throw
            // here.
            FrameworkPropertyMetadata frameworkPropertyMetadata = new FrameworkPropertyMetadata();
            frameworkPropertyMetadata.DefaultValue = 10;
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), frameworkPropertyMetadata);
            FrmMain frmMain = new Windows.Main.FrmMain();
            frmMain.LanguageCode = this.languagecode;
            // FrmMain is registered as Application.MainWindow before it is shown, so main-window
            // based shutdown follows it.
            this.MainWindow = frmMain;
            frmMain.Show();
            frmMain.Focus();
            frmMain.Activate();
            this.SplashScreen = null;
            if(working != null)
            {
                working.Close();
            }
        }

        /// <summary>
        /// Each move follows the same pattern: report progress, delete an existing target after
        /// clearing its attributes so read-only items can be removed, create the parent folder,
        /// then move. File.Move and Directory.Move fail when the destination already exists, which
        /// is why the target is deleted first.
        /// </summary>
        public void MoveOldFilesToNewDirectory()
        {
            try
            {
                int Progress = 0;
                var AppPath = Utils.GetMyDocumentsLocation() + "\\Midafen\\SonicExplorer\\Devices";
                // The total counts one step per device subfolder plus five fixed steps: database,
                // preferences, logs, Configuration and Data.
                var Total = (Directory.Exists(AppPath) ? Directory.GetDirectories(AppPath).Count() : 0) + 5;
                // Percentage added per step, rounded up. For example, 3 device folders give Total
                // 8, and 100 / 8 = 12.5 rounds up to 13.
                var Update = Convert.ToInt32(Math.Ceiling((Convert.ToDouble(100) / Convert.ToDouble(Total))));
                var ConfigMC = Utils.GetConfigurationFolderPath() + "\\MeasCon.db";
                var MigrateMC = Utils.GetDevicesMeterConfigurationFolder() + "\\MeasCon.db";

                if (File.Exists(ConfigMC))
                {
                    Progress += Update;
                    moveoldfiles.ReportProgress(Progress);
                    if (File.Exists(MigrateMC))
                    {
                        Utils.SetFileAttributesNormal(new FileInfo(MigrateMC));
                        File.Delete(MigrateMC);
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(MigrateMC));
                    File.Move(ConfigMC, MigrateMC);
                }
                var ConfigPre = Utils.GetConfigurationFolderPath() + "\\Preferences.xml";
                var MigratePre = Utils.GetDevicesMeterConfigurationFolder() + "\\Preferences.xml";
                if (File.Exists(ConfigPre))
                {
                    Progress += Update;
                    moveoldfiles.ReportProgress(Progress);
                    if (File.Exists(MigratePre))
                    {
                        Utils.SetFileAttributesNormal(new FileInfo(MigratePre));
                        File.Delete(MigratePre);
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(MigratePre));
                    File.Move(ConfigPre, MigratePre);
                }
                // Unlike the file moves, no parent folder is created before this Directory.Move.
                var ConfigLogs = Utils.GetConfigurationFolderPath() + "\\Logs";
                var MigrateLogs = Utils.GetDevicesMeterConfigurationFolder() + "\\Logs";
                if (Directory.Exists(ConfigLogs))
                {
                    Progress += Update;
                    moveoldfiles.ReportProgress(Progress);
                    if (Directory.Exists(MigrateLogs))
                    {
                        Utils.SetAttributesNormal(new DirectoryInfo(MigrateLogs));
                        Directory.Delete(MigrateLogs, true);
                    }
                    Directory.Move(ConfigLogs, MigrateLogs);
                }
                if (Directory.Exists(AppPath))
                {
                    foreach (var directory in Directory.GetDirectories(AppPath))
                    {
                        Progress += Update;
                        moveoldfiles.ReportProgress(Progress);
                        var subdir = new DirectoryInfo(directory);

                        // Devices whose target folder already exists are skipped entirely, so
                        // earlier moved data is never overwritten by this loop.
                        if (!Directory.Exists(Utils.GetDevicesMeterConfigurationFolder(subdir.Name)))
                        {
                            // Any device folder not named Default, Global or Local is moved. Those
                            // three names are deleted instead, below.
                            if (subdir.Name != "Default" && subdir.Name != "Global" && subdir.Name != "Local")
                            {
                                Directory.CreateDirectory(Utils.GetDevicesMeterConfigurationFolder(subdir.Name));
                                if (File.Exists(subdir.FullName + "\\Configuration\\Preferences.xml"))
                                {
                                    if (File.Exists(Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Preferences.xml"))
                                    {
                                        var subpath = Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Preferences.xml";
                                        Utils.SetFileAttributesNormal(new FileInfo(subpath));
                                        File.Delete(subpath);
                                    }
                                    Directory.CreateDirectory(Path.GetDirectoryName(Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Preferences.xml"));
                                    File.Move(subdir.FullName + "\\Configuration\\Preferences.xml", Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Preferences.xml");
                                }
                                if (File.Exists(subdir.FullName + "\\Configuration\\Unit.xml"))
                                {
                                    if (File.Exists(Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Unit.xml"))
                                    {
                                        var subpath = Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Unit.xml";
                                        Utils.SetFileAttributesNormal(new FileInfo(subpath));
                                        File.Delete(subpath);
                                    }
                                    Directory.CreateDirectory(Path.GetDirectoryName(Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Unit.xml"));
                                    File.Move(subdir.FullName + "\\Configuration\\Unit.xml", Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Unit.xml");
                                }
                                // AFB and Simulator are moved as whole folders, after the single
                                // files above have been moved out of Configuration.
                                if (Directory.Exists(subdir.FullName + "\\Configuration\\AFB"))
                                {
                                    Directory.Move(subdir.FullName + "\\Configuration\\AFB", Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\AFB");
                                }
                                if (Directory.Exists(subdir.FullName + "\\Configuration\\Simulator"))
                                {
                                    Directory.Move(subdir.FullName + "\\Configuration\\Simulator", Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\Simulator");
                                }
                                // Whatever is left in the old Configuration folder is deleted once
                                // the wanted items have been moved out.
                                if (Directory.Exists(subdir.FullName + "\\Configuration"))
                                {
                                    var path = subdir.FullName + "\\Configuration";
                                    Utils.SetAttributesNormal(new DirectoryInfo(path));
                                    Directory.Delete(path, true);
                                }
                                // Removes a nested AFB folder inside the moved AFB folder.
                                if (Directory.Exists(Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\AFB\\AFB"))
                                {
                                    var path = Utils.GetDevicesMeterConfigurationFolder(subdir.Name) + "\\AFB\\AFB";
                                    Utils.SetAttributesNormal(new DirectoryInfo(path));
                                    Directory.Delete(path, true);
                                }
                            }
                            else if (subdir.Name == "Default" || subdir.Name == "Global" || subdir.Name == "Local")
                            {
                                if (Directory.Exists(subdir.FullName))
                                {
                                    Utils.SetAttributesNormal(new DirectoryInfo(subdir.FullName));
                                    Directory.Delete(subdir.FullName, true);
                                }
                            }
                        }
                    }
                    // The old configuration folder is deleted after the loop, including any files
                    // that were not moved out of it.
                    if (Directory.Exists(Utils.GetConfigurationFolderPath()))
                    {
                        var path = Utils.GetConfigurationFolderPath();
                        Utils.SetAttributesNormal(new DirectoryInfo(path));
                        Directory.Delete(path, true);
                    }
                    if (Directory.Exists(AppPath + "\\Configuration"))
                    {
                        Progress += Update;
                        moveoldfiles.ReportProgress(Progress);
                        var path = AppPath + "\\Configuration";
                        Utils.SetAttributesNormal(new DirectoryInfo(path));
                        Directory.Delete(path, true);
                    }
                    if (Directory.Exists(AppPath + "\\Data"))
                    {
                        Progress += Update;
                        moveoldfiles.ReportProgress(Progress);
                        var path = AppPath + "\\Data";
                        Utils.SetAttributesNormal(new DirectoryInfo(path));
                        Directory.Delete(path, true);
                    }
                }
            }
            catch(Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
    }
}
