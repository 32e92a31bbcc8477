// Stand-in for ChartData (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// The data of a chart: its series, the items they may be bound to and the item names. It
    /// raises DataChanged when a series or the items change.
    /// </summary>
    public class ChartData : FrameworkElement
    {
        /// <summary>Identifies the <see cref="ItemsSource"/> dependency property.</summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(ChartData), new PropertyMetadata(null, OnChanged));

        /// <summary>Identifies the <see cref="ItemNames"/> dependency property.</summary>
        public static readonly DependencyProperty ItemNamesProperty = DependencyProperty.Register(
            "ItemNames", typeof(IEnumerable), typeof(ChartData), new PropertyMetadata(null, OnChanged));

        readonly DataSeriesCollection _children = new DataSeriesCollection();
        object[] _itemNamesResolved;
        BindingBase _itemNameBinding;

        public ChartData()
        {
            _children.CollectionChanged += _children_CollectionChanged;
        }

        /// <summary>Raised when the data changes.</summary>
        public event EventHandler DataChanged;

        /// <summary>The series.</summary>
        public DataSeriesCollection Children
        {
            get { return _children; }
        }

        /// <summary>Items the series are bound to.</summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Names of the items (categories).</summary>
        public IEnumerable ItemNames
        {
            get { return (IEnumerable)GetValue(ItemNamesProperty); }
            set { SetValue(ItemNamesProperty, value); }
        }

        /// <summary>Binding of the item name to an item.</summary>
        public BindingBase ItemNameBinding
        {
            get { return _itemNameBinding; }
            set { _itemNameBinding = value; FireChanged(); }
        }

        /// <summary>The item names in use: resolved from the binding, else the given ones.</summary>
        internal object[] ItemNamesInternal
        {
            get { return _itemNamesResolved ?? Utils.EnumerableToArray(ItemNames); }
            set { _itemNamesResolved = value; }
        }

        /// <summary>How the values of one item are combined.</summary>
        public Aggregate Aggregate { get; set; }

        /// <summary>The renderer that draws the series.</summary>
        public IRenderer Renderer { get; set; }

        /// <summary>Styles of the series.</summary>
        public object Styles { get; set; }

        /// <summary>Removes all series, items and names.</summary>
        public void Reset()
        {
            _children.Clear();
            ClearValue(ItemsSourceProperty);
            ClearValue(ItemNamesProperty);
            _itemNamesResolved = null;
            _itemNameBinding = null;
        }

        static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cd = (ChartData)d;
            cd._itemNamesResolved = null;
            cd.FireChanged();
        }

        void _children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (DataSeries ds in e.OldItems)
                {
                    ds.Changed -= Series_Changed;
                    RemoveLogicalChild(ds);
                }
            if (e.NewItems != null)
                foreach (DataSeries ds in e.NewItems)
                {
                    ds.Changed += Series_Changed;
                    if (LogicalTreeHelper.GetParent(ds) == null)
                        AddLogicalChild(ds);
                }
            FireChanged();
        }

        void Series_Changed(object sender, EventArgs e)
        {
            FireChanged();
        }

        void FireChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }
    }
}
