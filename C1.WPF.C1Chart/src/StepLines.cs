/*
 * Draws a step-line series. It passes rc.Points through Lines.a together with the inverted flag,
 * then builds figures with RenderSegment and appends them to the PathGeometry in geometry. When
 * rc.r is true, each hole-free segment is rendered on its own; otherwise all points go through as
 * one run. With custom clipping, the 2D bounds go to RenderSegment; without it, the element's Clip
 * is set to those bounds.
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
	/// Represents a 2D step line series.
	/// </summary>
	public class StepLines : Lines
	{
		/// <summary>
		/// Returns false for fewer than two points. A renderer that isn't a BaseRenderer counts as
		/// not inverted.
		/// </summary>
		protected override bool Render(RenderContext rc)
		{
			Point[] points = rc.Points;
			if (points == null || points.Length < 2)
				return false;
			
			BaseRenderer renderer = rc.Renderer as BaseRenderer;
			Boolean inverted = renderer != null && renderer.Inverted;
			points = Lines.a(points, inverted);

			Rect clip = rc.Bounds2D;
			Boolean customClipping = rc.IsCustomClipping;
			PathGeometry p = this.geometry as PathGeometry;

			if (rc.r)
			{
				List<Point[]> segments = SplitPointsWithHoles(points);
				if (segments != null)
				{
					for (Int32 i = 0; i < segments.Count; i++)
					{
						PathFigure[] filler = RenderSegment(segments[i], double.NaN, customClipping ? clip : Rect.Empty);
						Int32 segments_qty = filler.Length;
						for (Int32 j = 0; j < segments_qty; j++)
							p.Figures.Add(filler[j]);
					}
				}
			}
			else
			{
				PathFigure[] filler = RenderSegment(points, double.NaN, customClipping ? clip : Rect.Empty);
				Int32 segments_qty = filler.Length;
				for (Int32 j = 0; j < segments_qty; j++)
					p.Figures.Add(filler[j]);
			}
			if (!customClipping)
			{
				RectangleGeometry rg = new RectangleGeometry();
				rg.Rect = clip;
				this.Clip = rg;
			}
			return true;
		}
	}
}
