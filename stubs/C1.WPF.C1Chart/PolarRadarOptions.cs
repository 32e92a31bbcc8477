// Stand-in for PolarRadarOptions (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Options of polar and radar charts, set on the chart.</summary>
    public static class PolarRadarOptions
    {
        /// <summary>Angle of the first axis in degrees.</summary>
        public static readonly DependencyProperty StartingAngleProperty = DependencyProperty.RegisterAttached(
            "StartingAngle", typeof(double), typeof(PolarRadarOptions), new PropertyMetadata(0.0, C1Chart.OnPropertyChanged));

        public static double GetStartingAngle(C1Chart chart)
        {
            return (double)chart.GetValue(StartingAngleProperty);
        }

        public static void SetStartingAngle(C1Chart chart, double value)
        {
            chart.SetValue(StartingAngleProperty, value);
        }

        internal static void Reset(C1Chart chart)
        {
            chart.ClearValue(StartingAngleProperty);
        }
    }
}
