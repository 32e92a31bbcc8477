/*
 * Extends the charting library's C1Chart control with time-based trend, bar and column views of
 * tag data, plus drag-to-zoom, drag-and-drop acceptance, relative/absolute value switching and
 * decorated bars. Series are added through AddSeries, AddGenericSeries or AddTagSeries.
 * AddTagSeries builds the series, records its list of XYNameData in LiveData, then sets axis
 * bindings, axis ranges and the X scale so that at most MaxDataPointsOnScreen points show at once.
 * Mouse down, move and up share mMouseStart and mZoomDragBorder to draw a rectangle in the parent
 * Grid; SetZoom then turns that rectangle into axis Scale and Value. Each Bar that finishes
 * loading passes through Cd_PlotElementLoaded, which re-orients its gradient, narrows single-point
 * bars, overlays stripes and can animate its height change.
 */
namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Configuration;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Media.Animation;
  using System.Windows.Shapes;
  using C1.WPF.C1Chart;
  using PrireRia.ISS;
  using PrireRia.Utils;
  using EvdeNia;
  using WPF.PL.WPFMain.Windows.Main.DataVisualization;

  public class SonicChart : C1Chart
  {
    // Fields
    protected int DefaultTimeOnXAxis = 600;
    /// <summary>
    /// Logging display last chosen from the context menu; set by AbsoRel_Click before the values
    /// are recomputed.
    /// </summary>
    public SonicChart.LoggingDataType currentlogstyle;
    public ChartZoomWindow ChartZW;
    /// <summary>
    /// When true, AddTagSeries lets the bar/column path recompute axis limits; SetScale_Click sets
    /// it false once the user enters manual limits.
    /// </summary>
    protected bool mAutoDefaultScale;
    /// <summary>
    /// Divisor in SetXAxisScaleToDefaultTimeOnScreen when it sets the smallest allowed X scale.
    /// </summary>
    protected int MinPointsOnScreen = 5;
    /// <summary>
    /// Parent-grid position where a zoom drag began; non-null only between a qualifying mouse down
    /// and the following mouse up.
    /// </summary>
    protected System.Windows.Point? mMouseStart;
    /// <summary>
    /// Counts Bar load events against maxupdate in Cd_PlotElementLoaded, which resets it to zero
    /// each time the two match.
    /// </summary>
    private int currentupdate;
    private System.Windows.Controls.Grid mParentGrid;
    private System.Windows.Controls.Border mPlotRectBorder;
    /// <summary>
    /// Cached axis canvases found by GetAxisCanvas for index 0, so the visual tree is searched only
    /// until a match is found.
    /// </summary>
    private System.Windows.Controls.Canvas mXAxisCanvas;
    private System.Windows.Controls.Canvas mYAxisCanvas;
    private System.Windows.Controls.Border mZoomDragBorder;
    private int maxupdate;
    /// <summary>
    /// Holds per-path accumulator lists that ChangeRelative reads under the keys "Performance_Test"
    /// and "VOS_Test"; it must be filled before a relative view is picked.
    /// </summary>
    public Hashtable extrainfo;
    /// <summary>
    /// Rendered bounds of each plot element keyed by GetKey, kept so SetupAnimation can animate
    /// from the previous size.
    /// </summary>
    protected Hashtable plotElementRects = new Hashtable();
    private List<WPFIssTag> extraTags = new List<WPFIssTag>();

    // Methods
    public SonicChart()
    {
      // Any failure while setting up is logged rather than thrown, so the control still
      // constructs.
      try
      {
        int outValue;
        // A missing or non-numeric MaxGraphPointsOnScreen setting falls back to the built-in
        // default of 0x2710 (10000) points.
        if (int.TryParse(ConfigurationManager.AppSettings["MaxGraphPointsOnScreen"], out outValue))
        {
          this.MaxDataPointsOnScreen = outValue;
        }
        else
        {
          this.MaxDataPointsOnScreen = 0x2710;
        }
        // Both scrollbars start collapsed; UpdateScrollbars shows them only when an axis is zoomed
        // in (Scale below 1).
        base.View.AxisX.ScrollBar = new AxisScrollBar
        {
          Visibility = Visibility.Collapsed
        };
        base.View.AxisY.ScrollBar = new AxisScrollBar
        {
          Visibility = Visibility.Collapsed
        };
        base.AllowDrop = true;
        this.IsZoomable = false;
        this.Animate = false;
        this.AnimationDuration = new System.Windows.Duration(TimeSpan.FromMilliseconds(200.0));
        base.ChartType = ChartType.Line;
        // LineAreaOptions.SetOptimizationRadius sets the library's line optimization radius to 1.0
        // for this chart.
        LineAreaOptions.SetOptimizationRadius(this, 1.0);
        this.currentupdate = 0;
        this.maxupdate = 3;
        // Palette comes from the application resources sonicChartSeries1Brush through
        // sonicChartSeries8Brush.
        base.CustomPalette = this.GetSeriesBrushes();
        // Creating the zoom window here, hidden, means ChartZW is non-null from construction on.
        this.ShowZoomWindow(false);
        this.mAutoDefaultScale = true;
        // The context menu is built on Loaded, after the template is applied.
        this.Loaded += new RoutedEventHandler(this.SonicChart_Loaded);
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    // Properties
    public bool Animate { get; set; }

    public System.Windows.Duration AnimationDuration { get; set; }

    public bool IsZoomable { get; set; }

    /// <summary>
    /// Each tag's live point list, keyed by meter name followed by tag name; created on the first
    /// AddTagSeries call and used by the relative/absolute conversions.
    /// </summary>
    public Hashtable LiveData { get; private set; }

    /// <summary>
    /// Lazily finds the plot border once and reuses it for every coordinate translation.
    /// </summary>
    public Border PlotRectBorder
    {
      get
      {
        if (this.mPlotRectBorder == null)
        {
          this.mPlotRectBorder = this.GetPlotBorder();
        }
        return this.mPlotRectBorder;
      }
    }

    protected int MaxDataPointsOnScreen { get; set; }

    /// <summary>
    /// Adds a series of plain Y values, hooks bar post-processing to its plot elements, and splits
    /// the point budget across all series.
    /// </summary>
    public DataSeries AddSeries(ChartType chartType, IEnumerable<double> data, string annoTemplateName, string seriesName = null)
    {
      DataSeries series = SetupDataSeries(seriesName, data);
      // Removing before adding keeps exactly one handler attached if the same series object ever
      // passes through here again.
      series.PlotElementLoaded-=(new EventHandler(this.Cd_PlotElementLoaded));
      series.PlotElementLoaded+=(new EventHandler(this.Cd_PlotElementLoaded));
     
      base.ChartType = chartType;
      base.Data.Children.Add(series);
      base.Visibility = Visibility.Visible;
      this.CalcMaxPoints();
      return series;
    }

    /// <summary>
    /// Adds an X/Y series built from Points; unlike AddSeries it attaches no plot-element handler,
    /// so these bars get no stripes or animation.
    /// </summary>
    public DataSeries AddGenericSeries(ChartType chartType, List<Point> points, string seriesName = null)
    {
      DataSeries series = SetupGenericDataSeries(seriesName, points);
      base.ChartType = chartType;
      base.Data.Children.Add(series);
      base.Visibility = Visibility.Visible;
      this.CalcMaxPoints();
      return series;
    }

    /// <summary>
    /// Adds a live or logged tag as a series and reconfigures axes for the chart type; everything
    /// runs inside BeginUpdate/EndUpdate so the chart redraws once.
    /// </summary>
    public void AddTagSeries(ChartType chartType, List<Point> previousData, WPFIssTag tag, string name = "")
    {
      base.BeginUpdate();
      try
      {
        var axis = base.View.AxisX;
        axis.IsTime = true;
        

        // Throws if a series for the same meter and tag is already in LiveData, because
        // Hashtable.Add rejects duplicate keys; the catch below logs it and no series is added.
        DataSeries ser = this.BuildDataSeriesForTagChart(tag, previousData);
        if (name.Length > 0)
        {
          ser.Label = name;
        }
        base.Data.Children.Add(ser);
        List<XYNameData> lxyndata = ser.ItemsSource as List<XYNameData>;
        // The list always has at least one point here, because BuildDataSeriesForTagChart adds a
        // starting value to an empty list.
        int i = lxyndata.Count;
        base.ChartType = chartType;

        // Bar and column views show only the current value, so the series is cut down to its last
        // point, relabelled with the given name.
        if (chartType == ChartType.Bar || chartType == ChartType.Column)
        {
          XYNameData xyndata = lxyndata[i - 1];
          if (!string.IsNullOrEmpty(name))
          {
            xyndata.Name = name;
          }
          lxyndata.Clear();
          lxyndata.Add(xyndata);
          // A Bar chart lays values along the X axis (SetForXAxisValues swaps the bindings); a
          // Column chart keeps them on Y.
          if (chartType == ChartType.Bar)
          {
            this.SetForXAxisValues();
          }
          else
          {
            this.SetForYAxisValues();
          }
          this.SetAxisMinMaxFromAllSeries(this.mAutoDefaultScale);
        }
        else
        {
          axis.IsTime = true;
          // OLE Automation dates count days, so a major unit of 1/1000 day places ticks 86.4
          // seconds apart.
          axis.MajorUnit = 1 / 1000.0;

          this.SetForYAxisValues();
          // Trend charts always auto-fit both axes here, regardless of mAutoDefaultScale.
          this.SetAxisMinMaxFromAllSeries(true);
        }
        base.ChartType = chartType;

        if (chartType == ChartType.Line || chartType == ChartType.LineSmoothed)
        {
          // The legend is inserted only when the first line series arrives, so adding more series
          // does not stack legends.
          if (base.Data.Children.Count() == 1)
          {
            this.BuildChartLegend(Dock.Right);
          }
        }
        base.Visibility = Visibility.Visible;
        this.CalcMaxPoints();
        // Runs after CalcMaxPoints so the X scale uses the per-series budget that includes this
        // series.
        this.SetXAxisScaleToMaxPoints();
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
      finally
      {
        base.EndUpdate();
      }
    }

    public void DisableToolTips()
    {
      // Removing the tooltip object disables tooltips; EnableToolTips makes a new one.
      base.ToolTip = null;
    }

    public void EnableToolTips()
    {
      this.InitTooltips();
    }

    /// <summary>
    /// Returns the index-th library axis canvas of the given axis type, matched by the runtime type
    /// name "AxisCanvas" and its AxisType property read through reflection.
    /// </summary>
    public Canvas GetAxisCanvas(AxisType axistype, int index)
    {
      Canvas ret = null;
      if (axistype == AxisType.X && index == 0)
      {
        if (this.mXAxisCanvas != null)
        {
          return mXAxisCanvas;
        }
      }
      else if (axistype == AxisType.Y && index == 0)
      {
        if (this.mYAxisCanvas != null)
        {
          return mYAxisCanvas;
        }
      }

      if (ret == null)
      {
        int i = 0;
        var foundCanvas = Utils.FindVisualChildren<Canvas>(this, false);

        foreach (var c in foundCanvas)
        {
          Type ctype = c.GetType();
          if (ctype.Name == "AxisCanvas")
          {
            // The library's axis canvas type is matched by name only, so its AxisType property is
            // read through reflection.
            AxisType tmpAxisType = (AxisType)ctype.GetProperty("AxisType").GetValue(c, null);
            if (tmpAxisType == axistype)
            {
              // Counts only canvases of the requested axis type, so index 1 means the second X (or
              // Y) axis canvas in visual-tree order.
              if (i++ == index)
              {
                ret = c as Canvas;
                break;
              }
            }
          }
        }

        // Only index 0 is cached; a null result is stored too, which leaves the cache empty and
        // causes a new search next time.
        if (axistype == AxisType.X && index == 0)
        {
          this.mXAxisCanvas = ret;
        }
        else if (axistype == AxisType.Y && index == 0)
        {
          this.mYAxisCanvas = ret;
        }
      }

      return ret;
    }

    /// <summary>
    /// The plot border is the first Border whose logical parent is the first DockPanel in the
    /// chart's visual tree; null if there is none.
    /// </summary>
    public Border GetPlotBorder()
    {
      Border ret = null;
      var parentDockPanel = Utils.FindVisualChildren<DockPanel>(this, false)[0] as DockPanel;

      foreach (Border border in Utils.FindVisualChildren<Border>(parentDockPanel, false))
      {
        if (border.Parent == parentDockPanel)
        {
          ret = border;
          break;
        }
      }

      return ret;
    }

    /// <summary>
    /// Converts a data coordinate to a position in the parent Grid, for placing overlays over the
    /// plot.
    /// </summary>
    public Point GetPointForDataPos(Point dataPos)
    {
      Point ret = base.View.PointFromData(dataPos);
      var chartParent = this.Parent as Grid;
      var plotRect = this.PlotRectBorder;

      ret = plotRect.TranslatePoint(ret, chartParent);
      // Subtracts the plot border's padding plus a fixed 2 pixels so the point lines up with the
      // Grid's content origin.
      ret.Y -= plotRect.Padding.Top + 2;
      ret.X -= plotRect.Padding.Left + 2;
      return ret;
    }

    public double GetPointForXDataPos(double xDataPos)
    {
      return this.GetPointForDataPos(new Point(xDataPos, 0.0)).X;
    }

    /// <summary>
    /// Scale 1 shows the whole axis range and Value 0.5 centres it, which undoes any drag zoom on
    /// both axes.
    /// </summary>
    public void ResetZoom()
    {
      try
      {
        base.BeginUpdate();
        base.View.AxisX.Scale = 1.0;
        base.View.AxisX.Value = 0.5;
        base.View.AxisY.Scale = 1.0;
        base.View.AxisY.Value = 0.5;
        this.UpdateScrollbars();
      }
      finally
      {
        base.EndUpdate();
      }
    }

    public void ShowZoomWindow(bool show)
    {
      if (this.ChartZW == null)
      {
        this.ChartZW = new ChartZoomWindow(this);
      }
      this.ChartZW.Visibility = show ? Visibility.Visible : Visibility.Hidden;
    }

    public virtual void Shutdown()
    {
      foreach (var ds in base.Data.Children)
      {
        ds.PlotElementLoaded -= new EventHandler(this.Cd_PlotElementLoaded);
      }
    }

    /// <summary>
    /// Splits the configured point budget evenly across series: with the default 10000 and 4 series
    /// each series gets 2500 points on screen. Every caller here runs it after adding a series, so
    /// the count is at least one.
    /// </summary>
    protected int CalcMaxPoints()
    {
      int MaxGraphPointsOnScreen;
      if (!int.TryParse(ConfigurationManager.AppSettings["MaxGraphPointsOnScreen"], out MaxGraphPointsOnScreen))
      {
        MaxGraphPointsOnScreen = 0x2710;
      }
      MaxDataPointsOnScreen = MaxGraphPointsOnScreen / ((DataSeriesCollection)Data.Children).Count();
      return MaxDataPointsOnScreen;
    }

    /// <summary>
    /// Turns every live series into one category point: each keeps only its last value, placed at X
    /// = 0, 1, 2, ... in series order and named after the series.
    /// </summary>
    protected void ConfigureAllDataSeriesForDynamicChart()
    {
      if (this.LiveData != null)
      {
        try
        {
          int i = 0;

          // X becomes a plain index instead of a time, since each point's X is now its series
          // position.
          base.View.AxisX.IsTime = false;

          BarColumnOptions.SetSize(this, 5.0);
          foreach (DataSeries ds in base.Data.Children)
          {
            List<XYNameData> series = ds.ItemsSource as List<XYNameData>;

            if (series != null && series.Count() > 0)
            {
              var xyndata = series.Last();
              xyndata.X = i;
              xyndata.Name = ds.Name;
              i++;
              //we only need the last piece of data for this chart type
              series.Clear();
              series.Add(xyndata);
            }
          }
        }
        catch (Exception ecp)
        {
          Utils.WriteException(ecp, "");
        }
      }
    }

    /// <summary>
    /// Switches the X axis back to time values and drops any custom X annotation template.
    /// </summary>
    protected void ConfigureAllDataSeriesForTrendChart()
    {
      try
      {
        base.BeginUpdate();
        Axis axisX = base.View.AxisX;

        // x-values need to be a measure of time for the candle and line charts
        axisX.IsTime = true;

        axisX.AnnoTemplate = null;
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
      finally
      {
        base.EndUpdate();
      }
    }

    protected virtual void CreateContextMenu()
    {
      base.ContextMenu = new System.Windows.Controls.ContextMenu();
    }

    /// <summary>
    /// Collects every Bar under the view's parent, such as the bars of bar and column series.
    /// </summary>
    protected Bar[] GetBars()
    {
      return Utils.FindVisualChildren<Bar>(base.View.Parent, false).Select(v => (Bar)v).ToArray();
    }

    /// <summary>
    /// Picks the axis canvas with the largest Canvas.Top, that is the one lowest in the chart;
    /// found by the string form of the object, unlike GetAxisCanvas.
    /// </summary>
    protected Canvas GetBottomAxisCanvas()
    {
      Canvas ret = null;
      var foundCanvas = Utils.FindVisualChildren<Canvas>(this, false);

      foreach (var foundCanvasObj in foundCanvas)
      {
        if (foundCanvasObj.ToString().Contains("AxisCanvas"))
        {
          var tmpCanvas = foundCanvasObj as Canvas;
          double lhs = (double)tmpCanvas.GetValue(Canvas.TopProperty);
          double rhs = (ret != null) ? (double)ret.GetValue(Canvas.TopProperty) : 0.0;
          if ((ret == null) || (lhs > rhs))
          {
            ret = foundCanvasObj as Canvas;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Picks the axis canvas with the smallest Canvas.Left, the leftmost axis canvas.
    /// </summary>
    protected Canvas GetLeftAxisCanvas()
    {
      Canvas ret = null;
      var foundCanvas = Utils.FindVisualChildren<Canvas>(this, false);

      foreach (var foundCanvasObj in foundCanvas)
      {
        if (foundCanvasObj.ToString().Contains("AxisCanvas"))
        {
          var tmpCanvas = foundCanvasObj as Canvas;
          double lhs = (double)tmpCanvas.GetValue(Canvas.LeftProperty);
          double rhs = (ret != null) ? (double)ret.GetValue(Canvas.LeftProperty) : 0.0;
          if ((ret == null) || (lhs < rhs))
          {
            ret = foundCanvasObj as Canvas;
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Counts the points in a series from Values, a List&lt;XYNameData&gt; or double[]
    /// ValuesSource, or a List&lt;XYNameData&gt; ItemsSource; any other source, such as a list of
    /// Points, counts as zero.
    /// </summary>
    protected int GetNumPointsInSeries(DataSeries ds)
    {
      int c = 0;
      if (ds.Values != null)
      {
        c = ds.Values.Count();
      }
      else
      {
        if (ds.ValuesSource is List<XYNameData>)
        {
          c = ((List<XYNameData>)ds.ValuesSource).Count();
        }
        else if (ds.ValuesSource is double[])
        {
          c = ((double[])ds.ValuesSource).Count();
        }
        else if (ds.ItemsSource is List<XYNameData>)
        {
          c = ((List<XYNameData>)ds.ItemsSource).Count();
        }
      }
      return c;
    }

    protected Brush[] GetSeriesBrushes()
    {
      Brush[] ret = new Brush[8];
      for (int i = 0; i < 8; i++)
      {
        // FindResource throws when a key is missing, and a brush that is not a SolidColorBrush
        // becomes a null palette entry.
        ret[i] = Application.Current.FindResource(String.Format("sonicChartSeries{0}Brush", i + 1)) as SolidColorBrush;
      }
      return ret;
    }

    /// <summary>
    /// Tests whether a parent-grid point falls in the plot area: the rectangle starts right of the
    /// Y axis canvas plus the chart and plot border paddings, at 2 pixels from the top, and its
    /// height runs to the top of the X axis canvas.
    /// </summary>
    protected bool IsPointInChart(Point p)
    {
      var parentGrid = this.Parent as Grid;
      Canvas yAxisCanvas = GetAxisCanvas(AxisType.Y, 0);
      Canvas xAxisCanvas = GetAxisCanvas(AxisType.X, 0);
      Border chartBorder = Utils.FindVisualChild<Border>(parentGrid) as Border;

      var padding = new Thickness
      {
        Left = chartBorder.Padding.Left + PlotRectBorder.Padding.Left,
        Top = chartBorder.Padding.Top + PlotRectBorder.Padding.Top,
        Right = chartBorder.Padding.Right + PlotRectBorder.Padding.Right,
        Bottom = chartBorder.Padding.Bottom + PlotRectBorder.Padding.Bottom
      };

      double xMin = (double)yAxisCanvas.GetValue(Canvas.LeftProperty) + yAxisCanvas.ActualHeight + padding.Left;
      double yMin = (double)xAxisCanvas.GetValue(Canvas.TopProperty) + padding.Top;

      Rect r = new Rect(xMin, 2, parentGrid.ActualWidth - xMin, yMin);
      return Utils.PointInRect(p, r);
    }

    protected override void OnDragEnter(System.Windows.DragEventArgs e)
    {
      try
      {
        // Specify the type of the data to accept.
        if (!e.Data.GetFormats().Contains("Text"))
        {
          e.Effects = System.Windows.DragDropEffects.None;
        }
        else
        {
          // Filter data passed by source type.
          string s = ((string)e.Data.GetData("Text")).Split('|')[0];

          // Tag holds the pane type the chart was placed in; a NONE pane accepts any text drop.
          DV_PANE_TYPE dvPaneType = (DV_PANE_TYPE)this.Tag;

          // Each pane accepts only its own source: live graphs take "TAG", log graphs
          // "DataLoggingSessionTag", signal graphs any source containing "MPC".
          if ((dvPaneType == DV_PANE_TYPE.NONE)
           || (
                 ((dvPaneType == DV_PANE_TYPE.LIVE_DATA_GRAPH) && (s == "TAG"))
               || ((dvPaneType == DV_PANE_TYPE.LOG_DATA_GRAPH) && (s == "DataLoggingSessionTag"))
               || ((dvPaneType == DV_PANE_TYPE.SIGNAL_DATA_GRAPH) && (s.Contains("MPC")))
              )
            )
          {
            e.Effects = System.Windows.DragDropEffects.All;
          }
          else
          {
            e.Effects = System.Windows.DragDropEffects.None;
          }
        }
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    protected override void OnDragOver(System.Windows.DragEventArgs e)
    {
      try
      {
        base.OnDragOver(e);
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    /// <summary>
    /// When the left mouse button is pressed, the zoom region starts to be calculated based on the mouse location.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
    {
      try
      {
        // A zoom starts only when zooming is on, the left button is down and the press is inside
        // the plot area.
        if (this.IsZoomable && ((e.MouseDevice.LeftButton == MouseButtonState.Pressed)))
        {
          var parentGrid = (Grid)Utils.FindParent<Grid>(this);
          Point zoomStart = e.MouseDevice.GetPosition(parentGrid);
          if (this.IsPointInChart(zoomStart))
          {

            // The red selection rectangle is created on first use, added to the parent Grid and
            // later removed by OnMouseUp.
            if (this.mZoomDragBorder == null)
            {
              this.mZoomDragBorder = new Border()
              {
                Name = "zoomBorder",
                BorderBrush = Brushes.Red,
                BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Visibility = Visibility.Hidden
              };
              parentGrid.Children.Add(this.mZoomDragBorder);
            }
            this.mMouseStart = zoomStart;
            this.mZoomDragBorder.Visibility = Visibility.Visible;
            this.mZoomDragBorder.Margin = new Thickness(zoomStart.X, zoomStart.Y, 0.0, 0.0);
            // Capturing the mouse keeps move and up events coming even if the pointer leaves the
            // chart during the drag.
            this.CaptureMouse();
          }
        }
        base.OnMouseDown(e);
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    /// <summary>
    /// When the mouse is moved, the zoom region is drawn based on what it was when the left mouse button was pressed.
    /// </summary>
    protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
    {
      // The base handler runs first, so the library's own move handling happens even when no drag
      // is in progress.
      base.OnMouseMove(e);
      try
      {
        if (this.mMouseStart.HasValue)
        {
          if (this.mParentGrid == null)
          {
            this.mParentGrid = (Grid)Utils.FindParent<Grid>(this);
          }
          Point zoomStart = this.mMouseStart.Value;
          Point zoomEnd = e.MouseDevice.GetPosition(this.mParentGrid);
          Vector zv = zoomStart - zoomEnd;
          if (this.IsZoomable && ((e.MouseDevice.LeftButton == MouseButtonState.Pressed)))
          {
            // Ignores movement below the system drag threshold, so an ordinary click draws no
            // rectangle.
            if ((Math.Abs(zv.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(zv.Y) > SystemParameters.MinimumVerticalDragDistance))
            {
              // The rectangle only grows down and to the right, and only while the pointer stays
              // in the plot area; otherwise it keeps its last size.
              if (this.IsPointInChart(zoomEnd) && ((zoomEnd.X >= zoomStart.X) && (zoomEnd.Y >= zoomStart.Y)))
              {
                this.mZoomDragBorder.Visibility = Visibility.Visible;
                this.mZoomDragBorder.Margin = new Thickness(zoomStart.X, zoomStart.Y, 0.0, 0.0);
                this.mZoomDragBorder.Width = Math.Max(0.0, zoomEnd.X - zoomStart.X);
                this.mZoomDragBorder.Height = Math.Max(0.0, zoomEnd.Y - zoomStart.Y);
              }
            }
          }
        }
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    /// <summary>
    /// When the left mouse button is released, the zoom is applied.
    /// </summary>
    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
      var parentGrid = (Grid)Utils.FindParent<Grid>(this);
      if (this.mMouseStart.HasValue)
      {
        Point zoomEnd = e.MouseDevice.GetPosition(parentGrid);
        Point zoomStart = this.mMouseStart.Value;
        Vector zv = zoomStart - zoomEnd;
        // A release beyond the drag threshold applies the zoom; a shorter release counts as a
        // click and goes to the base handler.
        if (IsZoomable && (this.mZoomDragBorder != null) && ((Math.Abs(zv.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(zv.Y) > SystemParameters.MinimumVerticalDragDistance)))
        {

          this.SetZoom();
        }
        else
        {
          base.OnMouseUp(e);
        }

        // The rectangle and start point are cleared in both cases, so the next press starts a new
        // drag.
        parentGrid.Children.Remove(this.mZoomDragBorder);
        this.mZoomDragBorder = null;
        this.mMouseStart = null;
        this.InvalidateVisual();
      }
      if (this.IsMouseCaptured)
      {
        this.ReleaseMouseCapture();
      }
    }

    protected virtual void ResetZoom_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.ResetZoom();
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    /// <summary>
    /// Handles the absolute/relative menu: the event source is either a MenuItem whose Header is a
    /// RadioButton, or a RadioButton inside a MenuItem, and both paths close the context menu.
    /// </summary>
    protected virtual void AbsoRel_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        SonicChart.LoggingDataType eloggingdatatype = LoggingDataType.None;

        MenuItem menuitem = e.Source as MenuItem;

        if (menuitem != null)
        {
          // Each menu item's Tag must hold a LoggingDataType; a source that is neither type leaves
          // None, which matches no case below.
          eloggingdatatype = (SonicChart.LoggingDataType)menuitem.Tag;
          ((RadioButton)menuitem.Header).IsChecked = true;
          ((ContextMenu)menuitem.Parent).IsOpen = false;
        }
        else
        {
          RadioButton radiobutton = e.Source as RadioButton;

          if (radiobutton != null)
          {
            eloggingdatatype = (SonicChart.LoggingDataType)radiobutton.Tag;
            MenuItem parentmenuitem = radiobutton.Parent as MenuItem;
            if (parentmenuitem != null)
            {
              ((ContextMenu)parentmenuitem.Parent).IsOpen = false;
            } // end of parentmenuitem null check
          } // end of radiobutton null check
        } // end of if-else checking weather menuitem is null 
        switch (eloggingdatatype)
        {
          case LoggingDataType.AbsoluteVOS:
          case LoggingDataType.AbsoluteVOG:
            if (base.Data.Children.Count > 0)
            {
              // Absolute views take the unit of the first series' tag, so that series' Tag must be
              // a WPFIssTag.
              this.View.AxisY.Title = ((WPFIssTag)((DataSeries)base.Data.Children[0]).Tag).Unit;
            }
            this.currentlogstyle = eloggingdatatype;
            this.ChangeLoggingData(eloggingdatatype);
            break;
          case LoggingDataType.RelativeVOS:
          case LoggingDataType.RelativeVOG:
            string unit = "%";
            this.View.AxisY.Title = unit;
            this.currentlogstyle = eloggingdatatype;
            this.ChangeRelative(eloggingdatatype);
            break;
        }
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    /// <summary>
    /// Recomputes relative values for each series in LiveData whose path passes the two accumulator
    /// checks; series that fail keep their current Y values.
    /// </summary>
    private void ChangeRelative(SonicChart.LoggingDataType eLogginDataType)
    {
      System.Text.RegularExpressions.Regex outerRegex = new System.Text.RegularExpressions.Regex(@"\$Path_([0-9])\$Val");
      System.Text.RegularExpressions.Regex innerregex = new System.Text.RegularExpressions.Regex(@"^(.*_)([0-9])$");
      foreach (DictionaryEntry de in this.LiveData)
      {
        List<XYNameData> listofxynamedata = de.Value as List<XYNameData>;
        if (listofxynamedata != null)
        {
          int currpath = 1;
          // The path number comes from a key containing "$Path_N$Val" as N, or from a key ending
          // in "_N" as N + 1: "x$Path_3$Val" and "x_2" both give path 3.
          if (outerRegex.IsMatch(de.Key.ToString()))
          {
            currpath = Convert.ToInt32(outerRegex.Match(de.Key.ToString()).Groups[1].Value);
          }
          else if (innerregex.IsMatch(de.Key.ToString()))
          {
            currpath = Convert.ToInt32(innerregex.Match(de.Key.ToString()).Groups[2].Value);
            currpath++;
          }
          // Performance_Test is indexed by path - 1 and VOS_Test by path, so both lists in
          // extrainfo must be long enough for the highest path.
          if (((List<WPFIssTagAccumulator>)this.extrainfo["Performance_Test"])[currpath - 1].Average > 20 &&

((List<WPFIssTagAccumulator>)this.extrainfo["VOS_Test"])[currpath].Average < 99999999.0)
          {
            if (eLogginDataType == LoggingDataType.RelativeVOS)
            {
              this.RelativeVOS(listofxynamedata);
            }
            else if (eLogginDataType == LoggingDataType.RelativeVOG)
            {
              this.RelativeVOG(listofxynamedata);
            }
          }
        }
      }
    }

    /// <summary>
    /// Each point becomes its raw value divided by its ExtraData; a zero divisor gives NaN, which
    /// tag series show as a gap.
    /// </summary>
    private void RelativeVOG(List<XYNameData> listofxynamedata)
    {
      for (int i = 0; i < listofxynamedata.Count; i++)
      {
        if (listofxynamedata[i].ExtraData != 0)
        {
          listofxynamedata[i].Y = listofxynamedata[i].TrueY / listofxynamedata[i].ExtraData;
        }
        else
        {
          listofxynamedata[i].Y = double.NaN;
        }
      }
    }

    /// <summary>
    /// Each point becomes its raw value divided by the mean of every LiveData series at the same
    /// index: raw values 10 and 30 average 20, so the first becomes 0.5. This list is itself in
    /// LiveData, so the count is at least one.
    /// </summary>
    private void RelativeVOS(List<XYNameData> listofxydata)
    {
      for (int i = 0; i < listofxydata.Count; i++)
      {
        double average = 0;
        int count = 0;
        foreach (DictionaryEntry de in this.LiveData)
        {
          List<XYNameData> list = (List<XYNameData>)de.Value;
          if (i < list.Count)
          {
            average += list[i].TrueY;
            count++;
          }
        }

        average /= count;
        listofxydata[i].Y = listofxydata[i].TrueY / average;
      }
    }
    /// <summary>
    /// Called here only for the absolute views, so it restores every Y from TrueY; TrueY is never
    /// changed, which makes switching back from a relative view lossless.
    /// </summary>
    private void ChangeLoggingData(SonicChart.LoggingDataType eLoggingDataType)
    {
      foreach (Object o in this.LiveData)
      {
        if (o is DictionaryEntry)
        {

          DictionaryEntry de = (DictionaryEntry)o;
          List<XYNameData> listofxydata = de.Value as List<XYNameData>;
          if (listofxydata != null)
          {
            foreach (var xydata in listofxydata)
            {
              switch (eLoggingDataType)
              {
                case LoggingDataType.AbsoluteVOS:
                case LoggingDataType.AbsoluteVOG:
                  xydata.Y = xydata.TrueY;
                  break;
                case LoggingDataType.RelativeVOS:
                case LoggingDataType.RelativeVOG:
                  xydata.Y = 100;
                  break;
              }
            }
          }
        }
      }
    }

    protected virtual void AbsoRelVOG_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.ResetZoom();
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    /// <summary>
    /// Fits axis limits to the data of every series, ignoring NaN values; auto = false keeps the Y
    /// limits where the code lets it.
    /// </summary>
    protected void SetAxisMinMaxFromAllSeries(bool auto = true)
    {
      var axisX = base.View.AxisX;
      var axisY = base.View.AxisY;

      double xmin = double.MaxValue;
      double xmax = double.MinValue;
      double ymin = double.MaxValue;
      double ymax = double.MinValue;

      bool valset = false;

      foreach (DataSeries ds in base.Data.Children)
      {
        Type dstype = ds.ItemsSource.GetType();

        if (dstype == typeof(List<Point>))
        {
          var defPoint = new Point()
          {
            X = 0,
            Y = 0
          };

          valset = true;
          // DefaultIfEmpty puts a (0, 0) point in when a series has only NaN values, so such a
          // series pulls the range toward zero.
          xmin = Math.Min(xmin, ((List<Point>)ds.ItemsSource).Where(q => !double.IsNaN(q.X)).DefaultIfEmpty(defPoint).Min(p => p.X));
          xmax = Math.Max(xmax, ((List<Point>)ds.ItemsSource).Where(q => !double.IsNaN(q.X)).DefaultIfEmpty(defPoint).Max(p => p.X));
          ymin = Math.Min(ymin, ((List<Point>)ds.ItemsSource).Where(q => !double.IsNaN(q.Y)).DefaultIfEmpty(defPoint).Min(p => p.Y));
          ymax = Math.Max(ymax, ((List<Point>)ds.ItemsSource).Where(q => !double.IsNaN(q.Y)).DefaultIfEmpty(defPoint).Max(p => p.Y));
        }
        else if (((List<XYNameData>)ds.ItemsSource).Count() > 0)
        {
          var defPoint = new XYNameData()
          {
            X = 0,
            Y = 0,
            TrueY = 0,
            ExtraData = 0
          };

          valset = true;
          xmin = Math.Min(xmin, ((List<XYNameData>)ds.ItemsSource).Where(q => !double.IsNaN(q.X)).DefaultIfEmpty(defPoint).Min(p => p.X));
          xmax = Math.Max(xmax, ((List<XYNameData>)ds.ItemsSource).Where(q => !double.IsNaN(q.X)).DefaultIfEmpty(defPoint).Max(p => p.X));
          ymin = Math.Min(ymin, ((List<XYNameData>)ds.ItemsSource).Where(q => !double.IsNaN(q.Y)).DefaultIfEmpty(defPoint).Min(p => p.Y));
          ymax = Math.Max(ymax, ((List<XYNameData>)ds.ItemsSource).Where(q => !double.IsNaN(q.Y)).DefaultIfEmpty(defPoint).Max(p => p.Y));
        }
      }

      if (valset)
      {
        double nmin;
        double nmax;

        if (base.ChartType == ChartType.Line)
        {
          // A line chart always shows at least DefaultTimeOnXAxis seconds: data spanning 2 minutes
          // gets xmax moved to 600 seconds after xmin.
          if (xmin == xmax || DateTime.FromOADate(xmax) - DateTime.FromOADate(xmin) < TimeSpan.FromSeconds(DefaultTimeOnXAxis))
          {
            xmax = (DateTime.FromOADate(xmin) + TimeSpan.FromSeconds(DefaultTimeOnXAxis)).ToOADate();
          }

          if (Utils.IsValidDouble(xmin) && Utils.IsValidDouble(xmax))
          {
            axisX.Min = xmin;
            axisX.Max = xmax;
          }

          // Pads Y by 10% of the range: values 40 to 60 give 38 to 62. Flat data pads by the value
          // itself, so all 50 gives 45 to 55, while all 0 leaves a zero-height range.
          var diff = ymax - ymin;
          if (diff == 0)
          {
            diff = ymax;
          }

          nmin = ymin - diff * .1;
          nmax = ymax + diff * .1;

          if (Utils.IsValidDouble(nmin) && auto)
          {
            axisY.Min = nmin;
          }

          if (Utils.IsValidDouble(nmax) && auto)
          {
            axisY.Max = nmax;
          }
        }
        else if (base.ChartType == ChartType.Column)
        {
          // Columns sit at X = 0, 1, 2, ..., so one slot of margin on each side keeps the outer
          // columns away from the edges.
          axisX.Min = -1;
          axisX.Max = Data.Children.Count() + 1;

          // Column Y limits only widen: the current limit is kept if it already covers the data.
          nmin = !double.IsNaN(axisY.Min) ? Math.Min(axisY.Min, ymin) : ymin;
          nmax = !double.IsNaN(axisY.Max) ? Math.Max(axisY.Max, ymax) : ymax;

          if (Utils.IsValidDouble(nmin) && Utils.IsValidDouble(nmax))
          {
            if (auto)
            {
              axisY.Min = nmin;
              axisY.Max = nmax;
            }
          }
        }
        else
        {
          // For bar charts the axes are swapped, so the time range padded by 10 seconds each side
          // goes on Y and the value range, only ever widened, goes on X.
          nmin = (DateTime.FromOADate(xmin) - TimeSpan.FromSeconds(10)).ToOADate();
          nmax = (DateTime.FromOADate(xmax) + TimeSpan.FromSeconds(10)).ToOADate();
          // add some pading
          if (Utils.IsValidDouble(nmin) && Utils.IsValidDouble(nmax))
          {
            if (auto)
            {
              axisY.Min = nmin;
              axisY.Max = nmax;
            }
          }

          nmin = !double.IsNaN(axisX.Min) ? Math.Min(axisX.Min, ymin) : ymin;
          nmax = !double.IsNaN(axisX.Max) ? Math.Max(axisX.Max, ymax) : ymax;

          if (Utils.IsValidDouble(nmin) && Utils.IsValidDouble(nmax))
          {
            axisX.Min = nmin;
            axisX.Max = nmax;
          }
        }
      }
    }

    /// <summary>
    /// Swaps axis roles for bar charts: Y places items by their X value (time) and X labels and
    /// places them by their Y value.
    /// </summary>
    protected void SetForXAxisValues()
    {
      var axisX = base.View.AxisX;
      var axisY = base.View.AxisY;

      axisY.ItemsLabelBinding = new Binding();
      axisY.ItemsValueBinding = new Binding("X");

      axisX.ItemsLabelBinding = new Binding("Y");
      axisX.ItemsValueBinding = new Binding("Y");
      axisX.AnnoTemplate = null;
    }

    /// <summary>
    /// Clears the Y annotation template for line and column charts; line charts also get a
    /// time-based X axis.
    /// </summary>
    protected void SetForYAxisValues()
    {
      var axisX = base.View.AxisX;
      var axisY = base.View.AxisY;

      if (base.ChartType == ChartType.Line || base.ChartType == ChartType.LineSmoothed)
      {
        axisY.AnnoTemplate = null;

        // x-values need to be a measure of time for the candle and line charts
        axisX.IsTime = true;
      }
      else if (base.ChartType == ChartType.Column)
      {
        axisY.AnnoTemplate = null;
      }
    }

    /// <summary>
    /// Opens the scale dialog on the value axis, X for bar charts and Y otherwise, and either
    /// returns to auto-scaling or applies the entered limits.
    /// </summary>
    protected virtual void SetScale_Click(object sender, RoutedEventArgs e)
    {
      var setscale = new SetScale();
      if (base.ChartType == ChartType.Bar)
      {
        setscale.Title = "X-Axis Limits";
        setscale.Min = base.View.AxisX.Min;
        setscale.Max = base.View.AxisX.Max;
      }
      else
      {
        setscale.Min = base.View.AxisY.Min;
        setscale.Max = base.View.AxisY.Max;
      }

      var result = setscale.ShowDialog();
      if (result == true)
      {
        if (setscale.AutoScale)
        {
          this.mAutoDefaultScale = true;
        }
        else
        {
          this.mAutoDefaultScale = false;

          if (base.ChartType == ChartType.Bar)
          {
            base.View.AxisX.Min = setscale.Min;
            base.View.AxisX.Max = setscale.Max;
          }
          else
          {
            base.View.AxisY.Min = setscale.Min;
            base.View.AxisY.Max = setscale.Max;
          }
        }
      }
    }

    /// <summary>
    /// Zooms X so that DefaultTimeOnXAxis seconds fill the view: 1200 seconds of data gives a scale
    /// of 600 / 1200 = 0.5, applied only if the axis currently shows more than that.
    /// </summary>
    protected void SetXAxisScaleToDefaultTimeOnScreen()
    {
      var axis = base.View.AxisX;
      var actualMin = DateTime.FromOADate(axis.ActualMin);
      var dif = DateTime.FromOADate(axis.ActualMax) - actualMin;
      double diffsecs = dif.TotalSeconds;
      if (diffsecs > DefaultTimeOnXAxis)
      {
        double s = 1.0 / (diffsecs / DefaultTimeOnXAxis);

        if (axis.Scale > s)
        {
          double oldMinScale = axis.MinScale;

          // The smallest allowed scale is 1 / (points in the first series) / MinPointsOnScreen:
          // 100 points gives 1 / 100 / 5 = 0.002.
          double i = 1.0 / ((List<XYNameData>)((DataSeries)base.Data.Children[0]).ItemsSource).Count() / MinPointsOnScreen;
          if (Utils.IsValidDouble(i))
          {
            axis.MinScale = i;
          }

          i = axis.Value - oldMinScale;
          if (Utils.IsValidDouble(i))
          {
            axis.Value = i;
          }

          if (Utils.IsValidDouble(s))
          {
            axis.Scale = s;
          }
        }
      }
      this.UpdateScrollbars();
    }

    /// <summary>
    /// Limits the first series to MaxDataPointsOnScreen visible points: 5000 points with a budget
    /// of 2500 gives a scale of 0.5, and a series within budget shows in full.
    /// </summary>
    protected void SetXAxisScaleToMaxPoints()
    {
      int c = this.GetNumPointsInSeries((DataSeries)base.Data.Children[0]);

      if (c > MaxDataPointsOnScreen)
      {
        double s = (double)MaxDataPointsOnScreen / (double)c;
        if (Utils.IsValidDouble(s))
        {
          base.View.AxisX.Scale = s;
        }
      }
      else
      {
        base.View.AxisX.Scale = 1.0;
      }
      this.UpdateScrollbars();
    }

    protected void UpdateScrollbars()
    {
      var xScale = this.View.AxisX.Scale;
      // The X scrollbar is set in the constructor and not checked for null, unlike the Y one.
      var xAsb = (AxisScrollBar)this.View.AxisX.ScrollBar;
      if (xScale >= 1.0)
      {
        xAsb.Visibility = Visibility.Collapsed;
      }
      else
      {
        xAsb.Visibility = Visibility.Visible;
      }

      var yScale = this.View.AxisY.Scale;
      var yAsb = (AxisScrollBar)this.View.AxisY.ScrollBar;
      if (yAsb != null)
      {


        if (yScale >= 1.0)
        {
          yAsb.Visibility = Visibility.Collapsed;
        }
        else
        {
          yAsb.Visibility = Visibility.Visible;
        }
      }
    }

    /// <summary>
    /// Key "s{series}p{point}" names one plot element, so the same bar maps to the same entry
    /// across reloads.
    /// </summary>
    private static string GetKey(PlotElement pe)
    {
      return string.Format("s{0}p{1}", pe.DataPoint.SeriesIndex, pe.DataPoint.PointIndex);
    }

    /// <summary>
    /// Points a bar's gradient from its base outward, up or down for columns and right or left for
    /// bars, depending on the value's sign.
    /// </summary>
    private void AdjustGradientToPlotElementTypeAndDirection(Bar bar)
    {
      bool bCOLUMN = this.ChartType == ChartType.Column;
      bool bNegative = bar.DataPoint.Value < 0;
      var lgb = bar.Fill as LinearGradientBrush;
      if (lgb != null)
      {
        // Works on a copy so a brush shared with other bars, or a frozen one from resources, is
        // not modified.
        LinearGradientBrush n = lgb.CloneCurrentValue();
        if (bCOLUMN)
        {
          if (bNegative)
          {
            n.StartPoint = new Point(0.0, 0.0);
            n.EndPoint = new Point(0.0, 1.0);
          }
          else
          {
            n.StartPoint = new Point(0.0, 1.0);
            n.EndPoint = new Point(0.0, 0.0);
          }
        }
        else if (bNegative)
        {
          n.StartPoint = new Point(1.0, 0.0);
          n.EndPoint = new Point(0.0, 0.0);
        }
        else
        {
          n.StartPoint = new Point(0.0, 0.0);
          n.EndPoint = new Point(1.0, 0.0);
        }
        bar.Fill = n;
      }
    }

    /// <summary>
    /// Overlays four short vertical stripes in a 35-pixel-wide canvas on bars wider than 50 pixels:
    /// at the left end for positive values and the right end for zero or negative ones.
    /// </summary>
    private void BuildBarBling(Bar bar)
    {
      var c = new Canvas();
      if (bar.ActualWidth > 50.0)
      {
        double height = !double.IsNaN(bar.Height) ? bar.Height : bar.ActualHeight;
        double xl = bar.DataPoint.Value <= 0.0 ? (bar.ActualWidth - 35.0) : 0;
        double xx = (double)bar.GetValue(Canvas.LeftProperty);
        double xy = (double)bar.GetValue(Canvas.TopProperty);
        c.Margin = new Thickness(bar.Margin.Left + xx + xl, bar.Margin.Top + xy, bar.Margin.Right, bar.Margin.Bottom);
        c.Background = System.Windows.Media.Brushes.Transparent;
        c.HorizontalAlignment = bar.DataPoint.Value <= 0.0 ? System.Windows.HorizontalAlignment.Right : System.Windows.HorizontalAlignment.Left;
        c.VerticalAlignment = System.Windows.VerticalAlignment.Top;
        c.Height = height;
        c.Width = 35;
        // The name lets BuildBarOrColumnBling find and remove this canvas before drawing it again
        // for the same point index.
        c.Name = string.Format("BarBling_{0}", bar.DataPoint.PointIndex);

        // Stripes are half the bar height and start a quarter of the way down: a bar 40 high gets
        // 20-high stripes at 10.
        double ypos = (height - (height / 2)) / 2;

        for (int i = 0; i < 4; ++i)
        {
          var r = new Rectangle()
          {
            Fill = this.BuildBarBlingLineBrush(base.ChartType, bar),
            Width = 2,
            Height = height / 2,
            RadiusX = 2,
            RadiusY = 2,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            Margin = new Thickness(10 + 4 * i, ypos, 0, 0)
          };
          c.Children.Add(r);
        }

        var barparent = bar.Parent as System.Windows.Controls.Canvas;
        barparent.Children.Add(c);
      }
    }

    /// <summary>
    /// Builds a two-tone stripe brush from the bar's color: both stops sit at 0.5, so the lighter
    /// and darker halves meet at a sharp edge.
    /// </summary>
    private System.Windows.Media.Brush BuildBarBlingLineBrush(ChartType chartType, Bar bar)
    {
      GradientStopCollection gsc = new GradientStopCollection();

      byte ra;
      byte ga;
      byte ba;
      byte rb;
      byte gb;
      byte bb;

      Color color = Colors.PowderBlue;
      if (bar.Fill is SolidColorBrush)
      {
        SolidColorBrush scb = (SolidColorBrush)bar.Fill;
        color = scb.Color;
      }
      else if (bar.Fill is LinearGradientBrush)
      {
        LinearGradientBrush lgb = (LinearGradientBrush)bar.Fill;
        color = lgb.GradientStops[0].Color;
      }

      double total = color.R + color.G + color.B;
      // Each channel's share of the color's total brightness scales the shift: R = 100, G = 50, B
      // = 50 gives R a share of 0.5, so the light stop has R = 100 + 23.5, stored as 123.
      var percentR = 1 / (total / color.R);
      var percentG = 1 / (total / color.G);
      var percentB = 1 / (total / color.B);

      ra = ClampToByte(color.R + (47 * percentR));
      ga = ClampToByte(color.G + (47 * percentG));
      ba = ClampToByte(color.B + (47 * percentB));

      // Bars get an equal darker shift; other chart types, such as columns, get a stronger one.
      if (base.ChartType == ChartType.Bar)
      {
        rb = ClampToByte(color.R - (47 * percentR));
        gb = ClampToByte(color.G - (47 * percentG));
        bb = ClampToByte(color.B - (47 * percentB));
      }
      else
      {
        rb = ClampToByte(color.R - (80 * percentR));
        gb = ClampToByte(color.G - (80 * percentG));
        bb = ClampToByte(color.B - (80 * percentB));
      }

      gsc.Add(new GradientStop(Color.FromRgb(ra, ga, ba), 0.5));
      gsc.Add(new GradientStop(Color.FromRgb(rb, gb, bb), 0.5));

      return new LinearGradientBrush(gsc, (chartType == ChartType.Column) ? 90 : 0);
    }

    private static byte ClampToByte(double value)
    {
      // A black color makes every share 0 / 0 = NaN, so NaN maps to 0 here instead of to an
      // undefined byte cast.
      if (double.IsNaN(value))
      {
        return 0;
      }
      return (byte)Math.Max(0.0, Math.Min(255.0, value));
    }

    /// <summary>
    /// Removes any earlier stripe canvas for this point index from the parent panel, then draws new
    /// stripes matching the chart type.
    /// </summary>
    private void BuildBarOrColumnBling(Bar bar)
    {
      var cpl = this.Parent as Panel;

      if ((bar != null) && (cpl != null))
      {
        var bc = (Canvas)Utils.FindVisualChildByName(cpl, string.Format("BarBling_{0}", bar.DataPoint.PointIndex));

        if (bc != null)
        {
          bc.Children.Clear();
          cpl.Children.Remove(bc);
        }

        if (base.ChartType == ChartType.Column)
        {
          this.BuildColumnBling(bar);
        }
        else if (base.ChartType == ChartType.Bar)
        {
          this.BuildBarBling(bar);
        }
      }
    }

    private void BuildChartLegend(Dock dock)
    {
      var legend = new C1ChartLegend();
      legend.SetValue(DockPanel.DockProperty, dock);
      legend.Name = "chartLegend";
      base.Children.Insert(0, legend);
    }

    /// <summary>
    /// Column version of the stripes: four horizontal lines in a 35-pixel-high canvas on columns
    /// taller than 50 pixels, at the bottom for values of zero or more and at the top for negative
    /// ones.
    /// </summary>
    private void BuildColumnBling(Bar bar)
    {
      var c = new Canvas();
      if (bar.ActualHeight > 50.0)
      {
        double width = !double.IsNaN(bar.Width) ? bar.Width : bar.ActualWidth;
        double yl = bar.DataPoint.Value < 0 ? 0 : (bar.ActualHeight - 35.0);
        double xx = (double)bar.GetValue(Canvas.LeftProperty);
        double xy = (double)bar.GetValue(Canvas.TopProperty);
        c.Margin = new Thickness(bar.Margin.Left + xx, yl + bar.Margin.Top + xy, bar.Margin.Right, bar.Margin.Bottom);
        c.Background = System.Windows.Media.Brushes.Transparent;
        c.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        c.Height = 35;
        c.Width = width;
        c.Name = string.Format("BarBling_{0}", bar.DataPoint.PointIndex);
        // Each line is half the column width, indented a quarter of the width to centre it, with
        // tops at 10, 14, 18 and 22.
        for (int i = 0; i < 4; ++i)
        {
          var r = new Rectangle()
          {
            Fill = this.BuildBarBlingLineBrush(base.ChartType, bar),
            Width = width / 2,
            Height = 2,
            RadiusX = 2,
            RadiusY = 2,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
            Margin = new Thickness(width / 4, 10 + 4 * i, 0, 0)
          };
          c.Children.Add(r);
        }

        var barparent = bar.Parent as System.Windows.Controls.Canvas;
        barparent.Children.Add(c);
      }
    }

    /// <summary>
    /// Builds a time series for a tag, registers its point list in LiveData, and seeds it with
    /// stored history or the tag's current value.
    /// </summary>
    private DataSeries BuildDataSeriesForTagChart(WPFIssTag tag, IEnumerable<Point> previousData)
    {
      var ds = new XYDataSeries
      {
        Display = SeriesDisplay.ShowNaNGap,
        Name = tag.GenericName.Replace("$", ""),
        Label = tag.Label + " " + tag.MeterName,
        SymbolMarker = Marker.None,
        Tag = tag
      };

      if (LiveData == null)
      {
        LiveData = new Hashtable();
      }

      List<XYNameData> lxy;

      // If this DataSeries is associated with a log data graph, we want to make the graph contain the data
      // that it got from a database query(we pass in previousData).
      if (previousData != null)
      {
        lxy = BuildXYNameDataSource(ds.Name, previousData);
      }
      else
      {
        lxy = new List<XYNameData>();
      }

      ds.ItemsSource = lxy;
      ds.XValueBinding = new Binding("X");
      ds.ValueBinding = new Binding("Y");
      LiveData.Add(tag.MeterName + tag.Name, lxy);
      // add some preliminary data
      if (lxy.Count == 0)
      {
        var v = Convert.ToDouble(tag.Value);
        // A current value above 1,000,000 is replaced by NaN, which this series shows as a gap.
        if (v > 1000000)
        {
          v = double.NaN;
        }
        lxy.Add(new XYNameData() { Name = tag.GenericName, X = DateTime.Now.ToOADate(), Y = v, TrueY = v });
      }

      return ds;
    }

    /// <summary>
    /// Copies each Point into a named XYNameData, keeping the raw Y in TrueY so relative views can
    /// be undone.
    /// </summary>
    private static List<XYNameData> BuildXYNameDataSource(string name, IEnumerable<Point> data)
    {
      var ret = new List<XYNameData>();

      // Create a list of XYNameData objects based on the data passed in.
      data.ToList().ForEach(v => ret.Add(new XYNameData { Name = name, X = v.X, Y = v.Y, TrueY = v.Y }));

      return ret;
    }

    /// <summary>
    /// Converts a parent-grid position to data coordinates through the plot border, the reverse of
    /// GetPointForDataPos.
    /// </summary>
    private System.Windows.Point DataPointFromParentCoords(System.Windows.Point coords)
    {
      Point p = ((Grid)this.Parent).TranslatePoint(coords, this.PlotRectBorder);
      return this.View.PointToData(p);
    }

    /// <summary>
    /// Counts items from Values, an array ValuesSource, or an ItemsSource that is an
    /// ICollection&lt;XYNameData&gt; or an array; only one source is checked, in that order, and
    /// others count as zero.
    /// </summary>
    private static int GetItemCountFromDataSeries(DataSeries ds)
    {
      int ret = 0;

      if (ds.Values != null)
      {
        ret = ds.Values.Count();
      }
      else if (ds.ValuesSource != null)
      {
        if (ds.ValuesSource is Array)
        {
          ret = ((Array)ds.ValuesSource).Length;
        }
      }
      else if (ds.ItemsSource != null)
      {
        if (ds.ItemsSource is ICollection<XYNameData>)
        {
          ret = ((ICollection<XYNameData>)ds.ItemsSource).Count;
        }
        else if (ds.ItemsSource is Array)
        {
          ret = ((Array)ds.ItemsSource).Length;
        }
      }

      return ret;
    }

    private void InitTooltips()
    {
      // The service-driven tooltip is turned off while a StaysOpen ToolTip is assigned.
      ToolTipService.SetIsEnabled(this, false);
      var tt = new System.Windows.Controls.ToolTip
      {
        StaysOpen = true
      };

      base.ToolTip = tt;
    }

    /// <summary>
    /// Turns the drag rectangle into a zoom on both axes. Scale is the selected share of the range
    /// and Value its centre: on an axis from 0 to 100, a drag over 20 to 40 gives Scale 0.2 and
    /// Value 0.3.
    /// </summary>
    private void SetZoom()
    {
      try
      {
        base.BeginUpdate();
        if (double.IsNaN(this.mZoomDragBorder.Width) || double.IsNaN(this.mZoomDragBorder.Height))
        {
          // Leaving here still runs the finally block, so EndUpdate always pairs with BeginUpdate.
          return;
        }
        Point min = this.DataPointFromParentCoords(new Point(this.mZoomDragBorder.Margin.Left, this.mZoomDragBorder.Margin.Top));
        Point max = this.DataPointFromParentCoords(new Point(this.mZoomDragBorder.Margin.Left + this.mZoomDragBorder.Width, this.mZoomDragBorder.Margin.Top + this.mZoomDragBorder.Height));
        var axisX = this.View.AxisX;
        var axisY = this.View.AxisY;
        double w = max.X - min.X;
        double h = Math.Abs(max.Y - min.Y);
        double xscale = w / (axisX.ActualMax - axisX.ActualMin);
        axisX.Scale = xscale;
        double xval = ((min.X + w / 2) - axisX.ActualMin) / (axisX.ActualMax - axisX.ActualMin);
        axisX.Value = xval;
        double yscale = h / (axisY.ActualMax - axisY.ActualMin);
        axisY.Scale = yscale;
        // The rectangle's top edge maps to the larger Y value, so the centre lies h / 2 below
        // min.Y.
        double yval = ((min.Y - h / 2) - axisY.ActualMin) / (axisY.ActualMax - axisY.ActualMin);
        axisY.Value = yval;
        this.UpdateScrollbars();
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
      finally
      {
        base.EndUpdate();
      }
    }

    /// <summary>
    /// On a bar's first load its rendered bounds are stored; on later loads it is scaled to its
    /// previous size and ScaleY animates back to 1 from the bottom-left corner. A bar that was 50
    /// high and is now 100 starts at ScaleY 0.5.
    /// </summary>
    private void SetupAnimation(PlotElement pe)
    {
      try
      {
        string key = GetKey(pe);
        Rect renderedrect = ((Shape)pe).RenderedGeometry.Bounds;

        if (plotElementRects.ContainsKey(key))
        {
          Rect origRect = (Rect)plotElementRects[key];

          var scaleTransform = new ScaleTransform()
          {
            ScaleX = origRect.Width / renderedrect.Width,
            ScaleY = origRect.Height / renderedrect.Height,
          };

          pe.RenderTransform = scaleTransform;
          pe.RenderTransformOrigin = new Point(0, 1);

          if (double.IsNaN(pe.Height))
          {
            pe.Height = pe.ActualHeight;
          }

          var heightAnimation = new DoubleAnimation
          {
            To = 1,
            Duration = AnimationDuration,
          };

          if (heightAnimation.From == null || double.IsInfinity((double)heightAnimation.From) || double.IsNaN((double)heightAnimation.From))
          {
            heightAnimation.From = null;
          }

          scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, heightAnimation);
          plotElementRects[key] = renderedrect;
        }
        else
        {
          plotElementRects.Add(key, renderedrect);
        }
      }
      catch (Exception ecp)
      {
        Utils.WriteException(ecp, "");
      }
    }

    private static DataSeries SetupDataSeries(string seriesName, IEnumerable<double> dataSource)
    {
      DataSeries ds = new DataSeries();
      ds.Name = seriesName;
      ds.ValuesSource = dataSource;
      ds.Display = SeriesDisplay.ShowNaNGap;
      ds.Label = seriesName;
      ds.SymbolMarker = Marker.None;
      return ds;
    }

    /// <summary>
    /// Binds the same Point list as both values and items, with X and Y read through bindings.
    /// </summary>
    private static DataSeries SetupGenericDataSeries(string seriesName, IEnumerable<Point> dataSource)
    {
      XYDataSeries ds = new XYDataSeries();
      ds.Name = seriesName;
      ds.ValuesSource = dataSource;
      ds.Display = SeriesDisplay.ShowNaNGap;
      ds.Label = seriesName;
      ds.SymbolMarker = Marker.None;
      ds.ItemsSource = dataSource;
      ds.XValueBinding = new Binding("X");
      ds.ValueBinding = new Binding("Y");
      return ds;
    }

    private void SonicChart_Loaded(object sender, RoutedEventArgs e)
    {
      this.CreateContextMenu();
    }

    /// <summary>
    /// Absolute views show raw values; relative views rescale them against the mean of all series
    /// (VOS) or each point's ExtraData (VOG).
    /// </summary>
    public enum LoggingDataType
    {
      None, AbsoluteVOS, RelativeVOS, AbsoluteVOG, RelativeVOG
    }
    #region AnimationEvent Handlers

    /// <summary>
    /// Post-processes each Bar as it loads; other plot elements are ignored.
    /// </summary>
    public void Cd_PlotElementLoaded(object sender, EventArgs e)
    {
      var pe = sender as PlotElement;

      if (sender is Bar)
      {
        this.currentupdate++;
        // With maxupdate forced to 1, the counter matches on every Bar load and is reset, so every
        // bar is processed.
        this.maxupdate = 1;
        if (this.currentupdate == this.maxupdate)
        {
          try
          {
            this.currentupdate = 0;
            this.BeginUpdate();
            var bar = sender as Bar;

            this.AdjustGradientToPlotElementTypeAndDirection(bar);

            // A series with one point gets a bar at most 50 pixels thick, centred in its slot: a
            // 120-wide column becomes 50 wide with a 35-pixel left margin.
            if (GetItemCountFromDataSeries(pe.DataPoint.Series) == 1)
            {
              if (base.ChartType == ChartType.Column)
              {
                bar.Width = bar.MaxWidth = Math.Min(50, bar.ActualWidth);
                double ml = (bar.ActualWidth - bar.MaxWidth) / 2;
                bar.Margin = new Thickness(ml, 0, 0, 0);
              }
              else if (base.ChartType == ChartType.Bar)
              {
                bar.Height = Math.Min(50, bar.ActualHeight);
                bar.MaxHeight = bar.Height;
                double mt = (bar.ActualHeight - bar.MaxHeight) / 2;
                bar.Margin = new Thickness(0, mt, 0, 0);
              }
            }

            this.BuildBarOrColumnBling(bar);

            if (this.Animate)
            {
              this.SetupAnimation(bar);
            }
          }
          catch (Exception ecp)
          {
            Utils.WriteException(ecp, "");
          }
          finally
          {
            this.EndUpdate();
          }
        }
      }
    }
    #endregion AnimationEvent Handlers
  }
}
