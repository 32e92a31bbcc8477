/*
 * Lays out one pie per series in a grid and draws each non-empty value of a series as a slice of
 * that pie. __view must run before Plot: it stores the plot size, calls AnalyzeData and sets the
 * row and column counts that Plot reads, then returns a viewport one unit per pie, centered on the
 * origin. Plot converts each grid cell to a pixel center, optionally places the series label above
 * the pie, and emits slice elements through the symbol template, advancing the start angle by each
 * slice's sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Pie renderer.
	/// </summary>
	public class PieRenderer : BasePieRenderer, IView2DRenderer
	{
		/// <summary>
		/// Default symbol.
		/// </summary>
		static DataTemplate __defaultSymbol = PieRenderer.DefaultSymbolTemplate;

		#region Static helpers

		/// <summary>
		/// Gets the default symbol template.
		/// </summary>
		private static DataTemplate DefaultSymbolTemplate
		{
			get
			{
				DataTemplate d = new DataTemplate();
				d.VisualTree = new FrameworkElementFactory(typeof(Pie));
				// Sealing makes the template immutable, so the single static instance can be
				// shared by every renderer.
				d.Seal();
				return d;
			}
		}

		#endregion

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="PieRenderer"/> class.
		/// </summary>
		public PieRenderer()
		{
			Symbol = __defaultSymbol;
		}

		#endregion

		#region Private fields

		Size __plotSize = new Size();

		#endregion

		#region IView2DRenderer Members

		AxisStyle IView2DRenderer.Axis
		{
			get { return AxisStyle.None; }
		}

		/// <summary>
		/// Tries each column count from 1 to pieCount and keeps the one whose cell has the largest
		/// smaller side; because of the strict comparison, ties keep the fewer columns. Example, 3
		/// pies in 300x100: 1 column gives 300x33, 2 give 150x50, 3 give 100x100, so 3 columns and
		/// 1 row win. On an empty count or size it returns false, leaving pieCount columns and 1
		/// row.
		/// </summary>
		private bool __calculateRowsColumns(int pieCount, Size size)
		{
			m_pieNumCols = pieCount;
			m_pieNumRows = 1;

			if (pieCount < 1)
			{
				return false;
			}

			if (size.Height <= 0 || size.Width <= 0)
			{
				return false;
			}

			double maxPieRadius = 0, d;
			for (int ncol = 1; ncol <= pieCount; ncol++)
			{
				// Ceiling division, e.g. 5 pies in 2 columns need 3 rows.
				int nrow = (pieCount + ncol - 1) / ncol; // number of rows
				double w = size.Width / ncol;
				double h = size.Height / nrow;

				d = w;
				if (h < d)
					d = h;

				if (d > maxPieRadius)
				{
					maxPieRadius = d;
					m_pieNumCols = ncol;
					m_pieNumRows = nrow;
				}
			}

			return true;
		}

		int m_pieNumRows, m_pieNumCols;

		/// <summary>
		/// Gets the cartesian (viewport) coordinates.
		/// </summary>
		/// <returns>Returns Windows <see cref="Rect"/> structure.</returns>
		Rect IView2DRenderer.__view(Size sz)
		{
			if (this.__plotSize != sz)
				this.__plotSize = sz;

			Rect r = new Rect();
			this.AnalyzeData(false);

			// The counts stay zero only when there are no series or values, and in that case Plot
			// returns before dividing by them.
			this.m_pieNumRows = 0;
			this.m_pieNumCols = 0;

			int series = A.NRows; // number of series
			int values = A.NCols; // data values in series

			if (series > 0 && values > 0 &&
				this.__calculateRowsColumns(series, sz)) // calculate number of pies in one row
			{
				// If the layout fails, r stays an empty Rect.
				r.X = -0.5 * m_pieNumCols;
				r.Width = m_pieNumCols;
				r.Y = -0.5 * m_pieNumRows;
				r.Height = m_pieNumRows;
			}

			return r;
		}

		Visual[] IView2DRenderer.Plot()
		{
			int series = A.NRows; // number of series
			int values = A.NCols; // data values in series

			if (series == 0 || values == 0)
				return null;

			List<Visual> visuals = new List<Visual>();

			int idxRow = 0; int idxCol = 0;
			double rw = __plotSize.Width, rh = __plotSize.Height;
			double w = rw / m_pieNumCols, h = rh / m_pieNumRows;
			// The base radius is half the smaller side of a cell, so a pie of Radius 1 just
			// touches its cell.
			double radius = 0.5 * Math.Min(rw / m_pieNumCols, rh / m_pieNumRows);

			double offset = this.Offset;

			double startAngle = 0;
			var dir = SweepDirection.Clockwise;
			var chart = Chart;
			if (chart != null)
			{
				startAngle = PieOptions.GetStartingAngle(chart);
				dir = PieOptions.GetDirection(chart);
			}

			for (int s = 0; s < series; s++)
			{
				double pieRadius = radius * this.Radius;

				// Grid-relative center, then scaled to pixels. With 3 columns, idxCol 0 gives -1,
				// and w * -1 + 1.5w = 0.5w, the middle of the first cell.
				Point p = new Point(idxCol - 0.5 * m_pieNumCols + 0.5, idxRow - 0.5 * m_pieNumRows + 0.5);
				p.X = w * p.X + 0.5 * rw;
				p.Y = h * p.Y + 0.5 * rh;

				var ds = Series[s];
				var datasrc = ds as DataSeries;
				double sum = (A.Posvals[s] - A.Negvals[s]);

				// add pie label
				if (!string.IsNullOrEmpty(datasrc.Label))
				{
					TextBlock lbl = new TextBlock();
					lbl.Text = datasrc.Label;
					var ctrl = ((IRenderer)this).Visual as Control;
					if (ctrl != null)
					{
						lbl.FontFamily = ctrl.FontFamily;
						lbl.FontSize = ctrl.FontSize;
						lbl.FontStretch = ctrl.FontStretch;
						lbl.FontStyle = ctrl.FontStyle;
						lbl.FontWeight = ctrl.FontWeight;
					}

					var sz = Utils.GetDesiredSize(lbl);
					Canvas.SetLeft(lbl, p.X - 0.5 * sz.Width);
					// If the label and pie together are taller than half a cell, the radius
					// shrinks so the label fits directly above the pie.
					if (sz.Height + pieRadius > 0.5 * h) // reduce radius to fit label
						pieRadius = 0.5 * h - sz.Height;
					Canvas.SetTop(lbl, p.Y - pieRadius - sz.Height);
					visuals.Add(lbl);
				}

				double angle = startAngle;
				// Converts the Offset fraction to pixels and shrinks the radius by the same
				// fraction. Example: Offset 0.1 and radius 100 give a 10-pixel offset and a radius
				// of 90.
				if (offset > 0)
				{
					offset = Offset * pieRadius;
					pieRadius *= 1.0 - Offset;
				}

				double[,] data = ds.GetValues();
				int length = (data == null) ? 0 : data.GetLength(1);
				for (int v = 0; v < length; v++)
				{
					double d0 = data[0, v]; // get Y value
					// Skipped values do not advance the angle; negative values use their
					// magnitude.
					if (double.IsNaN(d0) || d0 == 0) // empty value
						continue;

					// create style
					var fillstyle = this.StyleGen.Get(v);

					double sweep = Math.Abs(d0) / sum * 360;
					if (sweep == 0)
						continue;

					if (dir == SweepDirection.Counterclockwise)
						sweep = -sweep;

					Point center = p;

					// offset
					if (offset > 0 && Math.Abs(sweep) != 360)
					{
						double ofsAngle = (Math.PI / 180) * (angle + 0.5 * sweep);
						center.X += offset * Math.Cos(ofsAngle);
						center.Y += offset * Math.Sin(ofsAngle);
					}

					var pieContext = new PieRenderContext();
					// A negative sweep is passed as a positive extent that starts at angle +
					// sweep, so both directions cover the same arc.
					if (sweep < 0)
						pieContext.PieInfo = new PieInfo(center, pieRadius, pieRadius, InnerRadius, angle + sweep, -sweep, 0);
					else
						pieContext.PieInfo = new PieInfo(center, pieRadius, pieRadius, InnerRadius, angle, sweep, 0);

					var dp = datasrc.CreateDataPoint(s, v);

					var ele = this.CreateElement(this.Symbol as DataTemplate, datasrc.SymbolStyle);
					RenderElement(visuals, ele, datasrc, pieContext, fillstyle, dp);
					angle += sweep;
				}

				// Pies fill the grid row by row.
				idxCol++;
				if (idxCol >= m_pieNumCols)
				{
					idxCol = 0;
					idxRow++;
				}
			}

			return visuals.ToArray();
		}

		#endregion
	}
}
