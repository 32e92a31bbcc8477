/*
 * Builds WPF 3D meshes for chart shapes: planes, ribbons, area slabs, bars, prisms, spheres,
 * tetrahedra, cylinders, cones and circular discs or sectors. Each shape class derives from
 * FrameworkElement3D and, except Circle, overrides CreateModel to wrap a MeshGeometry3D and the
 * inherited Material in a GeometryModel3D. Some shapes lay out vertices and triangles inline;
 * others hand their corner point and size to mesh helpers such as BarMesh or SphereMesh. The
 * static Circle and Cylinder generators can append to an existing mesh by offsetting their indices
 * with its current position count, and TruncatedCone and Cone use this to add caps. Shapes with an
 * axis are built along a fixed direction and then rotated about their center onto that axis.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Flat quadrilateral from four corner points, drawn as two triangles, with an optional
    /// separate material for its back face.
    /// </summary>
    internal class Plane : FrameworkElement3D
    {
        private Point3D _P0;
        private Point3D _P1;
        private Point3D _P2;
        private Point3D _P3;
        /// <summary>
        /// When left null, CreateModel does not set the model's BackMaterial, so in WPF the back
        /// side of the quad is not rendered.
        /// </summary>
        private Material _backMaterial;

        /// <summary>
        /// Cache for ModelGroup; it stays null until that property is first read.
        /// </summary>
        private Model3DGroup _modelGroup;
        internal System.Windows.Media.Media3D.Material BackMaterial
        {
            set { _backMaterial = value; }
            get { return _backMaterial; }
        }

        internal System.Windows.Media.Media3D.Point3D P0
        {
            get { return _P0; }
        }

        internal System.Windows.Media.Media3D.Point3D P1
        {
            get { return _P1; }
        }

        internal System.Windows.Media.Media3D.Point3D P2
        {
            get { return _P2; }
        }

        internal System.Windows.Media.Media3D.Point3D P3
        {
            get { return _P3; }
        }

        /// <summary>
        /// The corners are expected in order around the quad (P0, P1, P2, P3), because CreateModel
        /// splits it along the P0–P2 diagonal.
        /// </summary>
        public Plane(Point3D P0, Point3D P1, Point3D P2, Point3D P3, Material material)
        {
            _P0 = P0;
            _P1 = P1;
            _P2 = P2;
            _P3 = P3;
            Material = material;
        }

        protected override GeometryModel3D CreateModel()
        {
            // Triangles (0,2,1) and (0,3,2) share the P0–P2 diagonal and both use the same
            // winding, which decides the front side. The texture coordinates map P0, P1, P2, P3 to
            // the unit square's corners (0,0), (1,0), (1,1), (0,1), so a brush fills the quad
            // once.
            GeometryModel3D model = new GeometryModel3D(
                new MeshGeometry3D
                {
                    Positions = {
                _P0,
                _P1,
                _P2,
                _P3},
                    TriangleIndices = { 0, 2, 1, 0, 3, 2 },
                    TextureCoordinates = { new System.Windows.Point(0, 0),
                                       new System.Windows.Point(1,0),
                                       new System.Windows.Point(1,1),
                                       new System.Windows.Point(0,1)
                }
                },
            Material);
            if (BackMaterial != null)
                model.BackMaterial = BackMaterial;
            return model;
        }

        /// <summary>
        /// The group is created on first access, holding the value Model returned then, and the
        /// same group is returned on every later read.
        /// </summary>
        public System.Windows.Media.Media3D.Model3DGroup ModelGroup
        {
            get
            {
                if (_modelGroup == null)
                {
                    _modelGroup = new Model3DGroup();
                    _modelGroup.Children.Add(Model);
                }
                return _modelGroup;
            }
        }

    }

    /// <summary>
    /// Closed box stretched between two points: its cross-section is the width along Y and the
    /// height along Z, centered on the line from P0 to P1.
    /// </summary>
    internal class Ribbon3D : FrameworkElement3D
    {
        private double _width;
        private double _height;
        private System.Windows.Media.Media3D.Point3D _P0 = new Point3D();
        private System.Windows.Media.Media3D.Point3D _P1 = new Point3D();

        public Ribbon3D(Point3D P0, Point3D P1, double width, double height, Material material)
        {
            // The points are swapped when needed so _P0 has the smaller X. The face windings in
            // CreateModel are fixed, so this keeps the box oriented the same way whatever order
            // the caller passes the points in.
            if (P0.X > P1.X)
            {
                _P0 = P1;
                _P1 = P0;
            }
            else
            {
                _P0 = P0;
                _P1 = P1;
            }
            _width = width;
            _height = height;
            Material = material;

        }

        protected override GeometryModel3D CreateModel()
        {
            // Half extents; for example a width of 2 and a height of 1 place the edges at Y ±1 and
            // Z ±0.5 around each end point.
            double delta_width = 0.5 * _width;
            double delta_height = 0.5 * _height;

            // Indices 0–3 lie at Y minus half the width and 4–7 at Y plus half the width. Within
            // each group the order is P0 low Z, P0 high Z, P1 high Z, P1 low Z, and the triangle
            // indices below rely on this layout.
            Point3D[] V = new Point3D[8] {
               new Point3D ( _P0.X, _P0.Y - delta_width, _P0.Z - delta_height),
               new Point3D ( _P0.X, _P0.Y - delta_width, _P0.Z + delta_height),
               new Point3D ( _P1.X, _P1.Y - delta_width, _P1.Z + delta_height),
               new Point3D ( _P1.X, _P1.Y - delta_width, _P1.Z - delta_height),
               new Point3D ( _P0.X, _P0.Y + delta_width, _P0.Z - delta_height),
               new Point3D ( _P0.X, _P0.Y + delta_width, _P0.Z + delta_height),
               new Point3D ( _P1.X, _P1.Y + delta_width, _P1.Z + delta_height),
               new Point3D ( _P1.X, _P1.Y + delta_width, _P1.Z - delta_height)
            };

            MeshGeometry3D mesh = new MeshGeometry3D();
            // The eight corners are added three times (indices 0–7, 8–15, 16–23), so each pair of
            // opposite faces gets its own vertices. Without explicit normals, WPF derives them
            // from the triangles that share a vertex, so shared corners would smooth the shading
            // across the box edges.
            for (int i = 0; i < 8; i++)
                mesh.Positions.Add(V[i]);

            // First copy: the two Y sides. The −Y face uses 0–3 and the +Y face uses 4–7 with the
            // opposite winding, so each side faces away from the box.
            mesh.TriangleIndices.Add(0); mesh.TriangleIndices.Add(2); mesh.TriangleIndices.Add(1); mesh.TriangleIndices.Add(0); mesh.TriangleIndices.Add(3); mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(4); mesh.TriangleIndices.Add(5); mesh.TriangleIndices.Add(6); mesh.TriangleIndices.Add(4); mesh.TriangleIndices.Add(6); mesh.TriangleIndices.Add(7);

            for (int i = 0; i < 8; i++)
                mesh.Positions.Add(V[i]);

            // Second copy, offset by 8: (8,12,11) and (12,15,11) use corners 0, 4, 3, 7, which
            // form the low-Z face. (9,10,13) and (13,10,14) use corners 1, 2, 5, 6, which form the
            // high-Z face.
            mesh.TriangleIndices.Add(8); mesh.TriangleIndices.Add(12); mesh.TriangleIndices.Add(11); mesh.TriangleIndices.Add(12); mesh.TriangleIndices.Add(15); mesh.TriangleIndices.Add(11);
            mesh.TriangleIndices.Add(9); mesh.TriangleIndices.Add(10); mesh.TriangleIndices.Add(13); mesh.TriangleIndices.Add(13); mesh.TriangleIndices.Add(10); mesh.TriangleIndices.Add(14);

            for (int i = 0; i < 8; i++)
                mesh.Positions.Add(V[i]);

            // Third copy, offset by 16: these four triangles close the ends. Corners 0, 1, 4, 5
            // form the face at P0.X, and corners 2, 3, 6, 7 form the face at P1.X, giving twelve
            // triangles in all.
            mesh.TriangleIndices.Add(16); mesh.TriangleIndices.Add(21); mesh.TriangleIndices.Add(20); 
            mesh.TriangleIndices.Add(16); mesh.TriangleIndices.Add(17); mesh.TriangleIndices.Add(21);
            mesh.TriangleIndices.Add(18); mesh.TriangleIndices.Add(19); mesh.TriangleIndices.Add(23);
            mesh.TriangleIndices.Add(18); mesh.TriangleIndices.Add(23); mesh.TriangleIndices.Add(22);
            GeometryModel3D model = new GeometryModel3D(
               mesh,
               Material);
            return model;
        }
    }



    /// <summary>
    /// Box shape: the mesh comes from BarMesh.Create with the minimum corner and size, and Center
    /// is set to the box's middle.
    /// </summary>
    internal class BarElement3D : FrameworkElement3D
    {
        private Point3D _p = new Point3D();
        private Size3D _size = new Size3D();

        public BarElement3D(Point3D p, Size3D size)
        {
            _p = p;
            _size = size;
        }

        protected override GeometryModel3D CreateModel()
        {
            // Center is assigned each time the model is created; for example p = (0,0,0) and size
            // (2,4,6) give Center (1,2,3).
            Center = new Point3D(_p.X + _size.X * 0.5, _p.Y + _size.Y * 0.5, _p.Z + _size.Z * 0.5);
            return new GeometryModel3D(
                BarMesh.Create(_p, _size).ToGeometry(),
                Material);
        }
    }

    /// <summary>
    /// Prism whose side count is set by the constructor; the initializer value of 8 is always
    /// replaced by the edges argument.
    /// </summary>
    internal class Prism : FrameworkElement3D
    {
        private Point3D _p = new Point3D();
        private Size3D _size = new Size3D();
        private int _edges = 8;
        public Prism(Point3D p, Size3D size, int edges)
        {
            _p = p;
            _size = size;
            _edges = edges;
        }

        protected override GeometryModel3D CreateModel()
        {
            // Same middle-of-box Center as BarElement3D, set before PrismMesh.Create builds the
            // mesh for the given corner, size and edge count.
            Center = new Point3D(_p.X + _size.X * 0.5, _p.Y + _size.Y * 0.5, _p.Z + _size.Z * 0.5);
            return new GeometryModel3D(
                PrismMesh.Create(_p, _size, _edges),
                Material);
        }
    }

    /// <summary>
    /// Sphere fitted to the box given by corner p and size; Center is the box middle, as in
    /// BarElement3D.
    /// </summary>
    internal class Sphere : FrameworkElement3D
    {
        private Point3D _p = new Point3D();
        private Size3D _size = new Size3D();

        public Sphere(Point3D p, Size3D size)
        {
            _p = p;
            _size = size;
        }

        protected override GeometryModel3D CreateModel()
        {
            Center = new Point3D(_p.X + _size.X * 0.5, _p.Y + _size.Y * 0.5, _p.Z + _size.Z * 0.5);
            return new GeometryModel3D(SphereMesh.GetMesh(_p, _size), Material);
        }
    }

    /// <summary>
    /// Tetrahedron shape whose Center comes from Utils3D.GetCenterPoint rather than the inline
    /// midpoint formula used by BarElement3D.
    /// </summary>
    internal class Tetra : FrameworkElement3D
    {
        private Point3D _p = new Point3D();
        private Size3D _size = new Size3D();

        public Tetra(Point3D p, Size3D size)
        {
            _p = p;
            _size = size;
        }

        protected override GeometryModel3D CreateModel()
        {
            Center = Utils3D.GetCenterPoint(_p, _size);
            return new GeometryModel3D(
                TetraMesh.GetMesh(_p, _size),
                Material);
        }
    }
    /// <summary>
    /// Holds a center and radius, and provides static builders for flat triangle-fan discs and
    /// sectors that other shapes reuse as caps.
    /// </summary>
    internal class Circle : FrameworkElement3D
    {
        private const int _defaultCircleSegments = 48;
        private double _radius = 1.0;

        public Circle(Point3D center, double radius, Material material)
        {
            _center = center;
            _radius = radius;
            Material = material;
        }

        /// <summary>
        /// Generate a circle oriented in the XY plane (z is constant).
        /// </summary>
        public static MeshGeometry3D Generate(Point3D center, double radius, int segments)
        {
            // Convenience overload that fills a new, empty mesh, so its indices start at 0.
            var m = new MeshGeometry3D();
            Circle.Generate(m, center, radius, segments);
            return m;
        }

        /// <summary>
        /// Generate a circle oriented in the XY plane (z is constant).
        /// </summary>
        public static void Generate(MeshGeometry3D mesh, Point3D center, double radius, int segments)
        {
            // c1 is the index of the first vertex this call adds, so the triangles point at the
            // new vertices even when the mesh already holds other geometry. Layout: c1 is the
            // center, and c1 + k + 1 is the rim point at angle 2πk/segments, for k from 0 to
            // segments − 1.
            int c1 = mesh.Positions.Count;
            mesh.Positions.Add(center);
            mesh.Positions.Add(new Point3D(center.X + radius, center.Y, center.Z));
            for (int i = 1; i < segments; i++)
            {
                var theta = Math.PI * 2 * i / (double)segments;
                var x = center.X + radius * Math.Cos(theta);
                var y = center.Y + radius * Math.Sin(theta);
                mesh.Positions.Add(new Point3D(x, y, center.Z));

                // Each pass joins the center to the previous and current rim points, that is, rim
                // angles i − 1 and i.
                mesh.TriangleIndices.Add(c1);
                mesh.TriangleIndices.Add(c1 + i);
                mesh.TriangleIndices.Add(c1 + i + 1);
            }
            // Closing triangle from the last rim point (c1 + segments) back to the angle-0 point.
            // For example, segments = 4 adds 5 positions and the triangles (c1,c1+1,c1+2),
            // (c1,c1+2,c1+3), (c1,c1+3,c1+4) and (c1,c1+4,c1+1).
            mesh.TriangleIndices.Add(c1);
            mesh.TriangleIndices.Add(c1 + segments);
            mesh.TriangleIndices.Add(c1 + 1);

        }

        /// <summary>
        /// Generate a circle oriented in the XZ plane (y is constant).
        /// </summary>
        public static void GenerateX(MeshGeometry3D mesh, Point3D center, double radius, int segments)
        {
            // Same vertex layout and index pattern as Generate, but the sine term goes to Z, so
            // the disc lies flat at the center's Y. TruncatedCone uses it for its caps.
            int c1 = mesh.Positions.Count;
            mesh.Positions.Add(center);
            mesh.Positions.Add(new Point3D(center.X + radius, center.Y, center.Z));
            for (int i = 1; i < segments; i++)
            {
                var theta = Math.PI * 2 * i / (double)segments;
                var x = center.X + radius * Math.Cos(theta);
                var z = center.Z + radius * Math.Sin(theta);
                mesh.Positions.Add(new Point3D(x, center.Y, z));

                mesh.TriangleIndices.Add(c1);
                mesh.TriangleIndices.Add(c1 + i);
                mesh.TriangleIndices.Add(c1 + i + 1);
            }
            mesh.TriangleIndices.Add(c1);
            mesh.TriangleIndices.Add(c1 + segments);
            mesh.TriangleIndices.Add(c1 + 1);
        }

        /// <summary>
        /// Fan-shaped sector in the XZ plane between two angles given in degrees. It fills a new
        /// mesh: index 0 is the center and index i + 1 is the arc point for step i, which gives
        /// segments + 1 arc points.
        /// </summary>
        public static MeshGeometry3D Generate(Point3D center, double radius, double startAngle, double endAngle, int segments)
        {
            var mesh = new MeshGeometry3D();
            bool orientForPie = false;
            // A reversed range is swapped into ascending order, and the flag remembers this so
            // each triangle is wound the other way and the sector faces the opposite side.
            if (startAngle > endAngle)
            {
                orientForPie = true;
                var temp = startAngle;
                startAngle = endAngle;
                endAngle = temp;
            }
            startAngle *= Math.PI / 180.0;
            endAngle *= Math.PI / 180.0;

            mesh.Positions.Add(center);

            for (int i = 0; i <= segments; i++)
            {
                var theta = startAngle + (endAngle - startAngle) * i / (double)segments;
                var x = center.X + radius * Math.Cos(theta);
                var z = center.Z + radius * Math.Sin(theta);

                mesh.Positions.Add(new Point3D(x, center.Y, z));
                // For example, start 0, end 90 and segments 2 put arc points at 0°, 45° and 90°
                // (indices 1–3) and give triangles (0,2,1) and (0,3,2). Start 90, end 0 gives
                // (0,1,2) and (0,2,3) instead.
                if (i > 0)
                {
                    mesh.TriangleIndices.Add(0);
                    if (!orientForPie)
                        mesh.TriangleIndices.Add(i + 1);

                    mesh.TriangleIndices.Add(i);
                    if (orientForPie)
                        mesh.TriangleIndices.Add(i + 1);
                }
            }
            return mesh;
        }

        /// <summary>
        /// Sector builder that appends to an existing mesh. It uses the same angle handling and
        /// winding rule as the sector overload of Generate, with every index offset by c1, the
        /// mesh's position count before the call.
        /// </summary>
        public static void GenerateX(MeshGeometry3D mesh, Point3D center, double radius, double startAngle, double endAngle, int segments)
        {
            int c1 = mesh.Positions.Count;
            bool orientForPie = false;
            if (startAngle > endAngle)
            {
                orientForPie = true;
                var temp = startAngle;
                startAngle = endAngle;
                endAngle = temp;
            }
            startAngle *= Math.PI / 180.0;
            endAngle *= Math.PI / 180.0;

            mesh.Positions.Add(center);

            for (int i = 0; i <= segments; i++)
            {
                var theta = startAngle + (endAngle - startAngle) * i / (double)segments;
                var x = center.X + radius * Math.Cos(theta);
                var z = center.Z + radius * Math.Sin(theta);

                mesh.Positions.Add(new Point3D(x, center.Y, z));
                if (i > 0)
                {
                    mesh.TriangleIndices.Add(c1);
                    if (!orientForPie)
                        mesh.TriangleIndices.Add(c1 + i + 1);

                    mesh.TriangleIndices.Add(c1 + i);
                    if (orientForPie)
                        mesh.TriangleIndices.Add(c1 + i + 1);
                }
            }
        }
    }

    /// <summary>
    /// Cylinder around a center point, built upright along Y and then turned onto the axis.
    /// </summary>
    internal class Cylinder : FrameworkElement3D
    {
        private double _radius = 1.0;
        private double _height = 1.0;
        private Vector3D _axis = new Vector3D();

        public Cylinder(Point3D center, Vector3D axis, double radius, double height)
        {
            _center = center;
            _axis = axis;
            _radius = radius;
            _height = height;
        }

        protected override GeometryModel3D CreateModel()
        {
            // Corner and size of the box the cylinder fits in, centered on _center. For example,
            // center (0,0,0), radius 1 and height 2 give corner (−1,−1,−1) and size (2,2,2).
            var p = new Point3D(_center.X - _radius, _center.Y - 0.5 * _height, _center.Z - _radius);
            var s = new Size3D(2.0 * _radius, _height, 2.0 * _radius);
            var mesh = CylMesh.Create(p, s);
            // A zero axis leaves the cylinder upright along +Y. Otherwise the rotation axis is
            // perpendicular to both +Y and the target axis, and the rotation angle is the angle
            // between them (both in degrees in WPF), applied about _center.
            if (_axis.X != 0.0 || _axis.Y != 0.0 || _axis.Z != 0.0)
            {
                var v0 = new Vector3D(0.0, 1.0, 0.0);
                var angle = Vector3D.AngleBetween(v0, _axis);
                var temp = Vector3D.CrossProduct(v0, _axis);
                var transform = new RotateTransform3D(new AxisAngleRotation3D(temp, angle), _center);
                for (int i = 0; i < mesh.Positions.Count; i++)
                    mesh.Positions[i] = transform.Transform(mesh.Positions[i]);
                // The normals are rotated as well, so lighting follows the turned surface;
                // transforming a Vector3D applies the rotation without the center offset.
                for (int i = 0; i < mesh.Normals.Count; i++)
                    mesh.Normals[i] = transform.Transform(mesh.Normals[i]);
            }
            return new GeometryModel3D(mesh, Material);
        }

        /// <summary>
        /// Open curved wall of a Y-aligned cylinder between two angles in degrees, with no caps, in
        /// a new mesh. Vertex 2i is the bottom point and 2i + 1 the top point at step i; each step
        /// after the first adds a quad of two triangles. For example, segments 1 from 0 to 90 gives
        /// triangles (0,2,1) and (2,3,1).
        /// </summary>
        public static MeshGeometry3D Generate(Point3D center, double radius, double height, double startAngle, double endAngle, int segments)
        {
            var mesh = new MeshGeometry3D();
            double delta_height = 0.5 * height;
            startAngle *= Math.PI / 180.0;
            endAngle *= Math.PI / 180.0;

            for (int i = 0; i <= segments; i++)
            {
                var theta = startAngle + (endAngle - startAngle) * i / (double)segments;
                var x = center.X + radius * Math.Cos(theta);
                var z = center.Z + radius * Math.Sin(theta);

                mesh.Positions.Add(new Point3D(x, center.Y - delta_height, z));
                mesh.Positions.Add(new Point3D(x, center.Y + delta_height, z));
                if (i > 0)
                {
                    mesh.TriangleIndices.Add(2 * i - 2);
                    mesh.TriangleIndices.Add(2 * i);
                    mesh.TriangleIndices.Add(2 * i - 1);

                    mesh.TriangleIndices.Add(2 * i);
                    mesh.TriangleIndices.Add(2 * i + 1);
                    mesh.TriangleIndices.Add(2 * i - 1);
                }
            }
            return mesh;
        }

        /// <summary>
        /// Appending version of the wall builder, offset by c1. Its triangles list the same
        /// vertices as the other overload but in reverse winding, so the wall faces the opposite
        /// side.
        /// </summary>
        public static void Generate(MeshGeometry3D mesh, Point3D center, double radius, double height, double startAngle, double endAngle, int segments)
        {
            int c1 = mesh.Positions.Count;
            double delta_height = 0.5 * height;
            startAngle *= Math.PI / 180.0;
            endAngle *= Math.PI / 180.0;

            for (int i = 0; i <= segments; i++)
            {
                var theta = startAngle + (endAngle - startAngle) * i / (double)segments;
                var x = center.X + radius * Math.Cos(theta);
                var z = center.Z + radius * Math.Sin(theta);

                mesh.Positions.Add(new Point3D(x, center.Y - delta_height, z));
                mesh.Positions.Add(new Point3D(x, center.Y + delta_height, z));
                if (i > 0)
                {
                    mesh.TriangleIndices.Add(c1 + 2 * i - 2);
                    mesh.TriangleIndices.Add(c1 + 2 * i - 1);
                    mesh.TriangleIndices.Add(c1 + 2 * i);

                    mesh.TriangleIndices.Add(c1 + 2 * i);
                    mesh.TriangleIndices.Add(c1 + 2 * i - 1);
                    mesh.TriangleIndices.Add(c1 + 2 * i + 1);
                }
            }
        }
    }

    /// <summary>
    /// Truncated cone built along Y: radius1 at the bottom (center.Y − height/2) and radius2 at the
    /// top, with caps on both ends, then turned onto the axis.
    /// </summary>
    internal class TruncatedCone : FrameworkElement3D
    {
        private double _radius1 = 1.0;
        private double _radius2 = 1.0;
        private double _height = 1.0;
        private Vector3D _axis = new Vector3D();
        private int _edges = 48;

        public TruncatedCone(Point3D center, Vector3D axis, double radius1, double radius2, double height, Material material, int edges)
        {
            _center = center;
            _axis = axis;
            _radius1 = radius1;
            _radius2 = radius2;
            _height = height;
            Material = material;
            _edges = edges;
        }

        protected override GeometryModel3D CreateModel()
        {
            var mesh = new MeshGeometry3D();
            double delta_height = 0.5 * _height;

            // Each slice adds four vertices of its own (bottom and top at angle i, then bottom and
            // top at angle i + 1), so neighbouring slices share no vertices. That gives 4·edges
            // side positions and two triangles per slice.
            for (int i = 0; i < _edges; i++)
            {
                var theta = 2.0 * Math.PI * i / (double)_edges;
                var x1 = _center.X + _radius1 * Math.Cos(theta);
                var z1 = _center.Z + _radius1 * Math.Sin(theta);
                var x2 = _center.X + _radius2 * Math.Cos(theta);
                var z2 = _center.Z + _radius2 * Math.Sin(theta);

                var theta2 = 2.0 * Math.PI * (i + 1) / (double)_edges;
                var x12 = _center.X + _radius1 * Math.Cos(theta2);
                var z12 = _center.Z + _radius1 * Math.Sin(theta2);
                var x22 = _center.X + _radius2 * Math.Cos(theta2);
                var z22 = _center.Z + _radius2 * Math.Sin(theta2);

                mesh.Positions.Add(new Point3D(x1, _center.Y - delta_height, z1));
                mesh.Positions.Add(new Point3D(x2, _center.Y + delta_height, z2));
                mesh.Positions.Add(new Point3D(x12, _center.Y - delta_height, z12));
                mesh.Positions.Add(new Point3D(x22, _center.Y + delta_height, z22));

                mesh.TriangleIndices.Add(4 * i + 0);
                mesh.TriangleIndices.Add(4 * i + 2);
                mesh.TriangleIndices.Add(4 * i + 1);

                mesh.TriangleIndices.Add(4 * i + 2);
                mesh.TriangleIndices.Add(4 * i + 3);
                mesh.TriangleIndices.Add(4 * i + 1);
            }
            // Caps are appended after the side; GenerateX offsets their indices by the current
            // count. For example, edges = 4 gives 16 side positions plus 5 per cap, 26 in all, and
            // 16 triangles.
            Circle.GenerateX(mesh, new Point3D(_center.X, _center.Y - delta_height, _center.Z), _radius1, _edges);
            Circle.GenerateX(mesh, new Point3D(_center.X, _center.Y + delta_height, _center.Z), _radius2, _edges);
            if (_axis.X != 0.0 || _axis.Y != 0.0 || _axis.Z != 0.0)
            {
                var v0 = new Vector3D(0.0, 1.0, 0.0);
                var angle = Vector3D.AngleBetween(v0, _axis);
                var temp = Vector3D.CrossProduct(v0, _axis);
                // When the axis is parallel or opposite to +Y the cross product is zero, so X is
                // used as the rotation axis. For an opposite axis the 180° turn about X flips the
                // cone upside down.
                if (temp.LengthSquared == 0.0)
                    temp = new Vector3D(1.0, 0.0, 0.0);
                var transform = new RotateTransform3D(new AxisAngleRotation3D(temp, angle), _center);
                for (int i = 0; i < mesh.Positions.Count; i++)
                    mesh.Positions[i] = transform.Transform(mesh.Positions[i]);
            }

            // Using the same material for the back face makes both sides of every triangle
            // visible, so the caps show whichever way they wind.
            return new GeometryModel3D(mesh, Material)
            {
                BackMaterial = Material
            };
        }
    }
    /// <summary>
    /// Cone built along Z, with the apex at center.Z + height/2 and the base disc in the XY plane
    /// at center.Z − height/2, then rotated from +Z onto the axis.
    /// </summary>
    internal class Cone : FrameworkElement3D
    {
        private double _radius = 1.0;
        private double _height = 1.0;
        private Vector3D _axis = new Vector3D();
        private int _edges = 48;

        public Cone(Point3D center, Vector3D axis, double radius, double height, Material material, int edges)
        {
            _center = center;
            _axis = axis;
            _radius = radius;
            _height = height;
            Material = material;
            _edges = edges;
        }

        protected override GeometryModel3D CreateModel()
        {
            var mesh = new MeshGeometry3D();
            double delta_height = 0.5 * _height;

            // Each slice adds three vertices of its own (apex, base at angle i, base at angle i +
            // 1) and one triangle, so edges slices give 3·edges positions.
            for (int i = 0; i < _edges; i++)
            {
                var theta = 2.0 * Math.PI * i / (double)_edges;
                var x1 = _center.X + _radius * Math.Cos(theta);
                var y1 = _center.Y + _radius * Math.Sin(theta);

                var theta2 = 2.0 * Math.PI * (i + 1) / (double)_edges;
                var x12 = _center.X + _radius * Math.Cos(theta2);
                var y12 = _center.Y + _radius * Math.Sin(theta2);

                mesh.Positions.Add(new Point3D(_center.X, _center.Y, _center.Z + delta_height));
                mesh.Positions.Add(new Point3D(x1, y1, _center.Z - delta_height));
                mesh.Positions.Add(new Point3D(x12, y12, _center.Z - delta_height));

                mesh.TriangleIndices.Add(3 * i + 0);
                mesh.TriangleIndices.Add(3 * i + 1);
                mesh.TriangleIndices.Add(3 * i + 2);

            }
            // Circle.Generate appends the base disc in the XY plane at the base's Z, offsetting
            // its indices past the slice vertices.
            Circle.Generate(mesh, new Point3D(_center.X, _center.Y, _center.Z - delta_height), _radius, _edges);
            // Unlike Cylinder and TruncatedCone, this rotation is applied without first checking
            // the axis. The angle between +Z and the axis, with their cross product as the
            // rotation axis, turns the cone about _center.
            var v0 = new Vector3D(0.0, 0.0, 1.0);
            var angle = Vector3D.AngleBetween(v0, _axis);
            var temp = Vector3D.CrossProduct(v0, _axis);
            var Transform = new RotateTransform3D(new AxisAngleRotation3D(temp, angle), _center);
            for (int i = 0; i < mesh.Positions.Count; i++)
                mesh.Positions[i] = Transform.Transform(mesh.Positions[i]);

            return new GeometryModel3D(mesh, Material)
            {
                BackMaterial = Material
            };
        }
        
    }
    /// <summary>
    /// Double-tetrahedron shape whose mesh comes from TwoTetraMesh.GetMesh, with Center from
    /// Utils3D.GetCenterPoint.
    /// </summary>
    internal class TwoTetra : FrameworkElement3D
    {
        private Point3D _p = new Point3D();
        private Size3D _size = new Size3D();

        public TwoTetra(Point3D p, Size3D size)
        {
            _p = p;
            _size = size;
        }

        protected override GeometryModel3D CreateModel()
        {
            Center = Utils3D.GetCenterPoint(_p, _size);
            return new GeometryModel3D(
                TwoTetraMesh.GetMesh(_p, _size),
                Material);
        }
    }
    internal class TestPath : FrameworkElement3D
    {
        private Point3D _p = new Point3D();
        private Size3D _size = new Size3D();

        public TestPath(Point3D p, Size3D size)
        {
            _p = p;
            _size = size;
        }

        protected override GeometryModel3D CreateModel()
        {
            Center = Utils3D.GetCenterPoint(_p, _size);

            // The outline is a rounded rectangle in the unit square with corner radii 0.2,
            // whatever _p and _size are. Those are passed separately to
            // MeshGenerator.CreateMeshInfo together with 64.
            var pg = new PathGeometry();
            pg.AddGeometry(new RectangleGeometry(new Rect(0,0,1,1), 0.2, 0.2));

            return new GeometryModel3D(
                MeshGenerator.CreateMeshInfo(pg, _p, _size,64).ToGeometry(),
                Material);
        }

    }

    /// <summary>
    /// Slab for a 3D area chart between two data points. One long side follows the line P0–P1 in Y,
    /// the other lies at the fixed Y level _height, and its thickness along Z is the width.
    /// </summary>
    internal class AreaBlock3D : FrameworkElement3D
    {
        private double _width;
        private double _height;
        private Point3D _P0 = new Point3D();
        private Point3D _P1 = new Point3D();

        public AreaBlock3D(Point3D P0, Point3D P1, double width, double height, Material material)
        {
            // Same left-to-right ordering as Ribbon3D, so the fixed triangle windings below face
            // the same way whatever order the points arrive in.
            if (P0.X > P1.X)
            {
                _P0 = P1;
                _P1 = P0;
            }
            else
            {
                _P0 = P0;
                _P1 = P1;
            }
            _width = width;
            _height = height;
            Material = material;
        }

        protected override GeometryModel3D CreateModel()
        {
            // Center takes X from the midpoint, Y as the average of the two data Y values and the
            // base level, and Z from P0 only. For example, P0 = (0,3,5), P1 = (2,6,5) and height 0
            // give (1,3,5).
            _center=new Point3D(0.5*(_P0.X+_P1.X), (_P0.Y + _P1.Y + _height)/3, _P0.Z);
            double delta_width = 0.5 * _width;

            // _height is an absolute Y coordinate here, not an extent. Indices 0–3 lie on that
            // level and 4–7 on the data line; the Z order within each group matches Ribbon3D.
            Point3D[] V = new Point3D[8] {
               new Point3D ( _P0.X,    _height       , _P0.Z - delta_width),
               new Point3D ( _P0.X,    _height       , _P0.Z + delta_width),
               new Point3D ( _P1.X,    _height       , _P1.Z + delta_width),
               new Point3D ( _P1.X,    _height       , _P1.Z - delta_width),
               new Point3D ( _P0.X,    _P0.Y         , _P0.Z - delta_width),
               new Point3D ( _P0.X,    _P0.Y         , _P0.Z + delta_width),
               new Point3D ( _P1.X,    _P1.Y         , _P1.Z + delta_width),
               new Point3D ( _P1.X,    _P1.Y         , _P1.Z - delta_width)
            };

            // The vertex tripling and face indices follow Ribbon3D. The first copy holds the
            // base-level and data-line faces, the second the two Z sides, and the third the end
            // faces at P0.X and P1.X.
            MeshGeometry3D mesh = new MeshGeometry3D();
            for (int i = 0; i < 8; i++)
                mesh.Positions.Add(V[i]);

            mesh.TriangleIndices.Add(0); mesh.TriangleIndices.Add(2); mesh.TriangleIndices.Add(1); mesh.TriangleIndices.Add(0); mesh.TriangleIndices.Add(3); mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(4); mesh.TriangleIndices.Add(5); mesh.TriangleIndices.Add(6); mesh.TriangleIndices.Add(4); mesh.TriangleIndices.Add(6); mesh.TriangleIndices.Add(7);

            for (int i = 0; i < 8; i++)
                mesh.Positions.Add(V[i]);

            mesh.TriangleIndices.Add(8); mesh.TriangleIndices.Add(12); mesh.TriangleIndices.Add(11); mesh.TriangleIndices.Add(12); mesh.TriangleIndices.Add(15); mesh.TriangleIndices.Add(11);
            mesh.TriangleIndices.Add(9); mesh.TriangleIndices.Add(10); mesh.TriangleIndices.Add(13); mesh.TriangleIndices.Add(13); mesh.TriangleIndices.Add(10); mesh.TriangleIndices.Add(14);

            for (int i = 0; i < 8; i++)
                mesh.Positions.Add(V[i]);

            mesh.TriangleIndices.Add(16); mesh.TriangleIndices.Add(21); mesh.TriangleIndices.Add(20); 
            mesh.TriangleIndices.Add(16); mesh.TriangleIndices.Add(17); mesh.TriangleIndices.Add(21);
            mesh.TriangleIndices.Add(18); mesh.TriangleIndices.Add(19); mesh.TriangleIndices.Add(23);
            mesh.TriangleIndices.Add(18); mesh.TriangleIndices.Add(23); mesh.TriangleIndices.Add(22);

            GeometryModel3D model = new GeometryModel3D(
               mesh,
               Material);
            return model;
        }
    }

}
