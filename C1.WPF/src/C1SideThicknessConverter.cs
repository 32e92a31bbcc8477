/*
 * Value converters that turn a WPF Thickness or a double into another layout value for one-way
 * bindings. The side, radius and projection converters read a dash-separated command string from
 * the converter parameter, such as "left-top-ratio:0.5-negate". That string is lower-cased, split
 * on '-', scanned for a "ratio:" factor, and then each side or corner is kept or zeroed by whether
 * its name is present. The clip and sloped converters ignore the parameter and derive a fixed
 * result from Thickness.Top. Each ConvertBack throws, so none of them supports two-way binding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;

namespace C1.WPF
{
	/// <summary>
	/// Converts a value among <see cref="Thickness"/> to <see cref="Thickness"/>.
	/// </summary>
	public class C1SideThicknessConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			// A value that is not a boxed Thickness throws InvalidCastException, and a null
			// parameter fails when it is cast to a string.
			var thickness = (Thickness)value;

			// Splitting on '-' means a ratio cannot carry its own minus sign, because "ratio:-1"
			// splits into "ratio:" and "1", and parsing the empty remainder throws; use "negate"
			// to flip the sign instead.
			var commands = new List<string>(((string)parameter).ToLower().Split('-'));
			var ratio = 1.0;
			foreach (var command in commands)
			{
				// If several ratio commands are given, the last one wins; Substring(6) drops the
				// "ratio:" prefix, and the number is parsed with the invariant culture, so
				// "ratio:0.5" works in any locale.
				if (command.StartsWith("ratio:"))
					ratio = double.Parse(command.Substring(6), CultureInfo.InvariantCulture);
			}
			if (commands.Contains("negate"))
				ratio = -ratio;

			// Sides named neither directly nor by "all" become 0; for example, Thickness(4,2,4,0)
			// with "top-ratio:0.5-negate" gives Thickness(0,-1,0,0).
			var left = commands.ContainsAny("left", "all") ? thickness.Left * ratio : 0;
			var top = commands.ContainsAny("top", "all") ? thickness.Top * ratio : 0;
			var right = commands.ContainsAny("right", "all") ? thickness.Right * ratio : 0;
			var bottom = commands.ContainsAny("bottom", "all") ? thickness.Bottom * ratio : 0;

			return new Thickness(left, top, right, bottom);
		}

		object IValueConverter.ConvertBack(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			// Only one-way bindings are supported.
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// Converts a double value to <see cref="CornerRadius"/>.
	/// </summary>
	public class C1SideRadiusConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			var arg = (double)value;

			var commands = new List<string>(((string)parameter).ToLower().Split('-'));
			var ratio = 1.0;
			foreach (var command in commands)
			{
				if (command.StartsWith("ratio:"))
					ratio = double.Parse(command.Substring(6), CultureInfo.InvariantCulture);
			}

			// There is no "all" or "negate" here, so each corner must be named; for example, 8
			// with "topleft-topright" gives CornerRadius(8,8,0,0).
			var tl = commands.Contains("topleft") ? arg * ratio : 0;
			var tr = commands.Contains("topright") ? arg * ratio : 0;
			var br = commands.Contains("bottomright") ? arg * ratio : 0;
			var bl = commands.Contains("bottomleft") ? arg * ratio : 0;

			return new CornerRadius(tl, tr, br, bl);
		}

		object IValueConverter.ConvertBack(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// Converts a value among <see cref="Thickness"/> to double.
	/// </summary>
	public class C1ProjectThicknessConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			var thickness = (Thickness)value;

			var commands = new List<string>(((string)parameter).ToLower().Split('-'));
			var ratio = 1.0;
			foreach (var command in commands)
			{
				if (command.StartsWith("ratio:"))
					ratio = double.Parse(command.Substring(6), CultureInfo.InvariantCulture);
			}
			if (commands.Contains("negate"))
				ratio = -ratio;

			// Only one side is returned, checked in the order left, top, right, bottom, so
			// "right-bottom" yields Right times the ratio.
			if (commands.Contains("left"))
				return thickness.Left * ratio;
			if (commands.Contains("top"))
				return thickness.Top * ratio;
			if (commands.Contains("right"))
				return thickness.Right * ratio;
			if (commands.Contains("bottom"))
				return thickness.Bottom * ratio;
			// A parameter that names no side is rejected rather than mapped to 0.
			throw new ArgumentException();
		}

		object IValueConverter.ConvertBack(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// Converts a value among <see cref="Thickness"/> to <see cref="Rect"/>.
	/// </summary>
	public class C1TabItemBorderClipConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			var thickness = (Thickness)value;
			// The clip's top edge sits at Top, so a band as tall as the top border is left outside
			// the region.
			return new Rect(0, thickness.Top, 999, 999);
		}

		object IValueConverter.ConvertBack(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	/// <summary>
	/// Converts a value among <see cref="Thickness"/> to <see cref="Thickness"/>.
	/// </summary>
	public class C1SlopedBorderAdjustConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			var thickness = (Thickness)value;
			// For Top 6 this gives Thickness(-3,0,-3,-3), extending left, right and bottom by half
			// the top thickness.
			var negativeHalf = thickness.Top * -0.5;
			return new Thickness(negativeHalf, 0, negativeHalf, negativeHalf);
		}

		object IValueConverter.ConvertBack(object value,
			Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
