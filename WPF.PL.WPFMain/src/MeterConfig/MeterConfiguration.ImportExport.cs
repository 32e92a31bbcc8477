/*
 * Handles export, import, report and save of a meter's parameter configuration for this window,
 * along with XML helpers that reshape Modbus files. Export copies the meter's AFB folder (or
 * rootimport after an import) into AFBExport, writes the changed parameters into it and packages
 * it. Import asks the parameter manager for a file, settles any units mismatch with the user, then
 * runs Do_Import on the importwork background worker. Do_Import rebuilds rootimport from AFB,
 * merges the imported tree into it and reloads the editor on the result. Save checks the cal
 * switch, the user's rights and link validity before running Do_MeterSave on the same worker. The
 * importrunning and saverunning flags block a second run while one is active, and Imported decides
 * which folder export, report and save work from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig {
    /// <summary>
    /// Interaction logic for MeterConfiguration.xaml
    /// </summary>
    public partial class MeterConfiguration : SonicWindow, INotifyPropertyChanged {

        private void ConfigExportBtn_Click(object sender, RoutedEventArgs e)
        {
            try {
                // Buttons stay disabled for the whole export; the finally block re-enables them on
                // every path, including after an exception.
                DisableMeterConfigButtons();

                // Any changed parameter that the editor is not currently listing is appended to
                // Items, so the export also carries edits made outside the displayed set; the
                // Contains check keeps an item from being added twice.
                foreach (DictionaryEntry pair in tabMC.parmEditor.Parms.Listofparmitems) {
                    ParmItem Item = pair.Value as ParmItem;
                    if (Item != null && Item.ValueChanged && !tabMC.parmEditor.Items.Contains(Item)) {
                        tabMC.parmEditor.Items.Add(Item);
                    }
                }

                // Copy of Items taken after the merge above; this is the list written into the
                // export folder.
                List<ParmItem> DList = new List<ParmItem>();
                DList.AddRange(tabMC.parmEditor.Items);

                DirectoryInfo ExportFolder = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFBExport");

                // Source folder is the meter's AFB files unless an import has been loaded, in
                // which case the merged rootimport files are exported instead.
                DirectoryInfo tempsaveFolder = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB");

                if (Imported) {
                    tempsaveFolder = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport");
                }

                // Any previous export is removed first; attributes are reset before the recursive
                // delete, because Directory.Delete throws on read-only files.
                if (Directory.Exists(ExportFolder.ToString())) {
                    Utils.SetAttributesNormal(ExportFolder);
                    Directory.Delete(ExportFolder.FullName, true);
                }

                // CopyAll receives a list holding only ".svn", the same list Do_Import passes when
                // it fills rootimport.
                List<string> temp = new List<string> { ".svn" };
                Utils.CopyAll(tempsaveFolder, ExportFolder, true, temp, null);

                // Changed values must be written into the copied files before ExportParameters
                // reads ExportFolder, otherwise the export would hold the unedited source values.
                tabMC.parmEditor.Parms.WriteParameters(DList, ExportFolder);

                // The success message appears only when ExportParameters returns true; a false
                // result ends the export silently.
                if (tabMC.parmEditor.Parms.ExportParameters(ExportFolder)) {
                    Utils.WriteDebug("Exporting Configuration File");
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("TheConfigurationhasbeensuccessfullyexported"), mLanguage.GetText("ExportSaved"), MessageBoxButton.OK);
                }
            }
            catch (Exception ex) {
                // Errors are logged only; the user sees no message.
                Utils.WriteException(ex);
            }
            finally {
                EnabledMeterConfigButtons();
            }
        }

        private void ConfigImportBtn_Click(object sender, RoutedEventArgs e)
        {
            try {
                // Guard against a second import while one is running; on the success path the flag
                // stays set after the worker starts, and it is reset here only on the failure,
                // declined and exception paths.
                if (!importrunning) {
                    DisableMeterConfigButtons();
                    importrunning = true;

                    String entryfilename = String.Empty;
                    // ImportParams fills entryfilename through the ref argument; the name is used
                    // in the activity log and kept in importedfilename.
                    ImportResponse response = tabMC.parmEditor.Parms.ImportParams("import", ref entryfilename);

                    // UnitsMismatchUS means the file is US and the meter metric, and
                    // UnitsMismatchMetric the reverse; the message receives the target units
                    // first, then the file's units. Answering Yes turns the response into Success;
                    // any other answer leaves the mismatch value, which falls to the final else
                    // branch.
                    if (response == ImportResponse.UnitsMismatchUS || response == ImportResponse.UnitsMismatchMetric) {
                        String fromUnits = string.Empty;
                        String toUnits = string.Empty;
                        if (response == ImportResponse.UnitsMismatchUS) {
                            fromUnits = Utils.UnitsUS;
                            toUnits = Utils.UnitsMetric;
                        }
                        else if (response == ImportResponse.UnitsMismatchMetric) {
                            fromUnits = Utils.UnitsMetric;
                            toUnits = Utils.UnitsUS;
                        }
                        if (MidafenMessageBox.ShowDialog(mLanguage.GetText("ImportUnitsDoNotMatchDetail", toUnits, fromUnits), mLanguage.GetText("ImportUnitsDoNotMatchHeader"), MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            response = ImportResponse.Success;
                        }
                    }

                    if (response == ImportResponse.Success) {
                        // Write to Activity Log
                        var description = string.Format(mLanguage.GetText("ImportingArchive"), entryfilename);
                        DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, description, Meter.Name);

                        // Progress window owned by this window, without a cancel button; Show is
                        // non-modal, so the click handler returns while the worker runs.
                        refreshpars = new WorkingIndicator();
                        refreshpars.WindowTitle = Meter.Name;

                        importedfilename = entryfilename;
                        refreshpars.ShowCancel(false);
                        refreshpars.Owner = this;
                        refreshpars.SetStatusText(mLanguage.GetText("Importing"));
                        refreshpars.ShowProgressBar = true;
                        refreshpars.ShowInTaskbar = true;
                        this.ShowInTaskbar = true;
                        refreshpars.Show();

                        // Handlers are attached, then the worker is started; Do_Import runs off
                        // the UI thread and reports through Bw_ProgressChanged.
                        importwork.DoWork += Do_Import;
                        importwork.ProgressChanged += Bw_ProgressChanged;
                        importwork.RunWorkerCompleted += Bw_RunWorkerCompleted;

                        importwork.RunWorkerAsync();
                    }
                    else if (response == ImportResponse.Failed) {
                        EnabledMeterConfigButtons();
                        importrunning = false;
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("ParFileInvalidMessage"), mLanguage.GetText("ParFileInvalid"), MessageBoxButton.OK);
                    }
                    else {
                        EnabledMeterConfigButtons();
                        importrunning = false;
                    }
                }
            }
            catch (Exception ex) {
                // On an exception the guard is reset so that a later import can start.
                EnabledMeterConfigButtons();
                importrunning = false;
                Utils.WriteException(ex);
            }
        }

        private void ConfigReportBtn_Click(object sender, RoutedEventArgs e)
        {
            try {
                DisableMeterConfigButtons();

                // After an import the report is built from a fresh tree over the import folder and
                // requested for io number 1.
                if (Imported) {
                    ParmTreeManager ptm = new ParmTreeManager(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\import", null, null, username);
                    Meter.ShowConfigurationReport(ptm, 1);
                }
                else {
                    // CurrentSubMeterIndex is zero-based and ionumber one-based, so index 0
                    // selects the sub meter with ionumber 1; if none matches, no report is shown.
                    foreach (SubMeter sm in Meter.SubMeters) {
                        if (CurrentSubMeterIndex + 1 == sm.ionumber) {
                            Meter.ShowConfigurationReport(null, sm.ionumber);
                        }
                    }
                }
            }
            catch (Exception ex) {
                Utils.WriteException(ex);
            }
            finally {
                EnabledMeterConfigButtons();
            }
        }

        private void ConfigSaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Save is ignored while a save worker is running; saverunning is set only once the
            // worker is about to start.
            if (!saverunning) {
                Utils.WriteDebug("Saving Configuration: Import = " + Imported.ToString() + " Meter Name: " + Meter.Name);
                var goodsave = false;
                var desc = String.Empty;
                var title = String.Empty;
                // With the cal switch closed an imported configuration is always refused, and a
                // non-imported one is allowed only when CompareVersions accepts the meter against
                // version 2.8. With the switch open an import is refused only for a logged-in
                // super user who is not an admin, and every other case is allowed. title and desc
                // hold language keys that are translated when the refusal is shown.
                if (Meter.CalSwitch) {
                    if (Imported) {
                        title = "UnableToWriteToMeter";
                        desc = "UnableToImportWhenCalSwitchIsClosed";
                    }
                    else if (Utils.CompareVersions(Meter, new Version("2.8"), true)) {
                        goodsave = true;
                    }
                    else {
                        title = "UnableToWriteToMeter";
                        desc = "CalSwitchClosedDetailed";
                    }
                }
                else if (Imported) {
                    if (tabMC.parmEditor.Parms.LoggedInSuperUser != null) {
                        if (tabMC.parmEditor.Parms.LoggedInSuperUser.IsAdmin) {
                            goodsave = true;
                        }
                        else {
                            title = "UserCantWriteToMeter";
                            desc = "ThisUserCantImportFilesAndWriteToMeter";
                        }
                    }
                    else {
                        goodsave = true;
                    }
                }
                else {
                    goodsave = true;
                }

                if (goodsave) {
                    if (Imported) {
                        // Answering No clears goodsave; validation and the bad-link prompt below
                        // still run, but the check before starting the worker then skips the save.
                        if (MidafenMessageBox.ShowDialog(mLanguage.GetText("TheParamhasbeenimportedThesewilloverwritethecurrentparametersDoyouwishtocontinue"), mLanguage.GetText("Overwriteparameters"), MessageBoxButton.YesNo) == MessageBoxResult.No) {
                            goodsave = false;
                        }
                    }

                    // When ValidateParameters fails, the BadModbus message is shown and nothing is
                    // saved.
                    if (tabMC.parmEditor.ValidateParameters()) {
                        int badlinks = 0;
                        string badlinkslist = string.Empty;
                        // Bad links are totalled across the top-level tree items, and each
                        // affected item's name goes on its own line; for example, items with 3 and
                        // 1 bad links give badlinks 4 and two names in the prompt.
                        foreach (object oItem in tabMC.parmEditor.Parms.Root) {
                            ParmTreeItem Item = oItem as ParmTreeItem;
                            if (Item != null && Item.BadParmItems > 0) {
                                badlinks += Item.BadParmItems;
                                badlinkslist = badlinkslist + Item.Name + Environment.NewLine;
                            }
                        }

                        bool saveoption = true;
                        // Any answer other than Yes cancels the save.
                        if (badlinks > 0) {
                            if (MidafenMessageBox.ShowDialog(mLanguage.GetText("MeterSaveBadLinkMessage1") + Environment.NewLine + Environment.NewLine + badlinkslist + Environment.NewLine + mLanguage.GetText("MeterSaveBadLinkMessage2"), mLanguage.GetText("MeterSaveBadLinkHeader"), MessageBoxButton.YesNo) != MessageBoxResult.Yes) {
                                saveoption = false;
                            }
                        }

                        if (saveoption) {
                            if (goodsave) {
                                SameValues = false;

                                refreshpars = new WorkingIndicator();
                                refreshpars.WindowTitle = Meter.Name;
                                refreshpars.Owner = this;
                                refreshpars.ShowProgressBar = true;
                                refreshpars.ShowInTaskbar = true;
                                saverunning = true;
                                refreshpars.ShowCancel(false);
                                refreshpars.SetStatusText(mLanguage.GetText("Saving"));
                                this.ShowInTaskbar = true;
                                refreshpars.Show();
                                // The same importwork worker is used with the save handlers;
                                // progress reporting is shared with import through
                                // Bw_ProgressChanged.
                                importwork.DoWork += Do_MeterSave;
                                importwork.ProgressChanged += Bw_ProgressChanged;
                                importwork.RunWorkerCompleted += Bw_MeterSaveCompleted;
                                importwork.RunWorkerAsync();
                            }
                        }
                    }
                    else {
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("BadModbusMessage"), mLanguage.GetText("BadModbusHeader"), MessageBoxButton.OK);
                    }
                }
                else {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText(desc), mLanguage.GetText(title), MessageBoxButton.OK);
                }
            }
        }

        private void AddMMDBusComPort(string io1modbuspath, string io2modbuspath)
        {
            try {
                // Nothing happens unless both files exist; on success only the first file is
                // rewritten.
                if (File.Exists(io1modbuspath) && File.Exists(io2modbuspath)) {
                    XmlDocument io1doc = new XmlDocument();
                    XmlDocument io2doc = new XmlDocument();
                    // A null resolver stops Load from fetching any external DTD or entity the XML
                    // refers to.
                    io1doc.XmlResolver = null;
                    io2doc.XmlResolver = null;
                    // Every tcnt and fcnt element anywhere in the second file is removed before
                    // its mode node is taken.
                    io2doc.Load(io2modbuspath);
                    XmlNodeList nodetcnt = io2doc.SelectNodes("//tcnt");
                    for (int i = 0; i < nodetcnt.Count; i++) {
                        nodetcnt[i].ParentNode.RemoveChild(nodetcnt[i]);
                    }
                    XmlNodeList nodefcnt = io2doc.SelectNodes("//fcnt");
                    for (int i = 0; i < nodefcnt.Count; i++) {
                        nodefcnt[i].ParentNode.RemoveChild(nodefcnt[i]);
                    }

                    // Builds a cc_2 entry with Name, cm/PSV, tcnt and fcnt, the same shape
                    // MassageModbusXMLToMMDbusXML gives cc_1.
                    string nodenum = "2";
                    XmlElement incc = io2doc.CreateElement("cc_" + nodenum);
                    XmlElement innameelem = io2doc.CreateElement("Name");
                    XmlElement incm = io2doc.CreateElement("cm");
                    XmlElement inPSV = io2doc.CreateElement("PSV");
                    XmlElement intcnt = io2doc.CreateElement("tcnt");
                    XmlElement infcnt = io2doc.CreateElement("fcnt");

                    incm.AppendChild(inPSV);

                    incc.AppendChild(innameelem);
                    incc.AppendChild(incm);
                    incc.AppendChild(intcnt);
                    incc.AppendChild(infcnt);

                    // AppendChild moves the existing mode node out of Modbus/cmode/PSV into the
                    // new PSV, since both belong to io2doc.
                    XmlNode mode = io2doc.SelectSingleNode("Modbus/cmode/PSV/mode");
                    inPSV.AppendChild(mode);

                    io1doc.Load(io1modbuspath);
                    XmlNode ccs = io1doc.SelectSingleNode("Modbus/ccs");
                    // incc belongs to io2doc, so a deep ImportNode copy is needed before it can be
                    // appended under the first file's Modbus/ccs; io2doc's changes are never
                    // saved.
                    XmlNode newNode = io1doc.ImportNode(incc, true);
                    ccs.AppendChild(newNode);

                    io1doc.Save(io1modbuspath);
                }
            }
            catch (Exception ex) {
                // Any failure is logged, and the first file is then left as it was because Save
                // runs last.
                Utils.WriteException(ex);
            }
        }

        private void MassageModbusXMLToMMDbusXML(string modbuspath)
        {
            // Reshapes one Modbus file in place: lu moves from cmode/PSV to the root, areas are
            // renamed to ars, a ccs/cc_1 entry takes cmode's mode, cmode is dropped, and each
            // area's content is wrapped in aS.
            if (File.Exists(modbuspath)) {
                try {
                    XmlDocument files = new XmlDocument();
                    files.XmlResolver = null;

                    files.Load(modbuspath);

                    XmlNode lu = files.SelectSingleNode("Modbus/cmode/PSV/lu");
                    // Appending an existing node moves it, so lu leaves Modbus/cmode/PSV and
                    // becomes the last child of Modbus; the next lookup of Modbus/lu/areas depends
                    // on this move.
                    files.DocumentElement.AppendChild(lu);

                    XmlElement ars = files.CreateElement("ars");
                    lu.AppendChild(ars);

                    XmlNode areas = files.SelectSingleNode("Modbus/lu/areas");

                    // Each AppendChild removes the node from areas, so taking index 0 repeatedly
                    // moves every child into ars in order.
                    while (areas.ChildNodes.Count > 0) {
                        ars.AppendChild(areas.ChildNodes[0]);
                    }

                    // Old counters are removed anywhere in the document before fresh empty tcnt
                    // and fcnt are added under lu.
                    XmlNodeList nodetcnt = files.SelectNodes("//tcnt");
                    for (int i = 0; i < nodetcnt.Count; i++) {
                        nodetcnt[i].ParentNode.RemoveChild(nodetcnt[i]);
                    }
                    XmlNodeList nodefcnt = files.SelectNodes("//fcnt");
                    for (int i = 0; i < nodefcnt.Count; i++) {
                        nodefcnt[i].ParentNode.RemoveChild(nodefcnt[i]);
                    }


                    XmlElement tcnt = files.CreateElement("tcnt");
                    XmlElement fcnt = files.CreateElement("fcnt");

                    lu.AppendChild(tcnt);
                    lu.AppendChild(fcnt);

                    XmlElement ccs = files.CreateElement("ccs");

                    string nodenum = "1";
                    XmlElement cc = files.CreateElement("cc_" + nodenum);
                    XmlElement nameelem = files.CreateElement("Name");
                    XmlElement cm = files.CreateElement("cm");
                    XmlElement PSV = files.CreateElement("PSV");
                    XmlElement ntcnt = files.CreateElement("tcnt");
                    XmlElement nfcnt = files.CreateElement("fcnt");
                    // Appending tcnt and fcnt again only moves the same nodes to the end of lu; it
                    // does not add copies.
                    lu.AppendChild(tcnt);
                    lu.AppendChild(fcnt);

                    cm.AppendChild(PSV);
                    cc.AppendChild(nameelem);
                    cc.AppendChild(cm);
                    cc.AppendChild(ntcnt);
                    cc.AppendChild(nfcnt);

                    ccs.AppendChild(cc);
                    files.DocumentElement.AppendChild(ccs);

                    // mode is moved out of cmode into cc_1's PSV before cmode is removed, so it
                    // survives the removal.
                    XmlNode mode = files.SelectSingleNode("Modbus/cmode/PSV/mode");
                    PSV.AppendChild(mode);

                    XmlNode cmode = files.SelectSingleNode("Modbus/cmode");
                    cmode.ParentNode.RemoveChild(cmode);

                    // areas is empty by now and is removed, leaving ars as the only area container
                    // under lu.
                    XmlNode areass = files.SelectSingleNode("Modbus/lu/areas");
                    areass.ParentNode.RemoveChild(areass);

                    // Areas that already have an aS child are left as they are; for the rest, all
                    // children are moved into a new aS, which then becomes the area's only child.
                    foreach (XmlNode xArea in files.SelectSingleNode("Modbus/lu/ars").ChildNodes) {
                        bool aSFound = false;
                        foreach (var item in xArea.ChildNodes) {
                            if (((XmlNode)item).Name == "aS") {
                                aSFound = true;
                                break;
                            }
                        }
                        if (!aSFound) {
                            XmlElement aSnum = files.CreateElement("aS");
                            while (xArea.ChildNodes.Count > 0) {
                                aSnum.AppendChild(xArea.ChildNodes[0]);
                            }
                            xArea.AppendChild(aSnum);
                        }
                    }

                    // Save is the last step, so an exception anywhere above leaves the file
                    // unchanged and is only logged.
                    files.Save(modbuspath);
                }
                catch (Exception ex) {
                    Utils.WriteException(ex);
                }
            }
        }

        #region Helpers

        /// <summary>
        /// Creates an element with the new name in the same document, moves every attribute and
        /// child into it, and puts it where the old element was; the emptied old element is
        /// detached. A detached element gets a renamed copy that is returned but not placed
        /// anywhere, and non-elements return null.
        /// </summary>
        static public XmlNode RenameNode(XmlNode node,
                          string namespaceUri, string qualifiedName)
        {

            if (node.NodeType == XmlNodeType.Element) {
                var oldElement = (XmlElement)node;
                XmlElement newElement = node.OwnerDocument.CreateElement(qualifiedName, namespaceUri);

                // Transfer attributes
                while (oldElement.HasAttributes)
                    newElement.SetAttributeNode(oldElement.RemoveAttributeNode(oldElement.Attributes[0]));

                // Transfer child nodes
                while (oldElement.HasChildNodes)
                    newElement.AppendChild(oldElement.FirstChild);

                // Put the new element back into the tree in it's original location.
                if (oldElement.ParentNode != null)
                    oldElement.ParentNode.ReplaceChild(newElement, oldElement);

                return newElement;
            }
            else {
                // We don't know how to rename the node...
                return null;
            }
        }

        /// <summary>
        /// Returns the first path ending with compare, or an empty string when dirs is null or
        /// nothing matches; for example, "…\import\ArchiveFiscal" matches "ArchiveFiscal", but it
        /// does not match "Archive".
        /// </summary>
        private string HasArchivePath(string[] dirs, string compare)
        {
            string curdir = String.Empty;
            if (dirs != null) {
                foreach (String s in dirs) {
                    if (s.EndsWith(compare)) {
                        curdir = s;
                        break;
                    }
                }
            }
            return curdir;
        }

        /// <summary>
        /// The legacy version used the Fiscal version of the afb file for everything, the new version will use the the non fiscal for everything.  This 
        /// converts the fiscal par file to the non fiscal version then deletes the fiscal folder.
        /// </summary>
        private void CheckOldArchiveToNewImport()
        {
            try {
                string Folder = Utils.GetDevicesMeterConfigurationFolder(Meter.Name);

                string rootFile = Folder + "\\rootimport";
                string FileFolder = Folder + "\\import";

                // Runs only when rootimport has a subfolder ending in "Archive" and import has one
                // ending in "ArchiveFiscal"; the rootimport match is used only as this condition.
                if (Directory.Exists(rootFile) && Directory.Exists(FileFolder)) {
                    string[] rootsubFolders = Directory.GetDirectories(rootFile);
                    string[] filesubFolders = Directory.GetDirectories(FileFolder);

                    string rootarchFile = HasArchivePath(rootsubFolders, "Archive");
                    string archFile = HasArchivePath(filesubFolders, "ArchiveFiscal");

                    if (!string.IsNullOrEmpty(rootarchFile) && !string.IsNullOrEmpty(archFile)) {
                        // Both par paths lie inside the fiscal folder under I01; the fiscal file
                        // is copied line by line into Archive.par, with every "ArchiveFiscal" in
                        // each line replaced by "Archive".
                        string fiscalparfile = archFile + "\\I01\\ArchiveFiscal.par";
                        string parfile = archFile + "\\I01\\Archive.par";
                        if (File.Exists(fiscalparfile)) {
                            using (StreamReader parentReader = new StreamReader(fiscalparfile)) {
                                var entryinfo = new FileInfo(parfile);
                                Utils.EnsureDirectoryExists(entryinfo.DirectoryName);
                                using (StreamWriter newWriter = new StreamWriter(parfile)) {
                                    while (!parentReader.EndOfStream) {
                                        string tempItem = parentReader.ReadLine();
                                        if (tempItem.Contains("ArchiveFiscal")) {
                                            tempItem = tempItem.Replace("ArchiveFiscal", "Archive");
                                        }
                                        newWriter.WriteLine(tempItem);
                                    }
                                }
                            }
                            // Replacing the folder name moves the target out of the fiscal folder;
                            // for example, "…\import\ArchiveFiscal\I01\Archive.par" becomes
                            // "…\import\Archive\I01\Archive.par".
                            String newfile = parfile.Replace("ArchiveFiscal", "Archive");

                            if (File.Exists(parfile)) {
                                var entryinfo = new FileInfo(newfile);
                                Utils.EnsureDirectoryExists(entryinfo.DirectoryName);
                                File.Copy(parfile, newfile, true);
                            }
                            // Deleting the fiscal folder also removes the intermediate Archive.par
                            // written inside it, so only the copy in the Archive folder remains.
                            if (Directory.Exists(archFile)) {
                                Directory.Delete(archFile, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Do Import work
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Do_Import(object sender, DoWorkEventArgs e)
        {
            try {
                // Both cultures of the worker thread are set to Utils.Info so that the work below
                // runs under that culture.
                Thread.CurrentThread.CurrentCulture = Utils.Info;
                Thread.CurrentThread.CurrentUICulture = Utils.Info;

                // The progress steps 0, 5, 15, 35 and 100 each carry a status text for the
                // progress window.
                importwork.ReportProgress(0, mLanguage.GetText("LoadingFiles"));

                BadImportValues.Clear();

                // rootimport is recreated from the meter's AFB files, so each import merges into
                // the current configuration and not into the result of an earlier import.
                Utils.DeleteFolderAndRecreate(Meter.Name, "\\rootimport", true);
                List<string> temp = new List<string> { ".svn" };
                Utils.CopyAll(new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB"), new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport"), true, temp, null);

                importwork.ReportProgress(5, mLanguage.GetText("LoadingFiles"));

                // Legacy fiscal archives must be converted before either tree is loaded, because
                // the conversion rewrites the import folder.
                CheckOldArchiveToNewImport();

                // rootptm is the target built from rootimport, and ptm is the imported
                // configuration from the import folder.
                ParmTreeManager rootptm = new ParmTreeManager(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport", null, null, username);

                importwork.ReportProgress(15, mLanguage.GetText("LoadingFiles"));

                ParmTreeManager ptm = new ParmTreeManager(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\import", null, null, username);

                // The AFBs marked for adding feed both the edited-file list and MergeParFiles
                // below.
                List<ParmTreeItem> afbstoadd = MarkAfbsToAdd(ptm, rootptm, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport");

                List<string> filesedited = AddToFilesEdited(afbstoadd);

                // AFBs collected into AFBsToRemove are taken out of rootptm only when the list is
                // non-empty.
                RemoveAFBsFromImport(rootptm, ptm);
                if (tabMC.parmEditor.AFBsToRemove.Count > 0) {
                    RemoveAFB(tabMC.parmEditor.AFBsToRemove, rootptm);
                }

                VerifyParmTrees(ptm, rootptm, filesedited);

                // Import paths are mapped to rootimport for both separator styles, and all slashes
                // then become backslashes; for example, "C:/m/import/a.par" becomes
                // "C:\m\rootimport\a.par". Each path is added only once.
                foreach (string source in filesedited) {
                    string newfile = source.Replace("\\import\\", "\\rootimport\\").Replace("/import/", "/rootimport/").Replace("/", "\\");
                    if (!tabMC.parmEditor.FilesEdited.Contains(newfile)) {
                        tabMC.parmEditor.FilesEdited.Add(newfile);
                    }
                }

                // Replaces the list cleared at the start with the bad values gathered while
                // loading the imported tree.
                BadImportValues = ptm.BadImportValues;

                importwork.ReportProgress(35, mLanguage.GetText("MergingFiles"));

                CleanCurrentParManager(rootptm);

                MergeParFiles(ptm, rootptm, afbstoadd);

                importwork.ReportProgress(100, mLanguage.GetText("ReloadingPage"));

                // Paired paths are set up for each MeasAppl instance; i = 1 gives the key
                // "MeasAppl$I01$Parameter$General$InstrumentType".
                for (int i = 1; i <= rootptm.AFBCountByName("MeasAppl"); ++i) {
                    ParmItem pi = (ParmItem)rootptm.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i)];
                    rootptm.SetupPairedPath(pi);
                }

                foreach (ResultItem ri in rootptm.ResultItems.Values) {
                    // The link XPath becomes a result path with '.' replaced by '$' to match
                    // Listofparmitems keys; when that item exists, Ph takes its value.
                    var path = PathParsing.ConvertXPathToResultPath(ri.LinkXPath, ri.Instance).Replace('.', '$');
                    if (rootptm.Listofparmitems.ContainsKey(path)) {
                        var pi = rootptm.Listofparmitems[path] as ParmItem;
                        if ((pi != null) && (pi != null))
                            ri.Ph = pi.Val;
                    }

                    // The parent of ParXPath, cut at the last '/', is turned into a tree key; when
                    // found, the item supplies FullName and DisplayRootNode.
                    var nodepath = Utils.ConvertParNameToTagName(ri.ParXPath.Remove(ri.ParXPath.LastIndexOf('/')), ri.Instance);
                    if (rootptm.Listofparmtreeitems.ContainsKey(nodepath)) {
                        var pt = rootptm.Listofparmtreeitems[nodepath] as ParmTreeItem;
                        if ((pt != null) && (pt != null)) {
                            ri.FullName = ParmTreeManager.GetFullNameFromParmItem(pt, ri.Name);
                            ri.DisplayRootNode = rootptm.LoadNameLR(ri.RootNode, ri.RootNode);
                        }
                    }
                }

                string farcpath = Utils.GetFarcPath(Meter.Name);

                FarcManager farcmanager = new FarcManager();
                farcmanager.Load(farcpath);

                // Values that CheckIfValid finds for I01 against the loaded farc file are passed
                // to FixInvalidAFBs to be corrected in rootptm.
                List<ParmValue> PVL2Bfixed = rootptm.CheckIfValid(farcmanager, string.Empty, "I01", true);

                farcmanager.FixInvalidAFBs(PVL2Bfixed, rootptm);

                // FilesEdited is held across InitParmEditor and assigned back afterwards, so the
                // editor ends up with the list built above.
                List<string> editedfiles = tabMC.parmEditor.FilesEdited;

                tabMC.parmEditor.InitParmEditor(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport", true, rootptm, true);

                tabMC.parmEditor.FilesEdited = editedfiles;

                UpdateMeterDisplayLabels(tabMC.parmEditor.Parms);

                // These flags are set only if every step succeeded; an exception leaves them as
                // they were and is only logged.
                Imported = true;
                FromImport = true;
                tabMC.parmEditor.DoUpload = true;
            }
            catch (Exception ex) {
                Utils.WriteException(ex);
            }
        }

        private void RemoveAFBsFromImport(ParmTreeManager rootptm, ParmTreeManager ptm)
        {
            // Note the argument order: MarkAfbstoRemove gets ptm first, then rootptm.
            List<ParmTreeItem> afbstoremove = MarkAfbstoRemove(ptm, rootptm);

            // An editor AFB is queued when its Name equals a marked item's Lr and its Module text
            // equals the module number taken from the item's ParPath; for example, 2 matches
            // Module "2". The break keeps each AFB from being added more than once.
            foreach (AFBFile rootafb in tabMC.parmEditor.GetAllAFBs()) {
                foreach (ParmTreeItem temp in afbstoremove) {
                    int module = PathParsing.GetI0NumberFromPath(temp.ParPath);
                    if (rootafb.Name == temp.Lr && rootafb.Module == module.ToString()) {
                        tabMC.parmEditor.AFBsToRemove.Add(rootafb);
                        break;
                    }
                }
            }
        }

        private static List<string> AddToFilesEdited(List<ParmTreeItem> afbstoadd)
        {
            List<string> returnlist = new List<string>();
            foreach (ParmTreeItem temp in afbstoadd) {
                // Only the import folder segment is mapped here; forward slashes are kept, and
                // Do_Import turns them into backslashes later.
                string path = temp.ParPath.Replace("\\import\\", "\\rootimport\\").Replace("/import/", "/rootimport/");
                Utils.AddFilesEdited(returnlist, path);
            }
            return returnlist;
        }

        private void UpdateMeterDisplayLabels(ParmTreeManager parmtreemanager)
        {
            // The count comes from the editor's Parms, while items are looked up in
            // parmtreemanager; Do_Import passes the editor's Parms, so both match there.
            int count = tabMC.parmEditor.Parms.AFBCountByName("MeasAppl");
            for (int i = 1; i <= count; ++i) {
                ParmItem pi = (ParmItem)parmtreemanager.Listofparmitems[string.Format("MeasAppl$I0{0}$Parameter$General$InstrumentType", i)];
                string val = Utils.GetEnumValue(parmtreemanager, pi);
                // The tree item three levels above each InstrumentType parameter is relabelled as
                // its name plus the enum text; for example, "Run1" with value "TypeA" becomes
                // "Run1 - TypeA".
                ParmTreeItem pt = pi.Parent.Parent.Parent;
                pt.DisplayName = pt.Name + " - " + val;
            }
        }

        #endregion
    }
}
