/*
 * Hands out one ShapeStyle per series, coloured either from a built-in palette or from a cyclic
 * list of custom brushes. Each generated style goes into List, and a twin carrying the same
 * brushes goes into List2 at the same index. Changing Palette or CustomBrushes recolours every
 * existing style in place and copies the new brushes to its twin. Callers holding these style
 * objects therefore see the change without fetching them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
    class StyleGenerator
    {
        private ColorGeneration _palette;
        private Brush[] customBrushes;
        public Converter<Brush, Brush> Convert;
        /// <summary>
        /// Entries here mirror _list by index; UpdateShapeStyle2 relies on both lists having the
        /// same length.
        /// </summary>
        List<ShapeStyle> _list = new List<ShapeStyle>();
        List<ShapeStyle> _list2 = new List<ShapeStyle>();

        internal List<ShapeStyle> List
        {
            get
            {
                return _list;
            }
        }

        internal List<ShapeStyle> List2
        {
            get
            {
                return _list2;
            }
        }

        public void Reset()
        {
            _list.Clear();
            _list2.Clear();
        }

        /// <summary>
        /// Only one new style is created, at position List.Count, whatever index was asked for. On
        /// an empty generator, Get(5) returns the style coloured for index 0.
        /// </summary>
        public ShapeStyle Get(int index)
        {
            if (index < _list.Count)
                return _list[index];

            return GetShapeStyle();
        }

        public ShapeStyle GetShapeStyle()
        {
            return GetShapeStyle(true);
        }

        public ShapeStyle GetShapeStyle(bool adjustStrokeColor)
        {
            ShapeStyle style = new ShapeStyle();
            // Custom brushes are used only while Palette is None. Otherwise the palette colour for
            // the next list position is used, with None falling back to Apex.
            if (CustomBrushes != null && Palette == ColorGeneration.None)
            {
                SetBrushes(style, GetCustomBrush(_list.Count), adjustStrokeColor);
            }
            else
            {
                ColorGeneration gen = (Palette == ColorGeneration.None) ? ColorGeneration.Apex : Palette;
                Color color = ColorPalette.Get(gen).Next(_list.Count);
                SetBrushes(style, color, adjustStrokeColor);
            }
            style._adjustStrokeColor = adjustStrokeColor;
            style.StrokeThickness = 2;
            _list.Add(style);

            ShapeStyle style2 = new ShapeStyle();
            // The twin also records the generated brushes in _fillBrush and _strokeBrush.
            // ShapeStyle.UpdateShape compares Stroke against _strokeBrush to tell a generated
            // stroke from one set later.
            style2._fillBrush = style2.Fill = style._fillBrush;
            style2._strokeBrush = style2.Stroke = style._strokeBrush;
            style2.StrokeThickness = 2;
            _list2.Add(style2);

            return style;
        }

        private void UpdateShapeStyle2(int index)
        {
            _list2[index].Fill = _list2[index]._fillBrush = _list[index]._fillBrush;
            _list2[index].Stroke = _list2[index]._strokeBrush = _list[index]._strokeBrush;
        }

        private static void SetBrushes(ShapeStyle style, Color color, bool adjust)
        {
            // An existing unfrozen SolidColorBrush is recoloured rather than replaced, so shapes
            // already painted with it update too. A frozen brush cannot be changed, so it gets a
            // new one.
            SolidColorBrush scb = style.Fill as SolidColorBrush;
            if (scb == null || scb.IsFrozen)
            {
                try
                {
                    style._fillBrush = style.Fill = new SolidColorBrush(color);
                }
                catch { }
            }
            else scb.Color = color;

            scb = style.Stroke as SolidColorBrush;
            // The stroke is a darker shade of the fill colour unless adjustment is off.
            Color dark = adjust ? ColorPalette.Dark(color) : color;
            if (scb == null || scb.IsFrozen)
                style._strokeBrush = style.Stroke = new SolidColorBrush(dark);
            else
                scb.Color = dark;
        }

        private static void SetBrushes(ShapeStyle style, Brush brush, bool adjust)
        {
            // The custom brush itself becomes the fill. The stroke colour comes from a solid
            // brush's colour or a gradient's first stop, and is Gray for any other brush.
            style._fillBrush = style.Fill = brush;
            Color color = Colors.Gray;
            SolidColorBrush scb = brush as SolidColorBrush;
            if (scb != null)
            {
                color = scb.Color;
            }
            else
            {
                GradientBrush gb = brush as GradientBrush;
                if (gb != null && gb.GradientStops != null && gb.GradientStops.Count > 0)
                {
                    color = gb.GradientStops[0].Color;
                }
            }
            Color dark = adjust ? ColorPalette.Dark(color) : color;
            style._strokeBrush = style.Stroke = new SolidColorBrush(dark);
        }

        private void SetPalette(ColorGeneration palette)
        {
            int count = _list.Count;

            // None with custom brushes reapplies those brushes; None without them behaves like
            // Apex.
            if (palette == ColorGeneration.None)
            {
                if (CustomBrushes != null)
                {
                    for (int i = 0; i < count; i++)
                    {
                        Brush brush = GetCustomBrush(i);
                        SetBrushes(_list[i], brush, _list[i]._adjustStrokeColor);
                        UpdateShapeStyle2(i);
                    }

                    return;
                }

                palette = ColorGeneration.Apex;
            }

            for (int i = 0; i < count; i++)
            {
                Color color = ColorPalette.Get(palette).Next(i);
                SetBrushes(_list[i], color, _list[i]._adjustStrokeColor);
                UpdateShapeStyle2(i);
            }
        }

        public ColorGeneration Palette
        {
            get
            {
                return _palette;
            }
            set
            {
                // Assigning the current value again does nothing, so no recolouring happens.
                if (_palette != value)
                {
                    _palette = value;
                    SetPalette(_palette);
                }
            }
        }

        private Brush GetCustomBrush(int index)
        {
            if (customBrushes != null)
            {
                // Brushes repeat by index modulo the array length: with three brushes, index 4
                // gets brush 1. Convert, when set, is applied to each brush handed out.
                Brush brush = customBrushes[index % customBrushes.Length];
                if (Convert != null)
                    brush = Convert(brush);
                return brush;
            }
            return null;
        }

        public Brush[] CustomBrushes
        {
            get
            {
                return customBrushes;
            }
            set
            {
                // Only a new array reference triggers recolouring; changing elements of the same
                // array does not.
                if (customBrushes != value)
                {
                    customBrushes = value;
                    if (customBrushes != null && Palette == ColorGeneration.None)
                    {
                        int count = _list.Count;

                        for (int i = 0; i < count; i++)
                        {
                            Brush brush = GetCustomBrush(i);
                            SetBrushes(_list[i], brush, _list[i]._adjustStrokeColor);
                            UpdateShapeStyle2(i);
                        }
                    }
                    else
                        SetPalette(Palette);
                }
            }
        }
    }
}
