/*
 * Holds the shared static state and low-level cell builders for the PDF reports, plus the page and
 * cell event classes that iText calls during layout. The static colour pairs feed
 * ColorTestCellEvent, which fills a cell background with a vertical gradient when the cell is
 * drawn. The Create* helpers build borderless label, value and unit cells from a parameter path,
 * using explicit text when it is given and otherwise looking it up through GetParmItemLabel,
 * GetParmItemValue and GetParmItemUnit. HealthcareReportEvents draws a page header when each page
 * starts. ConfigurationReportEvents draws a footer with a timestamp, serial number and page count
 * when each page ends.
 */
using System;
using System.Windows.Media.Imaging;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PrireRia.Parm;
using PrireRia;
using PrireRia.Utils;
using Utils = PrireRia.Utils;


namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class ReportManager
    {
        /// <summary>
        /// A 10 pt paragraph holding a single space. Callers add it as a filler cell when a value
        /// should stay blank but the row still needs its cell.
        /// </summary>
        static iTextSharp.text.Paragraph emptyheader = new iTextSharp.text.Paragraph(" ") { Font = { Size = 10f } };

        /// <summary>
        /// Each start/end pair is handed to ColorTestCellEvent. Every pair starts at white (255,
        /// 255, 255) and ends at its own tint, so a shaded cell fades from white at the top to that
        /// tint at the bottom.
        /// </summary>
        static BaseColor startpass = new BaseColor(255, 255, 255);
        static BaseColor endpass = new BaseColor(209, 255, 193);

        static BaseColor startwarning = new BaseColor(255, 255, 255);
        static BaseColor endwarning = new BaseColor(254, 243, 212);

        static BaseColor startfail = new BaseColor(255, 255, 255);
        static BaseColor endfail = new BaseColor(255, 160, 160);

        static BaseColor startnotperf = new BaseColor(255, 255, 255);
        static BaseColor endnotperf = new BaseColor(214, 214, 214);

        static BaseColor startrow = new BaseColor(255, 255, 255);
        static BaseColor endrow = new BaseColor(239, 236, 244);

        static BaseColor startrowheader = new BaseColor(255, 255, 255);
        static BaseColor endrowheader = new BaseColor(253, 235, 220);

        static float standardheightdiff = 3;
        static int standardpaddingleft = 15;

        /// <summary>
        /// Adds a five-column block for a test with several results. It writes a header row first
        /// (label, descriptor, three blanks), then one row per calculated result: name, high limit,
        /// low limit, value and sub-outcome. Nothing is written unless the test exists and has
        /// CalculatedResults.
        /// </summary>
        static void CreateMultiTestItemResults(PdfPTable table, EvdeNia.MasterTestManager testmanager, string testname, string testnamelabel, string itemlabel = "", string titledescriptor = "")
        {
            // The && short-circuits, so the cast to HealthCareMultiOutcomeTest and the
            // CalculatedResults read only happen for a name that Contains has found.
            if (testmanager.Results.Tests.Contains(testname) && ((EvdeNia.HealthCareMultiOutcomeTest)testmanager.Results.Tests[testname]).CalculatedResults != null)
            {
                Paragraph newparagraph = new Paragraph(testnamelabel) { Font = { Size = 10 } };
                newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                PdfPCell newcell = new PdfPCell(newparagraph) { Border = Rectangle.NO_BORDER };
                ColorTestCellEvent cellevent = new ColorTestCellEvent(currentwriter, startrowheader, endrowheader);
                newcell.CellEvent = cellevent;
                table.AddCell(newcell);

                newparagraph = new Paragraph(titledescriptor) { Font = { Size = 10 } };
                newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                newcell = new PdfPCell(newparagraph) { Border = Rectangle.NO_BORDER };
                cellevent = new ColorTestCellEvent(currentwriter, startrowheader, endrowheader);
                newcell.CellEvent = cellevent;
                table.AddCell(newcell);

                // One blank shaded cell object is added three times to finish the five-cell header
                // row.
                newcell = new PdfPCell(new Paragraph("")) { Border = Rectangle.NO_BORDER };
                cellevent = new ColorTestCellEvent(currentwriter, startrowheader, endrowheader);
                newcell.CellEvent = cellevent;
                table.AddCell(newcell);
                table.AddCell(newcell);
                table.AddCell(newcell);

                EvdeNia.HealthCareMultiOutcomeTest test = (EvdeNia.HealthCareMultiOutcomeTest)testmanager.Results.Tests[testname];

                int subresultcounter = 0;
                for (int counter = 0
                    ; counter < test.CalculatedResults.Length
                    ; counter++)
                {
                    // For Performance_Test the loop jumps from index 0 to index 1, so the first
                    // calculated result is never printed.
                    if (testname == "Performance_Test" && counter == 0)
                    {
                        counter++;
                    }


                    string resultname = string.Empty;
                    switch (testname)
                    {
                        case "SNR_Test":
                        case "AGCElevated_Level_Test":
                            // itemlabel is prefixed after the line breaks are removed and only the
                            // result name is trimmed, because the method chain binds before the +.
                            resultname = itemlabel + test.ResultNames[counter].Replace("\r\n", string.Empty).Trim();
                            // A dash goes before the last character, so "PathA" becomes "Path-A".
                            // A name that is empty after trimming, with no itemlabel, would make
                            // Insert throw.
                            resultname=resultname.Insert(resultname.Length-1,"-");
                            break;

                        case "AGCLevel_AxialComparison_Test":
                        case "AGCLevel_SwirlComparison_Test":
                        case "AGCLevel_DirectComparison_Test":
                            // In the comparison tests the line break becomes a slash, so
                            // "Axial\r\nSwirl" prints as "Axial/Swirl".
                            resultname = itemlabel + test.ResultNames[counter].Replace("\r\n", "/").Trim();
                            break;

                        default:
                            resultname = itemlabel + test.ResultNames[counter].Replace("\r\n", string.Empty).Trim();
                            break;
                    }
                    

                    newparagraph = new Paragraph(resultname) { Font = { Size = 10 } };
                    newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER };
                    cellevent = new ColorTestCellEvent(currentwriter, startrow, endrow);
                    newcell.CellEvent = cellevent;
                    table.AddCell(newcell);

                    // Every result row repeats Limits[0]. A NaN limit is printed as an empty cell
                    // rather than as a number.
                    string highlimit = test.Limits[0].HighLimit.ToString() == "NaN" ? string.Empty : test.Limits[0].HighLimit.ToString("N6");
                    string lowlimit = test.Limits[0].LowLimit.ToString() == "NaN" ? string.Empty : test.Limits[0].LowLimit.ToString("N6");

                    newparagraph = new Paragraph(highlimit) { Font = { Size = 10 } };
                    newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                    cellevent = new ColorTestCellEvent(currentwriter, startrow, endrow);
                    newcell.CellEvent = cellevent;
                    table.AddCell(newcell);


                    newparagraph = new Paragraph(lowlimit) { Font = { Size = 10 } };
                    newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                    cellevent = new ColorTestCellEvent(currentwriter, startrow, endrow);
                    newcell.CellEvent = cellevent;
                    table.AddCell(newcell);

                    newcell = new PdfPCell(new Paragraph(test.CalculatedResults[counter].ToString("N4")) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                    cellevent = new ColorTestCellEvent(currentwriter, startrow, endrow);
                    newcell.CellEvent = cellevent;
                    table.AddCell(newcell);

                    // For Performance_Test, result k is paired with SubOutcomes[k - 1]. With four
                    // results, rows 1, 2 and 3 use sub-outcomes 0, 1 and 2. Every other test uses
                    // matching indices.
                    if (testname == "Performance_Test")
                    {
                        subresultcounter = counter - 1;
                    }
                    else
                    {
                        subresultcounter = counter;
                    }
                    // An outcome outside the four listed cases adds no cell, so that row ends up
                    // one cell short.
                    switch (test.SubOutcomes[subresultcounter])
                    {

                        case EvdeNia.EHealthcareTestOutcome.PASSED:
                            newparagraph = new Paragraph(mLanguage.GetText("Passed")) { Font = { Size = 10 } };
                            newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                            newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                            cellevent = new ColorTestCellEvent(currentwriter, startpass, endpass);
                            newcell.CellEvent = cellevent;
                            table.AddCell(newcell);
                            break;

                        case EvdeNia.EHealthcareTestOutcome.WARNING:
                            newparagraph = new Paragraph(mLanguage.GetText("Warning")) { Font = { Size = 10 } };
                            newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                            newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                            cellevent = new ColorTestCellEvent(currentwriter, startwarning, endwarning);
                            newcell.CellEvent = cellevent;
                            table.AddCell(newcell);
                            break;

                        case EvdeNia.EHealthcareTestOutcome.FAILED:
                            newparagraph = new Paragraph(mLanguage.GetText("Failed")) { Font = { Size = 10 } };
                            newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                            newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                            cellevent = new ColorTestCellEvent(currentwriter, startfail, endfail);
                            newcell.CellEvent = cellevent;
                            table.AddCell(newcell);
                            break;

                        case EvdeNia.EHealthcareTestOutcome.NotPerformed:
                            newparagraph = new Paragraph(mLanguage.GetText("NotPerformed")) { Font = { Size = 10 } };
                            newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                            newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                            cellevent = new ColorTestCellEvent(currentwriter, startnotperf, endnotperf);
                            newcell.CellEvent = cellevent;
                            table.AddCell(newcell);
                            break;

                    }



                }

            }

        }


        /// <summary>
        /// Adds a two-cell row with the label and the overall outcome of a single-result test, and
        /// an empty testname adds nothing. Unlike CreateMultiTestItemResults there is no Contains
        /// check, so a non-empty testname must name a test in Results.Tests.
        /// </summary>
        static void CreateTestResult(PdfPTable table, EvdeNia.MasterTestManager testmanager, string testname, string testnamelabel)
        {
            if (testname != string.Empty)
            {
                Paragraph ghostparagraph = new Paragraph(testnamelabel) { Font = { Size = 10 } };
                // The label is added straight from a Paragraph, so it takes the table's
                // DefaultCell settings and is not forced borderless like the outcome cell.
                table.AddCell(ghostparagraph);

                // These placeholders are replaced in every matching case. An outcome outside the
                // four cases leaves the row with only its label.
                Paragraph newparagraph = new Paragraph() { Font = { Size = 8 } };
                EvdeNia.EHealthcareTestOutcome testoutcome = ((EvdeNia.HealthCareTest)testmanager.Results.Tests[testname]).Outcome;
                PdfPCell newcell = new PdfPCell();

                switch (testoutcome)
                {
                    
                    case EvdeNia.EHealthcareTestOutcome.PASSED:
                        newparagraph = new Paragraph(mLanguage.GetText("Passed")) { Font = { Size = 10 } };
                        newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                        newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                        newcell.CellEvent = new ColorTestCellEvent(currentwriter, startpass, endpass);                        
                        table.AddCell(newcell);
                        break;

                    case EvdeNia.EHealthcareTestOutcome.WARNING:
                        newparagraph = new Paragraph(mLanguage.GetText("Warning")) { Font = { Size = 10 } };
                        newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                        newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                        newcell.CellEvent = new ColorTestCellEvent(currentwriter, startwarning, endwarning);
                        table.AddCell(newcell);
                        break;

                    case EvdeNia.EHealthcareTestOutcome.FAILED:
                        newparagraph = new Paragraph(mLanguage.GetText("Failed")) { Font = { Size = 10 } };
                        newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                        newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                        newcell.CellEvent = new ColorTestCellEvent(currentwriter, startfail, endfail);
                        table.AddCell(newcell);
                        break;

                    case EvdeNia.EHealthcareTestOutcome.NotPerformed:
                        newparagraph = new Paragraph(mLanguage.GetText("NotPerformed")) { Font = { Size = 10 } };
                        newparagraph.Font.SetStyle(iTextSharp.text.Font.BOLD);
                        newcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, Border = Rectangle.NO_BORDER };
                        newcell.CellEvent = new ColorTestCellEvent(currentwriter, startnotperf, endnotperf);
                        table.AddCell(newcell);
                        break;

                }

            }


        }
 


        /// <summary>
        /// Adds three borderless cells: a label, a gas name and a value. Each empty argument falls
        /// back to a lookup on parpath. The label falls back to the item name, and both the gas
        /// name and the value fall back to the item value. padding sets the top padding of all
        /// three cells.
        /// </summary>
        static void CreateGasCompLabelValue(PdfPTable tabletoaddto, string parpath, string labelvalue = "", string gasname = "", string value = "", float padding = 0)
        {
            Paragraph newparagraph;

            if (labelvalue == string.Empty)
            {
                newparagraph = new Paragraph(GetParmItemLabel(parpath)) { Font = { Size = 10 } };
            }
            else
            {
                newparagraph = new Paragraph(labelvalue) { Font = { Size = 10 } };
            }
            PdfPCell labelcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = 0, Border = Rectangle.NO_BORDER, };
            labelcell.PaddingTop = padding;
            tabletoaddto.AddCell(labelcell);

            if (gasname == string.Empty)
            {
                newparagraph = new Paragraph(GetParmItemValue(parpath)) { Font = { Size = 10 } };
            }
            else
            {
                newparagraph = new Paragraph(gasname) { Font = { Size = 10 } };
            }
            PdfPCell itemnamecell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = 0, Border = Rectangle.NO_BORDER };
            itemnamecell.PaddingTop = padding;
            tabletoaddto.AddCell(itemnamecell);

            if (value == string.Empty)
            {
                // A looked-up value gets " %" appended, so "85.2" becomes "85.2 %". An explicit
                // value is printed exactly as passed.
                newparagraph = new Paragraph(GetParmItemValue(parpath)+" %") { Font = { Size = 10 } };
            }
            else
            {
                newparagraph = new Paragraph(value) { Font = { Size = 10 } };
            }
            PdfPCell itemvaluecell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = 0, Border = Rectangle.NO_BORDER };
            itemvaluecell.PaddingTop = padding;
            tabletoaddto.AddCell(itemvaluecell);
        }
        /// <summary>
        /// Adds a left-aligned label cell and a right-aligned value cell. Each empty argument is
        /// looked up on parpath, and when both labelvalue and value are given, parpath is never
        /// read. padding applies to the top of both cells, and size sets both fonts.
        /// </summary>
        static void CreateLabelValue(PdfPTable tabletoaddto, string parpath, string labelvalue = "", string value = "", float padding = 0, int paddingleft = 0, int size = 10)
        {
            Paragraph newparagraph;

            if (labelvalue == string.Empty)
            {
                newparagraph = new Paragraph(GetParmItemLabel(parpath)) { Font = { Size = size } };
            }
            else
            {
                newparagraph = new Paragraph(labelvalue) { Font = { Size = size } };
            }
            PdfPCell labelcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = 0, Border = Rectangle.NO_BORDER };
            labelcell.PaddingTop = padding;
            // Left padding is applied to the label cell only, so the value column stays
            // right-aligned to the table edge.
            labelcell.PaddingLeft = paddingleft;
            tabletoaddto.AddCell(labelcell);

            if (value == string.Empty)
            {
                newparagraph = new Paragraph(GetParmItemValue(parpath)) { Font = { Size = size } };
            }
            else
            {
                newparagraph = new Paragraph(value) { Font = { Size = size } };
            }
            PdfPCell itemvaluecell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = 0, Border = Rectangle.NO_BORDER };
            itemvaluecell.PaddingTop = padding;
            tabletoaddto.AddCell(itemvaluecell);
        }
        /// <summary>
        /// Adds one right-aligned unit cell. An empty unit is looked up on parpath.
        /// </summary>
        static void CreateUnit(PdfPTable tabletoaddto, string parpath, string unit = "", float padding = 0, int indentleft = 0, int size = 10)
        {
            Paragraph newparagraph;

            if (unit == string.Empty)
            {
                // indentleft indents the paragraph inside the cell; it is not cell padding.
                newparagraph = new Paragraph(GetParmItemUnit(parpath)) { Font = { Size = size }, IndentationLeft = indentleft };
            }
            else
            {
                newparagraph = new Paragraph(unit) { Font = { Size = size }, IndentationLeft = indentleft };
            }
            PdfPCell itemunitcell = new PdfPCell(newparagraph) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = 0, Border = Rectangle.NO_BORDER };
            itemunitcell.PaddingTop = padding;
            tabletoaddto.AddCell(itemunitcell);
        }
        /// <summary>
        /// Returns the Name of the item at parpath in Listofparmitems, or an empty string when the
        /// lookup yields null.
        /// </summary>
        static string GetParmItemLabel(string parpath)
        {
            string itemlabel = string.Empty;
            ParmItem parmitem = (ParmItem)ParmTreeManager.Listofparmitems[parpath];
            if (parmitem != null)
            {
                itemlabel = parmitem.Name;
            }
            return itemlabel;
        }
        /// <summary>
        /// Does the same as GetParmItemLabel but reads Listofparmtreeitems, which is the collection
        /// AddAnalogTable uses for its mode switches.
        /// </summary>
        static string GetParmTreeItemLabel(string parpath)
        {
            string itemlabel = string.Empty;
            ParmTreeItem parmitem = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[parpath];
            if (parmitem != null)
            {
                itemlabel = parmitem.Name;
            }
            return itemlabel;
        }

        /// <summary>
        /// Returns the unit text for the item at parpath, or an empty string when the lookup yields
        /// null.
        /// </summary>
        static string GetParmItemUnit(string parpath)
        {

            string itemunits = string.Empty;
            ParmItem parmitem = (ParmItem)ParmTreeManager.Listofparmitems[parpath];

            if (parmitem != null)
            {
                // These assignments change the item stored in ParmTreeManager before it is passed
                // on, so GetRealUnitName receives the item with the report's current unit table,
                // sonic units and Version28 flag.
                parmitem.DefaultUnits = ParmTreeManager.unitdefvalues;
                parmitem.SonicUnits = SonicUnit;
                parmitem.Version28 = Version28;
                itemunits = PrireRia.Utils.Utils.GetRealUnitName(parmitem, false);
            }

            return itemunits;
        }

        /// <summary>
        /// Turns the item at tagaddress into display text, using its Usage and Type to decide how.
        /// A null lookup gives an empty string.
        /// </summary>
        static string GetParmItemValue(string tagaddress)
        {
            string value = string.Empty;

            ParmItem parmitem = (ParmItem)ParmTreeManager.Listofparmitems[tagaddress];
            if (parmitem != null)
            {
                // Import items show their Dr text, or the localised "Unassigned" when Dr is empty.
                // The Type is not checked for them.
                if (parmitem.Usage == "Import")
                {
                    if (parmitem.Dr != string.Empty)
                        value = parmitem.Dr;
                    else
                        value = mLanguage.GetText("Unassigned");
                }
                else
                {
                    // Enum_32 items are resolved through ParmTreeManager by GetEnumValue, and Bool
                    // items show their raw Val.
                    if (parmitem.Type == "Enum_32")
                    {
                        value = PrireRia.Utils.Utils.GetEnumValue(ParmTreeManager, parmitem);
                    }
                    else
                        if (parmitem.Type == "Bool")
                    {
                        value = parmitem.Val;
                    }
                    else
                        if (parmitem.Type == "UnitClass")
                    {
                        parmitem.DefaultUnits = ParmTreeManager.unitdefvalues;
                        parmitem.SonicUnits = SonicUnit;
                        parmitem.Version28 = Version28;
                        // The call is the same as in GetParmItemUnit, except that the second
                        // argument here is true rather than false.
                        value = PrireRia.Utils.Utils.GetRealUnitName(parmitem, true);
                    }
                    else
                        if (parmitem.Type == "PhyClass")
                    {
                        // PhyClass items look up "UnitService\" plus Val in properties, and retry
                        // with "_LR" appended when that key is missing. For Val "Flow" the keys
                        // tried are "UnitService\Flow" and then "UnitService\Flow_LR". If neither
                        // exists, the result stays empty.
                        string str = "UnitService\\" + parmitem.Val;
                        if (!ParmTreeManager.properties.ContainsKey(str))
                        {
                            str += "_LR";
                        }
                        if (ParmTreeManager.properties.ContainsKey(str))
                        {
                            value = (string)ParmTreeManager.properties[str];
                        }
                    }
                    else
                    {
                        // Every other type shows UserVal, after the item has been given the
                        // current Version28, Preferences, unit table and sonic unit settings.
                        parmitem.Version28 = Version28;
                        parmitem.Preferences = Preferences;
                        parmitem.DefaultUnits = ParmTreeManager.unitdefvalues;
                        parmitem.SonicUnits = SonicUnit;
                        value = parmitem.UserVal;
                    }
                }
            }
            return value;

        }
    }

    /// <summary>
    /// iText calls this page event as each page starts, and it draws a header straight onto the
    /// page content.
    /// </summary>
    public class HealthcareReportEvents : PdfPageEventHelper
    {
        private string _header;
        public string Header
        {
            get { return _header; }
            set { this._header = value; }
        }

        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);

        }

        /// <summary>
        /// Page 1 gets a full-width banner image. Every later page gets a two-column strip with a
        /// logo on the left and a right-aligned heading on the right.
        /// </summary>
        public override void OnStartPage(PdfWriter writer, Document doc)
        {
            
            if (doc.PageNumber != 1)
            {
                BaseColor ocolor = new BaseColor(128, 128, 128);
                Font footer = iTextSharp.text.FontFactory.GetFont("Arial", 9f, 0, ocolor);
                PdfPTable tablewidthqtr = new PdfPTable(2);
                // WriteSelectedRows places the table at absolute coordinates, which needs
                // TotalWidth. Using the page width makes the strip span the whole page from x = 0.
                tablewidthqtr.TotalWidth = doc.PageSize.Width;
                tablewidthqtr.WidthPercentage = 100;
                tablewidthqtr.SetWidths(new int[] { 16, 84 });


                // The image is reloaded from the application resources and converted to bytes on
                // every page start.
                BitmapImage mybmp = new BitmapImage(new Uri("pack://application:,,,/Pictures/sehcheaderlogo.png"));
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(ReportManager.GetByteArrayFromBitmapImage(mybmp));
                image.Border = Rectangle.BOTTOM_BORDER;
                PdfPCell cell13 = new PdfPCell(image)
                {
                    PaddingTop = 0f,
                    PaddingBottom = 1f,
                    Border = Rectangle.BOTTOM_BORDER,
                };
                tablewidthqtr.AddCell(cell13);

                Chunk cneHeading = new Chunk("Honeywell | Sonic Explorer Health Care", iTextSharp.text.FontFactory.GetFont("Helvetica-Oblique", 8f, ocolor));
                PdfPCell cell14 = new PdfPCell(new Phrase(cneHeading))
                {
                    HorizontalAlignment = PdfPCell.ALIGN_RIGHT,
                    VerticalAlignment = PdfPCell.ALIGN_BOTTOM,
                    Border = Rectangle.BOTTOM_BORDER,
                };
                tablewidthqtr.AddCell(cell14);

                // Rows 0 to -1 means all rows. The top edge is placed 35 points above doc.Top,
                // which puts the strip in the top margin, above the page body.
                tablewidthqtr.WriteSelectedRows(0, -1, 0, doc.Top + 35, writer.DirectContent);

            }
            // On page 1 the single-column banner is written with its top at doc.Top, with no
            // 35-point offset.
            if (doc.PageNumber == 1)
            {
                PdfPTable tablewidthfull = new PdfPTable(1)
                {
                    TotalWidth = doc.PageSize.Width
                };
                BitmapImage mybmp = new BitmapImage(new Uri("pack://application:,,,/Pictures/hcreportheader.png"));
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(ReportManager.GetByteArrayFromBitmapImage(mybmp));
                image.Border = Rectangle.NO_BORDER;
                PdfPCell cell3 = new PdfPCell(image, true)
                {
                    PaddingTop = 0f,
                    Border = Rectangle.NO_BORDER,
                    HorizontalAlignment = PdfPCell.ALIGN_LEFT,
                    VerticalAlignment = PdfPCell.ALIGN_TOP,
                };
                tablewidthfull.AddCell(cell3);
                tablewidthfull.WriteSelectedRows(0, -1, 0, doc.Top, writer.DirectContent);
            }


        }



        System.DateTime PrintTime = System.DateTime.Now;

    }


    /// <summary>
    /// Paints a cell's background as a vertical gradient between two colours when iText lays out
    /// the cell. Each report cell gets its own instance, built with the writer and one of the
    /// colour pairs.
    /// </summary>
    public class ColorTestCellEvent : IPdfPCellEvent
    {
        /// <summary>
        /// This is the writer the shading is created against, so it must be the writer of the
        /// document whose cells are being drawn.
        /// </summary>
        private PdfWriter w;
        private BaseColor startcolor;
        private BaseColor endcolor;
        // the constructor
        public ColorTestCellEvent(PdfWriter w, BaseColor start, BaseColor end)
        {
            this.w = w;
            startcolor = start;
            endcolor = end;
        }
        // the implementation of the CellLayout method
        public void CellLayout(PdfPCell cell, Rectangle position, PdfContentByte[] canvases)
        {
            // we create a shading pattern
            PdfShading axialShading = PdfShading.SimpleAxial(w, position.Left, position.Top, position.Left, position.Bottom, startcolor, endcolor);
            // The axis runs from the top-left to the bottom-left corner of the cell, so the colour
            // changes only vertically, from startcolor at the top to endcolor at the bottom.
            // Drawing on the background canvas keeps the gradient under the cell text.
            ShadingColor shadingColor = new ShadingColor(new PdfShadingPattern(axialShading));
            // we select the background canvas
            PdfContentByte cb = canvases[PdfPTable.BACKGROUNDCANVAS];
            // we change the backgroundcolor of the cell
            position.BackgroundColor = (BaseColor)shadingColor;
            // we paint the background of the cell
            cb.Rectangle(position);
        }
    }

    /// <summary>
    /// iText calls this page event as each page ends, and it draws a footer row near the bottom of
    /// the page.
    /// </summary>
    public class ConfigurationReportEvents : PdfPageEventHelper
    {
        private string _header;
        public string Header
        {
            get { return _header; }
            set { this._header = value; }
        }

        private string _serialnumber;
        public string SerialNumber
        {
            get { return _serialnumber; }
            set { this._serialnumber = value; }
        }
        
        /// <summary>
        /// The footer prints this number unchanged after the slash, so it must be set before pages
        /// end. If it is left at 0, page 3 reads "3/0".
        /// </summary>
        private int _totalpagenumber;
        public int TotalPageNumber
        {
            get { return _totalpagenumber; }
            set { this._totalpagenumber = value; }
        }
        /// <summary>
        /// Builds a four-cell footer table: an empty spacer, the logo, a timestamp with the serial
        /// number, and the page number. It is written at a fixed position on every page.
        /// </summary>
        public override void OnEndPage(PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);

            BaseColor ocolor = new BaseColor(128, 128, 128);

            Font footer = iTextSharp.text.FontFactory.GetFont("Arial", 10f, iTextSharp.text.Font.NORMAL, ocolor);

            PdfPTable tablewidthfull = new PdfPTable(4);
            tablewidthfull.TotalWidth = document.PageSize.Width;
            // The columns get 5, 10, 75 and 10 parts of the page width, so the timestamp cell
            // takes most of the row.
            tablewidthfull.SetWidths(new int[] { 5, 10, 75, 10 });
            tablewidthfull.HorizontalAlignment = Element.ALIGN_CENTER;

            BitmapImage mybmp = new BitmapImage(new Uri("pack://application:,,,/Pictures/elsterconfigreportlogo.png"));
            Byte[] testdata = ReportManager.GetByteArrayFromBitmapImage(mybmp);
            iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(testdata);

            PdfPCell cell22 = new PdfPCell();
            cell22.Border = Rectangle.NO_BORDER;
            tablewidthfull.AddCell(cell22);

            image.Border = Rectangle.NO_BORDER;
            PdfPCell cell3 = new PdfPCell(image, true)
            {
                PaddingTop = 10f,
                Border = Rectangle.TOP_BORDER,
                HorizontalAlignment = PdfPCell.ALIGN_CENTER,
                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
            };
            tablewidthfull.AddCell(cell3);

            // DateTime.Now is read at each page end, so pages finished in different seconds show
            // different times. The month name follows the current culture.
            Chunk cneTime = new Chunk(System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss")+" "+SerialNumber, iTextSharp.text.FontFactory.GetFont("Helvetica-Oblique", 10f, ocolor));
            PdfPCell cell4 = new PdfPCell(new Phrase(cneTime))
            {
                PaddingTop = 1f,
                HorizontalAlignment = PdfPCell.ALIGN_CENTER,
                VerticalAlignment = PdfPCell.ALIGN_BOTTOM,
                Border = Rectangle.TOP_BORDER,
            };
            tablewidthfull.AddCell(cell4);

            // Page 3 of 12 prints as "3/12".
            Chunk page = new Chunk((document.PageNumber).ToString() + "/" + TotalPageNumber.ToString(), iTextSharp.text.FontFactory.GetFont("Helvetica-Oblique", 10f, ocolor));
            PdfPCell cell5 = new PdfPCell(new Phrase(page))
            {
                PaddingTop = 1f,
                HorizontalAlignment = PdfPCell.ALIGN_LEFT,
                VerticalAlignment = PdfPCell.ALIGN_BOTTOM,
                Border = Rectangle.TOP_BORDER,
            };
            tablewidthfull.AddCell(cell5);

            // TotalWidth is the page width and x is 0, so the footer spans the full page. Its top
            // edge sits 40 points above document.Bottom.
            tablewidthfull.WriteSelectedRows(0, -1, 0, document.Bottom + 40, writer.DirectContent);

        }



        System.DateTime PrintTime = System.DateTime.Now;


    }



}
