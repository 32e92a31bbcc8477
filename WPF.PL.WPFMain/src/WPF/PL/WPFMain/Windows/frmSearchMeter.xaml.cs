/*
 * Modal dialog that collects an address. Either the button or the Return key copies the text into
 * IpAdress, sets DialogResult true and closes, so callers read IpAdress after ShowDialog returns
 * true.
 */
using System.Windows;
using System.Windows.Input;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.Windows
{
  /// <summary>
  /// Interaction logic for frmSearchMeter.xaml
  /// </summary>
  public partial class frmSearchMeter : SonicWindow
  {
    /// <summary>
    /// Stays empty until confirmed and then holds the raw text, unvalidated.
    /// </summary>
    public string IpAdress;

    public frmSearchMeter()
    {
      IpAdress = string.Empty;
      InitializeComponent();    
      PrireRia.LanguageManagerEx mLanguage = FindResource("LangNew") as PrireRia.LanguageManagerEx;
      IPTextBox.Focus();
      SetWindowTitle(mLanguage.GetText("ButtonSearch"));
      WindowTitle = mLanguage.GetText("ButtonSearch");
      Title = mLanguage.GetText("ButtonSearch");
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      IpAdress = IPTextBox.Text;
      DialogResult = true;
      Close();    
    }

    private void IPTextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        IpAdress = IPTextBox.Text;
        DialogResult = true;
        Close();        
      }
    }
  }
}
