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

        private static double[,] basis = new double[,]
        {
            { -0.5, 1.5, -1.5, 0.5 },
            { 1.0, -2.5, 2.0, -0.5 },
            { -0.5, 0.0, 0.5, 0.0 },
            { 0.0, 1.0, 0.0, 0.0 }
        };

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
            int num = (int)t;
            if (num < 0)
            {
                num = 0;
            }

            if (num > nCount - 2)
            {
                num = nCount - 2;
            }

            Point result = default(Point);
            double num2 = t - (double)num;
            result.X = ((cubic[num].X * num2 + quadratic[num].X) * num2 + linear[num].X) * num2 + constant[num].X;
            result.Y = ((cubic[num].Y * num2 + quadratic[num].Y) * num2 + linear[num].Y) * num2 + constant[num].Y;
            return result;
        }

        public Point[] GetPs()
        {
            List<Point> list = new List<Point>();
            Point p = GetP(0.0);
            list.Add(p);
            double num = (double)nCount * 0.002;
            double num2 = num;
            while (true)
            {
                Point p2 = GetP(num2);
                if (Math.Abs(p.X - p2.X) >= 1.0 || Math.Abs(p.Y - p2.Y) >= 1.0)
                {
                    list.Add(p2);
                    p = p2;
                }

                if (num2 > (double)(nCount - 1))
                {
                    break;
                }

                num2 += num;
            }

            return list.ToArray();
        }

        public PointCollection GetPses()
        {
            PointCollection pointCollection = new PointCollection();
            Point point = GetP(0.0);
            pointCollection.Add(point);
            double num = (double)nCount * 0.002;
            double num2 = num;
            while (true)
            {
                Point item = GetP(num2);
                if (Math.Abs(point.X - item.X) >= 1.0 || Math.Abs(point.Y - item.Y) >= 1.0)
                {
                    pointCollection.Add(item);
                    point = item;
                }

                if (num2 > (double)(nCount - 1))
                {
                    break;
                }

                num2 += num;
            }

            return pointCollection;
        }
    }
}
