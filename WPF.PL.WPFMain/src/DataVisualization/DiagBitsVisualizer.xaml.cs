/*
 * Builds one fixed-width, bordered grid column for each measurement path of a sub-meter. Each
 * column holds a hyperlink whose text shows the path's Status through a converter and whose
 * tooltip shows its StatusDescription. Init must be called after construction to fill grdRoot.
 * Clicking a link opens a modal status report for the meter stored on that link, with the
 * sub-meter taken from the link's data context.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;
using PrireRia.Meters;
using PrireRia.Converters;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Interaction logic for DiagBitsVisualizer.xaml
    /// </summary>
    public partial class DiagBitsVisualizer : UserControl
    {
        /// <summary>
        /// Index of the next grid column to fill. It is kept across Init calls, so a second call
        /// appends more columns after the existing ones instead of starting again at 0.
        /// </summary>
        private int mNextColumn = 0;

        public DiagBitsVisualizer()
        {
            InitializeComponent();

        }

        public void Init(DataVisMeterView dvmv, SubMeter submeter, int colWidth)
        {
            foreach (Path path in submeter.Paths)
            {
                grdRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colWidth, GridUnitType.Pixel) });

                Label lblValue = new Label();
                lblValue.Padding = new Thickness(1, 1, 1, 1);

                Hyperlink lnk = new Hyperlink();
                TextBlock tbl = new TextBlock();
                lnk.Inlines.Add(tbl);
                lblValue.Content = lnk;

                Border brdValue = new Border();
                brdValue.BorderThickness = new Thickness(1, 1, 1, 1);
                brdValue.BorderBrush = Brushes.Black;
                brdValue.Padding = new Thickness(1, 1, 1, 1);
                brdValue.Margin = new Thickness(0, 5, 5, 0);
                brdValue.Child = lblValue;
                // The post-increment puts the first path in column 0, the second in column 1, and
                // so on, matching the column definitions added for each path.
                brdValue.SetValue(Grid.ColumnProperty, mNextColumn++);
                brdValue.Tag = path;

                // The binding sources the path object directly, so the tooltip follows the path's
                // own change notifications rather than the control's data context.
                Binding binding = new Binding("StatusDescription");
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                binding.Source = path;
                binding.Mode = BindingMode.OneWay;
                tbl.SetBinding(FrameworkElement.ToolTipProperty, binding);

                int diagTag;

                int.TryParse(path.PathDiagTag.Value.ToString(), out diagTag);

                binding = new Binding("Status");

                TagValueToErrorValueConverter converter = new TagValueToErrorValueConverter();
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                binding.Source = path;
                binding.Mode = BindingMode.OneWay;
                binding.ConverterParameter = "00000000";
                binding.Converter = converter;

                tbl.SetBinding(TextBlock.TextProperty, binding);
                
                // The meter rides in the link's Tag because the click handler has no other
                // reference to it; the sub-meter instead comes from the data context the link
                // inherits from its ancestors.
                lnk.Tag = dvmv.Meter;
                lnk.Click += new RoutedEventHandler(Link_Click);

                grdRoot.Children.Add(brdValue);
            }
        }

        /// <summary>
        /// This gets us to the status report window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Link_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The inherited data context must be a DataVisHomeScreenTextDisplay. Otherwise the
                // cast throws, and the catch below logs it, so the click does nothing.
                DataVisHomeScreenTextDisplay dvhs = (DataVisHomeScreenTextDisplay)((Hyperlink)sender).DataContext;
                SubMeter subMeter = dvhs.SubMeter;
                SonicMeter mtr = ((SonicMeter)((Hyperlink)sender).Tag);
                if (mtr != null)
                {
                    HealthCareDiag.HealthCare.FrmStatusReport fsr = new HealthCareDiag.HealthCare.FrmStatusReport(mtr, subMeter);
                    // ShowDialog blocks until the report window is closed.
                    fsr.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a bad cast, is logged and the click ends without a
                // window.
                Utils.WriteException(ex);
            }
        }
    }
}
