/*
 * Adds a settable ResourceDictionary property to a data template selector.
 */
using System.Windows.Controls;
using System.Windows;

namespace C1.WPF
{
	public class C1DataTemplateSelector : DataTemplateSelector
	{
		public ResourceDictionary Resources
		{
			get;
			set;
		}
	}
}
