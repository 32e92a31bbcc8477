// Stand-in for C1.WPF.FlexGrid.CellRange (ComponentOne WPF FlexGrid): a cell's row and column.
namespace C1.WPF.FlexGrid
{
    public struct CellRange
    {
        public CellRange(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; set; }

        public int Column { get; set; }
    }
}
