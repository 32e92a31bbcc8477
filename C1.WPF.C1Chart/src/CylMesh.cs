/*
 * Builds an elliptical cylinder, or an arc slice of one, around the Y axis as a MeshInfo, with
 * optional fan caps at both ends. Create does the work, and CreateEx and the two MeshGeometry3D
 * overloads call it with a full 0 to 360 degree sweep and caps on. Each step along the arc emits
 * four vertices: a low and high pair with a radial normal for the smooth side, then a duplicate
 * pair with down and up normals for the caps.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows;

namespace C1.WPF.C1Chart
{
	internal class CylMesh
	{
		const int defSteps = 48;

		public static MeshInfo CreateEx(Point3D location, Size3D size)
		{
			return Create(location, size, defSteps, 0.0, 360.0, true);
		}
		public static MeshInfo Create(Point3D location, Size3D size, int steps,
			double a0, double a1, bool side)
		{
			MeshInfo info = new MeshInfo();

			// The step count is scaled by the arc fraction and truncated: 36 steps over 270..360
			// gives 9. A sweep too short for one step gives 0, leaving only the two cap centres
			// and no triangles.
			steps = (int)(steps * (a1 - a0) / 360.0);

			double height = size.Y;
			double rad_x = 0.5 * size.X;
			double rad_z = 0.5 * size.Z;
			Point3D center = new Point3D(location.X + size.X * 0.5,
				location.Y + size.Y * 0.5, location.Z + size.Z * 0.5);
			// Vertex 0 is the bottom cap centre and vertex 1 the top one, followed by four
			// vertices per step.
			int nPt = steps * 4 + 2;
			int nInd = steps * 4 * 3;
			Point3D[] pts = new Point3D[nPt];
			int[] inds = new int[nInd];
			System.Windows.Point[] coords = new System.Windows.Point[nPt];
			Vector3D[] normals = new Vector3D[nPt];
			// Holds four points per step (previous low, current low, previous high, current high);
			// step 0 takes the last step's points as its previous ones.
			Point3D[] sidePoints = new Point3D[steps * 4];

			// create points
			double z = height * 0.5;
			int iPt = 0;
			int iInd = 0;
			int iSide = 0;
			Vector3D nUp = new Vector3D(0.0, 1.0, 0.0);
			Vector3D nBottom = new Vector3D(0.0, -1.0, 0.0);
			pts[iPt] = new Point3D(center.X, center.Y - z, center.Z);
			coords[iPt] = new System.Windows.Point(0.5, 1.0);
			normals[iPt++] = nBottom;
			pts[iPt] = new Point3D(center.X, center.Y + z, center.Z);
			coords[iPt] = new System.Windows.Point(0.5, 0.0);
			normals[iPt++] = nUp;

			Point3D ptLow, ptHi;
			Vector3D nSide;
			double x, y, sn, k;
			for (int i = 0; i < steps; i++)
			{
				// Angles are in degrees and spread over steps - 1 gaps, so the last step lands
				// exactly on a1. For a full circle the last ring coincides with the first, which
				// closes the side without an extra quad. Math.Max keeps a one-step call from
				// dividing by zero, and y holds the Z coordinate on the ellipse.
				double angle = (a0 + i * (a1 - a0) / Math.Max(steps - 1, 1)) * Math.PI / 180.0;
				x = center.X + rad_x * Math.Cos(angle);
				y = center.Z + rad_z * Math.Sin(angle);
				double dx = x - center.X;
				double dy = y - center.Z;
				sn = Math.Sqrt(dx * dx + dy * dy);
				// sn is the v-height of a cap band: side vertices sit at v = sn at the top and 1 -
				// sn at the bottom, with the cap centres at 0 and 1. Example: radius 1 and height
				// 2 give sn = 1/(2+2) = 0.25.
				sn = sn / (2.0 * sn + height);
				double w = (double)i / (double)steps;
				ptLow = new Point3D(x, center.Y - z, y);
				pts[iPt] = ptLow;
				nSide = new Vector3D(dx, 0.0, dy);
				coords[iPt] = new System.Windows.Point(w, 1.0 - sn);
				normals[iPt++] = nSide;
				ptHi = new Point3D(x, center.Y + z, y);
				pts[iPt] = ptHi;
				coords[iPt] = new System.Windows.Point(w, sn);
				normals[iPt++] = nSide;
				sidePoints[iSide + 1] = ptLow;
				sidePoints[iSide + 3] = ptHi;
				if (i > 0)
				{
					sidePoints[iSide] = sidePoints[iSide - 3];
					sidePoints[iSide + 2] = sidePoints[iSide - 1];
				}
				if (i == steps - 1)
				{
					sidePoints[0] = ptLow;
					sidePoints[2] = ptHi;
				}
				iSide += 4;
				if (i > 0)
				{
					// Here iPt-2 and iPt-1 are this step's side low and high, and iPt-6 and iPt-5
					// are the previous step's. The quad is split so that, as the angle increases,
					// both triangles face away from the axis.
					inds[iInd++] = iPt - 6;
					inds[iInd++] = iPt - 5;
					inds[iInd++] = iPt - 1;
					inds[iInd++] = iPt - 6;
					inds[iInd++] = iPt - 1;
					inds[iInd++] = iPt - 2;
				}

				pts[iPt] = ptLow;
				coords[iPt] = new System.Windows.Point(w, 1.0 - sn);
				normals[iPt++] = nBottom;
				pts[iPt] = ptHi;
				coords[iPt] = new System.Windows.Point(w, sn);
				normals[iPt++] = nUp;
				if (side)
				{
					if (i > 0)
					{
						// The bottom fan (0, previous, current) faces -Y and the top fan (1,
						// current, previous) faces +Y.
						inds[iInd++] = 0;
						inds[iInd++] = iPt - 6;
						inds[iInd++] = iPt - 2;
						inds[iInd++] = 1;
						inds[iInd++] = iPt - 1;
						inds[iInd++] = iPt - 5;
					}
					else
					{
						// At step 0 there is no earlier cap pair yet, so nPt-2 and nPt-1, the last
						// step's cap vertices, take its place.
						inds[iInd++] = 0;
						inds[iInd++] = nPt - 2;
						inds[iInd++] = iPt - 2;
						inds[iInd++] = 1;
						inds[iInd++] = iPt - 1;
						inds[iInd++] = nPt - 1;
					}
				}
			}

			info.Positions = pts;
			info.TriangleIndices = inds;
			info.TextureCoordinates = coords;
			info.Normals = normals;
			info.SideVertices = sidePoints;
			return info;
		}

		public static MeshGeometry3D Create(Point3D location, Size3D size)
		{
			return Create(location, size, defSteps);
		}
		public static MeshGeometry3D Create(Point3D location, Size3D size, int steps)
		{
			return Create(location, size, steps, 0.0, 360.0, true).ToGeometry();
		}

		/// <summary>
		/// Returns the vector from the ellipse point at the middle angle back to cent, so it points
		/// inward; the angles go to Math.Cos and Math.Sin as radians.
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
