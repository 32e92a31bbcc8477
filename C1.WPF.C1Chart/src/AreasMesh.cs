/*
 * Builds 3D area-chart meshes. Each series is cut into segments, AreaBlockMesh builds a block for
 * each segment, and MeshInfo.Combine accumulates the blocks. One texture is spread across the
 * whole series in u. The point-array overload walks consecutive points, the AreaInfo overload
 * reads independent start/end pairs, and the polar overload reads groups of four points and
 * derives each vertex's texture coordinate from its radius and angle through GetTextureCoord. Each
 * block gets the u band [textureX, textureX + textureDelta], and textureX advances once per
 * segment, skipped segments included, so the last band ends at u = 1.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
	internal class AreasMesh
	{
		/// <summary>
		/// points must hold at least one element, and heights must be at least as long as points,
		/// because segment i uses heights[i - 1] and heights[i]. With five points textureDelta is
		/// 0.25, so the block from points[2] to points[3] gets u from 0.5 to 0.75. A single point
		/// produces no segments and returns an empty new MeshInfo.
		/// </summary>
		public static MeshInfo GetMesh(Point3D[] points, double[] heights, double z0, bool flip2007textures) 
		{
			MeshInfo meshInfo1 = new MeshInfo();
			Point3D point3D = points[0];
			int points_Length = points.Length;
			double textureX = 0.0;
			double textureDelta = 1.0 / (points_Length - 1); 
			for (int i = 1; i < points_Length; i++)
			{
				Point3D endPoint = points[i];
				// A zero-width segment (same X at both ends) gets no block, but textureX still
				// advances so that later blocks keep their place in the texture.
				if (point3D.X == endPoint.X)
				{
					point3D = endPoint;
					textureX += textureDelta;
				}
				else
				{
					MeshInfo meshInfo2 = AreaBlockMesh.GetMeshInfo(point3D, endPoint, heights[i - 1], heights[i], z0, flip2007textures);
					// Indices 8, 9, 12 and 13 take the left-edge u, and 10, 11, 14 and 15 take the
					// right-edge u. Indices 8 to 11 sit at v = 0 and 12 to 15 at v = 1, replacing
					// whatever AreaBlockMesh stored there.
					meshInfo2.TextureCoordinates[9] = new Point(textureX, 0);
					meshInfo2.TextureCoordinates[10] = new Point(textureX + textureDelta, 0);
					meshInfo2.TextureCoordinates[14] = new Point(textureX + textureDelta, 1);
					meshInfo2.TextureCoordinates[13] = new Point(textureX, 1);
					meshInfo2.TextureCoordinates[8] = new Point(textureX, 0);
					meshInfo2.TextureCoordinates[12] = new Point(textureX, 1);
					meshInfo2.TextureCoordinates[15] = new Point(textureX + textureDelta, 1);
					meshInfo2.TextureCoordinates[11] = new Point(textureX + textureDelta, 0);
					meshInfo1 = MeshInfo.Combine(meshInfo1, meshInfo2);
					point3D = endPoint;
					textureX += textureDelta;
				}
			}
			return meshInfo1;
		}

		public static MeshGeometry3D GetMeshSpecific(Point3D[] points, double[] heights, double z0, bool flip2007textures) 
		{
			MeshInfo mesh = AreasMesh.GetMesh(points, heights, z0, flip2007textures);
			return mesh.ToGeometry();
		}

		/// <summary>
		/// Points and Heights are read as start/end pairs, so segments need not touch, and an odd
		/// trailing point is ignored. Heights must be exactly as long as Points, otherwise the
		/// result is MeshInfo.Empty. Six points give three blocks with textureDelta 1/3. Unlike the
		/// point-array overload, zero-width pairs are not skipped here.
		/// </summary>
		public static MeshInfo GetMesh(AreaInfo areaInfo, double z0, bool flip2007textures) 
		{
			Point3D[] pts = areaInfo.Points;
			double[] numArray = areaInfo.Heights;
			if (pts == null || pts.Length == 0)
				return MeshInfo.Empty;
			MeshInfo meshInfo1 = new MeshInfo();
			int length = pts.Length / 2;
			if (pts == null || numArray == null || pts.Length != numArray.Length)
				return MeshInfo.Empty;
			double textureX = 0.0;
			double textureDelta = 1.0 / length;
			for (int i = 0; i < length; i++)
			{
				Point3D startPoint = pts[i * 2];
				Point3D endPoint = pts[i * 2 + 1];
				MeshInfo meshInfo2 = AreaBlockMesh.GetMeshInfo(startPoint, endPoint, numArray[i * 2], numArray[i * 2 + 1], z0, flip2007textures);
				meshInfo2.TextureCoordinates[9] = new Point(textureX, 0);
				meshInfo2.TextureCoordinates[10] = new Point(textureX + textureDelta, 0);
				meshInfo2.TextureCoordinates[14] = new Point(textureX + textureDelta, 1);
				meshInfo2.TextureCoordinates[13] = new Point(textureX, 1);
				meshInfo2.TextureCoordinates[8] = new Point(textureX, 0);
				meshInfo2.TextureCoordinates[12] = new Point(textureX, 1);
				meshInfo2.TextureCoordinates[15] = new Point(textureX + textureDelta, 1);
				meshInfo2.TextureCoordinates[11] = new Point(textureX + textureDelta, 0);
				meshInfo1 = MeshInfo.Combine(meshInfo1, meshInfo2);
				startPoint = endPoint;
				textureX += textureDelta;
			}
			return meshInfo1;
		}

		/// <summary>
		/// Each group of four points is one polar block. X is read as radius; Y is read as angle
		/// for points at the smallest radius and as height for the others, and these ranges feed
		/// GetTextureCoord. Fewer than four points gives MeshInfo.Empty, and points beyond a
		/// multiple of four are ignored.
		/// </summary>
		public static MeshInfo GetPolarMesh(AreaInfo areaInfo, double z0, bool flip2007textures) 
		{
			Point3D[] points = areaInfo.Points;
			if (points == null || points.Length == 0)
				return MeshInfo.Empty;
			MeshInfo meshInfo1 = new MeshInfo();
			int length = points.Length / 4;
			if (length < 1)
				return MeshInfo.Empty;
			double textureX = 0.0;
			double textureDelta = 1.0 / length;
			for (int i = 0; i < length; i++)
			{
				var p1 = points[i * 4];
				var p2 = points[i * 4 + 1];
				var p3 = points[i * 4 + 2];
				var p4 = points[i * 4 + 3];
				var minRadius = p1.X;
				var maxRadius = p1.X;
				foreach (var p in new Point3D[] { p2, p3, p4 })
				{
					if (p.X < minRadius)
						minRadius = p.X;
					else if (p.X > maxRadius)
						maxRadius = p.X;
				}
				double minAngle = double.NaN, maxAngle = double.NaN, minHeight = double.NaN, maxHeight = double.NaN;
				foreach (var p in new[] { p1, p2, p3, p4 })
				{
					// Points are classified by exact equality with minRadius, so a point that
					// differs only by rounding counts toward the height range.
					if (p.X == minRadius)
					{
						if (double.IsNaN(minAngle) || p.Y < minAngle)
							minAngle = p.Y;
						if (double.IsNaN(maxAngle) || p.Y > maxAngle)
							maxAngle = p.Y;
					}
					else
					{
						if (double.IsNaN(minHeight) || p.Y < minHeight)
							minHeight = p.Y;
						if (double.IsNaN(maxHeight) || p.Y > maxHeight)
							maxHeight = p.Y;
					}
				}

				var meshInfo2 = AreaBlockMesh.GetMeshInfo(p1, p2, p3, p4, z0, flip2007textures);

				// Each coordinate is computed once from block positions 10, 9, 13 and 14, then
				// written to the five other indices grouped with it.
				var t1 = GetTextureCoord(meshInfo2.Positions[10].X, meshInfo2.Positions[10].Y, minRadius, maxRadius, minAngle, maxAngle, minHeight, maxHeight, textureX, textureDelta);
				meshInfo2.TextureCoordinates[10] = meshInfo2.TextureCoordinates[2] = meshInfo2.TextureCoordinates[18] =
					meshInfo2.TextureCoordinates[3] = meshInfo2.TextureCoordinates[11] = meshInfo2.TextureCoordinates[19] = t1;

				var t2 = GetTextureCoord(meshInfo2.Positions[9].X, meshInfo2.Positions[9].Y, minRadius, maxRadius, minAngle, maxAngle, minHeight, maxHeight, textureX, textureDelta);
				meshInfo2.TextureCoordinates[9] = meshInfo2.TextureCoordinates[1] = meshInfo2.TextureCoordinates[17] =
					meshInfo2.TextureCoordinates[0] = meshInfo2.TextureCoordinates[8] = meshInfo2.TextureCoordinates[16] = t2;

				var t3 = GetTextureCoord(meshInfo2.Positions[13].X, meshInfo2.Positions[13].Y, minRadius, maxRadius, minAngle, maxAngle, minHeight, maxHeight, textureX, textureDelta);
				meshInfo2.TextureCoordinates[13] = meshInfo2.TextureCoordinates[5] = meshInfo2.TextureCoordinates[21] =
					meshInfo2.TextureCoordinates[4] = meshInfo2.TextureCoordinates[12] = meshInfo2.TextureCoordinates[20] = t3;

				var t4 = GetTextureCoord(meshInfo2.Positions[14].X, meshInfo2.Positions[14].Y, minRadius, maxRadius, minAngle, maxAngle, minHeight, maxHeight, textureX, textureDelta);
				meshInfo2.TextureCoordinates[14] = meshInfo2.TextureCoordinates[6] = meshInfo2.TextureCoordinates[22] =
					meshInfo2.TextureCoordinates[7] = meshInfo2.TextureCoordinates[15] = meshInfo2.TextureCoordinates[23] = t4;

				meshInfo1 = MeshInfo.Combine(meshInfo1, meshInfo2);
				textureX += textureDelta;
			}
			return meshInfo1;
		}

		/// <summary>
		/// Maps a vertex into the block's u band [x0, x0 + dx]. u grows linearly with radius:
		/// minRadius 2, maxRadius 4, x 3, x0 0.5 and dx 0.25 give 0.625. Vertices at minRadius take
		/// v from the angle range and the others from the height range, with 0 at the minimum and 1
		/// otherwise. All comparisons are exact.
		/// </summary>
		private static Point GetTextureCoord(double x, double y, double minRadius, double maxRadius, double minAngle, double maxAngle,
			double minHeight, double maxHeight, double x0, double dx)
		{
			Point point1 = new Point();
			// When all four points share one radius, u is x0 and v keeps Point's default of 0.
			if (minRadius == maxRadius)
			{
				point1.X = x0;
			}
			else if (x == minRadius)
			{
				point1.X = x0;
				if (y == minAngle)
					point1.Y = 0.0;
				else
					point1.Y = 1.0;
			}
			else
			{
				point1.X = x0 + dx * (x - minRadius) / (maxRadius - minRadius);
				if (y == minHeight)
					point1.Y = 0.0;
				else
					point1.Y = 1.0;
			}
			return point1;
		}
	}
}
