// Stand-in for DataSeries (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// A series of values: given directly (Values, ValuesSource) or bound to items (ItemsSource of
    /// the series or of the chart, through ValueBinding). It also holds how its points and its
    /// connection line look.
    /// </summary>
    public class DataSeries : FrameworkElement, IDataSeriesInfo
    {
        /// <summary>Identifies the <see cref="ItemsSource"/> dependency property.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(DataSeries), new PropertyMetadata(null, OnDataChanged));

        /// <summary>Identifies the <see cref="ValuesSource"/> dependency property.</summary>
        public static readonly DependencyProperty ValuesSourceProperty = DependencyProperty.Register(
            "ValuesSource", typeof(IEnumerable), typeof(DataSeries), new PropertyMetadata(null, OnDataChanged));

        /// <summary>Identifies the <see cref="Label"/> dependency property.</summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(string), typeof(DataSeries), new PropertyMetadata(null, OnDataChanged));

        DoubleCollection _values;
        BindingBase _valueBinding;
        readonly Dictionary<int, double[]> _resolved = new Dictionary<int, double[]>();

        public DataSeries()
        {
            IsDefaultSymbol = true;
            SymbolMarker = Marker.None;
        }

        /// <summary>Raised when the values or their source change.</summary>
        internal event EventHandler Changed;

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>The values (Y).</summary>
        public DoubleCollection Values
        {
            get { return _values; }
            set { _values = value; AssignPropertyChanged("Values"); }
        }

        /// <summary>Values taken from any sequence of numbers.</summary>
        public IEnumerable ValuesSource
        {
            get { return (IEnumerable)GetValue(ValuesSourceProperty); }
            set { SetValue(ValuesSourceProperty, value); }
        }

        /// <summary>Items the series takes its values from through the bindings.</summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Binding of the Y value to an item.</summary>
        public BindingBase ValueBinding
        {
            get { return _valueBinding; }
            set { _valueBinding = value; AssignPropertyChanged("ValueBinding"); }
        }

        /// <summary>Name of the Y axis the series is plotted against; null for the main one.</summary>
        public string AxisY { get; set; }

        public ChartType? ChartType { get; set; }
        public RenderMode RenderMode { get; set; }
        public SeriesDisplay Display { get; set; }
        public object Symbol { get; set; }
        public Style SymbolStyle { get; set; }
        public Marker SymbolMarker { get; set; }
        public object Connection { get; set; }
        public Style ConnectionStyle { get; set; }
        public Brush ConnectionStroke { get; set; }
        public Brush ConnectionFill { get; set; }
        public double ConnectionStrokeThickness { get; set; } = 1;
        public DataTemplate PointLabelTemplate { get; set; }
        public DataTemplate PointTooltipTemplate { get; set; }
        public object PointToolTip { get; set; }

        internal ShapeStyle SymbolShape { get; set; }
        internal ShapeStyle ConnectionShape { get; set; }

        /// <summary>Whether the series uses the renderer's symbol.</summary>
        internal bool IsDefaultSymbol { get; set; }

        /// <summary>Whether the values changed since they were last drawn.</summary>
        internal bool Dirty { get; set; }

        /// <summary>Occurs when an element of the series has been placed in the plot.</summary>
        public event EventHandler PlotElementLoaded;

        internal void FirePlotElementLoaded(object sender)
        {
            if (PlotElementLoaded != null)
                PlotElementLoaded(sender, EventArgs.Empty);
        }

        static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataSeries)d).AssignPropertyChanged(e.Property.Name);
        }

        /// <summary>Marks the series changed and tells the chart data.</summary>
        internal void AssignPropertyChanged(string property)
        {
            Dirty = true;
            _resolved.Clear();
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>The bindings of the value dimensions, in dimension order (0 is Y).</summary>
        internal virtual BindingBase[] GetBindings()
        {
            return new[] { ValueBinding };
        }

        /// <summary>The directly given values of dimension <paramref name="dim"/>; null if none.</summary>
        internal virtual IEnumerable GetDirectValues(int dim)
        {
            if (dim != 0)
                return null;
            return (IEnumerable)_values ?? ValuesSource;
        }

        /// <summary>Number of value dimensions.</summary>
        internal int Dimensions
        {
            get { return GetBindings().Length; }
        }

        #region IDataSeriesInfo

        /// <summary>Bindings the chart resolves against its own items; null when the series has items of its own.</summary>
        public BindingBase[] MemberPaths
        {
            get
            {
                var b = GetBindings();
                foreach (var x in b)
                    if (x != null)
                        return b;
                return null;
            }
        }

        public void SetResolvedValues(int index, object[] values)
        {
            _resolved[index] = ToDoubles(values);
        }

        /// <summary>
        /// Values by dimension: [0, i] is Y, [1, i] is X. Each dimension comes from the values set
        /// directly, else from the series' own items through its binding, else from what the chart
        /// resolved. Dimensions without values are left out; a missing value is NaN.
        /// </summary>
        public double[,] GetValues()
        {
            int dims = Dimensions;
            var rows = new List<double[]>();
            for (int d = 0; d < dims; d++)
            {
                double[] row = null;
                var direct = GetDirectValues(d);
                if (direct != null)
                    row = ToDoubles(Utils.EnumerableToArray(direct));
                else if (ItemsSource != null && GetBindings()[d] != null)
                    row = ResolveOwn(GetBindings()[d]);
                else if (_resolved.ContainsKey(d))
                    row = _resolved[d];
                if (row == null)
                {
                    if (d == 0)
                        return null;
                    break;
                }
                rows.Add(row);
            }
            int n = 0;
            foreach (var r in rows)
                n = Math.Max(n, r.Length);
            var res = new double[rows.Count, n];
            for (int d = 0; d < rows.Count; d++)
                for (int i = 0; i < n; i++)
                    res[d, i] = i < rows[d].Length ? rows[d][i] : double.NaN;
            return FitValues(res);
        }

        /// <summary>The values as drawn; a plain series draws them as they are.</summary>
        internal virtual double[,] FitValues(double[,] values)
        {
            return values;
        }

        #endregion

        double[] ResolveOwn(BindingBase binding)
        {
            var items = Utils.EnumerableToArray(ItemsSource);
            if (items == null)
                return new double[0];
            var proxy = new DataBindingProxy();
            var vals = new object[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                proxy.DataContext = items[i];
                vals[i] = proxy.GetValue(binding);
            }
            proxy.DataContext = null;
            return ToDoubles(vals);
        }

        internal object GetItem(int index)
        {
            var items = Utils.EnumerableToArray(ItemsSource);
            return items != null && index >= 0 && index < items.Length ? items[index] : null;
        }

        /// <summary>Converts values to doubles: numbers as they are, dates as OLE dates, the rest NaN.</summary>
        internal static double[] ToDoubles(object[] values)
        {
            if (values == null)
                return new double[0];
            var res = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                object v = values[i];
                if (v is DateTime)
                    res[i] = ((DateTime)v).ToOADate();
                else if (v == null || v is string && string.IsNullOrWhiteSpace((string)v))
                    res[i] = double.NaN;
                else
                {
                    try { res[i] = Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture); }
                    catch (FormatException) { res[i] = double.NaN; }
                    catch (InvalidCastException) { res[i] = double.NaN; }
                }
            }
            return res;
        }

        /// <summary>Calls <paramref name="action"/> for each item of the series that reports its changes.</summary>
        internal void EnumerateItemsSource(Action<INotifyPropertyChanged> action)
        {
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var inp = item as INotifyPropertyChanged;
                if (inp != null)
                    action(inp);
            }
        }

        /// <summary>The data point <paramref name="index"/> of this series (series number <paramref name="series"/>).</summary>
        internal DataPoint CreateDataPoint(int series, int index)
        {
            return new DataPoint(this, series, index, null);
        }

        /// <summary>Name of the element of a point: the series name with series and point numbers.</summary>
        internal string GetElementName(int series, int index)
        {
            return (string.IsNullOrEmpty(Name) ? "Series" + series : Name) + "_" + index;
        }
    }
}
