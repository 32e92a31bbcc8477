/*
 * Defines a C1Menu subclass that adds nothing beyond a parameterless constructor calling the base
 * one.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Automation.Peers;

namespace C1.WPF
{
	public class C1ContextMenu : C1Menu
	{
		public C1ContextMenu():base()
        {
        }

	}
}
