/*
 * Builds a local report describing one meter's configuration and can export it as a PDF.
 * BuildConfigurationReport drives the whole flow: it opens a SQLite connection, removes rows
 * stored under the temporary test-run ID, writes the current configuration back under that ID (tag
 * values, gas composition, AFB versions and one report info row), and then loads a fixed set of
 * SQL queries as named report data sources. Values come either from the meter's own tags or from
 * an external ParmTreeManager passed as outsidepar, and many methods branch on whether that
 * argument is null. The order matters: old temporary rows must go before new ones are written, and
 * every write must be committed before the data sources and the meter factor calculation read the
 * rows back. ExportReport renders whatever the LocalReport holds, so it is meant to follow a
 * completed build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Reporting.WinForms;
using System.Data.SQLite;
using System.Data;
using PrireRia.ISS;
using PrireRia.Parm;
using EvdeNia;
using System.Configuration;
using PrireRia.Utils;
using PrireRia;
using Midafen.Languages;
using HealthCareDataModel;
using System.Windows;
using System.IO;
using SonicExplorerUtils.TagMap;
using ISSLib.Tag;
using PrireRia.Meters;
using System.Collections;
using ISSLib.Enums;
using WPF.PL.WPFMain.MainUtils;
using System.Reflection;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// This class represents the <see cref="Microsoft.Reporting.WinForms.ReportViewer"/> for the configuration report.
    /// </summary>
    public class ConfigurationReportViewer : ReportViewer
    {
        /// <summary>
        /// A constant for the TestRun_ID for temporary records in the database.
        /// </summary>
        private const int TempTestRunID = -1;

        /// <summary>
        /// A property to hold the <see cref="SonicMeter"/>
        /// </summary>
        public SonicMeter Meter { get; private set; }

        /// <summary>
        /// Build the Configuration Report.
        /// </summary>
        /// <param name="meter">The <see cref="SonicMeter"/> that the configuration report is for.</param>
        /// <param name="outsidepar">The <see cref="ParmTreeManager"/>.</param>
        public void BuildConfigurationReport(SonicMeter meter, ParmTreeManager outsidepar = null)
        {
            // Stored first because the later steps (SaveConfigurationToDatabase,
            // MergParWithParameterTags, WriteConfigurationReportInfo, ParmItemToWPFIssTag) read
            // the Meter property rather than the argument.
            Meter = meter;

            // use the connection string if in runtime mode,
            // use the DEV mode connection string if in Visual Studio IDE
            string conn_string = ConfigurationManager.ConnectionStrings["ADOMeasConConnection"].ConnectionString;
            if (!Preferences.RuntimePrefs())
            {
                conn_string = DataBaseUtils.GetDevConnectionString("data source=\"", "\"");
            }

            // This one connection serves three steps: DeleteTempRecords, the
            // ConfigurationReportInfo insert inside SaveConfigurationToDatabase, and
            // SetDataSources. The other writes go through a separate entity context that commits
            // on its own before SetDataSources runs its queries.
            SQLiteConnection db = new SQLiteConnection(conn_string);
            db.Open();

            // load the report definition
            string path = Utils.GetDevicesMeterConfigurationFolder("") + @"\" + "ConfigurationReport.rdlc";
            // The report definition is loaded from the devices configuration folder, which is
            // resolved with an empty meter name, so every meter shares the same definition file.
            // The file has to exist there when the report is processed.
            LocalReport.ReportPath = path;
            // Lets the report definition refer to images that are stored outside the report
            // itself.
            LocalReport.EnableExternalImages = true;

            // set that this is a local reports
            ProcessingMode = ProcessingMode.Local;

            // delete all of the existing temp records
            DeleteTempRecords(db);

            // save the configuration to the database
            WPFIssTagList taglist = SaveConfigurationToDatabase(db, outsidepar);

            // create and set all of the datasources
            SetDataSources(db, taglist, outsidepar);
            // adapter.Fill in SetDataSources has already copied the query results into DataTables,
            // so the connection is no longer needed and the report keeps its data without it.
            db.Dispose();

            // The units come from the first entry of the main window's Meters list and not from
            // the meter argument. This throws if the main window is not a FrmMain or if that list
            // is empty.
            string units = ((FrmMain)Application.Current.MainWindow).Meters[0].Units;
            // These two calls still get the caller's outsidepar, which may be null. In that case
            // they fall back to the tag list and skip Meter.ParmTreeManager, which is only
            // substituted a few lines further down.
            SetLinearTable(Meter, taglist, outsidepar);
            SetGeomTable(Meter, taglist, outsidepar);

            // Hands the temporary ID to the report as the TestRunID parameter, so the report sees
            // the same -1 that the data-source queries are bound to.
            LocalReport.SetParameters(new ReportParameter("TestRunID", (TempTestRunID).ToString(), true));
            LocalReport.SetParameters(new ReportParameter("GlobalUnits", units, true));

            // LoadLanguageParms ends by calling CalcMeterFactor, which reads the frequency output
            // rows that SaveConfigurationToDatabase has just committed. It therefore has to stay
            // after that save.
            LoadLanguageParms(); // language must be loaded before the calc meter factor
            // From here on, link, analog and frequency settings are read from the meter's own
            // parameter tree when no external tree was given.
            if (outsidepar == null)
                outsidepar = Meter.ParmTreeManager;
            SetLinkTable(outsidepar);
            // If the meter has no parameter tree either, the setters receive null and leave every
            // channel at its "OFF" default.
            if (outsidepar == null)
            {
                SetAnalogModes(null);
                SetFreqModes(null);
            }
            else
            {
                SetAnalogModes(outsidepar);
                SetFreqModes(outsidepar);
            }
            // Supplies the localized "Of" text used for page numbering. SetFooter has no null
            // check on the language manager, so it throws if the "LangNew" resource is missing or
            // has the wrong type.
            SetFooter();
            // Processes the report with all the data sources and parameters set above.
            RefreshReport();
        }

        /// <summary>
        /// This function set the Geometry table
        /// </summary>
        /// <param name="meter">The meter this configuration report is for.</param>
        /// <param name="taglist">The <see cref="WPFIssTagList"/> for the meter.</param>
        /// <param name="outsidepar">The <see cref="ParmTreeManager"/> for the meter.</param>
        private void SetGeomTable(SonicMeter meter, WPFIssTagList taglist, ParmTreeManager outsidepar = null)
        {
            // The value is taken from the first available source, in this order: the external
            // tree's GeometryCorr parameter, the given tag list, then the meter's live tags. The
            // tag key is spelled "GeomertyCorrectionOnOff" exactly as the tag lists store it.
            string onoffStatus;
            if (outsidepar != null)
            {                
                // The cast fails if the key is missing: the indexer yields null, and the .Val
                // access on the next line then throws.
                ParmItem parGeomOnOffStatus = (ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$Correction$GeometryCorr"];
                onoffStatus = parGeomOnOffStatus.Val;
            }
            else
            {
                if (taglist != null)
                    onoffStatus = taglist["GeomertyCorrectionOnOff"].Value.ToString();
                else
                    onoffStatus = meter.Tags["GeomertyCorrectionOnOff"].Value.ToString();
            }
            // Only "0" and "MODE_T_OFF_LR" count as off; any other value, including an empty
            // string, gives "ON". For example, "1" → "ON" and "MODE_T_OFF_LR" → "OFF".
            // SetLinearTable, by contrast, also treats an empty string as off.
            if (onoffStatus == "0" || onoffStatus == "MODE_T_OFF_LR")
            {
                onoffStatus = "OFF";
            }
            else
            {
                onoffStatus = "ON";
            }
            // The value is always one of exactly two strings, "ON" or "OFF", and is passed to the
            // report as GeomCorrOnOff.
            LocalReport.SetParameters(new ReportParameter("GeomCorrOnOff", onoffStatus, true));
        }


        /// <summary>
        /// This function set the Link table
        /// </summary>
        /// <param name="outsidepar">The <see cref="ParmTreeManager"/> for the meter.</param>
        private void SetLinkTable(ParmTreeManager outsidepar = null)
        {
            // lm ends up null when the "LangNew" resource is absent or is not a LanguageManagerEx.
            // In that case LinkOnOff is still set, but LinkString is not.
            LanguageManager lm = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            // Stays "OFF" when there is no tree to inspect.
            string onoffStatus = "OFF";
            if (outsidepar != null)
            {
                // Frequency channel 2 counts as linked only when its first child node has exactly
                // the name "Linked frequency output channel". SetFreqModes uses the same test to
                // choose "LINK".
                ParmTreeItem pti = outsidepar.GetParmTreeItemByXPath("NGQIO/IOC/FreqOutCh2", true, "I01");
                if (pti.Children.Count > 0 && ((ParmTreeItem)pti.Children[0]).Name == "Linked frequency output channel")
                    onoffStatus = "ON";
            }
            LocalReport.SetParameters(new ReportParameter("LinkOnOff", onoffStatus, true));             
            if (lm != null)
            { 
                LocalReport.SetParameters(new ReportParameter("LinkString", lm.GetText("LinkString"), true)); 
            }

        }

        /// <summary>
        /// This function set the LinearTable items
        /// </summary>
        /// <param name="meter">The meter this configuration report is for.</param>
        /// <param name="taglist">The <see cref="WPFIssTagList"/> for the meter.</param>
        /// <param name="outsidepar">The <see cref="ParmTreeManager"/> for the meter.</param>
        private void SetLinearTable(SonicMeter meter, WPFIssTagList taglist, ParmTreeManager outsidepar = null)
        {
            // As in SetGeomTable, the two values come from the external tree first, then the tag
            // list, then the meter's live tags.
            string onoffStatus, modeStatus;
            if (outsidepar != null)
            {
                ParmItem parLinOnOffStatus = (ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$Correction$Linearization"];
                ParmItem parLinMode = (ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$Correction$LinMode"];
                onoffStatus = parLinOnOffStatus.Val;
                modeStatus = parLinMode.Val;
            }
            else
            {
                if (taglist != null)
                {
                    onoffStatus = taglist["LinearizationOnOff"].Value.ToString();
                    modeStatus = taglist["LinearizationMode"].Value.ToString();
                }
                else
                {
                    onoffStatus = meter.Tags["LinearizationOnOff"].Value.ToString();
                    modeStatus = meter.Tags["LinearizationMode"].Value.ToString();
                }
            }
            // An off switch always wins over the mode. For example, onoff "MODE_T_OFF_LR" with
            // mode "1" gives "OFF". An empty string also counts as off here.
            if (onoffStatus == "0" || onoffStatus == "MODE_T_OFF_LR" || onoffStatus == string.Empty)
            {
                modeStatus = "OFF";
            }
            else
            {
                // Both the numeric and the enum spelling are accepted: "0" or
                // "LIN_MODE_T_LINEAR_LR" → "LINEAR", and "1" or "LIN_MODE_T_POLY_LR" → "POLY". A
                // mode that matches neither, such as "2", is passed to the report unchanged.
                if (modeStatus == "0" || modeStatus == "LIN_MODE_T_LINEAR_LR")
                {
                    modeStatus = "LINEAR";
                }
                if (modeStatus == "1" || modeStatus == "LIN_MODE_T_POLY_LR")
                {
                    modeStatus = "POLY";
                }
            }
            // The report's LinearTable parameter ends up as "OFF", "LINEAR", "POLY" or the raw
            // mode string.
            LocalReport.SetParameters(new ReportParameter("LinearTable", modeStatus, true));                

        }

        /// <summary>
        /// This function loads in the parameters with the proper labels
        /// </summary>
        private void LoadLanguageParms()
        {
            // Each label parameter gets the localized text for the key of the same name. The
            // exceptions are "Off", which uses the "OFFCAPS" key, and "WetGasFilter", which uses
            // "WetGasFilterLimits".
            LanguageManager lm = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            try
            {
                // When no language manager is found, none of the labels are set, but the meter
                // factor is still calculated below.
                if (lm != null)
                {
                    LocalReport.SetParameters(new ReportParameter("MeterIdentification", lm.GetText("MeterIdentification"), true));
                    LocalReport.SetParameters(new ReportParameter("InstrumentType", lm.GetText("InstrumentType"), true));
                    LocalReport.SetParameters(new ReportParameter("MeterSerialNumber", lm.GetText("MeterSerialNumber"), true));
                    LocalReport.SetParameters(new ReportParameter("MeterName", lm.GetText("MeterName"), true));
                    LocalReport.SetParameters(new ReportParameter("MeterIPAddress", lm.GetText("MeterIPAddress"), true));

                    LocalReport.SetParameters(new ReportParameter("DSP", lm.GetText("DSP"), true));


                    LocalReport.SetParameters(new ReportParameter("DetectionSettings", lm.GetText("DetectionSettings"), true));
                    LocalReport.SetParameters(new ReportParameter("Path", lm.GetText("Path"), true));
                    LocalReport.SetParameters(new ReportParameter("ZeroCross", lm.GetText("ZeroCross"), true));
                    LocalReport.SetParameters(new ReportParameter("Inverted", lm.GetText("Inverted"), true));
                    LocalReport.SetParameters(new ReportParameter("DetecThresholdPer", lm.GetText("DetecThresholdPer"), true));
                    LocalReport.SetParameters(new ReportParameter("DetecMethod", lm.GetText("DetecMethod"), true));
                    LocalReport.SetParameters(new ReportParameter("DetecCriteria", lm.GetText("DetecCriteria"), true));
                    LocalReport.SetParameters(new ReportParameter("TimingConstant", lm.GetText("TimingConstant"), true));

                    LocalReport.SetParameters(new ReportParameter("SpoolpieceParameters", lm.GetText("SpoolpieceParameters"), true));
                    LocalReport.SetParameters(new ReportParameter("SpoolpieceDiameter", lm.GetText("SpoolpieceDiameter"), true));

                    LocalReport.SetParameters(new ReportParameter("Angle", lm.GetText("Angle"), true));

                    LocalReport.SetParameters(new ReportParameter("V_moduleParameters", lm.GetText("V_moduleParameters"), true));
                    LocalReport.SetParameters(new ReportParameter("SpeedofSound", lm.GetText("SpeedofSound"), true));
                    LocalReport.SetParameters(new ReportParameter("ValueText", lm.GetText("ValueText"), true));
                    LocalReport.SetParameters(new ReportParameter("Unit", lm.GetText("Unit"), true));
                    LocalReport.SetParameters(new ReportParameter("VelocityofGas", lm.GetText("VelocityofGas"), true));

                    LocalReport.SetParameters(new ReportParameter("ProfileCorrection", lm.GetText("ProfileCorrection"), true));
                    LocalReport.SetParameters(new ReportParameter("Coefficient", lm.GetText("Coefficient"), true));
                    LocalReport.SetParameters(new ReportParameter("Axial", lm.GetText("Axial"), true));
                    LocalReport.SetParameters(new ReportParameter("Swirl", lm.GetText("Swirl"), true));
                    LocalReport.SetParameters(new ReportParameter("HalfDashSquare", lm.GetText("HalfDashSquare"), true));
                    LocalReport.SetParameters(new ReportParameter("Custom", lm.GetText("Custom"), true));

                    LocalReport.SetParameters(new ReportParameter("BodyTemperaturePressure", lm.GetText("BodyTemperaturePressure"), true));
                    LocalReport.SetParameters(new ReportParameter("Temperature", lm.GetText("Temperature"), true));

                    LocalReport.SetParameters(new ReportParameter("Pressure", lm.GetText("Pressure"), true));

                    LocalReport.SetParameters(new ReportParameter("DensityViscosity", lm.GetText("DensityViscosity"), true));

                    LocalReport.SetParameters(new ReportParameter("GasComposition", lm.GetText("GasComposition"), true));

                    LocalReport.SetParameters(new ReportParameter("AdjustmentandLinearizationParameters", lm.GetText("AdjustmentandLinearizationParameters"), true));
                    LocalReport.SetParameters(new ReportParameter("AdjustFactorParameters", lm.GetText("AdjustFactorParameters"), true));
                    LocalReport.SetParameters(new ReportParameter("Linearization", lm.GetText("Linearization"), true));
                    LocalReport.SetParameters(new ReportParameter("Mode1", lm.GetText("Mode1"), true));
                    LocalReport.SetParameters(new ReportParameter("Fwddot", lm.GetText("Fwddot"), true));
                    LocalReport.SetParameters(new ReportParameter("Revdot", lm.GetText("Revdot"), true));
                    LocalReport.SetParameters(new ReportParameter("Mode2", lm.GetText("Mode2"), true));
                    LocalReport.SetParameters(new ReportParameter("Index", lm.GetText("Index"), true));
                    LocalReport.SetParameters(new ReportParameter("FwErrorPer", lm.GetText("FwErrorPer"), true));
                    LocalReport.SetParameters(new ReportParameter("RevErrorPer", lm.GetText("RevErrorPer"), true));

                    LocalReport.SetParameters(new ReportParameter("CombinationParameters", lm.GetText("CombinationParameters"), true));
                    LocalReport.SetParameters(new ReportParameter("CombinationMethod", lm.GetText("CombinationMethod"), true));
                    LocalReport.SetParameters(new ReportParameter("WeightingFactors", lm.GetText("WeightingFactors"), true));
                    LocalReport.SetParameters(new ReportParameter("PathType", lm.GetText("PathType"), true));
                    LocalReport.SetParameters(new ReportParameter("DetecCriteriaPer", lm.GetText("DetecCriteriaPer"), true));
                    LocalReport.SetParameters(new ReportParameter("FTFactors", lm.GetText("FTFactors"), true));
                    LocalReport.SetParameters(new ReportParameter("GainParameters", lm.GetText("GainParameters"), true));
                    LocalReport.SetParameters(new ReportParameter("PathValue", lm.GetText("PathValue"), true));

                    LocalReport.SetParameters(new ReportParameter("ComPort", lm.GetText("ComPort"), true));

                    LocalReport.SetParameters(new ReportParameter("FrequencyOutput", lm.GetText("FrequencyOutput"), true));
                    LocalReport.SetParameters(new ReportParameter("Geometrycorrection", lm.GetText("Geometrycorrection"), true));
                    LocalReport.SetParameters(new ReportParameter("MolPer", lm.GetText("MolPer"), true));
                    LocalReport.SetParameters(new ReportParameter("Component", lm.GetText("Component"), true));

                    LocalReport.SetParameters(new ReportParameter("MeterFactor", lm.GetText("MeterFactor"), true));

                    LocalReport.SetParameters(new ReportParameter("AFBVersions", lm.GetText("AFBVersions"), true));
                    LocalReport.SetParameters(new ReportParameter("AFBFileName", lm.GetText("AFBFileName"), true));
                    LocalReport.SetParameters(new ReportParameter("AFBVersion", lm.GetText("AFBVersion"), true));
                    LocalReport.SetParameters(new ReportParameter("AFBChecksum", lm.GetText("AFBChecksum"), true));
                   
                    LocalReport.SetParameters(new ReportParameter("LinearTablePoly", lm.GetText("LinearTablePoly"), true));
                    LocalReport.SetParameters(new ReportParameter("LinearTableTable", lm.GetText("LinearTableTable"), true));
                                        
                    LocalReport.SetParameters(new ReportParameter("AnalogDigitalOutput1", lm.GetText("AnalogDigitalOutput1"), true));
                    LocalReport.SetParameters(new ReportParameter("AnalogDigitalOutput2", lm.GetText("AnalogDigitalOutput2"), true));
                    
                    LocalReport.SetParameters(new ReportParameter("Off", lm.GetText("OFFCAPS"), true));

                    LocalReport.SetParameters(new ReportParameter("SonicExVersionLabel", lm.GetText("SonicExVersionLabel"), true));

                    LocalReport.SetParameters(new ReportParameter("WetGasFilter", lm.GetText("WetGasFilterLimits"), true));
                    LocalReport.SetParameters(new ReportParameter("WetGasFilterMode", lm.GetText("WetGasFilterMode"), true));
                    LocalReport.SetParameters(new ReportParameter("LowPassFilterMode", lm.GetText("LowPassFilterMode"), true));

                    // The version shown comes from the executing assembly's version number, not
                    // from the language resources.
                    string SonicExVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    LocalReport.SetParameters(new ReportParameter("SonicExVersion", SonicExVersion, true));

                    LocalReport.SetParameters(new ReportParameter("DensViscInputs", lm.GetText("DensViscInputs"), true));
                    LocalReport.SetParameters(new ReportParameter("GeomCorrInputs", lm.GetText("GeomCorrInputs"), true));
                }

                // This runs inside the try, so if one of the Single lookups in CalcMeterFactor
                // throws, the error is logged and the report goes on without the MeterFactorV1 and
                // MeterFactorV2 parameters.
                CalcMeterFactor();
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Any parameters set before the failure
                // stay set, and BuildConfigurationReport continues with the remaining steps.
                Utils.WriteException(ex);
            }            
        }

      

        /// <summary>
        /// This function set the Frequency Modes
        /// </summary>
        /// <param name="outsidepar">The outside <see cref="ParmTreeManager"/>.</param>
        private void SetFreqModes(ParmTreeManager outsidepar = null)
        {
            // The language manager is only needed for the three label parameters at the end. The
            // ON/OFF/LINK logic works without it.
            LanguageManager lm = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            string Ch1Type = "OFF";
            string Ch2Type = "OFF";
            string AreTheyOff = "ON";
            // With a null tree, both channels stay "OFF" and the label table is hidden.
            ParmTreeManager ptm = outsidepar;
            // frequency out ch1
            if (ptm != null)
            {
                // A channel counts as "ON" unless its DefaultValue is one of four sentinels:
                // "NOTFOUND", "NOT FOUND", "OFF" or "LS_Off".
                ParmTreeItem pti = ptm.GetParmTreeItemByXPath("NGQIO/IOC/FreqOutCh1", true, "I01");
                // NOTFOUND means the meter does not support this output channel so do not show it
                if ((pti.DefaultValue != "NOTFOUND") && (pti.DefaultValue != "NOT FOUND") &&
                    (pti.DefaultValue != "OFF") && (pti.DefaultValue != "LS_Off"))
                {
                    Ch1Type = "ON";
                }
            }
            // frequency out ch2
            if (ptm != null)
            {
                ParmTreeItem pti = ptm.GetParmTreeItemByXPath("NGQIO/IOC/FreqOutCh2", true, "I01");
                // NOTFOUND means the meter does not support this output channel so do not show it
                if ((pti.DefaultValue != "NOTFOUND") && (pti.DefaultValue != "NOT FOUND") &&
                    (pti.DefaultValue != "OFF") && (pti.DefaultValue != "LS_Off"))
                {
                    Ch2Type = "ON";
                    // A linked channel 2 is reported as "LINK" instead of "ON", using the same
                    // child-name test as SetLinkTable.
                    if (pti.Children.Count > 0 && ((ParmTreeItem)pti.Children[0]).Name == "Linked frequency output channel")
                        Ch2Type = "LINK";
                }
            }
            // dont show the table if both are OFF or numerator is OFF and denominator is Link
            if (Ch1Type == "OFF" && Ch2Type == "OFF" || Ch1Type == "OFF" && Ch2Type == "LINK")
            {
                AreTheyOff = "OFF";
            }
            // FreqLabelTable controls the shared label table. FreqTable1 and FreqTable2 carry each
            // channel's own state.
            LocalReport.SetParameters(new ReportParameter("FreqLabelTable", AreTheyOff, true));  
            LocalReport.SetParameters(new ReportParameter("FreqTable1", Ch1Type, true));
            LocalReport.SetParameters(new ReportParameter("FreqTable2", Ch2Type, true));

            // The channel labels use different key names than the parameters: "FreqOutput1",
            // "FreqOutput2" and "HeaderName".
            if (lm != null)
            {
                LocalReport.SetParameters(new ReportParameter("FreqOut1Label", lm.GetText("FreqOutput1"), true));
                LocalReport.SetParameters(new ReportParameter("FreqOut2Label", lm.GetText("FreqOutput2"), true));
                LocalReport.SetParameters(new ReportParameter("NameLabel", lm.GetText("HeaderName"), true));
            }
        }

        /// <summary>
        /// This function sets the gas composition parameters
        /// </summary>
        private void SetGasComp()
        {
            // There is no null check on lm here, so a missing or differently typed "LangNew"
            // resource throws at the first GetText call.
            LanguageManager lm = Application.Current.Resources["LangNew"] as LanguageManagerEx;

            LocalReport.SetParameters(new ReportParameter("SimpleGasShow", lm.GetText("Of"), true));
            LocalReport.SetParameters(new ReportParameter("SimpleGasName", lm.GetText("Of"), true));
        }

        /// <summary>
        /// This function sets the Page # of footer
        /// </summary>
        private void SetFooter()
        {
            LanguageManager lm = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            LocalReport.SetParameters(new ReportParameter("Of", lm.GetText("Of"), true));
        }

        /// <summary>
        /// This function set the Analog Modes
        /// </summary>
        /// <param name="outsidepar">The outside <see cref="ParmTreeManager"/>.</param>
        private void SetAnalogModes(ParmTreeManager outsidepar = null)
        {
            // A channel stays "OFF" unless a tree is supplied and one of the sub-nodes is found.
            string Ch1Type = "OFF";
            string Ch2Type = "OFF";
            ParmTreeManager ptm = outsidepar;
            // analog out ch1
            if (ptm != null)
            {
                ParmTreeItem pti = ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh1", true, "I01");
                if ((pti.DefaultValue != "NOTFOUND") || 
                    (pti.DefaultValue != "NOT FOUND"))
                {
                    // The three checks run in sequence, and each later match overwrites the
                    // earlier one, so IOUT beats DOUT and DOUT beats AOUT. For example, if both
                    // AOut and DOut exist the result is "DOUT", and if DOut/IOut exists as well
                    // the result is "IOUT". A missing node is recognised by its Name being
                    // "NOTFOUND".
                    if (ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh1/AOut", true, "I01").Name != "NOTFOUND")
                    {
                        Ch1Type = "AOUT";
                    }
                    if (ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh1/DOut", true, "I01").Name != "NOTFOUND")
                    {
                        Ch1Type = "DOUT";
                    }
                    if (ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh1/DOut/IOut", true, "I01").Name != "NOTFOUND")
                    {
                        Ch1Type = "IOUT";
                    }
                }
            }
            // analog out ch2
            if (ptm != null)
            {
                ParmTreeItem pti = ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh2", true, "I01");
                if ((pti.DefaultValue != "NOTFOUND") || 
                    (pti.DefaultValue != "NOT FOUND"))
                {
                    // Channel 2 uses the same precedence as channel 1: IOUT over DOUT over AOUT.
                    if (ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh2/AOut", true, "I01").Name != "NOTFOUND")
                    {
                        Ch2Type = "AOUT";
                    }
                    if (ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh2/DOut", true, "I01").Name != "NOTFOUND")
                    {
                        Ch2Type = "DOUT";
                    }
                    if (ptm.GetParmTreeItemByXPath("NGQIO/IOC/AnDiOutCh2/DOut/IOut", true, "I01").Name != "NOTFOUND")
                    {
                        Ch2Type = "IOUT";
                    }
                }
            }
            // Each value is one of "OFF", "AOUT", "DOUT" or "IOUT".
            LocalReport.SetParameters(new ReportParameter("Analog1Table", Ch1Type, true));
            LocalReport.SetParameters(new ReportParameter("Analog2Table", Ch2Type, true));

        }

        /// <summary>
        /// This function calculates the MeterFactor
        /// </summary>
        private void CalcMeterFactor()
        {
            // The meter factor is computed from rows read back through a fresh entity context, so
            // it depends on SaveConfigurationToDatabase having committed the temporary rows.
            MeasConEntities2 mce = DataBaseUtils.GetNewMeasConEntities2Context();

            string MeterFactorV1Val = string.Empty;
            string MeterFactorV2Val = string.Empty;

            // Single throws unless exactly one row matches each name under the temporary ID. The
            // caller, LoadLanguageParms, catches that and logs it.
            string FreqOutCh1_SetMaxFrequency = mce.TestConfigurationValues.Single(cv => cv.Name == "FreqOutCh1_SetMaxFrequency" && cv.TestRun_ID == TempTestRunID).Value;
            string FreqOutCh1_SetOutAssignAtMaxFrequency = mce.TestConfigurationValues.Single(cv => cv.Name == "FreqOutCh1_SetOutAssignAtMaxFrequency" && cv.TestRun_ID == TempTestRunID).Value;
            string FreqOutCh2_SetMaxFrequency = mce.TestConfigurationValues.Single(cv => cv.Name == "FreqOutCh2_SetMaxFrequency" && cv.TestRun_ID == TempTestRunID).Value;
            string FreqOutCh2_SetOutAssignAtMaxFrequency = mce.TestConfigurationValues.Single(cv => cv.Name == "FreqOutCh2_SetOutAssignAtMaxFrequency" && cv.TestRun_ID == TempTestRunID).Value;
            mce.Dispose();

            // If either value is null, this channel is skipped and its factor parameter stays an
            // empty string.
            if (FreqOutCh1_SetOutAssignAtMaxFrequency != null && FreqOutCh1_SetMaxFrequency != null)
            {

                //value per hour converted to per second
                double LpOutCh1_SetOutAssignAtMaxFrequency = System.Convert.ToDouble(FreqOutCh1_SetOutAssignAtMaxFrequency) / 60d / 60d;
                // Pulses per second divided by quantity per second. For example, a maximum
                // frequency of 1000 with 3600 assigned at that frequency gives 3600/60/60 = 1 per
                // second, so the factor is 1000 / 1 = 1000, shown as "1,000.000000" under an
                // English culture. An assignment of "0" divides by zero and gives infinity rather
                // than an exception.
                double Hz_divided_by_m_per_seconds = System.Convert.ToDouble(FreqOutCh1_SetMaxFrequency) / LpOutCh1_SetOutAssignAtMaxFrequency;
                MeterFactorV1Val = Hz_divided_by_m_per_seconds.ToString("N6");
            }

            if (FreqOutCh2_SetOutAssignAtMaxFrequency != null && FreqOutCh2_SetMaxFrequency != null)
            {
                //value per hour converted to per second
                double LpOutCh2_SetOutAssignAtMaxFrequency = System.Convert.ToDouble(FreqOutCh2_SetOutAssignAtMaxFrequency) / 60d / 60d;
                // Channel 2 uses the same formula: the maximum frequency divided by the per-hour
                // assignment converted to per-second.
                double Hz_divided_by_m_per_seconds = System.Convert.ToDouble(FreqOutCh2_SetMaxFrequency) / LpOutCh2_SetOutAssignAtMaxFrequency;
                MeterFactorV2Val = Hz_divided_by_m_per_seconds.ToString("N6");
            }

            // Both parameters are always set, with an empty string for any channel that was
            // skipped.
            LocalReport.SetParameters(new ReportParameter("MeterFactorV1", MeterFactorV1Val, true));
            LocalReport.SetParameters(new ReportParameter("MeterFactorV2", MeterFactorV2Val, true));
        }

        /// <summary>
        /// This function adds a <see cref="ParmItem"/> to the tag list as a <see cref="WPFIssTag"/>.
        /// </summary>
        /// <param name="p">The <see cref="ParmItem"/>.</param>
        /// <param name="name">The generic name of the tag.</param>
        /// <param name="taglist">The <see cref="WPFIssTagList"/> the tag is added to.</param>
        /// <param name="ptm">The <see cref="ParmTreeManager"/>.</param>
        public void ParmItemToWPFIssTag(ParmItem p, string name, WPFIssTagList taglist, ParmTreeManager ptm)
        {
            // Wraps one parameter item as a string-typed tag. The name comes from the item's XPath
            // and ParPath, the label from the tree's localized name, and both the value and the
            // user value come from p.Dr. A null p, for example when a lookup in
            // LoadDensViscGeomTags yields null, throws inside the try and is only logged, so that
            // tag is left out of the list.
            try
            {
                LanguageManager lm = Application.Current.Resources["LangNew"] as LanguageManagerEx;
                string tagname = Utils.ConvertParNameToTagName(p.XPath, p.ParPath);
                IssTag isstag = new IssTag();
                isstag.Name = tagname;
                isstag.Definition.DataType = EDataType.String;

                // The data type is set on both the inner IssTag and the wrapping tag, and the unit
                // is left empty.
                WPFIssTag wpfissTag = new WPFIssTag(isstag, lm);
                wpfissTag.Definition.DataType = EDataType.String;
                wpfissTag.Client = Meter.Client;
                wpfissTag.Name = tagname;
                wpfissTag.GenericName = name;
                // The label is resolved by the tree from the item's XPath and its Lr field.
                wpfissTag.Label = ptm.LoadNameLR(p.XPath, p.Lr);
                wpfissTag.Unit = string.Empty;
                wpfissTag.UserValue = p.Dr;
                wpfissTag.Value = p.Dr;
                taglist.Add(wpfissTag, true);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// This function load the inputs for the density/viscosity and geometry correction inputs
        /// </summary>
        /// <param name="ptm">The <see cref="ParmTreeManager"/>.</param>
        /// <param name="taglist">The <see cref="WPFIssTagList"/> for the meter.</param>
        private void LoadDensViscGeomTags(ParmTreeManager ptm, WPFIssTagList taglist)
        {
            // Density Viscosity:
            ParmItem pitempresssure = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/p_actual", "I01")];
            // Each item is looked up by the tag-style key for instance "I01" and added to the list
            // under the fixed generic name given here. Those generic names are how the rest of the
            // report finds these values.
            ParmItemToWPFIssTag(pitempresssure, "DensViscInputsPressure", taglist, ptm);

            ParmItem pitemtemp = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/T_actual", "I01")];
            ParmItemToWPFIssTag(pitemtemp, "DensViscInputsTemp", taglist, ptm);

            ParmItem pitemdensity = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/Density", "I01")];
            ParmItemToWPFIssTag(pitemdensity, "DensViscInputsDensity", taglist, ptm);

            ParmItem pitemvisc = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/Viscosity", "I01")];
            ParmItemToWPFIssTag(pitemvisc, "DensViscInputsViscosity", taglist, ptm);

            ParmItem pitemdensviscstatus = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_DensViscInput/Status", "I01")];
            ParmItemToWPFIssTag(pitemdensviscstatus, "DensViscInputsStatus", taglist, ptm);

            // Geomertry Correction:
            ParmItem pitemgeoma = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry_A", "I01")];
            // The geometry correction inputs are added the same way: A, B, C, the combined value
            // and the status.
            ParmItemToWPFIssTag(pitemgeoma, "GeomCorrInputsGeomA", taglist, ptm);

            ParmItem pitemgeomb = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry_B", "I01")];
            ParmItemToWPFIssTag(pitemgeomb, "GeomCorrInputsGeomB", taglist, ptm);

            ParmItem pitemgeomc = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry_C", "I01")];
            ParmItemToWPFIssTag(pitemgeomc, "GeomCorrInputsGeomC", taglist, ptm);

            ParmItem pitemgeom = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/k_geometry", "I01")];
            ParmItemToWPFIssTag(pitemgeom, "GeomCorrInputsGeom", taglist, ptm);

            ParmItem pitemstatus = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Input/USM_GeomCorrInput/Status", "I01")];
            ParmItemToWPFIssTag(pitemstatus, "GeomCorrInputsGeomStatus", taglist, ptm);

        }

        /// <summary>
        /// This function merges the Meter.ParameterTags with the outside <see cref="ParmTreeManager"/>.
        /// </summary>
        /// <param name="outsidepar">The outside <see cref="ParmTreeManager"/>.</param>
        /// <returns></returns>
        private WPFIssTagList MergParWithParameterTags(ParmTreeManager outsidepar)
        {
            // Builds a new tag list from the external tree alone. The parameter items are filtered
            // by their converted names, mapped to tag-map names, translated where they are enums,
            // and given units and labels.
            LanguageManager lm = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            TagNameMap tagNameMap = new TagNameMap(true);

            WPFIssTagList returntaglist = new WPFIssTagList(Meter.Name, tagNameMap, lm);
            returntaglist.MeterName = Meter.Name;
            // The enum translators are set up here because mDODLXLatorMgr is read for every tag in
            // the loop below.
            returntaglist.InitDODLXLatorMgr(false);

            int tagid = 0;

            // The hashtable is iterated, and each entry is indexed again by its key to get the
            // ParmItem.
            foreach (DictionaryEntry copyof in outsidepar.Listofparmitems)
            {
                ParmItem funkoff = ((ParmItem)outsidepar.Listofparmitems[copyof.Key]);
                string parname = Utils.ConvertParNameToTagName(funkoff.ParXPath, funkoff.ParPath);
                // exclude Results
                if (parname.Contains("Results"))
                    continue;
                // Exclude Diagnostics
                if (parname.Contains("Diagnostic"))
                    continue;
                // Exclude Outputs
                if (parname.Contains("Output"))
                    continue;

                // these are the tags
                if (parname.Contains("General") || parname.Contains("VParameter") || parname.Contains("Spool") || parname.Contains("Parameter") ||
                    parname.Contains("NGQIO$I01$IOC$") || parname.Contains("NGQIO$I01$COM") || parname.Contains("DensVisc$I01$Output"))
                {
                    // The counter rises for every name that passes the filter, even when no
                    // tag-map name is found below. Tag IDs can therefore have gaps.
                    tagid++;
                    // Need to find the dodlname for this parname
                    // add $Val to the end of the dodl name
                    string giventag = parname + "$Val";
                    // get the dodlname for the given tags
                    string dodlname = returntaglist.TagMap[giventag].Value;
                    // Items with no tag-map name are skipped and never reach the list.
                    if (dodlname != null)
                    {
                        WPFIssTag wpfissTag = new WPFIssTag(lm);
                        wpfissTag.TagId = tagid;
                        wpfissTag.Name = parname;
                        wpfissTag.GenericName = dodlname;
                        wpfissTag.EnumXLator = returntaglist.mDODLXLatorMgr.GetEnumXLatorForTag(giventag);

                        // set the value
                        string v = funkoff.Val;
                        // For an enum tag, the stored value is the enum's integer code as a
                        // string, found by using the raw parameter value as the key into the
                        // translator. A raw value missing from the translator gives null here, and
                        // the next line then throws.
                        if (wpfissTag.EnumXLator != null)
                        {
                            DODLEnumValue dodlenumval = (DODLEnumValue)wpfissTag.EnumXLator[funkoff.Val];
                            v = dodlenumval.EnumIntValue.ToString();
                        }
                        wpfissTag.Value = v;

                        // set the Unit Display Value
                        string ud;
                        // When the item has a physical quantity, the unit starts as that
                        // quantity's default entry. It is then replaced by the name of the
                        // matching unit: the quantity's DefaultUnit when Un is "UnPhDefault",
                        // otherwise Un itself. "UnNone" becomes an empty string.
                        if (!String.IsNullOrEmpty(funkoff.Ph))
                        {
                            ud = outsidepar.unitdefvalues[funkoff.Ph].ToString();
                            UnitTypes ut = outsidepar.LoadUnitTypes(funkoff.Ph);

                            if (funkoff.Un == "UnPhDefault")
                            {
                                foreach (UnitType t in ut.Units)
                                {
                                    if (t.Value == ut.DefaultUnit)
                                    {
                                        ud = t.Name;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (UnitType t in ut.Units)
                                {
                                    if (t.Value == funkoff.Un)
                                    {
                                        ud = t.Name;
                                        break;
                                    }
                                }
                            }
                            if (ud == "UnNone")
                                ud = string.Empty;
                        }
                        else
                        {
                            // Without a physical quantity, the unit is resolved by the meter from
                            // Un and the meter's unit setting.
                            ud = Meter.GetDisplayUnit(funkoff.Un, Meter.Units);
                        }

                        wpfissTag.Unit = ud;

                        // set the label
                        wpfissTag.Label = outsidepar.LoadNameLR(funkoff.XPath, funkoff.Lr);

                        returntaglist.Add(wpfissTag);
                    }
                }
            }
            //add density viscosity, and geometry correction to taglist
            LoadDensViscGeomTags(outsidepar, returntaglist);
            //return the tag list
            return returntaglist;
        }

        /// <summary>
        /// This function saves the AFB Versions to the <see cref="TestConfigurationValue"/> table.
        /// </summary>
        /// <param name="mce">The <see cref="MeasConEntities2"/> database context.</param>
        /// <param name="afblist">The array of <see cref="AFBFile"/>.</param>
        /// <param name="meterpath">The meter path.</param>
        private static void SaveAFBVersions(MeasConEntities2 mce, IEnumerable<AFBFile> afblist, string meterpath)
        {
            // Holds the names already added in this call. A later file with the same generated
            // name is not saved again.
            List<string> TestConfigurationValueRecords = new List<string>();
            foreach (AFBFile afb in afblist)
            {
               bool IDoNotHaveThisGroupYet = true;
               // The checksum is computed and written back onto the AFBFile object for every file,
               // including duplicates that are then skipped.
               afb.CheckSum = Utils.GetAFBCheckSum(meterpath, afb, false);

                TestConfigurationValue tcv = mce.TestConfigurationValues.CreateObject();
                tcv.TestRun_ID = TempTestRunID;
                // The row name is "AFBFILE" plus the file name when there is no path; otherwise it
                // is the path in upper case, then "FILE", then the file name.
                if (afb.AFBSFBPath == String.Empty)
                    tcv.Name = "AFBFILE" + afb.Name;
                else
                    tcv.Name = afb.AFBSFBPath.ToUpper() + "FILE" + afb.Name;
                // A linear scan over the names added so far. For example, two files with the same
                // path and name produce the same row name, and only the first becomes a row.
                foreach (string record in TestConfigurationValueRecords)
                {
                    if (record == tcv.Name)
                    {
                        IDoNotHaveThisGroupYet = false;
                    }
                }

               // The Label column carries the hex CRC only when that value is non-empty and not
               // "0"; otherwise Label is left unset.
               if ((!String.IsNullOrEmpty(afb.HexCRC)) && (afb.HexCRC != "0"))
               {
                   tcv.Label = afb.HexCRC;
               }

                tcv.Value = afb.Version;
                tcv.Unit = string.Empty;
                // The object is always created, but it is only attached to the context, and so
                // saved, for a first occurrence.
                if (IDoNotHaveThisGroupYet)
                {
                    mce.TestConfigurationValues.AddObject(tcv);
                    TestConfigurationValueRecords.Add(tcv.Name);
                }
            }
        }

        /// <summary>
        /// This function saves the configuration to the test run configuration database.
        /// </summary>
        /// <param name="conn">The database connection</param>
        /// <returns>The returned <see cref="WPFIssTagList"/> that was saved to the configuration report data base</returns>
        private WPFIssTagList SaveConfigurationToDatabase(SQLiteConnection conn, ParmTreeManager outsidepar = null)
        {
            MeasConEntities2 mce = DataBaseUtils.GetNewMeasConEntities2Context();
            // By default the meter's own ParameterTags are used. With an external tree, they are
            // replaced by a list built only from that tree.
            WPFIssTagList returntaglist = Meter.ParameterTags;
            if (outsidepar != null)
            {
                returntaglist = MergParWithParameterTags(outsidepar);
            }
            // save to Report Info table:
            WriteConfigurationReportInfo(conn, returntaglist, outsidepar);

            TestResults tr = new TestResults(Application.Current.Resources["LangNew"] as LanguageManagerEx);

            // write out the configuration to the database
            if (outsidepar == null)
            {
                // Without an external tree, the meter's own parameter tree accompanies the tag
                // list.
                tr.WriteConfigurationToDatabase(mce, TempTestRunID, returntaglist, TempTestRunID, Meter.ParmTreeManager);
            }
            else
            {
                tr.WriteConfigurationToDatabase(mce, TempTestRunID, returntaglist, TempTestRunID, outsidepar);
            }

            // write out the gas composition
            WriteGasCompToDatabase(mce, returntaglist);

            // write out the AFB versions
            if (outsidepar != null)
            {
                // External-tree AFBs are checksummed with an empty meter path. A connected meter
                // saves both its AFBs and SFBs, using its configuration folder.
                SaveAFBVersions(mce, outsidepar.AFBs, string.Empty);
            }
            else
            {
                SaveAFBVersions(mce, Meter.AFBs, Utils.GetDevicesMeterConfigurationFolder(Meter.Name));
                SaveAFBVersions(mce, Meter.SFBs, Utils.GetDevicesMeterConfigurationFolder(Meter.Name));
            }

            // save the changes to the database
            mce.SaveChanges(System.Data.Objects.SaveOptions.DetectChangesBeforeSave | System.Data.Objects.SaveOptions.AcceptAllChangesAfterSave);
            mce.Dispose();

            // The caller passes this list to SetDataSources, SetLinearTable and SetGeomTable.
            return returntaglist;
        }

        /// <summary>
        /// This function writes the Gas Composition to the database.
        /// </summary>
        /// <param name="mce">The MeasConEntities2 that holds the database connection.</param>
        /// <param name="returntaglist">The <see cref="WPFIssTagList"/> returned from SaveConfigurationToDatabase.</param>
        private static void WriteGasCompToDatabase(MeasConEntities2 mce, WPFIssTagList returntaglist)
        {
            // The gas component definitions are read from a shared XML file in the configuration
            // folder, resolved without a meter name.
            string gasCompPath = Utils.GetDevicesMeterConfigurationFolder("") + @"\" + "GasComponents.xml";

            // read in the Gas Component
            ColGasComposition gccol = ColGasComposition.ColGasCompFactory(returntaglist, gasCompPath, false);

            // write the gas composition
            int i = 0;
            foreach (ClsGasComponent gcc in gccol)
            {
                HealthCareDataModel.GasComponent gc = mce.GasComponents.CreateObject();

                gc.Acronym = gcc.ComponentAcronym;
                gc.MolPercent = gcc.MolPercent;
                gc.Name = gcc.ComponentName;
                // The sequence numbers start at 0 and follow the enumeration order of the
                // collection.
                gc.SequenceNumber = i++;
                gc.TestRun_ID = TempTestRunID;

                // The rows are only attached to the context here. The caller's SaveChanges writes
                // them.
                mce.GasComponents.AddObject(gc);
            }

        }

        /// <summary>
        /// This function writes the Configuration Report Info table.
        /// </summary>
        /// <param name="conn">The database connection.</param>
        /// <param name="dodl">The taglist from the meter or the tag list from the outsidepar</param>
        /// <param name="outsidepar">The outside <see cref="ParmTreeManager"/>.</param>
        private void WriteConfigurationReportInfo(SQLiteConnection conn, WPFIssTagList dodl, ParmTreeManager outsidepar = null)
        {            
            // Four cases, chosen by whether an external tree was given and whether the meter is
            // connected. Connected with no tree: live tags. Not connected with no tree: the
            // meter's own parameter tree. Tree given and connected: the tree plus the meter's name
            // and IP. Tree given and not connected: the tree, with "offline" for both name and IP.
            if (outsidepar == null && Meter.IsConnectedToMeter)
            {
                // For a connected meter, the type is the display text of the live METERTYPE_T tag,
                // and the serial number and customer ID come from live tags.
                string ConfigurationReportInfoMeterType = Meter.Tags.mDODLXLatorMgr.GetEnumDisplayValueForTag(Meter.Tags["METERTYPE_T"]);
                InsertConfigurationReportInfo(conn, Meter.Name, ConfigurationReportInfoMeterType,
                                              Meter.IPAddress, Meter.Tags["MeterSerialNumber"].Value,
                                              Meter.Tags["CustomerID"].Value);
            }
            else if (outsidepar == null && Meter.IsConnectedToMeter == false)
            {                
                // A temporary tag list is built only for its enum translator, which turns the raw
                // instrument type into display text.
                TagNameMap tagNameMap = new TagNameMap(true);
                WPFIssTagList returntaglist = new WPFIssTagList(Meter.Name, tagNameMap, Meter.languageManager);
                returntaglist.InitDODLXLatorMgr(false);
                // save to Report Info table:
                string ConfigurationReportInfoMeterName = Meter.Name;
                string ConfigurationReportInfoMeterType = ((ParmItem)Meter.ParmTreeManager.Listofparmitems["MeasAppl$I01$Parameter$General$InstrumentType"]).Val;
                ConfigurationReportInfoMeterType = returntaglist.mDODLXLatorMgr.GetEnumDisplayValueForTag("MeasAppl$I01$Parameter$General$InstrumentType", (ConfigurationReportInfoMeterType));
                string ConfigurationReportInfoMeterIPAddress = Meter.IPAddress;
                string ConfigurationReportInfoMeterSerialNumber = ((ParmItem)Meter.ParmTreeManager.Listofparmitems["MeasAppl$I01$Parameter$General$SerialNumber"]).Val;
                string ConfigurationReportInfoMeterCustomerID = ((ParmItem)Meter.ParmTreeManager.Listofparmitems["MeasAppl$I01$Parameter$General$CustomerID"]).Val;
                InsertConfigurationReportInfo(conn, ConfigurationReportInfoMeterName, ConfigurationReportInfoMeterType,
                                              ConfigurationReportInfoMeterIPAddress,
                                              ConfigurationReportInfoMeterSerialNumber, ConfigurationReportInfoMeterCustomerID);
            }
            else if ( outsidepar != null && Meter.IsConnectedToMeter == true)
            {
                string ConfigurationReportInfoMeterName = Meter.Name;
                string ConfigurationReportInfoMeterType = ((ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$General$InstrumentType"]).Val;
                // Here the translator comes from the passed tag list, which the caller built with
                // MergParWithParameterTags when a tree was supplied.
                ConfigurationReportInfoMeterType = dodl.mDODLXLatorMgr.GetEnumDisplayValueForTag("MeasAppl$I01$Parameter$General$InstrumentType", (ConfigurationReportInfoMeterType));
                string ConfigurationReportInfoMeterIPAddress = Meter.IPAddress;
                string ConfigurationReportInfoMeterSerialNumber = ((ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$General$SerialNumber"]).Val;
                string ConfigurationReportInfoMeterCustomerID = ((ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$General$CustomerID"]).Val;
                InsertConfigurationReportInfo(conn, ConfigurationReportInfoMeterName, ConfigurationReportInfoMeterType,
                                              ConfigurationReportInfoMeterIPAddress,
                                              ConfigurationReportInfoMeterSerialNumber, ConfigurationReportInfoMeterCustomerID);
            }
            else if ( outsidepar != null)
            {
                string ConfigurationReportInfoMeterType = ((ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$General$InstrumentType"]).Val;
                ConfigurationReportInfoMeterType = dodl.mDODLXLatorMgr.GetEnumDisplayValueForTag("MeasAppl$I01$Parameter$General$InstrumentType", (ConfigurationReportInfoMeterType));
                string ConfigurationReportInfoMeterSerialNumber = ((ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$General$SerialNumber"]).Val;
                string ConfigurationReportInfoMeterCustomerID = ((ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$General$CustomerID"]).Val;
                // The values are read the same way as in the previous branch, but "offline"
                // replaces both the meter name and the IP address.
                InsertConfigurationReportInfo(conn, "offline", ConfigurationReportInfoMeterType,
                                              "offline",
                                              ConfigurationReportInfoMeterSerialNumber, ConfigurationReportInfoMeterCustomerID);
            }
        }

        /// <summary>
        /// This function inserts a record into the Configuration Report Info table.
        /// </summary>
        /// <param name="conn">The database connection.</param>
        /// <param name="meterName">The meter name.</param>
        /// <param name="meterType">The meter type.</param>
        /// <param name="ipAddress">The meter IP address.</param>
        /// <param name="serialNumber">The meter serial number.</param>
        /// <param name="customerID">The customer ID.</param>
        private static void InsertConfigurationReportInfo(SQLiteConnection conn, object meterName, object meterType, object ipAddress, object serialNumber, object customerID)
        {
            // A parameterized insert of one row. Convert.ToString turns a null argument into an
            // empty string, so no column is given a null from these arguments.
            SQLiteCommand insertCmd = new SQLiteCommand("insert into ConfigurationReportInfo " +
                        "(MeterName, MeterType, MeterIPAddress, MeterSerialNumber, CustomerID, RunDate, EngineerName)" +
                        " values(@MeterName, @MeterType, @MeterIPAddress, @MeterSerialNumber, @CustomerID, @RunDate, @EngineerName) ", conn);
            insertCmd.Parameters.AddWithValue("@MeterName", Convert.ToString(meterName));
            insertCmd.Parameters.AddWithValue("@MeterType", Convert.ToString(meterType));
            insertCmd.Parameters.AddWithValue("@MeterIPAddress", Convert.ToString(ipAddress));
            insertCmd.Parameters.AddWithValue("@MeterSerialNumber", Convert.ToString(serialNumber));
            insertCmd.Parameters.AddWithValue("@CustomerID", Convert.ToString(customerID));
            // RunDate is local time as text in a sortable year-first format. EngineerName is a
            // fixed string.
            insertCmd.Parameters.AddWithValue("@RunDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            insertCmd.Parameters.AddWithValue("@EngineerName", "SonicExplorer");
            insertCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// This function sets the data values.
        /// </summary>
        /// <param name="conn">The database connection.</param>
        /// <param name="dodl">The tag list.</param>
        /// <param name="outsidepar">The outside <see cref="ParmTreeManager"/></param>
        private void SetDataSources(SQLiteConnection conn, WPFIssTagList dodl, ParmTreeManager outsidepar = null)
        {
            // what type of meter is this                        
            eMeterType mtype = eMeterType.Q_SonicPlus;

            // Without an external tree, the type is the integer value of the live METERTYPE_T tag.
            // With a tree, the translator is searched for the entry whose string value equals the
            // tree's InstrumentType. If none matches, the type keeps its default.
            if (outsidepar == null)
                mtype = (eMeterType)(Convert.ToInt32(Meter.Tags["METERTYPE_T"].Value));
            else
            {
                Hashtable ht = dodl.mDODLXLatorMgr.GetEnumXLatorForTag("MeasAppl$I01$Parameter$General$InstrumentType$Val");
                string valInstrumentType = ((ParmItem)outsidepar.Listofparmitems["MeasAppl$I01$Parameter$General$InstrumentType"]).Val;
                foreach (DictionaryEntry de in ht)
                {
                    if (((DODLEnumValue)de.Value).EnumStringValue == valInstrumentType)
                    {
                        mtype = (eMeterType)((DODLEnumValue)de.Value).EnumIntValue;
                        break;
                    }
                }
            }

            // The display name is used as a prefix in the LIKE joins on PathConfiguration. Any
            // type not listed maps to an empty string, which turns the pattern into '%' and
            // matches the rows of every meter type.
            string strMeterType = "Q-Sonic Plus";

            switch (mtype)
            {
                case eMeterType.CSVX:
                case eMeterType.CSVXC:
                    strMeterType = "CheckSonic VX6";
                    break;

                case eMeterType.QMAX_HiAccuracy:
                    strMeterType = "Q-Sonic Max 6D+2";
                    break;

                case eMeterType.Q_SINGLE_PATH:
                    strMeterType = "Q-Sonic Max";
                    break;

                case eMeterType.CSVX3:
                    strMeterType = "CheckSonic VX3";
                    break;

                case eMeterType.CHECKSONIC:
                    strMeterType = "CheckSonic 1";
                    break;

                case eMeterType.Q_SONIC3:
                    strMeterType = "Q-Sonic 3";
                    break;

                case eMeterType.Q_ATOM:
                    strMeterType = "Q-Sonic Atom";
                    break;

                case eMeterType.Q_SONIC_5:
                    strMeterType = "Q-Sonic 5";
                    break;

                case eMeterType.CHECKSONIC2:
                    strMeterType = "CheckSonic 2";
                    break;

                case eMeterType.QMAX_LowAccuracy:
                    strMeterType = "Q-Sonic Max 6D";
                    break;

                case eMeterType.CSVX3HighAccuracy:
                    strMeterType = "CheckSonic 2S";
                    break;

                default:
                    strMeterType = string.Empty;
                    break;
            }

            // Each pair is a report data source name and the query that fills it. The names must
            // match the datasets the report definition uses. Path numbers are parsed from the last
            // character of Name, so a name ending in "_3" joins to path 3 and only a single digit
            // is read. GainValue reads the third character from the end instead. For example, a
            // name ending in "4_1" gives path 4.
            string[,] QueryPairs = new string[,]
            {
                // Sensor Path Properties
                // Configuration Tab
                {"GasComp", "select * from GasComponent where GasComponent.TestRun_ID = ?"},
                {"ProcessConditions", "select * from ProcessConditions where TestRun_ID = ?"},

                {"TestConfigurationValue","SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Label AS TestLabel, TestConfigurationValue.Unit, " +
                    "PathConfiguration.Label, " +
                    "CAST(SUBSTR(Name,length(Name),1) AS INTEGER) AS PathNum " +
                    "FROM TestConfigurationValue " +
                    "inner join PathConfiguration on PathConfiguration.PathNumber = PathNum AND PathConfiguration.MeterType LIKE '" + strMeterType + "%' where TestConfigurationValue.TestRun_ID = ?"},
                {"AdjustFactors","SELECT * FROM TestConfigurationValue INNER JOIN TestConfigurationValueNameMap ON TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name " +
                    "WHERE TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName='AdjustFactors' ORDER BY TestConfigurationValueNameMap.Sequence"},
                {"DSP","SELECT * FROM TestConfigurationValue INNER JOIN TestConfigurationValueNameMap ON TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name " +
                    "WHERE TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName='DSP' ORDER BY TestConfigurationValueNameMap.Sequence"},
                    {"VModuleParameters","SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, " +
                    "TestConfigurationValue.Label As TestLabel, TestConfigurationValueNameMap.TestConfigurationValue_Name, TestConfigurationValueNameMap.Display_Name, " +
                    "TestConfigurationValueNameMap.GroupName, TestConfigurationValueNameMap.Sequence FROM TestConfigurationValue " +
                    "INNER JOIN TestConfigurationValueNameMap ON TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name " +
                    "WHERE TestConfigurationValue.TestRun_ID = ? AND TestConfigurationValueNameMap.GroupName = 'VModuleParameters' ORDER BY TestConfigurationValueNameMap.Sequence" },
                
                    // Adjustments and Linearization Tab
                {"GainValue","SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, " +
                    "TestConfigurationValue.Label, CAST(SUBSTR(Name,length(Name) - 2,1) AS INTEGER) AS PathNum FROM TestConfigurationValue " +
                    "WHERE TestConfigurationValue.TestRun_ID = ? and TestConfigurationValue.Name like 'GainValue_%'" },

                // detection tab
                {"ConfigurationReportInfo", "select * from ConfigurationReportInfo"},
                {"DetectionSettings","SELECT " +
                    "      TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, " +
                    "PathConfiguration.Label, " +
                    "CAST(SUBSTR(Name,length(Name),1) AS INTEGER) AS PathNum " +
                    "FROM TestConfigurationValue " +
                    "inner join PathConfiguration on PathConfiguration.PathNumber = PathNum AND PathConfiguration.MeterType LIKE '" + strMeterType + "%' " +
                    "where TestConfigurationValue.TestRun_ID = ? and " +
                    "( TestConfigurationValue.Name like 'ZeroCross_%' or " +
                    "TestConfigurationValue.Name like 'InvertSignals_%' or " +
                    "TestConfigurationValue.Name like 'DetectionThreshold_%' or " +
                    "TestConfigurationValue.Name like 'DetectionMethod_%' or " +
                    "TestConfigurationValue.Name like 'DetectionCriteria_%' or " +
                    "TestConfigurationValue.Name like 'VModTimingConstant_%') order by PathNum"},

                // Temperature
                {"Temperature",
                    "select * from TestConfigurationValue " +
                    "inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name " +
                    "Where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName = 'Temperature'"},                

                // Pressure
                {"Pressure",
                "select * from TestConfigurationValue " +
               "inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name " +
                "Where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName = 'Pressure'"},

                // Gain Mode
                {"GainMode",
                    "SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, " +
                    "TestConfigurationValue.Label , CAST(SUBSTR(Name,length(Name),1) AS INTEGER) AS PathNum FROM TestConfigurationValue " +
                    "WHERE TestConfigurationValue.TestRun_ID = ? and TestConfigurationValue.Name like 'GainMode_%'"},

                // Com
                {"COM",
                    "select * from TestConfigurationValue " +
                    "inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name " +
                    "where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName like 'COM%'"},


                {"FrequencyOutput",
                    "select * from TestConfigurationValue " +
                    "inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name " +
                    "where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName like 'FreqOutCh%'"},

                {"DensVisc",
                    "select * from TestConfigurationValue " +
                    "inner join TestConfigurationValueNameMap on TestConfigurationValueNameMap.TestConfigurationValue_Name=TestConfigurationValue.Name " +
                    "where TestConfigurationValue.TestRun_ID=? and TestConfigurationValueNameMap.GroupName='DensVisc' order by " +
                    "TestConfigurationValueNameMap.Sequence " },
                {"GeomCorr",
                    "select * from TestConfigurationValue " +
                    "inner join TestConfigurationValueNameMap on TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name " +
                    "where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName='GeomCorr' order by " +
                    "TestConfigurationValueNameMap.Sequence " },                

            };

            // One DataSet per query, and every table it holds is added under that query's group
            // name.
            for (int i = 0; i < QueryPairs.GetLength(0); i++)
            {
                string GroupName = QueryPairs[i, 0];
                string QueryString = QueryPairs[i, 1];

                DataSet ds = new DataSet();
                SQLiteCommand selectCmd = new SQLiteCommand(QueryString, conn);
                // With constraints off, Fill does not fail on rows that would violate DataSet
                // constraints.
                ds.EnforceConstraints = false;
                SQLiteDataAdapter adapter = new SQLiteDataAdapter();
                adapter.SelectCommand = selectCmd;

                // Each "?" query takes a single positional parameter, bound to the temporary ID.
                // The ConfigurationReportInfo query has none, so it returns every row. Because
                // DeleteTempRecords empties that table, this is only the row inserted during this
                // build.
                if (QueryString.Contains('?'))
                {
                    selectCmd.Parameters.Add(new SQLiteParameter("?", DbType.Int64) { Value = TempTestRunID });

                }

                // Fill copies the results into memory, so the command and adapter can be disposed
                // right away.
                adapter.Fill(ds);
                adapter.Dispose();
                selectCmd.Dispose();

                foreach (DataTable table in ds.Tables)
                {
                    // The data sources are added to LocalReport.DataSources on every build without
                    // first being removed.
                    LocalReport.DataSources.Add(new ReportDataSource(GroupName, table));
                }
            }
        }

        /// <summary>
        /// This function deletes the temporary database records.
        /// </summary>
        /// <param name="conn">The <see cref="SQLiteConnection"/>.</param>
        private static void DeleteTempRecords(SQLiteConnection conn)
        {
            // GasComponent and TestConfigurationValue rows are deleted only for the temporary ID,
            // while ConfigurationReportInfo is emptied completely. That keeps rows from previous
            // builds out of the new report.
            SQLiteCommand deleteGasCompCmd = new SQLiteCommand("delete from GasComponent where TestRun_ID = " + TempTestRunID.ToString(), conn);
            deleteGasCompCmd.ExecuteNonQuery();

            SQLiteCommand deleteConfigCmd = new SQLiteCommand("delete from TestConfigurationValue where TestRun_ID = " + TempTestRunID.ToString(), conn);
            deleteConfigCmd.ExecuteNonQuery();

            SQLiteCommand deleteConfigRptCmd = new SQLiteCommand("delete from ConfigurationReportInfo", conn);
            deleteConfigRptCmd.ExecuteNonQuery();
        }

        /// <summary>
        /// This function exports the report to the given file path as a PDF document.
        /// </summary>
        /// <param name="exportPath">The export path</param>
        public void ExportReport(string exportPath)
        {
            Warning[] warnings;
            string[] streamids;
            string mimeType;
            string encoding;
            string filenameExtension;

            // Renders as PDF with no device info. The MIME type, encoding, extension, stream IDs
            // and warnings are returned but not used.
            byte[] bytes = LocalReport.Render(
                "PDF", null, out mimeType, out encoding, out filenameExtension,
                out streamids, out warnings);

            FileStream fs = null;
            try
            {
                // FileMode.Create overwrites any existing file at this path.
                fs = new FileStream(exportPath, FileMode.Create);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            finally
            {
                // Closes the stream if Write throws. Closing a stream that is already closed has
                // no effect, so the normal path also passes through here without error.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
    }
}
