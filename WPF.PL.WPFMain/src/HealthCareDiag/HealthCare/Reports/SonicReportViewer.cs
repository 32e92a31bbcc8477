/*
 * Renders the health-care report of one test run with the ReportViewer's local processing.
 * RenderHealthCareReport points the viewer at the report definition in the meter configuration
 * folder and loads every dataset of the run from the SQLite database. It then runs a chain of
 * setters that turn the meter's tags, its parameter tree and the run's rows in the entity context
 * into report parameters, mostly fixed mode words such as ON, OFF or LINK, plus translated labels.
 * Meter must be set before the setters, since several of them read the property rather than their
 * argument. RefreshReport comes last, so the report is processed with every parameter in place.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using PrireRia.Utils;
using Microsoft.Reporting.WinForms;
using System.Data.SQLite;
using System.Data;
using PrireRia;
using WPF.PL.WPFMain.MainUtils;
using HealthCareDataModel;
using PrireRia.Meters;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.Reports
{
    /// <summary>
    /// Meter, ManualVOSOnOff and ManualVOSOnOffValue keep the state of the last render.
    /// ProfileFactorName is read during a render, and a caller can set it beforehand to change the
    /// profile factor label.
    /// </summary>
    public class SonicReportViewer : ReportViewer
    {

        #region Public Properties
        /// <summary>
        /// Assigned at the start of each render. SetDataSources, SetAGA10MeasRatio,
        /// LoadLanguageParameters and CalcMeterFactor read it through this property instead of
        /// taking the meter as an argument.
        /// </summary>
        public SonicMeter Meter {get; private set;}
        /// <summary>
        /// Overwritten by SetAGA10MeasRatio from the run's ManualVOSOnOff value, but only when the
        /// LangNew resource is found. Otherwise a value from an earlier render or from a caller
        /// stays.
        /// </summary>
        public bool ManualVOSOnOff { get; set; }
        /// <summary>
        /// The run's manual sound velocity. It is 0 when the run has none or its text doesn't
        /// parse, and it is set together with ManualVOSOnOff.
        /// </summary>
        public double ManualVOSOnOffValue { get; set; }
        /// <summary>
        /// Only an empty string is replaced by the translated AxialSwirlSlash text. A null or any
        /// other text is used as it stands in the AxialSwirlSlash parameter. Once replaced, the
        /// translation stays in the property for later renders.
        /// </summary>
        public string ProfileFactorName { get; set; }
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Nothing here catches. A run without exactly one ProcessConditions row, a run without an
        /// Overall test result, or a failing query stops the render with an exception before
        /// RefreshReport is reached.
        /// </summary>
        public void RenderHealthCareReport(long testRunID, SonicMeter meter)
        {
            Meter = meter;
            // The report definition path is the configuration folder returned for an empty
            // argument, a backslash and the fixed file name, joined as plain text.
            string reportsFolder = Utils.GetDevicesMeterConfigurationFolder("");
            string localSrc = reportsFolder + @"\HealthCareReport.rdlc";
            LocalReport.ReportPath = localSrc;
            // Lets the definition show images it references outside the report itself. Without
            // this setting, such images are not rendered.
            LocalReport.EnableExternalImages = true;
            // In local mode the viewer processes the definition itself, using the data sources and
            // parameters set below, with no report server.
            ProcessingMode = ProcessingMode.Local;
            // Data sources come before the parameters. SetDataSources first clears any sources
            // left from an earlier render.
            SetDataSources(testRunID);
            // Report parameter values are strings, so the run ID is passed as its decimal text.
            LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter("TestRunID", new[] { testRunID.ToString() }));
            // SetLinearTable through SetLowPassFilterTable read the meter object's tags and
            // parameter tree, not the run's stored rows. SetFooterText, SetPassFailImage and
            // SetAGA10MeasRatio query the entity context.
            SetLinearTable(meter);
            SetAnalogModes(meter);
            SetFTfactorTable(meter);
            SetLowPassFilterTable(meter);
            SetFooterText(meter);
            SetPassFailImage(meter, testRunID);
            SetAGA10MeasRatio(meter, testRunID);
            // SetPathTypes reads the meter's path configuration, and SetFreqModes reads its
            // parameter tree.
            SetPathTypes(meter);
            SetLinkTable();
            SetFreqModes(meter);
            SetMinVOG(meter);
            // Besides setting the labels, this also computes the two meter factors through
            // CalcMeterFactor.
            LoadLanguageParameters(testRunID);
            // Processes and shows the report once every data source and parameter is in place.
            RefreshReport();
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Passes the minimum velocity preference as text, with a unit taken from the meter's unit
        /// system and a translated label.
        /// </summary>
        private void SetMinVOG(SonicMeter meter)
        {
            // The as cast yields null when LangNew is absent or of another type. In that case only
            // the label parameter is skipped.
            LanguageManagerEx languagemanager = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            string minevvog = meter.Preferences.MinimumVelocity;
            string unit = string.Empty;

            // Only the exact strings US and METRIC match. Any other Units value leaves the unit
            // empty.
            if (meter.Units == "US")
            {
                unit = "ft/s";
            }
            else if (meter.Units == "METRIC")
            {
                unit = "m/s"; 
            }
            

            if (languagemanager != null)
            {
                LocalReport.SetParameters(new ReportParameter("MinVog", new[] { (languagemanager.GetText(@"MinimumVelocity")) }));
            }

            // The value and the unit are set even when no translations are available.
            LocalReport.SetParameters(new ReportParameter("MinVoGValue", new[] { minevvog }));
            LocalReport.SetParameters(new ReportParameter("MinVoGUnit", new[] { unit }));
        }
        
        /// <summary>
        /// outsidepar lets a caller pass another parameter tree. RenderHealthCareReport passes
        /// none, so the meter's own tree is used there.
        /// </summary>
        private void SetFreqModes(SonicMeter meter, PrireRia.Parm.ParmTreeManager outsidepar=null)
        {
            // Both channels start as OFF and change only when their parameter holds a value other
            // than the off and not-found markers.
            string freqtableenabled1 = "OFF";
            string freqtableenabled2 = "OFF";
            
            var partree = outsidepar;
            if (outsidepar == null)
            {
                partree = meter.ParmTreeManager;
            }
            

            // A channel is on unless its DefaultValue equals one of NOTFOUND, NOT FOUND, OFF or
            // LS_Off, compared exactly as written. For example, OFF gives OFF and any other
            // setting gives ON.
            var parm = partree.GetParmTreeItemByXPath(@"NGQIO/IOC/FreqOutCh1", true, "I01");
            if (parm.DefaultValue != "NOTFOUND" && parm.DefaultValue != "NOT FOUND" &&
                parm.DefaultValue != "OFF" && parm.DefaultValue != "LS_Off")
            {
                freqtableenabled1 = "ON";
            } 
            
            // Channel 2 is tested against the same four markers as channel 1.
            var parm2 = partree.GetParmTreeItemByXPath(@"NGQIO/IOC/FreqOutCh2", true, "I01");
            if (parm2.DefaultValue != "NOTFOUND" && parm2.DefaultValue != "NOT FOUND" &&
                parm2.DefaultValue != "OFF" && parm2.DefaultValue != "LS_Off")
            {
                freqtableenabled2 = "ON";
                // Channel 2 reports LINK instead of ON when its first child item is named Linked
                // frequency output channel. Channel 1 has no such case.
                if (parm2.Children.Count > 0)
                {
                    if (((PrireRia.Parm.ParmTreeItem)parm2.Children[0]).Name == "Linked frequency output channel")
                    {
                        freqtableenabled2 = "LINK";
                    }
                }
                
            } 




            // Each channel's parameter receives one of OFF, ON or LINK.
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("FreqTable1", new[] { (freqtableenabled1) }) });
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("FreqTable2", new[] { (freqtableenabled2) }) });
        }

        /// <summary>
        /// Sets only the translated link label, and sets nothing when LangNew is missing.
        /// </summary>
        private void SetLinkTable()
        {
            LanguageManagerEx languagemanager = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            

            if (languagemanager != null)
            {
                LocalReport.SetParameters(new ReportParameter("LinkString", new[] { (languagemanager.GetText(@"LinkString")) }));

            }
            
        }

        /// <summary>
        /// Reports, for each of four path types, whether the meter has any path of that type.
        /// </summary>
        private void SetPathTypes(SonicMeter meter)
        {
            string axialexist = "OFF";
            string swirlexist = "OFF";
            string hsexist = "OFF";
            string directexist = "OFF";

            // Each array holds the numbers of the paths of one type, and an empty array leaves
            // that flag OFF. For example, a meter whose paths are all axial gives AxialExist ON,
            // and SwirlExist, HsExist and DirectExist OFF.
            int[] axarr = meter.PathConfigurations.GetPathsByType(ePathType.Axial);
            int[] swirarr = meter.PathConfigurations.GetPathsByType(ePathType.Swirl);
            int[] halarr = meter.PathConfigurations.GetPathsByType(ePathType.HS);
            int[] dirarr = meter.PathConfigurations.GetPathsByType(ePathType.Direct);

            if (axarr.Any())
            {
                axialexist = "ON";
            }

            if (swirarr.Any())
            {
                swirlexist = "ON";
            }

            if (halarr.Any())
            {
                hsexist = "ON";
            }

            if (dirarr.Any())
            {
                directexist = "ON";
            }

            // The report gets four ON/OFF flags, one per path type.
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("AxialExist", new[] { (axialexist) }) });
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("SwirlExist", new[] { (swirlexist) }) });
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("HsExist", new[] { (hsexist) }) });
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("DirectExist", new[] { (directexist) }) });
            
        }

        /// <summary>
        /// Fills the VOS comparison: a reference VOS, the measured VOS and their ratio, each as
        /// text with six decimals and a translated label. The reference is the manual VOS when the
        /// run switched it on, and otherwise the run's process-condition VOS.
        /// </summary>
        private void SetAGA10MeasRatio(SonicMeter meter, long testRunID)
        {
            LanguageManagerEx languagemanager = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            // Single throws unless the run has exactly one ProcessConditions row. This happens
            // before the LangNew check, so such a run stops the whole render.
            var aga10vos = meter.MCE.ProcessConditions.Where(tr5 => tr5.TestRun_ID == testRunID).Single().VOS;
            // The measured VOS comes from the meter's MeasVOS tag, not from the run's stored rows,
            // and is parsed with the current culture.
            var measuredvos = Convert.ToDouble(meter.Tags[@"MeasVOS"].Value);
            


            // Without LangNew, none of the six VOS parameters is set, and the two manual VOS
            // properties keep their earlier values.
            if (languagemanager != null)
            {
                // The count guards SingleOrDefault against a missing row. If the run holds two
                // rows of that name, SingleOrDefault throws.
                int ManualVOSOnOffCount = Meter.MCE.TestConfigurationValues.Count(cv => cv.Name == "ManualVOSOnOff" && cv.TestRun_ID == testRunID);
                Boolean manualVOSOnOff = false;
                if (ManualVOSOnOffCount > 0)
                {
                    // Only the exact text ON switches to the manual VOS; any other text leaves it
                    // off.
                    if (Meter.MCE.TestConfigurationValues.SingleOrDefault(cv => cv.Name == "ManualVOSOnOff" && cv.TestRun_ID == testRunID).Value == "ON")
                    {
                        manualVOSOnOff = true;
                    }
                }
                int ManualVOSCount = Meter.MCE.TestConfigurationValues.Count(cv => cv.Name == "ManualVOS" && cv.TestRun_ID == testRunID);
                Double manualVOS = 0;
                if (ManualVOSCount > 0)
                {
                    // Text that doesn't parse under the current culture makes TryParse return
                    // false and leave manualVOS at 0.
                    double.TryParse(Meter.MCE.TestConfigurationValues.SingleOrDefault(cv => cv.Name == "ManualVOS" && cv.TestRun_ID == testRunID).Value, out manualVOS);
                }

                ManualVOSOnOff = manualVOSOnOff;
                // Stored on the viewer so the chosen mode and value can still be read after the
                // render.
                ManualVOSOnOffValue = manualVOS;
                
                if (ManualVOSOnOff)
                {
                    // For example, a manual VOS of 400 and a measured VOS of 399 give 400 / 399 =
                    // 1.002506 at six decimals.
                    double measuredvosratio = ManualVOSOnOffValue/measuredvos;
                    var measuredvosratiotext = measuredvosratio.ToString("N6");
                    
                    // Parameter names must match the report definition character for character.
                    // Both branches set the same six names and differ only in labels and the
                    // reference value.
                    LocalReport.SetParameters(new ReportParameter("AGA10VOS", new[] { (languagemanager.GetText(@"ManualMeasVOS")) }));
                    LocalReport.SetParameters(new ReportParameter("AGA10VOSVALUE", new[] { (ManualVOSOnOffValue.ToString("N6")) }));
                    LocalReport.SetParameters(new ReportParameter("MeasuredVOS", new[] { (languagemanager.GetText(@"MeasVOS")) }));
                    LocalReport.SetParameters(new ReportParameter("MeasuredVOSValue", new[] {(measuredvos.ToString("N6"))}));
                    LocalReport.SetParameters(new ReportParameter("AGA10MeasVOSRaio", new[] { (languagemanager.GetText(@"ManualMeasVOSRatio")) }));
                    LocalReport.SetParameters(new ReportParameter("AGA10MeasRatio", new[] { (measuredvosratiotext) }));
                }
                else
                {
                    // For example, a process-condition VOS of 410 and a measured VOS of 400 give
                    // 410 / 400 = 1.025000.
                    double measuredvosratio = aga10vos/measuredvos;
                    var measuredvosratiotext = measuredvosratio.ToString("N6");
                    
                    LocalReport.SetParameters(new ReportParameter("AGA10VOS", new[] {(languagemanager.GetText(@"AGA10VOS"))}));
                    LocalReport.SetParameters(new ReportParameter("AGA10VOSVALUE", new[] {(aga10vos.ToString("N6"))}));
                    LocalReport.SetParameters(new ReportParameter("MeasuredVOS", new[] {(languagemanager.GetText(@"MeasVOS"))}));
                    LocalReport.SetParameters(new ReportParameter("MeasuredVOSValue", new[] { (measuredvos.ToString("N6")) }));
                    LocalReport.SetParameters(new ReportParameter("AGA10MeasVOSRaio", new[] { (languagemanager.GetText(@"AGA10MeasVOSRaio")) }));
                    LocalReport.SetParameters(new ReportParameter("AGA10MeasRatio", new[] { (measuredvosratiotext) }));
                }
                
             }
            
        }

        /// <summary>
        /// Puts a translated footer text and the date of the meter's newest test run on the report.
        /// </summary>
        private void SetFooterText(SonicMeter meter)
        {
            LanguageManagerEx languagemanager = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            // This is the highest run ID of this meter across all its runs, which is not
            // necessarily the run being rendered. Max throws when the meter has no runs.
            double lastrunid = (meter.MCE.TestRuns).Where(tr5 => tr5.MeterName == meter.Name).Max(tr7 => tr7.ID);

            // Takes the RunDate of that newest run; Max picks one value from the rows with that
            // ID.
            var lastruntdate = (meter.MCE.TestRuns)
                    .Where(tr5 => tr5.MeterName == meter.Name && tr5.ID == lastrunid)
                    .Max(tr91 => tr91.RunDate);

            if (languagemanager != null)
            {
                LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter("FooterText",
                    new[] { (languagemanager.GetText("FooterText")) }));
            }

            
            // FooterDate and ShowFooter receive the same ToString text of that date.
            LocalReport.SetParameters(new[] {
                    new ReportParameter("FooterDate",
                                new[] {
                                          ( lastruntdate.ToString())
                                          })
                    });

            LocalReport.SetParameters(new[] {
                    new ReportParameter("ShowFooter",
                                new[] {
                                          (lastruntdate.ToString())
                                          })
                    });


        }

        private void SetLowPassFilterTable(SonicMeter meter)
        {
            // The tag value is turned into text with ToString, so the comparison below is on text,
            // whatever type the tag holds.
            var result = meter.Tags[@"LowPassFilterMode"].Value;

            string LowPassMode = result.ToString();
            // Only the exact text 1 gives ON. Every other LowPassFilterMode value, including an
            // empty one, gives OFF.
            if (LowPassMode == "1")
            {
                LowPassMode = "ON";
            }
            else
            {
                LowPassMode = "OFF";
            }

            LocalReport.SetParameters(new[] { new ReportParameter("LowPassFilterTable", new[] { (LowPassMode) }) });
        }

        private void SetFTfactorTable(SonicMeter meter)
        {
            var result = meter.Tags[@"CombinationMode"].Value;

            string fixedmode = result.ToString();
            // Only 0 gives AUTO. Every other CombinationMode value, for example 1 or 2, gives
            // FIXED.
            if (fixedmode == "0")
            {
                fixedmode = "AUTO";
            }
            else
            {
                fixedmode = "FIXED";
            }



            LocalReport.SetParameters(new[] { new ReportParameter("FTTable", new[] { (fixedmode) }) });
        }

        /// <summary>
        /// Decides, for each of the two analog/digital output channels, which kind of output its
        /// parameter tree holds.
        /// </summary>
        private void SetAnalogModes(SonicMeter meter)
        {
            string analoganalogdigital1 = "OFF";
            string analoganalogdigital2 = "OFF";
            

            var partree = meter.ParmTreeManager;

            var parm = partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh1", true, "I01");
            if (parm.DefaultValue != "NOTFOUND" || parm.DefaultValue != "NOT FOUND")
            {
                // The three lookups run in order, and a later hit overrides an earlier one. AOut
                // and DOut both present gives DOUT, and DOut with IOut below it gives IOUT. An
                // item whose Name is NOTFOUND counts as absent, and with no hit the channel stays
                // OFF.
                if (partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh1/AOut", true, "I01").Name != "NOTFOUND")
                {
                    analoganalogdigital1 = "AOUT";
                }
                if (partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh1/DOut", true, "I01").Name != "NOTFOUND")
                {
                    analoganalogdigital1 = "DOUT";
                }
                if (partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh1/DOut/IOut", true, "I01").Name != "NOTFOUND")
                {
                    analoganalogdigital1 = "IOUT";
                }
            } 
            
            var parm2 = partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh2", true, "I01");
            if (parm2.DefaultValue != "NOTFOUND" || parm2.DefaultValue != "NOT FOUND")
            {
                // Channel 2 goes through the same checks in the same order under its own path.
                if (partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh2/AOut", true, "I01").Name != "NOTFOUND")
                {
                    analoganalogdigital2 = "AOUT";
                }
                if (partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh2/DOut", true, "I01").Name != "NOTFOUND")
                {
                    analoganalogdigital2 = "DOUT";
                }
                if (partree.GetParmTreeItemByXPath(@"NGQIO/IOC/AnDiOutCh2/DOut/IOut", true, "I01").Name != "NOTFOUND")
                {
                    analoganalogdigital2 = "IOUT";
                }
            } 


            // Each channel reports OFF, AOUT, DOUT or IOUT.
            LocalReport.SetParameters(new[] { new ReportParameter("Analog1Table", new[] { (analoganalogdigital1) }) });
            LocalReport.SetParameters(new[] { new ReportParameter("Analog2Table", new[] { (analoganalogdigital2) }) });
        }

        /// <summary>
        /// Sends the run's overall outcome in upper case as the PassFailImage parameter.
        /// </summary>
        private void SetPassFailImage(SonicMeter meter, long testrunid)
        {
            // First throws when the run has no result named Overall. When there are several, the
            // first one returned is used.
            var result = meter.MCE.TestResults.First(tr1 => tr1.TestName == "Overall" && tr1.TestRun_ID == testrunid).Outcome;
            // ToUpper uses the current culture; for example, Passed becomes PASSED.
            var passfail = result.ToUpper();

            LocalReport.SetParameters(new[] { new ReportParameter("PassFailImage", new[] { passfail }) });
        }

        /// <summary>
        /// Reduces the two linearization tags to one of OFF, LINEAR, POLY, or the raw mode text.
        /// </summary>
        private void SetLinearTable(SonicMeter meter)
        {
            // Both tag values are compared as text after ToString.
            var result2 = meter.Tags[@"LinearizationOnOff"].Value;

            string Linearonoff = result2.ToString();

            var result = meter.Tags[@"LinearizationMode"].Value;

            string linearMode = result.ToString();
            // An empty on/off tag counts as 0, so the table reads OFF.
            if (Linearonoff == String.Empty)
                Linearonoff = "0";
            if (Linearonoff == "0")
            {
                linearMode = "OFF";
            }
            else
            {
                // With linearization on, mode 0 maps to LINEAR and 1 to POLY. Any other mode text
                // goes to the report unchanged; for example, 2 stays 2.
                if (linearMode == "0")
                {
                    linearMode = "LINEAR";
                }
                if (linearMode == "1")
                {
                    linearMode = "POLY";
                }
            }

            LocalReport.SetParameters(new[] { new ReportParameter("LinearTable", new[] { (linearMode) }) });
        }
        
        /// <summary>
        /// Sets each label of the report to its translation from LangNew, then computes the meter
        /// factors. Without LangNew no label is set, but CalcMeterFactor still runs.
        /// </summary>
        private void LoadLanguageParameters(long testrunid)
        {
            LanguageManagerEx languagemanager = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            
            if (languagemanager != null)
            {
                // Each parameter uses its own name as the translation key. The exceptions are
                // AGCSwirlPathRatio for four meter types, AxialSwirlSlash, and MeterFactorLabel,
                // which uses the MeterFactor key.
                LocalReport.SetParameters(new ReportParameter("Time", new[] { (languagemanager.GetText(@"Time")) }));
                LocalReport.SetParameters(new ReportParameter("OverallHealthStatus", new[] { (languagemanager.GetText(@"OverallHealthStatus")) }));
                LocalReport.SetParameters(new ReportParameter("ReportSummary", new[] { (languagemanager.GetText(@"ReportSummary")) }));
                LocalReport.SetParameters(new ReportParameter("SonicExplorerVersion", new[] { (languagemanager.GetText(@"SonicExplorerVersion")) }));
                LocalReport.SetParameters(new ReportParameter("MeterIdentification", new[] { (languagemanager.GetText(@"MeterIdentification")) }));
                LocalReport.SetParameters(new ReportParameter("InstrumentType", new[] { (languagemanager.GetText(@"InstrumentType")) }));
                LocalReport.SetParameters(new ReportParameter("MeterSerialNumber", new[] { (languagemanager.GetText(@"MeterSerialNumber")) }));
                LocalReport.SetParameters(new ReportParameter("MeterSoftwareNumber", new[] { (languagemanager.GetText(@"MeterSoftwareNumber")) }));
                LocalReport.SetParameters(new ReportParameter("MeterName", new[] { (languagemanager.GetText(@"MeterName")) }));
                LocalReport.SetParameters(new ReportParameter("TestResultsSummary", new[] { (languagemanager.GetText(@"TestResultsSummary")) }));
                LocalReport.SetParameters(new ReportParameter("VOS", new[] { (languagemanager.GetText(@"VOS")) }));
                LocalReport.SetParameters(new ReportParameter("SwirlAngle", new[] { (languagemanager.GetText(@"SwirlAngle")) }));
                LocalReport.SetParameters(new ReportParameter("AGCAxialPathRatio", new[] { (languagemanager.GetText(@"AGCAxialPathRatio")) }));

                
                // The four types listed share one branch, which labels the swirl ratio with the
                // direct-path text. All other types get the swirl text.
                switch (Meter.MeterType)
                {
                    case eMeterType.CheckSonic_VX6:
                    case eMeterType.CheckSonic_VX:

                    case eMeterType.Q_Sonic_Max_6D:
                    case eMeterType.Q_Sonic_Max_6DPlus2:
                        
                        LocalReport.SetParameters(new ReportParameter("AGCSwirlPathRatio", new[] { (languagemanager.GetText(@"AGCDirectPathRatio")) }));
                        break;


                    default:
                        LocalReport.SetParameters(new ReportParameter("AGCSwirlPathRatio", new[] { (languagemanager.GetText(@"AGCSwirlPathRatio")) }));
                        break;
                }



                
                LocalReport.SetParameters(new ReportParameter("AGCElevated", new[] { (languagemanager.GetText(@"AGCElevated")) }));
                LocalReport.SetParameters(new ReportParameter("AGCSNR", new[] { (languagemanager.GetText(@"AGCSNR")) }));
                LocalReport.SetParameters(new ReportParameter("AGCAvsB", new[] { (languagemanager.GetText(@"AGCAvsB")) }));
                LocalReport.SetParameters(new ReportParameter("ResultGraphsVelocityPerformance", new[] { (languagemanager.GetText(@"ResultGraphsVelocityPerformance")) }));
                LocalReport.SetParameters(new ReportParameter("ResultsGraphsFlowProfile", new[] { (languagemanager.GetText(@"ResultsGraphsFlowProfile")) }));
                LocalReport.SetParameters(new ReportParameter("ResultGraphsSNR", new[] { (languagemanager.GetText(@"ResultGraphsSNR")) }));
                LocalReport.SetParameters(new ReportParameter("ResultGraphsAGCComparison", new[] { (languagemanager.GetText(@"ResultGraphsAGCComparison")) }));
                LocalReport.SetParameters(new ReportParameter("ResultGraphsStability", new[] { (languagemanager.GetText(@"ResultGraphsStability")) }));
                LocalReport.SetParameters(new ReportParameter("GasComponsition", new[] { (languagemanager.GetText(@"GasComponsition")) }));
                LocalReport.SetParameters(new ReportParameter("PTPressure", new[] { (languagemanager.GetText(@"PTPressure")) }));
                LocalReport.SetParameters(new ReportParameter("TTTemperature", new[] { (languagemanager.GetText(@"TTTemperature")) }));
                LocalReport.SetParameters(new ReportParameter("BaseConditions", new[] { (languagemanager.GetText(@"BaseConditions")) }));
                LocalReport.SetParameters(new ReportParameter("PbBasePressure", new[] { (languagemanager.GetText(@"PbBasePressure")) }));
                LocalReport.SetParameters(new ReportParameter("TbTemperature", new[] { (languagemanager.GetText(@"TbTemperature")) }));
                LocalReport.SetParameters(new ReportParameter("AGA10", new[] { (languagemanager.GetText(@"AGA10")) }));
                LocalReport.SetParameters(new ReportParameter("AGA8", new[] { (languagemanager.GetText(@"AGA8")) }));
                LocalReport.SetParameters(new ReportParameter("LineCompressability", new[] { (languagemanager.GetText(@"LineCompressability")) }));
                
                LocalReport.SetParameters(new ReportParameter("Results1", new[] { (languagemanager.GetText(@"Results1")) }));
                LocalReport.SetParameters(new ReportParameter("UpperLimit", new[] { (languagemanager.GetText(@"UpperLimit")) }));
                LocalReport.SetParameters(new ReportParameter("LowerLimit", new[] { (languagemanager.GetText(@"LowerLimit")) }));
                LocalReport.SetParameters(new ReportParameter("SampleRateValue", new[] { (languagemanager.GetText(@"SampleRateValue")) }));
                LocalReport.SetParameters(new ReportParameter("Measured", new[] { (languagemanager.GetText(@"Measured")) }));
                LocalReport.SetParameters(new ReportParameter("StatusValue", new[] { (languagemanager.GetText(@"StatusValue")) }));
                LocalReport.SetParameters(new ReportParameter("AGA10Calculated", new[] { (languagemanager.GetText(@"AGA10Calculated")) }));
                

                LocalReport.SetParameters(new ReportParameter("Results2", new[] { (languagemanager.GetText(@"Results2")) }));
                LocalReport.SetParameters(new ReportParameter("VelocityofGas", new[] { (languagemanager.GetText(@"VelocityofGas")) }));
                
                

                LocalReport.SetParameters(new ReportParameter("Results3", new[] { (languagemanager.GetText(@"Results3")) }));
                LocalReport.SetParameters(new ReportParameter("AGCPathTypeComparison", new[] { (languagemanager.GetText(@"AGCPathTypeComparison")) }));
                LocalReport.SetParameters(new ReportParameter("AxialPaths", new[] { (languagemanager.GetText(@"AxialPaths")) }));
                LocalReport.SetParameters(new ReportParameter("SwirlPaths", new[] { (languagemanager.GetText(@"SwirlPaths")) }));
                
                

                LocalReport.SetParameters(new ReportParameter("Results4", new[] { (languagemanager.GetText(@"Results4")) }));
                LocalReport.SetParameters(new ReportParameter("Results5", new[] { (languagemanager.GetText(@"Results5")) }));
                LocalReport.SetParameters(new ReportParameter("AGCLevel", new[] { (languagemanager.GetText(@"AGCLevel")) }));
                
                
                LocalReport.SetParameters(new ReportParameter("Results6", new[] { (languagemanager.GetText(@"Results6")) }));
                LocalReport.SetParameters(new ReportParameter("LevelAvsBMismatch", new[] { (languagemanager.GetText(@"LevelAvsBMismatch")) }));
                

                LocalReport.SetParameters(new ReportParameter("Parameters1", new[] { (languagemanager.GetText(@"Parameters1")) }));
                LocalReport.SetParameters(new ReportParameter("SpoolpieceParameters", new[] { (languagemanager.GetText(@"SpoolpieceParameters")) }));
                LocalReport.SetParameters(new ReportParameter("SpoolpieceDiameter", new[] { (languagemanager.GetText(@"SpoolpieceDiameter")) }));
                LocalReport.SetParameters(new ReportParameter("GasProperties", new[] { (languagemanager.GetText(@"GasProperties")) }));
                LocalReport.SetParameters(new ReportParameter("V_moduleParameters", new[] { (languagemanager.GetText(@"V_moduleParameters")) }));
                LocalReport.SetParameters(new ReportParameter("LowerLimitSpeedofSound", new[] { (languagemanager.GetText(@"LowerLimitSpeedofSound")) }));
                LocalReport.SetParameters(new ReportParameter("UpperLimitSpeedofSound", new[] { (languagemanager.GetText(@"UpperLimitSpeedofSound")) }));
                LocalReport.SetParameters(new ReportParameter("LowerLimitVelocityofGas", new[] { (languagemanager.GetText(@"LowerLimitVelocityofGas")) }));
                LocalReport.SetParameters(new ReportParameter("UpperLimitVelocityofGas", new[] { (languagemanager.GetText(@"UpperLimitVelocityofGas")) }));
                

                LocalReport.SetParameters(new ReportParameter("Parameters2", new[] { (languagemanager.GetText(@"Parameters2")) }));
                LocalReport.SetParameters(new ReportParameter("ProfileCorrection", new[] { (languagemanager.GetText(@"ProfileCorrection")) }));
                LocalReport.SetParameters(new ReportParameter("AdjustFactorParameters", new[] { (languagemanager.GetText(@"AdjustFactorParameters")) }));
                LocalReport.SetParameters(new ReportParameter("LinearizationTableForward", new[] { (languagemanager.GetText(@"LinearizationTableForward")) }));
                LocalReport.SetParameters(new ReportParameter("LinearizationTableReverse", new[] { (languagemanager.GetText(@"LinearizationTableReverse")) }));
                

                LocalReport.SetParameters(new ReportParameter("Parameters3", new[] { (languagemanager.GetText(@"Parameters3")) }));
                LocalReport.SetParameters(new ReportParameter("CombinationParameters", new[] { (languagemanager.GetText(@"CombinationParameters")) }));
                LocalReport.SetParameters(new ReportParameter("ValueText", new[] { (languagemanager.GetText(@"ValueText")) }));
                LocalReport.SetParameters(new ReportParameter("GainParameters", new[] { (languagemanager.GetText(@"GainParameters")) }));
                LocalReport.SetParameters(new ReportParameter("GainMode", new[] { (languagemanager.GetText(@"GainMode")) }));
                LocalReport.SetParameters(new ReportParameter("GainValue", new[] { (languagemanager.GetText(@"GainValue")) }));
                LocalReport.SetParameters(new ReportParameter("PathValue", new[] { (languagemanager.GetText(@"PathValue")) }));
                

                LocalReport.SetParameters(new ReportParameter("Test", new[] { (languagemanager.GetText(@"Test")) }));
                LocalReport.SetParameters(new ReportParameter("Engineer", new[] { (languagemanager.GetText(@"Engineer")) }));
                LocalReport.SetParameters(new ReportParameter("Performance", new[] { (languagemanager.GetText(@"Performance")) }));
                LocalReport.SetParameters(new ReportParameter("VOGCaps", new[] { (languagemanager.GetText(@"VOGCaps")) }));
                LocalReport.SetParameters(new ReportParameter("ProfileFactor", new[] { (languagemanager.GetText(@"ProfileFactor")) }));
                LocalReport.SetParameters(new ReportParameter("Asymmetry", new[] { (languagemanager.GetText(@"Asymmetry")) }));
                
                LocalReport.SetParameters(new ReportParameter("VOSCheck", new[] { (languagemanager.GetText(@"VOSCheck")) }));
                LocalReport.SetParameters(new ReportParameter("VOSFingerprint", new[] { (languagemanager.GetText(@"VOSFingerprint")) }));
                LocalReport.SetParameters(new ReportParameter("VelocitySpaceRatios", new[] { (languagemanager.GetText(@"VelocitySpaceRatios")) }));
                
                // A null ProfileFactorName is not equal to string.Empty, so it stays null, and the
                // label below then ends in a trailing space.
                if (ProfileFactorName == string.Empty)
                {
                    ProfileFactorName = (languagemanager.GetText(@"AxialSwirlSlash"));
                }
                
                // For every meter type the text is the translated ProfileFactor, a space, and
                // ProfileFactorName.
                switch (Meter.MeterType)
                {
                    case eMeterType.CheckSonic_VX6:
                    case eMeterType.CheckSonic_VX:
                    case eMeterType.Q_Sonic_Max_6D:
                    case eMeterType.Q_Sonic_Max_6DPlus2:
                        LocalReport.SetParameters(new ReportParameter("AxialSwirlSlash", new[] { (languagemanager.GetText(@"ProfileFactor")) + " " + ProfileFactorName }));
                        break;

                    default:
                        LocalReport.SetParameters(new ReportParameter("AxialSwirlSlash", new[] { (languagemanager.GetText(@"ProfileFactor")) + " " + ProfileFactorName }));
                        break;
                }
                
                
                LocalReport.SetParameters(new ReportParameter("ElevatedAGC", new[] { (languagemanager.GetText(@"ElevatedAGC")) }));
                LocalReport.SetParameters(new ReportParameter("SNR", new[] { (languagemanager.GetText(@"SNR")) }));
                LocalReport.SetParameters(new ReportParameter("AGCRatio", new[] { (languagemanager.GetText(@"AGCRatio")) }));
                LocalReport.SetParameters(new ReportParameter("Axial", new[] { (languagemanager.GetText(@"Axial")) }));
                LocalReport.SetParameters(new ReportParameter("Swirl", new[] { (languagemanager.GetText(@"Swirl")) }));
                LocalReport.SetParameters(new ReportParameter("PeakSkip", new[] { (languagemanager.GetText(@"PeakSkip")) }));
                LocalReport.SetParameters(new ReportParameter("Turbulence", new[] { (languagemanager.GetText(@"Turbulence")) }));
                LocalReport.SetParameters(new ReportParameter("ProcessConditions", new[] { (languagemanager.GetText(@"ProcessConditions")) }));
                LocalReport.SetParameters(new ReportParameter("LineDensity", new[] { (languagemanager.GetText(@"LineDensity")) }));
                LocalReport.SetParameters(new ReportParameter("VelocityofSound", new[] { (languagemanager.GetText(@"VelocityofSound")) }));
                LocalReport.SetParameters(new ReportParameter("AGA10Calculated", new[] { (languagemanager.GetText(@"AGA10Calculated")) }));
                LocalReport.SetParameters(new ReportParameter("Q", new[] { (languagemanager.GetText(@"Q")) }));
                LocalReport.SetParameters(new ReportParameter("ErrorPer2", new[] { (languagemanager.GetText(@"ErrorPer2")) }));
                LocalReport.SetParameters(new ReportParameter("Density", new[] { (languagemanager.GetText(@"Density")) }));
                LocalReport.SetParameters(new ReportParameter("Viscosity", new[] { (languagemanager.GetText(@"Viscosity")) }));

                LocalReport.SetParameters(new ReportParameter("CombinationMethod", new[] { (languagemanager.GetText(@"CombinationMethod")) }));
                LocalReport.SetParameters(new ReportParameter("WeightingFactors", new[] { (languagemanager.GetText(@"WeightingFactors")) }));
                
                LocalReport.SetParameters(new ReportParameter("FTFactors", new[] { (languagemanager.GetText(@"FTFactors")) }));
                LocalReport.SetParameters(new ReportParameter("PathType", new[] { (languagemanager.GetText(@"PathType")) }));
                LocalReport.SetParameters(new ReportParameter("Factor", new[] { (languagemanager.GetText(@"Factor")) }));
                LocalReport.SetParameters(new ReportParameter("Mode", new[] { (languagemanager.GetText(@"Mode")) }));
                LocalReport.SetParameters(new ReportParameter("Meter", new[] { (languagemanager.GetText(@"Meter")) }));
                LocalReport.SetParameters(new ReportParameter("DateAndTime", new[] { (languagemanager.GetText(@"DateAndTime")) }));
                LocalReport.SetParameters(new ReportParameter("MeterIPAddress", new[] { (languagemanager.GetText(@"MeterIPAddress")) }));
                LocalReport.SetParameters(new ReportParameter("PerformedBy", new[] { (languagemanager.GetText(@"PerformedBy")) }));
                LocalReport.SetParameters(new ReportParameter("Signature", new[] { (languagemanager.GetText(@"Signature")) }));
                LocalReport.SetParameters(new ReportParameter("TestResults", new[] { (languagemanager.GetText(@"TestResults")) }));
                LocalReport.SetParameters(new ReportParameter("VosAGACheck", new[] { (languagemanager.GetText(@"VosAGACheck")) }));
                LocalReport.SetParameters(new ReportParameter("VOGRatio", new[] { (languagemanager.GetText(@"VOGRatio")) }));
                LocalReport.SetParameters(new ReportParameter("GasComposition", new[] { (languagemanager.GetText(@"GasComposition")) }));
                LocalReport.SetParameters(new ReportParameter("VOGRatio", new[] { (languagemanager.GetText(@"VOGRatio")) }));
                LocalReport.SetParameters(new ReportParameter("Velocity", new[] { (languagemanager.GetText(@"Velocity")) }));
                LocalReport.SetParameters(new ReportParameter("FlowRate", new[] { (languagemanager.GetText(@"FlowRate")) }));
                LocalReport.SetParameters(new ReportParameter("TotalFWD", new[] { (languagemanager.GetText(@"TotalFWD")) }));
                LocalReport.SetParameters(new ReportParameter("TotalREV", new[] { (languagemanager.GetText(@"TotalREV")) }));
                LocalReport.SetParameters(new ReportParameter("MidafenGarnodor", new[] { (languagemanager.GetText(@"MidafenGarnodor")) }));
                LocalReport.SetParameters(new ReportParameter("SonicExplorerHealthCare", new[] { (languagemanager.GetText(@"SonicExplorerHealthCare")) }));
                LocalReport.SetParameters(new ReportParameter("DSPParameters", new[] { (languagemanager.GetText(@"DSPParameters")) }));
                LocalReport.SetParameters(new ReportParameter("DensityViscosity", new[] { (languagemanager.GetText(@"DensityViscosity")) }));
                LocalReport.SetParameters(new ReportParameter("Coefficient", new[] { (languagemanager.GetText(@"Coefficient")) }));
                LocalReport.SetParameters(new ReportParameter("HalfSquare", new[] { (languagemanager.GetText(@"HalfSquare")) }));
                LocalReport.SetParameters(new ReportParameter("LimitHeader", new[] { (languagemanager.GetText(@"LimitHeader")) }));
                LocalReport.SetParameters(new ReportParameter("Angle", new[] { (languagemanager.GetText(@"Angle")) }));
                LocalReport.SetParameters(new ReportParameter("DetectionSettings", new[] { (languagemanager.GetText(@"DetectionSettings")) }));
                LocalReport.SetParameters(new ReportParameter("ZeroCross", new[] { (languagemanager.GetText(@"ZeroCross")) }));
                LocalReport.SetParameters(new ReportParameter("Inverted", new[] { (languagemanager.GetText(@"Inverted")) }));
                LocalReport.SetParameters(new ReportParameter("DetecThresholdPer", new[] { (languagemanager.GetText(@"DetecThresholdPer")) }));
                LocalReport.SetParameters(new ReportParameter("DetecMethod", new[] { (languagemanager.GetText(@"DetecMethod")) }));
                LocalReport.SetParameters(new ReportParameter("DetecCriteriaPer", new[] { (languagemanager.GetText(@"DetecCriteriaPer")) }));
                LocalReport.SetParameters(new ReportParameter("TimingConstant", new[] { (languagemanager.GetText(@"TimingConstant")) }));
                LocalReport.SetParameters(new ReportParameter("AdjustLinearPar", new[] { (languagemanager.GetText(@"AdjustLinearPar")) }));
                LocalReport.SetParameters(new ReportParameter("Forward", new[] { (languagemanager.GetText(@"Forward")) }));
                LocalReport.SetParameters(new ReportParameter("Reverse", new[] { (languagemanager.GetText(@"Reverse")) }));
                LocalReport.SetParameters(new ReportParameter("ErrorPer", new[] { (languagemanager.GetText(@"ErrorPer")) }));
                LocalReport.SetParameters(new ReportParameter("Filters", new[] { (languagemanager.GetText(@"Filters")) }));
                LocalReport.SetParameters(new ReportParameter("Combination", new[] { (languagemanager.GetText(@"Combination")) }));
                LocalReport.SetParameters(new ReportParameter("WetGasFilterMode", new[] { (languagemanager.GetText(@"WetGasFilterMode")) }));
                LocalReport.SetParameters(new ReportParameter("WetGasFilterLimits", new[] { (languagemanager.GetText(@"WetGasFilterLimits")) }));
                LocalReport.SetParameters(new ReportParameter("InternalSensors", new[] { (languagemanager.GetText(@"InternalSensors")) }));
                LocalReport.SetParameters(new ReportParameter("Geometrycorrection", new[] { (languagemanager.GetText(@"Geometrycorrection")) }));
                LocalReport.SetParameters(new ReportParameter("ComPorts", new[] { (languagemanager.GetText(@"ComPorts")) }));
                LocalReport.SetParameters(new ReportParameter("Pressure", new[] { (languagemanager.GetText(@"Pressure")) }));
                LocalReport.SetParameters(new ReportParameter("Temperature", new[] { (languagemanager.GetText(@"Temperature")) }));
                LocalReport.SetParameters(new ReportParameter("FreqOutput1", new[] { (languagemanager.GetText(@"FreqOutput1")) }));
                LocalReport.SetParameters(new ReportParameter("FreqOutput2", new[] { (languagemanager.GetText(@"FreqOutput2")) }));
                LocalReport.SetParameters(new ReportParameter("AnalogDigitalOutput1", new[] { (languagemanager.GetText(@"AnalogDigitalOutput1")) }));
                LocalReport.SetParameters(new ReportParameter("AnalogDigitalOutput2", new[] { (languagemanager.GetText(@"AnalogDigitalOutput2")) }));
                LocalReport.SetParameters(new ReportParameter("PolynominalCoeffFwd", new[] { (languagemanager.GetText(@"PolynominalCoeffFwd")) }));
                LocalReport.SetParameters(new ReportParameter("PolynominalCoeffRev", new[] { (languagemanager.GetText(@"PolynominalCoeffRev")) }));
                LocalReport.SetParameters(new ReportParameter("AGCDirectPathRatio", new[] { (languagemanager.GetText(@"AGCDirectPathRatio")) }));
                LocalReport.SetParameters(new ReportParameter("Direct", new[] { (languagemanager.GetText(@"Direct")) }));
                LocalReport.SetParameters(new ReportParameter("Custom", new[] { (languagemanager.GetText(@"Custom")) }));
                LocalReport.SetParameters(new ReportParameter("MeterFactorLabel", new[] { (languagemanager.GetText(@"MeterFactor")) }));
            }

            // Called outside the LangNew check, so the meter factors are set even when no
            // translations are available.
            CalcMeterFactor(testrunid);
        }
        /// <summary>
        /// Derives a meter factor for each frequency output channel from two configuration values
        /// of the run: the maximum frequency and the value assigned at that frequency. Both factors
        /// are passed as text with six decimals.
        /// </summary>
        private void CalcMeterFactor(long testrunid)
        {

            // The report gets this empty string for any channel whose factor isn't computed.
            string MeterFactor1string = String.Empty;
            string MeterFactor2string = String.Empty;
            
            //Added the following if/else statement because without it, executing this class would throw the error:
            //"Sequence contains no elements" upon printing certain reports of a meter which the old Report interface
            //Upgrade was performed on. Editing data in the Sonic Explorer db that the report was unable to
            //have it function without the below statement as well. 
            string freqchannel1setmaxfrequency = "0";
            string freqchannel1setoutassignatmaxfrequency = "0";
            string freqchannel2setmaxfrequency = "0"; 
            string freqchannel2setoutassignatmaxfrequency = "0";
            // Each value is read only when the run has a row with that name; otherwise it keeps
            // its default of 0. SingleOrDefault throws if the run holds two rows of the same name.
            if(Meter.MCE.TestConfigurationValues != null)
            {
                if(Meter.MCE.TestConfigurationValues.Count(cv => cv.Name == "FreqOutCh1_SetMaxFrequency" && cv.TestRun_ID == testrunid) > 0)
                {
                    freqchannel1setmaxfrequency = Meter.MCE.TestConfigurationValues.SingleOrDefault(cv => cv.Name == "FreqOutCh1_SetMaxFrequency" && cv.TestRun_ID == testrunid).Value;
                }
                if(Meter.MCE.TestConfigurationValues.Count(cv => cv.Name == "FreqOutCh1_SetOutAssignAtMaxFrequency" && cv.TestRun_ID == testrunid) > 0)
                {
                    freqchannel1setoutassignatmaxfrequency = Meter.MCE.TestConfigurationValues.SingleOrDefault(cv => cv.Name == "FreqOutCh1_SetOutAssignAtMaxFrequency" && cv.TestRun_ID == testrunid).Value;
                }
                if(Meter.MCE.TestConfigurationValues.Count(cv => cv.Name == "FreqOutCh2_SetMaxFrequency" && cv.TestRun_ID == testrunid) > 0)
                {
                    freqchannel2setmaxfrequency = Meter.MCE.TestConfigurationValues.SingleOrDefault(cv => cv.Name == "FreqOutCh2_SetMaxFrequency" && cv.TestRun_ID == testrunid).Value;
                }
                if(Meter.MCE.TestConfigurationValues.Count(cv => cv.Name == "FreqOutCh2_SetOutAssignAtMaxFrequency" && cv.TestRun_ID == testrunid) > 0)
                {
                    freqchannel2setoutassignatmaxfrequency = Meter.MCE.TestConfigurationValues.SingleOrDefault(cv => cv.Name == "FreqOutCh2_SetOutAssignAtMaxFrequency" && cv.TestRun_ID == testrunid).Value;
                }
            }

            if (freqchannel1setoutassignatmaxfrequency != null && freqchannel1setmaxfrequency != null && Convert.ToDouble(freqchannel1setoutassignatmaxfrequency) != 0)
            {
                // For example, an assigned value of 7200 and a maximum frequency of 1000 give 7200
                // / 60 / 60 = 2, then 1000 / 2 = 500, passed as 500.000000.
                double setoutperhour = Convert.ToDouble(freqchannel1setoutassignatmaxfrequency)/60/60;
                double MeterFactor1 = Convert.ToDouble(freqchannel1setmaxfrequency)/setoutperhour;
                MeterFactor1string = MeterFactor1.ToString("N6");
                
            }

            if (freqchannel2setoutassignatmaxfrequency != null && freqchannel2setmaxfrequency != null && Convert.ToDouble(freqchannel2setoutassignatmaxfrequency) != 0)
            {
                // Channel 2 uses the same formula. For example, an assigned value of 3600 and a
                // maximum frequency of 500 give 3600 / 60 / 60 = 1 and a factor of 500.000000.
                double setoutperhour = Convert.ToDouble(freqchannel2setoutassignatmaxfrequency)/60/60;

                MeterFactor2string = (Convert.ToDouble(freqchannel2setmaxfrequency)/setoutperhour).ToString("N6");
            }

            // Both parameters are always set, and each is empty when its factor wasn't computed.
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("MeterFactor1", MeterFactor1string) });
            LocalReport.SetParameters(new[] { new Microsoft.Reporting.WinForms.ReportParameter("MeterFactor2", MeterFactor2string) });
        }
        /// <summary>
        /// Loads every dataset the report needs for one run from the SQLite database and registers
        /// each as a report data source named after its query.
        /// </summary>
        private void SetDataSources(long testRunID)
        {
            string metertype = "Q-Sonic Plus";

            var metertypes = Meter.MeterType;

            // The display name chosen here is spliced into the PathConfiguration joins below, and
            // the first two types listed share one name. A type not listed gives an empty name, so
            // those LIKE patterns reduce to % and match the rows of every meter type.
            switch (metertypes)
            {
                case eMeterType.CheckSonic_VX6:
                case eMeterType.CheckSonic_VX:
                    
                    metertype = "CheckSonic VX6";
                    
                    break;

                case eMeterType.Q_Sonic_Max_6DPlus2:
                    metertype = "Q-Sonic Max 6D+2";
                    break;
                
                case eMeterType.Q_Sonic_Max:
                    metertype = "Q-Sonic Max";
                    
                    break;
                case eMeterType.CheckSonic_VX3:
                    metertype = "CheckSonic VX3";
                    break;

                case eMeterType.CheckSonic_1:
                    metertype = "CheckSonic 1";
                    break;
                case eMeterType.Q_Sonic_3:
                    metertype = "Q-Sonic 3";
                    break;
                case eMeterType.Q_Sonic_Atom:
                    metertype = "Q-Sonic Atom";
                    break;
                case eMeterType.Q_Sonic_5:
                    metertype = "Q-Sonic 5";
                    break;
                case eMeterType.CheckSonic_2:
                    metertype = "CheckSonic 2";
                    break;
                case eMeterType.Q_Sonic_Max_6D:
                    metertype = "Q-Sonic Max 6D";
                    break;
                case eMeterType.CheckSonic_2S:
                    metertype = "CheckSonic 2S";
                    break;

                default:
                    metertype = string.Empty;
                    break;
            }

            // The ADOMeasConConnection string from the configuration file is used when
            // RuntimePrefs returns true. Otherwise the string from GetDevConnectionString replaces
            // it.
            string connectionString = ConfigurationManager.ConnectionStrings["ADOMeasConConnection"].ConnectionString;

            if (!Preferences.RuntimePrefs())
            {
                connectionString = DataBaseUtils.GetDevConnectionString("data source=\"", "\"");
            }

            // One connection serves every query and is disposed in the finally block below.
            SQLiteConnection sqLiteDBConn = new SQLiteConnection(connectionString);
            // Each row pairs a data source name, which must match a dataset name in the report
            // definition, with its SQL, where ? stands for the run ID. PathNum is the last
            // character of the value's name cast to an integer, so a name ending in 3 gives path
            // 3. The GainValue query takes the third character from the end instead. The meter
            // display name is joined into three of the queries as text, before the LIKE wildcard.
            string[,] sqlStrings = new[,]{
                {"OverallTestOutcome", "Select distinct Outcome from TestResult where TestName = 'Overall' and TestRun_ID = ?"} ,
                {"TestRun_Summary", "Select TestRun.ID, TestRun.TestLimits_ID, TestRun.RunDate, TestRun.InstrumentType, TestRun.EngineerName, TestRun.Units, TestRun.VOG, TestRun.SonicExplorerVersion, Meters.MeterName, Meters.IPAddress, Meters.SerialNumber, Meters.CustomerID from TestRun inner join Meters on Meters.MeterName = TestRun.MeterName where ID = ?"},
                {"Charts", "Select * from TestResultsChart where TestRun_ID = ?"},
                {"TestResults", "SELECT DISTINCT * from TestResult where TestResult.TestRun_ID = ?"},
                {"GasComp", "select * from GasComponent where GasComponent.TestRun_ID = ?"},
                {"ProcessConditions", "select * from ProcessConditions where TestRun_ID = ?" },
                {"TestResultsAndLimits", "SELECT DISTINCT TestResult.TestRun_ID, TestResult.TestName, TestResult.TestLimitName, TestResult.ResultLabel, TestResult.Outcome, TestResult.ResultSequence, TestResult.Result, TestResult.ResultUnit, TestResult.ResultDetail, TestLimit.TestLimits_ID, TestLimit.TestName AS TestLimit_TestName, TestLimit.AlarmHigh, TestLimit.WarnHigh,TestLimit.WarnLow, TestLimit.AlarmLow, TestLimit.VOG FROM TestLimit INNER JOIN TestLimits ON TestLimit.TestLimits_ID = TestLimits.ID INNER JOIN TestRun ON TestLimits.ID = TestRun.TestLimits_ID INNER JOIN TestResult ON TestRun.ID = TestResult.TestRun_ID AND TestLimit.TestName = TestResult.TestLimitName Where TestRun.ID = ?"},
                {"TestParameters", "select distinct  * From TestParameter Where TestRunID = ?" },
                {"MeasVOSAvg", "select distinct SampleUnit, AVG(SampleValue) as AvgVOS, MAX(TestRunID) as TestRunID from TestParameter where ParameterName='MeasVOS' and TestRunID = ?" },
                {"TestConfigurationValue", "SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, TestConfigurationValue.Label As TestLabel ,PathConfiguration.Label, CAST(SUBSTR(Name,length(Name),1) AS INTEGER) AS PathNum FROM TestConfigurationValue inner join PathConfiguration on PathConfiguration.PathNumber = PathNum AND PathConfiguration.MeterType LIKE '"+ metertype+ "%'where TestConfigurationValue.TestRun_ID = ?"},
                {"AdjustFactors", "SELECT * FROM TestConfigurationValue INNER JOIN TestConfigurationValueNameMap ON TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name WHERE TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName='AdjustFactors' ORDER BY TestConfigurationValueNameMap.Sequence" },
                {"GainValue", "SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, PathConfiguration.Label, CAST(SUBSTR(Name,length(Name) - 2,1) AS INTEGER) AS PathNum FROM TestConfigurationValue inner join PathConfiguration on PathConfiguration.PathNumber = PathNum AND PathConfiguration.MeterType LIKE '"+ metertype+ "%'where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValue.Name like 'GainValue_%'"},
                {"DSP", "SELECT * FROM TestConfigurationValue INNER JOIN TestConfigurationValueNameMap ON TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name WHERE TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName='DSP' ORDER BY TestConfigurationValueNameMap.Sequence" },
                {"VModuleParameters", "SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, TestConfigurationValue.Label As TestLabel,TestConfigurationValueNameMap.TestConfigurationValue_Name, TestConfigurationValueNameMap.Display_Name, TestConfigurationValueNameMap.GroupName, TestConfigurationValueNameMap.Sequence FROM TestConfigurationValue INNER JOIN TestConfigurationValueNameMap ON TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name WHERE TestConfigurationValue.TestRun_ID = ? AND TestConfigurationValueNameMap.GroupName = 'VModuleParameters' ORDER BY TestConfigurationValueNameMap.Sequence" },
                {"ConfigurationReportInfo", "select * from ConfigurationReportInfo" },
                {"DetectionSettings", "SELECT       TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, PathConfiguration.Label, TestConfigurationValue.Label As TestLabel, CAST(SUBSTR(Name,length(Name),1) AS INTEGER) AS PathNum FROM TestConfigurationValue inner join PathConfiguration on PathConfiguration.PathNumber = PathNum AND PathConfiguration.MeterType LIKE '"+ metertype+ "%' where TestConfigurationValue.TestRun_ID = ? and ( TestConfigurationValue.Name like 'ZeroCross_%' or TestConfigurationValue.Name like 'InvertSignals_%' or TestConfigurationValue.Name like 'DetectionThreshold_%' or TestConfigurationValue.Name like 'DetectionMethod_%' or TestConfigurationValue.Name like 'DetectionCriteria_%' or TestConfigurationValue.Name like 'VModTimingConstant_%') order by PathNum" },
                {"Temperature", "select * from TestConfigurationValue inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name Where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName = 'Temperature'" },
                {"Pressure", "select * from TestConfigurationValue inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name Where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName = 'Pressure'" },
                {"GainMode", "SELECT TestConfigurationValue.TestRun_ID, TestConfigurationValue.Name, TestConfigurationValue.Value, TestConfigurationValue.Unit, TestConfigurationValue.Label, TestConfigurationValue.Label As TestLabel , CAST(SUBSTR(Name,length(Name),1) AS INTEGER) AS PathNum FROM TestConfigurationValue where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValue.Name like 'GainMode_%'" },
                {"COM", "select * from TestConfigurationValue inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName like 'COM%'" },
                {"FrequencyOutput", "select * from TestConfigurationValue inner join TestConfigurationValueNameMap on TestConfigurationValue.Name = TestConfigurationValueNameMap.TestConfigurationValue_Name where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName like 'FreqOutCh%'" },
                {"DensVisc", "select * from TestConfigurationValue inner join TestConfigurationValueNameMap on TestConfigurationValueNameMap.TestConfigurationValue_Name=TestConfigurationValue.Name where TestConfigurationValue.TestRun_ID=? and TestConfigurationValueNameMap.GroupName='DensVisc' order by TestConfigurationValueNameMap.Sequence " },
                {"GeomCorr", "select * from TestConfigurationValue inner join TestConfigurationValueNameMap on TestConfigurationValueNameMap.TestConfigurationValue_Name = TestConfigurationValue.Name where TestConfigurationValue.TestRun_ID = ? and TestConfigurationValueNameMap.GroupName='GeomCorr' order by TestConfigurationValueNameMap.Sequence "}
               };

            // Removes the data sources of an earlier render so each call starts empty; otherwise
            // the same names would be added again.
            LocalReport.DataSources.Clear();
            try
            {
                // Queries run one at a time in table order. A failure in one skips the remaining
                // queries and their data sources.
                for (int i = 0; i < sqlStrings.GetLength(0); i++)
                {
                    string dataSourceName = sqlStrings[i, 0];
                    string passedDataSourceValue = sqlStrings[i, 1];
                    // Each query gets a fresh DataSet, with constraint checking off while its rows
                    // load.
                    DataSet newDataSet = new DataSet { EnforceConstraints = false };
                    // The using blocks dispose the command and the adapter after each query, while
                    // the connection stays open for reuse by the next one.
                    using (SQLiteCommand sqlite_cmd = new SQLiteCommand(passedDataSourceValue, sqLiteDBConn))
                    using (SQLiteDataAdapter sqLiteAdapter = new SQLiteDataAdapter { SelectCommand = sqlite_cmd })
                    {
                        // Each query has at most one ?, which is bound to the run ID as a 64-bit
                        // integer. ConfigurationReportInfo has none and is read whole.
                        if (passedDataSourceValue.Contains('?'))
                        {
                            sqlite_cmd.Parameters.Add(new SQLiteParameter { Value = testRunID, DbType = DbType.Int64, ParameterName = "?" });
                        }

                        // Fill opens the closed connection for this query and closes it again
                        // afterwards.
                        sqLiteAdapter.Fill(newDataSet);
                    }

                    // Every table the fill produced is added under the query's name; a single
                    // SELECT gives one table.
                    foreach (DataTable dataTable in newDataSet.Tables)
                    {
                        LocalReport.DataSources.Add(new ReportDataSource(dataSourceName, dataTable));
                    }

                }
            }
            finally
            {
                // Runs even when a query throws, and the exception still reaches
                // RenderHealthCareReport.
                sqLiteDBConn.Dispose();
            }
        }
        
        #endregion

    }
}
