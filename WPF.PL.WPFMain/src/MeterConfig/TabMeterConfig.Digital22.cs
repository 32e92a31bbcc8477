/*
 * Sets up the second analog/digital output channel's part of the meter configuration tab so that
 * it shows the digital-output layout. It hides the current, first-digital and trigger panels and
 * then finds each channel parameter by converting its path with "I01" into a tag name. Each
 * parameter is bound to its combo box, text box or radio buttons through the tab's shared loaders.
 * The output-connection item's default value decides the rest: if it is off, unused or empty, only
 * the output selector is shown and the method returns early. Otherwise the condition and invert
 * controls are shown and their parameters are loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PrireRia.Parm;
using PrireRia.UserControls;
using PrireRia.Utils;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig {
    /// <summary>
    /// Interaction logic for TabMeterConfig.xaml
    /// </summary>
    public partial class TabMeterConfig : UserControl {

        #region Display Init

        /// <summary>
        /// Sets panel visibility first so the digital-output layout is in place before any
        /// parameter lookup. The later branches then change only the output-condition controls.
        /// </summary>
        private void InitDigital22() {

            A2CurrentAdjGrid.Visibility = Visibility.Collapsed;
            A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
            A2D1OutputPanel.Visibility = Visibility.Collapsed;

            A2D2OutputPanel.Visibility = Visibility.Visible;

            CurrentOut2.Visibility = Visibility.Collapsed;
            DigitalOut2.Visibility = Visibility.Collapsed;
            DigitalOutSecond2.Visibility = Visibility.Visible;
            AnalogTrigger2.Visibility = Visibility.Collapsed;
            A2TrigOutputPanel.Visibility = Visibility.Collapsed;


            // The foreach below reads pPhysAssign without a null check, so this lookup must return
            // a tree item whenever DontSave is true.
            var pPhysAssign = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut",
                                                                                                               "I01")];
            if (DontSave) {
                foreach (var p in pPhysAssign.ParmItems) {
                    // Only non-"Choice" items are passed to AddParmToItemsEdited. Choice-typed
                    // entries of the tree item are left out of the edited list.
                    if (p.Type != "Choice") {
                        AddParmToItemsEdited(p);
                    }
                }
            }

            var pPhyClass =
               (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/PhP",
                                                                                               "I01")];

            LoadPIComboBox(pPhyClass, A2D2PhysicalAssignLabel, A2D2PhysicalAssignCombo, PIComboType.PhyClass, true);


            var pVImp =
               (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/VImp",
                                                                                               "I01")];

            LoadPIComboBox(pVImp, A2D2OutputAssignLabel, A2D2OutputAssignCombo, PIComboType.IOEventR, true);

            var pInv =
               (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/Inv",
                                                                                               "I01")];

            LoadPIComboBox(pInv, A2D2InvertedLabel, A2D2InvertedCombo, PIComboType.Boolean, true);

            var pPulseValue =
             (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/Cp",
                                                                                             "I01")];

            // LoadPITextBox runs before the null check. The extra binding below is applied only
            // when the pulse-value item was found.
            LoadPITextBox(pPulseValue, A2D2PulseValueLabel, A2D2PulseValueTextBox, null);
            if (pPulseValue != null) {
                SaveRefreshedParItems(pPulseValue);

                // With DataContext set to this control, the text box can bind to this control's
                // properties. A2D2PulseValue and the visible text are both set from the same
                // conversion of the item, using Meter and the argument 6.
                A2D2PulseValueTextBox.DataContext = this;
                A2D2PulseValue = ConvertParItemsFromPreference(pPulseValue,
                    Meter, 6);
                A2D2PulseValueTextBox.TextBoxText = ConvertParItemsFromPreference(pPulseValue,
                    Meter, 6);
                // Tag keeps the ParmItem itself, so later code can get the parameter back from the
                // control.
                A2D2PulseValueTextBox.Tag = pPulseValue;
                A2D2PulseValueTextBox.TextBoxForeground = pPulseValue.FontColor;
                A2D2PulseValueTextBox.LabelText = ConvertParItemsLabelFromPreference(pPulseValue, Meter);
                A2D2PulseValueTextBox.InvalidateVisual();
            }


            var pPulseWidth =
             (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/PulseWidth",
                                                                                             "I01")];

            LoadPIComboBox(pPulseWidth, A2D2PulseWidthLabel, A2D2PulseWidthCombo, PIComboType.Combo, true);


            var pTestOutputMode =
             (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/TestOutMode",
                                                                                             "I01")];
            // When the test-mode item is missing, the whole radio-button panel is collapsed rather
            // than left showing unbound buttons.
            if (pTestOutputMode != null) {
                A2D2TestRBLabel.Content = pTestOutputMode.Name;
                A2D2TestOnRB.Tag = pTestOutputMode;
                A2D2TestOnRB.IsEnabled = pTestOutputMode.Enabled;
                A2D2TestOffRB.Tag = pTestOutputMode;
                A2D2TestOffRB.IsEnabled = pTestOutputMode.Enabled;
                A2D2TestModeRadioButtonsPanel.Visibility = Visibility.Visible;

                // The On button's Tag is replaced by a one-element List<object> wrapping the item,
                // which overrides the assignment a few lines up. The Off button keeps the bare
                // ParmItem. Code that reads these Tags therefore sees different types for the two
                // buttons.
                var onOff = new List<object> { pTestOutputMode };
                A2D2TestOnRB.Tag = onOff;
                A2D2TestOffRB.Tag = pTestOutputMode;
                // Without a live meter connection, both buttons are disabled even if the
                // parameter's Enabled flag is true.
                if (!Meter.IsConnectedToMeter) {
                    A2D2TestOnRB.IsEnabled = false;
                    A2D2TestOffRB.IsEnabled = false;
                }

            } else {
                A2D2TestModeRadioButtonsPanel.Visibility = Visibility.Collapsed;
            }
            var pPhyOutput =
             (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/Con",
                                                                                             "I01")];

            LoadPTICombo(pPhyOutput, A2D2OutputLabel, A2D2OutputCombo, PIComboType.IOComboBox);
            // The default values "OFF", "LS_Off", "Unused" and the empty string all count as no
            // physical output. For example, a DefaultValue of "Unused" shows only the output label
            // and combo, hides the condition and invert controls, and returns before the
            // conditional-output section loads. A null DefaultValue matches none of these
            // comparisons and falls through to the full layout.
            if (pPhyOutput.DefaultValue == "OFF" || pPhyOutput.DefaultValue == "LS_Off" ||
                pPhyOutput.DefaultValue == "Unused" || pPhyOutput.DefaultValue == string.Empty) {


                A2OutputTab.Visibility = Visibility.Visible;
                A2D2OutputPanel.Visibility = Visibility.Visible;
                A2D2OutputLabel.Visibility = Visibility.Visible;
                A2D2OutputCombo.Visibility = Visibility.Visible;


                A2D1OutputPanel.Visibility = Visibility.Collapsed;
                A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
                A2D2OutputConditionCombo.Visibility = Visibility.Collapsed;
                A2D2OutputConditionLabel.Visibility = Visibility.Collapsed;
                A2D1OutputConditionLabel.Visibility = Visibility.Collapsed;
                A2D1OutputConditionCombo.Visibility = Visibility.Collapsed;
                A2D2OutputInvertedCombo.Visibility = Visibility.Collapsed;
                A2D2OutputInvertedLabel.Visibility = Visibility.Collapsed;
                A2TrigOutputPanel.Visibility = Visibility.Collapsed;
                return;
            }
            // When an active output is selected, the condition and invert rows become visible
            // alongside the output selector. The first-digital, current and trigger panels stay
            // hidden.
            A2D2OutputPanel.Visibility = Visibility.Visible;
            A2D2OutputLabel.Visibility = Visibility.Visible;
            A2D2OutputCombo.Visibility = Visibility.Visible;
            A2OutputTab.Visibility = Visibility.Visible;
            A2D1OutputPanel.Visibility = Visibility.Collapsed;
            A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
            A2D2OutputConditionCombo.Visibility = Visibility.Visible;
            A2D2OutputConditionLabel.Visibility = Visibility.Visible;
            A2D2OutputInvertedCombo.Visibility = Visibility.Visible;
            A2D2OutputInvertedLabel.Visibility = Visibility.Visible;
            A2TrigOutputPanel.Visibility = Visibility.Collapsed;

            #region Conditional Output

            // This tree item is null-checked before its ParmItems are walked. A missing condition
            // node therefore only skips the edited-list registration.
            var pPhyCondOutput =
                (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName(
                                                                          "NGQIO/IOC/AnDiOutCh2/DOut/IOut/Con/ConOn",
                                                                          "I01")];
            if (DontSave) {
                if (pPhyCondOutput != null) {
                    foreach (var p in pPhyCondOutput.ParmItems) {
                        if (p.Type != "Choice") {
                            AddParmToItemsEdited(p);
                        }
                    }
                }

            }


            var pPhyCondOutputMode =
                (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName(
                                                                    "NGQIO/IOC/AnDiOutCh2/DOut/IOut/Con/ConOn/MesgImp",
                                                                                               "I01")];
            // The condition combo loads with PIComboType.IOEvent and passes false as the last
            // argument. The output-assign combo earlier uses IOEventR with true.
            LoadPIComboBox(pPhyCondOutputMode, A2D2OutputConditionLabel, A2D2OutputConditionCombo, PIComboType.IOEvent, false);
            var pPhyInvert =
            (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/IOut/Con/ConOn/Inv",
                                                                                            "I01")];
            // The invert flag under ConOn is loaded as a Boolean combo, separately from the
            // channel-level Inv item bound to A2D2InvertedCombo.
            LoadPIComboBox(pPhyInvert, A2D2OutputInvertedLabel, A2D2OutputInvertedCombo, PIComboType.Boolean, true);
            #endregion

        }
        #endregion
    }
}
