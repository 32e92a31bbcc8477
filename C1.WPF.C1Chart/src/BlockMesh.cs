/*
 * Builds closed six-sided block meshes from eight corner points, and from chart segments through
 * two wrappers. BlockMesh.GetMeshInfo takes the corners as two quads, 0–3 and 4–7, with corner k
 * of the second quad joined by an edge to corner k of the first, and returns 12 triangles.
 * AreaBlockMesh and RibbonBlockMesh only compute those eight corners and hand them to it. They
 * build the corners from their data points, a depth offset w along Z and, for areas, baseline
 * values. No normals are set, and texture coordinates keep their default value.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Create polyhedrons like objects
    /// </summary>
    class BlockMesh
    {
        static public MeshInfo GetMeshInfo(Point3D[] points)
        {
            // Exactly eight corners are required; any other count throws before anything is
            // allocated.
            if (points.Length != 8)
            {
                throw new ArgumentException("Array must have 8 points.");
            }
            int nPoints = 3 * 8;

            Point3D[] pp = new Point3D[nPoints];
            int[] ii = new int[36];

            // Every corner is stored three times, at k, k+8 and k+16, so each of the three faces
            // meeting at a corner gets a vertex of its own and no two faces share a vertex.
            for (int i = 0; i < nPoints; i++)
            {
                pp[i] = points[i % 8];
            }

            // Copy 0 (indices 0–7) carries the two quads given directly, corners 0,1,2,3 and
            // 4,5,6,7, two triangles each.
            ii[0] = 0;
            ii[1] = 2;
            ii[2] = 1;
            ii[3] = 0;
            ii[4] = 3;
            ii[5] = 2;

            ii[6] = 4;
            ii[7] = 5;
            ii[8] = 6;
            ii[9] = 4;
            ii[10] = 6;
            ii[11] = 7;

            // Copy 1 (8–15) carries the faces through corners 0,3,4,7 (8→0, 12→4, 11→3, 15→7) and
            // 1,2,5,6.
            ii[12] = 8;
            ii[13] = 12;
            ii[14] = 11;
            ii[15] = 12;
            ii[16] = 15;
            ii[17] = 11;

            ii[18] = 9;
            ii[19] = 10;
            ii[20] = 13;
            ii[21] = 13;
            ii[22] = 10;
            ii[23] = 14;

            // Copy 2 (16–23) carries the faces through corners 0,1,4,5 and 2,3,6,7, completing six
            // faces and 36 indices.
            ii[24] = 16;
            ii[25] = 21;
            ii[26] = 20;
            ii[27] = 16;
            ii[28] = 17;
            ii[29] = 21;

            ii[30] = 18;
            ii[31] = 19;
            ii[32] = 23;
            ii[33] = 18;
            ii[34] = 23;
            ii[35] = 22;

            MeshInfo info = new MeshInfo();
            info.Positions = pp;
            // uv is left with every entry at (0,0).
            Point[] uv = new Point[nPoints];
            info.TriangleIndices = ii;
            info.TextureCoordinates = uv;
            return info;
        }
    }

    /// <summary>
    /// Turns a segment of an area series into a block, widening each point by ±w along Z.
    /// </summary>
    class AreaBlockMesh
    {
        /// <summary>
        /// p4 and p3 give corners 0–3 and p2 and p1 the opposite quad 4–7, so p4 is joined to p2
        /// and p3 to p1. Each point yields a −w and a +w corner.
        /// </summary>
        public static MeshInfo GetMeshInfo(Point3D p1, Point3D p2, Point3D p3, Point3D p4, double w, bool isVertical)
        {
            Point3D[] pp = new Point3D[] 
            {
                new Point3D(p4.X, p4.Y, p4.Z - w),
                new Point3D(p4.X, p4.Y, p4.Z + w),
                new Point3D(p3.X, p3.Y, p3.Z + w),
                new Point3D(p3.X, p3.Y, p3.Z - w),
                new Point3D(p2.X, p2.Y, p2.Z - w),
                new Point3D(p2.X, p2.Y, p2.Z + w),
                new Point3D(p1.X, p1.Y, p1.Z + w),
                new Point3D(p1.X, p1.Y, p1.Z - w)
            };
            return BlockMesh.GetMeshInfo(pp);
        }

        /// <summary>
        /// Builds a block between data points p1, p2 and baseline values x1, x2. The baseline
        /// replaces X when isVertical is set and Y otherwise.
        /// </summary>
        public static MeshInfo GetMeshInfo(Point3D p1, Point3D p2, double x1, double x2, double w, bool isVertical)
        {
            if (isVertical)
            {
                // Swapping keeps p1 the point with the larger Y and moves its baseline with it, so
                // the corner order handed to BlockMesh does not depend on the order of the inputs.
                if (p1.Y < p2.Y)
                {
                    Point3D pp = p1;
                    p1 = p2;
                    p2 = pp;

                    double qq = x1;
                    x1 = x2;
                    x2 = qq;
                }
                Point3D[] pp1 = new Point3D[] 
                {
                    new Point3D(x1, p1.Y, p1.Z - w),
                    new Point3D(x1, p1.Y, p1.Z + w),
                    new Point3D(x2, p2.Y, p2.Z + w),
                    new Point3D(x2, p2.Y, p2.Z - w),
                    new Point3D(p1.X, p1.Y, p1.Z - w),
                    new Point3D(p1.X, p1.Y, p1.Z + w),
                    new Point3D(p2.X, p2.Y, p2.Z + w),
                    new Point3D(p2.X, p2.Y, p2.Z - w)
                };
                return BlockMesh.GetMeshInfo(pp1);
            }
            else
            {
                // Orders the points so p1 has the smaller X, carrying the baselines along.
                if (p1.X > p2.X)
                {
                    Point3D pp = p1;
                    p1 = p2;
                    p2 = pp;
                    double qq = x1;
                    x1 = x2;
                    x2 = qq;
                }
                // If a baseline lies above its data point, the two Y values are exchanged so
                // corners 0–3 always hold the lower Y. For example, p1.Y = 2 and x1 = 5 become x1
                // = 2 and p1.Y = 5. p1 is a local copy of a struct, so the caller's point is
                // unchanged.
                if (x1 > p1.Y)
                {
                    double tmp = x1;
                    x1 = p1.Y;
                    p1.Y = tmp;
                }
                if (x2 > p2.Y)
                {
                    double tmp = x2;
                    x2 = p2.Y;
                    p2.Y = tmp;
                }
                Point3D[] pp1 = new Point3D[] 
                {
                    new Point3D(p1.X, x1, p1.Z - w),
                    new Point3D(p1.X, x1, p1.Z + w),
                    new Point3D(p2.X, x2, p2.Z + w),
                    new Point3D(p2.X, x2, p2.Z - w),
                    new Point3D(p1.X, p1.Y, p1.Z - w),
                    new Point3D(p1.X, p1.Y, p1.Z + w),
                    new Point3D(p2.X, p2.Y, p2.Z + w),
                    new Point3D(p2.X, p2.Y, p2.Z - w)
                };
                return BlockMesh.GetMeshInfo(pp1);
            }
        }
    }
    /// <summary>
    /// Thickens the segment p1–p2 into a block of ±l in Y and ±w in Z around each point, after
    /// ordering the points by X so p1 is the left one.
    /// </summary>
    class RibbonBlockMesh
    {
        public static MeshInfo GetMeshInfo(Point3D p1, Point3D p2, double l, double w)
        {
            if (p1.X > p2.X)
            {
                Point3D p = p1;
                p1 = p2;
                p2 = p;

            }
            Point3D[] pp = new Point3D[] 
            {
                new Point3D(p1.X, p1.Y - l, p1.Z - w),
                new Point3D(p1.X, p1.Y - l, p1.Z + w),
                new Point3D(p2.X, p2.Y - l, p2.Z + w),
                new Point3D(p2.X, p2.Y - l, p2.Z - w),
                new Point3D(p1.X, p1.Y + l, p1.Z - w),
                new Point3D(p1.X, p1.Y + l, p1.Z + w),
                new Point3D(p2.X, p2.Y + l, p2.Z + w),
                new Point3D(p2.X, p2.Y + l, p2.Z - w)
            };
            return BlockMesh.GetMeshInfo(pp);
        }
    }
}
