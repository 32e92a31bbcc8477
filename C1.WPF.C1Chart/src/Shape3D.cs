/*
 * Describes the 3D shapes a chart draws for its data points and builds their triangle meshes on
 * demand. A shape first receives a render context through Render. This records its location and
 * size (or, in subclasses, points or pie geometry) and may clip it against the view bounds.
 * Reading Geometry afterwards builds the mesh through the subclass's CreateMeshInfo, caches it,
 * applies Transform and converts it to a WPF geometry. The base Render marks the cache empty when
 * it completes, so the next Geometry read rebuilds it. Shapes outside the view get an empty size
 * and return early.
 */
namespace C1.WPF.C1Chart
{
    using System;
    using System.Windows;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Selects how Shape3D.Render places a shape. Point centres a cube of fixed size on the current
    /// point; Bar keeps the bounds from the context and clips them to the view.
    /// </summary>
    public enum PlotStyle
    {
        Point,
        Bar,
    }

    public abstract class Shape3D : DependencyObject, IGeometry3D, ISupportRender
    {
        /// <summary>
        /// Cached mesh, built lazily by the MeshInfo property and marked empty at the end of the
        /// base Render.
        /// </summary>
        MeshInfo meshInfo = default(MeshInfo);
        /// <summary>
        /// Location and size of the shape's box; the subclasses' mesh builders read them directly.
        /// An empty size means the shape is not shown.
        /// </summary>
        protected internal Point3D _loc = default(Point3D);
        protected internal Size3D _sz = default(Size3D);
        /// <summary>
        /// Applied to the mesh in Geometry; set to a 90 degree rotation for inverted bars.
        /// </summary>
        Matrix3D transform = Matrix3D.Identity;
        PlotStyle style = PlotStyle.Bar;

        /// <summary>
        /// Builds the mesh only when the cache is empty and the shape has a size, so Render must
        /// run before the first read.
        /// </summary>
        MeshInfo MeshInfo
        {
            get
            {
                if (meshInfo.IsEmpty && !_sz.IsEmpty)
                {
                    meshInfo = CreateMeshInfo();
                }
                return meshInfo;
            }
        }

        /// <summary>
        /// Explicit interface entry point that forwards to the overridable Render.
        /// </summary>
        void ISupportRender.a(RenderContext rc)
        {
            Render(rc);
        }

        /// <summary>
        /// Returns null when there is no mesh.
        /// </summary>
        public Geometry3D Geometry
        {
            get
            {
                MeshInfo msh = MeshInfo;
                if (!msh.IsEmpty)
                {
                    if (!Transform.IsIdentity)
                    {
                        msh.Transform(Transform);
                    }
                    return msh.ToGeometry();
                }
                return null;
            }
        }

        internal virtual MeshInfo CreateMeshInfo()
        {
            return meshInfo;
        }

        internal Matrix3D Transform
        {
            get
            {
                return transform;
            }
            set
            {
                transform = value;
            }
        }

        public virtual PlotStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }

