// Stand-in for Aggregate (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    /// <summary>How the values of one item are combined.</summary>
    public enum Aggregate
    {
        None
    }
}
