// Stand-in for ICoordConverter (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Converts data coordinates into view coordinates.</summary>
    public interface ICoordConverter
    {
        double ConvertX(double x);
        double ConvertY(double y);
        double ConvertZ(double z);
        Point ConvertPoint(Point point);
        Rect3D DataBounds { get; }
        Rect DataBounds2D { get; }
        Rect3D ViewBounds { get; }
    }
}
