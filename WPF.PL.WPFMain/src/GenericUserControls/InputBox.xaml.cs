/*
 * Shows a dialog window that binds to its own Prompt and Input properties by using itself as
 * DataContext. OK sets DialogResult to true, which is only valid when the window was opened with
 * ShowDialog.
 */
using System.Windows;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.Windows.Main.GenericUserControls
{
    /// <summary>
    /// Interaction logic for InputBox.xaml
    /// </summary>
    public partial class InputBox : SonicWindow
    {
        public string Prompt
        {
            get;
            set;
        }

        public string Input
        {
            get;
            set;
        }

        public InputBox()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }
    }
}
