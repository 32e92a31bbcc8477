/*
 * Fills the meter configuration tab's body-temperature, COM1, COM2 and TwinSonic controls from the
 * parameter editor. Each parameter is looked up in the editor's item or tree-item list by a tag
 * name built from its path and "I01". The matching control is then bound to the item: its Tag
 * holds the item, and the label, enabled state, colour and weight come from it. Controls whose
 * item is missing are hidden or collapsed. Detail fields are hidden when the parent item's default
 * value is an off value. Picking a TwinSonic entry writes the new mode and port back through the
 * editor's save helpers, then rebuilds the COM1 and COM2 panels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Midafen.Languages;

using PrireRia.Utils;
using PrireRia.UserControls;

using WPF.PL.WPFMain.Windows.Main.MeterConfig.Parm;
using PrireRia.Parm;

using System.Text.RegularExpressions;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public partial class TabMeterConfig : UserControl
    {
        /// <summary>
        /// Initializes Body Temp based on default values of the device
        /// </summary>
        void InitBodyTemp()
        {
            // The cast accepts a null lookup result, and LoadPIComboBox hides the label and combo
            // in that case; the Boolean type fills the combo through LoadBoolComboBoxContent.
            ParmItem bt = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn/OOS", "I01")];
            LoadPIComboBox(bt, BTOOSLabel, BTOOSCombo, PIComboType.Boolean);

            ParmItem bt1 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn/FilterMode", "I01")];
            // Filter mode uses the generic Combo branch, so its choices come from
            // LoadComboBoxContent.
            LoadPIComboBox(bt1, BTFMLabel, BTFMCombo, PIComboType.Combo);

            // The adjust switch is a tree item, not a plain item, so it goes through LoadPTICombo.
            // A null tree item leaves that label and combo exactly as they were, because
            // LoadPTICombo has no hide branch.
            ParmTreeItem bt2 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn/Adj", "I01")];
            LoadPTICombo(bt2, BTAdjLabel, BTAdjCombo, PIComboType.IOComboBox);

            // The test reads DefaultValue, not the current selection, so the four adjust fields
            // follow the loaded default. The null test comes first and short-circuits, so
            // DefaultValue is never read on a null item; a null, "OFF", "LS_Off", "Unused" or
            // empty value collapses the fields and skips loading the adjust points.
            if (bt2 == null || bt2.DefaultValue == "OFF" || bt2.DefaultValue == "LS_Off" || bt2.DefaultValue == "Unused" || bt2.DefaultValue == string.Empty)
            {
                BTAV1Label.Visibility = System.Windows.Visibility.Collapsed;
                BTMV1Label.Visibility = System.Windows.Visibility.Collapsed;
                BTAV2Label.Visibility = System.Windows.Visibility.Collapsed;
                BTMV2Label.Visibility = System.Windows.Visibility.Collapsed;

                BTAV1TextBox.Visibility = System.Windows.Visibility.Collapsed;
                BTMV1TextBox.Visibility = System.Windows.Visibility.Collapsed;
                BTAV2TextBox.Visibility = System.Windows.Visibility.Collapsed;
                BTMV2TextBox.Visibility = System.Windows.Visibility.Collapsed;

                return; // Close if the mode is 'Off' because the properties don't need to show.
            }

            // Visibility is set back explicitly so that fields collapsed by the branch above on
            // any earlier call show again.
            BTAV1Label.Visibility = System.Windows.Visibility.Visible;
            BTMV1Label.Visibility = System.Windows.Visibility.Visible;
            BTAV2Label.Visibility = System.Windows.Visibility.Visible;
            BTMV2Label.Visibility = System.Windows.Visibility.Visible;

            BTAV1TextBox.Visibility = System.Windows.Visibility.Visible;
            BTMV1TextBox.Visibility = System.Windows.Visibility.Visible;
            BTAV2TextBox.Visibility = System.Windows.Visibility.Visible;
            BTMV2TextBox.Visibility = System.Windows.Visibility.Visible;

            // First adjust point, measured value (Meas pairs with the MV controls). LoadPITextBox
            // first writes the raw Val and a preference-based unit label. The block below then
            // calls SaveRefreshedParItems and replaces the shown text with the
            // preference-converted value, keeping the same converted text in the BTMV1 field.
            ParmItem bt3 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn/Adj/AdjOn/Adj1Meas", "I01")];
            LoadPITextBox(bt3, BTMV1Label, BTMV1TextBox, Meter);
            if (bt3 != null)
            {
                SaveRefreshedParItems(bt3);
                BTMV1 = ConvertParItemsFromPreference(bt3, Meter, 6);
                BTMV1TextBox.TextBoxText = ConvertParItemsFromPreference(bt3, Meter, 6);
                BTMV1TextBox.Tag = bt3;
                BTMV1TextBox.TextBoxForeground = bt3.FontColor;
                BTMV1TextBox.LabelText = ConvertParItemsLabelFromPreference(bt3, Meter);
            }

            // First adjust point, result value (Res pairs with the AV controls). Same sequence as
            // above, stored in BTAV1.
            ParmItem bt4 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn/Adj/AdjOn/Adj1Res", "I01")];
            LoadPITextBox(bt4, BTAV1Label, BTAV1TextBox, Meter);
            if (bt4 != null)
            {
                SaveRefreshedParItems(bt4);
                BTAV1 = ConvertParItemsFromPreference(bt4, Meter, 6);
                BTAV1TextBox.TextBoxText = ConvertParItemsFromPreference(bt4, Meter, 6);
                BTAV1TextBox.Tag = bt4;
                BTAV1TextBox.TextBoxForeground = bt4.FontColor;
                BTAV1TextBox.LabelText = ConvertParItemsLabelFromPreference(bt4, Meter);
            }
            // Second adjust point, measured value, stored in BTMV2 and shown in BTMV2TextBox.
            ParmItem bt5 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn/Adj/AdjOn/Adj2Meas", "I01")];
            LoadPITextBox(bt5, BTMV2Label, BTMV2TextBox, Meter);
            if (bt5 != null)
            {
                SaveRefreshedParItems(bt5);
                BTMV2 = ConvertParItemsFromPreference(bt5, Meter, 6);
                BTMV2TextBox.TextBoxText = ConvertParItemsFromPreference(bt5, Meter, 6);
                BTMV2TextBox.Tag = bt5;
                BTMV2TextBox.TextBoxForeground = bt5.FontColor;
                BTMV2TextBox.LabelText = ConvertParItemsLabelFromPreference(bt5, Meter);
            }
            // Second adjust point, result value, stored in BTAV2 and shown in BTAV2TextBox.
            ParmItem bt6 = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/IOC/BTempIn/Adj/AdjOn/Adj2Res", "I01")];
            LoadPITextBox(bt6, BTAV2Label, BTAV2TextBox, Meter);
            if (bt6 != null)
            {
                SaveRefreshedParItems(bt6);
                BTAV2 = ConvertParItemsFromPreference(bt6, Meter, 6);
                BTAV2TextBox.TextBoxText = ConvertParItemsFromPreference(bt6, Meter, 6);
                BTAV2TextBox.Tag = bt6;
                BTAV2TextBox.TextBoxForeground = bt6.FontColor;
                BTAV2TextBox.LabelText = ConvertParItemsLabelFromPreference(bt6, Meter);
            }
        }

        /// <summary>
        /// Binds one ParmItem to a label and combo box, then fills the combo's choices according to
        /// type. With setlabelname false the label keeps its existing content, but its weight is
        /// still taken from RestartParm. A null item hides both controls. Any exception is logged
        /// and swallowed, so controls may remain partly bound.
        /// </summary>
        void LoadPIComboBox(ParmItem pi, Label pilabel, ComboBox picombo, PIComboType type, bool setlabelname = true)
        {
            try
            {
                if (pi != null)
                {
                    if (setlabelname)
                        pilabel.Content = pi.Name;
                    pilabel.FontWeight = pi.RestartParm;
                    picombo.Tag = pi;
                    picombo.Foreground = pi.FontColor;
                    picombo.FontWeight = pi.RestartParm;
                    picombo.IsEnabled = pi.Enabled;
                    // Only the seven listed types fill the combo. Any other PIComboType value,
                    // IOComboBox included, leaves the items untouched after the common properties
                    // are set.
                    switch (type)
                    {
                        case PIComboType.Combo:
                            LoadComboBoxContent(pi, picombo);
                            break;
                        case PIComboType.PhyUnit:
                            LoadComboPhyUnitClass(pi, picombo);
                            break;
                        case PIComboType.Boolean:
                            LoadBoolComboBoxContent(pi, picombo);
                            break;
                        case PIComboType.PhyClass:
                            LoadComboPhyClass(pi, picombo);
                            break;
                        case PIComboType.IOEvent:
                            LoadIOEvent(picombo, pi);
                            break;
                        case PIComboType.IOSignal:
                            LoadIOSignal(picombo, pi);
                            break;
                        case PIComboType.IOEventR:
                            LoadIOEventR(picombo, pi);
                            break;
                    }
                }
                else
                {
                    // Hidden rather than Collapsed, so the missing parameter's controls still take
                    // up their place in the layout.
                    pilabel.Visibility = System.Windows.Visibility.Hidden;
                    picombo.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Tree-item counterpart of LoadPIComboBox. It sets no combo FontWeight, and it fills
        /// content only for IOComboBox; every other type gets the common properties only.
        /// </summary>
        void LoadPTICombo(ParmTreeItem pti, Label pilabel, ComboBox picombo, PIComboType type)
        {
            try
            {
                if (pti != null)
                {
                    pilabel.Content = pti.Name;
                    pilabel.FontWeight = pti.RestartParm;
                    picombo.Tag = pti;
                    picombo.Foreground = pti.FontColor;
                    picombo.IsEnabled = pti.Enabled;

                    if (type == PIComboType.IOComboBox)
                    {
                        // The combo's choices for the tree item come from LoadIOComboBox; the
                        // empty third argument is passed unchanged.
                        LoadIOComboBox(pti, picombo, "");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Binds a ParmItem to a label and a TextBoxUnit. Without a meter, the unit text comes from
        /// GetUnitName(pi, false); with one, it comes from the meter-aware preference conversion. A
        /// null item collapses both controls, so they take no layout space.
        /// </summary>
        void LoadPITextBox(ParmItem pi, Label pilabel, TextBoxUnit pitextbox, PrireRia.Meters.Meter meter = null)
        {
            try
            {
                if (pi != null)
                {
                    // The text box's bindings resolve against this tab, so tab properties are
                    // reachable from inside the control.
                    pitextbox.DataContext = this;
                    pilabel.Content = pi.Name;
                    pilabel.FontWeight = pi.RestartParm;
                    // Both TextBoxText and Text receive the raw Val; callers such as InitBodyTemp
                    // may overwrite TextBoxText afterwards with a converted value.
                    pitextbox.TextBoxText = pi.Val;
                    pitextbox.Text = pi.Val;
                    pitextbox.Tag = pi;
                    pitextbox.IsEnabled = pi.Enabled;
                    pitextbox.TextBoxForeground = pi.FontColor;
                    if (meter == null)
                    {
                        pitextbox.LabelText = GetUnitName(pi, false);
                    }
                    else
                    {
                        pitextbox.LabelText = ConvertParItemsLabelFromPreference(pi, meter);
                    }
                }
                else
                {
                    pitextbox.Visibility = System.Windows.Visibility.Collapsed;
                    pilabel.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Builds the COM1 panel. pti1 is not null-checked, so a missing COM1 tree item throws on
        /// the next line. The throw lands in the catch, leaving every later COM1 control in its
        /// earlier state.
        /// </summary>
        void InitCom1()
        {
            try
            {
                ParmTreeItem pti1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/COM1", "I01")];

                PC1Label.Content = pti1.Name;
                // The on/off combo is filled by LoadComComboBox for port number 1 before its
                // enabled state is decided.
                LoadComComboBox(PC1ComboBoxOnOff, 1);
                // Each null-conditional step makes a missing editor, parameter set or logged-in
                // user count as non-admin, so the on/off combo stays disabled.
                if (parmEditor?.Parms?.LoggedInSuperUser?.IsAdmin == true)
                {
                    PC1ComboBoxOnOff.IsEnabled = true;
                }
                else
                {
                    PC1ComboBoxOnOff.IsEnabled = false;
                }

                // An off default both disables and hides the whole settings grid. The return skips
                // loading the five serial settings, so those combos keep whatever they held
                // before.
                if (pti1.DefaultValue == "OFF" || pti1.DefaultValue == "LS_Off" || pti1.DefaultValue == "Unused" || pti1.DefaultValue == string.Empty)
                {
                    ComGrid1.IsEnabled = false;
                    ComGrid1.Visibility = System.Windows.Visibility.Hidden;
                    return; // Close if the mode is 'Off' because the properties don't need to show.
                }

                // Enabled and visible are restored explicitly, because an earlier call may have
                // switched the grid off in the branch above.
                ComGrid1.IsEnabled = true;
                ComGrid1.Visibility = System.Windows.Visibility.Visible;

                // The five serial settings, line mode, baud rate, data bits, parity and stop bits,
                // follow one pattern: bind the item and fill the combo from it. A missing item
                // hides only its combo box; the label beside it keeps its state.
                ParmItem pic1linemode = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM1/COM/LineMode", "I01")];
                if (pic1linemode != null)
                {
                    PC1LineModeBox.IsEnabled = pic1linemode.Enabled;
                    PC1LineModeLabel.Content = pic1linemode.Name;
                    PC1LineModeBox.Tag = pic1linemode;
                    PC1LineModeBox.Foreground = pic1linemode.FontColor;
                    LoadComboBoxContent(pic1linemode, PC1LineModeBox);
                }
                else
                    PC1LineModeBox.Visibility = System.Windows.Visibility.Hidden;


                ParmItem pic1baudrate = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM1/COM/Baudrate", "I01")];
                if (pic1baudrate != null)
                {
                    PC1BaudrateBox.IsEnabled = pic1baudrate.Enabled;
                    PC1Baudrate.Content = pic1baudrate.Name;
                    PC1BaudrateBox.Tag = pic1baudrate;
                    PC1BaudrateBox.Foreground = pic1baudrate.FontColor;
                    LoadComboBoxContent(pic1baudrate, PC1BaudrateBox);
                }
                else
                    PC1BaudrateBox.Visibility = System.Windows.Visibility.Hidden;


                ParmItem pic1databits = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM1/COM/DataBits", "I01")];
                if (pic1databits != null)
                {
                    PC1DataBitsBox.IsEnabled = pic1databits.Enabled;
                    PC1DataBits.Content = pic1databits.Name;
                    PC1DataBitsBox.Tag = pic1databits;
                    PC1DataBitsBox.Foreground = pic1databits.FontColor;
                    LoadComboBoxContent(pic1databits, PC1DataBitsBox);
                }
                else
                    PC1DataBitsBox.Visibility = System.Windows.Visibility.Hidden;


                ParmItem pic1parity = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM1/COM/Parity", "I01")];
                if (pic1parity != null)
                {
                    PC1ParityBox.IsEnabled = pic1parity.Enabled;
                    PC1Parity.Content = pic1parity.Name;
                    PC1ParityBox.Tag = pic1parity;
                    PC1ParityBox.Foreground = pic1parity.FontColor;
                    LoadComboBoxContent(pic1parity, PC1ParityBox);
                }
                else
                    PC1ParityBox.Visibility = System.Windows.Visibility.Hidden;


                ParmItem pic1stopbits = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM1/COM/StopBits", "I01")];
                if (pic1stopbits != null)
                {
                    PC1StopBitsBox.IsEnabled = pic1stopbits.Enabled;
                    PC1StopBits.Content = pic1stopbits.Name;
                    PC1StopBitsBox.Tag = pic1stopbits;
                    PC1StopBitsBox.Foreground = pic1stopbits.FontColor;
                    LoadComboBoxContent(pic1stopbits, PC1StopBitsBox);
                }
                else
                    PC1StopBitsBox.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Builds the COM2 panel with the same steps as InitCom1, for port number 2 and the COM2
        /// paths.
        /// </summary>
        void InitCom2()
        {
            try
            {
                ParmTreeItem pti1 = (ParmTreeItem)parmEditor.Parms.Listofparmtreeitems[Utils.ConvertParNameToTagName("NGQIO/COM2", "I01")];
                PC2Label.Content = pti1.Name;
                LoadComComboBox(PC2ComboBoxOnOff, 2);
                // Here only the logged-in user is null-conditional. A null parmEditor or Parms
                // throws and ends in the catch instead of counting as non-admin.
                if (parmEditor.Parms.LoggedInSuperUser?.IsAdmin ?? false)
                {
                    PC2ComboBoxOnOff.IsEnabled = true;
                }
                else
                {
                    PC2ComboBoxOnOff.IsEnabled = false;
                }

                // Same off-value test as COM1; the grid is disabled and hidden, and the serial
                // settings are not loaded.
                if (pti1.DefaultValue == "OFF" || pti1.DefaultValue == "LS_Off" || pti1.DefaultValue == "Unused" || pti1.DefaultValue == string.Empty)
                {
                    ComGrid2.IsEnabled = false;
                    ComGrid2.Visibility = System.Windows.Visibility.Hidden;


                    return; // Close if the mode is 'Off' because the properties don't need to show.
                }
                ComGrid2.IsEnabled = true;
                ComGrid2.Visibility = System.Windows.Visibility.Visible;
                ParmItem pic2linemode = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM2/COM/LineMode", "I01")];
                if (pic2linemode != null)
                {
                    PC2LineModeBox.IsEnabled = pic2linemode.Enabled;
                    PC2LineModeLabel.Content = pic2linemode.Name;
                    PC2LineModeBox.Tag = pic2linemode;
                    PC2LineModeBox.Foreground = pic2linemode.FontColor;
                    LoadComboBoxContent(pic2linemode, PC2LineModeBox);
                }
                else
                {
                    // Unlike COM1, a missing COM2 setting hides both its combo and its label, here
                    // and in the four settings below.
                    PC2LineModeBox.Visibility = System.Windows.Visibility.Hidden;
                    PC2LineModeLabel.Visibility = System.Windows.Visibility.Hidden;
                }


                ParmItem pic2baudrate = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM2/COM/Baudrate", "I01")];
                if (pic2baudrate != null)
                {
                    PC2BaudrateBox.IsEnabled = pic2baudrate.Enabled;
                    PC2Baudrate.Content = pic2baudrate.Name;
                    PC2BaudrateBox.Tag = pic2baudrate;
                    PC2BaudrateBox.Foreground = pic2baudrate.FontColor;
                    LoadComboBoxContent(pic2baudrate, PC2BaudrateBox);
                }
                else
                {
                    PC2BaudrateBox.Visibility = System.Windows.Visibility.Hidden;
                    PC2Baudrate.Visibility = System.Windows.Visibility.Hidden;
                }

                ParmItem pic2databits = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM2/COM/DataBits", "I01")];
                if (pic2databits != null)
                {
                    PC2DataBitsBox.IsEnabled = pic2databits.Enabled;
                    PC2DataBits.Content = pic2databits.Name;
                    PC2DataBitsBox.Tag = pic2databits;
                    PC2DataBitsBox.Foreground = pic2databits.FontColor;
                    LoadComboBoxContent(pic2databits, PC2DataBitsBox);
                }
                else
                {
                    PC2DataBitsBox.Visibility = System.Windows.Visibility.Hidden;
                    PC2DataBits.Visibility = System.Windows.Visibility.Hidden;
                }

                ParmItem pic2parity = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM2/COM/Parity", "I01")];
                if (pic2parity != null)
                {
                    PC2ParityBox.IsEnabled = pic2parity.Enabled;
                    PC2Parity.Content = pic2parity.Name;
                    PC2ParityBox.Tag = pic2parity;
                    PC2ParityBox.Foreground = pic2parity.FontColor;
                    LoadComboBoxContent(pic2parity, PC2ParityBox);
                }
                else
                {
                    PC2ParityBox.Visibility = System.Windows.Visibility.Hidden;
                    PC2Parity.Visibility = System.Windows.Visibility.Hidden;
                }

                ParmItem pic2stopbits = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("NGQIO/COM2/COM/StopBits", "I01")];
                if (pic2stopbits != null)
                {
                    PC2StopBitsBox.IsEnabled = pic2stopbits.Enabled;
                    PC2StopBits.Content = pic2stopbits.Name;
                    PC2StopBitsBox.Tag = pic2stopbits;
                    PC2StopBitsBox.Foreground = pic2stopbits.FontColor;
                    LoadComboBoxContent(pic2stopbits, PC2StopBitsBox);
                }
                else
                {
                    PC2StopBitsBox.Visibility = System.Windows.Visibility.Hidden;
                    PC2StopBits.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Runs the port and input initialisers in a fixed order. InitCom1 and InitCom2 log their
        /// own exceptions, so a failure there does not stop the later calls. This outer catch only
        /// sees exceptions the callees let through.
        /// </summary>
        void InitComPorts()
        {
            try
            {
                InitCom1();
                InitCom2();
                InitInternalSensors();
                InitAnalog();
                InitAnalog2();
                InitTwinSonic();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Rebuilds the TwinSonic selector. The order is Unassigned, one entry per COM port result,
        /// then TCP Client and TCP Server. The selection handler is detached first, so clearing and
        /// preselecting do not run TwinSonicCombo_SelectionChanged and write changes back. The
        /// finally block re-attaches it even after an exception, and the -= before it keeps exactly
        /// one subscription across repeated calls.
        /// </summary>
        void LoadTwinSonicComboBox(ComboBox cb)
        {
            try
            {
                cb.FontWeight = FontWeights.Bold;
                cb.SelectionChanged -= TwinSonicCombo_SelectionChanged;
                cb.Items.Clear();
                // Each entry's Tag is a (port digit, mode) tuple read back by the selection
                // handler. Unassigned carries an empty port string, is the default selection and
                // starts with the TCP fields collapsed.
                var noneTag = new Tuple<string, ETwinModes>(string.Empty, ETwinModes.Unassigned);
                var noneItem = new ComboBoxItem() { Tag = noneTag, Content = ((LanguageManager)mLanguage).GetText("Unassigned") };
                cb.Items.Add(noneItem);
                TSTCPPortLabel.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPPortTextbox.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPAddressLabel.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPAddressTextbox.Visibility = System.Windows.Visibility.Collapsed;
                cb.SelectedItem = noneItem;

                // The ComPort item's possible results are listed through its Ph. Any exception
                // here, a null item included, leaves only the Unassigned entry, and the finally
                // block still re-attaches the handler.
                ParmItem twinSonicCom = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/ComPort", "I01")];
                var portReslts = parmEditor.Parms.GetResultsByPh(twinSonicCom.Ph, true, "", false);
                foreach (ResultItem res in portReslts)
                {
                    if (res.Name == "Unassigned")
                    {
                        continue; // The custom 'Unassigned' item with an empty string is used instead
                    }

                    // Captures the single digit after "COM" in a result path. For example,
                    // "NGQIO.I01.COM2.COM.ComPort" yields "2", which adds a "COM2" entry tagged
                    // ("2", RS232). Paths that do not match are skipped.
                    Regex rx = new Regex(@"NGQIO.I01.COM([0-9]).COM.ComPort");
                    if (rx.IsMatch(res.PathName))
                    {
                        var portStr = rx.Match(res.PathName).Groups[1].ToString();
                        var portTag = new Tuple<string, ETwinModes>(portStr, ETwinModes.RS232);
                        var portItem = new ComboBoxItem() { Tag = portTag, Content = "COM" + portStr };
                        cb.Items.Add(portItem);

                        // A port entry is preselected when the ComPort item's Dr holds that
                        // result's path.
                        if (twinSonicCom.Dr == res.PathName)
                        {
                            cb.SelectedItem = portItem;
                        }
                    }
                }

                // The TCP entries are added after the ports and chosen by the Mode item's Val.
                // Because they are assigned later, a TCP mode overrides any port preselected above
                // and shows the TCP port and address fields.
                ParmItem twinSonicMode = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/Mode", "I01")];

                var tcpClientTag = new Tuple<string, ETwinModes>(string.Empty, ETwinModes.TCPClient);
                var tcpClientItem = new ComboBoxItem() { Tag = tcpClientTag, Content = "TCP Client" };
                cb.Items.Add(tcpClientItem);
                if (twinSonicMode.Val == "TWINSONIC_MODE_T_TWINSONIC_TCP_CLIENT_LR")
                {
                    cb.SelectedItem = tcpClientItem;
                    TSTCPPortLabel.Visibility = System.Windows.Visibility.Visible;
                    TSTCPPortTextbox.Visibility = System.Windows.Visibility.Visible;
                    TSTCPAddressLabel.Visibility = System.Windows.Visibility.Visible;
                    TSTCPAddressTextbox.Visibility = System.Windows.Visibility.Visible;
                }

                var tcpServerTag = new Tuple<string, ETwinModes>(string.Empty, ETwinModes.TCPServer);
                var tcpServerItem = new ComboBoxItem() { Tag = tcpServerTag, Content = "TCP Server" };
                cb.Items.Add(tcpServerItem);
                if (twinSonicMode.Val == "TWINSONIC_MODE_T_TWINSONIC_TCP_SERVER_LR")
                {
                    cb.SelectedItem = tcpServerItem;
                    TSTCPPortLabel.Visibility = System.Windows.Visibility.Visible;
                    TSTCPPortTextbox.Visibility = System.Windows.Visibility.Visible;
                    TSTCPAddressLabel.Visibility = System.Windows.Visibility.Visible;
                    TSTCPAddressTextbox.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            finally
            {
                // Runs whether or not loading failed, so the selector always reacts to user
                // changes afterwards.
                cb.SelectionChanged += TwinSonicCombo_SelectionChanged;
            }
        }

        /// <summary>
        /// Reads the (port, mode) tuple from the Tag of the newly selected item; an event with no
        /// added item does nothing. For RS232, TurnOffCommChanges runs on the parsed port before
        /// TurnOnTwinSonicCom assigns it, and a port string that is not an integer changes nothing.
        /// Every mode except Unassigned then rebuilds COM1 and COM2, so their panels show the
        /// updated settings.
        /// </summary>
        private void TwinSonicCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    Tuple<string, ETwinModes> val = (Tuple<string, ETwinModes>)((ComboBoxItem)e.AddedItems[0]).Tag;
                    switch (val.Item2)
                    {
                        case ETwinModes.Unassigned:
                            TurnOffTwinSonic();
                            break;
                        case ETwinModes.RS232:
                            if (int.TryParse(val.Item1, out int port))
                            {
                                TurnOffCommChanges(port);
                                TurnOnTwinSonicCom(val.Item1);
                            }
                            break;
                        case ETwinModes.TCPClient:
                            TurnOnTwinSonicTCPIP("TWINSONIC_MODE_T_TWINSONIC_TCP_CLIENT_LR");
                            break;
                        case ETwinModes.TCPServer:
                            TurnOnTwinSonicTCPIP("TWINSONIC_MODE_T_TWINSONIC_TCP_SERVER_LR");
                            break;
                    }
                    // Unassigned is left out, so turning TwinSonic off does not reload the COM
                    // panels.
                    if (val.Item2 == ETwinModes.RS232 || val.Item2 == ETwinModes.TCPClient || val.Item2 == ETwinModes.TCPServer)
                    {
                        InitCom1();
                        InitCom2();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Collapses the TCP fields, sets the TwinSonic mode to its off value through TurnOfMode
        /// and clears the ComPort item's Dr. The item is passed to RemoveFromOParmEditor before Dr
        /// changes and to AddToParmEditorToSave afterwards. A missing ComPort item skips that step
        /// but still switches the mode.
        /// </summary>
        void TurnOffTwinSonic()
        {
            try
            {
                TSTCPPortLabel.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPPortTextbox.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPAddressLabel.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPAddressTextbox.Visibility = System.Windows.Visibility.Collapsed;
                TurnOfMode("MeasAppl/Parameter/TwinSonic/Mode", "TWINSONIC_MODE_T_TWINSONIC_OFF_LR");
                ParmItem twinsonicCom = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/ComPort", "I01")];
                if (twinsonicCom != null)
                {
                    RemoveFromOParmEditor(twinsonicCom);
                    twinsonicCom.Dr = string.Empty;
                    AddToParmEditorToSave(twinsonicCom);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Switches TwinSonic to RS232 and points its ComPort at the result whose path contains
        /// "COM" followed by comde. With comde "2", the first result path containing "COM2" becomes
        /// Dr, and the loop stops there. If no path matches, Dr keeps its previous value, yet the
        /// item is still handed to AddToParmEditorToSave.
        /// </summary>
        void TurnOnTwinSonicCom(string comde)
        {
            try
            {
                TSTCPPortLabel.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPPortTextbox.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPAddressLabel.Visibility = System.Windows.Visibility.Collapsed;
                TSTCPAddressTextbox.Visibility = System.Windows.Visibility.Collapsed;
                TurnOfMode("MeasAppl/Parameter/TwinSonic/Mode", "TWINSONIC_MODE_T_TWINSONIC_RS232_LR");

                ParmItem twinSonicCom = (ParmItem)parmEditor.Parms.Listofparmitems[Utils.ConvertParNameToTagName("MeasAppl/Parameter/TwinSonic/ComPort", "I01")];
                if (twinSonicCom != null)
                {
                    RemoveFromOParmEditor(twinSonicCom);
                    var portReslts = GetResultItemsFromParmItem(twinSonicCom);
                    foreach (ResultItem res in portReslts)
                    {
                        if (res.PathName.Contains("COM" + comde))
                        {
                            twinSonicCom.Dr = res.PathName;
                            break;
                        }
                    }
                    AddToParmEditorToSave(twinSonicCom);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
    }
}
