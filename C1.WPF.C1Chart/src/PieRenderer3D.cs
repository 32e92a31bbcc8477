/*
 * Renders each data series as a separate 3D pie and arranges the pies in a grid of unit cells
 * centred on the origin. GetAxesRect analyzes the data, picks the grid through ComputeGrid and
 * stores the row and column counts in fields. GetAxisSize and CreatePlotElements later read those
 * fields, so GetAxesRect has to run first. CreatePlotElements then walks the series and turns
 * every non-zero value into a slice whose angle is proportional to its share of the series total.
 * It builds one 3D element per slice from the Symbol template, with a PieRenderContext carrying
 * the slice geometry.
 */
namespace C1.WPF.C1Chart
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    public class PieRenderer3D : BasePieRenderer, IView3DRenderer
    {
        /// <summary>
        /// Shared template that creates a Pie3D element. It is built once in the static constructor
        /// and sealed, so every instance can use it as its default Symbol.
        /// </summary>
        static DataTemplate defaultTemplate;
        /// <summary>
        /// Slab thickness of the pies, clamped to the range 0 to 1 when elements are created;
        /// defaults to 0.5.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(PieRenderer3D), new PropertyMetadata(1d / 2));
        /// <summary>
        /// Grid layout computed by ComputeGrid. Both fields are reset to zero at the start of each
        /// GetAxesRect call.
        /// </summary>
        int rows;
        int columns;

        static PieRenderer3D()
        {
            DataTemplate t = new DataTemplate();
            t.VisualTree = new FrameworkElementFactory(typeof(Pie3D));
            t.Seal();
            defaultTemplate = t;
        }

        public PieRenderer3D()
        {
            Symbol = defaultTemplate;
        }

        public double Height
        {
            get
            {
                return (double)GetValue(HeightProperty);
            }
            set
            {
                SetValue(HeightProperty, value);
            }
        }

        /// <summary>
        /// Fixed viewport for pie charts: no planes, and a perspective camera at (0, -5, 5) with a
        /// 45 degree field of view. A new camera is created on each read.
        /// </summary>
        private class PieViewPort : IChartViewportSettings
        {
            public bool ShowPlanes
            {
                get
                {
                    return false;
                }
            }

            public Camera Camera
            {
                get
                {
                    PerspectiveCamera camera = new PerspectiveCamera();
                    camera.Position = new Point3D(0, -5, 5);
                    camera.LookDirection = new Vector3D(0, 0, 0);
                    camera.FieldOfView = 45;
                    return camera;
                }
            }
        }

        /// <summary>
        /// Chooses the column count that makes square cells as large as possible. For each
        /// candidate, the cell size is the smaller of width / cols and height / ceil(count / cols).
        /// Example: 3 pies in 300 by 200 give 66.7 for one column, 100 for two columns (two rows)
        /// and 100 for three. Ties keep the earlier count, so two columns and two rows win. Returns
        /// false, with columns = count and rows = 1, when there are no items or the size is not
        /// positive.
        /// </summary>
        bool ComputeGrid(int count, Size size)
        {
            columns = count;
            rows = 1;
            if (count < 1)
            {
                return false;
            }
            if (size.Height <= 0 || size.Width <= 0)
            {
                return false;
            }
            double best = 0;
            for (int cols = 1; cols <= count; cols++)
            {
                // Ceiling division: the number of rows needed to hold count items at cols per row.
                int rowCount = (count + (cols - 1)) / cols;
                double cell = size.Width / cols;
                double cellHeight = size.Height / rowCount;
                if (cellHeight < cell)
                {
                    cell = cellHeight;
                }
                if (cell > best)
                {
                    best = cell;
                    columns = cols;
                    rows = rowCount;
                }
            }
            return true;
        }
        Rect3D IView3DRenderer.GetAxesRect(Size sz)
        {
            Rect3D rect = default(Rect3D);


            AnalyzeData(false);

            // Cleared so that a failed grid computation leaves an empty layout rather than an
            // older one.
            rows = 0;
            columns = 0;

            // Each row of the analyzed data becomes one pie, so NRows is the pie count.
            int n = A.NRows;
            int N = A.NCols;
            // Depth runs from -0.5 to 0 whatever the data.
            rect.Z = -0.5;
            rect.SizeZ = 0.5;

            if (n > 0 && N > 0)
            {
                if (ComputeGrid(n, sz))
                {
                    // One unit per cell, centred on the origin; with 2 columns, X spans -1 to 1.
                    rect.X = -0.5 * columns;
                    rect.SizeX = columns;
                    rect.Y = -0.5 * rows;
                    rect.SizeY = rows;
                }
            }
            return rect;
        }

        /// <summary>
        /// Reports half the grid size in X and Y, using the rows and columns left by the last
        /// GetAxesRect call. Without data it returns a unit size.
        /// </summary>
        Size3D IView3DRenderer.GetAxisSize()
        {
            AnalyzeData(false);

            int n = A.NRows;
            int N = A.NCols;
            if (n > 0 && N > 0)
            {
                return new Size3D(0.5 * columns, 0.5 * rows, 0.5);
            }
            return new Size3D(1, 1, 1);
        }

        /// <summary>
        /// Loads an element from the given template, falling back to the renderer's Symbol template
        /// when the result is not a FrameworkElement3D. It then applies the style, if any, and
        /// renders the element with the context so it picks up the slice geometry. Returns null
        /// when the template is null or neither template yields a 3D element.
        /// </summary>
        FrameworkElement3D CreateElement(System.Windows.DataTemplate template, System.Windows.Style style, RenderContext context)
        {
            if (template == null)
            {
                return null;
            }
            FrameworkElement3D fe3d = template.LoadContent() as FrameworkElement3D;
            if (fe3d == null)
            {
                template = Symbol as System.Windows.DataTemplate;
                if (template != null)
                {
                    fe3d = template.LoadContent() as FrameworkElement3D;
                }
            }
            if (fe3d != null)
            {
                if (style != null)
                {
                    fe3d.Style = style;
                }
                ((IPlotElement)fe3d).Render(context);
            }
            return fe3d;
        }

        FrameworkElement3D[] IView3DRenderer.CreatePlotElements(double dz)
        {
            int i, y, x;
            int nv = A.NRows;
            int N = A.NCols;
            if (nv == 0 || N == 0)
            {
                return null;
            }
            List<FrameworkElement3D> lst = new List<FrameworkElement3D>();
            y = 0;
            x = 0;
            double ht = Height;
            double offset = Offset;

            // Height is used as a fraction of a cell, so it is kept within 0 to 1.
            if (ht < 0)
            {
                ht = 0;
            }
            else if (ht > 1)
            {
                ht = 1;
            }
            // Half of Radius makes a pie of Radius 1 exactly fill its unit cell.
            double radiusXAux = 0.5 * Radius;

            for (int sr = 0; sr < nv; sr++)
            {
                // Centre of the cell at grid position (x, y). With 2 columns, x = 0 and x = 1 give
                // X = -0.5 and 0.5.
                Point3D pt = new Point3D(x - 0.5 * columns + 0.5, y - 0.5 * rows + 0.5, dz);
                IDataSeriesInfo sri = Series[sr];
                DataSeries ds = sri as DataSeries;
                // Series total that slice angles are measured against, taken from A.Posvals and
                // A.Negvals for this series. Slices use the absolute value, so values of both
                // signs take a share.
                double sum = (A.Posvals[sr] - A.Negvals[sr]);
                double[,] vls = sri.GetValues();
                double a0 = 0;

                // When slices are exploded, the radius shrinks to leave room and each slice moves
                // out by half the offset. Example: Radius 1 and Offset 0.2 give a slice radius of
                // 0.4 and a shift of 0.1 along the slice's middle angle.
                if (offset > 0)
                {
                    radiusXAux = 0.5 * Radius * (1 - Offset);
                    offset = Offset * 0.5;
                }
                int nsts = vls != null ? vls.GetLength(1) : 0;

                for (i = 0; i < nsts; i++)
                {
                    // Only the first row of each series' values is used. NaN and zero values are
                    // skipped without advancing the start angle a0.
                    double value = vls[0, i];
                    if (!double.IsNaN(value) && value != 0)
                    {
                        // Example: with a total of 4, a value of 1 sweeps 90 degrees, starting
                        // where the previous slice ended.
                        double w = System.Math.Abs(value) / sum * 360;
                        if (w != 0)
                        {
                            Point3D rPt = pt;
                            
                            if (offset > 0)
                            {
                                double angle = MathConsts.deg2rad * (a0 + 0.5 * w);
                                rPt.X += offset * System.Math.Cos(angle);
                                rPt.Y += offset * System.Math.Sin(angle);
                            }

                            PieRenderContext rc = new PieRenderContext();
                            rc.PieInfo = new PieInfo(new Point(rPt.X, rPt.Y), radiusXAux, radiusXAux, InnerRadius, a0, w, ht);
                            FrameworkElement3D el = CreateElement(Symbol as System.Windows.DataTemplate, ds.SymbolStyle, rc);
                            if (el != null)
                            {
                                // Slice styles come from the point index, so the same index gets
                                // the same style in every pie.
                                el.ApplyShapeStyle(StyleGen.Get(i));
                                el.DataSeries = sri;
                                el.DataIndex = i;
                                DataPoint dt = ds.CreateDataPoint(sr, i);
                                ((PlotElement)el).DataPoint = dt;
                                // A label and an element name are set only when the series has a
                                // point label template; the label's DataContext is the data point.
                                if (ds.PointLabelTemplate != null)
                                {
                                    System.Windows.Media.Visual uiel = ds.PointLabelTemplate.LoadContent() as System.Windows.Media.Visual;
                                    ((FrameworkElement)uiel).DataContext = dt;
                                    ((PlotElement)el).Label = uiel;
                                    el.Name = ds.GetElementName(sr, i);
                                }
                                AttachTooltip(ds, el);
                                lst.Add(el);
                            }
                            a0 += w;
                        }
                    }
                }
                // Advances to the next grid cell, filling each row left to right before moving to
                // the next.
                ++x;
                if (x >= columns)
                {
                    x = 0;
                    ++y;
                }
            }
            return lst.ToArray();
        }
        
        internal override void AdjustAxisInternal(IAxis ax, double delta)
        {
        }

        IChartViewportSettings IView3DRenderer.GetViewportSettings()
        {
            return new PieViewPort();
        }
    }
}
