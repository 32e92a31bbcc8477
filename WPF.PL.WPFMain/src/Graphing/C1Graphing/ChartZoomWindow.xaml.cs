/*
 * Shows a draggable, resizable rectangle over a chart's plot area and reports the X data range it
 * covers through PositionChanged. The control adds itself to the chart's parent Grid and is
 * positioned by Margin.Left and Width. Its location is kept in two forms: pixels (Margin, Width)
 * and chart data units (XPosition, XWidth). GetXDataPos turns pixels into data units, and
 * Chart.GetPointForXDataPos turns data units back into pixels. Chart size, layout and data-context
 * events call SetSizeToCurrent or SetToXPos to refit the window. Mouse handlers slide it or drag
 * either edge, and Shutdown detaches the chart handlers added by the constructor.
 */
using C1.WPF.C1Chart;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    /// <summary>
    /// Interaction logic for ChartZoomWindow.xaml
    /// </summary>
    public partial class ChartZoomWindow : UserControl
    {
        /// <summary>
        /// Raised with the start and end in data units and the current XScale, after placement,
        /// edge resizing, mouse release and the delayed tick that follows the first placement.
        /// </summary>
        public event PositionChangedHandler PositionChanged;
        public delegate void PositionChangedHandler(object sender, ZoomWindowMovedArgs e);

        SonicChart Chart { get; set; }
        
        /// <summary>
        /// XPosition and XWidth give the window's left edge and width in chart X data units; they
        /// are refreshed from pixels after each move and read back by SetSizeToCurrent to re-place
        /// the window.
        /// </summary>
        public double XPosition { get; set; }
        public double XWidth { get; set; }
        /// <summary>
        /// Data X where the window should first appear; the first SetSizeToCurrent that places the
        /// window uses it and then sets it to null.
        /// </summary>
        public int? InitialXPos { get; set; }
        /// <summary>
        /// Fraction of the plot width the window covers; changing it rescales the current Width by
        /// new/old with a 5 px floor, so going from 1/6 to 1/3 turns a 60 px window into 120 px.
        /// </summary>
        public double XScale
        {
            get { return mXScale; }
            set
            {
                double ratio = value / mXScale;
                Width = Math.Max(5, Width * ratio);

                mXScale = value;
            }
        }
        private double mXScale = 1.0 / 6.0;

        public ChartZoomWindow(SonicChart chart)
        {
            InitializeComponent();

            MinWidth = 15;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            VerticalAlignment = System.Windows.VerticalAlignment.Top;

            Chart = chart;
            Chart.SizeChanged += new SizeChangedEventHandler(Chart_SizeChanged);
            Chart.DataContextChanged += new DependencyPropertyChangedEventHandler(Chart_DataContextChanged);
            Chart.LayoutUpdated += new EventHandler(Chart_LayoutUpdated);

            mXScale = 1.0 / 6.0;

            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
        }

        /// <summary>
        /// Removes the handlers the constructor subscribed, so chart events stop driving this
        /// control.
        /// </summary>
        public void Shutdown()
        {
            Chart.SizeChanged -= new SizeChangedEventHandler(Chart_SizeChanged);
            Chart.DataContextChanged -= new DependencyPropertyChangedEventHandler(Chart_DataContextChanged);
            Chart.LayoutUpdated -= new EventHandler(Chart_LayoutUpdated);
            this.Loaded -= new RoutedEventHandler(UserControl_Loaded);
        }

        /// <summary>
        /// Makes the sizing in Chart_LayoutUpdated happen only once.
        /// </summary>
        bool bInitialized = false;
        /// <summary>
        /// LayoutUpdated fires on every layout pass; sizing runs only on the first pass where the
        /// control is visible and InitialXPos is set.
        /// </summary>
        void Chart_LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                if (InitialXPos != null && IsVisible && !bInitialized)
                {
                    SetSizeToCurrent();
                    bInitialized = true;
                }
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// When the chart data changes, jumps back to InitialXPos and keeps the window's current
        /// width, measured in data units before the move.
        /// </summary>
        void Chart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (InitialXPos != null && IsVisible)
                {
                    double start, end = 0;
                    GetXDataPos(out start, out end);
                    SetToXPos(InitialXPos.Value, end - start);
                }
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// The parent Grid is the space that Margin is measured in, so the control joins it on the
        /// first resize and then refits.
        /// </summary>
        void Chart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                Grid parent = Chart.Parent as Grid;
                if (parent != null && !parent.Children.Contains(this))
                {
                    parent.Children.Add(this);
                }

                SetSizeToCurrent();
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// Fits the window to the plot area and places it; does nothing while hidden; a Margin.Left
        /// of 0 means not yet placed.
        /// </summary>
        public void SetSizeToCurrent()
        {
            if (IsVisible)
            {
                Rect plotRect = Chart.View.PlotRect;
                Canvas bottomCanvas = Chart.GetAxisCanvas(AxisType.X, 0);
                Canvas leftCanvas = Chart.GetAxisCanvas(AxisType.Y, 0);

                // Height leaves out the X axis canvas and the top padding, so the window ends
                // above the axis labels.
                double newHeight = Chart.PlotRectBorder.ActualHeight - (bottomCanvas.ActualHeight + Chart.PlotRectBorder.Padding.Top);

                Width = (plotRect.Width - leftCanvas.ActualHeight) * XScale;
                Height = newHeight;

                double startPos;
                if (Margin.Left == 0)
                {
                    if (InitialXPos != null)
                    {
                        startPos = Chart.GetPointForXDataPos(InitialXPos.Value);
                        // Clearing it means later calls, and the once-only layout check, do not
                        // jump back to this position.
                        InitialXPos = null;

                        // One-shot timer that raises PositionChanged again about 100 ms later;
                        // t_Tick disables it on the first tick.
                        C1.Util.Timer t = new C1.Util.Timer();
                        t.Interval = TimeSpan.FromMilliseconds(100);
                        t.IsEnabled = true;
                        t.Tick += new EventHandler(t_Tick);
                    }
                    else
                    {
                        // With no requested position, the window starts flush with the right end
                        // of the plot.
                        startPos = GetMaxLeftMargin();
                    }

                    Margin = new Thickness(startPos, Chart.PlotRectBorder.Padding.Top, 0, 0);

                    // Data units are stored so that later chart resizes re-place the window on the
                    // same data rather than the same pixels.
                    double start, end;
                    GetXDataPos(out start, out end);
                    XPosition = start;
                    XWidth = end - start;
                }
                else
                {
                    // Already placed: converts the stored XPosition back to pixels, so a rescaled
                    // chart keeps the window over the same data.
                    startPos = Chart.GetPointForXDataPos(XPosition);
                    Margin = new Thickness(startPos, Chart.PlotRectBorder.Padding.Top, 0, 0);
                }
                RaisePositionChanged();
            }
        }

        void t_Tick(object sender, EventArgs e)
        {
            // Runs on the UI thread through the Dispatcher; disabling the timer on the first tick
            // makes it fire once.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    (sender as C1.Util.Timer).IsEnabled = false;
                    RaisePositionChanged();
                }
                catch (Exception err)
                {
                    Utils.WriteException(err);
                }
            }));
        }

        /// <summary>
        /// Largest left margin that keeps the window's right edge at the plot border's right edge,
        /// in parent Grid coordinates; with the border at x 50, width 400, no margin and a 60 px
        /// window, the result is 390.
        /// </summary>
        private double GetMaxLeftMargin()
        {
            Grid parent = this.Parent as Grid;
            return Chart.PlotRectBorder.ActualWidth - this.Width - Chart.PlotRectBorder.Margin.Left + Chart.PlotRectBorder.TranslatePoint(new Point(), parent).X;
        }

        /// <summary>
        /// Same as GetMaxLeftMargin without the window width, so it is the rightmost pixel the
        /// window's right edge may reach.
        /// </summary>
        private double GetRightEdge()
        {
            Grid parent = this.Parent as Grid;
            return Chart.PlotRectBorder.ActualWidth - Chart.PlotRectBorder.Margin.Left + Chart.PlotRectBorder.TranslatePoint(new Point(), parent).X;
        }
        
        /// <summary>
        /// Smallest left margin: the plot border's left edge plus the Y axis canvas's ActualHeight
        /// plus a 10 px gap.
        /// </summary>
        private double GetMinLeftMargin()
        {
            Grid parent = this.Parent as Grid;
            Canvas leftCanvas = Chart.GetAxisCanvas(AxisType.Y, 0);
            return Chart.PlotRectBorder.TranslatePoint(new Point(), parent).X + leftCanvas.ActualHeight + 10;
        }

        /// <summary>
        /// Maps the window's left margin from Grid coordinates into PlotRectBorder coordinates,
        /// adds the left padding plus 2 px, and converts that point to data units; the end point
        /// adds ActualWidth. Returns the width in data units. If the parent is not a Grid, parent
        /// is null and TranslatePoint throws, which the callers catch.
        /// </summary>
        private double GetXDataPos(out double start, out double end)
        {
            Grid parent = this.Parent as Grid;
            Point boxUpperLeft = new Point(Margin.Left, 0);
            Point boxPlotPoint = parent.TranslatePoint(boxUpperLeft, Chart.PlotRectBorder);
            boxPlotPoint.X += (Chart.PlotRectBorder.Padding.Left + 2);

            Point startPoint = Chart.View.PointToData(boxPlotPoint);
            Point endPoint = Chart.View.PointToData(new Point(boxPlotPoint.X + this.ActualWidth, 0));

            start = startPoint.X;
            end = endPoint.X;

            return end - start;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetToUIDefaults();
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// Sets the window to one sixth of the axis scale; with scale 1 and an axis from 0 to 60,
        /// XScale is 1/6 and XWidth is 10. Setting XScale also rescales Width.
        /// </summary>
        public void SetToUIDefaults()
        {
            XScale = Chart.View.AxisX.Scale * (1.0 / 6.0);
            XWidth = (Chart.View.AxisX.ActualMax - Chart.View.AxisX.ActualMin) * XScale;
        }

        /// <summary>
        /// Returns false and changes nothing when the start cannot be mapped to a pixel (NaN).
        /// Otherwise it sets the data range, the margin and the pixel width, then notifies.
        /// </summary>
        public bool SetToXPos(double xPos, double xLen)
        {
            bool ret = false;
            double start = Chart.GetPointForXDataPos(xPos);
            double end = Chart.GetPointForXDataPos(xPos + xLen);
            if (!double.IsNaN(start))
            {
                XPosition = xPos;
                XWidth = xLen;

                Margin = new Thickness(start, Margin.Top, Margin.Right, Margin.Bottom);
                Width = end - start;
                ret = true;
                RaisePositionChanged();
            }
            return ret;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                Cursor = Cursors.Hand;
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// Clearing startPoint stops DoSlideWindow from moving the window after the pointer leaves.
        /// </summary>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                Cursor = Cursors.Arrow;
                startPoint = null;
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// Captures the mouse so moves keep arriving off the control. A 5 px band at each side
        /// picks an edge resize; with ActualWidth 100, x=3 drags the left edge, x=97 the right
        /// edge, and x=50 slides the whole window.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                CaptureMouse();
                startPoint = e.GetPosition(this);
                if (startPoint.Value.X < 5)
                {
                    dragType = EDragType.BORDER_LEFT;
                }
                else if (startPoint.Value.X > ActualWidth - 5)
                {
                    dragType = EDragType.BORDER_RIGHT;
                }
                else
                {
                    dragType = EDragType.WINDOW;
                    Cursor = Cursors.SizeWE;
                }
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        public enum EDragType
        {
            NONE,
            WINDOW,
            BORDER_LEFT,
            BORDER_RIGHT
        }
        EDragType dragType = EDragType.NONE;

        /// <summary>
        /// Moves by the pointer's offset from the grab point in control coordinates. The control
        /// moves with the pointer, so the grab point stays under it and startPoint needs no update.
        /// The margin is clamped between GetMinLeftMargin and GetMaxLeftMargin. PositionChanged is
        /// left to MouseUp.
        /// </summary>
        private void DoSlideWindow(object sender, MouseEventArgs e)
        {
            try
            {
                if (startPoint != null)
                {
                    double max = GetMaxLeftMargin();
                    double min = GetMinLeftMargin();
                    double newX = Margin.Left + (e.GetPosition(this).X - startPoint.Value.X);
                    double margin = Math.Max(Math.Min(max, newX), min);

                    Margin = new Thickness(margin, Margin.Top, Margin.Right, Margin.Bottom);

                    double start, end;
                    GetXDataPos(out start, out end);
                    XPosition = start;
                    XWidth = end - start;
                }
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// For the left edge, the margin follows the pointer and the width changes by the opposite
        /// amount, so the grab point stays put. For the right edge, the left side is fixed, so
        /// startPoint is reset after each change.
        /// </summary>
        private void DoSizeWindow(object sender, MouseEventArgs e)
        {
            try
            {
                Point p = e.GetPosition(this);
                double difference = p.X - startPoint.Value.X;
                double newMargin;
                if (difference < 0)
                {
                    if (dragType == EDragType.BORDER_LEFT)
                    {
                        newMargin = Math.Max(GetMinLeftMargin(), Margin.Left + difference);
                        Margin = new Thickness(newMargin, Margin.Top, Margin.Right, Margin.Bottom);
                        Width = ActualWidth - difference;
                    }
                    else
                    {
                        Width = Math.Max(MinWidth, ActualWidth + difference);
                        startPoint = e.GetPosition(this);
                    }
                }
                else
                {
                    if (dragType == EDragType.BORDER_LEFT)
                    {
                        // Caps the shift so the width stays at least MinWidth: ActualWidth 40,
                        // MinWidth 15 and a +30 drag give 25, which leaves a width of 15.
                        difference = Math.Min(ActualWidth - MinWidth, difference);
                        newMargin = Margin.Left + difference;
                        Margin = new Thickness(newMargin, Margin.Top, Margin.Right, Margin.Bottom);
                        Width = ActualWidth - difference;
                    }
                    else
                    {
                        // Keeps the right edge from passing the plot border's right edge.
                        Width = Math.Min(GetRightEdge() - Margin.Left, ActualWidth + difference);
                        startPoint = e.GetPosition(this);
                    }
                }
                double start, end;
                GetXDataPos(out start, out end);
                XPosition = start;
                XWidth = end - start;

                RaisePositionChanged();
            }
            catch (Exception err) {
                Utils.WriteException(err);
            }
        }

        /// <summary>
        /// Pointer position at mouse-down in control coordinates; null when no press is active.
        /// </summary>
        Point? startPoint;
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            // While dragging, dispatches to slide or resize; otherwise only updates the cursor to
            // hint at the edge bands.
            if (dragType != EDragType.NONE)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (dragType == EDragType.WINDOW)
                        {
                            DoSlideWindow(sender, e);
                        }
                        else
                        {
                            DoSizeWindow(sender, e);
                        }
                    }
                    catch (Exception err)
                    {
                        Utils.WriteException(err);
                    }
                }));
            }
            else
            {
                if (p.X < 5 || p.X > ActualWidth - 5)
                {
                    Cursor = Cursors.SizeWE;
                }
                else
                {
                    Cursor = Cursors.Hand;
                }
            }
        }

        /// <summary>
        /// Ends the drag, releases the capture and sends the final position.
        /// </summary>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                startPoint = null;
                dragType = EDragType.NONE;

                ReleaseMouseCapture();

                RaisePositionChanged();
            }
            catch (Exception err)
            {
                Utils.WriteException(err);
            }
        }

        private void RaisePositionChanged()
        {
            // Runs only with subscribers; the arguments come from the stored XPosition and XWidth,
            // so the end is XPosition + XWidth.
            if (PositionChanged != null)
            {
                double start, end;
                GetXDataPos(out start, out end);
                PositionChanged(this, new ZoomWindowMovedArgs(XPosition, XPosition + XWidth, XScale));
            }
        }
    }

    /// <summary>
    /// Payload for PositionChanged, holding the start and end in chart X data units and the scale.
    /// </summary>
    public class ZoomWindowMovedArgs
    {
        public double DataPosXStart { get; set; }
        public double DataPosXEnd { get; set; }
        public double XScale { get; set; }

        public ZoomWindowMovedArgs(double dataPosStart, double dataPosEnd, double xScale)
        {
            DataPosXStart = dataPosStart;
            DataPosXEnd = dataPosEnd;
            XScale = xScale;
        }
    }
}
