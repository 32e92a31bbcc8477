// Stand-in for Renderers (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>The stock renderers of one chart, made on first use.</summary>
    internal class Renderers
    {
        PieRenderer _pie;
        RadarRenderer _radar;
        Renderer2D _renderer2D;
        Renderer3D _renderer3D;

        public PieRenderer Pie
        {
            get { return _pie ?? (_pie = new PieRenderer()); }
        }

        public RadarRenderer Radar
        {
            get { return _radar ?? (_radar = new RadarRenderer()); }
        }

        public Renderer2D Renderer2D
        {
            get { return _renderer2D ?? (_renderer2D = new Renderer2D()); }
        }

        public Renderer3D Renderer3D
        {
            get { return _renderer3D ?? (_renderer3D = new Renderer3D()); }
        }
    }
}
