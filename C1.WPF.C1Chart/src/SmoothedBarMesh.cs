/*
 * Builds a box with rounded edges and corners as one MeshInfo. The six flat faces are inset by a
 * rounding radius d from every edge. Eight sphere pieces fill the corners, and twelve quarter
 * cylinders fill the edges: four are built upright with CylMesh, and four each are laid along X
 * and along Z by rotating and shifting an upright one. Every piece is merged with
 * MeshInfo.Combine, with the flat faces added last.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows;

namespace C1.WPF.C1Chart
{
	internal class SmoothedBarMesh
	{
		/// <summary>
		/// As in BarMesh, center is used as the minimum corner p0, and p1 = p0 + size. corner is
		/// clamped to 0..1 and scales d up to half the smallest side. Example: size (2, 4, 1) with
		/// corner 0.5 gives k = 1 and d = 0.25. With corner 0, d is 0 and every rounding piece
		/// collapses to zero size.
		/// </summary>
		public static MeshInfo Create(Point3D center, Size3D size, double corner)
		{
			double k = Math.Min(size.X, Math.Min(size.Y, size.Z));
			if(corner > 1.0) 
				corner = 1.0;
			else if(corner < 0.0)
				corner = 0.0;

			double d = corner * 0.5 * k;

			Point3D p0 = center;
			Point3D p1 = center;
			p1.Offset(size.X, size.Y, size.Z);

			Point3D[] pts = new Point3D[24];
			int[] inds = new int[36];
			System.Windows.Point[] coords = new System.Windows.Point[24];
			Vector3D[] normals = new Vector3D[24];

			double f = 1.0 / (size.X + 2.0 * size.Z);
			double f1 = size.Z * f;
			double f2 = (size.X + size.Z) * f;
			double f3 = 1.0 / (size.Y + 2.0 * size.Z);
			double f4 = size.Z * f3;
			double f5 = (size.Z + size.Y) * f3;

			// Each face keeps its plane but is shrunk by d along both in-plane axes, so it ends
			// where an edge cylinder begins; texture coordinates follow the BarMesh layout.
			pts[0] = new Point3D(p0.X, p0.Y + d, p0.Z + d);
			pts[1] = new Point3D(p0.X, p0.Y + d, p1.Z - d);
			pts[2] = new Point3D(p0.X, p1.Y - d, p1.Z - d);
			pts[3] = new Point3D(p0.X, p1.Y - d, p0.Z + d);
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

			pts[4] = new Point3D(p0.X + d, p0.Y + d, p1.Z);
			pts[5] = new Point3D(p1.X - d, p0.Y + d, p1.Z);
			pts[6] = new Point3D(p1.X - d, p1.Y - d, p1.Z);
			pts[7] = new Point3D(p0.X + d, p1.Y - d, p1.Z);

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

			pts[8] = new Point3D(p1.X, p0.Y + d, p1.Z - d);
			pts[9] = new Point3D(p1.X, p0.Y + d, p0.Z + d);
			pts[10] = new Point3D(p1.X, p1.Y - d, p0.Z + d);
			pts[11] = new Point3D(p1.X, p1.Y - d, p1.Z - d);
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

			pts[12] = new Point3D(p1.X - d, p0.Y + d, p0.Z);
			pts[13] = new Point3D(p0.X + d, p0.Y + d, p0.Z);
			pts[14] = new Point3D(p0.X + d, p1.Y - d, p0.Z);
			pts[15] = new Point3D(p1.X - d, p1.Y - d, p0.Z);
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

			pts[16] = new Point3D(p0.X + d, p0.Y, p1.Z - d);
			pts[17] = new Point3D(p0.X + d, p0.Y, p0.Z + d);
			pts[18] = new Point3D(p1.X - d, p0.Y, p0.Z + d);
			pts[19] = new Point3D(p1.X - d, p0.Y, p1.Z - d);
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

			pts[20] = new Point3D(p0.X + d, p1.Y, p1.Z - d);
			pts[21] = new Point3D(p1.X - d, p1.Y, p1.Z - d);
			pts[22] = new Point3D(p1.X - d, p1.Y, p0.Z + d);
			pts[23] = new Point3D(p0.X + d, p1.Y, p0.Z + d);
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

			MeshInfo info = new MeshInfo();
			info.Positions = pts;
			info.TriangleIndices = inds;
			info.TextureCoordinates = coords;
			info.Normals = normals;

			// Each corner piece fills a cube of side 2d flush with one box corner, placed at p0 or
			// p1 - 2d on each axis, so its centre lies d inside all three adjoining faces. All
			// eight combinations of low and high X, Y and Z appear once, each with its own two
			// angle ranges.
			Size3D innerSize = new Size3D(
				2.0 * d,
				2.0 * d,
				2.0 * d);
			int n = 8, p = 8;
			MeshInfo sphere = SphereMesh.GetMeshInfo(center, innerSize, n, p,
				90.0, 180.0, 180.0, 270.0);
			MeshInfo corners = sphere;

			MeshInfo corn = SphereMesh.GetMeshInfo(new Point3D(p1.X - 2.0 * d, center.Y, center.Z),
				innerSize, n, p, 90.0, 180.0, 90.0, 180.0);
			corners = MeshInfo.Combine(corners, corn);

			corn = SphereMesh.GetMeshInfo(new Point3D(center.X, center.Y, p1.Z - 2.0 * d),
				innerSize, n, p, 90.0, 180.0, 270.0, 360.0);
			corners = MeshInfo.Combine(corners, corn);

			corn = SphereMesh.GetMeshInfo(new Point3D(p1.X - 2.0 * d, center.Y, p1.Z - 2.0 * d),
				innerSize, n, p, 90.0, 180.0, 0.0, 90.0);
			corners = MeshInfo.Combine(corners, corn);

			corn = SphereMesh.GetMeshInfo(new Point3D(center.X, p1.Y - 2.0 * d, center.Z),
				innerSize, n, p, 0.0, 90.0, 180.0, 270.0);
			corners = MeshInfo.Combine(corners, corn);

			corn = SphereMesh.GetMeshInfo(new Point3D(p1.X - 2.0 * d, p1.Y - 2.0 * d, center.Z),
				innerSize, n, p, 0.0, 90.0, 90.0, 180.0);
			corners = MeshInfo.Combine(corners, corn);

			corn = SphereMesh.GetMeshInfo(new Point3D(center.X, p1.Y - 2.0 * d, p1.Z - 2.0 * d),
				innerSize, n, p, 0.0, 90.0, 270.0, 360.0);
			corners = MeshInfo.Combine(corners, corn);

			corn = SphereMesh.GetMeshInfo(new Point3D(p1.X - 2.0 * d, p1.Y - 2.0 * d, p1.Z - 2.0 * d),
				innerSize, n, p, 0.0, 90.0, 0.0, 90.0);
			corners = MeshInfo.Combine(corners, corn);

			// #1
			MeshInfo edge = CylMesh.Create(new Point3D(p1.X - 2.0 * d, center.Y + d, center.Z),
				new Size3D(2.0 * d, size.Y - 2.0 * d, 2.0 * d),
				36, 270.0, 360.0, false);
			// The upright edge just built spans Y from p0.Y + d to p1.Y - d, and its quarter sweep
			// of 36 steps leaves 9. side = false leaves off its caps. CylMesh puts angle a at (cos
			// a, sin a) in X/Z, so 270..360 faces +X and -Z, matching this edge at p1.X and p0.Z.
			corners = MeshInfo.Combine(corners, edge);

			// #2
			edge = CylMesh.Create(new Point3D(center.X, center.Y + d, center.Z),
				new Size3D(2.0 * d, size.Y - 2.0 * d, 2.0 * d),
				36, 180.0, 270.0, false);
			corners = MeshInfo.Combine(corners, edge);

			// #3
			edge = CylMesh.Create(new Point3D(p1.X - 2.0 * d, center.Y + d, p1.Z - 2.0 * d),
				new Size3D(2.0 * d, size.Y - 2.0 * d, 2.0 * d),
				36, 0.0, 90.0, false);
			corners = MeshInfo.Combine(corners, edge);

			// This is the middle of the box; the X- and Z-aligned edge builders work around it and
			// then push each cylinder out to its edge.
			Point3D smallCenter = new Point3D(
				p0.X + 0.5 * size.X,
				p0.Y + 0.5 * size.Y,
				p0.Z + 0.5 * size.Z);

			MeshInfo cyl;
			// 17
			cyl = CreateXLongCyl(smallCenter, size, d, 270.0, 360.0, -1, 1);
			corners = MeshInfo.Combine(corners, cyl);
			// 19
			cyl = CreateXLongCyl(smallCenter, size, d, 90.0, 180.0, 1, -1);
			corners = MeshInfo.Combine(corners, cyl);
			// 21
			cyl = CreateXLongCyl(smallCenter, size, d, 180.0, 270.0, 1, 1);
			corners = MeshInfo.Combine(corners, cyl);
			// 24
			cyl = CreateZLongCyl(smallCenter, size, d, 270.0, 360.0, -1, -1);
			corners = MeshInfo.Combine(corners, cyl);

			// 26
			cyl = CreateZLongCyl(smallCenter, size, d, 0.0, 90.0, -1, 1);
			corners = MeshInfo.Combine(corners, cyl);
			// 27
			cyl = CreateZLongCyl(smallCenter, size, d, 90.0, 180.0, 1, 1);
			corners = MeshInfo.Combine(corners, cyl);
			// 28
			cyl = CreateZLongCyl(smallCenter, size, d, 180.0, 270.0, 1, -1);
			corners = MeshInfo.Combine(corners, cyl);
			// 30
			cyl = CreateXLongCyl(smallCenter, size, d, 0.0, 90.0, -1, -1);
			corners = MeshInfo.Combine(corners, cyl);

			// #9
			edge = CylMesh.Create(new Point3D(center.X, center.Y + d, p1.Z - 2.0 * d),
				new Size3D(2.0 * d, size.Y - 2.0 * d, 2.0 * d),
				36, 90.0, 180.0, false);
			corners = MeshInfo.Combine(corners, edge);
			// The flat faces are merged after every rounding piece.
			corners = MeshInfo.Combine(corners, info);

			return corners;
		}

		/// <summary>
		/// Makes an X-aligned quarter cylinder of radius diameter (the callers pass d) and length
		/// size.X - 2*diameter. It is built upright and centred on center, then turned 90 degrees
		/// about Z through center. That sends its axis along X and arc angle a to the direction (0,
		/// cos a, sin a). Example: arc 270..360 faces +Y and -Z, matching koef1 = -1 (moved to the
		/// top) and koef2 = 1 (moved toward -Z) in call 17.
		/// </summary>
		static MeshInfo CreateXLongCyl(Point3D center, Size3D size, double diameter, double a0, double a1,
			int koef1, int koef2)
		{
			MeshInfo cyl = CylMesh.Create(
				new Point3D(center.X - diameter, center.Y - 0.5 * size.X + diameter, center.Z - diameter),
				new Size3D(2.0 * diameter, size.X - 2.0 * diameter, 2.0 * diameter),
				36, a0, a1, false);
			RotateTransform3D trans = new RotateTransform3D(
				new AxisAngleRotation3D(
					new Vector3D(0.0, 0.0, 1.0), 90.0),
				center);
			cyl.Transform(trans.Value);

			// The rotation must come first, since it pivots about center, which is the cylinder's
			// middle only before this shift of ±(0.5*size - diameter).
			Matrix3D mat = new Matrix3D();
			mat.OffsetY = koef1 * (-0.5 * size.Y + diameter);
			mat.OffsetZ = koef2 * (-0.5 * size.Z + diameter);
			cyl.Transform(mat);
			return cyl;
		}

		/// <summary>
		/// Follows the same scheme along Z: the upright cylinder of length size.Z - 2*diameter is
		/// turned 90 degrees about X. That sends its axis to +Z and angle a to (cos a, -sin a, 0),
		/// and a koef of -1 shifts it to the positive side. Example: arc 270..360 faces +X and +Y,
		/// matching koef1 = koef2 = -1 in call 24.
		/// </summary>
		static MeshInfo CreateZLongCyl(Point3D center, Size3D size, double diameter, double a0, double a1,
			int koef1, int koef2)
		{
			MeshInfo cyl = CylMesh.Create(
				new Point3D(center.X - diameter, center.Y - 0.5 * size.Z + diameter, center.Z - diameter),
				new Size3D(2.0 * diameter, size.Z - 2.0 * diameter, 2.0 * diameter),
				36, a0, a1, false);
			RotateTransform3D trans = new RotateTransform3D(
				new AxisAngleRotation3D(
					new Vector3D(1.0, 0.0, 0.0), 90.0),
				center);
			cyl.Transform(trans.Value);

			Matrix3D mat = new Matrix3D();
			mat.OffsetX = koef1 * (-0.5 * size.X + diameter);
			mat.OffsetY = koef2 * (-0.5 * size.Y + diameter);
			cyl.Transform(mat);
			return cyl;
		}
	}
}
