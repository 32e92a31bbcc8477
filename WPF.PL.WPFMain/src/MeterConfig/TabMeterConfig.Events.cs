/*
 * Handles user actions on the meter configuration tab and turns them into meter writes, queued tag
 * changes or UI refreshes. Typed path values are validated and queued in tagNamesToSave to be
 * saved later. The test-output radio buttons write tags directly to a connected meter and log each
 * change to the activity database first. The time, IP and battery buttons start program
 * invocations through Meter.Client. Two helpers convert a ParmItem's value and unit label into the
 * meter's US or METRIC unit system for display. The flags gainfirstload, parmeditorload and
 * resetbuttonclicked carry state between these handlers and the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using WPF.PL.WPFMain.Windows.Main.MeterConfig.MeterBody;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.MainUtils;

using PrireRia;
using PrireRia.ISS;
using PrireRia.UserControls;
using PrireRia.Utils;
using PrireRia.Parm;
using PrireRia.Meters;

using ISSLib;
using ISSLib.Tag;
using ISSLib.Enums;

using Midafen.Languages;

using EvdeNia;



namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for TabMeterConfig.xaml
    /// </summary>
    public partial class TabMeterConfig
    {
        #region Events
        /// <summary>
        /// Despite its name, this handler takes TextChangedEventArgs, so it runs on every text
        /// change and not only when editing ends. Valid text is queued for the path tag chosen by
        /// the box's Tag. Tag "1" selects length, "2" selects angle and "3" selects the timing
        /// constant. For example, Tag "2" with text "45" queues a new PathAngleTag value. Invalid
        /// text turns the box red and queues nothing.
        /// </summary>
        private void GrdMeterBody_CellEditEnding(object sender, TextChangedEventArgs e)
        {
            // The text is captured once so the queued value matches the text that passed
            // validation.
            string xVal = ((TextBox)sender).Text;

            try
            {
                //ensure valid input
                if (Utils.IsValidTextBoxNumber(((TextBox)sender).Text))
                {
                    ((TextBox)sender).Foreground = Utils.defaultBrush;

                    //get path #
                    ClsMeterBodyPathParam pathClass = (ClsMeterBodyPathParam)((TextBox)sender).DataContext;
                    int j;
                    // The Tag holds the column number as text. A number outside 1–3 queues
                    // nothing, but the box is still marked as changed below.
                    if (int.TryParse(((TextBox)sender).Tag.ToString(), out j))
                    {
                        switch (j)
                        {
                            case 1:
                                // The old entry for this tag is removed before the new one is
                                // added, so tagNamesToSave holds at most one pending value per
                                // tag. Typing "4", then "45", leaves only the entry for "45".
                                RemoveTagNameValueFromList(pathClass.PathLengthTag, tagNamesToSave);
                                tagNamesToSave.Add(Utils.SaveTagChanged(xVal, pathClass.PathLengthTag, Meter.Preferences,Meter.Units));
                                // The tag's own FontColor is also set, so anything bound to the
                                // tag shows it as changed, not just this text box.
                                pathClass.PathLengthTag.FontColor = Utils.changedBrush;
                                break;
                            case 2:
                                RemoveTagNameValueFromList(pathClass.PathAngleTag, tagNamesToSave);
                                tagNamesToSave.Add(Utils.SaveTagChanged(xVal, pathClass.PathAngleTag, Meter.Preferences, Meter.Units));
                                pathClass.PathAngleTag.FontColor = Utils.changedBrush;
                                break;
                            case 3:
                                RemoveTagNameValueFromList(pathClass.PathTimingConstantTag, tagNamesToSave);
                                tagNamesToSave.Add(Utils.SaveTagChanged(xVal, pathClass.PathTimingConstantTag, Meter.Preferences, Meter.Units));
                                pathClass.PathTimingConstantTag.FontColor = Utils.changedBrush;
                                break;
                        }
                    }
                    //highlight changes
                    ((TextBox)sender).Foreground = Utils.changedBrush;

                }
                else
                {
                    ((TextBox)sender).Foreground = Brushes.Red;
                }
            }

            catch (Exception exception)
            {
                // Exceptions are logged and swallowed, so a failed edit leaves the box with
                // whatever foreground it had before.
                Utils.WriteException(exception, "");
            }
        }


        private void ListMeterBody_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Sends the meter a setTime call whose argument is a twelve-digit yyMMddHHmmss string, two
        /// digits per field. Nothing is sent when the meter is not connected, when neither radio
        /// button is checked, or when the specific-time picker is empty.
        /// </summary>
        private void SetDateTimeBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Meter.IsConnectedToMeter)
                {
                    string cValue = string.Empty;
                    if (PcTimeRB.IsChecked == true)
                    {
                        // The PC-time option reads the DateTime shown in CurrentTime and sends it
                        // without a suffix. The cast requires that label's Content to hold a
                        // DateTime.
                        cValue = ((DateTime)CurrentTime.Content).ToString("yyMMddHHmmss");
                    }
                    else if (specificedRB.IsChecked == true)
                    {
                        if (dtpMain.Value != null)
                        {
                            // Only the specific-time path appends "+0000+0000" after the twelve
                            // digits.
                            cValue = dtpMain.Value.Value.ToString("yyMMddHHmmss") + "+0000+0000";
                        }
                    }

                    // cValue is still empty if no option is checked or dtpMain has no value, and
                    // in that case the method returns without contacting the meter.
                    if (string.IsNullOrEmpty(cValue))
                    {
                        return;
                    }

                    string funcName = "setTime(" + cValue + ")";
                    // The invocation is started with the call text as its argument and then
                    // stopped straight away on the same program invocation name.
                    Meter.Client.StartProgramInvocation("TimeCron_I01_PI_TimeCron", funcName);
                    Meter.Client.StopProgramInvocation("TimeCron_I01_PI_TimeCron");
                                    
                }
            }
            catch (Exception exception)
            {
                Utils.WriteException(exception, "");
            }
        }

        /// <summary>
        /// Moves a ParmItem back into the editor's edited set after asking Parms to refresh it. The
        /// refreshed item is used only to check that it has a tag name. An empty TagName means the
        /// tag isn't held yet, so the item is left out. A null pi is ignored.
        /// </summary>
        private void SaveRefreshedParItems(ParmItem pi)
        {
            try
            {
                if (pi != null)
                {
                    //tagname is '' if its called from unheld, remove it, as tag isn't held yet seem to get it back
                    if (!string.IsNullOrEmpty(parmEditor.Parms.RefreshParmItem(pi).TagName))
                    {
                        // Each entry is removed before it is added again, so neither Items nor
                        // FilesEdited gets a duplicate; the entry ends up at the end of the
                        // collection.
                        parmEditor.Items.Remove(pi);

                        parmEditor.FilesEdited.Remove(pi.ParPath);
                        parmEditor.FilesEdited.Add(pi.ParPath);

                        parmEditor.Items.Add(pi);
                    }
                }

            }
            catch (Exception exception)
            {
                Utils.WriteException(exception, "");
            }
       }

        private string ConvertParItemsFromPreference(ParmItem pi, Meter meter, int round = 6)
        {
            string xParVal = pi.Val;
            string xUnitVal = pi.Un;

            // "UnPhDefault" is a placeholder unit. The real unit comes from the default-unit
            // table, indexed by the item's physical class pi.Ph.
            if (xUnitVal == "UnPhDefault")
            {
                xUnitVal = parmEditor.Parms.unitdefvalues[pi.Ph].ToString();
            }

            switch (Meter.Units)
            {
                case "US":
                    // For example, a Val that converts to 12.34567891 is returned as "12.345679".
                    // The string is formatted with the current culture.
                    xParVal = Math.Round(ConversionFactors.ConvertFromMeterToUSValue(Convert.ToDouble(pi.Val), xUnitVal, Meter.Preferences, Meter.Version28, pi.Ph), 6).ToString();

                    break;
                case "METRIC":
                    xParVal = Math.Round(ConversionFactors.ConvertFromMeterToMetricValue(Convert.ToDouble(pi.Val), xUnitVal, Meter.Preferences, true, Meter.Version28, pi.Ph), 6).ToString();

                    break;
            }

            return xParVal;
        }

        /// <summary>
        /// Builds the unit label shown next to a value. GetUnitType resolves the item's unit, and
        /// for US or METRIC it is converted by ConvertUnitStringToNumeric. Both branches make the
        /// same call, passing the meter's own Units. If anything throws, the exception is logged
        /// and the label falls back to whatever xUnits held at that point: pi.Un, or the
        /// GetUnitType result.
        /// </summary>
        private string ConvertParItemsLabelFromPreference(ParmItem pi, Meter meter)
        {
            string xUnits = pi.Un; ;
            try
            {
                xUnits = GetUnitType(pi);

                switch (Meter.Units)
                {
                    case "US":
                        xUnits = TestResults.ConvertUnitStringToNumeric(xUnits, meter.Units, meter.Version28, meter);


                        break;
                    case "METRIC":
                        xUnits = TestResults.ConvertUnitStringToNumeric(xUnits, meter.Units, meter.Version28, meter);
                        break;
                }
            }

            catch (Exception exception)
            {
                Utils.WriteException(exception, "");
            }

            return xUnits;
        }
        #endregion



        /// <summary>
        /// Writes the test-on values to the meter. The sender's Tag must be a List&lt;object&gt;.
        /// Each element is matched by its exact runtime type (GetType ==), so subclasses of
        /// TextBoxUnit or ComboBox are skipped. Every write is first logged to the activity
        /// database. Each tag name is built from the item's ParXPath for instance "I01" plus
        /// "$Val".
        /// </summary>
        private void FTestRadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (Meter.IsConnectedToMeter)
            {
                if (((RadioButton)sender).Tag != null)
                {
                    if (((RadioButton)sender).Tag.GetType() == typeof(List<object>))
                    {
                        List<object> mytaglist = (List<object>)((RadioButton)sender).Tag;
                        
                        foreach (object o in mytaglist)
                        {
                            if (o.GetType() == typeof(TextBoxUnit)) //If textbox) // parm item
                            {
                                // The text box's Tag holds the ParmItem it edits. The typed text
                                // is copied into Val and written as a double tag.
                                TextBoxUnit mytextbox = (TextBoxUnit)o;
                                ParmItem aparM = (ParmItem)(mytextbox.Tag);
                                aparM.Val = mytextbox.Text;

                                //give tagname

                                string tagname = Utils.ConvertParNameToTagName(aparM.ParXPath, "I01") + "$Val";
                                IssTag tag = new IssTag(tagname);
                                tag.Definition.TagAddress = tagname;
                                tag.Definition.TagType = ETagType.TagType_ISS_VARIABLE;
                                tag.Definition.DataType = EDataType.dtDouble;
                                tag.Definition.DeviceName = Meter.Name;
                                tag.TagValue = aparM.Val;


                                WPFIssTag wTag = new WPFIssTag(tag, mLanguage);
                                // The log line is formatted from the wrapped tag before the write,
                                // so it records the change even if the write then fails.
                                string text = String.Format(mLanguage.GetText("ChangingTags"), wTag.GenericName, wTag.Value, wTag.TagValue);
                                DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, text, Meter.Name);
                                // This is the only write in the On and Off handlers that passes
                                // the extra 10000 argument; the other writes use the two-argument
                                // overload.
                                Meter.WriteTagValue(tag, tag.TagValue, 10000);
                            }
                            else if (o.GetType() == typeof(ComboBox))
                            {

                                //Custom Name Choices
                                ComboBox mycombobox = (ComboBox)o;
                                ParmItem aparM = (ParmItem)(mycombobox.Tag);

                                // The combo's display text is stored in Val first. It is then
                                // translated below into the value the enumeration tag expects.
                                aparM.Val = mycombobox.Text;
                                string tagname = Utils.ConvertParNameToTagName(aparM.ParXPath, "I01") + "$Val";
                                IssTag tag = new IssTag(tagname);
                                tag.Definition.TagAddress = tagname;
                                tag.Definition.TagType = ETagType.TagType_ISS_VARIABLE;
                                tag.Definition.DataType = EDataType.dtEnumeration;
                                tag.Definition.DeviceName = Meter.Name;
                                tag.TagValue = aparM.Val;
                                WPFIssTag wTag = new WPFIssTag(tag, mLanguage);
                                
                                //need to convert the string val to actual tag val
                                tag.TagValue = Tags.mDODLXLatorMgr.GetEnumStringValueForTag(wTag);


                                string text = String.Format(mLanguage.GetText("ChangingTags"), wTag.GenericName, wTag.Value, wTag.TagValue );
                                DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, text, Meter.Name);
                                Meter.WriteTagValue(tag, tag.TagValue);

                            }
                            // this is if it is param item
                            else if (o.GetType() == typeof(ParmItem))
                            {
                                //Default to TestOutMode_E_Digital_test_on_LR for backwards compatibility
                                string myval = "TestOutMode_E_Digital_test_on_LR";
                                //Custom Name Choices
                                ParmItem mymenuitem = (ParmItem)o;

                                //Custom Name Choices?
                                if (mymenuitem.Val.Contains("State"))
                                {
                                    myval = mymenuitem.Val; //Use custom name                                
                                }

                                //Write to the meter

                                string tagname = Utils.ConvertParNameToTagName(mymenuitem.ParXPath, "I01") + "$Val";
                                IssTag tag = new IssTag(tagname);
                                tag.Definition.TagAddress = tagname;
                                tag.Definition.TagType = ETagType.TagType_ISS_VARIABLE;
                                tag.Definition.DataType = EDataType.dtEnumeration;
                                tag.Definition.DeviceName = Meter.Name;
                                tag.TagValue = myval;
                                WPFIssTag wTag = new WPFIssTag(tag, mLanguage);
                                // Val is updated to the written value so the item matches what the
                                // meter was sent.
                                mymenuitem.Val = myval;
                                string text = String.Format(mLanguage.GetText("ChangingTags"), wTag.GenericName, wTag.Value, wTag.TagValue);
                                DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, text, Meter.Name);
                                Meter.WriteTagValue(tag, tag.TagValue);

                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Writes the test-off values. It acts only when the meter is connected and DontSave is
        /// set. Unlike the On handler, the sender's Tag is a single object, not a list. It is
        /// matched by exact type and reset to its off value: "0.0" for a text box, "0" and the
        /// first entry for a combo box, or the digital test-off state for a ParmItem.
        /// </summary>
        private void FTestRadioButtonOff_Click(object sender, RoutedEventArgs e)
        {
            if (Meter.IsConnectedToMeter)
            {
                if (DontSave)
                {
                    //for manually entered
                    if (((RadioButton)sender).Tag.GetType() == typeof(TextBoxUnit)) //If textbox) // parm item
                    {
                        TextBoxUnit mytextbox = (TextBoxUnit)((RadioButton)sender).Tag;
                        ParmItem aparM = (ParmItem)(mytextbox.Tag);
                        // Val is set before the tag is built so that TagValue carries "0.0". The
                        // box text is cleared to "0.0" after the write.
                        aparM.Val = "0.0";

                        //give tagname

                        string tagname = Utils.ConvertParNameToTagName(aparM.ParXPath, "I01") + "$Val";
                        IssTag tag = new IssTag(tagname);
                        tag.Definition.TagAddress = tagname;
                        tag.Definition.TagType = ETagType.TagType_ISS_VARIABLE;
                        tag.Definition.DataType = EDataType.dtDouble;
                        tag.Definition.DeviceName = Meter.Name;
                        tag.TagValue = aparM.Val;
                        WPFIssTag wTag = new WPFIssTag(tag, mLanguage);
                        string text = String.Format(mLanguage.GetText("ChangingTags"), wTag.GenericName, wTag.Value, wTag.TagValue);
                        DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, text, Meter.Name);
                        Meter.WriteTagValue(tag, tag.TagValue);
                        mytextbox.Text = "0.0";
                        aparM.Val = "0.0";
                    }
                    else if (((RadioButton)sender).Tag.GetType() == typeof(ComboBox))
                    {

                        //Custom Name Choices
                        ComboBox mycombobox = (ComboBox)((RadioButton)sender).Tag;

                        ParmItem mymenuitem = (ParmItem)(mycombobox.Tag);
                        mymenuitem.Val = mycombobox.Text;
                        string tagname = Utils.ConvertParNameToTagName(mymenuitem.ParXPath, "I01") + "$Val";

                        IssTag tag = new IssTag(tagname);
                        tag.Definition.TagAddress = tagname;
                        tag.Definition.TagType = ETagType.TagType_ISS_VARIABLE;
                        tag.Definition.DataType = EDataType.dtEnumeration;
                        tag.Definition.DeviceName = Meter.Name;
                        // The combo path writes a literal "0", with no enumeration lookup as in
                        // the On handler. Selecting index 0 and setting Val afterwards makes the
                        // UI and the item show the off state.
                        tag.TagValue = "0";
                        WPFIssTag wTag = new WPFIssTag(tag, mLanguage);
                        string text = String.Format(mLanguage.GetText("ChangingTags"), wTag.GenericName, wTag.Value, wTag.TagValue);
                        DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, text, Meter.Name);
                        Meter.WriteTagValue(tag, "0");
                        mycombobox.SelectedIndex = 0;
                        mymenuitem.Val = "PulseWidthTest_E_Off_LR";
                    }
                    //manually selected (check which radio button selected?)
                    else if (((RadioButton)sender).Tag.GetType() == typeof(ParmItem))
                    {
                        // For a ParmItem there is no custom-name check: the fixed off state is
                        // always written.
                        string myval = "TestOutMode_E_Digital_test_off_LR";
                        //Custom Name Choices
                        ParmItem mymenuitem = (ParmItem)((RadioButton)sender).Tag;

                        mymenuitem.Val = myval;

                        //Write to the meter
                        string tagname = Utils.ConvertParNameToTagName(mymenuitem.ParXPath, "I01") + "$Val";
                        IssTag tag = new IssTag(tagname);
                        tag.Definition.TagAddress = tagname;
                        tag.Definition.TagType = ETagType.TagType_ISS_VARIABLE;
                        tag.Definition.DataType = EDataType.dtEnumeration;
                        tag.Definition.DeviceName = Meter.Name;
                        tag.TagValue = myval;
                        WPFIssTag wTag = new WPFIssTag(tag, mLanguage);
                        string text = String.Format(mLanguage.GetText("ChangingTags"), wTag.GenericName, wTag.Value, wTag.TagValue);
                        DataBaseUtils.WriteToActivity(Meter.MCE, string.Empty, text, Meter.Name);
                        Meter.WriteTagValue(tag, tag.TagValue);
                        mymenuitem.Val = myval;



                    }
                }            
            }
        }

        //IpAddress
        private void IPAddress_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both buttons are disabled for the whole operation. They are enabled again on
                // cancel, on invalid text or on an exception, but not after a confirmed change.
                btnIpAdress.IsEnabled = false;
                btnResetBattery.IsEnabled = false;

                // Accepts exactly four dot-separated decimal octets, each 0–255. Each octet may
                // have one leading zero but not two. An octet of 256, or a fifth octet, fails the
                // match.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"^(?:(?:25[0-5]|2[0-4]\d|1?\d?\d)\.){3}(?:25[0-5]|2[0-4]\d|1?\d?\d)$");

                if (r.IsMatch(tbIpAddress.Text))
                {
                    if (WPF.PL.WPFMain.CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("IPChangedMessage", tbIpAddress.Text), mLanguage.GetText("IPChangedHeader"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // The dotted text is converted to a hex form before it is sent and logged.
                        string Value = PrireRia.Utils.Utils.IpStringToHexIp(tbIpAddress.Text);
                        // The handler is detached before it is attached, so repeated confirmations
                        // never subscribe Client_InformationReportReceived twice.
                        Meter.Client.InformationReportReceived -= new WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
                        Meter.Client.InformationReportReceived += new WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
                        DataBaseUtils.WriteToActivity(Meter.MCE, username, "Changed Meter IP to: " + Value, Meter.Name);
                        string funcName = "SetIPAddress(" + Value + ")";
                        // Unlike setTime, this invocation is started but not stopped here.
                        Meter.Client.StartProgramInvocation("System_I01_PI_System", funcName);

                        // BeginInvoke queues the reboot dialog on the dispatcher, so it opens
                        // after this click handler has returned, not inside it.
                        this.Dispatcher.BeginInvoke(new Action(() => WPF.PL.WPFMain.CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("RebootMessage"), mLanguage.GetText("RebootHeader"), MessageBoxButton.OK)));
                    }
                    else
                    {
                        btnIpAdress.IsEnabled = true;
                        btnResetBattery.IsEnabled = true;
                    }
                }
                else
                {
                    MidafenMessageBox.ShowDialog("Please enter a valid Ip Address", "Incorrect IP Address", MessageBoxButton.OK);
                    btnIpAdress.IsEnabled = true;
                    btnResetBattery.IsEnabled = true;
                }
            }
            catch (Exception exception)
            {
                PrireRia.Utils.Utils.WriteException(exception, "");
                btnIpAdress.IsEnabled = true;
                btnResetBattery.IsEnabled = true;
            }

        }

        /// <summary>
        /// Sets resetbuttonclicked before starting the reset, so the flag is already true when any
        /// information report comes back. The callback is re-attached once using the same
        /// detach-then-attach step as the IP change.
        /// </summary>
        private void ResetBatter_Click(object sender, RoutedEventArgs e)
        {
            resetbuttonclicked = true;
            Meter.Client.InformationReportReceived -= new WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
            Meter.Client.InformationReportReceived += new WPFMMSClient.InformationReportReceivedCallback(Client_InformationReportReceived);
            Meter.Client.StartProgramInvocation("System_I01_PI_System", "resetBattery()");
        }
        /// <summary>
        /// Marks the gain item as changed when the user picks a new gain mode. Changes raised
        /// before GainMode_Loaded clears gainfirstload are ignored, so the value set while the
        /// meter is first held isn't counted.
        /// </summary>
        private void GainMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //when initially holding the meter it will set a gain value, this is so that doesn't count towards sending the gain
            if (!gainfirstload)
            {
                // OriginalSource is used with an as-cast, because the event can bubble up from an
                // element that isn't a ComboBox. Such events are ignored.
                ComboBox cb = e.OriginalSource as ComboBox;
                if (cb != null)
                {
                    Tuple<string, ParmItem, ParmItem, ParmItem> aTuple = cb.DataContext as Tuple<string, ParmItem, ParmItem, ParmItem>;
                    if (aTuple != null)
                    {
                        // Only Item2 of the row's (string, ParmItem, ParmItem, ParmItem) tuple is
                        // flagged. The other items are left as they are.
                        aTuple.Item2.ValueChanged = true;
                    }
                }

                
            }
        }

        private void GainMode_Loaded(object sender, RoutedEventArgs e)
        {
            // From this point on, every selection change counts as a user edit.
            gainfirstload = false;
        }

        /// <summary>
        /// Defers rebuilding the parameter grid. Focus arriving while the parameter tab isn't
        /// selected sets parmeditorload. The next focus with the tab selected rebuilds the grid for
        /// the last selected tree item once and clears the flag. If that header isn't a
        /// ParmTreeItem, the flag stays set and the rebuild is tried again on the next focus.
        /// </summary>
        private void ParmEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!parmtabitem.IsSelected)
            {
                parmeditorload = true;
            }
            else 
            {
                if (parmeditorload && parmEditor != null && parmEditor.lastSelectedTreeViewItem != null && parmEditor.lastSelectedTreeViewItem.Header != null)
                {
                    ParmTreeItem mypti = parmEditor.lastSelectedTreeViewItem.Header as ParmTreeItem;
                    if (mypti != null)
                    {
                        parmEditor.BuildParmDataGrid(mypti);
                        parmeditorload = false;
                    }
                }
            }
        }
    }
}
