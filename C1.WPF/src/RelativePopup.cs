using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Represents a popup that displays relative to another element.
    /// </summary>
    internal class C1RelativePopup
    {
        FrameworkElement _root;
        Popup _popup;
        FrameworkElement _relativeTo;
        Func<List<AnchorMatching>> _getLocations;
        Func<Point> _getPosition;
        Func<Point> _getReferencePosition;
        double _overlapHorizontal;
        double _overlapVertical;
        bool _ignoreFlowDirection;
        bool _closeWhenRelativeNotVisible = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RelativePopup"/> class.
        /// </summary>
        /// <param name="relativeTo">Relative element for popup.</param>
        /// <param name="getLocations">A function to return the locations to test the popup against.</param>
        /// <param name="getPosition">Gets a function to apply offset.</param>
        /// <param name="getReferencePosition">Gets a function to get the position of reference position specified in <paramref name="getLocations"/>.</param>
        /// <param name="popup">The popup to position.</param>
        public C1RelativePopup(FrameworkElement relativeTo, Func<List<AnchorMatching>> getLocations, Func<Point> getPosition, Func<Point> getReferencePosition, Popup popup)
            : this(relativeTo, getLocations, getPosition, getReferencePosition, popup, 0, 0, false, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RelativePopup"/> class.
        /// </summary>
        /// <param name="relativeTo">Relative element for popup.</param>
        /// <param name="getLocations">A function to return the locations to test the popup against.</param>
        /// <param name="popup">The popup to position.</param>
        public C1RelativePopup(FrameworkElement relativeTo, Func<List<AnchorMatching>> getLocations, Popup popup)
            : this(relativeTo, getLocations, null, null, popup, 0, 0, false, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RelativePopup"/> class.
        /// </summary>
        /// <param name="relativeTo">Relative element for popup.</param>
        /// <param name="getLocations">A function to return the locations to test the popup against.</param>
        /// <param name="popup">The popup to position.</param>
        /// <param name="ignoreFlowDirection">Determines whether the flow direction should be reversed.</param>
        public C1RelativePopup(FrameworkElement relativeTo, Func<List<AnchorMatching>> getLocations, Popup popup, bool ignoreFlowDirection)
            : this(relativeTo, getLocations, null, null, popup, 0, 0, false, ignoreFlowDirection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RelativePopup"/> class.
        /// </summary>
        /// <param name="relativeTo">Relative element for popup.</param>
        /// <param name="getLocations">A function to return the locations to test the popup against.</param>
        /// <param name="getPosition">Gets a function to apply offset.</param>
        /// <param name="getReferencePosition">Gets a function to get the position of reference position specified in <paramref name="getLocations"/>.</param>
        /// <param name="popup">The popup to position.</param>
        /// <param name="ignoreFlowDirection">Determines whether the flow direction should be reversed.</param>
        public C1RelativePopup(FrameworkElement relativeTo, Func<List<AnchorMatching>> getLocations, Func<Point> getPosition, Func<Point> getReferencePosition, Popup popup, bool ignoreFlowDirection)
            : this(relativeTo, getLocations, getPosition, getReferencePosition, popup, 0, 0, false, ignoreFlowDirection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1RelativePopup"/> class.
        /// </summary>
        /// <param name="relativeTo">Relative element for popup.</param>
        /// <param name="getLocations">A function to return the locations to test the popup against.</param>
        /// <param name="getPosition">Gets a function to apply offset.</param>
        /// <param name="getReferencePosition">Gets a function to get the position of reference position specified in <paramref name="getLocations"/>.</param>
        /// <param name="popup">The popup to position.</param>
        /// <param name="overlapHorizontal">Determines the amount that the popup horizontally is allowed to overlap <paramref name="relativeTo"/>.</param>
        /// <param name="overlapVertical">Determines the amount that the popup vertically is allowed to overlap <paramref name="relativeTo"/>.</param>
        /// <param name="autoClose">Determines whether the popup should automatically close when <paramref name="relativeTo"/> is no longer visible.</param>
        /// <param name="ignoreFlowDirection">Determines whether the flow direction should be reversed.</param>
        public C1RelativePopup(FrameworkElement relativeTo, Func<List<AnchorMatching>> getLocations, Func<Point> getPosition, Func<Point> getReferencePosition, Popup popup, double overlapHorizontal, double overlapVertical, bool autoClose, bool ignoreFlowDirection)
        {
            // Validate.
            if (relativeTo == null) throw new ArgumentNullException("relativeTo");
            if (popup == null) throw new ArgumentNullException("child/popup");
            if (getLocations == null) throw new ArgumentNullException("getLocations", "Should provide a function to get the locations to try.");

            // Initialize popup.
            _popup = popup;
            _root = (FrameworkElement)PlatformIndependent.C1GetRootVisual(relativeTo);
            _popup.Placement = PlacementMode.Custom;
            _popup.PlacementTarget = _root;

            // Setup info.
            _relativeTo = relativeTo;
            _getLocations = getLocations;
            _getPosition = getPosition ?? GetPosition;
            _getReferencePosition = getReferencePosition ?? GetReferencePosition;
            _ignoreFlowDirection = ignoreFlowDirection;
            _overlapHorizontal = overlapHorizontal;
            _overlapVertical = overlapVertical;

            _popup.Opened += (s, a) =>
            {
                var prevRoot = _root;
                _root = (FrameworkElement)PlatformIndependent.C1GetRootVisual(relativeTo);
                _popup.Placement = PlacementMode.Custom;
                _popup.PlacementTarget = _root;

                // The root element may have changed since the popup was created.
                if (prevRoot != _root)
                {
                    _popup.IsOpen = false;
                    _popup.IsOpen = true;
                    return;
                }

                AttachEvents();
                UpdateLocation();
            };
            _popup.Closed += (s, a) =>
            {
                DetachEvents();
            };
            if (autoClose != true)
                _closeWhenRelativeNotVisible = autoClose;

            ConstrainPopupChild();
        }

        void _root_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateLocation();
        }
        void child_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLocation();
        }
        void root_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLocation();
        }
        void popup_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateLocation();
        }
        void _relativeTo_LayoutUpdated(object sender, EventArgs e)
        {
            UpdateLocation();
        }
        void _win_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateLocation();
        }
        void rootWindow_LocationChanged(object sender, EventArgs e)
        {
            double horizontalOffset = _popup.VerticalOffset;
            _popup.VerticalOffset = horizontalOffset + 1;
            _popup.VerticalOffset = horizontalOffset;
        }

        internal void UpdateLocation(bool force = false)
        {
            ConstrainPopupChild();

            if (force || _popup.IsOpen)
            {
                if (_popup.Child is FrameworkElement)
                {
                    var child = _popup.Child as FrameworkElement;
                    var flowDir = _ignoreFlowDirection ? FlowDirection.LeftToRight : _popup.FlowDirection;

                    _popup.RenderTransform = null;
                    var childSize = child.DesiredSize;

                    var borderSize = _root.ActualSize();

                    if (!IsOnScreen(_relativeTo) && _closeWhenRelativeNotVisible)
                    {
                        _popup.IsOpen = false;
                        return;
                    }

                    #region Position
                    List<AnchorMatching> locations = _getLocations();
                    if (locations.Count == 0)
                        throw new InvalidOperationException(string.Format("Function {0} should provide at least one preferred location", _getLocations.ToString()));

                    Point targetPt = new Point();
                    int index = 0;
                    bool outOfBorder = false;
                    do
                    {
                        var alignment = locations[index];
                        targetPt = PopupUtil.TestPosition(child, alignment.MoveableElementAnchor,
                                                    _relativeTo, alignment.FixedElementAnchor,
                                                    _getReferencePosition(), _overlapHorizontal, _overlapVertical, flowDir);
                        outOfBorder = OutOfBorders(targetPt, childSize, borderSize, flowDir);
                        index++;
                    } while (outOfBorder && index < locations.Count);

                    // Set offset.
                    Point offset = _getPosition();

                    if (flowDir == FlowDirection.RightToLeft)
                    {
                        offset.X = -offset.X;
                        targetPt.X = -targetPt.X;
                    }

                    // Align the popup
                    _popup.RenderTransform = new TranslateTransform { X = -offset.X, Y = -offset.Y };
                    _popup.HorizontalOffset = targetPt.X;
                    _popup.VerticalOffset = targetPt.Y;
                    #endregion
                }
            }
        }

        void ConstrainPopupChild()
        {
            var child = _popup.Child as FrameworkElement;
            if (child == null) return;

            var anchorMatchings = _getLocations();
            if (anchorMatchings.Count == 0)
                throw new InvalidOperationException(string.Format("Function {0} should provide at least one preferred location", _getLocations.ToString()));

            var transTarget = _relativeTo.C1TransformToVisual(null);
            Point targetTopLeft = transTarget.Transform(new Point(0, 0));

            double maxWidth = 0;
            double maxHeight = 0;
            VerticalAlignment verticalAlign = VerticalAlignment.Top;
            foreach (var anchorMatch in anchorMatchings)
            {
                double targetX = targetTopLeft.X;
                // move to x according target's anchor.
                if (anchorMatch.FixedElementAnchor == Anchor.Center)
                    targetX += _relativeTo.ActualWidth * 0.5;
                else if (anchorMatch.FixedElementAnchor == Anchor.TopRight || anchorMatch.FixedElementAnchor == Anchor.BottomRight)
                    targetX += _relativeTo.ActualWidth;

                double width = targetX;
                // calculate width according width's anchor.
                if (anchorMatch.MoveableElementAnchor == Anchor.Center)
                    width = 2 * Math.Min(targetX, _root.ActualWidth - targetX);
                else if (anchorMatch.MoveableElementAnchor == Anchor.BottomLeft || anchorMatch.MoveableElementAnchor == Anchor.TopLeft)
                    width = _root.ActualWidth - targetX;
                maxWidth = Math.Max(maxWidth, width);

                double targetY = targetTopLeft.Y;
                // move to y according target's anchor.
                if (anchorMatch.FixedElementAnchor == Anchor.Center)
                    targetY += _relativeTo.ActualHeight * 0.5;
                else if (anchorMatch.FixedElementAnchor == Anchor.BottomLeft || anchorMatch.FixedElementAnchor == Anchor.BottomRight)
                    targetY += _relativeTo.ActualHeight;

                var vericalAlignTemp = VerticalAlignment.Bottom;
                double height = targetY;
                // calculate height according height's anchor.
                if (anchorMatch.MoveableElementAnchor == Anchor.Center)
                    height = 2 * Math.Min(targetY, _root.ActualHeight - targetY);
                else if (anchorMatch.MoveableElementAnchor == Anchor.TopLeft || anchorMatch.MoveableElementAnchor == Anchor.TopRight)
                {
                    height = _root.ActualHeight - targetY;
                    vericalAlignTemp = VerticalAlignment.Top;
                }

                if (maxHeight < height)
                {
                    maxHeight = height;
                    verticalAlign = vericalAlignTemp;
                }
            }
            child.MaxWidth = maxWidth;
            child.MaxHeight = maxHeight;
            var relativePopupPresenter = child as C1RelativePopupPresenter;
            if (relativePopupPresenter != null)
            {
                var childContent = relativePopupPresenter.Content as FrameworkElement;

                if (childContent != null)
                    childContent.VerticalAlignment = verticalAlign;
            }

            return;
        }


        Point GetPosition()
        {
            return this._popup.C1TransformToVisual(PlatformIndependent.C1GetRootVisual(_popup)).Transform(new Point(0, 0));
        }
        Point GetReferencePosition()
        {
            var root = PlatformIndependent.C1GetRootVisual(_relativeTo);
            return _relativeTo.C1TransformToVisual(root).Transform(new Point(0, 0));
        }

        #region Events
        void AttachEvents()
        {
            _root.SizeChanged += new SizeChangedEventHandler(root_SizeChanged);

            {
                var child = _popup.Child as FrameworkElement;
                if (child != null)
                    child.SizeChanged += new SizeChangedEventHandler(child_SizeChanged);
            }
            if (!BrowserInteropHelper.IsBrowserHosted)
            {
                var win = _root as Window;
                if (win != null)
                {
                    win.LocationChanged += new EventHandler(rootWindow_LocationChanged);
                }
            }
        }
        void DetachEvents()
        {
            _root.SizeChanged -= new SizeChangedEventHandler(root_SizeChanged);
            {
                var child = _popup.Child as FrameworkElement;
                if (child != null)
                    child.SizeChanged -= new SizeChangedEventHandler(child_SizeChanged);
            }
            if (!BrowserInteropHelper.IsBrowserHosted)
            {
                var win = _root as Window;
                if (win != null)
                    win.LocationChanged -= new EventHandler(rootWindow_LocationChanged);
            }
        }

        #endregion Events

        #region Helper Method

        bool OutOfBorders(Point location, Size size, Size borderSize, FlowDirection flowDir)
        {
            if (flowDir == FlowDirection.LeftToRight)
            {
                var outOfBorder = location.X < 0 || location.Y < 0 ||
                        location.X + size.Width > borderSize.Width ||
                        location.Y + size.Height > borderSize.Height;

                return outOfBorder;
            }
            else // FlowDirection.RightToLeft
            {
                var outOfBorder = location.X - size.Width < 0 || location.Y < 0 ||
                        location.X > borderSize.Width ||
                        location.Y + size.Height > borderSize.Height;

                return outOfBorder;
            }

        }
        bool IsOnScreen(FrameworkElement element)
        {
            var accClip = element.GetAccumulatedClip();
            return accClip.Top <= 0 && accClip.Left <= 0 && accClip.Bottom >= element.ActualHeight && accClip.Right >= element.ActualWidth;
        }

        #endregion Helper Method
    }

    internal class C1RelativePopupPresenter : ContentPresenter
    {
        public C1RelativePopupPresenter()
        {
        }
    }
}
