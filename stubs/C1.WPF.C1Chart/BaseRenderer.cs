// Stand-in for BaseRenderer (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// Base of the chart renderers: holds the series, measures their values (<see cref="A"/>), hands
    /// out styles and creates, styles and renders the plot elements.
    /// </summary>
    public class BaseRenderer : DependencyObject, IRenderer
    {
        /// <summary>Identifies the <see cref="ColorScheme"/> dependency property.</summary>
        public static readonly DependencyProperty ColorSchemeProperty = DependencyProperty.Register(
            "ColorScheme", typeof(ColorScheme), typeof(BaseRenderer), new PropertyMetadata(ColorScheme.Series));

        /// <summary>Identifies the <see cref="Inverted"/> dependency property.</summary>
        public static readonly DependencyProperty InvertedProperty = DependencyProperty.Register(
            "Inverted", typeof(bool), typeof(BaseRenderer), new PropertyMetadata(false));

        readonly List<IDataSeriesInfo> _series = new List<IDataSeriesInfo>();
        readonly Dictionary<string, DependencyProperty> _options = new Dictionary<string, DependencyProperty>();

        /// <summary>Measured values of the series; filled by <see cref="AnalyzeData"/>.</summary>
        internal DataInfo A;

        public BaseRenderer()
        {
            StyleGen = new StyleGenerator();
            InitOptions();
        }

        /// <summary>Gets or sets whether the X and Y axes are swapped.</summary>
        public bool Inverted
        {
            get { return (bool)GetValue(InvertedProperty); }
            set { SetValue(InvertedProperty, value); }
        }

        /// <summary>Gets or sets whether colours go by series or by point.</summary>
        public ColorScheme ColorScheme
        {
            get { return (ColorScheme)GetValue(ColorSchemeProperty); }
            set { SetValue(ColorSchemeProperty, value); }
        }

        /// <summary>Gets or sets whether the series are stacked.</summary>
        public bool IsStacked { get; set; }

        /// <summary>Gets or sets whether the series are stacked to 100 percent.</summary>
        public bool IsStacked100 { get; set; }

        /// <summary>Gets or sets the symbol (a DataTemplate) drawn for each point.</summary>
        public object Symbol { get; set; }

        /// <summary>Gets or sets the connection (a DataTemplate) drawn through the points.</summary>
        public object Connection { get; set; }

        /// <summary>The chart type the renderer was set up for.</summary>
        internal ChartType ChartType { get; set; }

        /// <summary>Names of the items (categories).</summary>
        internal object[] ItemNames { get; set; }

        /// <summary>The style generator that colours the series.</summary>
        internal StyleGenerator StyleGen { get; set; }

        /// <summary>Styles taken from the chart data.</summary>
        internal object Styles { get; set; }

        /// <summary>Options a chart type can set on the renderer, by name.</summary>
        internal Dictionary<string, DependencyProperty> OptionsBag
        {
            get { return _options; }
        }

        /// <summary>The converter from data into view units.</summary>
        public ICoordConverter CoordConverter { get; set; }

        /// <summary>Size of one symbol in view units.</summary>
        internal double SizeX { get; set; } = 0.5;

        /// <summary>The series to draw.</summary>
        internal List<IDataSeriesInfo> Series
        {
            get { return _series; }
        }

        /// <summary>The chart the renderer draws for.</summary>
        internal C1Chart Chart
        {
            get { return Visual as C1Chart; }
        }

        /// <summary>The kind of axes the renderer needs.</summary>
        internal virtual AxisView AxisView
        {
            get { return AxisView.Cartesian; }
        }

        #region IRenderer

        /// <summary>The control the renderer draws on.</summary>
        public UIElement Visual { get; set; }

        /// <summary>Whether the series changed since the last layout.</summary>
        public bool Dirty { get; set; }

        /// <summary>Removes all series.</summary>
        public void Clear()
        {
            _series.Clear();
            Dirty = true;
        }

        /// <summary>Adds a series.</summary>
        public void AddSeries(IDataSeriesInfo series)
        {
            _series.Add(series);
            Dirty = true;
        }

        #endregion

        /// <summary>Registers the options of this renderer in <see cref="OptionsBag"/>.</summary>
        protected virtual void InitOptions()
        {
        }

        /// <summary>
        /// Measures the series: counts (NRows series of at most NCols values with n1 dimensions),
        /// X and Y ranges, per-series sums of positive and negative values, column totals and the
        /// value range of dimension 0, stacked when <paramref name="stacked"/>.
        /// </summary>
        internal void AnalyzeData(bool stacked)
        {
            var a = new DataInfo();
            a.Reset();
            a.NRows = _series.Count;
            var values = new double[a.NRows][,];
            for (int s = 0; s < a.NRows; s++)
            {
                values[s] = _series[s].GetValues();
                if (values[s] != null)
                {
                    a.NCols = Math.Max(a.NCols, values[s].GetLength(1));
                    a.n1 = Math.Max(a.n1, values[s].GetLength(0));
                }
            }
            int dims = Math.Max(a.n1, 1);
            a.Maxvals = new double[dims];
            a.Minvals = new double[dims];
            for (int d = 0; d < dims; d++)
            {
                a.Maxvals[d] = double.NaN;
                a.Minvals[d] = double.NaN;
            }
            a.Posvals = new double[a.NRows];
            a.Negvals = new double[a.NRows];
            a.Totals = new double[dims, a.NCols];
            var pos = new double[a.NCols];
            var neg = new double[a.NCols];
            for (int s = 0; s < a.NRows; s++)
            {
                var v = values[s];
                if (v == null)
                    continue;
                for (int d = 0; d < v.GetLength(0); d++)
                    for (int i = 0; i < v.GetLength(1); i++)
                    {
                        double x = v[d, i];
                        if (double.IsNaN(x))
                            continue;
                        a.Totals[d, i] += x;
                        if (d == 0)
                        {
                            if (x > 0) { a.Posvals[s] += x; pos[i] += x; }
                            else { a.Negvals[s] += x; neg[i] += x; }
                            a.Range(ValueCoordinate.Y, x, x);
                        }
                        else if (d == 1)
                            a.Range(ValueCoordinate.X, x, x);
                        if (!stacked || d > 0)
                        {
                            if (double.IsNaN(a.Maxvals[d]) || x > a.Maxvals[d]) a.Maxvals[d] = x;
                            if (double.IsNaN(a.Minvals[d]) || x < a.Minvals[d]) a.Minvals[d] = x;
                        }
                    }
            }
            if (stacked && a.NCols > 0)
            {
                double max = double.MinValue, min = double.MaxValue;
                for (int i = 0; i < a.NCols; i++)
                {
                    double p = pos[i], n = neg[i];
                    if (IsStacked100)
                    {
                        double total = a.Totals[0, i];
                        p = total != 0 ? p / total : 0;
                        n = total != 0 ? n / total : 0;
                    }
                    max = Math.Max(max, p);
                    min = Math.Min(min, n);
                }
                a.Maxvals[0] = max;
                a.Minvals[0] = min;
            }
            A = a;
        }

        /// <summary>Shows one legend item a series.</summary>
        internal void UpdateLegend(LegendItems items)
        {
            if (items == null)
                return;
            items.Clear();
            for (int s = 0; s < _series.Count; s++)
            {
                var ds = _series[s] as DataSeries;
                if (ds == null)
                    continue;
                if (ds.SymbolShape == null)
                    ds.SymbolShape = StyleGen.Get(s);
                var symbol = new Rectangle { Width = 12, Height = 12, Fill = ds.SymbolShape.Fill, Stroke = ds.SymbolShape.Stroke };
                items.Add(new LegendItem(symbol, null, ds.Label, ds));
            }
        }

        /// <summary>The style of point <paramref name="index"/> of series <paramref name="series"/>.</summary>
        internal Style GetStyle(DataSeries ds, int series, int index)
        {
            return ds.SymbolStyle;
        }

        /// <summary>Creates the element of a template (a DataTemplate or an element); null if none.</summary>
        internal IPlotElement CreateElement(object template, Style style)
        {
            object o = template;
            var dt = template as DataTemplate;
            if (dt != null)
                o = dt.LoadContent();
            var pe = o as IPlotElement;
            var fe = o as FrameworkElement;
            if (pe != null && fe != null && style != null)
                fe.Style = style;
            return pe;
        }

        /// <summary>
        /// Renders an element at the context's current point, styles it and adds it to
        /// <paramref name="visuals"/>; returns the element or null when it renders nothing.
        /// </summary>
        internal object RenderElement(List<Visual> visuals, IPlotElement ele, DataSeries ds, RenderContext rc, ShapeStyle style, DataPoint dp)
        {
            if (ele == null)
                return null;
            if (!ele.Render(rc))
                return null;
            var pe = ele as PlotElement;
            if (pe != null)
            {
                pe.DataPoint = dp;
                pe.DataContext = dp;
                if (style != null)
                    style.UpdateShape(pe);
            }
            var v = ele as Visual;
            if (v != null)
                visuals.Add(v);
            return ele;
        }

        /// <summary>Renders the connection line of a series; null if the series has none.</summary>
        internal PlotElement RenderConnection(DataSeries ds, RenderContext rc, int series)
        {
            var ele = CreateElement(ds.Connection ?? Connection, ds.ConnectionStyle) as PlotElement;
            if (ele == null || !((IPlotElement)ele).Render(rc))
                return null;
            if (ds.ConnectionShape == null)
                ds.ConnectionShape = StyleGen.GetShapeStyle(false);
            ds.ConnectionShape.UpdateShape(ele);
            return ele;
        }

        /// <summary>Shows the series' point tooltip on the element.</summary>
        internal void AttachTooltip(DataSeries ds, FrameworkElement element)
        {
            if (ds.PointTooltipTemplate != null)
                element.ToolTip = new ContentControl { ContentTemplate = ds.PointTooltipTemplate, Content = element.DataContext };
            else if (ds.PointToolTip != null)
                element.ToolTip = ds.PointToolTip;
        }

        /// <summary>Sets labels and visibility of an axis for this renderer's data.</summary>
        internal virtual void AdjustAxisInternal(IAxis ax, double delta)
        {
        }
    }
}
