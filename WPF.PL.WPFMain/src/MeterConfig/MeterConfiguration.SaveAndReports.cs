/*
 * Removes AFBs from the parameter tree and its lookup tables, and saves edits to the meter on the
 * importwork background worker. It also writes FARC and verify PDF reports with iTextSharp and
 * checks the version of Modbus AFBs for the import merge. Further tasks are renumbering Modbus
 * registers in a par file, rewriting sub-node paths, and marking import AFBs to add. The code
 * shares the parameter editor's state (Parms, DoUpload, FilesEdited) and the Meter object.
 * CheckForNOLP sets DoUpload, and Do_MeterSave reads it to choose how the save proceeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.ComponentModel;

using Midafen.Languages;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using iTextSharp.text;
using iTextSharp.text.pdf;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Styles;
using PrireRia;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class MeterConfiguration : SonicWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// For each AFB, scans the root children from the end. The first child whose ParPath
        /// contains both the AFB name and its I0 string is removed. Its tree items, parm items,
        /// result items, event messages and event signals, matched by the same two substrings, are
        /// removed with it. The break then moves on to the next AFB. Afterwards DoUpload and
        /// ReloadParms are set, so the next save takes the upload path.
        /// </summary>
        public void RemoveAFB(List<AFBFile> AFBsToRemove, ParmTreeManager Parms)
        {
            try
            {
                foreach (AFBFile afb in AFBsToRemove)
                {
                    for (int i = Parms.Root.Children.Count - 1; i >= 0; i--)
                    {
                        var temp = Parms.Root.Children[i] as ParmTreeItem;
                        if (temp != null)
                        {
                            string desiredmodule = PathParsing.GetI0String(afb.Module);
                            if (temp.ParPath.Contains(afb.Name) && temp.ParPath.Contains(desiredmodule))
                            {
                                Parms.Root.Children.Remove(temp);

                                (from DictionaryEntry item in Parms.Listofparmtreeitems
                                 let val = ((ParmTreeItem)item.Value)
                                 where
                                     val.ParPath.Contains(afb.Name) &&
                                     val.ParPath.Contains(desiredmodule)
                                 select (string)item.Key).ToList().ForEach(delegate(string q)
                                 {
                                     if (Parms.Listofparmtreeitems[q] != null)
                                         Parms.Listofparmtreeitems.Remove(q);
                                 });

                                (from DictionaryEntry item in Parms.Listofparmitems
                                 let val = ((ParmItem)item.Value)
                                 where
                                     val.ParPath.Contains(afb.Name) &&
                                     val.ParPath.Contains(desiredmodule)
                                 select (string)item.Key).ToList().ForEach(delegate(string q)
                                 {
                                     if (Parms.Listofparmitems[q] != null)
                                         Parms.Listofparmitems.Remove(q);
                                 });

                                (from rs in Parms.ResultItems
                                 where rs.Value.PathName.Contains(afb.Name) && rs.Value.PathName.Contains(desiredmodule)
                                 select rs.Key).ToList().ForEach(delegate(string q)
                                 {
                                     if (Parms.ResultItems.ContainsKey(q))
                                         Parms.ResultItems.Remove(q);
                                 });

                                // These loops count down so that removing an item does not shift
                                // the next unvisited index.
                                for (int z = Parms.EventMessages.Count - 1; z >= 0; z--)
                                {
                                    EventItem item = Parms.EventMessages[z];
                                    if (item.PathName.Contains(afb.Name) && item.PathName.Contains(desiredmodule))
                                        Parms.EventMessages.Remove(item);
                                }

                                for (int u = Parms.EventSignals.Count - 1; u >= 0; u--)
                                {
                                    EventItem item = Parms.EventSignals[u];
                                    if (item.PathName.Contains(afb.Name) && item.PathName.Contains(desiredmodule))
                                        Parms.EventSignals.Remove(item);
                                }

                                break;
                            }
                        }
                    }
                }

                // An exception anywhere above is logged, and the flags below are then not set.
                Parms.VerifyValidInputs(AFBsToRemove);

                tabMC.parmEditor.DoUpload = true;
                Meter.ReloadParms = true;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// DoUpload is set when any editor item has At or DefAt equal to "NOLP", or has WriteSt or
        /// WriteAt set. The tags to save are then checked one by one. The loop stops at the first
        /// NOLP tag only once DoUpload is already true.
        /// </summary>
        void CheckForNOLP()
        {
            try
            {
                foreach (ParmItem item in tabMC.parmEditor.Items)
                {
                    if (item.At == "NOLP" || item.DefAt == "NOLP" ||
                        item.WriteSt ||
                        item.WriteAt)
                    {
                        tabMC.parmEditor.DoUpload = true;
                        break;
                    }
                }

                foreach (TagNameValue tagName in tabMC.tagNamesToSave)
                    if (CheckForNOLP(tagName) && tabMC.parmEditor.DoUpload) break;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Drops everything from the last '$' onward to get the parm item key; for example
        /// "Peg$I01$Rate$Val" becomes "Peg$I01$Rate". Returns true when At or DefAt is "NOLP", but
        /// only an At of "NOLP" sets DoUpload. A key that is not in the table gives a null item and
        /// returns false.
        /// </summary>
        bool CheckForNOLP(TagNameValue tnv)
        {
            bool result = false;

            try
            {
                string name = tnv.TagName;

                if (name.Contains("$"))
                    name = tnv.TagName.Remove(tnv.TagName.LastIndexOf("$"));

                ParmItem item = (ParmItem) tabMC.parmEditor.Parms.Listofparmitems[name];

                if (item != null)
                {
                    if (item.At == "NOLP" || item.DefAt == "NOLP")
                    {
                        result = true;
                        if (item?.At == "NOLP" && !tabMC.parmEditor.DoUpload)
                            tabMC.parmEditor.DoUpload = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }

            return result;
        }

        /// <summary>
        /// DoWork handler of the save. When DoUpload is false, tags are written straight to the
        /// meter and PI_Maint is stopped. Otherwise the changed parm items and tag updates are
        /// applied. The outcome is stored in savestate, and exceptions set it to Error.
        /// </summary>
        void Do_MeterSave(Object sender, DoWorkEventArgs e)
        {
            try
            {
                DisableMeterConfigButtons();

                Utils.WriteDebug("[" + Meter.Name + "] Entered Do_MeterSave");

                // The worker thread's cultures are set to Utils.Info, so any number or date
                // formatting on this thread uses that culture.
                Thread.CurrentThread.CurrentCulture = Utils.Info;
                Thread.CurrentThread.CurrentUICulture = Utils.Info;

                SameValues = false;

                importwork.ReportProgress(0, mLanguage.GetText("SavingUpdates"));
                bool meterresetrequired = false;

                // Collected before the branches below, and passed later to
                // UpdateParmItemsWithUpdates.
                IEnumerable<string> FilesEdited = GetFilesEdited();

                List<ParmItem> changedparms = new List<ParmItem>();

                DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, "Writing Tags", Meter.Name);

                CheckForNOLP();

                //If we did not need to restart the maint
                if (!tabMC.parmEditor.DoUpload)
                {
                    WriteTagsToMeter();

                    importwork.ReportProgress(40, mLanguage.GetText("WroteTagsToMeter"));

                    Meter.Client.StopProgramInvocation("PI_Maint");
                }
                //we restart the maint so update all the parmitem instead
                else
                {
                    UpdateChangedParmItems();

                    WriteUpdatesToTags();

                    importwork.ReportProgress(50, mLanguage.GetText("UpdateTagValues"));
                }

                //now we update all the parmitems with the new values here
                UpdateParmItemsWithUpdates(FilesEdited);

                importwork.ReportProgress(90, mLanguage.GetText("UpdatingParameterValues"));

                if (Imported)
                {
                    meterresetrequired = UpdateImportSaveFiles(changedparms, false);
                    importwork.ReportProgress(55, mLanguage.GetText("SavingImportValues"));
                }

                // Without an upload or an import, the save counts as Successful. With either one,
                // a required meter reset also gives Successful. Otherwise Imported is cleared, and
                // savestate becomes MeterRestart if files were edited or AFBs are to be removed,
                // else NoChange. meterresetrequired can only become true on the import path.
                if (tabMC.parmEditor.DoUpload || Imported)
                {
                    if (!meterresetrequired)
                    {
                        Imported = false;

                        if (tabMC.parmEditor.FilesEdited.Count > 0 || tabMC.parmEditor.AFBsToRemove.Count > 0)
                        {
                            savestate = MeterSaveState.MeterRestart;
                        }
                        else
                        {
                            savestate = MeterSaveState.NoChange;
                        }
                    }
                    else
                    {
                        savestate = MeterSaveState.Successful;
                        importwork.ReportProgress(100, mLanguage.GetText("ConfigSaved"));
                    }
                }
                else
                {
                    savestate = MeterSaveState.Successful;
                    importwork.ReportProgress(100, mLanguage.GetText("ConfigSaved"));
                }
            }
            catch (Exception ex)
            {
                // The message box is posted through Dispatcher.BeginInvoke because this handler
                // runs on the worker thread, and the worker does not wait for it.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MidafenMessageBox.ShowDialog(ex.Message, mLanguage.GetText("ErrorSavingtoMeter"), MessageBoxButton.OK);

                }));
                savestate = MeterSaveState.Error;
                importwork.ReportProgress(100, mLanguage.GetText("ErrorSaving"));
                Utils.WriteException(ex, "");
            }

            PrireRia.Utils.Utils.WriteDebug("[" + Meter.Name + "] Exited Do_MeterSave");
        }

        /// <summary>
        /// Maps each tag that contains '$' to the par file of its AFB, named by the text before the
        /// first '$', always in the I01 folder. Remove followed by Add keeps one entry per path.
        /// For example, "Peg$I01$x" and "Peg$I02$y" both yield "...\AFB\Peg\I01\Peg.par" once.
        /// </summary>
        IEnumerable<string> GetFilesEdited()
        {
            List<string> FilesEdited = new List<string>();
            foreach (TagNameValue TagName in tabMC.tagNamesToSave)
            {
                string AFBName = TagName.TagName;
                if (!AFBName.Contains("$")) continue;
                AFBName = AFBName.Remove(AFBName.IndexOf('$'));
                var tempfile = Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB\\" + AFBName + "\\I01\\" + AFBName + ".par";

                FilesEdited.Remove(tempfile);

                FilesEdited.Add(tempfile);
            }

            return FilesEdited;
        }

        /// <summary>
        /// Writes a PDF to the meter's report folder and returns its path. The file is named from
        /// the date, the imported file name, the meter name and the "FARCReport" text. After a
        /// header table, each root child gets a section listing the diffs whose Name, up to its
        /// first '/', equals the item's XPath and whose ParPath matches. Root children without such
        /// diffs get no section.
        /// </summary>
        string MakeFarcReport(IEnumerable<ParmValue> diffs)
        {
            var regular = FontFactory.GetFont("Arial", 6);
            var partitionModuleI0 = FontFactory.GetFont("Arial", 8);
            Document doc = new Document();
            string filename = Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)) + "-" + Path.GetFileNameWithoutExtension(importedfilename) +
                "-" + Meter.Name + "-" + mLanguage.GetText("FARCReport") + ".pdf";

            string path = Utils.GetReportFolderPath(Meter) + "\\" + filename;
            // The FileStream is disposed after doc.Close, when the using block ends.
            using (FileStream fs = File.Create(path))
            {
            PdfWriter.GetInstance(doc, fs);
            doc.Open();

            PdfPTable table = new PdfPTable(1) { HorizontalAlignment = Element.ALIGN_LEFT };
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;
            table.SetWidths(new int[] { 100 });

            Paragraph p = new Paragraph(mLanguage.GetText("VerifyMeterParameterReport")) { Font = { Size = 12 } };
            table.AddCell(p);

            Paragraph p2 = new Paragraph(mLanguage.GetText("DateColon") + DateTime.Now.ToString(Utils.Info)) { Font = { Size = 8 } };
            table.AddCell(p2);

            Paragraph p3 = new Paragraph(mLanguage.GetText("FileNameColon") + Path.GetFileName(importedfilename)) { Font = { Size = 8 } };
            table.AddCell(p3);

            Paragraph p4 = new Paragraph(mLanguage.GetText("MeterNameColon") + Meter.Name) { Font = { Size = 8 } };
            table.AddCell(p4);

            Paragraph p5 = new Paragraph(string.Empty) { Font = { Size = 10 } };
            table.AddCell(p5);

            doc.Add(table);

            foreach (ParmTreeItem item in tabMC.parmEditor.Parms.Root.Children)
            {
                p5 = new Paragraph(string.Empty) { Font = { Size = 15 } };
                string module = PathParsing.GetI0FromPath(item.ParPath);

                //Try using xpath instead to compare
                IEnumerable<ParmValue> diffitems =
                    from dp in diffs
                    where
                        dp.Name != null &&
                        (dp.Name.Remove(dp.Name.IndexOf('/')) == item.XPath) && dp.ParPath == item.ParPath
                    select dp;

                if (diffitems.Count() != 0)
                {
                    PdfPTable table2 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };

                    table2.DefaultCell.Border = Rectangle.NO_BORDER;
                    table2.WidthPercentage = 100;
                    table2.SetWidths(new[] { 60, 40 });

                    table2.AddCell(p5);
                    table2.AddCell(p5);

                    string partitionprint = string.Empty;
                    // The section heading shows the XPath and module only for modules other than
                    // I01. I01 sections get an empty heading.
                    if (module != "I01")
                    {
                        partitionprint = item.XPath + " " + module;
                    }

                    Paragraph p6 = new Paragraph(partitionprint, new Font()) { Font = { Size = 10 } };
                    table2.AddCell(p6);

                    if (diffitems.Count() > 0)
                    {
                        table2.AddCell(string.Empty);
                    }
                    else
                    {
                        Paragraph p00 = new Paragraph(mLanguage.GetText("Match"), new Font())
                                        {
                                            Font =
                                            {
                                                Size = 10, 
                                                Color = BaseColor.Blue
                                            }
                                        };
                        table2.AddCell(p00);
                    }

                    doc.Add(table2);

                    PdfPTable table0 = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };

                    table0.DefaultCell.Border = Rectangle.NO_BORDER;
                    table0.WidthPercentage = 100;
                    table0.SetWidths(new[] { 60, 20, 20 });

                    if (diffitems.Count() > 0)
                    {

                        table0.AddCell(new Phrase(mLanguage.GetText("ParameterColon"), partitionModuleI0));
                        table0.AddCell(new Phrase(mLanguage.GetText("MeterValueColon"), partitionModuleI0));
                        table0.AddCell(new Phrase(mLanguage.GetText("FARCValueColon"), partitionModuleI0));

                        foreach (ParmValue pv in diffitems)
                        {
                            table0.AddCell(new Phrase(pv.Name, regular));
                            table0.AddCell(new Phrase(pv.OldValue, regular));
                            table0.AddCell(new Phrase(pv.Value, regular));
                        }

                    }

                    doc.Add(table0);

                }

            }
            doc.Close();
            }

            return path;
        }

        /// <summary>
        /// Builds the verify PDF in the same header layout. Every root child Name gets a section:
        /// "Match" in blue when no diff has that RootParent, otherwise a table of diffs. Rows for
        /// tree items show default values, other rows show the meter value beside the parameter
        /// value.
        /// </summary>
        string MakeVerifyReport(IEnumerable<VerifyParmItem> diffs)
        {
            var regular = FontFactory.GetFont("Arial", 6);
            var partitionModuleI0 = FontFactory.GetFont("Arial", 8);
            Document doc = new Document();
            string filename = Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)) + "-" +
                              Path.GetFileNameWithoutExtension(importedfilename) + "-" + Meter.Name + "-" +
                              mLanguage.GetText("Verify") + ".pdf";

            string path = Utils.GetReportFolderPath(Meter) + "\\" + filename;
            using (FileStream fs = File.Create(path))
            {
            PdfWriter.GetInstance(doc, fs);
            doc.Open();

            PdfPTable table = new PdfPTable(1) { HorizontalAlignment = Element.ALIGN_LEFT };
            table.DefaultCell.Border = Rectangle.NO_BORDER;
            table.WidthPercentage = 100;
            table.SetWidths(new[] { 100 });

            Paragraph p = new Paragraph(mLanguage.GetText("VerifyMeterParameterReport")) { Font = { Size = 12 } };
            table.AddCell(p);
            Paragraph p2 = new Paragraph(mLanguage.GetText("DateColon") + DateTime.Now.ToString(Utils.Info)) { Font = { Size = 8 } };
            table.AddCell(p2);
            Paragraph p3 = new Paragraph(mLanguage.GetText("FileNameColon") + Path.GetFileName(importedfilename)) { Font = { Size = 8 } };
            table.AddCell(p3);
            Paragraph p4 = new Paragraph(mLanguage.GetText("MeterNameColon") + Meter.Name) { Font = { Size = 8 } };
            table.AddCell(p4);
            Paragraph p5 = new Paragraph(string.Empty) { Font = { Size = 10 } };
            table.AddCell(p5);

            doc.Add(table);

            List<string> ParmTreeItems = new List<string>();
            foreach (ParmTreeItem item in tabMC.parmEditor.Parms.Root.Children)
            {
                ParmTreeItems.Add(item.Name);
            }

            foreach (string during in ParmTreeItems)
            {
                p5 = new Paragraph(string.Empty) { Font = { Size = 15 } };
                string test = during;

                IEnumerable<VerifyParmItem> diffitems =
                    from dp in diffs where dp.RootParent != null && dp.RootParent == test select dp;

                PdfPTable table2 = new PdfPTable(2) { HorizontalAlignment = Element.ALIGN_LEFT };
                table2.DefaultCell.Border = Rectangle.NO_BORDER;
                table2.WidthPercentage = 100;
                table2.SetWidths(new[] { 60, 40 });
                table2.AddCell(p5);
                table2.AddCell(p5);
                Paragraph p6 = new Paragraph(during, new Font()) { Font = { Size = 10 } };
                table2.AddCell(p6);

                if (diffitems.Count() > 0)
                {
                    table2.AddCell(string.Empty);
                }
                else
                {
                    Paragraph p00 = new Paragraph(mLanguage.GetText("Match"), new Font())
                                    {
                                        Font =
                                        {
                                            Size = 10, 
                                            Color = BaseColor.Blue
                                        }
                                    };
                    table2.AddCell(p00);
                }

                doc.Add(table2);

                PdfPTable table0 = new PdfPTable(3) { HorizontalAlignment = Element.ALIGN_LEFT };
                table0.DefaultCell.Border = Rectangle.NO_BORDER;
                table0.WidthPercentage = 100;
                table0.SetWidths(new[] { 60, 20, 20 });

                if (diffitems.Count() > 0)
                {
                    table0.AddCell(new Phrase(mLanguage.GetText("ParameterColon"), partitionModuleI0));
                    table0.AddCell(new Phrase(mLanguage.GetText("MeterValueColon"), partitionModuleI0));
                    table0.AddCell(new Phrase(mLanguage.GetText("ParameterValueColon"), partitionModuleI0));

                    foreach (VerifyParmItem pv in diffitems)
                    {

                        if (pv.Type == VerifyParmItem.ParType.ParTreeItem)
                        {
                            table0.AddCell(new Phrase(pv.FullName, regular));
                            table0.AddCell(new Phrase(pv.MeterDefaultValue, regular));
                            table0.AddCell(new Phrase(pv.ParDefaultValue, regular));
                        }
                        else
                        {
                            table0.AddCell(new Phrase(pv.FullName, regular));
                            table0.AddCell(new Phrase(pv.MeterValue, regular));
                            table0.AddCell(new Phrase(pv.ParValue, regular));
                        }
                    }

                }
                doc.Add(table0);
            }
            doc.Close();
            }

            return path;
        }

        /// <summary>
        /// Only the first AFB whose name contains parfile, ignoring case, decides the result. Its
        /// Version must start with "digits-digits", which is read as major.minor and compared by
        /// component. Example: "2-9" gives 2.9, below 2.14 because 9 &lt; 14, so true; "2-15" gives
        /// false. A non-matching format or no matching AFB also gives false.
        /// </summary>
        bool CompareMergeParVersions(System.Version baseversion, string parfile, List<AFBFile> afbs)
        {
            bool result = false;
            try
            {
                foreach (AFBFile afb in afbs)
                {
                    if (afb.Name.ToUpper().Contains(parfile.ToUpper()))
                    {
                        string version = afb.Version;

                        var vr = new Regex("^([0-9]*)-([0-9]*)");
                        if (!vr.IsMatch(version))
                        {
                            break;
                        }

                        Match m = vr.Match(version);
                        string x = m.Groups[1].Value;
                        string y = m.Groups[2].Value;

                        System.Version newversion = new System.Version(x + "." + y);

                        if (newversion.CompareTo(baseversion) > 0)
                        {
                            break;
                        }

                        result = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }

            return result;
        }

        /// <summary>
        /// Loads templates into System$I01$SoftwareInfo until it has 39 children, passing a null
        /// source and template number -1. The loop relies on each call adding one child. A missing
        /// key yields null and nothing is loaded.
        /// </summary>
        void VerifySoftwareInfo(ParmTreeManager ptm)
        {
            try
            {
                ParmTreeItem ptiSoftwareInfo = (ParmTreeItem) ptm.Listofparmtreeitems["System$I01$SoftwareInfo"];
                if (ptiSoftwareInfo != null)
                {
                    while (ptiSoftwareInfo.Children.Count < 39)
                    {
                        ptm.LoadTemplateParmItem(ptiSoftwareInfo, null, false, true, true, -1);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Finds the root child whose XPath is "MODBUS" and loads its par file. Every rno/Val in
        /// document order is set to 1, 3, 5 and so on. Each value is mirrored into the parm item
        /// found from the element path and io, and the file is then saved with UpperCaseUTF8
        /// encoding. Any exception is logged and the file is left as it was on disk.
        /// </summary>
        void MassageModbusRegisters(ParmTreeManager ptm, string io)
        {
            int counter = 1;
            ParmTreeItem modbusitem = new ParmTreeItem();

            try
            {
                foreach (ParmTreeItem item in ptm.Root.Children)
                {
                    if (item.XPath.ToUpper() == "MODBUS")
                    {
                        modbusitem = item;
                        break;
                    }
                }

                XmlDocument parfile = new XmlDocument();
                parfile.Load(modbusitem.ParPath);

                XmlNode root = parfile.DocumentElement;

                if (root != null)
                {
                    XmlNodeList rnos = root.SelectNodes("//rno/Val");

                    foreach (XmlNode node in rnos)
                    {
                        node.InnerText = counter.ToString();

                        // The path is taken from the rno element, not from Val, so it ends at
                        // ".../rno".
                        string xpath = GetPath(node.ParentNode);
                        ParmItem pi = (ParmItem)ptm.Listofparmitems[Utils.ConvertParNameToTagName(xpath, io)];

                        if (pi != null)
                        {
                            pi.Val = counter.ToString();
                            ptm.AddToParmItems(pi);
                        }
                        counter = counter + 2;
                    }

                    using (var parwrite = new StreamWriter(modbusitem.ParPath, false, UpperCaseUTF8Encoding.UpperCaseUTF8))
                    {
                        parfile.Save(parwrite);
                    }

                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }

        }

        /// <summary>
        /// Joins element names from the document element down to the node, for example
        /// "Root/areas/a_1/rno". The loop stops when the parent is the XmlDocument itself.
        /// </summary>
        static string GetPath(XmlNode node)
        {
            string path = node.Name;
            XmlNode parent;
            while ((parent = node.ParentNode).NodeType != XmlNodeType.Document)
            {
                path = parent.Name + "/" + path;
                node = parent;
            }
            return path;
        }

        /// <summary>
        /// Rewrites ParXPath and XPath of the item's parm items and of all descendants,
        /// recursively. Paths that already contain the replacement are skipped, so "/aS/regs" does
        /// not become "/aS/aS/regs".
        /// </summary>
        void FixSubNodesXpath(ParmTreeItem pti, string repstring, string replace)
        {
            foreach (ParmItem item in pti.ParmItems)
            {
                if (!item.ParXPath.Contains(replace))
                    item.ParXPath = item.ParXPath.Replace(repstring, replace);

                if (!item.XPath.Contains(replace))
                    item.XPath = item.XPath.Replace(repstring, replace);
            }

            foreach (ParmTreeItem item in pti.Children)
            {
                if (!item.ParXPath.Contains(replace))
                    item.ParXPath = item.ParXPath.Replace(repstring, replace);

                if (!item.XPath.Contains(replace))
                    item.XPath = item.XPath.Replace(repstring, replace);

                FixSubNodesXpath(item, repstring, replace);
            }
        }

        /// <summary>
        /// Returns each import root child that has no meter child with the same Name and I0. Each
        /// such child is added through Utils.AddAFB, using the par file rootpath\XPath\I0\XPath.par
        /// and the def file rootpath\XPath\XPath.def. ReloadParms is set for each one. An exception
        /// is logged and the list built so far is returned.
        /// </summary>
        private List<ParmTreeItem> MarkAfbsToAdd(ParmTreeManager importptm, ParmTreeManager meterptm, string rootpath)
        {
            var toadd = new List<ParmTreeItem>();

            try
            {
                foreach (ParmTreeItem itemimport in importptm.Root.Children)
                {
                    bool match = false;
                    foreach (ParmTreeItem itemmeter in meterptm.Root.Children)
                    {
                        string moduleitemimport = PathParsing.GetI0FromPath(itemimport.ParPath);
                        string moduleitemmeter = PathParsing.GetI0FromPath(itemmeter.ParPath);

                        if (itemmeter.Name == itemimport.Name && moduleitemimport == moduleitemmeter)
                        {
                            match = true;
                            break;
                        }
                    }

                    if (!match)
                    {
                        toadd.Add(itemimport);
                        Meter.ReloadParms = true;

                        string module = PathParsing.GetI0FromPath(itemimport.ParPath);

                        var parfile = rootpath + "\\" + itemimport.XPath + "\\" + module + "\\" + itemimport.XPath + ".par";
                        var defaultsfile = rootpath + "\\" + itemimport.XPath + "\\" + itemimport.XPath + ".def";

                        Utils.AddAFB(itemimport.XPath, module, Meter.Name, meterptm, tabMC.parmEditor.FilesEdited, parfile, defaultsfile);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }

            return toadd;
        }
    }
}
