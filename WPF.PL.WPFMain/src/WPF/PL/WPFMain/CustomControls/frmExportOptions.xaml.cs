/*
 * Asks how a data log is exported to CSV: the delimiter (one character, txtDelim) and whether the
 * meter's parameters are written with the data (chkExportParams). OK needs a delimiter and ends
 * the dialog with true; Cancel ends it with false.
 */
using System.Windows;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.CustomControls
{
    public partial class frmExportOptions : SonicWindow
    {
        public frmExportOptions()
        {
            InitializeComponent();
            WindowType = "CloseOnly";
            WindowTitle = "Export";
            Title = "Export";
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (txtDelim.Text.Length == 0)
            {
                txtDelim.Focus();
                return;
            }
            DialogResult = true;
            Close();
        }
    }
}
