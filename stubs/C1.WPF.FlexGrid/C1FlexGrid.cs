// Stand-in for C1.WPF.FlexGrid.C1FlexGrid (ComponentOne WPF FlexGrid): a plain control that keeps rows, columns and cell values,
// shown by its template: a read-only DataGrid of the rows with a text column a grid column (its header, the row's value).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    public class C1FlexGrid : Control
    {
        public C1FlexGrid()
        {
            Columns = new ColumnCollection(this);
            Rows = new RowCollection(this);
            CellFactory = new CellFactory();
            FrameworkElementFactory cells = new FrameworkElementFactory(typeof(DataGrid), "PART_Cells");
            cells.SetValue(DataGrid.AutoGenerateColumnsProperty, false);
            cells.SetValue(DataGrid.IsReadOnlyProperty, true);
            cells.SetValue(ItemsControl.ItemsSourceProperty, Rows);
            Template = new ControlTemplate(typeof(C1FlexGrid)) { VisualTree = cells };
            Columns.CollectionChanged += (s, e) => ShowColumns();
        }

        public ColumnCollection Columns { get; private set; }

        public RowCollection Rows { get; private set; }

        public CellFactory CellFactory { get; set; }

        public object this[int row, int col]
        {
            get { return Rows[row][col]; }
            set { Rows[row][col] = value; }
        }

        public object this[int row, string colName]
        {
            get { return Rows[row][colName]; }
            set { Rows[row][colName] = value; }
        }

        /// <summary>Brings the cell into view; the stand-in does not scroll.</summary>
        public void ScrollIntoView(int row, int col)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ShowColumns();
        }

        /// <summary>One text column of the template's DataGrid a visible grid column.</summary>
        private void ShowColumns()
        {
            DataGrid cells = GetTemplateChild("PART_Cells") as DataGrid;
            if (cells == null)
            {
                return;
            }
            cells.Columns.Clear();
            foreach (Column c in Columns)
            {
                Binding value = new Binding() { Converter = CellValue.Instance, ConverterParameter = c };
                cells.Columns.Add(new DataGridTextColumn() { Header = c.Header, Binding = value, Visibility = c.Visible ? Visibility.Visible : Visibility.Collapsed });
            }
        }

        /// <summary>A row's value in the column given as parameter.</summary>
        private class CellValue : IValueConverter
        {
            public static readonly CellValue Instance = new CellValue();

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                Row row = value as Row;
                return row == null ? null : row[(Column)parameter];
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
