// Stand-in for ChartView (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// The view of a chart: its axes, plot background and the renderer; it makes the element that
    /// shows the plot (a 2D viewport, or a 3D viewport for 3D renderers).
    /// </summary>
    public class ChartView : FrameworkElement
    {
        /// <summary>Identifies the <see cref="Background"/> dependency property.</summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background", typeof(Brush), typeof(ChartView), new PropertyMetadata(null));

        /// <summary>Identifies the <see cref="Foreground"/> dependency property.</summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(Brush), typeof(ChartView), new PropertyMetadata(null));

        /// <summary>Identifies the <see cref="PlotBackground"/> dependency property.</summary>
        public static readonly DependencyProperty PlotBackgroundProperty = DependencyProperty.Register(
            "PlotBackground", typeof(Brush), typeof(ChartView), new PropertyMetadata(null));

        /// <summary>Marks a light that turns with the camera.</summary>
        public static readonly DependencyProperty AttachedToCameraProperty = DependencyProperty.RegisterAttached(
            "AttachedToCamera", typeof(bool), typeof(ChartView), new PropertyMetadata(false));

        readonly AxisCollection _axes = new AxisCollection();
        readonly Axis _axisZ;
        ChartViewport2D _viewport;
        ChartViewport _viewport3D;
        int _gestures;

        public ChartView()
        {
            _axes.View = this;
            var x = new Axis { AxisType = AxisType.X, Name = "AxisX" };
            var y = new Axis { AxisType = AxisType.Y, Name = "AxisY" };
            _axisZ = new Axis { AxisType = AxisType.Z, Name = "AxisZ" };
            _axes.Add(x);
            _axes.Add(y);
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public Brush PlotBackground
        {
            get { return (Brush)GetValue(PlotBackgroundProperty); }
            set { SetValue(PlotBackgroundProperty, value); }
        }

        /// <summary>The chart the view belongs to.</summary>
        public C1Chart Chart { get; internal set; }

        /// <summary>All axes; the first two are X and Y.</summary>
        public AxisCollection Axes
        {
            get { return _axes; }
        }

        public Axis AxisX
        {
            get { return _axes[0]; }
        }

        public Axis AxisY
        {
            get { return _axes[1]; }
        }

        public Axis AxisZ
        {
            get { return _axisZ; }
        }

        /// <summary>The renderer that draws the data.</summary>
        public IRenderer Renderer { get; set; }

        /// <summary>An optional template that frames the plot.</summary>
        public DataTemplate ViewTemplate { get; set; }

        /// <summary>The 2D plot area.</summary>
        internal ChartViewport2D Viewport
        {
            get { return _viewport ?? (_viewport = new ChartViewport2D(this)); }
        }

        /// <summary>The element that shows the plot: the 3D viewport's canvas for 3D renderers, else the 2D viewport.</summary>
        internal FrameworkElement ViewElement
        {
            get
            {
                if (Renderer is IView3DRenderer)
                {
                    if (_viewport3D == null)
                        _viewport3D = new ChartViewport(this);
                    return _viewport3D.Canvas;
                }
                return Viewport;
            }
        }

        /// <summary>Lays out the renderer's plot in the given size.</summary>
        internal void AttachRenderer(double width, double height)
        {
            if (Renderer is IView3DRenderer)
            {
                if (_viewport3D != null)
                    _viewport3D.InvalidateGeometry();
            }
            else
                Viewport.Attach(Renderer, width, height);
        }

        internal void AddAxisView(Axis axis)
        {
            axis.View = this;
        }

        internal void RemoveAxisView(Axis axis)
        {
            axis.View = null;
        }

        /// <summary>Converts a point in data units into a point on the plot area.</summary>
        public Point PointFromData(Point point)
        {
            var c = Viewport.Converter;
            return c == null ? new Point(double.NaN, double.NaN) : c.ConvertPoint(point);
        }

        /// <summary>Converts a point on the plot area into data units.</summary>
        public Point PointToData(Point point)
        {
            return Viewport.ToData(point);
        }

        /// <summary>The plot area's rectangle within the chart.</summary>
        public Rect PlotRect
        {
            get
            {
                var vp = Viewport;
                var origin = new Point();
                if (Chart != null && vp.IsVisible && Chart.IsAncestorOf(vp))
                    origin = vp.TranslatePoint(origin, Chart);
                return new Rect(origin, new Size(vp.ActualWidth, vp.ActualHeight));
            }
        }

        /// <summary>Resets axes and renderer to their defaults.</summary>
        public void Reset()
        {
            foreach (var a in _axes)
                a.Reset();
            _axisZ.Reset();
        }

        /// <summary>A mouse gesture (rotation, zoom) starts: the chart stops relayout until it ends.</summary>
        internal void BeginGesture()
        {
            _gestures++;
            if (Chart != null)
                Chart.BeginUpdate();
        }

        internal void EndGesture()
        {
            if (_gestures > 0)
            {
                _gestures--;
                if (Chart != null)
                    Chart.EndUpdate();
            }
        }

        public static bool GetAttachedToCamera(DependencyObject obj)
        {
            return (bool)obj.GetValue(AttachedToCameraProperty);
        }

        public static void SetAttachedToCamera(DependencyObject obj, bool value)
        {
            obj.SetValue(AttachedToCameraProperty, value);
        }
    }
}
