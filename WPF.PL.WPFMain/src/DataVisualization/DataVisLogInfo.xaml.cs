/*
 * Hosts an empty log information grid; the constructor only loads the XAML layout and attaches no
 * data or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using PrireRia;
using PrireRia.Utils;
using Utils = PrireRia.Utils.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public partial class DataVisLogInfo : UserControl
    {
        public DataVisLogInfo()
        {
            InitializeComponent();
        }
    }
}
