/*
 * Builds a flat-shaded rectangular box as a MeshInfo with six faces. Each face has its own four
 * vertices, two triangles, one outward normal and a patch of a shared texture layout. Faces share
 * no vertices, so each box corner appears three times with different normals, which keeps the
 * edges sharp under lighting.
 */
using System.Windows.Media.Media3D;
using System.Windows;

namespace C1.WPF.C1Chart
{
	// mesh of Prism in form of bock
	internal class BarMesh
	{
		/// <summary>
		/// The center argument is used as the minimum corner p0, not the middle; p1 = p0 + size is
		/// the opposite corner. Each face's triangles (a,b,c) and (a,c,d) are wound so the
		/// right-hand rule gives the stored normal when all sizes are positive. For example, on the
		/// -X face the edges run along +Z and then +Y, and their cross product points along -X.
		/// </summary>
		public static MeshInfo Create(Point3D center, Size3D size)
		{
			MeshInfo info = new MeshInfo();
			Point3D p0 = center;
			Point3D p1 = center;
			p1.Offset(size.X, size.Y, size.Z);

			Point3D[] pts = new Point3D[24];
			int[] inds = new int[36];
			System.Windows.Point[] coords = new System.Windows.Point[24];
			Vector3D[] normals = new Vector3D[24];

			// The texture layout unfolds the box onto a grid size.X + 2*size.Z wide and size.Y +
			// 2*size.Z tall: f1 and f2 split u, f4 and f5 split v. Example: size (2, 4, 1) gives
			// f1 = 0.25, f2 = 0.75, f4 = 1/6 and f5 = 5/6, so the +Z face fills u 0.25..0.75 and v
			// 1/6..5/6.
			double f = 1.0 / (size.X + 2.0 * size.Z);
			double f1 = size.Z * f;
			double f2 = (size.X + size.Z) * f;
			double f3 = 1.0 / (size.Y + 2.0 * size.Z);
			double f4 = size.Z * f3;
			double f5 = (size.Z + size.Y) * f3;

			// On the side faces v is f5 at p0.Y and f4 at p1.Y, so the top of the image lands at
			// the higher Y.
			pts[0] = new Point3D(p0.X, p0.Y, p0.Z);
			pts[1] = new Point3D(p0.X, p0.Y, p1.Z);
			pts[2] = new Point3D(p0.X, p1.Y, p1.Z);
			pts[3] = new Point3D(p0.X, p1.Y, p0.Z);
			inds[0] = 0;
			inds[1] = 1;
			inds[2] = 2;
			inds[3] = 0;
			inds[4] = 2;
			inds[5] = 3;
			coords[0] = new System.Windows.Point(0.0, f5);
			coords[1] = new System.Windows.Point(f1, f5);
			coords[2] = new System.Windows.Point(f1, f4);
			coords[3] = new System.Windows.Point(0.0, f4);

			normals[0] =
			normals[1] =
			normals[2] =
			normals[3] = new Vector3D(-1.0, 0.0, 0.0);

			pts[4] = new Point3D(p0.X, p0.Y, p1.Z);
			pts[5] = new Point3D(p1.X, p0.Y, p1.Z);
			pts[6] = new Point3D(p1.X, p1.Y, p1.Z);
			pts[7] = new Point3D(p0.X, p1.Y, p1.Z);
			inds[6] = 4;
			inds[7] = 5;
			inds[8] = 6;
			inds[9] = 4;
			inds[10] = 6;
			inds[11] = 7;
			coords[4] = new System.Windows.Point(f1, f5);
			coords[5] = new System.Windows.Point(f2, f5);
			coords[6] = new System.Windows.Point(f2, f4);
			coords[7] = new System.Windows.Point(f1, f4);
			normals[4] =
				normals[5] =
				normals[6] =
				normals[7] = new Vector3D(0.0, 0.0, 1.0);

			pts[8] = new Point3D(p1.X, p0.Y, p1.Z);
			pts[9] = new Point3D(p1.X, p0.Y, p0.Z);
			pts[10] = new Point3D(p1.X, p1.Y, p0.Z);
			pts[11] = new Point3D(p1.X, p1.Y, p1.Z);
			inds[12] = 8;
			inds[13] = 9;
			inds[14] = 10;
			inds[15] = 8;
			inds[16] = 10;
			inds[17] = 11;
			coords[8] = new System.Windows.Point(f2, f5);
			coords[9] = new System.Windows.Point(1.0, f5);
			coords[10] = new System.Windows.Point(1.0, f4);
			coords[11] = new System.Windows.Point(f2, f4);
			normals[8] =
				normals[9] =
				normals[10] =
				normals[11] = new Vector3D(1.0, 0.0, 0.0);

			pts[12] = new Point3D(p1.X, p0.Y, p0.Z);
			pts[13] = new Point3D(p0.X, p0.Y, p0.Z);
			pts[14] = new Point3D(p0.X, p1.Y, p0.Z);
			pts[15] = new Point3D(p1.X, p1.Y, p0.Z);
			inds[18] = 12;
			inds[19] = 13;
			inds[20] = 14;
			inds[21] = 12;
			inds[22] = 14;
			inds[23] = 15;
			coords[12] = new System.Windows.Point(1.0, f5);
			coords[13] = new System.Windows.Point(0, f5);
			coords[14] = new System.Windows.Point(0, f4);
			coords[15] = new System.Windows.Point(1.0, f4);
			normals[12] =
				normals[13] =
				normals[14] =
				normals[15] = new Vector3D(0.0, 0.0, -1.0);

			// The -Y face takes the band below the +Z face (v from f5 to 1), and the +Y face
			// further down takes the band above it (v from 0 to f4).
			pts[16] = new Point3D(p0.X, p0.Y, p1.Z);
			pts[17] = new Point3D(p0.X, p0.Y, p0.Z);
			pts[18] = new Point3D(p1.X, p0.Y, p0.Z);
			pts[19] = new Point3D(p1.X, p0.Y, p1.Z);
			inds[24] = 16;
			inds[25] = 17;
			inds[26] = 18;
			inds[27] = 16;
			inds[28] = 18;
			inds[29] = 19;
			coords[16] = new System.Windows.Point(f1, f5);
			coords[17] = new System.Windows.Point(f1, 1.0);
			coords[18] = new System.Windows.Point(f2, 1.0);
			coords[19] = new System.Windows.Point(f2, f5);
			normals[16] =
				normals[17] =
				normals[18] =
				normals[19] = new Vector3D(0.0, -1.0, 0.0);

			pts[20] = new Point3D(p0.X, p1.Y, p1.Z);
			pts[21] = new Point3D(p1.X, p1.Y, p1.Z);
			pts[22] = new Point3D(p1.X, p1.Y, p0.Z);
			pts[23] = new Point3D(p0.X, p1.Y, p0.Z);
			inds[30] = 20;
			inds[31] = 21;
			inds[32] = 22;
			inds[33] = 20;
			inds[34] = 22;
			inds[35] = 23;
			coords[20] = new System.Windows.Point(f1, f4);
			coords[21] = new System.Windows.Point(f2, f4);
			coords[22] = new System.Windows.Point(f2, 0.0);
			coords[23] = new System.Windows.Point(f1, 0.0);
			normals[20] =
				normals[21] =
				normals[22] =
				normals[23] = new Vector3D(0.0, 1.0, 0.0);

			info.Positions = pts;
			info.TriangleIndices = inds;
			info.TextureCoordinates = coords;
			info.Normals = normals;

			return info;
		}
	}
}
