/*
 * Builds the iText table pieces for the analog/digital output section and the single-result test
 * rows of the PDF reports. AddAnalogTable reads a channel's mode from ParmTreeManager and picks
 * which parameter rows to print. Each row is a label cell plus a value cell from CreatedShowValue
 * or CreatedShowValueUnit. Those helpers take their text from GetParmItemLabel, GetParmItemValue
 * and GetParmItemUnit in the other part of this class. CreateTestItemResults shades each cell
 * through ColorTestCellEvent with the shared currentwriter and the static colour pairs, so that
 * writer must be set before these methods run.
 */
using System;
using PrireRia;
using PrireRia.Parm;
using PrireRia.Utils;
using EvdeNia;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class ReportManager
    {


        /// <summary>
        /// Appends one cell to masteranalogtable for channel i, and that cell holds a nested
        /// two-column table. The tree item "NGQIO$I01$IOC$AnDiOutCh{i}" decides the layout: LS_Off
        /// gives a name/OFF pair, LS_CurrOut lists the current-output parameters, and LS_DigitalOut
        /// lists the message or pulse parameters. Any other mode adds nothing, so masteranalogtable
        /// gets no cell for that channel. Labels and values are read from
        /// ParmTreeManager.Listofparmitems, while the mode switches are read from
        /// Listofparmtreeitems.
        /// </summary>
        private static void AddAnalogTable(PdfPTable masteranalogtable, int i )
        {
            // The channel number only fills the {0} slot, so for i = 2 the key ends in
            // "AnDiOutCh2". The cast and the DefaultValue reads below expect the key to be
            // present.
            ParmTreeItem analogoutput = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[String.Format("NGQIO$I01$IOC$AnDiOutCh{0}", i)];
            if (analogoutput.DefaultValue == "LS_Off")
            {
                // Both columns get half the width, and the default cell has no border. Cells added
                // straight from a Paragraph take the table's DefaultCell as their template, so the
                // label cells in the rows below are borderless as well.
                PdfPTable table = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                table.DefaultCell.Border = Rectangle.NO_BORDER;
                table.WidthPercentage = 100;
                table.SetWidths(new int[] { 50, 50 });
                //create headers
                iTextSharp.text.Paragraph analoglabel = new iTextSharp.text.Paragraph(String.Format("Analog Output {0}", i));
                // The font size is set on the Paragraph's own Font object, so only this label is
                // 10 pt.
                analoglabel.Font.Size = 10;
                PdfPCell analoglabelheader = new PdfPCell(analoglabel);
                analoglabelheader.HorizontalAlignment = Element.ALIGN_LEFT;
                analoglabelheader.VerticalAlignment = Element.ALIGN_LEFT;
                analoglabelheader.Border = Rectangle.NO_BORDER;
                analoglabelheader.PaddingTop = 0;
                table.AddCell(analoglabelheader);
                Paragraph analoginfo = new Paragraph("OFF");
                analoginfo.Font.Size = 10;
                PdfPCell analoginfoheader = new PdfPCell(analoginfo);
                analoginfoheader.HorizontalAlignment = Element.ALIGN_RIGHT;
                analoginfoheader.VerticalAlignment = Element.ALIGN_LEFT;
                analoginfoheader.Border = Rectangle.NO_BORDER;
                analoginfoheader.PaddingTop = 0;
                table.AddCell(analoginfoheader);
                // The whole nested table goes into masteranalogtable as one cell, so each channel
                // fills exactly one slot of the master grid.
                masteranalogtable.AddCell(table);
            }
            else if (analogoutput.DefaultValue == "LS_CurrOut")
            {
                PdfPTable table = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                table.DefaultCell.Border = Rectangle.NO_BORDER;
                table.WidthPercentage = 100;
                table.SetWidths(new int[] { 50, 50 });
                // The $AOut sub-item holds the chosen analog output type, and it is checked again
                // before any current-output parameters are listed.
                ParmTreeItem parmtreeitem = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut", i)];
                // Inside this branch DefaultValue is already "LS_CurrOut". Each CreatedShowValue
                // call below compares "LS_CurrOut" with that same value, so it always prints the
                // value and never the blank filler.
                if (parmtreeitem.DefaultValue == "LS_CurrOut")
                {
                    //check pos or neg datafield for analog out
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$PhP", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$PhP", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //check unit
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$UnP", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$UnP", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //check energy
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$MImp", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$MImp", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //check filter mode
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$FilterMode", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$FilterMode", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //check current mode
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$CurrMode", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$CurrMode", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    // This row has no comment of its own. It is built the same way as the
                    // end-scale row after it and uses the $Out04 parameter.
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Out04", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Out04", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //check end scale
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Out20", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Out20", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //check analog out error mode
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$OutErr", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$OutErr", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //check analog out test val
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$TestVal", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$TestVal", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    //checked target
                    ParmTreeItem AOutConBit = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Con", i)];
                    // The two rows under $Con$ConOn are listed only when the Con switch reads
                    // "LS_ConOn"; any other value skips both rows.
                    if (AOutConBit.DefaultValue == "LS_ConOn")
                    {
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Con$ConOn$MesgImp", i))) { Font = { Size = 6 } });
                        CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Con$ConOn$MesgImp", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                        //invert
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Con$ConOn$Inv", i))) { Font = { Size = 6 } });
                        CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Con$ConOn$Inv", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    }
                    //checked analog adjust bit
                    ParmTreeItem AOutAdjBit = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj", i)];
                    // When the Adj switch reads "LS_AdjOn", two measured/result pairs are added.
                    // Their value cells come from CreatedShowValueUnit, so each number has its
                    // unit appended after a space.
                    if (AOutAdjBit.DefaultValue == "LS_AdjOn")
                    {
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj1Meas", i))) { Font = { Size = 6 } });
                        CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj1Meas", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj1Res", i))) { Font = { Size = 6 } });
                        CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj1Res", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj2Meas", i))) { Font = { Size = 6 } });
                        CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj2Meas", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj2Res", i))) { Font = { Size = 6 } });
                        CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$AOut$COut$Adj$AdjOn$Adj2Res", i), "LS_CurrOut", parmtreeitem.DefaultValue, 6);
                    }
                }
                else if (parmtreeitem.DefaultValue == "LS_Off")
                {
                    // The parpath is empty because both the label (the item's Name) and the value
                    // ("OFF") are given, so CreateLabelValue performs no lookup.
                    CreateLabelValue(table, string.Empty, parmtreeitem.Name, "OFF", 0, Element.ALIGN_LEFT, 10);
                }
                // This runs in all three inner cases, so the channel still takes its slot in the
                // master table.
                masteranalogtable.AddCell(table);
            }
            else if (analogoutput.DefaultValue == "LS_DigitalOut")
            {
                // The $DOut tree item picks between message output (LS_MesgOut), pulse output
                // (LS_IOut) and off.
                ParmTreeItem parmtreeitem = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut", i)];
                PdfPTable table = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                table.DefaultCell.Border = Rectangle.NO_BORDER;
                table.WidthPercentage = 100;
                table.SetWidths(new int[] { 50, 50 });
                
                // The message-output rows follow the same label/value pattern. Because
                // parmtreeitem.DefaultValue equals "LS_MesgOut" here, every value cell is filled.
                if (parmtreeitem.DefaultValue == "LS_MesgOut") //running
                {
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$MesgImp", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$MesgImp", i), "LS_MesgOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$MesgOutMode", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$MesgOutMode", i), "LS_MesgOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$Inv", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$Inv", i), "LS_MesgOut", parmtreeitem.DefaultValue, 6);

                    // HoldTi is the only message-output row printed with its unit.
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$HoldTi", i))) { Font = { Size = 6 } });
                    CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$HoldTi", i), "LS_MesgOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$TestOutMode", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$TestOutMode", i), "LS_MesgOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$TestOutState", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$TestOutState", i), "LS_MesgOut", parmtreeitem.DefaultValue, 6);
                    // The Con switch is read under $DOut$MesgOut, which is a different path from
                    // the $AOut$COut switch above.
                    ParmTreeItem DOutConBit = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$Con", i)];
                    if (DOutConBit.DefaultValue == "LS_ConOn")
                    {
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$Con$ConOn$MesgImp", i))) { Font = { Size = 6 } });
                        // The comparison here uses the Con switch itself, so "LS_ConOn" against
                        // DOutConBit.DefaultValue holds whenever this block is reached.
                        CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$Con$ConOn$MesgImp", i), "LS_ConOn", DOutConBit.DefaultValue, 6);
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$Con$ConOn$Inv", i))) { Font = { Size = 6 } });
                        CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$MesgOut$Con$ConOn$Inv", i), "LS_ConOn", DOutConBit.DefaultValue, 6);     
                    }
                }
                else if (parmtreeitem.DefaultValue == "LS_IOut")
                {
                    // The pulse-output rows are added in this order: PhP, UnP, VImp, Inv, CpPhP,
                    // CpUnP. Cp and PulseWidth come next and carry units.
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$PhP", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$PhP", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$UnP", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$UnP", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$VImp", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$VImp", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Inv", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Inv", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$CpPhP", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$CpPhP", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$CpUnP", i))) { Font = { Size = 6 } });
                    CreatedShowValue(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$CpUnP", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Cp", i))) { Font = { Size = 6 } });
                    CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Cp", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$PulseWidth", i))) { Font = { Size = 6 } });
                    CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$PulseWidth", i), "LS_IOut", parmtreeitem.DefaultValue, 6);
                    // This Con switch lives under $DOut$IOut. Its two rows are written through
                    // CreatedShowValueUnit, so each value is followed by a space and the item's
                    // unit text.
                    ParmTreeItem DOutConBit = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Con", i)];
                    if (DOutConBit.DefaultValue == "LS_ConOn")
                    {
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Con$ConOn$MesgImp", i))) { Font = { Size = 6 } });
                        CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Con$ConOn$MesgImp", i), "LS_ConOn", DOutConBit.DefaultValue, 6);
                        table.AddCell(new Paragraph(GetParmItemLabel(String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Con$ConOn$Inv", i))) { Font = { Size = 6 } });
                        CreatedShowValueUnit(table, String.Format("NGQIO$I01$IOC$AnDiOutCh{0}$DOut$IOut$Con$ConOn$Inv", i), "LS_ConOn", DOutConBit.DefaultValue, 6);
                    }
                }
                else if (parmtreeitem.DefaultValue == "LS_Off")
                {
                    // The off case reuses CreateLabelValue with a fixed "OFF", the same as the
                    // analog off branch.
                    CreateLabelValue(table, string.Empty, parmtreeitem.Name, "OFF", 0, Element.ALIGN_LEFT, 10);
                }
                // The table is added even when no inner case matched, which keeps one master cell
                // per digital channel.
                masteranalogtable.AddCell(table);
            }
        }


        /// <summary>
        /// Adds a "Meter Factor" label cell and one value cell for frequency output channel i. The
        /// value comes from Calculations.CalcMeterFactor with the OutAssignFMax and FOutMax user
        /// values and the PhP raw value. The shared emptyheader is used when the value should not
        /// be shown.
        /// </summary>
        private static void CreateMeterFactor(PdfPTable freqtable, string defaultval, string freq1val, int i)
        {
            ParmItem fmax = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$FOutMax", i)];
            ParmItem omax = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFMax", i)];
            ParmItem pulses = (ParmItem)ParmTreeManager.Listofparmitems[String.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$PhP", i)];
            freqtable.AddCell(new Paragraph("Meter Factor") { Font = { Size = 6 } });
            // The || short-circuits, so when freq1val equals defaultval the factor is computed
            // without checking Val. Otherwise both OutAssignFMax.Val and FOutMax.Val must be
            // non-empty.
            if (freq1val == defaultval || (omax.Val != string.Empty && fmax.Val != string.Empty))
            {
                freqtable.AddCell(new PdfPCell(new Paragraph(Calculations.CalcMeterFactor(omax.UserVal, fmax.UserVal, pulses.Val, "N4"))
                {
                    Font = { Size = 6 }
                })
                {
                    HorizontalAlignment = Element.ALIGN_RIGHT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER
                });
            }
            else
            {
                // The blank filler keeps the row at two cells, so the next label still lands in
                // the first column.
                freqtable.AddCell(emptyheader);
            }
        }
        /// <summary>
        /// Adds one right-aligned, borderless value cell for parpath, but only when showvalue
        /// equals comparevalue. Otherwise it adds an empty paragraph cell, so the caller's
        /// label/value pairing never shifts. The fontsize parameter defaults to 10, and every
        /// caller here passes 6.
        /// </summary>
        private static void CreatedShowValue(PdfPTable tabletoaddto, string parpath, string showvalue, string comparevalue,int fontsize = 10)
        {
            if (showvalue == comparevalue)
            {
                // The cell text comes from GetParmItemValue, which returns an empty string when
                // parpath is not in Listofparmitems.
                tabletoaddto.AddCell(new PdfPCell(new Paragraph(GetParmItemValue(parpath))
                {
                    Font = { Size = fontsize }
                })
                {
                    HorizontalAlignment = Element.ALIGN_RIGHT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER
                });
            }
            else
            {
                // This blank filler is added through the table's DefaultCell, so it takes that
                // cell's border and alignment, not the settings of the value cell.
                tabletoaddto.AddCell(new Paragraph("")
                {
                    Font = { Size = fontsize }
                });
            }
        }
        /// <summary>
        /// Works the same as CreatedShowValue, except that the value text has the parameter's unit
        /// name appended.
        /// </summary>
        private static void CreatedShowValueUnit(PdfPTable tabletoaddto, string parpath, string showvalue, string comparevalue, int fontsize = 10)
        {
            if (showvalue == comparevalue)
            {
                string val = GetParmItemValue(parpath);
                string unit = GetParmItemUnit(parpath);
                // A value "12.5" with unit "mA" becomes "12.5 mA". An empty unit still leaves the
                // trailing space, as in "12.5 ".
                string combined = val + " " + unit;
                tabletoaddto.AddCell(new PdfPCell(new Paragraph(combined)
                {
                    Font = { Size = fontsize }
                })
                {
                    HorizontalAlignment = Element.ALIGN_RIGHT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER
                });
            }
            else
            {
                tabletoaddto.AddCell(new Paragraph("")
                {
                    Font = { Size = fontsize }
                });
            }
        }
        /// <summary>
        /// Adds one five-cell row for a single-result test: the bold label, the high limit, the low
        /// limit, the first calculated result and the outcome text. The test is fetched by testname
        /// and cast to HealthCareTest, so the name must exist in Results.Tests.
        /// </summary>
        private static void CreateTestItemResults(PdfPTable table, MasterTestManager testmanager, string testname, string testnamelabel)
        {
            HealthCareTest test = (HealthCareTest)testmanager.Results.Tests[testname];
            Paragraph testheader = new Paragraph(testnamelabel);
            testheader.Font.Size = 10;
            testheader.Font.SetStyle(Font.BOLD);
            PdfPCell testheadercell = new PdfPCell(testheader)
            {
                HorizontalAlignment = Element.ALIGN_LEFT,
                Border = Rectangle.NO_BORDER                
            };
            // Each cell gets its own ColorTestCellEvent, which paints the gradient when iText lays
            // out the cell. The event holds currentwriter from the moment it is built, so
            // currentwriter must already be the writer of the document in progress.
            testheadercell.CellEvent = new ColorTestCellEvent(currentwriter, startrowheader, endrowheader);
                table.AddCell(testheadercell);

            // Only Limits[0] is printed, with six decimals and group separators. For example,
            // 1234.5 prints as "1,234.500000" under a culture that uses a comma for grouping.
            PdfPCell high = new PdfPCell(new Paragraph(test.Limits[0].HighLimit.ToString("N6"))
            {
                Font = { Size = 8 }
            })
            {
                HorizontalAlignment = Element.ALIGN_RIGHT,
                Border = Rectangle.NO_BORDER
            };
            high.CellEvent = new ColorTestCellEvent(currentwriter, startrowheader, endrowheader);
            table.AddCell(high);
            PdfPCell low = new PdfPCell(new Paragraph(test.Limits[0].LowLimit.ToString("N6"))
            {
                Font = { Size = 8 }
            })
            {
                HorizontalAlignment = Element.ALIGN_RIGHT,
                Border = Rectangle.NO_BORDER
            };
            low.CellEvent = new ColorTestCellEvent(currentwriter, startrowheader, endrowheader);
            table.AddCell(low);
            // Only CalculatedResults[0] is shown, with four decimals, so both Limits and
            // CalculatedResults must hold at least one entry.
            PdfPCell result = new PdfPCell(new Paragraph(test.CalculatedResults[0].ToString("N4"))
            {
                Font = { Size = 8 }
            })
            {
                HorizontalAlignment = Element.ALIGN_RIGHT,
                Border = Rectangle.NO_BORDER
            };
            result.CellEvent = new ColorTestCellEvent(currentwriter, startrowheader, endrowheader);
            table.AddCell(result);
                // The outcome picks the localised word and the colour pair of the last cell. An
                // outcome outside these four cases adds no fifth cell, so that row is one cell
                // short.
                switch (test.Outcome)
                {
                    case EHealthcareTestOutcome.PASSED:
                        Paragraph p1 = new Paragraph(mLanguage.GetText("Passed", new object[0]));
                        p1.Font.Size = 10;
                        p1.Font.SetStyle(Font.BOLD);
                        PdfPCell passcell = new PdfPCell(p1)
                        {
                            HorizontalAlignment = Element.ALIGN_RIGHT,
                            Border = Rectangle.NO_BORDER
                        };
                        // The label, limit and result cells use the row-header colours, and only
                        // the outcome cell uses the outcome-specific pair.
                        passcell.CellEvent = new ColorTestCellEvent(currentwriter, startpass, endpass);
                        table.AddCell(passcell);
                        break;
                    case EHealthcareTestOutcome.WARNING:
                        Paragraph p2 = new Paragraph(mLanguage.GetText("Warning", new object[0]));
                        p2.Font.Size = 10;
                        p2.Font.SetStyle(Font.BOLD);
                        PdfPCell warningcell = new PdfPCell(p2)
                        {
                            HorizontalAlignment = Element.ALIGN_RIGHT,

                            Border = Rectangle.NO_BORDER
                        };
                        warningcell.CellEvent = new ColorTestCellEvent(currentwriter,startwarning,endwarning);
                        table.AddCell(warningcell);
                        break;
                    case EHealthcareTestOutcome.FAILED:
                        Paragraph p3 = new Paragraph(mLanguage.GetText("Failed", new object[0]));
                        p3.Font.Size = 10;
                        p3.Font.SetStyle(Font.BOLD);
                        PdfPCell failurecell = new PdfPCell(p3)
                        {
                            HorizontalAlignment = Element.ALIGN_RIGHT,

                            Border = Rectangle.NO_BORDER
                        };
                        failurecell.CellEvent = new ColorTestCellEvent(currentwriter, startfail, endfail);
                        table.AddCell(failurecell);
                        break;
                    case EHealthcareTestOutcome.NotPerformed:
                        Paragraph p4 = new Paragraph(mLanguage.GetText("NotPerformed", new object[0]));
                        p4.Font.Size = 10;
                        p4.Font.SetStyle(Font.BOLD);
                        PdfPCell nottestedcell = new PdfPCell(p4)
                        {
                            HorizontalAlignment = Element.ALIGN_RIGHT,

                            Border = Rectangle.NO_BORDER
                        };
                        nottestedcell.CellEvent = new ColorTestCellEvent(currentwriter, startnotperf, endnotperf);
                        table.AddCell(nottestedcell);
                        break;
                }
        }
        
        /// <summary>
        /// Adds col cells that each hold a single space, built from the table's DefaultCell. A col
        /// of 0 or less adds nothing, and a col equal to the table's column count fills exactly one
        /// row.
        /// </summary>
        private static void AddEmptyRow(PdfPTable table, int col)
        {
            for (int i = 0;i < col; i++)
            {
                table.AddCell(" ");   
            }
        }
    }
}
