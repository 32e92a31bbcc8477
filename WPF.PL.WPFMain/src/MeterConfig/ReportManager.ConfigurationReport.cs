/*
 * Builds a multi-page PDF configuration report for one measurement instance of a meter and writes
 * it to a file, using iTextSharp. BuildConfigurationReport first copies the parameter tree
 * manager, units, version flag and preferences from its arguments into static members of the
 * partial class, which the helper builders (CreateLabelValue, CreateUnit and the Create...Table
 * methods) read when they look up parameter values. The index i is put into every parameter key
 * pattern as MeasAppl$I0{i}$..., so it selects which instance's parameters fill the tables.
 * Sections are added to the document in a fixed order, with MakeNewPage calls between groups, and
 * a ConfigurationReportEvents object is registered as the writer's page event handler with a
 * header text, serial number and expected page count. The output stream is disposed in a finally
 * block whether or not the build completes.
 */
using System;
using System.Windows;
using PrireRia;
using iTextSharp.text.pdf;
using iTextSharp.text;
using PrireRia.Meters;
using System.Reflection;
using PrireRia.Parm;
using Xceed.Wpf.Toolkit;
using Midafen.Languages;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class ReportManager
    {
        /// <summary>
        /// Writes the report to the path in reportname and fills it with the parameters of instance
        /// i, whose key prefix is built with the format "MeasAppl$I0{0}". For example, i = 1 gives
        /// "MeasAppl$I01$Parameter$..." and i = 3 gives "MeasAppl$I03$Parameter$...".
        /// </summary>
        public static void BuildConfigurationReport(string reportname, ParmTreeManager ptm, Meter meter, int i)
        {
            // These are static, so they hold the values of the most recent call. The helper
            // builders below read them, so they must be set before any table is built.
            ParmTreeManager = ptm;
            SonicUnit = meter.Units;
            Version28 = meter.Version28;
            Preferences = meter.Preferences;
            // The as cast yields null if the "LangNew" resource is missing or has another type,
            // and the GetText calls below would then throw.
            mLanguage = App.Current.Resources["LangNew"] as LanguageManagerEx;
            // Create header fonts.
            FontFactory.GetFont("Arial", 6);
            FontFactory.GetFont("Arial", 8);

            Document document = new Document();
            // The file is created before the try, so the finally only runs once a stream exists.
            // File.Create overwrites any existing file at that path.
            System.IO.FileStream file = System.IO.File.Create(reportname);
            try
            {
            // The writer must be bound to the document and stream before Open, because Open starts
            // the first page that the writer renders.
            PdfWriter writer = PdfWriter.GetInstance(document, file);
            document.Open();
            // The expected page count starts at six and gains one when the parameter tree holds a
            // DSP_2 key for this instance. For example, with i = 2 the lookup key is
            // "MeasAppl$I02$Parameter$DSP_2", which gives 7 pages when present.
            int numberOfPages = 6;
            if (ParmTreeManager.Listofparmtreeitems.ContainsKey(String.Format("MeasAppl$I0{0}$Parameter$DSP_2", i)))
            {
                numberOfPages++;
            }
            // The event object receives the header text, the meter body serial number and the page
            // total. It is attached to the writer, not to the document.
            ConfigurationReportEvents events = new ConfigurationReportEvents();
            // The header text uses a fixed dd-MMM-yyyy HH:mm:ss timestamp, which does not depend
            // on the current culture.
            events.Header = "SonicExplorer Configuration Report: " + meter.Name + "-" +  DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            events.SerialNumber = GetParmItemValue(String.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$MeterBodySerialNumber", i));
            events.TotalPageNumber = numberOfPages;
            writer.PageEvent = events;

            // The top banner is a three-column table laid out as logo, title, logo, with relative
            // widths 15:60:15. Each cell keeps only a bottom border, so together the cells draw
            // one rule line under the banner.
            Paragraph p = new Paragraph() {IndentationLeft = 25 };

            PdfPTable table = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };
            table.DefaultCell.Border = Rectangle.BOTTOM_BORDER;
            table.WidthPercentage = 100;
            table.SetWidths(new int[] { 15, 60, 15 });

            // The logo is loaded from a pack resource, converted to bytes and wrapped as an
            // iTextSharp Image. The true argument to PdfPCell scales the image to fit the cell.
            Image img = Image.GetInstance(GetByteArrayFromBitmapImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Pictures/seconfigreportlogo.png"))));
            table.AddCell(new PdfPCell(img, true) { Border = Rectangle.BOTTOM_BORDER, PaddingBottom = 5, VerticalAlignment = Element.ALIGN_BOTTOM }); //png, fit cell

            // DateTime.Now is formatted with the default ToString here, so unlike the event header
            // this timestamp follows the current culture.
            Paragraph header = new Paragraph(String.Format("SonicExplorer Configuration Report: {0} - {1}", meter.Name, DateTime.Now))
            {
                Font = { Size = 8 }
            };
            header.Font.SetStyle(Font.ITALIC);
            table.AddCell(new PdfPCell(header) { Border = Rectangle.BOTTOM_BORDER, HorizontalAlignment = PdfPCell.ALIGN_CENTER, PaddingBottom = 5, VerticalAlignment = PdfPCell.ALIGN_BOTTOM });

            Image img1 = Image.GetInstance(GetByteArrayFromBitmapImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Pictures/elsterconfigreportlogo.png"))));
            table.AddCell(new PdfPCell(img1, true) { Border = Rectangle.BOTTOM_BORDER, PaddingBottom = 5, VerticalAlignment = Element.ALIGN_BOTTOM }); //png, fit cell

            p.Add(table);
            document.Add(p);
            // emptyheader is a member shared by this partial class. It is used both as a vertical
            // spacer between sections and as a filler cell inside tables.
            document.Add(emptyheader);
            Paragraph metID = new Paragraph(mLanguage.GetText("MeterIdentification")) { Font = { Size = 12, Color = BaseColor.Blue } };
            metID.Font.SetStyle(Font.BOLD);
            metID.SpacingAfter = 5;
            document.Add(metID);
            Paragraph p1 = new Paragraph() { IndentationLeft = 25 };

            // Two-column identification table. Rows come either from a parameter key with empty
            // label and value arguments, or, when the key is empty, from the explicit localized
            // label and value passed in.
            PdfPTable table1 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT};
            table1.DefaultCell.Border = Rectangle.NO_BORDER;
            table1.WidthPercentage = 75;
            table1.SetWidths(new int[] { 50, 50 });
            CreateLabelValue(table1, String.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i), mLanguage.GetText("InstrumentType"), String.Empty, standardheightdiff);
            CreateLabelValue(table1, String.Format("MeasAppl$I0{0}$Parameter$SpoolPiece$MeterBodySerialNumber", i), String.Empty, String.Empty, standardheightdiff);
            CreateLabelValue(table1, String.Empty, mLanguage.GetText("MeterName"), meter.Name, standardheightdiff);
            CreateLabelValue(table1, String.Empty, mLanguage.GetText("MeterIPAddress"), meter.IPAddress, standardheightdiff);
            // This is the version of the executing assembly, which is the program producing the
            // report, not the meter firmware.
            CreateLabelValue(table1, String.Empty, mLanguage.GetText("SonicExVersionLabel"), Assembly.GetExecutingAssembly().GetName().Version.ToString(), standardheightdiff);
            p1.Add(table1);
          
            document.Add(p1);
            document.Add(emptyheader);
            Paragraph dspIdentification = new Paragraph("DSP") { Font = { Size = 12, Color = BaseColor.Blue }, IndentationLeft = 5 };
            dspIdentification.Font.SetStyle(Font.BOLD);
            dspIdentification.SpacingAfter = 5;
            document.Add(dspIdentification);
            Paragraph p4 = new Paragraph() { IndentationLeft = 25 };
            // Three columns at relative widths 50:40:10. CreateDSPTable fills this table using the
            // instance index.
            PdfPTable dspTable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT};
            dspTable.DefaultCell.Border = Rectangle.NO_BORDER;
            dspTable.WidthPercentage = 75;
            dspTable.SetWidths(new int[] { 50, 40, 10 });
            CreateDSPTable(i, dspTable);

            p4.Add(dspTable);
            document.Add(p4);

            document.Add(emptyheader);

            Paragraph detSett = new Paragraph(mLanguage.GetText("DetectionSettings")) { Font = { Size = 12, Color = BaseColor.Blue } };
            detSett.Font.SetStyle(Font.BOLD);
            detSett.SpacingAfter = 5;
            document.Add(detSett);
            // Relative widths are used, so the total does not need to be 100. Here
            // 9+15+13+18+16+14 = 85, so the first column gets 9/85, about 10.6 %, of the full
            // table width.
            PdfPTable table2 = new PdfPTable(6) { HorizontalAlignment = Element.ALIGN_RIGHT };
            table2.DefaultCell.Border = Rectangle.NO_BORDER;
            table2.WidthPercentage = 100;
            table2.SetWidths(new int[] { 9, 15, 13, 18, 16, 14 });
            // DefaultCell settings apply only to cells added through AddCell with a string or
            // phrase. A PdfPCell passed in directly keeps its own alignment.
            table2.DefaultCell.HorizontalAlignment = Element.ALIGN_RIGHT;

            CreateDetectionSettingsTable(meter, i, table2);

            document.Add(table2);
            document.Add(emptyheader);

            Paragraph phhspl = new Paragraph(mLanguage.GetText("SpoolpieceParameters")) { Font = { Size = 12, Color = BaseColor.Blue } };
            phhspl.Font.SetStyle(Font.BOLD);
            detSett.SpacingAfter = 5;
            phhspl.SpacingAfter = 5;
            document.Add(phhspl);
            Paragraph cspared = new Paragraph() { IndentationLeft = 25 };
            // Spool piece section: table3 holds the diameter rows and spLineTable holds the
            // per-line rows. Each table goes into its own indented paragraph.
            PdfPTable table3 = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };
            table3.DefaultCell.Border = Rectangle.NO_BORDER;
            table3.WidthPercentage = 75;
            table3.SetWidths(new int[] { 50, 40, 10 });
            CreateSpoolpieceDiameter(i, table3);
            cspared.Add(table3);
            document.Add(cspared);
            Paragraph p3 = new Paragraph() { IndentationLeft = 25 };
            // Unlike the neighbouring tables, this table's DefaultCell.Border is not set. Cells
            // added through the default cell therefore keep iTextSharp's default box border.
            PdfPTable spLineTable = new PdfPTable(4) {HorizontalAlignment = Element.ALIGN_LEFT };
            spLineTable.WidthPercentage = 75;
            spLineTable.SetWidths(new int[] { 25, 25, 25, 25 });
            CreateSpoolPieceTable(meter, i, spLineTable);


            p3.Add(spLineTable);
            document.Add(p3);
            MakeNewPage(document, false);
            // The DSP2 page and the page break after it are added only when CompareVersions
            // returns true for this meter against version 3.0.
            if (PrireRia.Utils.Utils.CompareVersions(meter, new Version("3.0"), true))
            {
                MakeDSP2Page(i, document);
                MakeNewPage(document, false);
            }
            Paragraph velMod = new Paragraph(mLanguage.GetText("V_moduleParameters")) { Font = { Size = 12, Color = BaseColor.Blue } };
            velMod.Font.SetStyle(Font.BOLD);
            velMod.SpacingAfter = 5;
            document.Add(velMod);
            Paragraph pvelmod = new Paragraph() { IndentationLeft = 25 };
            // Velocity module table with three columns. A PdfPTable renders only complete rows, so
            // each heading paragraph is followed by two emptyheader cells to fill its row.
            PdfPTable velModTable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            velModTable.DefaultCell.Border = Rectangle.NO_BORDER;
            velModTable.WidthPercentage = 75;
            velModTable.SetWidths(new int[] { 50, 40, 10 });
            Paragraph pSOS = new Paragraph(mLanguage.GetText("SpeedofSound")) { Font = { Size = 10 }, IndentationRight = 10 };
            pSOS.Font.SetStyle(Font.BOLD);
            velModTable.AddCell(pSOS);
            velModTable.AddCell(emptyheader);
            velModTable.AddCell(emptyheader);
            // Each parameter contributes a row made of its label and value from CreateLabelValue,
            // followed by its unit from CreateUnit in the third column. Both calls use the same
            // key.
            CreateLabelValue(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoSLowLimit", i), String.Empty, String.Empty, standardheightdiff);
            CreateUnit(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoSLowLimit", i), String.Empty, standardheightdiff);
            CreateLabelValue(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoSHighLimit", i), String.Empty, String.Empty, standardheightdiff);
            CreateUnit(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoSHighLimit", i), String.Empty, standardheightdiff);
            // Three filler cells form a blank row that separates the speed-of-sound limits from
            // the gas-velocity block.
            velModTable.AddCell(emptyheader);
            velModTable.AddCell(emptyheader);
            velModTable.AddCell(emptyheader);
            Paragraph pVogas = new Paragraph(mLanguage.GetText("VelocityofGas")) { Font = { Size = 10 }, IndentationRight = 10 };
            pVogas.Font.SetStyle(Font.BOLD);
            velModTable.AddCell(pVogas);
            velModTable.AddCell(emptyheader);
            velModTable.AddCell(emptyheader);
            CreateLabelValue(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoGrawLowLimit", i), String.Empty, String.Empty, standardheightdiff);
            CreateUnit(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoGrawLowLimit", i), String.Empty, standardheightdiff);
            CreateLabelValue(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoGrawHighLimit", i), String.Empty, String.Empty, standardheightdiff);
            CreateUnit(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$VoGrawHighLimit", i), String.Empty, standardheightdiff);

            // MinPerformance and MaxTTimeStdDev follow the gas-velocity limits without a heading
            // of their own.
            CreateLabelValue(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$MinPerformance", i), String.Empty, String.Empty, standardheightdiff);
            CreateUnit(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$MinPerformance", i), String.Empty, standardheightdiff);
            CreateLabelValue(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$MaxTTimeStdDev", i), String.Empty, String.Empty, standardheightdiff);
            CreateUnit(velModTable, String.Format("MeasAppl$I0{0}$Parameter$VParameter$MaxTTimeStdDev", i), String.Empty, standardheightdiff);
            pvelmod.Add(velModTable);
            document.Add(pvelmod);
            Paragraph prco = new Paragraph(mLanguage.GetText("ProfileCorrection")) { Font = { Size = 12, Color = BaseColor.Blue } };
            prco.Font.SetStyle(Font.BOLD);
            prco.SpacingAfter = 5;
            document.Add(prco);
            Paragraph pprofile = new Paragraph() { IndentationLeft = 25 };
            PdfPTable profiletable = new PdfPTable(4) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            profiletable.DefaultCell.Border = Rectangle.NO_BORDER;
            // Four equal columns. CreateProfileCorrTable fills the table for instance i before it
            // is wrapped in the indented paragraph.
            profiletable.WidthPercentage = 75; profiletable.SetWidths(new int[] { 25, 25, 25, 25 }); CreateProfileCorrTable(i, profiletable);
            pprofile.Add(profiletable);
            document.Add(pprofile);
            Paragraph tempPress = new Paragraph(mLanguage.GetText("BodyTemperaturePressure")) { Font = { Size = 10, Color = BaseColor.Blue } };
            tempPress.Font.SetStyle(Font.BOLD);
            document.Add(tempPress);
            Paragraph pres = new Paragraph() { IndentationLeft = 25, SpacingAfter = 5 };
            // Temperature and pressure share one table, so their label, value and unit columns
            // line up. Each block is introduced by a MakeHeader row.
            PdfPTable typres = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT};
            typres.DefaultCell.Border = Rectangle.NO_BORDER;
            typres.WidthPercentage = 75;
            typres.SetWidths(new int[] { 50, 40, 10 });
            MakeHeader(typres, mLanguage.GetText("Temperature"), 10, 2);
            CreateTemperatureTable(i, typres);
            MakeHeader(typres, mLanguage.GetText("Pressure"), 10, 2);
            CreatePressureTable(i, typres);
            pres.Add(typres);
            document.Add(pres);
            Paragraph phdenvis = new Paragraph(mLanguage.GetText("DensityViscosity")) { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            phdenvis.Font.SetStyle(Font.BOLD);
            document.Add(phdenvis);
            Paragraph pdenvis = new Paragraph() { IndentationLeft = 25, SpacingAfter = 5 };
            PdfPTable venstable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT};
            venstable.DefaultCell.Border = Rectangle.NO_BORDER;
            venstable.WidthPercentage = 75;
            venstable.SetWidths(new int[] { 60, 30, 10 });
            // Unlike most builders, CreateDensViscTable receives no instance index and works only
            // from the static state set at the top of this method.
            CreateDensViscTable(venstable);
            pdenvis.Add(venstable);
            document.Add(pdenvis);
            Paragraph puis = new Paragraph(mLanguage.GetText("DensViscInputs")) { Font = { Size = 10 } };
            puis.Font.SetStyle(Font.BOLD);
            document.Add(puis);
            Paragraph piup = new Paragraph() { IndentationLeft = 25 };
            PdfPTable uistable = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT};
            uistable.DefaultCell.Border = Rectangle.NO_BORDER;
            uistable.WidthPercentage = 75;
            uistable.SetWidths(new int[] { 40, 60 });
            // These keys sit under the $Input$ branch of the instance rather than $Parameter$.
            // Each one gives a label/value row in the two-column table.
            CreateLabelValue(uistable, String.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$p_actual", i), String.Empty, String.Empty, standardheightdiff);
            CreateLabelValue(uistable, String.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$T_actual", i), String.Empty, String.Empty, standardheightdiff);
            CreateLabelValue(uistable, String.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$Density", i), String.Empty, String.Empty, standardheightdiff);
            CreateLabelValue(uistable, String.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$Viscosity", i), String.Empty, String.Empty, standardheightdiff);
            CreateLabelValue(uistable, String.Format("MeasAppl$I0{0}$Input$USM_DensViscInput$Status", i), String.Empty, String.Empty, standardheightdiff);
            piup.Add(uistable);
            document.Add(piup);
            MakeNewPage(document, false);
            Paragraph pgas = new Paragraph(mLanguage.GetText("GasComposition")) { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            pgas.Font.SetStyle(Font.BOLD);
            document.Add(pgas);
            PdfPTable gastable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            gastable.DefaultCell.Border = Rectangle.NO_BORDER;
            gastable.WidthPercentage = 75;
            gastable.SetWidths(new int[] { 20, 40, 40 });
            Paragraph pgastable = new Paragraph() { IndentationLeft = 25 };
            // Like the density/viscosity table, the gas composition table is built without an
            // instance index.
            CreateGasCompTable(gastable);
            pgastable.Add(gastable);
            document.Add(pgastable);
            // This heading and several later ones are literal strings, so they are not passed
            // through the language manager.
            Paragraph padadl = new Paragraph("Adjustment and Linearization Parameters") { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            padadl.Font.SetStyle(Font.BOLD);
            document.Add(padadl);
            PdfPTable adjtable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            adjtable.DefaultCell.Border = Rectangle.NO_BORDER;
            adjtable.WidthPercentage = 75;
            adjtable.SetWidths(new int[] { 50, 40, 10 });
            Paragraph padjtable = new Paragraph() { IndentationLeft = 25 };
            // emptyheader is passed in so that the builder can use it as a filler cell.
            CreateAdjustmentTable(i, emptyheader, adjtable);
            padjtable.Add(adjtable);
            document.Add(padjtable);
            // Linearization is split across two tables that one call fills together: a
            // three-column llintable and a two-column linearizationTable. They are added to the
            // document in that order, each inside its own indented paragraph.
            PdfPTable llintable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };
            llintable.DefaultCell.Border = Rectangle.NO_BORDER;
            llintable.WidthPercentage = 75;
            llintable.SetWidths(new int[] { 50, 40, 10 });
            Paragraph pllin = new Paragraph() { IndentationLeft = 25 };
            PdfPTable linearizationTable = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT};
            linearizationTable.DefaultCell.Border = Rectangle.NO_BORDER;
            linearizationTable.WidthPercentage = 100;
            linearizationTable.SetWidths(new int[] { 50, 50 });
            Paragraph plintab = new Paragraph() { IndentationLeft = 25 };
            CreateLinearizationTable(i, llintable, linearizationTable);
            pllin.Add(llintable);
            plintab.Add(linearizationTable);
            document.Add(pllin);
            document.Add(plintab);
            MakeNewPage(document, false);
            Paragraph pwet = new Paragraph("Wet Gas Filter Limits") { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            pwet.Font.SetStyle(Font.BOLD);
            document.Add(pwet);
            // Five columns at relative widths 25:20:10:25:20. After CreateWetGasTable, each
            // label/value row below is followed by three emptyheader cells so that the row reaches
            // all five columns.
            PdfPTable wettable_6 = new PdfPTable(5) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            wettable_6.DefaultCell.Border = Rectangle.NO_BORDER;
            wettable_6.WidthPercentage = 75;
            wettable_6.SetWidths(new int[] { 25, 20, 10, 25, 20 });
            Paragraph pwettable = new Paragraph() { IndentationLeft = 25 };
            CreateWetGasTable(i, wettable_6);
            CreateLabelValue(wettable_6, String.Format("MeasAppl$I0{0}$Parameter$LPF$LPFMode", i), String.Empty, String.Empty, standardheightdiff);
            wettable_6.AddCell(emptyheader);
            wettable_6.AddCell(emptyheader);
            wettable_6.AddCell(emptyheader);
            CreateLabelValue(wettable_6, String.Format("MeasAppl$I0{0}$Parameter$LPF$Sensitivity", i), String.Empty, String.Empty, standardheightdiff);
            wettable_6.AddCell(emptyheader);
            wettable_6.AddCell(emptyheader);
            wettable_6.AddCell(emptyheader);
            pwettable.Add(wettable_6);
            document.Add(pwettable);
            Paragraph pcompara = new Paragraph("Combination Parameters") { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            pcompara.Font.SetStyle(Font.BOLD);
            document.Add(pcompara);
            PdfPTable combitable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            combitable.DefaultCell.Border = Rectangle.NO_BORDER;
            combitable.WidthPercentage = 75;
            combitable.SetWidths(new int[] { 50, 40, 10 });
            Paragraph pcombi = new Paragraph() { IndentationLeft = 25 };
            // Passing 0 here, instead of standardheightdiff, adds no extra top spacing to this
            // row. The single emptyheader after it fills the third column.
            CreateLabelValue(combitable, String.Format("MeasAppl$I0{0}$Parameter$CalParameter$CombiMethod", i), "", "", 0);
            combitable.AddCell(emptyheader);
            pcombi.Add(combitable);
            document.Add(pcombi);
            // The first row is a heading row of four cells: "Weighting Factors" over the first
            // pair of columns and "FT Factors" over the second. CreateWeightingFTTable adds the
            // value rows beneath them.
            PdfPTable weighting = new PdfPTable(4) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            weighting.DefaultCell.Border = Rectangle.NO_BORDER;
            weighting.WidthPercentage = 75;
            weighting.SetWidths(new int[] { 25, 25, 25, 25 });
            Paragraph pweig = new Paragraph() { IndentationLeft = 25 };
            Paragraph pwigh = new Paragraph("Weighting Factors") { Font = { Size = 10, Color = BaseColor.Blue } };
            weighting.AddCell(pwigh);
            weighting.AddCell(emptyheader);
            Paragraph pftfac = new Paragraph("FT Factors") { Font = { Size = 10, Color = BaseColor.Blue } };
            weighting.AddCell(pftfac);
            weighting.AddCell(emptyheader);
            CreateWeightingFTTable(i, weighting);
            pweig.Add(weighting);
            document.Add(pweig);
            // This three-column table holds only the section heading and the two direction
            // captions. It is added directly to the document, without indentation, so it sits as a
            // caption row above the four-column gain table.
            PdfPTable gints = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 2 };
            gints.DefaultCell.Border = Rectangle.NO_BORDER;
            gints.WidthPercentage = 75;
            gints.SetWidths(new int[] { 50, 25, 25 });
            Paragraph pgains = new Paragraph("Gain Parameters") { Font = { Size = 12, Color = BaseColor.Blue } };
            pgains.Font.SetStyle(Font.BOLD);
            gints.AddCell(pgains);
            gints.AddCell("A->B [db]");
            gints.AddCell("B->A [db]");
            document.Add(gints);
            PdfPTable gaintable = new PdfPTable(4) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            gaintable.DefaultCell.Border = Rectangle.NO_BORDER;
            gaintable.WidthPercentage = 75;
            gaintable.SetWidths(new int[] { 25, 25, 25, 25 });
            Paragraph pgaintab = new Paragraph() { IndentationLeft = 25 };
            CreateGainTable(i, emptyheader, gaintable);
            pgaintab.Add(gaintable);
            document.Add(pgaintab);
            // A heading row with the section title and the "Com 1" / "Com 2" captions, which are
            // right-aligned over the columns that CreateComPortTable fills below.
            PdfPTable pcomme = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            pcomme.DefaultCell.Border = Rectangle.NO_BORDER;
            pcomme.WidthPercentage = 77;
            pcomme.SetWidths(new int[] { 46, 27, 27 });
            Paragraph pcomp = new Paragraph("ComPort") { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            pcomp.Font.SetStyle(Font.BOLD);
            pcomme.AddCell(pcomp);
            pcomme.AddCell(new PdfPCell(new Paragraph("Com 1") { Font = { Size = 12 } }) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER });
            pcomme.AddCell(new PdfPCell(new Paragraph("Com 2") { Font = { Size = 12 } }) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_LEFT, Border = Rectangle.NO_BORDER });
            document.Add(pcomme);
            PdfPTable commtBl = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };
            commtBl.DefaultCell.Border = Rectangle.NO_BORDER;
            commtBl.WidthPercentage = 75;
            commtBl.SetWidths(new int[] { 40, 30, 30 });
            Paragraph pcomtab = new Paragraph() { IndentationLeft = 25 };
            // The false argument is passed through to CreateComPortTable together with the
            // instance index.
            CreateComPortTable(commtBl, i, false);
            pcomtab.Add(commtBl);
            document.Add(pcomtab);
            // The TwinSonic section is added only when the item looked up for this instance's
            // TwinSonic Mode key is not null. It uses Listofparmitems, not the Listofparmtreeitems
            // map checked earlier.
            if (ParmTreeManager.Listofparmitems[String.Format("MeasAppl$I0{0}$Parameter$TwinSonic$Mode", i)] != null)
            {
                Paragraph ptwin = new Paragraph("TwinSonic") { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
                ptwin.Font.SetStyle(Font.BOLD);
                document.Add(ptwin);
                PdfPTable twintable = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
                twintable.DefaultCell.Border = Rectangle.NO_BORDER;
                twintable.WidthPercentage = 75;
                twintable.SetWidths(new int[] { 50, 50 });
                Paragraph ptwintable = new Paragraph() { IndentationLeft = 25 };
                CreateTwinSonicTable(i, twintable);
                ptwintable.Add(twintable);
                document.Add(ptwintable);
            }
            MakeNewPage(document, false);
            // A heading row for the frequency outputs: the section title in the first quarter,
            // then the localized captions for outputs 1 and 2, right-aligned.
            PdfPTable pffoutp = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            pffoutp.DefaultCell.Border = Rectangle.NO_BORDER;
            pffoutp.WidthPercentage = 100;
            pffoutp.SetWidths(new int[] { 25, 25, 50 });
            Paragraph pfreqp = new Paragraph("Frequency Output") { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            pfreqp.Font.SetStyle(Font.BOLD);
            pffoutp.AddCell(pfreqp);
            Paragraph pfrq1 = new Paragraph(mLanguage.GetText("FreqOutput1")) { Font = { Size = 10 } };
            pfrq1.Font.SetStyle(Font.BOLD);
            Paragraph pfrq2 = new Paragraph(mLanguage.GetText("FreqOutput2")) { Font = { Size = 10 } };
            pfrq2.Font.SetStyle(Font.BOLD);
            pffoutp.AddCell(new PdfPCell(pfrq1) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
            pffoutp.AddCell(new PdfPCell(pfrq2) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
            document.Add(pffoutp);
            PdfPTable pfreqoutp = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            pfreqoutp.DefaultCell.Border = Rectangle.NO_BORDER;
            pfreqoutp.WidthPercentage = 100;
            pfreqoutp.SetWidths(new int[] { 50, 50 });
            // Outputs 1 and 2 are built into the same two-column table, in that order. The channel
            // number is the only argument besides the table.
            CreateFrequencyTable(pfreqoutp, 1);
            CreateFrequencyTable(pfreqoutp, 2);
            document.Add(pfreqoutp);
            // A heading row for the analog/digital block, with the same 25:25:50 layout as the
            // frequency heading above.
            PdfPTable panaldig = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            panaldig.DefaultCell.Border = Rectangle.NO_BORDER;
            panaldig.WidthPercentage = 100;
            panaldig.SetWidths(new int[] { 25, 25, 50 });
            Paragraph panag = new Paragraph("Analog/Digital") { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            panag.Font.SetStyle(Font.BOLD);
            panaldig.AddCell(panag);
            Paragraph pan1 = new Paragraph(mLanguage.GetText("Analog1")) { Font = { Size = 10 } };
            pan1.Font.SetStyle(Font.BOLD);
            Paragraph pan2 = new Paragraph(mLanguage.GetText("Analog2")) { Font = { Size = 10 } };
            pan2.Font.SetStyle(Font.BOLD);
            panaldig.AddCell(new PdfPCell(pan1) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
            panaldig.AddCell(new PdfPCell(pan2) { HorizontalAlignment = Element.ALIGN_RIGHT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER });
            document.Add(panaldig);
            PdfPTable panaldgTab = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT, SpacingAfter = 5 };
            panaldgTab.DefaultCell.Border = Rectangle.NO_BORDER;
            panaldgTab.WidthPercentage = 100;
            panaldgTab.SetWidths(new int[] { 50, 50 });
            // As with the frequency outputs, channels 1 and 2 share one two-column table and are
            // added in that order.
            AddAnalogTable(panaldgTab, 1);
            AddAnalogTable(panaldgTab, 2);
            document.Add(panaldgTab);
            Paragraph pgemcor = new Paragraph(mLanguage.GetText("GeomertyCorrectionOnOff")) { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            pgemcor.Font.SetStyle(Font.BOLD);
            document.Add(pgemcor);
            // Geometry correction uses the common label/value/unit layout at 50:40:10, filled for
            // instance i.
            PdfPTable pgeom = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };
            pgeom.DefaultCell.Border = Rectangle.NO_BORDER;
            pgeom.WidthPercentage = 100;
            pgeom.SetWidths(new int[] { 50, 40, 10 });
            Paragraph pgeomt = new Paragraph();
            pgeomt.IndentationLeft = 25;
            CreateGeomCorrectionTable(i, pgeom);
            pgeomt.Add(pgeom);
            document.Add(pgeomt);
            MakeNewPage(document, false);
            #region version table
            Paragraph pafb = new Paragraph(mLanguage.GetText("AFB Versions")) { Font = { Size = 12, Color = BaseColor.Blue }, SpacingAfter = 5 };
            pafb.Font.SetStyle(Font.BOLD);
            document.Add(pafb);
            // The version table starts with a bold header row (name, value, checksum), followed by
            // one row for each AFB and then one row for each SFB. If both lists are empty, only
            // the header row is shown.
            PdfPTable afbtable = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };
            afbtable.DefaultCell.Border = Rectangle.NO_BORDER;
            afbtable.WidthPercentage = 100;
            afbtable.SetWidths(new int[] { 34, 33, 33 });
            Paragraph pafbtab = new Paragraph() { IndentationLeft = 25 };
            Paragraph paft = new Paragraph(mLanguage.GetText("HeaderName")) { Font = { Size = 10 } };
            paft.Font.SetStyle(Font.BOLD);
            Paragraph pavt = new Paragraph(mLanguage.GetText("ValueText")) { Font = { Size = 10 } };
            pavt.Font.SetStyle(Font.BOLD);
            Paragraph paft2 = new Paragraph(mLanguage.GetText("AFBChecksum")) { Font = { Size = 10 } };
            paft2.Font.SetStyle(Font.BOLD);
            afbtable.AddCell(new PdfPCell(paft) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
            afbtable.AddCell(new PdfPCell(pavt) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
            afbtable.AddCell(new PdfPCell(paft2) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
            foreach (AFBFile afb in meter.AFBs)
            {
                // Name, version and CRC are each passed through mLanguage.GetText, so every cell
                // shows whatever text the language manager returns for that string.
                afbtable.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(afb.Name)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                afbtable.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(afb.Version)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                afbtable.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(afb.HexCRC)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
            }
            foreach (AFBFile sfb in meter.SFBs)
            {
                afbtable.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(sfb.Name)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                afbtable.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(sfb.Version)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
                afbtable.AddCell(new PdfPCell(new Paragraph(mLanguage.GetText(sfb.HexCRC)) { Font = { Size = 10 } }) { HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, PaddingTop = standardheightdiff });
            }
            pafbtab.Add(afbtable);
            document.Add(pafbtab);
            #endregion
            // Close finishes the PDF through the writer. If any earlier step throws, Close is
            // skipped, and the finally block only releases the stream, leaving whatever was
            // already written in the file.
            document.Close();
            }
            finally
            {
                // On success the writer normally closes the stream during document.Close.
                // Disposing a FileStream a second time has no effect.
                file.Dispose();
            }
        }
    }
}
