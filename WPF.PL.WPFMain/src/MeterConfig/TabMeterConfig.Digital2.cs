/*
 * Sets up the digital output controls of the meter configuration tab for channel 1 (AnDiOutCh1)
 * and channel 2 (AnDiOutCh2). InitDigital20 fills channel 2's DOut selector. Unless the selector's
 * default value marks the output as off, unused or empty, it calls InitDigital21, InitDigital22 or
 * InitDigital23 according to the selected index. Each mode method collapses the other modes'
 * panels, finds its parameters by turning a path into a tag name with the "I01" argument, and
 * binds them through the shared LoadPIComboBox, LoadPITextBox and LoadPTICombo helpers. When
 * DontSave is set, the mode's non-Choice child items are registered as edited before loading. The
 * Con tree item's default value then decides whether the condition and inverted controls are shown
 * and loaded from the ConOn subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PrireRia.Parm;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class TabMeterConfig {
        /// <summary>
        /// Shows channel 2's trigger output and hides its current, first digital and second digital
        /// panels, then binds the TrigOut parameters and, if a condition is set, the ConOn ones.
        /// InitDigital20 reaches it when the selector index is 3, after it has collapsed
        /// A2TrigOutputPanel, so the visible setting here must come after that collapse.
        /// </summary>
        private void InitDigital23()
        {
            A2CurrentAdjGrid.Visibility = Visibility.Collapsed;
            A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
            A2D1OutputPanel.Visibility = Visibility.Collapsed;
            A2D2OutputPanel.Visibility = Visibility.Collapsed;


            // The chained assignment collapses all three other output sections in one statement;
            // only the trigger section is made visible below.
            CurrentOut2.Visibility =
                DigitalOut2.Visibility =
                DigitalOutSecond2.Visibility = Visibility.Collapsed;

            AnalogTrigger2.Visibility = Visibility.Visible;
            A2TrigOutputPanel.Visibility = Visibility.Visible;
            // The TrigOut node comes from the tree item list and is cast to ParmTreeItem, while
            // the leaf parameters below come from Listofparmitems and are cast to ParmItem.
            var digi = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut", "I01")];

            // With DontSave set, each child whose Type is not "Choice" goes through
            // AddParmToItemsEdited before any control is loaded; Choice children are left out.
            if (DontSave)
            {
                foreach (ParmItem pi in digi.ParmItems.Where(pi => pi.Type != "Choice"))
                    AddParmToItemsEdited(pi);
            }

            var imp = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/SigImp", "I01")];
            // Each LoadPIComboBox call pairs one parameter with its label and combo, and the
            // PIComboType argument selects the kind of list: IOSignal for the signal source, Combo
            // for the mode, Boolean for the inverted flag.
            LoadPIComboBox(imp, A2TriggerSigImpLabel, A2TriggerSigImpComboBox, PIComboType.IOSignal, true);

            var mode = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/SigOutMode", "I01")];
            LoadPIComboBox(mode, A2TriggerSigOutModeLabel, A2TriggerSigOutModeComboBox, PIComboType.Combo, true);

            var inv = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/Inv", "I01")];
            LoadPIComboBox(inv, A2TriggerInvLabel, A2TriggerInvComboBox, PIComboType.Boolean, true);

            var hold = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/HoldTi", "I01")];
            // The hold time is the only TrigOut value shown in a text box rather than a combo.
            LoadPITextBox(hold, A2TriggerHoldTiLabel, A2TriggerHoldTiTextBox);

            // Con is loaded as a tree item into the output combo with IOComboBox, and its
            // DefaultValue then picks one of the two layouts below.
            var outputt = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/Con", "I01")];
            LoadPTICombo(outputt, A2TrigOutputLabel, A2TrigOutputCombo, PIComboType.IOComboBox);
            // "Unused", "OFF", the empty string and "LS_Off" all mean no condition is set. In that
            // case the output combo stays visible, the condition and inverted controls are
            // collapsed, and ConOn is never read. For example, a DefaultValue of "LS_Off" takes
            // this branch, and any other string takes the else branch.
            if (outputt.DefaultValue == "Unused" || outputt.DefaultValue == "OFF" || outputt.DefaultValue == string.Empty || outputt.DefaultValue == "LS_Off")
            {
                A2OutputTab.Visibility = Visibility.Visible;
                A2TrigOutputPanel.Visibility = Visibility.Visible;
                A2TrigOutputLabel.Visibility = Visibility.Visible;
                A2TrigOutputCombo.Visibility = Visibility.Visible;
                A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
                A2D1OutputPanel.Visibility = Visibility.Collapsed;
                A2D2OutputPanel.Visibility = Visibility.Collapsed;

                A2TrigOutputConditionLabel.Visibility = Visibility.Collapsed;
                A2TrigOutputConditionCombo.Visibility = Visibility.Collapsed;
                A2TrigOutputInvertedCombo.Visibility = Visibility.Collapsed;
                A2TrigOutputInvertedLabel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The layout is the same as in the branch above, except that the condition and
                // inverted controls are shown and then filled from the ConOn subtree.
                A2OutputTab.Visibility = Visibility.Visible;
                A2TrigOutputPanel.Visibility = Visibility.Visible;
                A2TrigOutputLabel.Visibility = Visibility.Visible;
                A2TrigOutputCombo.Visibility = Visibility.Visible;
                A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
                A2D1OutputPanel.Visibility = Visibility.Collapsed;
                A2D2OutputPanel.Visibility = Visibility.Collapsed;

                A2TrigOutputConditionLabel.Visibility = Visibility.Visible;
                A2TrigOutputConditionCombo.Visibility = Visibility.Visible;
                A2TrigOutputInvertedCombo.Visibility = Visibility.Visible;
                A2TrigOutputInvertedLabel.Visibility = Visibility.Visible;

                // Unlike TrigOut above, ConOn is null-checked before its children are marked
                // edited; when it is null only the marking is skipped, and the two loads below
                // still run.
                var cond = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/Con/ConOn", "I01")];
                if (DontSave && cond != null)
                {
                    foreach (ParmItem pi in cond.ParmItems.Where(p => p.Type != "Choice"))
                        AddParmToItemsEdited(pi);
                }

                var imp1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/Con/ConOn/MesgImp", "I01")];
                // The condition combo is filled as IOEvent and, unlike the other combo loads here,
                // is called without the trailing true argument.
                LoadPIComboBox(imp1, A2TrigOutputConditionLabel, A2TrigOutputConditionCombo, PIComboType.IOEvent);
                var inv1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/TrigOut/Con/ConOn/Inv", "I01")];
                LoadPIComboBox(inv1, A2TrigOutputInvertedLabel, A2TrigOutputInvertedCombo, PIComboType.Boolean, true);
            }
        }

        /// <summary>
        /// Configures channel 1's second digital mode (the A1D2 controls). It shows
        /// DigitalOutSecond1 and the A1D2 panel and collapses the current, first digital and
        /// trigger sections. It then binds the IOut parameters, the pulse value, the test mode
        /// buttons and the output condition.
        /// </summary>
        private void InitDigital2()
        {
            A1CurrentAdjGrid.Visibility = Visibility.Collapsed;
            A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
            A1D1OutputPanel.Visibility = Visibility.Collapsed;
            A1D2OutputPanel.Visibility = Visibility.Visible;


            // Both the current and the first digital section are collapsed in one chained
            // assignment before the second digital section is shown.
            CurrentOut1.Visibility =
            DigitalOut1.Visibility = Visibility.Collapsed;
            DigitalOutSecond1.Visibility = Visibility.Visible;

            AnalogTrigger1.Visibility = Visibility.Collapsed;
            A1TrigOutputPanel.Visibility = Visibility.Collapsed;

            // The IOut node supplies the children that are marked edited when DontSave is set; as
            // in the other modes, Choice children are skipped.
            var digi = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut", "I01")];

            if (DontSave)
            {
                foreach (ParmItem pi in digi.ParmItems.Where(pi => pi.Type != "Choice"))
                    AddParmToItemsEdited(pi);
            }

            var phy = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/PhP", "I01")];
            // The physical assignment uses the PhyClass list and the output assignment uses
            // IOEventR; the inverted flag is a Boolean combo as in the other modes.
            LoadPIComboBox(phy, A1D2PhysicalAssignLabel, A1D2PhysicalAssignCombo, PIComboType.PhyClass, true);

            var vImp = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/VImp", "I01")];
            LoadPIComboBox(vImp, A1D2OutputAssignLabel, A1D2OutputAssignCombo, PIComboType.IOEventR, true);

            var inv = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/Inv", "I01")];
            LoadPIComboBox(inv, A1D2InvertedLabel, A1D2InvertedCombo, PIComboType.Boolean, true);

            var pulse = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/Cp", "I01")];
            // LoadPITextBox binds the pulse value first, and the block below then refills the same
            // text box.
            LoadPITextBox(pulse, A1D2PulseValueLabel, A1D2PulseValueTextBox);

            // When the pulse item exists, SaveRefreshedParItems is called on it and the box's
            // DataContext is set to this tab. Both A1D2PulseValue and the shown text come from
            // ConvertParItemsFromPreference with Meter and 6, and the label text comes from
            // ConvertParItemsLabelFromPreference. InvalidateVisual then forces WPF to redraw the
            // box with the new foreground, text and label.
            if(pulse != null)
            {
                SaveRefreshedParItems(pulse);
                A1D2PulseValueTextBox.DataContext = this;
                A1D2PulseValue = ConvertParItemsFromPreference(pulse, Meter, 6);
                A1D2PulseValueTextBox.TextBoxText = ConvertParItemsFromPreference(pulse, Meter, 6);
                A1D2PulseValueTextBox.Tag = pulse;

                A1D2PulseValueTextBox.TextBoxForeground = pulse.FontColor;
                A1D2PulseValueTextBox.LabelText = ConvertParItemsLabelFromPreference(pulse, Meter);
                A1D2PulseValueTextBox.InvalidateVisual();
            }

            var pulseW = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/PulseWidth", "I01")];
            LoadPIComboBox(pulseW, A1D2PulseWidthLabel, A1D2PulseWidthCombo, PIComboType.Combo, true);

            // TestOutMode is optional; when the lookup gives null the whole radio button panel is
            // collapsed instead.
            var outTestMode = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/TestOutMode", "I01")];
            if (outTestMode != null)
            {
                A1D2TestRBLabel.Content = outTestMode.Name;
                // Both radio buttons first take the item as Tag and their enabled state from its
                // Enabled flag, and the label shows the item's Name.
                A1D2TestOnRB.Tag = outTestMode;
                A1D2TestOnRB.IsEnabled = outTestMode.Enabled;
                A1D2TestOffRB.Tag = outTestMode;
                A1D2TestOffRB.IsEnabled = outTestMode.Enabled;
                A1D2TestModeRadioButtonsPanel.Visibility = Visibility.Visible;
                var testState = new List<object> { outTestMode };

                // The final Tags differ in shape. The On button holds a one-element list with the
                // test mode item, and the Off button holds the item itself, so code reading these
                // Tags has to handle both.
                A1D2TestOnRB.Tag = testState;
                A1D2TestOffRB.Tag = outTestMode;

                // Without a meter connection both buttons are disabled, whatever the item's
                // Enabled flag said.
                if (!Meter.IsConnectedToMeter)
                {
                    A1D2TestOnRB.IsEnabled = false;
                    A1D2TestOffRB.IsEnabled = false;
                }
            }
            else
            {
                A1D2TestModeRadioButtonsPanel.Visibility = Visibility.Collapsed;
            }


            // The Con tree item fills the A1D2 output combo, and its DefaultValue selects the
            // layout below.
            var output = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/Con", "I01")];
            LoadPTICombo(output, A1D2OutputLabel, A1D2OutputCombo, PIComboType.IOComboBox);

            // The no-condition values are the same four as in the other modes. Besides the A1D2
            // condition and inverted controls, this branch also collapses the A1D1 condition
            // controls and the trigger panel, so nothing from another channel 1 mode stays
            // visible.
            if (output.DefaultValue == "Unused" || output.DefaultValue == "OFF" || output.DefaultValue == string.Empty || output.DefaultValue == "LS_Off")
            {
                A1OutputTab.Visibility = Visibility.Visible;
                A1D2OutputPanel.Visibility = Visibility.Visible;
                A1D2OutputLabel.Visibility = Visibility.Visible;
                A1D2OutputCombo.Visibility = Visibility.Visible;
                A1D1OutputPanel.Visibility = Visibility.Collapsed;
                A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
                A1D2OutputConditionCombo.Visibility = Visibility.Collapsed;
                A1D2OutputConditionLabel.Visibility = Visibility.Collapsed;
                A1D1OutputConditionLabel.Visibility = Visibility.Collapsed;
                A1D1OutputConditionCombo.Visibility = Visibility.Collapsed;
                A1D2OutputInvertedCombo.Visibility = Visibility.Collapsed;
                A1D2OutputInvertedLabel.Visibility = Visibility.Collapsed;
                A1TrigOutputPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                // A real condition is set, so the A1D2 condition and inverted controls are shown
                // and filled from ConOn, while the first digital, current and trigger panels stay
                // collapsed.
                A1D2OutputPanel.Visibility = Visibility.Visible;
                A1D2OutputLabel.Visibility = Visibility.Visible;
                A1D2OutputCombo.Visibility = Visibility.Visible;
                A1OutputTab.Visibility = Visibility.Visible;
                A1D1OutputPanel.Visibility = Visibility.Collapsed;
                A1CurrentOutputPanel.Visibility = Visibility.Collapsed;

                A1D2OutputConditionCombo.Visibility = Visibility.Visible;
                A1D2OutputConditionLabel.Visibility = Visibility.Visible;
                A1D2OutputInvertedCombo.Visibility = Visibility.Visible;
                A1D2OutputInvertedLabel.Visibility = Visibility.Visible;
                A1TrigOutputPanel.Visibility = Visibility.Collapsed;

                // ConOn is null-checked only around the marking of its children; the MesgImp and
                // Inv lookups below run either way.
                var cond = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/Con/ConOn", "I01")];
                if (DontSave && cond != null)
                {
                    foreach (ParmItem pi in cond.ParmItems.Where(p => p.Type != "Choice"))
                        AddParmToItemsEdited(pi);
                }

                var imp1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/Con/ConOn/MesgImp", "I01")];
                LoadPIComboBox(imp1, A1D2OutputConditionLabel, A1D2OutputConditionCombo, PIComboType.IOEvent);
                var inv1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/IOut/Con/ConOn/Inv", "I01")];
                LoadPIComboBox(inv1, A1D2OutputInvertedLabel, A1D2OutputInvertedCombo, PIComboType.Boolean, true);
            }
        }

        /// <summary>
        /// Fills channel 2's DOut selector and decides which output section, if any, appears. The
        /// label takes the node's Name, RestartParm is applied directly as the label's FontWeight,
        /// and the combo takes the node's FontColor.
        /// </summary>
        private void InitDigital20()
        {
            AnalogSecond2Combo.Visibility = Visibility.Visible;
            AnalogSecond2Label.Visibility = Visibility.Visible;
            var pito = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut", "I01")];

            AnalogSecond2Label.Content = pito.Name;
            AnalogSecond2Label.FontWeight = pito.RestartParm;
            // LoadIOComboBox fills the selector from the node with an empty string as its third
            // argument, and the node is kept in Tag for later use by the combo's code.
            LoadIOComboBox(pito, AnalogSecond2Combo, string.Empty);
            AnalogSecond2Combo.Tag = pito;

            AnalogSecond2Combo.Foreground = pito.FontColor;

            // "OFF", "LS_Off", "Unused" or an empty default means channel 2's output is not in
            // use. The adjust and output tabs and all four output sections are collapsed, and only
            // the selector and its label stay visible.
            if (pito.DefaultValue == "OFF" || pito.DefaultValue == "LS_Off" || pito.DefaultValue == "Unused" || pito.DefaultValue == "Unused" || pito.DefaultValue == string.Empty)
            {
                //Collapse output, as this led is not being used...
                A2CurrentAdjGrid.Visibility = Visibility.Collapsed;
                A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
                CurrentOut2.Visibility = Visibility.Collapsed;
                AnalogSecond2Combo.Visibility = Visibility.Visible;
                AnalogSecond2Label.Visibility = Visibility.Visible;
                A2AdjTab.Visibility = Visibility.Collapsed;
                A2OutputTab.Visibility = Visibility.Collapsed;
                CurrentOut2.Visibility =
                    DigitalOut2.Visibility =
                    DigitalOutSecond2.Visibility =
                    AnalogTrigger2.Visibility = Visibility.Collapsed;
            }
            else
            {
                // When an output mode is set, the current section, adjust tab and trigger panel
                // are collapsed first. The mode method called next then turns on only what it
                // needs.
                CurrentOut2.Visibility = Visibility.Collapsed;
                A2AdjTab.Visibility = Visibility.Collapsed;
                A2TrigOutputPanel.Visibility = Visibility.Collapsed;

                // The selected index picks the mode: 1 calls InitDigital21, 2 calls InitDigital22
                // and 3 calls InitDigital23. For index 0 or any other value, only the collapses
                // above take effect.
                if (AnalogSecond2Combo.SelectedIndex == 1)
                    InitDigital21();
                else if (AnalogSecond2Combo.SelectedIndex == 2)
                    InitDigital22();
                else if (AnalogSecond2Combo.SelectedIndex == 3)
                    InitDigital23();

            }
        }

        /// <summary>
        /// Configures channel 2's message output (the A2D1 controls). It shows DigitalOut2 and the
        /// first digital panel and collapses the current, second digital and trigger sections. It
        /// then binds the MesgOut parameters, holding time, test state, test mode buttons and
        /// output condition. InitDigital20 calls it when the selector index is 1.
        /// </summary>
        private void InitDigital21()
        {

            A2CurrentAdjGrid.Visibility = Visibility.Collapsed;
            A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
            A2D1OutputPanel.Visibility = Visibility.Visible;
            A2D2OutputPanel.Visibility = Visibility.Collapsed;


            CurrentOut2.Visibility = Visibility.Collapsed;
            DigitalOut2.Visibility = Visibility.Visible;
            A2D1OutputPanel.Visibility = Visibility.Visible;
            DigitalOutSecond2.Visibility = Visibility.Collapsed;
            A2D2OutputPanel.Visibility = Visibility.Collapsed;

            AnalogTrigger2.Visibility = Visibility.Collapsed;
            A2TrigOutputPanel.Visibility = Visibility.Collapsed;

            // The MesgOut node supplies the children that are marked edited when DontSave is set.
            var digi = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut", "I01")];

            if (DontSave)
            {
                foreach (ParmItem pi in digi.ParmItems.Where(pi => pi.Type != "Choice"))
                    AddParmToItemsEdited(pi);
            }

            var assign = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/MesgImp", "I01")];
            // The assignment combo uses IOEvent, the same list type that the condition combos use.
            LoadPIComboBox(assign, A2D1OutputAssignLabel, A2D1OutputAssignCombo, PIComboType.IOEvent, true);

            var mode = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/MesgOutMode", "I01")];
            LoadPIComboBox(mode, A2D1OutputModeLabel, A2D1OutputModeCombo, PIComboType.Combo, true);

            var inv = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/Inv", "I01")];
            LoadPIComboBox(inv, A2D1InvertedLabel, A2D1InvertedCombo, PIComboType.Boolean, true);

            var hold = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/HoldTi", "I01")];
            // Besides filling the text box, the hold time's raw Val is copied into A2D1Holding,
            // but only when the item exists.
            LoadPITextBox(hold, A2D1HoldingLabel, A2D1HoldingTextBox);
            if(hold != null)
            A2D1Holding = hold.Val;

            // The test state combo is loaded on its own and is also added to the On button's Tag
            // list below.
            var state = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/TestOutState", "I01")];
            LoadPIComboBox(state, A2D1TestStateLabel, A2D1TestStateCombo, PIComboType.Combo, true);

            var testModeDigAnal2 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/TestOutMode", "I01")];
            // As in channel 1, the test mode radio buttons are shown only when TestOutMode exists;
            // otherwise their panel is collapsed.
            if (testModeDigAnal2 != null)
            {
                A2D1TestRBLabel.Content = testModeDigAnal2.Name;
                A2D1TestOnRB.Tag = testModeDigAnal2;
                A2D1TestOnRB.IsEnabled = testModeDigAnal2.Enabled;
                A2D1TestOffRB.Tag = testModeDigAnal2;
                A2D1TestOffRB.IsEnabled = testModeDigAnal2.Enabled;
                A2D1TestModeRadioButtonsPanel.Visibility = Visibility.Visible;
                // Here the On button's list holds two items, the test state item and then the test
                // mode item, in that order, while the Off button again holds just the test mode
                // item.
                var testState = new List<object>{state, testModeDigAnal2};

                A2D1TestOnRB.Tag = testState;
                A2D1TestOffRB.Tag = testModeDigAnal2;


                // Without a meter connection both radio buttons are disabled, whatever the item's
                // Enabled flag said.
                if (!Meter.IsConnectedToMeter)
                {
                    A2D1TestOnRB.IsEnabled = false;
                    A2D1TestOffRB.IsEnabled = false;
                }
            }
            else
            {
                A2D1TestModeRadioButtonsPanel.Visibility = Visibility.Collapsed;
            }

            // The Con tree item fills the A2D1 output combo, and its DefaultValue picks the layout
            // below.
            var output = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/Con", "I01")];
            LoadPTICombo(output, A2D1OutputLabel, A2D1OutputCombo, PIComboType.IOComboBox);

            // The same four no-condition values are tested in a different order with the same
            // result. The first digital panel stays visible, and its condition and inverted
            // controls are collapsed.
            if (output.DefaultValue == "Unused" || output.DefaultValue == "LS_Off" || output.DefaultValue == "OFF" || output.DefaultValue == string.Empty)
            {
                A2OutputTab.Visibility = Visibility.Visible;
                A2D1OutputPanel.Visibility = Visibility.Visible;
                A2D2OutputPanel.Visibility = Visibility.Collapsed;
                A2TrigOutputPanel.Visibility = Visibility.Collapsed;
                A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
                A2D1OutputConditionCombo.Visibility = Visibility.Collapsed;
                A2D1OutputConditionLabel.Visibility = Visibility.Collapsed;
                A2D1OutputInvertedLabel.Visibility = Visibility.Collapsed;
                A2D1OutputInvertedCombo.Visibility = Visibility.Collapsed;
            }
            else
            {
                // With a condition set, the condition and inverted controls are shown, the other
                // channel 2 panels are collapsed, and the ConOn parameters are loaded below.
                A2OutputTab.Visibility = Visibility.Visible;
                A2D1OutputPanel.Visibility = Visibility.Visible;
                A2D2OutputPanel.Visibility = Visibility.Collapsed;
                A2TrigOutputPanel.Visibility = Visibility.Collapsed;
                A2CurrentOutputPanel.Visibility = Visibility.Collapsed;
                A2D1OutputConditionCombo.Visibility = Visibility.Visible;
                A2D1OutputConditionLabel.Visibility = Visibility.Visible;
                A2D1OutputInvertedLabel.Visibility = Visibility.Visible;
                A2D1OutputInvertedCombo.Visibility = Visibility.Visible;

                // ConOn's non-Choice children are marked edited only when DontSave is set and the
                // lookup returned a node.
                var cond = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/Con/ConOn", "I01")];
                if (DontSave && cond != null)
                {
                    foreach (ParmItem pi in cond.ParmItems.Where(p => p.Type != "Choice"))
                        AddParmToItemsEdited(pi);
                }

                var imp1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/Con/ConOn/MesgImp", "I01")];
                LoadPIComboBox(imp1, A2D1OutputConditionLabel, A2D1OutputConditionCombo, PIComboType.IOEvent);
                var inv1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh2/DOut/MesgOut/Con/ConOn/Inv", "I01")];
                LoadPIComboBox(inv1, A2D1OutputInvertedLabel, A2D1OutputInvertedCombo, PIComboType.Boolean, true);
            }
        }

    }
}
