/*
 * Extrudes a 2D outline into a closed prism along Y. The path's bounding box maps its X and Y onto
 * X and Z ranges that start at center and span size, with the caps at center.Y and center.Y +
 * size.Y. The path is sampled at num_interp + 1 equal fractions of its length. Each step between
 * two samples adds one side quad and one fan triangle on each cap, fanned around the two
 * cap-center vertices stored first. Side and cap vertices are stored separately, each with its own
 * normal and texture coordinate.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Create polyhedrons2d like objects
    /// </summary>
    class MeshGenerator
    {
        /// <summary>
        /// Create polyhedron
        /// </summary>
        /// <param name="path">2d path</param>
        /// <param name="center">center</param>
        /// <param name="size">size</param>
        /// <returns>The polyhedron</returns>
        public static MeshInfo CreateMeshInfo(PathGeometry path, Point3D center, Size3D size, int num_interp)
        {
            Point3D origin = Utils3D.GetCenterPoint(center, size); // true center

            double top = center.Y;
            double bottom = center.Y + size.Y;

            MeshInfo mesh = new MeshInfo();
        
            // Four fixed vertices (two cap centers and the first sample at both heights) plus six
            // per step, so num_interp = 10 gives 64. Each step emits four triangles.
            int nPoints = num_interp * 6 + 4;
            Point3D[] points = new Point3D[nPoints];
            Vector3D[] normals = new Vector3D[nPoints];
            Point[] texturePoints = new Point[nPoints];
            int[] indices = new int[num_interp * 4 * 3];

            Point pt1 = new Point();
            Point pt2 = new Point();

            Rect bounds = path.Bounds;
            path.GetPointAtFractionLength(0, out pt1, out pt2);

            // Maps the path's bounding box onto [center.X, center.X + size.X] and [center.Z,
            // center.Z + size.Z]; a point on the box's right edge gets x = center.X + size.X.
            double x = center.X + (pt1.X - bounds.X) / bounds.Width * size.X;
            double z = center.Z + (pt1.Y - bounds.Y) / bounds.Height * size.Z;


            int ii = 0;
            int nIndex = 0;
            normals[nIndex] = Utils3D.negate;
            texturePoints[nIndex] = new Point(0.5, 0.0);
            points[nIndex++] = new Point3D(origin.X, top, origin.Z);
            normals[nIndex] = Utils3D.positive;
            texturePoints[nIndex] = new Point(0.5, 1.0);
            points[nIndex++] = new Point3D(origin.X, bottom, origin.Z);

            Point n2D = Utils.NormalizePoint(pt2);
            double dx = x - origin.X;
            double dz = z - origin.Z;
            double ddd = Math.Sqrt(dx * dx + dz * dz);
            // ddd is the sample's distance from the axis as a fraction of distance + height +
            // distance; distance 1 with size.Y 2 gives 0.25. It sets the v texture coordinate of
            // the rim vertices.
            ddd = ddd / (2 * ddd + size.Y);

            double tx = 0; // offset in
            normals[nIndex] = Utils3D.negate;
            texturePoints[nIndex] = new Point(tx, 1 - (ddd));   
            points[nIndex++] = new Point3D(x, top, z);
            normals[nIndex] = Utils3D.positive;
            texturePoints[nIndex] = new Point(tx, (ddd));
            points[nIndex++] = new Point3D(x, bottom, z);

            for (int i = 0; i < num_interp; i++)
            {
                // Takes sample i + 1 of num_interp. pt2 receives the tangent there, and its
                // normalized X and Y feed the X and Z of the side normals.
                path.GetPointAtFractionLength((double)(i + 1) / num_interp, out pt1, out pt2);
                double xx = center.X + (pt1.X - bounds.X) / bounds.Width * size.X;
                double zz = center.Z + (pt1.Y - bounds.Y) / bounds.Height * size.Z;

                // The previous sample is repeated so the side quad has vertices apart from the cap
                // vertices. Its texture values still use the previous ddd and tx, which are
                // updated only further below.
                normals[nIndex] = new Vector3D(n2D.X,top, n2D.Y);
                texturePoints[nIndex] = new Point(tx, 1 - (ddd));   
                points[nIndex++] = new Point3D(x, top, z);
                normals[nIndex] = new Vector3D(n2D.X, bottom, n2D.Y);
                texturePoints[nIndex] = new Point(tx, (ddd));
                points[nIndex++] = new Point3D(x, bottom, z);

                dx = xx - origin.X;
                dz = zz - origin.Z;
                ddd = Math.Sqrt(dx * dx + dz * dz);
                ddd = ddd / (2 * ddd + size.Y);

                double tx1 = (i + 1.0) / num_interp;
                Point n1D = Utils.NormalizePoint(pt2);
                normals[nIndex] = new Vector3D(n1D.X, bottom, n1D.Y);
                texturePoints[nIndex] = new Point(tx1, ddd); 
                points[nIndex++] = new Point3D(xx, bottom, zz);
                
                normals[nIndex] = new Vector3D(n1D.X, top, n1D.Y);
                texturePoints[nIndex] = new Point(tx1, 1 - (ddd)); 
                points[nIndex++] = new Point3D(xx, top, zz);

                // Side quad: previous top, previous bottom, new bottom and new top, split into two
                // triangles.
                indices[ii++] = nIndex - 4;
                indices[ii++] = nIndex - 3;
                indices[ii++] = nIndex - 2;
                indices[ii++] = nIndex - 4;
                indices[ii++] = nIndex - 2;
                indices[ii++] = nIndex - 1;

                normals[nIndex] = Utils3D.negate;
                texturePoints[nIndex] = new Point(tx1, ddd);
                points[nIndex++] = new Point3D(xx, top, zz); // middle
                normals[nIndex] = Utils3D.positive;
                texturePoints[nIndex] = new Point(tx1, 1 - (ddd));
                points[nIndex++] = new Point3D(xx, bottom, zz);

                // nIndex − 8 and nIndex − 7 are the previous sample's cap vertices: 2 and 3 on the
                // first step, otherwise those added at the end of the previous step. Indices 0 and
                // 1 are the cap centers. For i = 0 this gives triangles (8,0,2) and (3,1,9).
                indices[ii++] = nIndex - 2;
                indices[ii++] = 0;
                indices[ii++] = nIndex - 8;
                indices[ii++] = nIndex - 7;
                indices[ii++] = 1;
                indices[ii++] = nIndex - 1;
                // Carries the new sample, its normal and its u coordinate forward as the previous
                // ones for the next step.
                x = xx;
                z = zz;

                n2D = n1D;
                tx = tx1;
            } 

            mesh.Positions = points;
            mesh.TriangleIndices = indices;
            mesh.TextureCoordinates = texturePoints;
            mesh.Normals = normals;
            return mesh;
        }
    }
}
