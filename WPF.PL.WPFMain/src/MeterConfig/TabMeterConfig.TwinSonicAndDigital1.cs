/*
 * Sets up the TwinSonic tab and the digital modes of output channel 1 from the parameter editor's
 * lookup tables. Each parameter is found by turning a slash path plus "I01" into a tag name with
 * Utils.ConvertParNameToTagName and indexing parmEditor.Parms.Listofparmitems for single items or
 * Listofparmtreeitems for groups. The item is then passed to a LoadPI or LoadPTI helper that fills
 * a label and a control, and some values are also copied into bound properties such as
 * TwinSonicTCPPort or A1D1Holding. InitDigital uses the DOut group's default value and the combo's
 * selected index to choose InitDigital1, InitDigital2 or InitDigital3, and each of these sets
 * panel visibility before loading its group. While DontSave is true, the non-Choice items of each
 * group that gets loaded are queued through AddParmToItemsEdited.
 */
using C1.WPF;
using C1.WPF.Docking;
using PrireRia.Parm;
using PrireRia.UserControls;
using PrireRia.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    using PrireRia.Parm;
    using System.Windows.Markup;
    using WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm;

    public partial class TabMeterConfig : UserControl, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Clicked TCP/IP
        /// </summary>
        private void TurnOnTwinSonicTCPIP(string tcpvalue)
        {
            // Errors in any step below are logged and swallowed, so a failure partway through
            // leaves the visibility changes already made in place.
            try
            {
                //Port
                TSTCPPortLabel.Visibility = Visibility.Visible;
                TSTCPPortTextbox.Visibility = Visibility.Visible;
                //Address
                TSTCPAddressLabel.Visibility = Visibility.Visible;
                TSTCPAddressTextbox.Visibility = Visibility.Visible;
                //Setting
                string source = "MeasAppl/Parameter/TwinSonic/Mode";
                // TurnOfMode gets the TwinSonic Mode path together with the value passed in. It
                // runs before the ComPort step, so an exception here skips clearing the COM port.
                TurnOfMode(source, tcpvalue);
                //Setting ComPort
                ParmItem oParamItemComPort = ((ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/ComPort", "I01")]);
                // The COM port parameter is only touched when the lookup returns an item.
                if (oParamItemComPort != null)
                {
                    // RemoveFromOParmEditor runs before Dr is cleared and AddToParmEditorToSave
                    // runs after it, so the item is handed back to the editor only with its Dr
                    // emptied.
                    RemoveFromOParmEditor(oParamItemComPort);
                    oParamItemComPort.Dr = string.Empty;
                    AddToParmEditorToSave(oParamItemComPort);
                }

            }
            catch (Exception ex)
            {
                // The caller is not told that the TCP/IP setup failed; only the log records it.
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the TwinSonic tab, fills its mode combo and loads four parameter text boxes. Any
        /// exception is logged and not rethrown.
        /// </summary>
        private void InitTwinSonic()
        {
            try
            {
                // When the TwinSonic group lookup yields null, the else branch collapses the tab
                // and nothing else is loaded.
                if (parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic", "I01")] != null)
                {
                    //Tab
                    this.TwinSonicTabItem.Visibility = Visibility.Visible;
                    //Labels
                    this.TwinSonicModeLbl.Content = "TwinSonic:";
                    this.TwinSonicModeLbl.FontWeight = FontWeights.Bold;
                    LoadTwinSonicComboBox(TwinSonicModeCB);
                    // The null-conditional chain gives null rather than false when any link is
                    // missing. Comparing with true sends that case to the else branch, so only a
                    // logged-in admin super user can change the mode.
                    if (parmEditor?.Parms?.LoggedInSuperUser?.IsAdmin == true)
                    {
                        TwinSonicModeCB.IsEnabled = true;
                    }
                    else
                    {
                        TwinSonicModeCB.IsEnabled = false;
                    }


                    // Each of the four boxes follows the same pattern. LoadPITextBox receives the
                    // item even when it is null, and only a non-null item sets the bound property,
                    // the font weight from RestartParm and the foreground from FontColor.
                    ParmItem oParmTCPPort = (ParmItem)parmEditor.Parms.Listofparmitems[(Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/TCPPort", "I01"))];
                    LoadPITextBox(oParmTCPPort, TSTCPPortLabel, TSTCPPortTextbox);
                    if (oParmTCPPort != null)
                    {
                        // Setting the property raises PropertyChanged for TwinSonicTCPPort with
                        // the parameter's Val.
                        TwinSonicTCPPort = oParmTCPPort.Val;
                        TSTCPPortTextbox.FontWeight = oParmTCPPort.RestartParm;
                        TSTCPPortTextbox.TextBoxForeground = oParmTCPPort.FontColor;
                    }


                    // The address comes from the TwinMeterTCPAddress parameter; its text box gets
                    // string validation in the constructor.
                    ParmItem oParmTCPAddress = (ParmItem)parmEditor.Parms.Listofparmitems[(Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/TwinMeterTCPAddress", "I01"))];
                    LoadPITextBox(oParmTCPAddress, TSTCPAddressLabel, TSTCPAddressTextbox);
                    if (oParmTCPAddress != null)
                    {
                        TwinSonicTCPAddress = oParmTCPAddress.Val;
                        TSTCPAddressTextbox.FontWeight = oParmTCPAddress.RestartParm;
                        TSTCPAddressTextbox.TextBoxForeground = oParmTCPAddress.FontColor;
                    }


                    ParmItem oParmTokenTimeout = (ParmItem)parmEditor.Parms.Listofparmitems[(Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/TokenTimeout", "I01"))];
                    LoadPITextBox(oParmTokenTimeout, TSTokenTimeoutLabel, TSTokenTimeoutTextbox);
                    if (oParmTokenTimeout != null)
                    {
                        TwinSonicTokenTimeout = oParmTokenTimeout.Val;
                        TSTokenTimeoutTextbox.FontWeight = oParmTokenTimeout.RestartParm;
                        TSTokenTimeoutTextbox.TextBoxForeground = oParmTokenTimeout.FontColor;
                    }


                    ParmItem oParmMeasPerCycle = (ParmItem)parmEditor.Parms.Listofparmitems[(Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/MeasPerCycle", "I01"))];
                    LoadPITextBox(oParmMeasPerCycle, TSMeasPerCycleLabel, TSMeasPerCycleTextbox);
                    if (oParmMeasPerCycle != null)
                    {
                        TwinSonicMeasPerCycle = oParmMeasPerCycle.Val;
                        TSMeasPerCycleTextbox.FontWeight = oParmMeasPerCycle.RestartParm;
                        TSMeasPerCycleTextbox.TextBoxForeground = oParmMeasPerCycle.FontColor;

                    }


                }
                else
                {
                    this.TwinSonicTabItem.Visibility = Visibility.Collapsed;
                }

            }
            catch (Exception ex)
            {
                // Logged and swallowed, so a failure partway through can leave the tab visible
                // with only some boxes loaded.
                Utils.WriteException(ex);
            }
        }

        /// <summary>
        /// There is no try/catch here, and the DOut group is used without a null check, so the
        /// group must exist or the exception reaches the caller.
        /// </summary>
        private void InitDigital()
        {
            
            AnalogSecond1Combo.Visibility = Visibility.Visible;
            AnalogSecond1Label.Visibility = Visibility.Visible;
            ParmTreeItem oParam = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut", "I01")];
            this.AnalogSecond1Label.Content = oParam.Name;
            this.AnalogSecond1Label.FontWeight = oParam.RestartParm;
            // LoadIOComboBox fills the choices, and the SelectedIndex it leaves behind drives the
            // branch further down.
            this.LoadIOComboBox(oParam, AnalogSecond1Combo, "");
            // Stores the group on the combo, in the same way the change handlers in this class
            // read the edited parameter from a combo's Tag.
            AnalogSecond1Combo.Tag = oParam;
            AnalogSecond1Combo.Foreground = oParam.FontColor;
            // An off-like default (OFF, Unused, LS_Off or empty) hides every channel 1 output
            // panel and tab, leaving only the mode combo and its label visible.
            if (oParam.DefaultValue == "OFF" || oParam.DefaultValue == "Unused" || oParam.DefaultValue == "Unused" ||
                oParam.DefaultValue == "LS_Off" || oParam.DefaultValue == string.Empty)
            {
                A1CurrentAdjGrid.Visibility = Visibility.Collapsed;
                A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
                CurrentOut1.Visibility = Visibility.Collapsed;
                AnalogSecond1Combo.Visibility = Visibility.Visible;
                AnalogSecond1Label.Visibility = Visibility.Visible;
                A1AdjTab.Visibility = Visibility.Collapsed;
                A1OutputTab.Visibility = Visibility.Collapsed;
                CurrentOut1.Visibility = Visibility.Collapsed;
                DigitalOut1.Visibility = Visibility.Collapsed;
                DigitalOutSecond1.Visibility = Visibility.Collapsed;
                AnalogTrigger1.Visibility = Visibility.Collapsed;
                return;
            }
            // These are collapsed for every digital mode before one mode is chosen.
            CurrentOut1.Visibility = Visibility.Collapsed;
            A1AdjTab.Visibility = Visibility.Collapsed;
            A1TrigOutputPanel.Visibility = Visibility.Collapsed;
            // Index 1 runs InitDigital1, index 2 runs InitDigital2 and index 3 runs InitDigital3.
            // With index 0, -1 or any other value, nothing more is set up.
            if (this.AnalogSecond1Combo.SelectedIndex == 1)
            {
                InitDigital1();
                return;
            }
            if (this.AnalogSecond1Combo.SelectedIndex == 2)
            {
                InitDigital2();
                return;
            }
            if (this.AnalogSecond1Combo.SelectedIndex == 3)
            {
                InitDigital3();
            }
        }

        /// <summary>
        /// Sets channel 1 up for the MesgOut mode. Only DigitalOut1 and the D1 panel stay visible,
        /// and then the MesgOut group's controls are loaded.
        /// </summary>
        private void InitDigital1()
        {
            this.A1CurrentAdjGrid.Visibility = Visibility.Collapsed;
            this.A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
            this.A1D1OutputPanel.Visibility = Visibility.Visible;
            this.A1D2OutputPanel.Visibility = Visibility.Collapsed;
            this.CurrentOut1.Visibility = Visibility.Collapsed;
            this.DigitalOut1.Visibility = Visibility.Visible;
            this.A1D1OutputPanel.Visibility = Visibility.Visible;
            this.DigitalOutSecond1.Visibility = Visibility.Collapsed;
            this.A1D2OutputPanel.Visibility = Visibility.Collapsed;
            this.AnalogTrigger1.Visibility = Visibility.Collapsed;
            this.A1TrigOutputPanel.Visibility = Visibility.Collapsed;

            // oParam is dereferenced only inside the DontSave block, so the MesgOut group must
            // exist whenever DontSave is true.
            ParmTreeItem oParam = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut", "I01")];
            // While DontSave is true, every non-Choice item in the group is queued as an edit, so
            // the group's current values are queued even if the user changes none of them.
            if (DontSave)
            {
                foreach (ParmItem item in oParam.ParmItems)
                {
                    if (item.Type != "Choice")
                    {
                        AddParmToItemsEdited(item);
                    }
                }
            }

            ParmItem A1D1Out = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/MesgImp", "I01")];
            this.LoadPIComboBox(A1D1Out, this.A1D1OutputAssignLabel, this.A1D1OutputAssignCombo, PIComboType.IOEvent, true);
            ParmItem A1D1OutMode = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/MesgOutMode", "I01")];
            this.LoadPIComboBox(A1D1OutMode, this.A1D1OutputModeLabel, this.A1D1OutputModeCombo, PIComboType.Combo, true);
            ParmItem oPin = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/Inv", "I01")];
            this.LoadPIComboBox(oPin, this.A1D1InvertedLabel, this.A1D1InvertedCombo, PIComboType.Boolean, true);
            ParmItem oPih = (ParmItem)this.parmEditor.Parms.Listofparmitems[(Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/HoldTi", "I01"))];
            // Of these controls, only the holding time is also copied into a bound property,
            // A1D1Holding, and only when the item exists.
            this.LoadPITextBox(oPih, this.A1D1HoldingLabel, this.A1D1HoldingTextBox, null);
            if (oPih != null)
            {
                this.A1D1Holding = oPih.Val;
            }
            ParmItem A1D1TestState = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/TestOutState", "I01")];
            this.LoadPIComboBox(A1D1TestState, this.A1D1TestStateLabel, this.A1D1TestStateCombo, PIComboType.Combo, true);
            ParmItem oPMode = (ParmItem)this.parmEditor.Parms.Listofparmitems[(Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/TestOutMode", "I01"))];
            // The test-mode radio buttons appear only when TestOutMode exists; otherwise the whole
            // panel is collapsed.
            if (oPMode != null)
            {
                this.A1D1TestRBLabel.Content = oPMode.Name;


                //RadioButtonOn
                A1D1TestOnRB.Tag = oPMode;
                // Both buttons first take their enabled state from the parameter's Enabled flag.
                A1D1TestOnRB.IsEnabled = oPMode.Enabled;
                //RadioButtonOff
                A1D1TestOffRB.Tag = oPMode;
                A1D1TestOffRB.IsEnabled = oPMode.Enabled;

                A1D1TestModeRadioButtonsPanel.Visibility = Visibility.Visible;
                //Current value of param
                List<object> pList = new List<object> { A1D1TestState, oPMode };

                // In the end the On button's Tag is a two-item list of the TestOutState item and
                // the mode item, while the Off button's Tag is the mode item alone. Code that
                // reads these Tags must handle the two different types.
                this.A1D1TestOnRB.Tag = pList;
                this.A1D1TestOffRB.Tag = oPMode;
                // Without a meter connection, both test buttons are disabled whatever the
                // parameter's Enabled flag says.
                if (!Meter.IsConnectedToMeter)
                {
                    A1D1TestOnRB.IsEnabled = false;
                    A1D1TestOffRB.IsEnabled = false;
                }
            }
            else
            {
                this.A1D1TestModeRadioButtonsPanel.Visibility = Visibility.Collapsed;
            }

            // The Con group fills its combo, and its default value decides whether the condition
            // controls appear. It is used without a null check, so it must exist.
            ParmTreeItem oParamCon = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/Con", "I01")];
            this.LoadPTICombo(oParamCon, A1D1OutputLabel, A1D1OutputCombo, PIComboType.IOComboBox);
            // An off-like condition keeps the D1 panel visible, hides the condition and inverted
            // controls, and returns before loading them.
            if (oParamCon.DefaultValue == "OFF" || oParamCon.DefaultValue == "Unused" ||
                oParamCon.DefaultValue == string.Empty || oParamCon.DefaultValue == "LS_Off")
            {
                this.A1OutputTab.Visibility = Visibility.Visible;
                this.A1D1OutputPanel.Visibility = Visibility.Visible;
                this.A1D2OutputPanel.Visibility = Visibility.Collapsed;
                this.A1TrigOutputPanel.Visibility = Visibility.Collapsed;
                this.A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
                this.A1D1OutputConditionCombo.Visibility = Visibility.Collapsed;
                this.A1D1OutputConditionLabel.Visibility = Visibility.Collapsed;
                this.A1D1OutputInvertedLabel.Visibility = Visibility.Collapsed;
                this.A1D1OutputInvertedCombo.Visibility = Visibility.Collapsed;
                return;
            }
            // A condition that is set shows the condition and inverted combos before their items
            // are loaded below.
            this.A1OutputTab.Visibility = Visibility.Visible;
            this.A1D1OutputPanel.Visibility = Visibility.Visible;
            this.A1D2OutputPanel.Visibility = Visibility.Collapsed;
            this.A1TrigOutputPanel.Visibility = Visibility.Collapsed;
            this.A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
            this.A1D1OutputConditionCombo.Visibility = Visibility.Visible;
            this.A1D1OutputConditionLabel.Visibility = Visibility.Visible;
            this.A1D1OutputInvertedLabel.Visibility = Visibility.Visible;
            this.A1D1OutputInvertedCombo.Visibility = Visibility.Visible;

            ParmTreeItem oPCon = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/Con/ConOn", "I01")];
            // Unlike the MesgOut group, ConOn is checked for null before its items are queued.
            if (DontSave && oPCon!=null)
            {
                foreach (ParmItem item in oPCon.ParmItems)
                {
                    if (item.Type != "Choice")
                    {
                        AddParmToItemsEdited(item);
                    }
                }
            }

            ParmItem oParamCondAssign = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/Con/ConOn/MesgImp", "I01")];
            // The condition assignment uses the IOEvent choices, like the MesgImp combo above, but
            // passes false as the last argument.
            LoadPIComboBox(oParamCondAssign, this.A1D1OutputConditionLabel, this.A1D1OutputConditionCombo, PIComboType.IOEvent, false);

            ParmItem oParamCondInv = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/MesgOut/Con/ConOn/Inv", "I01")];
            LoadPIComboBox(oParamCondInv, this.A1D1OutputInvertedLabel, this.A1D1OutputInvertedCombo, PIComboType.Boolean, true);
        }

        /// <summary>
        /// Sets channel 1 up for the TrigOut mode. Only AnalogTrigger1 and the trigger panel stay
        /// visible, and then the signal, mode, inversion and holding-time controls are loaded.
        /// </summary>
        private void InitDigital3()
        {
            this.A1CurrentAdjGrid.Visibility = Visibility.Collapsed;
            this.A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
            this.A1D1OutputPanel.Visibility = Visibility.Collapsed;
            this.A1D2OutputPanel.Visibility = Visibility.Collapsed;
            this.CurrentOut1.Visibility = Visibility.Collapsed;
            this.DigitalOut1.Visibility = Visibility.Collapsed;
            this.DigitalOutSecond1.Visibility = Visibility.Collapsed;
            this.AnalogTrigger1.Visibility = Visibility.Visible;
            this.A1TrigOutputPanel.Visibility = Visibility.Visible;
            // As in InitDigital1, the TrigOut group is dereferenced only while DontSave is true,
            // and then it must exist.
            ParmTreeItem oParam = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut", "I01")];
            if (DontSave)
            {
                foreach (ParmItem item in oParam.ParmItems)
                {
                    if (item.Type != "Choice")
                    {
                        AddParmToItemsEdited(item);
                    }
                }
            }
            ParmItem oParamSigI = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/SigImp", "I01")];
            this.LoadPIComboBox(oParamSigI, this.A1TriggerSigImpLabel, this.A1TriggerSigImpComboBox, PIComboType.IOSignal, true);
            ParmItem oParamSigOM = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/SigOutMode", "I01")];
            this.LoadPIComboBox(oParamSigOM, this.A1TriggerSigOutModeLabel, this.A1TriggerSigOutModeComboBox, PIComboType.Combo, true);
            ParmItem oPTrigInv = (ParmItem)this.parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/Inv", "I01")];
            this.LoadPIComboBox(oPTrigInv, this.A1TriggerInvLabel, this.A1TriggerInvComboBox, PIComboType.Boolean, true);
            ParmItem oPTrigHolding = (ParmItem)this.parmEditor.Parms.Listofparmitems[(Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/HoldTi", "I01"))];
            // Unlike InitDigital1, the holding time is only shown in its box and is not copied
            // into A1TriggerHoldTi.
            this.LoadPITextBox(oPTrigHolding, this.A1TriggerHoldTiLabel, this.A1TriggerHoldTiTextBox, null);

            ParmTreeItem pTrigCon = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/Con", "I01")];
            this.LoadPTICombo(pTrigCon, this.A1TrigOutputLabel, this.A1TrigOutputCombo, PIComboType.IOComboBox);
            // An off-like Con default keeps the trigger output combo visible, hides the condition
            // and inverted controls, and returns before loading them.
            if (pTrigCon.DefaultValue == "OFF" || pTrigCon.DefaultValue == "Unused" ||
                pTrigCon.DefaultValue == string.Empty || pTrigCon.DefaultValue == "LS_Off")
            {
                this.A1OutputTab.Visibility = Visibility.Visible;
                this.A1TrigOutputPanel.Visibility = Visibility.Visible;
                this.A1TrigOutputLabel.Visibility = Visibility.Visible;
                this.A1TrigOutputCombo.Visibility = Visibility.Visible;
                this.A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
                this.A1D1OutputPanel.Visibility = Visibility.Collapsed;
                this.A1D2OutputPanel.Visibility = Visibility.Collapsed;
                this.A1TrigOutputConditionLabel.Visibility = Visibility.Collapsed;
                this.A1TrigOutputConditionCombo.Visibility = Visibility.Collapsed;
                this.A1TrigOutputInvertedCombo.Visibility = Visibility.Collapsed;
                this.A1TrigOutputInvertedLabel.Visibility = Visibility.Collapsed;
                return;
            }
            // Otherwise all four condition controls are shown and then filled from the ConOn group
            // below.
            this.A1OutputTab.Visibility = Visibility.Visible;
            this.A1TrigOutputPanel.Visibility = Visibility.Visible;
            this.A1TrigOutputLabel.Visibility = Visibility.Visible;
            this.A1TrigOutputCombo.Visibility = Visibility.Visible;
            this.A1CurrentOutputPanel.Visibility = Visibility.Collapsed;
            this.A1D1OutputPanel.Visibility = Visibility.Collapsed;
            this.A1D2OutputPanel.Visibility = Visibility.Collapsed;
            this.A1TrigOutputConditionLabel.Visibility = Visibility.Visible;
            this.A1TrigOutputConditionCombo.Visibility = Visibility.Visible;
            this.A1TrigOutputInvertedCombo.Visibility = Visibility.Visible;
            this.A1TrigOutputInvertedLabel.Visibility = Visibility.Visible;

            ParmTreeItem oPCon = (ParmTreeItem)this.parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/Con/ConOn", "I01")];
            // The ConOn items are queued only while DontSave is true and only when the group
            // exists.
            if (DontSave && oPCon!=null)
            {
                foreach (ParmItem item in oPCon.ParmItems)
                {
                    if (item.Type != "Choice")
                    {
                        AddParmToItemsEdited(item);
                    }
                }
            }

            ParmItem oParamCondAssign = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/Con/ConOn/MesgImp", "I01")];
            LoadPIComboBox(oParamCondAssign, this.A1TrigOutputConditionLabel, this.A1TrigOutputConditionCombo, PIComboType.IOEvent, false);

            ParmItem oParamCondInv = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/AnDiOutCh1/DOut/TrigOut/Con/ConOn/Inv", "I01")];
            // The inversion combo uses the Boolean choices, the same as the trigger's own Inv
            // combo.
            LoadPIComboBox(oParamCondInv, this.A1TrigOutputInvertedLabel, this.A1TrigOutputInvertedCombo, PIComboType.Boolean, true);

        }


    }
}
