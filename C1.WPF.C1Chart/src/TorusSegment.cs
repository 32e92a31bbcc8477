/*
 * Builds and displays a segment of a torus, a tube bent along an arc about the Z axis, as one WPF
 * mesh. The constructor stores the center, ring radius, tube radius, and start and sweep angles in
 * degrees. It also derives a pair of Z rotations from the middle of the sweep. CreateModel passes
 * the stored values to the static CreateTorusSegment, which emits the tube surface and two flat
 * end caps. The rotation overrides wrap the base center transforms, and the back transform repeats
 * the forward steps in reverse order.
 */
using System;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    class TorusSegment : FrameworkElement3D
    {
        /// <summary>
        /// Number of mesh slices per full 360-degree turn; a sweep gets a proportional share. The
        /// field is static and writable, so any change affects every mesh built afterwards.
        /// </summary>
        private static int nBarsSegments = 60;

        private double _startAngle;
        private double _sweepAngle;
        private RotateTransform3D _rotation;
        private RotateTransform3D _rotationBack;
        private double _ringRadius = 1.0;
        private double _tubeRadius = 1.0;
        private Point3D _torusCenter = default(Point3D);

        /// <summary>
        /// Applies the base transform first, then the rotation by minus the sweep's middle angle.
        /// TransformCenterBack applies the opposite rotation before the base back transform,
        /// reversing this order.
        /// </summary>
        protected override Transform3D TransformCenter(double x, double y, double z)
        {
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(base.TransformCenter(x, y, z));
            transform3DGroup.Children.Add(_rotation);
            return transform3DGroup;
        }

        protected override Transform3D TransformCenterBack(double x, double y, double z)
        {
            Transform3DGroup transform3DGroup = new Transform3DGroup();
            transform3DGroup.Children.Add(_rotationBack);
            transform3DGroup.Children.Add(base.TransformCenterBack(x, y, z));
            return transform3DGroup;
        }

        public TorusSegment(Point3D center, double radrad, double radtube, double startAngle, double sweepAngle, 
            Material material)
        {
            _torusCenter = center;
            _ringRadius = radrad;
            _tubeRadius = radtube;
            _startAngle = startAngle;
            _sweepAngle = sweepAngle;
            Material = material;
            // Middle angle of the sweep in degrees, the unit AxisAngleRotation3D also takes. For
            // example, start 30 and sweep 60 give 60, so _rotation turns by -60 and _rotationBack
            // by 60.
            double z = _startAngle + 0.5 * _sweepAngle;
            _rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), -z));
            _rotationBack = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), z));
        }

        protected override GeometryModel3D CreateModel()
        {
            MeshGeometry3D torusSegment = CreateTorusSegment(_torusCenter, _ringRadius, _tubeRadius, _startAngle, _sweepAngle);
            // The back material is set too, so triangles are drawn whichever side faces the
            // camera.
            return new GeometryModel3D(torusSegment, Material)
            {
                BackMaterial = Material
            };
        }

        public static MeshGeometry3D CreateTorusSegment(Point3D center, double radrad, double radtube, double startAngle, 
            double sweepAngle)
        {
            MeshGeometry3D meshGeometry = new MeshGeometry3D();
            // Number of cross sections along the arc. Sweep 90 gives 15 sections, making 14 slices
            // of about 6.43 degrees. The floor of 2 keeps at least one slice: sweep 3 gives
            // Math.Round(0.5), which rounds to even and yields 0, so it is raised to 2.
            int num = (int)Math.Round(Math.Abs(sweepAngle) / 360.0 * (double)nBarsSegments);
            if (num < 2)
            {
                num = 2;
            }

            // Divides by the slice count rather than the section count, so the last section lands
            // exactly on start plus sweep. A negative sweep gives a negative step.
            double num2 = sweepAngle / (double)(num - 1);
            double num3 = startAngle;
            for (int i = 0; i < num - 1; i++)
            {
                double num4 = (num3 + num2 * (double)i) * (Math.PI / 180.0);
                double num5 = (num3 + num2 * (double)(i + 1)) * (Math.PI / 180.0);
                double num6 = 15.0;
                double num7 = 0.0;
                // Walks around the tube in 15-degree steps, giving 24 quads per slice. The sums
                // are whole numbers, so the loop test stays exact.
                while (num7 < 360.0)
                {
                    double num8 = num7 * (Math.PI / 180.0);
                    double num9 = (num7 + num6) * (Math.PI / 180.0);
                    // Uses the torus parametric form. The ring angle (num4 or num5) picks a point
                    // on the center circle, and the tube angle (num8 or num9) offsets it by
                    // radtube, outward in XY and along Z. The four corners combine the two ring
                    // angles with the two tube angles.
                    double num10 = center.X + (radrad + radtube * Math.Cos(num8)) * Math.Cos(num4);
                    double num11 = center.Y + (radrad + radtube * Math.Cos(num8)) * Math.Sin(num4);
                    double num12 = center.Z + radtube * Math.Sin(num8);
                    double num13 = center.X + (radrad + radtube * Math.Cos(num9)) * Math.Cos(num4);
                    double num14 = center.Y + (radrad + radtube * Math.Cos(num9)) * Math.Sin(num4);
                    double num15 = center.Z + radtube * Math.Sin(num9);
                    double num16 = center.X + (radrad + radtube * Math.Cos(num8)) * Math.Cos(num5);
                    double num17 = center.Y + (radrad + radtube * Math.Cos(num8)) * Math.Sin(num5);
                    double num18 = num12;
                    double num19 = center.X + (radrad + radtube * Math.Cos(num9)) * Math.Cos(num5);
                    double num20 = center.Y + (radrad + radtube * Math.Cos(num9)) * Math.Sin(num5);
                    double num21 = num15;
                    // Each quad becomes two triangles with their own copies of the corners, so no
                    // vertex is shared. This lets the caps carry flat normals and keeps the index
                    // list sequential.
                    meshGeometry.Positions.Add(new Point3D(num10, num11, num12));
                    meshGeometry.Positions.Add(new Point3D(num13, num14, num15));
                    meshGeometry.Positions.Add(new Point3D(num16, num17, num18));
                    meshGeometry.Positions.Add(new Point3D(num13, num14, num15));
                    meshGeometry.Positions.Add(new Point3D(num19, num20, num21));
                    meshGeometry.Positions.Add(new Point3D(num16, num17, num18));
                    Point3D point3D = new Point3D(center.X + radrad * Math.Cos(num4), center.Y + radrad * Math.Sin(num4), center.Z);
                    Point3D point3D2 = new Point3D(center.X + radrad * Math.Cos(num5), center.Y + radrad * Math.Sin(num5), center.Z);
                    // Each normal is the negated offset from the corner's center-circle point, so
                    // it has length radtube and points toward the tube's center line.
                    meshGeometry.Normals.Add(-Point3D.Subtract(new Point3D(num10, num11, num12), point3D));
                    meshGeometry.Normals.Add(-Point3D.Subtract(new Point3D(num13, num14, num15), point3D));
                    meshGeometry.Normals.Add(-Point3D.Subtract(new Point3D(num16, num17, num18), point3D2));
                    meshGeometry.Normals.Add(-Point3D.Subtract(new Point3D(num13, num14, num15), point3D));
                    meshGeometry.Normals.Add(-Point3D.Subtract(new Point3D(num19, num20, num21), point3D2));
                    meshGeometry.Normals.Add(-Point3D.Subtract(new Point3D(num16, num17, num18), point3D2));
                    // The first slice closes the start face with fan triangles to the
                    // center-circle point. All three vertices share one cross-product normal,
                    // giving a flat cap.
                    if (i == 0)
                    {
                        Point3D point3D3 = new Point3D(num10, num11, num12);
                        Point3D point3D4 = new Point3D(num13, num14, num15);
                        meshGeometry.Positions.Add(point3D3);
                        meshGeometry.Positions.Add(point3D4);
                        meshGeometry.Positions.Add(point3D);
                        Vector3D item = Vector3D.CrossProduct(Point3D.Subtract(point3D3, point3D), Point3D.Subtract(point3D4, point3D));
                        meshGeometry.Normals.Add(item);
                        meshGeometry.Normals.Add(item);
                        meshGeometry.Normals.Add(item);
                    }
                    // The last slice caps the end face the same way; when num is 2, both caps come
                    // from the single slice.
                    if (i == num - 2)
                    {
                        Point3D point3D5 = new Point3D(num16, num17, num18);
                        Point3D point3D6 = new Point3D(num19, num20, num21);
                        meshGeometry.Positions.Add(point3D5);
                        meshGeometry.Positions.Add(point3D6);
                        meshGeometry.Positions.Add(point3D2);
                        Vector3D item2 = Vector3D.CrossProduct(Point3D.Subtract(point3D5, point3D2), Point3D.Subtract(point3D6, point3D2));
                        meshGeometry.Normals.Add(item2);
                        meshGeometry.Normals.Add(item2);
                        meshGeometry.Normals.Add(item2);
                    }

                    num7 += num6;
                }
            }

            // Positions are already in triangle order, so the indices simply run from 0 to count -
            // 1. For sweep 90, this is 14 slices × 144 plus 2 caps × 72, which gives 2160.
            int count = meshGeometry.Positions.Count;
            for (int j = 0; j < count; j++)
            {
                meshGeometry.TriangleIndices.Add(j);
            }

            return meshGeometry;
        }
    }
}
