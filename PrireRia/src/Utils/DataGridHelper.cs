/*
 * Extension helpers that find rows, cells and typed visual children in a WPF DataGrid.
 * GetVisualChild walks the visual tree; GetCell uses it to reach a row's cell presenter, and
 * GetRowContaining combines both to search cell text. When a container is missing because of
 * virtualization, GetRow and GetCell scroll the item into view and look once more, returning null
 * if it is still missing.
 */
namespace PrireRia.Utils
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Controls.Primitives;

    public static class DataGridHelper
    {
        /// <summary>
        /// Depth-first search that returns the first descendant of type T. It checks each child
        /// before that child's subtree, then moves to the next sibling, and returns null if none
        /// exists.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
        {
            if (row != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);

                // try to get the cell but it may possibly be virtualized
                if (presenter == null)
                {
                    // now try to bring into view and retreive the cell
                    grid.ScrollIntoView(row.Item, grid.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                }
                if (presenter == null)
                {
                    return null;
                }
                // The column number indexes the presenter's generated cell containers; an index
                // with no container yields null.
                return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return null;
        }

        public static DataGridCell GetCell(this DataGrid grid, int row, int column)
        {
            DataGridRow rowContainer = grid.GetRow(row);
            return grid.GetCell(rowContainer, column);
        }

        public static DataGridRow GetRow(this DataGrid grid, int index)
        {
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // may be virtualized, bring into view and try again
                grid.UpdateLayout();
                // Layout is updated, then the item is scrolled into view before the container is
                // requested again; an index outside Items throws here.
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        public static DataGridRow GetSelectedRow(this DataGrid grid)
        {
            // Returns null when the selected item has no generated row container.
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem);
        }

        /// <summary>
        /// Linear search for the first row whose cell in column col shows exactly val, as a
        /// TextBlock, a TextBox or a Label with string content; returns null when no row matches.
        /// Items without a row container get no cell and are skipped.
        /// </summary>
        public static DataGridRow GetRowContaining(this DataGrid grid, int col, string val)
        {
            DataGridRow row = null;

            foreach (object item in grid.Items)
            {
                DataGridRow aRow = (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(item);
                DataGridCell cell = grid.GetCell(aRow, col);
                object cellObj = cell != null ? cell.Content : null;

                //check if the cell is a TextBlock
                if ((cellObj is TextBlock) && (((TextBlock)cellObj).Text == val))
                {
                    row = aRow;
                    break;
                }

                //check if the cell is a Textbox
                if ((cellObj is TextBox) && (((TextBox)cellObj).Text == val))
                {
                    row = aRow;
                    break;
                }
                // Check for a Label
                if ((cellObj is Label) && (((Label)cellObj).Content is string) && ((string)(((Label)cellObj).Content) == val))
                {
                    row = aRow;
                    break;

                }


            }

            return row;
        }
    }
}
