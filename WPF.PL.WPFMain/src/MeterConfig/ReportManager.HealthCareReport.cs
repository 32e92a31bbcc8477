/*
 * Writes a multi-page PDF health-check report for one meter instance with iTextSharp and saves it
 * to the path reportname. BuildHealthCareReport first points the shared static fields
 * (ParmTreeManager, SonicUnit, Version28, Preferences, mLanguage) at the test manager's meter,
 * because the shared table helpers read them. It then opens the document and adds sections in a
 * fixed order, separated by MakeNewPage calls: header image and summary with the overall outcome
 * and a signature line; the test list with process conditions and gas composition; chart images
 * taken from imagehash; per-test limit tables; configuration parameter tables; an optional DSP_2
 * page; frequency and analog outputs; and AFB and SFB versions. The instance number i is
 * one-based: live values come from SubMeters[i - 1], while parameter keys embed "I0" followed by
 * i. Any exception inside the try block closes the document and is logged rather than rethrown.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Media.Imaging;
using EvdeNia;
using PrireRia;
using PrireRia.Meters;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Element = iTextSharp.text.Element;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class ReportManager
    {
        /// <summary>
        /// reportname is the output file path, and testmanager carries the meter and the test
        /// results. imagehash maps test keys such as "VOS_Test" to the chart images that
        /// CreateChartImage looks up. processconditions supplies pressure, temperature and line
        /// density with their units. skidflow supplies the AGA10 VOS, the manual VOS and the switch
        /// that chooses between them.
        /// </summary>
        public static void BuildHealthCareReport(string reportname, MasterTestManager testmanager, int i, Hashtable imagehash, ProcessConditions processconditions, ProcessConditionsCalcResults skidflow)
        {
            // These statics are shared with every ReportManager helper, so they must be assigned
            // before any table is built. They stay set to this meter after the method returns.
            ParmTreeManager = testmanager.Meter.ParmTreeManager;
            SonicUnit = testmanager.Meter.Units;
            Version28 = testmanager.Meter.Version28;
            Preferences = testmanager.Meter.Preferences;
            // `as` yields null when the "LangNew" resource is missing or of another type. The
            // first GetText call then throws inside the try and ends in the catch below.
            mLanguage = System.Windows.Application.Current.Resources["LangNew"] as PrireRia.LanguageManagerEx;

            iTextSharp.text.Font basefont = FontFactory.GetFont("Gotham", 6);
            iTextSharp.text.Font catfont = FontFactory.GetFont("Gotham", 8);

            // step 1: creation of a document-object
            iTextSharp.text.Document document = new iTextSharp.text.Document();
            // The document is created before the try so that the catch can close it. File.Create
            // overwrites any existing file at reportname. Errors are logged and swallowed, so
            // callers get no exception from a failed report.
            try
            {
                // declare file + filter
                var fs = File.Create(reportname);
                
                // step 2:
                // we create a writer that listens to the document
                // and directs a PDF-stream to a file
                PdfWriter writer = PdfWriter.GetInstance(document, fs);

                currentwriter = writer;
                // step 3: we open the document
                document.Open();

                writer.PageEvent = new HealthcareReportEvents();

                //0.Header
                PdfPTable table0 = new PdfPTable(1);
                // WriteSelectedRows needs an absolute table width, so TotalWidth is set to 285
                // points here, instead of the WidthPercentage used by the flowing tables.
                table0.TotalWidth = 285f;

                // The header picture is read from the application's pack resources and converted
                // to bytes with GetByteArrayFromBitmapImage, because Image.GetInstance takes raw
                // image data rather than a WPF BitmapImage.
                iTextSharp.text.Image table0Img = iTextSharp.text.Image.GetInstance(GetByteArrayFromBitmapImage(new BitmapImage(new Uri("pack://application:,,,/Pictures/hcreportheader.png"))));
                table0Img.Border = Rectangle.NO_BORDER;

                // The true argument makes iTextSharp scale the image to fit the cell width.
                PdfPCell cell0 = new PdfPCell(table0Img, true);
                cell0.Border = Rectangle.NO_BORDER;
                cell0.PaddingTop = 0;
                cell0.HorizontalAlignment = Element.ALIGN_LEFT;
                cell0.VerticalAlignment = Element.ALIGN_TOP;
                table0.AddCell(cell0);

                // All rows (0 to -1) are drawn directly on the page content at x = 0, 38 points
                // above document.Top and so above the top margin. This is outside the normal flow,
                // so the document's insertion point does not move.
                table0.WriteSelectedRows(0, -1, 0, document.Top+38, writer.DirectContent);

                // Because the header was drawn outside the flow, six blank 10-point paragraphs
                // push the following content below it. Changing the header's height means changing
                // this count.
                for (int k = 0; k < 6; k++)
                {
                    document.Add(new iTextSharp.text.Paragraph(" ") { Font = { Size = 10 } });
                }

                //I.Header
                PdfPTable HTable0 = new PdfPTable(3);
                HTable0.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable0.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable0.WidthPercentage = 100;
                HTable0.SetWidths(new int[] { 45, 10, 45 });

                #region Report Summary
                PdfPTable HTable02 = new PdfPTable(2);
                HTable02.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable02.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable02.WidthPercentage = 100;
                HTable02.SetWidths(new int[] { 50, 50 });
                // The bold 12-point heading takes the first column, and emptyheader fills the
                // second so the row is complete.
                var labelHeader = new iTextSharp.text.Paragraph(mLanguage.GetText("ReportSummary")) { Font = { Size = 12, Color = BaseColor.Black } };
                labelHeader.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable02.AddCell(labelHeader);
                HTable02.AddCell(emptyheader);
                
                // Two single-space cells form one blank row in this two-column table.
                for (int k = 0; k < 2; k++)
                {
                    HTable02.AddCell(new iTextSharp.text.Paragraph(" ") { Font = { Size = 10 } });
                }
                //Report Summary Table
                var now = DateTime.Now;
                // "hh" is the 12-hour clock and "tt" is the current culture's AM/PM designator, so
                // 14:05:09 prints as "02:05:09 PM". Cultures without a designator show no AM/PM
                // part.
                string time = now.ToString("yyyy-MM-dd hh:mm:ss tt");
                // Rows are written in one of two forms. Date and meter name use an empty key with
                // explicit label and value text. Instrument type and body serial number use a
                // parameter key with empty text.
                CreateLabelValue(HTable02, string.Empty, mLanguage.GetText("DateTime"), time, 10, 0, 10);
                CreateLabelValue(HTable02, string.Empty, mLanguage.GetText("MeterIdentification"), testmanager.Meter.Name, 10, 0, 10);
                CreateLabelValue(HTable02, string.Format(@"MeasAppl$I0{0}$Parameter$General$InstrumentType", i), mLanguage.GetText("InstrumentType"), string.Empty, 10, 0, 10);

                // In simulation mode the address line says where the data comes from instead. It
                // shows the localized "LogFile" text when logdata holds at least one item, and the
                // "Simulator" text otherwise, including when logdata is null.
                var ipaddress = testmanager.Meter.IPAddress;
                if (testmanager.Meter.SimulationMode)
                {
                    if (testmanager.Meter.logdata != null &&
                        testmanager.Meter.logdata.DataItems.Count > 0)
                    {
                        ipaddress = mLanguage.GetText("LogFile"); //"Log file";
                    }
                    else
                    {
                        ipaddress = mLanguage.GetText("Simulator"); //"Simulator";
                    }

                }
                CreateLabelValue(HTable02, string.Empty, mLanguage.GetText("MeterIPAddress"), ipaddress, 10, 0, 10);

                CreateLabelValue(HTable02, string.Format(@"MeasAppl$I0{0}$Parameter$SpoolPiece$MeterBodySerialNumber", i), string.Empty, string.Empty, 10, 0, 10);

                // SubMeters is zero-based while i is one-based, so instance 1 reads SubMeters[0]
                // with key "MeasAppl$I01$Results$Vline$Val". A value that parses as a double is
                // reformatted with four decimals and group separators, so 1234.5 becomes
                // "1,234.5000" in an English culture. Anything else is printed as its raw string.
                var vogStr = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Vline$Val", i)].Value.ToString();
                double vog;
                if (double.TryParse(vogStr, out vog))
                {
                    vogStr = vog.ToString("N4");
                }
            
                // The unit comes from the same live-value entry as the number. vogStr and vogUnit
                // are reused later for the Vline row.
                var vogUnit = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Vline$Val", i)].Unit;
                
                CreateLabelValue(HTable02, string.Empty, mLanguage.GetText("VOG"), vogStr + " " + vogUnit, 10, 0, 10);

                // The unit text follows only the meter's Units setting: "US" gives ft/s, and
                // anything else gives m/s. MinimumVelocity itself is printed as stored, with no
                // conversion.
                var unit = testmanager.Meter.Units == "US" ? "ft/s" : "m/s";

                // MinimumVelocity is a string preference. When it parses it is shown with six
                // decimals, so "0.03" becomes "0.030000"; otherwise it is printed verbatim.
                var minVelStr = testmanager.Meter.Preferences.MinimumVelocity;
                double minVel;
                if (double.TryParse(minVelStr, out minVel))
                {
                    minVelStr = minVel.ToString("N6");
                }

                CreateLabelValue(HTable02, string.Empty, mLanguage.GetText("MinVelocity"), minVelStr + " " + unit, 10, 0, 10);

                ((iTextSharp.text.Phrase)new iTextSharp.text.Paragraph()).Add(HTable02);
                // HTable02 becomes the first of HTable0's three cells.
                HTable0.AddCell(HTable02);
                #endregion

                #region Overall Health Status
                PdfPTable HTable03_1 = new PdfPTable(1);
                HTable03_1.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable03_1.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable03_1.WidthPercentage = 100;
                HTable03_1.SetWidths(new int[] { 100 });
                // This table has no cells; it only occupies HTable0's middle column.
                HTable0.AddCell(HTable03_1);

                PdfPTable HTable03 = new PdfPTable(1);
                HTable03.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable03.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable03.WidthPercentage = 100;
                HTable03.SetWidths(new int[] { 100 });

                var labelHeader3 = new iTextSharp.text.Paragraph(mLanguage.GetText("OverallHealthStatus")) { Font = { Size = 12, Color = BaseColor.Black } };
                labelHeader3.Font.SetStyle(iTextSharp.text.Font.BOLD);
                PdfPCell celloverall = new PdfPCell(labelHeader3);
                celloverall.Border = Rectangle.NO_BORDER;
                celloverall.HorizontalAlignment = Element.ALIGN_CENTER;
                HTable03.AddCell(celloverall);

                // Passed with the pass mark is the default, and it is kept for any outcome the
                // switch does not list. NotPerformed reuses the fail icon but has its own text.
                string resulttext = mLanguage.GetText("Passed"); // "Passed";
                BitmapImage resulticon = new BitmapImage(new Uri("pack://application:,,,/Pictures/passmark.png"));

                switch (testmanager.Results.Outcome)
                {
                    case EHealthcareTestOutcome.PASSED:
                        resulticon = new BitmapImage(new Uri("pack://application:,,,/Pictures/passmark.png"));
                        resulttext = mLanguage.GetText("Passed");
                        break;
                    case EHealthcareTestOutcome.WARNING:
                        resulticon = new BitmapImage(new Uri("pack://application:,,,/Pictures/warning.png"));
                        resulttext = mLanguage.GetText("Warning");
                        break;
                    case EHealthcareTestOutcome.FAILED:
                        resulticon = new BitmapImage(new Uri("pack://application:,,,/Pictures/fail.png"));
                        resulttext = mLanguage.GetText("Failed");
                        break;
                    case EHealthcareTestOutcome.NotPerformed:
                        resulticon = new BitmapImage(new Uri("pack://application:,,,/Pictures/fail.png"));
                        resulttext = mLanguage.GetText("NotPerformed");
                        break;
                }
                // The chosen icon is scaled to the cell width, centred, and set 10 points below
                // the heading.
                iTextSharp.text.Image table2Icon = iTextSharp.text.Image.GetInstance(GetByteArrayFromBitmapImage(resulticon));
                table2Icon.Border = Rectangle.NO_BORDER;
                PdfPCell celloverall2 = new PdfPCell(table2Icon, true);
                celloverall2.Border = Rectangle.NO_BORDER;
                
                celloverall2.HorizontalAlignment = Element.ALIGN_CENTER;
                celloverall2.VerticalAlignment = Element.ALIGN_MIDDLE;
                celloverall2.PaddingTop = 10;
                HTable03.AddCell(celloverall2);

                // The outcome text goes under the icon, so heading, icon and text stack in
                // HTable03's single column.
                var resulttext2 = new iTextSharp.text.Paragraph(resulttext) { Font = { Size = 12, Color = BaseColor.Black } };
                resulttext2.Font.SetStyle(iTextSharp.text.Font.BOLD);

                PdfPCell celloverall3 = new PdfPCell(resulttext2);
                celloverall3.Border = Rectangle.NO_BORDER;
                celloverall3.HorizontalAlignment = Element.ALIGN_CENTER;
                HTable03.AddCell(celloverall3);
                HTable0.AddCell(HTable03);
                #endregion

                // HTable0 is the first flowing element, placed below the blank paragraphs.
                document.Add(HTable0);

                // The signature block has a label, six blank 10-point lines of writing space, a
                // bold underline and a caption. These texts are fixed English strings, not lookups
                // through mLanguage.
                var PerformedByP = new Paragraph("Performed By:") { Font = { Size = 12 } };
                document.Add(PerformedByP);
                for (int k = 0; k < 6; k++)
                {
                    document.Add(new iTextSharp.text.Paragraph(" ") { Font = { Size = 10 } });
                }
                var underline1 = new Paragraph("________________________________________") { Font = { Size = 12 } };
                underline1.Font.SetStyle(iTextSharp.text.Font.BOLD);
                document.Add(underline1);
                var underline2 = new Paragraph("Signature") { Font = { Size = 12 } };
                document.Add(underline2);
                MakeNewPage(document);

                //Test Results
                PdfPTable HTable11 = new PdfPTable(2);
                HTable11.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable11.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable11.WidthPercentage = 100;
                HTable11.SetWidths(new int[] { 50, 50 });

                PdfPTable HTable12 = new PdfPTable(2);
                HTable12.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable12.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable12.WidthPercentage = 100;
                HTable12.SetWidths(new int[] { 60, 40 }); //Larger width for first column

                var labelHeader4 = new Paragraph("Test Results") { Font = { Size = 12 } };
                labelHeader4.Font.SetStyle(iTextSharp.text.Font.BOLD);
                // The heading and an empty cell fill the first row. HTable13 starts with two
                // single-space cells so its rows line up with the left column under this heading.
                HTable12.AddCell(labelHeader4);
                HTable12.AddCell("");

                // The left column's order is fixed. Each key is the one under which the test is
                // stored in testmanager.Results.Tests.
                CreateTestResult(HTable12, testmanager, "VOS_Test", mLanguage.GetText("VOSCheck"));
                CreateTestResult(HTable12, testmanager, "Performance_Test", mLanguage.GetText("Performance"));
                CreateTestResult(HTable12, testmanager, "VOSRatio_Test", mLanguage.GetText("VOSPathRatios"));
                CreateTestResult(HTable12, testmanager, "VelocityPathRatio_Test", mLanguage.GetText("VelocityPathRatios"));
                CreateTestResult(HTable12, testmanager, "ProfileFactor_Test", mLanguage.GetText("ProfileFactor"));
                CreateTestResult(HTable12, testmanager, "Asymmetry_Test", mLanguage.GetText("Asymmetry"));
                CreateTestResult(HTable12, testmanager, "SwirlAngle_Test", mLanguage.GetText("SwirlAngle"));
                // Two empty headers add one blank row at the end of the left column.
                HTable12.AddCell(emptyheader);
                HTable12.AddCell(emptyheader);

                //start right column of test results
                var HTable13 = new PdfPTable(2);
                HTable13.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable13.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable13.WidthPercentage = 100;
                HTable13.SetWidths(new int[] { 60, 40 }); //Larger width for first column

                HTable13.AddCell(" ");
                HTable13.AddCell(" ");

                CreateTestResult(HTable13, testmanager, "AGCElevated_Level_Test", mLanguage.GetText("ElevatedAGC"));
                CreateTestResult(HTable13, testmanager, "SNR_Test", mLanguage.GetText("SNR"));
                CreateTestResult(HTable13, testmanager, "AGCRatioAvsB_Test", mLanguage.GetText("AGCRatios"));

                // The three AGC comparison tests are listed only when present in Results.Tests;
                // the other right-column tests are written unconditionally.
                if (testmanager.Results.Tests.ContainsKey("AGCLevel_AxialComparison_Test"))
                    CreateTestResult(HTable13, testmanager, "AGCLevel_AxialComparison_Test", mLanguage.GetText("AxialPathRatio"));
                if (testmanager.Results.Tests.ContainsKey("AGCLevel_DirectComparison_Test"))
                    CreateTestResult(HTable13, testmanager, "AGCLevel_DirectComparison_Test", mLanguage.GetText("DirectPathRatio"));
                if (testmanager.Results.Tests.ContainsKey("AGCLevel_SwirlComparison_Test"))
                    CreateTestResult(HTable13, testmanager, "AGCLevel_SwirlComparison_Test", mLanguage.GetText("SwirlPathRatio"));
                CreateTestResult(HTable13, testmanager, "PeakSkipTransitTime_Test", mLanguage.GetText("PeakSkip"));
                CreateTestResult(HTable13, testmanager, "Turbulence_Test", mLanguage.GetText("Turbulence"));

                //VOS-Performance
                //Path ratios-Velocity part ratios
                HTable11.AddCell(HTable12);
                HTable11.AddCell(HTable13);
                document.Add(HTable11);
                // Three empty headers add spacing between the results and the process and gas
                // titles.
                document.Add(emptyheader);
                document.Add(emptyheader);
                document.Add(emptyheader);

                // The title row uses the same 45/10/45 split as HTableFPLineI below. This centres
                // "ProcessConditions" over the process table and "GasComposition" over the gas
                // table, with an empty middle cell between them.
                PdfPTable HTableFP = new PdfPTable(3);
                HTableFP.HorizontalAlignment = Element.ALIGN_CENTER;
                HTableFP.DefaultCell.Border = Rectangle.NO_BORDER;
                HTableFP.WidthPercentage = 100;
                HTableFP.SetWidths(new int[] { 45, 10, 45 });

                var process = new Paragraph(mLanguage.GetText("ProcessConditions")) { Font = { Size = 10 } };
                process.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTableFP.AddCell(new PdfPCell(process) { HorizontalAlignment = Element.ALIGN_CENTER, Border = Rectangle.NO_BORDER });
                HTableFP.AddCell(emptyheader);

                var gas = new Paragraph(mLanguage.GetText("GasComposition")) { Font = { Size = 10 } };
                gas.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTableFP.AddCell(new PdfPCell(gas) { HorizontalAlignment = Element.ALIGN_CENTER, Border = Rectangle.NO_BORDER });
                document.Add(HTableFP);
                PdfPTable HTableFPLineI = new PdfPTable(3);
                HTableFPLineI.HorizontalAlignment = Element.ALIGN_LEFT;
                HTableFPLineI.DefaultCell.Border = Rectangle.NO_BORDER;
                HTableFPLineI.WidthPercentage = 100;
                HTableFPLineI.SetWidths(new int[] { 45, 10, 45 });
                // Process conditions use label, value and unit columns (40/40/20). A
                // CreateLabelValue followed by a CreateUnit fills each row, and three single-space
                // cells make a blank row.
                PdfPTable HTableFPProcCond = new PdfPTable(3);
                HTableFPProcCond.HorizontalAlignment = Element.ALIGN_LEFT;
                HTableFPProcCond.DefaultCell.Border = Rectangle.NO_BORDER;
                HTableFPProcCond.WidthPercentage = 100;
                HTableFPProcCond.SetWidths(new int[] { 40, 40, 20 });

                // Pressure and temperature are printed with four decimals, so 12.3 becomes
                // "12.3000", and labelled with the units carried in processconditions.
                var ftpressure = processconditions.Pressure;
                string stringftpressure = ftpressure.ToString("N4");
                CreateLabelValue(HTableFPProcCond, "", "PT Pressure", stringftpressure, 0, 0, 10);
                CreateUnit(HTableFPProcCond, "", processconditions.PressureUnit, 0, 0, 10);

                var fttemperature = processconditions.Temperature;
                string stringfttemperature = fttemperature.ToString("N4");
                CreateLabelValue(HTableFPProcCond, "", "TT Temperature", stringfttemperature, 0, 0, 10);
                CreateUnit(HTableFPProcCond, "", processconditions.TemperatureUnit, 0, 0, 10);

                HTableFPProcCond.AddCell(" ");
                HTableFPProcCond.AddCell(" ");
                HTableFPProcCond.AddCell(" ");

                CreateLabelValue(HTableFPProcCond, "", "Line Density", processconditions.LineDensity.ToString("N4"), 0, 0, 10);
                CreateUnit(HTableFPProcCond, "", processconditions.LineDensityUnit, 0, 0, 10);
                HTableFPProcCond.AddCell(" ");
                HTableFPProcCond.AddCell(" ");
                HTableFPProcCond.AddCell(" ");

                // Average VOS goes through the same parse-and-format step. If parsing fails,
                // vosavgStr stays raw and vosavg is 0.
                var vosavgStr = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$VoS_avg$Val", i)].Value.ToString();
                double vosavg;
                if (double.TryParse(vosavgStr, out vosavg))
                {
                    vosavgStr = vosavg.ToString("N4");
                }
            
                var vosavgUnit = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$VoS_avg$Val", i)].Unit;

                // ManualVOSOnOff chooses the reference VOS: the manual value or the AGA10 value
                // from skidflow. Both branches print the reference, the measured VOS and their
                // ratio. The reference is printed with plain ToString, not the four-decimal format
                // used for the measured value.
                if (skidflow.ManualVOSOnOff)
                {
                    CreateLabelValue(HTableFPProcCond, "", "Manual VOS", skidflow.ManualVOS.ToString(), 0, 0, 10);
                    CreateUnit(HTableFPProcCond, "", processconditions.VOSUnit);

                    CreateLabelValue(HTableFPProcCond, "", "Measured VOS", vosavgStr, 0, 0, 10);
                    CreateUnit(HTableFPProcCond, "", vosavgUnit);

                    // The ratio divides by the parsed vosavg, so 400 / 398 prints "1.0050". If the
                    // measured value did not parse, vosavg is 0 and the double division gives
                    // infinity, or NaN when the reference is also 0, instead of throwing.
                    var manualratio = Convert.ToDouble(skidflow.ManualVOS) / vosavg;
                    CreateLabelValue(HTableFPProcCond, "", "Manual/Meas VOS", manualratio.ToString("N4"));
                    CreateUnit(HTableFPProcCond, "", "");                    
                }
                else
                {
                    CreateLabelValue(HTableFPProcCond, "", "AGA10 VOS", skidflow.VOS.ToString(), 0, 0, 10);
                    CreateUnit(HTableFPProcCond, "", processconditions.VOSUnit);

                    CreateLabelValue(HTableFPProcCond, "", "Measured VOS", vosavgStr, 0, 0, 10);
                    CreateUnit(HTableFPProcCond, "", vosavgUnit);

                    // The same ratio is computed with the AGA10 value as the numerator.
                    var agaratio = Convert.ToDouble(skidflow.VOS) / vosavg;
                    CreateLabelValue(HTableFPProcCond, "", "AGA10/Meas VOS", agaratio.ToString("N4"));
                    CreateUnit(HTableFPProcCond, "", "");
                }
                // This blank row separates the VOS rows from the flow values.
                HTableFPProcCond.AddCell(" ");
                HTableFPProcCond.AddCell(" ");
                HTableFPProcCond.AddCell(" ");

                // The line flow rate and the forward and reverse totalizers follow one pattern.
                // Each looks up the live value for instance i, reformats it with four decimals if
                // it parses, and takes its unit from the same entry.
                var volumetric = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Qline$Val", i)].Value.ToString();
                double volumetricDouble;
                if (double.TryParse(volumetric, out volumetricDouble))
                {
                    volumetric = volumetricDouble.ToString("N4");
                }
            
                var volumetricunit = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Qline$Val", i)].Unit;
                var vfsTotal = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Totalizers$FwdVolume$Val", i)].Value.ToString();
                double volumeFwdDouble;
                if (double.TryParse(vfsTotal, out volumeFwdDouble))
                {
                    vfsTotal = volumeFwdDouble.ToString("N4");
                }
                
                var vfsTotalunit = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Totalizers$FwdVolume$Val", i)].Unit;

                var vrsTotal = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Totalizers$RevVolume$Val", i)].Value.ToString();
                double volumeRevDouble;
                if (double.TryParse(vrsTotal, out volumeRevDouble))
                {
                    vrsTotal = volumeRevDouble.ToString("N4");
                }
            
                var vrsTotalunit = testmanager.Meter.SubMeters[i-1].LiveValues[string.Format(@"MeasAppl$I0{0}$Results$Totalizers$RevVolume$Val", i)].Unit;

                // Vline reuses the velocity string and unit read for the summary on the first
                // page.
                CreateLabelValue(HTableFPProcCond, "", "Vline", vogStr, 0, 0, 10);
                
                CreateUnit(HTableFPProcCond, "", vogUnit, 0, 0, 10);

                CreateLabelValue(HTableFPProcCond, "", "Qline", volumetric, 0, 0, 10);
                CreateUnit(HTableFPProcCond, "", volumetricunit, 0, 0, 10);

                CreateLabelValue(HTableFPProcCond, "", "Vm FWD", vfsTotal, 0, 0, 10);
                CreateUnit(HTableFPProcCond, "", vfsTotalunit, 0, 0, 10);

                CreateLabelValue(HTableFPProcCond, "", "Vm Rev", vrsTotal, 0, 0, 10);
                CreateUnit(HTableFPProcCond, "", vrsTotalunit, 0, 0, 10);

                // Gas composition gets its own three-column table with widths 20/40/40, which
                // CreateGasCompTable fills with 21 component rows.
                PdfPTable htableGasPhys= new PdfPTable(3);
                htableGasPhys.HorizontalAlignment = Element.ALIGN_LEFT;
                htableGasPhys.DefaultCell.Border = Rectangle.NO_BORDER;
                htableGasPhys.WidthPercentage = 100;
                htableGasPhys.SetWidths(new int[] { 20, 40, 40 });

                CreateGasCompTable(htableGasPhys);

                // This row holds three cells: process conditions, a blank spacer paragraph in the
                // narrow middle column, and the gas table. It matches the title row above.
                HTableFPLineI.AddCell(HTableFPProcCond);
                HTableFPLineI.AddCell(new iTextSharp.text.Paragraph(" "));
                HTableFPLineI.AddCell(htableGasPhys);
                document.Add(HTableFPLineI);

                MakeNewPage(document);

                //Images
                PdfPTable HTable21 = new PdfPTable(2);
                HTable21.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable21.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable21.WidthPercentage = 100;
                HTable21.SetWidths(new int[] { 50, 50 });

                for (int k = 0; k < 4; k++)
                {
                    HTable21.AddCell(emptyheader);
                }


                CreateChartImage(HTable21, imagehash, "VOS_Test", mLanguage.GetText("VOSCheck"));
                CreateChartImage(HTable21, imagehash, "Performance_Test", mLanguage.GetText("Performance"));
                
                // Eight empty cells make four blank rows between the chart pairs.
                for (int k = 0; k < 8; k++)
                {
                    HTable21.AddCell(emptyheader);
                }

                CreateChartImage(HTable21, imagehash, "VOSRatio_Test", mLanguage.GetText("VOSPathRatios"));
                CreateChartImage(HTable21, imagehash, "VelocityPathRatio_Test", mLanguage.GetText("VelocityPathRatios"));
                
                // The gap before Asymmetry and Swirl Angle is four blank rows only when imagehash
                // holds either profile factor chart, and none otherwise. The profile factor chart
                // itself is placed later, in HTableconditional.
                int extraspace = 8;
                if (!imagehash.Contains("ProfileFactor_Test")
                    && !imagehash.Contains("ProfileFactor_Axial_Swirl_Test"))
                {
                    extraspace = 0;
                }
                for (int k = 0; k < extraspace; k++)
                {
                    HTable21.AddCell(emptyheader);
                }

                CreateChartImage(HTable21, imagehash, "Asymmetry_Test", mLanguage.GetText("Asymmetry"));
                CreateChartImage(HTable21, imagehash, "SwirlAngle_Test", mLanguage.GetText("SwirlAngle"));

                document.Add(HTable21);
                MakeNewPage(document);

                // This single-column table holds the profile factor chart and the AGC ratio chart,
                // each preceded by two blank cells.
                PdfPTable HTableconditional = new PdfPTable(1);
                HTableconditional.HorizontalAlignment = Element.ALIGN_LEFT;
                HTableconditional.DefaultCell.Border = Rectangle.NO_BORDER;
                HTableconditional.WidthPercentage = 100;
                HTableconditional.SetWidths(new int[] { 100 });

                for (int k = 0; k < 2; k++)
                {
                    HTableconditional.AddCell(emptyheader);
                }


                // The plain profile factor chart wins when both keys exist, and the axial-swirl
                // variant is used only as a fallback. With neither key, no chart is added. Both
                // carry the same title.
                if (imagehash.Contains("ProfileFactor_Test"))
                {
                    CreateChartImage(HTableconditional, imagehash, "ProfileFactor_Test", mLanguage.GetText("ProfileFactor"));
                }
                else if (imagehash.Contains("ProfileFactor_Axial_Swirl_Test"))
                {
                    CreateChartImage(HTableconditional, imagehash, "ProfileFactor_Axial_Swirl_Test", mLanguage.GetText("ProfileFactor"));
                }

                for (int k = 0; k < 2; k++)
                {
                    HTableconditional.AddCell(emptyheader);
                }
                

                // The `?? ""` gives an empty title when GetText returns null.
                CreateChartImage(HTableconditional, imagehash, "AGCRatioAvsB_Test", mLanguage.GetText("AGCRatios") ?? "");

                document.Add(HTableconditional);

                //5 paddings
                int count = 0;
                if (testmanager.Meter.SubMeters[i - 1].PathConfigurations.GetPathsByType(ePathType.Axial).Length > 0)
                    count++;
                if (testmanager.Meter.SubMeters[i - 1].PathConfigurations.GetPathsByType(ePathType.Swirl).Length > 0)
                    count++;
                if (testmanager.Meter.SubMeters[i - 1].PathConfigurations.GetPathsByType(ePathType.DirectBelow).Length > 0)
                    count++;

                PdfPTable HTableconditionalthree = new PdfPTable(count);
                HTableconditionalthree.HorizontalAlignment = Element.ALIGN_LEFT;
                HTableconditionalthree.DefaultCell.Border = Rectangle.NO_BORDER;
                HTableconditionalthree.WidthPercentage = 100;

                // 5 × count empty cells always make exactly five blank rows, whatever the column
                // count; with count 2 that is 10 cells.
                int apsace = 5 * count;
                for (int k = 0; k < apsace; k++)
                {
                    HTableconditionalthree.AddCell(emptyheader);
                }


                // Relative widths split the page evenly for one, two or three charts. 33/33/33
                // still gives equal thirds because the widths are proportions.
                if (count == 1)
                    HTableconditionalthree.SetWidths(new int[] {100 });
                else if (count == 2)
                    HTableconditionalthree.SetWidths(new int[] { 50, 50 });
                else if (count == 3)
                    HTableconditionalthree.SetWidths(new int[] { 33, 33, 33 });

                // A chart is added only for a path type that is present, so the number of chart
                // calls equals count. Charts go in axial, direct, swirl order, which differs from
                // the counting order above; count does not depend on that order.
                if (testmanager.Meter.SubMeters[i - 1].PathConfigurations.GetPathsByType(ePathType.Axial).Length > 0)
                    CreateChartImage(HTableconditionalthree, imagehash, "AGCLevel_AxialComparison_Test", mLanguage.GetText("AxialPathRatio"));
                if (testmanager.Meter.SubMeters[i - 1].PathConfigurations.GetPathsByType(ePathType.DirectBelow).Length > 0)
                    CreateChartImage(HTableconditionalthree, imagehash, "AGCLevel_DirectComparison_Test", mLanguage.GetText("DirectPathRatio"));
                if (testmanager.Meter.SubMeters[i - 1].PathConfigurations.GetPathsByType(ePathType.Swirl).Length > 0)
                    CreateChartImage(HTableconditionalthree, imagehash, "AGCLevel_SwirlComparison_Test", mLanguage.GetText("SwirlPathRatio"));
                document.Add(HTableconditionalthree);

                MakeNewPage(document);
                PdfPTable HTableconditionalTwo = new PdfPTable(2);
                HTableconditionalTwo.HorizontalAlignment = Element.ALIGN_LEFT;
                HTableconditionalTwo.DefaultCell.Border = Rectangle.NO_BORDER;
                HTableconditionalTwo.WidthPercentage = 100;
                HTableconditionalTwo.SetWidths(new int[] { 50, 50 });
                for (int k = 0; k < 4; k++)
                {
                    HTableconditionalTwo.AddCell(emptyheader);
                }
                // The ElevatedAGC and SNR charts sit side by side after two blank rows (four cells
                // in two columns).
                CreateChartImage(HTableconditionalTwo, imagehash, "AGCElevated_Level_Test", mLanguage.GetText("ElevatedAGC"));
                CreateChartImage(HTableconditionalTwo, imagehash, "SNR_Test", mLanguage.GetText("SNR"));
                document.Add(HTableconditionalTwo);

                // This single-column table stacks the peak-skip and turbulence charts, each after
                // four blank cells, which are four blank rows in one column.
                PdfPTable HTableconditionalFour = new PdfPTable(1);
                HTableconditionalFour.HorizontalAlignment = Element.ALIGN_LEFT;
                HTableconditionalFour.DefaultCell.Border = Rectangle.NO_BORDER;
                HTableconditionalFour.WidthPercentage = 100;
                HTableconditionalFour.SetWidths(new int[] { 100 }); for (int k = 0; k < 4; k++)
                {
                    HTableconditionalFour.AddCell(emptyheader);
                }
                CreateChartImage(HTableconditionalFour, imagehash, "PeakSkipTransitTime_Test", mLanguage.GetText("PeakSkip"));

                for (int k = 0; k < 4; k++)
                {
                    HTableconditionalFour.AddCell(emptyheader);
                }
                CreateChartImage(HTableconditionalFour, imagehash, "Turbulence_Test", mLanguage.GetText("Turbulence"));
                document.Add(HTableconditionalFour);
                MakeNewPage(document);

                //Limits
                PdfPTable HTable8 = new PdfPTable(5);
                HTable8.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable8.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable8.WidthPercentage = 100;
                HTable8.SetWidths(new int[] { 40, 15, 15, 15, 15 });

                WriteHeaders(HTable8);
                CreateTestItemResults(HTable8, testmanager, "VOS_Test", mLanguage.GetText("VOSCheck"));
                AddEmptyRow(HTable8, 5);
                CreateMultiTestItemResults(HTable8, testmanager, "Performance_Test", mLanguage.GetText("Performance"), mLanguage.GetText("PerformanceHCDetail"));
                AddEmptyRow(HTable8, 5);
                CreateMultiTestItemResults(HTable8, testmanager, "VOSRatio_Test", mLanguage.GetText("VOSPathRatios"), mLanguage.GetText("VOSRatioHCDetail"));
                AddEmptyRow(HTable8, 5);
                CreateMultiTestItemResults(HTable8, testmanager, "VelocityPathRatio_Test", mLanguage.GetText("VelocityPathRatios"), mLanguage.GetText("VelocityPathRatioHCDetail"));
                AddEmptyRow(HTable8, 5);
                CreateMultiTestItemResults(HTable8, testmanager, "ProfileFactor_Test", mLanguage.GetText("ProfileFactor"));
                AddEmptyRow(HTable8, 5);
                CreateMultiTestItemResults(HTable8, testmanager, "Asymmetry_Test", mLanguage.GetText("Asymmetry"));
                AddEmptyRow(HTable8, 5);
                CreateMultiTestItemResults(HTable8, testmanager, "SwirlAngle_Test", mLanguage.GetText("SwirlAngle"));

                document.Add(HTable8);

                MakeNewPage(document);

                // The second limits page covers AGC level, SNR and AGC ratios. The AGC ratio title
                // joins the "AGC" and "AGCRatios" texts with " - ".
                PdfPTable HTable81 = new PdfPTable(5);
                HTable81.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable81.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable81.WidthPercentage = 100;
                HTable81.SetWidths(new int[] { 40, 15, 15, 15, 15 });

                WriteHeaders(HTable81);
                CreateMultiTestItemResults(HTable81, testmanager, "AGCElevated_Level_Test", mLanguage.GetText("ElevatedAGC"));
                AddEmptyRow(HTable81, 5);
                CreateMultiTestItemResults(HTable81, testmanager, "SNR_Test", mLanguage.GetText("SNR"));
                AddEmptyRow(HTable81, 5);
                CreateMultiTestItemResults(HTable81, testmanager, "AGCRatioAvsB_Test", mLanguage.GetText("AGC") +" - "+ mLanguage.GetText("AGCRatios"));
                AddEmptyRow(HTable81, 5);

                document.Add(HTable81);
                MakeNewPage(document);


                PdfPTable HTable811 = new PdfPTable(5);
                HTable811.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable811.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable811.WidthPercentage = 100;
                HTable811.SetWidths(new int[] { 40, 15, 15, 15, 15 });

                WriteHeaders(HTable811);
                // Each AGC comparison is listed only when present, with an empty detail text and
                // its direction label as an extra argument. Its AddEmptyRow sits inside the same
                // if, so a missing test leaves no blank row.
                if (testmanager.Results.Tests.Contains("AGCLevel_AxialComparison_Test"))
                {
                    CreateMultiTestItemResults(HTable811, testmanager, "AGCLevel_AxialComparison_Test", mLanguage.GetText("AGCHCDetail"), string.Empty, mLanguage.GetText("Axial"));
                    AddEmptyRow(HTable811, 5);
                }
                if (testmanager.Results.Tests.Contains("AGCLevel_SwirlComparison_Test"))
                {
                    CreateMultiTestItemResults(HTable811, testmanager, "AGCLevel_SwirlComparison_Test", mLanguage.GetText("AGCHCDetail"), string.Empty, mLanguage.GetText("Swirl"));
                    AddEmptyRow(HTable811, 5);
                }
                if (testmanager.Results.Tests.Contains("AGCLevel_DirectComparison_Test"))
                {
                    CreateMultiTestItemResults(HTable811, testmanager, "AGCLevel_DirectComparison_Test", mLanguage.GetText("AGCHCDetail"), string.Empty, mLanguage.GetText("Direct"));
                    AddEmptyRow(HTable811, 5);
                }
                CreateMultiTestItemResults(HTable811, testmanager, "PeakSkipTransitTime_Test", mLanguage.GetText("PeakSkip"));
                AddEmptyRow(HTable811, 5);
                CreateMultiTestItemResults(HTable811, testmanager, "Turbulence_Test", mLanguage.GetText("Turbulence"));
                document.Add(HTable811);

                MakeNewPage(document);

                // The configuration page has two columns. HTable911 on the left holds spool piece,
                // density/viscosity and profile correction; HTable912 on the right holds DSP,
                // limits and gain.
                PdfPTable HTable91 = new PdfPTable(2);
                HTable91.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable91.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable91.WidthPercentage = 100;
                HTable91.SetWidths(new int[] { 50, 50 });

                PdfPTable HTable911 = new PdfPTable(1);
                HTable911.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable911.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable911.WidthPercentage = 100;
                HTable911.SetWidths(new int[] { 100 });

                var meterconfig = new Paragraph(mLanguage.GetText("SpoolpieceParameters")) { Font = { Size = 12, Color = BaseColor.Blue } };
                meterconfig.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable911.AddCell(meterconfig);

                PdfPTable HTKK = new PdfPTable(3);
                HTKK.HorizontalAlignment = Element.ALIGN_LEFT;
                HTKK.DefaultCell.Border = Rectangle.NO_BORDER;
                HTKK.WidthPercentage = 100;
                HTKK.SetWidths(new int[] { 60, 30, 10 });
                // The spool piece diameter rows use i. CreateSpoolPieceTable,
                // CreateProfileCorrTable, CreateDSPTable and CreateGainTable below take
                // testmanager.IONumber as their instance instead.
                CreateSpoolpieceDiameter(i, HTKK);

                HTable911.AddCell(HTKK);

                PdfPTable HTE = new PdfPTable(4);
                HTE.HorizontalAlignment = Element.ALIGN_LEFT;
                HTE.DefaultCell.Border = Rectangle.NO_BORDER;
                HTE.WidthPercentage = 100;
                HTE.SetWidths(new int[] { 25, 25, 25, 25 });

                CreateSpoolPieceTable(testmanager.Meter, testmanager.IONumber, HTE);

                HTable911.AddCell(HTE);

                HTable911.AddCell(emptyheader);
                

                // Section headings are bold 12-point blue paragraphs with 5 points of left
                // indentation, each added as one cell of the column table.
                var DensityViscosity = new Paragraph(mLanguage.GetText("DensityViscosity")) { Font = { Size = 12, Color = BaseColor.Blue }, IndentationLeft = 5 };
                DensityViscosity.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable911.AddCell(DensityViscosity);

                PdfPTable HTDV = new PdfPTable(3);
                HTDV.HorizontalAlignment = Element.ALIGN_LEFT;
                HTDV.DefaultCell.Border = Rectangle.NO_BORDER;
                HTDV.WidthPercentage = 100;
                HTDV.SetWidths(new int[] { 60, 30, 10 });
                CreateDensViscTable(HTDV);
                HTable911.AddCell(HTDV);

                HTable911.AddCell(emptyheader);

                //Profile Correction Table
                var ProfileCorrection = new Paragraph(mLanguage.GetText("ProfileCorrection")) { Font = { Size = 12, Color = BaseColor.Blue }, IndentationLeft = 5 };
                ProfileCorrection.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable911.AddCell(ProfileCorrection);
                PdfPTable HTPC = new PdfPTable(4);
                HTPC.HorizontalAlignment = Element.ALIGN_LEFT;
                HTPC.DefaultCell.Border = Rectangle.NO_BORDER;
                HTPC.WidthPercentage = 100;
                HTPC.SetWidths(new int[] { 25, 25, 25, 25 });
                CreateProfileCorrTable(testmanager.IONumber, HTPC);
                HTable911.AddCell(HTPC);

                //DSP Settings
                HTable91.AddCell(HTable911);
                PdfPTable HTable912 = new PdfPTable(1);
                HTable912.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable912.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable912.WidthPercentage = 100;
                HTable912.SetWidths(new int[] { 100 });

                var DSPSettings = new Paragraph(mLanguage.GetText("DSP")) { Font = { Size = 12, Color = BaseColor.Blue }, IndentationLeft = 5 };
                DSPSettings.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable912.AddCell(DSPSettings);
                
                PdfPTable HTDSP = new PdfPTable(3);
                HTDSP.HorizontalAlignment = Element.ALIGN_LEFT;
                HTDSP.DefaultCell.Border = Rectangle.NO_BORDER;
                HTDSP.WidthPercentage = 100;
                HTDSP.SetWidths(new int[] { 60, 30, 10 });

                CreateDSPTable(testmanager.IONumber, HTDSP);

                HTable912.AddCell(HTDSP);
                
                HTable912.AddCell(emptyheader);
                

                #region Limits
                var limitHeader = new Paragraph(mLanguage.GetText("LimitHeader")) { Font = { Size = 12, Color = BaseColor.Blue }, IndentationLeft = 5 };
                limitHeader.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable912.AddCell(limitHeader);
                PdfPTable HTLim = new PdfPTable(3);
                HTLim.HorizontalAlignment = Element.ALIGN_LEFT;
                HTLim.DefaultCell.Border = Rectangle.NO_BORDER;
                HTLim.WidthPercentage = 100;
                HTLim.SetWidths(new int[] { 60, 30, 10 });

                // Four VParameter limits for instance i (VoS low and high, VoGraw low and high)
                // are each written as a label/value row followed by the unit for the same key.
                CreateLabelValue(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoSLowLimit", i), "", "");
                CreateUnit(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoSLowLimit", i), "");

                CreateLabelValue(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoSHighLimit", i), "", "");
                CreateUnit(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoSHighLimit", i), "");

                CreateLabelValue(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoGrawLowLimit", i), "", "");
                CreateUnit(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoGrawLowLimit", i), "");

                CreateLabelValue(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoGrawHighLimit", i), "", "");
                CreateUnit(HTLim, string.Format(@"MeasAppl$I0{0}$Parameter$VParameter$VoGrawHighLimit", i), "");

                HTable912.AddCell(HTLim);
                HTable912.AddCell(emptyheader);
                #endregion
                #region Gain
                var gainHeader = new Paragraph(mLanguage.GetText("Gain")) { Font = { Size = 12, Color = BaseColor.Blue }, IndentationLeft = 5 };
                gainHeader.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable912.AddCell(gainHeader);
                PdfPTable HTG = new PdfPTable(4);
                HTG.HorizontalAlignment = Element.ALIGN_LEFT;
                HTG.DefaultCell.Border = Rectangle.NO_BORDER;
                HTG.WidthPercentage = 100;
                HTG.SetWidths(new int[] { 25, 25, 25, 25 });
                CreateGainTable(testmanager.IONumber, emptyheader, HTG);
                HTable912.AddCell(HTG);

                HTable91.AddCell(HTable912);

                #endregion

                // HTable91 is added only after both of its column tables have been filled.
                document.Add(HTable91);

                document.Add(emptyheader);
                document.Add(emptyheader);

                var detectionSettings = new Paragraph(mLanguage.GetText("DetectionSettings")) { Font = { Size = 12, Color = BaseColor.Blue } };
                detectionSettings.Font.SetStyle(iTextSharp.text.Font.BOLD);
                document.Add(detectionSettings);

                
                // Detection settings use six columns with relative widths 9/15/13/18/16/14.
                // DefaultCell alignment is set to right, so content added through AddCell as plain
                // text, phrases or tables is right-aligned, while cells passed in as PdfPCell keep
                // their own alignment.
                PdfPTable HTable9 = new PdfPTable(6);
                HTable9.HorizontalAlignment = Element.ALIGN_RIGHT;
                HTable9.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable9.WidthPercentage = 100;
                HTable9.SetWidths(new int[] { 9, 15, 13, 18, 16, 14 });
                HTable9.DefaultCell.HorizontalAlignment = Element.ALIGN_RIGHT; //reset to right align

                CreateDetectionSettingsTable(testmanager.Meter, testmanager.IONumber,HTable9);
                
                document.Add(HTable9);
                MakeNewPage(document);
                // The next page is again two columns. HTable911m on the left holds the adjustment,
                // combination, weighting/FT, temperature/pressure and wet gas filter tables.
                // HTable913 on the right holds the linearization, geometry correction and COM port
                // tables.
                PdfPTable HTable912m = new PdfPTable(2);
                HTable912m.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable912m.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable912m.WidthPercentage = 100;
                HTable912m.SetWidths(new int[] { 50, 50 });

                PdfPTable HTable911m = new PdfPTable(1);
                HTable911m.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable911m.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable911m.WidthPercentage = 100;
                HTable911m.SetWidths(new int[] { 100 });

                var adjlinearizationparams = new Paragraph("Adjustment and Linearization Parameters") { Font = { Size = 12, Color = BaseColor.Blue } };
                adjlinearizationparams.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable911m.AddCell(adjlinearizationparams);

                PdfPTable HTF = new PdfPTable(3);
                HTF.HorizontalAlignment = Element.ALIGN_LEFT;
                HTF.DefaultCell.Border = Rectangle.NO_BORDER;
                HTF.WidthPercentage = 100;
                HTF.SetWidths(new int[] { 50, 40, 10 });
                CreateAdjustmentTable(i, emptyheader, HTF);
                HTable911m.AddCell(HTF);

                var combparams = new Paragraph("Combination Parameters") { Font = { Size = 10, Color = BaseColor.Blue } };
                HTable911m.AddCell(combparams);

                PdfPTable HTFt = new PdfPTable(2);
                HTFt.HorizontalAlignment = Element.ALIGN_LEFT;
                HTFt.DefaultCell.Border = Rectangle.NO_BORDER;
                HTFt.WidthPercentage = 100;
                // This 50/50 table holds the CombiMethod row, then the "Weighting Factors" and "FT
                // Factors" titles as one row. Each title therefore spans two of paramstable's four
                // 25 % columns below.
                HTFt.SetWidths(new int[] { 50, 50 });

                CreateLabelValue(HTFt, string.Format(@"MeasAppl$I0{0}$Parameter$CalParameter$CombiMethod", i), "", "");

                var weightingfactors = new Paragraph("Weighting Factors") { Font = { Size = 10, Color = BaseColor.Blue } };
                HTFt.AddCell(weightingfactors);

                var ftfactors = new Paragraph("FT Factors") { Font = { Size = 10, Color = BaseColor.Blue } };
                HTFt.AddCell(ftfactors);

                HTable911m.AddCell(HTFt);


                PdfPTable paramstable = new PdfPTable(4);
                paramstable.HorizontalAlignment = Element.ALIGN_LEFT;
                paramstable.DefaultCell.Border = Rectangle.NO_BORDER;
                paramstable.WidthPercentage = 100;
                paramstable.SetWidths(new int[] { 25, 25, 25, 25 });
                CreateWeightingFTTable(i, paramstable);
                HTable911m.AddCell(paramstable);

                var temppreseesure = new Paragraph(mLanguage.GetText("BodyTemperaturePressure")) { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
                temppreseesure.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable911m.AddCell(temppreseesure);
                Paragraph indentParagraph = new Paragraph { IndentationLeft = 25 };

                // Temperature and pressure share one three-column table. Each bold subtitle plus
                // two empty headers completes a row before that quantity's rows are written.
                PdfPTable transparamstable = new PdfPTable(3);
                transparamstable.HorizontalAlignment = Element.ALIGN_LEFT;
                transparamstable.DefaultCell.Border = Rectangle.NO_BORDER;
                transparamstable.WidthPercentage = 100;
                transparamstable.SetWidths(new int[] { 60, 30, 10 });
                var tempparam = new Paragraph(mLanguage.GetText("Temperature")) { Font = { Size = 10 } };
                tempparam.Font.SetStyle(iTextSharp.text.Font.BOLD);
                transparamstable.AddCell(tempparam);
                transparamstable.AddCell(emptyheader);
                transparamstable.AddCell(emptyheader);
                CreateTemperatureTable(i, transparamstable);

                var presparam = new Paragraph("Pressure") { Font = { Size = 10 } };
                presparam.Font.SetStyle(iTextSharp.text.Font.BOLD);
                transparamstable.AddCell(presparam);
                transparamstable.AddCell(emptyheader);
                transparamstable.AddCell(emptyheader);
                CreatePressureTable(i, transparamstable);
                HTable911m.AddCell(transparamstable);

                var filterlimits = new Paragraph("Wet Gas Filter Limits") { Font = { Size = 12, Color = BaseColor.Blue } };
                filterlimits.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable911m.AddCell(filterlimits);

                PdfPTable wetgastable = new PdfPTable(5);
                wetgastable.HorizontalAlignment = Element.ALIGN_LEFT;
                wetgastable.DefaultCell.Border = Rectangle.NO_BORDER;
                wetgastable.WidthPercentage = 100;
                wetgastable.SetWidths(new int[] { 35, 15, 0, 25, 25 });
                CreateWetGasTable(i, wetgastable);
                HTable911m.AddCell(wetgastable);

                HTable912m.AddCell(HTable911m);

                PdfPTable HTable913 = new PdfPTable(1);
                HTable913.HorizontalAlignment = Element.ALIGN_LEFT;
                HTable913.DefaultCell.Border = Rectangle.NO_BORDER;
                HTable913.WidthPercentage = 100;
                HTable913.SetWidths(new int[] { 100 });

                HTable913.AddCell(emptyheader);

                // CreateLinearizationTable fills two tables in one call, the three-column sj and
                // the two-column sj2, which are then stacked in HTable913.
                PdfPTable sj = new PdfPTable(3);
                sj.HorizontalAlignment = Element.ALIGN_LEFT;
                sj.DefaultCell.Border = Rectangle.NO_BORDER;
                sj.WidthPercentage = 100;
                sj.SetWidths(new int[] { 50, 40, 10 });
                PdfPTable sj2 = new PdfPTable(2);
                sj2.HorizontalAlignment = Element.ALIGN_LEFT;
                sj2.DefaultCell.Border = Rectangle.NO_BORDER;
                sj2.WidthPercentage = 100;
                sj2.SetWidths(new int[] { 50, 50 });

                CreateLinearizationTable(i, sj, sj2);
                HTable913.AddCell(sj);
                HTable913.AddCell(sj2);

                var geomcorr = new Paragraph(mLanguage.GetText("GeomertyCorrectionOnOff")) { Font = { Size = 12, Color = BaseColor.Blue } };
                geomcorr.Font.SetStyle(iTextSharp.text.Font.BOLD);
                HTable913.AddCell(geomcorr);

                // sj is reassigned to a new table for each further block. Tables already added
                // keep their content, because nothing writes to them after the variable moves on.
                sj = new PdfPTable(3);
                sj.HorizontalAlignment = Element.ALIGN_LEFT;
                sj.DefaultCell.Border = Rectangle.NO_BORDER;
                sj.WidthPercentage = 100;
                sj.SetWidths(new int[] { 60, 30, 10 });
                CreateGeomCorrectionTable(i, sj);
                HTable913.AddCell(sj);
                sj = new PdfPTable(2);
                sj.HorizontalAlignment = Element.ALIGN_LEFT;
                sj.DefaultCell.Border = Rectangle.NO_BORDER;
                sj.WidthPercentage = 100;
                sj.SetWidths(new int[] { 40, 60});
                CreateGeomCorrectionInputTable(i, sj);
                HTable913.AddCell(sj);

                sj = new PdfPTable(3);
                sj.HorizontalAlignment = Element.ALIGN_LEFT;
                sj.DefaultCell.Border = Rectangle.NO_BORDER;
                sj.WidthPercentage = 100;
                sj.SetWidths(new int[] { 30, 30, 30});
                CreateComPortTable(sj, i, true);
                HTable913.AddCell(sj);

                HTable912m.AddCell(HTable913);

                document.Add(HTable912m);
                MakeNewPage(document);

                // The DSP_2 page and the page break after it are added only when CompareVersions
                // with version 3.0 returns true for this meter.
                if (PrireRia.Utils.Utils.CompareVersions(testmanager.Meter, new Version("3.0"), true))
                {
                    MakeDSP2Page(i, document);
                    MakeNewPage(document);
                }

                #region FO
                var frequencyoutput = new Paragraph("Frequency Output") { Font = { Size = 12, Color = BaseColor.Blue } };
                frequencyoutput.Font.SetStyle(iTextSharp.text.Font.BOLD);
                document.Add(frequencyoutput);

                // Titles for frequency outputs 1 and 2 form one two-column row.
                // CreateFrequencyTable then fills the two columns below, first for output 1 and
                // then for output 2.
                PdfPTable foline = new PdfPTable(2);
                foline.HorizontalAlignment = Element.ALIGN_LEFT;
                foline.DefaultCell.Border = Rectangle.NO_BORDER;
                foline.WidthPercentage = 100;
                foline.SetWidths(new int[] { 50, 50 });

                var freq1 = new Paragraph(mLanguage.GetText("FreqOutput1")) { Font = { Size = 10 } };
                freq1.Font.SetStyle(iTextSharp.text.Font.BOLD);

                var freq2 = new Paragraph(mLanguage.GetText("FreqOutput2")) { Font = { Size = 10 } };
                freq2.Font.SetStyle(iTextSharp.text.Font.BOLD);

                foline.AddCell(new PdfPCell(freq1) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
                foline.AddCell(new PdfPCell(freq2) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });

                document.Add(foline);

                PdfPTable fo = new PdfPTable(2);
                fo.HorizontalAlignment = Element.ALIGN_LEFT;
                fo.DefaultCell.Border = Rectangle.NO_BORDER;
                fo.WidthPercentage = 100;
                fo.SetWidths(new int[] { 50, 50 });
                fo.SpacingAfter = 5;
                CreateFrequencyTable(fo, 1);
                CreateFrequencyTable(fo, 2);
                document.Add(fo);

                //Analog/Digital
                var analogdigital = new Paragraph("Analog/Digital") { Font = { Size = 12, Color = BaseColor.Blue } };
                analogdigital.Font.SetStyle(iTextSharp.text.Font.BOLD);
                document.Add(analogdigital);

                PdfPTable analog = new PdfPTable(2);
                analog.HorizontalAlignment = Element.ALIGN_LEFT;
                analog.DefaultCell.Border = Rectangle.NO_BORDER;
                analog.WidthPercentage = 100;
                analog.SetWidths(new int[] { 50, 50 });

                // Analog/digital outputs 1 and 2 use the same two-column arrangement.
                AddAnalogTable(analog, 1);
                AddAnalogTable(analog, 2);

                document.Add(analog);
                #endregion
                #region AFB/SFB
                MakeNewPage(document);

                var afbsfb = new Paragraph(mLanguage.GetText("AFB Versions")) { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
                afbsfb.Font.SetStyle(iTextSharp.text.Font.BOLD);
                document.Add(afbsfb);

                // AFB and SFB entries share one three-column table: a bold header row, then one
                // row per entry with name, version and HexCRC, AFBs first and SFBs after. Each
                // text is passed through GetText.
                PdfPTable afb = new PdfPTable(3);
                afb.HorizontalAlignment = Element.ALIGN_LEFT;
                afb.DefaultCell.Border = Rectangle.NO_BORDER;
                afb.WidthPercentage = 100;
                afb.SetWidths(new int[] { 34, 33, 33 });

                Paragraph indent = new Paragraph { IndentationLeft = 25 };
                var param = new Paragraph(mLanguage.GetText("HeaderName")) { Font = { Size = 10 } };
                param.Font.SetStyle(iTextSharp.text.Font.BOLD);

                var value = new Paragraph(mLanguage.GetText("ValueText")) { Font = { Size = 10 } };
                value.Font.SetStyle(iTextSharp.text.Font.BOLD);

                var checksum = new Paragraph(mLanguage.GetText("AFBChecksum")) { Font = { Size = 10 } };
                checksum.Font.SetStyle(iTextSharp.text.Font.BOLD);

                afb.AddCell(new PdfPCell(param) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                afb.AddCell(new PdfPCell(value) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                afb.AddCell(new PdfPCell(checksum) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });

                foreach (var fname in testmanager.Meter.AFBs)
                {
                    afb.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(fname.Name)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                    afb.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(fname.Version)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                    afb.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(fname.HexCRC)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                }

                foreach (var fname in testmanager.Meter.SFBs)
                {
                    afb.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(fname.Name)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                    afb.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(fname.Version)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                    afb.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(fname.HexCRC)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                }

                // The table is wrapped in a paragraph with 25 points of left indentation before it
                // is added to the document.
                indent.Add(afb);
                document.Add(indent);

                #endregion

                // step 5: we close the document
                document.Close();

            }
            catch (Exception ex)
            {
                // On failure the document is still closed and the exception is logged through
                // WriteException. The file created at reportname is not removed, so it can hold a
                // partly written report.
                document.Close();
                PrireRia.Utils.Utils.WriteException(ex);
            }
        }
    }
}
