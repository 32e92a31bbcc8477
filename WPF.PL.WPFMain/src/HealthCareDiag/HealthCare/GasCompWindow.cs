/*
 * Shows a dialog for a gas composition. When the window loads, it fills the embedded gas
 * composition control from Meter and its last used composition. OK and Cancel close the dialog
 * with a true or false result, and any exception is logged.
 */
using PrireRia.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
    /// <summary>
    /// Interaction logic for GasCompWindow.xaml
    /// </summary>
    public partial class GasCompWindow : SonicWindow
    {
        public GasCompWindow()
        {
            InitializeComponent();
        }


        private void InitGasComp()
        {
            // The control receives both the Meter and its LastUsedGasComp as the starting values.
            processCondiditions.mHealthCare_GasComp.Init(Meter, Meter.LastUsedGasComp);
 
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // In WPF, setting DialogResult closes a window opened with ShowDialog. Otherwise
                // it throws InvalidOperationException, which the catch logs.
                this.DialogResult = true;

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DialogResult = false;

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void SonicWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on Loaded, after InitializeComponent has created the named XAML elements.
            InitGasComp();
        }

        
    }
}
