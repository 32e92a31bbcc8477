/*
 * Fills a step-area series. Origin is converted to a screen coordinate, with a fallback to an edge
 * of the 2D bounds when the result is NaN. The points pass through Lines.a, are split at holes,
 * and each run becomes a figure through the inherited CreateAreaFigure. Unlike Area, there is no
 * stacked or radar handling, so the fill always goes down to Origin.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Represents a 2D step area series.
	/// </summary>
	public class StepArea : Area
	{
		/// <summary>
		/// Returns false only when the points are null. Otherwise it sets the clip and returns
		/// true, even when no figure was added.
		/// </summary>
		protected override bool Render(RenderContext rc)
		{
			Point[] points = rc.Points;
			if (points == null)
				return false;
			BaseRenderer renderer = rc.Renderer as BaseRenderer;
			Boolean inverted = renderer != null && renderer.Inverted;
			Double? origin = inverted ? rc.ConvertX(this.Origin) : rc.ConvertY(this.Origin);
			Double optimization_radius = double.NaN;
			if ((rc.OptimizationRadiusScope & RenderContext.OptimizationRadiusScopes.OnlyForRefData) > 0)
				optimization_radius = rc.OptimizationRadius;
			List<Point[]> segments;
			Rect bounds2d;
			// The fallback edge comes from Bounds2D here, where Area uses the 3D Bounds.
			if (Double.IsNaN(origin.Value))
			{
				origin = inverted ?
					(rc.t == false ? rc.Bounds2D.X : rc.Bounds2D.X + rc.Bounds2D.Width) :
					(rc.u == true ? rc.Bounds2D.Y : rc.Bounds2D.Y + rc.Bounds2D.Height);
			}
			points = Lines.a(points, inverted);
			segments = SplitPointsWithHoles(points);
			// As in Area, custom clipping widens the bounds by 2 on each side, and Rect.Empty
			// turns clipping off.
			bounds2d = rc.IsCustomClipping ? new Rect(rc.Bounds2D.X - 2, rc.Bounds2D.Y - 2, rc.Bounds2D.Width + 4, rc.Bounds2D.Height + 4) : Rect.Empty;
			if (segments != null)
			{
				PathGeometry p = this.geometry as PathGeometry;
				for (Int32 i = 0; i < segments.Count; i++)
				{
					PathFigure f = null;
					f = this.CreateAreaFigure(segments[i], origin.Value, inverted, optimization_radius, bounds2d);
					if (f != null)
						p.Figures.Add(f);
				}
			}
			this.Clip = new RectangleGeometry() { Rect = rc.Bounds2D };
			return true;
		}
	}
}
