/*
 * Declares two nested enums used by the meter configuration tab, the static routed UI commands
 * that its controls bind to by name, and two small UI helpers. One helper copies the current meter
 * IP address into its text box and the other shows a localized battery-reset notice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.MeterBody;
using WPF.PL.WPFMain.Windows.Main.MeterConfig.Gain;
using PrireRia.ISS;
using PrireRia.Utils;
using PrireRia.Parm;
using WPF.PL.WPFMain.CustomControls;
using PrireRia.UserControls;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for TabMeterConfig.xaml
    /// </summary>
    public partial class TabMeterConfig : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Each member has an explicit number, so casting a stored integer always gives the same
        /// mode, and a field left at its default reads as Unassigned (0).
        /// </summary>
        public enum ETwinModes
        {
            Unassigned = 0,
            RS232 = 1,
            TCPClient = 2,
            TCPServer = 3
        }

        /// <summary>
        /// Passed to LoadPIComboBox to choose how a combo box is filled. The frequency output
        /// setup, for example, uses PhyClass for the physical assignment combo and IOEventR for the
        /// output assignment combo.
        /// </summary>
        public enum PIComboType
        {
            Combo = 0,
            PhyUnit = 1,
            Boolean = 2,
            PhyClass = 3,
            IOEvent = 4,
            IOEventR = 5,
            IOSignal = 6,
            IOComboBox = 7
        }
            
        #region - command statements -

        // Display information for Load Configuration command
        public static RoutedUICommand cmdLoadConfiguration = new RoutedUICommand("Load Configuration", "cmdLoadConfiguration",
                                                                        typeof(TabMeterConfig));
        // Display information for Save Configuration command
        public static RoutedUICommand cmdSaveConfiguration = new RoutedUICommand("Save Configuration", "cmdSaveConfiguration",
                                                                        typeof(TabMeterConfig));
        // Display information for Correction command
        public static RoutedUICommand cmdShowCorrection = new RoutedUICommand("Correction", "cmdShowCorrection",
                                                                        typeof(TabMeterConfig));
        // Display information for Gain command
        public static RoutedUICommand cmdShowGain = new RoutedUICommand("Gain", "cmdShowGain",
                                                               typeof(TabMeterConfig));
        // Display information for General command
        public static RoutedUICommand cmdShowGeneral = new RoutedUICommand("General", "cmdShowGeneral",
                                                               typeof(TabMeterConfig));
        // Display information for IO command
        public static RoutedUICommand cmdShowIO = new RoutedUICommand("IO", "cmdShowIO",
                                                               typeof(TabMeterConfig));
        // Display information for Limits command
        public static RoutedUICommand cmdShowLimits = new RoutedUICommand("Limits", "cmdShowLimits",
                                                               typeof(TabMeterConfig));
        // Display information for Meter Body command
        public static RoutedUICommand cmdShowMeterBody = new RoutedUICommand("Meter Body", "cmdShowMeterBody",
                                                               typeof(TabMeterConfig));
        // Display information for Signal command
        public static RoutedUICommand cmdShowSignal = new RoutedUICommand("Signal", "cmdShowSignal",
                                                               typeof(TabMeterConfig));
        #endregion

        /// <summary>
        /// Copies MeterIPAddress into tbIpAddress. Because it writes a WPF control property, it has
        /// to run on the UI thread.
        /// </summary>
        private void UpdateIpAddressText()
        {
            tbIpAddress.Text = MeterIPAddress;
        }

        /// <summary>
        /// Shows a modal OK-only dialog. Both the body and the header are looked up in mLanguage by
        /// key, so the wording follows the active language.
        /// </summary>
        private void ShowResetBatteryMessage()
        {
            MidafenMessageBox.ShowDialog(mLanguage.GetText("ResetBatteryMessage"), mLanguage.GetText("ResetBatteryHeader"), MessageBoxButton.OK);
        }
    }
}
