// Stand-in for C1.WPF.FlexGrid.Row (ComponentOne WPF FlexGrid): one grid row holding a value per column.
using System;
using System.Collections.Generic;

namespace C1.WPF.FlexGrid
{
    public class Row
    {
        /// <summary>
        /// Values live only here, keyed by column. This stub has no bound data item, unlike
        /// C1FlexGrid rows.
        /// </summary>
        private readonly Dictionary<Column, object> mValues = new Dictionary<Column, object>();

        public Row()
        {
            Height = -1;
        }

        public C1FlexGrid Grid { get; internal set; }

        public int Index
        {
            get { return Grid == null ? -1 : Grid.Rows.IndexOf(this); }
        }

        public double Height { get; set; }

        public object this[int col]
        {
            get { return this[Grid.Columns[col]]; }
            set { this[Grid.Columns[col]] = value; }
        }

        public object this[string colName]
        {
            get { return this[Grid.Columns[colName]]; }
            set { this[Grid.Columns[colName]] = value; }
        }

        public object this[Column col]
        {
            get
            {
                object value;
                return mValues.TryGetValue(col, out value) ? value : null;
            }
            set { mValues[col] = value; }
        }
    }
}
