/*
 * Drives a two-tab screen: the first tab starts, pauses and stops a data log for the meter and
 * marks segments in it, and the second tab edits a reference case and the limits of its sets.
 * Marking a segment subscribes to the logging session's DataUpdated event, so each new record
 * refreshes the bindings and, with AutoEndSegment on, closes the running segment once it holds
 * NumSegmentPoints records. Generating a case needs a stopped log with at least one segment; each
 * segment's mean and spread of VOG become a ReferenceSet saved through the meter's MCE context and
 * added to every sub-meter's view of that case. Set edits are tracked in addedreferencesets and
 * removedreferencesets, so Save can push them into the shared views and Reset or closing can roll
 * back both the context and the lists. The control is its own DataContext, and Init,
 * InitFromReferenceCase or ShowReferenceCase must run first because most handlers read MeterView
 * without a null check.
 */
using C1.C1Zip;
using C1.WPF.Docking;
using EvdeNia;
using PrireRia.Meters;
using PrireRia.Utils;
using HealthCareDataModel;
using ISSLib.Tag;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using Utils = PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors {
    public partial class ReferenceVectors2 : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Backing field for ReferenceCaseName; it holds the text being edited, which reaches the
        /// case only when Save runs.
        /// </summary>
        private string referencecasename;
        /// <summary>
        /// Backing field for CaseType; like the name, it is copied onto the case only on Save.
        /// </summary>
        private string casetype;

        /// <summary>
        /// Text lookup for dialog messages, clipboard headers and the gas composition window, taken
        /// from the LangNew resource in the constructor.
        /// </summary>
        [System.NonSerialized]
        private Midafen.Languages.LanguageManager mLanguage;
        /// <summary>
        /// Process conditions from the last accepted gas composition dialog; null until
        /// AddProcessConditions first runs, which seeds it from meter preferences so that later
        /// prompts start from the previous entries.
        /// </summary>
        private AGA10Data mProcessConditionsCache = null;

        /// <summary>
        /// Backing field for SelectedReferenceSet, whose TestLimits fill the limits grid.
        /// </summary>
        private WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisReferenceSetView selectedreferenceset;
        /// <summary>
        /// Bound to the Name box with UpdateSourceTrigger=PropertyChanged, so it changes on every
        /// keystroke. CreateReferenceCaseFromLog also matches existing meter cases by this name,
        /// and Reset copies the case view's own name back here.
        /// </summary>
        public string ReferenceCaseName
        {
            get { return this.referencecasename; }
            set
            {
                this.referencecasename = value;
                this.RaisePropertyChanged("ReferenceCaseName");
            }
        }
        
        /// <summary>
        /// Bound to the Case Type box; written to the case view and its entity only in
        /// SaveReferenceCaseButton_Click, and restored from the view on Reset.
        /// </summary>
        public string CaseType
        {
            get { return this.casetype; }
            set
            {
                this.casetype = value;
                this.RaisePropertyChanged("CaseType");
            }
        }

        /// <summary>
        /// Supplies the meter whose entity context (Meter.MCE), reference cases, children and
        /// logging manager the commands use; set by Init and ShowReferenceCase.
        /// </summary>
        public WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisMeterView MeterView { get; set; }

        /// <summary>
        /// Its SubMeter is handed to each new DataVisLogView, so it must be set through
        /// InitFromReferenceCase or ShowReferenceCase before Begin Data Collection creates a log.
        /// </summary>
        public WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisSubMeterView SubMeterView { get; set; }

        /// <summary>
        /// Case edited on the second tab. Setting it raises no change notification, so
        /// cmdGenReferenceCase_Executed clears and resets DataContext to make the grids rebind.
        /// </summary>
        public WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisReferenceCaseView CurrentReferenceCase { get; set; }

        /// <summary>
        /// The log being recorded; it stays null until Begin Data Collection picks or creates one.
        /// Its CalibrationSegments feed the segment list and the case build, and the handlers raise
        /// a change for "LogView" after each update so bindings through it are read again.
        /// </summary>
        public WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisLogView LogView { get; set; }

        /// <summary>
        /// Record count at which an auto-ended segment closes. The test is RecordCount &gt;
        /// NumSegmentPoints - 1, so with the default 60 a segment closes on the update where it
        /// holds 60 records; a value of 0 or less closes it on the first update.
        /// </summary>
        public int NumSegmentPoints { get; set; } = 60;

        /// <summary>
        /// Bound to the Auto End Segment check box, which also enables the point-count box; read on
        /// every DataUpdated event.
        /// </summary>
        public bool AutoEndSegment { get; set; } = true;

        /// <summary>
        /// Segment opened by DoSegmentStart and not yet ended. While it is non-null, Mark Segment
        /// Start is disabled and Mark Segment End is enabled, so only one segment runs at a time.
        /// </summary>
        public CalibrationLogSegmentView RunningSegment { get; set; }

        /// <summary>
        /// Test name of the limit row whose box last took focus, recorded by TextBox_GotFocus.
        /// </summary>
        private String oldtestname = string.Empty;
        /// <summary>
        /// Sets deleted since the last Save or Reset that existed before that point. A set both
        /// added and deleted in the same session is dropped from addedreferencesets instead of
        /// listed here, so undo does not bring it back.
        /// </summary>
        private List<DataVisReferenceSetView> removedreferencesets { get; set; } = new List<DataVisReferenceSetView>();

        /// <summary>
        /// Sets created by New or Copy since the last Save or Reset. It is passed into
        /// BuildReferenceCase, pushed into the shared case views by VerifyReferenceCaseItems, and
        /// taken out again by UndoReferenceCaseChanges.
        /// </summary>
        private List<DataVisReferenceSetView> addedreferencesets { get; set; } = new List<DataVisReferenceSetView>();

        private long currentmaxlimitid { get; set; }
        private long currentmaxrefsetid { get; set; }   

        /// <summary>
        /// The routed commands are bound in the markup to the buttons of both tabs; WPF polls each
        /// CanExecute handler below to enable its button and calls its Executed handler on click.
        /// </summary>
        public static System.Windows.Input.RoutedUICommand CmdMarkSegmentStart = new System.Windows.Input.RoutedUICommand("Mark Segment Start", "CmdMarkSegmentStart", typeof(ReferenceVectors2));

        public static System.Windows.Input.RoutedUICommand cmdMarkSegmentEnd = new System.Windows.Input.RoutedUICommand("Mark Segment End", "cmdMarkSegmentEnd", typeof(ReferenceVectors2));

        public static System.Windows.Input.RoutedUICommand cmdGenReferenceCase = new System.Windows.Input.RoutedUICommand("Generate Reference Case", "cmdGenReferenceCase", typeof(ReferenceVectors2));

        public static System.Windows.Input.RoutedUICommand cmdDeleteReferenceSet = new System.Windows.Input.RoutedUICommand("Delete Reference Set", "cmdDeleteReferenceSet", typeof(ReferenceVectors2));

        public static System.Windows.Input.RoutedUICommand cmdNewReferenceSet = new System.Windows.Input.RoutedUICommand("New Reference Set", "cmdNewReferenceSet", typeof(ReferenceVectors2));

        public static System.Windows.Input.RoutedUICommand cmdCopyReferenceSet = new System.Windows.Input.RoutedUICommand("Copy Reference Set", "cmdCopyReferenceSet", typeof(ReferenceVectors2));

        public static System.Windows.Input.RoutedUICommand cmdEditReferenceSetFactors = new System.Windows.Input.RoutedUICommand("Edit Reference Segment Factors", "cmdEditReferenceSetFactors", typeof(ReferenceVectors2));

        // Create the command
        public static System.Windows.Input.RoutedUICommand cmdBeginDataCollection = new System.Windows.Input.RoutedUICommand("Begin Data Collection", "cmdBeginDataCollection", typeof(ReferenceVectors2));

        // Create the command
        public static System.Windows.Input.RoutedUICommand cmdPauseDataCollection = new System.Windows.Input.RoutedUICommand("Pause Data Collection", "cmdPauseDataCollection", typeof(ReferenceVectors2));

        // Create the command
        public static System.Windows.Input.RoutedUICommand cmdEndDataCollection = new System.Windows.Input.RoutedUICommand("End Data Collection", "cmdEndDataCollection", typeof(ReferenceVectors2));
        /// <summary>
        /// Setting it raises a change notification so the limits grid rebinds to the new set's
        /// TestLimits. ShowReferenceCase, New, Copy and the focus handlers through SetCurrentSelect
        /// all set it.
        /// </summary>
        public DataVisReferenceSetView SelectedReferenceSet
        {
            get { return this.selectedreferenceset; }
            set
            {
                this.selectedreferenceset = value;
                this.RaisePropertyChanged("SelectedReferenceSet");
            }
        }

        /// <summary>
        /// Loads the markup and fetches the language manager. FindResource throws if the LangNew
        /// key cannot be found from this control. DataContext stays unset until Init or
        /// ShowReferenceCase.
        /// </summary>
        public ReferenceVectors2() {
            this.InitializeComponent();
            this.mLanguage = this.FindResource("LangNew") as PrireRia.LanguageManagerEx;           
        }

        /// <summary>
        /// Binds the control to a meter and opens the Data Collection tab. The chart gets its
        /// MeasVLine tag only when the meter is connected; Begin Data Collection also needs a
        /// connected meter.
        /// </summary>
        public void Init(WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisMeterView meter) {
            this.MeterView = meter;
            this.DataContext = this;
            if (this.MeterView.IsConnectedToMeter == true) {
                this.InitChart();
            }
            this.dtcMain.SelectedIndex = 0;
        }

        public void ReferenceCase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            
        }

        /// <summary>
        /// Handles a data-grid row copy for a calibration segment; every failure is written to the
        /// exception log.
        /// </summary>
        public void grdCalibrationSegments_CopyingRowClipboardContent(object sender, System.Windows.Controls.DataGridRowClipboardEventArgs e) {
            try {
                CalibrationLogSegmentView cls = e.Item as CalibrationLogSegmentView;
                // Clearing first drops the grid's default cell text for the row.
                e.ClipboardRowContent.Clear();
                String[] vals = new String[0];
                // Header rows and items that are not segments leave vals empty; data rows get
                // start, end, count, VOG with its unit and spread, both at four decimals.
                if ((e.IsColumnHeadersRow == false) && (cls != null)) {
                    vals = new String[] {cls.StartTime.ToString(),
                                           cls.EndTime.ToString(),
                                           cls.RecordCount.ToString(),
                                           String.Format("{0:F4} {1}", cls.VOG, cls.Unit),
                                           cls.StdDev.ToString("F4") };
                }
                foreach (String val in vals) {
                    e.ClipboardRowContent.Add(new DataGridClipboardCellContent(e.Item, null, val));
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Handles a data-grid row copy for a reference set: the header row gets "VOG" and the
        /// localized spread caption, data rows the VOG with its unit and the spread at four
        /// decimals.
        /// </summary>
        public void grdReferencesSets_CopyingRowClipboardContent(object sender, System.Windows.Controls.DataGridRowClipboardEventArgs e) {
            try {
                DataVisReferenceSetView crc = e.Item as DataVisReferenceSetView;
                e.ClipboardRowContent.Clear();
                String[] vals = new String[0];
                if (e.IsColumnHeadersRow == true) {
                    vals = new String[] {
                                           "VOG", this.mLanguage.GetText("StdDev")                                           
                                        };
                }

                else if (crc != null) {
                    vals = new String[] {
                                           String.Format("{0:F4} {1}", crc.VOG, crc.Unit) ,
                                           crc.StdDev.ToString("F4")  
                                        };
                }
                foreach (String val in vals) {
                    e.ClipboardRowContent.Add(new DataGridClipboardCellContent(e.Item, null, val));
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Handles a data-grid row copy for a test limit row, with localized captions for the
        /// header row.
        /// </summary>
        public void grdReferenceSetLimits_CopyingRowClipboardContent(object sender, System.Windows.Controls.DataGridRowClipboardEventArgs e) {
            try {
                DataVisCalTestView ltv = e.Item as DataVisCalTestView;
                e.ClipboardRowContent.Clear();
                String[] vals = new String[0];
                if (e.IsColumnHeadersRow == true) {
                    vals = new String[] {
                                        this.mLanguage.GetText("TestName"),
                                        this.mLanguage.GetText("Target"),
                                        this.mLanguage.GetText("AlarmHighPlusMinus"),
                                        this.mLanguage.GetText("AlarmHighLimit"),
                                        this.mLanguage.GetText("WarnHighPlusMinus"),
                                        this.mLanguage.GetText("WarnHighLimit"),
                                        this.mLanguage.GetText("AlarmLowPlusMinus"),
                                        this.mLanguage.GetText("AlarmLowLimit"),
                                        this.mLanguage.GetText("WarnLowPlusMinus"),
                                        this.mLanguage.GetText("WarnLowLimit")
                                        };
                }
                else if (ltv != null) {
                    // The ten values follow the header order: test name, target, then the +/-
                    // factor and the computed limit for alarm high, warn high, alarm low and warn
                    // low, each at four decimals.
                    vals = new String[] {
                                         ltv.TestName ,
                                         String.Format("{0:F4}", ltv.Result),
                                         String.Format("{0:F4}", ltv.AlarmHigh.LimitFactor),
                                         String.Format("{0:F4}", ltv.AlarmHigh.Limit),  
                                         String.Format("{0:F4}", ltv.WarnHigh.LimitFactor),
                                         String.Format("{0:F4}", ltv.WarnHigh.Limit),  
                                         String.Format("{0:F4}", ltv.AlarmLow.LimitFactor),
                                         String.Format("{0:F4}", ltv.AlarmLow.Limit),  
                                         String.Format("{0:F4}", ltv.WarnLow.LimitFactor),
                                         String.Format("{0:F4}", ltv.WarnLow.Limit) 
                                        };
                }
                foreach (String val in vals) {
                    e.ClipboardRowContent.Add(new DataGridClipboardCellContent(e.Item, null, val));
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }


        #region Loading and Settings

        /// <summary>
        /// Drops the meter's MeasVLine tag onto the logging chart; DoSegmentStart reads the same
        /// tag for a segment's starting VOG. The tag must exist in the meter's Tags.
        /// </summary>
        public void InitChart() {
            this.scVOGSTD.DropMeterTag(this.MeterView.Meter, this.MeterView.Meter.Tags["MeasVLine"], string.Empty, true);
        }

        /// <summary>
        /// Opens an existing case. SubMeterView is set first because Init does not take it, and
        /// ShowReferenceCase then moves to the Reference Case tab, replacing the tab that Init
        /// selected.
        /// </summary>
        public void InitFromReferenceCase(WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisMeterView meter, WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisReferenceCaseView rc, WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisSubMeterView submeterview) {
            this.SubMeterView = submeterview;
            this.Init(meter);
            this.ShowReferenceCase(meter, rc, submeterview);
        }
       
        /// <summary>
        /// Loads a case into the editing fields, selects its first set so that set's limits appear,
        /// and switches to tab index 1. With no sets, SelectedReferenceSet keeps whatever value it
        /// had before.
        /// </summary>
        public void ShowReferenceCase(WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisMeterView meterview, WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisReferenceCaseView rc, WPF.PL.WPFMain.Windows.Main.DataVisualization.DataVisSubMeterView submeterview) {
            this.MeterView = meterview;
            this.SubMeterView = submeterview;
            this.CurrentReferenceCase = rc;
            this.ReferenceCaseName = this.CurrentReferenceCase.Name;
            this.CaseType = this.CurrentReferenceCase.CaseType;
            this.DataContext = this;
            this.newGrdReferenceSets.SelectedIndex = 0;
            if (this.CurrentReferenceCase != null && this.CurrentReferenceCase.ReferenceSets.Count > 0) {
                this.SelectedReferenceSet = this.CurrentReferenceCase.ReferenceSets[0];
            }
            this.dtcMain.SelectedIndex = 1;
        }
        #endregion

        // ========================
        // Data collection
        // ========================
        #region Data Collection
        private DataVisLogView GetDataVisLogViewFromExistingFile(String fileName) {
            // Opens an existing log file in a new logging session and wraps it in a log view that
            // has no meter or sub-meter attached.
            DataVisLogView dvlv = null;
            if (dvlv == null) {
                // Create a logging session for the existing log file
                DataLoggingSession dls = new DataLoggingSession();
                dls.InitFromExistingFile(fileName, null, false);

                // Create a DataVisLogView for the logging session
                dvlv = new DataVisLogView(dls, null, null);
            }
            return dvlv;
        }

        /// <summary>
        /// Returns the first process conditions entry whose time lies within dtStart to dtEnd, both
        /// ends included; First throws InvalidOperationException when no entry falls in that range.
        /// </summary>
        private ProcessConditionsLogEntry GetProcessConditionsFromLog(DateTime dtStart, DateTime dtEnd) {
            return this.LogView.DataLoggingSession.Header.ProcessConditionsEntries.First(pce => pce.EntryTime >= dtStart && pce.EntryTime <= dtEnd);
        }

        /// <summary>
        /// Turns one closed segment into a stored ReferenceSet. A test manager reads this log
        /// between the segment's start and end, the first VOG accumulator gives the mean and
        /// standard deviation, and the set is added to the case and saved. Default limit vectors
        /// are then built and their targets filled from the set, followed by a second save. The
        /// returned view wraps the stored set.
        /// </summary>
        public DataVisReferenceSetView BuildReferenceSetFromCalibrationSegment(DataVisReferenceCaseView dvrcv, LogSegment cls, PrireRia.Meters.Meter meter) {
            DataVisReferenceSetView dvrsv = null;
            ReferenceCase rc = dvrcv.ReferenceCase;
            // A segment with no EndTime is still open and yields null.
            if (cls.EndTime.HasValue == true) {
                PathConfigurations pathConfig = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(this.LogView.DataLoggingSession.Header.MeterType);
                String unit = this.LogView.DataLoggingSession.Tags.Unit;

                // Accumulators are read right after ResetAccumulators and InitLimitsAndResults, so
                // the values must be ready once these calls return.
                LogFileHealthCareTestManager man = new LogFileHealthCareTestManager(this.LogView.DataLoggingSession, cls.StartTime, cls.EndTime.Value, this.MeterView.Meter.MCE, pathConfig, unit, true);
                man.Meter = this.MeterView.Meter;
                man.ResetAccumulators();
                man.InitLimitsAndResults(true);

                // calculate average VOG
                double ivog = ((List<WPFIssTagAccumulator>)man.Accumulators["VOG"])[0].Average;
                // Only the first accumulator in the VOG list is used; its StdDev becomes the set's
                // VOGStdDev.
                double istdvog = ((List<WPFIssTagAccumulator>)man.Accumulators["VOG"])[0].StdDev;
                // For a log in "US" units, both mean and spread go through ConvertFeetToMeters, so
                // every stored set carries VOG in one unit.
                if (unit == "US") {
                    ivog = ConversionFactors.ConvertFeetToMeters(ivog);
                    istdvog = ConversionFactors.ConvertFeetToMeters(istdvog);
                }

                // create a new HealthcareModel reference set and associate it with the current reference case's healthcare model reference case
                ReferenceSet rs = this.MeterView.Meter.MCE.CreateObject<ReferenceSet>();
                rs.VOG = ivog;
                rs.VOGStdDev = istdvog;
                rs.ReferenceCase_ID = rc.ID;
                rs.TestRun_ID = -1;

                // The first save stores the set itself; the second one below stores the limit
                // vectors built for it and the targets UpdateTestLimits writes into them.
                rc.ReferenceSets.Add(rs);
                this.MeterView.Meter.MCE.SaveChanges();

                // build the default limit vectors for the new reference set
                this.MeterView.Meter.ReferenceCaseManager.BuildDefaultLimitVectors(rs);

                // the following update the Result, Target attribute of the LimitVectors
                this.MeterView.Meter.ReferenceCaseManager.UpdateTestLimits(rs, true);

                this.MeterView.Meter.MCE.SaveChanges();

                // The view is built on the same MCE context that holds the saved set.
                dvrsv = new DataVisReferenceSetView(this.MeterView.Meter.MCE, rs);

            }
            return dvrsv;
        }

        /// <summary>
        /// Copies one log entry's pressures, temperatures, compressibility, density, VOS and gas
        /// components into a ProcessConditions object. Every unit string is left empty, and
        /// components are numbered from 0 in the entry's order, e.g. three components become 0, 1
        /// and 2.
        /// </summary>
        private static ProcessConditions BuildProcessConditionsFromLogEntry(ProcessConditionsLogEntry pcs) {
            ProcessConditions pc = new ProcessConditions() { Pressure = pcs.Pressure,
                BasePressure = pcs.BasePressure,
                PressureUnit = string.Empty,
                Temperature = pcs.Temperature,
                BaseTemperature = pcs.BaseTemperature,
                TemperatureUnit = string.Empty,
                LineCompressability = pcs.LineCompressibility,
                LineDensity = pcs.LineDensity,
                LineDensityUnit = string.Empty,
                VOS = pcs.VOS,
                VOSUnit = string.Empty,
            };

            ColGasComposition gl = pcs.GasComponents;
            int i = 0;
            foreach (ClsGasComponent c in gl) {
                pc.GasComponents.Add(new EvdeNia.GasComponent(i++, c.ComponentName, c.ComponentAcronym, c.MolPercent));
            }
            return pc;
        }
        #endregion

        /// <summary>
        /// Enabled while the session is Running or Paused, so the same button also resumes a paused
        /// log.
        /// </summary>
        private void cmdPauseDataCollection_OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            if (this.LogView != null) {
                if (this.LogView.DataLoggingSession.Running == true || this.LogView.DataLoggingSession.Paused == true) {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Toggles on State: STARTED pauses, PAUSED resumes, and any other state does nothing. A
        /// failure is shown to the user with the exception message.
        /// </summary>
        private void cmdPauseDataCollection_OnExecuted(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.LogView != null) {
                    if (this.LogView.DataLoggingSession.State == DataLoggingSession.LogState.STARTED) {
                        this.LogView.DataLoggingSession.Pause();
                    }
                    else if (this.LogView.DataLoggingSession.State == DataLoggingSession.LogState.PAUSED) {
                        this.LogView.DataLoggingSession.Resume();
                    }
                }
            }
            catch (Exception ex) {
                MidafenMessageBox.ShowDialog(this.mLanguage.GetText("Errorpausinglognewline") + ex.Message, this.mLanguage.GetText("Errorpausinglog"), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Uses the same condition as Pause, so a paused log can be stopped without resuming it
        /// first.
        /// </summary>
        private void cmdEndDataCollection_OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            if (this.LogView != null) {
                if (this.LogView.DataLoggingSession.Running == true || this.LogView.DataLoggingSession.Paused == true) {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Stops the session. Generate Reference Case and Begin Data Collection are enabled only
        /// when LogView.State is STOPPED.
        /// </summary>
        private void cmdEndDataCollection_OnExecuted(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.LogView != null) {
                    this.LogView.DataLoggingSession.Stop();
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
                MidafenMessageBox.ShowDialog(this.mLanguage.GetText("Errorstoppinglognewline") + ex.Message, this.mLanguage.GetText("Errorstoppinglog"), MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Needs a connected meter and either no log yet or a stopped one, so a second log cannot
        /// start while one is running or paused.
        /// </summary>
        private void cmdBeginDataCollection_OnCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            if (this.MeterView != null && this.MeterView.IsConnectedToMeter == true) {
                if (this.LogView == null || this.LogView.State == DataLoggingSession.LogState.STOPPED) {
                    e.CanExecute = true;
                    return;
                }
            }
            e.CanExecute = false;
        }


        /// <summary>
        /// Asks for a .dat file in the meter's data log folder, defaulting to the meter name plus a
        /// file-name-safe timestamp. A view for that path in the meter's logging manager is reused
        /// only if it is STARTED; otherwise a new session is created, any manager view with the
        /// same session name is replaced by one carrying this screen's SubMeterView, and that view
        /// becomes LogView.
        /// </summary>
        private void cmdBeginDataCollection_OnExecuted(object sender, ExecutedRoutedEventArgs e) {
            try
            {
                DirectoryInfo dirLogFolderInfo = new DirectoryInfo(PrireRia.Utils.Utils.GetDataLogFolderPath(this.MeterView.Meter));
                PrireRia.Utils.Utils.EnsureDirectoryExists(dirLogFolderInfo.FullName);

                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDirectory = dirLogFolderInfo.FullName;
                dialog.Filter = this.mLanguage.GetText("DataLog");
                dialog.FileName = string.Format("{0}_{1}.dat", this.MeterView.Name, PrireRia.Utils.Utils.ConvertToFileNameDate(System.DateTime.Now.ToString(PrireRia.Utils.Utils.Info)));
                
                // Cancel returns false, which leaves LogView and its segments untouched.
                if (dialog.ShowDialog().Value == true) {
                    // Clears the segments of the previous log view before switching logs.
                    if (this.LogView != null && this.LogView.CalibrationSegments != null) {
                        this.LogView.CalibrationSegments.Clear();
                    }

                    // Stays true unless the matching view is already STARTED; a matching view in
                    // any other state is still replaced by a new session below.
                    bool bNewLog = true;
                    foreach (DataVisLogView dvlv in this.MeterView.Meter.DataLoggingManager.LogViews) {
                        if (dvlv.FilePath == dialog.FileName) {
                            this.LogView = dvlv;
                            if (this.LogView.State == DataLoggingSession.LogState.STARTED) {
                                bNewLog = false;
                            }
                            break;
                        }
                    }
                    
                    if (bNewLog == true) {
                        DataLoggingSession dls = this.MeterView.Meter.DataLoggingManager.NewLog(dialog.FileName, this.MeterView.Meter, this.MeterView.Meter.SubMeters[0], false, false, false);
                        // Removing any view with the same session name keeps one view per session
                        // in LogViews before this screen's view is added.
                        foreach (DataVisLogView dv in this.MeterView.Meter.DataLoggingManager.LogViews) {
                            if (dv.DataLoggingSession.Name == dls.Name) {
                                this.MeterView.Meter.DataLoggingManager.LogViews.Remove(dv);
                                break;
                            }
                        }
                      
                        // SubMeterView must be set here, because its SubMeter is read for the new
                        // view.
                        DataVisLogView dvlv = new DataVisLogView(dls, this.MeterView.Meter, this.SubMeterView.SubMeter);
                        this.MeterView.Meter.DataLoggingManager.LogViews.Add(dvlv);
                        this.LogView = dvlv;
                    }
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
                MidafenMessageBox.ShowDialog(this.mLanguage.GetText("Errorcreatinglognewline") + ex.Message, this.mLanguage.GetText("Errorcreatinglog"), MessageBoxButton.OK);
            }
        }

        private void AddProcessConditions() {
            DateTime dt = System.DateTime.Now;
            if (this.mProcessConditionsCache == null) {
                Preferences pref = this.MeterView.Meter.Preferences;
                this.mProcessConditionsCache = new AGA10Data(this.mLanguage) {
                    BasePressure = System.Convert.ToDouble(pref.DefaultPressValue),
                    Pressure = System.Convert.ToDouble(pref.DefaultPressValue),
                    PressureType = pref.PressureType,
                    BaseTemperature = System.Convert.ToDouble(pref.DefaultTempValue),
                    AtmosphericPressure = string.IsNullOrEmpty(pref.AtmosphericPressure) ? 14.696 : System.Convert.ToDouble(pref.AtmosphericPressure),
                    Units =  this.MeterView.Meter.Units
                };
            }

            GasCompWindow gcw = new GasCompWindow();
            string header = this.mLanguage.GetText("ReferenceCase") + " - " + this.MeterView.Meter.Name;
            gcw.Title = header;
            gcw.Meter = this.MeterView.Meter;
            gcw.WindowTitle =  header;
            gcw.processCondiditions.Init(this.MeterView.Meter, this.mProcessConditionsCache);
            gcw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (gcw.ShowDialog() == true) {
                this.LogView.DataLoggingSession.AddProcessConditionsEntry(gcw.processCondiditions.GasComp, gcw.processCondiditions.PressureType, gcw.processCondiditions.BasePressure, gcw.processCondiditions.BaseTemperature, gcw.processCondiditions.Pressure, gcw.processCondiditions.Temperature, gcw.processCondiditions.Units, dt);
                this.UpdateProcessConditionsCache(gcw.processCondiditions);
            }
        }

        /// <summary>
        /// Copies the dialog's values into the cache, passing base temperature through ConvertFtoC
        /// and line pressure through ConvertPsiToBar, while line temperature, base pressure and the
        /// rest are copied unchanged.
        /// </summary>
        private void UpdateProcessConditionsCache(HealthCare_ProcessConditions hcpc) {
            this.mProcessConditionsCache.GasComp = hcpc.GasComp;
            this.mProcessConditionsCache.PressureType = hcpc.PressureType;
            this.mProcessConditionsCache.BasePressure = hcpc.BasePressure;
            this.mProcessConditionsCache.BaseTemperature = ConversionFactors.ConvertFtoC(hcpc.BaseTemperature);
            this.mProcessConditionsCache.Pressure = ConversionFactors.ConvertPsiToBar(hcpc.Pressure);
            this.mProcessConditionsCache.Temperature = hcpc.Temperature;
            this.mProcessConditionsCache.Units = hcpc.Units;
        }

        /// <summary>
        /// Needs a STARTED log and no running segment, so a paused log cannot open a segment.
        /// </summary>
        private void CmdMarkSegmentStart_OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            if (this.LogView != null && this.LogView.State == DataLoggingSession.LogState.STARTED && this.RunningSegment == null) {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Failures are only written to the exception log; no dialog is shown.
        /// </summary>
        private void CmdMarkSegmentStart_OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            try {
                this.DoSegmentStart();
               
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }


        /// <summary>
        /// Enabled whenever a segment is running, even if the log has since been paused or stopped.
        /// </summary>
        private void cmdMarkSegmentEnd_OnCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            if (this.LogView != null && this.RunningSegment != null) {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }



        /// <summary>
        /// Failures are only written to the exception log, as with segment start.
        /// </summary>
        private void cmdMarkSegmentEnd_OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            try {
                this.DoSegmentEnd();
             
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Opens a segment at the current time, using the live MeasVLine value as its starting VOG.
        /// The handler is removed before it is added, so repeated starts leave one subscription and
        /// the auto-end check runs once per update. The segment is then looked up in
        /// CalibrationSegments by its exact start time, and First throws if none matches.
        /// </summary>
        private void DoSegmentStart() {
            DateTime dt = System.DateTime.Now;
            double vog = System.Convert.ToDouble(((IssTag)this.LogView.DataLoggingSession.Tags["MeasVLine"]).TagValue);
            this.LogView.DataLoggingSession.DataUpdated -= new DataLoggingSession.DataUpdated_Handler(this.DataLoggingSession_DataUpdated);
            this.LogView.DataLoggingSession.DataUpdated += new DataLoggingSession.DataUpdated_Handler(this.DataLoggingSession_DataUpdated);
            // A null end time keeps the segment open until DoSegmentEnd sets EndTime on it.
            this.LogView.DataLoggingSession.Header.AddLogSegment(dt, null, vog, string.Empty, 0);
            this.RaisePropertyChanged("LogView");
            this.RunningSegment = this.LogView.CalibrationSegments.First(lsv => lsv.StartTime == dt);
            this.RaisePropertyChanged("RunningSegment");
        }

        /// <summary>
        /// Unsubscribes first so later updates cannot end the segment again, then stamps the end
        /// with the current time, not the time of the last record. Clearing RunningSegment enables
        /// Mark Segment Start again. InvalidateRequerySuggested runs through the control's
        /// Dispatcher so the buttons re-check CanExecute at once, also when this is reached from
        /// DataUpdated rather than from a button.
        /// </summary>
        private void DoSegmentEnd() {
            this.LogView.DataLoggingSession.DataUpdated -= new DataLoggingSession.DataUpdated_Handler(this.DataLoggingSession_DataUpdated);
            // Once EndTime is set, BuildReferenceSetFromCalibrationSegment builds a set from this
            // segment instead of returning null.
            this.RunningSegment.LogSegment.EndTime = DateTime.Now;
            this.RunningSegment = null;
            this.RaisePropertyChanged("RunningSegment");
            this.RaisePropertyChanged("LogView");
            this.Dispatcher.Invoke(new Action(CommandManager.InvalidateRequerySuggested));
        }

        /// <summary>
        /// Runs for each logged update while a segment is subscribed, refreshing bindings through
        /// LogView and checking the auto-end rule; errors go only to the exception log.
        /// </summary>
        public void DataLoggingSession_DataUpdated(object sender, DataUpdatedEventArgs e) {
            try {
                this.RaisePropertyChanged("LogView");
                
                // With NumSegmentPoints 60, a RecordCount of 59 gives 59 > 59, false, and the
                // segment stays open; 60 gives true and the segment ends.
                if (this.AutoEndSegment == true && this.RunningSegment != null && this.RunningSegment.RecordCount > this.NumSegmentPoints - 1) {
                    this.DoSegmentEnd();
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Needs a stopped log with at least one segment; the Min call in
        /// CreateReferenceCaseFromLog relies on that count.
        /// </summary>
        private void cmdGenReferenceCase_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            if (this.LogView != null && this.LogView.CalibrationSegments != null && this.LogView.CalibrationSegments.Count > 0 
                && this.LogView.State == DataLoggingSession.LogState.STOPPED) {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Finds or creates the case, then builds one set per segment. A meter case named like
        /// ReferenceCaseName is reused only if it has no sets; otherwise a new case is created from
        /// the meter name and the lowest segment VOG, its name is copied into ReferenceCaseName,
        /// and it is added to the meter's list. The case view is looked up in the first sub-meter's
        /// list, each new set is added to every sub-meter's view of the case, and the context is
        /// saved once at the end.
        /// </summary>
        private DataVisReferenceCaseView CreateReferenceCaseFromLog() {
            ReferenceCase rc = null;
            DataVisReferenceCaseView dvrcv = null;
            // Lowest segment VOG, e.g. segments at 3.2, 5.1 and 7.8 give 3.2; Min throws on an
            // empty list, which CanExecute rules out.
            double iFlow = this.LogView.CalibrationSegments.Min(cs => cs.VOG);
            if (this.LogView.Units == "US") {
                iFlow = ConversionFactors.ConvertFeetToMeters(iFlow);
            }
            ReferenceCase undefinedRefCase = null;
            foreach (ReferenceCase r in this.MeterView.Meter.ReferenceCases) {
                if (r.Name == this.ReferenceCaseName) {
                    undefinedRefCase = r;
                    break;
                }
            }
            bool bAddDefCase = false;
            // A same-named case that already has sets is not reused; a new case is created beside
            // it.
            if (undefinedRefCase != null && undefinedRefCase.ReferenceSets.Count == 0 ) {
                rc = undefinedRefCase;
            }
            else {
                rc = this.MeterView.Meter.ReferenceCaseManager.CreateReferenceCase(this.MeterView.Name, iFlow);
                this.ReferenceCaseName = rc.Name;
                bAddDefCase = true;
            }
            if (rc != null) {
                this.CurrentReferenceCase = dvrcv;
                if (bAddDefCase == true) {
                    this.MeterView.Meter.ReferenceCases.Add(rc);
                }
                // Only the first child is used to find the case view here; First throws if its
                // list holds no view for rc. If that child is not a sub-meter view, nothing is
                // built and null is returned.
                DataVisSubMeterView subMeter = this.MeterView.Children[0] as DataVisSubMeterView;
                if (subMeter != null) {
                    dvrcv = subMeter.ReferenceCaseList.Items.First(rcv => rcv.ReferenceCase == rc);
                    this.CurrentReferenceCase = dvrcv;

                    // Keeps the Data Collection tab while sets are built; ShowReferenceCase later
                    // moves to the Reference Case tab.
                    this.dtcMain.SelectedIndex = 0;
                    if (this.CurrentReferenceCase != null && this.CurrentReferenceCase.ReferenceSets != null && this.CurrentReferenceCase.ReferenceSets.Count > 0) {
                        this.SelectedReferenceSet = this.CurrentReferenceCase.ReferenceSets[0];
                    }
                   
                    if (dvrcv != null) {
                        foreach(CalibrationLogSegmentView seg in this.LogView.CalibrationSegments) {
                            DataVisReferenceSetView refset = this.BuildReferenceSetFromCalibrationSegment(dvrcv, seg.LogSegment, this.MeterView.Meter );
                            // Add it to all Views that have ReferenceCases
                            for (int i = 0; i < this.MeterView.Children.Count; i++) {
                                DataVisSubMeterView dvsmv = this.MeterView.Children[i] as DataVisSubMeterView;
                                if (dvsmv != null) {
                                    dvrcv = dvsmv.ReferenceCaseList.Items.First(urcv => urcv.ReferenceCase == rc);
                                    dvrcv.ReferenceSets.Add(refset);
                                }
                            }
                        }
                    }
                }
                this.MeterView.Meter.MCE.SaveChanges();
            }
            return dvrcv;
        }


        /// <summary>
        /// Shows a wait cursor during the build, then clears and resets DataContext so every
        /// binding re-reads CurrentReferenceCase, which raises no change of its own. The cursor
        /// returns to the arrow on success and on failure.
        /// </summary>
        private void cmdGenReferenceCase_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            try
            {
                this.Cursor = Cursors.Wait;
                DataVisReferenceCaseView dvrcv = this.CreateReferenceCaseFromLog();
                if (dvrcv != null) {
                    this.DataContext = null;
                    this.DataContext = this;
                    this.ShowReferenceCase(this.MeterView, dvrcv, this.SubMeterView);
                }
            }
            catch (Exception ex) {
                this.Cursor = Cursors.Arrow;
                MidafenMessageBox.ShowDialog(this.mLanguage.GetText("Anerrorhasoccuredgeneratingareferencecase") + ex.Message,
                    this.mLanguage.GetText("ErrorGeneratingReferenceCase"),
                    MessageBoxButton.OK);
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Needs a selected row in the sets grid.
        /// </summary>
        private void cmdDeleteReferenceSet_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            if (this.newGrdReferenceSets.SelectedIndex >= 0) {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// After confirmation, removes the selected view from the case and deletes its entity
        /// through a ReferenceCaseManager built on the meter's context, the same context Save
        /// commits and RemoveReferenceCaseItems rolls back. A set added in this session is just
        /// dropped from addedreferencesets; any other set is remembered so undo can put it back.
        /// </summary>
        private void cmdDeleteReferenceSet_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            try {
                if (MidafenMessageBox.ShowDialog(this.mLanguage.GetText("AreyousureyouwanttodeletetheselectedReferenceSet"), 
                        this.mLanguage.GetText("ConfirmDelete"),
                        MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                    DataVisReferenceSetView refSetView = this.newGrdReferenceSets.SelectedItem as DataVisReferenceSetView;
                    if (refSetView != null) {
                        this.CurrentReferenceCase.ReferenceSets.Remove(refSetView);
                        ReferenceCaseManager rcm = new ReferenceCaseManager(this.MeterView.Meter.MCE);
                        rcm.DeleteReferenceSet(refSetView.ReferenceSet);

                        if (this.addedreferencesets.Contains(refSetView)) {
                            this.addedreferencesets.Remove(refSetView);
                        }
                        else {
                            this.removedreferencesets.Add(refSetView);
                        }
                    }
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Needs a loaded case, since the new set is built onto it.
        /// </summary>
        private void cmdNewReferenceSet_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            if (this.CurrentReferenceCase != null) {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Builds a blank set on the current case for the meter type, giving BuildReferenceCase the
        /// pending added list. It is selected in the grid and in SelectedReferenceSet so its limits
        /// show, and it is tracked as added until Save or Reset.
        /// </summary>
        private void cmdNewReferenceSet_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            try {
                DataVisReferenceSetView refSetView = new DataVisReferenceSetView(this.MeterView.Meter.MCE);
                refSetView.BuildReferenceCase(this.CurrentReferenceCase.ReferenceCase, this.MeterView.Meter.MeterType, this.addedreferencesets);
                this.CurrentReferenceCase.ReferenceSets.Add(refSetView);
                this.newGrdReferenceSets.SelectedItem = refSetView;
                this.SelectedReferenceSet =refSetView;
                this.addedreferencesets.Add(refSetView);
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Needs a selected row to copy from.
        /// </summary>
        private void cmdCopyReferenceSet_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            if (this.newGrdReferenceSets.SelectedIndex >= 0) {
                e.CanExecute = true;
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Copies the selected set onto the same case for the meter type; the copy is selected and
        /// tracked as added like a new set.
        /// </summary>
        private void cmdCopyReferenceSet_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
            try {
                DataVisReferenceSetView refSetView = this.newGrdReferenceSets.SelectedItem as DataVisReferenceSetView;
                if (refSetView != null) {
                    DataVisReferenceSetView copyrefSetView = new DataVisReferenceSetView(this.MeterView.Meter.MCE);
                    copyrefSetView.CopyReferenceCase(this.CurrentReferenceCase.ReferenceCase, this.MeterView.Meter.MeterType, refSetView, this.addedreferencesets);
                    this.CurrentReferenceCase.ReferenceSets.Add(copyrefSetView);
                    this.newGrdReferenceSets.SelectedItem = copyrefSetView;
                    this.SelectedReferenceSet = copyrefSetView; 

                    this.addedreferencesets.Add(copyrefSetView);
                }
            }
            catch (Exception ex) {
                PrireRia.Utils.Utils.WriteException(ex, string.Empty);
            }
        }


        /// <summary>
        /// Runs when the Target box loses focus. Text that parses as a double under the current
        /// culture becomes Result, and all four limits are recomputed from their factors; text that
        /// does not parse leaves Result and limits unchanged. Only the Target column wires
        /// LostFocus, so editing a +/- factor does not recompute limits here.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e) {
            TextBox txt = sender as TextBox;
            if (txt != null) {
                DataVisCalTestView verf = txt.DataContext as DataVisCalTestView;
                double txtval;
                if (verf != null) {
                    if (double.TryParse(txt.Text, out txtval) == true) {
                        verf.Result = txtval;
                        verf.UpdateLimitValue(verf.AlarmHigh);
                        verf.UpdateLimitValue(verf.WarnHigh);
                        verf.UpdateLimitValue(verf.AlarmLow);
                        verf.UpdateLimitValue(verf.WarnLow);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the limit row whose box took focus. The cell boxes bind paths such as
        /// AlarmHigh.LimitFactor on the row item, so their DataContext is normally the row's test
        /// view, which the else branch selects.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e) {
            TextBox txt = sender as TextBox;
            if (txt != null) {
                DataVisCalLimitView txtlim = txt.DataContext as DataVisCalLimitView;
                if (txtlim != null) {
                    this.newGrdReferenceSetLimits.SelectedItem = txtlim;
                }
                else {
                    this.newGrdReferenceSetLimits.SelectedItem = txt.DataContext;
                }
            }

            DataVisCalTestView selectedVerfResultAndLimit = this.newGrdReferenceSetLimits.SelectedItem as DataVisCalTestView;
            if (selectedVerfResultAndLimit != null) {
                this.oldtestname = selectedVerfResultAndLimit.TestName;
            }
        }


        /// <summary>
        /// Wired on the sets grid and on its cell elements. From a cell box the sender is the box;
        /// on the grid, focus bubbling up from a cell box arrives as OriginalSource, and focus on a
        /// row container arrives as a ListViewItem whose Content is the set.
        /// </summary>
        private void newGrdReferenceSets_GotFocus(object sender, RoutedEventArgs e) {
            TextBox txt = sender as TextBox;
            if (txt != null) {
                this.newGrdReferenceSets.SelectedItem = txt.DataContext;
                this.SetCurrentSelect(txt.DataContext);
            }
            else {
                TextBox originaltxt = e.OriginalSource as TextBox;
                if (originaltxt != null) {
                    this.newGrdReferenceSets.SelectedItem = originaltxt.DataContext;
                    this.SetCurrentSelect(originaltxt.DataContext);
                }
                else {                    
                    ListViewItem item = e.OriginalSource as ListViewItem;
                    if (item != null) {
                        this.SetCurrentSelect(item.Content);
                    }
                }
            }            
        }

        /// <summary>
        /// Items that are not reference sets, or null, leave SelectedReferenceSet unchanged.
        /// </summary>
        private void SetCurrentSelect(object item) {
            if (item != null) {
                DataVisReferenceSetView dvrsv = item as DataVisReferenceSetView;
                if (dvrsv != null) {
                    this.SelectedReferenceSet = dvrsv;
                }
            }
        }

        /// <summary>
        /// Copies the edited name and type onto the view and its entity, lets the view write factor
        /// and limit edits into the entities, commits the shared context, then syncs added and
        /// removed sets into the first sub-meter's case view. The tracking lists are cleared only
        /// if all of this succeeds; on failure they remain, so Reset still knows what to undo. The
        /// outcome dialog is shown from finally.
        /// </summary>
        private void SaveReferenceCaseButton_Click(object sender, RoutedEventArgs e) {
            bool success = true;
            if (this.CurrentReferenceCase != null) {
                try {
                    // Update the reference case
                    this.CurrentReferenceCase.Name = this.ReferenceCaseName;
                    this.CurrentReferenceCase.CaseType = this.CaseType;
                    this.CurrentReferenceCase.ReferenceCase.Name = this.ReferenceCaseName;
                    this.CurrentReferenceCase.ReferenceCase.CaseType = this.CaseType;
                    this.CurrentReferenceCase.UpdateReferenceFactors();
                    this.CurrentReferenceCase.UpdateReferenceLimits();
                    this.MeterView.Meter.MCE.SaveChanges();

                    // Verify all added and removed reference sets are reflected in the MeterView's list
                    this.VerifyReferenceCaseItems();
                    this.addedreferencesets.Clear();
                    this.removedreferencesets.Clear();
                }
                catch (Exception ex) {
                    PrireRia.Utils.Utils.WriteException(ex, string.Empty);
                    success = false;
                }
                finally {
                    if (success) {
                        MidafenMessageBox.ShowDialog(this.mLanguage.GetText("ReferenceCaseExportSuccessMessage"),
                                    this.mLanguage.GetText("ReferenceCaseSaved"),
                                    MessageBoxButton.OK);
                    }
                    else {
                        MidafenMessageBox.ShowDialog(this.mLanguage.GetText("ReferenceCaseExportFailedMessage"),
                                    this.mLanguage.GetText("ReferenceCaseSaved"),
                                    MessageBoxButton.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Restores name and type from the case view, has the view reset its case and limits, rolls
        /// back pending changes in the context, then reverses the session's set additions and
        /// deletions in the view.
        /// </summary>
        private void ResetReferenceCaseButton_Click(object sender, RoutedEventArgs e) {
            if (this.CurrentReferenceCase != null) {
                this.ReferenceCaseName = this.CurrentReferenceCase.Name;
                this.CaseType = this.CurrentReferenceCase.CaseType;
                this.CurrentReferenceCase.ResetReferenceCase();
                this.CurrentReferenceCase.ResetTestLimits();
                this.RemoveReferenceCaseItems(MeterView.Meter.MCE);
                this.UndoReferenceCaseChanges();
            }
        }

        /// <summary>
        /// Discards unsaved context changes and set list edits like Reset, but leaves the name and
        /// type fields alone. MeterView must be set.
        /// </summary>
        public void ClosingReferenceVectors2() {
            this.RemoveReferenceCaseItems(MeterView.Meter.MCE);
            this.UndoReferenceCaseChanges();
        }
       
        /// <summary>
        /// Added sets are taken out and deleted ones are appended back, so a restored set may end
        /// up at a different position in the grid.
        /// </summary>
        private void UndoReferenceCaseChanges() {
            foreach (DataVisReferenceSetView dvrsv in addedreferencesets) {
                this.CurrentReferenceCase.ReferenceSets.Remove(dvrsv);
            }

            foreach (DataVisReferenceSetView dvrsv in removedreferencesets) {
                this.CurrentReferenceCase.ReferenceSets.Add(dvrsv);
            }

            this.addedreferencesets.Clear();
            this.removedreferencesets.Clear();           
        }

        /// <summary>
        /// Makes the edited case view and the view with the same case ID in the first sub-meter's
        /// list agree with the session's additions and removals. The Contains checks keep a set
        /// from being added twice, e.g. when CurrentReferenceCase is the same object found in that
        /// list. The cast throws if the first child is not a sub-meter view, and Save then reports
        /// failure.
        /// </summary>
        private void VerifyReferenceCaseItems() {
            ObservableCollection<DataVisReferenceCaseView> dvrcv = ((DataVisSubMeterView)MeterView.Children[0]).ReferenceCaseList.Items;

            foreach (DataVisReferenceSetView dvrsv in this.addedreferencesets) {
                if (!CurrentReferenceCase.ReferenceSets.Contains(dvrsv)) {
                    CurrentReferenceCase.ReferenceSets.Add(dvrsv);
                }
            }

            bool bfound = false;
            foreach (DataVisReferenceCaseView item in dvrcv) {
                if (item.ReferenceCase.ID == CurrentReferenceCase.ReferenceCase.ID) {
                    bfound = true;
                    foreach (DataVisReferenceSetView dvrsv in this.addedreferencesets) {
                        if (!item.ReferenceSets.Contains(dvrsv)) {
                            item.ReferenceSets.Add(dvrsv);
                        }
                    }
                    break;
                }

                if (bfound == true) {
                    break;
                }
            }

            foreach(DataVisReferenceSetView dvrsv in this.removedreferencesets) {
                if (this.CurrentReferenceCase.ReferenceSets.Contains(dvrsv)) {
                    this.CurrentReferenceCase.ReferenceSets.Remove(dvrsv);
                }
            }

            bfound = false;
            foreach(DataVisReferenceCaseView item in dvrcv) {
                if (item.ReferenceCase.ID == this.CurrentReferenceCase.ReferenceCase.ID) {
                    bfound = true;
                    foreach (DataVisReferenceSetView dvrsv in this.removedreferencesets) {
                        if (item.ReferenceSets.Contains(dvrsv)) {
                            item.ReferenceSets.Remove(dvrsv);
                        }
                    }
                    break;
                }
                if (bfound == true) {
                    break;
                }
            }
        }
      
        /// <summary>
        /// Rolls back unsaved work in the context. Entities added since the last save are deleted,
        /// which for Added entries detaches them; entries marked Deleted are set back to Unchanged,
        /// so the next save leaves their rows as they are; modified entities are overwritten with
        /// database values through Refresh with StoreWins. This touches every pending change in the
        /// context, not only reference sets.
        /// </summary>
        public void RemoveReferenceCaseItems(HealthCareDataModel.MeasConEntities2 MCE) {
            foreach (ObjectStateEntry entry in MCE.ObjectStateManager.GetObjectStateEntries(EntityState.Added)) {
                if (entry.State == EntityState.Added) {
                    MCE.DeleteObject(entry.Entity);
                }
            }
            var deletes = MCE.ObjectStateManager.GetObjectStateEntries(EntityState.Deleted);
            foreach (ObjectStateEntry entry in deletes) {
                if (entry.State == EntityState.Deleted) {
                    entry.ChangeState(EntityState.Unchanged);
                }
            }
            foreach (ObjectStateEntry entry in MCE.ObjectStateManager.GetObjectStateEntries(EntityState.Modified)) {
                if (entry.State == EntityState.Modified) {
                    MCE.Refresh(RefreshMode.StoreWins, entry.Entity);
                }
            }
        }

        /// <summary>
        /// Raised through RaisePropertyChanged for the properties bound in the markup.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name string must match the bound property name exactly, or WPF will not refresh that
        /// binding.
        /// </summary>
        private void RaisePropertyChanged(string property) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
