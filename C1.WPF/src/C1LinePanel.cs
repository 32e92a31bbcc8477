/*
 * Lays out children in a single row or column, sizing each by the LineDefinition at its index:
 * non-star children take their desired size and star children split the remaining length in
 * proportion to their star values. Pairs builds the child/length list, and measure and arrange
 * each redo the same split from it, so both must agree on order and lengths. Changing Orientation,
 * Reverse or the definitions collection re-runs measure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
	public class C1LinePanel : Panel
	{
		#region definitions

		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
			"Orientation", typeof(Orientation), typeof(C1LinePanel), new PropertyMetadata(Orientation.Horizontal, OnAnyPropertyChanged));

		public static readonly DependencyProperty ReverseProperty = DependencyProperty.Register(
			"Reverse", typeof(bool), typeof(C1LinePanel), new PropertyMetadata(false, OnAnyPropertyChanged));

		#endregion

		#region public

		public System.Windows.Controls.Orientation Orientation
		{
			get { return (System.Windows.Controls.Orientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		public bool Reverse
		{
			get { return (bool)GetValue(ReverseProperty); }
			set { SetValue(ReverseProperty, value); }
		}

		#endregion

		public C1LinePanel()
		{
			// Adding, removing or replacing definitions re-runs layout, but changing Length on a
			// definition already in the collection raises nothing and does not.
			_lineDefinitions.CollectionChanged += (s, e) => InvalidateMeasure();
		}

		private ObservableCollection<LineDefinition> _lineDefinitions = new ObservableCollection<LineDefinition>();

		/// <summary>
		/// Typed as Collection, but the ObservableCollection behind it still raises the changes the
		/// constructor listens for.
		/// </summary>
		public Collection<LineDefinition> LineDefinitions { get { return _lineDefinitions; } }

		private static void OnAnyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((C1LinePanel)sender).InvalidateMeasure();
		}

		class Trace
		{
			public static void Assert(bool b)
			{
				if (!b)
					"".ToString();
			}
		}

		private struct ChildLength { public UIElement Child; public GridLength Length; }

		/// <summary>
		/// Pairs each child with the definition at the same index and falls back to Auto when there
		/// are more children than definitions; Reverse flips the finished list, so each child keeps
		/// its own length but is placed from the far end.
		/// </summary>
		private List<ChildLength> Pairs()
		{
			Trace.Assert(Children.Count <= _lineDefinitions.Count);
			Trace.Assert(!_lineDefinitions.Any(x => x.Length.IsAbsolute));
			var pairs = new List<ChildLength>();
			for (int i = 0; i < Children.Count; i++)
				pairs.Add(new ChildLength { Child = Children[i], Length = i < _lineDefinitions.Count ? _lineDefinitions[i].Length : GridLength.Auto });
			if (Reverse)
				pairs.Reverse();
			return pairs;
		}

		/// <summary>
		/// Measures non-star children first with unbounded length along the line, then gives each
		/// star child its share of what remains; e.g. a width of 300 with Auto children totalling
		/// 100 leaves 200, so 1* and 2* children get 66.7 and 133.3.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			var pairs = Pairs();
			double max = 0, sum = 0;
			foreach (var p in pairs)
			{
				var child = p.Child;
				var length = p.Length;
				if (!length.IsStar)
					if (Orientation == System.Windows.Controls.Orientation.Vertical)
					{
						child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
						sum += child.DesiredSize.Height;
						max = Math.Max(max, child.DesiredSize.Width);
					}
					else
					{
						child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
						sum += child.DesiredSize.Width;
						max = Math.Max(max, child.DesiredSize.Height);
					}
			}
			double starTotal = 0;
			foreach (var p in pairs) if (p.Length.IsStar) starTotal += p.Length.Value;
			// Clamped at zero so that oversized non-star children leave star children a zero share
			// instead of a negative one.
			var remain = Math.Max(0, (Orientation == System.Windows.Controls.Orientation.Vertical ? availableSize.Height : availableSize.Width) - sum);
			double starSum = 0;
			foreach (var p in pairs)
			{
				var child = p.Child;
				var length = p.Length;
				if (length.IsStar)
				{
					var desired = remain * length.Value / starTotal;
					if (Orientation == System.Windows.Controls.Orientation.Vertical)
					{
						child.Measure(new Size(availableSize.Width, desired));
						starSum += child.DesiredSize.Height;
						max = Math.Max(max, child.DesiredSize.Width);
					}
					else
					{
						child.Measure(new Size(desired, availableSize.Height));
						starSum += child.DesiredSize.Width;
						max = Math.Max(max, child.DesiredSize.Height);
					}
				}
			}
			// Along the line the size is capped at the available length; across it, the largest
			// child sets the size.
			if (Orientation == System.Windows.Controls.Orientation.Vertical)
				return new Size(max, Math.Min(availableSize.Height, sum + starSum));
			else
				return new Size(Math.Min(availableSize.Width, sum + starSum), max);
		}

		/// <summary>
		/// Repeats the measure split against finalSize, using the desired sizes left by measure,
		/// and places children end to end starting at offset zero.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			var pairs = Pairs();
			double sum = 0;
			foreach (var p in pairs)
			{
				var child = p.Child;
				var length = p.Length;
				if (!length.IsStar)
					if (Orientation == System.Windows.Controls.Orientation.Vertical)
						sum += child.DesiredSize.Height;
					else
						sum += child.DesiredSize.Width;
			}
			double starTotal = 0;
			foreach (var p in pairs) if (p.Length.IsStar) starTotal += p.Length.Value;
			var remain = Math.Max(0, (Orientation == System.Windows.Controls.Orientation.Vertical ? finalSize.Height : finalSize.Width) - sum);
			double offset = 0;
			foreach (var p in pairs)
			{
				var child = p.Child;
				var length = p.Length;
				double actual;
				// A non-star child is cut to the space left before the end, so the children
				// together never run past finalSize.
				if (length.IsStar)
					actual = remain * length.Value / starTotal;
				else
					if (Orientation == System.Windows.Controls.Orientation.Vertical)
						actual = Math.Min(child.DesiredSize.Height, finalSize.Height - offset);
					else
						actual = Math.Min(child.DesiredSize.Width, finalSize.Width - offset);
				// Each child spans the panel's full size across the line.
				if (Orientation == System.Windows.Controls.Orientation.Vertical)
					child.Arrange(new Rect(0, offset, finalSize.Width, actual));
				else
					child.Arrange(new Rect(offset, 0, actual, finalSize.Height));
				offset += actual;
			}
			return finalSize;
		}
	}

	public class LineDefinition
	{
		public GridLength Length { get; set; }
	}
}
