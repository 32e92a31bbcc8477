/*
 * Draws a C1Chart with one value series per measuring path, taken from bound items, plus optional
 * maximum and minimum limit lines. Each dependency property does one of two things: it writes its
 * value straight onto the chart, its axes or its legend, or it calls UpdateChart, which builds a
 * new ChartData from the current property values and replaces the chart's data with it.
 * UpdateChart does nothing until XYItemSource is set and NumberOfPaths is above zero, so the
 * series properties can be set in any order and the chart fills in once both are present. Chart
 * type and series auto-generation are reapplied on every rebuild, while axis, grid and title
 * settings are applied only from their own callbacks.
 */
namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using C1.WPF.C1Chart;
    using C1.WPF.C1Chart.Extended;

    /// <summary>
    /// Interaction logic for SonicTestChart.xaml
    /// </summary>
    public partial class SonicTestChart : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// The value reaches MyChart in two ways: directly from the callback below, and again at
        /// the start of every UpdateChart rebuild. Because WPF runs a property-changed callback
        /// only when the value changes, the rebuild is the only way the false default gets applied.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateSeriesProperty = DependencyProperty.Register(
            "AutoGenerateSeries", typeof(bool), typeof(SonicTestChart), new FrameworkPropertyMetadata(default(bool), OnAutoGenerateSeriesChanged));

        public bool AutoGenerateSeries
        {
            get { return (bool)GetValue(AutoGenerateSeriesProperty); }
            set { SetValue(AutoGenerateSeriesProperty, value); }
        }

        private static void OnAutoGenerateSeriesChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (bool)e.NewValue;
            chart.MyChart.AutoGenerateSeries = value;
        }

        /// <summary>
        /// Defaults to LineSmoothed. That default never triggers the callback, so it reaches
        /// MyChart the first time UpdateChart gets past its guard and calls UpdateChartType.
        /// </summary>
        public static readonly DependencyProperty ChartTypeProperty =
            DependencyProperty.Register(
                "ChartType", typeof(EChartType), typeof(SonicTestChart), new FrameworkPropertyMetadata(EChartType.LineSmoothed, OnChartTypeChanged));

        public EChartType ChartType
        {
            get { return (EChartType)GetValue(ChartTypeProperty); }
            set { SetValue(ChartTypeProperty, value); }
        }

        private static void OnChartTypeChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChartType();
        }

        /// <summary>
        /// Maps this control's chart-type enum onto C1's ChartType. It reads the current property
        /// rather than a parameter, which lets both the callback and every UpdateChart rebuild call
        /// it.
        /// </summary>
        private void UpdateChartType()
        {
            switch (this.ChartType)
            {
                case EChartType.Bar:
                    this.MyChart.ChartType = C1.WPF.C1Chart.ChartType.Bar;
                    break;
                case EChartType.LineSmoothed:
                    this.MyChart.ChartType = C1.WPF.C1Chart.ChartType.LineSmoothed;
                    break;
                case EChartType.Line:
                    this.MyChart.ChartType = C1.WPF.C1Chart.ChartType.Line;
                    break;
                case EChartType.XYPlot:
                    this.MyChart.ChartType = C1.WPF.C1Chart.ChartType.XYPlot;
                    break;
                // EChartType.LineStacked becomes C1's LineStacked100pc, so stacked lines are drawn
                // as shares of a 100 percent total rather than as absolute sums.
                case EChartType.LineStacked:
                    this.MyChart.ChartType = C1.WPF.C1Chart.ChartType.LineStacked100pc;
                    break;
                // Any EChartType value not matched above falls back to a plain Line chart.
                default:
                    this.MyChart.ChartType = C1.WPF.C1Chart.ChartType.Line;
                    break;
            }
        }

        /// <summary>
        /// Sets how many value series UpdateChart builds in each group. While it is zero or
        /// negative, UpdateChart builds nothing. In SNR mode the count doubles: 4 paths give 8
        /// series, 4 with suffix A and 4 with suffix B.
        /// </summary>
        public static readonly DependencyProperty NumberOfPathsProperty = DependencyProperty.Register(
            "NumberOfPaths", typeof(int), typeof(SonicTestChart), new FrameworkPropertyMetadata(default(int), OnNumberOfPathsChanged));

        public int NumberOfPaths
        {
            get { return (int)GetValue(NumberOfPathsProperty); }
            set { SetValue(NumberOfPathsProperty, value); }
        }

        private static void OnNumberOfPathsChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }

        /// <summary>
        /// UpdateChart only checks whether this is empty. When it is non-empty, series bind to flat
        /// member names such as "SNR2B". When it is empty, they bind to an indexer such as
        /// "SNR[2]". A null value takes the non-empty branch, because the test compares against
        /// string.Empty.
        /// </summary>
        public static readonly DependencyProperty InnerValueSourceProperty =
            DependencyProperty.Register(
                "InnerValueSource", typeof(string), typeof(SonicTestChart), new FrameworkPropertyMetadata(string.Empty, OnInnerValueSourceChanged));

        public string InnerValueSource
        {
            get { return (string)GetValue(InnerValueSourceProperty); }
            set { SetValue(InnerValueSourceProperty, value); }
        }

        private static void OnInnerValueSourceChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }
        protected virtual void OnInnerValueSourceChanged(bool oldInnerValueSource, bool newInnerValueSource)
        { }

        /// <summary>
        /// Axis settings like this one are written only from their callbacks, and WPF does not run
        /// a callback for the registered default. Until the property is set to a value different
        /// from its default, the C1 axis keeps its own initial setting.
        /// </summary>
        public static readonly DependencyProperty AxisXVisibilityProperty = DependencyProperty.Register(
            "AxisXVisibility", typeof(bool), typeof(SonicTestChart), new FrameworkPropertyMetadata(default(bool), OnAxisXVisibilityChanged));

        public bool AxisXVisibility
        {
            get { return (bool)GetValue(AxisXVisibilityProperty); }
            set { SetValue(AxisXVisibilityProperty, value); }
        }

        private static void OnAxisXVisibilityChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (bool)e.NewValue;
            chart.MyChart.View.AxisX.Visible = value;
        }


        public static readonly DependencyProperty AxisXMajorGridStrokeProperty = DependencyProperty.Register(
            "AxisXMajorGridStroke", typeof(Brush), typeof(SonicTestChart), new FrameworkPropertyMetadata(Brushes.LightGray, OnAxisXMajorGridStrokeChanged));

        public Brush AxisXMajorGridStroke
        {
            get { return (Brush)GetValue(AxisXMajorGridStrokeProperty); }
            set { SetValue(AxisXMajorGridStrokeProperty, value); }
        }

        private static void OnAxisXMajorGridStrokeChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (Brush)e.NewValue;
            chart.MyChart.View.AxisX.MajorGridStroke = value;
        }


        public static readonly DependencyProperty AxisXMajorGridStrokeThicknessProperty = DependencyProperty.Register(
            "AxisXMajorGridStrokeThickness", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(1d, OnAxisXMajorGridStrokeThicknessChanged));

        public double AxisXMajorGridStrokeThickness
        {
            get { return (double)GetValue(AxisXMajorGridStrokeThicknessProperty); }
            set { SetValue(AxisXMajorGridStrokeThicknessProperty, value); }
        }

        private static void OnAxisXMajorGridStrokeThicknessChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisX.MajorGridStrokeThickness = value;
        }


        /// <summary>
        /// Sets the spacing, in axis data units, between major ticks and grid lines. With the
        /// defaults of 10 here and 5 for the minor unit, a major line falls every 10 units and a
        /// minor line every 5.
        /// </summary>
        public static readonly DependencyProperty AxisXMajorUnitProperty = DependencyProperty.Register(
            "AxisXMajorUnit", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(10d, OnAxisXMajorUnitChanged));

        public double AxisXMajorUnit
        {
            get { return (double)GetValue(AxisXMajorUnitProperty); }
            set { SetValue(AxisXMajorUnitProperty, value); }
        }

        private static void OnAxisXMajorUnitChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisX.MajorUnit = value;
        }


        public static readonly DependencyProperty AxisXMinorGridStrokeProperty = DependencyProperty.Register(
            "AxisXMinorGridStroke", typeof(Brush), typeof(SonicTestChart), new FrameworkPropertyMetadata(Brushes.Transparent, OnAxisXMinorGridStrokeChanged));

        public Brush AxisXMinorGridStroke
        {
            get { return (Brush)GetValue(AxisXMinorGridStrokeProperty); }
            set { SetValue(AxisXMinorGridStrokeProperty, value); }
        }

        private static void OnAxisXMinorGridStrokeChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (Brush)e.NewValue;
            chart.MyChart.View.AxisX.MinorGridStroke = value;
        }


        public static readonly DependencyProperty AxisXMinorGridStrokeThicknessProperty = DependencyProperty.Register(
            "AxisXMinorGridStrokeThickness", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(1d, OnAxisXMinorGridStrokeThicknessChanged));

        public double AxisXMinorGridStrokeThickness
        {
            get { return (double)GetValue(AxisXMinorGridStrokeThicknessProperty); }
            set { SetValue(AxisXMinorGridStrokeThicknessProperty, value); }
        }

        private static void OnAxisXMinorGridStrokeThicknessChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisX.MinorGridStrokeThickness = value;
        }


        public static readonly DependencyProperty AxisXMinorUnitProperty = DependencyProperty.Register(
            "AxisXMinorUnit", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(5d, OnAxisXMinorUnitChanged));

        public double AxisXMinorUnit
        {
            get { return (double)GetValue(AxisXMinorUnitProperty); }
            set { SetValue(AxisXMinorUnitProperty, value); }
        }

        private static void OnAxisXMinorUnitChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisX.MinorUnit = value;
        }


        /// <summary>
        /// Defaults to true, unlike AxisXVisibility. The same rule applies: the default takes
        /// effect on the axis only after a change.
        /// </summary>
        public static readonly DependencyProperty AxisYVisibilityProperty = DependencyProperty.Register(
            "AxisYVisibility", typeof(bool), typeof(SonicTestChart), new FrameworkPropertyMetadata(true, OnAxisYVisibilityChanged));

        public bool AxisYVisibility
        {
            get { return (bool)GetValue(AxisYVisibilityProperty); }
            set { SetValue(AxisYVisibilityProperty, value); }
        }

        private static void OnAxisYVisibilityChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (bool)e.NewValue;
            chart.MyChart.View.AxisY.Visible = value;
        }


        public static readonly DependencyProperty AxisYMajorGridStrokeProperty = DependencyProperty.Register(
            "AxisYMajorGridStroke", typeof(Brush), typeof(SonicTestChart), new FrameworkPropertyMetadata(Brushes.Transparent, OnAxisYMajorGridStrokeChanged));

        public Brush AxisYMajorGridStroke
        {
            get { return (Brush)GetValue(AxisYMajorGridStrokeProperty); }
            set { SetValue(AxisYMajorGridStrokeProperty, value); }
        }

        private static void OnAxisYMajorGridStrokeChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (Brush)e.NewValue;
            chart.MyChart.View.AxisY.MajorGridStroke = value;
        }


        public static readonly DependencyProperty AxisYMajorGridStrokeThicknessProperty = DependencyProperty.Register(
            "AxisYMajorGridStrokeThickness", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(1d, OnAxisYMajorGridStrokeThicknessChanged));

        public double AxisYMajorGridStrokeThickness
        {
            get { return (double)GetValue(AxisYMajorGridStrokeThicknessProperty); }
            set { SetValue(AxisYMajorGridStrokeThicknessProperty, value); }
        }

        private static void OnAxisYMajorGridStrokeThicknessChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisY.MajorGridStrokeThickness = value;
        }


        public static readonly DependencyProperty AxisYMajorUnitProperty = DependencyProperty.Register(
            "AxisYMajorUnit", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(10d, OnAxisYMajorUnitChanged));

        public double AxisYMajorUnit
        {
            get { return (double)GetValue(AxisYMajorUnitProperty); }
            set { SetValue(AxisYMajorUnitProperty, value); }
        }

        private static void OnAxisYMajorUnitChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisY.MajorUnit = value;
        }


        public static readonly DependencyProperty AxisYMinorGridStrokeProperty = DependencyProperty.Register(
            "AxisYMinorGridStroke", typeof(Brush), typeof(SonicTestChart), new FrameworkPropertyMetadata(Brushes.Gray, OnAxisYMinorGridStrokeChanged));

        public Brush AxisYMinorGridStroke
        {
            get { return (Brush)GetValue(AxisYMinorGridStrokeProperty); }
            set { SetValue(AxisYMinorGridStrokeProperty, value); }
        }

        private static void OnAxisYMinorGridStrokeChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (Brush)e.NewValue;
            chart.MyChart.View.AxisY.MinorGridStroke = value;
        }


        public static readonly DependencyProperty AxisYMinorGridStrokeThicknessProperty = DependencyProperty.Register(
            "AxisYMinorGridStrokeThickness", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(1d, OnAxisYMinorGridStrokeThicknessChanged));

        public double AxisYMinorGridStrokeThickness
        {
            get { return (double)GetValue(AxisYMinorGridStrokeThicknessProperty); }
            set { SetValue(AxisYMinorGridStrokeThicknessProperty, value); }
        }

        private static void OnAxisYMinorGridStrokeThicknessChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisY.MinorGridStrokeThickness = value;
        }


        public static readonly DependencyProperty AxisYMinorUnitProperty = DependencyProperty.Register(
            "AxisYMinorUnit", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(10d, OnAxisYMinorUnitChanged));

        public double AxisYMinorUnit
        {
            get { return (double)GetValue(AxisYMinorUnitProperty); }
            set { SetValue(AxisYMinorUnitProperty, value); }
        }

        private static void OnAxisYMinorUnitChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (double)e.NewValue;
            chart.MyChart.View.AxisY.MinorUnit = value;
        }


        /// <summary>
        /// Changing the text, the alignment or the padding each calls UpdateAxisYTitle, which reads
        /// all three properties. A change to one therefore keeps the current values of the other
        /// two.
        /// </summary>
        public static readonly DependencyProperty AxisYTitleProperty = DependencyProperty.Register(
            "AxisYTitle", typeof(string), typeof(SonicTestChart), new FrameworkPropertyMetadata(string.Empty, OnAxisYTitleChanged));

        public string AxisYTitle
        {
            get { return (string)GetValue(AxisYTitleProperty); }
            set { SetValue(AxisYTitleProperty, value); }
        }

        private static void OnAxisYTitleChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateAxisYTitle();
        }


        public static readonly DependencyProperty AxisYTitleTextAlignmentProperty = DependencyProperty.Register(
            "AxisYTitleTextAlignment", typeof(TextAlignment), typeof(SonicTestChart), new FrameworkPropertyMetadata(TextAlignment.Right, OnAxisYTitleTextAlignmentChanged));

        public TextAlignment AxisYTitleTextAlignment
        {
            get { return (TextAlignment)GetValue(AxisYTitleTextAlignmentProperty); }
            set { SetValue(AxisYTitleTextAlignmentProperty, value); }
        }

        private static void OnAxisYTitleTextAlignmentChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateAxisYTitle();
        }


        /// <summary>
        /// Thickness takes left, top, right and bottom in that order, so the default leaves 10
        /// units of space below the title text only.
        /// </summary>
        public static readonly DependencyProperty AxisYTitlePaddingProperty = DependencyProperty.Register(
            "AxisYTitlePadding", typeof(Thickness), typeof(SonicTestChart), new FrameworkPropertyMetadata(new Thickness(0, 0, 0, 10), OnAxisYTitlePaddingChanged));

        public Thickness AxisYTitlePadding
        {
            get { return (Thickness)GetValue(AxisYTitlePaddingProperty); }
            set { SetValue(AxisYTitlePaddingProperty, value); }
        }

        private static void OnAxisYTitlePaddingChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateAxisYTitle();
        }


        /// <summary>
        /// UpdateChart uses the View of this CollectionViewSource, not the source object itself, as
        /// the items source. Every series and limit-line binding path is resolved against the items
        /// of that view. Assigning a new CollectionViewSource triggers a full rebuild.
        /// </summary>
        public static readonly DependencyProperty XYItemSourceProperty = DependencyProperty.Register(
            "XYItemSource", typeof(CollectionViewSource), typeof(SonicTestChart), new FrameworkPropertyMetadata(default(CollectionViewSource), OnXYItemSourceChanged));

        public CollectionViewSource XYItemSource
        {
            get { return (CollectionViewSource)GetValue(XYItemSourceProperty); }
            set { SetValue(XYItemSourceProperty, value); }
        }

        private static void OnXYItemSourceChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        /// <summary>
        /// Supplies legend labels in path order. They are used only when the array length equals
        /// NumberOfPaths exactly; any other length falls back to numbered labels. For example, 4
        /// paths with 3 names are labelled "Path 1" to "Path 4".
        /// </summary>
        public static readonly DependencyProperty PathNamesProperty = DependencyProperty.Register(
            "PathNames", typeof(string[]), typeof(SonicTestChart), new FrameworkPropertyMetadata(new string[] {}, OnPathNamesChanged));

        public string[] PathNames
        {
            get { return (string[])GetValue(PathNamesProperty); }
            set { SetValue(PathNamesProperty, value); }
        }

        private static void OnPathNamesChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        /// <summary>
        /// Holds the base binding path for every value series. If it contains "SNR", two groups
        /// suffixed A and B are built. When it is empty, UpdateChart still replaces the chart data,
        /// but with no series and no limit lines.
        /// </summary>
        public static readonly DependencyProperty XYValuesProperty = DependencyProperty.Register(
            "XYValues", typeof(string), typeof(SonicTestChart), new FrameworkPropertyMetadata(string.Empty, OnXYValuesChanged));

        public string XYValues
        {
            get { return (string)GetValue(XYValuesProperty); }
            set { SetValue(XYValuesProperty, value); }
        }

        private static void OnXYValuesChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        /// <summary>
        /// Holds brushes indexed by path number. They are applied only when there are at least as
        /// many brushes as paths: extra brushes are ignored, and too few leaves every series with
        /// the chart's own colours. The same brush is used for stroke and fill, and the A and B
        /// series of one path share it.
        /// </summary>
        public static readonly DependencyProperty PathStrokesProperty = DependencyProperty.Register(
            "PathStrokes", typeof(Brush[]), typeof(SonicTestChart), new FrameworkPropertyMetadata(DefaultColors.Brushes, OnPathStrokesChanged));

        public Brush[] PathStrokes
        {
            get { return (Brush[])GetValue(PathStrokesProperty); }
            set { SetValue(PathStrokesProperty, value); }
        }

        private static void OnPathStrokesChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        /// <summary>
        /// Applied to every value series during a rebuild, so changing the thickness rebuilds all
        /// the chart data rather than restyling the existing series.
        /// </summary>
        public static readonly DependencyProperty PathStrokeThicknessProperty = DependencyProperty.Register(
            "PathStrokeThickness", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(2d, OnPathStrokeThicknessChanged));

        public double PathStrokeThickness
        {
            get { return (double)GetValue(PathStrokeThicknessProperty); }
            set { SetValue(PathStrokeThicknessProperty, value); }
        }

        private static void OnPathStrokeThicknessChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }

        /// <summary>
        /// Holds a binding path, not a number. The maximum line binds to this member on each item.
        /// An empty string means no maximum line is drawn.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(string), typeof(SonicTestChart), new FrameworkPropertyMetadata(string.Empty, OnMaxValueChanged));

        public string MaxValue
        {
            get { return (string)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static void OnMaxValueChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(string), typeof(SonicTestChart), new FrameworkPropertyMetadata(string.Empty, OnMinValueChanged));

        public string MinValue
        {
            get { return (string)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        private static void OnMinValueChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        /// <summary>
        /// Becomes the maximum line's label. The default is "Max.".
        /// </summary>
        public static readonly DependencyProperty MaxLabelProperty = DependencyProperty.Register(
            "MaxLabel", typeof(string), typeof(SonicTestChart), new FrameworkPropertyMetadata("Max.", OnMaxLabelChanged));

        public string MaxLabel
        {
            get { return (string)GetValue(MaxLabelProperty); }
            set { SetValue(MaxLabelProperty, value); }
        }

        private static void OnMaxLabelChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        public static readonly DependencyProperty MinLabelProperty = DependencyProperty.Register(
            "MinLabel", typeof(string), typeof(SonicTestChart), new FrameworkPropertyMetadata("Min.", OnMinLabelChanged));

        public string MinLabel
        {
            get { return (string)GetValue(MinLabelProperty); }
            set { SetValue(MinLabelProperty, value); }
        }

        private static void OnMinLabelChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        /// <summary>
        /// Used for both the stroke and the fill of the maximum line.
        /// </summary>
        public static readonly DependencyProperty MaxStrokeProperty = DependencyProperty.Register(
            "MaxStroke", typeof(Brush), typeof(SonicTestChart), new FrameworkPropertyMetadata(DefaultColors.MaxLimitBrush, OnMaxStrokeChanged));

        public Brush MaxStroke
        {
            get { return (Brush)GetValue(MaxStrokeProperty); }
            set { SetValue(MaxStrokeProperty, value); }
        }

        private static void OnMaxStrokeChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        public static readonly DependencyProperty MaxStrokeThicknessProperty = DependencyProperty.Register(
            "MaxStrokeThickness", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(2d, OnMaxStrokeThicknessChanged));

        public double MaxStrokeThickness
        {
            get { return (double)GetValue(MaxStrokeThicknessProperty); }
            set { SetValue(MaxStrokeThicknessProperty, value); }
        }

        private static void OnMaxStrokeThicknessChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }

        public static readonly DependencyProperty MinStrokeProperty = DependencyProperty.Register(
            "MinStroke", typeof(Brush), typeof(SonicTestChart), new FrameworkPropertyMetadata(DefaultColors.MinLimitBrush, OnMinStrokeChanged));

        public Brush MinStroke
        {
            get { return (Brush)GetValue(MinStrokeProperty); }
            set { SetValue(MinStrokeProperty, value); }
        }

        private static void OnMinStrokeChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        public static readonly DependencyProperty MinStrokeThicknessProperty = DependencyProperty.Register(
            "MinStrokeThickness", typeof(double), typeof(SonicTestChart), new FrameworkPropertyMetadata(2d, OnMinStrokeThicknessChanged));

        public double MinStrokeThickness
        {
            get { return (double)GetValue(MinStrokeThicknessProperty); }
            set { SetValue(MinStrokeThicknessProperty, value); }
        }

        private static void OnMinStrokeThicknessChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            chart.UpdateChart();
        }


        /// <summary>
        /// Written straight to the legend declared in the XAML, which starts collapsed to match
        /// this default.
        /// </summary>
        public static readonly DependencyProperty LegendVisibilityProperty = DependencyProperty.Register(
            "LegendVisibility", typeof(Visibility), typeof(SonicTestChart), new FrameworkPropertyMetadata(Visibility.Collapsed, OnLegendVisibilityChanged));

        public Visibility LegendVisibility
        {
            get { return (Visibility)GetValue(LegendVisibilityProperty); }
            set { SetValue(LegendVisibilityProperty, value); }
        }

        private static void OnLegendVisibilityChanged
            (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (SonicTestChart)d;
            var value = (Visibility)e.NewValue;
            chart.MyChartLegend.Visibility = value;
        }

        #endregion

        public SonicTestChart()
        {
            // Must run first, because it creates MyChart and MyChartLegend, which the lines below
            // and every property callback use.
            this.InitializeComponent();

            LineAreaOptions.SetOptimizationRadius(this.MyChart, 10);
            // With the default values (no XYItemSource and zero paths), the guard in UpdateChart
            // makes this call return without touching the chart. Data appears once both of those
            // properties are set.
            this.UpdateChart();
        }

        /// <summary>
        /// Builds a new TextBlock from all three title properties each time instead of editing the
        /// previous one, so the three settings are always applied together.
        /// </summary>
        private void UpdateAxisYTitle()
        {
            this.MyChart.View.AxisY.Title = new TextBlock { Text = this.AxisYTitle, TextAlignment = this.AxisYTitleTextAlignment, Padding = this.AxisYTitlePadding };
        }

        /// <summary>
        /// Rebuilds the whole data set from the current property values and hands it to MyChart in
        /// a single assignment at the end. Almost every series-related callback ends up here, so
        /// any one change rebuilds every series and limit line.
        /// </summary>
        private void UpdateChart()
        {
            // When this test fails, the method returns and the chart keeps whatever Data it
            // already had. For example, setting NumberOfPaths back to 0 leaves the series from the
            // last successful rebuild on screen.
            if (this.XYItemSource != null && this.NumberOfPaths > 0)
            {
                // Re-pushes AutoGenerateSeries and the chart type so that their defaults, which
                // never fire a callback, are in force from the first successful build.
                this.MyChart.AutoGenerateSeries = AutoGenerateSeries;
                this.UpdateChartType();
                // The new ChartData draws its items from the view and is attached to the chart
                // only at the end. Until then, the chart keeps showing the previous series.
                ChartData chartData = new ChartData { ItemsSource = this.XYItemSource.View };
                chartData.Children.Clear();
                if (!string.IsNullOrEmpty(this.XYValues))
                {
                    // One group is normal. Two groups means SNR mode, where each path has an A and
                    // a B series.
                    int seriesGroups = 1;
                    string seriesSuffix = "";
                    // String.Contains is an ordinal, case-sensitive substring test. "SNR" and
                    // "PathSNR" switch on the two groups; "snr" does not.
                    if (this.XYValues.Contains("SNR"))
                    {
                        seriesGroups = 2;
                    }

                    // In SNR mode, group 0 gets suffix A and group 1 gets suffix B. With a single
                    // group the suffix stays empty, so no letter is added to the binding path.
                    for (int group = 0; group < seriesGroups; group++)
                    {
                        if (group == 0 && seriesGroups > 1)
                        {
                            seriesSuffix = "A";
                        }
                        if (group == 1 && seriesGroups > 0)
                        {
                            seriesSuffix = "B";
                        }

                        // Each group adds one series per path in path order. For 3 paths in SNR
                        // mode, Children ends up holding 0A, 1A, 2A, 0B, 1B, 2B, followed by any
                        // limit lines.
                        for (int c = 0; c < NumberOfPaths; c++)
                        {
                            XYDataSeries dataSerie = new XYDataSeries
                            {
                                RenderMode = RenderMode.Fast,
                            };
                            string valueBindingPath;
                            // Flat-name form. With XYValues "SNR", path index 2 and group B, the
                            // binding path is "SNR2B". Outside SNR mode the same path index gives
                            // "SNR2".
                            if (InnerValueSource != string.Empty)
                            {
                                valueBindingPath = this.XYValues + c.ToString() + seriesSuffix;
                            }
                            else
                            {
                                // Indexer form. With XYValues "Values" and path index 2, the path
                                // is "Values[2]", which reads element 2 of each item's Values
                                // member.
                                valueBindingPath = this.XYValues + "[" + c.ToString() + "]";
                            }
                            // The Binding has no Source, so its path is resolved against each item
                            // the chart takes from the view.
                            dataSerie.ValueBinding = new Binding(valueBindingPath);

                            if (PathStrokes.Length >= NumberOfPaths)
                            {
                                dataSerie.ConnectionStroke = PathStrokes[c];
                                dataSerie.ConnectionFill = PathStrokes[c];
                            }
                            dataSerie.ConnectionStrokeThickness = this.PathStrokeThickness;

                            if (PathNames.Length == NumberOfPaths)
                            {
                                dataSerie.Label = PathNames[c];
                            }
                            else
                            {
                                // The path index is zero-based and the label is one-based, so
                                // index 0 is labelled "Path 1". In SNR mode, the A and B series of
                                // a path get the same label.
                                dataSerie.Label = "Path " + (c + 1).ToString();
                            }

                            chartData.Children.Add(dataSerie);
                        }
                    }

                    // Limit lines are added only after all value series. A null MaxValue also
                    // passes this test, because it compares against string.Empty.
                    if (this.MaxValue != string.Empty)
                    {
                        TrendLine trendLine = new TrendLine();

                        trendLine.ValueBinding = new Binding(this.MaxValue);
                        // MaxY fits the trend line to the largest of the values bound through
                        // MaxValue, giving a single upper limit line instead of a curve through
                        // every point.
                        trendLine.FitType = FitType.MaxY;
                        trendLine.ConnectionStrokeThickness = this.MaxStrokeThickness;
                        trendLine.ConnectionStroke = this.MaxStroke;
                        trendLine.ConnectionFill = this.MaxStroke;
                        trendLine.Label = this.MaxLabel;

                        chartData.Children.Add(trendLine);
                    }

                    // Mirrors the maximum line above, using the Min properties.
                    if (this.MinValue != string.Empty)
                    {
                        TrendLine trendLine = new TrendLine();

                        trendLine.ValueBinding = new Binding(this.MinValue);
                        // MinY fits the line to the smallest of the bound values.
                        trendLine.FitType = FitType.MinY;
                        trendLine.ConnectionStrokeThickness = this.MinStrokeThickness;
                        trendLine.ConnectionStroke = this.MinStroke;
                        trendLine.ConnectionFill = this.MinStroke;
                        trendLine.Label = this.MinLabel;

                        chartData.Children.Add(trendLine);
                    }

                }
                // This one assignment replaces all earlier series and limit lines. It also runs
                // when XYValues is empty, leaving the chart with an items source but no series.
                this.MyChart.Data = chartData;
            }
        }
    }
}
