/*
 * Holds radar chart geometry: a center and radius from a plot rectangle, and a conversion from
 * data angles to drawing angles.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
	internal class RadarView
	{
		public double Radius;
		public Point ViewCenter;
		public SweepDirection Direction = SweepDirection.Clockwise;
		public bool Is3D;
		public double Angle;

		public void UpdateViewCenter(Rect rect)
		{
			Radius = 0.5 * Math.Min(rect.Width, rect.Height);
			ViewCenter = new Point(rect.X + 0.5 * rect.Width, rect.Y + 0.5 * rect.Height);
		}
		public Rect GetPlotRect(double len)
		{
			return new Rect(ViewCenter.X - len, ViewCenter.Y - len, 2 * len, 2 * len);
		}
		public double GetAngle(double angle)
		{
			if (Direction == SweepDirection.Counterclockwise)
				angle = -angle;
			// Counterclockwise negates the angle first, then the Angle offset in degrees is added
			// as radians and a quarter turn is subtracted, so with Angle 0 a data angle of 0 maps
			// to -π/2.
			return angle + Angle * Math.PI / 180 - 0.5 * Math.PI;
		}
	}
}
