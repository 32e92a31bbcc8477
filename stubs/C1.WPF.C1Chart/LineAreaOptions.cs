// Stand-in for LineAreaOptions (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Options of line and area charts, set on the chart.</summary>
    public static class LineAreaOptions
    {
        /// <summary>Radius within which points of a line are thinned; NaN for none.</summary>
        public static readonly DependencyProperty OptimizationRadiusProperty = DependencyProperty.RegisterAttached(
            "OptimizationRadius", typeof(double), typeof(LineAreaOptions), new PropertyMetadata(double.NaN, C1Chart.OnPropertyChanged));

        public static void SetOptimizationRadius(DependencyObject obj, double value)
        {
            obj.SetValue(OptimizationRadiusProperty, value);
        }

        internal static void Reset(C1Chart chart)
        {
            chart.ClearValue(OptimizationRadiusProperty);
        }
    }
}
