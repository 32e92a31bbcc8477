// Stand-in for ChartViewport2D (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// The 2D plot area: a canvas that takes the visuals of a 2D renderer laid out in its size,
    /// with the axes of the view.
    /// </summary>
    public class ChartViewport2D : Canvas
    {
        readonly ChartView _view;
        readonly List<Axis> _axes = new List<Axis>();

        internal ChartViewport2D(ChartView view)
        {
            _view = view;
        }

        /// <summary>The data-to-view conversion of the last plot; null before the first.</summary>
        internal ICoordConverter Converter { get; private set; }

        /// <summary>Converts a point in view units back into data units.</summary>
        internal Point ToData(Point p)
        {
            var c = Converter as Converter2D;
            return c == null ? new Point(double.NaN, double.NaN) : c.ToData(p);
        }

        internal void AddAxisView(Axis axis)
        {
            if (!_axes.Contains(axis))
                _axes.Add(axis);
        }

        internal void RemoveAxisView(Axis axis)
        {
            _axes.Remove(axis);
        }

        /// <summary>Makes the whole area hit-testable so mouse actions reach the chart.</summary>
        internal void EnsureHitArea()
        {
            if (Background == null)
                Background = Brushes.Transparent;
        }

        /// <summary>Plots the renderer's visuals in the given size.</summary>
        internal void Attach(IRenderer renderer, double width, double height)
        {
            Children.Clear();
            var r2 = renderer as IView2DRenderer;
            if (r2 == null)
                return;
            var sz = new Size(double.IsNaN(width) ? ActualWidth : width, double.IsNaN(height) ? ActualHeight : height);
            Rect data = r2.__view(sz);
            Converter = new Converter2D(data, sz);
            var br = renderer as BaseRenderer;
            if (br != null)
                br.CoordConverter = Converter;
            var visuals = r2.Plot();
            if (visuals == null)
                return;
            foreach (var v in visuals)
            {
                var ui = v as UIElement;
                if (ui != null && !Children.Contains(ui))
                    Children.Add(ui);
            }
        }

        /// <summary>Maps a data rectangle onto the plot size (Y upwards).</summary>
        class Converter2D : ICoordConverter
        {
            readonly Rect _data;
            readonly Size _size;

            public Converter2D(Rect data, Size size)
            {
                _data = data;
                _size = size;
            }

            public double ConvertX(double x)
            {
                return _data.Width == 0 ? 0 : (x - _data.X) / _data.Width * _size.Width;
            }

            public double ConvertY(double y)
            {
                return _data.Height == 0 ? 0 : _size.Height - (y - _data.Y) / _data.Height * _size.Height;
            }

            public double ConvertZ(double z)
            {
                return z;
            }

            public Point ConvertPoint(Point point)
            {
                return new Point(ConvertX(point.X), ConvertY(point.Y));
            }

            public Point ToData(Point p)
            {
                double x = _size.Width == 0 ? _data.X : _data.X + p.X / _size.Width * _data.Width;
                double y = _size.Height == 0 ? _data.Y : _data.Y + (_size.Height - p.Y) / _size.Height * _data.Height;
                return new Point(x, y);
            }

            public Rect3D DataBounds
            {
                get { return new Rect3D(_data.X, _data.Y, 0, _data.Width, _data.Height, 0); }
            }

            public Rect DataBounds2D
            {
                get { return _data; }
            }

            public Rect3D ViewBounds
            {
                get { return new Rect3D(0, 0, 0, _size.Width, _size.Height, 0); }
            }
        }
    }
}
