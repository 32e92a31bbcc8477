/*
 * Drives a meter health-check window that moves from a process-conditions page to a results page
 * and then produces a PDF report. Init sets the meter, I/O number and sub-meter, subscribes to the
 * test manager's data-collection event and shows the conditions page. Once that event fires the
 * run command is enabled, and running the tests fills and shows the results page. Viewing a
 * report, or in auto-run mode the results page becoming visible, creates a dated report folder and
 * waits for the results charts to render. The chart-ready handler then stores the run in the
 * database, builds the PDF, exports raw samples to CSV and raises ReportReady. Test manager
 * updates are switched off while a report is built and restored at the end of the chart-ready step
 * or in ShowReport's error path, and closing the window detaches the handlers wired up along the
 * way.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ISSLib;
using WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing;
using EvdeNia;
using WPF.PL.WPFMain.CustomControls;
using PrireRia.ISS;
using PrireRia.Utils;
using System.Diagnostics;
using WPF.PL.WPFMain.Windows.Main.MeterConfig;
using WPF.PL.WPFMain.MainUtils;
using Midafen.Languages;
using System.ComponentModel;
using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.Reports;
using WPF.PL.WPFMain.Styles;
using HealthCareDataModel;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
    /// <summary>
    /// Interaction logic for tabHealthCare.xaml
    /// </summary>
    public partial class tabHealthCare : SonicWindow
    {
        /// <summary>
        /// Replaced by each BuildReport call; ViewReport shows whichever instance was built last.
        /// </summary>
        public HealthCare_Report mReport;
        private LanguageManager mLanguage;
        /// <summary>
        /// Database id of the stored test run, set in Results_ChartsReady from WriteToDatabase. It
        /// stays -1 until then, and WriteRawDataFile_FromDatabase selects TestParameters rows by
        /// it.
        /// </summary>
        private long mTestRunID = -1;

        /// <summary>
        /// Raised with the PDF path at the very end of Results_ChartsReady, after the database row,
        /// PDF and CSV have been written.
        /// </summary>
        public event HealthCare_Report.ReportReadyHandler ReportReady;

        /// <summary>
        /// Set by Init. When true, the report is built automatically the first time the results
        /// page becomes visible, and BuildReport releases the report viewer after building.
        /// </summary>
        private bool mAutoRun;
        /// <summary>
        /// Set on the UI thread when the test manager reports data collection complete; nothing
        /// here resets it. It gates the run command.
        /// </summary>
        private bool mDataCollectionReady;
        /// <summary>
        /// Created by InitProgressWindow, closed and nulled when a report build ends or ShowReport
        /// fails. BuildReport calls it directly, so it must exist before BuildReport runs.
        /// </summary>
        private WorkingIndicator mProgressWindow;
        /// <summary>
        /// File-name stem built by BuildReportFolder from meter name, meter type and run date; it
        /// is also the last segment of ReportFolder.
        /// </summary>
        private string mReportBaseName;
        /// <summary>
        /// Kept by ShowReport because the PDF is only produced later, in the ChartsReady handler,
        /// which opens the file when this is true.
        /// </summary>
        private bool mViewReportAfterCreation;



        /// <summary>
        /// Static routed commands owned by this window type, so bindings can refer to them by type
        /// and name.
        /// </summary>
        public static RoutedUICommand CmdPreferences = new RoutedUICommand("Preferences", "CmdPreferences",
                                                                         typeof(tabHealthCare));

        public static RoutedUICommand cmdBack = new RoutedUICommand("Back", "cmdBack",
                                                              typeof(tabHealthCare));

        public static RoutedUICommand cmdBegin = new RoutedUICommand("Begin", "cmdBegin",
                                                               typeof(tabHealthCare));

        public static RoutedUICommand cmdCancel = new RoutedUICommand("Cancel", "cmdCancel",
                                                                typeof(tabHealthCare));

        public static RoutedUICommand cmdForward = new RoutedUICommand("Forward", "cmdForward",
                                                                 typeof(tabHealthCare));

        public static RoutedUICommand cmdRescan = new RoutedUICommand("Rescan", "cmdRescan",
                                                                typeof(tabHealthCare));

        public static RoutedUICommand cmdRunTests = new RoutedUICommand("Run", "cmdRunTests",
                                                                  typeof(tabHealthCare));

        public static RoutedUICommand cmdSaveReport = new RoutedUICommand("Save", "cmdSaveReport",
                                                                    typeof(tabHealthCare));

        public static RoutedUICommand cmdViewReport = new RoutedUICommand("View Report", "cmdViewReport",
                                                                    typeof(tabHealthCare));



        /// <summary>
        /// The LangNew resource must be a LanguageManagerEx; otherwise the as-cast leaves mLanguage
        /// null and every later GetText call throws.
        /// </summary>
        public tabHealthCare()
        {
            InitializeComponent();

            mLanguage = FindResource("LangNew") as PrireRia.LanguageManagerEx;

            // Gives the results page a back-reference to this window.
            mHealthCare_Results.TabHealthCare = this;

            // An explicit DataContext here overrides the Tags collection that Init sets as the
            // window's DataContext, so the progress bar binds to window properties.
            prgbHealthCarePoints.DataContext = this;
            prgbHealthCarePoints.Foreground = (Brush)Application.Current.Resources["GooBrush"];
        }

        public string ReportFolder { get; set; }

        public HealthCare_ProcessConditions TabProcessConditions
        {
            get { return mHealthCare_ProcessConditions; }
        }

        public HealthCare_Results TabResults
        {
            get { return mHealthCare_Results; }
        }

        /// <summary>
        /// Tags of the current meter; Init makes this the window's DataContext.
        /// </summary>
        public WPFIssTagList Tags
        {
            get { return Meter.Tags; }
        }

        /// <summary>
        /// One-based I/O number. SubMeters is indexed with IONumber-1 while TestManagers and
        /// DefaultLogs use IONumber itself, so IONumber 1 reads SubMeters[0] but TestManagers[1].
        /// </summary>
        public int IONumber { get; set; }

        public PrireRia.Meters.SubMeter SubMeter { get; set; }

        /// <summary>
        /// Looked up on every access, so it follows any later change to Meter or IONumber.
        /// </summary>
        public MasterTestManager TestManager { get { return Meter.TestManagers[IONumber]; } }

        public void AddHealthCareDataCollectionChart_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Recreates the report folder for executionTime, sets the profile factor name from a
        /// visible profile-factor chart, updates the progress text and has HealthCare_Report build
        /// into ReportFolder. It closes mProgressWindow without creating it, so InitProgressWindow
        /// must have run first. The folder path is returned.
        /// </summary>
        public string BuildReport(long testRunID, DateTime executionTime)
        {
            mReport = new HealthCare_Report();
            BuildReportFolder(executionTime);
            // Cleared first so the name stays blank when neither profile-factor chart is visible.
            mReport.mReportViewer.ProfileFactorName = "";
            GetCorrectProfileFactorName(mReport);
            mProgressWindow.SetStatusText(mLanguage.GetText("Buildingreportstep2of2"));
            mReport.BuildReport(testRunID, ReportFolder, mReportBaseName, executionTime, Meter);
            // In auto-run mode the viewer's sandbox app domain is released and the viewer disposed
            // right after the build, so mReport must not be shown or refreshed afterwards.
            if (mAutoRun)
            {
                mReport.mReportViewer.LocalReport.ReleaseSandboxAppDomain();
                mReport.mReportViewer.Dispose();
            }
            mProgressWindow.Close();
            return ReportFolder;
        }
        /// <summary>
        /// Checks the two profile-factor charts in a fixed order. When both are visible the second
        /// chart's label wins, because it is applied last.
        /// </summary>
        public void GetCorrectProfileFactorName(HealthCare_Report mReport)
        {
            object o = mHealthCare_Results.Charts["ProfileFactor_Swirl_Axial_Test"];
            SonicHealthCareChart chart = o as SonicHealthCareChart;
            if (chart != null && chart.Visibility == Visibility.Visible)
            {
                SetProfileFactorReportName(chart, mReport);
            }
            o = mHealthCare_Results.Charts["ProfileFactor_Axial_Swirl_Test"];
            chart = o as SonicHealthCareChart;
            if (chart != null && chart.Visibility == Visibility.Visible)
            {
                SetProfileFactorReportName(chart, mReport);
            }
        }

        /// <summary>
        /// Takes the first entry of the chart's X-axis ItemsSource as an AxisAnnotation and copies
        /// its text to the report viewer. If that first entry is null it moves one item further. An
        /// empty source clears the name.
        /// </summary>
        private void SetProfileFactorReportName(Object o, HealthCare_Report mReport)
        {
            SonicHealthCareChart chart = o as SonicHealthCareChart;
            if (chart != null)
            {
                // Fallback if the chart has no X axis. The loop replaces it with the first axis of
                // type X.
                C1.WPF.C1Chart.Axis xAxis = new C1.WPF.C1Chart.Axis();
                foreach (C1.WPF.C1Chart.Axis a in chart.View.Axes)
                {
                    if (a.AxisType == C1.WPF.C1Chart.AxisType.X)
                    {
                        xAxis = a;
                        break;
                    }
                }
                // Only the first one or two items are read; later annotations play no part.
                System.Collections.IEnumerator e = xAxis.ItemsSource.GetEnumerator();
                if (e.MoveNext())
                {
                    AxisAnnotation label = (AxisAnnotation)e.Current;
                    if (e.Current == null)
                    {
                        e.MoveNext();
                        label = (AxisAnnotation)e.Current;
                    }
                    mReport.mReportViewer.ProfileFactorName = label.Text;
                }
                else
                {
                    mReport.mReportViewer.ProfileFactorName = "";
                }
            }
        }

        /// <summary>
        /// Enabled whenever a test manager exists for the current I/O number. An exception from the
        /// lookup is logged and leaves CanExecute at its default of false.
        /// </summary>
        public void CmdPreferences_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = TestManager == null ? false : true;

            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
            }
        }

        /// <summary>
        /// Shown non-modally, so the handler returns at once. A failure is logged and reported with
        /// the localized message followed by the exception text.
        /// </summary>
        public void CmdPreferences_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                FrmPreferences prefForm = new FrmPreferences(1, this.Meter);

                prefForm.Show();

                prefForm = null;

            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
                MessageBox.Show(mLanguage.GetText("Therewasanerrordisplayingthepreferenceswindow") + eError.Message, mLanguage.GetText("Errordisplayingthepreferenceswindow"),
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Resets limits and results (optionally saving limits to the database), then hands the
        /// adjusted gas composition, pressure, temperature and manual VOS settings to the test
        /// manager. Returns the test manager's result unchanged. cmdRunTests_Executed performs the
        /// same sequence with saving switched off.
        /// </summary>
        public bool ExecuteTests(int numRestrictedValues, bool saveLimitsToDatabase=false)
        {
            double pressure = mHealthCare_ProcessConditions.Pressure;
            double temp = mHealthCare_ProcessConditions.Temperature;

            TestManager.InitLimitsAndResults(saveLimitsToDatabase);
            if (TestManager.ExecuteTests(mHealthCare_ProcessConditions.mHealthCare_GasComp.GasComposition.GetAdjustedGasComp(), 
                pressure, temp, numRestrictedValues, mHealthCare_ProcessConditions.mCalcResults.ManualVOS, 
                mHealthCare_ProcessConditions.mCalcResults.ManualVOSOnOff))
                return true;
            else
                return false;
        }

        /// <summary>
        /// The conditions page wins when visible; otherwise the results page is returned even if it
        /// is hidden too.
        /// </summary>
        public UIElement FindVisiblePage()
        {
            if (mHealthCare_ProcessConditions.Visibility == Visibility.Visible)
                return mHealthCare_ProcessConditions;
            return mHealthCare_Results;
        }

        /// <summary>
        /// Must run before the window is used, since most members reach the meter through Meter,
        /// IONumber and SubMeter set here. Order matters: SetWindowTitle needs SubMeter, and
        /// SetToResults shows the results page before InitPages hooks the auto-run handler and
        /// switches to the conditions page, so that first switch never starts a report.
        /// </summary>
        public void Init(SonicMeter meter, int ionumber, bool autoRun = false)
        {

            mAutoRun = autoRun;
            Meter = meter;

            IONumber = ionumber;
            SubMeter = Meter.SubMeters[IONumber-1];

            SetWindowTitle(meter, autoRun);

            this.DataContext = this.Tags;

            SetToResults(Meter);
            InitPages();

            // Removing before adding means a repeated Init leaves a single subscription.
            TestManager.DataCollectionComplete -= TestManager_DataCollectionComplete;
            TestManager.DataCollectionComplete += TestManager_DataCollectionComplete;

            TestManager.PromptBadCheckVOG = true;

            // Seeds the gas composition page with the meter's last used composition, computes skid
            // flow results from it, and points GasComp at the same collection that
            // BuildProcessConditions later reads.
            mHealthCare_ProcessConditions.mHealthCare_GasComp.Init(Meter, Meter.LastUsedGasComp);
            mHealthCare_ProcessConditions.CalculateSkidFlowResults();
            mHealthCare_ProcessConditions.GasComp = mHealthCare_ProcessConditions.mHealthCare_GasComp.GasComposition;

        }

        /// <summary>
        /// Does nothing when the meter has no name. Auto-run titles are the localized osp text,
        /// meter name and type joined by " - "; otherwise the localized analysis text is a format
        /// string whose {0} gets the meter name, followed by " - " and the type. The owning window
        /// must be a SonicWindow for the cast to succeed.
        /// </summary>
        private void SetWindowTitle(SonicMeter meter, bool autoRun)
        {
            if (meter.Name != null)
            {
                string meterType = SubMeter.PathConfigurations.MeterTypeName;

                string windowTitle = string.Empty;
                if (autoRun)
                {
                    string osp = mLanguage.GetText("OneClickServicePack");
                    windowTitle = osp + " - " + meter.Name + " - " + meterType;
                }
                else
                {
                    windowTitle = string.Format(mLanguage.GetText("HealthCareAnalysis"), meter.Name) + " - " + meterType;
                }
                ((SonicWindow)GetWindow(this)).WindowTitle = windowTitle;
                GetWindow(this).Title = windowTitle;
            }
        }



        /// <summary>
        /// Reloads process conditions from the meter's preferences and shows the results page bound
        /// to the current test manager. A preference string that fails to parse becomes 0, because
        /// TryParse sets its out value to 0 on failure and the result is ignored.
        /// </summary>
        public void SetToResults(SonicMeter meter)
        {
            Meter = meter;

            Preferences prefs = Meter.Preferences;

            double pressureValue; double.TryParse(prefs.DefaultPressValue, out pressureValue);

            double temperatureValue; double.TryParse(prefs.DefaultTempValue, out temperatureValue);

            double atmosPressure; double.TryParse(prefs.AtmosphericPressure, out atmosPressure);

            mHealthCare_ProcessConditions.Init(Meter, Meter.Tags.Unit, temperatureValue, pressureValue, prefs.PressureType);

            ShowPage(mHealthCare_Results);

            mHealthCare_Results.TestManager = this.TestManager;
        }

        /// <summary>
        /// Hides the other page and sets the window width for the page being shown: 853 for
        /// conditions, 1033 for results. Any other element is made visible without touching either
        /// page or the width. Returns null in every case.
        /// </summary>
        public UIElement ShowPage(UIElement uiElement)
        {
            if (uiElement is HealthCare_ProcessConditions)
            {
                mHealthCare_Results.Visibility = Visibility.Collapsed;
                Width = 853;
            }
            else if (uiElement is HealthCare_Results)
            {
                mHealthCare_ProcessConditions.Visibility = Visibility.Collapsed;
                Width = 1033;
            } 

            uiElement.Visibility = Visibility.Visible;
            return null;
        }

        /// <summary>
        /// Starts a report build but does not finish it. It disables test manager updates, opens
        /// the progress window, creates the report folder from the results' start date and
        /// subscribes Results_ChartsReady before asking the results page to render its charts. The
        /// PDF, database write and CSV all happen in that handler. On an exception the flags are
        /// restored, the progress window is closed and an error box is shown.
        /// </summary>
        public void ShowReport(bool viewAfterCreation)
        {
            try
            {
                mHealthCare_Results.BuildingReport = true;
                TestManager.UpdatesEnabled = false;
                mHealthCare_Results.TestManager.UpdatesEnabled = false;

                mViewReportAfterCreation = viewAfterCreation;
                InitProgressWindow();
                mProgressWindow.SetStatusText(mLanguage.GetText("Executingtests"));
                mProgressWindow.SetStatusText(mLanguage.GetText("Capturingchartimages"));

                BuildReportFolder(TestManager.Results.StartDate);

                // Remove-then-add keeps a single subscription across repeated report requests.
                mHealthCare_Results.ChartsReady -= Results_ChartsReady;
                mHealthCare_Results.ChartsReady += Results_ChartsReady;
                mHealthCare_Results.EnsureChartsRendered();
                // On the results page this leaves only View Report visible.
                SetUIState();
            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
                mHealthCare_Results.BuildingReport = false;
                TestManager.UpdatesEnabled = true;
                mHealthCare_Results.TestManager.UpdatesEnabled = true;
                if (mProgressWindow != null)
                {
                    mProgressWindow.Close();
                    mProgressWindow = null;
                }
                MidafenMessageBox.ShowDialog(mLanguage.GetText("TherewasanerrorgeneratingtheHealthCarereport") + eError.Message,
                                            mLanguage.GetText("ErrorrunningHealthCarereport"), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Hands the UI work to this window's dispatcher with BeginInvoke, so the caller does not
        /// wait and the controls are touched on their own thread.
        /// </summary>
        public void TestManager_DataCollectionComplete()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                try
                {
                    mDataCollectionReady = true;
                    lblStatus.Content = mLanguage.GetText("HealthCareReady");
                    prgbHealthCarePoints.Visibility = Visibility.Hidden;
                    // Makes WPF re-query CanExecute now, so the run command enables without
                    // waiting for the next input event.
                    CommandManager.InvalidateRequerySuggested();
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex);
                }
            }));
        }

        /// <summary>
        /// Exports the meter log for this I/O number between the results' start and end dates,
        /// passing the needed point count and report index through. The file sits beside the report
        /// folder, e.g. folder ...\T\HCR-M1-T-&lt;date&gt; gives
        /// ...\T\HCR-M1-T-&lt;date&gt;_SAMPLE_DATA.csv. Failures are only logged.
        /// </summary>
        public void WriteRawDataFile()
        {
            try
            {
                DateTime startDate = TestManager.Results.StartDate;
                DateTime endDate = TestManager.Results.EndDate;
                string rawFile = this.ReportFolder + "_SAMPLE_DATA.csv";
                Meter.DefaultLogs[IONumber].ExportData_CSV(rawFile, ',', true, startDate, endDate, TestManager.NumDataPointsNeeded,
                                                            TestManager.ReportIndex);
            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
            }
        }

        /// <summary>
        /// Rebuilds the sample CSV inside the report folder from the TestParameters rows of
        /// mTestRunID. The header is Index plus each parameter name in name order; then one row per
        /// sample index from 0 to the largest stored index, with that sample's values in name
        /// order.
        /// </summary>
        public void WriteRawDataFile_FromDatabase()
        {
            StreamWriter sw = null;

            string connection = System.Configuration.ConfigurationManager.
                ConnectionStrings["MeasConEntities2"].ConnectionString;

            // When runtime preferences are off, DataBaseUtils builds the connection string from
            // the given metadata prefix and closing suffix.
            if (Preferences.RuntimePrefs() == false)
                connection = DataBaseUtils.GetDevConnectionString("metadata=res://*/HealthCareTests.csdl|res://*/HealthCareTests.ssdl|res://*/HealthCareTests.msl;provider=System.Data.SQLite;provider connection string='data source=\"",
                                                       "\"'");

            using (MeasConEntities2 context = new MeasConEntities2(connection))
            {
                try
                {
                    // Max over an empty array throws InvalidOperationException, so a run id with
                    // no rows, the initial -1 included, ends here before any file is created.
                    long maxSampleIndex = context.TestParameters.Cast<HealthCareDataModel.TestParameter>().Where(tp => tp.TestRunID == mTestRunID).Select(tp => tp.SampleIndex).ToArray().Max();

                    IQueryable<TestParameter> query = context.TestParameters.Cast<HealthCareDataModel.TestParameter>().OrderBy(tp => tp.SampleIndex).ThenBy(tp => tp.ParameterName).Where(tp => tp.TestRunID == mTestRunID);
                    FileStream fs = new FileStream(ReportFolder + "\\" + mReportBaseName + "_SAMPLE_DATA.csv", FileMode.Create);
                    sw = new StreamWriter(fs);
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Index");
                    TestParameter[] parms = query.ToArray().ToArray();
                    // Rows count as equal when their parameter names match, so the header lists
                    // each name once, sorted.
                    IOrderedEnumerable<TestParameter> distinctParameters = parms.Distinct(new LambdaComparer<TestParameter>((x, y) =>
                    {
                        return (x.ParameterName == y.ParameterName);
                    }
                    )).OrderBy(tp=>tp.ParameterName);

                    foreach (TestParameter test in distinctParameters)
                    {
                        sb.Append("," + test.ParameterName.Trim());
                    }
                    sw.WriteLine(sb.ToString());
                    //This shouldn't be allowed to happen until the tests and processing is complete.
                    for (int index = 0; index <= maxSampleIndex; index++)
                    {
                        sb.Clear();
                        sb.Append(index.ToString());
                        int row = index;
                        // Values are written in name order to line up with the header; an index
                        // with no rows writes only the index itself.
                        foreach (TestParameter parm in parms.Where((t,i) => t.SampleIndex == row).OrderBy(r=>r.ParameterName))
                        {
                            sb.Append("," + parm.SampleValue.ToString());

                        }
                        sw.WriteLine(sb.ToString());
                    }
                }
                finally
                {
                    // Closing the writer also closes its file stream, and finally runs even when a
                    // query or write throws.
                    if (sw != null)
                        sw.Close();
                }
            }
        }

        public void cmdBack_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        public void cmdBack_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Always reports false, so Begin stays disabled.
        /// </summary>
        public void cmdBegin_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = false;

            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
            }


        }
        public void cmdBegin_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        public void cmdCancel_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        public void cmdCancel_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        public void cmdForward_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

        }

        public void cmdForward_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Reads process conditions straight from the conditions page's controls. Text boxes go
        /// through Double.Parse and labels are cast to double or string, so empty text or a label
        /// holding another type throws. Both pressure units come from the base fields' labels, and
        /// gas components are numbered from 0 in collection order.
        /// </summary>
        private ProcessConditions BuildProcessConditions()
        {
            Utils.WriteDebug("In BuildProcessConditions.\r\n");

            ProcessConditions processConditions = new ProcessConditions
            {
                Pressure = Double.Parse(TabProcessConditions.txtPressure.Text),
                BasePressure = Double.Parse(TabProcessConditions.txtBasePressure.Text),
                PressureUnit = TabProcessConditions.txtBasePressure.LabelText,
                Temperature = Double.Parse(TabProcessConditions.txtTemperature.Text),
                BaseTemperature = Double.Parse(TabProcessConditions.txtBaseTemperature.Text),
                TemperatureUnit = TabProcessConditions.txtBaseTemperature.LabelText,
                LineCompressability =  (double)TabProcessConditions.lblLineCompressibility.Content,
                LineDensity = (double)TabProcessConditions.lblLineDensity.Content,
                LineDensityUnit = (string)TabProcessConditions.lblUnitLineDensity.Content,
                VOS = (double)TabProcessConditions.lblVOS.Content,
                VOSUnit = (string)TabProcessConditions.lblUnitVOS.Content
            };
            ColGasComposition gc = TabProcessConditions.GasComp;
            int i = 0;
            foreach (ClsGasComponent component in gc)
            {
                processConditions.GasComponents.Add(new EvdeNia.GasComponent(i++, component.ComponentName,
                                                                component.ComponentAcronym,
                                                                component.MolPercent));
            }

            Utils.WriteDebug("Returning from BuildProcessConditions.\r\n");

            return processConditions;
        }

        /// <summary>
        /// Builds the base name HCR-&lt;meter&gt;-&lt;type&gt;-&lt;date text&gt; and ReportFolder
        /// as &lt;reports folder&gt;\&lt;type&gt;\&lt;base name&gt;, then creates it; meter M1 with
        /// type T gives ...\T\HCR-M1-T-&lt;date&gt;. CreateDirectory does nothing for an existing
        /// folder, so a second call for the same time reuses it.
        /// </summary>
        private void BuildReportFolder(DateTime dt)
        {
            string executionTimeField = Utils.ConvertToFileNameDate(dt.ToString(Utils.Info));
            string meterType = Meter.SubMeters[IONumber - 1].PathConfigurations.MeterTypeName;
            mReportBaseName = "HCR-" + Meter.Name + "-" + meterType + "-" + executionTimeField;
            //build the report folder
            string defaultHealthCareReportLocation = Meter.Preferences.HealthCareReportsFolder;
            ReportFolder = defaultHealthCareReportLocation + "\\" + meterType + "\\" + mReportBaseName;
            Directory.CreateDirectory(ReportFolder);
        }

        /// <summary>
        /// In auto-run mode the visibility handler is hooked before the conditions page is shown;
        /// it detaches itself after starting the first report.
        /// </summary>
        private void InitPages()
        {
            if (this.mAutoRun)
            {
                this.mHealthCare_Results.IsVisibleChanged += mHealthCare_Results_IsVisibleChanged;
            }

            ShowPage(mHealthCare_ProcessConditions);
            this.InvalidateMeasure();

            SetUIState();
        }

        /// <summary>
        /// Owned by this window so it stays in front of it while the report is built.
        /// </summary>
        private void InitProgressWindow()
        {
            mProgressWindow = new WorkingIndicator();
            mProgressWindow.Title = mLanguage.GetText("BuildingHealthCareReport");
            mProgressWindow.Owner = this;
            mProgressWindow.Width = 300;
            mProgressWindow.WindowTitle = Meter.Name;
            mProgressWindow.Show();
        }

        private void RaiseReportReady(string reportPath)
        {
            if ( ReportReady != null )
                ReportReady(this, reportPath);
        }

        /// <summary>
        /// Finishes the build that ShowReport started, once the charts are rendered. It gathers
        /// process conditions and recomputed skid flow results, captures chart bitmaps, stores the
        /// run and keeps its id, builds the PDF, writes the sample CSV, re-enables updates,
        /// optionally opens the PDF, raises ReportReady and closes the progress window.
        /// </summary>
        private void Results_ChartsReady(object sender, object data)
        {
            // The PDF sits beside the folder, not inside it: folder ...\T\HCR-M1-T-<date> gives
            // ...\T\HCR-M1-T-<date>.pdf.
            string reportPath = ReportFolder + ".pdf";
            ProcessConditions procCond = BuildProcessConditions();
            ProcessConditionsCalcResults procCondCalcResults = mHealthCare_ProcessConditions.CalculateSkidFlowResults();
            // Rendering comes before the copy below, which takes whatever ChartBitmaps holds at
            // that moment.
            mHealthCare_Results.RenderCharts(string.Empty);
            TestManager.Results.ChartBitmaps = mHealthCare_Results.ChartBitmaps;
            // The run is stored with its results; the data visualization lists the meter's stored runs.
            TestManager.Results.Engineer = Environment.UserName;
            mTestRunID = TestManager.Results.WriteToDatabase(Meter.MCE, procCond, TestManager.CompletedAccumulators, Meter.Units, ReportFolder, Meter);
            ReportManager.BuildHealthCareReport(reportPath, mHealthCare_Results.TestManager,
                                           SubMeter.ionumber, TestManager.Results.ChartBitmaps,
                                           procCond, procCondCalcResults);
            WriteRawDataFile();
            //Clean up
            mHealthCare_Results.BuildingReport = false;
            mHealthCare_Results.TestManager.UpdatesEnabled = true;
            TestManager.UpdatesEnabled = true;
            if (mViewReportAfterCreation)
            {
                ProcessStartInfo startInfo = new ProcessStartInfo()
                {
                    FileName = reportPath,
                };
                Process report = new Process();
                report.StartInfo = startInfo;
                report.Start();
            }
            RaiseReportReady(reportPath);
            if (mProgressWindow != null)
            {
                mProgressWindow.Close();
                mProgressWindow = null;
            }
            TestManager.UpdatesEnabled = true;


        }

        /// <summary>
        /// Hides all three buttons, then shows Run Tests on the conditions page or View Report on
        /// the results page; Save Report stays hidden.
        /// </summary>
        private void SetUIState()
        {
            btnRunTests.Visibility = btnViewReport.Visibility = btnSaveReport.Visibility = Visibility.Collapsed;
            UIElement vpage = FindVisiblePage();
            if (vpage == TabProcessConditions)
            {
                btnRunTests.Visibility = Visibility.Visible;
                return;
            }
            if (vpage == mHealthCare_Results)
            {
                btnViewReport.Visibility = Visibility.Visible;
                return;
            }
        }

        /// <summary>
        /// Closing detaches the same handler; removing a handler that is no longer attached has no
        /// effect.
        /// </summary>
        private void SonicWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            TestManager.DataCollectionComplete -= TestManager_DataCollectionComplete;
        }

        /// <summary>
        /// Hosts the last built report control in a new plain window, refreshing the viewer before
        /// and after it becomes the content.
        /// </summary>
        private void ViewReport()
        {
            mReport.mReportViewer.RefreshReport();
            Window window = new Window();
            window.Content = mReport;
            mReport.mReportViewer.RefreshReport();
            window.Show();
        }

        /// <summary>
        /// Enabled only after data collection completes and while the results page is hidden.
        /// </summary>
        private void cmdRunTests_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = mDataCollectionReady && mHealthCare_Results.Visibility != Visibility.Visible;
            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
            }
        }

        /// <summary>
        /// Stores the current composition as the meter's last used one, then, if the results page
        /// is hidden, recomputes skid flow results and runs the tests with the restricted-value
        /// count from app settings, which must parse as an integer. Success initialises and shows
        /// the results page; a false result closes the window.
        /// </summary>
        private void cmdRunTests_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.Meter.LastUsedGasComp = this.mHealthCare_ProcessConditions.GasComp;
                if (this.mHealthCare_Results.Visibility != Visibility.Visible)
                {
                    mHealthCare_ProcessConditions.CalculateSkidFlowResults();
                    int numRestrictedValues = Int32.Parse(System.Configuration.ConfigurationManager.AppSettings["RestrictDynamicHCCalcValues"]);
                    double pressure = mHealthCare_ProcessConditions.Pressure;
                    double temp = mHealthCare_ProcessConditions.Temperature;
                    bool isUS = Meter.Units == "US" ? true : false;
                    this.TestManager.InitLimitsAndResults(false);
                    if (this.TestManager.ExecuteTests(mHealthCare_ProcessConditions.mHealthCare_GasComp.GasComposition.GetAdjustedGasComp(), 
                            pressure, temp, numRestrictedValues, mHealthCare_ProcessConditions.mCalcResults.ManualVOS, 
                            mHealthCare_ProcessConditions.mCalcResults.ManualVOSOnOff))
                    {
                        this.mHealthCare_Results.Init(TestManager, mHealthCare_ProcessConditions, true);
                        this.ShowPage(mHealthCare_Results);
                        SetUIState();
                    }
                    else
                    {
                        this.Close();
                    }
                }
                

            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
                // The message is chosen from the stack trace: a failure that passed through
                // GetDefaultLimits, GetInterpolatedLimitsBasedOnVOG and InitLimits gets one
                // localized text, any other failure gets the other.
                if (eError.StackTrace.Contains("GetDefaultLimits") && eError.StackTrace.Contains("GetInterpolatedLimitsBasedOnVOG") && eError.StackTrace.Contains("InitLimits"))
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("ErrorRunningHealthcareMessage"), mLanguage.GetText("ErrorRunningHealthcare"), MessageBoxButton.OK);
                }
                else
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("ErrorRunningHealthcareLimitMessage"), mLanguage.GetText("ErrorRunningHealthcare"), MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Decided only when the meter's static tags are valid, a null Meter counting as not valid.
        /// Then it is enabled while the results page is the visible page and no report is being
        /// built; otherwise CanExecute keeps its default false.
        /// </summary>
        private void cmdViewReport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (Meter?.StaticTagState == SonicMeter.StaticTagStatus.Valid)
                    e.CanExecute = FindVisiblePage() != mHealthCare_Results || mHealthCare_Results.BuildingReport ? false : true;

            }
            catch (Exception eError)
            {
                Utils.WriteException(eError);
                MidafenMessageBox.ShowDialog(mLanguage.GetText("TherewasanerrorgeneratingtheHealthCarereport") + eError.Message,
                                            mLanguage.GetText("ErrorrunningHealthCarereport"), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// ShowReport catches its own errors, so this catch only sees what escapes it.
        /// </summary>
        private void cmdViewReport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ShowReport(true);
            }
            catch (Exception eError)
            {
                MidafenMessageBox.ShowDialog(mLanguage.GetText("Anerrorhasoccuredwhiletryingtoviewthereport") + eError.Message,
                                            mLanguage.GetText("HealthCareReportError"), MessageBoxButton.OK);
                Utils.WriteException(eError);
            }
        }

        /// <summary>
        /// Runs on every visibility change, but a report starts only on the first change to visible
        /// in auto-run mode. The handler then unsubscribes, so later page switches do not start
        /// another build.
        /// </summary>
        private void mHealthCare_Results_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (mAutoRun && mHealthCare_Results.IsVisible)
                {
                    ShowReport(false);
                    mHealthCare_Results.IsVisibleChanged -= mHealthCare_Results_IsVisibleChanged;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Detaches the handlers the pages wired to gas components, charts and the test manager,
        /// and empties every chart's series. Only DictionaryEntry items holding a
        /// SonicHealthCareChart are cleaned; other entries are skipped.
        /// </summary>
        private void SonicWindow_Closing(object sender, CancelEventArgs e)
        {
            foreach (ClsGasComponent c in mHealthCare_ProcessConditions.mHealthCare_GasComp.mGasComposition)
            {
                c.MolPercentParmItem.ValueUpdate -= mHealthCare_ProcessConditions.mHealthCare_GasComp.GasCompValueUpdated;
            }
            foreach (object o in mHealthCare_Results.Charts)
            {
                if (o is System.Collections.DictionaryEntry)
                {
                    System.Collections.DictionaryEntry kvPair = (System.Collections.DictionaryEntry)o;
                    SonicHealthCareChart chart = kvPair.Value as SonicHealthCareChart;
                    if (chart != null)
                    {
                        chart.Loaded -= mHealthCare_Results.chart_Loaded;
                        foreach (C1.WPF.C1Chart.DataSeries ds in chart.Data.Children)
                        {
                            if (ds != null)
                            {
                                ds.PlotElementLoaded -= chart.Cd_PlotElementLoaded;
                                // Each series loses its data source before the chart is reset and
                                // its children cleared.
                                ds.ValuesSource = null;
                            }
                        }
                        chart.Reset(true);
                        chart.Data.Children.Clear();
                    }
                }
            }
            TestManager.DataCollectionComplete -= TestManager_DataCollectionComplete;
            mHealthCare_ProcessConditions.mHealthCare_GasComp.GasComposition.CollectionChanged -= mHealthCare_ProcessConditions.mHealthCare_GasComp.mGasComposition_CollectionChanged;
            mHealthCare_Results.TestManager.DataCollectionComplete -= mHealthCare_Results.TestManager_DataCollectionComplete;
            mHealthCare_Results.TestManager.NumGoodPathsChanged -= mHealthCare_Results.TestManager_BadPathDetected;
            mHealthCare_Results.Unloaded -= mHealthCare_Results.HealthCare_Results_Unloaded;
        }
    }
}
