/*
 * Builds the output-selection part of the meter configuration tab for the AnDiOutCh1 and
 * AnDiOutCh2 parameter groups, and reacts when the user changes an output selection combo.
 * InitAnalog and InitAnalog2 look up a group's tree node in parmEditor.Parms, fill its combo, and
 * then pick a follow-up initializer from the combo's SelectedIndex. InitAnalog1 finds each child
 * parameter under the AnDiOutCh1 path and loads it into a label with a combo or text box. It shows
 * or hides whole groups depending on whether a tree node's DefaultValue reads as off.
 * IOOutputValueCombo_SelectionChanged needs the combo's Tag to hold a ParmItem; it writes the
 * chosen event's PathName into that item and records the item as edited.
 */
namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using PrireRia.Utils;

    using SonicExplorerUtils;
    using PrireRia.Parm;

    /// <summary>
    /// Interaction logic for TabMeterConfig.xaml
    /// </summary>
    public partial class TabMeterConfig
    {
        /// <summary>
        /// Handles a change of selection in an output combo. It only does work while DontSave is
        /// true; otherwise the event has no effect. It also needs the sender to be a ComboBox whose
        /// Tag is a ParmItem, and does nothing if that is not the case.
        /// </summary>
        private void IOOutputValueCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.DontSave)
                {
                    if (sender is ComboBox cb)
                    {
                        if (cb.Tag is PrireRia.Parm.ParmItem pi)
                        {
                            // The item and its ParPath are first removed from both edit
                            // collections. They are added back only when the combo has items and
                            // its selection is an EventItem. With an empty combo, or a selection
                            // of another type, the parameter ends up in neither collection.
                            this.parmEditor.Items.Remove(pi);
                            this.parmEditor.FilesEdited.Remove(pi.ParPath);

                            if (cb.Items.Count > 0)
                            {
                                if (cb.SelectedItem is PrireRia.Parm.EventItem ti)
                                {
                                    // Dr takes the chosen event's PathName. The item is then
                                    // recorded as edited again, the item and the combo are both
                                    // painted with changedBrush, and the meter window is refreshed
                                    // using the meter's name.
                                    pi.Dr = ti.PathName;
                                    this.parmEditor.Items.Add(pi);
                                    this.parmEditor.FilesEdited.Add(pi.ParPath);
                                    pi.FontColor = PrireRia.Utils.Utils.changedBrush;
                                    cb.Foreground = PrireRia.Utils.Utils.changedBrush;
                                    this.UpdateMeterWindow(this.Meter.Name);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with an empty context string and not rethrown, so a
                // failure inside the handler leaves the edit collections in whatever state they
                // had reached.
                Utils.WriteException(ex, "");
            }
        }

        #region // Analog Top Level

        /// <summary>
        /// The init analog.
        /// </summary>
        private void InitAnalog()
        {
            // Lookup keys are built from a slash path plus "I01". If this key is absent, the whole
            // group is skipped and none of its sub-controls change visibility.
            string path = Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1", "I01");
            if (this.parmEditor.Parms.Listofparmtreeitems.ContainsKey(path))
            {
                ParmTreeItem pti = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[path];
                this.Analog1Label.Content = pti.Name;
                this.Analog1Label.FontWeight = pti.RestartParm;
                // SelectedIndex is read after LoadIOComboBox has run, so the branch below depends
                // on what that call selected. The label and the combo both take their font weight
                // from RestartParm.
                this.LoadIOComboBox(pti, this.Analog1Combo, string.Empty);
                this.Analog1Combo.Tag = pti;
                this.Analog1Combo.Foreground = pti.FontColor;
                this.Analog1Combo.FontWeight = pti.RestartParm;

                // A DefaultValue of "OFF", "LS_Off", "Unused" or empty counts as switched off;
                // this test runs before SelectedIndex is looked at. For example, "Unused" with
                // SelectedIndex 1 still hides the second combo, both tabs and all four output
                // areas. Otherwise index 1 leads to InitAnalog1 and index 2 to InitDigital, and
                // any other index changes nothing here.
                if (pti.DefaultValue == "OFF" || pti.DefaultValue == "LS_Off" || pti.DefaultValue == "Unused" || pti.DefaultValue == string.Empty)
                {
                    this.AnalogSecond1Combo.Visibility = Visibility.Hidden;
                    this.AnalogSecond1Label.Visibility = Visibility.Hidden;
                    this.A1AdjTab.Visibility = Visibility.Hidden;
                    this.A1OutputTab.Visibility = Visibility.Hidden;

                    this.CurrentOut1.Visibility = Visibility.Hidden;
                    this.DigitalOut1.Visibility = Visibility.Hidden;
                    this.DigitalOutSecond1.Visibility = Visibility.Hidden;
                    this.AnalogTrigger1.Visibility = Visibility.Hidden;
                }
                else if (this.Analog1Combo.SelectedIndex == 1)
                {
                    this.InitAnalog1();
                }
                else if (this.Analog1Combo.SelectedIndex == 2)
                {
                    this.InitDigital();
                }
            }
        }

        /// <summary>
        /// The init analog 1.
        /// </summary>
        private void InitAnalog1()
        {
            // Every sub-panel is hidden first, so only the parts switched on below stay visible.
            // A1CurrentAdjGrid is hidden here and then shown again a few lines further down.
            this.A1CurrentAdjGrid.Visibility = Visibility.Hidden;
            this.A1CurrentOutputPanel.Visibility = Visibility.Hidden;
            this.A1D1OutputPanel.Visibility = Visibility.Hidden;
            this.A1D2OutputPanel.Visibility = Visibility.Hidden;

            this.CurrentOut1.Visibility = Visibility.Visible;
            this.DigitalOut1.Visibility = Visibility.Hidden;
            this.A1AdjTab.Visibility = Visibility.Visible;
            this.A1OutputTab.Visibility = Visibility.Visible;

            // Adjustment Measurement Group
            this.A1CurrentAdjGrid.Visibility = Visibility.Visible;
            this.DigitalOutSecond1.Visibility = Visibility.Hidden;
            this.AnalogTrigger1.Visibility = Visibility.Hidden;

            this.AnalogSecond1Combo.Visibility = Visibility.Visible;
            this.AnalogSecond1Label.Visibility = Visibility.Visible;

            // Combo Analog Selection (second selection box)
            ParmTreeItem pti3 =
                (ParmTreeItem)
                this.parmEditor.Parms.Listofparmtreeitems[
                    Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut", "I01")];
            // The AOut node fills the second-level combo. Its DefaultValue decides whether any
            // COut parameter is loaded at all.
            this.LoadPTICombo(pti3, this.AnalogSecond1Label, this.AnalogSecond1Combo, PIComboType.IOComboBox);

            // When AOut reads as off, the second combo and its label stay visible so the user can
            // switch it on. The tabs and output areas are hidden, and the method returns before
            // any COut parameter is loaded.
            if (pti3.DefaultValue == "OFF" || pti3.DefaultValue == "LS_Off" || pti3.DefaultValue == "Unused" || pti3.DefaultValue == string.Empty)
            {
                this.AnalogSecond1Combo.Visibility = Visibility.Visible;
                this.AnalogSecond1Label.Visibility = Visibility.Visible;

                this.A1AdjTab.Visibility = Visibility.Hidden;
                this.A1OutputTab.Visibility = Visibility.Hidden;
                this.CurrentOut1.Visibility = Visibility.Hidden;
                this.DigitalOut1.Visibility = Visibility.Hidden;
                this.DigitalOutSecond1.Visibility = Visibility.Hidden;
                this.AnalogTrigger1.Visibility = Visibility.Hidden;

                return;
            }

            ParmTreeItem pti =
                (ParmTreeItem)
                this.parmEditor.Parms.Listofparmtreeitems[
                    Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut", "I01")];

            // While DontSave is true, each COut parameter whose Type is not "Choice" is passed to
            // AddParmToItemsEdited. Items of Type "Choice" are skipped.
            if (this.DontSave)
            {
                foreach (ParmItem pi in pti.ParmItems)
                {
                    if (pi.Type != "Choice")
                    {
                        this.AddParmToItemsEdited(pi);
                    }
                }
            }

            // Physical Assign & Output Assign
            ParmItem itempa = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/PhP", "I01")];
            this.LoadPIComboBox(itempa, this.A1PhysicalAssignLabel, this.A1PhysicalAssignCombo, PIComboType.PhyClass, true);

            ParmItem itemoa = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/MImp", "I01")];
            this.LoadPIComboBox(itemoa, this.A1OutputAssignLabel, this.A1OutputAssignCombo, PIComboType.IOEventR, true);

            // Filter Mode & Current Input
            ParmItem itemFM = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/FilterMode", "I01")];
            this.LoadPIComboBox(itemFM, this.A1FilterModeLabel, this.A1FilterModeCombo, PIComboType.Combo, true);

            ParmItem itemCurrentInput = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/CurrMode", "I01")];
            this.LoadPIComboBox(itemCurrentInput, this.A1CurrentInputLabel, this.A1CurrentInputCombo, PIComboType.Combo, true);

            ParmItem itemOut20 = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Out20", "I01")];
            // When Out20 exists, SaveRefreshedParItems runs first. DataContext is pointed at this
            // control, and both A1SetPoint20 and the box text are given the same
            // preference-converted value. Tag keeps the ParmItem, and the unit label comes from
            // ConvertParItemsLabelFromPreference. LoadPITextBox itself is called before the null
            // check.
            this.LoadPITextBox(itemOut20, this.A1SetPoint20Label, this.A1SetPoint20TextBox, this.Meter);
            if (itemOut20 != null)
            {
                this.SaveRefreshedParItems(itemOut20);
                this.A1SetPoint20TextBox.DataContext = this;
                this.A1SetPoint20 = this.ConvertParItemsFromPreference(itemOut20, this.Meter, 6);
                this.A1SetPoint20TextBox.TextBoxText = this.ConvertParItemsFromPreference(itemOut20, this.Meter, 6);
                this.A1SetPoint20TextBox.Tag = itemOut20;
                this.A1SetPoint20TextBox.TextBoxForeground = itemOut20.FontColor;
                this.A1SetPoint20TextBox.LabelText = this.ConvertParItemsLabelFromPreference(itemOut20, this.Meter);
            }

            ParmItem itemOut04 = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Out04", "I01")];
            this.LoadPITextBox(itemOut04, this.A1SetPoint04Label, this.A1SetPoint04TextBox, null);
            if (itemOut04 != null)
            {
                this.SaveRefreshedParItems(itemOut04);
                this.A1SetPoint04TextBox.DataContext = this;
                this.A1SetPoint04 = this.ConvertParItemsFromPreference(itemOut04, this.Meter, 6);
                this.A1SetPoint04TextBox.TextBoxText = this.ConvertParItemsFromPreference(itemOut04, this.Meter, 6);
                this.A1SetPoint04TextBox.Tag = itemOut04;
                this.A1SetPoint04TextBox.TextBoxForeground = itemOut04.FontColor;
                this.A1SetPoint04TextBox.LabelText = this.ConvertParItemsLabelFromPreference(itemOut04, this.Meter);
                // Only the Out04 box is explicitly invalidated, which forces a redraw after its
                // properties are set.
                this.A1SetPoint04TextBox.InvalidateVisual();
            }

            ParmItem itemErr = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/OutErr", "I01")];
            this.LoadPITextBox(itemErr, this.A1PhysicalErrorLabel, this.A1PhysicalErrorTextBox, null);
            if (itemErr != null)
            {
                // The physical error is stored as the raw Val, without the preference conversion
                // used for the set points.
                this.A1PhysicalError = itemErr.Val;
            }

            // Test Out
            ParmItem pitTestVal = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/TestVal", "I01")];
            // If TestVal is missing, both test-mode panels are hidden. Otherwise the panels are
            // shown and the test box and the two radio buttons are wired to that parameter.
            if (pitTestVal != null)
            {
                this.A1TestModeRadioButtonsPanel.Visibility = Visibility.Visible;
                this.A1TestModeTestOutPanel.Visibility = Visibility.Visible;

                // Set Textbox RadioButton Tags
                var la = new List<object>() { this.IOAnalog1TestTextBox };
                // The On button's Tag is a one-element list holding the test box, while the Off
                // button's Tag is the box itself. Code that reads these Tags has to accept both
                // shapes.
                this.Analog1TestOnRB.Tag = la;
                this.Analog1TestOffRB.Tag = this.IOAnalog1TestTextBox;

                this.IOAnalog1TestTextBox.DataContext = this;

                this.Analog1Test = pitTestVal.Val;
                this.IOAnalog1TestLabel.Content = pitTestVal.Name;
                this.IOAnalog1TestTextBox.TextBoxText = pitTestVal.Val;

                this.IOAnalog1TestTextBox.Tag = pitTestVal;
                // The box and both radio buttons follow the parameter's Enabled flag. The meter
                // check below then disables the radio buttons again whenever the meter is not
                // connected, and leaves the box as it was.
                this.IOAnalog1TestTextBox.IsEnabled = pitTestVal.Enabled;
                this.Analog1TestOnRB.IsEnabled = pitTestVal.Enabled;
                this.Analog1TestOffRB.IsEnabled = pitTestVal.Enabled;

                this.IOAnalog1TestTextBox.TextBoxForeground = pitTestVal.FontColor;
                this.IOAnalog1TestTextBox.LabelText = this.GetUnitName(pitTestVal, false);

                // The test value is recorded through AddParmToItemsEdited whatever DontSave is.
                this.AddParmToItemsEdited(pitTestVal);

                if (this.Meter.IsConnectedToMeter == false)
                {
                    this.Analog1TestOnRB.IsEnabled = false;
                    this.Analog1TestOffRB.IsEnabled = false;
                }
            }
            else
            {
                this.A1TestModeRadioButtonsPanel.Visibility = Visibility.Hidden;
                this.A1TestModeTestOutPanel.Visibility = Visibility.Hidden;
            }

            // Adjustment Group A1 Ctrls
            // Adj Ctrl
            ParmTreeItem pitAdj =
                (ParmTreeItem)
                this.parmEditor.Parms.Listofparmtreeitems[
                    Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Adj", "I01")];
            // The Adj node controls the four adjustment label and text box pairs. When its
            // DefaultValue reads as off, they are hidden and none of the adjustment parameters is
            // loaded.
            this.LoadPTICombo(pitAdj, this.A1AdjLabel, this.A1AdjCombo, PIComboType.IOComboBox);

            if (pitAdj.DefaultValue == "OFF" || pitAdj.DefaultValue == "LS_Off" || pitAdj.DefaultValue == "Unused" || pitAdj.DefaultValue == string.Empty)
            {
                this.A1OV1Label.Visibility = Visibility.Hidden;
                this.A1AV1Label.Visibility = Visibility.Hidden;
                this.A1OV2Label.Visibility = Visibility.Hidden;
                this.A1AV2Label.Visibility = Visibility.Hidden;

                this.A1AV1TextBox.Visibility = Visibility.Hidden;
                this.A1OV1TextBox.Visibility = Visibility.Hidden;
                this.A1AV2TextBox.Visibility = Visibility.Hidden;
                this.A1OV2TextBox.Visibility = Visibility.Hidden;
            }
            else
            {
                // make groups visible
                this.A1OV1Label.Visibility = Visibility.Visible;
                this.A1AV1Label.Visibility = Visibility.Visible;
                this.A1OV2Label.Visibility = Visibility.Visible;
                this.A1AV2Label.Visibility = Visibility.Visible;

                this.A1AV1TextBox.Visibility = Visibility.Visible;
                this.A1OV1TextBox.Visibility = Visibility.Visible;
                this.A1AV2TextBox.Visibility = Visibility.Visible;
                this.A1OV2TextBox.Visibility = Visibility.Visible;

                ParmTreeItem pitAdjOn =
                    (ParmTreeItem)
                    this.parmEditor.Parms.Listofparmtreeitems[
                        Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Adj/AdjOn", "I01")];

                // The AdjOn items follow the same rule as COut: they are recorded only while
                // DontSave is true, and items of Type "Choice" are skipped.
                if (this.DontSave)
                {
                    foreach (ParmItem pi in pitAdjOn.ParmItems)
                    {
                        if (pi.Type != "Choice")
                        {
                            this.AddParmToItemsEdited(pi);
                        }
                    }
                }

                // Adj 1 Meas
                ParmItem item1M = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Adj/AdjOn/Adj1Meas", "I01")];
                this.LoadPITextBox(item1M, this.A1OV1Label, this.A1OV1TextBox, null);
                // Each adjustment value is copied as the raw Val into its A1OV or A1AV property
                // only when the parameter exists. LoadPITextBox is called even when the parameter
                // is null.
                if (item1M != null)
                {
                    this.A1OV1 = item1M.Val;
                }

                // Adj 1 Res
                ParmItem item1R = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Adj/AdjOn/Adj1Res", "I01")];
                this.LoadPITextBox(item1R, this.A1AV1Label, this.A1AV1TextBox, null);
                if (item1R != null)
                {
                    this.A1AV1 = item1R.Val;
                }

                // Adj 2 Meas
                ParmItem item2M = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Adj/AdjOn/Adj2Meas", "I01")];
                this.LoadPITextBox(item2M, this.A1OV2Label, this.A1OV2TextBox, null);
                if (item2M != null)
                {
                    this.A1OV2 = item2M.Val;
                }

                // Adj 2 Res
                ParmItem item2R = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Adj/AdjOn/Adj2Res", "I01")];
                this.LoadPITextBox(item2R, this.A1AV2Label, this.A1AV2TextBox, null);
                if (item2R != null)
                {
                    this.A1AV2 = item2R.Val;
                }
            }

            // Output Group A1 Ctrls
            // Output Cond
            ParmTreeItem pitOut = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Con", "I01")];
            // The Con node controls the output condition. When it reads as off, only the condition
            // and inverted controls are hidden and A1CurrentOutputPanel stays visible. When it is
            // on, the current panel is shown and both digital output panels are hidden.
            this.LoadPTICombo(pitOut, this.A1OutputLabel, this.A1OutputCombo, PIComboType.IOComboBox);
            if (pitOut.DefaultValue == "OFF" || pitOut.DefaultValue == "LS_Off" || pitOut.DefaultValue == "Unused" || pitOut.DefaultValue == string.Empty)
            {
                this.A1OutputConditionLabel.Visibility = Visibility.Hidden;
                this.A1OutputInvertedLabel.Visibility = Visibility.Hidden;

                this.A1CurrentOutputPanel.Visibility = Visibility.Visible;
                this.A1OutputConditionCombo.Visibility = Visibility.Hidden;
                this.A1OutputInvertedCombo.Visibility = Visibility.Hidden;
            }
            else
            {
                this.A1CurrentOutputPanel.Visibility = Visibility.Visible;
                this.A1OutputConditionLabel.Visibility = Visibility.Visible;
                this.A1OutputInvertedLabel.Visibility = Visibility.Visible;

                this.A1OutputConditionCombo.Visibility = Visibility.Visible;
                this.A1OutputInvertedCombo.Visibility = Visibility.Visible;
                this.A1CurrentOutputPanel.Visibility = Visibility.Visible;
                this.A1D1OutputPanel.Visibility = Visibility.Hidden;
                this.A1D2OutputPanel.Visibility = Visibility.Hidden;

                ParmTreeItem pitOutCond =
                    (ParmTreeItem)
                    this.parmEditor.Parms.Listofparmtreeitems[
                        Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Con/ConOn", "I01")];

                // ConOn is null-checked before its items are walked, so a missing node only skips
                // the recording step.
                if (this.DontSave && pitOutCond != null)
                {
                    foreach (ParmItem pi in pitOutCond.ParmItems)
                    {
                        if (pi.Type != "Choice")
                        {
                            this.AddParmToItemsEdited(pi);
                        }
                    }
                }

                ParmItem itemOC1 = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Con/ConOn/MesgImp", "I01")];
                // The condition combo uses the IOEvent list type and is the only combo in this
                // method loaded with false as the last argument. The inverted combo uses Boolean.
                this.LoadPIComboBox(itemOC1, this.A1OutputConditionLabel, this.A1OutputConditionCombo, PIComboType.IOEvent, false);

                ParmItem itemOC2 = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/AOut/COut/Con/ConOn/Inv", "I01")];
                this.LoadPIComboBox(itemOC2, this.A1OutputInvertedLabel, this.A1OutputInvertedCombo, PIComboType.Boolean, true);

            }
        }

        /// <summary>
        /// The init analog 2.
        /// </summary>
        private void InitAnalog2()
        {
            // Repeats InitAnalog for the AnDiOutCh2 node and the Analog2 controls. An off
            // DefaultValue hides everything, index 1 calls InitAnalog21, and index 2 calls
            // InitDigital20.
            string path = Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2", "I01");

            if (this.parmEditor.Parms.Listofparmtreeitems.ContainsKey(path))
            {
                ParmTreeItem pti = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[path];
                this.Analog2Label.Content = pti.Name;
                this.Analog2Label.FontWeight = pti.RestartParm;
                this.LoadIOComboBox(pti, this.Analog2Combo, string.Empty);
                this.Analog2Combo.Tag = pti;
                this.Analog2Combo.Foreground = pti.FontColor;
                this.Analog2Combo.FontWeight = pti.RestartParm;

                if (pti.DefaultValue == "OFF" || pti.DefaultValue == "LS_Off" || pti.DefaultValue == "Unused" || pti.DefaultValue == string.Empty)
                {
                    this.AnalogSecond2Combo.Visibility = Visibility.Hidden;
                    this.AnalogSecond2Label.Visibility = Visibility.Hidden;
                    this.A2AdjTab.Visibility = Visibility.Hidden;
                    this.A2OutputTab.Visibility = Visibility.Hidden;

                    this.CurrentOut2.Visibility = Visibility.Hidden;
                    this.DigitalOut2.Visibility = Visibility.Hidden;
                    this.DigitalOutSecond2.Visibility = Visibility.Hidden;
                    this.AnalogTrigger2.Visibility = Visibility.Hidden;
                }
                else if (this.Analog2Combo.SelectedIndex == 1)
                {
                    this.InitAnalog21();
                }
                else if (this.Analog2Combo.SelectedIndex == 2)
                {
                    this.InitDigital20();
                }
            }
        }

        #endregion // End Analog Top Level

    }
}
