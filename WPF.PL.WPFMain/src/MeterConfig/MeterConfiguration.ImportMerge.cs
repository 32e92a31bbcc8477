#region Sectional Usings
//Standard library usings 
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

//Program specific usings
using Midafen.Languages;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using ISSLib;
using SonicExplorerUtils;
using WPF.PL.WPFMain.Styles;

using Utils = PrireRia.Utils.Utils;
#endregion


namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for MeterConfiguration.xaml
    /// </summary>
    public partial class MeterConfiguration : SonicWindow, INotifyPropertyChanged
    {
        #region Import Functions

        //This function loops through all Afb in currentptm that aren't in importptm and selects them to be removed
        //from currentptm.
        private List<ParmTreeItem> MarkAfbstoRemove(ParmTreeManager importptm, ParmTreeManager meterptm)
        {
            // Collects the top-level AFB items of the meter tree that have no counterpart in the
            // import tree. A counterpart needs both the same ParXPath and the same I0 number
            // parsed from ParPath. For example, a meter AFB at I02 counts as missing when the
            // import holds the same ParXPath only at I01.
            List<ParmTreeItem> AfbsToBeRemoved = new List<ParmTreeItem>();
            // A meter item whose Lr, upper-cased, is in this list is never marked, whatever the
            // import holds. The entries are already upper case, so only the meter side needs
            // ToUpper for the test to ignore case.
            List<string> ListofBaseParms = new List<string> { "DENSVISC", "GEOMCORR", "CORENGQ", "AUDITTRAIL", "AUDITRAIL", "EVENTSERVICE", "FDMAN", "IPROT", "MEASTOOLS", "NGQIO", "PEG", "SYSTEM", "TIMECRON", "UNITSERVICE", "USERS" };
            foreach (ParmTreeItem cptitem in meterptm.Root.Children)
            {
                bool found = false;
                if (!ListofBaseParms.Contains(cptitem.Lr.ToUpper()))
                {
                    // The meter item's I0 number is parsed once here and then compared with the
                    // number of each import item in the inner loop.
                    int i = PathParsing.GetI0NumberFromPath(cptitem.ParPath);
                    foreach (ParmTreeItem iptitem in importptm.Root.Children)
                    {
                        int j = PathParsing.GetI0NumberFromPath(iptitem.ParPath);
                        if (iptitem.ParXPath == cptitem.ParXPath && i == j)
                        {
                            found = true;
                            break;
                        }
                    }
                    // The inner loop stops at the first match, so an item is added at most once.
                    // The result is empty when the import covers every non-base AFB or the meter
                    // root has no children.
                    if (!found)
                    {
                        AfbsToBeRemoved.Add(cptitem);
                    }
                }
            }
            return AfbsToBeRemoved;
        }

        /// <summary>
        /// Sets WFactors to "0.0" for each MeasAppl instance counted in the manager. The path is
        /// built from the loop index, so i = 0 gives "MeasAppl$I00$...". Keys that are not in the
        /// tree item table are skipped by SetParmItemsValue.
        /// </summary>
        private void CleanCurrentParManager(ParmTreeManager currentptm)
        {
            int numberofcompounds = currentptm.AFBCountByName("MeasAppl");
            for (int i = 0; i < numberofcompounds; i++)
            {
                SetParmItemsValue(currentptm, $"MeasAppl$I0{i}$Parameter$CalParameter$WFactors", "0.0");
            }
        }

        //Sets all values of the par tree items to value
        private void SetParmItemsValue(ParmTreeManager currentptm, string parmtreeitempath, string value)
        {
            // A path that is not a key in the table changes nothing. Only the direct ParmItems of
            // the found tree item are set; parm items of its child tree items are left as they
            // are.
            if (currentptm.Listofparmtreeitems.ContainsKey(parmtreeitempath))
            {
                foreach (ParmItem parm in ((ParmTreeItem)currentptm.Listofparmtreeitems[parmtreeitempath]).ParmItems)
                {
                    parm.Val = value;
                }
            }
        }

        /// <summary>
        /// Overlays the import tree onto the current tree. First the structure of each import tree
        /// item is reconciled (MergeParTreeItemNodes), then values and attributes are copied
        /// (MergeParItems). After that come validation, the edited-file bookkeeping, and writing to
        /// the rootimport folder, reported as progress 50 to 90. Progress goes through importwork,
        /// so this runs inside that BackgroundWorker's work handler.
        /// </summary>
        private void MergeParFiles(ParmTreeManager importpar, ParmTreeManager currentpar, List<ParmTreeItem> addedafbs)
        {
            List<ParmTreeItem> importTreeItems = new List<ParmTreeItem>();
            List<ParmTreeItem> currentTreeItems = new List<ParmTreeItem>();
            List<ParmItem> filecontents = new List<ParmItem>();
            List<ParmItem> indexcontents = new List<ParmItem>();
            // This list is passed to both GetAllParmTreeItems calls, so the same exclusion applies
            // to the import tree and the current tree.
            List<string> excludedxpaths = new List<string> {"Users"};
            bool helpmodbus = false;
            //This section checks to see user is importing an older file into a newer file with AnEdg/aS replacing Regs/Modbus
            bool isOldVersion = CompareMergeParVersions(new Version("2.14"), "Modbus", tabMC.parmEditor.Parms.AFBs);
            bool isNewVersion = CompareMergeParVersions(new Version("2.14"), "Modbus", Meter.AFBs);
            if (isOldVersion && !isNewVersion)
            {
                helpmodbus = true;
            }
            // Both trees are flattened into lists up front. The loop therefore walks a fixed
            // snapshot of import items while MergeParTreeItemNodes changes the current tree.
            importpar.GetAllParmTreeItems(importTreeItems, importpar.Root, string.Empty, excludedxpaths);
            currentpar.GetAllParmTreeItems(currentTreeItems, currentpar.Root, string.Empty, excludedxpaths);
            foreach (ParmTreeItem partreeitem in importTreeItems)
            {
                // The "/aS/regs" guard matters because Replace("/regs", ...) on a path that
                // already holds "/aS/regs" would produce "/aS/aS/regs".
                if (helpmodbus && partreeitem.ParXPath.ToUpper().Contains("MODBUS") && partreeitem.XPath.Contains("/regs") && !partreeitem.XPath.Contains("/aS/regs"))// Some files have Modbus AFBs with /regs in the path and some have /aS/regs.
                {
                    partreeitem.ParXPath = partreeitem.ParXPath.Replace("/regs", "/aS/regs");
                    partreeitem.XPath = partreeitem.XPath.Replace("/regs", "/aS/regs");
                    // The same rewrite is applied to every descendant parm item and tree item
                    // before the merge, so the tag lookups in MergeParTreeItemNodes and
                    // MergeParItems use the new layout.
                    FixSubNodesXpath(partreeitem, "/regs", "/aS/regs");
                }
                // Structure is merged before any value is copied, so templates loaded here already
                // exist as parm items when MergeParItems looks them up by tag.
                MergeParTreeItemNodes(currentpar, helpmodbus, partreeitem);
            }
            MergeParItems(importpar, currentpar, helpmodbus, addedafbs);
            // Each parm item returned by the validation is recorded in the editor's FilesEdited
            // with empty strings for both extra arguments.
            List<ParmItem> ParmItems = currentpar.VerifyValidInputs(null);
            tabMC.parmEditor.ValidateParameters();
            foreach (ParmItem cpi in ParmItems)
            {
                Utils.AddFilesEdited(tabMC.parmEditor.FilesEdited, cpi, string.Empty, string.Empty);
            }
            currentpar.SingleHeadTwinSonicCheck();
            filecontents = currentpar.GetAllParmItems(filecontents, currentpar.Root);
            // The merged files are written to the meter's configuration folder plus "\rootimport".
            // The same folder name is used when import children are recorded as edited.
            DirectoryInfo defdir = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport");

            importwork.ReportProgress(50, mLanguage.GetText("WritingFiles"));
            // WriteParameters is given the 50 to 90 band, so its own progress reports stay between
            // the 50 above and the 90 below.
            currentpar.WriteParameters(filecontents, defdir, importwork, 50, 90);
            tabMC.parmEditor.ValidateParameters();
            // VerifySoftwareInfo runs after WriteParameters. Any SoftwareInfo templates it loads
            // are therefore not part of the filecontents written above.
            if (Meter.Version28)
            {
                VerifySoftwareInfo(currentpar);
            }
            importwork.ReportProgress(90, mLanguage.GetText("LoadingNewPage"));
        }

        /// <summary>
        /// Looks up the current tree item with the same tag name, built from ParXPath and ParPath,
        /// and reconciles its children according to its Type: "Choice", "ArrayOfChoices", empty, or
        /// "Array". When no current item matches, nothing in the current tree changes.
        /// </summary>
        private void MergeParTreeItemNodes(ParmTreeManager currentpar, bool helpmodbus, ParmTreeItem importpartreeitem)
        {
            ParmTreeItem currentptitem = (ParmTreeItem)currentpar.Listofparmtreeitems[Utils.ConvertParNameToTagName(importpartreeitem.ParXPath, importpartreeitem.ParPath)];
            if (currentptitem != null)
            {
                Boolean matchChildren = true;
                // When matchChildren is false, the current item keeps not only its children but
                // also its DefaultValue and DisplayName, because those are copied only inside the
                // block below.
                if (currentptitem.Type == "Choice" && importpartreeitem.Children.Count == 0)
                {
                    matchChildren = false; // the import item will have no children in the choice case because it doesn't write hidden
                }
                if (Meter.Version28 && currentptitem.XPath.Contains("System/SoftwareInfo")) 
                {   // this has some annoying callbacks that would cause the choice parm item to be reset to unknown, the import has most complete set of these params (OEM) so they won't be overwritten including values
                    matchChildren = false; 
                }
                if (matchChildren)
                {
                    currentptitem.DefaultValue = importpartreeitem.DefaultValue;
                    currentptitem.DisplayName = importpartreeitem.DisplayName;
                    // Choice reconciliation runs in three passes. First, children whose Lr is
                    // absent from the import lose their parm items and live values. Second, those
                    // children are detached. Third, ChoiceItems matching the import are attached
                    // again.
                    if (currentptitem.Type == "Choice") // block to remove any children not equal or existing in the importpartreeitem
                    {
                        List<string> removechildren = new List<string>();
                        List<string> skipremovechildren = new List<String>();
                        foreach (ParmTreeItem currentptitemchild in currentptitem.Children)
                        {
                            bool found = false;
                            foreach (ParmTreeItem importpartreeitemchild in importpartreeitem.Children)
                            {
                                if (currentptitemchild.Lr == importpartreeitemchild.Lr)
                                {
                                    // skipremovechildren records Lrs the current item already
                                    // holds, so the third pass does not attach them a second time
                                    // under the Lr test.
                                    found = true; // need to make sure no alternate path for the same LR in the currentptitem
                                    skipremovechildren.Add(currentptitemchild.Lr);
                                }
                            }
                            if (!found) // this section should only be invoked if we have to remove an LR not found
                            {
                                currentpar.RemoveAllParmItemChildren(currentptitemchild, true);
                                removechildren.Add(currentptitemchild.Lr);
                                string i0 = PathParsing.GetI0FromPath(currentptitem.ParPath);
                                // Live values are removed using the parent Choice item's ParXPath,
                                // XPath and I0.
                                currentpar.RemoveLiveValues(currentptitem.ParXPath, currentptitem.XPath, i0);
                            }
                        }
                        // Detaching happens in a separate loop because removing from Children
                        // inside the foreach above would break its enumerator. Each entry removes
                        // only the first child with that Lr.
                        foreach (string remLR in removechildren)
                        {
                            foreach (ParmTreeItem child in currentptitem.Children)
                            {
                                if (remLR == child.Lr)
                                {
                                    currentptitem.Children.Remove(child);
                                    break;
                                }
                            }
                        }
                        // Three independent if-tests run for every pair of a current ChoiceItem
                        // and an import child. Each matching test attaches the choice item,
                        // registers it and its parm items in the manager, and loads its live
                        // values from the def file.
                        foreach (ParmTreeItem cptitemchoice in currentptitem.ChoiceItems)
                        {
                            foreach (ParmTreeItem iptitemchoice in importpartreeitem.Children)
                            {
                                // This test does not depend on the import child. With helpmodbus,
                                // a Modbus choice item ending in "areas/a_x/aS" is attached on the
                                // first pass of the inner loop, and the Children.Contains check
                                // stops this test from repeating it.
                                if(helpmodbus && cptitemchoice.ParXPath.ToUpper().Contains("MODBUS") && cptitemchoice.XPath.EndsWith("areas/a_x/aS") && !currentptitem.Children.Contains(cptitemchoice)) // this section covers cases where the Import File Choice Item contains resolution choice items not in the current selectable ChoiceItems  ie prvalidation / modbuschoices
                                {
                                    currentptitem.Children.Add(cptitemchoice);
                                    currentpar.AddToParmTreeItems(cptitemchoice);
                                    //Add the parm item and its children.
                                    foreach (ParmItem child in cptitemchoice.ParmItems)
                                    {
                                        currentpar.AddToParmItems(child);
                                    }
                                    currentpar.LoadLiveValuesFromDefFile(cptitemchoice);
                                }
                                if (iptitemchoice.Lr == cptitemchoice.Lr && !skipremovechildren.Contains(iptitemchoice.Lr))
                                {
                                    currentptitem.Children.Add(cptitemchoice);
                                    currentpar.AddToParmTreeItems(cptitemchoice);
                                    //Add the parm item and its children.
                                    foreach (ParmItem child in cptitemchoice.ParmItems)
                                    {
                                        currentpar.AddToParmItems(child);
                                    }
                                    currentpar.LoadLiveValuesFromDefFile(cptitemchoice);
                                }
                                // Compares the last path segment, from the final '/' onward, of
                                // both XPaths. For example, ".../areas/a_x/aS/regs" and
                                // ".../areas/a_1/regs" both reduce to "/regs" and match.
                                if(helpmodbus && cptitemchoice.ParXPath.ToUpper().Contains("MODBUS") && cptitemchoice.XPath.Contains("areas/a_x/aS") && iptitemchoice.XPath.Remove(0, iptitemchoice.XPath.LastIndexOf('/'))==cptitemchoice.XPath.Remove(0, cptitemchoice.XPath.LastIndexOf('/')))
                                {
                                    currentptitem.Children.Add(cptitemchoice);
                                    currentpar.AddToParmTreeItems(cptitemchoice);
                                    //Add the parm item and its children.
                                    foreach (ParmItem child in cptitemchoice.ParmItems)
                                    {
                                        currentpar.AddToParmItems(child);
                                    }
                                    currentpar.LoadLiveValuesFromDefFile(cptitemchoice);
                                }
                            }
                        }
                    }
                    // All current children and their parm items are discarded. Then one template
                    // is loaded per import child, numbered from that child's ParXPath, so the
                    // result has as many children as the import.
                    if (currentptitem.Type == "ArrayOfChoices")
                    {
                        currentpar.RemoveAllParmItemChildren(currentptitem, true);
                        currentptitem.Children.Clear();

                        foreach (ParmTreeItem iptitem in importpartreeitem.Children)
                        {
                            int templateNumber = PathParsing.GetTemplateNumber(iptitem.ParXPath);
                            currentpar.LoadTemplateParmItem(currentptitem, iptitem, false, true, false, templateNumber);
                        }
                    }
                    // Here the current children and their parm items are only registered again in
                    // the manager's tables. Their values are taken from the import later, by
                    // MergeParItems, through those table entries.
                    if (currentptitem.Type == string.Empty)//Any ParmTree Items that are empty should replace the current values with the values of the import file.
                    {
                        foreach (ParmTreeItem child in currentptitem.Children)
                        {
                            currentpar.AddToParmTreeItems(child);
                            //Add the parm item and its children.
                            foreach (ParmItem pichild in child.ParmItems)
                            {
                                currentpar.AddToParmItems(pichild);
                            }
                        }
                    }
                    // Array items are synchronised by ParXPath. Current children and parm items
                    // the import lacks are removed, templates are loaded for import children and
                    // parm items the current item lacks, and finally the item is topped up to
                    // MinOccurence.
                    if(currentptitem.Type == "Array")
                    {
                        ObservableCollection<ParmTreeItem> ChildParmTreeItemsToRemove = new ObservableCollection<ParmTreeItem>();
                        ObservableCollection<ParmItem> ParmItemsToRemove = new ObservableCollection<ParmItem>();
                        foreach (ParmTreeItem cparchildchoice in currentptitem.Children)
                        {
                            if (!importpartreeitem.HasChildrenByParXPath(cparchildchoice.ParXPath))
                            {
                                ChildParmTreeItemsToRemove.Add(cparchildchoice);
                                string i0 = PathParsing.GetI0FromPath(cparchildchoice.ParPath);
                                currentpar.RemoveLiveValues(cparchildchoice.ParXPath, cparchildchoice.XPath, i0);
                                currentpar.RemoveAllParmItemChildren(cparchildchoice, true);
                            }
                        }
                        // Children are collected first and removed afterwards through
                        // RemoveChildren, so Children is not modified while it is being
                        // enumerated.
                        currentptitem.RemoveChildren(ChildParmTreeItemsToRemove);
                        foreach(ParmItem cpi in currentptitem.ParmItems)
                        {
                            if(!importpartreeitem.HasParmItemByParXPath(cpi.ParXPath))
                            {
                                ParmItemsToRemove.Add(cpi);
                                // RemoveFromParmItems drops the item from the manager's table at
                                // once. The item's own ParmItems list changes only at
                                // RemoveParmItems after the loop.
                                currentpar.RemoveFromParmItems(cpi);
                            }
                        }
                        currentptitem.RemoveParmItems(ParmItemsToRemove);
                        int countiptchildren = 0;
                        int templateNumber = 0;
                        foreach (ParmTreeItem iptchild in importpartreeitem.Children)
                        {
                            countiptchildren++;
                            if(!currentptitem.HasChildrenByParXPath(iptchild.ParXPath))
                            {
                                Utils.AddFilesEdited(tabMC.parmEditor.FilesEdited, iptchild, "import", "rootimport");
                                // The template number is parsed from the import child's ParXPath,
                                // so the loaded template takes the same index the import uses.
                                templateNumber = PathParsing.GetTemplateNumber(iptchild.ParXPath);
                                currentpar.LoadTemplateParmItem(currentptitem, iptchild, false, true, false, templateNumber); 
                            }
                        }
                        int countItemsWithoutChildren = 0; 
                        templateNumber = 0;
                        // After this loop, countItemsWithoutChildren equals the number of the
                        // import item's parm items. It is used for the MinOccurence check below.
                        foreach (ParmItem ipi in importpartreeitem.ParmItems)
                        {
                            countItemsWithoutChildren++;
                            if(!currentptitem.HasParmItemByParXPath(ipi.ParXPath))
                            {
                                Utils.AddFilesEdited(tabMC.parmEditor.FilesEdited, ipi, "import", "rootimport");
                                templateNumber = PathParsing.GetTemplateNumber(ipi.ParXPath);
                                // The template is loaded from ipi.Parent, the import tree item
                                // that owns the missing parm item.
                                currentpar.LoadTemplateParmItem(currentptitem, ipi.Parent, false, true, false, templateNumber); 
                            }
                        }
                        // Not all parameters will be available from the master index so need to use minimum occurence to load a template
                        bool currentptitemInvalid = false;  // only invalid if the master index doesn't meet the min occurence conf
                        bool importpartreeitemInvalid = false;  // only invalid if the import with children and the number of parm items.
                        if (importpartreeitem.Children.Count < currentptitem.MinOccurence)
                        {
                            currentptitemInvalid = true;
                        }
                        if (countItemsWithoutChildren < currentptitem.MinOccurence)
                        {
                            importpartreeitemInvalid = true;
                        }
                        // Extra templates load only when both the import child count and the
                        // import parm item count are below MinOccurence. Example: MinOccurence 3
                        // with 1 parm item gives i = 1 and 2, so templates 2 and 3 are loaded.
                        if (currentptitemInvalid && importpartreeitemInvalid)
                        {
                            for (int i = countItemsWithoutChildren; i < (currentptitem.MinOccurence); i++)
                            {
                                templateNumber = i + 1;  // templates are 1-index based
                                Utils.AddFilesEdited(tabMC.parmEditor.FilesEdited, importpartreeitem, "import", "rootimport");
                                currentpar.LoadTemplateParmItem(currentptitem, importpartreeitem, false, true, false, templateNumber); 
                            }
                        }
                    }
                }
            }
            else
            {
                if(importpartreeitem.Usage!="Off"  && importpartreeitem.Parent!=null && importpartreeitem.Parent.TemplateParent)
                {
                    // purposely not doing anything - prevents an import with disabled templates from re-enabling them
                    ParmTreeItem templateParent = (ParmTreeItem)currentpar.Listofparmtreeitems[Utils.ConvertParNameToTagName(importpartreeitem.Parent.ParXPath, importpartreeitem.Parent.ParPath)]; 
                }
            }
        }

        /// <summary>
        /// For each import parm item that has a counterpart under the same tag in the current
        /// table, copies the converted value and the Un, Dr, At and St attributes. Items whose
        /// attributes changed get changedBrush and are flagged as changed in the editor. Any
        /// exception is logged and ends the loop, so later items are not merged.
        /// </summary>
        private void MergeParItems(ParmTreeManager importmanager, ParmTreeManager currentmanager, bool helpmodbus, List<ParmTreeItem> addedafbs)
        {
            try
            {
                List<ParmItem> importparmitems = new List<ParmItem>();
                importmanager.GetAllParmItems(importparmitems, importmanager.Root);
                foreach (ParmItem importparmitem in importparmitems) // load all import file parms first then overwrite them with the corresponding parm item if it exists in the meter file
                {
                    // The import item's paths are rewritten before its tag is built, so old Modbus
                    // items find their "/aS" counterparts in the current table.
                    UpdateOldModbus(importparmitem, helpmodbus);
                    string importtag = Utils.ConvertParNameToTagName(importparmitem.ParXPath, importparmitem.ParPath);
                    // Import items with no current counterpart are skipped. Only the structure
                    // merge that ran earlier creates new counterparts.
                    if (currentmanager.Listofparmitems.ContainsKey(importtag))
                    {
                        ParmItem currentparmitem = (ParmItem)currentmanager.Listofparmitems[importtag];

                        // Decides whether the current item lies in an AFB listed in addedafbs:
                        // same I0 and an XPath starting with that AFB's XPath. Un is copied before
                        // ConvertImportValueToMeterUnit runs, so the conversion compares the
                        // import unit with this copied unit.
                        bool importafbadded = false;
                        foreach (ParmTreeItem item in addedafbs)
                        {
                            string iafb = PathParsing.GetI0FromPath(item.ParPath);
                            string cafb = PathParsing.GetI0FromPath(currentparmitem.ParPath);
                            if (iafb == cafb && currentparmitem.XPath.StartsWith(item.XPath))
                            {
                                importafbadded = true;
                                break;
                            }
                        }
                        if (importafbadded)
                        {
                            currentparmitem.Un = importparmitem.Un;
                        }


                        bool converted = false;
                        string value = ConvertImportValueToMeterUnit(importmanager, currentmanager, importparmitem, currentparmitem, out converted);
                        string tag = Utils.ConvertParNameToTagName(importparmitem.ParXPath, importparmitem.ParPath);
                        // This lookup uses the same tag as currentparmitem, so parmitem is that
                        // same table entry.
                        ParmItem parmitem = (ParmItem)currentmanager.Listofparmitems[Utils.ConvertParNameToTagName(importparmitem.ParXPath, importparmitem.ParPath)];

                        bool overwrite = false;
                        // The colour is reset to default. A new Val alone does not set overwrite;
                        // only the LinMode default or a changed Un, Dr, At or St marks the item as
                        // changed.
                        parmitem.FontColor = Utils.defaultBrush;
                        string oldname = parmitem.Parent.Name;
                        parmitem.Val = value;
                        if (parmitem.ParXPath == "MeasAppl/Parameter/Correction/LinMode" && parmitem.Val == string.Empty)
                        {
                            //If the value is empty string and the xpath is LinMode, that means the value may not exist in an outdated import file. 
                            //Set the value to a proper default.
                            parmitem.Val = "LIN_MODE_T_LINEAR_LR";
                            overwrite = true;
                        }
                        // Assigning Val can change the parent's Name, which was captured before.
                        // In that case the event message full names are refreshed with a result
                        // path built from the parent's ParXPath and the item's I0.
                        if (oldname != parmitem.Parent.Name)
                        {
                            string i0 = PathParsing.ConvertXPathToResultPath(parmitem.Parent.ParXPath, PathParsing.GetI0FromPath(parmitem.ParPath));
                            currentmanager.UpdateEventMessagesFullName(parmitem.Parent, i0);
                        }
                        string currentunit = GetRealParmUnit(parmitem, currentmanager.unitdefvalues);
                        string importunit = GetRealParmUnit(importparmitem, importmanager.unitdefvalues);
                        // The unit is adopted only when neither side uses UnPhDefault, the value
                        // was not converted, the resolved units differ, and the current manager
                        // accepts the import unit for its Ph. A non-numeric value in another unit
                        // therefore keeps its text and takes the import unit with it.
                        if (!(parmitem.Un == "UnPhDefault" || importparmitem.Un == "UnPhDefault"))
                        {
                            if (!converted && currentunit != importunit && currentmanager.ValidateUnit(importparmitem.Ph, importunit))
                            {
                                parmitem.Un = importparmitem.Un;
                                overwrite = true;
                            }
                        }
                        if (parmitem.Dr != importparmitem.Dr)
                        {
                            parmitem.Dr = importparmitem.Dr;
                            overwrite = true;
                        }
                        if (parmitem.At != importparmitem.At)
                        {
                            parmitem.At = importparmitem.At;
                            overwrite = true;
                        }
                        if (parmitem.St != importparmitem.St)
                        {
                            parmitem.St = importparmitem.St;
                            overwrite = true;
                        }
                        // The remove-then-add pair replaces an existing entry under the same tag.
                        // Calling Add on a key that is already present would throw.
                        if (overwrite)
                        {
                            parmitem.FontColor = Utils.changedBrush;
                            tabMC.parmEditor.Parms.UpdateParmItemChanged(parmitem, true);
                            if (!currentmanager.Listofparmitems.ContainsKey(tag))
                            {
                                currentmanager.Listofparmitems.Add(tag, parmitem);
                            }
                            else
                            {
                                currentmanager.Listofparmitems.Remove(tag);
                                currentmanager.Listofparmitems.Add(tag, parmitem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// Resolves the placeholder "UnPhDefault" to the unit that unittable holds for the item's
        /// Ph. Any other Un, or a Ph with no entry, is returned unchanged, including "UnPhDefault"
        /// itself.
        /// </summary>
        private string GetRealParmUnit(ParmItem pi, Hashtable unittable)
        {
            string unit = pi.Un;
            if (unit == "UnPhDefault" && unittable.ContainsKey(pi.Ph))
            {
                unit = unittable[pi.Ph].ToString();
            }
            return unit;
        }

        //This function translates the imported value, which could be in SI or AG units into the unit of the file being imported into
        private string ConvertImportValueToMeterUnit(ParmTreeManager importmanager, ParmTreeManager currentmanager, ParmItem importparmitem, ParmItem currentparmitem, out bool converted)
        {
            // The import Val is returned unchanged unless the resolved units differ, the value
            // parses as an invariant float, and the WriteUn gate allows it. Conversion goes from
            // the import unit to metric, then from metric to the current unit. converted tells
            // MergeParItems not to adopt the import unit as well.
            string value = importparmitem.Val;
            converted = false;
            string currentunit = GetRealParmUnit(currentparmitem, currentmanager.unitdefvalues);
            string importunit = GetRealParmUnit(importparmitem, importmanager.unitdefvalues);
            if (currentunit != importunit)
            {
                bool WriteUn = true;
                // The gate is closed only for an import item with WriteUn false and a concrete
                // unit. Items on "UnPhDefault" are always eligible.
                if (!importparmitem.WriteUn && importparmitem.Un != "UnPhDefault")
                {
                    WriteUn = false;
                }
                // Parsing uses the invariant culture and allows thousands separators, so "1,234.5"
                // is read as 1234.5. An empty or non-numeric value is returned as text.
                if (!string.IsNullOrEmpty(importparmitem.Val) && double.TryParse(importparmitem.Val, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _) && WriteUn)
                {
                    value = ConversionFactors.ConvertFromMetricValueToMeter(ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(importparmitem.Val, CultureInfo.InvariantCulture), importunit, Meter.Preferences, true, currentmanager.Version28, importparmitem.Ph), currentunit, Meter.Preferences, true, currentmanager.Version28,importparmitem.Ph).ToString(CultureInfo.InvariantCulture);
                    converted = true;
                }
            }
            return value;
        }

        /// <summary>
        /// Inserts "/aS" before the last path segment of old-layout Modbus items. For example,
        /// "Modbus/areas/a_1/regs" becomes "Modbus/areas/a_1/aS/regs". Paths that already contain
        /// "/aS" are left as they are.
        /// </summary>
        private static void UpdateOldModbus(ParmItem pi, bool helpmodbus)
        {
            if (helpmodbus && pi.ParXPath.ToUpper().Contains("MODBUS") && pi.XPath.Contains("/areas/a_") && pi.XPath.Contains("/areas/a_") && !pi.XPath.Contains("/aS"))
            {
                pi.ParXPath = pi.ParXPath.Insert(pi.ParXPath.LastIndexOf("/"), "/aS");
                pi.XPath = pi.XPath.Insert(pi.XPath.LastIndexOf("/"), "/aS");
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The handler unsubscribes itself first, so it runs once for each subscription. Close is
        /// passed through Dispatcher.Invoke so it runs on the window's thread.
        /// </summary>
        private void Meter_FilesReadComplete(object sender, object data)
        {
            Meter.FilesReadComplete -= Meter_FilesReadComplete;
            RefershPars = true;
            Meter.SetDefaultTagValues(true);
            EnabledMeterConfigButtons();
            Action action = new Action(Close);
            Dispatcher.Invoke(action);
        }
        #endregion

        /// <summary>
        /// importwork carries the handlers of both the import and the save, so both sets are
        /// detached. Removing a handler that is not attached leaves the event unchanged.
        /// </summary>
        private void CleanEventHandlers()
        {
            tabMC.parmEditor.MeterTypesUpdated -= UpdateMeterTypes;
            Meter.FilesReadComplete -= Meter_FilesReadComplete;
            importwork.DoWork -= Do_Import;
            importwork.ProgressChanged -= Bw_ProgressChanged;
            importwork.RunWorkerCompleted -= Bw_RunWorkerCompleted;
            importwork.DoWork -= Do_MeterSave;
            importwork.ProgressChanged -= Bw_ProgressChanged;
            importwork.RunWorkerCompleted -= Bw_MeterSaveCompleted;

            foreach (TabViewParameters tvp in ParameterViewCollection)
            {
                foreach (Tuple<int, string, ParmItem, ParmItem, ParmItem> pathparam in tvp.PathParameters)
                {
                    pathparam.Item3.ValueUpdate -= Pi_ValueUpdate;
                    pathparam.Item4.ValueUpdate -= Pi_ValueUpdate;
                    pathparam.Item5.ValueUpdate -= Pi_ValueUpdate;
                }
                foreach (Tuple<string, ParmItem, ParmItem, ParmItem> gainvalue in tvp.GainValues)
                {
                    gainvalue.Item2.ValueUpdate -= Pi_ValueUpdate;
                    gainvalue.Item3.ValueUpdate -= Pi_ValueUpdate;
                    gainvalue.Item4.ValueUpdate -= Pi_ValueUpdate;
                }
                foreach (SignalParameters sp in tvp.SignalValues)
                {
                    sp.DetectionThresholdPi.ValueUpdate -= Pi_ValueUpdate;
                    sp.DetectionCriteriaPi.ValueUpdate -= Pi_ValueUpdate;
                    sp.DetectionMethodPi.ValueUpdate -= Pi_ValueUpdate;
                    sp.InvertedPi.ValueUpdate -= Pi_ValueUpdate;
                    sp.ZeroCrossPi.ValueUpdate -= Pi_ValueUpdate;
                }
                foreach (KeyValuePair<string, ParmItem> kvp in tvp.ParameterItems)
                {
                    kvp.Value.ValueUpdate -= Pi_ValueUpdate;
                }
                // These inner loops over the whole ParameterViewCollection sit inside the outer
                // loop, so they repeat once per view. Removing an already removed handler again
                // changes nothing.
                foreach (TabViewParameters tvpv in ParameterViewCollection)
                {
                    tvpv.ParameterItems["PressureTempMode"].PropertyChanged -= tabMC.metercorrection.Tempmode_PropertyChanged;
                }
                tabMC.metercorrection.CorrectionGasComp.GasCompositionUpdated -= tabMC.metercorrection.CorrectionGasComp_GasCompositionUpdated;
                foreach (TabViewParameters tvpv in ParameterViewCollection)
                {
                    foreach (Tuple<string, ParmItem, ParmItem> tgs in tvpv.GasComp)
                    {
                        tgs.Item2.ValueUpdate -= tabMC.metercorrection.CorrectionGasComp.GasCompValueUpdated;

                    }
                }
            }
        }
    }
}
