/*
 * Loads the controls for frequency output channel 1 from the parameter editor's lookups, each
 * keyed by a parameter path converted for instance "I01". The channel's own value decides whether
 * its three grids are shown at all; if the channel is off, loading stops there. After that, the
 * output and adjustment switches each show or hide their own sub-controls. Finally the range,
 * flow, error and test text boxes are filled, with values converted to the meter's unit system.
 * Items are registered with AddParmToItemsEdited along the way so they are saved, and
 * CalcMeterFactor runs last.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using PrireRia.Parm;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    using Utils = PrireRia.Utils.Utils;

    /// <summary>
    /// Interaction logic for TabMeterConfig.xaml
    /// </summary>
    public partial class TabMeterConfig : UserControl
    {
        #region Frequency InOut Methods
        /// <summary>
        /// Requires parmEditor.Parms to be loaded. The tree-item lookups are cast directly, while
        /// the value lookups are null-checked. For the channel, the output switch and the
        /// adjustment switch, a value of "OFF", "LS_Off", "Unused" or empty counts as off. The
        /// channel also treats "Linked frequency output channel" as off.
        /// </summary>
        private void InitIOFreq1()
        {
            ParmTreeItem parmTItemFreq1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                     "NGQIO/IOC/FreqOutCh1", "I01")];
            IOOnOffLabel1.Content = parmTItemFreq1.Name;
            // RestartParm supplies the font weight directly, so the label and the combo show that
            // item's weight.
            IOOnOffLabel1.FontWeight = parmTItemFreq1.RestartParm;
            // The channel combo is loaded with an empty path, while the output and adjustment
            // combos below are passed their full parameter paths.
            LoadIOComboBox(parmTItemFreq1, IOOnOffCombo1, "");
            IOOnOffCombo1.Tag = parmTItemFreq1;
            IOOnOffCombo1.Foreground = parmTItemFreq1.FontColor;
            IOOnOffCombo1.FontWeight = parmTItemFreq1.RestartParm;

            //If Frequency Output Channel One is Off, do not enable the rest of the controls.
            if (parmTItemFreq1.DefaultValue == "OFF" || parmTItemFreq1.DefaultValue == "LS_Off"
                || parmTItemFreq1.DefaultValue == "Linked frequency output channel"
                || parmTItemFreq1.DefaultValue == "Unused"
                || parmTItemFreq1.DefaultValue == string.Empty)
            {
                // When the channel is off, all three grids are collapsed and the method returns.
                // Nothing below runs, including the test panel setup, the final
                // AddParmToItemsEdited and CalcMeterFactor.
                IOGrid1.IsEnabled = false;
                IOGrid1.Visibility = Visibility.Collapsed;

                OutputGrid1.IsEnabled = false;
                OutputGrid1.Visibility = Visibility.Collapsed;

                AdjustmentGrid1.IsEnabled = false;
                AdjustmentGrid1.Visibility = Visibility.Collapsed;

                return;
            }

            else
            {
                // Enabled and Visible are set explicitly so that controls collapsed by an earlier
                // load are shown again.
                IOGrid1.IsEnabled = true;
                IOGrid1.Visibility = Visibility.Visible;

                OutputGrid1.IsEnabled = true;
                OutputGrid1.Visibility = Visibility.Visible;

                AdjustmentGrid1.IsEnabled = true;
                AdjustmentGrid1.Visibility = Visibility.Visible;
            }

            // Load the output parameters
            ParmTreeItem parmTItemOut10 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                     "NGQIO/IOC/FreqOutCh1/FOut", "I01")];
            // In DontSave mode, every non-Choice parameter under FOut is registered as edited.
            if (DontSave)
            {
                foreach (ParmItem parmitem in parmTItemOut10.ParmItems)
                {
                    if (parmitem.Type != "Choice")
                    {
                        AddParmToItemsEdited(parmitem);
                    }
                }
            }
            ParmTreeItem parmTItemOn1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut/Con", "I01")];
            // "NOTFOUND" is the name the lookup returns for a missing Con node. The FOut node is
            // used in its place, but the combo below is still loaded with the Con path.
            if (parmTItemOn1.Name == "NOTFOUND")
            {
                parmTItemOn1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut", "I01")];
            }

            IOOutputOnOffLabel1.Content = parmTItemOn1.Name;
            IOOutputOnOffLabel1.FontWeight = parmTItemOn1.RestartParm;
            LoadIOComboBox(parmTItemOn1, IOOutputOnOffCB1, "NGQIO/IOC/FreqOutCh1/FOut/Con");
            IOOutputOnOffCB1.Tag = parmTItemOn1;
            IOOutputOnOffCB1.Foreground = parmTItemOn1.FontColor;

            // If the output channel is "OFF" or 'LS_Off' or no on/off choice, do not enable the rest of the controls.
            if (parmTItemOn1.DefaultValue == "OFF" || parmTItemOn1.DefaultValue == "LS_Off"
                || parmTItemOn1.DefaultValue == string.Empty || parmTItemOn1.DefaultValue == "Unused")
            {
                // Here off controls are Hidden, not Collapsed, so they keep their layout space and
                // the grid doesn't shift.
                IOOutputValueCombo1.IsEnabled = false;
                IOOutputInvertCombo1.IsEnabled = false;

                IOOutputValueCombo1.Visibility = Visibility.Hidden;
                IOOutputValueLabel1.Visibility = Visibility.Hidden;

                IOOutputInvertCombo1.Visibility = Visibility.Hidden;
                IOOutputInvertLabel1.Visibility = Visibility.Hidden;
            }
            else
            {
                IOOutputValueCombo1.IsEnabled = true;
                IOOutputInvertCombo1.IsEnabled = true;

                IOOutputValueCombo1.Visibility = Visibility.Visible;
                IOOutputValueLabel1.Visibility = Visibility.Visible;

                IOOutputInvertCombo1.Visibility = Visibility.Visible;
                IOOutputInvertLabel1.Visibility = Visibility.Visible;
            }
            ParmTreeItem parmTItemAdj10 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                     "NGQIO/IOC/FreqOutCh1/FOut/Adj", "I01")];
            // The adjustment uses the same four off values as the output switch, but its boxes and
            // labels are Collapsed and give up their space.
            if (parmTItemAdj10.DefaultValue == "OFF" || parmTItemAdj10.DefaultValue == "LS_Off"
                || parmTItemAdj10.DefaultValue == string.Empty || parmTItemAdj10.DefaultValue == "Unused")
            {
                //Hide the adjustment controls if frequency one adjust is off.
                IOMeasuredValueBox11.IsEnabled = false;
                IOMeasuredValueBox12.IsEnabled = false;
                IOAdjustedValueBox11.IsEnabled = false;
                IOAdjustedValueBox12.IsEnabled = false;

                IOMeasuredValueBox11.Visibility = Visibility.Collapsed;
                IOMeasuredValueBox12.Visibility = Visibility.Collapsed;
                IOAdjustedValueBox11.Visibility = Visibility.Collapsed;
                IOAdjustedValueBox12.Visibility = Visibility.Collapsed;
                IOMeasuredValueLabel11.Visibility = Visibility.Collapsed;
                IOMeasuredValueLabel12.Visibility = Visibility.Collapsed;
                IOAdjustedValueLabel11.Visibility = Visibility.Collapsed;
                IOAdjustedValueLabel12.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Show the adjustment controls if frequency one adjust is on.
                IOMeasuredValueBox11.IsEnabled = true;
                // The value and unit fields are filled later, and only when adjustment is on; this
                // branch only makes the controls available.
                IOMeasuredValueBox12.IsEnabled = true;
                IOAdjustedValueBox11.IsEnabled = true;
                IOAdjustedValueBox12.IsEnabled = true;

                IOMeasuredValueBox11.Visibility = Visibility.Visible;
                IOMeasuredValueBox12.Visibility = Visibility.Visible;
                IOAdjustedValueBox11.Visibility = Visibility.Visible;
                IOAdjustedValueBox12.Visibility = Visibility.Visible;
                IOMeasuredValueLabel11.Visibility = Visibility.Visible;
                IOMeasuredValueLabel12.Visibility = Visibility.Visible;
                IOAdjustedValueLabel11.Visibility = Visibility.Visible;
                IOAdjustedValueLabel12.Visibility = Visibility.Visible;
            }

            // Load the meter measurements:
            IOAdjOnOffLabel1.Content = parmTItemAdj10.Name;
            IOAdjOnOffLabel1.FontWeight = parmTItemAdj10.RestartParm;
            // The adjustment combo is loaded whatever its state, so the user can switch adjustment
            // back on.
            LoadIOComboBox(parmTItemAdj10, IOAdjOffCB1, "NGQIO/IOC/FreqOutCh1/FOut/Adj");
            IOAdjOffCB1.Tag = parmTItemAdj10;
            IOAdjOffCB1.Foreground = parmTItemAdj10.FontColor;

            // Adjustment On/off is on, the load the subitems
            if (parmTItemAdj10.DefaultValue != "OFF" && parmTItemAdj10.DefaultValue != "LS_Off"
                && parmTItemAdj10.DefaultValue != string.Empty
                && parmTItemAdj10.DefaultValue != "Unused")
            {
                // This is the exact inverse of the off test above, so the AdjOn items are read
                // only when their boxes have just been made visible.
                ParmTreeItem parmTItemAdj20 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                         "NGQIO/IOC/FreqOutCh1/FOut/Adj/AdjOn", "I01")];
                // In DontSave mode, the AdjOn children are registered as edited, skipping Choice
                // items, in the same way as the FOut children.
                if (DontSave)
                {
                    foreach (ParmItem parmitem in parmTItemAdj20.ParmItems)
                    {
                        if (parmitem.Type != "Choice")
                        {
                            AddParmToItemsEdited(parmitem);
                        }
                    }
                }

                // Load item 1
                ParmItem parmIMeasMeas1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut/Adj/AdjOn/Adj1Meas", "I01")];

                // A missing item collapses only its own box and label. The other three adjustment
                // fields still load.
                if (parmIMeasMeas1 != null)
                {
                    // The item's Enabled flag overrides the true set earlier. The same value goes
                    // into the MeasuredVal11 property, TextBoxText and Text. The label text is the
                    // unit name.
                    IOMeasuredValueBox11.IsEnabled = parmIMeasMeas1.Enabled;
                    IOMeasuredValueBox11.DataContext = this;
                    MeasuredVal11 = parmIMeasMeas1.Val;
                    IOMeasuredValueBox11.TextBoxText = parmIMeasMeas1.Val;
                    IOMeasuredValueBox11.Text = parmIMeasMeas1.Val;
                    IOMeasuredValueBox11.Tag = parmIMeasMeas1;
                    IOMeasuredValueBox11.TextBoxForeground = parmIMeasMeas1.FontColor;
                    IOMeasuredValueBox11.LabelText = GetUnitName(parmIMeasMeas1, true);
                    IOMeasuredValueLabel11.Content = parmIMeasMeas1.Name;
                }
                else
                {
                    IOMeasuredValueBox11.Visibility = Visibility.Collapsed;
                    IOMeasuredValueLabel11.Visibility = Visibility.Collapsed;
                }

                // Load item 2
                ParmItem parmIMeasMeas2 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut/Adj/AdjOn/Adj2Meas", "I01")];

                // This is the second measured point and follows the same steps as the first.
                if (parmIMeasMeas2 != null)
                {
                    IOMeasuredValueBox12.IsEnabled = parmIMeasMeas2.Enabled;
                    IOMeasuredValueBox12.DataContext = this;
                    MeasuredVal12 = parmIMeasMeas2.Val;
                    IOMeasuredValueBox12.TextBoxText = parmIMeasMeas2.Val;
                    IOMeasuredValueBox12.Text = parmIMeasMeas2.Val;
                    IOMeasuredValueBox12.Tag = parmIMeasMeas2;
                    IOMeasuredValueBox12.TextBoxForeground = parmIMeasMeas2.FontColor;
                    IOMeasuredValueBox12.LabelText = GetUnitName(parmIMeasMeas2, true);
                    IOMeasuredValueLabel12.Content = parmIMeasMeas2.Name;
                }
                else
                {
                    IOMeasuredValueBox12.Visibility = Visibility.Collapsed;
                    IOMeasuredValueLabel12.Visibility = Visibility.Collapsed;
                }

                // Load the adjustment reestings
                // Load item 3
                ParmItem parmIAdjRes1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                  "NGQIO/IOC/FreqOutCh1/FOut/Adj/AdjOn/Adj1Res", "I01")];
                // The adjusted-result boxes follow the same pattern. Each measured or adjusted
                // pair (1 and 2) makes up one adjustment point.
                if (parmIAdjRes1 != null)
                {
                    IOAdjustedValueBox11.IsEnabled = parmIAdjRes1.Enabled;
                    IOAdjustedValueBox11.DataContext = this;
                    AdjustedVal11 = parmIAdjRes1.Val;
                    IOAdjustedValueBox11.TextBoxText = parmIAdjRes1.Val;
                    IOAdjustedValueBox11.Text = parmIAdjRes1.Val;
                    IOAdjustedValueBox11.Tag = parmIAdjRes1;
                    IOAdjustedValueBox11.TextBoxForeground = parmIAdjRes1.FontColor;
                    IOAdjustedValueBox11.LabelText = GetUnitName(parmIAdjRes1, true);
                    IOAdjustedValueLabel11.Content = parmIAdjRes1.Name;
                }
                else
                {
                    IOAdjustedValueBox11.Visibility = Visibility.Collapsed;
                    IOAdjustedValueLabel11.Visibility = Visibility.Collapsed;
                }

                // Load item 4
                ParmItem parmIAdjRes2 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                  "NGQIO/IOC/FreqOutCh1/FOut/Adj/AdjOn/Adj2Res", "I01")];
                if (parmIAdjRes2 != null)
                {
                    IOAdjustedValueBox12.IsEnabled = parmIAdjRes2.Enabled;
                    IOAdjustedValueBox12.DataContext = this;
                    AdjustedVal12 = parmIAdjRes2.Val;
                    IOAdjustedValueBox12.TextBoxText = parmIAdjRes2.Val;
                    IOAdjustedValueBox12.Text = parmIAdjRes2.Val;
                    IOAdjustedValueBox12.Tag = parmIAdjRes2;
                    IOAdjustedValueBox12.TextBoxForeground = parmIAdjRes2.FontColor;
                    IOAdjustedValueBox12.LabelText = GetUnitName(parmIAdjRes2, true);
                    IOAdjustedValueLabel12.Content = parmIAdjRes2.Name;
                }
                else
                {
                    IOAdjustedValueBox12.Visibility = Visibility.Collapsed;
                    IOAdjustedValueLabel12.Visibility = Visibility.Collapsed;
                }
            }

            ParmTreeItem parmTItemCon1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                    "NGQIO/IOC/FreqOutCh1/FOut/Con/ConOn", "I01")];
            // The ConOn items are registered as edited whatever DontSave is, unlike the FOut and
            // AdjOn items.
            if (parmTItemCon1 != null)
            {
                foreach (ParmItem parmitem in parmTItemCon1.ParmItems)
                {
                    if (parmitem.Type != "Choice")
                    {
                        AddParmToItemsEdited(parmitem);
                    }
                }
            }

            // Load the Physical Assignment ComboBox
            ParmItem parmTItemPhys1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                     "NGQIO/IOC/FreqOutCh1/FOut/PhP", "I01")];
            // The physical assignment combo is filled by physical class, and the output assignment
            // below is filled by IOEventR.
            LoadPIComboBox(parmTItemPhys1, Freq1PhysicalAssignLabel, Freq1PhysicalAssignCombo, PIComboType.PhyClass, true);


            ParmItem parmTItemImp1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                     "NGQIO/IOC/FreqOutCh1/FOut/MImp", "I01")];
            LoadPIComboBox(parmTItemImp1, IOOutputAssignLabel1, IOOutputAssignBox1, PIComboType.IOEventR, true);

            ParmItem parmMesgOn1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut/Con/ConOn/MesgImp", "I01")];
            // The message combo is loaded only if the MesgImp item exists. Otherwise it keeps
            // whatever Tag and items it already had.
            if (parmMesgOn1 != null)
            {
                IOOutputValueCombo1.Tag = parmMesgOn1;
                IOOutputValueCombo1.Foreground = parmMesgOn1.FontColor;
                LoadIOEvent(IOOutputValueCombo1, parmMesgOn1);
            }

            // Logic to determine if are we using inverted output, if so - set Invert to On.
            ParmItem parmTItemInv1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut/Con/ConOn/Inv", "I01")];
            if (parmTItemInv1 != null)
            {
                IOOutputInvertLabel1.Content = parmTItemInv1.Name;
                IOOutputInvertCombo1.Tag = parmTItemInv1;
                IOOutputInvertCombo1.Foreground = parmTItemInv1.FontColor;
                // The invert combo is filled as a boolean choice for the Inv item.
                LoadBoolComboBoxContent(parmTItemInv1, IOOutputInvertCombo1);
            }

            // Load the frequency range
            ParmItem parmITextValMin1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                    "NGQIO/IOC/FreqOutCh1/FOut/FOutMin", "I01")];
            // LoadPITextBox is called before the null check, so it also receives a null item. The
            // value, unit label and Tag are set only when the item exists.
            LoadPITextBox(parmITextValMin1, IOFreqRangeLabelMin1, IOFreqRangeMinBox1, Meter);
            if (parmITextValMin1 != null)
            {
                // The item is returned to the edited set (if it has a tag name) before its value
                // is shown.
                SaveRefreshedParItems(parmITextValMin1);
                IOFreqRangeMinBox1.DataContext = this;
                // The range property and the box text both come from the same conversion, called
                // twice. For "US" or "METRIC" the meter value is converted and rounded to six
                // places; for any other unit setting the raw Val is shown.
                RangeMin1 = ConvertParItemsFromPreference(parmITextValMin1, Meter, 6);
                IOFreqRangeMinBox1.TextBoxText = ConvertParItemsFromPreference(parmITextValMin1, Meter, 6);
                IOFreqRangeMinBox1.Tag = parmITextValMin1;
                IOFreqRangeMinBox1.TextBoxForeground = parmITextValMin1.FontColor;
                IOFreqRangeMinBox1.LabelText = ConvertParItemsLabelFromPreference(parmITextValMin1, Meter);
            }
            else
            {
                // A missing range item hides its box and label but keeps their layout space.
                IOFreqRangeMinBox1.Visibility = Visibility.Hidden;
                IOFreqRangeLabelMin1.Visibility = Visibility.Hidden;
            }

            ParmItem parmITextValMax1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut/FOutMax", "I01")];
            LoadPITextBox(parmITextValMax1, IOFreqRangeLabelMax1, IOFreqRangeMaxBox1, Meter);
            if (parmITextValMax1 != null)
            {
                SaveRefreshedParItems(parmITextValMax1);
                IOFreqRangeMaxBox1.DataContext = this;
                RangeMax1 = ConvertParItemsFromPreference(parmITextValMax1, Meter, 6);
                IOFreqRangeMaxBox1.TextBoxText = ConvertParItemsFromPreference(parmITextValMax1, Meter, 6);
                IOFreqRangeMaxBox1.Tag = parmITextValMax1;
                IOFreqRangeMaxBox1.TextBoxForeground = parmITextValMax1.FontColor;
                IOFreqRangeMaxBox1.LabelText = ConvertParItemsLabelFromPreference(parmITextValMax1, Meter);
            }
            else
            {
                IOFreqRangeMaxBox1.Visibility = Visibility.Hidden;
                IOFreqRangeLabelMax1.Visibility = Visibility.Hidden;
            }

            // Load the frequency range min and max
            ParmItem parmITextValue1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                    "NGQIO/IOC/FreqOutCh1/FOut/OutAssignFMin", "I01")];
            // The flow range boxes (OutAssignFMin and OutAssignFMax) follow the same steps as the
            // frequency range.
            LoadPITextBox(parmITextValue1, IOVolFlowLabelMin1, IOVolFlowMinBox1, Meter);
            if (parmITextValue1 != null)
            {
                SaveRefreshedParItems(parmITextValue1);
                IOVolFlowMinBox1.DataContext = this;
                FlowMin1 = ConvertParItemsFromPreference(parmITextValue1, Meter, 6);
                IOVolFlowMinBox1.TextBoxText = ConvertParItemsFromPreference(parmITextValue1, Meter, 6);
                IOVolFlowMinBox1.Tag = parmITextValue1;
                IOVolFlowMinBox1.TextBoxForeground = parmITextValue1.FontColor;
                IOVolFlowMinBox1.LabelText = ConvertParItemsLabelFromPreference(parmITextValue1, Meter);
            }
            else
            {
                IOVolFlowMinBox1.Visibility = Visibility.Hidden;
                IOVolFlowLabelMin1.Visibility = Visibility.Hidden;
            }

            ParmItem parmITextValue2 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                   "NGQIO/IOC/FreqOutCh1/FOut/OutAssignFMax", "I01")];
            LoadPITextBox(parmITextValue2, IOVolFlowLabelMax1, IOVolFlowMaxBox1, Meter);
            if (parmITextValue2 != null)
            {
                SaveRefreshedParItems(parmITextValue2);
                IOVolFlowMaxBox1.DataContext = this;
                FlowMax1 = ConvertParItemsFromPreference(parmITextValue2, Meter, 6);
                IOVolFlowMaxBox1.TextBoxText = ConvertParItemsFromPreference(parmITextValue2, Meter, 6);
                IOVolFlowMaxBox1.Tag = parmITextValue2;
                IOVolFlowMaxBox1.TextBoxForeground = parmITextValue2.FontColor;
                IOVolFlowMaxBox1.LabelText = ConvertParItemsLabelFromPreference(parmITextValue2, Meter);
            }
            else
            {
                IOVolFlowMaxBox1.Visibility = Visibility.Hidden;
                IOVolFlowLabelMax1.Visibility = Visibility.Hidden;
            }

            // Load the output error
            ParmItem parmITextErr1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                    "NGQIO/IOC/FreqOutCh1/FOut/OutAssignFErr", "I01")];
            // The output error value is loaded in the same way, converted from the meter's unit
            // and labelled with the converted unit.
            LoadPITextBox(parmITextErr1, IOFreq1OutAssignErrorLabel, IOFreq1OutAssignError, Meter);
            if (parmITextErr1 != null)
            {
                SaveRefreshedParItems(parmITextErr1);
                IOFreq1OutAssignError.DataContext = this;
                Freq1OutError = ConvertParItemsFromPreference(parmITextErr1, Meter, 6);
                IOFreq1OutAssignError.TextBoxText = ConvertParItemsFromPreference(parmITextErr1, Meter, 6);
                IOFreq1OutAssignError.Tag = parmITextErr1;
                IOFreq1OutAssignError.TextBoxForeground = parmITextErr1.FontColor;
                IOFreq1OutAssignError.LabelText = ConvertParItemsLabelFromPreference(parmITextErr1, Meter);
            }
            else
            {
                IOFreq1OutAssignError.Visibility = Visibility.Hidden;
                IOFreq1OutAssignErrorLabel.Visibility = Visibility.Hidden;
            }

            // Load the test output
            ParmItem parmIFTest1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                              "NGQIO/IOC/FreqOutCh1/FOut/OutAssignFTest", "I01")];

            // The test radio buttons and test value box appear only when OutAssignFTest exists.
            if (parmIFTest1 != null)
            {
                F1TestModeRadioButtonsPanel.Visibility = System.Windows.Visibility.Visible;
                F1TestModeTestOutPanel.Visibility = System.Windows.Visibility.Visible;

                // The On button's Tag is a list, because FTestRadioButton_Click walks a
                // List<object>. The Off button's Tag is the single box, because
                // FTestRadioButtonOff_Click type-checks its Tag directly.
                var controlArrayOn = new List<object> { IOFreq1OutAssignFTest };
                Freq1TestOnRB.Tag = controlArrayOn;
                Freq1TestOffRB.Tag = IOFreq1OutAssignFTest;

                IOFreq1OutAssignFTest.DataContext = this;
                // Unlike the range values, the test value is shown as the raw Val without unit
                // conversion.
                Freq1OutFTest = parmIFTest1.Val;
                IOFreq1OutAssignFTestLabel.Content = parmIFTest1.Name;
                IOFreq1OutAssignFTest.TextBoxText = parmIFTest1.Val;
                IOFreq1OutAssignFTest.Tag = parmIFTest1;
                IOFreq1OutAssignFTest.IsEnabled = parmIFTest1.Enabled;
                Freq1TestOnRB.IsEnabled = parmIFTest1.Enabled;
                Freq1TestOffRB.IsEnabled = parmIFTest1.Enabled;

                IOFreq1OutAssignFTest.TextBoxForeground = parmIFTest1.FontColor;                
                IOFreq1OutAssignFTest.LabelText = GetUnitName(parmIFTest1, true);

                // The test item is always registered as edited, whatever DontSave is.
                AddParmToItemsEdited(parmIFTest1);

                // When no meter is connected, both test buttons are disabled even if the item is
                // enabled, since their handlers write straight to the meter.
                if (Meter.IsConnectedToMeter == false)
                {
                    Freq1TestOnRB.IsEnabled = false;
                    Freq1TestOffRB.IsEnabled = false;
                }
            }
            else if (parmIFTest1 == null)
            {
                // With no test item, both panels are hidden, so neither radio button can be
                // clicked.
                F1TestModeRadioButtonsPanel.Visibility = System.Windows.Visibility.Hidden;
                F1TestModeTestOutPanel.Visibility = System.Windows.Visibility.Hidden;
            }

            // The OutAssignFMax item is registered once more. The call is made even when the
            // lookup returned null.
            AddParmToItemsEdited(parmITextValue2);

            // Runs only after all the boxes have been filled, so the meter factor is worked out
            // from the values just loaded. The early return for an off channel skips it.
            CalcMeterFactor();
        }
        #endregion
    }
}
