/*
 * Measures content as a ContentPresenter does, then rounds width and height up to whole units
 * without exceeding the constraint.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Represents a pixel-rounding control.
    /// </summary>
    public sealed class C1LayoutRounder : ContentPresenter
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            // For example, 10.2 becomes 11 under a constraint of 50, but 10.5 under a constraint
            // of 10.5.
            size.Width = Math.Min(constraint.Width, Math.Ceiling(size.Width));
            size.Height = Math.Min(constraint.Height, Math.Ceiling(size.Height));
            return size;
        }
    }
}
