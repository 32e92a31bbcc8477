// Stand-in for IRenderer (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A chart renderer: takes the series and draws them on its visual.</summary>
    public interface IRenderer
    {
        /// <summary>The control the renderer draws on.</summary>
        UIElement Visual { get; set; }
        /// <summary>Whether the series changed since the last layout.</summary>
        bool Dirty { get; set; }
        /// <summary>Removes all series.</summary>
        void Clear();
        /// <summary>Adds a series to draw.</summary>
        void AddSeries(IDataSeriesInfo series);
    }
}
