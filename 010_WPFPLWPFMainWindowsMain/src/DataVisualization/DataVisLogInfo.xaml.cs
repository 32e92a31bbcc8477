/*
 * Hosts an empty log information grid; the constructor only loads the XAML layout and attaches no
 * data or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using IntelliSense.Common;
using PrireRia;
using PrireRia.Utils;
using PrireRia.AutocompleteText;
using PrireRia.Status;
using PrireRia.DataMgmt;
using PrireRia.DataMgmt.DB;
using WPF.PL.WPFMain.TestUtilUI;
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
