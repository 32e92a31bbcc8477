// Stand-in for C1.WPF.FlexGrid.ColumnCollection (ComponentOne WPF FlexGrid): the grid's columns, found by index or name.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.WPF.FlexGrid
{
    public class ColumnCollection : ObservableCollection<Column>
    {
        private readonly C1FlexGrid mGrid;

        public ColumnCollection(C1FlexGrid grid)
        {
            mGrid = grid;
        }

        public Column this[string columnName]
        {
            get
            {
                foreach (Column c in this)
                {
                    if (c.ColumnName == columnName)
                    {
                        return c;
                    }
                }
                throw new KeyNotFoundException("No column named " + columnName);
            }
        }

        protected override void InsertItem(int index, Column item)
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
