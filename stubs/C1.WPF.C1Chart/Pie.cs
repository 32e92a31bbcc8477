// Stand-in for Pie (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A flat pie slice: a wedge (or ring segment) built from its <see cref="PieInfo"/>.</summary>
    public class Pie : PlotElement
    {
        protected override bool Render(RenderContext rc)
        {
            var prc = rc as PieRenderContext;
            if (prc == null)
                return false;
            PieInfo p = prc.PieInfo;
            double a0 = p.Angle * MathConsts.deg2rad, a1 = (p.Angle + p.Sweep) * MathConsts.deg2rad;
            bool large = Math.Abs(p.Sweep) > 180;
            var outer0 = new Point(p.Center.X + p.RadiusX * Math.Cos(a0), p.Center.Y + p.RadiusY * Math.Sin(a0));
            var outer1 = new Point(p.Center.X + p.RadiusX * Math.Cos(a1), p.Center.Y + p.RadiusY * Math.Sin(a1));
            var fig = new PathFigure { IsClosed = true, IsFilled = true };
            if (Math.Abs(p.Sweep) >= 360)
            {
                geometry = new EllipseGeometry(p.Center, p.RadiusX, p.RadiusY);
                return true;
            }
            double ir = p.InnerRadius;
            if (ir > 0)
            {
                double rx = p.RadiusX * ir, ry = p.RadiusY * ir;
                fig.StartPoint = new Point(p.Center.X + rx * Math.Cos(a0), p.Center.Y + ry * Math.Sin(a0));
                fig.Segments.Add(new LineSegment(outer0, true));
                fig.Segments.Add(new ArcSegment(outer1, new Size(p.RadiusX, p.RadiusY), 0, large, SweepDirection.Clockwise, true));
                fig.Segments.Add(new LineSegment(new Point(p.Center.X + rx * Math.Cos(a1), p.Center.Y + ry * Math.Sin(a1)), true));
                fig.Segments.Add(new ArcSegment(fig.StartPoint, new Size(rx, ry), 0, large, SweepDirection.Counterclockwise, true));
            }
            else
            {
                fig.StartPoint = p.Center;
                fig.Segments.Add(new LineSegment(outer0, true));
                fig.Segments.Add(new ArcSegment(outer1, new Size(p.RadiusX, p.RadiusY), 0, large, SweepDirection.Clockwise, true));
            }
            var pg = new PathGeometry();
            pg.Figures.Add(fig);
            geometry = pg;
            return true;
        }
    }
}
