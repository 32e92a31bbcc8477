/*
 * Static helpers for the chart. The numeric part picks decade exponents and rounds values to
 * "nice" numbers of the form 1, 2, 4, 5 or 10 times a power of ten for axis steps and bounds. The
 * WPF part registers dependency properties, searches visual and logical trees, clones lines and
 * brushes, and reduces fills to a representative brush. StepFloor truncates toward zero rather
 * than flooring, which the rounding methods rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Markup;

namespace C1.WPF.C1Chart
{
	internal class Utils
	{
		/// <summary>
		/// Used as the measure bound in GetDesiredSize, so measured sizes never exceed 10000 in
		/// either direction.
		/// </summary>
		public static Size InfiniteSize = new Size(10000, 10000);
		public static Visibility C1DebugBorderVisibility = Visibility.Hidden;
		// Constants for Angle(radial) <--> Degree(Angular)
		public const double DegreesPerRadian = 57.29577951308232;
		public const double RadiansPerDegree = 0.017453292519943295;
		public const double PI2 = 6.283185307179586;
		public const double HALF_PI = 1.5707963267948966;

		private Utils()
		{
		}

		/// <summary>
		/// Truncates toward zero: 2.7 gives 2 and -2.3 gives -2, unlike Math.Floor, which would
		/// give -3.
		/// </summary>
		static private double StepFloor(double val)
		{
			if (val < 0)
				return Math.Ceiling(val);
			return Math.Floor(val);
		}

		/// <summary>
		/// returns the number of significant digits in a number
		/// </summary>
        public static int GetSignificantDigits(double num)
		{
            // Zero, negative and NaN inputs all yield 0.
            if (num <= 0.0 || Double.IsNaN(num))
                return 0;
            double lognum = Math.Log10(num);
            int exp = (int)StepFloor(lognum);
            double mantissa = num / Math.Pow(10, exp);
            // A mantissa of 3 or more returns the truncated exponent directly, e.g. 500 gives 2.
            if (mantissa < 3)
            {
                exp = -exp + 1;
                mantissa = num / Math.Pow(10, exp);
                if (mantissa < 3)
                    exp = exp + 1;
            }
            return exp;

		}

		/// <summary>
		/// returns the "nice" number approximating the number passed.
		/// </summary>
		public static double GetNiceNumber(double x)
		{
			// Zero is returned unchanged; the sign of any other input is dropped, so -37 and 37
			// give the same result.
			if (x == 0)
			{
				return x;
			}
			if (x < 0)
			{
				x = -x;
			}

			double lognum = Math.Log10(x);

			// For values below 1 the truncated exponent is the one nearer zero: 0.03 has log
			// -1.52, so exponent -1, mantissa 0.3, result 0.1.
			int exponent = (int)StepFloor(lognum);
			double mantissa = x / Math.Pow(10, exponent);

			double nicenum = 10;
			// Rounds the mantissa up to the next of 1, 2, 5 or 10: 37 has mantissa 3.7, so the
			// result is 5 × 10 = 50, while 730 gives 1000.
			if (mantissa <= 1)
			{
				nicenum = 1.0;
			}
			else if (mantissa <= 2)
			{
				nicenum = 2.0;
			}
			else if (mantissa <= 5)
			{
				nicenum = 5.0;
			}
			return nicenum * Math.Pow(10, exponent);
		}

		/// <summary>
		/// Finds a “nice” number approximately equal to x. Round the number if round == true, take ceiling if round == false
		/// </summary>
		/// <param name="x">The number to approximate to</param>
		/// <param name="exponent">digit exponent</param>
		public static double GetNiceNumber(double x, int exponent, bool round)
		{
			if (x == 0)
			{
				return x;
			}
			if (x < 0)
			{
				x = -x;
			}

			// The caller supplies the exponent, so the mantissa is not confined to 1 to 10; a
			// large mantissa falls through to 10.
			double mantissa = x / Math.Pow(10, exponent);

			double nicenum = 10;
			if (round)
			{
				// Round mode picks the nearest of 1, 2, 4, 5 or 10 using midpoints 1.5, 3, 4.5 and
				// 7: 37 with exponent 1 gives 40, whereas ceiling mode gives 50.
				if (mantissa < 1.5)
				{
					nicenum = 1.0;
				}
				else if (mantissa < 3.0)
				{
					nicenum = 2.0;
				}
				else if (mantissa < 4.5)
				{
					nicenum = 4.0;
				}
				else if (mantissa < 7.0)
				{
					nicenum = 5.0;
				}
			}
			else
			{
				if (mantissa <= 1)
				{
					nicenum = 1.0;
				}
				else if (mantissa <= 2)
				{
					nicenum = 2.0;
				}
				else if (mantissa <= 5)
				{
					nicenum = 5.0;
				}
			}
			return nicenum * Math.Pow(10, exponent);
		}

		/// <summary>
		/// Returns nice number ceiling of val with given exponent.
		/// Example: NiceCeiling (0, 30.6) = 31
		/// </summary>
		public static double NiceCeiling(int exponent, double val)
		{
			// Rounds up to a multiple of 10^exponent: exponent 1 turns 34 into 40 and -34 into
			// -30.
			double unit = Math.Pow(10, exponent);
			double tmp = val / unit;
			tmp = Math.Ceiling(tmp);
			return tmp * unit;
		}
		/// <summary>
		/// Rounds down to a multiple of 10^exponent: exponent 1 turns 34 into 30 and -34 into -40.
		/// </summary>
		public static double NiceFloor(int exponent, double val)
		{
			double unit = Math.Pow(10, exponent);
			double tmp = val / unit;
			tmp = Math.Floor(tmp);
			return tmp * unit;
		}
		/// <summary>
		/// Rotates a point a quarter turn: (1, 0) becomes (0, -1).
		/// </summary>
		public static Point PolarToLabel(Point pt)
		{
			return new Point(pt.Y, -pt.X);
		}

		/// <summary>
		/// Scales a direction to unit length; a zero direction is returned as it is.
		/// </summary>
		public static Point NormalizePoint(Point pt)
		{
			double length = Math.Sqrt(pt.X * pt.X + pt.Y * pt.Y);
			return length == 0 ? pt : new Point(pt.X / length, pt.Y / length);
		}

		/// <summary>
		/// Measuring here updates the element's DesiredSize as a side effect.
		/// </summary>
		public static Size GetDesiredSize(UIElement uielement)
		{
			uielement.Measure(InfiniteSize);
			return uielement.DesiredSize;
		}

		/// <summary>
		/// Copies stroke styling and the render transform only; coordinates, Fill and
		/// StrokeDashArray are left at their defaults.
		/// </summary>
		public static Line CloneLine(Line line)
		{
			Line nline = new Line();
			nline.Stroke = line.Stroke;
			nline.StrokeDashCap = line.StrokeDashCap;
			nline.StrokeDashOffset = line.StrokeDashOffset;
			nline.StrokeEndLineCap = line.StrokeEndLineCap;
			nline.StrokeLineJoin = line.StrokeLineJoin;
			nline.StrokeMiterLimit = line.StrokeMiterLimit;
			nline.StrokeStartLineCap = line.StrokeStartLineCap;
			nline.StrokeThickness = line.StrokeThickness;
			nline.RenderTransform = line.RenderTransform;
			nline.RenderTransformOrigin = line.RenderTransformOrigin;
			return nline;
		}
		public static DoubleCollection CloneDoubleCollection(DoubleCollection col)
		{
            return col;
		}

        public static Brush CloneBrush(Brush br)
        {
            return br;
        }


		/// <summary>
		/// A DataTemplate is instantiated so its content can be inspected. IRenderVisual is checked
		/// before IPlotElement, and the passed clustered value is used only when neither applies.
		/// </summary>
		public static bool IsClustered(bool clustered, object o)
		{
			DataTemplate dt = o as DataTemplate;
			if (dt != null)
			{
				o = dt.LoadContent();
			}
			IRenderVisual rv = o as IRenderVisual;
			if (rv != null)
			{
				return rv.IsClustered;
			}
			IPlotElement pe = o as IPlotElement;
			if (pe != null)
			{
				return pe.IsClustered;
			}
			return clustered;
		}

		/// <summary>
		/// Returns null for both a null and an empty sequence, never an empty array.
		/// </summary>
		public static object[] EnumerableToArray(IEnumerable enumerable)
		{
			List<object> objects = null;
			if (enumerable != null)
			{
				objects = new List<object>();
				IEnumerator ie = enumerable.GetEnumerator();
				DataUtils.FixEnumerator(ie);
				while (ie.MoveNext())
				{
					objects.Add(ie.Current);
				}
				if (objects.Count == 0)
					objects = null;
			}
			if (objects!=null)
				return objects.ToArray();
			return null;
		}

		public static DependencyProperty CreateProperty(string name, Type propertyType, Type ownerType)
		{
			return Utils.CreateProperty(name, propertyType, ownerType, null, null);
		}
		public static DependencyProperty CreateProperty(string name, Type propertyType, Type ownerType, PropertyChangedCallback changedCallback)
		{
			return Utils.CreateProperty(name, propertyType, ownerType, changedCallback, null);
		}
		/// <summary>
		/// The shorter overloads pass null for the callback or the default value.
		/// </summary>
		public static DependencyProperty CreateProperty(string name, Type propertyType, Type ownerType, PropertyChangedCallback changedCallback, object defaultValue)
		{
			return DependencyProperty.Register(name, propertyType, ownerType,
			   new PropertyMetadata(defaultValue, changedCallback));
		}
		public static DependencyProperty CreateAttachedProperty(string name, Type propertyType, Type ownerType, PropertyChangedCallback changedCallback, object defaultValue)
		{
			return DependencyProperty.RegisterAttached(name, propertyType, ownerType, new PropertyMetadata(defaultValue, changedCallback));
		}
        /// <summary>
        /// Depth-first search over the visual tree that tests each child's name before its
        /// descendants. The first name match ends the search, returning null if that element is not
        /// a ChildType.
        /// </summary>
        public static ChildType GetElementByName<ChildType>(DependencyObject element, string name) where ChildType : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject c = VisualTreeHelper.GetChild(element, i);
                string nm = c.GetValue(Control.NameProperty) as string;
                if (nm == name) return c as ChildType;
                ChildType result = Utils.GetElementByName<ChildType>(c, name);
                if (result != null)
                    return result;
            }
            return null;
        }

		public static PointCollection PointArray2PointCollection(Point[] points)
		{
			PointCollection pc = new PointCollection();
			int n = points.Length;
			for (int i = 0; i < n; i++)
			{
				pc.Add(points[i]);
			}
			return pc;
		}

		/// <summary>
		/// Helper method to clone a Brush.
		/// If it is a SolidColorBrush, which is databound, then the cloned
		/// brush will be databound too (to the original brush's color)
		/// </summary>
		internal static Brush ClonePieceBrush(Brush brush)
		{
			Brush newBrush = brush.Clone();
			if (brush is SolidColorBrush)
			{
				Binding binding = new Binding();
				binding.Source = brush;
				binding.Path = new PropertyPath("Color", new object[0]);
				BindingOperations.SetBinding(newBrush, SolidColorBrush.ColorProperty, binding);
			}

			return newBrush;
		}
		/// <summary>
		/// Walks up the logical tree from dobj itself and returns the first name scope found
		/// together with the element that owns it; both are null when none is found.
		/// </summary>
		internal static INameScope CheckNameScope(DependencyObject dobj, out DependencyObject owner)
		{
			while (dobj != null)
			{
				INameScope nameScope = CheckNameScope(dobj);
				if (nameScope != null)
				{
					owner = dobj;
					return nameScope;
				}
				dobj = LogicalTreeHelper.GetParent(dobj);
			}
			owner = null;
			return null;
		}

        /// <summary>
        /// An element that implements INameScope itself takes precedence over a NameScope attached
        /// to it.
        /// </summary>
        internal static INameScope CheckNameScope(object element)
        {
            INameScope ret = element as INameScope;
            if (ret == null)
            {
                DependencyObject dobj = element as DependencyObject;
                if (dobj != null)
                    ret = NameScope.GetNameScope(dobj);
            }
            return ret;
        }

		/// <summary>
		/// The template creates one element of type t; sealing it makes it unchangeable from then
		/// on.
		/// </summary>
		public static DataTemplate CreateTemplate(Type t)
        {
                DataTemplate template = new DataTemplate();
                FrameworkElementFactory tg = new FrameworkElementFactory(t);
                template.VisualTree = tg;
                template.Seal();
                return template;
        }

		/// <summary>
		/// Reduces a brush to a simple fill. A VisualBrush yields its Shape's Fill, or the first
		/// direct child Shape with a non-null Fill; if none matches, the VisualBrush is kept. A
		/// GradientBrush, including one found that way, becomes a SolidColorBrush of its first
		/// stop's color.
		/// </summary>
		public static Brush GetFillColor(Brush brush)
		{
			if (brush is VisualBrush)
			{
				// Fetch the fill color from visual contents
				VisualBrush vbrush = (VisualBrush)brush;
				Visual v = vbrush.Visual;
				if (v is Shape)
				{
					brush = ((Shape)v).Fill;
				}
				else
				{
					int n = VisualTreeHelper.GetChildrenCount(v);
					for (int i = 0; i < n; i++)
					{
						Visual child = VisualTreeHelper.GetChild(v, i) as Shape;
						if (child != null && ((Shape)child).Fill != null)
						{
							brush = ((Shape)child).Fill;
							break;
						}
					}
				}
			}
			if (brush is GradientBrush)
			{
				GradientBrush gbrush = (GradientBrush)brush;
				if (gbrush.GradientStops!=null && gbrush.GradientStops.Count > 0)
				{
					brush = new SolidColorBrush(gbrush.GradientStops[0].Color);
				}
			}
			return brush;
		}
	}
}
