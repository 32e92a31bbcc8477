/*
 * The About box of the main window: the program's name, version and copyright, read from the
 * program's assembly, with the window title and button text in the chosen language.
 */
using System.Reflection;
using System.Windows;
using PrireRia;
using WPF.PL.WPFMain.Styles;

namespace WPF.PL.WPFMain.Windows.Main
{
    public partial class FrmAbout : SonicWindow
    {
        public FrmAbout(LanguageManagerEx language)
        {
            InitializeComponent();
            WindowType = "CloseOnly";
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyProductAttribute product = (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            lblProduct.Content = product != null ? product.Product : assembly.GetName().Name;
            lblVersion.Content = assembly.GetName().Version.ToString();
            lblCopyright.Content = copyright != null ? copyright.Copyright : string.Empty;
            string title = language.GetText("About");
            WindowTitle = title;
            Title = title;
            btnOK.Content = language.GetText("ButtonOK");
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
