/*
 * Hosts at most one Visual, set through childVisual, as the element's only visual child, with hit
 * testing switched off.
 */
using System.Windows.Media;
using System.Windows;

namespace C1.WPF.C1Chart
{
	internal class MyVisualHost : FrameworkElement
	{
		internal Visual childVisual;

		public MyVisualHost()
		{
			this.IsHitTestVisible = false;
		}

		protected override int VisualChildrenCount
		{
			get
			{
				return childVisual == null ? 0 : 1;
			}
		}

		protected override Visual GetVisualChild(int index)
		{
			return childVisual;
		}
	}
}
