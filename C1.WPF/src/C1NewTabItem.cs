/*
 * Acts as a placeholder tab. When selected, it creates a C1TabItem titled from the parent's item
 * count and lets NewTabItem handlers replace or cancel it. If not cancelled, it inserts that item
 * just before itself and selects it. If no header is set on load, it shows a C1NewTabItemIcon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace C1.WPF
{
	public class C1NewTabItem : C1TabItem
	{

		private void SetCustomDefaultValues()
		{
			CanUserClose = false;
			IsSelectable = false;
		}
		public event EventHandler<CancelSourceEventArgs> NewTabItem;

		protected virtual void OnNewTabItem()
		{
			if (TabControlParent == null) return;
			var item = new C1TabItem()
			{
				Header = String.Format("Item {0}", TabControlParent.Items.Count)
			};
			var e = new CancelSourceEventArgs()
			{
				Source = item,
				Cancel = false
			};
			if (NewTabItem != null) NewTabItem(this, e);
			if (!e.Cancel)
			{
				// Handlers may swap Source; anything other than a C1TabItem throws here.
				var tabItem = (C1TabItem)e.Source;
				var index = TabControlParent.Items.IndexOf(this);
				TabControlParent.Items.Insert(index, tabItem);
				TabControlParent.SelectedItem = tabItem;
			}
		}
		protected override void OnSelected(RoutedEventArgs e)
		{
			this.OnNewTabItem();
			base.OnSelected(e);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Unsubscribing first stops repeated template applications from attaching UpdateHeader
			// twice.
			Loaded -= UpdateHeader;
			Loaded += UpdateHeader;
		}

		private void UpdateHeader(object sender, RoutedEventArgs e)
		{
			if (Header == null) Header = new C1NewTabItemIcon();
		}
	}
}
