/*
 * Builds a grid of bold name labels and bordered live value cells inside the control's root grid,
 * laid out along one axis. Both Init overloads place cells through the shared mNextRowOrCol
 * counter, so repeated calls keep adding columns or rows after the ones already placed. The
 * ParmSetItem overload walks the item tree recursively. For each leaf that passes the optional
 * name filter, it adds a name cell, a value cell or both, and binds every value cell to a new tag
 * accumulator kept in Accumulators.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Interaction logic for PSITextVisualizer.xaml
    /// </summary>
    public partial class PSITextVisualizer : UserControl
    {

        Midafen.Languages.LanguageManager mLanguage;
        /// <summary>
        /// Index of the next free grid column or row. Each added cell takes the current value and
        /// increments it, and nothing here resets it.
        /// </summary>
        int mNextRowOrCol = 0;

        #region Accumulators
        
        /// <summary>
        /// Every accumulator created for a value cell is appended here, in the same order the value
        /// cells are added to the grid.
        /// </summary>
        public List<EvdeNia.WPFIssTagAccumulator> Accumulators { get; private set; }

        #endregion

        public PSITextVisualizer()
        {
            this.InitializeComponent();

            mLanguage = Application.Current.Resources["LangNew"] as PrireRia.LanguageManagerEx;
            Accumulators = new List<EvdeNia.WPFIssTagAccumulator>();
        }

        #region Public Methods

        /// <summary>
        /// Adds one fixed-size column (horizontal) or row (vertical) per label, each holding a bold
        /// label centered across the axis; an empty list adds nothing.
        /// </summary>
        public void Init(List<String> labels, Orientation orientation, int colRowSize)
        {
            foreach (String lbl in labels)
            {
                Label text = new Label() { Content = lbl, Padding = new Thickness(1, 1, 1, 1) };
                
                if (orientation == Orientation.Horizontal)
                {
                    text.Margin = new Thickness(0, 0, 10, 0);
                    // Each cell is colRowSize pixels wide, so with colRowSize 80, three labels add
                    // 240 pixels of columns.
                    grdRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colRowSize, GridUnitType.Pixel) });
                    text.SetValue(Grid.ColumnProperty, mNextRowOrCol++);
                    text.HorizontalAlignment = HorizontalAlignment.Center;
                } else {
                    text.Margin = new Thickness(0, 0, 0, 10);
                    grdRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(colRowSize, GridUnitType.Pixel) });
                    text.SetValue(Grid.RowProperty, mNextRowOrCol++);
                    text.VerticalAlignment = VerticalAlignment.Center;
                }
                text.FontWeight = FontWeights.Bold;
                grdRoot.Children.Add(text);
            }
        }

        /// <summary>
        /// A leaf item becomes up to two cells, and an item with children is replaced by its
        /// descendants. With bUseLabels true and bLabelsOnly false each leaf takes two cells, so
        /// three leaves laid out horizontally add six columns. filter is a regular expression
        /// matched against leaf names.
        /// </summary>
        public void Init(ParmSetItem psi, Orientation orientation, int colRowSize, bool bUseLabels, bool bLabelsOnly,string stringFormat, string filter = null)
        {
            Regex filterRegex = null;
            if (filter != null)
            {
                // Only the pattern string is passed down the recursion, so it is compiled again at
                // every level; an invalid pattern throws here.
                filterRegex = new Regex(filter);
            }

            // A leaf is an item whose Items is null, shown without checking the filter, or whose
            // Items is empty and whose name matches the filter (any name when no filter is given).
            // An empty item that fails the filter reaches the else branch, where the loop over its
            // empty list adds nothing.
            if (psi.Items == null || (psi.Items.Count == 0 && (filterRegex == null || filterRegex.IsMatch(psi.Name))))
            {

                if (bUseLabels == true)
                {
                    Label lbl = new Label() { Content = psi.Name, Padding = new Thickness(1, 1, 1, 1) };
                    if (orientation == Orientation.Horizontal)
                    {
                        lbl.Margin = new Thickness(0, 0, 10, 0);
                        grdRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colRowSize, GridUnitType.Pixel) });
                        lbl.SetValue(Grid.ColumnProperty, mNextRowOrCol++);
                    }
                    else
                    {
                        lbl.Margin = new Thickness(0, 0, 0, 10);
                        grdRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(colRowSize, GridUnitType.Pixel) });
                        lbl.SetValue(Grid.RowProperty, mNextRowOrCol++);
                    }
                    lbl.FontWeight = FontWeights.Bold;
                    grdRoot.Children.Add(lbl);
                }

                // When only names are wanted the value cell is skipped, and no accumulator is
                // created for this leaf.
                if (bLabelsOnly == false)
                {
                    Label lblValue = new Label() { Padding = new Thickness(1, 1, 1, 1), Name = "lblValue" };
                    Border lblValueBorder = new Border() { BorderThickness = new Thickness(1, 1, 1, 1), BorderBrush = Brushes.Black, Padding = new Thickness(1, 1, 1, 1) };
                    lblValueBorder.Margin = new Thickness(0, 5, 5, 0);
                    lblValueBorder.Child = lblValue;

                    // bind to the tag value/accumulator, assign to content
                    EvdeNia.WPFIssTagAccumulator tagaccum = new EvdeNia.WPFIssTagAccumulator(psi.TagView.Tag, "TV_" + psi.TagView.Tag.Name, 1, true, 1f);
                    // Content follows the accumulator's Average property one way, passed through
                    // the error-value converter with N2 as its parameter.
                    Binding myBinding = new Binding("Average");
                    PrireRia.Converters.TagValueToErrorValueConverter tagConverter = new PrireRia.Converters.TagValueToErrorValueConverter();
                    myBinding.Source = tagaccum;
                    myBinding.Converter = tagConverter;
                    myBinding.ConverterParameter = "N2";
    
                    Accumulators.Add(tagaccum);

                    myBinding.Mode = BindingMode.OneWay;
                    // The label then applies stringFormat to whatever the converter returns.
                    lblValue.ContentStringFormat = stringFormat;
                    lblValue.SetBinding(Label.ContentProperty, myBinding);

                    // now a binding for the foreground coloring, alarm or not
                    Binding myColorBinding = new Binding("Average");
                    PrireRia.Converters.TagValueToColorConverter tagColorConverter = new PrireRia.Converters.TagValueToColorConverter();
                    myColorBinding.Source = tagaccum;
                    myColorBinding.Converter = tagColorConverter;
                    myColorBinding.Mode = BindingMode.OneWay;
                    // Foreground is bound to the same Average, so the text color updates together
                    // with the value.
                    lblValue.SetBinding(Label.ForegroundProperty, myColorBinding);


                    // The border, not the label inside it, is the grid child, so the grid position
                    // is set on the border.
                    if (orientation == Orientation.Horizontal)
                    {
                        grdRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(colRowSize, GridUnitType.Pixel) });
                        lblValueBorder.SetValue(Grid.ColumnProperty, mNextRowOrCol++);
                    }
                    else
                    {
                        grdRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(colRowSize, GridUnitType.Pixel) });
                        lblValueBorder.SetValue(Grid.RowProperty, mNextRowOrCol++);
                    }
                    grdRoot.Children.Add(lblValueBorder);
                }
            }
            else
            {
                // Children are laid out in list order with the same settings and share this
                // control's counter, so a whole tree flattens into one line of cells.
                foreach (ParmSetItem newpsi in psi.Items)
                {
                    Init(newpsi, orientation, colRowSize, bUseLabels, bLabelsOnly, stringFormat, filter);
                }
            }
        }
        #endregion
    }
}
