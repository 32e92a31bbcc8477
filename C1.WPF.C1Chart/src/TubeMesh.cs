/*
 * Builds a tube of radius r joining two points. It creates a cylinder mesh in a box 2r wide and
 * len tall, centered on the segment's midpoint, then turns it from Utils3D.positive onto the
 * segment direction about that midpoint.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    class TubeMesh
    {
        public static MeshInfo CreateMeshInfo(Point3D origin1, Point3D origin2, double r)
        {
            double xc = origin1.X + 0.5 * (origin2.X - origin1.X);
            double yc = origin1.Y + 0.5 * (origin2.Y - origin1.Y);
            double zc = origin1.Z + 0.5 * (origin2.Z - origin1.Z);
            Point3D c = new Point3D(xc, yc, zc);
            Vector3D normal = Point3D.Subtract(origin2, origin1);
            double dx = origin2.X - origin1.X;
            double dy = origin2.Y - origin1.Y;
            double dz = origin2.Z - origin1.Z;
            double len = Math.Sqrt(dx * dx + dy * dy + dz * dz);
            Point3D p1 = new Point3D(c.X - r, c.Y - len / 2, c.Z - r);

            Size3D size = new Size3D(2 * r, len, 2 * r);
            MeshInfo mesh = CylMesh.CreateEx(p1,size);
            
            // rotate to make a tube
            Vector3D from = Utils3D.positive;
            // AngleBetween returns degrees, which AxisAngleRotation3D also takes. At zero angle no
            // rotation is needed, and the cross-product axis would have zero length.
            double angle = Vector3D.AngleBetween(from, normal);
            
            if (angle != 0)
            {
                Vector3D axis = Vector3D.CrossProduct(from, normal);
                RotateTransform3D rotation = new RotateTransform3D
                    (new AxisAngleRotation3D(axis, angle), c);

                for (int i = 0; i < mesh.Positions.Length; i++)
                {
                    mesh.Positions[i] = rotation.Transform(mesh.Positions[i]);
                }
                // Normals are rotated as vectors, so only their direction changes.
                for (int i = 0; i < mesh.Normals.Length; i++)
                {
                    mesh.Normals[i] = rotation.Transform(mesh.Normals[i]);
                }
            }

            return mesh;
        }
    }
}
