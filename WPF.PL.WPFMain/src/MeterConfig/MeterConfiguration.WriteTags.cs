/*
 * Handles closing of the meter configuration window and writes edited parameters to the meter as
 * tags. Closing either reopens a fresh window, carries an import session into a new window,
 * deletes the import working folders after a save, or just drops tag references. The write path
 * runs WriteTagsToMeter, then WriteTags, which runs UpdateChangedParmItems, ConsolodateTagNames
 * and GetTagsToWrite in that order. It then sends the tags with Meter.WriteTagValue, and
 * PrepareErrorString and CheckBadWrites build the BadTagWrites text from the result. Import and
 * verify code compares the rootimport parameter tree with the AFB tree and queues differing values
 * in TempImportTagNames. All of these methods share tabMC.parmEditor (Items, FilesEdited,
 * Parms.Listofparmitems), Tags, the Imported flags and the importwork progress reporter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using ISSLib.Enums;
using ISSLib.Tag;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Styles;
using System.Linq;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for MeterConfiguration.xaml
    /// </summary>
    public partial class MeterConfiguration : SonicWindow, INotifyPropertyChanged
    {
        #region EVENT HANDLING

        /// <summary>
        /// Client events are detached only when the meter status is not Offline. Every non-null tag
        /// then has its font colour reset, and one of four closing branches runs, checked in order:
        /// RefershPars, then Imported with FromImport, then Saving with FromSave, then the default.
        /// Any exception is logged and not rethrown, so a failing step never blocks the window from
        /// closing.
        /// </summary>
        private void SonicWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                CleanEventHandlers();

                if (Meter.Status != PrireRia.Meters.Meter.MeterStatus.Offline)
                {
                    Meter.Client.MeterDisconnect -= Client_MeterDisconnect;
                    Meter.Client.ParamSuccess -= Client_ParamSuccess;
                    Meter.Client.ParamFail -= Client_ParamFail;
                    Meter.Client.InformationReportReceived -= Client_InformationReportReceived;
                    // The tab control registered its own handler on the same
                    // InformationReportReceived event, so it is removed here as well.
                    Meter.Client.InformationReportReceived -= tabMC.Client_InformationReportReceived;
                }

                // Tags may already be null when this runs. Resetting each tag to the default brush
                // clears the colour that marks changed values before the tags are handed on or
                // dropped.
                if (Tags != null)
                {
                    foreach (WPFIssTag tmp in Tags)
                    {
                        if (tmp != null)
                        {
                            tmp.FontColor = Utils.defaultBrush;
                        }
                    }
                }
                

                // The flag is cleared first. The new window is built with null tags and a null
                // parm tree, at the same position, with the same selected tab and with its editor
                // rows cleared.
                if (RefershPars)
                {
                    RefershPars = false;
                    var ss = new MeterConfiguration(Meter, username, password, null, null, Visibility.Visible)
                    {
                        Top = Top,
                        Left = Left,
                        tabMC = {Imported = false}
                    };
                    ss.tabMC.parmEditor.ClearRows(ss.tabMC.parmEditor.parmEditGrid);
                    ss.tabMC.MeterConfig.SelectedIndex = tabMC.MeterConfig.SelectedIndex;
                    ss.Imported = false;
                    ss.Show();
                    // This window drops its tag references once the new window has been shown.
                    Tags = null;
                    tabMC.Tags = null;
                }
                else if (Imported && FromImport)
                {
                    // The edited-file list and the AFBs-to-remove list are read before the new
                    // window is built. The new window gets the current tags, the current parm tree
                    // and the Offline value, and its editor is then reinitialized on the
                    // rootimport folder.
                    Imported = false;
                    var fileedited = tabMC.parmEditor.FilesEdited; var rtr = tabMC.parmEditor.AFBsToRemove;
                    var count = tabMC.parmEditor.Parms.Root.Children.Count;
                    var ss = new MeterConfiguration(Meter, username, password, tabMC.Tags, tabMC.parmEditor.Parms, Offline)
                    {
                        Top = Top,
                        Left = Left,
                        tabMC = {Imported = true}
                    }; ss.tabMC.parmEditor.InitParmEditor(Meter,  Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport", true, tabMC.parmEditor.Parms, false);
                    // The rows are cleared, and the tab, the imported flags, the file name, the
                    // edit lists and FromVerify are copied over, so the import session continues
                    // in the new window.
                    ss.tabMC.parmEditor.ClearRows(ss.tabMC.parmEditor.parmEditGrid);
                    ss.tabMC.MeterConfig.SelectedIndex = tabMC.MeterConfig.SelectedIndex;
                    
                    ss.Imported = true;
                    ss.tabMC.Imported = true;
                    ss.importedfilename = importedfilename;
                    ss.tabMC.parmEditor.FilesEdited = fileedited;
                    ss.tabMC.parmEditor.AFBsToRemove = rtr;
                    ss.FromVerify = FromVerify;
                    ss.Show();
                    Tags = null;
                    tabMC.Tags = null;

                }
                else if (Saving && FromSave)
                {
                    // After a save, both import working folders are removed. Attributes are first
                    // set to normal on each folder because Directory.Delete with recursive true
                    // throws on read-only files.
                    if (Directory.Exists(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\import"))
                    {
                        var dir = Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\import";
                        var directoryInfo = new DirectoryInfo(dir);
                        Utils.SetAttributesNormal(directoryInfo);
                        Directory.Delete(dir, true);
                    }
                    if (Directory.Exists(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport"))
                    {
                        var dir = Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport";
                        var directoryInfo = new DirectoryInfo(dir);
                        Utils.SetAttributesNormal(directoryInfo);
                        Directory.Delete(dir,true);
                    }
                    
                }
                else
                {
                    // A plain close only releases the tag references held by this window and its
                    // tab.
                    Tags = null;
                    tabMC.Tags = null;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }

        #endregion

        #region CUSTOM CODE

        /// <summary>
        /// The rootimport folder is copied over AFB. Each editor item's ParPath and DefPath are
        /// then rebased from rootimport to AFB with "Global" replaced by the meter name, and the
        /// item is added to the caller's list. For example, ".../rootimport/Global/a.par" becomes
        /// ".../AFB/&lt;meter name&gt;/a.par". String.Replace changes every occurrence in the path,
        /// not just the folder segment. The editor is then reinitialized on AFB and the items and
        /// edited files are put back. The method returns cancel unchanged.
        /// </summary>
        private bool UpdateImportSaveFiles(List<ParmItem> temppilist, bool cancel)
        {
            Utils.CopyAll(new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport"),
                new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB"));
            // FilesEdited is copied here so the entries can be merged back after the editor is
            // reinitialized on the AFB tree.
            var fileedited = new List<string>();

            foreach (var pitem in tabMC.parmEditor.Items)
            {
                var ppath = pitem.ParPath.Replace("rootimport", "AFB");
                ppath = ppath.Replace("Global", tabMC.Meter.Name);
                pitem.ParPath = ppath;
                var dpath = pitem.DefPath.Replace("rootimport", "AFB");
                dpath = dpath.Replace("Global", tabMC.Meter.Name);
                pitem.DefPath = dpath;
                temppilist.Add(pitem);
            }
            foreach (var s in tabMC.parmEditor.FilesEdited)
            {
                fileedited.Add(s);
            }
            // A fresh parm tree is loaded from the AFB folder, which now holds the copied import
            // files, and the editor is reinitialized on it before the rebased items are re-added.
            var tempParmTree = new ParmTreeManager(tabMC.Meter, Utils.GetDevicesMeterConfigurationFolder(tabMC.Meter.Name) + "\\AFB", null, null, username);
            tabMC.parmEditor.InitParmEditor(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB", false, tempParmTree, true);
            foreach (var pitem in temppilist)
            {
                tabMC.parmEditor.Items.Add(pitem);
            }
            // A saved path is rewritten from rootimport/Global to AFB and the meter name, then
            // added, only when the unrewritten path is not already in the list.
            foreach (var s in fileedited)
            {
                var filepath = s;
                if (!tabMC.parmEditor.FilesEdited.Contains(filepath))
                {
                    filepath = filepath.Replace("rootimport", "AFB");
                    filepath = filepath.Replace("Global", tabMC.Meter.Name);
                    tabMC.parmEditor.FilesEdited.Add(filepath);
                }
            }
            fileedited.Clear();
            return cancel;
        }

        /// <summary>
        /// The tag list is pushed into the parm items first. Parameter files are written only when
        /// there are tag names to save, DoUpload is set, or editor items are pending. The target
        /// folder is rootimport while Imported is set and AFB otherwise. Progress is reported at
        /// 55, and WriteParameters spans 55 to 90.
        /// </summary>
        private void UpdateParmItemsWithUpdates(IEnumerable<string> filesmodified)
        {
            var alltagnamestosave = GetAllTagNamesToSave();
            tabMC.parmEditor.Parms.UpdateParmItemWithTagList(alltagnamestosave, Tags);
            if (alltagnamestosave.Count > 0 || tabMC.parmEditor.DoUpload || tabMC.parmEditor.Items.Count >0)
            {
                var dircommon = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB");
                if (Imported)
                {
                    dircommon = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport");
                }
                importwork.ReportProgress(55, mLanguage.GetText("WritingFiles"));
                tabMC.parmEditor.Parms.WriteParameters(tabMC.parmEditor.Items, dircommon, importwork, 55, 90);
                
                // ValueChanged is cleared on every parm item after the files are written, so
                // UpdateChangedParmItems does not queue the same items again on the next write.
                foreach (DictionaryEntry listofparmitem in tabMC.parmEditor.Parms.Listofparmitems)
                {
                    //Reset the ValueChanged to false.
                    var pi = (ParmItem)listofparmitem.Value;
                    if (pi.ValueChanged)
                    {
                        pi.ValueChanged = false;                        
                    }
                }
                // The pending editor items are now on disk, so they are cleared. The modified
                // files are merged into FilesEdited without duplicates.
                tabMC.parmEditor.Items.Clear();
                foreach (var fl in filesmodified)
                {
                    if (!tabMC.parmEditor.FilesEdited.Contains(fl))
                    {
                        tabMC.parmEditor.FilesEdited.Add(fl);
                    }
                }
            }
        }

        /// <summary>
        /// Each tag gets its enum translator and is matched to the parm item keyed by its name
        /// after RemoveEndTag. Tags whose lookup gives null are skipped. A $Val tag whose value
        /// differs from the item's Val is set to the imported value, and a $Un tag whose value
        /// differs from the item's unit is set likewise. Only values judged to be real changes are
        /// queued in TempImportTagNames.
        /// </summary>
        private void UpdateTagValuesWithImportParm(WPFIssTagList taglist)
        {
            try
            {
                var updated = true;
                foreach (WPFIssTag tmp in taglist)
                {
                    tmp.EnumXLator = taglist.mDODLXLatorMgr.GetEnumXLatorForTag(tmp.Name);
                    var pi = (ParmItem)tabMC.parmEditor.Parms.Listofparmitems[Utils.RemoveEndTag(tmp.Name)];
                    if (pi != null)
                    {
                        // Items whose XPath contains both "DensVisc" and "Components" are left
                        // untouched.
                        if (pi.XPath.Contains("DensVisc") && pi.XPath.Contains("Components"))
                        {
                            //  no dens, no visc no comps
                        }
                        else
                        {
                            // The tag base name comes from the item's ParXPath and ParPath. The
                            // value tag and the unit tag are that base name plus "$Val" and "$Un".
                            var tempxpath =
                                Utils.ConvertParNameToTagName(pi.ParXPath, pi.ParPath);
                            var valtagname = tempxpath + "$Val";
                            var unitname = tempxpath + "$Un";

                            if (valtagname == tmp.Name)
                            {
                                // The comparison is on uppercased strings, so "on" against "ON" is
                                // treated as equal and nothing happens.
                                if (tmp.Value != null && tmp.Value.ToString().ToUpper() != pi.Val.ToUpper())
                                {
                                    var valueattempt = pi.Val;

                                    // For enum tags, the raw value is assigned and the displayed
                                    // string is compared before and after. If the translator maps
                                    // the new value to the same text, it does not count as an
                                    // update. Otherwise the tag is coloured as changed.
                                    if (tmp.EnumXLator != null)
                                    {
                                        var cmp = tmp.Value.ToString();
                                        tmp.Value = valueattempt;
                                        if (tmp.Value.ToString() == cmp)
                                        {
                                            updated = false;
                                        }
                                        else
                                        {
                                            tmp.FontColor = Utils.changedBrush;
                                        }
                                    }
                                    else
                                    {
                                        //Convert to from meter to us or meter to metric
                                        if (tmp.DataType == EDataType.APP_FLOAT ||
                                            tmp.DataType == EDataType.APP_TAG_DOUBLE)
                                        {
                                            // An empty imported value skips the comparison, so it
                                            // still counts as an update.
                                            if (!string.IsNullOrEmpty(valueattempt))
                                            {
                                                double convertedvalue;
                                                // The meter value is converted to US or metric units
                                                // to match the tag's TrueValue. Both are rounded to
                                                // 5 decimals, so 2.0000001 against 2.0000004 rounds
                                                // to 2.00000 on each side and is not an update.
                                                if (Meter.Units == "US" )
                                                {
                                                    convertedvalue =
                                                        ConversionFactors.ConvertFromMeterToUSValue(
                                                            Convert.ToDouble(valueattempt),
                                                            tmp.MetricUnit, Meter.Preferences, Meter.Version28, pi.Ph);
                                                }
                                                else
                                                {
                                                    convertedvalue =
                                                        ConversionFactors.ConvertFromMeterToMetricValue(
                                                            Convert.ToDouble(valueattempt),
                                                            tmp.MetricUnit, Meter.Preferences,
                                                            true, Meter.Version28, pi.Ph);
                                                }
                                                if (Math.Round(Convert.ToDouble(tmp.TrueValue), 5) ==
                                                    Math.Round(convertedvalue, 5))
                                                {
                                                    updated = false;
                                                }
                                                else
                                                {
                                                    tmp.FontColor = Utils.changedBrush;
                                                }
                                            }
                                        }
                                        else if (tmp.DataType == EDataType.APP_BOOLEAN)
                                        {
                                            // Booleans are compared after conversion, so a textual
                                            // difference with the same truth value is not queued.
                                            if (Convert.ToBoolean(tmp.Value) ==
                                                Convert.ToBoolean(valueattempt))
                                            {
                                                updated = false;
                                            }
                                        }
                                        // For non-enum tags, the imported value is assigned
                                        // whether or not it counted as an update.
                                        tmp.Value = valueattempt;
                                    }
                                    if (updated)
                                    {
                                        var temptagvalue = new TagNameValue() { TagValue = valueattempt, TagName = valtagname };
                                        TempImportTagNames.Add(temptagvalue);
                                    }
                                    // The flag is shared by the whole loop, so it is set back to
                                    // true before the next tag is checked.
                                    updated = true;
                                }
                            }
                            // The unit check is case-sensitive, unlike the value check. A
                            // differing unit is always assigned and queued.
                            if (unitname == tmp.Name && tmp.Value != null && tmp.Value.ToString() != pi.Un)
                            {
                                tmp.Value = pi.Un;
                                var temptagvalue = new TagNameValue() { TagValue = pi.Un, TagName = unitname };
                                TempImportTagNames.Add(temptagvalue);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop. Pairs already added to TempImportTagNames stay
                // queued.
                Utils.WriteException(ex);
            }
        }

        
        /// <summary>
        /// The tree is walked depth first. For each parm item, a line "path.Name , ParXPath ,
        /// SecurityType , " is added to parmitemslistprivlages, followed by the user names joined
        /// with no separator. For example, path "Root" and item "Flow" with users A and B give
        /// "Root.Flow , x , t , AB". Children recurse with the path extended by the child's name.
        /// </summary>
        void CallParmItems(ParmTreeItem pti, string currentpath)
        {
            var childpath = currentpath;
            foreach (ParmItem pitem in pti.ParmItems)
            {
                var final = string.Empty;
                final =  currentpath + "." + pitem.Name + " , " + pitem.ParXPath + " , " + pitem.SecurityType + " , ";
                foreach (ParmSuperUser pitemuser in pitem.Users)
                {
                    final += pitemuser.User;
                }
                parmitemslistprivlages.Add(final);

            }
            foreach (ParmTreeItem child in pti.Children)
            {
                var childpathforpitems = string.Empty;
                childpathforpitems = currentpath + "." + child.Name + " , " + child.ParXPath + " , " + child.SecurityType + " , ";
                foreach (ParmSuperUser pitemuser in child.Users)
                {
                    childpathforpitems = childpathforpitems + " , " + pitemuser.User;
                }
                childpath = currentpath + "." + child.Name;

                CallParmItems(child, childpath);
            }
        }

        /// <summary>
        /// Two parm trees are loaded, one from rootimport and one from AFB, and compared. The
        /// string returned by MakeVerifyReport is passed to Process.Start, which opens it through
        /// the shell. Failures are logged.
        /// </summary>
        private void VerifyParFiles()
        {
            try
            {
                var rootimport = new ParmTreeManager(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport", null, null, username);
                var rootmeterconfig = new ParmTreeManager(Meter, Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB", null, null, username);
                var filesedit = new List<string>();
                var pitems = VerifyParmTrees(rootimport, rootmeterconfig, filesedit);
                System.Diagnostics.Process.Start(MakeVerifyReport(pitems));
                
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
        }
        
        /// <summary>
        /// Only top-level children of the meter tree are examined. Those whose ParXPath contains
        /// Users, AuditTrail, EventService, IProt, PEG or System are skipped. "Unit Service"
        /// children always go to CompareDefaultUnitValues. Any other child is compared only when
        /// the import tree has a top-level child with the same name. For example, a meter child
        /// "Flow" with no "Flow" in the import tree adds nothing. After an exception, the items
        /// collected so far are returned.
        /// </summary>
        public List<VerifyParmItem> VerifyParmTrees(ParmTreeManager importpar, ParmTreeManager meterpar, List<string> filesedit)
        {
            List<VerifyParmItem> lpitem = new List<VerifyParmItem>();
            try
            {

                foreach (ParmTreeItem child in meterpar.Root.Children)
                {
                    if (!child.ParXPath.Contains("Users") && !child.ParXPath.Contains("AuditTrail") && !child.ParXPath.Contains("EventService") && !child.ParXPath.Contains("IProt") && !child.ParXPath.Contains("PEG") && !child.ParXPath.Contains("System"))
                    {
                        if (!child.Name.Contains("Unit Service"))
                        {
                            var tovisit = false;
                            // The scan looks for an exact name match and stops at the first one.
                            foreach (ParmTreeItem cimportchild in importpar.Root.Children)
                            {
                                if (child.Name == cimportchild.Name)
                                {
                                    tovisit = true;
                                    break;
                                }
                            }
                            if (tovisit)
                            {
                                Checkrootstuff(meterpar, importpar, child, lpitem, child, filesedit);
                            }
                        }
                        else
                        {
                            CompareDefaultUnitValues(meterpar, importpar, lpitem, child, filesedit);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            return lpitem;
        }

        /// <summary>
        /// The buttons are disabled for the whole operation and re-enabled in finally, even after
        /// an exception. An existing import is verified directly. Otherwise the user is asked to
        /// import a file into rootimport first.
        /// </summary>
        private void VerifytBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DisableMeterConfigButtons();
                if (Imported)
                {
                    VerifyParFiles();
                }
                else
                {
                    if (MidafenMessageBox.ShowDialog("Import a File that you wish to compare to the meters files", "Import File to Compare", MessageBoxButton.OK) == MessageBoxResult.OK)
                    {
                        var status = string.Empty;
                        var ResultFile = tabMC.parmEditor.Parms.ImportParams("rootimport", ref status);
                        // The status text is stored as the imported file name whatever the import
                        // result was.
                        importedfilename = status;
                        // Failed and Canceled stop here. Any other response goes on to the verify.
                        switch (ResultFile)
                        {
                            case (ImportResponse.Failed):
                            case (ImportResponse.Canceled):
                                break;
                            default:
                                VerifyParFiles();
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            finally
            {
                EnabledMeterConfigButtons();
            }
        }

        /// <summary>
        /// The method returns false only when an entry with both the same name and the same value
        /// exists. The same name with a different value counts as new, so ("X$Val","1") and
        /// ("X$Val","2") are both kept.
        /// </summary>
        private bool IsNewTagNameValue(List<TagNameValue> alltagnamestosave, string tagname, string value)
        {
            var uniquetag = true;
            foreach (var tnv in alltagnamestosave)
            {
                if (tnv.TagName == tagname && tnv.TagValue == value)
                {
                    uniquetag = false;
                    break;
                }
            }
            return uniquetag;
        }

        private void AddToAllTagNameList(List<TagNameValue> alltagnamestosave, string name, string value)
        {
            if (IsNewTagNameValue(alltagnamestosave, name, value))
            {
                alltagnamestosave.Add(new TagNameValue(name, value));
            }
        }

        /// <summary>
        /// The list is built in a fixed order. Queued import pairs come first, only while Imported
        /// is set. Next come the tab's pending tags, added without duplicate checks. Last come
        /// pairs derived from each editor item, added through the duplicate check. Each editor item
        /// has its colour reset and is registered with the parm tree.
        /// </summary>
        private List<TagNameValue> ConsolodateTagNames()
        {
            var alltagnamestosave = new List<TagNameValue>();
            try
            {
                if (Imported)
                {
                    alltagnamestosave.AddRange(TempImportTagNames);
                }
                alltagnamestosave.AddRange(tabMC.tagNamesToSave);
                foreach (ParmItem pitem in tabMC.parmEditor.Items)
                {
                    var itemtagsarray = Utils.ConvertParNameToTagName(pitem.ParXPath, pitem.ParPath);

                    // For Import usage or REF parameters, an At without "VAR" writes the result
                    // path built from Dr and the I0 index of ParPath to the $Dr tag. An At
                    // containing "VAR" writes the value to the $Val tag instead.
                    if ((pitem.Usage == "Import") || (pitem.Usage=="Param" && pitem.At=="REF"))
                    {
                        var xpath = string.Empty;
                        var i0path = PathParsing.GetI0FromPath(pitem.ParPath);
                        xpath = PathParsing.ConvertXPathToResultPath(pitem.Dr, i0path);
                        if (!pitem.At.Contains("VAR"))
                        {
                            AddToAllTagNameList(alltagnamestosave, itemtagsarray + "$Dr", xpath);
                        }
                        else
                        {
                            AddToAllTagNameList(alltagnamestosave, itemtagsarray + "$Val", pitem.Val);
                        }
                    }
                    else
                    {
                        
                        AddToAllTagNameList(alltagnamestosave, itemtagsarray + "$Val", pitem.Val);

                        // An empty unit produces no $Un tag.
                        if (pitem.Un != string.Empty)
                        {
                            //Value has to have a unit, and can't be a pseudo one
                            if (pitem.WriteUn && pitem.Un != "UnNone" && pitem.Un != "UnPercent")
                            {
                                AddToAllTagNameList(alltagnamestosave, itemtagsarray + "$Un", pitem.Un);
                            }
                        }
                        // $St and $At tags are produced only when the item's WriteSt and WriteAt
                        // flags are set.
                        if (pitem.WriteSt)
                        {
                            AddToAllTagNameList(alltagnamestosave, itemtagsarray + "$St", pitem.St);
                        }
                        if (pitem.WriteAt)
                        {
                            AddToAllTagNameList(alltagnamestosave, itemtagsarray + "$At", pitem.At);
                        }
                    }
                    pitem.FontColor = Utils.defaultBrush;
                    tabMC.parmEditor.Parms.AddToParmItems(pitem);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            return alltagnamestosave;
        }

        /// <summary>
        /// Each name and value pair becomes a scale tag addressed by its own name on this meter.
        /// Only a $Val tag whose base name is in Listofparmitems takes its data type from the parm
        /// item's Type. Every other tag is sent as a string. A failure part way returns the tags
        /// built so far.
        /// </summary>
        private List<IssTag> GetTagsToWrite(List<TagNameValue> alltagnamestosave)
        {
            var tagstoWrite = new List<IssTag>();
            try
            {
                foreach (TagNameValue tnv in alltagnamestosave)
                {
                    // DoUpload is cleared inside the loop, so it changes only when at least one
                    // tag is present.
                    tabMC.parmEditor.DoUpload = false;
                    var mtag = new IssTag(tnv.TagName)
                    {
                        Definition =
                        {
                            TagAddress = tnv.TagName,
                            TagType = ETagType.SCALE_TAG,
                            DeviceName = Meter.Name
                        }
                    };
                    var Index = Utils.RemoveEndTag(tnv.TagName);
                    if (tabMC.parmEditor.Parms.Listofparmitems.ContainsKey(Index))
                    {
                        var tpi = (ParmItem)tabMC.parmEditor.Parms.Listofparmitems[Index];

                        if (tnv.TagName.EndsWith("$Val"))
                        {
                            mtag.Definition.DataType = WPFIssTag.ParmNameToEDataType(tpi.Type);
                        }
                        else
                        {
                            mtag.Definition.DataType = EDataType.APP_STRING;
                        }
                    }
                    else
                    {
                        mtag.Definition.DataType = EDataType.APP_STRING;
                    }
                    mtag.TagValue = tnv.TagValue;
                    tagstoWrite.Add(mtag);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            return tagstoWrite;
        }

        /// <summary>
        /// UpdateChangedParmItems must run before ConsolodateTagNames so that flagged items are
        /// already in the editor list when the tags are built. The tags and values are copied into
        /// parallel arrays, and each pair is logged to the activity log before anything is sent.
        /// </summary>
        private void WriteTags()
        {
            
            Utils.WriteDebug("[" + Meter.Name + "] Entered WriteTags");
            BadTagWrites = string.Empty;
            UpdateChangedParmItems();
            var alltagnamestosave = ConsolodateTagNames();
            var tagstoWrite = GetTagsToWrite(alltagnamestosave);
            
            if (tagstoWrite.Count > 0)
            {
                var ITRArray = new IssTag[tagstoWrite.Count];
                var VTW = new object[tagstoWrite.Count];
                for (var i = 0; i < tagstoWrite.Count; i++)
                {
                    ITRArray[i] = tagstoWrite[i];
                    VTW[i] = tagstoWrite[i].TagValue;
                    WriteTagToActivityLog(ITRArray, VTW, i);
                }
                // When the version check against 2.8 passes, the session is logged out and back in
                // with the stored credentials before the write.
                if (Utils.CompareVersions(Meter, new Version("2.8"), true))
                {
                    Utils.WriteDebug("[" + Meter.Name + "] Logging out of meter");
                    Meter.Client.LogoutFromDevice(Meter.Name);
                    Utils.WriteDebug("[" + Meter.Name + "] Logging In");
                    Meter.Client.LoginToDevice(Meter.Name,username,password);
                }
                Utils.WriteDebug("["+Meter.Name+"] Writing Tags");
                // A quality array comes back for the written tags. A null result is treated as
                // every write failing.
                var test = Meter.WriteTagValue(ITRArray, VTW,30000);
                if (test != null)
                {
                    PrepareErrorString(ITRArray, VTW, test);
                }
                else
                {
                    // BadTagWrites was emptied at the start, so the all-bad message is built
                    // around an empty list.
                    CheckBadWrites(true, true);
                    Utils.WriteDebug("Writing to tags returned null");
                }
            }
            Utils.WriteDebug("[" + Meter.Name + "] Exited WriteTags");
        }

        /// <summary>
        /// Each quality other than GOOD or CHANGED appends "name value" plus a line break to
        /// BadTagWrites. A successful write sets the matching WPF tag's value and resets its
        /// colour. For example, GOOD, BAD, GOOD leaves badwrite true and allbad false, which
        /// selects the partial-failure message. An empty quality array leaves badwrite false, so no
        /// message is built.
        /// </summary>
        private void PrepareErrorString(IssTag[] tagstowrite, object[] valuestowrite, EQuality[] test)
        {
            var badwrite = false;
            var allbad = true;
            for (int i = 0; i < test.Length; i++)
            {
                if ((test.Length > i) && (test[i] != EQuality.QUALITY_GOOD && test[i] != EQuality.QUALITY_CHANGED))
                {
                    badwrite = true;
                    
                    

                    var toappend = string.Empty;
                    if (tagstowrite.Length > i && valuestowrite.Length > i)
                    {
                        toappend = tagstowrite[i].Name + " " + valuestowrite[i] + "\r\n";
                    }
                    BadTagWrites += toappend;
                }
                else
                {
                    // Change the text back to default because the tag has successfully been written to the meter.
                    if (tagstowrite.Length > i)
                    {
                        // Written tags that Tags does not contain give -1 and are skipped.
                        var index = Tags.FindIndexByName(tagstowrite[i].Name);
                        if (index != -1)
                        {
                            var wpftag = Tags[index];
                            wpftag.Value = valuestowrite[i];
                            wpftag.FontColor = Utils.defaultBrush;
                        }
                    }
                    allbad = false;
                }
            }
            CheckBadWrites(badwrite, allbad);
            WriteDebugTagValues(tagstowrite, valuestowrite, test);
        }

        /// <summary>
        /// The localized ChangingTags text gets the tag name, the old value and the new value. The
        /// old value is "N/A" when Tags is null or its lookup gives null. The entry is written
        /// against the meter's MCE and name.
        /// </summary>
        private void WriteTagToActivityLog(IssTag[] tagstowrite, object[] valuestowrite, int i)
        {

            {
                var TagName = tagstowrite[i].Name;
                var DBTrans = string.Format(mLanguage.GetText("ChangingTags"), TagName, "N/A", valuestowrite[i]);
                if (Tags != null && Tags[TagName] != null)
                {
                    DBTrans = string.Format(mLanguage.GetText("ChangingTags"), TagName, Tags[TagName].Value, valuestowrite[i]);
                }
                DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, DBTrans, Meter.Name);
            }    
        }

        /// <summary>
        /// The accumulated list is wrapped in BadParmWriteMessage when no tag succeeded and in
        /// UnSuccessfulParmWriteMessage when some did. Without a failure, BadTagWrites is left as
        /// it is.
        /// </summary>
        private void CheckBadWrites(bool badwrite, bool allbad)
        {
            if (badwrite)
            {
                if (allbad)
                {
                    BadTagWrites = mLanguage.GetText("BadParmWriteMessage", BadTagWrites);
                }
                else
                {
                    BadTagWrites = mLanguage.GetText("UnSuccessfulParmWriteMessage", BadTagWrites);
                }
            }
        }

        /// <summary>
        /// One debug line is written per tag, with its name, its value (or "null") and its quality.
        /// The length checks let the value and quality arrays be shorter than the tag array.
        /// </summary>
        private void WriteDebugTagValues(IssTag[] tagswritten, object[] values, EQuality[] equality)
        {
            for (int i = 0; i < tagswritten.Length; i++)
            {
                var DebugString = string.Empty;
                if (tagswritten.Length > i)
                {
                    DebugString = DebugString + "  Tag: " + tagswritten[i].Name;
                }
                if (values.Length > i)
                {
                    if (values[i] == null)
                    {
                        DebugString = DebugString + " Value: null";
                    }
                    else
                    {
                        DebugString = DebugString + " Value: " + values[i];
                    }
                }
                if (equality.Length > i)
                {
                    DebugString = DebugString + " Status: " + equality[i];
                }
                Utils.WriteDebug("Writing Tag Status: " + DebugString);
            }
        }

        /// <summary>
        /// Every parm item flagged ValueChanged and not yet in the editor list is added to it,
        /// after its changed flags are cleared. Shared parameters returned for that item are added
        /// too, without duplicates. Afterwards ParmItemChanged is cleared on every tree item.
        /// </summary>
        private void UpdateChangedParmItems()
        {
            
            foreach (DictionaryEntry de in tabMC.parmEditor.Parms.Listofparmitems)
            {

                var parmItem = de.Value as ParmItem;
                if (parmItem != null && parmItem.ValueChanged && !tabMC.parmEditor.Items.Contains(parmItem))
                {
                    parmItem.ValueChanged = false;
                    parmItem.Changed = false;
                    tabMC.parmEditor.Parms.UpdateParmItemChanged(parmItem, false);
                    tabMC.parmEditor.Items.Add(parmItem);
                    foreach (ParmItem pitem in tabMC.parmEditor.Parms.UpdateSharedParameters(parmItem, false, -1))
                    {
                        if (!tabMC.parmEditor.Items.Contains(pitem))
                        {
                            tabMC.parmEditor.Items.Add(pitem);
                        }
                    }
                }
            }
            foreach (DictionaryEntry de in tabMC.parmEditor.Parms.Listofparmtreeitems)
            {
                var TreeItem = de.Value as ParmTreeItem;
                if (TreeItem != null)
                {
                    TreeItem.ParmItemChanged = false;
                }
            }
        }

        /// <summary>
        /// ClearAllTagsToSave sits in the same try as WriteTags, so a thrown write leaves the
        /// pending tags in place. The exception is logged and the exit message is still written.
        /// </summary>
        private void WriteTagsToMeter()
        {

            try
            {
                
                Utils.WriteDebug("[" + Meter.Name + "] Entered WriteTagsToMeter");
                WriteTags();         
                Utils.WriteDebug("Writing Files: " + Meter.Name + " Tags Only");
                var dircommon = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB");
                importwork.ReportProgress(30, mLanguage.GetText("WritingFiles"));
                ClearAllTagsToSave();
                Utils.WriteDebug("Writing Files: " + Meter.Name + " Tags Only - Finished");
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            Utils.WriteDebug("[" + Meter.Name + "] Exited WriteTagsToMeter");
        }

        /// <summary>
        /// Unit types are written in the order given by GetOrderOfUnitNodes, to rootimport while
        /// Imported is set and to AFB otherwise. Progress is reported at 20, and the meter's tags
        /// are saved to MeterConfig.xml in the device folder.
        /// </summary>
        private void WriteUpdatesToTags()
        {
            Utils.WriteDebug("Saving Meter: " + Meter.Name + " Upload");
            DirectoryInfo dircommon;
            if (Imported)
            {
                dircommon = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\rootimport");
            }
            else
            {
                dircommon = new DirectoryInfo(Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\AFB");
            }
            var orderunitnodes = tabMC.parmEditor.Parms.GetOrderOfUnitNodes();
            tabMC.parmEditor.Parms.WriteUnitTypes(tabMC.parmEditor.UnitItems, dircommon, orderunitnodes);
            importwork.ReportProgress(20, mLanguage.GetText("WritingFiles"));
            var savepath = Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + "\\MeterConfig.xml";
            Meter.SaveConfiguration(savepath, Meter.Tags);

        }
        #endregion

    }
}
