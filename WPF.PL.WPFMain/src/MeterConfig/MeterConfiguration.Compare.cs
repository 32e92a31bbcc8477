/*
 * Compares a meter's parameter trees with an imported parameter set, collecting each mismatch as a
 * VerifyParmItem in diffstuff and the par path of each changed file in filesedit, and runs a FARC
 * check that can fix and upload parameters. Checkrootstuff walks the meter's tree item by item,
 * matches each node by tag name in the import set, recurses through choices, arrays and plain
 * nodes, and compares leaf values, converting Double_64 values to one unit system first.
 * GetVerifyFromParmItems turns a pair of matched items into display values, using GetReportPath
 * for a dotted name built by walking up the tree. CompareDefaultUnitValues compares the default
 * unit of each physical class. CheckFARC_Click disables the configuration buttons, fixes invalid
 * entries, re-attaches client events and starts the upload, and re-enables the buttons only when
 * an exception is caught.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.Utils;
using Midafen.Languages;
using WPF.PL.WPFMain.Styles;

#endregion

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig {
    /// <summary>
    ///     Interaction logic for MeterConfiguration.xaml
    /// </summary>
    public partial class MeterConfiguration : INotifyPropertyChanged {
        /// <summary>
        ///     Compares the default units values for each physical class between
        ///     the files meter and the meterfile
        /// </summary>
        /// <param name="meterpar">The meterpar parameterfile</param>
        /// <param name="importpar">The importpar parameterfile</param>
        /// <param name="diffstuff">The list that holds all of the differences</param>
        /// <param name="rootparent">The root element.</param>
        /// <param name="filesedit"></param>
        private void CompareDefaultUnitValues(ParmTreeManager meterpar, ParmTreeManager importpar,
            List<VerifyParmItem> diffstuff, ParmTreeItem rootparent, List<string> filesedit) {
            // Only the keys of the meter's table are walked, so a physical class that exists only
            // in the import set is never reported; filesedit is not changed here.
            foreach(DictionaryEntry de in meterpar.unitdefvalues) {
                string mval = (string) de.Value;
                string ival = (string) importpar.unitdefvalues[de.Key];

                // The unit keys are compared as plain strings, so only classes whose default unit
                // key differs go on to the label lookups below.
                if(mval == ival) continue;

                // A unit difference is recorded as a ParItem entry with the root's name, like the
                // leaf differences from Checkrootstuff.
                VerifyParmItem vpi = new VerifyParmItem
                                         {
                                             Type = VerifyParmItem.ParType.ParItem,
                                             RootParent = rootparent.Name
                                         };

                //get its full path
                string fullname = tabMC.parmEditor.LoadUnitNameLabel("PhyClasses/PhyClass", (string) de.Key);
                // The key is the physical class name, resolved to its readable label; both unit
                // keys below are resolved the same way, so the report shows labels rather than raw
                // keys.
                vpi.FullName = fullname;

                string value = tabMC.parmEditor.LoadUnitNameLabel("Units/Unit", mval);
                vpi.MeterValue = value;

                string parvalue = tabMC.parmEditor.LoadUnitNameLabel("Units/Unit", ival);
                vpi.ParValue = parvalue;

                diffstuff.Add(vpi);
            }
        }

        /// <summary>
        ///     Checks the roots items between the meterfile and the parmfile
        /// </summary>
        /// <param name="meterpar">The meterpar maps</param>
        /// <param name="importpar">The importpar maps</param>
        /// <param name="currentitem">The current menu loaded</param>
        /// <param name="diffstuff">The list of differences</param>
        /// <param name="RootParent">The root parent.</param>
        /// <param name="filesedit"></param>
        /// <returns></returns>
        private void Checkrootstuff(ParmTreeManager meterpar, ParmTreeManager importpar, ParmTreeItem currentitem,
            List<VerifyParmItem> diffstuff, ParmTreeItem RootParent, List<string> filesedit) {
            // Each child of currentitem is matched in the import set by the tag name built from
            // its ParXPath and ParPath; a lookup that yields null takes the else branch below,
            // where the node counts as absent.
            foreach(ParmTreeItem pti in currentitem.Children) {
                var importpti =
                    (ParmTreeItem)
                    importpar.Listofparmtreeitems[
                        Utils.ConvertParNameToTagName(pti.ParXPath, pti.ParPath)];

                if(importpti != null) {
                    //check to see if its a choice
                    if(pti.Type.ToUpper() == "CHOICE") {
                        // A choice whose selected default is the same on both sides is descended
                        // into, while a changed choice is reported once and its children are not
                        // compared.
                        if(pti.DefaultValue == importpti.DefaultValue) {
                            bool check_out_children = true;

                            //the enumeration could have been turned off and its children will report
                            //erroneously, so we just need to check to see if the checkbox was turned off

                            //dont check if the choice is off
                            if((pti.Usage.ToUpper() == "OFF") || (pti.DefaultValue.ToUpper() == "LS_OFF"))
                                check_out_children = false;

                            // Children of a choice that is switched off (usage OFF or default
                            // LS_OFF) are skipped, so values hidden under a disabled option do not
                            // show up as differences.
                            if(check_out_children) {
                                Checkrootstuff(meterpar, importpar, pti, diffstuff, RootParent, filesedit);
                            }
                        }
                        else {
                            // The changed choice's par path is added to filesedit only once, the
                            // same duplicate guard used at every other add below.
                            diffstuff.Add(GetVerifyFromParmItems(pti, importpti, RootParent));
                            if(!(filesedit.Contains(pti.ParPath))) {
                                filesedit.Add(pti.ParPath);
                            }
                        }
                    }
                    else if(pti.Type.ToUpper() == "ARRAYOFCHOICES" || pti.Type.ToUpper() == "ARRAY") {
                        //check for issues with array of choices first
                        if(pti.Children.Count != importpti.Children.Count) {
                            if(!(filesedit.Contains(pti.ParPath))) {
                                filesedit.Add(pti.ParPath);
                            }
                        }
                        else {
                            Checkrootstuff(meterpar, importpar, pti, diffstuff, RootParent, filesedit);
                        }
                    }
                        //we are not a choice and are not a arrayofchoice or array
                    else {
                        // Plain group nodes are always descended into, whatever their own values.
                        Checkrootstuff(meterpar, importpar, pti, diffstuff, RootParent, filesedit);
                    }
                }
                else {
                    //Disabled or other suspect
                    bool check_out = true;

                    //We had wrote out unsupported usages that could have been removed in older versions, we no longer write these out
                    //so the loader will erroneously mark it as not found because its blank.
                    if( (pti != null) && (pti.Usage != null) && (pti.Usage.ToUpper() == "OFF") ) {
                        check_out = false;
                    }

                    if(check_out) {
                        // Here importpti is null, so the entry's par side is filled with the
                        // DoesNotExist text.
                        diffstuff.Add(GetVerifyFromParmItems(pti, importpti, RootParent));

                        if(!(filesedit.Contains(pti.ParPath))) {
                            filesedit.Add(pti.ParPath);
                        }
                    }
                }

                //check the kids paritems now for differences in their valuess
                foreach(ParmItem pi in pti.ParmItems) {
                    var importpi =
                        (ParmItem)
                        importpar.Listofparmitems[Utils.ConvertParNameToTagName(pi.ParXPath, pi.ParPath)];

                    if(importpi != null) {
                        bool diffIsFound = false;

                        // Numeric comparison is used only for Double_64 values that are not Import
                        // items and are non-empty on both sides; every other case falls to the
                        // string comparison below.
                        if((pi.Type == "Double_64") && (pi.Usage != "Import") && (pi.Val != string.Empty)
                           && (importpi.Val != string.Empty)) {
                            double miVal = 0;
                            double ipiVal = 0;

                            //We cant directly compare the values, we have to convert them to the same units
                            //before we can compare them
                            if(Meter.Units == "US") {
                                double ptiPhaseIVal;
                                double importPIPhaseIVal;

                                //meters file's unit
                                if(pi.Un == "UnPhDefault") {
                                    // UnPhDefault means the value uses the default unit of its
                                    // physical class, taken from that file's own unitdefvalues.
                                    string unitname = meterpar.unitdefvalues[pi.Ph].ToString();
                                    ptiPhaseIVal = ConversionFactors.ConvertFromMeterToUSValue(Convert.ToDouble(pi.Val),
                                        unitname, Meter.Preferences, meterpar.Version28, pi.Ph);
                                }
                                else {
                                    ptiPhaseIVal = ConversionFactors.ConvertFromMeterToUSValue(Convert.ToDouble(pi.Val),
                                        pi.Un, Meter.Preferences, meterpar.Version28, pi.Ph);
                                }

                                //parameters file's unit
                                if(importpi.Un == "UnPhDefault") {
                                    string unitname = importpar.unitdefvalues[importpi.Ph].ToString();
                                    importPIPhaseIVal = ConversionFactors.ConvertFromMeterToUSValue(
                                        Convert.ToDouble(importpi.Val), unitname, Meter.Preferences, importpar.Version28,
                                        importpi.Ph);
                                }
                                else {
                                    importPIPhaseIVal = ConversionFactors.ConvertFromMeterToUSValue(
                                        Convert.ToDouble(importpi.Val), importpi.Un, Meter.Preferences,
                                        importpar.Version28,
                                        importpi.Ph);
                                }

                                // Rounding to four decimals hides conversion noise: 1.00004 and
                                // 1.0 both round to 1.0 and give no difference.
                                miVal = Math.Round(Convert.ToDouble(ptiPhaseIVal), 4);
                                ipiVal = Math.Round(Convert.ToDouble(importPIPhaseIVal), 4);
                            }
                            else {
                                double ptipi;
                                double importpipi;

                                if(pi.Un == "UnPhDefault") {
                                    string unitname = meterpar.unitdefvalues[pi.Ph].ToString();
                                    ptipi = ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(pi.Val),
                                        unitname, Meter.Preferences, true, meterpar.Version28, importpi.Ph);
                                }
                                else {
                                    ptipi = ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(pi.Val),
                                        pi.Un, Meter.Preferences, true, meterpar.Version28, importpi.Ph);
                                }

                                if(importpi.Un == "UnPhDefault") {
                                    string unitname = importpar.unitdefvalues[importpi.Ph].ToString();
                                    importpipi = ConversionFactors.ConvertFromMeterToMetricValue(
                                        Convert.ToDouble(importpi.Val), unitname, Meter.Preferences, true,
                                        importpar.Version28, importpi.Ph);
                                }
                                else {
                                    importpipi = ConversionFactors.ConvertFromMeterToMetricValue(
                                        Convert.ToDouble(importpi.Val), importpi.Un, Meter.Preferences, true,
                                        importpar.Version28,
                                        importpi.Ph);
                                }

                                miVal = Math.Round(Convert.ToDouble(ptipi), 4);
                                ipiVal = Math.Round(Convert.ToDouble(importpipi), 4);
                            }

                            if(miVal != ipiVal) {
                                diffIsFound = true;
                            }
                        }
                        else if(pi.Val != importpi.Val || pi.Usage == "Import") {
                            if(pi.Usage != "Import") {
                                diffIsFound = true;
                            }
                        }

                        // At most one entry per parameter comes from this check; Import items can
                        // only be added by the Dr check below.
                        if(diffIsFound) {
                            diffstuff.Add(GetVerifyFromParmItems(pi, importpi, RootParent));

                            if(!(filesedit.Contains(pi.ParPath))) {
                                filesedit.Add(pi.ParPath);
                            }
                        }

                        // Import items are compared by their Dr value instead of Val.
                        if(pi.Usage == "Import" && pi.Dr != importpi.Dr) {
                            diffstuff.Add(GetVerifyFromParmItems(pi, importpi, RootParent));

                            if(!(filesedit.Contains(pi.ParPath))) {
                                filesedit.Add(pi.ParPath);
                            }
                        }
                    }
                    else {
                        //check to see if its a Livevalue, if so skip
                        if(pi.Usage != "Livevalue") {
                            diffstuff.Add(GetVerifyFromParmItems(pi, importpi, RootParent));
                            if(!(filesedit.Contains(pi.ParPath))) {
                                filesedit.Add(pi.ParPath);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Gets VerifyParmItem from Parm objects
        /// </summary>
        /// <param name="o">can be parmtreeitem or parmitem</param>
        /// <param name="p">can be parmtreeitem, parmitem, or null</param>
        /// <param name="rootnode"></param>
        /// <returns></returns>
        private VerifyParmItem GetVerifyFromParmItems(object o, object p, ParmTreeItem rootnode) {
            // The branch is chosen by exact type, so an object that is neither a ParmTreeItem nor
            // a ParmItem returns an entry with no fields set; for a tree item, p must be a
            // ParmTreeItem and o's XPath must contain a '/', or the Remove calls throw.
            var retval = new VerifyParmItem();

            if(o.GetType() == typeof(ParmTreeItem)) {
                retval.Type = VerifyParmItem.ParType.ParTreeItem;

                if(((ParmTreeItem) o).DefaultValue != null) {
                    retval.MeterDefaultValue = ((ParmTreeItem) o).DefaultValue;
                    string key = ((ParmTreeItem) o).XPath;
                    key = key.Remove(key.IndexOf("/"));
                    // The label key is the first XPath segment, a backslash and the selected
                    // default: an XPath "Sys/Out" with default "LS_ON" gives the key "Sys\LS_ON".
                    var def_val = (string) tabMC.parmEditor.Parms.properties[key + @"\" + ((ParmTreeItem) o).DefaultValue];
                    retval.MeterDefaultValue = def_val;
                }
                else {
                    retval.MeterDefaultValue = mLanguage.GetText("DoesNotExist");
                }

                // Tree items carry their state in the default-value fields, so both plain value
                // fields are left empty.
                retval.MeterValue = string.Empty;
                retval.Name = ((ParmTreeItem) o).Name;

                // A null p means the node was not found in the import set and is shown as
                // DoesNotExist.
                if(p != null) {
                    retval.ParDefaultValue = ((ParmTreeItem) p).DefaultValue;
                    string key2 = ((ParmTreeItem) p).XPath;
                    key2 = key2.Remove(key2.IndexOf("/"));
                    var def_val2 = (string) tabMC.parmEditor.Parms.properties[key2 + @"\" + ((ParmTreeItem) p).DefaultValue];
                    retval.ParDefaultValue = def_val2;
                }
                else {
                    retval.ParDefaultValue = mLanguage.GetText("DoesNotExist");
                }

                retval.ParValue = string.Empty;
                retval.XPath = ((ParmTreeItem) o).XPath;
                retval.ParXPath = ((ParmTreeItem) o).ParXPath;
                retval.FullName = GetReportPath(o);
                retval.RootParent = rootnode.Name;
            }
            else if(o.GetType() == typeof(ParmItem)) {
                // The meter value is chosen in order: Import items show Dr, Double and Bool types
                // show Val, Enum types show the label looked up as for tree items, and anything
                // else shows Dr when Val is empty and Val otherwise.
                retval.Type = VerifyParmItem.ParType.ParItem;
                retval.MeterDefaultValue = string.Empty;
                retval.MeterValue = ((ParmItem) o).Val;

                if(((ParmItem) o).Usage == "Import") {
                    //its a bool
                    retval.MeterValue = ((ParmItem) o).Dr;
                }
                else if(((ParmItem) o).Type.Contains("Double") || ((ParmItem) o).Type.Contains("Bool")) {
                    retval.MeterValue = ((ParmItem) o).Val;
                }
                else if(((ParmItem) o).Type.Contains("Enum")) {
                    string key = ((ParmItem) o).XPath;
                    key = key.Remove(key.IndexOf("/"));
                    var def_val = (string) tabMC.parmEditor.Parms.properties[key + @"\" + ((ParmItem) o).Val];
                    retval.MeterValue = def_val;
                }
                    //its a integer
                else if(((ParmItem) o).Val == string.Empty) {
                    retval.MeterValue = ((ParmItem) o).Dr;
                }
                else {
                    retval.MeterValue = ((ParmItem) o).Val;
                }

                retval.Name = ((ParmItem) o).Name;
                retval.ParDefaultValue = string.Empty;

                // The par side follows the same order, with p cast to ParmItem, so both columns
                // show comparable text.
                if(p != null) {
                    if(((ParmItem) p).Usage == "Import") {
                        retval.ParValue = ((ParmItem) p).Dr;
                    }
                    else if(((ParmItem) p).Type.Contains("Double") || ((ParmItem) p).Type.Contains("Bool")) {
                        retval.ParValue = ((ParmItem) p).Val;
                    }
                    else if(((ParmItem) p).Type.Contains("Enum")) {
                        string key = ((ParmItem) p).XPath;
                        key = key.Remove(key.IndexOf("/"));
                        var def_val = (string) tabMC.parmEditor.Parms.properties[key + @"\" + ((ParmItem) p).Val];
                        retval.ParValue = def_val;
                    }
                    else if(((ParmItem) p).Val == string.Empty) {
                        retval.ParValue = ((ParmItem) p).Dr;
                    }
                    else {
                        retval.ParValue = ((ParmItem) p).Val;
                    }
                }
                else {
                    retval.ParValue = mLanguage.GetText("DoesNotExist");
                }

                retval.XPath = ((ParmItem) o).XPath;
                retval.ParXPath = ((ParmItem) o).ParXPath;
                // Both kinds of entry get their dotted name from GetReportPath, built in the tree
                // that tabMC.parmEditor holds.
                retval.FullName = GetReportPath(o);
                retval.RootParent = rootnode.Name;
            }

            return retval;
        }

        /// <summary>
        ///     Gets the full report path for the couple lines of C1
        /// </summary>
        /// <param name="o">ParmItem or ParmTreeItem for report.</param>
        /// <returns></returns>
        private string GetReportPath(object o) {
            // The name is built upwards: the search tag is cut back at its last '$' after each
            // match, and the walk stops at the first tag that is not found or has no '$'.
            string retval = string.Empty;
            string currentxpath = string.Empty;
            string searchtag = string.Empty;

            //convert the parmitem.xpath to a parmitem.parxpath
            if(o.GetType() == typeof(ParmItem)) {
                retval += ((ParmItem) o).Name;
                string tempxpath = ((ParmItem) o).ParXPath;
                // Dropping the last segment of a parameter's ParXPath gives its parent node's
                // path, so ParXPath must contain a '/'.
                string xpath = tempxpath.Remove(tempxpath.LastIndexOf('/'));
                searchtag = Utils.ConvertParNameToTagName(xpath, ((ParmItem) o).ParPath);
            }
            else if(o.GetType() == typeof(ParmTreeItem)) {
                // A tree item starts from an empty name, so its result ends with a dot, as in
                // "Sys.Out.".
                searchtag = Utils.ConvertParNameToTagName(((ParmTreeItem) o).ParXPath, ((ParmTreeItem) o).ParPath);
            }


            bool carryon = true;

            while(carryon) {
                var currentitem =
                    (ParmTreeItem) tabMC.parmEditor.Parms.Listofparmtreeitems[searchtag];

                if(currentitem != null) {
                    // Example: a parameter "Rate" whose parent tag "A$B" names "Out" and whose tag
                    // "A" names "Sys" gives "Out.Rate" and then "Sys.Out.Rate".
                    retval = currentitem.Name + "." + retval;
                    int namemark = searchtag.LastIndexOf('$');

                    if(namemark != -1) {
                        searchtag = searchtag.Remove(namemark);
                    }
                    else {
                        carryon = false;
                    }
                }
                else {
                    carryon = false;
                }
            }

            return retval;
        }

        private void CheckFARC_Click(object sender, RoutedEventArgs e) {
            try {
                //This will generate the FARC and will default to disabled if there is an error
                string pathToFarc = Utils.GetFarcPath(Meter.Name);
                var fm = new FarcManager();
                fm.Load(pathToFarc);
                // An empty result means the check passed and only the pass message is shown.
                var _invalids = Meter.ParmTreeManager.CheckIfValid(fm, "", "I01", false);

                if(_invalids.Count != 0) {
                    string reportpath = MakeFarcReport(_invalids);
                    // The report is opened with the shell's default program before the user is
                    // asked whether to fix the entries.
                    Process.Start(reportpath);

                    if(CustomControls.MidafenMessageBox.ShowDialog(
                             mLanguage.GetText("FARCSecurtiyCheckFailMessage"),
                             mLanguage.GetText("FARCSecurtiyCheckFailTitle"), MessageBoxButton.YesNo) ==
                       MessageBoxResult.Yes) {
                        // The buttons stay disabled on the success path through this handler; only
                        // the catch below re-enables them.
                        DisableMeterConfigButtons();

                        //Deal with issues
                        IEnumerable<string> filestoupload = fm.FixInvalidAFBs(_invalids, tabMC.parmEditor.Parms);

                        //Now we need to upload the files
                        string uploadparmdir = Utils.GetDevicesMeterConfigurationFolder("") + @"\AFB\uploadparm";
                        // The first free name is used: uploadparm, then m1uploadparm, m2uploadparm
                        // and so on, so an existing folder is never reused.
                        int dirnum = 1;
                        while(Directory.Exists(uploadparmdir)) {
                            uploadparmdir = Utils.GetDevicesMeterConfigurationFolder("") + @"\AFB\m" + dirnum + "uploadparm";
                            dirnum++;
                        }
                        Directory.CreateDirectory(uploadparmdir);

                        string uploadparm2dir = Utils.GetDevicesMeterConfigurationFolder("") + @"\AFB\uploadparm2";
                        int dirnum2 = 1;
                        while(Directory.Exists(uploadparm2dir)) {
                            uploadparm2dir = Utils.GetDevicesMeterConfigurationFolder("") + @"\AFB\m" + dirnum2 + "uploadparm2";
                            dirnum2++;
                        }
                        Directory.CreateDirectory(uploadparm2dir);

                        // FilesEdited is cleared only when there are fixed files, and then holds
                        // exactly those files for the upload.
                        if(filestoupload.Count() > 0)
                            tabMC.parmEditor.FilesEdited.Clear();
                        foreach(string file in filestoupload) {
                            //Note we copy to temp dir, so unless the user specicily hits save we are still ok.
                            //The meter will not be changed, but the files will be.
                            string filename = file.Substring(file.LastIndexOf('\\') + 1);
                            tabMC.parmEditor.FilesEdited.Add(file);
                        }


                        // Removing the handlers before adding them keeps repeated clicks from
                        // attaching each handler more than once.
                        Meter.Client.ParamSuccess -= Client_ParamSuccess;
                        Meter.Client.ParamFail -= Client_ParamFail;
                        Meter.Client.InformationReportReceived -= Client_InformationReportReceived;

                        Meter.Client.ParamSuccess += Client_ParamSuccess;
                        Meter.Client.ParamFail += Client_ParamFail;
                        Meter.Client.InformationReportReceived += Client_InformationReportReceived;

                        // The progress window is owned by this window and has no cancel button
                        // while the settings are sent.
                        refreshpars = new WorkingIndicator {WindowTitle = Meter.Name};
                        refreshpars.ShowCancel(false);
                        refreshpars.Owner = this;
                        refreshpars.SetStatusText("Sending Security Settings");
                        refreshpars.Show();

                        // The upload counters are reset and the client handlers attached before
                        // UploadParms starts sending.
                        CurrentUploadCount = 0;
                        CurrentUploadCountStatus = 0;

                        // A false result from UploadParms is reported through
                        // WritingToMeterFailed.
                        if(!tabMC.parmEditor.UploadParms(Meter, username, password)) {
                            WritingToMeterFailed(mLanguage.GetText("UnableToWriteToSecondParMessageDetail"),
                                mLanguage.GetText("UnableToWriteToSecondParMessage"));
                        }
                    }
                }
                else {
                    CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("FARCSecurtiyCheckPassMessage"), mLanguage.GetText("FARCSecurtiyCheckPassTitle"),
                        MessageBoxButton.OK);
                }
            }
            catch(Exception ex) {
                // Any exception is logged and the buttons are re-enabled, so a failed check or fix
                // does not leave the tab locked.
                Utils.WriteException(ex, "");
                EnabledMeterConfigButtons();
            }
        }

        private void NotifyPropertyChanged(string property) {
            // Raising is skipped when nothing is subscribed, which avoids a null invocation.
            if(PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private void DisableMeterConfigButtons() {


                // Dispatcher.Invoke runs the changes on the window's UI thread and waits for them,
                // so this can be called from any thread; InvalidateRequerySuggested makes WPF
                // query each command's CanExecute again.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    configSaveBtn.IsEnabled = false;
                    refreshParFilesBtn.IsEnabled = false;
                    farcBtn.IsEnabled = false;
                    importParmBtn.IsEnabled = false;
                    exportParmBtn.IsEnabled = false;
                    VerifyBtn.IsEnabled = false;
                    configReportBtn.IsEnabled = false;
                    tabMC.parmEditor.manageafbbutton.IsEnabled = false;

                    CommandManager.InvalidateRequerySuggested();
                }));
            
        }

        private void EnabledMeterConfigButtons() {


            // Re-enables the same eight controls that DisableMeterConfigButtons turns off, through
            // the same synchronous dispatch.
            this.Dispatcher.Invoke(new Action(() =>
            {
                configSaveBtn.IsEnabled = true;
                refreshParFilesBtn.IsEnabled = true;
                farcBtn.IsEnabled = true;
                importParmBtn.IsEnabled = true;
                exportParmBtn.IsEnabled = true;
                VerifyBtn.IsEnabled = true;
                configReportBtn.IsEnabled = true;
                tabMC.parmEditor.manageafbbutton.IsEnabled = true;
                CommandManager.InvalidateRequerySuggested();
            }));
           
        }
    }
}
