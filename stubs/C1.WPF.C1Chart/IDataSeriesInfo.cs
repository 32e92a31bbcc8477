// Stand-in for IDataSeriesInfo (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>What renderers and the chart read from a data series.</summary>
    public interface IDataSeriesInfo
    {
        /// <summary>The series name shown in legend and labels.</summary>
        string Label { get; }
        /// <summary>Values by dimension: [0, i] is Y, [1, i] is X (when there is one).</summary>
        double[,] GetValues();
        /// <summary>Bindings of the value dimensions to the items of the chart's source; null if none.</summary>
        BindingBase[] MemberPaths { get; }
        /// <summary>Stores the values the chart resolved for dimension <paramref name="index"/>.</summary>
        void SetResolvedValues(int index, object[] values);
    }
}
