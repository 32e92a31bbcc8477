// Stand-in for the control library's C1HierarchicalPresenter (C1.WPF), which no file of the project holds.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A headered items control that knows its parent and its root in a tree of presenters.
    /// </summary>
    public class C1HierarchicalPresenter : HeaderedItemsControl
    {
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1HierarchicalPresenter), new PropertyMetadata(false));

        internal C1HierarchicalPresenter ParentPresenter { get; private set; }

        internal C1HierarchicalPresenter RootPresenter { get; private set; }

        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        /// <summary>
        /// Sets the root and the parent of this presenter and of the presenters among its items.
        /// </summary>
        internal void InitializePresenter(C1HierarchicalPresenter root, C1HierarchicalPresenter parent)
        {
            ParentPresenter = parent;
            RootPresenter = root ?? (parent != null ? parent.RootPresenter ?? parent : this);
            foreach (object item in Items)
            {
                var child = item as C1HierarchicalPresenter;
                if (child != null)
                    child.InitializePresenter(RootPresenter, this);
            }
        }

        /// <summary>
        /// A generated container joins the tree below this presenter; a <see cref="C1HierarchicalDataTemplate"/>
        /// gives it its items source and item template.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var child = element as C1HierarchicalPresenter;
            if (child == null || child == item)
                return;
            child.InitializePresenter(RootPresenter ?? this, this);
            var template = ItemTemplate as C1HierarchicalDataTemplate;
            if (template != null)
            {
                if (template.ItemsSource != null)
                    child.SetBinding(ItemsSourceProperty, template.ItemsSource);
                if (template.ItemTemplate != null)
                    child.ItemTemplate = template.ItemTemplate;
            }
        }

        /// <summary>
        /// The element that shows <paramref name="item"/>.
        /// </summary>
        internal DependencyObject GetContainer(object item)
        {
            if (IsItemItsOwnContainerOverride(item))
                return item as DependencyObject;
            return ItemContainerGenerator.ContainerFromItem(item);
        }

        /// <summary>
        /// The containers of type T of this presenter's siblings (the items of its parent), itself included.
        /// </summary>
        internal IList<T> GetParentContainers<T>() where T : class
        {
            var result = new List<T>();
            if (ParentPresenter == null)
                return result;
            foreach (object item in ParentPresenter.Items)
            {
                var container = ParentPresenter.GetContainer(item) as T;
                if (container != null)
                    result.Add(container);
            }
            return result;
        }

        /// <summary>
        /// The containers of type T of all items below this presenter, depth first.
        /// </summary>
        internal IList<T> ToList<T>() where T : class
        {
            var result = new List<T>();
            foreach (object item in Items)
            {
                var container = GetContainer(item);
                var typed = container as T;
                if (typed != null)
                    result.Add(typed);
                var presenter = container as C1HierarchicalPresenter;
                if (presenter != null)
                    result.AddRange(presenter.ToList<T>());
            }
            return result;
        }
    }
}