        /// <summary>
        /// Takes the shape's box from rc.Bounds, then adjusts it according to Style. The early
        /// returns set an empty size and leave the cache as it is.
        /// </summary>
        protected virtual void Render(RenderContext rc)
        {
            _loc = rc.Bounds.Location;
            _sz = rc.Bounds.Size;
            Renderer3D rd = rc.Renderer as Renderer3D;
            Point3D ctr = Center;

            switch (Style)
            {
                case PlotStyle.Point:
                    // A point shape is dropped when its centre lies outside the view.
                    Rect3D viewBounds = rc.ViewBounds;
                    if (!viewBounds.Contains(ctr))
                    {
                        _sz = Size3D.Empty;
                        return;
                    }
                    Point3D cr = rc.Current;
                    // The cube's side is the renderer's SizeX; with SizeX 0.2, the cube spans 0.1
                    // on either side of rc.Current.
                    double sz = ((BaseRenderer)rc.Renderer).SizeX;
                    double hlf = 0.5 * sz;
                    _loc = new Point3D(cr.X - hlf, cr.Y - hlf, cr.Z - hlf);
                    _sz = new Size3D(sz, sz, sz);
                    break;
                case PlotStyle.Bar:
                    Rect3D r = rc.ViewBounds;
                    Point3D loc = r.Location;
                    r = rc.ViewBounds;
                    Size3D sc = r.Size;
                    // The centre's value coordinate (Y, or X when inverted) is moved to the middle
                    // of the view whenever the bar overlaps the view's span on that axis. The
                    // containment test then rejects only bars that lie outside the view on the
                    // other axes.
                    if (rd != null)
                    {
                        if (rd.Inverted)
                        {
                            if (_loc.X + _sz.X >= loc.X && _loc.X < loc.X + sc.X)
                            {
                                ctr.X = loc.X + 0.5 * sc.X;
                            }
                        }
                        else if (_loc.Y + _sz.Y >= loc.Y && _loc.Y < loc.Y + sc.Y)
                        {
                            ctr.Y = loc.Y + 0.5 * sc.Y;
                        }
                        if (!rc.ViewBounds.Contains(ctr))
                        {
                            _sz = Size3D.Empty;
                            return;
                        }
                    }
                    if (rd != null)
                    {
                        // Clips the bar's extent on the value axis to the view's span. Example:
                        // with view Y from 0 to 10, a bar from -2 with size 5 becomes a bar from 0
                        // with size 3. A bar from 8 with size 5 keeps its start and gets size 2. A
                        // bar starting beyond the far edge is dropped.
                        double clipStart = loc.Y, clipSize = sc.Y;
                        if (rd.Inverted)
                        {
                            clipStart = loc.X;
                            clipSize = sc.X;
                            if (_loc.X < clipStart)
                            {
                                _sz.X -= clipStart - _loc.X;
                                _loc.X = clipStart;
                            }
                            else if (_loc.X > clipStart + clipSize)
                            {
                                _sz = Size3D.Empty;
                                return;
                            }
                            if (_loc.X + _sz.X > clipStart + clipSize)
                            {
                                _sz.X = clipStart + clipSize - _loc.X;
                            }
                        }
                        else
                        {

                            if (_loc.Y < clipStart)
                            {
                                _sz.Y -= clipStart - _loc.Y;
                                _loc.Y = clipStart;
                            }
                            else if (_loc.Y > clipStart + clipSize)
                            {
                                _sz = Size3D.Empty;
                                return;
                            }
                            if (_loc.Y + _sz.Y > clipStart + clipSize)
                            {
                                _sz.Y = clipStart + clipSize - _loc.Y;
                            }
                        }
                        // Inverted bars are built upright, with X and Y sizes swapped around the
                        // clipped centre. Transform then turns them 90 degrees about the Z axis
                        // through that centre, so a bar 4 long in X is meshed 4 tall in Y and
                        // rotated back.
                        if (rd.Inverted)
                        {
                            ctr = Center;
                            _loc = new Point3D(ctr.X - 0.5 * _sz.Y, ctr.Y - 0.5 * _sz.X, ctr.Z - 0.5 * _sz.Z);
                            _sz = new Size3D(_sz.Y, _sz.X, _sz.Z);
                            RotateTransform3D trans = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), 90), ctr);
                            Transform = trans.Value;
                        }
                    }
                    break;
            }
            // Forces the next Geometry read to rebuild the mesh from the new box.
            meshInfo.IsEmpty = true;
        }

        public virtual Point3D Center
        {
            get
            {
                return Utils3D.GetCenterPoint(_loc, _sz);
            }
        }
    }

    /// <summary>
    /// Box-shaped bar, with rounded edges when EdgeSmoothing is positive (default 0.2).
    /// </summary>
    public class BarShape3D : Shape3D
    {
        public static readonly DependencyProperty EdgeSmoothingProperty = DependencyProperty.Register("EdgeSmoothing", typeof(double), typeof(BarShape3D), new PropertyMetadata(0.2));

        internal override MeshInfo CreateMeshInfo()
        {
            if (_sz.IsEmpty)
            {
                return MeshInfo.Empty;
            }
            // A zero-height bar gets a height of 0.001 so its mesh is not flat, and its start
            // moves up by half of that, 0.0005.
            if (_sz.Y == 0)
            {
                _sz.Y = 0.001;
                _loc.Y += 0.5 * _sz.Y;
            }
            if (EdgeSmoothing > 0)
            {
                return SmoothedBarMesh.Create(_loc, _sz, EdgeSmoothing);
            }
            return BarMesh.Create(_loc, _sz);
        }

        public double EdgeSmoothing
        {
            get
            {
                return (double)GetValue(EdgeSmoothingProperty);
            }
            set
            {
                SetValue(EdgeSmoothingProperty, value);
            }
        }
    }

    public class CylindricShape3D : Shape3D
    {
        public static readonly DependencyProperty NPlanesProperty = DependencyProperty.Register("NPlanes", typeof(int?), typeof(CylindricShape3D), new PropertyMetadata(null));

        /// <summary>
        /// Without NPlanes, the cylinder comes from CylMesh.CreateEx. With it, CylMesh.Create gets
        /// NPlanes + 1 over the full 0 to 360 degree range, so NPlanes 6 passes 7.
        /// </summary>
        internal override MeshInfo CreateMeshInfo()
        {
            if (NPlanes == null)
            {
                return CylMesh.CreateEx(_loc, _sz);
            }
            return CylMesh.Create(_loc, _sz, NPlanes.Value + 1, 0, 360, true);
        }

        public int? NPlanes
        {
            get
            {
                return (int?)GetValue(NPlanesProperty);
            }
            set
            {
                SetValue(NPlanesProperty, value);
            }
        }
    }

    public class SphericalShape3D : Shape3D
    {
        internal override MeshInfo CreateMeshInfo()
        {
            return SphereMesh.GetMeshInfo(_loc, _sz);
        }
    }

    /// <summary>
    /// Shape drawn along a polyline of 3D points rather than inside a box.
    /// </summary>
    public class TubesShape3D : Shape3D
    {
        bool smoothed = false;
        protected Point3D[] _pts = null;
        protected double _rad = 0.3;

        public bool Smoothed
        {
            get
            {
                return smoothed;
            }
            set
            {
                smoothed = value;
            }
        }

        /// <summary>
        /// Replaces the base Render entirely. Only the points, and a radius of 0.7 times the
        /// bounds' Z size, are taken; the box, the clipping and Transform are not touched.
        /// </summary>
        protected override void Render(RenderContext rc)
        {
            _pts = rc.Points3D;
            _rad = 0.70 * rc.Bounds.SizeZ;
        }

        internal override MeshInfo CreateMeshInfo()
        {
            // When Smoothed is set and there are at least two points, the points are replaced by
            // spline samples before the mesh is built.
            if (Smoothed && _pts != null && _pts.Length > 1)
            {
                Spline3D spl = new Spline3D(_pts);
                _pts = spl.GetValueArray();
            }
            return TubesMesh.GetMeshInfo(_pts, _rad);
        }

        /// <summary>
        /// Keeps the box centre in X and Y but takes Z from the first point when there are points.
        /// </summary>
        public override Point3D Center
        {
            get
            {
                Point3D c = base.Center;
                if (_pts != null && _pts.Length > 0)
                {
                    return new Point3D(c.X, c.Y, _pts[0].Z);
                }
                return c;
            }
        }
    }

    /// <summary>
    /// Area shape that reuses the tube shape's captured points and radius and adds a baseline for
    /// each point.
    /// </summary>
    public class AreaShape3D : TubesShape3D
    {
        AreaInfo areaInfo = default(AreaInfo);
        double[] baseValues = null;
        bool inverted = false;

        protected override void Render(RenderContext rc)
        {
            base.Render(rc);
            BaseRenderer rd = rc.Renderer as BaseRenderer;
            double leftClip = rc.ViewBounds.X;
            double rightClip = rc.ViewBounds.X + rc.ViewBounds.SizeX;
            double topClip = rc.ViewBounds.Y;
            double bottomClip = rc.ViewBounds.Y + rc.ViewBounds.SizeY;
            // Without a BaseRenderer or points, nothing happens beyond the base capture, and
            // areaInfo keeps its previous value.
            if (rd != null && _pts != null)
            {
                inverted = rd.Inverted;
                // When present, each point's baseline comes from these values converted to plot
                // coordinates; otherwise every point uses the same baseline r.
                double[] pvs = rc.PreviousValues;
                Point[] pvPoints = null;
                // With smoothing, the baseline points are splined too, so they follow the smoothed
                // line. They are converted before _pts is splined, so pvs must not be longer than
                // the unsmoothed points.
                if (Smoothed && _pts.Length > 1)
                {
                    if (pvs != null)
                    {
                        int n = pvs.Length;
                        pvPoints = new Point[n];
                        for (int i = 0; i < n; ++i)
                        {
                            if (inverted)
                            {
                                pvPoints[i] = new Point(rc.ConvertX(pvs[i]), _pts[i].Y);
                            }
                            else
                            {
                                pvPoints[i] = new Point(_pts[i].X, rc.ConvertY(pvs[i]));
                            }
                        }
                        SplineNew spnew = new SplineNew(pvPoints);
                        pvPoints = spnew.GetPs();
                    }
                    Spline3D spl = new Spline3D(_pts);
                    _pts = spl.GetValueArray();
                }
                double r = 0;
                // Fixed baseline at one edge of the view, chosen by rc.t for inverted charts and
                // by rc.u otherwise.
                if (inverted)
                {
                    r = rc.t ? rc.ViewBounds.X + rc.ViewBounds.SizeX : rc.ViewBounds.X;
                }
                else
                {
                    r = rc.u ? rc.ViewBounds.Y + rc.ViewBounds.SizeY : rc.ViewBounds.Y;
                }
                // Stacked charts use the converted value 0 as the baseline instead.
                if (rd.IsStacked || rd.IsStacked100)
                {
                    r = inverted ? rc.ConvertX(0) : rc.ConvertY(0);
                }
                int n1 = _pts.Length;
                baseValues = new double[n1];
                // Indexing pvPoints by i over the smoothed point count assumes SplineNew returns
                // at least as many points as Spline3D.
                for (int i = 0; i < n1; i++)
                {
                    if (pvs != null)
                    {
                        if (pvPoints != null)
                        {
                            if (inverted)
                            {
                                baseValues[i] = pvPoints[i].X;
                            }
                            else
                            {
                                baseValues[i] = pvPoints[i].Y;
                            }
                        }
                        else
                        {
                            if (inverted)
                            {
                                baseValues[i] = rc.ConvertX(pvs[i]);
                            }
                            else
                            {
                                baseValues[i] = rc.ConvertY(pvs[i]);
                            }
                        }
                    }
                    else
                    {
                        baseValues[i] = r;
                    }
                }
                // The points, baselines, view rectangle and orientation go to ClippingUtils.a, and
                // its result is what CreateMeshInfo meshes.
                areaInfo = ClippingUtils.a(new AreaInfo(_pts, baseValues), new Rect(leftClip, topClip, rightClip - leftClip, bottomClip - topClip), inverted);
            }
        }

        internal override MeshInfo CreateMeshInfo()
        {
            return AreasMesh.GetMesh(areaInfo, _rad, inverted);
        }

    }

    /// <summary>
    /// Flat ribbon along the points, Thickness times the tube radius thick. Example: Thickness 0.1
    /// with a bounds Z size of 1 gives a radius of 0.7 and a ribbon 0.07 thick.
    /// </summary>
    public class RibbonShape3D : TubesShape3D
    {
        double thickness = 0.1;

        public double Thickness
        {
            get
            {
                return thickness;
            }
            set
            {
                thickness = value;
            }
        }

        protected override void Render(RenderContext rc)
        {
            // Points are smoothed here, before being passed with the view rectangle to
            // ClippingUtils.a, and the result replaces them. CreateMeshInfo therefore does not
            // spline again.
            base.Render(rc);
            if (Smoothed && _pts != null && _pts.Length > 1)
            {
                Spline3D spl = new Spline3D(_pts);
                _pts = spl.GetValueArray();
            }
            double leftClip = rc.ViewBounds.X;
            double rightClip = rc.ViewBounds.X + rc.ViewBounds.SizeX;
            double topClip = rc.ViewBounds.Y;
            double bottomClip = rc.ViewBounds.Y + rc.ViewBounds.SizeY;
            _pts = ClippingUtils.a(_pts, new Rect(leftClip, topClip, rightClip - leftClip, bottomClip - topClip));
        }

        internal override MeshInfo CreateMeshInfo()
        {
            return RibbonsMesh.GetMesh(_pts, this.thickness * _rad, _rad);
        }
    }

    /// <summary>
    /// Pie slice shape whose geometry comes entirely from the PieInfo supplied by a
    /// PieRenderContext.
    /// </summary>
    public class Pie3DShape : Shape3D
    {
        public static readonly DependencyProperty EdgeSmoothingProperty = DependencyProperty.Register("EdgeSmoothing", typeof(double), typeof(Pie3DShape), new PropertyMetadata((double)0));
        private PieInfo pieInfo = default(PieInfo);
        public PieInfo PieInfo
        {
            get
            {
                return pieInfo;
            }
            set
            {
                pieInfo = value;
            }
        }

        /// <summary>
        /// A ring slice (InnerRadius above 0) uses PieMesh2 and ignores EdgeSmoothing. Solid slices
        /// use the smoothed mesh when EdgeSmoothing is positive (default 0) and the plain one
        /// otherwise.
        /// </summary>
        internal override MeshInfo CreateMeshInfo()
        {
            if (this.PieInfo.InnerRadius > 0)
            {
                return PieMesh2.CreateMeshInfo(this.PieInfo);
            }
            else if (EdgeSmoothing > 0)
            {
                return PieMesh.GetMesh(this.PieInfo, EdgeSmoothing);
            }
            else
            {
                return PieMesh.MeshOld(this.PieInfo);
            }
        }

        /// <summary>
        /// Only a PieRenderContext changes the slice; other contexts are ignored, and the base box
        /// and clipping are not used.
        /// </summary>
        protected override void Render(RenderContext rc)
        {
            PieRenderContext prc = rc as PieRenderContext;
            if (prc != null)
            {
                this.PieInfo = prc.PieInfo;
            }
        }

        /// <summary>
        /// Point on the rim at the slice's middle angle, at Z = 0. Example: centre (0, 0), radius
        /// 0.5, angle 0 and sweep 90 give 45 degrees and (0.354, 0.354, 0).
        /// </summary>
        public override Point3D Center
        {
            get
            {
                double an = MathConsts.deg2rad * (this.PieInfo.Angle + 0.5 * this.PieInfo.Sweep);
                return new Point3D(this.PieInfo.Center.X + this.PieInfo.RadiusX * System.Math.Cos(an), this.PieInfo.Center.Y + this.PieInfo.RadiusY * System.Math.Sin(an), 0);
            }
        }

        public double EdgeSmoothing
        {
            get
            {
                return (double)GetValue(EdgeSmoothingProperty);
            }
            set
            {
                SetValue(EdgeSmoothingProperty, value);
            }
        }
    }
}
