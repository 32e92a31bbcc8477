// Stand-in for Rotate3DAction (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>The mouse action that turns a 3D chart: the button and keys that start it.</summary>
    public class Rotate3DAction
    {
        public Rotate3DAction()
        {
            MouseButton = System.Windows.Input.MouseButton.Left;
            Modifiers = System.Windows.Input.ModifierKeys.None;
        }

        public System.Windows.Input.MouseButton MouseButton { get; set; }

        public System.Windows.Input.ModifierKeys Modifiers { get; set; }

        /// <summary>The view of the chart the action turns.</summary>
        internal ChartView ChartView { get; set; }
    }
}
