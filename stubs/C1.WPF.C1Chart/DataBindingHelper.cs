// Stand-in for DataBindingHelper (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>Gives series without bindings default ones when the chart is bound to items.</summary>
    internal static class DataBindingHelper
    {
        /// <summary>
        /// For each series without values and bindings, binds its value to the property named like
        /// the series label, when the items have such a property.
        /// </summary>
        public static void AutoResolveBindings(C1Chart chart, IEnumerable data)
        {
            if (chart.AutoGenerateSeries == false || chart.Data == null)
                return;
            object first = null;
            foreach (var o in data)
            {
                first = o;
                break;
            }
            if (first == null)
                return;
            var props = TypeDescriptor.GetProperties(first);
            foreach (var ds in chart.Data.Children)
            {
                if (ds.ValueBinding == null && ds.Values == null && ds.ValuesSource == null && !string.IsNullOrEmpty(ds.Label)
                    && props.Find(ds.Label, false) != null)
                    ds.ValueBinding = new Binding(ds.Label);
            }
        }
    }
}
