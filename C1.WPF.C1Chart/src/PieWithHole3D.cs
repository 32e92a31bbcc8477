/*
 * Builds a ring-shaped pie slice as a WPF mesh. It has flat bottom and top faces between an inner
 * and an outer radius, curved inner and outer walls, and flat caps at the first and last angle,
 * spanning half the height on each side of the center's Z. The constructor prepares rotations
 * about Z by minus and plus the middle angle. TransformCenter adds the first after the base
 * transform, and TransformCenterBack puts the second before the base back transform. CreateModel
 * builds the mesh through the static CreateBody.
 */
using System;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    class PieWithHole3D : FrameworkElement3D
    {
        /// <summary>
        /// Angular steps for a full turn; a sweep gets its proportional share, with at least one
        /// step.
        /// </summary>
        private static int nBars = 180;

        private double _startAngle;
        private double _sweepAngle;
        private RotateTransform3D _rotation;
        private RotateTransform3D _rotationBack;
        private double _innerRadius = 1.0;
        private double _outerRadius = 1.0;
        private double _height = 1.0;
        private Point3D _pieCenter = default(Point3D);

        /// <summary>
        /// Base transform first, then the rotation by minus the middle angle, because the group
        /// applies its children in order.
        /// </summary>
        protected override Transform3D TransformCenter(double x, double y, double z)
        {
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(base.TransformCenter(x, y, z));
            transform3DGroup.Children.Add(_rotation);
            return transform3DGroup;
        }

        /// <summary>
        /// Opposite order of TransformCenter: the rotation by the middle angle first, then the base
        /// back transform.
        /// </summary>
        protected override Transform3D TransformCenterBack(double x, double y, double z)
        {
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(_rotationBack);
            transform3DGroup.Children.Add(base.TransformCenterBack(x, y, z));
            return transform3DGroup;
        }

        public PieWithHole3D(Point3D center, double w2i, double w2o, double h2, double startAngle, 
            double sweepAngle, Material material)
        {
            _pieCenter = center;
            _innerRadius = w2i;
            _outerRadius = w2o;
            _height = h2;
            _startAngle = startAngle;
            _sweepAngle = sweepAngle;
            Material = material;
            // Middle angle in degrees: start 0 and sweep 120 give 60.
            double z = _startAngle + 0.5 * _sweepAngle;
            _rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), -z));
            _rotationBack = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), z));
        }

        protected override GeometryModel3D CreateModel()
        {
            MeshGeometry3D body = CreateBody(_pieCenter, _innerRadius, _outerRadius, _height, _startAngle, _sweepAngle);
            return new GeometryModel3D(body, Material);
        }

        public static MeshGeometry3D CreateBody(Point3D center, double w2i, double w2o, double h2, double startAngle, 
            double sweepAngle)
        {
            MeshGeometry3D meshGeometry = new MeshGeometry3D();
            // A full 360° sweep gives 180 points and 179 steps of 360/179 ≈ 2.01°, so the last
            // edge lands back on the start angle and the ring closes.
            int num = (int)Math.Round(Math.Abs(sweepAngle) / 360.0 * (double)nBars);
            if (num < 2)
            {
                num = 2;
            }

            // Step between neighbouring edges; num − 1 intervals cover the whole sweep.
            double num2 = sweepAngle / (double)(num - 1);
            double num3 = 0.5 * h2;
            double num4 = startAngle;
            for (int i = 0; i < num - 1; i++)
            {
                // Each step uses edge a at this angle and edge b at the next one, each with an
                // inner and an outer point: (x,y) and (x2,y2) on edge a, (x3,y3) and (x4,y4) on
                // edge b.
                double num5 = (num4 + num2 * (double)i) * (Math.PI / 180.0);
                double x = center.X + w2i * Math.Cos(num5);
                double y = center.Y + w2i * Math.Sin(num5);
                double x2 = center.X + w2o * Math.Cos(num5);
                double y2 = center.Y + w2o * Math.Sin(num5);
                double num6 = (num4 + num2 * (double)(i + 1)) * (Math.PI / 180.0);
                double x3 = center.X + w2i * Math.Cos(num6);
                double y3 = center.Y + w2i * Math.Sin(num6);
                double x4 = center.X + w2o * Math.Cos(num6);
                double y4 = center.Y + w2o * Math.Sin(num6);
                // 24 positions form eight triangles: two for the bottom face between the radii,
                // two for the top face, two for the inner wall and two for the outer wall.
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z - num3));
                // Top face: the same corners as the bottom, listed in the opposite turning order.
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z + num3));
                // Inner wall between the inner points of the two edges.
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                // Outer wall; its corners are listed in the reverse turning order of the inner
                // wall.
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z + num3));
                // First step only: cap at the start angle joining the inner and outer points.
                if (i == 0)
                {
                    meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                }
                // Last step only: cap at the end angle; a one-step ring gets both caps in the same
                // pass.
                if (i == num - 2)
                {
                    meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(x3, y3, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x4, y4, center.Z + num3));
                }
            }

            // Every triangle has its own three positions, so the indices run 0, 1, 2 … in order;
            // any change to the position order above changes the triangles.
            int count = meshGeometry.Positions.Count;
            for (int j = 0; j < count; j++)
            {
                meshGeometry.TriangleIndices.Add(j);
            }

            return meshGeometry;
        }
    }
}
