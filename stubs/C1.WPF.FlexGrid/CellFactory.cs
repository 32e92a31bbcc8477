// Stand-in for C1.WPF.FlexGrid.CellFactory (ComponentOne WPF FlexGrid): the hook that styles a cell's border.
using System.Windows.Controls;

namespace C1.WPF.FlexGrid
{
    public class CellFactory
    {
        public virtual void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
        {
        }
    }
}
