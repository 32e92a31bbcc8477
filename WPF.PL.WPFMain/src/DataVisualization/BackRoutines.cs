/*
 * Defines small data holders, read-only wrappers and drawing helpers for the chart and
 * data-logging screens. CustomLimitLine and CustomPointLabel each attach a handler to a Windows
 * Forms chart's PostPaint event in their constructor. After every repaint, they convert stored
 * axis values to pixel positions using the chart's first chart area and draw over the finished
 * chart with GDI+. Any exception in that drawing is logged rather than thrown out of the paint
 * handler. The view classes keep a reference to a domain object and read its values through on
 * each property access, and GlobalValues holds process-wide chart limits.
 */
using System;
using System.Collections.Generic;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using System.Windows.Media;
using EvdeNia;
using PrireRia.Utils;
using System.Collections.ObjectModel;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    #region Back Classes

    #region XYNameData
    #region struct XYNameData
    /// <summary>
    /// holds data to display in a bar chart
    /// </summary>
    public class XYNameData
    {
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double TrueY { get; set; }
        public double ExtraData { get; set; }
    }
    #endregion
    #endregion

    #region GlobalValues
    internal class GlobalValues
    {
        static public bool IsValidDouble(double val)
        {
            // Returns true only for finite numbers: NaN, positive infinity and negative infinity
            // all fail, so a result such as 1.0/0.0 is rejected.
            return (!Double.IsInfinity(val)) && (!Double.IsNaN(val));
        }

        /// <summary>
        /// These limits are public, static and not readonly, so every reader sees whatever value
        /// was last assigned anywhere in the process.
        /// </summary>
        public static int MaxPointsOnScreen = 1000; //The max points on screen a the same time
        public static int ChartValuePerUpdate = 1000; //How many values to recive for the 
        /// <summary>
        /// With the value given in seconds, 600 is a ten-minute window.
        /// </summary>
        public static int DefaultTimeOnXAxis = 600; //Maxumim time on chart - in seconds

    }
    #endregion

    #region DefaultColors
    /// <summary>
    /// contains some default colors for the charts
    /// </summary>
    public static class DefaultColors
    {
        /// <summary>
        /// Valid indices are 0 to 9; every reader of an index gets the same shared brush instance
        /// rather than a copy.
        /// </summary>
        public static readonly Brush[] Brushes = new Brush[] {
                                                            new SolidColorBrush(Color.FromRgb(0x00, 0xbb, 0xee)),
                                                            new SolidColorBrush(Color.FromRgb(0x00, 0x60, 0xab)),
                                                            new SolidColorBrush(Color.FromRgb(0x49, 0x9a, 0x07)),
                                                            new SolidColorBrush(Color.FromRgb(0x9a, 0x07, 0x80)),
                                                            new SolidColorBrush(Color.FromRgb(0xcc, 0xad, 0x23)),
                                                            new SolidColorBrush(Colors.RosyBrown),
                                                            new SolidColorBrush(Colors.SandyBrown),
                                                            new SolidColorBrush(Colors.SlateBlue),
                                                            new SolidColorBrush(Colors.Teal),
                                                            new SolidColorBrush(Colors.BurlyWood)
                                                         };
        /// <summary>
        /// In the brush's default relative mapping, (0,0) to (1,1) runs the gradient diagonally
        /// from the top-left corner to the bottom-right corner, blending from the stop at offset 0
        /// to the stop at offset 1.
        /// </summary>
        public static readonly Brush BarBrush = new LinearGradientBrush() { StartPoint = new Point(0,0), 
                                                                            EndPoint = new Point(1,1), 
                                                                            GradientStops = new GradientStopCollection() { 
                                                                                                                            new GradientStop(Color.FromRgb(0x0d, 0x8b, 0xdd), 0), 
                                                                                                                            new GradientStop(Color.FromRgb(0x1f, 0x4f, 0x7c), 1) 
                                                                                                                         } 
                                                                            };
        public static readonly Brush MaxLimitBrush = new SolidColorBrush(Colors.Red);
        public static readonly Brush MinLimitBrush = new SolidColorBrush(Colors.Orange);
    }
    #endregion

    #region TagCollections
    /// <summary>
    /// Gives bound lists add, remove and reset notifications for TagData items and adds no members
    /// of its own.
    /// </summary>
    public class TagCollections : ObservableCollection<TagData>
    {
    }
    #endregion
    #endregion

    #region TagData
   

    /// <summary>
    /// used for representing a dom tag view name and data
    /// </summary>
    public class TagData
    {
        public string Name { set; get; }
        public string Value { set; get; }
        public DateTime Date { set; get; }
    }
    #endregion

    #region ConfigurationParameterView
    /// <summary>
    /// for the left side list of the DataLogSetup and edit of the DataLog
    /// </summary>
    public class ConfigurationParameterView
    {
        /// <summary>
        /// The constructor does not check for null, so a null parameter makes the first getter call
        /// throw; each getter reads the wrapped object at call time and caches nothing.
        /// </summary>
        ConfigurationParameter mConfigParam;
        public ConfigurationParameterView(ConfigurationParameter cp)
        {
            mConfigParam = cp;
        }

        public string GenericName
        {
            get { return mConfigParam.GenericName; }
        }

        public string Name
        {
            get { return mConfigParam.Name; }
        }

        public object Value
        {
            get { return mConfigParam.Value; }
        }
        public DateTime ValueTime
        {
            get { return mConfigParam.ValueTime; }
        }
    }
    #endregion

    #region CSFilePathDragDropInfo
    /// <summary>
    /// Carries a file name together with its path view as one drag-and-drop payload.
    /// </summary>
    public class CSFilePathDragDropInfo : Object
    {
        public string FileName { get; set; }
        public CSFilePathView PathView { get; set; }
    }
    #endregion

    #region CSFileRowView
    public class CSFileRowView
    {
        
    }
    #endregion

    #region CSFilePathView
    public class CSFilePathView
    {
    }
    #endregion 



    #region CustomLimitLine

    public class CustomLimitLine
    {
        /// <summary>
        /// Holds the points in axis units, not pixels; because the field is public, assigning a new
        /// array takes effect on the next repaint.
        /// </summary>
        public System.Windows.Point[] ValuePoints;
        System.Windows.Forms.DataVisualization.Charting.Chart mChart;
        System.Drawing.Color mColor;
        public CustomLimitLine(System.Windows.Forms.DataVisualization.Charting.Chart chart, System.Drawing.Color color, System.Windows.Point[] arrValuePoints)
        {
            mChart = chart;
            mColor = color;
            ValuePoints = arrValuePoints;
            // The handler runs after every paint, so the polyline is redrawn on top of the chart
            // each time. The subscription lasts until Dispose removes it.
            mChart.PostPaint += new EventHandler<ChartPaintEventArgs>(mChart_PostPaint);
        }

        public virtual void Dispose()
        {
            // Removing a freshly created delegate works because delegates compare equal by target
            // object and method.
            mChart.PostPaint -= new EventHandler<ChartPaintEventArgs>(mChart_PostPaint);
        }

        /// <summary>
        /// Each value is first mapped to a relative chart position with GetPositionFromAxis and
        /// then to pixels with GetAbsolutePoint. Only ChartAreas[0] and Series[0] are consulted; if
        /// either is missing, the indexer throws, and the paint handler logs the exception.
        /// </summary>
        private System.Drawing.PointF[] ValuePointsToDrawingPoints(ChartGraphics g)
        {
            System.Drawing.PointF[] arrPoints = new System.Drawing.PointF[ValuePoints.Length];

            for (int i = 0; i < ValuePoints.Length; i++)
            {
                arrPoints[i].X = (float)g.GetPositionFromAxis(mChart.ChartAreas[0].Name,
                                                                    mChart.ChartAreas[0].AxisX.AxisName,
                                                                    ValuePoints[i].X);

                arrPoints[i].Y = (float)g.GetPositionFromAxis(mChart.ChartAreas[0].Name,
                                                                mChart.ChartAreas[0].AxisY.AxisName,
                                                                ValuePoints[i].Y);

                //for bar
                if (mChart.Series[0].ChartType == System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar)
                {
                    // In a Bar chart the X axis is vertical and the Y axis is horizontal, so the
                    // two relative coordinates trade places. For example, relative (30, 60)
                    // becomes (60, 30) before the conversion to pixels.
                    float temp = arrPoints[i].X;
                    arrPoints[i].X = arrPoints[i].Y;
                    arrPoints[i].Y = temp;
                }

                arrPoints[i] = g.GetAbsolutePoint(arrPoints[i]);

            }
            return arrPoints;
        }

        void mChart_PostPaint(object sender, ChartPaintEventArgs e)
        {
            try
            {
                // The points are recomputed on every paint because axis scaling and chart size can
                // change between repaints.
                System.Drawing.PointF[] arrPoints = ValuePointsToDrawingPoints(e.ChartGraphics);

                // A new 2-pixel pen is created and disposed on each paint. DrawLines needs at
                // least two points; with fewer, GDI+ throws and the error is logged below.
                using (System.Drawing.Pen pen = new System.Drawing.Pen(mColor, 2))
                {
                    e.ChartGraphics.Graphics.DrawLines(pen,
                                                            arrPoints);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, so a bad point array skips the line
                // but the chart keeps painting.
                Utils.WriteException(ex);
            }
        }



    }
    #endregion

    #region CustomPointLabel
    /// <summary>
    /// Draws a text label next to one data point on every PostPaint of the chart. Only the
    /// finalizer removes the handler.
    /// </summary>
    class CustomPointLabel
    {
        public enum ePlacement {TOP,BOTTOM,LEFT,RIGHT,INSIDE,OUTSIDE};
        Chart mChart;
        System.Drawing.Color mColor;
        DataPoint mDataPoint;
        string mLabel;
        System.Windows.Forms.DataVisualization.Charting.Series mSeries;

        public CustomPointLabel(
            Chart chart,
            System.Windows.Forms.DataVisualization.Charting.Series ser,
            System.Drawing.Color color,
            DataPoint dp,
            string sLabel)
        {
            mChart = chart;
            mSeries = ser;
            mColor = color;
            mDataPoint = dp;
            mLabel = sLabel;

            mChart.PostPaint += new EventHandler<ChartPaintEventArgs>(mChart_PostPaint);
        }

        ~CustomPointLabel()
        {
            mChart.PostPaint -= new EventHandler<ChartPaintEventArgs>(mChart_PostPaint);
        }

        private System.Drawing.PointF DataPointToDrawingPoint(ChartGraphics g)
        {
            System.Drawing.PointF ptf;
            ptf = new System.Drawing.PointF();

            Axis axisY = mChart.ChartAreas[0].AxisY;
            Axis axisX = mChart.ChartAreas[0].AxisX;

            double dY, dX;

            // Computes the font's ascent in the font's own size unit as Size times cell ascent
            // divided by em height. For example, size 10 with ascent 1600 and em height 2000 gives
            // 10 * 1600 / 2000 = 8.
            int cellAscent = mSeries.Font.FontFamily.GetCellAscent(System.Drawing.FontStyle.Regular);
            float fontHeight = 0;

            fontHeight = mSeries.Font.Size * cellAscent /
                mSeries.Font.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular);

            // Clamps the Y value into the axis range so the label is drawn at the edge of the
            // plot. For example, with Maximum 100, a value of 130 is placed at 100.
            if (mDataPoint.YValues[0] > axisY.Maximum)
            {
                dY = (float)axisY.Maximum;
            }
            else if (mDataPoint.YValues[0] < axisY.Minimum)
            {
                dY = (float)axisY.Minimum;
            }
            else
            {
                dY = (float)mDataPoint.YValues[0];
            }

            // An indexed series positions points by their order rather than by XValue, so the X
            // coordinate comes from the point's index plus the axis IntervalOffset.
            if (mSeries.IsXValueIndexed)
            {
                // IndexOf scans the whole Points collection and returns -1 if the point is no
                // longer in the series.
                dX = mSeries.Points.IndexOf(mDataPoint) + axisX.IntervalOffset;
            }
            else
            {
                dX = mDataPoint.XValue;
            }

            ptf.X = (float)g.GetPositionFromAxis(mChart.ChartAreas[0].Name,
                                                    mChart.ChartAreas[0].AxisX.AxisName,
                                                    dX);

            ptf.Y = (float)g.GetPositionFromAxis(mChart.ChartAreas[0].Name,
                                                mChart.ChartAreas[0].AxisY.AxisName,
                                                dY);

            ptf = g.GetAbsolutePoint(ptf);

            // Only the Y coordinate matters here: it is the pixel row of the Y-axis minimum, used
            // to test whether the label has room below the point.
            System.Drawing.PointF ptfMin = g.GetAbsolutePoint(new System.Drawing.PointF(0f,
                (float)g.GetPositionFromAxis(mChart.ChartAreas[0].Name,
                                                mChart.ChartAreas[0].AxisY.AxisName,
                                                axisY.Minimum)));

            // Pixel Y grows downward. If the point sits less than one font height above the
            // minimum line, the label is raised by that height. For example, min 300, point 295
            // and height 8 give 5 < 8, so the label moves to 287.
            if (ptfMin.Y - ptf.Y < fontHeight)
            {
                ptf.Y = ptf.Y - fontHeight;
            }
                  
            return ptf;
        }

        void mChart_PostPaint(object sender, ChartPaintEventArgs e)
        {
            try
            {
                System.Drawing.PointF ptf = DataPointToDrawingPoint(e.ChartGraphics);

                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(mColor))
                {
                    // The label is drawn with the data point's own font, while the height test
                    // above uses the series font.
                    e.ChartGraphics.Graphics.DrawString(mLabel,
                                                    mDataPoint.Font,
                                                    brush,
                                                    ptf);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so the chart's paint cycle continues.
                Utils.WriteException(ex);
            }

        }
    }
    #endregion

    #region DataLoggingParameterChangedNoteView

    public class DataLoggingParameterChangedNoteView
    {
        DataLoggingParameterChangedNote mNote;
        public DataLoggingParameterChangedNoteView(DataLoggingParameterChangedNote note)
        {
            mNote = note;
            // Every instance loads its own three bitmaps during construction, so a missing pack
            // resource makes the constructor itself throw.
            InitImages();
        }

       
        #region Propertys
        public BitmapImage[] Images { get; set; }
        public object NewValue
        {
            get { return mNote.NewValue; }
        }

        public object OldValue
        {
            get { return mNote.OldValue; }
        }

        public string TagDOMName
        {
            get { return mNote.TagDOMName; }
        }

        public string TagGenericName
        {
            get { return mNote.TagGenericName; }
        }

        public DateTime Time
        {
            get { return mNote.Time; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// A control that shows this object without a template displays the generic tag name.
        /// </summary>
        public override string ToString()
        {
            return TagGenericName;
        }
        void InitImages()
        {
            // Indices 0, 1 and 2 hold the small, medium and large image.
            Images = new BitmapImage[3];
            Images[0] = new BitmapImage(new Uri("Pack://application:,,,/Pictures/NewLog-Small.png"));
            Images[1] = new BitmapImage(new Uri("Pack://application:,,,/Pictures/NewLog-Medium.png"));
            Images[2] = new BitmapImage(new Uri("Pack://application:,,,/Pictures/NewLog-Large.png"));
        }
        #endregion
    }
    #endregion


    #region DataLoggingSessionViewDragDropInfo
    public class DataLoggingSessionViewDragDropInfo
    {
        /// <summary>
        /// Pairs the session with the parameter-set item being dragged, so the drop target receives
        /// both in one object.
        /// </summary>
        public DataLoggingSessionViewDragDropInfo(DataLoggingSession dls, ParmSetItem psis)
        {
            this.DataLoggingSession = dls;
            this.ParmSetItem = psis;
        }

        public DataLoggingSession DataLoggingSession { get; set; }
        public ParmSetItem ParmSetItem { get; set; }
        /// <summary>
        /// Not cached: every read calls GetTagViews again on the stored item and returns the result
        /// of that call.
        /// </summary>
        public List<TagView> TagViews
        {
            get
            {
                return ParmSetItem.GetTagViews(this.ParmSetItem);
            }
        }
    }
    #endregion

}
