// Stand-in for IAxis (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>What renderers and label makers read and set on an axis.</summary>
    internal interface IAxis
    {
        AxisType AxisType { get; }
        double Min { get; set; }
        double Max { get; set; }
        bool Visible { get; set; }
        string AnnoFormat { get; }
        double MajorUnit { get; }
        double LogBase { get; }
        bool IsTime { get; }
        string FormatAnnotation(object value);
        int GetMajorCount();
        void SetItemLabels(double[] values, object[] labels);
    }
}
