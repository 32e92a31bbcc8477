/*
 * Builds the fill geometry for an area series and adds it to the PathGeometry held in geometry.
 * Render must find that field holding a PathGeometry. In a stacked chart with previous values,
 * Render traces the series' points forward and the previous series' values backward, which makes
 * one closed polygon per series. In every other case the points are split at holes, and
 * CreateAreaFigure turns each run into a figure that is smoothed or thinned, closed down to a
 * baseline and, if asked, clipped. Last, the whole element is clipped to the render bounds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Represents a 2D area series.
	/// </summary>
	public class Area : Lines
	{
		/// <summary>
		/// Baseline in data units. Render uses it only when the chart is neither stacked nor
		/// stacked-100, and converts it to a screen coordinate first.
		/// </summary>
		double origin;
		/// <summary>
		/// Gets or sets the area's origin.
		/// </summary>
        public double Origin
        {
            get { return origin; }
            set { origin = value; }
        }

		protected override Shape LegendShape
		{
			get { return DefaultLegendShape; }
		}


		#region AreaStacked
		#region ClosedPointsCreation

		/// <summary>
		/// Gives each point a partner on the previous stacked series at the same index. The
		/// category-axis coordinate is kept and the value axis is replaced: X when inverted, Y
		/// otherwise. values must hold at least as many entries as points.
		/// </summary>
		private static Point[] GetBaselinePoints(RenderContext rc, bool inverted, Point[] points, double[] values)
		{
			int count = points.Length;
			Point[] result = new Point[count];
			if (inverted)
				for (int i = 0; i < count; i++)
					result[i] = new Point(rc.ConvertX(values[i]), points[i].Y);
			else
				for (int i = 0; i < count; i++)
					result[i] = new Point(points[i].X, rc.ConvertY(values[i]));
			
			return result;
		}

		#endregion
		#endregion

		/// <summary>
		/// Returns false and adds nothing when there are fewer than two points or the renderer
		/// isn't a BaseRenderer. Otherwise it returns true, even if no figure was added.
		/// </summary>
		protected override bool Render(RenderContext rc)
		{
			Point[] points = rc.Points;
			if (points == null || points.Length < 2)
				return false;
			BaseRenderer br = rc.Renderer as BaseRenderer;
			if (br == null)
				return false;

			bool inverted = br.Inverted;
			bool stackRendering = br.IsStacked;
			bool radar = br is RadarRenderer;
			// NaN means no thinning. A radius is used only when the scope includes OnlyForRefData.
			double optimizationRadius = double.NaN;
			if ((rc.OptimizationRadiusScope & RenderContext.OptimizationRadiusScopes.OnlyForRefData) > 0)
				optimizationRadius = rc.OptimizationRadius;

			double[] lastValues = rc.PreviousValues;
			Point[] renderPoints = null;

			PathGeometry path = this.geometry as PathGeometry;

			// The first series of a stack has no previous values, so it takes the else branch and
			// fills down to zero.
			if (stackRendering && lastValues != null)
			{
				int pointsCountXYZ = points.Length;

				// If the lengths differ, renderPoints stays null and this series adds no figure,
				// but the clip below is still set.
				if (lastValues != null && lastValues.Length == pointsCountXYZ)
				{
					// Smoothing needs more than three points. The top edge and the baseline are
					// smoothed separately and then joined.
					if (this.Smoothed && pointsCountXYZ > 3)
					{
						Point[] rp = GetBaselinePoints(rc, inverted, points, lastValues);
						SplineNew spline = new SplineNew(points);
						points = spline.GetPs();
						SplineNew spline2 = new SplineNew(rp);
						rp = spline2.GetPs();
						pointsCountXYZ = points.Length;
						// The top edge runs forward and the baseline runs backward. For example,
						// top T0 T1 T2 and baseline B0 B1 B2 give T0 T1 T2 B2 B1 B0, an outline
						// that does not cross itself.
						renderPoints = new Point[2 * pointsCountXYZ];
						for (int i = 0; i < pointsCountXYZ; i++)
						{
							renderPoints[i] = points[i];
							renderPoints[pointsCountXYZ + i] = rp[pointsCountXYZ - i - 1];
						}
					}
					else
					{
						renderPoints = new Point[2 * pointsCountXYZ];
						for (int i = 0; i < pointsCountXYZ; i++)
						{
							renderPoints[i] = points[i];
							if (inverted)
								renderPoints[pointsCountXYZ + i] = new Point(rc.ConvertX(lastValues[pointsCountXYZ - i - 1]), points[pointsCountXYZ - i - 1].Y);
							else
								renderPoints[pointsCountXYZ + i] = new Point(points[pointsCountXYZ - i - 1].X, rc.ConvertY(lastValues[pointsCountXYZ - i - 1]));
						}
					}
				}

				if (renderPoints != null)
				{
					PathFigure f = this.CreateClosedFigure(renderPoints);
					path.Figures.Add(f);
				}
			}
			else
			{
				double? origin;
				// Stacked and stacked-100 charts fill to value zero. Other charts fill to Origin.
				if (br.IsStacked100 || br.IsStacked)
					origin = inverted ? rc.ConvertX(0) : rc.ConvertY(0);
				else
					origin = inverted ? rc.ConvertX(this.Origin) : rc.ConvertY(this.Origin);

				// When the baseline converts to NaN, one edge of rc.Bounds is used instead; rc.t
				// picks the edge when inverted and rc.u picks it otherwise.
				if (Double.IsNaN(origin.Value))
				{
					double dummy = inverted ?
						(rc.t == false ? rc.Bounds.X : rc.Bounds.X + rc.Bounds.SizeX) :
						(rc.u == true ? rc.Bounds.Y : rc.Bounds.Y + rc.Bounds.SizeY);
					origin = dummy;
				}
				List<Point[]> segments = SplitPointsWithHoles(points);
				// With custom clipping, the clip rectangle is the 2D bounds widened by 2 on every
				// side. Rect.Empty turns polygon clipping off in CreateAreaFigure.
				Rect clipRect = rc.IsCustomClipping ? new Rect(rc.Bounds2D.X - 2, rc.Bounds2D.Y - 2, rc.Bounds2D.Width + 4, rc.Bounds2D.Height + 4) : Rect.Empty;
				if (segments != null)
				{
					for (int i = 0; i < segments.Count; i++)
					{
						Point[] segmentPoints = segments[i];
						PathFigure f = null;
						// Radar segments close on themselves instead of dropping to a baseline.
						if (radar)
							f = this.CreateClosedFigure(segmentPoints);
						else
							f = this.CreateAreaFigure(segmentPoints, origin.Value, inverted, optimizationRadius, clipRect);
						if (f != null)
							path.Figures.Add(f);
					}

				}
			}

			// Only the X and Y extent of the 3D bounds is used for this final clip.
			RectangleGeometry rg = new RectangleGeometry();
			{
				Rect3D rr3 = rc.Bounds;	// [x,y,sx,sy]
				Rect rr2 = new Rect(rr3.X, rr3.Y, rr3.SizeX, rr3.SizeY);
				rg.Rect = rr2;
				this.Clip = rg;
				return true;
			}
		}

		/// <summary>
		/// Needs at least one point. IsClosed draws the last edge back to points[0].
		/// </summary>
		private PathFigure CreateClosedFigure(Point[] points)
		{
			return new PathFigure()
			{
				StartPoint = points[0],
				IsClosed = true,
				IsFilled = true,
				Segments = { 
							new PolyLineSegment(points, true)
						}
			};
		}

		/// <summary>
		/// Uses the given collection as the segment's points directly. IsFilled is left at
		/// PathFigure's default.
		/// </summary>
		private PathFigure CreateFigure(PointCollection points)
		{
			PathFigure result = new PathFigure();
			result.StartPoint = points[0];
			result.IsClosed = true;
			result.Segments = new PathSegmentCollection();
			PolyLineSegment poly = new PolyLineSegment();
			poly.Points = points;
			result.Segments.Add(poly);
			return result;
		}

		/// <summary>
		/// Returns null when clipping leaves nothing, and callers skip null figures.
		/// </summary>
		internal PathFigure CreateAreaFigure(Point[] points, double origin, bool inverted, double optimizationRadius, Rect clipRect)
		{
			PointCollection coll = null;
			int count = points.Length;
			// Smoothing takes priority over thinning, so at most one of them applies.
			if (this.Smoothed && count > 3)
			{
				SplineNew spline = new SplineNew(points);
				coll = spline.GetPses();
				count = points.Length;
			}

			else if (!Double.IsNaN(optimizationRadius))
			{
				coll = DecimateAsCollection(points, optimizationRadius);
				count = points.Length;
			}
			else
			{
				coll = new PointCollection();
				for (int i = 0; i < count; i++)
					coll.Add(points[i]);
			}

			// Adds two corners on the baseline. For example, non-inverted points
			// (10,50),(20,30),(30,40) with origin 100 add (30,100) and then (10,100), and the next
			// step repeats (10,50).
			if (inverted)
			{
				coll.Add(new Point(origin, points[count - 1].Y));
				coll.Add(new Point(origin, points[0].Y));
			}
			else
			{
				coll.Add(new Point(points[count - 1].X, origin));
				coll.Add(new Point(points[0].X, origin));
			}

			coll.Add(coll[0]);

			// The polygon goes to the clipper as an array, and the result is converted back to a
			// collection.
			if (!clipRect.IsEmpty)
			{
				Point[] _p = new Point[coll.Count];
				for (int i = 0; i < coll.Count; i++)
					_p[i] = coll[i];
				_p = PolygonClipping.a(_p, clipRect);
				if (_p != null)
					coll = Utils.PointArray2PointCollection(_p);
				else
					return null;
			}

			return CreateFigure(coll);
		}
	}
}
