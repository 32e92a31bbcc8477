/*
 * Draws a health-care test chart on top of a charting base class. Each series is added together
 * with its limit set, and the axes are fixed to stored scale limits. Alarm, warning and nominal
 * bands are painted as a translucent background canvas placed behind the chart in its parent Grid.
 * Limits holds one limit set per added series, and DrawLimits uses that count to choose a
 * single-band fill (bar or column) or a stepped multi-series polygon fill; it runs on every render
 * size change and again after the scale is set. UpdateSeries applies only every Nth incoming
 * update, refreshing values, axis annotations and a "not performed" overlay text. Scale changes
 * from the context menu are either saved per meter or reset to the "(default)" row of the chart
 * limits store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.WPF.C1Chart;
using PrireRia.Meters;
using PrireRia.Utils;
using EvdeNia;
using Midafen.Languages;
using HealthCareDataModel;
using PrireRia;
using System.Windows.Threading;
using WPF.PL.WPFMain.Styles;
 
namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    public class SonicHealthCareChart : SonicChart
    {
        /// <summary>
        /// Resolved from application resources in the constructor; if that resource is missing or
        /// is not a LanguageManagerEx, the 'as' cast leaves this null. It supplies the
        /// "NotPerformed" overlay text and the "Setscale" menu header.
        /// </summary>
        private LanguageManager mLanguage;
        /// <summary>
        /// When false, DrawLimits does nothing, so no band background is built on resize or after a
        /// scale change.
        /// </summary>
        public bool drawlimits = true;
        /// <summary>
        /// Counts UpdateSeries calls since the last applied update; it is reset to 0 each time an
        /// update is applied.
        /// </summary>
        private int currentupdatevalue;
        /// <summary>
        /// Created anew on each SetScale_Click to redraw the limits one second after the scale
        /// changes.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Remembered visibility of the limits canvas. OnRender re-applies it on every render,
        /// because SetLimitsBackground always creates a new canvas, and a new Canvas starts
        /// visible.
        /// </summary>
        private bool mShowLimits;
        /// <summary>
        /// Starts at 3 but is overwritten from the meter preferences on every UpdateSeries call,
        /// before it is compared.
        /// </summary>
        private int maxupdatevalue;
        /// <summary>
        /// Latched by the TestOutcome setter and cleared only in UpdateSeries, when an outcome
        /// other than NotPerformed arrives; that clearing is what triggers removal of the overlay
        /// text.
        /// </summary>
        private bool notperformed;
        /// <summary>
        /// True while the "txtNotPerformed" TextBlock is in the ChartGrid, so that repeated
        /// NotPerformed updates add it only once.
        /// </summary>
        public bool showingnotperformed;
        private EHealthcareTestOutcome testoutcome;

        public SonicHealthCareChart()
        {
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            Limits = new List<HealthCareLimits>();
            mShowLimits = true;
            // A one-entry palette, so every point of the series is drawn with the same resource
            // brush.
            CustomPalette = new Brush[]
                            {
                                (Brush)(Application.Current.Resources["sonicHealthCareColumnBrush"])
                            };
            // The limits canvas lives in the parent Grid rather than inside the chart, so it has
            // to be hidden and shown separately whenever the chart's visibility changes.
            IsVisibleChanged += SonicHealthCareChart_IsVisibleChanged;
            currentupdatevalue = 0;
            maxupdatevalue = 3;
        }

        #region Properties
        public string LabelName { get; set; }
        /// <summary>
        /// One HealthCareLimits per AddSeries call, in the order added. Index 0 is the set read by
        /// the limit indicator axis and by both single-band fills.
        /// </summary>
        public List<HealthCareLimits> Limits { get; set; }
        /// <summary>
        /// Set by AddSeries. Its Name keys the per-meter scale rows, and its
        /// Preferences.HealthScreenUpdates sets how many UpdateSeries calls make up one applied
        /// update.
        /// </summary>
        public Meter Meter { get; set; }

        /// <summary>
        /// Setting NotPerformed latches notperformed. Setting any other value does not clear that
        /// flag here; UpdateSeries clears it after removing the overlay.
        /// </summary>
        public EHealthcareTestOutcome TestOutcome
        {
            get
            {
                return testoutcome;
            }
            set
            {
                testoutcome = value;
                if (testoutcome == EHealthcareTestOutcome.NotPerformed)
                {
                    notperformed = true;
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Adds the series through the base AddSeries and gives every annotation the same data
        /// sequence. It then sets the axis scale and annotation templates, records the limits and,
        /// for Bar and Column charts, rebuilds the limit indicator axis.
        /// </summary>
        public void AddSeries(Meter meter, ChartType chartType, HealthCareLimits limits, ChartLimit chartLimits, IEnumerable<double> data, List<AxisAnnotation> annotations, string annoTemplateName, string seriesName = null)
        {
            Meter = meter;
            DataSeries ds = AddSeries(chartType, data, annoTemplateName, seriesName);
            // The annotations receive the same sequence object as the series, so the axis labels
            // and the bars start from identical values.
            annotations.ForEach(aa => aa.Data = data);
            ds.ToolTip = "{#YVAL}";
            // The non-bar branch acts only while Data.Children holds exactly one series, so only
            // the first series added sets the Y scale and the X annotations.
            SetupAxisAndLegendByChartType(limits, chartLimits, annotations, annoTemplateName);
            // This must come before BuildAxisLimitsIndicators, which reads Limits[0]; on the first
            // call it would otherwise find an empty list.
            Limits.Add(limits);
            if (chartType == ChartType.Bar || chartType == ChartType.Column)
            {
                BuildAxisLimitsIndicators();
            }
        }

        /// <summary>
        /// Replaces any axis named "LimitAxis" with a new one, so repeated calls (one per
        /// AddSeries, plus the scale-change timer) leave exactly one. Bar charts get an X-type axis
        /// and template; all other types get a Y-type axis and template.
        /// </summary>
        public void BuildAxisLimitsIndicators()
        {
            // remove any limit axis if found
            if (View.Axes.FirstOrDefault(a => a.Name == "LimitAxis") != null)
            {
                View.Axes.Remove(View.Axes.First(a => a.Name == "LimitAxis"));
            }

            Axis limitAxis = new Axis();

            if (ChartType == ChartType.Bar)
            {
                // FrameworkElement.FindResource searches up the element tree and then the
                // application resources, and it throws if the key is found nowhere.
                limitAxis.AnnoTemplate = FindResource("XAxisLimitIndicatorsTemplate");
                limitAxis.AxisType = AxisType.X;
            }
            else
            {
                limitAxis.AnnoTemplate = FindResource("YAxisLimitIndicatorsTemplate");
                limitAxis.AxisType = AxisType.Y;
            }

            limitAxis.IsDependent = true;
            // The axis is marked dependent and placed at the far position. Its labels come from
            // the items source set below.
            limitAxis.Position = AxisPosition.Far;
            if (Limits != null)
            {
                // The axis items are the numbers produced by the first limit set, which the
                // template renders as indicators.
                limitAxis.ItemsSource = Limits[0].ToDoubleArray();
            }
            limitAxis.Name = "LimitAxis";

            View.Axes.Add(limitAxis);
        }

        /// <summary>
        /// For example, a chart named "Flow" gives "LimitsCanvas_Flow". ShowLimits and
        /// SetLimitsBackground find the canvas by this name in the parent Grid, so charts that
        /// share a Grid need distinct names.
        /// </summary>
        public string GetLimitsCanvasName()
        {
            return string.Format("LimitsCanvas_{0}", Name);
        }

        /// <summary>
        /// Stores the flag first, then looks for the canvas under the nearest parent Grid. If the
        /// canvas is not built yet, only the flag changes, and OnRender applies it later. Hidden
        /// keeps the canvas's layout space, unlike Collapsed.
        /// </summary>
        public void ShowLimits(bool bShow)
        {
            mShowLimits = bShow;
            Grid chartGrid = (Grid)Utils.FindVisualParent<Grid>(this);
            Canvas limitsCanvas =
                (Canvas)Utils.FindVisualChildByName(chartGrid, GetLimitsCanvasName());
            if (limitsCanvas != null)
            {
                limitsCanvas.Visibility = mShowLimits ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Applies an update only once every HealthScreenUpdates calls. For example, with a
        /// preference of 3, calls 1 and 2 only increment the counter, and call 3 reaches 3, resets
        /// the counter to 0 and applies its own data. With a preference of 1 or less, every call
        /// applies.
        /// </summary>
        public void UpdateSeries(string seriesName, IEnumerable<double> data, EHealthcareTestOutcome[] outcomes, int numbars, System.Windows.Visibility visibile)
        {
            try
            {
                currentupdatevalue++;

                maxupdatevalue = Meter.Preferences.HealthScreenUpdates;
                if (currentupdatevalue >= maxupdatevalue)
                {
                    currentupdatevalue = 0;
                    // For "Peak" series, data and outcomes are reversed together, so each value
                    // stays paired with its outcome by index.
                    if (seriesName.Contains("Peak"))
                    {
                        data = Enumerable.Reverse(data).ToArray();
                        outcomes = Enumerable.Reverse(outcomes).ToArray();
                    }

                    // Auto scaling is switched off on both axes, so new values do not rescale the
                    // chart away from the stored scale.
                    View.AxisX.AutoMax = View.AxisX.AutoMin = View.AxisY.AutoMax = View.AxisY.AutoMin = false;

                    // Strip "_Direct" and "_All" off series name to find.

                    string cleanedseriesname = seriesName;

                    // The two suffixes are 7 and 4 characters long. They are checked in this
                    // order, so "Flow_Direct" gives "Flow" and "Flow_All_Direct" also gives
                    // "Flow".
                    if (cleanedseriesname.EndsWith("_Direct"))
                    {
                        cleanedseriesname = cleanedseriesname.Remove(cleanedseriesname.Length - 7);
                    }
                    if (cleanedseriesname.EndsWith("_All"))
                    {
                        cleanedseriesname = cleanedseriesname.Remove(cleanedseriesname.Length - 4);
                    }

                    DataSeries ds = Data.Children.FirstOrDefault(s => s.Name == cleanedseriesname);
                    double[] mydata = (double[])ds.ValuesSource;
                    double[] newdata = (double[])data;
                    // The values source is replaced only when the values differ, so an identical
                    // update does not rebind the series. Both casts need actual double arrays.
                    if (!mydata.SequenceEqual(newdata))
                    {
                        ds.ValuesSource = data;
                    }

                    // Pushes the outcomes and the full data array to every annotation on the
                    // category axis.
                    UpdateAxisAnnotationsWithOutcomesAndData(outcomes, data, numbars, visibile);

                    if (TestOutcome == EHealthcareTestOutcome.NotPerformed)
                    {
                        if (!showingnotperformed)
                        {
                            showingnotperformed = true;
                            // The overlay is large gray centred text placed in row 1 of the
                            // ancestor Grid named "ChartGrid", where it sits over the chart.
                            TextBlock txtNotPerformed = new TextBlock
                            {
                                Name = "txtNotPerformed",
                                FontSize = 24,
                                Text = mLanguage.GetText("NotPerformed"),
                                Foreground = Brushes.Gray,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center
                            };

                            Grid parentchildgrid = (Grid)Utils.FindFrameworkElementParentByName(this, "ChartGrid");
                            parentchildgrid.Children.Add(txtNotPerformed);
                            Grid.SetRow(txtNotPerformed, 1);
                        }
                    }
                    else
                    {
                        // Runs once after a NotPerformed period ends. It removes the first
                        // TextBlock named "txtNotPerformed" from the ChartGrid and resets both
                        // flags, so a later NotPerformed outcome shows the text again.
                        if (notperformed)
                        {
                            notperformed = false;
                            showingnotperformed = false;
                            Grid parentchildgrid = (Grid)Utils.FindFrameworkElementParentByName(this, "ChartGrid");
                            object objtoremove = new object();
                            foreach (object currobj in parentchildgrid.Children)
                            {
                                if (currobj as TextBlock != null)
                                {
                                    TextBlock resultstextblock = currobj as TextBlock;
                                    if (resultstextblock.Name == "txtNotPerformed")
                                    {
                                        objtoremove = currobj;
                                        break;
                                    }
                                }
                            }
                            TextBlock nptextblock = objtoremove as TextBlock;

                            if (nptextblock != null)
                            {
                                parentchildgrid.Children.Remove(nptextblock);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during an applied update is logged here and the rest of that
                // update is dropped; the counter has already been reset by then.
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Appends a "Setscale" item after the base menu items and routes it to the SetScale_Click
        /// override below.
        /// </summary>
        protected override void CreateContextMenu()
        {
            base.CreateContextMenu();
            MenuItem mi = new MenuItem{Header = mLanguage.GetText("Setscale")};
            mi.Click += SetScale_Click;
            ContextMenu.Items.Add(mi);
        }

        /// <summary>
        /// Looks in the main window's entity context for the row with this chart's Name and Meter
        /// "(default)". FirstOrDefault returns null when there is no such row.
        /// </summary>
        protected ChartLimit GetDefaultLimits()
        {
            return
                (((FrmMain)(Application.Current.MainWindow)).MCE.ChartLimits.FirstOrDefault(
                    cl => cl.ChartName == Name && cl.Meter == "(default)"));
        }
        /// <summary>
        /// The canvas visibility is re-applied before each base render, so a canvas that
        /// SetLimitsBackground has just rebuilt follows the current setting.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            ShowLimits(mShowLimits);
            base.OnRender(dc);
        }

        /// <summary>
        /// The band geometry is in pixel coordinates of the plot area, so it is rebuilt after every
        /// size change.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            DrawLimits();
        }

        /// <summary>
        /// After the base handler runs, either resets the axis to the "(default)" limits and
        /// deletes this meter's own row, or saves the current axis range as this meter's row. Bar
        /// charts scale X; all other types scale Y.
        /// </summary>
        protected override void SetScale_Click(object sender, RoutedEventArgs e)
        {
            base.SetScale_Click(sender, e);
            BeginUpdate();
            if (mAutoDefaultScale)
            {
                ChartLimit defaultLimits = GetDefaultLimits();
                if (ChartType == ChartType.Bar)
                {
                    View.AxisX.Min = defaultLimits.Minimum;
                    View.AxisX.Max = defaultLimits.Maximum;
                }
                else
                {
                    View.AxisY.Min = defaultLimits.Minimum;
                    View.AxisY.Max = defaultLimits.Maximum;
                }

                RemoveMeterSpecificScalePrefs();
            }
            else
            {
                SaveScalePrefs();
            }

            // Hack required to get limits to refresh correctly
            EndUpdate();
            // The interval is one second. Each tick stops the timer first, so the redraw runs only
            // once. It then rebuilds the bands and the limit axis and invalidates the chart.
            // Growing and shrinking the parent SonicWindow by one pixel makes WPF lay the window
            // out again.
            dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Tick += (s, evt) =>
            {
                ((DispatcherTimer)s).Stop();
                DrawLimits();
                BuildAxisLimitsIndicators();
                InvalidateVisual();
                SonicWindow w = (SonicWindow)Utils.FindParent<SonicWindow>(this);
                w.Width += 1;
                w.Width -= 1;
            };
            dispatcherTimer.Start();
        }

        /// <summary>
        /// The axis canvas (Y for Column, X otherwise, at index 1) is fetched only to check that it
        /// exists. When it is absent, no fill is built.
        /// </summary>
        public void BuildLimitBarFill()
        {
            Canvas c;

            if (ChartType == ChartType.Column)
            {
                c = GetAxisCanvas(AxisType.Y, 1);
            }
            else
            {
                c = GetAxisCanvas(AxisType.X, 1);
            }
            if (c != null)
            {
                _BuildLimitBarFill();
            }
        }

        /// <summary>
        /// Builds four translucent polygons (low alarm, low warning, high warning, high alarm)
        /// whose edges step from bar to bar, so each series shows its own limits. Every point is a
        /// data value converted to chart pixels by View.PointFromData. Nothing is drawn unless
        /// there are more than two bars.
        /// </summary>
        private void BuildMultiLimitsFill()
        {
            try
            {
                PointCollection cAlarmLow = new PointCollection();
                PointCollection cWarningLow = new PointCollection();
                PointCollection cWarningHigh = new PointCollection();
                PointCollection cAlarmHigh = new PointCollection();

                var bars = GetBars();

                if (bars.Length > 2) // well.. if we got less then this then had an error
                {
                    Canvas cL0 = GetLeftAxisCanvas();

                    // x0, the left start of every band, comes from translating a point of the left
                    // axis canvas into this chart's coordinates.
                    Point pL0 = cL0.TranslatePoint(new Point(cL0.ActualHeight, 0), this);
                    double x0 = pL0.X;

                    // The starting point at x0 uses the first limit set and is added only for
                    // limits that are not NaN.
                    if (!double.IsNaN(Limits[0].LowLimit))
                    {
                        cAlarmLow.Add(new Point(x0,
				            View.PointFromData(new Point(0, Limits[0].LowLimit)).Y));
                    }
                    if (!double.IsNaN(Limits[0].LowWarning))
                    {
                        cWarningLow.Add(new Point(x0,
                            View.PointFromData(new Point(0, Limits[0].LowWarning)).Y));
                    }

                    if (!double.IsNaN(Limits[0].HighWarning))
                    {
                        cWarningHigh.Add(new Point(x0,
                            View.PointFromData(new Point(0, Limits[0].HighWarning)).Y));
                    }

                    if (!double.IsNaN(Limits[0].HighLimit))
                        cAlarmHigh.Add(new Point(x0,
                            View.PointFromData(new Point(0, Limits[0].HighLimit)).Y));

                    double b1_left = (double)bars[1].GetValue(Canvas.LeftProperty);
                    double b0_left = (double)bars[0].GetValue(Canvas.LeftProperty);
                    double b0_width = bars[0].ActualWidth;

                    Canvas cB0 = GetBottomAxisCanvas();
                    double x1;

                    int nBars = Limits.Count;

                    double fBarRatio = 0.3;  // Keep bars this wide
                    // Each limit set gets a slot of width = bottom axis width / count, and the
                    // band edges step at 0.3 of a slot on each side of the slot's right edge. For
                    // example, width 600 and 3 sets give a slot of 200 and a half-width of 60, so
                    // the steps run at 140-260, 340-460 and 540-660.
                    double fSpaceRatio = cB0.ActualWidth / (nBars);
                    double fBarHalfWidth = fSpaceRatio * fBarRatio;

                    x1 = 0;
                    // Each set adds two points at the same height, one on each side of its step,
                    // so the line is flat across that bar and slopes between neighbouring bars.
                    for (int ii = 0; ii < Limits.Count; ii++)
                    {
                        int i = ii + 1;

                        double f_loc = (fSpaceRatio) * i;

                        x1 = f_loc - fBarHalfWidth;
                        cAlarmLow.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].LowLimit)).Y));
                        cWarningLow.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].LowWarning)).Y));

                        cWarningHigh.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].HighWarning)).Y));

                        cAlarmHigh.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].HighLimit)).Y));


                        x1 = f_loc + fBarHalfWidth;
                        cAlarmLow.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].LowLimit)).Y));
                        cWarningLow.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].LowWarning)).Y));

                        cWarningHigh.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].HighWarning)).Y));
                        cAlarmHigh.Add(new Point(x1,
                            View.PointFromData(new Point(0, Limits[ii].HighLimit)).Y));

                    }

                    // The last set's limits are carried out to the right edge, which is the bottom
                    // axis width offset by x0.
                    int it = Limits.Count-1;
                    x1 = cB0.ActualWidth + x0;
                    cAlarmLow.Add(new Point(x1,
                        View.PointFromData(new Point(0, Limits[it].LowLimit)).Y));
                    cWarningLow.Add(new Point(x1,
                        View.PointFromData(new Point(0, Limits[it].LowWarning)).Y));

                    cWarningHigh.Add(new Point(x1,
                        View.PointFromData(new Point(0, Limits[it].HighWarning)).Y));
                    cAlarmHigh.Add(new Point(x1,
                        View.PointFromData(new Point(0, Limits[it].HighLimit)).Y));


                    // Rebuild the region by reversing order and adding values in reverse lock step,
                    // not reversing the collection as a whole (i.e. not reverse each point in collection)
                    for (int i = cAlarmLow.Count() - 1; i >= 0; i--)
                    {
                        // The warning polygon runs along the warning line from left to right and
                        // returns along the alarm line from right to left, which encloses the
                        // strip between the two lines. This must happen before the closing corners
                        // are added to cAlarmLow below, or the warning shape would pick up those
                        // corners.
                        cWarningLow.Add(new Point(cAlarmLow[i].X,
                                                  cAlarmLow[i].Y));
                    }

                    for (int i = cAlarmHigh.Count() - 1; i >= 0; i--)
                    {
                        cWarningHigh.Add(new Point(cAlarmHigh[i].X,
                                                   cAlarmHigh[i].Y));
                    }

                    double y;
                
                    // The low alarm polygon is closed down to the Y axis minimum: bottom-right
                    // corner, bottom-left corner, then back to its first point. The high alarm
                    // polygon is closed the same way up to the axis maximum.
                    y = View.PointFromData(new Point(0,View.AxisY.ActualMin)).Y;
                    cAlarmLow.Add(new Point(x1, y));
                    cAlarmLow.Add(new Point(x0, y));
                    cAlarmLow.Add(cAlarmLow[0]);

                    y = View.PointFromData(new Point(0, View.AxisY.ActualMax)).Y;
                    cAlarmHigh.Add(new Point(x1, y));
                    cAlarmHigh.Add(new Point(x0, y));
                    cAlarmHigh.Add(cAlarmHigh[0]);

                    Color alarmColor = ((SolidColorBrush)Application.Current.FindResource("LimitAlarmSolidBrush")).Color;
                    // Color is a struct, so setting alpha to 136 (about 53% opacity) changes only
                    // this copy, not the resource brush.
                    alarmColor.A = 136;

                    SolidColorBrush cAlarmBrush = new SolidColorBrush(alarmColor);

                    Color warningColor = ((SolidColorBrush)Application.Current.FindResource("LimitWarningSolidBrush")).Color;
                    warningColor.A = 136;

                    SolidColorBrush cWarningBrush = new SolidColorBrush(warningColor);

                    // The four shapes are drawn only when the Y axis has a positive range;
                    // otherwise the existing background is left as it is.
                    if (View.AxisY.ActualMax > View.AxisY.ActualMin)
                    {
                        DrawingGroup dg = new DrawingGroup();


                        Polygon p = new Polygon();

                        p.Points = cAlarmLow;

                        p.Fill = cAlarmBrush;

                        // Must Measure/Arrange as we are not putting it into a Canvas object
                        // for simplicity... otherwise will end up with zero width/height.
                        p.Measure(new Size(View.PlotRect.Width, View.PlotRect.Height));
                        p.Arrange(View.PlotRect);

                        GeometryGroup gg = new GeometryGroup();

                        // Only the polygon's rendered geometry is kept. The four drawings are
                        // stacked in order (alarm low, warning low, warning high, alarm high) into
                        // one group, which becomes the canvas background.
                        gg.Children.Add(p.RenderedGeometry);

                        GeometryDrawing gd = new GeometryDrawing
                            (
                             cAlarmBrush,
                             null,
                             gg
                         );

                        dg.Children.Add(gd);

                        p = new Polygon();

                        p.Points = cWarningLow;

                        p.Fill = cWarningBrush;

                        p.Measure(new Size(View.PlotRect.Width, View.PlotRect.Height));
                        p.Arrange(View.PlotRect);
                        gg = new GeometryGroup();

                        gg.Children.Add(p.RenderedGeometry);

                        gd = new GeometryDrawing
                                (
                                    cWarningBrush,
                                    null,
                                    gg
                                    );

                        dg.Children.Add(gd);


                        p = new Polygon();

                        p.Points = cWarningHigh;

                        p.Fill = cWarningBrush;

                        p.Measure(new Size(View.PlotRect.Width, View.PlotRect.Height));
                        p.Arrange(View.PlotRect);
                        gg = new GeometryGroup();

                        gg.Children.Add(p.RenderedGeometry);

                        gd = new GeometryDrawing
                                (
                                    cWarningBrush,
                                    null,
                                    gg
                                    );

                        dg.Children.Add(gd);


                        p = new Polygon();

                        p.Points = cAlarmHigh;

                        p.Fill = cAlarmBrush;

                        p.Measure(new Size(View.PlotRect.Width, View.PlotRect.Height));
                        p.Arrange(View.PlotRect);
                        gg = new GeometryGroup();

                        gg.Children.Add(p.RenderedGeometry);

                        gd = new GeometryDrawing
                                (
                                 cAlarmBrush,
                                    null,
                                    gg
                                    );

                        dg.Children.Add(gd);

                        SetLimitsBackground(dg);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Lays five full-height strips from left to right, each starting where the previous one
        /// ended. Their widths come from CalcXAxisLimitBarFillRectWidths and their colours follow
        /// GetLimitSolidColorBrushes, so the order is alarm, warning, nominal, warning, alarm.
        /// </summary>
        public void BuildXAxisLimitBarFill()
        {
            double[] sizes = CalcXAxisLimitBarFillRectWidths();

            Brush[] sb = GetLimitSolidColorBrushes();

            DrawingGroup dg = new DrawingGroup();
            double h = View.PlotRect.Height;
            double cumulative = 0;
            for (int i = 0; i < 5; i++)
            {
                GeometryGroup gg = new GeometryGroup();
                gg.Children.Add(new RectangleGeometry(new Rect(cumulative, 0, sizes[i], h)));
                cumulative += sizes[i];
                GeometryDrawing gd = new GeometryDrawing
                    (
                     sb[i],
                        null,
                        gg
                        );
                dg.Children.Add(gd);
            }

            SetLimitsBackground(dg);
        }

        /// <summary>
        /// Lays the five strips along X and then rotates the group by 90 degrees, so sizes[0] ends
        /// up at the top and the strips stack downward (high alarm first, low alarm last).
        /// </summary>
        public void BuildYAxisLimitBarFill() 
        {
            double[] sizes = CalcYAxisLimitBarFillRectHeights();

            Brush[] sb = GetLimitSolidColorBrushes();

            DrawingGroup dg = new DrawingGroup();
        
            double cumulative = 0;
            for (int i = 0; i < 5; i++) 
            {
                GeometryGroup gg = new GeometryGroup();
                // use 5 pixel high rectangles like X axis, they get rotated to width of bars.
                gg.Children.Add(new RectangleGeometry(new Rect(cumulative, 0, sizes[i], 5)));
                cumulative += sizes[i];
                GeometryDrawing gd = new GeometryDrawing
                    (
                     sb[i],
                        null,
                        gg
                        );
                 dg.Children.Add(gd);
            }
            dg.Transform = new RotateTransform(90);
            SetLimitsBackground(dg);
        }

        /// <summary>
        /// Converts the first limit set to pixel X positions, using -1 for NaN limits. It cuts from
        /// the axis minimum upward for the low side and from the axis maximum downward for the high
        /// side, and the nominal width is whatever lies between. For example, with min at 0, max at
        /// 500 and limits at 50, 100, 400 and 450, the widths are 50, 50, 300, 50 and 50.
        /// </summary>
        public double[] CalcXAxisLimitBarFillRectWidths() 
        {
            double[] sizes = new double[5];

            double pL2_x = !double.IsNaN(Limits[0].LowLimit ) ? View.PointFromData(new Point(Limits[0].LowLimit,0)).X :-1;
            double pL1_x = !double.IsNaN(Limits[0].LowWarning) ? View.PointFromData(new Point(Limits[0].LowWarning,0)).X :-1;

            double pL4_x = !double.IsNaN(Limits[0].HighWarning) ? View.PointFromData(new Point(Limits[0].HighWarning,0)).X:-1;
            double pL5_x = !double.IsNaN(Limits[0].HighLimit) ? View.PointFromData(new Point(Limits[0].HighLimit,0)).X:-1;

            // These use the axis Min and Max that SetupAxisAndLegendByChartType assigned from the
            // stored chart limits, not the actual computed range.
            double pG_min_x = View.PointFromData(new Point(View.AxisX.Min,0)).X;
            double pG_max_x = View.PointFromData(new Point(View.AxisX.Max,0)).X;

            double basept = pG_min_x;
            double endpt = pG_max_x;

            if (pL2_x != -1) 
            {
                if (pL2_x > pG_min_x) 
                {
                    sizes[0] = Math.Max(0, pL2_x - pG_min_x);
                    basept = Math.Max(pG_min_x,pL2_x);
                }

                // The low warning width is considered only when a low alarm limit exists, and
                // likewise the high warning only when a high alarm limit exists; a missing alarm
                // leaves both of its strips at zero.
                if (pL1_x != -1 && pL1_x >0 ) 
                {
                    sizes[1] = Math.Max(0,pL1_x-basept);
                    basept = Math.Max(pG_min_x,pL1_x);
                }
            }

            if (pL5_x != -1) 
            {
                if (pL5_x < pG_max_x) 
                {
                    sizes[4] = Math.Max(0, pG_max_x - pL5_x);
                    endpt = Math.Min(pG_max_x,pL5_x);
                    
                }
                

                if (pL4_x != -1 && pL4_x < pG_max_x) 
                {
                    sizes[3] = Math.Max(0, endpt - pL4_x);
                    endpt = Math.Min(pG_max_x,pL4_x);
                }

              
            }

            sizes[2] = Math.Max(0, endpt - basept);

            return sizes;
        }

        /// <summary>
        /// Pixel Y grows downward, so the axis maximum has the smallest Y. Sizes run from top to
        /// bottom: high alarm, high warning, nominal, low warning, low alarm. For example, with max
        /// at 0, min at 300 and the four limits at 30, 60, 240 and 270, the heights are 30, 30,
        /// 180, 30 and 30.
        /// </summary>
        public double[] CalcYAxisLimitBarFillRectHeights() 
        {
            double[] sizes = new double[5];
            
            // A NaN limit falls back to the axis Min or Max, which collapses its strip to zero
            // height once the values are clamped.
            double pL2_y = View.PointFromData(new Point(0,!double.IsNaN(Limits[0].LowLimit ) ? Limits[0].LowLimit : View.AxisY.Min)).Y;
            double pL1_y = View.PointFromData(new Point(0,!double.IsNaN(Limits[0].LowWarning) ? Limits[0].LowWarning : View.AxisY.Min)).Y;

            double pL4_y = View.PointFromData(new Point(0,!double.IsNaN(Limits[0].HighWarning) ? Limits[0].HighWarning : View.AxisY.Max)).Y;
            double pL5_y = View.PointFromData(new Point(0,!double.IsNaN(Limits[0].HighLimit) ? Limits[0].HighLimit : View.AxisY.Max)).Y;

            double pG_min_y = View.PointFromData(new Point(0,View.AxisY.ActualMin)).Y;
            double pG_max_y = View.PointFromData(new Point(0,View.AxisY.ActualMax)).Y;

            // Limits outside the visible range are clamped to the plot edges before the
            // differences are taken.
            if (pL2_y > pG_min_y)
                pL2_y = pG_min_y;

            if (pL1_y > pG_min_y)
                pL1_y = pG_min_y;

            if (pL5_y < pG_max_y)
                pL5_y = pG_max_y;
            
            if (pL4_y < pG_max_y)
                pL4_y = pG_max_y;

            // Keeps the high warning from lying above the high alarm and the low warning from
            // lying below the low alarm, so no nominal or warning strip can come out negative from
            // crossed limits.
            if (pL4_y < pL5_y)
                pL4_y = pL5_y;

            if (pL1_y > pL2_y) 
                pL1_y = pL2_y;

            sizes[0] = pL5_y - pG_max_y;
                   
            sizes[1] =pL4_y - pL5_y;

            sizes[2] =pL1_y - pL4_y;

            sizes[3] =pL2_y - pL1_y;

            sizes[4] =pG_min_y - pL2_y;

            // Any remaining negative height is raised to zero, so a strip can vanish but never
            // overlap its neighbour.
            for (int i = 0; i < sizes.Length; i++) 
            {
                if (sizes[i] < 0)
                    sizes[i] = 0;
            }

            return sizes;
        }

        /// <summary>
        /// One limit set uses the single-band fill; the chart named "VelocityPathRatio_Test" also
        /// uses it with up to two sets. Every other case goes to the stepped multi-series fill.
        /// </summary>
        public void DrawLimits()
        {
            if (drawlimits)
            {
                if (Limits.Count == 1 || (Name == "VelocityPathRatio_Test" && Limits.Count <= 2))
                {
                    BuildLimitBarFill();
                }
                else
                {
                    BuildMultiLimitsFill();
                }
            }
        }

        /// <summary>
        /// Returns five brushes in strip order (alarm, warning, nominal, warning, alarm) to match
        /// the five size slots, each copied with alpha 136.
        /// </summary>
        public Brush[] GetLimitSolidColorBrushes()
        {
            SolidColorBrush[] s = new SolidColorBrush[5]
	        {
	        	Application.Current.FindResource("LimitAlarmSolidBrush") as SolidColorBrush,
                    Application.Current.FindResource("LimitWarningSolidBrush") as SolidColorBrush,
                    Application.Current.FindResource("LimitNominalSolidBrush") as SolidColorBrush,
                    Application.Current.FindResource("LimitWarningSolidBrush") as SolidColorBrush,
                     Application.Current.FindResource("LimitAlarmSolidBrush") as SolidColorBrush,
	       };

            List<Brush> ls = new List<Brush>();

            foreach (SolidColorBrush s_ in s)
            {
                Color c = s_.Color;
                c.A = 136;
                ls.Add(new SolidColorBrush(c));
            }

            return ls.ToArray();
        }

        /// <summary>
        /// Deletes this chart's row for the current meter and saves the change. When no such row
        /// exists, nothing is written.
        /// </summary>
        private void RemoveMeterSpecificScalePrefs()
        {
            MeasConEntities2 mce = (((FrmMain)(Application.Current.MainWindow)).MCE);

            ChartLimit mysl = mce.ChartLimits.FirstOrDefault(cl => cl.ChartName == Name && cl.Meter == Meter.Name);

            if (mysl != null)
            {
                mce.ChartLimits.DeleteObject(mysl);
                mce.SaveSonicChanges();
            }
        }

        /// <summary>
        /// Creates or updates this chart's row for the current meter. If the axis Min or Max is NaN
        /// (not set), the computed ActualMin or ActualMax is stored instead.
        /// </summary>
        private void SaveScalePrefs()
        {
            MeasConEntities2 mce = (((FrmMain)(Application.Current.MainWindow)).MCE);
            Axis a;
            if (ChartType == ChartType.Bar)
            {
                a = View.AxisX;
            }
            else
            {
                a = View.AxisY;
            }
            ChartLimit sl = mce.ChartLimits.FirstOrDefault(cl => cl.ChartName == Name && cl.Meter == Meter.Name);
            if (sl != null)
            {
                sl.Maximum = double.IsNaN(a.Max) ? a.ActualMax : a.Max;
                sl.Minimum = double.IsNaN(a.Min) ? a.ActualMin : a.Min;
            }
            else
            {
                sl = mce.ChartLimits.CreateObject();
                sl.Meter = Meter.Name;
                sl.ChartName = Name;
                sl.Maximum = double.IsNaN(a.Max) ? a.ActualMax : a.Max;
                sl.Minimum = double.IsNaN(a.Min) ? a.ActualMin : a.Min;
                mce.ChartLimits.AddObject(sl);
            }
            mce.SaveSonicChanges();
        }

        /// <summary>
        /// Replaces the named canvas in the nearest parent Grid with a new one painted by the
        /// drawing. The canvas is inserted at index 0 so it renders beneath the Grid's later
        /// children, including the chart. The chart and plot backgrounds become transparent so the
        /// bands show through, and the Grid becomes white.
        /// </summary>
        private void SetLimitsBackground(DrawingGroup dg)
        {

            Grid parent = (Grid)Utils.FindVisualParent<Grid>(this);
            Canvas limitsCanvas =
                (Canvas)Utils.FindVisualChildByName(parent, GetLimitsCanvasName());

            Point cGO = new Point(0, 0);
            // cGO is the chart's top-left corner in the Grid. The margin offsets the plot
            // rectangle by it, plus 2 pixels on the left and top.
            cGO = TranslatePoint(cGO, parent);

            if (limitsCanvas != null)
            {
                parent.Children.Remove(limitsCanvas);
            }

            limitsCanvas = new Canvas
                               {
                                   Name = GetLimitsCanvasName(),
                                   Background = new DrawingBrush(dg),
                                   Margin = new Thickness(
                                       View.PlotRect.Left + 2 + cGO.X,
                                       View.PlotRect.Top + 2 + cGO.Y,
                                       View.PlotRect.Right + cGO.X ,
                                       View.PlotRect.Bottom + cGO.Y
                                   ),
                                   Width = View.PlotRect.Width,
                                   Height = View.PlotRect.Height
                               };
            parent.Children.Insert(0, limitsCanvas);

            parent.Background = Brushes.White;
            View.PlotBackground = Background = Brushes.Transparent;
        }

        /// <summary>
        /// For Bar charts, sets the X scale from the stored limits and puts the annotations on Y.
        /// For other types, and only for the first series, sets the Y scale when limits are given.
        /// It then adds a right-docked legend for Pie and Doughnut charts, or puts the annotations
        /// on X otherwise.
        /// </summary>
        private void SetupAxisAndLegendByChartType(HealthCareLimits limits, ChartLimit chartLimits, IEnumerable<AxisAnnotation> annotations, string annoTemplateName)
        {
            Axis xAxis = View.AxisX;
            Axis yAxis = View.AxisY;
            // We do our own Min/Max setting
            xAxis.AutoMax = false;
            xAxis.AutoMin = false;
            yAxis.AutoMax = false;
            yAxis.AutoMin = false;
            if (ChartType == ChartType.Bar)
            {
                xAxis.Min = chartLimits.Minimum;
                xAxis.Max = chartLimits.Maximum;
                yAxis.ItemsSource = annotations;
                yAxis.AnnoTemplate = Application.Current.FindResource(annoTemplateName);
            }
            else
            {
                if (Data.Children.Count() == 1)
                {
                    if (limits != null)
                    {
                        yAxis.Min = chartLimits.Minimum;
                        yAxis.Max = chartLimits.Maximum;
                    }
                    {
                        if (ChartType == ChartType.Pie || ChartType == ChartType.Doughnut)
                        {
                            C1ChartLegend legend = new C1ChartLegend();
                            legend.SetValue(DockPanel.DockProperty, Dock.Right);
                            legend.Name = "chartLegend";
                            Children.Add(legend);

                        }
                        else
                        {
                            xAxis.ItemsSource = annotations;
                            xAxis.AnnoTemplate = Application.Current.FindResource(annoTemplateName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the limits canvas whenever the chart's Visibility property is anything but
        /// Visible; a failure is only logged.
        /// </summary>
        public void SonicHealthCareChart_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                ShowLimits(Visibility == Visibility.Visible);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Walks the category axis annotations in order (X for Column, Y for all other types). Each
        /// one gets the outcome at barcounter and the whole data array. For example, numbars 2
        /// gives the first annotation outcomes[2], while -1 starts at 0. If the outcomes run out,
        /// the exception is logged and the remaining annotations keep their old values.
        /// </summary>
        private void UpdateAxisAnnotationsWithOutcomesAndData(EHealthcareTestOutcome[] outcomes, IEnumerable<double> data, int numbars, System.Windows.Visibility visible)
        {
            try
            {
                int barcounter = 0;
                if (numbars != -1)
                {
                    barcounter = numbars;
                }

                double[] datarray = data.ToArray();

                foreach (AxisAnnotation a in (ChartType == ChartType.Column) ? View.AxisX.ItemsSource : View.AxisY.ItemsSource)
                {
                    if (visible == System.Windows.Visibility.Visible)
                    {
                        a.Outcome = outcomes[barcounter];
                    }
                    a.Outcome = outcomes[barcounter];
                    a.Data = datarray;
                    barcounter++;
                }
            }        
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Bar charts get the X strips only when there is exactly one limit set; every other chart
        /// type gets the Y strips.
        /// </summary>
        public void _BuildLimitBarFill()
        {
            if (ChartType == ChartType.Bar)
            {
                if (Limits.Count == 1)
                {
                    BuildXAxisLimitBarFill();
                }
            }
            else
            {

                BuildYAxisLimitBarFill();

            }

        }

        #endregion        
    }
}
