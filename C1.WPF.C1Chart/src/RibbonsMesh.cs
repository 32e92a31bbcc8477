/*
 * Builds 3D ribbon meshes. RibbonBlockMesh makes one block per segment between y0 and y1, and
 * MeshInfo.Combine accumulates the blocks while one texture is laid across the series in u.
 * GetMesh joins consecutive points; GetPairsMesh reads independent start/end pairs. Segments whose
 * ends share an X get no block but still use up their texture band.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
	internal class RibbonsMesh
	{
		/// <summary>
		/// points must hold at least one element. With four points textureDelta is 1/3, so the
		/// second block spans u 1/3 to 2/3. A single point yields an empty mesh.
		/// </summary>
		public static MeshInfo GetMesh(Point3D[] points, double y0, double y1)
		{
			MeshInfo meshInfo1 = new MeshInfo();
			Point3D point3D = points[0];
			int points_Length = points.Length;
			double textureX = 0.0;
			double textureDelta = 1.0 / (points_Length - 1);
			for (int i = 1; i < points_Length; i++)
			{
				Point3D p2 = points[i];
				if (point3D.X == p2.X)
				{
					point3D = p2;
					textureX += textureDelta;
				}
				else
				{
					MeshInfo meshInfo2 = RibbonBlockMesh.GetMeshInfo(point3D, p2, y0, y1);
					// Left-edge u goes to indices 0, 1, 5 and 8 and right-edge u to 2, 3, 6 and 7,
					// with v either 1 or 0. Index 4 is not touched here.
					meshInfo2.TextureCoordinates[0] = new Point(textureX, 1.0);
					meshInfo2.TextureCoordinates[1] = new Point(textureX, 0.0);
					meshInfo2.TextureCoordinates[2] = new Point(textureX + textureDelta, 0.0);
					meshInfo2.TextureCoordinates[3] = new Point(textureX + textureDelta, 1.0);
					meshInfo2.TextureCoordinates[5] = new Point(textureX, 1.0);
					meshInfo2.TextureCoordinates[6] = new Point(textureX + textureDelta, 1.0);
					meshInfo2.TextureCoordinates[7] = new Point(textureX + textureDelta, 0.0);
					meshInfo2.TextureCoordinates[8] = new Point(textureX, 0.0);
					meshInfo1 = MeshInfo.Combine(meshInfo1, meshInfo2);
					point3D = p2;
					textureX += textureDelta;
				}
			}
			return meshInfo1;
		}

		/// <summary>
		/// A null array, fewer than two points or an odd count returns MeshInfo.Empty. Four points
		/// make two blocks with textureDelta 0.5.
		/// </summary>
		public static MeshInfo GetPairsMesh(Point3D[] ribbons, double y0, double y1)
		{
			if (ribbons == null || ribbons.Length < 2 || ribbons.Length % 2 == 1)
				return MeshInfo.Empty;
			MeshInfo meshBuild = new MeshInfo();
			int length = ribbons.Length / 2;
			double textureX = 0.0;
			double textureDelta = 1.0 / length;
			for (int i = 0; i < length; i++)
			{
				Point3D point3D1 = ribbons[2 * i];
				Point3D point3D2 = ribbons[2 * i + 1];
				if (point3D1.X == point3D2.X)
				{
					point3D1 = point3D2;
					textureX += textureDelta;
				}
				else
				{
					MeshInfo meshInfo = RibbonBlockMesh.GetMeshInfo(point3D1, point3D2, y0, y1);
					meshInfo.TextureCoordinates[0] = new Point(textureX, 1d);
					meshInfo.TextureCoordinates[1] = new Point(textureX, 0d);
					meshInfo.TextureCoordinates[2] = new Point(textureX + textureDelta, 0d);
					meshInfo.TextureCoordinates[3] = new Point(textureX + textureDelta, 1d);
					meshInfo.TextureCoordinates[5] = new Point(textureX, 1d);
					meshInfo.TextureCoordinates[6] = new Point(textureX + textureDelta, 1d);
					meshInfo.TextureCoordinates[7] = new Point(textureX + textureDelta, 0d);
					meshInfo.TextureCoordinates[8] = new Point(textureX, 0d);
					meshBuild = MeshInfo.Combine(meshBuild, meshInfo);
					textureX += textureDelta;
				}
			}
			return meshBuild;
		}

		public static MeshGeometry3D GetMeshSpecific(Point3D[] points, double y0, double y1)
		{
			MeshInfo mesh = RibbonsMesh.GetMesh(points, y0, y1);
			return mesh.ToGeometry();
		}
	}
}
