// Stand-in for IAxisController (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A renderer that sets up the axes of its view itself.</summary>
    internal interface IAxisController
    {
        void InitAxis(IAxis axis, double delta);
    }
}
