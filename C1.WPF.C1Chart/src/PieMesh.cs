/*
 * Builds triangle meshes for 3D pie slices from a PieInfo's center, radius, height, start angle
 * and sweep in degrees. Both builders step around the sweep in equal angles, emit a fixed run of
 * vertices per step, and add closing side walls on the first and last step. Vertices are indexed
 * one-to-one, so every three consecutive positions form one triangle and no vertex is shared.
 * MeshOld makes a flat-edged slice and also fills normals. GetMesh rounds the top and bottom rims
 * with a quarter-circle bevel sized by its z0 argument.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
	internal class PieMesh
	{
		/// <summary>
		/// Number of angular samples for a full 360-degree sweep; smaller sweeps get a proportional
		/// share.
		/// </summary>
		private static int maxResolution = 180;
		private const int pointsInSliceOld = 12;

		public static MeshInfo MeshOld(PieInfo info) 
		{
			MeshInfo meshInfo = new MeshInfo();
			double sweep = info.Sweep;
			double angle = info.Angle;
			double height = info.Height;
			double radiusX = info.RadiusX;
			Point3D center = new Point3D(info.Center.X, info.Center.Y, 0.0);
			// sliceCount counts sample angles, not steps. A 90-degree sweep gives round(45) = 45
			// angles and 44 steps of 90/44 ≈ 2.05 degrees. At least two angles are kept so even a
			// tiny sweep yields one step.
			int sliceCount = (int)Math.Round(Math.Abs(sweep) / 360.0 * maxResolution);
			if (sliceCount < 2)
				sliceCount = 2;
			double totalAngleIncrement = sweep / (sliceCount - 1);
			double halfHeight = 0.5 * height;
			double startAngle = angle;
			// Each of the sliceCount - 1 steps writes 12 vertices, and the first and last steps
			// add 6 each, so exactly 12 * sliceCount slots are filled. With two angles the single
			// step is both first and last and writes 24.
			int length1 = sliceCount * 12;
			Point3D[] points = new Point3D[length1];
			int index1 = 0;
			Point[] texturePoints = new Point[length1];
			// The loop writes 4 normals per step, plus 8 on the first step and 6 on the last,
			// which totals 4 * sliceCount + 10 and matches this size.
			Point3D[] normals = new Point3D[(sliceCount + 2) * 4 + 2];
			int index2 = 0;
			for (int i = 0; i < sliceCount - 1; ++i)
			{
				double d1 = (startAngle + totalAngleIncrement * i) * (Math.PI / 180.0);
				double x1 = center.X + radiusX * Math.Cos(d1);
				double y1 = center.Y + radiusX * Math.Sin(d1);
				double d2 = (startAngle + totalAngleIncrement * (i + 1)) * (Math.PI / 180.0);
				double x2 = center.X + radiusX * Math.Cos(d2);
				double y2 = center.Y + radiusX * Math.Sin(d2);
				// Texture points map the slice onto a disk centered at (0.5, 0.5) with radius 0.5.
				// Vertices never given one keep Point's default (0, 0).
				Point point1 = new Point(0.5 + 0.5 * Math.Cos(d1), 0.5 + 0.5 * Math.Sin(d1));
				Point point2 = new Point(0.5 + 0.5 * Math.Cos(d2), 0.5 + 0.5 * Math.Sin(d2));
				// The bottom triangle (center, end, start) and the top triangle (center, start,
				// end) list their corners in opposite orders, so they face opposite ways.
				texturePoints[index1] = new Point(0.5, 0.5);
				points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
				normals[index2++] = points[index1++] = new Point3D(x2, y2, center.Z - halfHeight);
				normals[index2++] = points[index1++] = new Point3D(x1, y1, center.Z - halfHeight);
				texturePoints[index1] = new Point(0.5, 0.5);
				points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight);
				normals[index2++] = points[index1++] = new Point3D(x1, y1, center.Z + halfHeight);
				normals[index2++] = points[index1++] = new Point3D(x2, y2, center.Z + halfHeight);
				// Two triangles form the outer wall quad between the start and end angles.
				texturePoints[index1] = point1;
				points[index1++] = new Point3D(x1, y1, center.Z - halfHeight);
				texturePoints[index1] = point2;
				points[index1++] = new Point3D(x2, y2, center.Z - halfHeight);
				texturePoints[index1] = point2;
				points[index1++] = new Point3D(x2, y2, center.Z + halfHeight);
				texturePoints[index1] = point1;
				points[index1++] = new Point3D(x1, y1, center.Z - halfHeight);
				texturePoints[index1] = point2;
				points[index1++] = new Point3D(x2, y2, center.Z + halfHeight);
				texturePoints[index1] = point1;
				points[index1++] = new Point3D(x1, y1, center.Z + halfHeight);
				// The first step closes the slice at the start angle with a rectangle from the rim
				// to the center.
				if (i == 0)
				{
					normals[index2++] = points[index1++] = new Point3D(x1, y1, center.Z - halfHeight);
					points[index1++] = new Point3D(x1, y1, center.Z + halfHeight);
					normals[index2++] = points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					normals[index2++] = points[index1++] = new Point3D(x1, y1, center.Z + halfHeight);
					normals[index2++] = points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					normals[index2++] = new Point3D(x1, y1, center.Z - halfHeight);
					normals[index2++] = new Point3D(x1, y1, center.Z + halfHeight);
					normals[index2++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					normals[index2++] = new Point3D(center.X, center.Y, center.Z + halfHeight);
				}
				// The last step closes the slice at the end angle. When there is only one step,
				// both caps come from the same iteration.
				if (i == sliceCount - 2)
				{
					normals[index2++] = points[index1++] = new Point3D(x2, y2, center.Z - halfHeight);
					normals[index2++] = points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					points[index1++] = new Point3D(x2, y2, center.Z + halfHeight);
					normals[index2++] = points[index1++] = new Point3D(x2, y2, center.Z + halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					normals[index2++] = points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight);
					normals[index2++] = new Point3D(x2, y2, center.Z - halfHeight);
					normals[index2++] = new Point3D(x2, y2, center.Z + halfHeight);
				}
			}
			int[] array = new int[length1];
			for (int index3 = 0; index3 < length1; ++index3)
				array[index3] = index3;
			meshInfo.Positions = points;
			meshInfo.TriangleIndices = array;
			meshInfo.TextureCoordinates = texturePoints;
			// Each stored normal point is cast to a Vector3D.
			meshInfo.Normals = Array.ConvertAll(normals, n => (Vector3D)n);
			return meshInfo;
		}

		/// <summary>
		/// z0 acts as a flattening factor, and only values above 1 are clamped (to 1). The bevel
		/// radius zc is flattening * 0.5 * min(height, radiusX): height 10, radius 40 and z0 0.5
		/// give 2.5. The top and bottom disks shrink to radiusX - zc, the outer wall spans
		/// -halfHeight + zc to halfHeight - zc, and 11-segment quarter arcs join them. With z0 = 0,
		/// zc is 0 and the arcs collapse.
		/// </summary>
		public static MeshInfo GetMesh(PieInfo info, double z0)
		{
			double flattening0 = z0;
			if (flattening0 > 1.0)
				flattening0 = 1.0;

			MeshInfo meshInfo = new MeshInfo();
			double sweep = info.Sweep;
			double angle = info.Angle;
			double height = info.Height;
			double radiusX = info.RadiusX;
			Point3D center = new Point3D(info.Center.X, info.Center.Y, 0);
			double zc = flattening0 * 0.5 * Math.Min(height, radiusX);
			int resolution = (int)Math.Round(Math.Abs(sweep) / 360 * maxResolution);
			if (resolution < 2)
				resolution = 2;
			double totalAngleIncrement = sweep / (resolution - 1);
			double halfHeight = 0.5 * height;
			double totalAngle = angle;

			// Each step writes 12 base vertices plus 11 arc segments of 12 vertices, 144 in all.
			// The first and last steps each add 18 cap vertices and 66 arc-fan vertices. That uses
			// 144 * resolution + 24 of the 156 * resolution slots. The remaining slots stay at the
			// origin and, because the indices cover the whole array, become zero-area triangles.
			int length = resolution*12*13;
			Point3D[] points = new Point3D[length];
			int index1 = 0;

			Point[] texturePoints = new Point[length];

			for (int i = 0; i < resolution - 1; i++)
			{
				var rad = (totalAngle + totalAngleIncrement * i) * (Math.PI / 180.0);
				var xr = center.X + radiusX * Math.Cos(rad);
				var yr = center.Y + radiusX * Math.Sin(rad);
				var xr2 = center.X + (radiusX - zc) * Math.Cos(rad);
				var yr2 = center.Y + (radiusX - zc) * Math.Sin(rad);
				var rad2 = (totalAngle + totalAngleIncrement * (i + 1))*(Math.PI/180.0);
				var xr1 = center.X + radiusX*Math.Cos(rad2);
				var yr1 = center.Y + radiusX*Math.Sin(rad2);
				var xr12 = center.X + (radiusX - zc)*Math.Cos(rad2);
				var yr12 = center.Y + (radiusX - zc)*Math.Sin(rad2);
				var p1 = new Point(0.5 + 0.5 * Math.Cos(rad), 0.5 + 0.5 * Math.Sin(rad));
				var p2 = new Point(0.5 + 0.5 * Math.Cos(rad2), 0.5 + 0.5 * Math.Sin(rad2));

				// Base vertices reuse MeshOld's disk texture mapping; every arc and cap vertex
				// keeps (0, 0).
				texturePoints[index1] = new Point(0.5, 0.5);
				points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
				points[index1++] = new Point3D(xr12, yr12, center.Z - halfHeight);
				points[index1++] = new Point3D(xr2, yr2, center.Z - halfHeight);
				texturePoints[index1] = new Point(0.5, 0.5);
				points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight);
				points[index1++] = new Point3D(xr2, yr2, center.Z + halfHeight);
				points[index1++] = new Point3D(xr12, yr12, center.Z + halfHeight);
				texturePoints[index1] = p1;
				// Outer wall quad, shortened by zc at both ends to leave room for the bevels.
				points[index1++] = new Point3D(xr, yr, center.Z - halfHeight + zc);
				texturePoints[index1] = p2;
				points[index1++] = new Point3D(xr1, yr1, center.Z - halfHeight + zc);
				texturePoints[index1] = p2;
				points[index1++] = new Point3D(xr1, yr1, center.Z + halfHeight - zc);
				texturePoints[index1] = p1;
				points[index1++] = new Point3D(xr, yr, center.Z - halfHeight + zc);
				texturePoints[index1] = p2;
				points[index1++] = new Point3D(xr1, yr1, center.Z + halfHeight - zc);
				texturePoints[index1] = p1;
				points[index1++] = new Point3D(xr, yr, center.Z + halfHeight - zc);
				// bet runs from 0 to π/2 in 11 steps along a quarter circle of radius zc, centered
				// at radius radiusX - zc and height halfHeight - zc. At bet 0 the point lies on
				// the top of the wall, and at π/2 on the rim of the top disk. Each segment adds
				// two triangles to the upper bevel and two to the lower one.
				for (int j = 0; j < 11; j++)
				{
					var bet = j*Math.PI/2.0/11;
					var rp = radiusX - zc*(1 - Math.Cos(bet));
					var zp = center.Z + halfHeight - zc*(1 - Math.Sin(bet));
					var bet1 = (j + 1)*Math.PI/2.0/11;
					var rp1 = radiusX - zc*(1 - Math.Cos(bet1));
					var zp1 = center.Z + halfHeight - zc*(1 - Math.Sin(bet1));
					points[index1++] = new Point3D(center.X + rp*Math.Cos(rad), center.Y + rp*Math.Sin(rad), zp);
					points[index1++] = new Point3D(center.X + rp*Math.Cos(rad2), center.Y + rp*Math.Sin(rad2), zp);
					points[index1++] = new Point3D(center.X + rp1*Math.Cos(rad2), center.Y + rp1*Math.Sin(rad2), zp1);
					points[index1++] = new Point3D(center.X + rp1*Math.Cos(rad), center.Y + rp1*Math.Sin(rad), zp1);
					points[index1++] = new Point3D(center.X + rp*Math.Cos(rad), center.Y + rp*Math.Sin(rad), zp);
					points[index1++] = new Point3D(center.X + rp1*Math.Cos(rad2), center.Y + rp1*Math.Sin(rad2), zp1);
					rp = radiusX - zc * (1 - Math.Cos(bet));
					rp1 = radiusX - zc * (1 - Math.Cos(bet1));
					// The lower bevel mirrors the upper one below the wall, measuring up from
					// -halfHeight, with its triangle corners listed in a different order.
					zp = center.Z - halfHeight + zc * (1 - Math.Sin(bet));
					zp1 = center.Z - halfHeight + zc * (1 - Math.Sin(bet1));
					points[index1++] = new Point3D(center.X + rp * Math.Cos(rad), center.Y + rp * Math.Sin(rad), zp);
					points[index1++] = new Point3D(center.X + rp1 * Math.Cos(rad2), center.Y + rp1 * Math.Sin(rad2), zp1);
					points[index1++] = new Point3D(center.X + rp * Math.Cos(rad2), center.Y + rp * Math.Sin(rad2), zp);
					points[index1++] = new Point3D(center.X + rp1 * Math.Cos(rad), center.Y + rp1 * Math.Sin(rad), zp1);
					points[index1++] = new Point3D(center.X + rp1 * Math.Cos(rad2), center.Y + rp1 * Math.Sin(rad2), zp1);
					points[index1++] = new Point3D(center.X + rp * Math.Cos(rad), center.Y + rp * Math.Sin(rad), zp);
				}
				// Start cap at angle rad. It has a rectangle over the wall height, then bands
				// between the inset radius and the center below and above it. Fans then join each
				// arc segment to the bevel circle's center (xr2, yr2 at ±(halfHeight - zc)) to
				// fill the rounded profile.
				if (i == 0)
				{
					points[index1++] = new Point3D(xr, yr, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(xr, yr, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(xr, yr, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(xr2, yr2, center.Z - halfHeight);
					points[index1++] = new Point3D(xr2, yr2, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					points[index1++] = new Point3D(xr2, yr2, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					points[index1++] = new Point3D(xr2, yr2, center.Z + halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(xr2, yr2, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(xr2, yr2, center.Z + halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight - zc);
					for (var j = 0; j < 11; j++)
					{
						var bet = j * Math.PI / 2.0 / 11;
						var rr = radiusX - zc * (1 - Math.Cos(bet));
						var zr = center.Z + halfHeight - zc * (1 - Math.Sin(bet));
						var bet1 = (j + 1) * Math.PI / 2.0 / 11;
						var rr1 = radiusX - zc * (1 - Math.Cos(bet1));
						var zr1 = center.Z + halfHeight - zc * (1 - Math.Sin(bet1));
						points[index1++] = new Point3D(center.X + rr * Math.Cos(rad), center.Y + rr * Math.Sin(rad), zr);
						points[index1++] = new Point3D(center.X + rr1 * Math.Cos(rad), center.Y + rr1 * Math.Sin(rad), zr1);
						points[index1++] = new Point3D(xr2, yr2, center.Z + halfHeight - zc);
						rr = radiusX - zc * (1 - Math.Cos(bet));
						rr1 = radiusX - zc * (1 - Math.Cos(bet1));
						zr = center.Z - halfHeight + zc * (1 - Math.Sin(bet));
						zr1 = center.Z - halfHeight + zc * (1 - Math.Sin(bet1));
						points[index1++] = new Point3D(center.X + rr * Math.Cos(rad), center.Y + rr * Math.Sin(rad), zr);
						points[index1++] = new Point3D(xr2, yr2, center.Z - halfHeight + zc);
						points[index1++] = new Point3D(center.X + rr1 * Math.Cos(rad), center.Y + rr1 * Math.Sin(rad), zr1);
					}
				}
				// End cap at angle rad2, built from the same pieces as the start cap but with each
				// triangle's corners listed in the opposite order.
				if (i == resolution - 2)
				{
					points[index1++] = new Point3D(xr1, yr1, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(xr1, yr1, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(xr1, yr1, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(xr12, yr12, center.Z - halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					points[index1++] = new Point3D(xr12, yr12, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(xr12, yr12, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z - halfHeight + zc);
					points[index1++] = new Point3D(xr12, yr12, center.Z + halfHeight);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight);
					points[index1++] = new Point3D(xr12, yr12, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(center.X, center.Y, center.Z + halfHeight - zc);
					points[index1++] = new Point3D(xr12, yr12, center.Z + halfHeight);
					for (var j = 0; j < 11; j++)
					{
						var bet = j*Math.PI/2.0/11;
						var rr = radiusX - zc*(1 - Math.Cos(bet));
						var zr = center.Z + halfHeight - zc*(1 - Math.Sin(bet));
						var bet1 = (j + 1)*Math.PI/2.0/11;
						var rr1 = radiusX - zc*(1 - Math.Cos(bet1));
						var zr1 = center.Z + halfHeight - zc*(1 - Math.Sin(bet1));
						points[index1++] = new Point3D(center.X + rr*Math.Cos(rad2), center.Y + rr*Math.Sin(rad2), zr);
						points[index1++] = new Point3D(xr12, yr12, center.Z + halfHeight - zc);
						points[index1++] = new Point3D(center.X + rr1*Math.Cos(rad2), center.Y + rr1*Math.Sin(rad2), zr1);
						rr = radiusX - zc*(1 - Math.Cos(bet));
						rr1 = radiusX - zc*(1 - Math.Cos(bet1));
						zr = center.Z - halfHeight + zc*(1 - Math.Sin(bet));
						zr1 = center.Z - halfHeight + zc*(1 - Math.Sin(bet1));
						points[index1++] = new Point3D(center.X + rr*Math.Cos(rad2), center.Y + rr*Math.Sin(rad2), zr);
						points[index1++] = new Point3D(center.X + rr1*Math.Cos(rad2), center.Y + rr1*Math.Sin(rad2), zr1);
						points[index1++] = new Point3D(xr12, yr12, center.Z - halfHeight + zc);
					}
				}
			}
			int[] array = new int[length];
			for (int index3 = 0; index3 < length; ++index3)
				array[index3] = index3;
			meshInfo.Positions = points;
			meshInfo.TriangleIndices = array;
			meshInfo.TextureCoordinates = texturePoints;
			return meshInfo;
		}

		/// <summary>
		/// Delegates to MeshOld, so the result is the flat-edged slice with no bevel.
		/// </summary>
		public static MeshGeometry3D GetMeshSpecific(PieInfo info)
		{
			MeshInfo mesh = PieMesh.MeshOld(info);
			return mesh.ToGeometry();
		}
	}
}
