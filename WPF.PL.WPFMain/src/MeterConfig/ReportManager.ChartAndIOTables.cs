/*
 * Builds sections of a PDF report with iTextSharp, filling tables from parameter tree entries that
 * are looked up by '$'-separated path strings in the static ParmTreeManager collections. Every
 * method except SortAFBs appends cells to a PdfPTable or Document that the caller passes in. A
 * PdfPTable fills its cells left to right and row by row, so the order and number of AddCell and
 * CreateLabelValue/CreateUnit calls decide which column each value lands in. The methods share the
 * class's static emptyheader cell, standardheightdiff spacing and mLanguage translator. SortAFBs
 * stands apart: it only reorders a merged list of AFB files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PrireRia.Parm;
namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Manage all reports handled in SonicExplorer.
    /// </summary>
    public partial class ReportManager
    {
        #region Manage Chart Test Methods
        /// <summary>
        /// Weighting Factor and Flow Correction Factor
        /// </summary>
        /// <param name="i"></param>
        /// <param name="combinationtable"></param>
        private static void CreateWeightingFTTable(int i, PdfPTable combinationtable)
        {
            // 4 rows..
            int numberpathparms = 4;
            // The row count defaults to 4. When the WFactors subtree for this instance exists, its
            // number of child parameters sets the row count instead. For example, a subtree with
            // six items gives six rows.
            if (ParmTreeManager.Listofparmtreeitems.ContainsKey(string.Format("MeasAppl$I0{0}$Parameter$CalParameter$WFactors", i)))
            {
                numberpathparms = ((ParmTreeItem)ParmTreeManager.Listofparmtreeitems[string.Format("MeasAppl$I0{0}$Parameter$CalParameter$WFactors", i)]).ParmItems.Count;
            }

            // Each row writes the weighting factor with its label, then either the matching
            // correction factor or a blank entry, so every row has the same number of cells and
            // later rows stay aligned.
            for (int j = 0; j < numberpathparms; j++)
            {
                // Parameter names are 1-based, so loop index j maps to Wf_{j+1}; with i = 1 and j
                // = 0 the path ends in "I01$Parameter$CalParameter$WFactors$Wf_1". The raw item
                // label is passed through PathParsing to get the displayed name.
                string wflabel = PathParsing.GetWeightingFactorName(GetParmItemLabel(string.Format("MeasAppl$I0{0}$Parameter$CalParameter$WFactors$Wf_{1}", i, j + 1)));

                CreateLabelValue(combinationtable, string.Format("MeasAppl$I0{0}$Parameter$CalParameter$WFactors$Wf_{1}", i, j + 1), wflabel, string.Empty, standardheightdiff, 0, 10);
                // Only Cf_1 to Cf_4 are emitted. With six weighting factors, rows j = 0..3 show
                // Cf_1..Cf_4 and rows j = 4 and 5 get an empty CreateLabelValue call in that
                // position.
                if (j < 4)
                {
                    CreateLabelValue(combinationtable, string.Format("MeasAppl$I0{0}$Parameter$CalParameter$FTFactors$Cf_{1}", i, j + 1), string.Empty, string.Empty, standardheightdiff, 0, 10);
                }
                else
                {
                    CreateLabelValue(combinationtable, string.Empty, string.Empty, string.Empty, standardheightdiff, 0, 10);
                }
            }
        }

        /// <summary>
        /// DSP 2 Page
        /// </summary>
        /// <param name="i"></param>
        /// <param name="pdfdoc"></param>
        private static void MakeDSP2Page(int i, Document pdfdoc)
        {
            // The whole section depends on the DSP_2 subtree being present for this instance;
            // without it nothing at all is added to the document, not even the heading.
            if (ParmTreeManager.Listofparmtreeitems.ContainsKey(string.Format("MeasAppl$I0{0}$Parameter$DSP_2", i)))
            {
                Paragraph temphdr;
                temphdr = new Paragraph("DSP 2")
                {
                    Font = new iTextSharp.text.Font()
                    {
                        Size = 12,
                        Color = BaseColor.Blue,
                    },
                    IndentationLeft = 5,
                };
                // The object initializer sets only size and colour on the new Font, so bold is
                // applied afterwards through SetStyle.
                temphdr.Font.SetStyle(Font.BOLD);
                temphdr.SpacingAfter = 5;
                pdfdoc.Add(temphdr);

                PdfPTable bodytemptable;
                // Two equal half-width borderless columns; CreateDSP2Table is expected to add its
                // cells in pairs to fill them.
                bodytemptable = new PdfPTable(2)
                {
                    HorizontalAlignment = Element.ALIGN_LEFT,
                };
                bodytemptable.DefaultCell.Border = Rectangle.NO_BORDER;
                bodytemptable.WidthPercentage = 100;
                bodytemptable.SetWidths(new int[] { 50, 50 });

                CreateDSP2Table(i, bodytemptable);

                // The table is added only after CreateDSP2Table has filled it, so the document
                // receives the complete table right after the heading.
                pdfdoc.Add(bodytemptable);
            }
        }

        /// <summary>
        /// Adds one heading cell and then `empty` copies of emptyheader, so the heading occupies a
        /// full row when empty equals the column count minus one. With the defaults in a 3-column
        /// table: heading plus two blanks makes exactly one row. Bold, blue colour and left
        /// indentation are each optional.
        /// </summary>
        private static void MakeHeader(PdfPTable bodytemptable, string name, int size = 10, int empty = 2, bool bold = true, bool color = true, int indentleft = 0)
        {
            var temphdr = new Paragraph(name)
            {
                Font = new iTextSharp.text.Font()
                {
                    Size = size,
                },
            };

            if (bold)
            {
                temphdr.Font.SetStyle(Font.BOLD);
            }

            if (color)
            {
                temphdr.Font.Color = BaseColor.Blue;
            }

            temphdr.IndentationLeft = indentleft;

            bodytemptable.AddCell(temphdr);

            // A padding count of zero leaves the rest of the row open, so the next cells the
            // caller adds continue on the heading's row.
            for (int i = 0; i < empty; i++)
            {
                bodytemptable.AddCell(emptyheader);
            }
        }

        /// <summary>
        /// Sort AFBs according to a certain sequence
        /// </summary>
        /// <param name="afbs"></param>
        /// <param name="sfbs"></param>
        /// <returns></returns>
        private static List<AFBFile> SortAFBs(List<AFBFile> afbs, List<AFBFile> sfbs)
        {
            // A new list is built, so neither input list is reordered; it holds the same AFBFile
            // references, afbs first and then sfbs.
            List<AFBFile> afblist = new List<AFBFile>();

            // The preferred display order. Names not in this array keep their merged order and end
            // up after all matched names.
            string[] afbsequence =
               {   
                   "CoreNGQ",
                   "Basic System",
                   "Dens",
                   "Geom",
                   "USM",
                   "USM2",
                   "Gas Quality",
                   "Post Processing",
                   "Archives",
                   "Modbus",
                   "Modbus2",
               };

            foreach (AFBFile afb in afbs)
            {
                afblist.Add(afb);
            }
            foreach (AFBFile sfb in sfbs)
            {
                afblist.Add(sfb);
            }

            // position is the next front slot. Each name found is removed and reinserted there,
            // which builds the sorted prefix in sequence order. Example: [Modbus, X, USM, CoreNGQ]
            // becomes [CoreNGQ, Modbus, X, USM], then [CoreNGQ, USM, Modbus, X]; Modbus is then
            // reinserted at slot 2, where it already was.
            int position = 0;
            for (int i = 0; i < afbsequence.Length; i++)
            {
                // Find returns only the first item with that name, so for a duplicate name only
                // one copy is moved to the front and the others stay in the unsorted tail.
                AFBFile afb = afblist.Find(item => item.Name == afbsequence[i]);
                if (afb != null)
                {
                    afblist.Remove(afb);
                    afblist.Insert(position++, afb);
                }
            }
            return afblist;
        }

        private static void CreateChartImage(PdfPTable chartimagetable, Hashtable imagehash, string testname, string labelname)
        {
            // When no image is recorded under testname, the method adds nothing, and
            // chartimagetable gets no cell for this chart.
            if (imagehash.ContainsKey(testname))
            {
                // A one-column inner table stacks the bold label above the image, and the pair is
                // then added as a single cell of chartimagetable.
                PdfPTable bodytemptable = new PdfPTable(1);
                bodytemptable.HorizontalAlignment = Element.ALIGN_LEFT;
                bodytemptable.DefaultCell.Border = Rectangle.NO_BORDER;
                bodytemptable.WidthPercentage = 100;
                bodytemptable.SetWidths(new int[] { 100 });
                bodytemptable.SpacingAfter = 5;

                Paragraph temphdr;
                temphdr = new Paragraph(labelname)
                {
                    Font = new iTextSharp.text.Font()
                    {
                        Size = 10,
                    },
                    SpacingAfter = 5,
                };

                temphdr.Font.SetStyle(Font.BOLD);
                bodytemptable.AddCell(temphdr);

                // The hash value is cast to String and handed to Image.GetInstance as the image
                // location, so each entry must hold a string.
                iTextSharp.text.Image img1 = iTextSharp.text.Image.GetInstance((String)imagehash[testname]);
                // The fit flag scales the image to the cell width so a large chart does not
                // overflow its column.
                bodytemptable.AddCell(new PdfPCell(img1, true) { Border = Rectangle.NO_BORDER });

                chartimagetable.AddCell(bodytemptable);
            }
        }
        #endregion

        #region Manage Digital Output Test Methods

        /// <summary>
        /// Frequency Output
        /// </summary>
        /// <param name="freqtable"></param>
        /// <param name="i"></param>
        private static void CreateFrequencyTable(PdfPTable freqtable, int i)
        {
            // The channel's tree item must exist, because its DefaultValue is read directly. That
            // value picks one of three layouts: a full LS_FreqOut setup, a linked output, or a
            // plain OFF line.
            ParmTreeItem parenttreeitem = ((ParmTreeItem)ParmTreeManager.Listofparmtreeitems[string.Format("NGQIO$I01$IOC$FreqOutCh{0}", i)]);

            PdfPTable bodytemptable;
            // Each setting takes one row of the two-column table: a 6-point label cell, then the
            // value cell written by CreatedShowValue or CreatedShowValueUnit. Both receive the
            // "LS_FreqOut" mode together with the channel's current value.
            if (parenttreeitem.DefaultValue == "LS_FreqOut")
            {
                bodytemptable = new PdfPTable(2)
                {
                    HorizontalAlignment = Element.ALIGN_LEFT,
                };
                bodytemptable.DefaultCell.Border = Rectangle.NO_BORDER;
                bodytemptable.WidthPercentage = 100;
                bodytemptable.SetWidths(new int[] { 50, 50 });
                // A label and its value must always be added together; dropping either half would
                // shift every later value into the wrong column.
                bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$PhP", i))) { Font = { Size = 6 } });
                CreatedShowValue(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$PhP", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$UnP", i))) { Font = { Size = 6 } });
                CreatedShowValue(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$UnP", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$MImp", i))) { Font = { Size = 6 } });
                CreatedShowValue(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$MImp", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$FOutMin", i))) { Font = { Size = 6 } });
                // The frequency range and the two output assignments go through the Unit variant
                // of the value writer, while the first three settings use CreatedShowValue.
                CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$FOutMin", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$FOutMax", i))) { Font = { Size = 6 } });
                CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$FOutMax", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFMin", i))) { Font = { Size = 6 } });
                CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFMin", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFMax", i))) { Font = { Size = 6 } });
                CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFMax", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                // OutAssignFErr is optional: its row is written only when the key exists in
                // Listofparmitems and the stored item is non-null, and otherwise it is skipped
                // with no placeholder.
                if (ParmTreeManager.Listofparmitems.ContainsKey(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFErr", i)))
                {
                    if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFErr", i)] != null)
                    {
                        bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFErr", i))) { Font = { Size = 6 } });
                        CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$OutAssignFErr", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                    }
                }

                // The two connection settings under Con$ConOn are listed only when the Con item's
                // DefaultValue is "LS_ConOn".
                if (((ParmTreeItem)ParmTreeManager.Listofparmtreeitems[string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Con", i)]).DefaultValue == "LS_ConOn")
                {
                    bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Con$ConOn$MesgImp", i))) { Font = { Size = 6 } });
                    CreatedShowValue(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Con$ConOn$MesgImp", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                    bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Con$ConOn$Inv", i))) { Font = { Size = 6 } });
                    CreatedShowValue(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Con$ConOn$Inv", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                }

                // The four adjustment points under Adj$AdjOn (two measured/result pairs) are shown
                // only when the Adj item's DefaultValue is "LS_AdjOn".
                if (((ParmTreeItem)ParmTreeManager.Listofparmtreeitems[string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj", i)]).DefaultValue == "LS_AdjOn")
                {
                    bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj1Meas", i))) { Font = { Size = 6 } });
                    CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj1Meas", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                    bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj1Res", i))) { Font = { Size = 6 } });
                    CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj1Res", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                    bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj2Meas", i))) { Font = { Size = 6 } });
                    CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj2Meas", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                    bodytemptable.AddCell(new Paragraph(GetParmItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj2Res", i))) { Font = { Size = 6 } });
                    CreatedShowValueUnit(bodytemptable, string.Format("NGQIO$I01$IOC$FreqOutCh{0}$FOut$Adj$AdjOn$Adj2Res", i), "LS_FreqOut", parenttreeitem.DefaultValue, 6);
                }

                // Meter factor rows are appended last, using the same mode arguments and the
                // channel index.
                CreateMeterFactor(bodytemptable, "LS_FreqOut", parenttreeitem.DefaultValue, i);

                // The finished inner table is added as one cell of freqtable, so each channel
                // takes one cell of the outer layout.
                freqtable.AddCell(bodytemptable);
            }
            else if (parenttreeitem.DefaultValue == "LS_LinkedFreqOut")
            {
                // Linked mode shows a "Mode" row whose right cell holds the label of the LinkFOut
                // tree item.
                bodytemptable = new PdfPTable(2)
                {
                    HorizontalAlignment = Element.ALIGN_LEFT,
                };
                bodytemptable.DefaultCell.Border = Rectangle.NO_BORDER;
                bodytemptable.WidthPercentage = 100;
                bodytemptable.SetWidths(new int[] { 50, 50 });
                bodytemptable.AddCell(new PdfPCell(new Paragraph("Mode") { Font = { Size = 6 } }) { HorizontalAlignment = PdfPCell.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_TOP, Border = Rectangle.NO_BORDER, PaddingTop = 0 });
                bodytemptable.AddCell(new PdfPCell(new Paragraph(GetParmTreeItemLabel(string.Format("NGQIO$I01$IOC$FreqOutCh{0}$LinkFOut", i))) { Font = { Size = 6 } }) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_TOP, Border = Rectangle.NO_BORDER, PaddingTop = 0 });

                // PhaseShift is optional here. When Listofparmitems has no such key, the linked
                // table contains only the mode row.
                string strparmpath = string.Format("NGQIO$I01$IOC$FreqOutCh{0}$LinkFOut$PhaseShift", i);
                if (ParmTreeManager.Listofparmitems.ContainsKey(strparmpath))
                {
                    bodytemptable.AddCell(new Paragraph(GetParmItemLabel(strparmpath)) { Font = { Size = 6 } });
                    // This call passes empty strings for both mode arguments, where the LS_FreqOut
                    // rows pass the "LS_FreqOut" mode and the channel value.
                    CreatedShowValue(bodytemptable, strparmpath, string.Empty, string.Empty, 6);
                }

                freqtable.AddCell(bodytemptable);
            }
            else
            {
                // Any other DefaultValue, not just an explicit off value, produces a single
                // "Frequency Output {i}" row marked OFF.
                bodytemptable = new PdfPTable(2)
                {
                    HorizontalAlignment = Element.ALIGN_LEFT,
                };
                bodytemptable.DefaultCell.Border = Rectangle.NO_BORDER;
                bodytemptable.WidthPercentage = 100;
                bodytemptable.SetWidths(new int[] { 50, 50 });
                bodytemptable.AddCell(new PdfPCell(new Paragraph(string.Format("Frequency Output {0}", i)) { Font = { Size = 8 } }) { HorizontalAlignment = PdfPCell.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_TOP, Border = Rectangle.NO_BORDER, PaddingTop = 0 });
                bodytemptable.AddCell(new PdfPCell(new Paragraph("OFF") { Font = { Size = 6 } }) { HorizontalAlignment = PdfPCell.ALIGN_RIGHT, VerticalAlignment = PdfPCell.ALIGN_TOP, Border = Rectangle.NO_BORDER, PaddingTop = 0 });

                freqtable.AddCell(bodytemptable);
            }
        }
        #endregion

        #region Manage Wetgas Input Methods
        /// <summary>
        /// WetGas
        /// </summary>
        /// <param name="i"></param>
        /// <param name="wetgastable"></param>
        private static void CreateWetGasTable(int i, PdfPTable wetgastable)
        {
            // Call order sets the layout. Each mode or limit entry with its unit is followed by
            // one gas-ratio offset path type, labelled with the translated texts Axial, Swirl,
            // HalfSquareSpace and Custom, for path types 1 to 4.
            CreateLabelValue(wetgastable, string.Format("MeasAppl$I0{0}$Parameter$WGF$WGFMode", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(wetgastable, string.Empty, string.Empty, 0, 0, 10);
            CreateLabelValue(wetgastable, string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_1", i), mLanguage.GetText("Axial"), string.Empty, standardheightdiff, 0, 10);
            CreateLabelValue(wetgastable, string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioLimit", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(wetgastable, string.Empty, string.Empty, 0, 0, 10);
            CreateLabelValue(wetgastable, string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_2", i), mLanguage.GetText("Swirl"), string.Empty, standardheightdiff, 0, 10);
            CreateLabelValue(wetgastable, string.Format("MeasAppl$I0{0}$Parameter$WGF$VoSRatioLimit", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
            CreateUnit(wetgastable, string.Empty, string.Empty, 0, 0, 10);
            CreateLabelValue(wetgastable, string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_3", i), mLanguage.GetText("HalfSquareSpace"), string.Empty, standardheightdiff, 0, 10);
            string strvosstddevpath = string.Format("MeasAppl$I0{0}$Parameter$WGF$VoSStdDevLimit", i);
            // The entry is read through the indexer and cast to ParmItem. A missing or null entry
            // takes the else branch, so the standard-deviation limit row is optional.
            if ((ParmItem)ParmTreeManager.Listofparmitems[strvosstddevpath] != null)
            {
                CreateLabelValue(wetgastable, strvosstddevpath, string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(wetgastable, string.Empty, string.Empty, 0, 0, 10);
            }
            else
            {
                // Two emptyheader cells stand in for the label and value, and a blank unit
                // follows, so the Custom offset added next keeps the same column position in both
                // branches.
                wetgastable.AddCell(emptyheader);
                wetgastable.AddCell(emptyheader);
                CreateUnit(wetgastable, string.Empty, string.Empty, 0, 0, 10);
            }

            // The Custom path type is always written last, whether or not the standard-deviation
            // limit exists.
            CreateLabelValue(wetgastable, string.Format("MeasAppl$I0{0}$Parameter$WGF$VoGRatioOset$PathType_4", i), mLanguage.GetText("Custom"), string.Empty, standardheightdiff, 0, 10);
        }
        #endregion

        #region Manage Pressure Input Methods
        /// <summary>
        /// Pressure
        /// </summary>
        /// <param name="i"></param>
        /// <param name="bodytemptable"></param>
        private static void CreatePressureTable(int i, PdfPTable bodytemptable)
        {
            // Each pressure input entry is written only when its Listofparmitems value is
            // non-null. The same path goes to CreateLabelValue and CreateUnit, so the unit sits
            // beside its value.
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$OOS", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$OOS", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$OOS", i), string.Empty, standardheightdiff, 0, 10);
            }
            // A skipped entry adds no cells. The table simply gets fewer rows, and the remaining
            // entries keep their fixed order: OOS, UnP, VIn range, PIn range, then M range.
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$UnP", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$UnP", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$UnP", i), string.Empty, standardheightdiff, 0, 10);
            }
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$VInMin", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$VInMin", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$VInMin", i), string.Empty, standardheightdiff, 0, 10);
            }
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$VInMax", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$VInMax", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$VInMax", i), string.Empty, standardheightdiff, 0, 10);
            }
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$PInMin", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$PInMin", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$PInMin", i), string.Empty, standardheightdiff, 0, 10);
            }
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$PInMax", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$PInMax", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$PInMax", i), string.Empty, standardheightdiff, 0, 10);
            }

            // The MMin/MMax pair follows the same null-checked pattern and closes the pressure
            // section.
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$MMin", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$MMin", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$MMin", i), string.Empty, standardheightdiff, 0, 10);
            }
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$BPresIn$MMax", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$MMax", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$BPresIn$MMax", i), string.Empty, standardheightdiff, 0, 10);
            }
        }
        #endregion

        #region Manage Temperature Input Methods
        /// <summary>
        /// Temperature
        /// </summary>
        /// <param name="i"></param>
        /// <param name="bodytemptable"></param>
        private static void CreateTemperatureTable(int i, PdfPTable bodytemptable)
        {
            // The temperature input uses the same pattern for at most three entries (OOS, MMin,
            // MMax), each skipped without placeholder cells when its item is null.
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$ITempIn$OOS", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$ITempIn$OOS", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$ITempIn$OOS", i), string.Empty, standardheightdiff, 0, 10);
            }
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$ITempIn$MMin", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$ITempIn$MMin", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$ITempIn$MMin", i), string.Empty, standardheightdiff, 0, 10);
            }
            if (ParmTreeManager.Listofparmitems[string.Format("NGQIO$I0{0}$IOC$ITempIn$MMax", i)] != null)
            {
                CreateLabelValue(bodytemptable, string.Format("NGQIO$I0{0}$IOC$ITempIn$MMax", i), string.Empty, string.Empty, standardheightdiff, 0, 10);
                CreateUnit(bodytemptable, string.Format("NGQIO$I0{0}$IOC$ITempIn$MMax", i), string.Empty, standardheightdiff, 0, 10);
            }
        }
        #endregion

    }
}
