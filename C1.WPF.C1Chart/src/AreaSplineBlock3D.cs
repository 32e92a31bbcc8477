/*
 * Builds a 3D mesh for one block of a spline area chart. The mesh has a flat face at the _height
 * level, two end walls, and a top surface with two side walls that follow the spline between two X
 * positions. The constructor orders the two end points by X and stores the spline, its segment
 * index, the width and the material. CreateModel then adds every face as its own four positions
 * and two triangles, sampling the spline at ten equal X steps. The spline must already hold its
 * coefficients, since each sample calls its GetValue for segment _index.
 */
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    class AreaSplineBlock3D : FrameworkElement3D
    {
        private double _height;
        private double _width;
        private Spline _spline;
        private int _index;
        /// <summary>
        /// Number of equal X steps the curved surface is split into; each step adds three more
        /// quads.
        /// </summary>
        private int nSegments = 10;
        private Point3D _start = default(Point3D);
        private Point3D _end = default(Point3D);

        /// <summary>
        /// Swaps the points when start lies to the right, so that _start.X &lt;= _end.X;
        /// CreateModel steps X upward from _start and depends on this order. Equal X keeps the
        /// given order.
        /// </summary>
        public AreaSplineBlock3D(Point3D start, Point3D end, double w, double h, Spline spline, int index, Material material)
        {
            if (start.X > end.X)
            {
                _start = end;
                _end = start;
            }
            else
            {
                _start = start;
                _end = end;
            }
            _height = h;
            _width = w;
            Material = material;
            _spline = spline;
            _index = index;
        }

        protected override GeometryModel3D CreateModel()
        {
            MeshGeometry3D meshGeometry = new MeshGeometry3D();
            // Sets the inherited center before the mesh is built: X halfway between the ends, Y
            // the mean of the two end Y values and _height, Z taken from _start. For example,
            // start (0,2), end (4,4) and _height 0 give (2, 2, _start.Z).
            _center = new Point3D((_start.X + _end.X) * 0.5, (_start.Y + _end.Y + _height) / 3.0, _start.Z);
            // Half the block width; every face spans Z ± this value around the end points' Z.
            double val = _width * 0.5;
            // Corners 0–3 lie on the _height level and 4–7 at the end points' own Y, with even and
            // odd pairs on the two Z sides.
            Point3D[] array = new Point3D[8]
            {
                new Point3D(_start.X, _height, _start.Z - val), 
                new Point3D(_start.X, _height, _start.Z + val), 
                new Point3D(_end.X, _height, _end.Z + val), 
                new Point3D(_end.X, _height, _end.Z - val), 
                new Point3D(_start.X, _start.Y, _start.Z - val), 
                new Point3D(_start.X, _start.Y, _start.Z + val), 
                new Point3D(_end.X, _end.Y, _end.Z + val), 
                new Point3D(_end.X, _end.Y, _end.Z - val)
            };
            // Each face records the position count before adding its four corners, so its triangle
            // indices point only at those new copies and no corner is shared between faces. This
            // first face is the flat face at the _height level, split into triangles (0,2,1) and
            // (0,3,2).
            int count = meshGeometry.Positions.Count;
            meshGeometry.Positions.Add(array[0]);
            meshGeometry.Positions.Add(array[1]);
            meshGeometry.Positions.Add(array[2]);
            meshGeometry.Positions.Add(array[3]);
            meshGeometry.TriangleIndices.Add(count);
            meshGeometry.TriangleIndices.Add(count + 2);
            meshGeometry.TriangleIndices.Add(count + 1);
            meshGeometry.TriangleIndices.Add(count);
            meshGeometry.TriangleIndices.Add(count + 3);
            meshGeometry.TriangleIndices.Add(count + 2);
            // Wall at _start.X between the _height level and _start.Y.
            count = meshGeometry.Positions.Count;
            meshGeometry.Positions.Add(array[0]);
            meshGeometry.Positions.Add(array[1]);
            meshGeometry.Positions.Add(array[5]);
            meshGeometry.Positions.Add(array[4]);
            meshGeometry.TriangleIndices.Add(count);
            meshGeometry.TriangleIndices.Add(count + 1);
            meshGeometry.TriangleIndices.Add(count + 2);
            meshGeometry.TriangleIndices.Add(count);
            meshGeometry.TriangleIndices.Add(count + 2);
            meshGeometry.TriangleIndices.Add(count + 3);
            // Wall at _end.X between the _height level and _end.Y, wound in the same index order
            // as the flat face.
            count = meshGeometry.Positions.Count;
            meshGeometry.Positions.Add(array[3]);
            meshGeometry.Positions.Add(array[2]);
            meshGeometry.Positions.Add(array[6]);
            meshGeometry.Positions.Add(array[7]);
            meshGeometry.TriangleIndices.Add(count);
            meshGeometry.TriangleIndices.Add(count + 2);
            meshGeometry.TriangleIndices.Add(count + 1);
            meshGeometry.TriangleIndices.Add(count);
            meshGeometry.TriangleIndices.Add(count + 3);
            meshGeometry.TriangleIndices.Add(count + 2);
            // The curve starts from _start's own Y rather than from a spline sample; every later
            // vertex is read from the spline, so the last one is the spline value at about _end.X.
            double val2 = _start.X;
            double val3 = _start.Y;
            // Step width: X from 0 to 5 gives 0.5, so samples fall at 0.5, 1.0 … 5.0. If both X
            // values are equal the step is zero and every strip collapses.
            double num = (_end.X - _start.X) / (double)nSegments;
            int num2 = 0;
            while (true)
            {
                if (num2 < nSegments)
                {
                    double val5 = val2 + num;
                    // Spline.GetValue sets t to 0 or 1 when X lies outside both knots of segment
                    // _index, so a sample beyond that segment holds the end Y instead of
                    // extrapolating.
                    double val6 = _spline.GetValue(val5, _index);
                    // Corners 0–3 follow the curve from the previous sample to this one; 4–7 are
                    // the same X positions dropped to the _height level.
                    array = new Point3D[8]
                    {
                        new Point3D(val2, val3, _start.Z - val), 
                        new Point3D(val2, val3, _start.Z + val), 
                        new Point3D(val5, val6, _end.Z + val), 
                        new Point3D(val5, val6, _end.Z - val), 
                        new Point3D(val2, _height, _start.Z - val), 
                        new Point3D(val2, _height, _start.Z + val), 
                        new Point3D(val5, _height, _end.Z + val), 
                        new Point3D(val5, _height, _end.Z - val)
                    };
                    // Curved top strip between the two samples.
                    count = meshGeometry.Positions.Count;
                    meshGeometry.Positions.Add(array[0]);
                    meshGeometry.Positions.Add(array[1]);
                    meshGeometry.Positions.Add(array[2]);
                    meshGeometry.Positions.Add(array[3]);
                    meshGeometry.TriangleIndices.Add(count);
                    meshGeometry.TriangleIndices.Add(count + 1);
                    meshGeometry.TriangleIndices.Add(count + 2);
                    meshGeometry.TriangleIndices.Add(count);
                    meshGeometry.TriangleIndices.Add(count + 2);
                    meshGeometry.TriangleIndices.Add(count + 3);
                    // Side wall on the +Z side, between the curve and the _height level.
                    count = meshGeometry.Positions.Count;
                    meshGeometry.Positions.Add(array[1]);
                    meshGeometry.Positions.Add(array[2]);
                    meshGeometry.Positions.Add(array[5]);
                    meshGeometry.Positions.Add(array[6]);
                    meshGeometry.TriangleIndices.Add(count);
                    meshGeometry.TriangleIndices.Add(count + 2);
                    meshGeometry.TriangleIndices.Add(count + 3);
                    meshGeometry.TriangleIndices.Add(count);
                    meshGeometry.TriangleIndices.Add(count + 3);
                    meshGeometry.TriangleIndices.Add(count + 1);
                    // Side wall on the −Z side; its triangles use the reverse turning order of the
                    // +Z wall, so the two walls are wound in opposite senses.
                    count = meshGeometry.Positions.Count;
                    meshGeometry.Positions.Add(array[0]);
                    meshGeometry.Positions.Add(array[3]);
                    meshGeometry.Positions.Add(array[4]);
                    meshGeometry.Positions.Add(array[7]);
                    meshGeometry.TriangleIndices.Add(count);
                    meshGeometry.TriangleIndices.Add(count + 3);
                    meshGeometry.TriangleIndices.Add(count + 2);
                    meshGeometry.TriangleIndices.Add(count);
                    meshGeometry.TriangleIndices.Add(count + 1);
                    meshGeometry.TriangleIndices.Add(count + 3);
                    // The current sample becomes the start of the next strip.
                    val2 = val5;
                    val3 = val6;
                    num2++;
                    continue;
                }
                break;
            }
            return new GeometryModel3D(meshGeometry, Material);
        }
    }
}
