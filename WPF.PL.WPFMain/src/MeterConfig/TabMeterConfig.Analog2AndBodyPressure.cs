/*
 * Fills the AnDiOutCh2 output group and the BPresIn group of the meter configuration tab from
 * parmEditor's two parameter dictionaries. InitAnalog21 mirrors InitAnalog1. It resets its
 * sub-panels and loads the AOut node into the second-level combo, stopping there when that node
 * reads as off. Otherwise it loads the COut parameters, the test-output controls, and the
 * adjustment and output-condition groups, each gated by its own node's DefaultValue.
 * InitBodyPressure loads the BPresIn flags, voltage and pressure limits and adjustment points,
 * hiding each label and text box pair whose parameter is absent. Unlike the first group, most
 * controls here use Collapsed, which also gives up their layout space, while the body pressure
 * limit fields use Hidden. Every lookup key is made by passing a slash path and "I01" to
 * ConvertParNameToTagName.
 */
using System;
using System.Drawing.Imaging;
using PrireRia.Utils;
using PrireRia.Parm;
using System.Collections.Generic;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using C1.WPF.C1Chart;
using System.Windows.Controls;
using System.Xml.XPath;
using System.ComponentModel;
using System.Data.Entity;
using Midafen.SkidFlow;
using ISSLib;
using System.Windows;
using System.ComponentModel;
using PrireRia.Utils;
using PrireRia.Parm;
using System.Collections.Concurrent;
using Utils = PrireRia.Utils;
namespace WPF.PL.WPFMain.Windows.Main.MeterConfig {
    public partial class TabMeterConfig : UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        /// <summary>
        /// Every sub-panel is collapsed first and the current-output parts are then made visible,
        /// so only what this method turns on ends up shown. A2CurrentAdjGrid is collapsed and then
        /// made visible again.
        /// </summary>
        private void InitAnalog21() {
            A2CurrentAdjGrid.Visibility = System.Windows.Visibility.Collapsed;
            A2CurrentOutputPanel.Visibility = System.Windows.Visibility.Collapsed;
            A2D1OutputPanel.Visibility = System.Windows.Visibility.Collapsed;
            A2D2OutputPanel.Visibility = System.Windows.Visibility.Collapsed;
            CurrentOut2.Visibility = System.Windows.Visibility.Visible;
            DigitalOut2.Visibility = System.Windows.Visibility.Collapsed;
            A2AdjTab.Visibility = System.Windows.Visibility.Visible;
            A2OutputTab.Visibility = System.Windows.Visibility.Visible;
            A2CurrentAdjGrid.Visibility = System.Windows.Visibility.Visible;
            DigitalOutSecond2.Visibility = System.Windows.Visibility.Collapsed;
            AnalogTrigger2.Visibility = System.Windows.Visibility.Collapsed;
            AnalogSecond2Combo.Visibility = System.Windows.Visibility.Visible;
            AnalogSecond2Label.Visibility = System.Windows.Visibility.Visible;
            // Utils here is the namespace alias, so Utils.Utils is the class that provides
            // ConvertParNameToTagName. The AOut node is read through the indexer and cast, and its
            // DefaultValue decides whether the rest of the method runs.
            ParmTreeItem parmTreeItem1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut", "I01")];
            LoadPTICombo(parmTreeItem1, AnalogSecond2Label, AnalogSecond2Combo, PIComboType.IOComboBox);
            // Off means a DefaultValue of "OFF", "LS_Off", "Unused" or empty. For example, with
            // "LS_Off" the second combo stays visible so it can be switched back on, the two tabs
            // and four output areas collapse, and no COut parameter, set point or test value is
            // loaded.
            if ((parmTreeItem1.DefaultValue == "OFF") || (parmTreeItem1.DefaultValue == "LS_Off") || (parmTreeItem1.DefaultValue == "Unused") || (parmTreeItem1.DefaultValue == string.Empty)) {
                AnalogSecond2Combo.Visibility = System.Windows.Visibility.Visible;
                AnalogSecond2Label.Visibility = System.Windows.Visibility.Visible;
                A2AdjTab.Visibility = System.Windows.Visibility.Collapsed;
                A2OutputTab.Visibility = System.Windows.Visibility.Collapsed;
                CurrentOut2.Visibility = System.Windows.Visibility.Collapsed;
                DigitalOut2.Visibility = System.Windows.Visibility.Collapsed;
                DigitalOutSecond2.Visibility = System.Windows.Visibility.Collapsed;
                AnalogTrigger2.Visibility = System.Windows.Visibility.Collapsed;
            }
            else {
                ParmTreeItem parmTreeItem1_1 = null;
                parmTreeItem1_1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut", "I01")];
                ParmItem selectedPhysicalAssignParmItem = null;
                ParmItem selectedOutputAssignParmItem = null;
                ParmItem selectedFilterModeParmItem = null;
                ParmItem selectedCurrentModeParmItem = null;
                // With DontSave true, each COut parameter except those of Type "Choice" is
                // registered through AddParmToItemsEdited before the individual controls are
                // loaded.
                if (DontSave) {
                    foreach(ParmItem item in parmTreeItem1_1.ParmItems) {
                        if (item.Type != "Choice") {
                            AddParmToItemsEdited(item);
                        }
                    }
                }
                // Physical assign uses the PhyClass list type and output assign uses IOEventR.
                // Filter mode and current mode use plain Combo, and all four pass true as the last
                // argument.
                selectedPhysicalAssignParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/PhP", "I01")];
                LoadPIComboBox(selectedPhysicalAssignParmItem, A2PhysicalAssignLabel, A2PhysicalAssignCombo, PIComboType.PhyClass, true);
                selectedOutputAssignParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/MImp", "I01")];
                LoadPIComboBox(selectedOutputAssignParmItem, A2OutputAssignLabel, A2OutputAssignCombo, PIComboType.IOEventR, true);
                selectedFilterModeParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/FilterMode", "I01")];
                LoadPIComboBox(selectedFilterModeParmItem, A2FilterModeLabel, A2FilterModeCombo, PIComboType.Combo, true);
                selectedCurrentModeParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/CurrMode", "I01")];
                LoadPIComboBox(selectedCurrentModeParmItem, A2CurrentInputLabel, A2CurrentInputCombo, PIComboType.Combo, true);
                // When Out20 exists, SaveRefreshedParItems runs first. DataContext is pointed at
                // this control, and both A2SetPoint20 and the box text receive the same
                // preference-converted value. Tag holds the ParmItem, the foreground follows its
                // FontColor, and the label shows the converted unit. LoadPITextBox runs before the
                // null check, so it is also called with a null item.
                var out20TextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Out20", "I01")];
                LoadPITextBox(out20TextBoxParmItem, A2SetPoint20Label, A2SetPoint20TextBox, Meter);
                if (out20TextBoxParmItem != null) {
                    SaveRefreshedParItems(out20TextBoxParmItem);
                    A2SetPoint20TextBox.DataContext = this;
                    A2SetPoint20 = ConvertParItemsFromPreference(out20TextBoxParmItem, Meter);
                    A2SetPoint20TextBox.TextBoxText = ConvertParItemsFromPreference(out20TextBoxParmItem, Meter);
                    A2SetPoint20TextBox.Tag = out20TextBoxParmItem;
                    A2SetPoint20TextBox.TextBoxForeground = out20TextBoxParmItem.FontColor;
                    A2SetPoint20TextBox.LabelText = ConvertParItemsLabelFromPreference(out20TextBoxParmItem, Meter);
                }
                var out04TextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Out04", "I01")];
                LoadPITextBox(out04TextBoxParmItem, A2SetPoint04Label, A2SetPoint04TextBox, Meter);
                if (out04TextBoxParmItem != null) {
                    SaveRefreshedParItems(out04TextBoxParmItem);
                    A2SetPoint04TextBox.DataContext = this;
                    A2SetPoint04 = ConvertParItemsFromPreference(out04TextBoxParmItem, Meter);
                    A2SetPoint04TextBox.TextBoxText = ConvertParItemsFromPreference(out04TextBoxParmItem, Meter);
                    A2SetPoint04TextBox.Tag = out04TextBoxParmItem;
                    A2SetPoint04TextBox.TextBoxForeground = out04TextBoxParmItem.FontColor;
                    A2SetPoint04TextBox.LabelText = ConvertParItemsLabelFromPreference(out04TextBoxParmItem, Meter);
                    // Only the Out04 box is explicitly invalidated, which forces it to re-render
                    // after its text, tag and colours change.
                    A2SetPoint04TextBox.InvalidateVisual();
                }
                var physicalErrorTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/OutErr", "I01")];
                // LoadPITextBox is called here without a meter argument, unlike the two set point
                // boxes above.
                LoadPITextBox(physicalErrorTextBoxParmItem, A2PhysicalErrorLabel, A2PhysicalErrorTextBox);
                if (physicalErrorTextBoxParmItem != null) {
                    // The physical error goes through ConvertParItemsFromPreference, the same
                    // conversion as the set points, rather than being copied as the raw Val.
                    A2PhysicalError = ConvertParItemsFromPreference(physicalErrorTextBoxParmItem, Meter);
                }
                var testValuesTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/TestVal", "I01")];
                // If TestVal is missing, both test panels collapse. Otherwise the panels are shown
                // and the test box and both radio buttons are bound to that parameter.
                if (testValuesTextBoxParmItem != null) {
                    A2TestModeRadioButtonsPanel.Visibility = System.Windows.Visibility.Visible;
                    A2TestModeTestOutPanel.Visibility = System.Windows.Visibility.Visible;
                    var testOnCheckBoxObject = new List<Object>() {
                        IOAnalog2TestTextBox
                    };
                    // The On button's Tag is a one-element list holding the test box, while the
                    // Off button's Tag is the box itself. Any code that reads these Tags must
                    // handle both shapes.
                    Analog2TestOnRB.Tag = testOnCheckBoxObject;
                    Analog2TestOffRB.Tag = IOAnalog2TestTextBox;
                    IOAnalog2TestTextBox.DataContext = this;
                    Analog2Test = testValuesTextBoxParmItem.Val;
                    IOAnalog2TestLabel.Content = testValuesTextBoxParmItem.Name;
                    IOAnalog2TestTextBox.TextBoxText = testValuesTextBoxParmItem.Val;
                    IOAnalog2TestTextBox.Tag = testValuesTextBoxParmItem;
                    // The box and both radio buttons take the parameter's Enabled flag. The
                    // connection check below then disables the two radio buttons again whenever
                    // the meter is not connected, while the box keeps its Enabled value.
                    IOAnalog2TestTextBox.IsEnabled = testValuesTextBoxParmItem.Enabled;
                    Analog2TestOnRB.IsEnabled = testValuesTextBoxParmItem.Enabled;
                    Analog2TestOffRB.IsEnabled = testValuesTextBoxParmItem.Enabled;
                    IOAnalog2TestTextBox.TextBoxForeground = testValuesTextBoxParmItem.FontColor;
                    IOAnalog2TestTextBox.LabelText = GetUnitName(testValuesTextBoxParmItem);
                    // The test value is registered as edited whatever DontSave is.
                    AddParmToItemsEdited(testValuesTextBoxParmItem);
                    if (!Meter.IsConnectedToMeter) {
                        Analog2TestOnRB.IsEnabled = false;
                        Analog2TestOffRB.IsEnabled = false;
                    }
                }
                else {
                    A2TestModeRadioButtonsPanel.Visibility = System.Windows.Visibility.Collapsed;
                    A2TestModeTestOutPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                // The Adj node gates the four adjustment label and text box pairs. When its
                // DefaultValue reads as off they all collapse, and none of the AdjOn parameters is
                // loaded or registered.
                ParmTreeItem parmTreeItem1_2 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Adj", "I01")];
                LoadPTICombo(parmTreeItem1_2, A2AdjLabel, A2AdjCombo, PIComboType.IOComboBox);
                if ((parmTreeItem1_2.DefaultValue == "OFF") || (parmTreeItem1_2.DefaultValue == "LS_Off") || (parmTreeItem1_2.DefaultValue == "Unused") || (parmTreeItem1_2.DefaultValue == string.Empty)) {
                    A2OV1Label.Visibility = System.Windows.Visibility.Collapsed;
                    A2AV1Label.Visibility = System.Windows.Visibility.Collapsed;
                    A2OV2Label.Visibility = System.Windows.Visibility.Collapsed;
                    A2AV2Label.Visibility = System.Windows.Visibility.Collapsed;
                    A2AV1TextBox.Visibility = System.Windows.Visibility.Collapsed;
                    A2OV1TextBox.Visibility = System.Windows.Visibility.Collapsed;
                    A2AV2TextBox.Visibility = System.Windows.Visibility.Collapsed;
                    A2OV2TextBox.Visibility = System.Windows.Visibility.Collapsed;
                }
                else {
                    A2OV1Label.Visibility = System.Windows.Visibility.Visible;
                    A2AV1Label.Visibility = System.Windows.Visibility.Visible;
                    A2OV2Label.Visibility = System.Windows.Visibility.Visible;
                    A2AV2Label.Visibility = System.Windows.Visibility.Visible;
                    A2AV1TextBox.Visibility = System.Windows.Visibility.Visible;
                    A2OV1TextBox.Visibility = System.Windows.Visibility.Visible;
                    A2AV2TextBox.Visibility = System.Windows.Visibility.Visible;
                    A2OV2TextBox.Visibility = System.Windows.Visibility.Visible;
                    var adjustmentParmTreeItem = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Adj/AdjOn", "I01")];
                    // While DontSave is true, each AdjOn item whose Type is not "Choice" is
                    // registered as edited.
                    if (DontSave) {
                        foreach(ParmItem item in adjustmentParmTreeItem.ParmItems) {
                            if (item.Type != "Choice") {
                                AddParmToItemsEdited(item);
                            }
                        }
                    }
                    var adjustment1ParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Adj/AdjOn/Adj1Meas", "I01")];
                    LoadPITextBox(adjustment1ParmItem, A2OV1Label, A2OV1TextBox);
                    // The adjustment properties A2OV1, A2AV1, A2OV2 and A2AV2 receive the raw Val,
                    // not a preference-converted value, and are set only when their parameter
                    // exists.
                    if (adjustment1ParmItem != null) {
                        A2OV1 = adjustment1ParmItem.Val;
                    }
                    var adjustment1ResultsParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Adj/AdjOn/Adj1Res", "I01")];
                    LoadPITextBox(adjustment1ResultsParmItem, A2AV1Label, A2AV1TextBox);
                    if (adjustment1ResultsParmItem != null) {
                        A2AV1 = adjustment1ResultsParmItem.Val;
                    }
                    var adjustment2ParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Adj/AdjOn/Adj2Meas", "I01")];
                    LoadPITextBox(adjustment2ParmItem, A2OV2Label, A2OV2TextBox);
                    if (adjustment2ParmItem != null) {
                        A2OV2 = adjustment2ParmItem.Val;
                    }
                    var adjustment2ResultsParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Adj/AdjOn/Adj2Res", "I01")];
                    LoadPITextBox(adjustment2ResultsParmItem, A2AV2Label, A2AV2TextBox);
                    if (adjustment2ResultsParmItem != null) {
                        A2AV2 = adjustment2ResultsParmItem.Val;
                    }
                }
                // The Con node controls the output condition. When it reads as off, the condition
                // and inverted controls collapse while A2CurrentOutputPanel stays visible. When it
                // is on, the current panel is shown and both digital output panels collapse.
                var conTreeItem = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Con", "I01")];
                LoadPTICombo(conTreeItem, A2OutputLabel, A2OutputCombo, PIComboType.IOComboBox);
                if ((conTreeItem.DefaultValue == "OFF") || (conTreeItem.DefaultValue == "LS_Off") || (conTreeItem.DefaultValue == "Unused") || (conTreeItem.DefaultValue == string.Empty)) {
                    A2OutputConditionLabel.Visibility = System.Windows.Visibility.Collapsed;
                    A2OutputInvertedLabel.Visibility = System.Windows.Visibility.Collapsed;
                    A2CurrentOutputPanel.Visibility = System.Windows.Visibility.Visible;
                    A2OutputConditionCombo.Visibility = System.Windows.Visibility.Collapsed;
                    A2OutputInvertedCombo.Visibility = System.Windows.Visibility.Collapsed;
                }
                else {
                    A2CurrentOutputPanel.Visibility = System.Windows.Visibility.Visible;
                    A2OutputConditionLabel.Visibility = System.Windows.Visibility.Visible;
                    A2OutputInvertedLabel.Visibility = System.Windows.Visibility.Visible;
                    A2OutputConditionCombo.Visibility = System.Windows.Visibility.Visible;
                    A2OutputInvertedCombo.Visibility = System.Windows.Visibility.Visible;
                    A2CurrentOutputPanel.Visibility = System.Windows.Visibility.Visible;
                    A2D1OutputPanel.Visibility = System.Windows.Visibility.Collapsed;
                    A2D2OutputPanel.Visibility = System.Windows.Visibility.Collapsed;
                    var conOnParmTreeItem = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Con/ConOn", "I01")];
                    // ConOn is null-checked before its items are walked, so a missing node only
                    // skips registering its items as edited.
                    if (DontSave && conOnParmTreeItem != null) {
                        foreach(ParmItem item in conOnParmTreeItem.ParmItems) {
                            if (item.Type != "Choice") {
                                AddParmToItemsEdited(item);
                            }
                        }
                    }
                    var conValParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Con/ConOn/MesgImp", "I01")];
                    // The condition combo uses IOEvent with no final argument, while the inverted
                    // combo uses Boolean with true.
                    LoadPIComboBox(conValParmItem, A2OutputConditionLabel, A2OutputConditionCombo, PIComboType.IOEvent);
                    var conSensParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/AOut/COut/Con/ConOn/Inv", "I01")];
                    LoadPIComboBox(conSensParmItem, A2OutputInvertedLabel, A2OutputInvertedCombo, PIComboType.Boolean, true);
                }
            }
        }
        /// <summary>
        /// Loads the BPresIn group. There is no top-level off check, so the OOS flag combo and the
        /// filter-mode combo are loaded every time this method runs.
        /// </summary>
        private void InitBodyPressure() {
            var BPOOSParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/OOS", "I01")];
            LoadPIComboBox(BPOOSParmItem, BPOOSLabel, BPOOSCombo, PIComboType.Boolean, true);
            var BPFilterModeParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/FilterMode", "I01")];
            LoadPIComboBox(BPFilterModeParmItem, BPFMLabel, BPFMCombo, PIComboType.Combo, true);
            var BPSMinVTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/VInMin", "I01")];
            // VInMin is loaded into its box even when null, and only the BPSMinV assignment is
            // guarded. VInMax, PInMin and PInMax are loaded only when present; otherwise their
            // label and box are hidden.
            LoadPITextBox(BPSMinVTextBoxParmItem, BPSMinVLabel, BPSMinVTextBox);
            if (BPSMinVTextBoxParmItem != null) {
                BPSMinV = BPSMinVTextBoxParmItem.Val;
            }
            var BPSMaxVTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/VInMax", "I01")];
            if (BPSMaxVTextBoxParmItem != null) {
                LoadPITextBox(BPSMaxVTextBoxParmItem, BPSMaxVLabel, BPSMaxVTextBox);
                BPSMaxV = BPSMaxVTextBoxParmItem.Val;
            }
            else {
                BPSMaxVLabel.Visibility = Visibility.Hidden;
                BPSMaxVTextBox.Visibility = Visibility.Hidden;
            }
            var BPSPVMinVTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/PInMin", "I01")];
            if (BPSPVMinVTextBoxParmItem != null) {
                // PInMin follows the same conversion steps as the analog set points.
                // SaveRefreshedParItems runs first, DataContext points at this control, the
                // property and box text get the preference-converted value, Tag holds the item,
                // and the label shows the converted unit.
                LoadPITextBox(BPSPVMinVTextBoxParmItem, BPSPVMinVLabel, BPSPVMinVTextBox, Meter);
                SaveRefreshedParItems(BPSPVMinVTextBoxParmItem);
                BPSPVMinVTextBox.DataContext = this;
                BPSPVMinV = ConvertParItemsFromPreference(BPSPVMinVTextBoxParmItem, Meter);
                BPSPVMinVTextBox.TextBoxText = ConvertParItemsFromPreference(BPSPVMinVTextBoxParmItem, Meter);
                BPSPVMinVTextBox.Tag = BPSPVMinVTextBoxParmItem;
                BPSPVMinVTextBox.TextBoxForeground = BPSPVMinVTextBoxParmItem.FontColor;
                BPSPVMinVTextBox.LabelText = ConvertParItemsLabelFromPreference(BPSPVMinVTextBoxParmItem, Meter);
            }
            else {
                BPSPVMinVTextBox.Visibility = Visibility.Hidden;
                BPSPVMinVLabel.Visibility = Visibility.Hidden;
            }
            var BPSPVMaxVTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/PInMax", "I01")];
            if (BPSPVMaxVTextBoxParmItem != null) {
                LoadPITextBox(BPSPVMaxVTextBoxParmItem, BPSPVMaxVLabel, BPSPVMaxVTextBox);
                SaveRefreshedParItems(BPSPVMaxVTextBoxParmItem);
                BPSPVMaxVTextBox.DataContext = this;
                BPSPVMaxV = ConvertParItemsFromPreference(BPSPVMaxVTextBoxParmItem, Meter);
                BPSPVMaxVTextBox.TextBoxText = ConvertParItemsFromPreference(BPSPVMaxVTextBoxParmItem, Meter);
                BPSPVMaxVTextBox.Tag = BPSPVMaxVTextBoxParmItem;
                BPSPVMaxVTextBox.TextBoxForeground = BPSPVMaxVTextBoxParmItem.FontColor;
                BPSPVMaxVTextBox.LabelText = ConvertParItemsLabelFromPreference(BPSPVMaxVTextBoxParmItem, Meter);
            }
            else {
                BPSPVMaxVTextBox.Visibility = Visibility.Hidden;
                BPSPVMaxVLabel.Visibility = Visibility.Hidden;
            }
            var BPLLMVTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/MMin", "I01")];
            // MMin and MMax are passed to LoadPITextBox unconditionally. If the parameter is
            // absent, its label and box are then hidden, so an absent limit ends up invisible
            // rather than empty.
            LoadPITextBox(BPLLMVTextBoxParmItem, BPLLMVLabel, BPLLMVTextBox);
            if (BPLLMVTextBoxParmItem != null) {
                SaveRefreshedParItems(BPLLMVTextBoxParmItem);
                BPLLMVTextBox.DataContext = this;
                BPLLMV = ConvertParItemsFromPreference(BPLLMVTextBoxParmItem, Meter);
                BPLLMVTextBox.TextBoxText = ConvertParItemsFromPreference(BPLLMVTextBoxParmItem, Meter);
                BPLLMVTextBox.Tag = BPLLMVTextBoxParmItem;
                BPLLMVTextBox.TextBoxForeground = BPLLMVTextBoxParmItem.FontColor;
                BPLLMVTextBox.LabelText = ConvertParItemsLabelFromPreference(BPLLMVTextBoxParmItem, Meter);
            }
            else {
                BPLLMVTextBox.Visibility = Visibility.Hidden;
                BPLLMVLabel.Visibility = Visibility.Hidden;
            }
            var BPULMVTextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/MMax", "I01")];
            LoadPITextBox(BPULMVTextBoxParmItem, BPULMVLabel, BPULMVTextBox);
            if (BPULMVTextBoxParmItem != null) {
                SaveRefreshedParItems(BPULMVTextBoxParmItem);
                BPULMVTextBox.DataContext = this;
                BPULMV = ConvertParItemsFromPreference(BPULMVTextBoxParmItem, Meter);
                BPULMVTextBox.TextBoxText = ConvertParItemsFromPreference(BPULMVTextBoxParmItem, Meter);
                BPULMVTextBox.Tag = BPULMVTextBoxParmItem;
                BPULMVTextBox.TextBoxForeground = BPULMVTextBoxParmItem.FontColor;
                BPULMVTextBox.LabelText = ConvertParItemsLabelFromPreference(BPULMVTextBoxParmItem, Meter);
            }
            else {
                BPULMVTextBox.Visibility = Visibility.Hidden;
                BPULMVLabel.Visibility = Visibility.Hidden;
            }
            // A null Adj node is treated the same as an off DefaultValue. For example, a group
            // without an Adj entry collapses all four adjustment pairs. LoadPTICombo is called
            // before this check, so it also receives the node when it is null.
            var BPATreeItem = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/Adj", "I01")];
            LoadPTICombo(BPATreeItem, BPAdjLabel, BPAdjCombo, PIComboType.IOComboBox);
            if ((BPATreeItem == null) || (BPATreeItem.DefaultValue == "OFF") || (BPATreeItem.DefaultValue == "LS_Off") || (BPATreeItem.DefaultValue == "Unused") || (BPATreeItem.DefaultValue == string.Empty)) {
                BPAV1Label.Visibility = System.Windows.Visibility.Collapsed;
                BPMV1Label.Visibility = System.Windows.Visibility.Collapsed;
                BPAV2Label.Visibility = System.Windows.Visibility.Collapsed;
                BPMV2Label.Visibility = System.Windows.Visibility.Collapsed;
                BPAV1TextBox.Visibility = System.Windows.Visibility.Collapsed;
                BPMV1TextBox.Visibility = System.Windows.Visibility.Collapsed;
                BPAV2TextBox.Visibility = System.Windows.Visibility.Collapsed;
                BPMV2TextBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            else {
                BPAV1Label.Visibility = System.Windows.Visibility.Visible;
                BPMV1Label.Visibility = System.Windows.Visibility.Visible;
                BPAV2Label.Visibility = System.Windows.Visibility.Visible;
                BPMV2Label.Visibility = System.Windows.Visibility.Visible;
                BPAV1TextBox.Visibility = System.Windows.Visibility.Visible;
                BPMV1TextBox.Visibility = System.Windows.Visibility.Visible;
                BPAV2TextBox.Visibility = System.Windows.Visibility.Visible;
                BPMV2TextBox.Visibility = System.Windows.Visibility.Visible;
                // When adjustment is on, each of the four points is loaded with Meter. When
                // present, it goes through SaveRefreshedParItems and receives preference-converted
                // values for its BPMV or BPAV property and its box text. When adjustment is off,
                // none of these properties is assigned and they keep their earlier values.
                var BPMV1TextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/Adj/AdjOn/Adj1Meas", "I01")];
                LoadPITextBox(BPMV1TextBoxParmItem, BPMV1Label, BPMV1TextBox, Meter);
                if (BPMV1TextBoxParmItem != null) {
                    SaveRefreshedParItems(BPMV1TextBoxParmItem);
                    BPMV1 = ConvertParItemsFromPreference(BPMV1TextBoxParmItem, Meter);
                    BPMV1TextBox.TextBoxText = ConvertParItemsFromPreference(BPMV1TextBoxParmItem, Meter);
                    BPMV1TextBox.Tag = BPMV1TextBoxParmItem;
                    BPMV1TextBox.TextBoxForeground = BPMV1TextBoxParmItem.FontColor;
                    BPMV1TextBox.LabelText = ConvertParItemsLabelFromPreference(BPMV1TextBoxParmItem, Meter);
                }
                var BPAV1TextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/Adj/AdjOn/Adj1Res", "I01")];
                LoadPITextBox(BPAV1TextBoxParmItem, BPAV1Label, BPAV1TextBox, Meter);
                if (BPAV1TextBoxParmItem != null) {
                    SaveRefreshedParItems(BPAV1TextBoxParmItem);
                    BPAV1 = ConvertParItemsFromPreference(BPAV1TextBoxParmItem, Meter);
                    BPAV1TextBox.TextBoxText = ConvertParItemsFromPreference(BPAV1TextBoxParmItem, Meter);
                    BPAV1TextBox.Tag = BPAV1TextBoxParmItem;
                    BPAV1TextBox.TextBoxForeground = BPAV1TextBoxParmItem.FontColor;
                    BPAV1TextBox.LabelText = ConvertParItemsLabelFromPreference(BPAV1TextBoxParmItem, Meter);
                }
                var BPMV2TextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/Adj/AdjOn/Adj2Meas", "I01")];
                LoadPITextBox(BPMV2TextBoxParmItem, BPMV2Label, BPMV2TextBox, Meter);
                if (BPMV2TextBoxParmItem != null) {
                    SaveRefreshedParItems(BPMV2TextBoxParmItem);
                    BPMV2 = ConvertParItemsFromPreference(BPMV2TextBoxParmItem, Meter);
                    BPMV2TextBox.TextBoxText = ConvertParItemsFromPreference(BPMV2TextBoxParmItem, Meter);
                    BPMV2TextBox.Tag = BPMV2TextBoxParmItem;
                    BPMV2TextBox.TextBoxForeground = BPMV2TextBoxParmItem.FontColor;
                    BPMV2TextBox.LabelText = ConvertParItemsLabelFromPreference(BPMV2TextBoxParmItem, Meter);
                }
                var BPAV2TextBoxParmItem = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.Utils.ConvertParNameToTagName("NGQIO/IOC/BPresIn/Adj/AdjOn/Adj2Res", "I01")];
                LoadPITextBox(BPAV2TextBoxParmItem, BPAV2Label, BPAV2TextBox, Meter);
                if (BPAV2TextBoxParmItem != null) {
                    SaveRefreshedParItems(BPAV2TextBoxParmItem);
                    BPAV2 = ConvertParItemsFromPreference(BPAV2TextBoxParmItem, Meter);
                    BPAV2TextBox.TextBoxText = ConvertParItemsFromPreference(BPAV2TextBoxParmItem, Meter);
                    BPAV2TextBox.Tag = BPAV2TextBoxParmItem;
                    BPAV2TextBox.TextBoxForeground = BPAV2TextBoxParmItem.FontColor;
                    BPAV2TextBox.LabelText = ConvertParItemsLabelFromPreference(BPAV2TextBoxParmItem, Meter);
                }
            }
        }
    }
}
