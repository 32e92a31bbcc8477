/*
 * Extends DataTemplate with a Binding for child items and a template for those items, raising
 * PropertyChanged whenever either is set to a different reference.
 */
using System.Windows;
using System.Windows.Data;

namespace C1.WPF
{
	public class C1HierarchicalDataTemplate : DataTemplate, System.ComponentModel.INotifyPropertyChanged
	{
		private Binding _itemsSource;
		private DataTemplate _itemTemplate;

		public Binding ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				// Compares by reference, so assigning the same Binding instance again raises no
				// notification.
				if (this._itemsSource != value)
				{
					this._itemsSource = value;
					OnPropertyChanged("ItemsSource");
				}
			}
		}

		public System.Windows.DataTemplate ItemTemplate
		{
			get { return _itemTemplate; }
			set
			{
				if (this._itemTemplate != value)
				{
					this._itemTemplate = value;
					OnPropertyChanged("ItemTemplate");
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// The event is private, so listeners can subscribe only through the INotifyPropertyChanged
		/// interface, whose accessors forward to it.
		/// </summary>
		private event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				PropertyChanged += value;
			}
			remove
			{
				PropertyChanged -= value;
			}
		}
	}
}
