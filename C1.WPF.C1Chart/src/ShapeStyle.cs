using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// It's a class that represents a ShapeStyle.
    /// </summary>
    [ValueSerializer(typeof(ShapeStyleValueSerializer))]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [TypeConverter(typeof(ShapeStyleConverter))]
    public class ShapeStyle : DependencyObject
    {
        /// <summary>
        /// Identifies the Stroke dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(ShapeStyle));
        /// <summary>
        /// Idenfities the Fill dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(ShapeStyle));
        /// <summary>
        /// Identifies the StrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(ShapeStyle), new PropertyMetadata(1.0));
        /// <summary>
        /// Identifies the StrokeDashArray dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeDashArrayProperty =
            DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection), typeof(ShapeStyle));
        /// <summary>
        /// Identifies the RenderTransform dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderTransformProperty =
            DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(ShapeStyle));

        internal Brush _fillBrush;
        internal Brush _strokeBrush;

        internal Pen CreatePen()
        {
            return CreatePen(true);
        }

        internal Pen CreatePen(bool adjustDouble)
        {
            Pen pen = null;
            if (Stroke != null)
            {
                pen = new Pen(Stroke, StrokeThickness);
                if (StrokeDashArray != null)
                {
                    if (adjustDouble)
                        pen.DashStyle = new DashStyle(StrokeDashArray, 0);
                }
            }
            return pen;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ShapeStyle()
        {
        }

        internal ShapeStyle(Brush fill, Brush stroke, double strokeThickness, DoubleCollection dashArray)
        {
            Fill = fill;
            Stroke = stroke;
            StrokeThickness = strokeThickness;
            StrokeDashArray = new DoubleCollection(dashArray);
        }

        internal bool _adjustStrokeColor = true;

        internal bool NotChart()
        {
            return (Stroke == null || Stroke is SolidColorBrush) &&
                (Fill == null || Fill is SolidColorBrush);
        }

        internal string ToString()
        {
            ConverterHelper helper = new ConverterHelper();
            if (Stroke is SolidColorBrush)
                helper.Add("Stroke", Stroke);
            if (Fill is SolidColorBrush)
                helper.Add("Fill", Fill);
            if (StrokeThickness != 1)
                helper.Add("StrokeThickness", StrokeThickness);
            return helper.ToString();
        }

        internal static ShapeStyle FromString(string value)
        {
            ShapeStyle style = null;
            ConverterHelper helper = ConverterHelper.FromString(value);
            if (helper != null)
            {
                style = new ShapeStyle();
                if (helper.ContainsKey("Stroke"))
                    style.Stroke = new SolidColorBrush(
                        (Color)ColorConverter.ConvertFromString(helper["Stroke"].ToString()));
                if (helper.ContainsKey("Fill"))
                    style.Fill = new SolidColorBrush(
                        (Color)ColorConverter.ConvertFromString(helper["Fill"].ToString()));
                if (helper.ContainsKey("StrokeThickness"))
                    style.StrokeThickness = double.Parse(helper["StrokeThickness"].ToString(), CultureInfo.InvariantCulture);
            }
            return style;
        }

        /// <summary>
        /// An object property that represents the Stroke color of a PlotElement. 
        /// </summary>
        public Brush Stroke
        {
            get
            {
                return (Brush)GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        /// <summary>
        /// An object property that represents the Fill background of a PlotElement. 
        /// </summary>
        public Brush Fill
        {
            get
            {
                return (Brush)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// A double property that represents the thickness of the stroke of a PlotElement. 
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return (double)GetValue(StrokeThicknessProperty);
            }
            set
            {
                SetValue(StrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a DoubleCollection that specifies the dashes and gaps that are used when the
        /// outline is drawn.
        /// </summary>
        /// <returns>The dashes and gaps that are used when the outline of the shape is drawn</returns>
        public DoubleCollection StrokeDashArray
        {
            get
            {
                return (DoubleCollection)GetValue(StrokeDashArrayProperty);
            }
            set
            {
                SetValue(StrokeDashArrayProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets transformation information that affects the rendering position of the shape.
        /// </summary>
        /// <returns>Transformation information that describes how the shape should be rendered</returns>
        public Transform RenderTransform
        {
            get
            {
                return (Transform)GetValue(RenderTransformProperty);
            }
            set
            {
                SetValue(RenderTransformProperty, value);
            }
        }

        internal event EventHandler Changed;

        private void OnCanged(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(sender, e);
        }

        internal Line CreateLine()
        {
            return new Line()
            {
                Stroke = Utils.CloneBrush(Stroke),
                StrokeThickness = StrokeThickness,
                StrokeDashArray = StrokeDashArray,
                RenderTransform = RenderTransform
            };
        }

        /// <summary>
        /// Sets the fill and stroke of the shape argument to this style's.
        /// </summary>
        /// <param name="shape">The Shape object to set the fill and stroke.</param>
        internal void UpdateShape(Shape shape)
        {
            UpdateShape(null, shape, new Point(double.NaN, double.NaN), Rect.Empty, double.NaN, true);
        }
        /// <summary>
        /// Sets the fill and stroke of the shape argument to this style's.
        /// </summary>
        /// <param name="owner">The owner of the shape.</param>
        /// <param name="shape">The Shape object to set the fill and stroke.</param>
        internal void UpdateShape(UIElement owner, Shape shape)
        {
            UpdateShape(owner, shape, new Point(double.NaN, double.NaN), Rect.Empty, double.NaN, true);
        }
        /// <summary>
        /// Sets the fill and stroke of the shape argument to this style's. Also, apply the owner's position
        /// if a gradient for fill is used.
        /// </summary>
        /// <param name="owner">The owner of the shape.</param>
        /// <param name="shape">The Shape object to set the fill and stroke.</param>
        /// <param name="point">The original point to position the shape.</param>
        /// <param name="rect">Data content rectangle.</param>
        /// <param name="radius">Radius of the shape.</param>
        internal void UpdateShape(UIElement owner, Shape shape, Point point, Rect rect, double radius)
        {
            UpdateShape(owner, shape, point, rect, radius, true);
        }
        /// <summary>
        /// Sets the fill and stroke of the shape argument to this style's. Also, apply the owner's position
        /// if a gradient for fill is used.
        /// </summary>
        /// <param name="owner">The owner of the shape.</param>
        /// <param name="shape">The Shape object to set the fill and stroke.</param>
        /// <param name="point">The original point to position the shape.</param>
        /// <param name="rect">Data content rectangle.</param>
        /// <param name="radius">Radius of the shape.</param>
        /// <param name="applyAdjusting">Determines whether to adjust plot element property values.</param>
        internal void UpdateShape(UIElement owner, Shape shape, Point point, Rect rect, double radius, bool applyAdjusting)
        {
            if (shape.Fill == null)
            {
                if (applyAdjusting)
                {
                    Brush realFill = Fill;
                    RadialGradientBrush fill = Fill as RadialGradientBrush;
                    if (fill != null && owner != null && !double.IsNaN(point.X) && !double.IsNaN(point.Y))
                    {
                        GradientStopCollection coll = new GradientStopCollection();
                        for (int i = 0; i < fill.GradientStops.Count; i++)
                        {
                            coll.Add(new GradientStop()
                            {
                                Color = fill.GradientStops[i].Color,
                                Offset = fill.GradientStops[i].Offset
                            });
                        }
                        RadialGradientBrush radialBrush = new RadialGradientBrush(coll);
                        if (!rect.IsEmpty)
                        {
                            double x = Canvas.GetLeft(owner) + Canvas.GetLeft(shape) + rect.X;
                            double y = Canvas.GetTop(owner) + Canvas.GetTop(shape) + rect.Y;
                            radialBrush.GradientOrigin = radialBrush.Center = new Point((point.X - x) / rect.Width,
                                (point.Y - y) / rect.Height);

                            if (!double.IsNaN(radius) && radius > 0)
                            {
                                if (rect.Width > 1) radialBrush.RadiusX = radius / rect.Width;
                                if (rect.Height > 1) radialBrush.RadiusY = radius / rect.Height;
                            }
                        }
                        realFill = radialBrush;
                    }
                    shape.Fill = realFill;
                }
            }

            if (shape.Stroke == null)
            {
                UIElement o = owner;
                if (!(owner is Lines)) o = shape.Tag as UIElement;
                if (o is Lines && !(o is Area) && Stroke == _strokeBrush)
                {
                    if (((Lines)o).IsFilled)
                        shape.Stroke = Stroke;
                    else shape.Stroke = Fill;
                }
                else shape.Stroke = Stroke;
            }
            if (StrokeThickness != 0) shape.StrokeThickness = StrokeThickness;
            if (StrokeDashArray != null)
            {
                var dc = shape.StrokeDashArray;
                if (dc == null) { dc = new DoubleCollection(); shape.StrokeDashArray = dc; }
                else dc.Clear();
                var count = StrokeDashArray.Count;
                for (int i = 0; i < count; i++)
                    dc.Add(StrokeDashArray[i]);
            }
            if (RenderTransform != null) shape.RenderTransform = RenderTransform;
        }
    }
}
