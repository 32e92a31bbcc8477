/*
 * Fits a cubic curve through a sequence of 3D points in the XY plane and samples it. The
 * constructor turns each pair of neighbouring points into one cubic segment with four coefficients
 * per axis, GetValue evaluates the segment chosen by the integer part of t, and GetValueArray
 * steps t by 0.1 across all segments. Z is never interpolated: each sample takes the Z of its
 * segment's start point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Class that represents a Spline3D.
    /// </summary>
    internal class Spline3D
    {
        /// <summary>
        /// Catmull-Rom basis matrix. Row 3 picks p1 alone, so u = 0 gives the segment start. The
        /// rows summed pick p2 alone, so u = 1 gives the segment end, and the curve passes through
        /// every source point.
        /// </summary>
        static double[,] m = { { -0.5, 1.5, -1.5, 0.5 },
                                {    1, -2.5,    2, -0.5 },
                                { -0.5,    0,  0.5,    0 },
                                {    0,    1,    0,    0 }
                             };

        private Point3D[] points;
        private Point3D[] aa, bb, cc, dd;
        private int number;

        public Point3D[] Points
        {
            get { return points; }
        }

        public Spline3D(Point3D[] sourcePoints)
        {
            points = sourcePoints;
            number = sourcePoints.Length;

            aa = new Point3D[number - 1];
            bb = new Point3D[number - 1];
            cc = new Point3D[number - 1];
            dd = new Point3D[number - 1];

            // For n points there are n - 1 segments. The first and last segments reuse their own
            // end point as the missing outer neighbour. An empty array makes the sizes above
            // negative and throws.
            for (int k = 0; k < number - 1; k++)
            {
                Point3D p0 = k == 0 ? sourcePoints[k] : sourcePoints[k - 1];
                Point3D p1 = sourcePoints[k];
                Point3D p2 = sourcePoints[k + 1];
                Point3D p3 = k == number - 2 ? sourcePoints[k + 1] : sourcePoints[k + 2];

                aa[k].X = p0.X * m[0, 0] + p1.X * m[0, 1] + p2.X * m[0, 2] + p3.X * m[0, 3];
                bb[k].X = p0.X * m[1, 0] + p1.X * m[1, 1] + p2.X * m[1, 2] + p3.X * m[1, 3];
                cc[k].X = p0.X * m[2, 0] + p1.X * m[2, 1] + p2.X * m[2, 2] + p3.X * m[2, 3];
                dd[k].X = p0.X * m[3, 0] + p1.X * m[3, 1] + p2.X * m[3, 2] + p3.X * m[3, 3];

                aa[k].Y = p0.Y * m[0, 0] + p1.Y * m[0, 1] + p2.Y * m[0, 2] + p3.Y * m[0, 3];
                bb[k].Y = p0.Y * m[1, 0] + p1.Y * m[1, 1] + p2.Y * m[1, 2] + p3.Y * m[1, 3];
                cc[k].Y = p0.Y * m[2, 0] + p1.Y * m[2, 1] + p2.Y * m[2, 2] + p3.Y * m[2, 3];
                dd[k].Y = p0.Y * m[3, 0] + p1.Y * m[3, 1] + p2.Y * m[3, 2] + p3.Y * m[3, 3];
            }
        }

        /// <summary>
        /// Calculates the Spline for a given t value
        /// </summary>
        /// <param name="t">A given t value</param>
        /// <returns>Point on the Spline</returns>
        public Point3D GetValue(double t)
        {
            int index = (int)t;
            if (index < 0)
                index = 0;
            if (index > number - 2)
                index = number - 2;

            Point3D point = new Point3D();

            // u is the position inside the segment: t = 2.3 gives index 2 and u = 0.3. A t outside
            // the range is clamped to the first or last segment, so u drops below 0 or exceeds 1
            // and extrapolates that cubic.
            double u = t - index;
            point.X = ((aa[index].X * u + bb[index].X) * u + cc[index].X) * u + dd[index].X;
            point.Y = ((aa[index].Y * u + bb[index].Y) * u + cc[index].Y) * u + dd[index].Y;
            point.Z = points[index].Z;

            return point;
        }

        public Point3D[] GetValueArray()
        {
            List<Point3D> points = new List<Point3D>();
            // The point is added before the test, so the final sample has t past number - 1 and
            // lies slightly beyond the last source point.
            for (double t = 0; ; t += 0.1)
            {
                points.Add(GetValue(t));
                if (t > number - 1)
                    break;
            }
            return points.ToArray();
        }
    }
}
