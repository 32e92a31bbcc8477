/*
 * Computes popup offsets that line up an anchor point on a popup's child with an anchor point on a
 * target element, then writes them into the popup's HorizontalOffset and VerticalOffset. The
 * element's top-left corner is transformed into root-visual coordinates, and AnchorOffset moves
 * both points from each top-left corner to its anchor using actual sizes. The result is the
 * element anchor minus the popup anchor. If the transform or sizing throws, the result is (0,0)
 * and no exception escapes.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace C1.WPF
{
    /// <summary>
    /// Helper methods to position popups relative to other elements.
    /// </summary>
    public static class PopupUtil
    {
        /// <summary>
        /// Uses zero overlap and left-to-right flow.
        /// </summary>
        public static void Position(Popup popup, Anchor popupAnchor, FrameworkElement element, Anchor elementAnchor)
        {
            Point point = TestPosition(popup, popupAnchor, element, elementAnchor);
            Position(popup, point);
        }

        /// <summary>
        /// A NaN coordinate keeps the popup's current offset on that axis, so a caller can move
        /// along only one axis.
        /// </summary>
        public static void Position(Popup popup, Point point)
        {
            popup.HorizontalOffset = !double.IsNaN(point.X) ? point.X : popup.HorizontalOffset;
            popup.VerticalOffset = !double.IsNaN(point.Y) ? point.Y : popup.VerticalOffset;
        }

        public static Point TestPosition(FrameworkElement positionElement, Anchor positionAnchor, FrameworkElement element, Anchor elementAnchor, Point elementOffset, double overlapHorizontal, double overlapVertical, FlowDirection flowDir)
        {
            try
            {
                // Moves elementOffset from the element's top-left corner to its anchor. A null
                // positionElement leaves positionOffset at (0,0), so the popup's top-left corner
                // lands on that anchor.
                AnchorOffset(Extensions.ActualSize(element), ref elementOffset, elementAnchor, overlapHorizontal, overlapVertical, flowDir);
                Point positionOffset = default(Point);
                if (positionElement != null)
                {
                    AnchorOffset(Extensions.ActualSize(positionElement), ref positionOffset, positionAnchor, overlapHorizontal, overlapVertical, flowDir);
                }
                // Example: an element at (10,20) sized 100x30 with anchor BottomRight gives
                // (110,50). A 40x10 popup with anchor TopRight gives (40,0). The result is
                // (70,50), which aligns the right edges just below the element.
                return new Point(elementOffset.X - positionOffset.X, elementOffset.Y - positionOffset.Y);
            }
            catch (Exception)
            {
                return default(Point);
            }
        }

        public static Point TestPosition(FrameworkElement positionElement, Anchor positionAnchor, FrameworkElement element, Anchor elementAnchor, Point elementOffset, double overlapHorizontal, double overlapVertical)
        {
            return TestPosition(positionElement, positionAnchor, element, elementAnchor, elementOffset, overlapHorizontal, overlapVertical, FlowDirection.LeftToRight);
        }

        public static Point TestPosition(Popup popup, Anchor popupAnchor, FrameworkElement element, Anchor elementAnchor, double overlapHorizontal, double overlapVertical)
        {
            // Measures the popup's Child. If the Child is not a FrameworkElement, null is passed
            // and only the element anchor counts.
            return TestPosition(popup.Child as FrameworkElement, popupAnchor, element, elementAnchor, overlapHorizontal, overlapVertical);
        }

        public static Point TestPosition(Popup popup, Anchor popupAnchor, FrameworkElement element, Anchor elementAnchor)
        {
            return TestPosition(popup, popupAnchor, element, elementAnchor, 0d, 0d);
        }

        public static Point TestPosition(FrameworkElement positionElement, Anchor positionAnchor, FrameworkElement element, Anchor elementAnchor, double overlapHorizontal, double overlapVertical)
        {
            try
            {
                UIElement root = PlatformIndependent.C1GetRootVisual(element);
                Point elementOffset = Extensions.C1TransformToVisual(element, root).Transform(default(Point));
                return TestPosition(positionElement, positionAnchor, element, elementAnchor, elementOffset, overlapHorizontal, overlapVertical);
            }
            catch (Exception)
            {
                return default(Point);
            }
        }

        /// <summary>
        /// Anchors other than those tested leave p unchanged. Overlap shortens the right and bottom
        /// shifts so the two elements overlap by that amount, while Center ignores overlap.
        /// RightToLeft subtracts the width and mirrors the X shift.
        /// </summary>
        private static void AnchorOffset(Size elementSize, ref Point p, Anchor anchor, double overlapHorizontal, double overlapVertical, FlowDirection flowDir)
        {
            if (anchor == Anchor.TopRight || anchor == Anchor.BottomRight)
            {
                double width = elementSize.Width - overlapHorizontal;
                p.X = flowDir == FlowDirection.LeftToRight ? p.X + width : p.X - width;
            }
            if (anchor == Anchor.BottomLeft || anchor == Anchor.BottomRight)
            {
                p.Y += elementSize.Height - overlapVertical;
            }
            if (anchor == Anchor.Center)
            {
                double halfWidth = elementSize.Width / 2d;
                p.X = flowDir == FlowDirection.LeftToRight ? p.X + halfWidth : p.X - halfWidth;
                p.Y += elementSize.Height / 2d;
            }
        }
    }
}
