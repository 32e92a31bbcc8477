using System;
using System.Windows;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Structure that contains the information of a rendered pie.
    /// </summary>
    public struct PieInfo
    {
        /// <summary>
        /// Gets or sets the center of the pie.
        /// </summary>
        public Point Center;
        /// <summary>
        /// Gets or sets the width radius.
        /// </summary>
        public double RadiusX;
        /// <summary>
        /// Gets or sets the height radius.
        /// </summary>
        public double RadiusY;
        /// <summary>
        /// Gets or sets the angle of the pie.
        /// </summary>
        public double Angle;
        /// <summary>
        /// Gets or sets the sweep of the pie.
        /// </summary>
        public double Sweep;
        /// <summary>
        /// Gets or sets the height of the pie.
        /// </summary>
        public double Height;
        /// <summary>
        /// Gets or sets the inner radius of the pie.
        /// </summary>
        public double InnerRadius;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="center">Center.</param>
        /// <param name="radiusX">Radius X.</param>
        /// <param name="radiusY">Radius Y.</param>
        /// <param name="inner">Inner radius.</param>
        /// <param name="angle">Angle.</param>
        /// <param name="sweep">Sweep.</param>
        /// <param name="height">Height.</param>
        public PieInfo(Point center, double radiusX, double radiusY, double inner, double angle, double sweep, double height)
        {
            Center = center;
            RadiusX = radiusX;
            RadiusY = radiusY;
            InnerRadius = inner;
            Angle = angle;
            Sweep = sweep;
            Height = height;

            if (InnerRadius > 1)
                InnerRadius = 1;
            else if (InnerRadius < 0)
                InnerRadius = 0;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            return Center.GetHashCode() ^ Angle.GetHashCode() ^ Height.GetHashCode() ^ InnerRadius.GetHashCode() ^
                RadiusX.GetHashCode() ^ RadiusY.GetHashCode() ^ Sweep.GetHashCode();
        }

        /// <summary>
        /// Overrides the equals operator.
        /// </summary>
        /// <param name="pie1">A <see cref="PieInfo"/> value.</param>
        /// <param name="pie2">A <see cref="PieInfo"/> value.</param>
        /// <returns>The valuation of the operation.</returns>
        public static bool operator ==(PieInfo pie1, PieInfo pie2)
        {
            return pie1.Angle == pie2.Angle && pie1.Center == pie2.Center &&
                pie1.Height == pie2.Height && pie1.InnerRadius == pie2.InnerRadius &&
                pie1.RadiusX == pie2.RadiusX && pie1.RadiusY == pie2.RadiusY &&
                pie1.Sweep == pie2.Sweep;
        }

        /// <summary>
        /// Overrides the not equals operator.
        /// </summary>
        /// <param name="pie1">A <see cref="PieInfo"/> value.</param>
        /// <param name="pie2">A <see cref="PieInfo"/> value.</param>
        /// <returns>The valuation of the operation.</returns>
        public static bool operator !=(PieInfo pie1, PieInfo pie2)
        {
            return !(pie1 == pie2);
        }

        /// <summary>
        /// Determines whether the specified value is equal to the current instance.
        /// </summary>
        /// <param name="value">A PieInfo value to compare to this instance.</param>
        public bool Equals(PieInfo value)
        {
            return this == value;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The object to compare to this instance.</param>
        public override bool Equals(object obj)
        {
            if ((obj == null) || !(obj is PieInfo))
            {
                return false;
            }

            PieInfo pie = (PieInfo)obj;

            return this == pie;
        }

        internal Point GetOffsetPoint()
        {
            double a = (Angle + 0.5 * Sweep) * Math.PI / 180;
            double x = RadiusX * Math.Cos(a);
            double y = RadiusY * Math.Sin(a);
            return new Point(x, y);
        }
    }
}
