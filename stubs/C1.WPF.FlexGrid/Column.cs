// Stand-in for C1.WPF.FlexGrid.Column (ComponentOne WPF FlexGrid): header, name, width and visibility of a grid column.
using System.Windows;

namespace C1.WPF.FlexGrid
{
    public class Column
    {
        public Column()
        {
            Width = GridLength.Auto;
            Visible = true;
        }

        public C1FlexGrid Grid { get; internal set; }

        public object Header { get; set; }

        public string ColumnName { get; set; }

        public GridLength Width { get; set; }

        public bool Visible { get; set; }

        public bool IsVisible
        {
            get { return Visible && Width.Value != 0; }
        }

        public int Index
        {
            get { return Grid == null ? -1 : Grid.Columns.IndexOf(this); }
        }
    }
}
