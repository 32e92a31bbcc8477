// Stand-in for ClippingUtils (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Clips 3D series points to the plot rectangle (X and Y).</summary>
    internal static class ClippingUtils
    {
        /// <summary>The points whose X lies in the rectangle, each Y held inside it.</summary>
        public static Point3D[] a(Point3D[] pts, Rect clip)
        {
            if (pts == null)
                return null;
            var res = new List<Point3D>();
            foreach (var p in pts)
                if (p.X >= clip.Left && p.X <= clip.Right)
                    res.Add(new Point3D(p.X, Math.Max(clip.Top, Math.Min(clip.Bottom, p.Y)), p.Z));
            return res.ToArray();
        }

        /// <summary>The area points and heights held inside the rectangle along the value axis.</summary>
        public static AreaInfo a(AreaInfo area, Rect clip, bool inverted)
        {
            if (area.Points == null)
                return area;
            var pts = new Point3D[area.Points.Length];
            var hs = area.Heights == null ? null : new double[area.Heights.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                var p = area.Points[i];
                if (inverted)
                    p.X = Math.Max(clip.Left, Math.Min(clip.Right, p.X));
                else
                    p.Y = Math.Max(clip.Top, Math.Min(clip.Bottom, p.Y));
                pts[i] = p;
                if (hs != null && i < hs.Length)
                    hs[i] = inverted ? Math.Max(clip.Left, Math.Min(clip.Right, area.Heights[i]))
                                     : Math.Max(clip.Top, Math.Min(clip.Bottom, area.Heights[i]));
            }
            return new AreaInfo(pts, hs);
        }
    }
}
