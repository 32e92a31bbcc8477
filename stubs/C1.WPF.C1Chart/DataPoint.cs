// Stand-in for DataPoint (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>A point of a series as handed to templates, labels and tooltips.</summary>
    public class DataPoint
    {
        internal DataPoint(DataSeries series, int seriesIndex, int pointIndex, object name)
        {
            Series = series;
            SeriesIndex = seriesIndex;
            PointIndex = pointIndex;
            Name = name;
        }

        /// <summary>The series the point belongs to.</summary>
        public DataSeries Series { get; private set; }

        /// <summary>Index of the series in the chart data.</summary>
        public int SeriesIndex { get; private set; }

        /// <summary>Index of the point in its series; -1 for the whole series.</summary>
        public int PointIndex { get; private set; }

        /// <summary>Name of the item the point stands for.</summary>
        public object Name { get; private set; }

        /// <summary>The Y value of the point; NaN when there is none.</summary>
        public double Value
        {
            get { return this[0]; }
        }

        /// <summary>The value of dimension <paramref name="dim"/> (0 is Y, 1 is X).</summary>
        public double this[int dim]
        {
            get
            {
                var v = Series != null ? Series.GetValues() : null;
                if (v == null || PointIndex < 0 || dim >= v.GetLength(0) || PointIndex >= v.GetLength(1))
                    return double.NaN;
                return v[dim, PointIndex];
            }
        }

        /// <summary>The source item of the point, when the series is bound to items.</summary>
        public object DataObject
        {
            get { return Series != null ? Series.GetItem(PointIndex) : null; }
        }
    }
}
