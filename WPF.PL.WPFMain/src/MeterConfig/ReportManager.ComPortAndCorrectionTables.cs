/*
 * Builds sections of a PDF configuration report with iTextSharp: COM port settings, geometry
 * correction parameters and inputs, and linearization settings for a measurement instance. Each
 * method reads entries from ParmTreeManager.Listofparmitems, either directly or through
 * GetParmItemValue and GetParmItemLabel, and appends cells to tables the caller passes in. The
 * shared helpers CreateLabelValue and CreateUnit, the shared standardheightdiff spacing and the
 * shared emptyheader cell give the rows a uniform look. Cells fill a table's rows in the order
 * they are added, so the sequence of AddCell and helper calls is what fixes the layout.
 */
using PrireRia;
using PrireRia.Parm;
using Midafen.Languages;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class ReportManager
    {

        #region Private

        /// <summary>
        /// Fills comtable with one row per serial setting, showing the COM1 and COM2 values next to
        /// each other. The i argument only reaches ComModeStatus; the COM parameter keys always use
        /// instance I01. When merge is true, a header row is written first.
        /// </summary>
        private static void CreateComPortTable(PdfPTable comtable, int i, bool merge = false)
        {
            #region Merge Columns

            // The header cells are added in the order title, "Com 1", "Com 2". This matches each
            // data row: the COM1 entry from CreateLabelValue, then one COM2 value cell.
            if (merge)
            {
                //Title
                Paragraph p = new Paragraph("ComPort") { Font = { Size = 12, Color = BaseColor.Blue } };
                // Font.BOLD is applied after the initializer has set size and colour. The title is
                // therefore bold, blue and 12 point, while the "Com" headers stay at 10 point.
                p.Font.SetStyle(Font.BOLD);
                comtable.AddCell(p);


                // The column headers are right-aligned, bottom-aligned and borderless, so they sit
                // directly above the right-aligned values in the rows below.
                PdfPCell cell1 = new PdfPCell(new Paragraph("Com 1") { Font = { Size = 10 } });
                cell1.VerticalAlignment = PdfPCell.ALIGN_BOTTOM;
                cell1.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                cell1.Border = Rectangle.NO_BORDER;
                comtable.AddCell(cell1);

                PdfPCell cell2 = new PdfPCell(new Paragraph("Com 2") { Font = { Size = 10 } });
                cell2.VerticalAlignment = PdfPCell.ALIGN_BOTTOM;
                cell2.HorizontalAlignment = PdfPCell.ALIGN_RIGHT;
                cell2.Border = Rectangle.NO_BORDER;
                comtable.AddCell(cell2);
            }

            #endregion

            #region ComPort1

            // The label and COM1 value come from CreateLabelValue using the COM1 key. The COM2
            // cell that follows reuses only the value of the matching COM2 key, so the label is
            // not printed twice.
            CreateLabelValue(comtable, "NGQIO$I01$COM1$COM$LineMode", String.Empty, String.Empty, standardheightdiff, 0, 10);

            Paragraph p0 = new Paragraph(GetParmItemValue("NGQIO$I01$COM2$COM$LineMode")) { Font = { Size = 10 } };
            // PaddingTop uses the same standardheightdiff that CreateLabelValue receives. This
            // keeps the COM2 value level with the COM1 value in the same row. If the two spacings
            // differ, the columns drift apart vertically.
            PdfPCell ccell2_7 = new PdfPCell(p0) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = 0, PaddingTop = standardheightdiff, Border = Rectangle.NO_BORDER };
            comtable.AddCell(ccell2_7);

            CreateLabelValue(comtable, "NGQIO$I01$COM1$COM$Baudrate", String.Empty, String.Empty, standardheightdiff, 0, 10);

            //Baudrate COM2
            Paragraph p1 = new Paragraph(GetParmItemValue("NGQIO$I01$COM2$COM$Baudrate")) { Font = { Size = 10 } };
            // Same pattern as the line-mode row: COM2 baud rate right-aligned, padded by
            // standardheightdiff and borderless.
            PdfPCell ccell2_6 = new PdfPCell(p1) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = 0, PaddingTop = standardheightdiff, Border = Rectangle.NO_BORDER };
            comtable.AddCell(ccell2_6);

            // Data bits, parity and stop bits repeat the same two steps: CreateLabelValue for
            // COM1, then one padded COM2 value cell.
            CreateLabelValue(comtable, "NGQIO$I01$COM1$COM$DataBits", String.Empty, String.Empty, standardheightdiff, 0, 10);

            Paragraph p2 = new Paragraph(GetParmItemValue("NGQIO$I01$COM2$COM$DataBits")) { Font = { Size = 10 } };
            PdfPCell ccell2_5 = new PdfPCell(p2) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = 0, PaddingTop = standardheightdiff, Border = Rectangle.NO_BORDER };
            comtable.AddCell(ccell2_5);

            CreateLabelValue(comtable, "NGQIO$I01$COM1$COM$Parity", String.Empty, String.Empty, standardheightdiff, 0, 10);

            Paragraph p3 = new Paragraph(GetParmItemValue("NGQIO$I01$COM2$COM$Parity")) { Font = { Size = 10 } };
            PdfPCell ccell2_4 = new PdfPCell(p3) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = 0, PaddingTop = standardheightdiff, Border = Rectangle.NO_BORDER };
            comtable.AddCell(ccell2_4);

            CreateLabelValue(comtable, "NGQIO$I01$COM1$COM$StopBits", String.Empty, String.Empty, standardheightdiff, 0, 10);

            Paragraph p4 = new Paragraph(GetParmItemValue("NGQIO$I01$COM2$COM$StopBits")) { Font = { Size = 10 } };
            PdfPCell ccell2_3 = new PdfPCell(p4) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = 0, PaddingTop = standardheightdiff, Border = Rectangle.NO_BORDER };
            comtable.AddCell(ccell2_3);

            //Status
            CreateLabelValue(comtable, string.Empty, mLanguage.GetText("Mode"), ComModeStatus(i,1), standardheightdiff, 0, 10);

            // The status row has no parameter key. The label is the translated "Mode" text, and
            // the values come from ComModeStatus with port numbers 1 and 2 for instance i.
            Paragraph p5 = new Paragraph(ComModeStatus(i,2)) { Font = { Size = 10 } };
            PdfPCell ccell2_2 = new PdfPCell(p5) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = 0, PaddingTop = standardheightdiff, Border = Rectangle.NO_BORDER };
            comtable.AddCell(ccell2_2);

            #endregion
        }

        /// <summary>
        /// Writes the geometry correction section for measurement instance i. When correction is
        /// enabled, the on/off switch and seven correction parameters are each written as a value
        /// row plus a unit cell. When it is disabled, only the switch row is written.
        /// </summary>
        private static void CreateGeomCorrectionTable(int i, PdfPTable geomtable)
        {
            // The key is built as "I0" followed by i, so i = 1 gives "MeasAppl$I01$...". A value
            // of 10 or more gives three digits, for example "I010". Nothing checks that the key
            // exists before the lookup, so the item must be present for instance i.
            ParmItem geomp = ((ParmItem)ParmTreeManager.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$Correction$GeometryCorr", i)]);
            // Enabled is accepted in either form, the symbolic "MODE_T_ON_LR" or the numeric "1".
            // Any other value, including an empty one, takes the disabled branch.
            if (geomp.Val == "MODE_T_ON_LR" || geomp.Val == "1")
            {
                // The switch itself is printed first, with a unit cell after it so the row has the
                // same shape as the parameter rows below.
                CreateLabelValue(geomtable, string.Format("MeasAppl$I0{0}$Parameter$Correction$GeometryCorr", i), String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, string.Format("MeasAppl$I0{0}$Parameter$Correction$GeometryCorr", i), String.Empty, standardheightdiff, 0, 10);

                // The GeomCorr parameters always come from instance I01, whatever i is. Only the
                // on/off switch follows i.
                CreateLabelValue(geomtable, "GeomCorr$I01$Parameter$GeomCorr_Mode", String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, "GeomCorr$I01$Parameter$GeomCorr_Mode", String.Empty, standardheightdiff, 0, 10);

                CreateLabelValue(geomtable, "GeomCorr$I01$Parameter$Pressure", String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, "GeomCorr$I01$Parameter$Pressure", String.Empty, standardheightdiff, 0, 10);

                CreateLabelValue(geomtable, "GeomCorr$I01$Parameter$Temperature", String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, "GeomCorr$I01$Parameter$Temperature", String.Empty, standardheightdiff, 0, 10);

                CreateLabelValue(geomtable, "GeomCorr$I01$Parameter$WallThickness", String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, "GeomCorr$I01$Parameter$WallThickness", String.Empty, standardheightdiff, 0, 10);

                CreateLabelValue(geomtable, "GeomCorr$I01$Parameter$BodyYoungMod", String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, "GeomCorr$I01$Parameter$BodyYoungMod", String.Empty, standardheightdiff, 0, 10);

                CreateLabelValue(geomtable, "GeomCorr$I01$Parameter$BodyThExpCoef", String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, "GeomCorr$I01$Parameter$BodyThExpCoef", String.Empty, standardheightdiff, 0, 10);

                CreateLabelValue(geomtable, "GeomCorr$I01$Parameter$PoissonRatio", String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(geomtable, "GeomCorr$I01$Parameter$PoissonRatio", String.Empty, standardheightdiff, 0, 10);
            }
            else
            {
                // In the disabled case emptyheader takes the place of the unit cell that
                // CreateUnit would add. This keeps the two-part label/value plus unit pattern, so
                // later cells in geomtable do not shift left.
                CreateLabelValue(geomtable, string.Format("MeasAppl$I0{0}$Parameter$Correction$GeometryCorr", i), String.Empty, String.Empty, standardheightdiff, 0, 10);
                geomtable.AddCell(emptyheader);
            }
        }

        /// <summary>
        /// Writes the computed geometry correction inputs (three partial factors, the combined
        /// factor and a status) for instance i. These are written only when correction is enabled.
        /// When it is disabled, geomtable receives no cells from this method.
        /// </summary>
        private static void CreateGeomCorrectionInputTable(int i, PdfPTable geomtable)
        {
            // Same lookup and same precondition as in CreateGeomCorrectionTable: the GeometryCorr
            // item for instance i must exist.
            ParmItem geomp = ((ParmItem)ParmTreeManager.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$Correction$GeometryCorr", i)]);
            if (geomp.Val == "MODE_T_ON_LR" || geomp.Val == "1")
            {
                // These rows pass 0 instead of standardheightdiff as spacing, so they are packed
                // tighter than the parameter rows. No unit cells are added.
                CreateLabelValue(geomtable, string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry_A", i), "", "", 0, 0, 10);
                CreateLabelValue(geomtable, string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry_B", i), "", "", 0, 0, 10);
                CreateLabelValue(geomtable, string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry_C", i), "", "", 0, 0, 10);
                CreateLabelValue(geomtable, string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$k_geometry", i), "", "", 0, 0, 10);
                CreateLabelValue(geomtable, string.Format("MeasAppl$I0{0}$Input$USM_GeomCorrInput$Status", i), "", "", 0, 0, 10);
            }
        }

        /// <summary>
        /// Writes the linearization section for instance i. The switch and mode rows go into
        /// linearmodetable, and the forward and reverse data go into linearmodedatatable as nested
        /// tables. The layout depends on the mode: a 10-point value/error table for linear mode, or
        /// b0 to b2 coefficients for polynomial mode.
        /// </summary>
        private static void CreateLinearizationTable(int i, PdfPTable linearmodetable, PdfPTable linearmodedatatable)
        {
            // Both items are looked up before the enabled check, so Linearization and LinMode must
            // exist for instance i even when linearization is off.
            ParmItem linp = ((ParmItem)ParmTreeManager.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$Correction$Linearization", i)]);
            ParmItem linm = ((ParmItem)ParmTreeManager.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$Correction$LinMode", i)]);
            // "1" means on for Linearization, while for LinMode "1" selects polynomial and "0"
            // selects linear. The same digit means different things in each item.
            if (linp.Val == "MODE_T_ON_LR" || linp.Val == "1")
            {
                // If linearization is on but LinMode holds any value other than the four handled
                // here, neither branch runs. In that case no cells are added, not even the
                // Linearization row.
                if (linm.Val == "LIN_MODE_T_LINEAR_LR" || linm.Val == "0")
                {
                    CreateLabelValue(linearmodetable, string.Format("MeasAppl$I0{0}$Parameter$Correction$Linearization", i), String.Empty, String.Empty, standardheightdiff, 0, 10);
                    // CreateUnit with an empty key gives a blank unit cell. This keeps every row
                    // in linearmodetable label/value plus unit, like the geometry table.
                    CreateUnit(linearmodetable, String.Empty, "", 0, 0, 10);
                    CreateLabelValue(linearmodetable, string.Format("MeasAppl$I0{0}$Parameter$Correction$LinMode", i), String.Empty, String.Empty, standardheightdiff, 0, 10);
                    CreateUnit(linearmodetable, String.Empty, "", 0, 0, 10);
                    string biDirectionCal = string.Format("MeasAppl$I0{0}$Parameter$Correction$BiDirectionCalibration", i);
                    // BiDirectionCalibration is optional. It is printed only when the key exists,
                    // unlike the required items above, so the row count in linearmodetable can
                    // differ between instances.
                    if (ParmTreeManager.Listofparmitems.ContainsKey(biDirectionCal))
                    {
                        CreateLabelValue(linearmodetable, biDirectionCal, String.Empty, String.Empty, standardheightdiff, 0, 10);
                        CreateUnit(linearmodetable, String.Empty, "", 0, 0, 10);
                    }
                    PdfPTable tablecols1 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                    tablecols1.DefaultCell.Border = Rectangle.NO_BORDER;
                    tablecols1.WidthPercentage = 100;
                    tablecols1.SetWidths(new int[] { 50, 50 });

                    // header2 holds the forward points and header3 the reverse points. Each has
                    // two columns (value, error), and together they sit side by side in
                    // linearmodedatatable.
                    PdfPTable header2 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                    header2.DefaultCell.Border = Rectangle.NO_BORDER;
                    header2.WidthPercentage = 100;
                    header2.SetWidths(new int[] { 50, 50 });

                    PdfPTable header3 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                    header3.DefaultCell.Border = Rectangle.NO_BORDER;
                    header3.WidthPercentage = 100;
                    header3.SetWidths(new int[] { 50, 50 });

                    // The column titles are the labels of point 1. This relies on every point
                    // having the same label text, so the label of Fwd_1 stands for all ten.
                    Paragraph p16 = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinFwd$Fwd_1$FwdVal", i))) { Font = { Size = 10 } };
                    p16.Font.SetStyle(Font.BOLD);
                    PdfPCell cell16 = new PdfPCell(p16) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell16);

                    Paragraph p17 = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinFwd$Fwd_1$FwdError", i))) { Font = { Size = 10 } };
                    p17.Font.SetStyle(Font.BOLD);
                    PdfPCell cell17 = new PdfPCell(p17) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell17.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell17);

                    Paragraph p16a = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinRev$Rev_1$RevVal", i))) { Font = { Size = 10 } };
                    p16a.Font.SetStyle(Font.BOLD);
                    PdfPCell cell16a = new PdfPCell(p16a) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16a.Border = Rectangle.NO_BORDER;
                    header3.AddCell(cell16a);

                    Paragraph p17a = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinRev$Rev_1$RevError", i))) { Font = { Size = 10 } };
                    p17a.Font.SetStyle(Font.BOLD);
                    PdfPCell cell17a = new PdfPCell(p17a) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell17a.Border = Rectangle.NO_BORDER;
                    header3.AddCell(cell17a);

                    // kk runs from 0 to 9 and the keys use kk + 1, so points Fwd_1 to Fwd_10 and
                    // Rev_1 to Rev_10 are read. For example, kk = 0 reads Fwd_1 and Rev_1. Each
                    // nested table ends up with 1 header row and 10 data rows, 22 cells in all.
                    for (int kk = 0; kk < 10; kk++)
                    {
                        // In each pass one forward value/error pair goes into header2 and one
                        // reverse pair into header3. Both tables therefore grow by one row per
                        // point and stay equal in length.
                        Paragraph p18 = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinFwd$Fwd_{1}$FwdVal", i, kk + 1))) { Font = { Size = 10 } };
                        PdfPCell cell18 = new PdfPCell(p18) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                        cell18.Border = Rectangle.NO_BORDER;
                        header2.AddCell(cell18);

                        Paragraph p19 = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinFwd$Fwd_{1}$FwdError", i, kk + 1))) { Font = { Size = 10 } };
                        PdfPCell cell19 = new PdfPCell(p19) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE};
                        cell19.Border = Rectangle.NO_BORDER;
                        header2.AddCell(cell19);

                        Paragraph p18a = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinRev$Rev_{1}$RevVal", i, kk + 1))) { Font = { Size = 10 } };
                        PdfPCell cell18a = new PdfPCell(p18a) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                        cell18a.Border = Rectangle.NO_BORDER;
                        header3.AddCell(cell18a);

                        Paragraph p19a = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$LinRev$Rev_{1}$RevError", i, kk + 1))) { Font = { Size = 10 } };
                        PdfPCell cell19a = new PdfPCell(p19a) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE};
                        cell19a.Border = Rectangle.NO_BORDER;
                        header3.AddCell(cell19a);
                    }
                    // Each nested table becomes a single cell of linearmodedatatable, forward
                    // first, then reverse. They sit side by side only if that table has at least
                    // two columns.
                    linearmodedatatable.AddCell(header2);
                    linearmodedatatable.AddCell(header3);
                }
                else if (linm.Val == "LIN_MODE_T_POLY_LR" || linm.Val == "1")
                {
                    // Polynomial mode repeats the same switch, mode and optional
                    // BiDirectionCalibration rows as linear mode. Only the data tables below
                    // differ.
                    CreateLabelValue(linearmodetable, string.Format("MeasAppl$I0{0}$Parameter$Correction$Linearization", i), String.Empty, String.Empty, standardheightdiff, 0, 10);
                    CreateUnit(linearmodetable, String.Empty, "", 0, 0, 10);
                    CreateLabelValue(linearmodetable, string.Format("MeasAppl$I0{0}$Parameter$Correction$LinMode", i), String.Empty, String.Empty, standardheightdiff, 0, 10);
                    CreateUnit(linearmodetable, String.Empty, "", 0, 0, 10);
                    string biDirectionCal = string.Format("MeasAppl$I0{0}$Parameter$Correction$BiDirectionCalibration", i);
                    if (ParmTreeManager.Listofparmitems.ContainsKey(biDirectionCal))
                    {
                        CreateLabelValue(linearmodetable, biDirectionCal, String.Empty, String.Empty, standardheightdiff, 0, 10);
                        CreateUnit(linearmodetable, String.Empty, "", 0, 0, 10);
                    }
                    PdfPTable tablecols1 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                    tablecols1.DefaultCell.Border = Rectangle.NO_BORDER;
                    // Both coefficient tables use 75 percent width here instead of 100, so the
                    // two-column label/value pairs are narrower than the linear point tables.
                    tablecols1.WidthPercentage = 75;
                    tablecols1.SetWidths(new int[] { 50, 50 });

                    PdfPTable header2 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                    header2.DefaultCell.Border = Rectangle.NO_BORDER;
                    header2.WidthPercentage = 75;
                    header2.SetWidths(new int[] { 50, 50 });

                    // The forward block starts with a bold translated title followed by
                    // emptyheader. The title fills one row of the two-column table by itself, and
                    // the coefficient pairs start on the next row.
                    Paragraph p16 = new Paragraph(mLanguage.GetText("PolynominalCoeffFwd")) { Font = { Size = 10 } };
                    p16.Font.SetStyle(Font.BOLD);
                    PdfPCell cell16 = new PdfPCell(p16) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16.Border = Rectangle.NO_BORDER;
                    tablecols1.AddCell(cell16);
                    tablecols1.AddCell(emptyheader);

                    // Each coefficient adds its label cell and then its value cell, giving one row
                    // per coefficient: b0, b1 and b2 in that order.
                    Paragraph p16a = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b0", i))) { Font = { Size = 10 } };
                    PdfPCell cell16a = new PdfPCell(p16a) { HorizontalAlignment = Element.ALIGN_LEFT ,VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16a.Border = Rectangle.NO_BORDER;
                    tablecols1.AddCell(cell16a);
                    Paragraph p16b = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b0", i))) { Font = { Size = 10 } };
                    PdfPCell cell16b = new PdfPCell(p16b) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16b.Border = Rectangle.NO_BORDER;
                    tablecols1.AddCell(cell16b);

                    Paragraph p17a = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b1", i))) { Font = { Size = 10 } };
                    PdfPCell cell17a = new PdfPCell(p17a) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell17a.Border = Rectangle.NO_BORDER;
                    tablecols1.AddCell(cell17a);
                    Paragraph p17b = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b1", i))) { Font = { Size = 10 } };
                    PdfPCell cell17b = new PdfPCell(p17b) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell17b.Border = Rectangle.NO_BORDER;
                    tablecols1.AddCell(cell17b);

                    Paragraph p18 = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b2", i))) { Font = { Size = 10 } };
                    PdfPCell cell18 = new PdfPCell(p18) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell18.Border = Rectangle.NO_BORDER;
                    tablecols1.AddCell(cell18);
                    Paragraph p18b = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyFwd$b2", i))) { Font = { Size = 10 } };
                    PdfPCell cell18b = new PdfPCell(p18b) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell18b.Border = Rectangle.NO_BORDER;
                    tablecols1.AddCell(cell18b);

                    // The reverse coefficients go into header2, which in this branch holds the
                    // reverse block and not the forward points. The layout is the same as the
                    // forward block: title row, then b0, b1, b2.
                    Paragraph p16d = new Paragraph(mLanguage.GetText("PolynominalCoeffRev")) { Font = { Size = 10 } };
                    p16d.Font.SetStyle(Font.BOLD);
                    PdfPCell cell16d = new PdfPCell(p16d) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16d.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell16d);
                    header2.AddCell(emptyheader);

                    Paragraph p16e = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b0", i))) { Font = { Size = 10 } };
                    PdfPCell cell16e = new PdfPCell(p16e) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16e.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell16e);
                    Paragraph p16f = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b0", i))) { Font = { Size = 10 } };
                    PdfPCell cell16f = new PdfPCell(p16f) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell16f.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell16f);

                    Paragraph p17c = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b1", i))) { Font = { Size = 10 } };
                    PdfPCell cell17c = new PdfPCell(p17c) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell17c.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell17c);
                    Paragraph p17d = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b1", i))) { Font = { Size = 10 } };
                    PdfPCell cell17d = new PdfPCell(p17d) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell17d.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell17d);

                    Paragraph p18c = new Paragraph(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b2", i))) { Font = { Size = 10 } };
                    PdfPCell cell18c = new PdfPCell(p18c) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell18c.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell18c);
                    Paragraph p18d = new Paragraph(GetParmItemValue(string.Format("MeasAppl$I0{0}$Parameter$Correction$PolyRev$b2", i))) { Font = { Size = 10 } };
                    PdfPCell cell18d = new PdfPCell(p18d) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE };
                    cell18d.Border = Rectangle.NO_BORDER;
                    header2.AddCell(cell18d);

                    // Forward coefficients are added first and reverse second, so they appear in
                    // that order in linearmodedatatable.
                    linearmodedatatable.AddCell(tablecols1);
                    linearmodedatatable.AddCell(header2);
                }
            }
            else
            {
                // When linearization is off, only the switch row and its blank unit cell are
                // written, and linearmodedatatable receives nothing.
                CreateLabelValue(linearmodetable, string.Format("MeasAppl$I0{0}$Parameter$Correction$Linearization", i), String.Empty, String.Empty, standardheightdiff, 0, 10);
                CreateUnit(linearmodetable, String.Empty, "", 0, 0, 10);
            }
        }
        #endregion
    }
}
