/*
 * A plain message window for the moments when the application's resources (language, styles)
 * are not there, e.g. when no language was found at start: a text, a title, a system icon and an
 * OK button. It uses nothing from the application resources.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace WPF.PL.WPFMain.CustomControls
{
    public partial class FrmMessage : Window
    {
        public FrmMessage(string message, string title, MessageIcons icon)
        {
            InitializeComponent();
            Title = title;
            txtMessage.Text = message;
            Icon systemicon = SystemIcons.Error;
            imgIcon.Source = Imaging.CreateBitmapSourceFromHIcon(systemicon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
