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
        /// <summary>Clears the options set on the chart; this program sets none.</summary>
        internal static void Reset(C1Chart chart)
        {
        }
    }
}
