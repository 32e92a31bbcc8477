/*
 * Builds a grid of bold labels, each optionally followed by a bordered value label bound one-way
 * to a tag's Value, and lays them out in a single row or a single column. Init reads every list at
 * index i, so tags, sizes and string formats need at least as many entries as labels.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Interaction logic for TagSetTextVisualizer.xaml
    /// </summary>
    public partial class TagSetTextVisualizer : UserControl
    {
        /// <summary>
        /// Next grid row or column to fill; it is never reset, so a second Init call continues
        /// after the slots of the first.
        /// </summary>
        int mNextRowOrCol = 0;
        public TagSetTextVisualizer()
        {
            InitializeComponent();
        }
        public void Init(List<string> labels, List<PrireRia.ISS.WPFIssTag> tags, Orientation orientation, List<int> lstRowOrColumnSizes, List<string> stringFormats)
        {
            for (int i = 0; i < labels.Count; i++)
            {
                StackPanel spContainer = new StackPanel();
                spContainer.Orientation = System.Windows.Controls.Orientation.Horizontal;
                // Only a non-null label gets a grid slot and adds the panel to the grid; the tag's
                // border below goes into this same panel.
                if (labels[i] !=  null)
                {
                    Label lbl = new Label();
                    lbl.Content = labels[i];
                    lbl.FontWeight = FontWeights.Bold;
                    lbl.Margin = new Thickness(0, 0, 5, 0);
                    if (orientation == System.Windows.Controls.Orientation.Horizontal)
                    {
                        // Sizes are fixed pixels, e.g. sizes 120 and 80 in horizontal mode give
                        // columns 0 and 1 that are 120 and 80 pixels wide.
                        grdRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(lstRowOrColumnSizes[i], GridUnitType.Pixel) });
                        spContainer.SetValue(Grid.ColumnProperty, mNextRowOrCol++);
                    }
                    else
                    {
                        grdRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(lstRowOrColumnSizes[i], GridUnitType.Pixel) });
                        spContainer.SetValue(Grid.RowProperty, mNextRowOrCol++);
                    }
                    spContainer.Children.Add(lbl);
                    grdRoot.Children.Add(spContainer);
                }
                    if (tags[i] != null)
                {
                    // Binding to the tag's Value lets the label follow the value changes the tag
                    // reports, and the ContentStringFormat above formats the bound content.
                    Binding bTagValue = new Binding("Value");
                    bTagValue.Source = tags[i];
                    bTagValue.Mode = BindingMode.OneWay;
                    Label lblTag = new Label() { 
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch, 
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        ContentStringFormat = stringFormats[i]
                    };
                    Border b = new Border()
                    {
                        BorderThickness = new Thickness(1, 1, 1, 1),
                        BorderBrush = Brushes.Black,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        Padding = new Thickness(1, 1, 1, 1)
                    };
                    b.Margin = new Thickness(0, 5, 5, 0);
                    b.Child = lblTag;
                    lblTag.SetBinding(Label.ContentProperty, bTagValue);
                    spContainer.Children.Add(b);
                }
                else
                {
                    // With no tag, the slot counter advances once more, over an empty auto-sized slot.
                    if (orientation == System.Windows.Controls.Orientation.Horizontal)
                        grdRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    else
                        grdRoot.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    mNextRowOrCol++;
                }
                
 
            }
        }
    }
}
