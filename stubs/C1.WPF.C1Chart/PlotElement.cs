// Stand-in for PlotElement (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// Base of every element a chart plots: a shape whose geometry the element builds at render time
    /// from a <see cref="RenderContext"/>, with the data point and label it stands for.
    /// </summary>
    public class PlotElement : Shape, IPlotElement
    {
        /// <summary>The geometry the element draws; built by Render.</summary>
        protected Geometry geometry = new PathGeometry();
        Size _size = new Size(5, 5);

        protected override Geometry DefiningGeometry
        {
            get { return geometry ?? Geometry.Empty; }
        }

        /// <summary>Gets or sets the size of the element (symbols).</summary>
        public Size Size
        {
            get { return _size; }
            set { _size = value; InvalidateMeasure(); }
        }

        /// <summary>Gets or sets whether the element is drawn side by side with its neighbours.</summary>
        public bool IsClustered { get; set; }

        /// <summary>Gets or sets the data point the element stands for.</summary>
        public DataPoint DataPoint { get; set; }

        /// <summary>Gets or sets the point label shown beside the element.</summary>
        public Visual Label { get; set; }

        /// <summary>Gets or sets the series the element belongs to.</summary>
        internal IDataSeriesInfo DataSeries { get; set; }

        /// <summary>Gets or sets the index of the point in its series; -1 for the whole series.</summary>
        internal int DataIndex { get; set; } = -1;

        /// <summary>Occurs when the element has been placed in the plot.</summary>
        public event RoutedEventHandler PlotElementLoaded;

        internal void FirePlotElementLoaded(object sender, RoutedEventArgs e)
        {
            if (PlotElementLoaded != null)
                PlotElementLoaded(sender, e);
        }

        /// <summary>Builds the geometry from the context; false when nothing can be drawn.</summary>
        protected virtual bool Render(RenderContext rc)
        {
            return true;
        }

        bool IPlotElement.Render(RenderContext rc)
        {
            return Render(rc);
        }

        /// <summary>Whether the element can be drawn by the given renderer.</summary>
        protected virtual bool IsCompatible(IRenderer rend)
        {
            return rend is BaseRenderer;
        }

        /// <summary>The rectangle a label of the element is placed against.</summary>
        internal virtual Rect LabelRect
        {
            get
            {
                Rect r = geometry != null ? geometry.Bounds : Rect.Empty;
                return r.IsEmpty ? new Rect(0, 0, Size.Width, Size.Height) : r;
            }
        }

        /// <summary>The shape that stands for the element in the legend.</summary>
        protected virtual Shape LegendShape
        {
            get { return DefaultLegendShape; }
        }

        /// <summary>A small rectangle with the element's fill and stroke.</summary>
        protected Shape DefaultLegendShape
        {
            get
            {
                return new Rectangle
                {
                    Width = 16,
                    Height = 12,
                    Fill = Fill,
                    Stroke = Stroke,
                    StrokeThickness = StrokeThickness,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
            }
        }

        /// <summary>Creates the symbol element for a marker; null for <see cref="Marker.None"/>.</summary>
        public static PlotElement Create(Marker marker)
        {
            switch (marker)
            {
                case Marker.Box:
                    return new BoxSymbol();
                case Marker.Dot:
                    return new DotSymbol();
            }
            return null;
        }

        /// <summary>
        /// The connector line of a point label: the line attached to the label element, if any.
        /// </summary>
        public static Line GetLabelLine(Visual label)
        {
            var fe = label as FrameworkElement;
            return fe == null ? null : fe.Tag as Line;
        }
    }
}
