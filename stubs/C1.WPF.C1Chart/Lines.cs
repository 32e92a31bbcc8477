// Stand-in for Lines (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>
    /// A line series element: a polyline through the series points (split at holes), smoothed or
    /// thinned on request. Area and step series build on it.
    /// </summary>
    public class Lines : PlotElement
    {
        /// <summary>Gets or sets whether the line is drawn as a smooth spline.</summary>
        public bool Smoothed { get; set; }

        /// <summary>Gets or sets whether the line's figures are filled.</summary>
        public bool IsFilled { get; set; }

        protected override bool Render(RenderContext rc)
        {
            Point[] points = rc.Points;
            if (points == null || points.Length < 2)
                return false;
            var path = geometry as PathGeometry;
            if (path == null)
                geometry = path = new PathGeometry();
            Rect clip = rc.IsCustomClipping ? rc.Bounds2D : Rect.Empty;
            double radius = (rc.OptimizationRadiusScope & RenderContext.OptimizationRadiusScopes.All) == RenderContext.OptimizationRadiusScopes.All
                ? rc.OptimizationRadius : double.NaN;
            foreach (var seg in SplitPointsWithHoles(points))
            {
                Point[] pts = seg;
                if (Smoothed && pts.Length > 3)
                    pts = new SplineNew(pts).GetPs();
                else if (!double.IsNaN(radius))
                {
                    var coll = DecimateAsCollection(pts, radius);
                    pts = new Point[coll.Count];
                    coll.CopyTo(pts, 0);
                }
                foreach (var f in RenderSegment(pts, double.NaN, clip))
                    path.Figures.Add(f);
            }
            if (!rc.IsCustomClipping)
                Clip = new RectangleGeometry(rc.Bounds2D);
            return true;
        }

        protected override Shape LegendShape
        {
            get
            {
                return new Line
                {
                    X1 = 0, Y1 = 6, X2 = 16, Y2 = 6,
                    Stroke = Stroke,
                    StrokeThickness = StrokeThickness,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }
        }

        /// <summary>
        /// Step points: between two points the line first runs along the category axis, then
        /// jumps to the next value (X is the category axis, or Y when <paramref name="inverted"/>).
        /// </summary>
        internal static Point[] a(Point[] points, bool inverted)
        {
            if (points == null || points.Length < 2)
                return points;
            var res = new List<Point>(points.Length * 2);
            res.Add(points[0]);
            for (int i = 1; i < points.Length; i++)
            {
                Point prev = points[i - 1], cur = points[i];
                res.Add(inverted ? new Point(prev.X, cur.Y) : new Point(cur.X, prev.Y));
                res.Add(cur);
            }
            return res.ToArray();
        }

        /// <summary>The runs of points between holes (points with a NaN coordinate); runs of one point are dropped.</summary>
        internal static List<Point[]> SplitPointsWithHoles(Point[] points)
        {
            var res = new List<Point[]>();
            var run = new List<Point>();
            foreach (var p in points)
            {
                if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                {
                    if (run.Count > 1)
                        res.Add(run.ToArray());
                    run.Clear();
                }
                else
                    run.Add(p);
            }
            if (run.Count > 1)
                res.Add(run.ToArray());
            return res;
        }

        /// <summary>
        /// The figures of one run: one open polyline, or with a clip rectangle the parts of it
        /// inside the rectangle. <paramref name="origin"/> is not used by plain lines.
        /// </summary>
        internal PathFigure[] RenderSegment(Point[] points, double origin, Rect clip)
        {
            var figures = new List<PathFigure>();
            if (points == null || points.Length < 2)
                return figures.ToArray();
            List<Point> current = null;
            for (int i = 1; i < points.Length; i++)
            {
                Point p0 = points[i - 1], p1 = points[i];
                if (!clip.IsEmpty && !ClipSegment(clip, ref p0, ref p1))
                {
                    current = null;
                    continue;
                }
                if (current == null || current[current.Count - 1] != p0)
                {
                    if (current != null)
                        figures.Add(ToFigure(current));
                    current = new List<Point> { p0 };
                }
                current.Add(p1);
                if (!clip.IsEmpty && p1 != points[i])
                {
                    figures.Add(ToFigure(current));
                    current = null;
                }
            }
            if (current != null && current.Count > 1)
                figures.Add(ToFigure(current));
            return figures.ToArray();
        }

        PathFigure ToFigure(List<Point> pts)
        {
            var f = new PathFigure { StartPoint = pts[0], IsClosed = false, IsFilled = IsFilled };
            pts.RemoveAt(0);
            f.Segments.Add(new PolyLineSegment(pts, true));
            return f;
        }

        /// <summary>Clips a segment to a rectangle (parametric); false when nothing is inside.</summary>
        internal static bool ClipSegment(Rect r, ref Point p0, ref Point p1)
        {
            double t0 = 0, t1 = 1, dx = p1.X - p0.X, dy = p1.Y - p0.Y;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { p0.X - r.Left, r.Right - p0.X, p0.Y - r.Top, r.Bottom - p0.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                        return false;
                    continue;
                }
                double t = q[i] / p[i];
                if (p[i] < 0)
                {
                    if (t > t1) return false;
                    if (t > t0) t0 = t;
                }
                else
                {
                    if (t < t0) return false;
                    if (t < t1) t1 = t;
                }
            }
            Point a = p0;
            p0 = new Point(a.X + t0 * dx, a.Y + t0 * dy);
            p1 = new Point(a.X + t1 * dx, a.Y + t1 * dy);
            return true;
        }

        /// <summary>Thins the points: a point closer than <paramref name="radius"/> to the last kept one is dropped (the last point stays).</summary>
        internal static PointCollection DecimateAsCollection(Point[] points, double radius)
        {
            var coll = new PointCollection();
            if (points == null || points.Length == 0)
                return coll;
            Point last = points[0];
            coll.Add(last);
            double r2 = radius * radius;
            for (int i = 1; i < points.Length; i++)
            {
                double dx = points[i].X - last.X, dy = points[i].Y - last.Y;
                if (dx * dx + dy * dy >= r2 || i == points.Length - 1)
                {
                    last = points[i];
                    coll.Add(last);
                }
            }
            return coll;
        }
    }
}
