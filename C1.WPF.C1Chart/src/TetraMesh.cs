/*
 * Builds tetrahedron meshes sized from a box, and reshapes meshes by radius. TetraMesh.GetMeshInfo
 * gives a regular tetrahedron with its apex up and its centroid at the box center. TwoTetraMesh
 * joins it with a copy turned upside down. SqueezeMeshTransform scales each vertex's distance from
 * the vertical center axis by a factor that varies linearly with height, changing the positions in
 * place.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    internal class TetraMesh
    {
        /// <summary>
        /// Create tetrahedron
        /// </summary>
        /// <param name="origin">center of mass</param>
        /// <param name="size">size</param>
        /// <returns>The polyhedron</returns>
        public static MeshGeometry3D GetMesh(Point3D origin, Size3D size)
        {
            return TetraMesh.GetMeshInfo(origin, size).ToGeometry();
        }
        public static MeshInfo GetMeshInfo(Point3D origin, Size3D size)
        {
            MeshInfo res = new MeshInfo();
            // s is half the mean box side and the apex's distance above the center. The base lies
            // h = s/3 below, which puts the centroid, a quarter of the height above the base,
            // exactly at org. A 3×3×3 box gives s = 1.5 and h = 0.5.
            double s = (size.X + size.Y + size.Z) / 6;
            Point3D[] p = new Point3D[4];
            double h = s / 3;
            // r is the full height. A regular tetrahedron of height r has edge a = r·√(3/2) =
            // 3r/√6, and b is the height of its base triangle; r = 2 gives a ≈ 2.449 and b ≈
            // 2.121.
            double r = (h + s);
            double a = 3 * r / Math.Sqrt(6);
            double b = a * Math.Sqrt(3) / 2;
            Point3D org = Utils3D.GetCenterPoint(origin, size);

            // The base vertices sit 2b/3 and b/3 from the base's center along Z, which puts that
            // center on the axis under the apex.
            p[0] = new Point3D(org.X, org.Y + s, org.Z);
            p[1] = new Point3D(org.X, org.Y - h, org.Z + 2 * b / 3);
            p[2] = new Point3D(org.X - a / 2, org.Y - h, org.Z - b / 3);
            p[3] = new Point3D(org.X + a / 2, org.Y - h, org.Z - b / 3);

            // Each of the four faces gets three vertices of its own so its normal stays flat; the
            // vertex and index counts are both 12.
            int nVertices = 3 * 4;
            int nInd = nVertices;
            Point3D[] pp = new Point3D[nVertices];
            Vector3D[] normals = new Vector3D[nVertices];
            int[] indices = new int[nInd];
            Point[] uv = new Point[nVertices];

            Vector3D normal;

            // Each face normal is the cross product of two edges from a shared corner. For this
            // face p2 lies at negative X and the normal's X is negative, pointing away from the
            // solid; the index order 0, 2, 1 winds the same way.
            normal = Vector3D.CrossProduct(Point3D.Subtract(p[2], p[0]), Point3D.Subtract(p[1], p[0]));
            pp[0] = p[0]; pp[1] = p[1]; pp[2] = p[2];
            indices[0] = 0; indices[1] = 2; indices[2] = 1;
            uv[0] = new Point(0, 0); uv[1] = new Point(0, 1); uv[2] = new Point(0.5, 0.5);
            normals[0] = normals[1] = normals[2] = normal;

            normal = Vector3D.CrossProduct(Point3D.Subtract(p[1], p[0]), Point3D.Subtract(p[3], p[0]));
            pp[3] = p[0]; pp[4] = p[1]; pp[5] = p[3];
            indices[3] = 3; indices[4] = 4; indices[5] = 5;
            uv[3] = new Point(1, 0); uv[4] = new Point(1, 1);uv[5] = new Point(0.5, 0.5);
            normals[3] = normals[4] = normals[5] = normal;

            normal = Vector3D.CrossProduct(Point3D.Subtract(p[3], p[0]), Point3D.Subtract(p[2], p[0]));
            pp[6] = p[0]; pp[7] = p[2]; pp[8] = p[3];
            indices[6] = 6; indices[7] = 8; indices[8] = 7;
            uv[6] = new Point(0, 0); uv[7] = new Point(0.5, 0.5);uv[8] = new Point(1, 0);
            normals[6] = normals[7] = normals[8] = normal;

            normal = Vector3D.CrossProduct(Point3D.Subtract(p[2], p[1]), Point3D.Subtract(p[3], p[1]));
            pp[9] = p[1]; pp[10] = p[2]; pp[11] = p[3];
            indices[9] = 9; indices[10] = 10; indices[11] = 11;
            uv[9] = new Point(0, 1); uv[10] = new Point(0.5, 0.5);uv[11] = new Point(1, 1);
            normals[9] = normals[10] = normals[11] = normal;
            res.Positions = pp;
            res.TriangleIndices = indices;
            res.TextureCoordinates = uv;
            res.Normals = normals;
            return res;
        }
    }

    internal class TwoTetraMesh
    {
        /// <summary>
        /// Two separate MeshInfo instances are needed because the second one's arrays are rotated
        /// in place.
        /// </summary>
        public static MeshGeometry3D GetMesh(Point3D origin, Size3D size)
        {
            MeshInfo middle1 = TetraMesh.GetMeshInfo(origin, size);
            MeshInfo middle2 = TetraMesh.GetMeshInfo(origin, size);

            Point3D c0 = Utils3D.GetCenterPoint(origin, size);
            // A half turn about the X axis through the center flips Y and Z, so the copy's apex
            // points down. The vector overload of Transform applies only the rotation to the
            // normals.
            RotateTransform3D r0 = new RotateTransform3D(
              new AxisAngleRotation3D(new Vector3D(1, 0, 0),
              180), c0);
            for (int i = 0; i < middle2.Positions.Length; i++)
            {
                middle2.Positions[i] = r0.Transform(middle2.Positions[i]);
            }
            for (int i = 0; i < middle2.Normals.Length; i++)
            {
                middle2.Normals[i] = r0.Transform(middle2.Normals[i]);
            }
            return MeshInfo.Combine(middle1, middle2).ToGeometry();

        }
    }

    /// <summary>
    /// Implements ITransformMesh by applying the stored radius factors to the mesh.
    /// </summary>
    internal class SqueezeMeshTransform : ITransformMesh
    {
        private double _rTop;
        private double _rBottom;

        public SqueezeMeshTransform(double rTop, double rBottom)
        {
            _rTop = rTop;
            _rBottom = rBottom;
        }

        #region ITransformMesh Members

        public void TransformMesh(MeshGeometry3D mesh)
        {
            TransformMesh(mesh, _rTop, _rBottom);
        }
        #endregion
        /// <summary>
        /// Does nothing for a null mesh. Bounds are read once, so every vertex uses the original
        /// box and center.
        /// </summary>
        public static void TransformMesh(MeshGeometry3D mesh, double rTop, double rBottom)
        {
            if (mesh == null)
                return;
            Rect3D range = mesh.Bounds;
            Point3D center = Utils3D.GetCenterPoint(range);

            Point3DCollection pp = mesh.Positions;
            Vector3DCollection nn = mesh.Normals;
            int n = pp.Count;
            for (int i = 0; i < n; i++)
            {			
                Point3D p = pp[i];
                // The factor is rTop at the lowest Y and rBottom at the highest, linear in
                // between. rTop = 0 and rBottom = 1 give 0.5 at mid-height, halving the point's
                // distance from the axis.
                double r = rTop + (rBottom - rTop) * (p.Y - range.Y) / range.SizeY;
                double x = p.X - center.X;
                double z = p.Z - center.Z;
                // Going to polar form and back keeps the angle around the axis and scales only the
                // radius; Y is untouched.
                double phi = Math.Atan2(z, x);
                double rr = Math.Sqrt(x * x + z * z) * r;
                p.X = center.X + rr * Math.Cos(phi);
                p.Z = center.Z + rr * Math.Sin(phi);

                // Point3D is a struct, so the changed copy has to be written back to the
                // collection.
                pp[i] = p;
            }
        }
   }
}
