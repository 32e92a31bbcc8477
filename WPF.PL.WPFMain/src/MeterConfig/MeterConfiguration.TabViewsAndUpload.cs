/*
 * Loads meter parameters into tab views and runs the refresh, import and save flows for a meter,
 * closing the window when a flow ends. Tab views get their items from a ParmTreeManager. Each item
 * is given the meter's preferences, units and enum tables, and shared items are hooked so that
 * edits spread to the matching parameters. Import and save run on the shared importwork worker and
 * show the shared refreshpars indicator; CleanWorker detaches both sets of handlers afterwards.
 * When a save ends in MeterRestart, the window subscribes to the meter client's events, uploads
 * the edited par files, and moves the indicator forward from the status reports until
 * ParamSuccess, ParamFail or a matched failure phrase closes it.
 */
#region Using Directives

using PrireRia;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Parm;
using PrireRia.Utils;
using Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Styles;
using WPF.PL.WPFMain.Windows.Main.MeterConfig;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Action = System.Action;
using BackgroundWorker = System.ComponentModel.BackgroundWorker;
using Midafen.Languages;
using MessageBox = System.Windows.MessageBox;

#endregion

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for MeterConfiguration.xaml
    /// </summary>
    public partial class MeterConfiguration : SonicWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Outcome that the save worker leaves in savestate for Bw_MeterSaveCompleted. MeterRestart
        /// is the only state that keeps the buttons disabled and hands over to uploading the edited
        /// par files.
        /// </summary>
        public enum MeterSaveState
        {
            Successful,
            Error,
            None,
            NoChange,
            MeterRestart
        }

        /// <summary>
        /// Set to true by the information report handler when a report contains NO CHANGES; the
        /// same value is also written to Meter.SameValues.
        /// </summary>
        private Boolean SameValues { get; set; }
        private WPFIssTagList Tags { get; set; }
        private bool FromImport { get; set; }
        private bool FromVerify { get; set; }
        private bool FromSave { get; set; }
        private bool Imported { get; set; }
        private bool RefershPars { get; set; }
        private bool Saving { get; set; }
        /// <summary>
        /// Tags taken from an import. GetAllTagNamesToSave puts them ahead of the editor's own
        /// pending tags.
        /// </summary>
        private List<TagNameValue> TempImportTagNames { get; set; }

        /// <summary>
        /// Merges imported tags with the editor's pending tags, and the editor wins on a TagName
        /// clash. Example: imported {A=1, B=2} and editor {B=5} give {A=1, B=5}. Imported entries
        /// with no clash come first, then every editor entry in its own order. With no import, the
        /// result is a copy of the editor list.
        /// </summary>
        public List<TagNameValue> GetAllTagNamesToSave()
        {
            List<TagNameValue> temp = new List<TagNameValue>();
            // A separate copy to iterate over, so temp can have items removed inside the loop
            // without changing the collection that is being enumerated.
            List<TagNameValue> removetags = new List<TagNameValue>();

            if (TempImportTagNames != null)
            {
                temp.AddRange(TempImportTagNames);
                removetags.AddRange(TempImportTagNames);
            }

            foreach (TagNameValue item in tabMC.tagNamesToSave)
            {
                foreach (TagNameValue tagitem in removetags)
                {
                    if (item.TagName == tagitem.TagName)
                    {
                        temp.Remove(tagitem);
                    }
                }
            }
            temp.AddRange(tabMC.tagNamesToSave);


           return temp;
        }

        /// <summary>
        /// Starts a parameter refresh from the meter. It logs the activity, disables the buttons,
        /// resets the config files, scrambles the MeasAppl, Modbus and FlowConv instances, asks for
        /// a refresh, and then shows a working indicator that cannot be cancelled.
        /// Meter_FilesReadComplete receives the result. Any exception is only logged.
        /// </summary>
        public void RefreshParFilesBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataBaseUtils.WriteToActivity(Meter.MCE, "", "Refreshing Parameters", Meter.Name);

                DisableMeterConfigButtons();

                
                // Removing the handler before adding it keeps exactly one subscription when the
                // button is clicked more than once. Removing a handler that is not attached has no
                // effect.
                Meter.FilesReadComplete -= Meter_FilesReadComplete;
                Meter.FilesReadComplete += Meter_FilesReadComplete;

                Meter.InitMeterConfigFiles(true);
                Meter.ScrambleInstances("MeasAppl");
                Meter.ScrambleInstances("Modbus");
                Meter.ScrambleInstances("FlowConv");

                Meter.RefreshParameters(true);

                // refreshpars is shared with the save, import and upload-progress code, which
                // close it or update it later. Assigning it here replaces the earlier reference.
                refreshpars = new WorkingIndicator();
                refreshpars.ShowCancel(false);
                refreshpars.Owner = this;
                refreshpars.SetStatusText(mLanguage.GetText("Refreshing"));
                refreshpars.WindowTitle = Meter.Name;
                refreshpars.Show();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, string.Empty);
            }
        }

        /// <summary>
        /// If the path maps to a ParmItem, adds it through the non-shared overload. Otherwise adds
        /// a collapsed placeholder under taggeneric, so the view still finds an entry for that key.
        /// </summary>
        private void AddParamTabView(string tagpath, string taggeneric, ParmTreeManager ptm, TabViewParameters newTabView)
        {
            if (ptm.Listofparmitems.ContainsKey(tagpath) && ptm.Listofparmitems[tagpath] is ParmItem)
            {
                AddParameterToTabView(tagpath, taggeneric, Meter, newTabView, ptm, false);
            }
            else
            {
                ParmItem item = new ParmItem { Empty = Visibility.Collapsed };
                newTabView.ParameterItems.Add(taggeneric, item);
            }
        }

        /// <summary>
        /// Builds one gas row: the name, the Imp item formatted as "0.0000", and the normalisation
        /// item with no format. Both are looked up under instance I01 only, for example
        /// "DensVisc$I01$Parameter$Components$" + gasname + "$Imp". The Imp path must exist in ptm,
        /// because a missing path gives a null Item2 and the NotifyUpdate assignment would then
        /// throw.
        /// </summary>
        private void AddGasComp(string gasname, ParmTreeManager ptm, TabViewParameters newTabView)
        {
            Tuple<string, ParmItem, ParmItem> newGasComp = new Tuple<string, ParmItem, ParmItem>(gasname,
                UpdateParmItemWithViewData("DensVisc$I01$Parameter$Components$" + gasname + "$Imp", Meter, ptm, "0.0000"),
                UpdateParmItemWithViewData("DensVisc$I01$Parameter$Components$" + gasname + "$normalisation", Meter, ptm, ""));
            newGasComp.Item2.NotifyUpdate = true;

            newTabView.GasComp.Add(newGasComp);
        }



        /// <summary>
        /// Returns 1 when the stored value at the path is above 200, otherwise 0. Example: Val 250
        /// gives 1, and Val 200 gives 0. Convert.ToInt32 throws if the value is not numeric.
        /// </summary>
        private int SetDefaultPeakMethod(string parameterpath, ParmTreeManager ptm)
        {
            int peakmethod = 0;
            ParmItem peakmethodparm = ptm?.Listofparmitems?[parameterpath] as ParmItem;
            if (peakmethodparm != null)
            {
                if (Convert.ToInt32(peakmethodparm.Val) > 200)
                {
                    peakmethod = 1;
                }
            }
            return peakmethod;
        }

        /// <summary>
        /// Adds a tree node, not a leaf item, under the display name. If the path is absent or is
        /// not a ParmTreeItem, nothing is added; the AddParameterToTabView overloads add a
        /// placeholder in that case.
        /// </summary>
        private void AddParameterTreeItemToTabView(string parameterpath, string parametername, Meter meter,
                                           TabViewParameters tabview, ParmTreeManager ptm)
        {
            if (ptm.Listofparmtreeitems.ContainsKey(parameterpath))
            {
                ParmTreeItem parmTreeItem = ptm.Listofparmtreeitems[parameterpath] as ParmTreeItem;
                if (parmTreeItem != null)
                {
                    tabview.ParameterTreeItems.Add(parametername, parmTreeItem);

                }
            }
        }

        /// <summary>
        /// Does the same as the plain AddParameterToTabView, and also attaches ResultItems from
        /// ptm.GetResultsByPh, using the item's Ph and FltCondition.
        /// </summary>
        private void AddResultParameterToTabView(string parameterpath, string parametername, Meter meter,
                                   TabViewParameters tabview, ParmTreeManager ptm, bool shared = false)
        {
            if (ptm.Listofparmitems.ContainsKey(parameterpath))
            {
                ParmItem parm = ptm.Listofparmitems[parameterpath] as ParmItem;
                if (parm != null)
                {
                    parm.Preferences = meter.Preferences;
                    parm.DefaultUnits = ptm.unitdefvalues;
                    parm.Version28 = meter.Version28;
                    parm.ResultItems = ptm.GetResultsByPh(parm.Ph, true, parm.FltCondition);
                    parm.SonicUnits = meter.Units;

                    tabview.ParameterItems.Add(parametername, parm);
                    // Only the instance-1 view hooks the shared update, so an edit spreads once
                    // from that copy.
                    if (shared && tabview.Instance == 1)
                    {
                        SetupSharedUpdate(parm);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the item's enum table from a key made of enumstring, a dot, and Er with "@~."
        /// removed. Example: "X" and "@~.Y" give the key "X.Y". The ParameterEnums lookup must find
        /// that key. A missing path or a non-ParmItem entry gives a collapsed placeholder, so the
        /// key always ends up in the view.
        /// </summary>
        private void AddParameterToTabView(string parameterpath, string parametername, string enumstring, Meter meter,
                                            TabViewParameters tabview, ParmTreeManager ptm)
        {
            ParmItem parm;
            if (ptm.Listofparmitems.ContainsKey(parameterpath))
            {
                parm = ptm.Listofparmitems[parameterpath] as ParmItem;
                if (parm != null)
                {
                    parm.ParameterEnum = ptm.ParameterEnums[enumstring + "." + parm.Er.Replace("@~.", String.Empty)];
                    tabview.ParameterItems.Add(parametername, parm);
                }
                else
                {
                    parm = new ParmItem{Empty  = Visibility.Collapsed};
                    tabview.ParameterItems.Add(parametername, parm);
                }
            }
            else
            {
                parm = new ParmItem { Empty = Visibility.Collapsed };
                tabview.ParameterItems.Add(parametername, parm);
            }
        }

        /// <summary>
        /// Fetches the item at the path with a direct cast, so an entry that is not a ParmItem
        /// throws here. Returns null when the path is absent. When mappedpath is set and more than
        /// one MeasAppl block exists, the item is swapped for the matching item of the given
        /// instance, including instance 1. If that mapped tag is missing, the original item is
        /// kept.
        /// </summary>
        private ParmItem UpdateParmItemWithViewData(string parameterpath, Meter meter, string enumstring, ParmTreeManager ptm,
                                            string format = "", bool mappedpath = false, int instance = 1)
        {
            ParmItem parm = null;
            if (ptm.Listofparmitems.ContainsKey(parameterpath))
            {
                parm = (ParmItem)ptm.Listofparmitems[parameterpath];
                if (parm != null)
                {
                    if (mappedpath)
                    {
                        if (ptm.AFBCountByName("MeasAppl") > 1)
                        {
                            parameterpath = ptm.GetCorrespondingPathNumber(parm, 1, instance, true);
                            // The tag uses "I0" followed by the instance number, so instance 2
                            // gives I02. The form holds only for instances 1 to 9.
                            string newparmath = Utils.ConvertParNameToTagName(parameterpath, String.Format("I0{0}", instance));
                            if (ptm.Listofparmitems.ContainsKey(newparmath) && ptm.Listofparmitems[newparmath] != null)
                            {
                                parm = (ParmItem)ptm.Listofparmitems[newparmath];
                            }
                        }
                    }
                    // These settings go onto whichever item was finally chosen, which is the
                    // remapped one when mapping succeeded.
                    parm.StringFormat = format;
                    parm.ParameterEnum = ptm.ParameterEnums[enumstring + "." + parm.Er.Replace("@~.", String.Empty)];
                    parm.Preferences = meter.Preferences;
                    parm.DefaultUnits = ptm.unitdefvalues;
                    parm.Version28 = meter.Version28;
                    parm.SonicUnits = meter.Units;
                }
            }
            return parm;
        }

        /// <summary>
        /// Same lookup as the enum overload, but it does not set ParameterEnum. Here instance 1
        /// skips remapping even when several MeasAppl blocks exist.
        /// </summary>
        private ParmItem UpdateParmItemWithViewData(string parameterpath, Meter meter,   ParmTreeManager ptm,
                                            string format = "", bool mappedpath = false, int instance = 1)
        {
            ParmItem parm = null;
            if (ptm.Listofparmitems.ContainsKey(parameterpath))
            {
                parm = (ParmItem)ptm.Listofparmitems[parameterpath];
                if (parm != null)
                {
                    if (mappedpath)
                    {
                        if (instance != 1 && ptm.AFBCountByName("MeasAppl") > 1)
                        {
                            parameterpath = ptm.GetCorrespondingPathNumber(parm, 1, instance, true);
                            string newparmath = Utils.ConvertParNameToTagName(parameterpath, String.Format("I0{0}", instance));
                            if (ptm.Listofparmitems.ContainsKey(newparmath) && ptm.Listofparmitems[newparmath] != null)
                            {
                                parm = (ParmItem)ptm.Listofparmitems[newparmath];
                            }
                        }
                    }
                    parm.StringFormat = format;
                    parm.Preferences = meter.Preferences;
                    parm.DefaultUnits = ptm.unitdefvalues;
                    parm.Version28 = meter.Version28;
                    parm.SonicUnits = meter.Units;
                }
            }
            return parm;
        }


        /// <summary>
        /// Unlike the enum overload, a missing path or a non-ParmItem entry adds nothing to the
        /// view. With shared set on the instance-1 view, the item is hooked so its changes spread.
        /// </summary>
        private void AddParameterToTabView(string parameterpath, string parametername, Meter meter,
                                           TabViewParameters tabview, ParmTreeManager ptm, bool shared = false)
        {
            if (ptm.Listofparmitems.ContainsKey(parameterpath))
            {
                ParmItem parm = ptm.Listofparmitems[parameterpath] as ParmItem;
                if (parm != null)
                {
                    parm.Preferences = meter.Preferences;
                    parm.DefaultUnits = ptm.unitdefvalues;
                    parm.Version28 = meter.Version28;
                    parm.SonicUnits = meter.Units;
                    tabview.ParameterItems.Add(parametername, parm);
                    if (shared && tabview.Instance == 1)
                    {
                        SetupSharedUpdate(parm);

                    }
                }
            }
        }

        /// <summary>
        /// NotifyUpdate makes the item raise ValueUpdate. Removing the handler before adding it
        /// leaves one subscription even when the same item is set up more than once.
        /// </summary>
        private void SetupSharedUpdate(ParmItem pi)
        {
            pi.NotifyUpdate = true;
            pi.ValueUpdate -= Pi_ValueUpdate;
            pi.ValueUpdate += Pi_ValueUpdate;
        }

        /// <summary>
        /// Passes the changed item to the static ParmTreeManager.UpdateSharedParameters with false,
        /// so the matching parameters follow its new value.
        /// </summary>
        private void Pi_ValueUpdate(object sender)
        {
            var parmitem = sender as ParmItem;
            if (parmitem != null)
            {
                ParmTreeManager.UpdateSharedParameters(parmitem, false);
            }
        }


        
        /// <summary>
        /// Clears the import and save flags, then closes the window. Dispatcher.Invoke runs Close
        /// on the UI thread and blocks the caller until it has run.
        /// </summary>
        private void Client_MeterDisconnect(object sender, EventArgs e)
        {
            Imported = false;
            Saving = false;
            FromSave = FromImport = FromVerify = false;
            Dispatcher.Invoke(new Action(Close));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs when the save worker finishes, and branches on savestate. Successful shows either a
        /// success message or the BadTagWrites text. Error and None only close the indicator, and
        /// NoChange tells the user first. These four states detach the worker and re-enable the
        /// buttons. MeterRestart leaves the indicator open and starts the par-file upload.
        /// </summary>
        private void Bw_MeterSaveCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            switch (savestate)
            {
                case MeterSaveState.Successful:
                    refreshpars.Close();
                    tabMC.InitSWRevs();
                    if (BadTagWrites == String.Empty)
                    {
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("TheConfigurationhasbeensuccessfullysaved"), mLanguage.GetText("ConfigurationSaved"), MessageBoxButton.OK);
                    }
                    else
                    {
                        MidafenMessageBox.ShowDialog(BadTagWrites, mLanguage.GetText("UnSuccessfulParmWriteHeader"), MessageBoxButton.OK);
                    }
                    saverunning = false;
                    CleanWorker();

                    break;
                case MeterSaveState.MeterRestart:
                    // Each handler is removed before it is added, so repeated saves do not stack
                    // subscriptions. The three handlers report the upload's progress, success and
                    // failure.
                    Meter.Client.ParamSuccess -= Client_ParamSuccess;
                    Meter.Client.ParamFail -= Client_ParamFail;
                    Meter.Client.InformationReportReceived -= Client_InformationReportReceived;
                    Meter.Client.ParamSuccess += Client_ParamSuccess;
                    Meter.Client.ParamFail += Client_ParamFail;
                    Meter.Client.InformationReportReceived += Client_InformationReportReceived;
                    Utils.WriteDebug("Saving Meter: " + Meter.Name + " Upload Before Send");

                    // GetUploadText uses these counters to pick which edited file a report belongs
                    // to and to move the bar, so they must start at zero for each upload.
                    CurrentUploadCount = 0;
                    CurrentUploadCountStatus = 0;

                    // if parms have been edited lets also upload par files
                    int fileCount = 0;
                    // Counts edited file paths that contain any instance string for instances 1 to
                    // 19. Only whether the total is above zero matters.
                    for (int i = 1; i < 20; i++)
                    {
                        string io = PathParsing.GetI0String(i);
                        fileCount += tabMC.parmEditor.FilesEdited.Count(fe => fe.Contains(io));
                    }
                    // The upload runs when any instance file was edited or AFBs are waiting to be
                    // removed. Otherwise the failure path shows a message and closes the window.
                    if (fileCount > 0 || tabMC.parmEditor.AFBsToRemove.Count > 0)
                    {
                        // The editor's upload runs on the UI thread and is given the username and
                        // password.
                        if (!Dispatcher.Invoke(new Func<bool>(() => tabMC.parmEditor.UploadParms(Meter, username, password))))
                        {
                            WritingToMeterFailed(mLanguage.GetText("UnableToWriteToSecondParMessageDetail"),
                                    mLanguage.GetText("UnableToWriteToSecondParMessage"));
                        }

                    }
                    else
                    {
                        WritingToMeterFailed(mLanguage.GetText("UnableToWriteToSecondParMessageDetail"),
                                mLanguage.GetText("UnableToWriteToSecondParMessage"));
                    }
                    Utils.WriteDebug("Saving Meter: " + Meter.Name + " Upload After Send Finished");
                    
                    FromSave = true;
                    Saving = true;
                    saverunning = false;
                    CleanWorker();
                    break;
                case MeterSaveState.Error:
                    refreshpars.Close();
                    saverunning = false;
                    CleanWorker();
                    break;
                case MeterSaveState.NoChange:
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("MeterWriteNoChange"), mLanguage.GetText("MeterWriteNoChangeHeader"), MessageBoxButton.OK);
                    refreshpars.Close();
                    saverunning = false;
                    CleanWorker();
                    break;
                case MeterSaveState.None:
                    refreshpars.Close();
                    saverunning = false;
                    CleanWorker();
                    break;
            }
            // After MeterRestart the buttons stay disabled, because the window is closed later by
            // ParamSuccess, ParamFail or WritingToMeterFailed.
            if (savestate != MeterSaveState.MeterRestart)
            {
                EnabledMeterConfigButtons();
            }
        }

        /// <summary>
        /// Ends a failed write on the UI thread. It stops the save, closes the indicator, detaches
        /// the worker and the three client handlers so later reports do nothing, and closes the
        /// window once OK is pressed. The first argument becomes the dialog text and the second its
        /// caption.
        /// </summary>
        private void WritingToMeterFailed(string messagetext, string messagebody)
        {
            Dispatcher.Invoke(new Action(() =>
                                                {
                                                    saverunning = false;
                                                    refreshpars.Close();

                                                    CleanWorker();
                                                    Meter.Client.ParamSuccess -= Client_ParamSuccess;
                                                    Meter.Client.ParamFail -= Client_ParamFail;
                                                    Meter.Client.InformationReportReceived -= Client_InformationReportReceived;

                                                    MessageBoxResult result = MidafenMessageBox.ShowDialog(messagetext,
                                                messagebody,
                                                MessageBoxButton.OK);

                                                    if (result == MessageBoxResult.OK)
                                                    {
                                                      Close();
                                                    }
                                                }));
        }

        /// <summary>
        /// Reads the meter's report text, upper-cased for most checks. A limit-check failure or a
        /// rights or error phrase ends the write; a NO CHANGES report sets SameValues. Info reports
        /// only go through these checks. Status reports also move the upload indicator forward.
        /// </summary>
        public void Client_InformationReportReceived(object sender, object informationReport)
        {
            MmsInformationReportInfo valueReport = informationReport as MmsInformationReportInfo;
            if (valueReport != null)
            {
                var dis = ((Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations.MmsInformationReport)valueReport).Message;
                Utils.WriteDebug( dis);
                // The limit check returns early, so no later phrase check or progress update runs
                // for that report.
                if (dis.ToUpper().Contains("LIMIT CHECK FAILED FOR PARAM"))
                {
                    WritingToMeterFailed(dis, "Limit Warning");
                    return;
                }

                if (dis.ToUpper().Contains("NO CHANGES"))
                {
                    SameValues = true;
                    Meter.SameValues = true;
                }
                if (dis.ToUpper().Contains("ACCESS DENIED") || dis.ToUpper().Contains("INTERNAL SERVICE ERROR") ||
                    dis.ToUpper().Contains("INTERNAL ERROR") ||
                    dis.ToUpper().Contains("CHANGES HAVE BEEN DISCARDED") || dis.ToUpper().Contains("LOGIN INVALID") ||
                    dis.ToUpper().Contains("ALREADY LOGGED IN"))
                {
                    WritingToMeterFailed(mLanguage.FormatText("UserRightFailedMessage", dis),
                        mLanguage.GetText("UserRightFailed"));
                }
            }
            else
            {
                var status = informationReport as MmsInformationReportStatus;
                if (status != null)
                {
                    var dis = ((Midafen.CommManager.Protocols.Mms.MMSBase.ProgramInvocations.MmsInformationReport)status).Message;
                    Utils.WriteDebug(dis);
                    if (dis.ToUpper().Contains("LIMIT CHECK FAILED FOR PARAM"))
                    {
                        WritingToMeterFailed(dis, "Limit Warning");
                        return;
                    }
                    if (dis.ToUpper().Contains("NO CHANGES"))
                    {
                        SameValues = true;
                        Meter.SameValues = true;
                    }
                    // In this branch ACCESS DENIED is matched against the text as written, and the
                    // other phrases are matched after ToUpper.
                    if (dis.Contains("ACCESS DENIED") || dis.ToUpper().Contains("INTERNAL SERVICE ERROR")
                        || dis.ToUpper().Contains("LOGIN INVALID") ||
                        dis.ToUpper().Contains("CHANGES HAVE BEEN DISCARDED"))
                    {

                        WritingToMeterFailed(mLanguage.FormatText("UserRightFailedMessage", dis),
                        mLanguage.GetText("UserRightFailed"));
                        return;
                    }

                    // Each counted status step adds 100/(2n+3) percent, where n is the number of
                    // edited files. The steps are 1 prepare, 2 per file and 2 to finalize, so the
                    // last step reaches 100. Example: n=2 gives 14.29 per step, and the fourth
                    // step reaches 57.1.
                    var updatetest = GetUploadText(dis);
                    if (updatetest != string.Empty)
                    {
                        int filecounttimestwo = tabMC.parmEditor.FilesEdited.Count*2;
                        double progressvalue = filecounttimestwo;
                        progressvalue = 100d / (progressvalue + 3d);

                        Dispatcher.Invoke(new Action(() =>
                                                        {
                                                            refreshpars.SetStatusText(mLanguage.GetText(updatetest));
                                                            refreshpars.ProgressBarStatus.Value = (progressvalue * CurrentUploadCountStatus);
                                                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Maps a status report to a progress text and moves the counters on. At count 0 any report
        /// means preparing, and both counters become 1. At counts 1 to n, count-1 picks the file
        /// being verified: a 0 % report adds one step, and a 100 % report adds a step and moves to
        /// the next file. Above n, the same reports mean finalizing or finished. Reboot text adds
        /// no steps. With no edited files, or after an exception, it returns an empty string and
        /// the bar does not move.
        /// </summary>
        private string GetUploadText(string info)
        {
            string uploadtext = string.Empty;

            try
            {
                if (tabMC.parmEditor.FilesEdited.Count != 0)
                {
                    int filecount = tabMC.parmEditor.FilesEdited.Count;
                    bool verifyphase = true;
                    int curridx = CurrentUploadCount - 1;
                    if (curridx > -1)
                    {
                        if (CurrentUploadCount > filecount)
                        {
                            verifyphase = false;
                            // Once every file is verified the count stays at n+1, so this index is
                            // 0 and is only used to build the file name.
                            curridx = CurrentUploadCount - tabMC.parmEditor.FilesEdited.Count - 1;
                        }
                        string secpara = tabMC.parmEditor.FilesEdited[curridx].ToString();
                        // Strips the folder and every ".par" from the path, so "dir/abc.par" gives
                        // "abc".
                        secpara = secpara.Replace("/", "\\");
                        string afile = secpara.Remove(0, secpara.LastIndexOf("\\") + 1);
                        afile = afile.Replace(".par", string.Empty);
                        if (info.Contains(", 0 %"))
                        {
                            if (verifyphase)
                            {
                                uploadtext = mLanguage.GetText("Verifying") + " " + afile;
                                CurrentUploadCountStatus++;
                                Utils.WriteDebug(uploadtext);
                            }
                            else
                            {
                                uploadtext = mLanguage.GetText("FinalizingUpload");
                                CurrentUploadCountStatus++;
                                Utils.WriteDebug(uploadtext);
                            }
                        }
                        else if (info.Contains(", 100 %"))
                        {
                            if (verifyphase)
                            {
                                uploadtext = mLanguage.GetText("Verifying") + " " + afile + " " +
                                             mLanguage.GetText("Complete");
                                CurrentUploadCountStatus++;
                                CurrentUploadCount++;
                                Utils.WriteDebug(uploadtext);
                            }
                            else
                            {
                                uploadtext = mLanguage.GetText("FinishedUpload");
                                CurrentUploadCountStatus++;
                                Utils.WriteDebug(uploadtext);
                            }
                        }
                        else if (info.Contains("reboot"))
                        {
                            uploadtext = mLanguage.GetText("MeterRebooting");
                        }

                    }
                    else
                    {
                        uploadtext = mLanguage.GetText("PreparingToSendFiles");
                        CurrentUploadCountStatus++;
                        CurrentUploadCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
            }
            return uploadtext;
        }

        /// <summary>
        /// Detaches all three client handlers and closes the window on the UI thread, whether or
        /// not the meter reported no changes.
        /// </summary>
        public void Client_ParamSuccess(object sender, object data)
        {
            if (!SameValues)
            {
                Meter.Client.ParamSuccess -= Client_ParamSuccess;
                Meter.Client.ParamFail -= Client_ParamFail;
                Meter.Client.InformationReportReceived -= Client_InformationReportReceived;
                Dispatcher.Invoke(new Action(Close));
            }
            else
            {
                Meter.Client.ParamSuccess -= Client_ParamSuccess;
                Meter.Client.ParamFail -= Client_ParamFail;
                Meter.Client.InformationReportReceived -= Client_InformationReportReceived;
                Dispatcher.Invoke(new Action(Close));
            }
        }

        /// <summary>
        /// Any parameter failure is reported as a rights failure, with empty detail, and ends the
        /// write through WritingToMeterFailed.
        /// </summary>
        public void Client_ParamFail(object sender, object data)
        {
            WritingToMeterFailed(mLanguage.FormatText("UserRightFailedMessage", string.Empty),
                mLanguage.GetText("UserRightFailed"));
        }


        /// <summary>
        /// Replaces the status text only when the worker sends a non-empty UserState. The bar is
        /// set directly to the reported percentage.
        /// </summary>
        private void Bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState.ToString() != string.Empty)
            {
                refreshpars.StatusText.Content = e.UserState.ToString();
            }
            double temp = refreshpars.ProgressBarStatus.Value;
            Convert.ToDouble(e.ProgressPercentage);
            refreshpars.ProgressBarStatus.Value = Convert.ToDouble(e.ProgressPercentage);
        }

        /// <summary>
        /// Runs when the import worker finishes. Top-level tree items with bad links take priority:
        /// only they are listed. Otherwise any BadImportValues are listed, or success is reported.
        /// In every case the import flag is cleared, the buttons are re-enabled and the window
        /// closes.
        /// </summary>
        private void Bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CleanWorker();

                refreshpars.Close();

            List<string> edmeasapp = new List<string>();
            // Only root-level items of the editor tree are checked for bad parameter items.
            foreach (object mItem in tabMC.parmEditor.Parms.Root)
            {
                var treeItem = mItem as ParmTreeItem;
                if (treeItem != null)
                {
                    if (treeItem.BadParmItems > 0)
                    {
                        edmeasapp.Add(treeItem.Name);
                    }
                }
            }

            if (edmeasapp.Count > 0)
            {
                string misingmeasapp = mLanguage.GetText("ImportBadLinksMessage1") + Environment.NewLine + Environment.NewLine;
                foreach (string emas in edmeasapp)
                {
                    misingmeasapp += emas + Environment.NewLine;
                }
                misingmeasapp += Environment.NewLine + mLanguage.GetText("ImportBadLinksMessage2");

                MidafenMessageBox.ShowDialog(misingmeasapp, mLanguage.GetText("ImportParFileHeader"), MessageBoxButton.OK);
                

            }
            else
            {
                if (BadImportValues.Count > 0)
                {
                    string valuesnotimported = mLanguage.GetText("ImportSuccessfulWithSomeIssues") + Environment.NewLine;
                    foreach (ParmTreeItem notimported in BadImportValues)
                    {
                        valuesnotimported += notimported.Name + Environment.NewLine;
                    }
                    valuesnotimported += mLanguage.GetText("ImportSuccessfulWithSomeIssues2");

                    MidafenMessageBox.ShowDialog(valuesnotimported, mLanguage.GetText("ImportParFileHeader"), MessageBoxButton.OK);

                    
                }
                else
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("ImportSuccesfulClickwriteparameterstometertoapplytometer"), mLanguage.GetText("ImportParFileHeader"), MessageBoxButton.OK);
                }

                
            }
            importrunning = false;
            EnabledMeterConfigButtons();
            Close();
        }


        /// <summary>
        /// Detaches both the import and the save handlers from the shared worker, so a later run of
        /// either operation cannot start the other's completion code. Removing a handler that is
        /// not attached has no effect.
        /// </summary>
        private void CleanWorker()
        {
            importwork.DoWork -= Do_Import;
          
            importwork.RunWorkerCompleted -= Bw_RunWorkerCompleted;


            importwork.DoWork -= Do_MeterSave;
            importwork.ProgressChanged -= Bw_ProgressChanged;
            importwork.RunWorkerCompleted -= Bw_MeterSaveCompleted;
        }

        /// <summary>
        /// Clears only the editor's pending tags. TempImportTagNames stays, so GetAllTagNamesToSave
        /// still returns the imported tags.
        /// </summary>
        private void ClearAllTagsToSave()
        {
            tabMC.tagNamesToSave.Clear();
        }

    }
}
