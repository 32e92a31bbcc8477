// Stand-in for ColorPalette (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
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
    /// <summary>A palette of series colours.</summary>
    internal class ColorPalette
    {
        static readonly Color[] Apex =
        {
            Color.FromRgb(0x6A, 0x7B, 0xB4), Color.FromRgb(0xCE, 0xB9, 0x66), Color.FromRgb(0x9C, 0xB0, 0x84),
            Color.FromRgb(0x6B, 0xB1, 0xC9), Color.FromRgb(0x65, 0x85, 0xCF), Color.FromRgb(0x7E, 0x6B, 0xC9)
        };

        static readonly Color[] Standard =
        {
            Colors.SteelBlue, Colors.Orange, Colors.ForestGreen, Colors.Firebrick, Colors.MediumPurple,
            Colors.SaddleBrown, Colors.HotPink, Colors.Gray, Colors.Olive, Colors.DarkCyan
        };

        readonly Color[] _colors;

        ColorPalette(Color[] colors)
        {
            _colors = colors;
        }

        /// <summary>The palette of a colour generation.</summary>
        public static ColorPalette Get(ColorGeneration gen)
        {
            return new ColorPalette(gen == ColorGeneration.Apex ? Apex : Standard);
        }

        /// <summary>Colour number <paramref name="index"/>; the palette repeats.</summary>
        public Color Next(int index)
        {
            return _colors[Math.Abs(index) % _colors.Length];
        }

        /// <summary>A darker shade of a colour (for strokes).</summary>
        public static Color Dark(Color c)
        {
            return Color.FromArgb(c.A, (byte)(c.R * 0.7), (byte)(c.G * 0.7), (byte)(c.B * 0.7));
        }
    }
}
