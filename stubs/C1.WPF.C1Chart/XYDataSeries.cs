// Stand-in for XYDataSeries (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A series of X and Y values.</summary>
    public class XYDataSeries : DataSeries
    {
        /// <summary>Identifies the <see cref="XValuesSource"/> dependency property.</summary>
        public static readonly DependencyProperty XValuesSourceProperty = DependencyProperty.Register(
            "XValuesSource", typeof(IEnumerable), typeof(XYDataSeries), new PropertyMetadata(null, OnXChanged));

        BindingBase _xbinding;

        /// <summary>X values taken from any sequence of numbers or dates.</summary>
        public IEnumerable XValuesSource
        {
            get { return (IEnumerable)GetValue(XValuesSourceProperty); }
            set { SetValue(XValuesSourceProperty, value); }
        }

        /// <summary>Binding of the X value to an item.</summary>
        public BindingBase XValueBinding
        {
            get { return _xbinding; }
            set { _xbinding = value; AssignPropertyChanged("XValueBinding"); }
        }

        static void OnXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XYDataSeries)d).AssignPropertyChanged(e.Property.Name);
        }

        internal override BindingBase[] GetBindings()
        {
            return new[] { ValueBinding, XValueBinding };
        }

        internal override IEnumerable GetDirectValues(int dim)
        {
            if (dim == 1)
                return XValuesSource;
            return base.GetDirectValues(dim);
        }
    }
}
