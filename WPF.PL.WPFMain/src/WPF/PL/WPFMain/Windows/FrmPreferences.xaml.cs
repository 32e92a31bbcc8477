/*
 * Lets the user edit application-wide or per-meter preferences in a WPF window that is its own
 * data source. Each constructor copies values from a Preferences object into bound properties, and
 * every property setter writes straight back into that same object, so the window and mPreferences
 * stay in step while the user types. Pressure, temperature and velocity are shown in the chosen
 * unit system but kept in mPreferences in bar, Celsius and metres per second; ConvertToUnits
 * converts them for display and SaveGeneral converts them back. The OK button calls SaveGeneral,
 * which rounds, stores and saves the values, and after a language change also rewrites display
 * names in a SQLite database; with a connected meter it then pushes the preferences to the meter's
 * test managers. The load and mCodeChange flags let the unit radio-button handlers tell a check
 * made by a constructor from a user click.
 */
namespace WPF.PL.WPFMain.Windows
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SQLite;
    using System.Diagnostics;
    using System.IO;
    using Path = System.IO.Path;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Xml;
    using CustomControls;
    using Midafen.Languages;
    using PrireRia;
    using PrireRia.Meters;
    using PrireRia.Parm;
    using PrireRia.Utils;
    using HealthCareDataModel;
    using Styles;
    using WPF.PL.WPFMain.Windows.Main;

    public partial class FrmPreferences : SonicWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of every caption and message text; each constructor fills it from the LangNew
        /// resource before any other step, and ConvertDBLangauge also uses it to look up the
        /// display name for each database key.
        /// </summary>
        [NonSerialized]
        private LanguageManager mLanguage;
        /// <summary>
        /// The single Preferences object that every property setter writes into; it is fixed in the
        /// constructor, either freshly loaded from the preferences file or taken from the meter
        /// passed in.
        /// </summary>
        private readonly Preferences mPreferences;
        private string atmosphericPressure;
        private string configurationReportsfolder;
        private string defaultpressurevalue;
        private string defaulttempvalue;
        private string elstersupportemail;
        private string minimumvelocitylimit;
        private string gascompfolder;
        private string healthCareReportsfolder;
        /// <summary>
        /// Set when the language selection changes, or when LoadLanguages falls back to English;
        /// SaveGeneral reads it to decide whether to write the language globally and rewrite
        /// database display names, then clears it.
        /// </summary>
        private bool languagechanged;
        private string languagechoice;
        private string languageprefix;
        /// <summary>
        /// Stays false until the first unit radio-button Checked event; that first event only sets
        /// it to true, so the check a constructor makes does not assign Unit again and reconvert
        /// every value.
        /// </summary>
        private bool load;
        private string logfilesfolder;
        private string archivesfilesfolder;
        private string refcasefolder;
        private MeasConEntities2 mMce;
        private string metricpressureunits;
        /// <summary>
        /// Held as an int while the bound property exposes text; OkBtn_Click compares this number
        /// with each test manager's needed data point count.
        /// </summary>
        private int numberofdatapoints;
        private string parametersfolder;
        /// <summary>
        /// The constructors fill this field directly, skipping the setter's write-back;
        /// UpdatePressure later assigns it through the PressureType property.
        /// </summary>
        private string pressuretype;
        private string unit;
        private bool parametertree;
        private bool downloadmeterfiles;
        private bool threedchart;
        /// <summary>
        /// Backing int for the HealthScreenUpdates text property; it is 1 whenever the last text
        /// given could not be parsed.
        /// </summary>
        private int healthscreenupdates;
        private int servicescreenupdates;
        private bool backgroundsignals;
        private int backgroundsignalsamount;
        private int backgroundsignalstimer;
        private bool autoreconnect;
        private bool enginelogging;
        private bool caneditsharedparameters;

        /// <summary>
        /// Prevents any event except the initial load.
        /// </summary>
        private bool mCodeChange = true;

        /// <summary>
        /// Opens the global preferences with no meter: loads the preferences file, copies every
        /// value into the bound properties, then sets up pressure controls, unit labels, the
        /// language list and the restart button. Unit is never assigned here, so neither unit radio
        /// button is checked, SetPressureComboBox is not called and the pressure unit combo box
        /// stays empty, and mCodeChange keeps its initial true.
        /// </summary>
        public FrmPreferences()
        {
            InitializeComponent();
            // FindResource searches this window's resources and then the application's; if LangNew
            // is not a LanguageManagerEx the cast yields null and the GetText call on the next
            // line fails.
            mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            SetWindowTitle(mLanguage.GetText("Preferences"));
            WindowTitle = mLanguage.GetText("Preferences") + mLanguage.GetText("Global");
            Title = mLanguage.GetText("Preferences") + mLanguage.GetText("Global");

            // The cast assumes the application's main window is FrmMain and throws
            // InvalidCastException otherwise.
            mMce = ((FrmMain)Application.Current.MainWindow).MCE;

            // The window binds to itself, so every Binding path in the XAML names a property of
            // this class and NotifyPropertyChanged refreshes the matching control.
            this.DataContext = this;

            // Look for the PrefrencesFile, if not found, look for the file in the installation directory.
            mPreferences = new Preferences(true, string.Empty, false);

            // Each assignment runs a setter that writes the value back into mPreferences; Unit is
            // still null at this point, so the unit-dependent setters store the text unconverted
            // and nothing is changed by the round trip.
            GasCompFolder = mPreferences.GasCompFolder;
            LogFilesFolder = mPreferences.LogFolder;
            ArchivesFilesFolder = mPreferences.ArchiveFileFolder;
            RefCaseFolder = mPreferences.RefCaseFolder;
            HealthCareReportsFolder = mPreferences.HealthCareReportsFolder;
            ConfigurationReportsFolder = mPreferences.ConfigurationReportsFolder;
            ParametersFolder = mPreferences.ParametersFolder;
            MidafenSupportEmail = mPreferences.MidafenSupportEmailAddress;
            MinimumVelocity = mPreferences.MinimumVelocity;

            // Set before AtmosphericPressure because that setter branches on PressureType when
            // deciding how to store the value.
            pressuretype = mPreferences.PressureType;
            AtmosphericPressure = mPreferences.AtmosphericPressure;
            DefaultTempValue = mPreferences.DefaultTempValue;
            DefaultPressureValue = mPreferences.DefaultPressValue;
            NumberOfDataPoints = mPreferences.NumberOfDataPoints;
            LanguageChoice = mPreferences.Language;
            LanguagePrefix = mPreferences.LanguagePrefix;
            MetricPressureUnits = mPreferences.MetricPressureUnits;
            ParameterTree = mPreferences.ParameterTree;
            DownloadMeterFiles = mPreferences.DownloadMeterFiles;
            ThreeDChart = mPreferences.ThreeDChart;
            // Background signals always start off in this constructor, whatever was saved; the
            // setter writes false into mPreferences too, so saving keeps it off.
            BackgroundSignals = false;
            BackgroundSignalsAmount = mPreferences.BackgroundSignalsAmount;
            BackgroundSignalsTimer = mPreferences.BackgroundSignalsTimer;
            AutoReconnect = mPreferences.AutoReconnect;
            EngineLogging = mPreferences.EngineLogging;
            CanEditSharedParameters = mPreferences.CanEditSharedParameters;
            // The int preferences are turned into text because these properties parse strings; any
            // int prints as parsable text, so the fallback to 1 in the setters is not reached
            // here.
            HealthScreenUpdates = mPreferences.HealthScreenUpdates.ToString();
            ServiceScreenUpdates = mPreferences.ServiceScreenUpdates.ToString();
            languagechanged = false;
            // UpdatePressure checks the radio button that matches the stored pressure type, and
            // SetUnitLabels runs after it so the labels see the final PressureType.
            UpdatePressure();
            SetUnitLabels();
            // Must follow the LanguageChoice assignment, since LoadLanguages selects the combo box
            // item whose language matches it.
            this.LoadLanguages();
            this.InitMeterReboot();
        }
        
        /// <summary>
        /// Opens the global preferences in a unit system given as text, compared against "US" and
        /// "METRIC"; any other text checks no radio button. Unlike the parameterless constructor it
        /// assigns Unit, which converts the shown values, and it fills the pressure unit combo box.
        /// </summary>
        public FrmPreferences(string unit)
        {
            InitializeComponent();
            mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            SetWindowTitle(mLanguage.GetText("Preferences"));
            WindowTitle = mLanguage.GetText("Preferences") + mLanguage.GetText("Global");
            Title = mLanguage.GetText("Preferences") + mLanguage.GetText("Global");

            mMce = ((FrmMain)Application.Current.MainWindow).MCE;

            this.DataContext = this;

            // Look for the PrefrencesFile, if not found, look for the file in the installation directory.
            mPreferences = new Preferences(true, string.Empty, false);

            // Same loading order as the parameterless constructor; with Unit still null the
            // unit-dependent setters store values unconverted until Unit is assigned below.
            GasCompFolder = mPreferences.GasCompFolder;
            LogFilesFolder = mPreferences.LogFolder;
            ArchivesFilesFolder = mPreferences.ArchiveFileFolder;
            RefCaseFolder = mPreferences.RefCaseFolder;
            HealthCareReportsFolder = mPreferences.HealthCareReportsFolder;
            ConfigurationReportsFolder = mPreferences.ConfigurationReportsFolder;
            ParametersFolder = mPreferences.ParametersFolder;
            MidafenSupportEmail = mPreferences.MidafenSupportEmailAddress;
            MinimumVelocity = mPreferences.MinimumVelocity;
            NumberOfDataPoints = mPreferences.NumberOfDataPoints;

            pressuretype = mPreferences.PressureType;
            AtmosphericPressure = mPreferences.AtmosphericPressure;
            DefaultTempValue = mPreferences.DefaultTempValue;
            DefaultPressureValue = mPreferences.DefaultPressValue;
            LanguageChoice = mPreferences.Language;
            LanguagePrefix = mPreferences.LanguagePrefix;
            MetricPressureUnits = mPreferences.MetricPressureUnits;
            ParameterTree = mPreferences.ParameterTree;
            DownloadMeterFiles = mPreferences.DownloadMeterFiles;
            ThreeDChart = mPreferences.ThreeDChart;
            BackgroundSignals = false;
            BackgroundSignalsAmount = mPreferences.BackgroundSignalsAmount;
            BackgroundSignalsTimer = mPreferences.BackgroundSignalsTimer;
            AutoReconnect = mPreferences.AutoReconnect;
            EngineLogging = mPreferences.EngineLogging;
            CanEditSharedParameters = mPreferences.CanEditSharedParameters;
            HealthScreenUpdates = mPreferences.HealthScreenUpdates.ToString();
            ServiceScreenUpdates = mPreferences.ServiceScreenUpdates.ToString();
            languagechanged = false;

            // Assigned only after every value is loaded: the setter passes the unit to the main
            // window, converts the stored bar, Celsius and m/s values into the shown system
            // through ConvertToUnits, and relabels the text boxes.
            Unit = unit;
            // Cleared just before a radio button is checked, so the Checked handler that fires
            // next only sets load to true and does not assign Unit a second time.
            load = false;
            if (Unit == "US")
            {
                rbImperial.IsChecked = true;
            }
            else if (Unit == "METRIC")
            {
                rbMetric.IsChecked = true;
            }

            // Cleared only after the programmatic check, so that check raises no restart prompt;
            // from here on, a unit change made by the user shows the prompt and closes the main
            // window.
            mCodeChange = false;
            // Reads Unit, so it must follow the assignment above; selecting the saved item fires
            // PressureCombo_SelectionChanged, which sets MetricPressureUnits and the labels.
            SetPressureComboBox();
            UpdatePressure();
            SetUnitLabels();

            this.LoadLanguages();
            this.InitMeterReboot();
        }
        
        /// <summary>
        /// Opens the preferences of one meter: edits the object meter.Preferences returns, selects
        /// the given tab, and enables the background signal options only when the version check on
        /// the meter passes. The meter must not be null, since its Name, Preferences and Units are
        /// read directly.
        /// </summary>
        public FrmPreferences(int tabIndex, Main.SonicMeter meter)
        {
            InitializeComponent();
            mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            // Assigned first because InitMeterReboot, the background signal handler and the
            // pressure combo handler all read Meter.
            Meter = meter;
            this.DataContext = this;
            tabControl.SelectedIndex = tabIndex;
            SetWindowTitle(mLanguage.GetText("Preferences"));
            WindowTitle = mLanguage.GetText("Preferences") + " - " + meter.Name;
            Title = mLanguage.GetText("Preferences") + " - " + meter.Name;

            // The meter's preferences are used instead of loading the file, so every setter below
            // writes into the object the meter returned.
            mPreferences = meter.Preferences;
            
            // Same loading order as the other constructors, except that DefaultPressureValue is
            // not copied here; for a US meter ConvertToUnits fills it when Unit is assigned, and
            // for a metric meter the block below does.
            GasCompFolder = mPreferences.GasCompFolder;
            LogFilesFolder = mPreferences.LogFolder;
            ArchivesFilesFolder = mPreferences.ArchiveFileFolder;
            RefCaseFolder = mPreferences.RefCaseFolder;
            HealthCareReportsFolder = mPreferences.HealthCareReportsFolder;
            ConfigurationReportsFolder = mPreferences.ConfigurationReportsFolder;
            ParametersFolder = mPreferences.ParametersFolder;
            MidafenSupportEmail = mPreferences.MidafenSupportEmailAddress;
            MinimumVelocity = mPreferences.MinimumVelocity;
            NumberOfDataPoints = mPreferences.NumberOfDataPoints;

            pressuretype = mPreferences.PressureType;
            AtmosphericPressure = mPreferences.AtmosphericPressure;
            LanguageChoice = mPreferences.Language;
            LanguagePrefix = mPreferences.LanguagePrefix;
            MetricPressureUnits = mPreferences.MetricPressureUnits;
            DefaultTempValue = mPreferences.DefaultTempValue;
            ParameterTree = mPreferences.ParameterTree;
            DownloadMeterFiles = mPreferences.DownloadMeterFiles;
            ThreeDChart = mPreferences.ThreeDChart;
            // Background signal settings are offered only when Utils.CompareVersions returns true
            // for the meter and the version given here; otherwise the saved flag is replaced with
            // false and the check box and both text boxes are disabled.
            if (Utils.CompareVersions(meter, new Version("2.5.0.0"), true))
            {
                BackgroundSignals = mPreferences.BackgroundSignals;
                this.signalcheckbox.IsEnabled = true;
                this.bacsigamounttb.IsEnabled = true;
                this.backsigintertb.IsEnabled = true;
            }
            else
            {
                BackgroundSignals = false;
                this.signalcheckbox.IsEnabled = false;
                this.bacsigamounttb.IsEnabled = false;
                this.backsigintertb.IsEnabled = false;
            }

            BackgroundSignalsAmount = mPreferences.BackgroundSignalsAmount;
            BackgroundSignalsTimer = mPreferences.BackgroundSignalsTimer;
            AutoReconnect = mPreferences.AutoReconnect;
            EngineLogging = mPreferences.EngineLogging;
            CanEditSharedParameters = mPreferences.CanEditSharedParameters;
            HealthScreenUpdates = mPreferences.HealthScreenUpdates.ToString();
            ServiceScreenUpdates = mPreferences.ServiceScreenUpdates.ToString();
            languagechanged = false;
            // The meter's unit text decides the display system; assigning it runs ConvertToUnits
            // on the meter's preferences.
            Unit = meter.Units;

            if (Unit == "METRIC")
            {
                if (string.IsNullOrEmpty(mPreferences.DefaultPressValue))
                {
                    DefaultPressureValue = "1.01315";
                    DefaultTempValue = "15.55555";
                }
                else
                {
                    DefaultPressureValue = Math.Round(Convert.ToDouble(mPreferences.DefaultPressValue), 5).ToString();
                }
            }

            // Same flag sequence as the unit-string constructor: load is cleared so the
            // programmatic check below only arms the handlers.
            load = false;
            if (Unit == "US")
            {
                rbImperial.IsChecked = true;
            }
            else if (Unit == "METRIC")
            {
                rbMetric.IsChecked = true;
            }

            // An empty pressure type is treated as Absolute by checking that radio button, whose
            // Checked handler stores "ABSOLUTE" and refreshes pressure controls and labels; a null
            // type does not match and checks nothing.
            if (pressuretype == string.Empty)
            {
                txtAbsoluteRB.IsChecked = true;
            }

            mCodeChange = false;
            // Unlike the other constructors, SetUnitLabels is not called directly here; the Unit
            // setter and the pressure combo selection have already set the labels.
            SetPressureComboBox();
            UpdatePressure();
            
            this.LoadLanguages();
            this.InitMeterReboot();
        }

        /// <summary>
        /// Raised by NotifyPropertyChanged after each setter stores its value; the XAML bindings
        /// subscribe to it once DataContext is set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string AtmosphericPressure
        {
            get
            {
                return atmosphericPressure;
            }

            // Text that does not parse as a double, including empty text, is dropped and the
            // previous value kept. Otherwise mPreferences receives bar: a US value is taken as psi
            // and converted, a value is converted from MPa when MetricPressureUnits equals
            // Utils.PressureMPa, and the text is copied as is when MetricPressureUnits equals
            // Utils.PressureBar; in any other case mPreferences is left unchanged.
            set
            {
                double result;
                if (!double.TryParse(value, out result))
                {
                    return;
                }

                atmosphericPressure = value;
                if (Unit == Utils.UnitsUS)
                {
                    this.mPreferences.AtmosphericPressure = ConversionFactors.ConvertPsiToBar(result).ToString();
                }
                else if (this.MetricPressureUnits == Utils.PressureMPa)
                {
                    this.mPreferences.AtmosphericPressure = ConversionFactors.ConvertMPaToBar(result).ToString();
                }
                else if (this.MetricPressureUnits == Utils.PressureBar)
                {
                    this.mPreferences.AtmosphericPressure = atmosphericPressure;
                }

                NotifyPropertyChanged("AtmosphericPressure");
            }
        }

        public string ConfigurationReportsFolder
        {
            get
            {
                return configurationReportsfolder;
            }

            // Like every folder property, accepts any text, including empty, and writes it to
            // mPreferences at once; the path is not checked for existence here.
            set
            {
                configurationReportsfolder = value;
                mPreferences.ConfigurationReportsFolder = this.configurationReportsfolder;
                NotifyPropertyChanged("ConfigurationReportsFolder");
            }
        }

        public string DefaultPressureValue
        {
            get
            {
                return defaultpressurevalue;
            }

            // Unparsable text is dropped. In US units the typed value is taken as psi and stored
            // in bar; any other Unit, including null during construction, stores the text
            // unchanged. SaveGeneral later recomputes the stored value from the field, so this
            // conversion is overwritten on save.
            set
            {
                double result;
                if (!double.TryParse(value, out result))
                {
                    return;
                }

                defaultpressurevalue = value;
                mPreferences.DefaultPressValue = Unit == "US" ? ConversionFactors.ConvertPsiToBar(result).ToString() : defaultpressurevalue;
                NotifyPropertyChanged("DefaultPressureValue");
            }
        }

        /// <summary>Gets or sets the value of temp to be used when taking a gas composition.</summary>
        public string DefaultTempValue
        {
            get
            {
                return defaulttempvalue;
            }

            // US input is taken as Fahrenheit and stored in Celsius; other units store the text as
            // typed. Text that does not parse as a double leaves both the field and mPreferences
            // unchanged.
            set
            {
                double result;
                if (!double.TryParse(value, out result))
                {
                    return;
                }

                defaulttempvalue = value;
                mPreferences.DefaultTempValue = Unit == "US" ? ConversionFactors.ConvertFtoC(result).ToString() : defaulttempvalue;
                NotifyPropertyChanged("DefaultTempValue");
            }
        }

        public string MidafenSupportEmail
        {
            get
            {
                return elstersupportemail;
            }

            // Stored exactly as typed, including empty; no address format check is made.
            set
            {
                elstersupportemail = value;
                mPreferences.MidafenSupportEmailAddress = elstersupportemail;
                NotifyPropertyChanged("MidafenSupportEmail");
            }
        }

        public string MinimumVelocity
        {
            get
            {
                return minimumvelocitylimit;
            }

            // In US units the typed ft/s value is converted to m/s for mPreferences. Unparsable
            // text, including empty, is dropped, so the field normally holds a number; SaveGeneral
            // and ConvertToUnits still handle an empty field by using 1.
            set
            {
                double result;
                if (!double.TryParse(value, out result))
                {
                    return;
                }

                minimumvelocitylimit = value;
                mPreferences.MinimumVelocity = Unit == "US" ? ConversionFactors.ConvertFeetPerSecondToMetersPerSecond(result).ToString() : minimumvelocitylimit;
                NotifyPropertyChanged("MinimumVelocity");
            }
        }

        public string GasCompFolder
        {
            get
            {
                return gascompfolder;
            }

            set
            {
                gascompfolder = value;
                mPreferences.GasCompFolder = gascompfolder;
                NotifyPropertyChanged("GasCompFolder");
            }
        }

        public string HealthCareReportsFolder
        {
            get
            {
                return healthCareReportsfolder;
            }

            set
            {
                healthCareReportsfolder = value;
                mPreferences.HealthCareReportsFolder = this.healthCareReportsfolder;
                NotifyPropertyChanged("HealthCareReportsFolder");
            }
        }

        public string LanguageChoice
        {
            get
            {
                return languagechoice;
            }

            // Holds the language name matched against each .lng file in LoadLanguages, where an
            // empty value is replaced with English.
            set
            {
                languagechoice = value;
                mPreferences.Language = languagechoice;
                NotifyPropertyChanged("LanguageChoice");
            }
        }

        public string LanguagePrefix
        {
            get
            {
                return languageprefix;
            }

            // Filled from the selected language's DefaultValue, which ReadFileForLanguages sets to
            // the file's LanguagePrefix attribute.
            set
            {
                languageprefix = value;
                mPreferences.LanguagePrefix = this.languageprefix;
                NotifyPropertyChanged("LanguagePrefix");
            }
        }

        public string LogFilesFolder
        {
            get
            {
                return logfilesfolder;
            }

            set
            {
                logfilesfolder = value;
                mPreferences.LogFolder = this.logfilesfolder;
                NotifyPropertyChanged("LogFilesFolder");
            }
        }

        public string ArchivesFilesFolder
        {
            get
            {
                return archivesfilesfolder;
            }

            set
            {
                archivesfilesfolder = value;
                mPreferences.ArchiveFileFolder = this.archivesfilesfolder;
                NotifyPropertyChanged("ArchivesFilesFolder");
            }
        }

        public string RefCaseFolder
        {
            get
            {
                return refcasefolder;
            }

            set
            {
                refcasefolder = value;
                mPreferences.RefCaseFolder = this.refcasefolder;
                NotifyPropertyChanged("RefCaseFolder");
            }
        }

        public string MetricPressureUnits
        {
            get
            {
                return metricpressureunits;
            }

            // Holds BAR or MPA as written by PressureCombo_SelectionChanged; SetPressureComboBox
            // reads it to preselect an item, and SetUnitLabels compares it with Utils.PressureBar
            // and Utils.PressureMPa.
            set
            {
                metricpressureunits = value;
                mPreferences.MetricPressureUnits = this.metricpressureunits;
                NotifyPropertyChanged("MetricPressureUnits");
            }
        }

        /// <summary>Gets or sets the number of data points to use for test validation.</summary>
        public string NumberOfDataPoints
        {
            get
            {
                return numberofdatapoints.ToString();
            }

            // Only whole-number text is accepted; mPreferences receives the original text while
            // the field keeps the parsed number, e.g. "+12" is stored as "+12" with the field at
            // 12. Rejected text leaves both unchanged.
            set
            {
                int result;
                if (int.TryParse(value, out result))
                {
                    mPreferences.NumberOfDataPoints = value;
                    numberofdatapoints = result;
                    NotifyPropertyChanged("NumberOfDataPoints");
                }
            }
        }

        public bool DownloadMeterFiles
        {
            get
            {
                return downloadmeterfiles;
            }

            // Each flag setter writes mPreferences first, then the field, then notifies; a bool
            // needs no validation.
            set
            {
                mPreferences.DownloadMeterFiles = value;
                this.downloadmeterfiles = value;
                NotifyPropertyChanged("DownloadMeterFiles");
            }
        }

        public bool ParameterTree
        {
            get
            {
                return parametertree;
            }

            set
            {
                mPreferences.ParameterTree = value;
                this.parametertree = value;
                NotifyPropertyChanged("ParameterTree");
            }
        }

        public bool ThreeDChart
        {
            get
            {
                return threedchart;
            }

            set
            {
                mPreferences.ThreeDChart = value;
                this.threedchart = value;
                NotifyPropertyChanged("ThreeDChart");
            }
        }

        public bool BackgroundSignals
        {
            get
            {
                return backgroundsignals;
            }

            // Bound to the Background Signals check box; that box's Click handler starts or stops
            // the meter's timer separately.
            set
            {
                mPreferences.BackgroundSignals = value;
                this.backgroundsignals = value;
                NotifyPropertyChanged("BackgroundSignals");
            }
        }

        public int BackgroundSignalsAmount
        {
            get
            {
                return backgroundsignalsamount;
            }

            // Bound to a TextBox; text WPF cannot convert to int fails in the binding and never
            // reaches this setter, so mPreferences keeps the last valid number. Zero and negative
            // numbers are accepted.
            set
            {
                mPreferences.BackgroundSignalsAmount = value;
                this.backgroundsignalsamount = value;
                NotifyPropertyChanged("BackgroundSignalsAmount");
            }
        }

        public int BackgroundSignalsTimer
        {
            get
            {
                return backgroundsignalstimer;
            }

            // Same rules as BackgroundSignalsAmount: only values the binding converts to int
            // arrive here, with no range check.
            set
            {
                mPreferences.BackgroundSignalsTimer = value;
                this.backgroundsignalstimer = value;
                NotifyPropertyChanged("BackgroundSignalsTimer");
            }
        }

        public bool AutoReconnect
        {
            get
            {
                return autoreconnect;
            }

            set
            {
                mPreferences.AutoReconnect = value;
                this.autoreconnect = value;
                NotifyPropertyChanged("AutoReconnect");
            }
        }

        public bool CanEditSharedParameters
        {
            get
            {
                return caneditsharedparameters;
            }

            set
            {
                mPreferences.CanEditSharedParameters = value;
                this.caneditsharedparameters = value;
                NotifyPropertyChanged("CanEditSharedParameters");
            }
        }

        public bool EngineLogging
        {
            get
            {
                return enginelogging;
            }

            set
            {
                mPreferences.EngineLogging = value;
                this.enginelogging = value;
                NotifyPropertyChanged("EngineLogging");
            }
        }

        public string ServiceScreenUpdates
        {
            get
            {
                return servicescreenupdates.ToString();
            }

            // Unlike NumberOfDataPoints, invalid text is not ignored: anything int.TryParse
            // rejects, e.g. "abc" or empty, sets both the field and mPreferences to 1. Zero and
            // negative numbers pass unchanged.
            set
            {
                int result;
                if (int.TryParse(value, out result))
                {
                    this.mPreferences.ServiceScreenUpdates = result;
                    this.servicescreenupdates = result;
                    NotifyPropertyChanged("ServiceScreenUpdates");
                }
                else
                {
                    this.mPreferences.ServiceScreenUpdates = 1;
                    this.servicescreenupdates = 1;
                    NotifyPropertyChanged("ServiceScreenUpdates");
                }
            }
        }

        public string HealthScreenUpdates
        {
            get
            {
                return healthscreenupdates.ToString();
            }

            // Same rules as ServiceScreenUpdates: parsed text is stored, anything else resets both
            // copies to 1.
            set
            {
                int result;
                if (int.TryParse(value, out result))
                {
                    this.mPreferences.HealthScreenUpdates = result;
                    this.healthscreenupdates = result;
                    NotifyPropertyChanged("HealthScreenUpdates");
                }
                else
                {
                    this.mPreferences.HealthScreenUpdates = 1;
                    this.healthscreenupdates = 1;
                    NotifyPropertyChanged("HealthScreenUpdates");
                }
            }
        }

        public string ParametersFolder
        {
            get
            {
                return parametersfolder;
            }

            set
            {
                parametersfolder = value;
                mPreferences.ParametersFolder = this.parametersfolder;
                NotifyPropertyChanged("ParametersFolder");
            }
        }

        public string PressureType
        {
            get
            {
                return pressuretype;
            }

            // The radio handlers write mPreferences.PressureType themselves, and UpdatePressure
            // then copies that value here; the value is compared with Utils.PressureGauge and
            // Utils.PressureAbsolute throughout.
            set
            {
                pressuretype = value;
                mPreferences.PressureType = this.pressuretype;
                NotifyPropertyChanged("PressureType");
            }
        }

        public string Unit
        {
            get
            {
                return unit;
            }

            // Every assignment, even of the same value, tells the main window the unit when it is
            // an FrmMain, reconverts the shown values from mPreferences into the new system and
            // relabels the text boxes; the field is set first so ConvertToUnits and the setters it
            // calls see the new unit.
            set
            {
                unit = value;
                var mw = Application.Current.MainWindow as FrmMain;
                if (mw != null)
                {
                    mw.Unit = value;
                }

                ConvertToUnits(mPreferences);
                SetUnitLabels();
                NotifyPropertyChanged("Unit");
            }
        }

        #region public methods

        public void SaveGeneral()
        {
            // Member variables are used here instead of the properties.
            this.defaulttempvalue = Math.Round(Convert.ToDouble(this.defaulttempvalue), 4).ToString();

            // Example of the two roundings: a temperature of "59.123456" becomes "59.1235" and a
            // pressure of "2.3456789" becomes "2.34568".
            this.defaultpressurevalue = Math.Round(Convert.ToDouble(this.defaultpressurevalue), 5).ToString();

            // The user should be allowed to clear the atmospheric pressure and it should default to zero.
            // Shown in MPa it keeps six places, the five of bar.
            if (this.atmosphericPressure != string.Empty)
            {
                this.atmosphericPressure = Math.Round(Convert.ToDouble(this.atmosphericPressure), Unit == Utils.UnitsMetric && this.MetricPressureUnits == Utils.PressureMPa ? 6 : 5).ToString();
            }
            else
            {
                this.atmosphericPressure = "0.0";
            }

            string atmPressure = this.atmosphericPressure;
            this.mPreferences.DefaultTempValue = this.defaulttempvalue;
            this.mPreferences.DefaultPressValue = this.defaultpressurevalue;
            this.mPreferences.AtmosphericPressure = atmPressure;

            // The user should be allowed to clear the minimum velocity and it should default to 1.0.
            if (this.minimumvelocitylimit != string.Empty)
            {
                // 1.0.ToString() yields "1", so a cleared velocity is stored as "1".
                this.mPreferences.MinimumVelocity = this.minimumvelocitylimit;
            }
            else
            {
                this.minimumvelocitylimit = 1.0.ToString();
                this.mPreferences.MinimumVelocity = this.minimumvelocitylimit;
            }

            // US values are stored converted to Celsius, Bar and meters per second.
            if (Unit == "US")
            {
                // The fields hold shown US values, so each value is copied first and converted
                // afterwards; temperature is rounded to four places after conversion, atmospheric
                // pressure to five, velocity to four, while the default pressure is only parsed
                // and printed again.
                this.mPreferences.DefaultTempValue = ConversionFactors.ConvertFtoC(Convert.ToDouble(this.mPreferences.DefaultTempValue)).ToString();

                this.mPreferences.DefaultPressValue = ConversionFactors.ConvertPsiToBar(Convert.ToDouble(this.mPreferences.DefaultPressValue)).ToString();
                this.mPreferences.AtmosphericPressure = ConversionFactors.ConvertPsiToBar(Convert.ToDouble(this.mPreferences.AtmosphericPressure)).ToString();

                this.mPreferences.MinimumVelocity = Math.Round(ConversionFactors.ConvertFeetPerSecondsToMetersPerSecond(Convert.ToDouble(this.minimumvelocitylimit)), 4).ToString();
                this.mPreferences.DefaultTempValue = Math.Round(Convert.ToDouble(this.mPreferences.DefaultTempValue), 4).ToString();
                // Parsing and printing again leaves the converted bar value at full double
                // precision, with no rounding.
                this.mPreferences.DefaultPressValue = Convert.ToDouble(this.mPreferences.DefaultPressValue).ToString();
                this.mPreferences.AtmosphericPressure = Math.Round(Convert.ToDouble(this.mPreferences.AtmosphericPressure), 5).ToString();
            }
            // Metric atmospheric pressure shown in MPa is stored in bar too.
            else if (Unit == Utils.UnitsMetric && this.MetricPressureUnits == Utils.PressureMPa)
            {
                this.mPreferences.AtmosphericPressure = Math.Round(ConversionFactors.ConvertMPaToBar(Convert.ToDouble(this.mPreferences.AtmosphericPressure)), 5).ToString();
            }

            // Runs after every value has been put into stored units, so the saved preferences
            // never hold °F, psi or ft/s values.
            this.mPreferences.SavePreferences();

            // A language change is also written to a freshly loaded global Preferences, so editing
            // one meter's preferences still changes the application language; the database display
            // names are rewritten before that save.
            if (this.languagechanged)
            {
                Preferences prefs = new Preferences(true, null, false);
                prefs.Language = this.mPreferences.Language;
                prefs.LanguagePrefix = this.mPreferences.LanguagePrefix;

                this.ConvertDBLangauge();
                prefs.SavePreferences();
                this.languagechanged = false;
            }
        }
        #endregion

        /// <summary>
        /// Changes the language on the Test Configuration Parameter Name and Custom Value Display Name. This method has to be called after the language is changed.
        /// </summary>
        private void ConvertDBLangauge()
        {
            // Names are collected first and the reader closed before any UPDATE runs, so the
            // updates do not execute while the same table is still being read.
            List<string> names = new List<string>();
            // The database is looked up in the folder Utils.GetDevicesMeterConfigurationFolder
            // returns; if the file is not there, nothing is done.
            string databasepath = Utils.GetDevicesMeterConfigurationFolder("") + "\\MeasCon.db";
            if (File.Exists(databasepath))
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + databasepath))
                {
                    try
                    {
                        conn.Open();
                        using (SQLiteCommand cmd = new SQLiteCommand("SELECT * From TestConfigurationValueNameMap", conn))
                        {
                            // ExecuteReader sits outside the inner try, so a failure here goes to
                            // the outer catch and no names are updated.
                            SQLiteDataReader sqLiteReader = cmd.ExecuteReader();

                            try
                            {
                                while (sqLiteReader.Read())
                                {
                                    // Only column 0 of each row is kept; each value is later
                                    // matched against TestConfigurationValue_Name.
                                    names.Add(sqLiteReader[0].ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                // A read error is logged and the names read so far are still
                                // updated.
                                Utils.WriteException(ex);
                            }
                            finally
                            {
                                // Release static resources allocated to the SQLiteDataReader.
                                sqLiteReader.Close();
                                sqLiteReader.Dispose();
                            }

                            foreach (string name in names)
                            {
                                try
                                {
                                    // One parameterised UPDATE per name, with the display name set
                                    // to the text mLanguage returns for that key; no transaction
                                    // wraps the loop, so each update stands alone and a failed one
                                    // is logged while the others continue.
                                    using (SQLiteCommand cmd1 = new SQLiteCommand("UPDATE TestConfigurationValueNameMap SET Display_Name=@displayName WHERE TestConfigurationValue_Name = @name", conn))
                                    {
                                        cmd1.Parameters.AddWithValue("@displayName", mLanguage.GetText(name));
                                        cmd1.Parameters.AddWithValue("@name", name);
                                        cmd1.ExecuteNonQuery();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Utils.WriteException(ex);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors after the connection is created are logged, not rethrown, so
                        // SaveGeneral always goes on to save the global language.
                        Utils.WriteException(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Loads the Folder dialog box.
        /// </summary>
        /// <returns>Returns the selected Folder path.</returns>
        private static string LoadFolderDialog()
        {
            // An empty string means the dialog was cancelled; every browse handler treats it as no
            // change.
            string selectedFolder = string.Empty;
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                selectedFolder = dialog.SelectedPath;
            }

            return selectedFolder;
        }
        
        /// <summary>
        /// Browse pattern shared by all folder buttons: the chosen path goes through the property
        /// setter, which updates the text box and mPreferences; errors are logged, not shown.
        /// </summary>
        private void BtnConfigurationReports_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filepath = LoadFolderDialog();
                if (filepath != string.Empty)
                {
                    ConfigurationReportsFolder = filepath;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Gets the Gas Composition folder path
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">EventArgs</param>
        private void BtnGasComp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filepath = LoadFolderDialog();
                if (filepath != string.Empty)
                {
                    GasCompFolder = filepath;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Cancelling the dialog keeps the current health care reports folder.
        /// </summary>
        private void BtnHealthCareReports_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filepath = LoadFolderDialog();
                if (filepath != string.Empty)
                {
                    HealthCareReportsFolder = filepath;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Gets the Log Files folder path
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">EventArgs</param>
        private void BtnLogFiles_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filepath = LoadFolderDialog();
                if (filepath != string.Empty)
                {
                    LogFilesFolder = filepath;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Same browse pattern for the archive folder; only a non-empty path replaces the current
        /// one.
        /// </summary>
        private void BtnArchive_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filepath = LoadFolderDialog();
                if (filepath != string.Empty)
                {
                    ArchivesFilesFolder = filepath;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Same browse pattern for the parameters folder.
        /// </summary>
        private void BtnParameter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string filepath = LoadFolderDialog();
                if (filepath != string.Empty)
                {
                   ParametersFolder = filepath;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Converts to units.
        /// </summary>
        private void ConvertToUnits(Preferences p)
        {
            // For US units, reads the stored metric values from p, treats unparsable ones as 0,
            // and assigns converted values through the setters. Because Unit is already US, those
            // setters convert back and write into p, so p ends up holding the values after a round
            // trip.
            if (Unit == "US")
            {
                double temp;
                if (!double.TryParse(p.DefaultTempValue, out temp))
                {
                    temp = 0.0;
                }

                double pressure;
                if (!double.TryParse(p.DefaultPressValue, out pressure))
                {
                    pressure = 0.0;
                }

                double atmPress;
                if (!double.TryParse(p.AtmosphericPressure, out atmPress))
                {
                    atmPress = 0.0;
                }

                // Rounding differs per value: temperature and atmospheric pressure to two places,
                // default pressure to ten, velocity to four; e.g. a converted temperature of
                // 59.0049 is shown as "59".
                DefaultTempValue = Math.Round(ConversionFactors.ConvertCtoF(temp), 2).ToString();
                DefaultPressureValue = Math.Round(ConversionFactors.ConvertBarToPsi(pressure), 10).ToString();
                AtmosphericPressure = Math.Round(ConversionFactors.ConvertBarToPsi(atmPress), 2).ToString();
                if (this.minimumvelocitylimit == string.Empty)
                {
                    MinimumVelocity = 1.0.ToString();
                }
                else
                {
                    MinimumVelocity = Math.Round(ConversionFactors.ConvertMeterPerSecondToFeetPerSecond(Convert.ToDouble(this.minimumvelocitylimit)), 4).ToString();
                }
            }
            else if (Unit == "METRIC")
            {
                // The stored text is passed to the setters unchanged, except the atmospheric
                // pressure, which is kept in bar and shown in MPa when that is the chosen unit;
                // stored text that does not parse is rejected there and the shown value stays as
                // before.
                double atmBar;
                DefaultTempValue = p.DefaultTempValue;
                DefaultPressureValue = p.DefaultPressValue;
                AtmosphericPressure = p.MetricPressureUnits == Utils.PressureMPa && double.TryParse(p.AtmosphericPressure, out atmBar) ? ConversionFactors.ConvertBarToMPa(atmBar).ToString() : p.AtmosphericPressure;
                MinimumVelocity = p.MinimumVelocity;
            }
        }

        /// <summary>
        /// Looks for .lng files in the assemblies directory.
        /// </summary>
        private void LoadLanguages()
        {
            try
            {
                string directory = string.Empty;
                // When Preferences.RuntimePrefs() is true, the Languages folder next to this
                // assembly is used; otherwise the running executable's folder is searched for a
                // direct subfolder named exactly Languages, and the executable's own folder is
                // used if there is none.
                if (Preferences.RuntimePrefs())
                {
                    directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Languages";
                }
                else
                {
                    directory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                    if (directory != null)
                    {
                        var info = new DirectoryInfo(directory);
                        foreach (DirectoryInfo sub in info.EnumerateDirectories())
                        {
                            if (sub.Name == "Languages")
                            {
                                directory = sub.FullName;
                                break;
                            }
                        }
                    }
                }

                // A missing folder throws here; the catch logs it and the combo box keeps whatever
                // languages were added.
                string[] allfiles = Directory.GetFiles(directory, "*.lng");
                foreach (string file in allfiles)
                {
                    // Files that cannot be read come back as null and are skipped.
                    var lang = FrmPreferences.ReadFileForLanguages(file);
                    if (lang != null)
                    {
                        this.langcombobox.Items.Add(lang);
                        // An empty choice becomes English and counts as a change, so SaveGeneral
                        // saves it and rewrites the database names; this happens only once at
                        // least one language file has been read.
                        if (LanguageChoice == string.Empty)
                        {
                            LanguageChoice = "English";
                            languagechanged = true;
                        }

                        // The handler is attached only after the loop, so this initial selection
                        // does not mark the language as changed.
                        if (lang.Value == LanguageChoice)
                        {
                            this.langcombobox.SelectedItem = lang;
                        }
                    }
                }

                this.langcombobox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.Langcombobox_SelectionChanged);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Notifies a Property Change.
        /// </summary>
        /// <param name="info">String property name.</param>
        private void NotifyPropertyChanged(string info)
        {
            // The name passed must match a bound property name exactly for the binding to refresh.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Saves the preferences and closes the window.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Utils.WriteDebug("Leaving Preferences.");
                // SaveGeneral runs first so the meter receives values already converted and saved;
                // if it throws, the error is logged and the window stays open.
                SaveGeneral();

                // Only a connected meter with test managers is updated: the preferences are set on
                // the meter, each manager reloads its limits, and a manager whose needed data
                // point count differs is reset, given the new count and started again. E.g. with
                // the count changed from 10 to 20, managers needing 10 restart while managers
                // already at 20 only reload limits.
                if (Meter != null && Meter.IsConnectedToMeter && Meter.TestManagers != null)
                {
                    Meter.Preferences = mPreferences;
                    foreach (KeyValuePair<int, EvdeNia.MasterTestManager> kvp in Meter.TestManagers)
                    {
                        kvp.Value.InitLimits(false);
                        if (kvp.Value.NumDataPointsNeeded != numberofdatapoints)
                        {
                            kvp.Value.ResetTesting();
                            kvp.Value.NumDataPointsNeeded = numberofdatapoints;
                            kvp.Value.Start();
                        }
                    }
                }

                this.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Takes care of the combo box change for bar or mPa on Metric.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">SelectionChangedEventArgs</param>
        private void PressureCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the shown item to the stored code, "Bars" to "BAR" and "MPa" to "MPA"; any
            // other selection, including none, keeps the current code.
            if ((string)PressureCombo.SelectedItem == "Bars")
            {
                MetricPressureUnits = "BAR";
            }
            else if ((string)PressureCombo.SelectedItem == "MPa")
            {
                MetricPressureUnits = "MPA";
            }

            // Shows the atmospheric pressure, kept in bar, in the chosen unit.
            ConvertToUnits(mPreferences);
            SetUnitLabels();

            // set the Units on the Micro mainly
            if (Meter != null && Meter.Tags != null && Meter.Tags["MeasPressure"] != null)
            {
                // Runs only when the window has a meter with a MeasPressure tag: the tag's current
                // value is assigned back to it and the meter is then asked to set its units.
                Meter.Tags["MeasPressure"].Value = Meter.Tags["MeasPressure"].Value;
                Meter.SetUnits();
            }
        }

        /// <summary>
        /// Reads a .lng XML file with external resolution turned off and takes the Value attribute
        /// of the first LanguageName and LanguagePrefix elements. Name and Value both get the
        /// language name and DefaultValue gets the prefix. A missing element or attribute leads to
        /// a null being dereferenced inside the try, so the method returns null and LoadLanguages
        /// skips the file.
        /// </summary>
        private static UnitType ReadFileForLanguages(string filename)
        {
            UnitType retval = new UnitType();

            try
            {
                string langName = string.Empty;
                string prefix = string.Empty;
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(filename);
                XmlNodeList nl1 = xml.GetElementsByTagName("LanguageName", string.Empty);
                if (nl1[0].Attributes["Value"].Value != null)
                {
                    langName = nl1[0].Attributes["Value"].Value;
                }

                XmlNodeList nl2 = xml.GetElementsByTagName("LanguagePrefix");
                if (nl2[0].Attributes["Value"].Value != null)
                {
                    prefix = nl2[0].Attributes["Value"].Value;
                }

                retval.Name = langName;
                retval.Value = langName;
                retval.DefaultValue = prefix;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                retval = null;
            }

            return retval;
        }

        /// <summary>
        /// Sets the size, etc of the combo box depending on the Unit selected.
        /// </summary>
        private void SetPressureComboBox()
        {
            // For metric units, shows the combo box and label, adds both items and selects the one
            // matching MetricPressureUnits, which fires PressureCombo_SelectionChanged; each call
            // adds the two items again, and each constructor calls it once. Any other unit hides
            // the combo box and label.
            if (Unit == Utils.UnitsMetric)
            {
                PressureCombo.Visibility = Visibility.Visible;
                PressureLabel.Visibility = Visibility.Visible;

                // Add bars and mPa to the Pressure combo.
                PressureCombo.Items.Add("Bars");
                PressureCombo.Items.Add("MPa");

                // Select the correct one - BAR or MPA
                if (this.MetricPressureUnits == "BAR")
                {
                    // When MetricPressureUnits is neither BAR nor MPA, e.g. empty, nothing is
                    // selected and the selection handler does not run.
                    PressureCombo.SelectedItem = "Bars";
                }
                else if (this.MetricPressureUnits == "MPA")
                {
                    PressureCombo.SelectedItem = "MPa";
                }
            }
            else
            {
                PressureCombo.Visibility = Visibility.Hidden;
                PressureLabel.Visibility = Visibility.Hidden;
            }
        }

        private void SetUnitLabels()
        {
            // US units show psig for gauge and psia for every other type, including empty.
            if (Unit == Utils.UnitsUS)
            {
                if (this.PressureType == Utils.PressureGauge)
                {
                    this.txtDefPressureValue.LabelText = "psig";
                }
                else
                {
                    this.txtDefPressureValue.LabelText = "psia";
                }

                this.txtDefTempValue.LabelText = "°F";
                this.txtAtmosphericPressure.LabelText = "psi";
                this.txtMiniumumVelocity.LabelText = "ft/s";
            }
            else if (Unit == Utils.UnitsMetric)
            {
                // Pressure labels are set only for the four gauge or absolute and bar or MPa
                // pairs; any other pair leaves them as they were, while the temperature and
                // velocity labels are always set. A null Unit changes no label.
                if (this.PressureType == Utils.PressureGauge && this.MetricPressureUnits == Utils.PressureBar)
                {
                    this.txtDefPressureValue.LabelText = "bar-g";
                    this.txtAtmosphericPressure.LabelText = "bar";
                }
                else if (this.PressureType == Utils.PressureAbsolute && this.MetricPressureUnits == Utils.PressureBar)
                {
                    this.txtDefPressureValue.LabelText = "bar-a";
                    this.txtAtmosphericPressure.LabelText = "bar";
                }
                else if (this.PressureType == Utils.PressureGauge && this.MetricPressureUnits == Utils.PressureMPa)
                {
                    this.txtDefPressureValue.LabelText = "MPag";
                    this.txtAtmosphericPressure.LabelText = "MPa";
                }
                else if (this.PressureType == Utils.PressureAbsolute && this.MetricPressureUnits == Utils.PressureMPa)
                {
                    this.txtDefPressureValue.LabelText = "MPa";
                    this.txtAtmosphericPressure.LabelText = "MPa";
                }

                this.txtDefTempValue.LabelText = "°C";
                this.txtMiniumumVelocity.LabelText = "m/s";
            }
        }

        private void TxtAbsoluteRB_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Written to mPreferences first because UpdatePressure reads the type from there,
                // copies it into PressureType and checks the matching button; the labels are set
                // last so they see that type.
                mPreferences.PressureType = "ABSOLUTE";
                this.UpdatePressure();
                this.SetUnitLabels();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets the Pressure Type Property.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Routed Event Args</param>
        private void TxtGaugeRB_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same order as the Absolute handler: store the type, refresh the controls, then
                // the labels.
                mPreferences.PressureType = "GAUGE";
                this.UpdatePressure();
                this.SetUnitLabels();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Updates the Pressure Radio Buttons.
        /// </summary>
        private void UpdatePressure()
        {
            // Drives the radio buttons and PressureType from mPreferences.PressureType, and shows
            // the atmospheric pressure row in every branch; an unknown or empty type checks no
            // button and leaves PressureType unchanged.
            if (mPreferences.PressureType == Utils.PressureGauge)
            {
                this.lblAbsolute.Visibility = Visibility.Visible;
                this.txtAtmosphericPressure.Visibility = Visibility.Visible;
                // Checking an unchecked button fires its Checked handler, which stores the type
                // and calls this method again; that pass finds the button already checked, so no
                // further event fires and the nesting stops at one level.
                this.txtGaugeRB.IsChecked = true;
                this.PressureType = Utils.PressureGauge;
            }
            else if (mPreferences.PressureType == Utils.PressureAbsolute)
            {
                this.lblAbsolute.Visibility = Visibility.Visible;
                this.txtAtmosphericPressure.Visibility = Visibility.Visible;
                this.txtAbsoluteRB.IsChecked = true;
                this.PressureType = Utils.PressureAbsolute;
            }
            else
            {
                this.lblAbsolute.Visibility = Visibility.Visible;
                this.txtAtmosphericPressure.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Changes the language choice.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">SelectionChangedEventArgs</param>
        private void Langcombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item is the object ReadFileForLanguages built, so Value holds the language name
            // and DefaultValue the prefix; a null selection is ignored.
            var lang = langcombobox.SelectedItem as UnitType;
            if (lang != null)
            {
                LanguageChoice = lang.Value;
                LanguagePrefix = lang.DefaultValue;
                languagechanged = true;
            }
        }
        
        private void RBImperial_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fires for both the constructor's programmatic check and user clicks: the first
                // call only sets load, later ones assign Unit, which reconverts every shown value
                // under a wait cursor.
                if (load)
                {
                    this.Cursor = Cursors.Wait;
                    Unit = "US";
                    this.Cursor = Cursors.Arrow;
                }

                load = true;
                // When mCodeChange is false, a message naming the new unit asks for a restart and
                // the main window is closed.
                if (!mCodeChange)
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("Unitsystemchangedto") + Unit + mLanguage.GetText("NewLinePleaserestartSonicExplorer"), mLanguage.GetText("ChangeUnits"), MessageBoxButton.OK);
                    FrmMain mw = Application.Current.MainWindow as FrmMain;
                    if (mw != null)
                    {
                        mw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets the Unit Property.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Routed Event Args</param>
        private void RBMetric_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of the Imperial handler for METRIC: the first call only sets load, later
                // ones switch Unit and reconvert the shown values.
                if (load)
                {
                    this.Cursor = Cursors.Wait;
                    Unit = "METRIC";
                    this.Cursor = Cursors.Arrow;
                }

                load = true;
                // Same restart message and main window close as the Imperial handler, once
                // construction has cleared mCodeChange.
                if (!mCodeChange)
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("Unitsystemchangedto") + Unit + mLanguage.GetText("NewLinePleaserestartSonicExplorer"), mLanguage.GetText("ChangeUnits"), MessageBoxButton.OK);
                    FrmMain mw = Application.Current.MainWindow as FrmMain;
                    if (mw != null)
                    {
                        mw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets the Ref Case Folder.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Routed Event Args.</param>
        private void BtnRefCase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same browse pattern for the reference case folder.
                string filepath = LoadFolderDialog();
                if (filepath != string.Empty)
                {
                    RefCaseFolder = filepath;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        private void signalcheckbox_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the window was opened for a meter. By now the IsChecked binding has
            // already updated BackgroundSignals, so the preference follows the box even when no
            // timer is started.
            if (Meter == null)
            {
                return;
            }

            if (signalcheckbox.IsChecked == true)
            {
                // Checking starts the timer only on a connected meter, with the main window as
                // owner; unchecking always stops it, connected or not.
                if (this.Meter.IsConnectedToMeter)
                {
                    Meter.BackgroundSignalsOwner = Application.Current.MainWindow;
                    Meter.StartBackgroundSignalsTimer();
                }
            }
            else
            {
                Meter.StopBackgroundSignalsTimer();
            }
        }

        private void InitMeterReboot()
        {
            try
            {
                // The button state is set once, from the connection at the time the window opens,
                // so rebootbtn_Click checks the connection again before acting.
                if (Meter != null && Meter.IsConnectedToMeter)
                {
                    rebootbtn.IsEnabled = true;
                }
                else
                {
                    rebootbtn.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        private void rebootbtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Asks for confirmation and passes the meter's IP address to Reboot.DoReboot;
                // answering No does nothing, and with no connected meter a not-connected message
                // is shown instead.
                if (Meter != null && Meter.IsConnectedToMeter)
                {
                    if (MidafenMessageBox.ShowDialog(mLanguage.GetText("RestartMeterMessageBox"), mLanguage.GetText("RestartMeter"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        Reboot.DoReboot(Meter.IPAddress);
                    }
                }
                else
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("RestartMeterNotConnected"), mLanguage.GetText("RestartMeterNotConnectedHeader"), MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
    }
}
