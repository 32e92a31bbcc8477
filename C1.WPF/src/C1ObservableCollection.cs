/*
 * Extends Collection<T> so that every add, remove, replace and clear raises CollectionChanging
 * before the list changes and CollectionChanged after it, passing the same event args object to
 * both. The protected overrides catch every change made through the public Collection<T> methods.
 * ResetItems replaces the whole contents under a single Reset pair by calling the base methods
 * directly.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace C1.WPF
{
	internal class C1ObservableCollection<T> : Collection<T>, INotifyCollectionChanged
	{
        /// <summary>
        /// Raised while the list still holds its old contents, so handlers can inspect what is
        /// about to change.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanging;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCollectionChanging(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanging != null)
                CollectionChanging(this, e);
        }
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        public void ResetItems(IEnumerable<T> newItems)
        {
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanging(args);
            // Calls the base methods rather than the overrides, so the refill raises no per-item
            // Add events, and inserting at Count keeps newItems in their order. A null newItems
            // throws in the loop after Changing was raised and the list cleared, and Changed is
            // then never raised.
            base.ClearItems();
            foreach (T item in newItems)
                base.InsertItem(Count, item);
            OnCollectionChanged(args);
        }

		protected override void ClearItems()
		{
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanging(args);
			base.ClearItems();
            OnCollectionChanged(args);
		}

        protected override void InsertItem(int index, T item)
        {
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);
            OnCollectionChanging(args);
            base.InsertItem(index, item);
            OnCollectionChanged(args);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal so the args can carry it; a bad index throws here,
            // before any event fires.
            T oldItem = this[index];
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, index);
            OnCollectionChanging(args);
            base.RemoveItem(index);
            OnCollectionChanged(args);
        }
        
        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            // Replace args carry the new item, the old item and the position.
            NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index);
            OnCollectionChanging(args);
            base.SetItem(index, item);
            OnCollectionChanged(args);
        }
	}
}
