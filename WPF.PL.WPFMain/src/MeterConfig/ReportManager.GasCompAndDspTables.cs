/*
 * Lays out rows of meter configuration parameters in iTextSharp PdfPTable objects for the PDF
 * reports: a gas-composition table and two blocks of DSP_2 settings alongside a plain DSP table.
 * CreateGasCompTable and CreateDSPTable write straight into a table the caller supplies.
 * DSP2Table1 and DSP2Table2 instead build their own three-column table, group rows under headers
 * titled from the parameter tree, and then add that whole table as one cell of the caller's table.
 * Every row is addressed by a $-separated parameter key, and the DSP keys embed the instance
 * number as "I0" followed by i. DSP2Table2 reads the static ParmTreeManager directly, so it has to
 * be set first, as BuildHealthCareReport does at its start.
 */
using System.Windows;
using C1.WPF.Docking;
using System.Windows.Media;

using iTextSharp.text.pdf;
using PrireRia;
using PrireRia.Parm;
using HealthCareDataModel;
using WPF.PL.WPFMain.Windows.Main.MeterConfig;
using System.Windows.Controls;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using wpfgrid = System.Windows.Controls;
using wfgrid = System.Windows.Forms;
using iTextSharp.text;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using SortOrder = C1.WPF.FlexGrid.SortOrder;
using C1.WPF.FlexGrid;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class ReportManager
    {
        #region General

        /// <summary>
        /// Writes 21 gas components in a fixed order: methane through oxygen first, then i-Butane
        /// through Argon. Each call passes the component's key under
        /// DensVisc$I01$Parameter$Components, its short symbol, its full name, an empty fourth
        /// argument and the shared standardheightdiff spacing. The keys are fixed to instance I01,
        /// since this method takes no instance number.
        /// </summary>
        private static void CreateGasCompTable(PdfPTable gascomptable)
        {
            // BuildHealthCareReport sizes this table as three columns with relative widths 20, 40
            // and 40. Rows appear exactly in the order of these calls, so reordering the calls
            // reorders the printed list.
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$CH4$Imp", "CH4", "Methane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$N2$Imp", "N2", "Nitrogen", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$CO2$Imp", "CO2", "Carbon Dioxide", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$C2$Imp", "C2", "Ethane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$C3$Imp", "C3", "Propane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$H2O$Imp", "H2O", "Water", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$H2S$Imp", "H2S", "Hydrogen Sulfide", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$H2$Imp", "H2", "Hydrogen", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$CO$Imp", "CO", "Carbon Monoxide", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$O2$Imp", "O2", "Oxygen", string.Empty, standardheightdiff);

            // Second block, i-Butane through Argon: eleven rows, giving 21 with the ten above.
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$iC4$Imp", "iC4", "i-Butane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$nC4$Imp", "nC4", "n-Butane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$iC5$Imp", "iC5", "i-Pentane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$nC5$Imp", "nC5", "n-Pentane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$nC6$Imp", "nC6", "n-Hexane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$nC7$Imp", "nC7", "n-Heptane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$nC8$Imp", "nC8", "n-Octane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$nC9$Imp", "nC9", "n-Nonane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$nC10$Imp", "nC10", "n-Decane", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$He$Imp", "He", "Helium", string.Empty, standardheightdiff);
            CreateGasCompLabelValue(gascomptable, "DensVisc$I01$Parameter$Components$Arg$Imp", "Arg", "Argon", string.Empty, standardheightdiff);


        }

        /// <summary>
        /// Writes eleven DSP parameters for instance i straight into dsptable, which
        /// BuildHealthCareReport sizes as three columns of widths 60, 30 and 10. The key pattern
        /// gives "MeasAppl$I01$..." for i = 1, so keys keep the two-digit I01 to I09 form only for
        /// i from 1 to 9; i = 12 would give "I012". No headers or blank rows are added here, and
        /// every row passes 0 as left padding, unlike the standardpaddingleft of the DSP_2 blocks.
        /// </summary>
        private static void CreateDSPTable(int i, PdfPTable dsptable)
        {
            // Each parameter takes two calls on the same key: CreateLabelValue with empty label
            // and value text, then CreateUnit. This key-only form is the one the report uses for
            // every parameter-backed row.
            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BStartFreq", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BStartFreq", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BStopFreq", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BStopFreq", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumSBPulses", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumSBPulses", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumFreq", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumFreq", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumTransFreq", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumTransFreq", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumCMBPulses", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumCMBPulses", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumRepetit", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$BNumRepetit", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I01$Parameter$DSP$MeasureSR"), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I01$Parameter$DSP$MeasureSR"), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$MeasureCycle", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$MeasureCycle", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$SNRLimit", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$SNRLimit", i), string.Empty, standardheightdiff, 0, 10);

            CreateLabelValue(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$TransTFltMode", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(dsptable, string.Format("MeasAppl$I0{0}$Parameter$DSP$TransTFltMode", i), string.Empty, standardheightdiff, 0, 10);

        }
        #endregion

        #region DSP2
        /// <summary>
        /// Builds the first DSP_2 settings block for instance i as its own nested table and appends
        /// it as one cell of table. Five groups are written in order: SigModes, AnalogBoard, Scope,
        /// SignalCapture and Developer. Each is opened by MakeHeader with the group's tree label
        /// and is separated from the next by a three-cell AddEmptyRow.
        /// </summary>
        private static void DSP2Table1(int i, PdfPTable table)
        {
            // A fresh three-column table is made on each call, so repeated calls never add rows to
            // an earlier block. It uses the same 60/30/10 split as the report's other three-column
            // parameter tables.
            PdfPTable dsp2table = new PdfPTable(3);

            dsp2table.HorizontalAlignment = Element.ALIGN_LEFT;
            // A borderless default cell and 100 % width make the nested table fill its parent cell
            // without drawing grid lines.
            dsp2table.DefaultCell.Border = PdfPCell.NO_BORDER;
            dsp2table.WidthPercentage = 100;
            dsp2table.SetWidths(new int[] { 60, 30, 10 });

            // Header text comes from GetParmTreeItemLabel on the group key rather than from a
            // fixed string. The last MakeHeader argument is 0 for these top-level groups, and 5 or
            // 7 for the nested groups in DSP2Table2.
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes", i)),10, 2, true, true, 0);
            // Rows here pass standardpaddingleft as their left padding, where CreateDSPTable
            // passes 0.
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$CMBFull_MinPLen", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$CMBFull_MinPLen", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$CMBShrt_MinPLen", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$CMBShrt_MinPLen", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$SigMode2", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$SigMode2", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$SigMode3", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$SigMode3", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$StartFreq2", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$StartFreq2", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$EndFreq2", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$EndFreq2", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$NumCMBFq", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$NumCMBFq", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$SBFreq2", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$SBFreq2", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$NumSBPls", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$NumSBPls", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$NumCMBPls", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SigModes$NumCMBPls", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            // The blank row has three cells, matching the column count, so it forms exactly one
            // empty row before the next group header.
            AddEmptyRow(dsp2table,3);
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$AnalogBoard", i)), 10, 2, true, true, 0);
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$AnalogBoard$BlueZoneConfig", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$AnalogBoard$BlueZoneConfig", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$AnalogBoard$GainOffset", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$AnalogBoard$GainOffset", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            AddEmptyRow(dsp2table,3);
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope", i)), 10, 2, true, true, 0);
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$StartSlot", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$StartSlot", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$EndSlot", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$EndSlot", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$SpareSignal_1", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$SpareSignal_1", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$SpareSignal_2", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Scope$SpareSignal_2", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            AddEmptyRow(dsp2table,3);
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture", i)), 10, 2, true, true, 0);
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$DisableTrWins", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$DisableTrWins", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$DisWinsCapt", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$DisWinsCapt", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$RawSignals", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$RawSignals", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$StartSample", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$StartSample", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$NumSamples", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$NumSamples", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$NumMacroCycles", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$NumMacroCycles", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$SignalNumber", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$SignalCapture$SignalNumber", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            AddEmptyRow(dsp2table,3);
            // Developer is the last group and has no blank row after it.
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Developer", i)), 10, 2, true, true, 0);
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Developer$UseAltTX", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Developer$UseAltTX", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Developer$UseAltFilter", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Developer$UseAltFilter", i), string.Empty, standardheightdiff, standardpaddingleft, 10);


            // The block is added only after all its rows are written; the caller's table receives
            // it as a single cell.
            table.AddCell(dsp2table);
        }

        /// <summary>
        /// Builds the second DSP_2 block for instance i, holding the Detection group and the
        /// Param2Values list, in the same nested three-column form as DSP2Table1, and appends it as
        /// one cell of table. Headers nest by their last MakeHeader argument. Detection uses 0;
        /// ENP, Criteria, PEnv, AltDet and Param2Values use 5; PDC, which sits under Criteria, uses
        /// 7.
        /// </summary>
        private static void DSP2Table2(int i, PdfPTable table)
        {
            PdfPTable dsp2table = new PdfPTable(3);

            dsp2table.HorizontalAlignment = Element.ALIGN_LEFT;
            dsp2table.DefaultCell.Border = PdfPCell.NO_BORDER;
            dsp2table.WidthPercentage = 100;

            dsp2table.SetWidths(new int[] { 60, 30, 10 });


            // Two headers in a row: the Detection group title is followed at once by the ENP
            // subgroup title, and ENP's three rows follow.
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection", i)), 10, 2, true, true, 0);
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$ENP", i)), 10, 2, true, true, 5);
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$ENP$ThreshOff", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$ENP$ThreshOff", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$ENP$PacketOffset", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$ENP$PacketOffset", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$ENP$SNROffset", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$ENP$SNROffset", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            // Criteria has no rows of its own; its only content is the PDC subheader and the rows
            // after it.
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$Criteria", i)), 10, 2, true, true, 5);
            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$Criteria$PDC", i)), 10, 2, true, true, 7);

            // p runs from 1 to 8, writing PDC_1 through PDC_8. No existence check is made for
            // these keys, unlike the Param2Values rows below.
            for (int p = 1; p < 9; p++)
            {
                CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$Criteria$PDC$PDC_{1}", i, p), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
                CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$Criteria$PDC$PDC_{1}", i, p), string.Empty, standardheightdiff, standardpaddingleft, 10);
            }

            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$PEnv", i)), 10, 2, true, true, 5);
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$PEnv$PhWeight", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$PEnv$PhWeight", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$AltDet", i)), 10, 2, true, true, 5);
            CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$AltDet$AltDetMode", i), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
            CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$AltDet$AltDetMode", i), string.Empty, standardheightdiff, standardpaddingleft, 10);

            // The nested loops write six AltDet entries, with q as the mode and r as the
            // parameter. The order is Mode1Par1, Mode1Par2, Mode1Par3, Mode2Par1, Mode2Par2,
            // Mode2Par3.
            for (int q = 1; q < 3; q++)
            {
                for (int r = 1; r < 4; r++)
                {
                    CreateLabelValue(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$AltDet$Mode{1}Par{2}", i, q, r), string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 10);
                    CreateUnit(dsp2table, string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Detection$AltDet$Mode{1}Par{2}", i, q, r), string.Empty, standardheightdiff, standardpaddingleft, 10);

                }
            }

            MakeHeader(dsp2table, GetParmTreeItemLabel(string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Param2Values", i)), 10, 2, true, true, 5);
            // The group entry is looked up in Listofparmtreeitems and cast to ParmTreeItem. Only
            // its MaxIndex is used, as the upper bound of the value list.
            ParmTreeItem treeitem = (ParmTreeItem)ParmTreeManager.Listofparmtreeitems[string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Param2Values", i)];



            // p runs from 1 to MaxIndex inclusive, so a MaxIndex of 0 writes no rows.
            for (int p = 1; p < treeitem.MaxIndex + 1; p++)
            {
                string value = string.Format("MeasAppl$I0{0}$Parameter$DSP_2$Param2Values$Value_{1}", i, p);
                // Each value key is checked against Listofparmitems, a different collection from
                // the tree-item list above, and missing indices are skipped. For example, with
                // MaxIndex 4 and no Value_3, rows are written for Value_1, Value_2 and Value_4
                // only.
                if (ParmTreeManager.Listofparmitems.ContainsKey(value))
                {
                    // These rows pass 8 as the last argument, where every other row in this file
                    // passes 10.
                    CreateLabelValue(dsp2table, value, string.Empty, string.Empty, standardheightdiff, standardpaddingleft, 8);
                    CreateUnit(dsp2table, value, string.Empty, standardheightdiff, standardpaddingleft, 8);
                }
            }


            // As in DSP2Table1, the caller's table receives the finished block as one cell.
            table.AddCell(dsp2table);
        }

        #endregion
    }
}
