// Stand-in for C1.WPF.FlexGrid.C1FlexGrid (ComponentOne WPF FlexGrid): a plain control that keeps rows, columns and cell values.
using System;
using System.Windows.Controls;

namespace C1.WPF.FlexGrid
{
    public class C1FlexGrid : Control
    {
        public C1FlexGrid()
        {
            Columns = new ColumnCollection(this);
            Rows = new RowCollection(this);
            CellFactory = new CellFactory();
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

        /// <summary>Brings the cell into view; the stand-in draws no cells, so there is nothing to scroll.</summary>
        public void ScrollIntoView(int row, int col)
        {
        }
    }
}
