// Stand-in for RenderContext (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// What a plot element renders from: the renderer and series, the points of the series in view
    /// units (2D and 3D), the current point, the bounds and the values of the previous stacked series.
    /// </summary>
    public class RenderContext
    {
        /// <summary>Which elements thin their points by the optimization radius.</summary>
        [Flags]
        public enum OptimizationRadiusScopes
        {
            None = 0,
            OnlyForRefData = 1,
            All = 3
        }

        readonly List<Point3D> _points = new List<Point3D>();
        double[] _baseValues;
        Point3D _current;

        internal RenderContext()
        {
            OptimizationRadius = double.NaN;
        }

        internal RenderContext(IRenderer renderer, IDataSeriesInfo series, int count) : this()
        {
            Renderer = renderer;
            Series = series;
            _points.Capacity = Math.Max(count, 0);
        }

        /// <summary>The renderer that draws the series.</summary>
        public IRenderer Renderer { get; private set; }

        /// <summary>The series being drawn.</summary>
        public IDataSeriesInfo Series { get; private set; }

        /// <summary>The point being drawn.</summary>
        public Point3D Current
        {
            get { return _current; }
        }

        /// <summary>The series points in view units, flat.</summary>
        public Point[] Points
        {
            get
            {
                var pts = new Point[_points.Count];
                for (int i = 0; i < pts.Length; i++)
                    pts[i] = new Point(_points[i].X, _points[i].Y);
                return pts;
            }
        }

        /// <summary>The series points in view units.</summary>
        public Point3D[] Points3D
        {
            get { return _points.ToArray(); }
        }

        /// <summary>Bounds of the element being drawn.</summary>
        public Rect3D Bounds { get; set; }

        /// <summary>The X and Y extent of the plot.</summary>
        public Rect Bounds2D
        {
            get { return new Rect(ViewBounds.X, ViewBounds.Y, ViewBounds.SizeX, ViewBounds.SizeY); }
        }

        /// <summary>Bounds of the whole plot in view units.</summary>
        public Rect3D ViewBounds { get; set; }

        /// <summary>Whether elements clip themselves instead of being clipped.</summary>
        public bool IsCustomClipping { get; set; }

        /// <summary>Radius within which points are thinned; NaN for none.</summary>
        public double OptimizationRadius { get; set; }

        /// <summary>Which elements thin their points.</summary>
        public OptimizationRadiusScopes OptimizationRadiusScope { get; set; }

        /// <summary>Values of the previous stacked series, point by point; null for the first.</summary>
        public double[] PreviousValues
        {
            get { return _baseValues; }
        }

        /// <summary>True when the series has holes (points with NaN).</summary>
        internal bool r
        {
            get
            {
                foreach (var p in _points)
                    if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                        return true;
                return false;
            }
        }

        /// <summary>True when the X axis runs reversed.</summary>
        internal bool t { get; set; }

        /// <summary>True when the Y axis runs reversed.</summary>
        internal bool u { get; set; }

        /// <summary>Sets point <paramref name="index"/> and makes it the current point.</summary>
        internal void SetPoint(int index, double x, double y, double z)
        {
            _current = new Point3D(x, y, z);
            while (_points.Count <= index)
                _points.Add(new Point3D(double.NaN, double.NaN, double.NaN));
            _points[index] = _current;
        }

        /// <summary>Sets the base (previous stacked) value of the current point.</summary>
        internal void SetBaseValue(double value)
        {
            int index = Math.Max(_points.Count - 1, 0);
            if (_baseValues == null || _baseValues.Length <= index)
                Array.Resize(ref _baseValues, Math.Max(index + 1, _points.Capacity));
            _baseValues[index] = value;
        }

        ICoordConverter Converter
        {
            get
            {
                var br = Renderer as BaseRenderer;
                return br == null ? null : br.CoordConverter;
            }
        }

        /// <summary>Converts a data X value into view units.</summary>
        public double ConvertX(double x)
        {
            var cc = Converter;
            return cc == null ? x : cc.ConvertX(x);
        }

        /// <summary>Converts a data Y value into view units.</summary>
        public double ConvertY(double y)
        {
            var cc = Converter;
            return cc == null ? y : cc.ConvertY(y);
        }
    }
}
