// Stand-in for C1.WPF.FlexGrid.RowCollection (ComponentOne WPF FlexGrid): the grid's rows.
using System.Collections.ObjectModel;

namespace C1.WPF.FlexGrid
{
    public class RowCollection : ObservableCollection<Row>
    {
        private readonly C1FlexGrid mGrid;

        public RowCollection(C1FlexGrid grid)
        {
            mGrid = grid;
        }

        protected override void InsertItem(int index, Row item)
        {
            item.Grid = mGrid;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Grid = null;
            base.RemoveItem(index);
        }
    }
}
