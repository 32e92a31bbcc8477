/*
 * Hosts a chart's 3D scene in a WPF Viewport3D and keeps a 2D overlay canvas in step with it. The
 * overlay holds labels and a hover selector. InvalidateGeometry only sets a flag. DrawGeometry
 * then rebuilds the scene through CreateSceneGraph, SetRenderer and CreateVisual3D, and calls
 * Render. Render sizes the camera distance, builds the view matrices and fits the projected scene
 * into the render size with a 2D RenderTransform that label placement reuses. The shared transform
 * group _tg holds the model's scale, rotation, translation and an optional extra transform. Mouse
 * moves on the overlay hit-test the scene and move a small selector element onto the data point
 * under the pointer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Windows.Input;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// The viewport lives inside its own MyCanvas as child 0, and SetRenderer relies on that index
    /// when it clears the overlay. The trackball is attached to the visual parent with the chart's
    /// camera action, and this viewport is one of its slaves.
    /// </summary>
    internal class ChartViewport : Viewport3D
    {
        /// <summary>
        /// Created on first access and used as the Content of _rootVisual. It holds the Lights
        /// group plus one GeometryModel3D per plot element, and each rebuild clears and refills it.
        /// </summary>
        private Model3DGroup _model;
        /// <summary>
        /// Render, Perspective and Transform find children by position: index 0 is the zoom scale,
        /// 1 the rotation, 2 the translation, and index 3, when present, is _transform. Keep that
        /// order when adding children. Null means CreateSceneGraph builds a fresh group, which
        /// ResetCamera uses to drop the current rotation.
        /// </summary>
        private Transform3DGroup _tg;
        private View _view;
        private ModelVisual3D _mv;
        /// <summary>
        /// Created once and reused across rebuilds; each rebuild adds it back to Children after
        /// they are cleared.
        /// </summary>
        internal ModelVisual3D _rootVisual;
        private Trackball _tb;
        /// <summary>
        /// Axis-aligned 2D bounds of the projected scene, before the fitting RenderTransform, as
        /// computed by the last Render.
        /// </summary>
        internal Rect _rect = new Rect();
        private Transform3D _transform;

        internal Model3DGroup Model
        {
            get
            {
                if (_model == null)
                {
                    _model = new Model3DGroup();
                }
                return _model;
            }
        }
        
        private MyCanvas _canvas;
        /// <summary>
        /// On first access this creates the overlay, puts the viewport at (0,0) as its first child
        /// and sizes the viewport from the canvas on every SizeChanged. The Transparent background
        /// keeps the whole canvas hit-testable, so PreviewMouseMove fires even over empty areas.
        /// </summary>
        internal MyCanvas Canvas
        {
            get
            {
                if (_canvas == null)
                    {
                    _canvas = new MyCanvas();
                    _canvas._viewport = this;
                    _canvas.SizeChanged += new SizeChangedEventHandler(_canvas_SizeChanged);
                    System.Windows.Controls.Canvas.SetLeft(this, 0);
                    System.Windows.Controls.Canvas.SetTop(this, 0);
                    _canvas.Children.Add(this);
                    _canvas.Background = new SolidColorBrush(Colors.Transparent);
                    _canvas.PreviewMouseMove += new MouseEventHandler(OnPreviewMouseMove);
                }
                return _canvas;
            }
        }

        private bool _designMode = false;
        /// <summary>
        /// Set by InvalidateGeometry and cleared by DrawGeometry once the scene has been rebuilt.
        /// </summary>
        private bool _changedTransform = false;
        /// <summary>
        /// Set when the viewport gets a parent before the chart is reachable; OnRender then
        /// attaches the trackball once and clears the flag.
        /// </summary>
        private bool _loadTransform = false;
        /// <summary>
        /// Kept between 5 and 80 by the Perspective setter. Divided by the camera's field of view,
        /// it gives the zoom scale in _tg.
        /// </summary>
        private double _perspective = 45;
        private AxisView _axisView;
        private BaseRenderer3D _baseRenderer;

        /// <summary>
        /// The viewport always matches the overlay's actual size, so 3D content and overlay labels
        /// share one coordinate space.
        /// </summary>
        void _canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Width = _canvas.ActualWidth;
            this.Height = _canvas.ActualHeight;
        }
        internal View View
        {
            get
            {
                return _view;
            }
        }

        private Size _lastSize = Size.Empty;
        /// <summary>
        /// Maps each geometry placed in Model to its plot element. Hit testing, label placement and
        /// FindElement use it, and SetRenderer clears it before every rebuild.
        /// </summary>
        private Dictionary<GeometryModel3D, FrameworkElement3D> _dict = new Dictionary<GeometryModel3D, FrameworkElement3D>();
        /// <summary>
        /// Per data series, maps data index to plot element so GetElementDataSeriesInfo can look up
        /// a point directly.
        /// </summary>
        private Dictionary<IDataSeriesInfo, SeriesCache> _dictDataInfo = new Dictionary<IDataSeriesInfo, SeriesCache>();
        /// <summary>
        /// View matrix with the scale, rotation and translation of _tg prepended, but not the
        /// optional fourth transform. Used for the cube check, axis ticks and the scene bounds.
        /// </summary>
        internal Matrix3D _vpMatrix = Matrix3D.Identity;
        /// <summary>
        /// View matrix with the full root transform prepended, including any fourth transform.
        /// Label placement uses it.
        /// </summary>
        internal Matrix3D _origVpMatrix = Matrix3D.Identity;
        /// <summary>
        /// Uniform 2D scale that Render chooses to fit the scene into the render size.
        /// </summary>
        private double _ratioX = 2;
        /// <summary>
        /// Only set by its initializer here. Render divides the axis Koef by it.
        /// </summary>
        private double _ratioY = 2;
        /// <summary>
        /// An all-nonzero value replaces the renderer's axis size in SetRenderer; any zero
        /// component means the renderer's size is used.
        /// </summary>
        private Size3D _ratio = new Size3D(0, 0, 0);
        /// <summary>
        /// Starts as NaN so the first mouse move always compares as different and triggers a hit
        /// test.
        /// </summary>
        private Point _pointLast = new Point(double.NaN, double.NaN);
        private Size3D _axisSize = new Size3D(0.2, 0.2, 0.2);
        /// <summary>
        /// Builds the View, camera and default lights. The trackball is created either way but
        /// enabled and linked to this viewport only outside the designer.
        /// </summary>
        public ChartViewport(ChartView chartView)
        {
            _view = new View(chartView);
            ClipToBounds = false;
            FlowDirection = FlowDirection.LeftToRight;
            InitializeCamera();
            InitializeGeometry();
            if (chartView != null)
            {
                _designMode = DesignerProperties.GetIsInDesignMode(chartView);
            }
            _tb = new Trackball();
            if (!_designMode)
            {
                _tb.Slaves.Add(this);
                _tb.Enabled = true;
            }
        }

        /// <summary>
        /// Replaces the trackball, puts the camera back at its start position and clears the scene.
        /// _tg is set to null so the next CreateSceneGraph builds a transform group without the
        /// accumulated rotation. The enclosing chart is then flagged and invalidated so it redraws.
        /// </summary>
        public void ResetCamera()
        {
            _tb.Detach(this.VisualParent as FrameworkElement);
            _tb = new Trackball();
            if (View != null && View.ChartView != null && View.ChartView.Chart != null)
            {
                _tb.Attach(this.VisualParent as FrameworkElement, View.ChartView.Chart.Actions.Camera);
            }
            if (!_designMode)
            {
                _tb.Slaves.Add(this);
                _tb.Enabled = true;
            }
            _tg = null;
            InitializeCamera();
            Children.Clear();
            Model.Children.Clear();
            C1Chart chart = null;
            // Walks the logical Parent chain upward and stops at the first C1Chart; chart stays
            // null if none is found.
            for (FrameworkElement fe = this.Parent as FrameworkElement; fe != null && chart == null; fe = fe.Parent as FrameworkElement)
                chart = fe as C1Chart;
            if (chart != null)
            {
                chart._resetCameraTransform = true;
                chart.InvalidateVisual();
            }
        }

        
        /// <summary>
        /// The trackball follows the visual parent. It is detached from the old parent and attached
        /// to the new one when the chart is reachable. Otherwise attachment waits for the next
        /// OnRender via _loadTransform.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            if (oldParent != null && oldParent is FrameworkElement)
            {
                _tb.Detach((FrameworkElement)oldParent);
            }
            if (this.Parent != null && this.Parent is FrameworkElement)
            {
                if (View != null && View.ChartView != null && View.ChartView.Chart != null)
                {
                    _tb.Attach(this.VisualParent as FrameworkElement, View.ChartView.Chart.Actions.Camera);
                }
                else
                {
                    _loadTransform = true;
                }
            }
        }

        /// <summary>
        /// Detaches before attaching so that calling this again never leaves the trackball attached
        /// twice to the same parent.
        /// </summary>
        internal void ShowTrackBall()
        {
            var fe = this.VisualParent as FrameworkElement;
            if (fe != null)
            {
                _tb.Detach(fe);
                if (View != null && View.ChartView != null && View.ChartView.Chart != null)
                {
                    _tb.Attach(this.VisualParent as FrameworkElement, View.ChartView.Chart.Actions.Camera);
                }
            }
        }
        /// <summary>
        /// The look direction (5,-5,-5) points exactly back toward the origin from the position
        /// (-10,10,10). Render later rescales the position along this line but keeps the direction.
        /// </summary>
        private void InitializeCamera()
        {
            PerspectiveCamera pc = new PerspectiveCamera();
            pc.Position = new System.Windows.Media.Media3D.Point3D(-10, 10, 10);
            pc.LookDirection = new System.Windows.Media.Media3D.Vector3D(5, -5, -5);
            pc.FieldOfView = 45;
            Camera = pc;
        }
        /// <summary>
        /// The setter compares the unclamped value first, then clamps into 5..80. For example,
        /// setting 100 stores 80, and with the 45 degree field of view the scale at _tg[0] becomes
        /// 80/45, about 1.78. Setting 3 stores 5.
        /// </summary>
        internal double Perspective
        {
            get
            {
                return _perspective;
            }
            set
            {
                if (_perspective != value)
                {
                    _perspective = value;
                    if (_perspective < 5) _perspective = 5;
                    if (_perspective > 80) _perspective = 80;
                    double zoomratio = GetZoomRatio();
                    // apply scaling to transform group
                    ProjectionCamera pc = this.Camera as ProjectionCamera;
                    // Before the first CreateSceneGraph there is no group yet. In that case only
                    // the field changes, and the new group picks up the ratio when it is built.
                    if (_tg != null)
                    {
                        ScaleTransform3D scale = (ScaleTransform3D)_tg.Children[0];
                        scale.ScaleX = scale.ScaleY = scale.ScaleZ = zoomratio;
                    }
                }
            }
        }

        /// <summary>
        /// Perspective divided by the camera's field of view. The defaults give 45/45 = 1. Without
        /// a perspective camera the ratio stays 1.
        /// </summary>
        private double GetZoomRatio()
        {
            double zoomratio = 1;
            PerspectiveCamera pc = this.Camera as PerspectiveCamera;
            if (pc != null)
            {
                zoomratio = (double)Perspective / pc.FieldOfView;
            }
            return zoomratio;
        }

        /// <summary>
        /// Transforms all eight corners of the box and returns the smallest 2D rectangle that holds
        /// their X and Y. The else-if is enough because min and max both start at corner 0, so one
        /// coordinate cannot be above max and below min at once.
        /// </summary>
        private Rect GetViewportBounds(Rect3D rect3d, Matrix3D modelMatrix)
        {

            Point3D[] points = new Point3D[] { 
                rect3d.Location,
                rect3d.Location, 
                rect3d.Location, 
                rect3d.Location, 
                rect3d.Location, 
                rect3d.Location, 
                rect3d.Location, 
                rect3d.Location };
            points[1].Offset(rect3d.SizeX, 0, 0);
            points[2].Offset(0, rect3d.SizeY, 0);
            points[3].Offset(rect3d.SizeX, rect3d.SizeY, 0);
            points[4].Offset(0, 0, rect3d.SizeZ);
            points[5].Offset(rect3d.SizeX, 0, rect3d.SizeZ);
            points[6].Offset(0, rect3d.SizeY, rect3d.SizeZ);
            points[7].Offset(rect3d.SizeX, rect3d.SizeY, rect3d.SizeZ);

            modelMatrix.Transform(points);
            double minx = points[0].X;
            double maxx = points[0].X;
            double miny = points[0].Y;
            double maxy = points[0].Y;
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].X > maxx)
                    maxx = points[i].X;
                else if (points[i].X < minx)
                    minx = points[i].X;

                if (points[i].Y > maxy)
                    maxy = points[i].Y;
                else if (points[i].Y < miny)
                    miny = points[i].Y;
            }
            return  new Rect(minx, miny, maxx-minx, maxy-miny);
        }
        
        /// <summary>
        /// The default ambient gray and white directional lights are added only when the Lights
        /// group is empty, so lights supplied through the property are kept. The group is re-added
        /// to Model each time because rebuilds clear Model first.
        /// </summary>
        private void InitializeGeometry()
        {
            if(Lights == null)
            {
                Lights = new Model3DGroup();
            }
            if (Lights.Children.Count == 0)
            {
                Lights.Children.Add(new AmbientLight(Color.FromArgb((byte)255, (byte)128, (byte)128, (byte)128)));
                Lights.Children.Add(new DirectionalLight(Colors.White, new Vector3D(0, -1, -2)));
            }
            Model.Children.Add(Lights);
        }
        /// <summary>
        /// The scene is rebuilt only when InvalidateGeometry has flagged it or the render size has
        /// changed since the last rebuild.
        /// </summary>
        internal void DrawGeometry()
        {
            if (_changedTransform || _lastSize != this.RenderSize)
            {
                _lastSize = this.RenderSize;
                CreateSceneGraph();
                Render(this.RenderSize);
                _changedTransform = false;
            }
        }

        /// <summary>
        /// Only flags the scene; the actual rebuild happens later, when DrawGeometry runs.
        /// </summary>
        internal void InvalidateGeometry()
        {
            _changedTransform = true;
            Canvas.InvalidateVisual();
        }
        /// <summary>
        /// Finds the chart as the overlay's parent, or through a DockPanel one or two levels up.
        /// Without a chart it returns before touching the scene. The chart's
        /// _enableOfflineRendering flag stays set for the whole rebuild.
        /// </summary>
        private void CreateSceneGraph()
        {
            C1Chart chart = null;
            if (Canvas.Parent is C1Chart)
            {
                chart = (C1Chart)Canvas.Parent;
            }
            else if (Canvas.Parent is DockPanel)
            {
                System.Windows.Controls.DockPanel dp = (System.Windows.Controls.DockPanel)Canvas.Parent;
                 chart = dp.Parent as C1Chart;
            }
            else
            {
                FrameworkElement fe = Canvas.Parent as FrameworkElement;
                if (fe != null)
                {
                    // This branch casts the grandparent directly to DockPanel, so that is the only
                    // layout this path accepts.
                    System.Windows.Controls.DockPanel chartPan = (System.Windows.Controls.DockPanel)fe.Parent;
                    chart = chartPan.Parent as C1Chart;
                }
            }
            if (chart == null)
                return;
            chart._enableOfflineRendering = true;
            Children.Clear();
            Model.Children.Clear();
            InitializeGeometry();
            if (_rootVisual == null)
            {
                _rootVisual = new ModelVisual3D();
                _rootVisual.Content = Model;
            }
            Children.Add(_rootVisual);
            if (_tg == null)
            {
                _tg = new Transform3DGroup();

                double zoomratio = GetZoomRatio();

                // Scale must stay the first child because Perspective and Render read
                // _tg.Children[0].
                _tg.Children.Add(new ScaleTransform3D(zoomratio, zoomratio, zoomratio)); // Field of view
                _tg.Children.Add(new RotateTransform3D());
                _tg.Children.Add(new TranslateTransform3D());
                if (_transform != null)
                {
                    _tg.Children.Add(_transform);
                }
            }
            else
            {
                // Rebuilding keeps the current rotation and translation values but uses a new
                // group instance. CreateVisual3D subscribes its Changed event.
                _tg = _tg.Clone();
                                
            }
            _rootVisual.Transform = _tg;

            if (chart.View != null)
                SetRenderer(chart.View.Renderer);
            CreateVisual3D();
            chart._enableOfflineRendering = false;
        }
      
        /// <summary>
        /// Clears the overlay and both caches, then asks the renderer for the axes rect and plot
        /// elements. Axis ranges are set before the elements are created because the View is passed
        /// in as the renderer's coordinate converter. Each element's geometry and labels are then
        /// registered, and the axes are initialized last.
        /// </summary>
        private void SetRenderer(IRenderer renderer)
        {
            // Keeps index 0, which is the viewport itself, and removes every label, line and
            // selector after it. When only the viewport is present the count is 0 and nothing is
            // removed.
            Canvas.Children.RemoveRange(1, Canvas.Children.Count - 1);
            _dict.Clear();
            _dictDataInfo.Clear();
            Rect3D rect;
            rect = new Rect3D();
            double offset = 0;
            
            _baseRenderer = renderer as BaseRenderer3D;

            IView3DRenderer rend3d = renderer as IView3DRenderer;
            // A renderer without 3D support leaves the viewport with only the lights, since the
            // caches and overlay are already cleared.
            if (rend3d == null)
                return;
            IChartViewportSettings vps = rend3d.GetViewportSettings();
            _axisView = ((BaseRenderer)rend3d).AxisView;
            Rect3D temprect = rend3d.GetAxesRect(new Size(ActualWidth, ActualHeight));
            rect = temprect;
            AxisPlane axisX = _view.AxisX;
            AxisPlane axisY = _view.AxisY;
            AxisPlane axisZ = _view.AxisZ;
            axisZ.Chart = axisY.Chart = axisX.Chart = _view.ChartView.Chart;
            Size3D axisSize = rend3d.GetAxisSize();
            // The Ratio property replaces the renderer's axis size only when all three components
            // are nonzero.
            if (this._ratio.X != 0 && this._ratio.Y != 0 && this._ratio.Z != 0)
                axisSize = this._ratio;
            axisX.Extension = axisSize.X;
            axisY.Extension = axisSize.Y;
            axisZ.Extension = axisSize.Z;
            axisX.InitValueRange();
            axisX.ApplyValueRange();
            axisY.InitValueRange();
            axisY.ApplyValueRange();
            // X and Y limits that are still NaN after the value range is applied are filled from
            // the axes rect, and only when that side has positive size. Z limits are always taken
            // from the rect.
            if (rect.SizeX > 0)
            {
                if (double.IsNaN(axisX.Min))
                    axisX.Min = rect.X;
                if (double.IsNaN(axisX.Max))
                    axisX.Max = rect.X + rect.SizeX;
            }
            if (rect.SizeY > 0)
            {
                if (double.IsNaN(axisY.Min))
                    axisY.Min = rect.Y;
                if (double.IsNaN(axisY.Max))
                    axisY.Max = rect.Y + rect.SizeY;
            }

            _view.AxisZ.Min = rect.Z;
            _view.AxisZ.Max = rect.Z + rect.SizeZ;
            
            offset = 0;
            rend3d.CoordConverter = _view;
            var plotelements = rend3d.CreatePlotElements(offset);
            if (plotelements != null)
            {
                var cnt = plotelements.Length;
                for (var i = 0; i < cnt; i++)
                {
                    var pe = plotelements[i];
                    if (pe != null)
                    {

                        GeometryModel3D gm3d = pe.Model;

                        IDataSeriesInfo ds = pe.DataSeries;
                        SeriesCache sc = null;
                        // Each series gets one SeriesCache, created the first time one of its
                        // elements appears.
                        if (ds != null)
                        {
                            if (!_dictDataInfo.ContainsKey(ds))
                            {
                                sc = new SeriesCache();
                                _dictDataInfo.Add(ds, sc);
                            }
                            else
                                sc = _dictDataInfo[ds];
                        }
                        if (pe.DataIndex >= 0)
                            sc[pe.DataIndex] = pe;
                        if (gm3d != null)
                        {
                            Model.Children.Add(gm3d);
                            // The indexer overwrites an entry, so a geometry that appears twice
                            // maps to the last element that used it.
                            _dict[gm3d] = pe;
                            pe.FirePlotElementLoaded(pe, new System.Windows.RoutedEventArgs());
                        }

                        // Without a base renderer, labels come from the elements themselves. With
                        // one, they come from its Labels collection further below.
                        if (_baseRenderer == null && pe.Label != null)
                        {
                            Canvas.Children.Add((UIElement)(object)pe.Label);
                            var line = PlotElement.GetLabelLine(pe.Label);
                            if (line != null)
                                Canvas.Children.Add(line);
                        }
                    }
                }
            }
            if (_baseRenderer != null)
            {
                foreach (var item in _baseRenderer.Labels)
                {
                    var item1 = item.Key as UIElement;
                    Canvas.Children.Add(item1);
                    var line = PlotElement.GetLabelLine(item1);
                    if (line != null)
                        Canvas.Children.Add(line);
                }
            }
            // Cached axis values are dropped before the renderer's axis controller initializes
            // each axis.
            axisX.ClearCache();
            axisY.ClearCache();
            axisZ.ClearCache();

            IAxisController ac = rend3d as IAxisController;
            if (ac != null)
            {
                ac.InitAxis(_view.AxisY, 0);
                ac.InitAxis(_view.AxisX, 0);
                ac.InitAxis(_view.AxisZ, 0);

            }

            if (_baseRenderer != null)
            {
                _view.AxisX.InitUnits();
                _view.AxisY.InitUnits();
                _view.AxisZ.InitUnits();

                // When inverted, the item names label the Y axis instead of X. Z never gets item
                // labels.
                if (_baseRenderer.Inverted)
                {
                    _view.AxisX.SetLabels(null);
                    _view.AxisY.SetLabels(_baseRenderer.ItemNames);
                }
                else
                {
                    _view.AxisX.SetLabels(_baseRenderer.ItemNames);
                    _view.AxisY.SetLabels(null);
                }
                _view.AxisZ.SetLabels(null);

                _view.AxisX.GetUnits();
                _view.AxisY.GetUnits();
                _view.AxisZ.GetUnits();

            }
               
        }
        /// <summary>
        /// The axis visual shares _tg with the data so both rotate together. It is inserted at
        /// index 0, ahead of the root visual, and only when axes are shown. Subscribing to Changed
        /// makes trackball rotations update the layout and the lights.
        /// </summary>
        private void CreateVisual3D()
        {
            _mv = _view.CreateModelVisual3D();
            _mv.Transform = _tg;
            _tg.Changed += new EventHandler(_tg_Changed);

            if (_axisView != AxisView.None)
                Children.Insert(0, _mv);
        }

        /// <summary>
        /// Any change to the model transform forces a new arrange, and ArrangeOverride re-runs
        /// Render. Lights attached to the camera get the inverse of the model transform, which
        /// cancels the rotation so they stay fixed relative to the camera. A singular transform
        /// leaves the lights as they were.
        /// </summary>
        private void _tg_Changed(object sender, EventArgs e)
        {
            InvalidateArrange();
            ProjectionCamera pc = Camera as ProjectionCamera;
            if (pc != null)
            {
                
                Matrix3D mc = _tg.Value;
                if (!mc.HasInverse) return;
                mc.Invert();
                int cnt = Lights.Children.Count;
                for (int i = 0; i < cnt; i++)
                {
                    if (ChartView.GetAttachedToCamera(Lights.Children[i]))
                        Lights.Children[i].Transform = new MatrixTransform3D(mc);
                }
            }
        }
        /// <summary>
        /// Finishes a trackball attachment deferred by OnVisualParentChanged.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (_loadTransform)
            {
                _loadTransform = false;
                ShowTrackBall();
            }
            base.OnRender(dc);
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            Render(sizeInfo.NewSize);
            base.OnRenderSizeChanged(sizeInfo);
        }
        internal System.Windows.Media.Media3D.Viewport3DVisual VPV
        {
            get
            {
                return GetVisualChild(0) as System.Windows.Media.Media3D.Viewport3DVisual;
            }
        }
        /// <summary>
        /// Moves the camera along its current line so its distance from the origin equals the
        /// diagonal of the scene bounds. For example, bounds of size (3,4,0) give a diagonal of 5.
        /// The start position (-10,10,10) is about 17.32 from the origin, so it is multiplied by
        /// about 0.289. The method then builds the view matrices, updates the axes and fits the
        /// projected bounds into renderSize.
        /// </summary>
        private Rect Render(Size renderSize)
        {
            Rect r2D = Rect.Empty;
            
            ProjectionCamera pc = Camera as ProjectionCamera;
        
            if (pc!=null)
            {
                PerspectiveCamera pc3d = pc as PerspectiveCamera;
                if (pc3d != null)
                {
                    // get item into fov
                    // adjust size of item so item size == viewport size.
                    // bounding cube  
                    Rect3D bounds = _view.GetBound(false);
                    Size3D size = bounds.Size;
                    double sizeItem = Math.Sqrt(size.X * bounds.Size.X + bounds.Size.Y * bounds.Size.Y + bounds.Size.Z * bounds.Size.Z);
                    Point3D pos = pc3d.Position;
                    double dist = 0;
                    dist = ((Vector3D)pos).Length;
                    double ratio = sizeItem / dist;
                    pos = new System.Windows.Media.Media3D.Point3D(pos.X * ratio, pos.Y * ratio, pos.Z * ratio);

                    pc3d.Position = pos;
                }

                _vpMatrix = Utils3D.GetViewMatrix(this);
                
                Matrix3D rootTextventform = Matrix3D.Identity;
                // This probe vector is perpendicular to the line from the origin to the camera,
                // because its dot product with the position is Y - Y = 0. Its length after the
                // view matrix therefore measures on-screen scale. With the default camera it is
                // (0,1,-1), with length sqrt(2).
                Point3D pt1 = new Point3D(0, 1, -pc.Position.Y / pc.Position.Z);
                double length1 = Math.Sqrt(pt1.X * pt1.X + pt1.Y * pt1.Y + pt1.Z * pt1.Z);
                pt1 = _vpMatrix.Transform(pt1);
                double length2 = Math.Sqrt(pt1.X * pt1.X + pt1.Y * pt1.Y + pt1.Z * pt1.Z);
   
                _origVpMatrix = _vpMatrix;

                if (_rootVisual != null && _rootVisual.Transform != null)
                {
                    if (_tg != null)
                    {
                        // Only scale, rotation and translation go into _vpMatrix; _origVpMatrix
                        // takes the full root transform, including any fourth child.
                        rootTextventform = _tg.Children[0].Value * _tg.Children[1].Value * _tg.Children[2].Value;
                    }
                    _vpMatrix.Prepend(rootTextventform);
                    _origVpMatrix.Prepend(_rootVisual.Transform.Value);
                }
                
                // Axis work runs only after CreateVisual3D has built the axis visual and the
                // projected probe length is a real number.
                if (_mv != null && !double.IsNaN(length2))
                {
                    _view.AxisX.Koef = _view.AxisY.Koef = _view.AxisZ.Koef = (length2 / (length1 * _ratioY));
                    _view.CheckCube(pc.Position, rootTextventform, _vpMatrix);
                    _view.AxisX.CheckTicks(_vpMatrix, pc.Position);
                    _view.AxisY.CheckTicks(_vpMatrix, pc.Position);
                    _view.AxisZ.CheckTicks(_vpMatrix, pc.Position);

                    _rect = GetViewportBounds(_view.GetBound(_axisView != AxisView.None), _vpMatrix);
                    // Picks the smaller of the two scales so the whole scene fits, then centers it
                    // along the other direction. For example, a 400x200 render size with 2x2
                    // bounds has renderRatio 2 > itemRatio 1. That gives scale 100 and transX =
                    // 0.5*(400-200) = 100.
                    if (!renderSize.IsEmpty)
                    {
                        var ratioX = renderSize.Width / _rect.Width;
                        var ratioY = renderSize.Height / _rect.Height;
                        var renderRatio = renderSize.Width / renderSize.Height;
                        var itemRatio = _rect.Width / _rect.Height;
                        var transX = 0d;
                        var transY = 0d;

                        if (renderRatio > itemRatio)
                        {
                            _ratioX = ratioY;
                            transX = 0.5 * (renderSize.Width - (_rect.Width * _ratioX));
                        }
                        else
                        {
                            _ratioX = ratioX;
                            transY = 0.5 * (renderSize.Height - (_rect.Height * _ratioX));
                        }

                        TransformGroup mt = new TransformGroup();
                        mt.Children.Add(new TranslateTransform(-_rect.X, -_rect.Y));
                        mt.Children.Add(new ScaleTransform(_ratioX, _ratioX));
                        mt.Children.Add(new TranslateTransform(transX, transY));
                        r2D = new Rect(0, 0, renderSize.Width, renderSize.Height);
                        r2D = mt.TransformBounds(r2D);
                        // The same 2D transform is applied to the viewport, and ArrangeLabels uses
                        // it to place overlay labels on the projected points.
                        this.RenderTransform = new MatrixTransform(mt.Value);
                        ArrangeLabels();
                    }
                }
                
               
            }
            return r2D;
        }

        /// <summary>
        /// Runs Render on every arrange, so any layout pass refits the scene to the current size.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            var size = arrangeBounds;
            this.Render(size);
            size = base.ArrangeOverride(arrangeBounds);
            return size;
        }
        /// <summary>
        /// Stored for CreateSceneGraph when no group exists yet. Otherwise it fills, replaces or
        /// removes _tg.Children[3]. Setting null while the group has three children does nothing.
        /// </summary>
        internal Transform3D Transform
        {
            get
            {
                return _transform;
            }
            set
            {
                _transform = value;
                if (_tg != null)
                {
                    if (_tg.Children.Count == 3)
                    {
                        if (_transform != null)
                            _tg.Children.Add(_transform);
                    }
                    else
                    {
                        if (_transform != null)
                            _tg.Children[3] = _transform;
                        else
                            _tg.Children.RemoveAt(3);
                    }
                }

                this.InvalidateArrange();
           }
        }
        /// <summary>
        /// A change marks the geometry for rebuild, and the axis extensions follow in the next
        /// SetRenderer.
        /// </summary>
        public Size3D Ratio
        {
            get
            {
                return _ratio;
            }
            set
            {
                if (_ratio != value)
                {
                    _ratio = value;
                    InvalidateGeometry();
                }
            }
        }
        /// <summary>
        /// The smaller of 2*extension/width and 2*extension/height. For example, an extension of 1
        /// at 400x200 gives min(0.005, 0.01) = 0.005. A zero width and height make both terms
        /// infinite, and the method then returns 0.01.
        /// </summary>
        internal double DistToCamera(Size renderSize)
        {
            
            double dtc = Math.Min(2 * View.AxisX.Extension / renderSize.Width, 2 * View.AxisX.Extension / renderSize.Height);
            if (double.IsInfinity(dtc))
                dtc = .01;
            return dtc;
        }

        
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }
        
        /// <summary>
        /// A plain hit test first checks whether anything is under the pointer. If nothing is, the
        /// hovered element is released. Otherwise a second hit test sends its first result to
        /// ChartHitTestResult.
        /// </summary>
        internal void CheckMouse()
        {
            Point point = System.Windows.Input.Mouse.GetPosition(this);
            Point3D pointInViewport = new Point3D(point.X, point.Y, 0);
            Vector3D directionIntoViewport = new Vector3D(point.X, point.Y, 10);
            PointHitTestParameters hitParams = new PointHitTestParameters(point);
            RayHitTestParameters rayParams = new RayHitTestParameters(pointInViewport, directionIntoViewport);
            HitTestResult htr = VisualTreeHelper.HitTest(this, point);
            if (htr == null)
            {
                if (_currentObject != null)
                {
                    this.FireDataMouseLeave(new Object3DEventArgs(_currentObject));
                }

                _currentObject = null;
                return;
            }
            VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(ChartHitTestResult), hitParams);
        }

        /// <summary>
        /// Runs on the overlay canvas. It skips the designer and repeats the hit test and selector
        /// placement only when the pointer has actually moved.
        /// </summary>
        protected void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_designMode)
                return;
            var point = Mouse.GetPosition(Canvas);
            if (point != _pointLast)
            {
                CheckMouse();
                PlaceSelector();
                _pointLast = point;
            }
        }

        /// <summary>
        /// Returns Stop, so only the first hit counts. Hovered state changes only when that hit is
        /// a mesh registered in _dict with a non-null element. A new element gets a leave for the
        /// old one and then an enter. Every other result releases the current element.
        /// </summary>
        private HitTestResultBehavior ChartHitTestResult(HitTestResult result)
        {
            RayHitTestResult rayResult = result as RayHitTestResult;


            if (rayResult != null)
            {
                RayMeshGeometry3DHitTestResult rayMeshResult = rayResult as RayMeshGeometry3DHitTestResult;

                if (rayMeshResult != null)
                {
                    GeometryModel3D hitgeo = rayMeshResult.ModelHit as GeometryModel3D;
                    if (_dict.ContainsKey(hitgeo))
                    {
                        var itm = _dict[hitgeo];
                        if (itm != null)
                        {
                            if (itm != _currentObject)
                            {
                                if (_currentObject != null)
                                {
                                    this.FireDataMouseLeave(new Object3DEventArgs(_currentObject));
                                }
                                _currentObject = itm;
                                this.FireDataMouseEnter(new Object3DEventArgs(_currentObject));
                            }
                        }
                        else
                        {
                            if (_currentObject != null)
                            {
                                this.FireDataMouseLeave(new Object3DEventArgs(_currentObject));
                            }
                            _currentObject = null;
                        }
                    }
                    else
                    {
                        if (_currentObject != null)
                        {
                            this.FireDataMouseLeave(new Object3DEventArgs(_currentObject));
                        }
                        _currentObject = null;
                    }
                }
                else
                {
                    if (_currentObject != null)
                    {
                        this.FireDataMouseLeave(new Object3DEventArgs(_currentObject));
                    }
                    _currentObject = null;
                }
            }
            else
            {
                if (_currentObject != null)
                {
                    this.FireDataMouseLeave(new Object3DEventArgs(_currentObject));
                }
                _currentObject = null;
            }


            return HitTestResultBehavior.Stop;
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// Plot element currently under the pointer. It is also the selector square that
        /// FireDataMouseEnter puts on the overlay.
        /// </summary>
        internal FrameworkElement3D _currentObject;


        /// <summary>
        /// Linear scan over the registered elements that returns the first one matching both the
        /// series and the data index, or null.
        /// </summary>
        private FrameworkElement3D FindElement(IDataSeriesInfo ds, int pointindex)
        {
            Dictionary<GeometryModel3D, FrameworkElement3D>.ValueCollection vals = _dict.Values;
            foreach (FrameworkElement3D pe in vals)
            {
                if (pe.DataSeries == ds && pe.DataIndex == pointindex)
                    return pe;
            }
            return null;
        }
        /// <summary>
        /// With a base renderer, placement is delegated to it with both matrices. Otherwise each
        /// label's 3D center is projected through _origVpMatrix and the viewport's 2D transform,
        /// then centered. For example, a 40x20 label projected to (100,50) gets left 80 and top 40.
        /// </summary>
        internal void ArrangeLabels()
        {
            if (_baseRenderer != null)
            {
                _baseRenderer.ArrangeLabels(_origVpMatrix, this.RenderTransform.Value);
            }
            else
            {
                foreach (KeyValuePair<GeometryModel3D, FrameworkElement3D> val in _dict)
                {
                    System.Windows.Media.Visual lbl = val.Value.Label;
                    if (lbl != null)
                    {
                        Point3D pt = _origVpMatrix.Transform(val.Value.LabelCenter);
                        Point pt2D = this.RenderTransform.Transform(new Point(pt.X, pt.Y));

                        FrameworkElement fe = lbl as FrameworkElement;
                        if (fe != null)
                        {
                            pt2D = new Point(pt2D.X - fe.ActualWidth * .5, pt2D.Y - fe.ActualHeight * .5);
                        }
                        System.Windows.Controls.Canvas.SetLeft((UIElement)(object)val.Value.Label, pt2D.X);
                        System.Windows.Controls.Canvas.SetTop((UIElement)(object)val.Value.Label, pt2D.Y);
                    }
                }
            }
        }
      
        /// <summary>
        /// Marks the element as hovered, places it under the pointer and shows it. It is added to
        /// the overlay only if missing, which also keeps its move handler from being subscribed
        /// twice.
        /// </summary>
        private void FireDataMouseEnter(Object3DEventArgs e)
        {
            if (e.Object != null)
            {
                e.Object.IsMouseOverInternal = true;
                _currentObject = e.Object;
                PlaceSelector();
                e.Object.Visibility = Visibility.Visible;
                if (!Canvas.Children.Contains(e.Object))
                {
                    e.Object.PreviewMouseMove += _rect_MouseMove;
                    Canvas.Children.Add(e.Object);
                }
            }
        }

        /// <summary>
        /// Centers a 30x30 square on the pointer. For example, the pointer at (100,80) gives left
        /// 85 and top 65.
        /// </summary>
        private void PlaceSelector()
        {
           var pnt = Mouse.GetPosition(Canvas);
           var rect = new Rect(pnt.X - 15, pnt.Y - 15, 30, 30);
            if (_currentObject != null)
            {
                System.Windows.Controls.Canvas.SetLeft(_currentObject, rect.X);
                System.Windows.Controls.Canvas.SetTop(_currentObject, rect.Y);
                _currentObject.Width = rect.Width;
                _currentObject.Height = rect.Height;
            }
        }

        /// <summary>
        /// The selector sits on top of the pointer, so mouse moves arrive here instead of at the
        /// canvas. The scene is hit-tested again. The selector keeps following the pointer while it
        /// is still the current element under it, and is removed otherwise.
        /// </summary>
        private void _rect_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement3D rect = (FrameworkElement3D)sender;
            CheckMouse();
            if (rect == _currentObject && rect.IsMouseOver)
            {
                PlaceSelector();
                return;

            }
            else
            {
                FireDataMouseLeave(new Object3DEventArgs(rect));
            }

        }

        /// <summary>
        /// Undoes FireDataMouseEnter by unsubscribing, hiding and removing the element from the
        /// overlay. It leaves _currentObject as it is.
        /// </summary>
        private void FireDataMouseLeave(Object3DEventArgs e)
        {
            if (e.Object != null)
            {
                e.Object.IsMouseOverInternal = false;
                e.Object.PreviewMouseMove -= _rect_MouseMove;
                e.Object.Visibility = Visibility.Hidden;
                if (Canvas.Children.Contains(e.Object))
                {
                    Canvas.Children.Remove(e.Object);
                }
            }
        }
        public Model3DGroup Lights
        {
            get
            {
                return (Model3DGroup)GetValue(LightsProperty);
            }

            set
            {
                SetValue(LightsProperty, value);
            }
        }
        /// <summary>
        /// Registered without metadata, so it defaults to null; InitializeGeometry creates the
        /// group on first use.
        /// </summary>
        public static readonly DependencyProperty LightsProperty = DependencyProperty.Register("Lights", typeof(Model3DGroup), typeof(ChartViewport));
        
         /// <summary>
         /// Returns null when the series has no cache or the index was never registered by
         /// SetRenderer.
         /// </summary>
         public FrameworkElement3D GetElementDataSeriesInfo(IDataSeriesInfo ds, int pointindex)
        {
            if (_dictDataInfo.ContainsKey(ds))
            {
                SeriesCache sc = _dictDataInfo[ds];
                if (sc.ContainsKey(pointindex))
                    return sc[pointindex];
            }

            return null;
        }
        /// <summary>
        /// A new size is pushed to all three axes and the geometry is marked for rebuild; an
        /// unchanged value does nothing.
        /// </summary>
        internal Size3D AxisSize
        {
            get
            {
                return _axisSize;
            }
            set
            {
                if (_axisSize != value)
                {
                    _axisSize = value;
                    _view.AxisX.AxisSize = _axisSize.X;
                    _view.AxisY.AxisSize = _axisSize.Y;
                    _view.AxisZ.AxisSize = _axisSize.Z;
                    InvalidateGeometry();
                }

            }
        }
    }

    /// <summary>
    /// Carries the plot element that a hover enter or leave refers to.
    /// </summary>
    internal class Object3DEventArgs : EventArgs
    {
        private FrameworkElement3D _currentObject;
        public Object3DEventArgs(FrameworkElement3D value)
        {
            _currentObject = value;
        }

        public FrameworkElement3D Object
        {
            get { return _currentObject; }
        }
    }

    /// <summary>
    /// Data index to plot element for one series, filled in SetRenderer.
    /// </summary>
    internal class SeriesCache : Dictionary<int, FrameworkElement3D>
    {

    }

}
