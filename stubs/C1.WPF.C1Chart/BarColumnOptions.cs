// Stand-in for BarColumnOptions (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Options of bar and column charts, set on the chart.</summary>
    public static class BarColumnOptions
    {
        /// <summary>Width of a bar as a part of its slot.</summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.RegisterAttached(
            "Size", typeof(double), typeof(BarColumnOptions), new PropertyMetadata(0.7, C1Chart.OnPropertyChanged));

        public static void SetSize(C1Chart chart, double value)
        {
            chart.SetValue(SizeProperty, value);
        }

        internal static void Reset(C1Chart chart)
        {
            chart.ClearValue(SizeProperty);
        }
    }
}
