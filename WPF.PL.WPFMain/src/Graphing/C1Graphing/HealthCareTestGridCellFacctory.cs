/*
 * Custom FlexGrid cell factory that colours status text in one column and grows columns and rows
 * to fit each cell's rendered text. The grid calls ApplyCellStyles for each cell it styles, so
 * column widths and row heights ratchet upward as cells are styled. Recolouring happens before the
 * measurement step.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.WPF.FlexGrid;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    public class HealthCareTestGridCellFacctory : CellFactory
    {
        /// <summary>
        /// Zero-based grid column index whose data-cell text is matched against status words.
        /// </summary>
        private const int OutcomeColumn = 6;

        public override void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
        {
            int col = range.Column;
            int row = range.Row;

            TextBlock child = bdr.Child as TextBlock;
            if (col == OutcomeColumn && cellType == CellType.Cell && child != null)
            {
                // Starts from the existing brush, so text matching none of the cases keeps its
                // current colour.
                Brush fontColour = child.Foreground;
                // Matching is exact and case-sensitive; "Passed" or text with extra spaces falls
                // through unchanged.
                switch (child.Text)
                {
                    case "PASSED":
                        fontColour = Brushes.Green;
                        break;

                    case "WARNING":
                        fontColour = Brushes.Yellow;
                        break;

                    case "FAILED":
                        fontColour = Brushes.Red;
                        break;

                    case "NOTPERFORMED":
                        fontColour = Brushes.Gray;
                        break;
                }
                child.Foreground = fontColour;
            }

            if (child != null)
            {
                // Measures the text as it will render, using the cell's own font settings and
                // current culture.
                FormattedText formattedText = new FormattedText(child.Text, CultureInfo.CurrentCulture, child.FlowDirection,
                                                                new Typeface(child.FontFamily, child.FontStyle,
                                                                             child.FontWeight, child.FontStretch),
                                                                child.FontSize, child.Foreground);
                // Width never shrinks: e.g. a 80 px column with 95 px of text becomes 105 px (10
                // px padding).
                double width = System.Math.Max(grid.Columns[col].Width.Value, formattedText.Width + 10);

                grid.Columns[col].Width = new GridLength(width, GridUnitType.Pixel);

                // Only text containing CRLF line breaks can raise the row height; other text
                // leaves it unchanged.
                if (child.Text.Contains("\r\n"))
                {
                    grid.Rows[row].Height = (System.Math.Max(formattedText.Height + 10, grid.Rows[row].Height));
                }

                // Set the top-left title cell to be bold
                if ((row == 0 && col == 0) )
                {
                    child.FontWeight = FontWeights.Bold;
                }
                
            }
            
        }
    }
}
