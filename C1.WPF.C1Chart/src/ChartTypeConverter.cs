/*
 * Lets the enum converter list chart types in a fixed order: flat types first, then the 3D group,
 * with each group sorted by name. The converter hands itself out as the comparer, so its standard
 * values come back in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Converts <see cref="ChartType"/> to and from strings.
    /// </summary>
    public class ChartTypeConverter : EnumConverter, IComparer
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ChartTypeConverter"/> 
        /// class.
        /// </summary>
        public ChartTypeConverter() : base(typeof(ChartType))
        {
        }

        /// <summary>
        /// Gets an <see cref="IComparer"/> that compares some enum values.
        /// </summary>
        protected override IComparer Comparer
        {
            get { return this; }
        }

        #region IComparer Members
        /// <summary>
        /// Compares <see cref="ChartType"/> enums. Items that don't contain
        /// '3D' in their names are displayed first, then the rest of the enums.
        /// </summary>
        /// <param name="x">First item to compare.</param>
        /// <param name="y">Second item to compare.</param>
        /// <returns>
        /// Less than zero if x is less than y<br/>
        /// Zero if x is equal to y<br/>
        /// Greater than zero if x is greater than y<br/>
        /// </returns>
        public int Compare(object x, object y)
        {
            // Both arguments must be ChartType values; anything else makes the cast throw.
            ChartType cx = (ChartType)x;
            ChartType cy = (ChartType)y;

            bool is3DX = this.Has(cx);
            bool is3DY = this.Has(cy);

            // The group decides first: comparing Bar with Bar3D returns -1, so Bar comes first,
            // since only Bar3D holds "3D".
            if (is3DX && !is3DY)
                return 1;
            else if (!is3DX && is3DY)
                return -1;

            return String.Compare(cx.ToString(), cy.ToString());
        }

        bool Has(ChartType chartType)
        {
            // Ribbon joins the 3D group although its name has no "3D"; the name match is
            // case-sensitive.
            return chartType == ChartType.Ribbon || chartType.ToString().Contains("3D");
        }
        #endregion
    }
}
