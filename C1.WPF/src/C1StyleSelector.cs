/*
 * Adds a settable ResourceDictionary property to a style selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
	public class C1StyleSelector : StyleSelector
	{
		public ResourceDictionary Resources
		{
			get;
			set;
		}
	}
}
