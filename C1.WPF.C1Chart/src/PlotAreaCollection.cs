/*
 * Sizes the rows and columns of the plot area grid. Column and row definitions carry GridLength
 * values that default to Auto. CalcSpaceForColumns and CalcSpaceForRows read those values, fill
 * positions beyond the defined count with Auto, and pass them to InternalCalcSpace, which splits
 * the available length much like a WPF Grid with star sizing.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Represents a column definition of the plot area matrix.
	/// </summary>
	public class PlotAreaColumnDefinition : DependencyObject
	{
		/// <summary>
		/// Gets or sets the column width in the matrix.
		/// </summary>
		public GridLength Width
		{
			get { return (GridLength)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		/// <summary>
		/// Identifies the Width dependency property.
		/// </summary>
		public static readonly DependencyProperty WidthProperty =
			DependencyProperty.Register("Width", typeof(GridLength), typeof(PlotAreaColumnDefinition), new PropertyMetadata(GridLength.Auto));
	}

	/// <summary>
	/// Represents a row definition of the plot area matrix.
	/// </summary>
	public class PlotAreaRowDefinition : DependencyObject
	{
		/// <summary>
		/// Gets or sets the row height in the matrix.
		/// </summary>
		public GridLength Height
		{
			get { return (GridLength)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}

		/// <summary>
		/// Identifies the Height dependency property.
		/// </summary>
		public static readonly DependencyProperty HeightProperty =
			DependencyProperty.Register("Height", typeof(GridLength), typeof(PlotAreaRowDefinition), new PropertyMetadata(GridLength.Auto));
	}

	/// <summary>
	/// Represents a collection of PlotArea objects.
	/// </summary>
	public class PlotAreaCollection : ObservableCollection<PlotArea>
	{
		ObservableCollection<PlotAreaColumnDefinition> colDefinitions;
		ObservableCollection<PlotAreaRowDefinition> rowDefinitions;
		/// <summary>
		/// Creates a new instance of the PlotAreaCollection object.
		/// </summary>
		internal PlotAreaCollection()
			: base()
		{
			this.colDefinitions = new ObservableCollection<PlotAreaColumnDefinition>();
			this.rowDefinitions = new ObservableCollection<PlotAreaRowDefinition>();
		}


		/// <summary>
		/// Returns one width per column; ncols must be positive, but may exceed the number of
		/// column definitions.
		/// </summary>
		internal double[] CalcSpaceForColumns(double space, int ncols)
		{
			if (ncols <= 0)
				throw new ArgumentException("ncols");
			GridLength[] cols = new GridLength[ncols];
			for (int i = 0; i < ncols; i++)
			{
				// Columns without a definition count as Auto, which InternalCalcSpace treats as
				// one star.
				if (i < this.ColumnDefinitions.Count)
					cols[i] = this.ColumnDefinitions[i].Width;
				else
					cols[i] = GridLength.Auto;
			}
			return this.InternalCalcSpace(space, ncols, cols);
		}

		/// <summary>
		/// Row counterpart of CalcSpaceForColumns, reading Height instead of Width.
		/// </summary>
		internal double[] CalcSpaceForRows(double space, int nrows)
		{
			if (nrows <= 0)
				throw new ArgumentException("nrows");
			GridLength[] rows = new GridLength[nrows];
			for (int i = 0; i < nrows; i++)
			{
				if (i < this.RowDefinitions.Count)
					rows[i] = this.RowDefinitions[i].Height;
				else
					rows[i] = GridLength.Auto;
			}
			return this.InternalCalcSpace(space, nrows, rows);
		}
		/// <summary>
		/// First pass fixes absolute sizes and sums star weights; second pass shares what is left
		/// among star and Auto entries. Example: space 300 with [100 px, 2*, Auto] gives
		/// total_absolute 100, total_star 3, unit 200/3, so the result is 100, 133.33, 66.67.
		/// </summary>
		internal double[] InternalCalcSpace(double space, int nrows, GridLength[] rows)
		{
			double[] rh = new double[nrows];
			double total_absolute = 0, total_star = 0;
			int i;
			for (i = 0; i < nrows; i++)
			{
				if (rows[i].IsAbsolute)
				{
					rh[i] = rows[i].Value;
					total_absolute += rh[i];
				}
				else if (rows[i].IsStar)
				{
					total_star += rows[i].Value;
				}
				else if (rows[i].IsAuto)
				{
					// Auto gets no content measurement here; it behaves exactly like 1*.
					total_star += 1;
				}
			}
			double total = space - total_absolute;
			// If every entry is absolute, total_star is 0 and unit is infinite or NaN, but no
			// entry then reads it.
			double unit = total / total_star;
			for (i = 0; i < nrows; i++)
			{
				if (rows[i].IsStar)
				{
					rh[i] = unit * rows[i].Value;
				}
				else if (rows[i].IsAuto)
				{
					rh[i] = unit;
				}
				// When absolute sizes exceed space, total is negative and star entries come out
				// negative, so they are clamped to 0.
				if (rh[i] < 0)
					rh[i] = 0;
			}
			return rh;
		}


		/// <summary>
		/// Gets the collection of column definitions.
		/// </summary>
		public ObservableCollection<PlotAreaColumnDefinition> ColumnDefinitions
		{
			get
			{
				return colDefinitions;
			}
		}

		/// <summary>
		/// Gets the collection of row definitions.
		/// </summary>
		public ObservableCollection<PlotAreaRowDefinition> RowDefinitions
		{
			get
			{
				return rowDefinitions;
			}
		}
	}
}
