// Stand-in for ActionCollection (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// The mouse actions of a chart. The 3D rotation is its Camera action; the collection hands
    /// the chart's mouse events to the actions that listen.
    /// </summary>
    public class ActionCollection : System.Collections.ObjectModel.ObservableCollection<object>
    {
        readonly C1Chart _chart;
        Rotate3DAction _camera;

        internal ActionCollection(C1Chart chart)
        {
            _chart = chart;
            UpdateDelay = 40;
        }

        /// <summary>Delay in milliseconds between two updates while an action runs.</summary>
        public double UpdateDelay { get; set; }

        /// <summary>The rotation of a 3D chart.</summary>
        public Rotate3DAction Camera
        {
            get
            {
                if (_camera == null)
                    _camera = new Rotate3DAction();
                _camera.ChartView = _chart.View;
                return _camera;
            }
        }

        internal void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            Dispatch(e);
        }

        internal void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            Dispatch(e);
        }

        internal void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            Dispatch(e);
        }

        internal void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            Dispatch(e);
        }

        void Dispatch(System.Windows.Input.MouseEventArgs e)
        {
            foreach (var a in this)
            {
                var h = a as IChartAction;
                if (h != null)
                    h.Handle(_chart, e);
            }
        }
    }
}
