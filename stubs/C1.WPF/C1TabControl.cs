// Stand-in for the control library's C1TabControl (C1.WPF), which no file of the project holds.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    /// <summary>
    /// A selector of <see cref="C1TabItem"/>s that shows the content of the selected one.
    /// </summary>
    public class C1TabControl : Selector
    {
        public static readonly DependencyProperty SelectedContentProperty =
            DependencyProperty.Register("SelectedContent", typeof(object), typeof(C1TabControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TabStripPlacementProperty =
            DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(C1TabControl), new PropertyMetadata(Dock.Top));

        public static readonly DependencyProperty CanUserReorderProperty =
            DependencyProperty.Register("CanUserReorder", typeof(bool), typeof(C1TabControl), new PropertyMetadata(false));

        public static readonly DependencyProperty TabItemCloseProperty =
            DependencyProperty.Register("TabItemClose", typeof(C1TabItemCloseOptions), typeof(C1TabControl), new PropertyMetadata(C1TabItemCloseOptions.None));

        public object SelectedContent
        {
            get { return GetValue(SelectedContentProperty); }
            set { SetValue(SelectedContentProperty, value); }
        }

        public Dock TabStripPlacement
        {
            get { return (Dock)GetValue(TabStripPlacementProperty); }
            set { SetValue(TabStripPlacementProperty, value); }
        }

        internal Dock ActualTabStripPlacement
        {
            get { return TabStripPlacement; }
        }

        public bool CanUserReorder
        {
            get { return (bool)GetValue(CanUserReorderProperty); }
            set { SetValue(CanUserReorderProperty, value); }
        }

        public C1TabItemCloseOptions TabItemClose
        {
            get { return (C1TabItemCloseOptions)GetValue(TabItemCloseProperty); }
            set { SetValue(TabItemCloseProperty, value); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1TabItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1TabItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var tab = element as C1TabItem;
            if (tab != null)
            {
                tab._tabControlParent = this;
                tab.UpdateCloseButton();
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (object item in e.RemovedItems)
            {
                var tab = ItemContainerGenerator.ContainerFromItem(item) as C1TabItem ?? item as C1TabItem;
                if (tab != null) tab.IsSelected = false;
            }
            var selected = ItemContainerGenerator.ContainerFromItem(SelectedItem) as C1TabItem ?? SelectedItem as C1TabItem;
            if (selected != null) selected.IsSelected = true;
            SelectedContent = selected != null ? selected.Content : SelectedItem;
        }

        /// <summary>
        /// The next selectable tab from <paramref name="index"/> going by <paramref name="step"/>, wrapping round; null if none.
        /// </summary>
        internal C1TabItem FindNextTabItem(int index, int step)
        {
            int count = Items.Count;
            for (int i = 1; i < count; i++)
            {
                int k = ((index + i * step) % count + count) % count;
                var tab = ItemContainerGenerator.ContainerFromIndex(k) as C1TabItem ?? Items[k] as C1TabItem;
                if (tab != null && tab.IsEnabled && tab.IsSelectable)
                    return tab;
            }
            return null;
        }

        /// <summary>
        /// Raised before a tab item closes; setting Cancel keeps it.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> TabItemClosing;

        /// <summary>
        /// Raised after a tab item has been closed (removed).
        /// </summary>
        public event EventHandler<SourcedEventArgs> TabItemClosed;

        internal void OnTabItemClosing(C1TabItem tabItem)
        {
            var closing = new CancelSourceEventArgs { Source = tabItem };
            TabItemClosing?.Invoke(this, closing);
            if (closing.Cancel)
                return;
            Items.Remove(tabItem);
            TabItemClosed?.Invoke(this, new SourcedEventArgs { Source = tabItem });
        }
    }
}
