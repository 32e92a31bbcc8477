/*
 * Draws 3D bar charts in three layouts: each series on its own depth row, all series side by side
 * in one row (IsClustered), or piled up (IsStacked, in percent when IsStacked100). GetRatio and
 * Measure both run AnalyzeData to fill A, and Measure stores the data bounds in _location for
 * AdjustAxisInternal to check before labelling an axis. Generate builds one element per point, one
 * connection per series and point-label visuals kept in Labels. ArrangeLabels later projects the
 * stored label points onto the canvas. Inverted swaps the roles of X and Y throughout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Represents the 3D renderer.
    /// </summary>
    /// <remarks>
    /// The <see cref="Renderer3D"/> class represents the WPF 3D chart renderer.
    /// </remarks>
    public class Renderer3D : BaseRenderer3D
    {
        #region ** fields
        const int relativeDpi = 96;

        // measured bounds of the data
        Rect3D _location = Rect3D.Empty;

        /// <summary>
        /// Shared sealed template producing a Bar3D, assigned as each instance's default Symbol.
        /// </summary>
        static DataTemplate _bar3d;

        /// <summary>
        /// Identifies the <see cref="IsClustered"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsClusteredProperty;

        /// <summary>
        /// Identifies the <see cref="SizeAtTop"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeAtTopProperty;
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes the static members of the <see cref="Renderer3D"/> class.
        /// </summary>
        static Renderer3D()
        {
            // Defaults: not clustered, and SizeAtTop 1, which makes every width factor computed in
            // Generate equal 1.
            IsClusteredProperty = DependencyProperty.Register(
                "IsClustered",
                typeof(bool),
                typeof(Renderer3D),
                new PropertyMetadata((false)));
            SizeAtTopProperty = DependencyProperty.Register(
                "SizeAtTop",
                typeof(double),
                typeof(Renderer3D),
                new PropertyMetadata((1d)));

            // bar 3d template
            var t = new DataTemplate();
            var f = new FrameworkElementFactory(typeof(Bar3D));
            t.VisualTree = f;
            // Sealing makes the template read-only, so the one static instance can be shared by
            // every renderer.
            t.Seal();
            _bar3d = t;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Renderer3D"/> class.
        /// </summary>
        public Renderer3D()
        {
            Symbol = _bar3d;
        }
        #endregion

        #region ** properties
        /// <summary>
        /// Gets or sets a value that determines whether the
        /// <see cref="Renderer3D"/> renders clustered bars.
        /// </summary>
        ///<remarks>
        /// If the value of this property is set to true, and a <see cref="C1XYChart3D.ChartType"/>  
        /// property is set to <b>Bar</b>, the chart renders bars on each 
        /// row side by side (clustered). If the value of this property is set to false, 
        /// the chart renders bars on each row as a stack (stacked).
        ///</remarks>
        ///<example title="Rendering Clustered and Stacked Bars">
        /// <para>The following example illustrates how to render clustered and stacked bars in
        /// 2D XYZ charts if the chart type is set to <b>Bar</b>:
        /// <code>
        /// hXY.ChartType = ChartType.Bar;
        /// hXY.Rendering += new EventHandler&lt;RenderEventArgs&gt;(hXY_Rendering);
        /// 
        ///private void hXY_Rendering(object sender, RenderEventArgs e)
        ///{
        ///  (e.Transformer.Renderer as Renderer3D).IsClustered = true;
        ///  hXY.Updated();
        ///}
        /// </code>
        /// </para>
        /// <para>To use this example, add a handler for the chart
        /// <see cref="C1XYChart3D.Rendering"/> event by adding the following
        /// constructor after the call to <b>InitializeComponent</b>.</para>
        /// </example>
        public bool IsClustered
        {
            get { return (bool)GetValue(IsClusteredProperty); }
            set { SetValue(IsClusteredProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines the column height size at max value.
        /// </summary>
        ///<example title="Setting the Value of SizeAtTop Property">
        /// <para>The following example sets the value of the <b>SizeAtTop</b> property:
        /// <code>
        /// hXY.ChartType = ChartType.Bar;
        /// hXY.Rendering += new EventHandler&lt;RenderEventArgs&gt;(hXY_Rendering);
        /// 
        ///private void hXY_Rendering(object sender, RenderEventArgs e)
        ///{
        ///  (e.Transformer.Renderer as Renderer3D).SizeAtTop = 0.3;
        ///  hXY.Updated();
        ///}
        /// </code>
        /// </para>
        /// <para>To use this example, add a handler for the chart
        /// <see cref="C1XYChart3D.Rendering"/> event by adding the following
        /// constructor after the call to <b>InitializeComponent</b>.</para>
        /// </example>
        public double SizeAtTop
        {
            get { return (double)GetValue(SizeAtTopProperty); }
            set { SetValue(SizeAtTopProperty, value); }
        }
        #endregion

        #region ** private methods
        /// <summary>
        /// Returns the box proportions, capped at 10 on the stretched side. Clustered or stacked
        /// charts occupy one row, so X grows with the point count alone. Otherwise the longer of
        /// series and points is stretched by their ratio: 3 series of 12 points gives (4, 1, 1),
        /// and 20 series of 4 points gives (1, 1, 5). Without data the base ratio is used.
        /// </summary>
        internal override Size3D GetRatio()
        {
            //XYZDataProcessing analize values
            AnalyzeData(IsStacked);

            double numRows = A.NRows, numCols = A.NCols;
            double maxRatio = 10;

            if (numRows > 0 && numCols > 0)
            {
                // chart default size relatively 10
                if (IsClustered || IsStacked)
                    return new Size3D(Math.Min(maxRatio, numCols), 1, 1);

                if (numRows < numCols)
                    return new Size3D(Math.Min(maxRatio, numCols / numRows), 1, 1);
                else
                    return new Size3D(1, 1, Math.Min(maxRatio, numRows / numCols));
            }
            else
                return base.GetRatio();
        }

        internal override Rect3D Measure(Size sz)
        {
            //XYZDataProcessing analize values
            AnalyzeData(IsStacked);

            Rect3D r = new Rect3D();
            // Half a cluster width of padding goes on each side only when some series is
            // clustered, so the outermost bars fit inside.
            double clusterOffset = NClustered(Utils.IsClustered(false, Symbol)) > 0 ? 0.5 * GetClusterWidth() : 0;
            double forceMinimum = GetMinimum();

            if (A.NRows > 0 && A.NCols > 0)
            {
                // When A.n1 is 2 or more, the X extent comes from A.Xmin..A.Xmax; otherwise points
                // sit at indices 0..NCols-1.
                if (A.n1 >= 2)
                {
                    r.X = A.Xmin;
                    r.SizeX = A.Xmax - A.Xmin;
                }
                else
                {
                    r.X = 0;
                    r.SizeX = A.NCols - 1;
                }
                r.X -= clusterOffset;
                r.SizeX += 2 * clusterOffset;
                // Depth rows are centred on whole numbers. The span starts at -0.5 and is one unit
                // deep for clustered or stacked charts (a single row), NRows units otherwise,
                // matching z = 0, 1, ... in Generate.
                r.Z = -0.5;
                r.SizeZ = (double)(IsClustered || IsStacked ? 1 : A.NRows);

                double xmin = 0, xmax = 0;
                // Percentage stacking scales A's extremes by 100; if they coincide, the range
                // falls back to 0..100.
                if (IsStacked100)
                {
                    xmin = A.Minvals[0] * 100;
                    xmax = A.Maxvals[0] * 100;
                    if (xmin == xmax)
                    {
                        xmin = 0;
                        xmax = 100;
                    }
                    r.Y = xmin;
                    r.SizeY = xmax - xmin;
                }
                else if (IsStacked)
                {
                    // Plain stacking always includes zero, so bars rise from the baseline.
                    xmin = A.Minvals[0];
                    xmax = A.Maxvals[0];
                    if (xmax < 0)
                        xmax = 0;
                    if (xmin > 0)
                        xmin = 0;
                    r.Y = xmin;
                    r.SizeY = xmax - xmin;
                }
                else
                {
                    xmin = A.Minvals[0];
                    xmax = A.Maxvals[0];
                    // A forced minimum can only lower the bottom. Equal extremes are spread by 10%
                    // of the value, so 5 becomes 4.5..5.5. A constant 0 stays zero-height, and
                    // AdjustAxisInternal then skips that axis.
                    if (!double.IsNaN(forceMinimum))
                        xmin = Math.Min(xmin, forceMinimum);
                    if (xmin == xmax)
                    {
                        double offset = Math.Abs(xmin * 0.1);
                        xmin -= offset;
                        xmax += offset;
                    }
                    r.Y = xmin;
                    r.SizeY = xmax - xmin;
                }
            }

            // Inverted swaps X and Y positions and sizes, so the value range lies along X.
            if (Inverted)
            {
                r = new Rect3D(r.Y, r.X, r.Z, r.SizeY, r.SizeX, r.SizeZ);
            }
            _location = r;
            return r;
        }

        /// <summary>
        /// Makes the axis visible and labels it only if the measured bounds have extent along it.
        /// On the category axis (X normally, Y when Inverted), ItemNames replace the generated
        /// text, while positions still come from ValueLabels.Create.
        /// </summary>
        internal override void AdjustAxisInternal(IAxis ax, double delta)
        {
            ax.Visible = true;
            switch (ax.AxisType)
            {
                case AxisType.Y:
                    if (_location.SizeY > 0)
                    {
                        var v = ValueLabels.Create(ax.Min, ax.Max, ax);
                        if (ItemNames != null && Inverted)
                            ax.SetItemLabels(v.ValuesList, ItemNames);
                        else
                            ax.SetItemLabels(v.ValuesList, v.DisplayValue);
                    }
                    break;
                case AxisType.X:
                    if (_location.SizeX > 0)
                    {
                        var v = ValueLabels.Create(ax.Min, ax.Max, ax);
                        if (ItemNames != null && !Inverted)
                            ax.SetItemLabels(v.ValuesList, ItemNames);
                        else
                            ax.SetItemLabels(v.ValuesList, v.DisplayValue);
                    }
                    break;
                case AxisType.Z:
                    if (_location.SizeZ > 0)
                    {
                        // The Z axis gets one label per series, at row index plus delta, using the
                        // series label or a "Series n" fallback. Clustered and stacked charts have
                        // a single row, so they get no Z labels.
                        int count = (int)_location.SizeZ;
                        if (IsClustered || IsStacked)
                            count = 0;
                        if (count > 0)
                        {
                            // loop values
                            var doubleValues = new double[count];
                            var stringValues = new string[count];
                            for (int i = 0; i < count; i++)
                            {
                                doubleValues[i] = (double)i + delta;
                                string n = Series[i].Label;
                                if (!string.IsNullOrEmpty(n))
                                    stringValues[i] = n;
                                else
                                    stringValues[i] = "Series " + i.ToString();
                            }
                            ax.SetItemLabels(doubleValues, stringValues);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null when there is no data. Otherwise it returns elements in series order, each
        /// series' connection after its points. Labels is cleared first, so labels from an earlier
        /// pass are not arranged again.
        /// </summary>
        internal override FrameworkElement3D[] Generate(double zshift)
        {
            Labels.Clear();

            int rows = A.NRows;
            int cols = A.NCols;

            // Bail if no data
            if (rows == 0 || cols == 0)
                return null;

            //container elements
            List<FrameworkElement3D> elements = new List<FrameworkElement3D>();

            // Half-widths are converted to view units along the category axis and along Z, and the
            // smaller is used for both to keep bar footprints square. Clustered bars share one
            // slot, each taking 1/rows of it. y is the converted position of value 0, the
            // baseline.
            double sizex = SizeX * 0.5;
            double uplen = sizex;
            double y = -1;
            double x = 0;
            double z = zshift;

            if (Inverted)
            {
                sizex = Math.Abs(CoordConverter.ConvertY(sizex) - CoordConverter.ConvertY(0));
                y = CoordConverter.ConvertX(0);
            }
            else
            {
                sizex = Math.Abs(CoordConverter.ConvertX(sizex) - CoordConverter.ConvertX(0));
                y = CoordConverter.ConvertY(0);
            }
            uplen = Math.Abs(CoordConverter.ConvertZ(uplen) - CoordConverter.ConvertZ(0));
            sizex = uplen = Math.Min(sizex, uplen);
            if (IsClustered)
                sizex = uplen = sizex / rows;

            // Per-column accumulators: zvals holds the running stacked top (in percent for
            // percentage stacking); posvals and negvals hold the positive and negative sums used
            // for bar bounds.
            double[] zvals = new double[cols];
            double[] posvals = IsStacked ? new double[cols] : null;
            double[] negvals = IsStacked ? new double[cols] : null;

            for (int j = 0; j < rows; j++)
            {
                IDataSeriesInfo dsi = Series[j];
                DataSeries ditem = dsi as DataSeries;
                // A missing shape style is generated once and stored on the series, so later
                // passes reuse it.
                if (ditem.SymbolShape == null)
                    ditem.SymbolShape = StyleGen.GetShapeStyle();
                ShapeStyle ss = ditem.SymbolShape;

                // Row 0 of the value matrix holds Y values; a second row, when present, supplies
                // X, otherwise the running index x is used.
                double[,] v = dsi.GetValues();
                int cols1 = v == null ? 0 : v.GetLength(1);
                int rows1 = v == null ? 0 : v.GetLength(0);

                // create render context
                RenderContext ctx = new RenderContext(this, ditem, cols1);
                ctx.ViewBounds = CoordConverter.ViewBounds;

                // handle object bars 
                FrameworkElement3D element = null;
                for (int i = 0; i < cols1; i++)
                {
                    // renderer color by point
                    if (ColorScheme == C1.WPF.C1Chart.ColorScheme.Point)
                        ss = StyleGen.Get(i);

                    // calculate locations
                    double uz = 0, ux = x;
                    // uy is the depth position of this series' row; uz becomes the bar's signed
                    // height above the baseline y.
                    double uy = CoordConverter.ConvertZ(z);
                    if (rows1 >= 2)
                        ux = v[1, i];
                    double uyvalue = v[0, i];
                    // hasNaN is taken before stacking turns a NaN value into 0. Such points get no
                    // point label and add nothing to the stack.
                    bool hasNaN = double.IsNaN(uyvalue) || double.IsNaN(ux);
                    if (IsStacked && double.IsNaN(uyvalue))
                        uyvalue = 0;
                    if (Inverted)
                    {
                        uz = CoordConverter.ConvertX(uyvalue) - y;
                        ux = CoordConverter.ConvertY(ux);
                    }
                    else
                    {
                        uz = CoordConverter.ConvertY(uyvalue) - y;
                        ux = CoordConverter.ConvertX(ux);
                    }

                    // size at end and at its base
                    double siteffect= 1;
                    double sizeattop = SizeAtTop;

                    // stacked offset
                    if (IsStacked)
                    {
                        // A stacked bar starts at the column's running top. siteffect is the width
                        // factor at its base and sizeattop at its top, each SizeAtTop + (1 -
                        // fraction of the column total reached) * (1 - SizeAtTop). Example:
                        // SizeAtTop 0.5, total 100, second series starting at 40 and adding 20
                        // gives base 0.5 + 0.6*0.5 = 0.8 and top 0.5 + 0.4*0.5 = 0.7. The first
                        // series' base uses 1, and the last series' top uses SizeAtTop.
                        if (j > 0)
                            ctx.SetBaseValue(zvals[i]);
                        if (Inverted)
                            y = CoordConverter.ConvertX(zvals[i]);
                        else
                            y = CoordConverter.ConvertY(zvals[i]);
                        if (j == 0)
                            siteffect = 1;
                        else if (IsStacked100)
                            siteffect = sizeattop + (1 - zvals[i] * 0.01) * (1 - sizeattop);
                        else if (A.Totals[0, i] != 0)
                            siteffect = sizeattop + (1 - (zvals[i] / A.Totals[0, i])) * (1 - sizeattop);
                        if (IsStacked100 )
                        {
                            if (A.Totals[0, i] != 0)
                                zvals[i] += 100 * uyvalue / A.Totals[0, i];
                        }
                        else
                            zvals[i] += uyvalue;
                        if (j == rows - 1)
                            sizeattop = SizeAtTop;
                        else if (IsStacked100 )
                            sizeattop = sizeattop + (1 - zvals[i] * 0.01) * (1 - sizeattop);
                        else if (A.Totals[0, i] != 0)
                            sizeattop= sizeattop + (1 - (zvals[i] / A.Totals[0, i])) * (1 - sizeattop);
                        if (Inverted)
                            uz = CoordConverter.ConvertX(zvals[i]) - y;
                        else
                            uz = CoordConverter.ConvertY(zvals[i]) - y;
                    }
                    // clus offset
                    else if (IsClustered)
                    {
                        // Clustered bars are offset inside the point's slot by 2*sizex per series.
                        // With 3 series the offsets are -2*sizex, 0 and +2*sizex, so neighbours
                        // touch.
                        ux += (2 * sizex * j) - (sizex * (rows - 1));
                    }

                    // get symbol template
                    DataTemplate elementTemplate = ditem.Symbol as DataTemplate;
                    // The renderer's symbol is used only when the series has none and is marked as
                    // using the default.
                    if (elementTemplate == null && ditem.IsDefaultSymbol)
                        elementTemplate = Symbol as DataTemplate;

                    // get location
                    if (Inverted)
                    {
                        ctx.SetPoint(i, y + uz, ux, uy);
                    }
                    else
                    {
                        ctx.SetPoint(i, ux, y + uz, uy);
                    }

                    DataPoint dp = ditem.CreateDataPoint(j, i);
                    Visual pl = null;

                    // it is a point label
                    if (ditem.PointLabelTemplate != null && !hasNaN)
                    {
                        // Each point label is a fresh visual from the template, bound to the data
                        // point and stored with its 3D anchor for ArrangeLabels.
                        pl = ditem.PointLabelTemplate.LoadContent() as Visual;
                        if (pl != null)
                        {
                            if (pl is FrameworkElement)
                                (pl as FrameworkElement).DataContext = dp;
                            Labels.Add(pl, ctx.Current);
                        }
                    }

                    if (elementTemplate != null || ditem.PointToolTip != null)
                    {
                        Rect3D bounds = Rect3D.Empty;

                        // bounds
                        if (IsStacked)
                        {
                            // Stacked bounds are rebuilt from separate positive and negative
                            // running sums, so positive values pile up and negative ones pile down
                            // from zero. Example: values 3, -2, 4 give spans 0..3, 0..-2 and 3..7.
                            // With percentage stacking both ends are rescaled to percent of the
                            // column total.
                            double value = v[0, i];
                            if (double.IsNaN(value))
                                value = 0;
                            var bottom = value >= 0 ? posvals[i] : negvals[i];
                            var top = value >= 0 ? posvals[i] + value : negvals[i] + value;
                            if (IsStacked100)
                            {
                                bottom = bottom * 100 / A.Totals[0, i];
                                top = top * 100 / A.Totals[0, i];
                            }
                            if (Inverted)
                            {
                                y = CoordConverter.ConvertX(bottom);
                                uz = CoordConverter.ConvertX(top) - y;
                            }
                            else
                            {
                                y = CoordConverter.ConvertY(bottom);
                                uz = CoordConverter.ConvertY(top) - y;
                            }
                            if (value >= 0)
                                posvals[i] += value;
                            else
                                negvals[i] += value;
                        }

                        //set the bounds
                        if (uz < 0)
                        {
                            // A negative height becomes a positive size starting at the bar's
                            // lower end, since Rect3D sizes cannot be negative.
                            bounds = new Rect3D(
                                new Point3D(
                                    ux - sizex,
                                    y + uz,
                                    uy - uplen
                                    ),
                                new Size3D(
                                    sizex * 2,
                                    - uz,
                                    2 * uplen
                                    )
                                );
                        }
                        else
                        {
                            bounds = new Rect3D(
                                new Point3D(
                                    ux - sizex,
                                    y,
                                    uy - uplen
                                    ),
                                new Size3D(
                                    sizex * 2,
                                    uz,
                                    2 * uplen
                                    )
                                );
                        }
                        //3d inverted
                        if (Inverted)
                        {
                            // Inverted charts swap X and Y in the bounds to match the swapped
                            // point given to SetPoint.
                            bounds = new Rect3D(bounds.Y, bounds.X, bounds.Z, bounds.SizeY, bounds.SizeX, bounds.SizeZ);
                        }


                        ctx.Bounds = bounds;

                        // template symbol
                        if (elementTemplate != null)
                        {
                            element = CreateObjectFromTemplate(
                                elementTemplate,
                                ditem.SymbolStyle,
                                ctx);

                            if (element != null)
                            {
                                ((PlotElement)element).Label = pl;
                                element.DataContext = dp;
                                // for grid line information
                                ((PlotElement)element).DataPoint = dp;
                                element.ApplyShapeStyle(ss);
                                element.Name = ditem.GetElementName(j, i);
                                // The squeeze transform narrows the template mesh by the base and
                                // top width factors from stacking. Outside stacking these are 1
                                // and SizeAtTop.
                                element.TransformMesh = new SqueezeMeshTransform(siteffect , sizeattop);
                                elements.Add(element);
                                AttachTooltip(ditem, element);
                            }
                        }
                        // default element
                        else
                        {
                            // element cube
                            var bar = new BarShape3D()
                            {
                                EdgeSmoothing = 0,
                                Style = PlotStyle.Point
                            };
                            // Without a template (tooltip only), a plain bar shape is sized from
                            // the renderer's SizeX and centred on the current point, wider for
                            // stacked charts.
                            element = new FrameworkElement3D(bar);
                            // for grid line information
                            ((PlotElement)element).DataPoint = dp;
                            element.Material = new SpecularMaterial(Brushes.Transparent, 0);
                            element.Fill = Brushes.White;
                            double chartheight = ((BaseRenderer)ctx.Renderer).SizeX;
                            var pt = ctx.Current;
                            if (IsStacked)
                                bar._sz = new Size3D(0.25 * chartheight, 0.25 * chartheight, 1.05 * chartheight);
                            else
                                bar._sz = new Size3D(0.15 * chartheight, 0.15 * chartheight, 1.05 * chartheight);
                            bar._loc = new Point3D(pt.X - 0.5 * bar._sz.X, pt.Y - 0.5 * bar._sz.Y, pt.Z - 0.5 * bar._sz.Z);
                            elements.Add(element);
                            AttachTooltip(ditem, element);
                        }
                    }

                    // Advances the index used as X when a series has no X row.
                    x++;
                }

                // connection
                if (v != null)
                {
                    // Each series gets one connection element, from its own template or the
                    // renderer's, with a context depth of 1/rows. Its DataPoint carries point
                    // index -1.
                    DataTemplate lelement = ditem.Connection as DataTemplate;
                    if (lelement == null)
                        lelement = Connection as DataTemplate;

                    // set new context
                    ctx.Bounds = new Rect3D(0, 0, 0, 0, 0, 1.0 / rows);
                    element = CreateObjectFromTemplate(
                        lelement,
                        ditem.ConnectionStyle,
                        ctx);

                    if (element != null)
                    {
                        ((PlotElement)element).DataPoint = new DataPoint(ditem, j, -1, null);
                        if (ditem.ConnectionShape == null)
                            ditem.ConnectionShape = StyleGen.GetShapeStyle(false);
                        element.ApplyShapeStyle(ditem.ConnectionShape);
                        elements.Add(element);
                    }
                }
                // shift
                if (!this.IsClustered && !this.IsStacked)
                    z++;
                // Only the plain layout moves the next series one row deeper (the z++ above); x
                // restarts at 0 for every series.
                x = 0;
            }

            return elements.ToArray();
        }
        #endregion

        #region ** internal methos and properties
        internal override AxisView AxisView
        {
            get { return AxisView.Cartseian3D; }
        }

        // arrange labels on bars
        internal override void ArrangeLabels(Matrix3D m3, Matrix m2)
        {
            // Each label's 3D anchor is projected by m3, then mapped to the canvas by m2. The
            // label is then shifted by half its desired size so it is centred on the point.
            foreach (KeyValuePair<Visual, Point3D> p in Labels)
            {
                var ele = p.Key as System.Windows.UIElement;
                if (ele != null)
                {
                    Point3D pt = m3.Transform(p.Value);
                    var pt2 = m2.Transform(new Point(pt.X, pt.Y));
                    Size size = Utils.GetDesiredSize(ele);
                    pt2 = new Point(pt2.X - size.Width * 0.5, pt2.Y - size.Height * 0.5);
                    Canvas.SetLeft(ele, pt2.X);
                    Canvas.SetTop(ele, pt2.Y);
                }
            }
        }
        #endregion
    }
}
