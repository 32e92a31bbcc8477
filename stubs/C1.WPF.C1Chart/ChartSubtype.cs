// Stand-in for ChartSubtype (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// A registered chart type: the renderer it uses, how that renderer is set up, and the symbol
    /// it draws each point with.
    /// </summary>
    public class ChartSubtype
    {
        readonly Action<C1Chart> _config;

        internal ChartSubtype(string name, object symbol, Action<C1Chart> config)
        {
            Name = name;
            Symbol = symbol;
            _config = config;
        }

        public string Name { get; private set; }

        /// <summary>The symbol (a DataTemplate) of the type; null for none.</summary>
        public object Symbol { get; private set; }

        /// <summary>Sets the chart's data up for this type: renderer and its options.</summary>
        public void Config(C1Chart chart)
        {
            if (_config != null && chart != null && chart.Data != null)
                _config(chart);
        }
    }
}
