// Stand-in for PolygonClipping (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Clips a closed polygon to a rectangle (edge by edge).</summary>
    internal static class PolygonClipping
    {
        /// <summary>The part of the polygon inside the rectangle; null when nothing is left.</summary>
        public static Point[] a(Point[] poly, Rect clip)
        {
            var pts = new List<Point>(poly);
            pts = ClipEdge(pts, p => p.X >= clip.Left, (p, q) => Cross(p, q, clip.Left, true));
            pts = ClipEdge(pts, p => p.X <= clip.Right, (p, q) => Cross(p, q, clip.Right, true));
            pts = ClipEdge(pts, p => p.Y >= clip.Top, (p, q) => Cross(p, q, clip.Top, false));
            pts = ClipEdge(pts, p => p.Y <= clip.Bottom, (p, q) => Cross(p, q, clip.Bottom, false));
            return pts.Count == 0 ? null : pts.ToArray();
        }

        static List<Point> ClipEdge(List<Point> pts, Func<Point, bool> inside, Func<Point, Point, Point> cross)
        {
            var res = new List<Point>();
            for (int i = 0; i < pts.Count; i++)
            {
                Point cur = pts[i], prev = pts[(i + pts.Count - 1) % pts.Count];
                bool ci = inside(cur), pi = inside(prev);
                if (ci)
                {
                    if (!pi)
                        res.Add(cross(prev, cur));
                    res.Add(cur);
                }
                else if (pi)
                    res.Add(cross(prev, cur));
            }
            return res;
        }

        static Point Cross(Point p, Point q, double at, bool vertical)
        {
            if (vertical)
            {
                double t = (at - p.X) / (q.X - p.X);
                return new Point(at, p.Y + t * (q.Y - p.Y));
            }
            double s = (at - p.Y) / (q.Y - p.Y);
            return new Point(p.X + s * (q.X - p.X), at);
        }
    }
}
