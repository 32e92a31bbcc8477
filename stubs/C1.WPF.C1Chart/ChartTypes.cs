// Stand-in for ChartTypes (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>The chart types the chart knows, by name.</summary>
    public static class ChartTypes
    {
        static Dictionary<string, ChartSubtype> _types;

        static DataTemplate Template(Type t)
        {
            var dt = new DataTemplate { VisualTree = new FrameworkElementFactory(t) };
            dt.Seal();
            return dt;
        }

        static Dictionary<string, ChartSubtype> Types
        {
            get
            {
                if (_types == null)
                {
                    _types = new Dictionary<string, ChartSubtype>(StringComparer.OrdinalIgnoreCase);
                    Add2D("Column", null, false, false, false);
                    Add2D("Bar", null, true, false, false);
                    Add2D("Line", null, false, false, false);
                    Add2D("LineSmoothed", null, false, false, false);
                    Add2D("LineStacked", null, false, true, false);
                    Add2D("LineStacked100pc", null, false, true, true);
                    Add2D("Area", null, false, false, false);
                    Add2D("Scatter", Template(typeof(DotSymbol)), false, false, false);
                    Add2D("XYPlot", null, false, false, false);
                    _types["Pie"] = new ChartSubtype("Pie", null, c => { var r = c.Renderers.Pie; r.InnerRadius = 0; c.Data.Renderer = r; });
                    _types["Doughnut"] = new ChartSubtype("Doughnut", null, c => { var r = c.Renderers.Pie; r.InnerRadius = 0.5; c.Data.Renderer = r; });
                    _types["Radar"] = new ChartSubtype("Radar", null, c => { c.Data.Renderer = c.Renderers.Radar; });
                    _types["Ribbon"] = new ChartSubtype("Ribbon", null, c => { c.Data.Renderer = c.Renderers.Renderer3D; });
                }
                return _types;
            }
        }

        static void Add2D(string name, object symbol, bool inverted, bool stacked, bool stacked100)
        {
            _types[name] = new ChartSubtype(name, symbol, c =>
            {
                var r = c.Renderers.Renderer2D;
                r.Inverted = inverted;
                r.IsStacked = stacked;
                r.IsStacked100 = stacked100;
                r.Symbol = symbol;
                c.Data.Renderer = r;
            });
        }

        /// <summary>The type of the given name; null if there is none.</summary>
        public static ChartSubtype GetByName(string name)
        {
            ChartSubtype t;
            return name != null && Types.TryGetValue(name, out t) ? t : null;
        }

        /// <summary>Same as <see cref="GetByName"/>.</summary>
        public static ChartSubtype Find(string name)
        {
            return GetByName(name);
        }
    }
}
