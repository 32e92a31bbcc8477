// Stand-in for Axis (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// A chart axis: its range (fixed or automatic), the visible window (Value and Scale), units,
    /// annotation format and labels, grid strokes and title.
    /// </summary>
    public class Axis : FrameworkElement, IAxis
    {
        /// <summary>Identifies the <see cref="Foreground"/> dependency property.</summary>
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register(
            "Foreground", typeof(Brush), typeof(Axis), new PropertyMetadata(null));

        /// <summary>Identifies the <see cref="MajorGridStroke"/> dependency property.</summary>
        public static readonly DependencyProperty MajorGridStrokeProperty = DependencyProperty.Register(
            "MajorGridStroke", typeof(Brush), typeof(Axis), new PropertyMetadata(null));

        /// <summary>Identifies the <see cref="MinorGridStroke"/> dependency property.</summary>
        public static readonly DependencyProperty MinorGridStrokeProperty = DependencyProperty.Register(
            "MinorGridStroke", typeof(Brush), typeof(Axis), new PropertyMetadata(null));

        double _min = double.NaN, _max = double.NaN;
        double _value = 0.5, _scale = 1;

        public Axis()
        {
            MajorUnit = double.NaN;
            MinorUnit = double.NaN;
            LogBase = double.NaN;
            MinScale = 1e-5;
            MajorGridStrokeThickness = 1;
            MinorGridStrokeThickness = 1;
        }

        /// <summary>The chart the axis belongs to.</summary>
        public C1Chart Chart { get; internal set; }

        /// <summary>The view the axis belongs to.</summary>
        internal ChartView View { get; set; }

        public AxisType AxisType { get; set; }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public Brush MajorGridStroke
        {
            get { return (Brush)GetValue(MajorGridStrokeProperty); }
            set { SetValue(MajorGridStrokeProperty, value); }
        }

        public Brush MinorGridStroke
        {
            get { return (Brush)GetValue(MinorGridStrokeProperty); }
            set { SetValue(MinorGridStrokeProperty, value); }
        }

        public double MajorGridStrokeThickness { get; set; }

        public double MinorGridStrokeThickness { get; set; }

        /// <summary>Fixed minimum; NaN for automatic.</summary>
        public double Min
        {
            get { return _min; }
            set { _min = value; Invalidate(); }
        }

        /// <summary>Fixed maximum; NaN for automatic.</summary>
        public double Max
        {
            get { return _max; }
            set { _max = value; Invalidate(); }
        }

        /// <summary>Whether the minimum is taken from the data.</summary>
        public bool AutoMin
        {
            get { return double.IsNaN(_min); }
            set { if (value) Min = double.NaN; }
        }

        /// <summary>Whether the maximum is taken from the data.</summary>
        public bool AutoMax
        {
            get { return double.IsNaN(_max); }
            set { if (value) Max = double.NaN; }
        }

        /// <summary>The minimum in use (the fixed one, else the data's).</summary>
        public double ActualMin
        {
            get { return double.IsNaN(_min) ? DataMin : _min; }
        }

        /// <summary>The maximum in use (the fixed one, else the data's).</summary>
        public double ActualMax
        {
            get { return double.IsNaN(_max) ? DataMax : _max; }
        }

        /// <summary>Range of the data, set by the renderer.</summary>
        internal double DataMin { get; set; } = double.NaN;
        internal double DataMax { get; set; } = double.NaN;

        /// <summary>Position of the visible window in the range, 0 to 1.</summary>
        public double Value
        {
            get { return _value; }
            set { _value = Math.Max(0, Math.Min(1, value)); Invalidate(); }
        }

        /// <summary>Part of the range that is visible, 0 to 1.</summary>
        public double Scale
        {
            get { return _scale; }
            set { _scale = Math.Max(MinScale, Math.Min(1, value)); Invalidate(); }
        }

        /// <summary>Smallest scale zooming may reach.</summary>
        public double MinScale { get; set; }

        /// <summary>Fraction of the visible window one scroll step moves.</summary>
        internal double theW
        {
            get { return 0.1; }
        }

        public double MajorUnit { get; set; }

        public double MinorUnit { get; set; }

        public double LogBase { get; set; }

        public bool IsTime { get; set; }

        public bool Visible { get; set; } = true;

        public string AnnoFormat { get; set; }

        public object AnnoTemplate { get; set; }

        public object Title { get; set; }

        public AxisPosition Position { get; set; }

        /// <summary>Items whose values and labels the axis shows instead of computed ones.</summary>
        public IEnumerable ItemsSource { get; set; }

        /// <summary>Binding of an item's value (position) on the axis, for <see cref="ItemsSource"/>.</summary>
        public BindingBase ItemsValueBinding { get; set; }

        /// <summary>Binding of an item's label, for <see cref="ItemsSource"/>.</summary>
        public BindingBase ItemsLabelBinding { get; set; }

        /// <summary>Whether the axis takes its range from another axis instead of the data.</summary>
        public bool IsDependent { get; set; }

        /// <summary>Scroll bar shown beside the axis.</summary>
        public FrameworkElement ScrollBar { get; set; }

        /// <summary>Formats a value with <see cref="AnnoFormat"/> (as a date when the axis is a time axis).</summary>
        public string FormatAnnotation(object value)
        {
            if (value == null)
                return string.Empty;
            if (IsTime && value is double)
                value = DateTime.FromOADate((double)value);
            var f = value as IFormattable;
            if (f != null && !string.IsNullOrEmpty(AnnoFormat))
                return f.ToString(AnnoFormat, System.Globalization.CultureInfo.CurrentCulture);
            return value.ToString();
        }

        /// <summary>How many major ticks the axis shows: from MajorUnit when set, else 10.</summary>
        public int GetMajorCount()
        {
            double min = ActualMin, max = ActualMax;
            if (!double.IsNaN(MajorUnit) && MajorUnit > 0 && !double.IsNaN(min) && !double.IsNaN(max) && max > min)
                return Math.Max(1, (int)Math.Round((max - min) / MajorUnit));
            return 10;
        }

        /// <summary>Sets the values and labels the axis shows; the plain axis draws no labels.</summary>
        public void SetItemLabels(double[] values, object[] labels)
        {
        }

        /// <summary>Back to automatic range, full window.</summary>
        internal void Reset()
        {
            _min = _max = double.NaN;
            _value = 0.5;
            _scale = 1;
        }

        void Invalidate()
        {
            if (Chart != null)
            {
                Chart._shouldRescaleAxis = true;
                Chart.Invalidate();
            }
        }
    }
}
