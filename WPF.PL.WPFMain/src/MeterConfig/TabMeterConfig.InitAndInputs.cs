/*
 * Fills the meter configuration tab's pages and keeps user edits in step with the parameter store
 * and the meter. The init routines cover the internal temperature input, meter body, network info,
 * date/time, software revisions and V module. They read values from parmEditor.Parms by tag names
 * built from parameter paths for instance "I01", and each control keeps its ParmItem or tree item
 * in Tag. On lost focus, an edited value goes one of two ways: into tagNamesToSave for boxes bound
 * to a WPFIssTag, or into the ParmItem and parmEditor's Items/FilesEdited otherwise. oldValue is
 * written in GotFocus and read in the LostFocus handlers, so that order is needed, while DontSave
 * gates saving and is cleared around InitIO refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

using Midafen.Languages;
using C1.WPF;
using C1.WPF.Docking;
using PrireRia.ISS;
using PrireRia.Parm;
using PrireRia.UserControls;
using SonicExplorerUtils;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.IO;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.MeterBody;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm;
using PrireRia.Utils;
using PrireRia.Meters;
using Utils = PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for TabMeterConfig.xaml
    /// </summary>
    public partial class TabMeterConfig : UserControl
    {
        #region "Private Methods"

        /// <summary>
        /// Initialize Temperature Input.
        /// </summary>
        private void InitInternalTemp()
        {
            string tagname;
            ParmItem pi;
            // Every lookup in this method uses the "I01" instance argument, and each result is
            // cast to ParmItem straight from the Listofparmitems indexer.
            tagname = Utils.Utils.ConvertParNameToTagName(@"NGQIO/IOC/ITempIn/OOS", "I01");
            pi = (ParmItem)parmEditor.Parms.Listofparmitems[tagname];
            // OOS is shown as a Boolean combo and FilterMode as a value-list combo; both calls
            // pass true as the last argument.
            this.LoadPIComboBox(pi, ITOOSLabel, ITOOSCombo, PIComboType.Boolean, true);
            tagname = Utils.Utils.ConvertParNameToTagName(@"NGQIO/IOC/ITempIn/FilterMode", "I01");
            pi = (ParmItem)parmEditor.Parms.Listofparmitems[tagname];
            this.LoadPIComboBox(pi, ITFMLabel, ITFMCombo, PIComboType.Combo, true);
            tagname = Utils.Utils.ConvertParNameToTagName(@"NGQIO/IOC/ITempIn/Adj", "I01");
            // Adj comes from the tree item list rather than the plain item list, and its
            // DefaultValue below decides whether the calibration-point rows are shown at all.
            ParmTreeItem pti = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[tagname];
            if (pti != null)
            {
                this.ITAdjLabel.Content = pti.Name;
                // RestartParm is assigned straight to FontWeight, so the label's weight comes from
                // that property of the tree item.
                this.ITAdjLabel.FontWeight = pti.RestartParm;
                this.LoadIOComboBox(pti, ITAdjCombo, "");
                // The tree item is kept in the combo's Tag, the same pattern the lost-focus
                // handlers below use to map a control back to its parameter.
                this.ITAdjCombo.Tag = pti;
                this.ITAdjCombo.Foreground = pti.FontColor;
            }
            // The rows are hidden when the Adj item is missing or its DefaultValue is one of OFF,
            // LS_Off, Unused or empty. The test uses DefaultValue, not the combo's current
            // selection, so for example a DefaultValue of "OFF" hides the rows whatever is
            // selected.
            if (pti == null || pti.DefaultValue == "OFF" || pti.DefaultValue == "LS_Off" || pti.DefaultValue == "Unused" || pti.DefaultValue == string.Empty)
            {
                this.ITAV1Label.Visibility = Visibility.Collapsed;
                this.ITMV1Label.Visibility = Visibility.Collapsed;
                this.ITAV2Label.Visibility = Visibility.Collapsed;
                this.ITMV2Label.Visibility = Visibility.Collapsed;
                this.ITAV1TextBox.Visibility = Visibility.Collapsed;
                this.ITMV1TextBox.Visibility = Visibility.Collapsed;
                this.ITAV2TextBox.Visibility = Visibility.Collapsed;
                this.ITMV2TextBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Visible case: two calibration points are loaded, with Adj1Meas feeding the ITMV1
                // controls and Adj1Res the ITAV1 controls, and point 2 following the same layout.
                this.ITAV1Label.Visibility = Visibility.Visible;
                this.ITMV1Label.Visibility = Visibility.Visible;
                this.ITAV2Label.Visibility = Visibility.Visible;
                this.ITMV2Label.Visibility = Visibility.Visible;
                this.ITAV1TextBox.Visibility = Visibility.Visible;
                this.ITMV1TextBox.Visibility = Visibility.Visible;
                this.ITAV2TextBox.Visibility = Visibility.Visible;
                this.ITMV2TextBox.Visibility = Visibility.Visible;
                tagname = Utils.Utils.ConvertParNameToTagName(@"NGQIO/IOC/ITempIn/Adj/AdjOn/Adj1Meas", "I01");
                pi = (ParmItem)parmEditor.Parms.Listofparmitems[tagname];
                // LoadPITextBox is called before the null check, so it also receives a missing
                // (null) item; the block below only runs when the item was found.
                this.LoadPITextBox(pi, ITMV1Label, ITMV1TextBox, this.Meter);
                if (pi != null)
                {
                    // The item is saved as refreshed, the converted text is kept in the ITMV1
                    // field and shown in the box, and 6 is passed as the third argument to both
                    // conversions.
                    this.SaveRefreshedParItems(pi);
                    ITMV1 = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITMV1TextBox.TextBoxText = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITMV1TextBox.Tag = pi;
                    this.ITMV1TextBox.TextBoxForeground = pi.FontColor;
                    this.ITMV1TextBox.LabelText = ConvertParItemsLabelFromPreference(pi, this.Meter);
                }
                // Same steps for Adj1Res, feeding the ITAV1 field and controls.
                tagname = Utils.Utils.ConvertParNameToTagName(@"NGQIO/IOC/ITempIn/Adj/AdjOn/Adj1Res", "I01");
                pi = (ParmItem)parmEditor.Parms.Listofparmitems[tagname];
                this.LoadPITextBox(pi, ITAV1Label, ITAV1TextBox, this.Meter);
                if (pi != null)
                {
                    this.SaveRefreshedParItems(pi);
                    ITAV1 = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITAV1TextBox.TextBoxText = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITAV1TextBox.Tag = pi;
                    this.ITAV1TextBox.TextBoxForeground = pi.FontColor;
                    this.ITAV1TextBox.LabelText = ConvertParItemsLabelFromPreference(pi, this.Meter);
                }
                // Same steps for Adj2Meas, feeding the ITMV2 field and controls.
                tagname = Utils.Utils.ConvertParNameToTagName(@"NGQIO/IOC/ITempIn/Adj/AdjOn/Adj2Meas", "I01");
                pi = (ParmItem)parmEditor.Parms.Listofparmitems[tagname];
                this.LoadPITextBox(pi, ITMV2Label, ITMV2TextBox, this.Meter);
                if (pi != null)
                {
                    this.SaveRefreshedParItems(pi);
                    ITMV2 = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITMV2TextBox.TextBoxText = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITMV2TextBox.Tag = pi;
                    this.ITMV2TextBox.TextBoxForeground = pi.FontColor;
                    this.ITMV2TextBox.LabelText = ConvertParItemsLabelFromPreference(pi, this.Meter);
                }
                // Same steps for Adj2Res, feeding the ITAV2 field and controls.
                tagname = Utils.Utils.ConvertParNameToTagName(@"NGQIO/IOC/ITempIn/Adj/AdjOn/Adj2Res", "I01");
                pi = (ParmItem)parmEditor.Parms.Listofparmitems[tagname];
                this.LoadPITextBox(pi, ITAV2Label, ITAV2TextBox, this.Meter);
                if (pi != null)
                {
                    this.SaveRefreshedParItems(pi);
                    ITAV2 = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITAV2TextBox.TextBoxText = ConvertParItemsFromPreference(pi, this.Meter, 6);
                    this.ITAV2TextBox.Tag = pi;
                    this.ITAV2TextBox.TextBoxForeground = pi.FontColor;
                    this.ITAV2TextBox.LabelText = ConvertParItemsLabelFromPreference(pi, this.Meter);
                }
            }
        }

        /// <summary>
        /// Initialize the page for the Meter Body
        /// </summary>
        private void InitMeterBody()
        {
            // The path parameters are built only once; later calls keep the existing object even
            // if Tags or mNumPaths have changed since. Failures are logged, not rethrown.
            try
            {
                if (mMeterBodyPathParams == null)
                {
                    mMeterBodyPathParams = new MeterBody.ColMeterBodyParams();
                    mMeterBodyPathParams.Init(Tags, mNumPaths);
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Enables, starts, and gathers IP Address and SubNetMask from the Meter.
        /// </summary>
        private void InitIpAddress()
        {
            try
            {
                // Removing the handler before adding it keeps a single subscription when this runs
                // more than once; without the removal each call would add another handler and each
                // report would be handled repeatedly.
                Meter.Client.InformationReportReceived -= new PrireRia.ISS.WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
                Meter.Client.InformationReportReceived += new PrireRia.ISS.WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
                // Nothing is read back here; this only starts the GetNetInfo invocation, and any
                // reply comes through the subscribed InformationReportReceived handler.
                Meter.Client.StartProgramInvocation(@"System_I01_PI_System", "GetNetInfo()");
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// This procudure sets the focus to the DateTime Tab Page and initalizes the DTP
        /// </summary>
        private void InitDateTime()
        {
            try
            {
                //variable initialization
                this.dtpMain.Value = System.DateTime.Now;
                // DateTime.Now is read separately for the picker and the label, so the two values
                // can differ slightly.
                this.CurrentTime.Content = System.DateTime.Now;

                //diable setdatetimebtn if the meter is disconnected
                if (Meter.IsConnectedToMeter == false)
                {
                    // When disconnected only the set button is disabled; the picker and radio
                    // buttons keep whatever state they had.
                    this.setdatetimebtn.IsEnabled = false;
                }
                else
                {
                    //SSW or Cal Switch
                    string FarcPath = Utils.Utils.GetFarcPath(this.Meter.Name);
                    // The FARC file for this meter is loaded on every call to find the SetClock
                    // node's Rn.
                    FarcManager FM = new FarcManager();
                    FM.Load(FarcPath);

                    FarcNode FN = (FarcNode)FM.FarcNodes["Users/AR/SetClock"];
                    // Without a SetClock node the method returns early and leaves all date/time
                    // controls in their previous state.
                    if (FN == null) return;

                    string reqparams = FN.Rn;

                    // All five controls are locked only when Rn contains both "+" and "SSw" and
                    // Meter.CalSwitch is true. For example, Rn "A+SSw" locks them with CalSwitch
                    // true but enables them with CalSwitch false, and Rn "SSw" without "+" always
                    // enables them.
                    if (reqparams.Contains("+") && reqparams.Contains("SSw") && Meter.CalSwitch)
                    {
                        this.setdatetimebtn.IsEnabled = false;
                        this.dtpMain.IsReadOnly = true;
                        this.dtpMain.IsEnabled = false;
                        this.specificedRB.IsEnabled = false;
                        this.PcTimeRB.IsEnabled = false;
                    }
                    else
                    {
                        this.setdatetimebtn.IsEnabled = true;
                        this.dtpMain.IsReadOnly = false;
                        this.dtpMain.IsEnabled = true;
                        this.specificedRB.IsEnabled = true;
                        this.PcTimeRB.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as an Rn that is null, is logged and leaves the controls
                // partly updated.
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Rebuilds the software revision list from the meter's AFB and SFB files and binds it to
        /// the list view.
        /// </summary>
        public void InitSWRevs()
        {
            try
            {
                String MeterFolder;

                if (Imported == true)
                {
                    MeterFolder = Utils.Utils.GetDevicesMeterConfigurationFolder(Meter.Name) + @"\rootimport";
                }
                else
                {
                    MeterFolder = Utils.Utils.GetDevicesMeterConfigurationFolder(Meter.Name);
                }

                softwareversions = new List<AFBFile>();

                softwareversions.Clear();
                // AFB entries come first, followed by SFB entries.
                softwareversions.AddRange(Meter.AFBs);
                softwareversions.AddRange(Meter.SFBs);

                // A new list object is bound on every call, so the view gets a fresh source rather
                // than a changed one.
                lvSoftwareRevisions.ItemsSource = softwareversions;
            }

            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        private void InitVModule()
        {
            // Passes the shared Tags to the V module tab; unlike the other init routines there is
            // no try/catch, so exceptions reach the caller.
            tabVModule.Init(Tags);
        }

        private void InputParam_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Records the value on entry; the lost-focus handlers compare against it to see
                // whether the user changed anything. Because oldValue is a single field, it holds
                // only the most recently focused control's value.
                oldValue = Utils.Utils.SaveOldValue(sender);
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Event handler after the input parameter loses focus
        /// </summary>
        /// <param name="sender">An object.</param>
        /// <param name="e">A RoutedEventArgs object.</param>
        private void InputParamString_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Red marks an invalid entry; it is reset to the default brush before checking for
                // a change. The test compares against the Brushes.Red instance.
                if (((TextBoxUnit)sender).Foreground == System.Windows.Media.Brushes.Red)
                {
                    ((TextBoxUnit)sender).Foreground = Utils.Utils.defaultBrush;
                }
                // Only a changed value is processed; an unchanged one leaves the save lists alone.
                if (Utils.Utils.CheckIfValueChanged(sender, oldValue))
                {
                    // Any earlier pending entry for this tag is dropped so only the newest value
                    // stays queued; the break ends the loop right after Remove, so enumeration
                    // does not continue over the changed collection.
                    foreach (TagNameValue curr in tagNamesToSave)
                    {
                        if ((((TextBoxUnit)sender).WPFIssTag != null)
                            && curr.TagName == ((TextBoxUnit)sender).WPFIssTag.Name)
                        {
                            tagNamesToSave.Remove(curr);
                            break;
                        }
                    }

                    // A box bound to a meter tag queues a tag save; otherwise, when its Tag is a
                    // ParmItem, the value is written into the parameter store.
                    if (((TextBoxUnit)sender).WPFIssTag != null)
                    {
                        PrireRia.ISS.WPFIssTag tag = ((TextBoxUnit)sender).WPFIssTag;
                        // The text comes from the inner TextBox that raised the event, not from
                        // the TextBoxUnit, and is stored as typed with no unit conversion.
                        string value = ((System.Windows.Controls.TextBox)e.OriginalSource).Text;

                        Utils.Utils.AddToTagNamesToSave(new TagNameValue(tag.Name, value), tagNamesToSave);
                        tag.FontColor = Utils.Utils.changedBrush;
                        UpdateMeterWindow(Meter.Name);
                    }
                    else if (((TextBoxUnit)sender).Tag != null &&
                        ((TextBoxUnit)sender).Tag.GetType() == typeof(ParmItem))
                    {
                        // The item and its ParPath are removed and added back around the value
                        // change, so repeated edits of one field don't pile up duplicate entries.
                        this.parmEditor.Items.Remove((ParmItem)((TextBoxUnit)sender).Tag);
                        this.parmEditor.FilesEdited.Remove(((ParmItem)((TextBoxUnit)sender).Tag).ParPath);
                        ((ParmItem)((TextBoxUnit)sender).Tag).Val = ((System.Windows.Controls.TextBox)e.OriginalSource).Text;
                        this.parmEditor.FilesEdited.Add(((ParmItem)((TextBoxUnit)sender).Tag).ParPath);
                        this.parmEditor.Items.Add((ParmItem)((TextBoxUnit)sender).Tag);
                        ((ParmItem)((TextBoxUnit)sender).Tag).FontColor = Utils.Utils.changedBrush;
                        UpdateMeterWindow(Meter.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Event handler after the input parameter loses focus
        /// </summary>
        /// <param name="sender">An object.</param>
        /// <param name="e">A RoutedEventArgs object.</param>
        private void InputParam_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saving happens only while DontSave is true; it is cleared during the InitIO
                // refresh below, so focus changes caused there skip all of this.
                if (DontSave)
                {
                    // A value that isn't a valid number is not saved and is only coloured red (the
                    // else branch at the end).
                    if (Utils.Utils.IsValidTextBoxNumber(((TextBoxUnit)sender).Text))
                    {
                        if (((TextBoxUnit)sender).Foreground == System.Windows.Media.Brushes.Red)
                        {
                            ((TextBoxUnit)sender).Foreground = Utils.Utils.defaultBrush;
                        }
                        if (Utils.Utils.CheckIfValueChanged(sender, oldValue))
                        {
                            // The old pending entry for this control is removed before the new one
                            // is added, matched by tag name for meter tags.
                            foreach (TagNameValue curr in tagNamesToSave)
                            {
                                if (((TextBoxUnit)sender).WPFIssTag != null)
                                {
                                    if (curr.TagName == ((TextBoxUnit)sender).WPFIssTag.Name)
                                    {
                                        tagNamesToSave.Remove(curr);
                                        break;
                                    }
                                }
                                else
                                {
                                    // For a ParmItem box, a pending entry matches if it has the
                                    // $Val, $Un or $Dr tag name built from the item's XPath and
                                    // ParPath. The first match is removed.
                                    string Txt = Utils.Utils.ConvertParNameToTagName(((ParmItem)((TextBoxUnit)sender).Tag).XPath, ((ParmItem)((TextBoxUnit)sender).Tag).ParPath) + "$Val";
                                    string Un = Utils.Utils.ConvertParNameToTagName(((ParmItem)((TextBoxUnit)sender).Tag).XPath, ((ParmItem)((TextBoxUnit)sender).Tag).ParPath) + "$Un";
                                    string Dr = Utils.Utils.ConvertParNameToTagName(((ParmItem)((TextBoxUnit)sender).Tag).XPath, ((ParmItem)((TextBoxUnit)sender).Tag).ParPath) + "$Dr";

                                    if (curr.TagName == Txt || curr.TagName == Un || curr.TagName == Dr)
                                    {
                                        tagNamesToSave.Remove(curr);
                                        break;
                                    }
                                }
                            }

                            if (((TextBoxUnit)sender).WPFIssTag != null)
                            {
                                PrireRia.ISS.WPFIssTag tag = ((TextBoxUnit)sender).WPFIssTag;

                                string xVal;
                                // The typed number is converted from display units to the meter's
                                // units, using the US converter when Meter.Units is "US" and the
                                // metric one otherwise. Both use the tag's MetricUnit, preferences
                                // and Ph, and the metric call takes an extra true flag.
                                if (this.Meter.Units == "US")
                                    xVal = PrireRia.Utils.ConversionFactors.ConvertFromUSValueToMeter(Convert.ToDouble(((System.Windows.Controls.TextBox)e.OriginalSource).Text), tag.MetricUnit, this.Meter.Preferences, this.Meter.Version28, tag.Ph).ToString();
                                else
                                    xVal = PrireRia.Utils.ConversionFactors.ConvertFromMetricValueToMeter(Convert.ToDouble(((System.Windows.Controls.TextBox)e.OriginalSource).Text), tag.MetricUnit, this.Meter.Preferences, true, this.Meter.Version28, tag.Ph).ToString();

                                // The entry is queued before the comparison below, so it stays
                                // queued even when it equals the meter's value; only the colour
                                // and the window update depend on the comparison.
                                Utils.Utils.AddToTagNamesToSave(new TagNameValue(tag.Name, xVal), tagNamesToSave);
                                // If either side is empty, the values are compared as strings;
                                // otherwise both are rounded to 5 decimals. For example, TrueValue
                                // 12.3456789 and xVal "12.34568" both round to 12.34568, so the
                                // default colour is restored and the window is not updated.
                                if (tag.TrueValue.ToString() == string.Empty || xVal == string.Empty)
                                {
                                    if (tag.TrueValue.ToString() == xVal)
                                    {
                                        tag.FontColor = Utils.Utils.defaultBrush;
                                    }
                                    else
                                    {
                                        tag.FontColor = Utils.Utils.changedBrush;
                                        UpdateMeterWindow(Meter.Name);
                                    }
                                }
                                else
                                {
                                    if (System.Math.Round(System.Convert.ToDouble(tag.TrueValue), 5) == System.Math.Round(System.Convert.ToDouble(xVal), 5))
                                    {
                                        tag.FontColor = Utils.Utils.defaultBrush;
                                    }
                                    else
                                    {
                                        tag.FontColor = Utils.Utils.changedBrush;
                                        UpdateMeterWindow(Meter.Name);
                                    }
                                }
                            }
                            else if (((TextBoxUnit)sender).Tag.GetType() == typeof(ParmItem))
                            {
                                this.parmEditor.Items.Remove((ParmItem)((TextBoxUnit)sender).Tag);
                                this.parmEditor.FilesEdited.Remove(((ParmItem)((TextBoxUnit)sender).Tag).ParPath);
                                ParmItem pi = (ParmItem)((TextBoxUnit)sender).Tag;
                                // Unit types are loaded for the item's Ph; the placeholder unit
                                // "UnPhDefault" is replaced by that class's DefaultUnit before
                                // converting.
                                UnitTypes ut = parmEditor.Parms.LoadUnitTypes(pi.Ph);
                                string xUn = pi.Un;
                                if (pi.Un == "UnPhDefault")
                                    xUn = ut.DefaultUnit;

                                string xVal;
                                if (this.Meter.Units == "US")
                                    xVal = PrireRia.Utils.ConversionFactors.ConvertFromUSValueToMeter(Convert.ToDouble(((System.Windows.Controls.TextBox)e.OriginalSource).Text), xUn, this.Meter.Preferences,this.Meter.Version28, pi.Ph).ToString();
                                else
                                    xVal = PrireRia.Utils.ConversionFactors.ConvertFromMetricValueToMeter(Convert.ToDouble(((System.Windows.Controls.TextBox)e.OriginalSource).Text), xUn, this.Meter.Preferences, true, this.Meter.Version28, pi.Ph).ToString();


                                ((ParmItem)((TextBoxUnit)sender).Tag).Val = xVal;
                                // After the converted value is stored in Val, the ParPath and item
                                // are added back, mirroring the removals at the start of this
                                // branch.
                                this.parmEditor.FilesEdited.Add(((ParmItem)((TextBoxUnit)sender).Tag).ParPath);
                                this.parmEditor.Items.Add((ParmItem)((TextBoxUnit)sender).Tag);
                                ((ParmItem)((TextBoxUnit)sender).Tag).FontColor = Utils.Utils.changedBrush;
                                UpdateMeterWindow(Meter.Name);
                            }
                            //re-calculate the Meters Factor
                            CalcMeterFactor();

                            // InitIO refreshes the IO page with DontSave cleared, so saving is
                            // skipped while it runs, and the flag is set back to true afterwards.
                            this.DontSave = false;
                            this.InitIO();
                            this.DontSave = true;
                        }
                    }
                    else
                    {
                        //invalid number, turn the text red.
                        ((TextBoxUnit)sender).Foreground = System.Windows.Media.Brushes.Red;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Load the specified COMBOBOX with Yes and No entries.
        /// </summary>
        /// <param name="pi">A ParmItem object.</param>
        /// <param name="combo">A ComboBox object.</param>
        private void LoadBoolComboBoxContent(ParmItem pi, ComboBox combo)
        {
            // A null item leaves the combo completely untouched, not even cleared.
            if (pi != null)
            {
                // The handler is detached while filling and selecting, so these changes made in
                // code don't run Bool_SelectionChanged; it is reattached at the end.
                combo.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(Bool_SelectionChanged);
                combo.Items.Clear();
                // The entries show Yes/No and carry "true"/"false". Only an exact lowercase match
                // selects one, so a Val of "True" leaves nothing selected.
                TagNameValue yes = new TagNameValue("Yes", "true");
                TagNameValue no = new TagNameValue("No", "false");
                combo.Items.Add(yes);
                combo.Items.Add(no);
                if (pi.Val == "true")
                {
                    combo.SelectedItem = yes;
                }
                else if (pi.Val == "false")
                {
                    combo.SelectedItem = no;
                }
                if (pi != null)
                {
                    // Whether the user can change the combo follows the item's Enabled flag.
                    combo.IsEnabled = pi.Enabled;
                }
                combo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Bool_SelectionChanged);
            }
        }

        /// <summary>
        /// Load the specified COMBOBOX with the values of the parameter.
        /// </summary>
        /// <param name="pi">A ParmItem object.</param>
        /// <param name="combo">A ComboBox object.</param>
        private void LoadComboBoxContent(ParmItem pi, ComboBox combo)
        {
            try
            {
                // Comm_SelectionChanged is detached while the items are rebuilt, so selecting in
                // code doesn't trigger it.
                combo.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(Comm_SelectionChanged);
                combo.Items.Clear();
                // The entry whose Value equals pi.Val is selected; if several match, the last one
                // wins.
                foreach (ParmValue curr in parmEditor.Parms.GetParmValueItems(pi))
                {
                    combo.Items.Add(curr);
                    if (curr.Value == pi.Val)
                    {
                        combo.SelectedItem = curr;
                    }
                }

                // Fallback when no Value matched: a numeric Val is used as an index. For example,
                // Val "2" with entries whose values are "A", "B" and "C" selects the third entry.
                int num = -1;
                if (combo.SelectedItem == null && int.TryParse(pi.Val, out num))
                {
                    combo.SelectedIndex = num;
                }
                combo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Comm_SelectionChanged);
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Load the specified COMBOBOX to reflect the Phy Classes.
        /// </summary>
        /// <param name="combo">A ComboBox object.</param>
        /// <param name="pi">A ParmItem object.</param>
        private void LoadComboPhyClass(ParmItem pi, ComboBox combo)
        {
            try
            {
                // The handler is detached while the class list is rebuilt, so filling and
                // selecting don't trigger Event_SelectionChanged.
                combo.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(Event_SelectionChanged);
                combo.Items.Clear();
                // Rn is a comma-separated list of classes. Entries containing "PhNone" and empty
                // entries are skipped, and each kept entry has the literal text \r\n (backslash
                // characters, since the string is verbatim) removed and is then trimmed. For
                // example, "X, PhNone,Y" yields "X" and "Y".
                string[] Classes = pi.Rn.Split(new char[] { ',' });

                foreach (string Class in Classes)
                {
                    if (!Class.Contains("PhNone") && Class != string.Empty)
                    {
                        UnitType curr = new UnitType();
                        curr.Value = (Class.Replace(@"\r\n", string.Empty)).Trim();
                        // The display name is looked up under //PhyClasses/PhyClass by the class
                        // value.
                        curr.Name = parmEditor.LoadUnitName("//PhyClasses/PhyClass", curr.Value);
                        combo.Items.Add(curr);
                        if (pi.Val == (curr.Value))
                        {
                            combo.SelectedItem = curr;
                        }
                    }
                }

                // When saving is active, the IO page is refreshed with DontSave cleared for the
                // duration, and the flag is then restored.
                if (DontSave)
                {
                    this.DontSave = false;
                    this.InitIO();
                    this.DontSave = true;
                }
                combo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Event_SelectionChanged);
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Load the specified COMBOBOX to reflect the units of the Phy Class.
        /// </summary>
        /// <param name="pi">A ParmItem object.</param>
        /// <param name="combo">A ComboBox object.</param>
        private void LoadComboPhyUnitClass(ParmItem pi, ComboBox combo)
        {
            try
            {
                // An empty combo means this is the first fill; that case updates Pr without
                // calling PhyClassChanged.
                bool Initialized = true;
                if (combo.Items.Count == 0)
                {
                    Initialized = false;
                }
                combo.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(Event_SelectionChanged);
                combo.Items.Clear();
                string Val;
                // The physical class comes from the item's own Pr when it has no LinkXPath,
                // otherwise from the Val of the linked item (looked up for "I01").
                if (pi.LinkXPath == string.Empty)
                {
                    Val = pi.Pr;
                }
                else
                {
                    Val = ((ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName(pi.LinkXPath, "I01")]).Val;
                }

                // The combo lists the units of that class, and the one whose Value equals pi.Val
                // is selected.
                foreach (UnitType curr in (parmEditor.Parms.LoadUnitTypes(Val)).Units)
                {
                    combo.Items.Add(curr);
                    if (pi.Val == (curr.Value))
                    {
                        combo.SelectedItem = curr;
                    }
                }
                // A class change after the first fill stores the new Pr and calls PhyClassChanged.
                // For example, with Pr "X", a linked item now holding "Y" and a combo already
                // filled, Pr becomes "Y" and PhyClassChanged runs; on the first fill Pr is updated
                // silently.
                if ((pi.Pr != Val) && Initialized)
                {
                    pi.Pr = Val;
                    parmEditor.Parms.AddToParmItems(pi);
                    this.PhyClassChanged(pi, combo);
                }
                else
                {
                    pi.Pr = Val;
                    parmEditor.Parms.AddToParmItems(pi);
                }
                combo.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Event_SelectionChanged);
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        /// <summary>
        /// Load the specified COMBOBOX with the COM port settings.
        /// </summary>
        /// <param name="cb">A ComboBox object.</param>
        /// <param name="comnumber">An integer.</param>
        private void LoadComComboBox(ComboBox cb, int comnumber = 1)
        {
            try
            {
                // The presence of the TwinSonic tree item picks the loader: without it the older
                // COM loader runs, with it the TwinSonic one. Both get the port number, which
                // defaults to 1.
                if ((ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName(@"MeasAppl/Parameter/TwinSonic", "I01")] == null)
                {
                    OldLoadComComboBox(cb, comnumber);
                }
                else
                {
                    TwinSonicComComboBox(cb, comnumber);
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex,"");
            }
        }

        #endregion
    }
}
