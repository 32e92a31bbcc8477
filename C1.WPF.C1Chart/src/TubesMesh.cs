/*
 * Joins consecutive points of pp into a chain of tubes of radius r, one per segment, combined into
 * a single mesh; n points give n − 1 tubes.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    class TubesMesh
    {
        public static MeshInfo GetMeshInfo(Point3D[] pp, double r)
        {
            MeshInfo mesh = new MeshInfo();
            // pp needs at least one point. With exactly one, the loop does not run and the empty
            // starting mesh is returned.
            Point3D p = pp[0];

            for (int i = 1, n = pp.Length; i < n; i++)
            {
                Point3D p2 = pp[i];
                MeshInfo m = TubeMesh.CreateMeshInfo(p, p2, r);
                mesh = MeshInfo.Combine(mesh,m);
                p = p2;
            }
            return mesh;
        }

        public static MeshGeometry3D GetMesh(Point3D[] pp, double r)
        {
            return GetMeshInfo(pp, r).ToGeometry();
        }

    }
}
