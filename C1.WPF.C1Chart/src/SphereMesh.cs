/*
 * Builds ellipsoid surface meshes, or a patch of one between given angles, as a grid of vertices
 * with normals and texture coordinates. The general GetMeshInfo samples rows from startPhi to
 * endPhi, the angle from the Y axis, and columns from startAngle to endAngle, the angle around Y,
 * all in degrees. It then joins neighbouring grid points into two triangles per cell. The other
 * overloads pass the full 0–180 and 0–360 ranges and, unless given, 30 steps each.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    internal class SphereMesh
    {
        static int NStep = 30;
        static int MStep = 30;

        public static MeshInfo GetMeshInfo(Point3D origin, Size3D size, int nSteps, int mSteps, double startPhi, double endPhi, double startAngle, double endAngle)
        {
            MeshInfo res = new MeshInfo();
            // The radii are half of size along each axis, and the grid is offset to the box center
            // o.
            Point3D o = Utils3D.GetCenterPoint(origin,size);
            Size3D sizeHalf = new Size3D(0.5 * size.X, 0.5 * size.Y, 0.5 * size.Z);
            MeshGeometry3D m = new MeshGeometry3D();
            double dPhi = Math.PI / 180 * (endAngle - startAngle) / nSteps;
            double dTeta = Math.PI / 180 * (endPhi - startPhi) / mSteps;
            // One extra row and column close the range: 30 × 30 steps give 31 × 31 = 961 vertices
            // and 1800 triangles. For a full turn the last column repeats the first column's
            // positions but gets u = 1 instead of 0, so the texture wraps without a jump.
            int nPoints = (mSteps + 1) * (nSteps + 1);
            int nTriangles = mSteps * nSteps * 2;
            Point3D[] pp = new Point3D[nPoints];
            int[] index = new int[3 * nTriangles];
            Point[] textureMap = new Point[nPoints];
            Vector3D[] normals = new Vector3D[nPoints];

            int n = 0;
            int ii = 0;
            for (int j = 0; j <= mSteps; j++)
            {
                double phi = startPhi * Math.PI / 180 + j * dTeta;
                for (int i = 0; i <= nSteps; i++)
                {
                    double teta = Math.PI / 180 * startAngle + i * dPhi;
                    Point3D p = CreatePoint(teta, phi, sizeHalf);
                    p.Offset(o.X, o.Y, o.Z);

                    pp[n] = p;
                    // The normal is the point before the offset: the direction from the center,
                    // scaled by the radii.
                    normals[n] = CreateVector(teta, phi, sizeHalf);
                    textureMap[n++] = CreateTexturePoint(teta, phi);
                }
            }

            for (int j = 0; j < mSteps; j++)
            {
                for (int i = 0; i < nSteps; i++)
                {
                    int i0 = (i);
                    int i1 = (i + 1);
                    // d0 and d1 start rows j and j + 1 in the row-major vertex array. With nSteps
                    // = 30, cell i = 2, j = 1 uses 33, 64, 34 and 34, 64, 65.
                    int d0 = j * (nSteps + 1);
                    int d1 = (j + 1) * (nSteps + 1);

                    index[ii++] = (i0 + d0);
                    index[ii++] = (i0 + d1);
                    index[ii++] = (i1 + d0);

                    index[ii++] = (i1 + d0);
                    index[ii++] = (i0 + d1);
                    index[ii++] = (i1 + d1);
                }
            }

            res.Positions = pp;
            res.TriangleIndices = index;
            res.TextureCoordinates = textureMap;
            res.Normals = normals;
            return res;
        }

        /// <summary>
        /// Create sphere
        /// </summary>
        /// <param name="origin">center</param>
        /// <param name="size">size</param>
        /// <returns>The polyhedron</returns>
        public static MeshInfo GetMeshInfo(Point3D origin, Size3D size)
        {
            return SphereMesh.GetMeshInfo(origin,size,NStep,MStep, 0, 180, 0, 360);
        }
        public static MeshGeometry3D GetMesh(Point3D origin, Size3D size)
        {
            return SphereMesh.GetMeshInfo(origin, size, NStep, MStep, 0, 180, 0, 360).ToGeometry();
        }
        public static MeshGeometry3D GetMesh(Point3D origin, Size3D size, int nSteps, int mSteps)
        {
            return SphereMesh.GetMeshInfo(origin, size, nSteps, mSteps, 0, 180, 0, 360).ToGeometry();
        }
        /// <summary>
        /// The first argument turns around Y and the second is measured from +Y, so a second
        /// argument of 0 gives (0, size.Y, 0).
        /// </summary>
        private static Point3D CreatePoint(double phi, double teta, Size3D size)
        {
            double x = size.X * Math.Sin(phi) * Math.Sin(teta);
            double y = size.Y * Math.Cos(teta);
            double z = size.Z * Math.Cos(phi) * Math.Sin(teta);
            return new Point3D(x, y, z);
        }
        private static Vector3D CreateVector(double phi, double teta, Size3D size)
        {
            return (Vector3D)CreatePoint(phi, teta, size);
        }
        /// <summary>
        /// u is the angle around Y over a full turn and v the angle from +Y over a half turn, so
        /// the full sphere fills [0,1] × [0,1].
        /// </summary>
        private static Point CreateTexturePoint(double phi, double teta)
        {
            double x = (phi) / (2 * Math.PI);
            double y = (teta) / Math.PI;
            return new Point(x, y);
        }
    }
}
