// Stand-in for Bar (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A bar or column of a chart: a rectangle from the base line to the point's value.</summary>
    public class Bar : PlotElement
    {
        protected override bool Render(RenderContext rc)
        {
            var br = rc.Renderer as BaseRenderer;
            double half = 0.5 * Size.Width;
            Point3D p = rc.Current;
            double origin = br != null && br.Inverted ? rc.ConvertX(0) : rc.ConvertY(0);
            if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                return false;
            Rect r = br != null && br.Inverted
                ? new Rect(new Point(origin, p.Y - half), new Point(p.X, p.Y + half))
                : new Rect(new Point(p.X - half, origin), new Point(p.X + half, p.Y));
            geometry = new RectangleGeometry(r);
            return true;
        }
    }
}
