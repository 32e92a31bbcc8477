// Stand-in for IView2DRenderer (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A renderer that draws a flat view: its axis layout, its data bounds and its visuals.</summary>
    internal interface IView2DRenderer
    {
        AxisStyle Axis { get; }
        Rect __view(Size sz);
        Visual[] Plot();
    }
}
