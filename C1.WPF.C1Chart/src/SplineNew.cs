/*
 * Builds a smooth curve through a sequence of 2D points and samples it. The constructor turns each
 * pair of neighbouring points, together with the point before and the point after, into cubic
 * coefficients for X and Y. GetP evaluates the curve at a parameter whose whole part picks the
 * segment. GetPs and GetPses walk that parameter in small steps and keep only points that moved at
 * least 1 unit. At least two points are needed.
 */
using System.Windows;
using System;
using System.Collections.Generic;

using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    class SplineNew
    {
        private Point[] p;

        private Point[] cubic;

        private Point[] quadratic;

        private Point[] linear;

        private Point[] constant;

        private int nCount;

        /// <summary>
        /// Coefficient rows for t³, t², t and 1, each weighing the four points around a segment.
        /// Summing each column shows the curve equals the second point at t = 0 and the third at t
        /// = 1, so it passes through every input point.
        /// </summary>
        private static double[,] basis = new double[,]
        {
            { -0.5, 1.5, -1.5, 0.5 },
            { 1.0, -2.5, 2.0, -0.5 },
            { -0.5, 0.0, 0.5, 0.0 },
            { 0.0, 1.0, 0.0, 0.0 }
        };

        /// <summary>
        /// Returns the array given to the constructor itself, not a copy.
        /// </summary>
        public Point[] Points => p;

        public SplineNew(Point[] points)
        {
            p = points;
            nCount = points.Length;
            cubic = new Point[nCount - 1];
            quadratic = new Point[nCount - 1];
            linear = new Point[nCount - 1];
            constant = new Point[nCount - 1];

            for (int i = 0; i < nCount - 1; i++)
            {
                // At the ends the missing neighbour is replaced by the end point: segment 0 reuses
                // points[0] and the last segment reuses the last point.
                Point point = ((i == 0) ? points[i] : points[i - 1]);
                Point point2 = points[i];
                Point point3 = points[i + 1];
                Point point4 = ((i == nCount - 2) ? points[i + 1] : points[i + 2]);
                cubic[i].X = point.X * basis[0, 0] + point2.X * basis[0, 1] + point3.X * basis[0, 2] + point4.X * basis[0, 3];
                quadratic[i].X = point.X * basis[1, 0] + point2.X * basis[1, 1] + point3.X * basis[1, 2] + point4.X * basis[1, 3];
                linear[i].X = point.X * basis[2, 0] + point2.X * basis[2, 1] + point3.X * basis[2, 2] + point4.X * basis[2, 3];
                constant[i].X = point.X * basis[3, 0] + point2.X * basis[3, 1] + point3.X * basis[3, 2] + point4.X * basis[3, 3];
                cubic[i].Y = point.Y * basis[0, 0] + point2.Y * basis[0, 1] + point3.Y * basis[0, 2] + point4.Y * basis[0, 3];
                quadratic[i].Y = point.Y * basis[1, 0] + point2.Y * basis[1, 1] + point3.Y * basis[1, 2] + point4.Y * basis[1, 3];
                linear[i].Y = point.Y * basis[2, 0] + point2.Y * basis[2, 1] + point3.Y * basis[2, 2] + point4.Y * basis[2, 3];
                constant[i].Y = point.Y * basis[3, 0] + point2.Y * basis[3, 1] + point3.Y * basis[3, 2] + point4.Y * basis[3, 3];
            }
        }

        public Point GetP(double t)
        {
            // The whole part picks the segment, clamped to 0 … nCount − 2, and the rest is the
            // position within it. With 5 points, t = 2.25 gives segment 2 at 0.25, and t = 4 gives
            // segment 3 at 1, which is the last point. Outside 0 … nCount − 1 the fraction leaves
            // 0 … 1 and the cubic is extrapolated.
            int segment = (int)t;
            if (segment < 0)
            {
                segment = 0;
            }

            if (segment > nCount - 2)
            {
                segment = nCount - 2;
            }

            Point result = default(Point);
            double fraction = t - (double)segment;
            // Horner form of cubic·f³ + quadratic·f² + linear·f + constant.
            result.X = ((cubic[segment].X * fraction + quadratic[segment].X) * fraction + linear[segment].X) * fraction + constant[segment].X;
            result.Y = ((cubic[segment].Y * fraction + quadratic[segment].Y) * fraction + linear[segment].Y) * fraction + constant[segment].Y;
            return result;
        }

        public Point[] GetPs()
        {
            List<Point> list = new List<Point>();
            Point p = GetP(0.0);
            list.Add(p);
            // The step grows with the point count: 5 points give 0.01, or about 400 samples over t
            // from 0 to 4.
            double step = (double)nCount * 0.002;
            double t = step;
            while (true)
            {
                Point p2 = GetP(t);
                // A sample is kept only if it moved 1 unit or more in X or Y from the last kept
                // one, so the final input point may be dropped when it lies close to the previous
                // kept sample.
                if (Math.Abs(p.X - p2.X) >= 1.0 || Math.Abs(p.Y - p2.Y) >= 1.0)
                {
                    list.Add(p2);
                    p = p2;
                }

                // The test comes after the sample has been checked, so the last sample taken lies
                // just past t = nCount − 1.
                if (t > (double)(nCount - 1))
                {
                    break;
                }

                t += step;
            }

            return list.ToArray();
        }

        /// <summary>
        /// Same sampling as GetPs, returned as a PointCollection.
        /// </summary>
        public PointCollection GetPses()
        {
            PointCollection pointCollection = new PointCollection();
            Point point = GetP(0.0);
            pointCollection.Add(point);
            double step = (double)nCount * 0.002;
            double t = step;
            while (true)
            {
                Point item = GetP(t);
                if (Math.Abs(point.X - item.X) >= 1.0 || Math.Abs(point.Y - item.Y) >= 1.0)
                {
                    pointCollection.Add(item);
                    point = item;
                }

                if (t > (double)(nCount - 1))
                {
                    break;
                }

                t += step;
            }

            return pointCollection;
        }
    }
}
