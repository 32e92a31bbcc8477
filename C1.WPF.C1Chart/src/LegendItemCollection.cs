/*
 * Defines legend entries and their collections. Each LegendItem stores a symbol shape, a line
 * shape, a label and the source item, all set once through the internal constructor. LegendItems
 * is the writable list. LegendItemCollection wraps such a list so outside code can observe it but
 * not change it.
 */
using System.Collections.ObjectModel;
using System.Windows.Shapes;
using System.Windows;

namespace C1.WPF.C1Chart
{
	public class LegendItem : DependencyObject
	{
		private Shape symbol;
		private Shape line;
		private string label;
		private object item;
		
		internal LegendItem(Shape symbol, Shape line, string label, object item)
		{
			this.symbol = symbol;
			this.line = line;
			this.label = label;
			this.item = item;
		}
		public Shape Symbol
		{
			get
			{
				return this.symbol;
			}
		}
		public Shape Line
		{
			get
			{
				return this.line;
			}
		}
		public string Label
		{
			get
			{
				return this.label;
			}
		}
		public object Item
		{
			get
			{
				return this.item;
			}
		}
		/// <summary>
		/// An empty or null label falls back to the type name from the base implementation.
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(this.Label))
				return base.ToString();
			return this.Label;
		}

		/// <summary>
		/// Drops all four references so the item no longer holds on to shapes or the data object.
		/// </summary>
		internal void Clear()
		{
			this.item = null;
			this.label = null;
			this.line = null;
			this.symbol = null;
		}
	}

	public class LegendItemCollection : ReadOnlyObservableCollection<LegendItem>
	{

		internal LegendItemCollection(ObservableCollection<LegendItem> list)
			: base(list)
		{ 
		}
	}

	internal class LegendItems : ObservableCollection<LegendItem>
	{
		public LegendItems()
		{ 
		}
	}
}
