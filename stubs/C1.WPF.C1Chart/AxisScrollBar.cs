// Stand-in for AxisScrollBar (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A scroll bar that moves and zooms the visible window of its axis (Value and Scale).</summary>
    public class AxisScrollBar : System.Windows.Controls.Primitives.ScrollBar
    {
        public AxisScrollBar()
        {
            Minimum = 0;
            Maximum = 1;
        }

        /// <summary>The axis the scroll bar moves.</summary>
        public Axis Axis { get; internal set; }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (Axis != null)
                Axis.Value = newValue;
        }
    }
}
