/*
 * Renders radar data in a 2D chart view. __view works out the data range to show, and Plot turns
 * every series into one plotted element per value plus a connecting line. IsPolar switches the
 * horizontal range to a fixed 0–360 and is also registered in the options bag. __view calls
 * AnalyzeData before reading A, while Plot reads A.NRows and A.NCols without calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RadarRenderer : BaseRenderer, IView2DRenderer
	{
		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="RadarRenderer"/> class.
		/// </summary>
		public RadarRenderer()
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Identifies the <see cref="IsPolar"/> dependency property.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly DependencyProperty IsPolarProperty = DependencyProperty.Register("IsPolar", typeof(bool), typeof(RadarRenderer));

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsPolar
		{
			get { return (bool)GetValue(IsPolarProperty); }
			set { SetValue(IsPolarProperty, value); }
		}

		#endregion

		#region IView2DRenderer Members

		AxisStyle IView2DRenderer.Axis
		{
			get { return AxisStyle.Radar; }
		}

		Rect IView2DRenderer.__view(Size sz)
		{		
			AnalyzeData(IsStacked);
			Rect r = new Rect();

			if (A.NRows > 0 && A.NCols > 0)
			{
				// horizon
				if (IsPolar)
				{
					// Polar mode spans 0 to 360 regardless of the X data.
					r.X = 0;
					r.Width = 360;
				}
				else if (A.n1 >= 2) // X data available
				{
					r.X = A.Xmin;
					r.Width = A.Xmax - A.Xmin;
				}
				else // no X axis data, by index
				{
					r.X = 0;
					r.Width = A.NCols;
				}

				if (r.Width == 0) // all values in index are equal
					r.Width = 1;

				double min, max;
				if (IsStacked)
				{
					if (IsStacked100)
					{
						// Stacked 100%: the first Minvals and Maxvals entries are scaled by 100,
						// and equal values fall back to a 0–100 range.
						min = A.Minvals[0] * 100.0;
						max = A.Maxvals[0] * 100.0;

						if (min == max)
						{
							min = 0;
							max = 100;
						}
					}
					else
					{
						min = A.Minvals[0];
						max = A.Maxvals[0];

						// Plain stacking always includes 0 in the range, so min and max can only
						// be equal when both are 0.
						if (max < 0)
							max = 0;
						if (min > 0)
							min = 0;
					}
				}
				else
				{
					min = A.Ymin;
					max = A.Ymax;
				}

				if (min == max)
				{
					// Pads a flat range by 10% of its value, or by 0.5 around zero: 20 and 20
					// become 18 to 22, and 0 and 0 become −0.5 to 0.5.
					double d = min == 0 ? 0.5 : Math.Abs(min * 0.1);
					min -= d;
					max += d;
				}

				r.Y = min;
				r.Height = max - min;
			}

			// With no rows or columns, the empty default Rect is returned.
			return r;
		}

		Visual[] IView2DRenderer.Plot()
		{
			int series = A.NRows; // number of series
			int values = A.NCols; // data values in series

			if (series == 0 || values == 0)
				return null;

			IPlotElement defaultSymbol = null;
			// A default symbol is created up front; when a point takes it, another is made at
			// once, so no instance goes to two points.
			defaultSymbol = this.CreateElement(this.Symbol as DataTemplate, null);
			List<Visual> visuals = new List<Visual>();

			for (int s = 0; s < series; s++) // series
			{
				DataSeries ds = (DataSeries)this.Series[s];

				// current brush
				if (ds.SymbolShape == null) // it can be defined in dataseries
					ds.SymbolShape = StyleGen.GetShapeStyle();
				var fillstyle = ds.SymbolShape;

				// Row 0 of the values holds Y; row 1 holds X when present, otherwise the point
				// index serves as X.
				double[,] data = ds.GetValues();
				if (data == null)
					continue;
				int length = data.GetLength(1);
				int dim = data.GetLength(0);

				RenderContext ctx = new RenderContext(this, ds, length);

				ctx.Bounds = this.CoordConverter.ViewBounds;

				// Marks where this series' visuals begin, so its connecting line can be inserted
				// ahead of its symbols.
				int curfirstChild = visuals.Count;
				for (int v = 0; v < length; v++)
				{
					// With the point color scheme the fill is chosen by point index, so point v
					// gets the same style in every series.
					if (this.ColorScheme == ColorScheme.Point)
						fillstyle = this.StyleGen.Get(v);

					// create style
					double d0 = data[0, v]; // Y
					double d1 = (dim >= 2) ? data[1, v] : v;  // X
					bool isDotSymbol = false;

					Style symbolStyle = GetStyle(ds, s, v);
					// Element lookup falls through in order: the series symbol template, then its
					// SymbolMarker, then the chart type's symbol or the default symbol. When
					// ChartType is set, the default symbol is not tried even if the ChartTypes
					// lookup fails.
					IPlotElement ele = this.CreateElement(ds.Symbol, symbolStyle);
					if (ele == null)
					{
						ele = PlotElement.Create(ds.SymbolMarker);
						if (ele != null && symbolStyle != null)
							ele.Style = symbolStyle;
					}

					if (ele == null && ds.ChartType != null)
					{
						ChartSubtype cv = ChartTypes.Find(ds.ChartType.ToString());
						if (cv != null)
							ele = this.CreateElement(cv.Symbol, symbolStyle);
					}
					else if (ele == null && ds.IsDefaultSymbol &&
						defaultSymbol != null)
					{
						ele = defaultSymbol;
						ele.Style = symbolStyle;
						defaultSymbol = this.CreateElement(this.Symbol as DataTemplate, null);
					}
					// A point with a label or tooltip template but no symbol still gets an
					// invisible 5×5 dot to carry them; that dot is raised to Z index 2.
					if (ele == null &&
						((ds.PointLabelTemplate != null) || (ds.PointTooltipTemplate != null)))
					{
						ele = new DotSymbol()
						{
							Fill = m_transparentBrush,
							Size = new Size(5, 5),
							Stroke = m_transparentBrush
						};
						isDotSymbol = true;
					}

					Point pt = this.CoordConverter.ConvertPoint(new Point(d1, d0));
					// The point is stored in the context before the NaN check, so the connecting
					// line receives every index; a NaN coordinate skips only the symbol.
					ctx.SetPoint(v, pt.X, pt.Y, 0);

					if (double.IsNaN(pt.X) || double.IsNaN(pt.Y))
						continue;

					var dp = ds.CreateDataPoint(s, v);

					var ele2 = this.RenderElement(visuals, ele, ds, ctx, fillstyle, dp);
					var uie = ele2 as UIElement;
					if (uie != null)
					{
						if (isDotSymbol)
							Panel.SetZIndex(uie, 2);
					}
				}

				var eleLine = this.RenderConnection(ds, ctx, s);
				if (eleLine != null)
				{
					// The line's data point uses index −1, as it stands for the whole series.
					eleLine.DataPoint = ds.CreateDataPoint(s, -1);
					visuals.Insert(curfirstChild, eleLine);
				}
			}

			return visuals.ToArray();
		}

		#endregion		

		SolidColorBrush m_transparentBrush = System.Windows.Media.Brushes.Transparent;

		/// <summary>
		/// Initializes the options in the OptionsBag.
		/// </summary>
		protected override void InitOptions()
		{
			base.InitOptions();
			// Registers IsPolar in the options bag alongside the base options.
			OptionsBag.Add("IsPolar", RadarRenderer.IsPolarProperty);
		}
	}
}
