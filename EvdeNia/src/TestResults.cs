/*
 * Collects the outcomes of named health-care tests for one meter run and writes them to a
 * MeasConEntities2 context. The rows are tied to one TestRun record, together with configuration
 * values, chart images, process conditions and sampled parameters. UpdateOutcome and
 * CalcOverallOutcomeFromTests fold per-test outcomes into one overall outcome by a fixed ranking.
 * WriteToDatabase stores the context in mMCE, saves the TestRun, and passes its ID to each private
 * writer before a final SaveChanges. WriteConfigurationToDatabase is a separate entry point that
 * turns each configuration tag into a display string through the parameter tree and unit tables,
 * and flags values that differ from the run given as LastRunID. The unit helpers map unit-name
 * strings such as "UnPsi" to display labels for the METRIC or US system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using Midafen.Languages;
using HealthCareDataModel;
using ISSLib.Enums;
using ISSLib.Tag;
using Midafen.SkidFlow;

namespace EvdeNia
{
    /// <summary>
    /// An instance carries one run's header fields, the per-test results in Tests and the overall
    /// Outcome. WriteToDatabase expects Accumulators to hold a "VOG" entry that is a
    /// List&lt;WPFIssTagAccumulator&gt; with at least one element. It casts every non-null
    /// ChartBitmaps value to string and reads it as an image file path.
    /// </summary>
    public class TestResults
    {
        // language manager
        private LanguageManager mLanguage = null;

        // hashtable of test results, the key is the name of the tests,
        // the value is the HealthCareTest object
        public Hashtable Tests { get; set; }

        // two bitmaps per test, one trend bitmap and one legend bitmap
        // these get written to the database
        public Hashtable ChartBitmaps { get; set; }

        /// <summary>
        /// WriteToDatabase replaces this list's Preferences with the meter's before writing
        /// results. WriteTestConfigurationValue reads Unit, mDODLXLatorMgr and the METERTYPE_T
        /// entry from whatever list is passed to it, which need not be this property.
        /// </summary>
        public WPFIssTagList Configuration { get; set; }

        // accumulators
        public Hashtable Accumulators { get; set; }
        // test outcome - need a public accessor instead of static
        public EHealthcareTestOutcome Outcome { get; set; }
        public string Engineer { get; set; }
        /// <summary>
        /// Besides being stored on the TestRun, this exact name selects the earlier runs:
        /// WriteToDatabase takes the highest TestRun ID stored under it as LastRunID.
        /// </summary>
        public string MeterName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string InstrumentType { get; set; }
        /// <summary>
        /// Stored as TestLimits_ID on the new TestRun row.
        /// </summary>
        public long LimitsID { get; set; }

        /// <summary>
        /// Assigned only by WriteToDatabase; the private writers for results, charts and test
        /// parameters reach the context through this field, so they work only after that
        /// assignment.
        /// </summary>
        private MeasConEntities2 mMCE;

        /// <summary>
        /// Leaves the language manager null. WriteToDatabase's error text for a null context and
        /// the GainMode labels in WriteTestConfigurationValue both call into it, so those paths
        /// need the other constructor.
        /// </summary>
        public TestResults()
        {

            Tests = new Hashtable();
        }

        /// <summary>
        /// Only Tests and the language manager are set here; Accumulators, ChartBitmaps,
        /// Configuration and the header fields keep their defaults until assigned.
        /// </summary>
        public TestResults(LanguageManager languageManager)
        {
            Tests = new Hashtable();
            mLanguage = languageManager;
        }

        /// <summary>
        /// This is the copy constructor
        /// </summary>
        public TestResults(TestResults rhs, LanguageManager languageManager)
        {
            ///////////////////////////////////////////////////
            // copy all the test results attributes
            Engineer = rhs.Engineer;
            StartDate = rhs.StartDate;
            EndDate = rhs.EndDate;
            Outcome = rhs.Outcome;
            LimitsID = rhs.LimitsID;
            Configuration = rhs.Configuration;
            // Tests and Accumulators are Hashtables, so these lines share the same tables with
            // rhs: a test added through either instance shows in both.
            Tests = rhs.Tests;
            Accumulators = rhs.Accumulators;
            MeterName = rhs.MeterName;
            InstrumentType = rhs.InstrumentType;

            // The language manager comes from the argument, not from rhs.
            mLanguage = languageManager;
        }

        /// <summary>
        /// Returns a display label for a unit-name string, not a number. Only "METRIC" and "US"
        /// change anything; any other system, a null tagValue, or a name no case lists returns
        /// tagValue unchanged, so "UnFoo" gives back "UnFoo". The label names the target system's
        /// unit, not the source unit: "UnFeet" becomes "m" for METRIC, and "ft" (or "in" when
        /// version28) for US.
        /// </summary>
        public static string ConvertUnitStringToNumeric(string tagValue, string units, bool version28, Meter meter = null)
        {
            string displayunit = tagValue;
            Preferences preferences;

            // With no meter, a new Preferences is built and loaded on every call, and it decides
            // the pressure labels; with a meter, the meter's own Preferences decide them.
            if (meter == null)
            {
                preferences = new Preferences(true, string.Empty, false);
                preferences.LoadPreferences(false);
            }
            else
            {
                preferences = meter.Preferences;
            }

            if ((units == "METRIC") && (displayunit != null))
            {
                switch (displayunit)
                {
                    case "":
                        displayunit = string.Empty;
                        break;
                    case "UnOhm":
                        displayunit = "amp";
                        break;
                    // In METRIC all three temperature names give °C, whereas GetDispalyUnit keeps
                    // them apart as °C, °F and K.
                    case "UnGradCelsius":
                    case "UnGradFahrenheit":
                    case "UnGradKelvin":
                        displayunit = "°C";
                        break;
                    case "UnVolt":
                        displayunit = "v";
                        break;
                    case "UnMillibar":
                    case "UnMilliBar":
                    case "UnKilopascal":
                    case "UnMegaPascal":
                    case "UnKgPerScm":
                    case "UnPsi":
                    case "UnBar":
                        // All pressure names collapse to one label chosen by PressureType and
                        // MetricPressureUnits. "GAUGE" with "BAR" gives "bar-g"; any other type
                        // with "BAR" gives "bar-a". If MetricPressureUnits is neither "BAR" nor
                        // "MPA", the input name comes back unchanged, e.g. "UnPsi" stays "UnPsi".
                        if (preferences.PressureType == "GAUGE")
                        {
                            switch (preferences.MetricPressureUnits)
                            {
                                case "BAR":
                                    displayunit = "bar-g";
                                    break;
                                case "MPA":
                                    displayunit = "MPa-g";
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (preferences.MetricPressureUnits)
                            {
                                case "BAR":
                                    displayunit = "bar-a";
                                    break;
                                case "MPA":
                                    displayunit = "MPa";
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case "UnKilogramPerCbm":
                    case "UnLbPerCbm":
                    case "UnLbPerCft":
                        displayunit = "kg/m³";
                        break;
                    case "UnCentipoise":
                    case "UnLbForceSecondPerSft":
                    case "UnLbForceHourPerSft":
                    case "UnPascalSecond":
                        displayunit = "Pa s";
                        break;
                    case "UnMolPercent":
                        displayunit = "%";
                        break;
                    case "UnNone":
                        displayunit = string.Empty;
                        break;
                    case "UnFeet":
                    case "UnMilliMeter":
                    case "UnInches":
                    case "UnMeter":
                        displayunit = "m";
                        break;
                    case "UnWattHourPerMol":
                    case "UnKiloJoulePerMol":
                        displayunit = "kJ/mol";
                        break;
                    case "UnCbmPerKilogram":
                    case "UnCftPerLb":
                    case "UnCcmPerGram":
                        displayunit = "m³/kg";
                        break;
                    case "UnSquaremeter":
                    case "UnSquareInches":
                    case "UnSquareFeet":
                        displayunit = "m²";
                        break;
                    case "UnSmPerSecond":
                    case "UnScmPerSecond":
                    case "UnCentistokes":
                    case "UnSftPerSecond":
                    case "UnSquareInchPerSecond":
                        displayunit = "m²/s";
                        break;
                    case "UnInverseFahrenheit":
                    case "UnInverseGrad":
                    case "UnInverseKelvin":
                        displayunit = "1/°C";
                        break;
                    case "UnGrad":
                        displayunit = "°";
                        break;
                    case "UnHertz":
                        displayunit = "Hz";
                        break;
                    case "UnMeterPerHour":
                    case "UnFeetPerHour":
                    case "UnFeetPerSecond":
                    case "UnMeterPerSecond":
                        displayunit = "m/s";
                        break;
                    case "UnPercent":
                        displayunit = "%";
                        break;
                    case "UnCbmPerHour":
                    case "UnCbmPerSecond":
                    case "UnLiterPerHour":
                    case "UnLiterPerSecond":
                    case "UnCftPerHour":
                    case "UnCftPerSecond":
                        displayunit = "m³/hr";
                        break;
                    case "UnImpPerCbm":
                    case "UnImpPerLiter":
                    case "UnImpPerCft":
                        displayunit = "1/m³";
                        break;
                    case "UnCbm":
                    case "UnLiter":
                    case "UnCft":
                        displayunit = "m³";
                        break;
                    case "UnSecond":
                        displayunit = "s";
                        break;
                    case "UndB":
                        displayunit = "dB";
                        break;
                    default:
                        break;
                }
            }

            // The US table mirrors the METRIC one. Pressure uses no unit preference here, only the
            // pressure type: "GAUGE" gives "Psig" and anything else gives "Psia".
            if ((units == "US") && (displayunit != null))
            {
                switch (displayunit)
                {
                    case "":
                        displayunit = string.Empty;
                        break;
                    case "UnOhm":
                        displayunit = "amp";
                        break;
                    case "UnGradCelsius":
                    case "UnGradFahrenheit":
                    case "UnGradKelvin":
                        displayunit = "°F";
                        break;
                    case "UnVolt":
                        displayunit = "v";
                        break;
                    case "UnMillibar":
                    case "UnMilliBar":
                    case "UnKilopascal":
                    case "UnMegaPascal":
                    case "UnKgPerScm":
                    case "UnPsi":
                    case "UnBar":
                        if (preferences.PressureType == "GAUGE")
                            displayunit = "Psig";
                        else
                            displayunit = "Psia";
                        break;
                    case "UnKilogramPerCbm":
                    case "UnLbPerCbm":
                    case "UnLbPerCft":
                        displayunit = "lb/ft³";
                        break;
                    case "UnCentipoise":
                    case "UnLbForceSecondPerSft":
                    case "UnLbForceHourPerSft":
                    case "UnPascalSecond":
                        displayunit = "cP";
                        break;
                    case "UnMolPercent":
                        displayunit = "%";
                        break;
                    case "UnNone":
                        displayunit = string.Empty;
                        break;
                    case "UnFeet":
                    case "UnMilliMeter":
                    case "UnInches":
                    case "UnMeter":
                        // version28 switches every length name between inches and feet, e.g.
                        // "UnMeter" with version28 true gives "in", otherwise "ft".
                        if (version28)
                            displayunit = "in";
                        else
                            displayunit = "ft";
                        break;
                    case "UnWattHourPerMol":
                    case "UnKiloJoulePerMol":
                        displayunit = "Wh/mol";
                        break;
                    case "UnCbmPerKilogram":
                    case "UnCftPerLb":
                    case "UnCcmPerGram":
                        displayunit = "ft³/lb";
                        break;
                    case "UnSmPerSecond":
                    case "UnScmPerSecond":
                    case "UnCentistokes":
                    case "UnSftPerSecond":
                    case "UnSquareInchPerSecond":
                        displayunit = "ft²/s";
                        break;
                    case "UnSquaremeter":
                    case "UnSquareInches":
                    case "UnSquareFeet":
                        displayunit = "ft²";
                        break;
                    case "UnInverseFahrenheit":
                    case "UnInverseGrad":
                    case "UnInverseKelvin":
                        displayunit = "1/°F";
                        break;
                    case "UnGrad":
                        displayunit = "°";
                        break;
                    case "UnHertz":
                        displayunit = "Hz";
                        break;
                    case "UnMeterPerSecond":
                    case "UnMeterPerHour":
                    case "UnFeetPerHour":
                    case "UnFeetPerSecond":
                        displayunit = "ft/s";
                        break;
                    case "UnPercent":
                        displayunit = "%";
                        break;
                    case "UnCbmPerHour":
                    case "UnCbmPerSecond":
                    case "UnLiterPerHour":
                    case "UnLiterPerSecond":
                    case "UnCftPerHour":
                    case "UnCftPerSecond":
                        displayunit = "ft³/hr";
                        break;
                    case "UnImpPerCbm":
                    case "UnImpPerLiter":
                    case "UnImpPerCft":
                        displayunit = "1/ft³";
                        break;
                    case "UnCbm":
                    case "UnLiter":
                    case "UnCft":
                        displayunit = "ft³";
                        break;
                    case "UnSecond":
                        displayunit = "s";
                        break;
                    case "UndB":
                        displayunit = "dB";
                        break;
                    default:
                        break;
                }
            }
            return displayunit;
        }

        /// <summary>
        /// Adds one ProcessCondition row plus one GasComponent row per gas component, all tagged
        /// with testRunID. Nothing is saved here; the rows reach the database on the context's next
        /// SaveChanges. An empty GasComponents list adds only the ProcessCondition row.
        /// </summary>
        public static void WriteProcessConditions(MeasConEntities2 mce, long testRunID, ProcessConditions healthCarePC)
        {
            ProcessCondition pc = mce.ProcessConditions.CreateObject();
            pc.TestRun_ID = testRunID;
            pc.BasePressure = healthCarePC.BasePressure;
            pc.Pressure = healthCarePC.Pressure;
            pc.BaseTemperature = healthCarePC.BaseTemperature;
            pc.Temerature = healthCarePC.Temperature;
            pc.LineCompressability = healthCarePC.LineCompressability;
            pc.LineDensity = healthCarePC.LineDensity;
            pc.VOS = healthCarePC.VOS;
            pc.PressureUnit = healthCarePC.PressureUnit;
            pc.TemperatureUnit = healthCarePC.TemperatureUnit;
            pc.VOSUnit = healthCarePC.VOSUnit;
            pc.LineDensityUnit = healthCarePC.LineDensityUnit;
            mce.ProcessConditions.AddObject(pc);

            // Each component keeps its own Sequence as SequenceNumber; the rows are not renumbered
            // here.
            foreach (var component in healthCarePC.GasComponents)
            {
                var gasComponent = mce.GasComponents.CreateObject();
                gasComponent.TestRun_ID = testRunID;
                gasComponent.Name = component.Name;
                gasComponent.Acronym = component.Acronym;
                gasComponent.MolPercent = component.MolPercent;
                gasComponent.SequenceNumber = component.Sequence;
                mce.GasComponents.AddObject(gasComponent);
            }
        }

        public static void WriteVOGUnit(MeasConEntities2 mce, long testRunID, long LastRunID, WPFIssTag tag, double average, Meter meter)
        {
            var MeasQLine = meter.Tags["MeasQLine"];
            var MeasVLine = meter.Tags["MeasVLine"];
            var FwdVolume = meter.Tags["FwdVolume"];
            var RevVolume = meter.Tags["RevVolume"];

            var tcvMeasQLine = mce.TestConfigurationValues.CreateObject();
            tcvMeasQLine.TestRun_ID = testRunID;
            tcvMeasQLine.Label = MeasQLine.Label; 
            tcvMeasQLine.Name = MeasQLine.GenericName;
            tcvMeasQLine.Value = Convert.ToDouble(MeasQLine.Value).ToString("N6");
            tcvMeasQLine.Unit = MeasQLine.Unit;
            mce.TestConfigurationValues.AddObject(tcvMeasQLine);

            var tcvMeasVLine = mce.TestConfigurationValues.CreateObject();
            tcvMeasVLine.TestRun_ID = testRunID;
            tcvMeasVLine.Label = MeasVLine.Label;
            tcvMeasVLine.Name = MeasVLine.GenericName;
            tcvMeasVLine.Value = Convert.ToDouble(MeasVLine.Value).ToString("N6");
            tcvMeasVLine.Unit = MeasVLine.Unit;
            mce.TestConfigurationValues.AddObject(tcvMeasVLine);

            var tcvFwdVolume = mce.TestConfigurationValues.CreateObject();
            tcvFwdVolume.TestRun_ID = testRunID;
            tcvFwdVolume.Label = FwdVolume.Label;
            tcvFwdVolume.Name = FwdVolume.GenericName;
            tcvFwdVolume.Value = Convert.ToDouble(FwdVolume.Value).ToString("N6");
            tcvFwdVolume.Unit = FwdVolume.Unit;
            mce.TestConfigurationValues.AddObject(tcvFwdVolume);

            var tcvRevVolume = mce.TestConfigurationValues.CreateObject();
            tcvRevVolume.TestRun_ID = testRunID;
            tcvRevVolume.Label = RevVolume.Label;
            tcvRevVolume.Name = RevVolume.GenericName;
            tcvRevVolume.Value = Convert.ToDouble(RevVolume.Value).ToString("N6");
            tcvRevVolume.Unit = RevVolume.Unit;
            mce.TestConfigurationValues.AddObject(tcvRevVolume); 
        }

        // Calculates the outcome of the overall test based on the
        // results of the tests named in the list
        // of those tests that have been ran
        public EHealthcareTestOutcome CalcOverallOutcomeFromTests(List<string> tests)
        {
            // Starting from NotPerformed makes an empty list return NotPerformed, and lets the
            // first test's outcome replace it.
            var currentOutcome = EHealthcareTestOutcome.NotPerformed;
            // Each name must be a key in Tests: a missing key makes the Hashtable indexer return
            // null, and reading Outcome then throws. For the four handled values UpdateOutcome
            // acts as a ranking NotPerformed < PASSED < WARNING < FAILED, so list order does not
            // matter: [PASSED, WARNING, PASSED] gives WARNING.
            foreach (var testName in tests)
                currentOutcome = UpdateOutcome(((HealthCareTest)Tests[testName]).Outcome, currentOutcome);

            return currentOutcome;
        }

        /// <summary>
        /// Same idea as ConvertUnitStringToNumeric with a smaller table and a different fallback.
        /// The result starts empty, so a null unitname, a system other than METRIC or US, or an
        /// unlisted name returns "" rather than the input. METRIC temperatures stay distinct (°C,
        /// °F, K). The only pressure name handled is "UnMegaPascal" ("MPa", or "Psia" for US), and
        /// "UnSecond" and "UndB" give "".
        /// </summary>
        public string GetDispalyUnit(string unitname, string unit, bool version28)
        {
            string displayunit = string.Empty;

            if ((unit == "METRIC") && (unitname != null))
            {
                switch (unitname)
                {
                    case "":
                        displayunit = string.Empty;
                        break;
                    case "UnOhm":
                        displayunit = "amp";
                        break;
                    case "UnGradCelsius":
                        displayunit = "°C";
                        break;
                    case "UnGradFahrenheit":
                        displayunit = "°F";
                        break;
                    case "UnGradKelvin":
                        displayunit = "K";
                        break;
                    case "UnVolt":
                        displayunit = "v";
                        break;
                    case "UnKilogramPerCbm":
                    case "UnLbPerCbm":
                    case "UnLbPerCft":
                        displayunit = "kg/m³";
                        break;
                    case "UnCentipoise":
                    case "UnLbForceSecondPerSft":
                    case "UnLbForceHourPerSft":
                    case "UnPascalSecond":
                        displayunit = "Pa s";
                        break;
                    case "UnMolPercent":
                        displayunit = "%";
                        break;
                    case "UnNone":
                        displayunit = string.Empty;
                        break;
                    case "UnFeet":
                    case "UnMilliMeter":
                    case "UnMeter":
                    case "UnInches":
                        displayunit = "m";
                        break;
                    case "UnWattHourPerMol":
                    case "UnKiloJoulePerMol":
                        displayunit = "kJ/mol";
                        break;
                    case "UnSmPerSecond":
                    case "UnScmPerSecond":
                    case "UnCentistokes":
                    case "UnSftPerSecond":
                    case "UnSquareInchPerSecond":
                        displayunit = "m²/s";
                        break;
                    case "UnCbmPerKilogram":
                    case "UnCftPerLb":
                    case "UnCcmPerGram":
                        displayunit = "m³/kg";
                        break;
                    case "UnSquaremeter":
                    case "UnSquareInches":
                    case "UnSquareFeet":
                        displayunit = "m²";
                        break;
                    case "UnInverseFahrenheit":
                    case "UnInverseGrad":
                    case "UnInverseKelvin":
                        displayunit = "1/°C";
                        break;
                    case "UnMegaPascal":
                        displayunit = "MPa";
                        break;
                    case "UnGrad":
                        displayunit = "°";
                        break;
                    case "UnHertz":
                        displayunit = "Hz";
                        break;
                    case "UnMeterPerHour":
                    case "UnFeetPerHour":
                    case "UnFeetPerSecond":
                    case "UnMeterPerSecond":
                        displayunit = "m/s";
                        break;
                    case "UnPercent":
                        displayunit = "%";
                        break;
                    case "UnImpPerCbm":
                    case "UnImpPerLiter":
                    case "UnImpPerCft":
                        displayunit = "1/m³";
                        break;
                    case "UnCbmPerHour":
                    case "UnCbmPerSecond":
                    case "UnLiterPerHour":
                    case "UnLiterPerSecond":
                    case "UnCftPerHour":
                    case "UnCftPerSecond":
                        displayunit = "m³/hr";
                        break;
                    case "UnCbm":
                    case "UnLiter":
                    case "UnCft":
                        displayunit = "m³";
                        break;
                    default:
                        break;
                }
            }

            if ((unit == "US") && (unitname != null))
            {
                switch (unitname)
                {
                    case "":
                        displayunit = string.Empty;
                        break;
                    case "UnOhm":
                        displayunit = "amp";
                        break;
                    case "UnGradCelsius":
                    case "UnGradFahrenheit":
                    case "UnGradKelvin":
                        displayunit = "°F";
                        break;
                    case "UnVolt":
                        displayunit = "v";
                        break;
                    case "UnKilogramPerCbm":
                    case "UnLbPerCbm":
                    case "UnLbPerCft":
                        displayunit = "lb/ft³";
                        break;
                    case "UnCentipoise":
                    case "UnLbForceSecondPerSft":
                    case "UnLbForceHourPerSft":
                    case "UnPascalSecond":
                        displayunit = "cP";
                        break;
                    case "UnCbmPerKilogram":
                    case "UnCftPerLb":
                    case "UnCcmPerGram":
                        displayunit = "ft³/lb";
                        break;
                    case "UnMolPercent":
                        displayunit = "%";
                        break;
                    case "UnNone":
                        displayunit = string.Empty;
                        break;
                    case "UnFeet":
                    case "UnMilliMeter":
                    case "UnMeter":
                    case "UnInches":
                        if (version28)
                            displayunit = "in";
                        else
                            displayunit = "ft";
                        break;
                    case "UnWattHourPerMol":
                    case "UnKiloJoulePerMol":
                        displayunit = "Wh/mol";
                        break;
                    case "UnSquaremeter":
                    case "UnSquareInches":
                    case "UnSquareFeet":
                        displayunit = "ft²";
                        break;
                    case "UnSmPerSecond":
                    case "UnScmPerSecond":
                    case "UnCentistokes":
                    case "UnSftPerSecond":
                    case "UnSquareInchPerSecond":
                        displayunit = "ft²/s";
                        break;
                    case "UnInverseFahrenheit":
                    case "UnInverseGrad":
                    case "UnInverseKelvin":
                        displayunit = "1/°F";
                        break;
                    case "UnMegaPascal":
                        displayunit = "Psia";
                        break;
                    case "UnGrad":
                        displayunit = "°";
                        break;
                    case "UnHertz":
                        displayunit = "Hz";
                        break;
                    case "UnMeterPerHour":
                    case "UnFeetPerHour":
                    case "UnFeetPerSecond":
                    case "UnMeterPerSecond":
                        displayunit = "ft/s";
                        break;
                    case "UnPercent":
                        displayunit = "%";
                        break;
                    case "UnImpPerCbm":
                    case "UnImpPerLiter":
                    case "UnImpPerCft":
                        displayunit = "1/ft³";
                        break;
                    case "UnCbmPerHour":
                    case "UnCbmPerSecond":
                    case "UnLiterPerHour":
                    case "UnLiterPerSecond":
                    case "UnCftPerHour":
                    case "UnCftPerSecond":
                        displayunit = "ft³/hr";
                        break;
                    case "UnCbm":
                    case "UnLiter":
                    case "UnCft":
                        displayunit = "ft³";
                        break;
                    default:
                        break;
                }
            }
            return displayunit;
        }

        // Updates the total outcome based on the outcome
        // of the current test
        public void UpdateOutcome(EHealthcareTestOutcome testOutcome)
        {
            // Folds one test's outcome into Outcome with the static rules below; the first call
            // starts from whatever Outcome already holds.
            Outcome = UpdateOutcome(testOutcome, Outcome);
        }

        /// <summary>
        /// Traced: NotPerformed+WARNING gives WARNING; PASSED+NotPerformed stays PASSED;
        /// PASSED+FAILED gives FAILED; WARNING+PASSED stays WARNING; WARNING+FAILED gives FAILED;
        /// FAILED+anything stays FAILED. A current value outside these four cases falls through the
        /// switch and comes back unchanged.
        /// </summary>
        public static EHealthcareTestOutcome UpdateOutcome(EHealthcareTestOutcome testOutcome, EHealthcareTestOutcome currentOutcome)
        {
            var newOutcome = currentOutcome;
            switch (newOutcome)
            {
                // if the current outcome hasn't been updated
                // just set it to the test outcome
                case EHealthcareTestOutcome.NotPerformed:
                    newOutcome = testOutcome;
                    break;
                case EHealthcareTestOutcome.PASSED:
                    // A NotPerformed test cannot turn an existing pass back into not performed,
                    // while any other outcome replaces PASSED.
                    if (testOutcome != EHealthcareTestOutcome.NotPerformed)
                        newOutcome = testOutcome;
                    break;

                    // the failed outcome overrides all
                    // other outcomes
                case EHealthcareTestOutcome.FAILED:
                    break;

                    // unless the outcome is currently
                    // in warning mode, then the outcome
                    // is overridden and set to fail
                case EHealthcareTestOutcome.WARNING:
                    if (testOutcome == EHealthcareTestOutcome.FAILED)
                        newOutcome = EHealthcareTestOutcome.FAILED;
                    break;
            }
            return newOutcome;
        }

        /// <summary>
        /// Adds at most one configuration-value row per distinct tag GenericName; the first tag
        /// with a given name is the one written. Rows are only added to mce, not saved. LastRunID
        /// (-1 for none) is passed through so each value can be compared with that run's stored
        /// value.
        /// </summary>
        public void WriteConfigurationToDatabase(MeasConEntities2 mce, long testRunID, WPFIssTagList configuration, long LastRunID, ParmTreeManager ptm)
        {
            List<string> writtenValues = new List<string>();

            // Loaded once before the loop; the per-tag unit lookups in WriteTestConfigurationValue
            // go through the same ptm.
            ptm.LoadUnitNameTable();
            foreach (var tag in configuration)
            {
                // WriteTestConfigurationValue records a name in writtenValues only when the tag
                // finishes without an exception. A tag that failed is therefore tried again if its
                // GenericName appears later in the list.
                if (writtenValues.Contains(tag.GenericName))
                    continue;
               
                WriteTestConfigurationValue(mce, testRunID, configuration, writtenValues, tag, LastRunID, ptm);
            }
        }

        /// <summary>
        /// Writes a whole run: the TestRun row, VOG configuration rows, overall and per-test
        /// results, chart images, process conditions and sampled parameters, then saves and returns
        /// the new run ID. Needs a non-null mce (checked below), plus meter, Configuration and pc,
        /// and a non-empty "VOG" list in accumulators. Configuration values are not written here;
        /// they need a separate WriteConfigurationToDatabase call.
        /// </summary>
        public long WriteToDatabase(MeasConEntities2 mce, ProcessConditions pc, Hashtable accumulators, string units, string reportFolder, Meter meter)
        {
            // Kept in a field because the private writers take only the run ID and reach the
            // context through mMCE.
            mMCE = mce;
            if (mMCE == null)
            {
                // The message text comes from mLanguage, so this branch needs an instance built
                // with a language manager.
                Utils.WriteDebug(mLanguage.GetText("ErrorinstantiatingMeasConEntities2"));
                throw new Exception(mLanguage.GetText("ErrorinstantiatingMeasConEntities2"));
            }
            // Replaces any Accumulators set earlier; its "VOG" entry and every
            // List<WPFIssTagAccumulator> value in it are read further down.
            Accumulators = accumulators;

            // -1 stands for "no earlier run for this meter"; it is what the configuration writer
            // compares against when no history exists.
            long LastRunID = -1;

            // The query runs before the new TestRun is added, so the maximum is the previous run
            // and not this one. A failing query is swallowed and leaves -1.
            try // it may not exist yet
            {
                // Example: stored runs for this meter with IDs 7, 12 and 30 give LastRunID 30; a
                // meter name with no rows leaves -1 because Any() is false.
                var history = from o in mce.TestRuns where o.MeterName == MeterName select o;
                if (history.Any())
                    LastRunID = history.Max(o => o.ID);
            }
            catch (Exception)
            {
            }


            TestRun testRun = mMCE.TestRuns.CreateObject();
            testRun.EngineerName = Engineer;
            testRun.MeterName = MeterName;
            testRun.RunDate = StartDate;
            testRun.TestLimits_ID = LimitsID;
            testRun.InstrumentType = InstrumentType;
            testRun.Units = units;
            // Only the first accumulator in the "VOG" list is used; its Average becomes the run's
            // VOG value.
            testRun.VOG = ((List<WPFIssTagAccumulator>)Accumulators["VOG"])[0].Average;
            // The run records the version of the executing assembly.
            testRun.SonicExplorerVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            mMCE.AddToTestRuns(testRun);
            // testRun.ID is read only after this call, and every child row written below is tagged
            // with that ID, so this save must stay ahead of them.
            mMCE.SaveSonicChanges();

            Utils.WriteDebug($"Wrote TestRun record. ID = {testRun.ID}\r\n");

            // Adds the meter's four flow and volume tag values under the new run ID.
            WriteVOGUnit(mMCE, testRun.ID, LastRunID, ((List<WPFIssTagAccumulator>)Accumulators["VOG"])[0].Tag, ((List<WPFIssTagAccumulator>)Accumulators["VOG"])[0].Average, meter);

            // The meter's preferences replace Configuration's before the result and later writers
            // run.
            Configuration.Preferences = meter.Preferences;
            WriteResultsToDatabase(testRun.ID);
            Utils.WriteDebug($"Wrote Results record. ID = {testRun.ID}\r\n");

            // Charts are skipped when no report folder is given; otherwise ChartBitmaps must have
            // been set.
            if (!string.IsNullOrEmpty(reportFolder))
                WriteChartsToDatabase(testRun.ID, reportFolder);

            WriteProcessConditions(mce, testRun.ID, pc);
            Utils.WriteDebug($"Wrote Process Conditions record. ID = {testRun.ID}\r\n");


            WriteTestParametersToDatabase(testRun.ID);
            Utils.WriteDebug($"Wrote Test Parameters record. ID = {testRun.ID}\r\n");

            // Persists in one call everything added since the earlier save: VOG values, results,
            // charts, process conditions and parameters. It then accepts those changes in the
            // context.
            mMCE.SaveChanges(SaveOptions.AcceptAllChangesAfterSave);
            return testRun.ID;
        }

        /// <summary>
        /// Adds one chart row. Data holds the file's bytes from ImagingUtils, and ImageType is the
        /// file's extension with its dot (".png" for "a.png"). ImagePath is built from
        /// chartsFolder, chartName and ".png", whatever the source file's extension.
        /// </summary>
        private void WriteChartToDatabase(string file, string chartName, long testRunID, string chartsFolder)
        {
            var testResultsChart = mMCE.TestResultsCharts.CreateObject();
            var path = new Uri(chartsFolder + chartName + ".png");

            testResultsChart.TestRun_ID = testRunID;
            testResultsChart.ChartName = chartName;
            testResultsChart.Data = ImagingUtils.ConvertImageToByteArray(file);
            testResultsChart.ImageType = System.IO.Path.GetExtension(file);
            testResultsChart.ImagePath = path.ToString();

            mMCE.TestResultsCharts.AddObject(testResultsChart);
        }

        /// <summary>
        /// Adds one chart row for each ChartBitmaps entry with a non-null value; each value is cast
        /// to string and used as the image file path.
        /// </summary>
        private void WriteChartsToDatabase(long testRunID, string reportFolder)
        {
            Utils.EnsureLastChar(ref reportFolder, '\\');

            // "ChartImages\" is appended directly, so this path relies on reportFolder ending in a
            // backslash after EnsureLastChar.
            string chartsFolder = reportFolder + "ChartImages\\";

            foreach (DictionaryEntry chartBitmap in ChartBitmaps)
            {
                if (chartBitmap.Value != null)
                {
                    // Chart names drop "_All" wherever it appears, and drop "_Direct" when the key
                    // ends with it: "VOS_All" becomes "VOS" and "Gain_Direct" becomes "Gain". Two
                    // keys that reduce to the same name each write their own row.
                    string name = chartBitmap.Key.ToString();
                    name = name.Replace("_All", string.Empty);
                    if (name.EndsWith("_Direct"))
                    {
                        name = name.Replace("_Direct", string.Empty);
                    }
                    WriteChartToDatabase((string)chartBitmap.Value, name, testRunID, chartsFolder);
                }
            }
        }

        /// <summary>
        /// Writes an "Overall" row carrying the run Outcome, then one header row per test.
        /// Multi-outcome tests other than "VOS_Test" also get one row per sub-outcome.
        /// currentCalcResult walks CalculatedResults and ResultNames with a single index across
        /// header and sub rows, so the n-th result is always stored with the n-th name. Hashtable
        /// order is not defined, so tests come out in no fixed order.
        /// </summary>
        private void WriteResultsToDatabase(long testRunID)
        {
            var overallOutcome = mMCE.TestResults.CreateObject();
            overallOutcome.TestRun_ID = testRunID;
            overallOutcome.Outcome = Outcome.ToString();
            overallOutcome.TestName = "Overall";
            overallOutcome.ResultLabel = "Overall Result";
            mMCE.TestResults.AddObject(overallOutcome);

            foreach (DictionaryEntry de in Tests)
            {
                var currentTest = mMCE.TestResults.CreateObject();
                // sequence numbers the sub rows; it starts at 1 when the header took the first
                // calculated result, otherwise at 0.
                var sequence = 0;
                var test = (HealthCareTest)de.Value;
                // With more than one limit, performed sub rows name Limits[index]; with one limit,
                // every row names Limits[0].
                var hasMultipleLimits = test.Limits.Count > 1;
                var currentCalcResult = 0;

                currentTest.TestRun_ID = testRunID;
                // -1 marks the test's header row; sub rows take their numbers from sequence.
                currentTest.ResultSequence = -1;
                currentTest.TestName = (string)de.Key;
                currentTest.Outcome = test.Outcome.ToString();
                currentTest.ResultUnit = test.OutcomeUnit;
                currentTest.ResultDetail = test.OutcomeDetail;
                // Any test with a limit gets the first limit's name up front; the header branch
                // below may set it again.
                currentTest.TestLimitName = test.Limits.Count >= 1 ? test.Limits[0].Name : string.Empty;

                // The header takes the first calculated result when the test is not multi-outcome,
                // when it is "VOS_Test", or when a multi-outcome test has more calculated results
                // than sub-outcomes. Example: 3 SubOutcomes with 4 CalculatedResults put result 0
                // on the header and results 1 to 3 on the sub rows. With 3 and 3, the header gets
                // no result label.
                if ((((test is HealthCareMultiOutcomeTest) && (((HealthCareMultiOutcomeTest)test).SubOutcomes != null) && (test.CalculatedResults != null)
                        && (((HealthCareMultiOutcomeTest)test).SubOutcomes.Length < test.CalculatedResults.Length))
                        || (!(test is HealthCareMultiOutcomeTest) || (currentTest.TestName == ("VOS_Test")))
                    ))
                {
                    // With null CalculatedResults, Result stays unset but ResultNames[0] is still
                    // used as the label.
                    if (test.CalculatedResults != null)
                    {
                        currentTest.Result = Utils.NaNToNull(test.CalculatedResults[currentCalcResult]);
                    }
                    currentTest.ResultLabel = test.ResultNames[currentCalcResult];
                    if (!hasMultipleLimits)
                    {
                        currentTest.TestLimitName = test.Limits[0].Name;
                    }
                    currentCalcResult++;
                    sequence++;
                }
                else
                {
                    // Multi-outcome headers that hand all their results to sub rows carry only
                    // outcome, unit, detail and limit name.
                    currentTest.ResultLabel = string.Empty;
                }

                mMCE.TestResults.AddObject(currentTest);

                // VOS_Test is a multi-outcome test yet is written as a single header row with no
                // sub rows.
                if (((test is HealthCareMultiOutcomeTest) && (currentTest.TestName != ("VOS_Test"))))
                {
                    var multiSubTests = test as HealthCareMultiOutcomeTest;

                    // NumBars, unless -1, is the first sub-outcome index written, and earlier
                    // sub-outcomes get no rows. E.g. NumBars 2 with 5 SubOutcomes writes indexes
                    // 2, 3 and 4, while currentCalcResult continues from where the header left it.
                    var index = multiSubTests.NumBars != -1
                                    ? multiSubTests.NumBars
                                    : 0;
                    for (; index < multiSubTests.SubOutcomes.Length; index++)
                    {
                        var subtest = mMCE.TestResults.CreateObject();

                        subtest.TestRun_ID = testRunID;
                        subtest.ResultSequence = sequence;
                        subtest.TestName = (string)de.Key;
                        subtest.Outcome = multiSubTests.SubOutcomes[index].ToString();
                        // A performed sub-outcome takes the next calculated result and name, and
                        // names the limit at its own index when there are several.
                        if (multiSubTests.SubOutcomes[index] != EHealthcareTestOutcome.NotPerformed)
                        {
                            if (test.CalculatedResults != null)
                            {
                                subtest.Result = Utils.NaNToNull(test.CalculatedResults[currentCalcResult]);
                            }
                            subtest.ResultUnit = test.OutcomeUnit;
                            subtest.ResultLabel = test.ResultNames[currentCalcResult];
                            subtest.TestLimitName = test.Limits.Count > 1 ? test.Limits[index].Name : test.Limits[0].Name;

                            currentCalcResult++;
                        }
                        else
                        {
                            // not performed so it's names and units should still be known
                            if (test.ResultNames.Length > currentCalcResult)
                            {
                                // A not-performed sub-outcome still gets its name, unit and first
                                // limit name when a name exists at this position, but no Result.
                                subtest.ResultUnit = test.OutcomeUnit;
                                subtest.ResultLabel = test.ResultNames[currentCalcResult];
                                if (test.Limits.Count > 0)
                                {
                                    subtest.TestLimitName = test.Limits[0].Name;
                                }
                            }
                            else
                            {
                                subtest.ResultLabel = string.Empty;
                            }
                            // The index moves on even for not-performed rows, so later sub rows
                            // stay paired with their own result and name.
                            currentCalcResult++;

                        }

                        mMCE.TestResults.AddObject(subtest);
                        sequence++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one configuration-value row for a tag. It picks a name and label, turns the tag's
        /// value into a display string, and lets the ParmItem found under the tag's name override
        /// that string by its Type and Usage. It appends "_Changed" to the label when the value
        /// differs from the previous run, and adds the row unless marked to skip. Any exception is
        /// logged, and the tag is then not recorded in writtenValues.
        /// </summary>
        private void WriteTestConfigurationValue(MeasConEntities2 mce, long testRunID, WPFIssTagList configuration, ICollection<string> writtenValues, WPFIssTag tag, long LastRunID, ParmTreeManager ptm)
        {
            try
            {
                // Set when no ParmItem matches the tag, or when a CombinationWFactor path type is
                // absent for the meter type; a skipped tag is still recorded as written.
                bool skipEntry = false;
                var testResult = mce.TestConfigurationValues.CreateObject();
                testResult.TestRun_ID = testRunID;

                if (tag.GenericName.Contains("ProfileAxial") || tag.GenericName.Contains("ProfileSwirl") 
                    || tag.GenericName.Contains("ProfileHalfSq") || tag.GenericName.Contains("ProfileCustom"))
                {
                    // r takes the digits after the last underscore (the leading .* is greedy). r1
                    // replaces every underscore, with any digits after it, by "_" plus the
                    // incremented index. Example: "ProfileAxial_3" gives i = 4, Name
                    // "ProfileAxial_4X" and Label "P4". A name with no digits after its last
                    // underscore gives an empty group, and Convert.ToInt32 then throws into the
                    // outer catch.
                    Regex r = new Regex(".*_([0-9]*)");
                    Regex r1 = new Regex("_([0-9]*)");

                    int i = Convert.ToInt32(r.Match(tag.GenericName).Groups[1].Value) + 1;
                    testResult.Name = r1.Replace(tag.GenericName, "_" + i.ToString()) + "X";

                    testResult.Label = "P" + i.ToString();
                }
                else if (tag.GenericName.Contains("GainMode"))
                {
                    Regex r = new Regex(".*_([0-9]*)");
                    // GainMode tags keep their generic name, but their label is the localized
                    // PathValue text plus the one-based index: "GainMode_0" gets index 1.
                    int i = Convert.ToInt32(r.Match(tag.GenericName).Groups[1].Value) + 1;
                    testResult.Name = tag.GenericName;
                    testResult.Label = mLanguage.GetText("PathValue") + " " + i.ToString();
                }
                else
                {
                    testResult.Name = tag.GenericName;
                    testResult.Label = tag.Label;
                }

                // Stays empty when there is no previous run, no stored row under the name, or the
                // lookup fails; the later numeric comparison then reads it as 0.
                var previousTestValue = string.Empty;
                try  // it may not exist yet
                {
                    if (LastRunID != -1)
                    {
                        var tagName = tag.GenericName;
                        // Profile names are looked up with "X" appended.
                        if (tagName.StartsWith("Profile"))
                        {
                            tagName = tagName + "X";
                        }
                        if ((from cv in mce.TestConfigurationValues where (cv.TestRun_ID == LastRunID) && (cv.Name == tagName) select cv).Any())
                        {
                            // Single throws if the previous run holds more than one row with this
                            // name; the catch logs it and previousTestValue stays empty.
                            previousTestValue = (from cv in mce.TestConfigurationValues
                                                 where ((cv.TestRun_ID == LastRunID) && (cv.Name == tagName))
                                                 select cv).Single().Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, string.Empty);
                }

                // Starts from the raw value's ToString, or empty for a null value; the data-type
                // formatting, the enum translator and the ParmItem rules below may replace it.
                string thisTestValue;
                if (tag.Value != null)
                {
                    thisTestValue = tag.Value.ToString();
                } else
                {
                    thisTestValue = string.Empty;
                }

                // Doubles print with six decimals and the current culture's separators, e.g.
                // 1234.5 as "1,234.500000" under en-US.
                if (tag.Definition.DataType == EDataType.E_DOUBLE)
                {
                    if (tag.Value != null)
                        thisTestValue = Convert.ToDouble(tag.Value).ToString("N6");
                }  else if (tag.Definition.DataType == EDataType.E_FLOAT) 
                {
                    if (tag.Value != null)
                    {
                        // Floats also print with six decimals. A non-zero magnitude below 0.000001
                        // switches to four-digit scientific form instead of showing as 0.000000:
                        // 0.0000005 gives "5.0000E-007", -0.0000005 gives "-5.0000E-007".
                        thisTestValue = Convert.ToDouble(tag.Value).ToString("N6");
                        if ((Convert.ToDouble(tag.Value) < 0.000001) && (Convert.ToDouble(tag.Value) > 0))
                        {
                            thisTestValue = Convert.ToDouble(tag.Value).ToString("E4");
                        } 
                        if ((Convert.ToDouble(tag.Value) > -0.000001) && (Convert.ToDouble(tag.Value) < 0))
                        {
                            thisTestValue = Convert.ToDouble(tag.Value).ToString("E4");
                        } 
                    }
                }

                // When a translator manager exists, a translator is looked up once and stored on
                // the tag. If one is found, the enum's display text replaces the formatted number.
                if (configuration.mDODLXLatorMgr != null)
                {
                    if (tag.EnumXLator == null) // assign enum translator
                        tag.EnumXLator = configuration.mDODLXLatorMgr.GetEnumXLatorForTag(tag.Name);

                    if (tag.EnumXLator != null)
                        thisTestValue = configuration.mDODLXLatorMgr.GetEnumDisplayValueForTag(tag);
                }

                testResult.Unit = tag.Unit;

                // This changes the tag object in the configuration list: after the first call its
                // Name ends in "$Val", so later passes over the same list do not append again.
                if (!tag.Name.EndsWith("$Val") && !tag.Name.EndsWith("$Un"))
                {
                    tag.Name += "$Val";
                }

                // The ParmItem is looked up under the name returned by Utils.RemoveEndTag. When
                // the lookup gives null the row is skipped, though the value is still compared and
                // the tag recorded.
                var pi = (ParmItem)ptm.Listofparmitems[Utils.RemoveEndTag(tag.Name)];
                // The Type checks below run one after another, and the Usage "Import" check comes
                // last. So for an import item, the Dr-based name overrides any value a Type rule
                // set.
                if ((pi != null))
                {
                    /////////////////////////////////////////////
                    // do a few manual types
                    if (pi.Type == "String32")
                        thisTestValue = pi.Val;

                    // Convert.ToBoolean on a string accepts only "True" or "False" in any letter
                    // case. Any other text throws, and the whole tag goes to the catch.
                    if (pi.Type == "Bool")
                    {
                        if (Convert.ToBoolean(pi.Val))
                            thisTestValue = "ON";
                        else if (!Convert.ToBoolean(pi.Val))
                            thisTestValue = "OFF";
                    }

                    // Event messages are labelled with the ParmItem's Name and show the full name
                    // for the path in Dr, searched in ResultItems, then EventSignals, then
                    // EventMessages. A later match overwrites an earlier one, so a path listed in
                    // both event lists shows the EventMessages name.
                    if (pi.Type == "EventMessage")
                    {
                        testResult.Label = pi.Name;
                        thisTestValue = pi.Dr;
                        if (ptm.ResultItems.ContainsKey(pi.Dr))
                            thisTestValue = ptm.ResultItems[pi.Dr].FullName;

                        foreach (var es in ptm.EventSignals)
                        {
                            if (es.PathName == pi.Dr)
                            {
                                thisTestValue = es.FullName;
                                break;
                            }
                        }
                        foreach (var es in ptm.EventMessages)
                        {
                            if (es.PathName == pi.Dr)
                            {
                                thisTestValue = es.FullName;
                                break;
                            }
                        }
                    }

                    if (pi.Type == "UnitType" || pi.Type == "UnitClass")
                    {
                        // The raw entry from unitdefvalues survives only when no unit in the
                        // loaded table matches below.
                        thisTestValue = ptm.unitdefvalues[pi.Pr].ToString();

                        // convert to meaningful unit descriptions
                        UnitTypes ut = ptm.LoadUnitTypes(pi.Pr);
                        // "UnPhDefault" defers to the table's DefaultUnit; any other Val must
                        // equal a listed unit's Value before it is turned into a display label.
                        if (pi.Val == "UnPhDefault") // look it up in the properties file
                        {
                            foreach (UnitType unittypes in ut.Units)
                            {
                                if (unittypes.Value == ut.DefaultUnit)
                                {
                                    thisTestValue = ConvertUnitStringToNumeric(unittypes.Value, configuration.Unit, ptm.Version28, ptm.Meter);
                                    break;
                                }
                            }
                        }
                        else // lookup in the ut file directly
                        {
                            foreach (UnitType unittypes in ut.Units)
                            {
                                if (unittypes.Value == pi.Val)
                                {
                                    thisTestValue = ConvertUnitStringToNumeric(unittypes.Value, configuration.Unit, ptm.Version28, ptm.Meter);
                                    break;
                                }
                            }
                        }
                    }
                    // PhyClass values come from the properties table under the key "UnitService\"
                    // + Val + "_LR", with a literal backslash.
                    if (pi.Type == "PhyClass")
                        thisTestValue = ptm.properties["UnitService\\" + pi.Val + "_LR"].ToString();

                    /////////////////////////////////////////////
                    // do a few manual conversions
                    if (pi.Type == "Double_64")
                    {
                        // A Double_64 item is converted only when Val parses as a double and both
                        // Un and Ph are non-empty. The raw value is first written with six
                        // decimals, then replaced when a unit in the Ph table matches. A unit
                        // system other than US or METRIC keeps that raw value and the tag's own
                        // unit.
                        double dblval = -1;
                        if (pi.Val != string.Empty)
                        {
                            if (double.TryParse(pi.Val, out dblval))
                            {
                                if ((pi.Un != string.Empty) && (pi.Ph != string.Empty))
                                {
                                    thisTestValue = Convert.ToDouble(pi.Val).ToString("N6");
                                    ptm.LoadUnitName(pi.Un, pi.Ph);
                                    var ut = ptm.LoadUnitTypes(pi.Ph);
                                    foreach (UnitType unittypes in ut.Units)
                                    {
                                        // For "UnPhDefault", the table's DefaultUnit picks the
                                        // source unit; otherwise Un itself must be listed. The
                                        // value is converted from that unit into the configured
                                        // system, and the row's Unit becomes that system's display
                                        // label.
                                        if (pi.Un == "UnPhDefault")
                                        {
                                            if (unittypes.Value == ut.DefaultUnit)
                                            {
                                                switch (configuration.Unit)
                                                {
                                                    case "US":
                                                        thisTestValue =
                                                            ConversionFactors.ConvertFromMeterToUSValue(Convert.ToDouble(pi.Val), unittypes.Value,
                                                                                      configuration.Preferences, ptm.Version28, pi.Ph).ToString("N6");
                                                        testResult.Unit = ConvertUnitStringToNumeric(unittypes.Value, configuration.Unit, ptm.Version28, ptm.Meter);
                                                        break;
                                                    case "METRIC":
                                                        thisTestValue =
                                                            ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(pi.Val), unittypes.Value,
                                                                                          configuration.Preferences, true, ptm.Version28, pi.Ph).ToString("N6");
                                                        testResult.Unit = ConvertUnitStringToNumeric(unittypes.Value, configuration.Unit, ptm.Version28, ptm.Meter);        
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (pi.Un == unittypes.Value)
                                            {
                                                switch (configuration.Unit)
                                                {
                                                    case "US":
                                                        thisTestValue = ConversionFactors.ConvertFromMeterToUSValue(Convert.ToDouble(pi.Val), unittypes.Value, configuration.Preferences, ptm.Version28, pi.Ph).ToString("N6");
                                                        testResult.Unit = ConvertUnitStringToNumeric(unittypes.Value, configuration.Unit, ptm.Version28, ptm.Meter);
                                                        break;
                                                    case "METRIC":
                                                        thisTestValue = ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(pi.Val), unittypes.Value, configuration.Preferences, true, ptm.Version28, pi.Ph).ToString("N6");
                                                        testResult.Unit = ConvertUnitStringToNumeric(unittypes.Value, configuration.Unit, ptm.Version28, ptm.Meter);
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Import items show the full name for the path in Dr, using the same lookup
                    // order as event messages and overriding any value set above.
                    if (pi.Usage == "Import")
                    {
                        thisTestValue = pi.Dr;
                        if (ptm.ResultItems.ContainsKey(pi.Dr))
                            thisTestValue = ptm.ResultItems[pi.Dr].FullName;

                        foreach (EventItem es in ptm.EventSignals)
                        {
                            if (es.PathName == pi.Dr)
                            {
                                thisTestValue = es.FullName;
                                break;
                            }
                        }
                        foreach (EventItem es in ptm.EventMessages)
                        {
                            if (es.PathName == pi.Dr)
                            {
                                thisTestValue = es.FullName;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    skipEntry = true;
                }

                // Values are compared as numbers, and text that does not parse counts as 0. So
                // "ON" against "OFF" is not flagged, while "5.000000" against a missing previous
                // value (empty, so 0) gets "_Changed". The default parse accepts group separators,
                // so "1,234.500000" reads back as 1234.5 under en-US.
                if (LastRunID != -1)
                {
                    double thisValue;
                    double.TryParse(thisTestValue, out thisValue);
                    double oldValue;
                    double.TryParse(previousTestValue, out oldValue);

                    if (thisValue != oldValue)
                    {
                        if (thisValue != oldValue)
                        {
                            testResult.Label += "_Changed";
                        }
                    }
                }
                testResult.Value = thisTestValue;
                // The CombinationWFactor_0 to _3 rows are kept only when the meter type read from
                // METERTYPE_T has paths of type Axial, Swirl, HalfSquared or Custom respectively.
                // Kept rows get the short labels "A Ax", "B Sw", "C Hs" and "D Cu".
                if (testResult.Name.Contains("CombinationWFactor_"))
                {
                    var mpTypeConfiguration = MeterPathTypeConfigurations.GetMeterPathTypeConfigurations((eMeterType)Convert.ToInt32(configuration["METERTYPE_T"].Value));
                    if (testResult.Name.Contains("CombinationWFactor_0"))
                    {
                        if (!mpTypeConfiguration.GetPathsByType(ePathType.Axial).Any())
                        {
                            skipEntry = true;
                        }
                        else
                        {
                            testResult.Label = "A Ax";
                        }
                    }
                    if (testResult.Name.Contains("CombinationWFactor_1"))
                    {
                        if (!mpTypeConfiguration.GetPathsByType(ePathType.Swirl).Any())
                        {
                            skipEntry = true;
                        }
                        else
                        {
                            testResult.Label = "B Sw";
                        }
                    }
                    if (testResult.Name.Contains("CombinationWFactor_2"))
                    {
                        if (!mpTypeConfiguration.GetPathsByType(ePathType.HalfSquared).Any())
                        {
                            skipEntry = true;
                        }
                        else
                        {
                            testResult.Label = "C Hs";
                        }
                    }
                    if (testResult.Name.Contains("CombinationWFactor_3"))
                    {
                        if (!mpTypeConfiguration.GetPathsByType(ePathType.Custom).Any())
                        {
                            skipEntry = true;
                        }
                        else
                        {
                            testResult.Label = "D Cu";
                        }
                    }

                    // Every CombinationWFactor name gets the "X" suffix, whether or not the row is
                    // skipped.
                    testResult.Name += "X";
                }

                if (!skipEntry)
                {
                    mce.TestConfigurationValues.AddObject(testResult);
                }
                 
                // Recorded even when skipEntry is set, so WriteConfigurationToDatabase does not
                // try a skipped GenericName again.
                writtenValues.Add(tag.GenericName);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so one bad tag does not stop
                // WriteConfigurationToDatabase from writing the rest.
                Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Writes one TestParameters row per sample of every accumulator list in Accumulators.
        /// Values whose runtime type is anything but exactly List&lt;WPFIssTagAccumulator&gt; are
        /// ignored, and a null value would throw on GetType.
        /// </summary>
        private void WriteTestParametersToDatabase(long testRunID)
        {
            foreach (DictionaryEntry accumulator in Accumulators)
            {
                if (accumulator.Value.GetType() == typeof(List<WPFIssTagAccumulator>))
                {
                    foreach (var acc in (List<WPFIssTagAccumulator>)accumulator.Value)
                    {
                        // ValueTimes must be at least as long as Values. NaN samples are dropped,
                        // but SampleIndex keeps the original position, so [1.0, NaN, 3.0] stores
                        // indexes 0 and 2.
                        for (var i = 0; i < acc.Values.Length; i++)
                        {
                            var tp = mMCE.TestParameters.CreateObject();
                            tp.TestRunID = testRunID;
                            tp.SampleIndex = i;
                            tp.SampleTime = acc.ValueTimes[i];
                            tp.SampleUnit = acc.Tag != null ? acc.Tag.Unit : string.Empty;
                            tp.SampleValue = acc.Values[i];
                            // Name and unit come from the tag when there is one; without a tag,
                            // the accumulator's Name and an empty unit are used.
                            tp.ParameterName = acc.Tag != null ? acc.Tag.GenericName : acc.Name;

                            if(!double.IsNaN(tp.SampleValue)) mMCE.TestParameters.AddObject(tp);
                        }
                    }
                }
            }
        }
    }
}
