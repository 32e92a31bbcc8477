/*
 * Builds a solid pie slice as a WPF mesh: a flat sector on the bottom and on the top, an outer
 * curved wall, and flat radial faces at the first and last angle. The slice is centered on a given
 * point and reaches half the height each way along Z, with all angles in degrees. The constructor
 * stores the geometry and prepares a rotation about Z by the slice's middle angle. TransformCenter
 * appends that rotation after the base transform, and TransformCenterBack applies the opposite
 * rotation before the base one. CreateModel passes the stored values to the static CreateBody.
 */
using System;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    class Pie3DElement : FrameworkElement3D
    {
        /// <summary>
        /// Number of angular steps for a full 360° sweep; smaller sweeps get a proportional share.
        /// </summary>
        private static int nBars = 180;

        private double _startAngle;
        private double _sweepAngle;
        private RotateTransform3D _rotation;
        private RotateTransform3D _rotationBack;
        private double _radius = 1.0;
        private double _height = 1.0;
        private Point3D _pieCenter = default(Point3D);

        /// <summary>
        /// Transform3DGroup applies its children in order, so the base transform runs first and the
        /// rotation by minus the middle angle runs after it.
        /// </summary>
        protected override Transform3D TransformCenter(double x, double y, double z)
        {
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(base.TransformCenter(x, y, z));
            transform3DGroup.Children.Add(_rotation);
            return transform3DGroup;
        }

        /// <summary>
        /// Reverses the order of TransformCenter: the rotation by plus the middle angle comes
        /// first, then the base back transform.
        /// </summary>
        protected override Transform3D TransformCenterBack(double x, double y, double z)
        {
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(_rotationBack);
            transform3DGroup.Children.Add(base.TransformCenterBack(x, y, z));
            return transform3DGroup;
        }

        public Pie3DElement(Point3D center, double w2, double h2, double startAngle, double sweepAngle, Material 
            material)
        {
            _pieCenter = center;
            _radius = w2;
            _height = h2;
            _startAngle = startAngle;
            _sweepAngle = sweepAngle;
            Material = material;
            // Middle angle of the slice in degrees: start 30 and sweep 60 give 60.
            // AxisAngleRotation3D takes degrees, so no conversion is needed.
            double z = _startAngle + 0.5 * _sweepAngle;
            _rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), -z));
            _rotationBack = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), z));
        }

        protected override GeometryModel3D CreateModel()
        {
            MeshGeometry3D body = CreateBody(_pieCenter, _radius, _height, 
                _startAngle, _sweepAngle);
            return new GeometryModel3D(body, Material);
        }

        public static MeshGeometry3D CreateBody(Point3D center, double w2, double h2, double startAngle, double 
            sweepAngle)
        {
            MeshGeometry3D meshGeometry = new MeshGeometry3D();
            // Point count along the arc, at least 2. A 90° sweep gives 45 points; a 1° sweep gives
            // 0.5, which Math.Round rounds to the even value 0 and is then raised to 2.
            int num = (int)Math.Round(Math.Abs(sweepAngle) / 360.0 * (double)nBars);
            if (num < 2)
            {
                num = 2;
            }

            // Dividing by num − 1 puts the last point exactly on startAngle + sweepAngle; with 45
            // points the step is 90/44 ≈ 2.05°.
            double num2 = sweepAngle / (double)(num - 1);
            // Half height: bottom faces sit at center.Z − num3 and top faces at center.Z + num3.
            double num3 = 0.5 * h2;
            double num4 = startAngle;
            for (int i = 0; i < num - 1; i++)
            {
                double num5 = (num4 + num2 * (double)i) * (Math.PI / 180.0);
                double x = center.X + w2 * Math.Cos(num5);
                double y = center.Y + w2 * Math.Sin(num5);
                double num6 = (num4 + num2 * (double)(i + 1)) * (Math.PI / 180.0);
                double x2 = center.X + w2 * Math.Cos(num6);
                double y2 = center.Y + w2 * Math.Sin(num6);
                // Twelve positions per step, read as four triangles: the bottom sector, the top
                // sector in the opposite turning order, and two triangles of the outer wall quad.
                meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                // The first step also closes the face at the start angle, from the rim to the
                // center, as two triangles.
                if (i == 0)
                {
                    meshGeometry.Positions.Add(new Point3D(x, y, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x, y, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z - num3));
                }
                // The last step closes the face at the end angle; with only one step, both caps
                // are added in the same pass.
                if (i == num - 2)
                {
                    meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(x2, y2, center.Z + num3));
                    meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z - num3));
                    meshGeometry.Positions.Add(new Point3D(center.X, center.Y, center.Z + num3));
                }
            }

            // No position is shared, so the indices simply run 0, 1, 2 … and every three
            // consecutive positions make one triangle. Inserting or reordering a position above
            // shifts every triangle after it.
            int count = meshGeometry.Positions.Count;
            for (int j = 0; j < count; j++)
            {
                meshGeometry.TriangleIndices.Add(j);
            }

            return meshGeometry;
        }
    }

}
