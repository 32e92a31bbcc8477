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
        BindingBase _xbinding;

        /// <summary>Binding of the X value to an item.</summary>
        public BindingBase XValueBinding
        {
            get { return _xbinding; }
            set { _xbinding = value; AssignPropertyChanged("XValueBinding"); }
        }

        internal override BindingBase[] GetBindings()
        {
            return new[] { ValueBinding, XValueBinding };
        }
    }
}
