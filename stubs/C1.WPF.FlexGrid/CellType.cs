// Stand-in for C1.WPF.FlexGrid.CellType (ComponentOne WPF FlexGrid): which part of the grid a cell is in.
namespace C1.WPF.FlexGrid
{
    public enum CellType
    {
        None,
        Cell
    }
}
