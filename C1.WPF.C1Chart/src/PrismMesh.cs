/*
 * Builds a faceted elliptical prism around the Y axis directly as a WPF MeshGeometry3D, with fan
 * caps at both ends. Each facet gets its own four side vertices sharing one normal, so lighting
 * shows flat faces, and two more vertices per step carry the cap normals. The loop carries the
 * previous ring point and its texture u and v values from one step to the next.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows;

namespace C1.WPF.C1Chart
{
	internal class PrismMesh
	{
		const int steps = 48;

		public static MeshGeometry3D Create(Point3D location, Size3D size)
		{
			return Create(location, size, steps);
		}

		/// <summary>
		/// The steps parameter hides the class constant of the same name. The buffers are filled
		/// exactly: 6 vertices and 12 indices per step plus the two cap centres, so 48 steps give
		/// 290 vertices and 576 indices.
		/// </summary>
		public static MeshGeometry3D Create(Point3D location, Size3D size, int steps)
		{
			double height = size.Y;
			double rad_x = 0.5 * size.X;
			double rad_z = 0.5 * size.Z;
			Point3D center = new Point3D(location.X + size.X * 0.5,
				location.Y + size.Y * 0.5, location.Z + size.Z * 0.5);
			MeshGeometry3D info = new MeshGeometry3D();
			int nPt = steps * 6 + 2;
			int nInd = steps * 4 * 3;
			Point3D[] pts = new Point3D[nPt];
			int[] inds = new int[nInd];
			System.Windows.Point[] coords = new System.Windows.Point[nPt];
			Vector3D[] normals = new Vector3D[nPt];

			// create points
			double z = height * 0.5;
			int iPt = 0;
			int iInd = 0;
			Vector3D nUp = new Vector3D(0.0, 1.0, 0.0);
			Vector3D nBottom = new Vector3D(0.0, -1.0, 0.0);
			pts[iPt] = new Point3D(center.X, center.Y - z, center.Z);
			coords[iPt] = new System.Windows.Point(0.5, 1.0);
			normals[iPt++] = nBottom;
			pts[iPt] = new Point3D(center.X, center.Y + z, center.Z);
			coords[iPt] = new System.Windows.Point(0.5, 0.0);
			normals[iPt++] = nUp;

			// The ring starts at angle 0, the +X point, and snPrev matches sn there because that
			// point lies rad_x from the axis.
			Point3D ptLowPrev = new Point3D(center.X + rad_x, center.Y - z, center.Z);
			Point3D ptHiPrev = new Point3D(center.X + rad_x, center.Y + z, center.Z);
			Point3D ptLow, ptHi;
			double sn, snPrev = rad_x / (2.0 * rad_x + height);
			double wPrev = 0.0;
			for (int i = 1; i <= steps; i++)
			{
				// Angles run from 2π/steps up to 2π, so the final step ends back on the starting
				// point and closes the ring.
				double angle = 2.0 * Math.PI * i / steps;
				double x = center.X + rad_x * Math.Cos(angle);
				double y = center.Z + rad_z * Math.Sin(angle);
				double dx = x - center.X;
				double dy = y - center.Z;
				sn = Math.Sqrt(dx * dx + dy * dy);
				sn = sn / (2.0 * sn + height);
				double w = (double)i / (double)steps;
				ptLow = new Point3D(x, center.Y - z, y);
				// The facet normal points from the axis to the midpoint of the facet's lower edge.
				// Example: with 4 steps and radius 1, step 1 runs from (1, 0) to (0, 1) in X/Z and
				// gets the normal (0.5, 0, 0.5).
				Vector3D nSide = new Vector3D(0.5 * (ptLowPrev.X + x) - center.X, 0.0, 0.5 * (ptLowPrev.Z + y) - center.Z);
				pts[iPt] = ptLowPrev;
				coords[iPt] = new System.Windows.Point(wPrev, 1.0 - snPrev);
				normals[iPt++] = nSide;
				// ptLowPrev is advanced only after its old value was used for the normal and
				// stored; Point3D is a struct, so the stored copy keeps the old position.
				ptLowPrev.X = x;
				ptLowPrev.Z = y;
				pts[iPt] = ptHiPrev;
				coords[iPt] = new System.Windows.Point(wPrev, snPrev);
				normals[iPt++] = nSide;
				ptHi = new Point3D(x, center.Y + z, y);
				pts[iPt] = ptLow;
				coords[iPt] = new System.Windows.Point(w, 1.0 - sn);
				normals[iPt++] = nSide;
				pts[iPt] = ptHi;
				coords[iPt] = new System.Windows.Point(w, sn);
				normals[iPt++] = nSide;
				// iPt-4 and iPt-3 are the facet's previous low and high vertices, and iPt-2 and
				// iPt-1 its current ones.
				inds[iInd++] = iPt - 4;
				inds[iInd++] = iPt - 3;
				inds[iInd++] = iPt - 1;
				inds[iInd++] = iPt - 4;
				inds[iInd++] = iPt - 1;
				inds[iInd++] = iPt - 2;

				pts[iPt] = ptLow;
				coords[iPt] = new System.Windows.Point(w, 1.0 - sn);
				normals[iPt++] = nBottom;
				pts[iPt] = ptHi;
				coords[iPt] = new System.Windows.Point(w, sn);
				normals[iPt++] = nUp;
				if (i > 1)
				{
					inds[iInd++] = 0;
					// The previous step's cap vertices lie eight and seven back, past this step's
					// six new vertices. On step 1 the last step's cap vertices (nPt-2, nPt-1) take
					// their place; they sit at angle 2π, the same spot as the ring's start.
					inds[iInd++] = iPt - 8;
					inds[iInd++] = iPt - 2;
					inds[iInd++] = 1;
					inds[iInd++] = iPt - 1;
					inds[iInd++] = iPt - 7;
				}
				else
				{
					inds[iInd++] = 0;
					inds[iInd++] = nPt - 2;
					inds[iInd++] = iPt - 2;
					inds[iInd++] = 1;
					inds[iInd++] = iPt - 1;
					inds[iInd++] = nPt - 1;
				}
				ptHiPrev = ptHi;
				snPrev = sn;
				wPrev = w;
			}

			info.Positions = new Point3DCollection(pts);
			info.TriangleIndices = new Int32Collection(inds);
			info.TextureCoordinates = new PointCollection(coords);
			info.Normals = new Vector3DCollection(normals);
			return info;
		}

		/// <summary>
		/// Returns the inward vector from the ellipse point midway between a0 and a1, taken as
		/// radians, to cent.
		/// </summary>
		private static Vector3D CalculateNormal(Point3D cent, double a0, double a1, double radX, double radZ)
		{
			double a = 0.5 * (a0 + a1);
			double x = cent.X + radX * Math.Cos(a);
			double z = cent.Z + radZ * Math.Sin(a);
			return Point3D.Subtract(cent, new Point3D(x, cent.Y, z));
		}
	}
}
