/*
 * Lays out its children in one row or one column, depending on Orientation, with each tab drawn
 * back over its predecessor by an overlap capped at half the smallest visible tab. Arrangement
 * starts at StartIndex and stops at the first tab that would not fully fit; tabs left out get an
 * empty rectangle at the origin. When the end of the list is shown and there is room,
 * ArrangeOverride moves StartIndex back so earlier tabs fill the space, then reports the placed
 * count through VisibleItems and VisibleItemsChanged. SetZIndex then orders the tabs by
 * OverlapDirection and puts the selected one on top.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Presents C1TabItems on the panel.
    /// </summary>
    public class C1TabPanel : Panel
    {
        /// <summary>
        /// Identifies the <see cref="Orientation" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1TabPanel),
            new PropertyMetadata(OnOrientationPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Overlap" /> dependency property.
        /// </summary>
        internal static readonly DependencyProperty OverlapProperty =
            DependencyProperty.Register("Overlap", typeof(int), typeof(C1TabPanel),
            new PropertyMetadata(OnOverlapPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OverlapDirection" /> dependency property.
        /// </summary>
        internal static readonly DependencyProperty OverlapDirectionProperty =
            DependencyProperty.Register("OverlapDirection", typeof(C1TabPanelOverlapDirection), typeof(C1TabPanel),
                new PropertyMetadata(OnOverlapDirectionPropertyChanged));

        /// <summary>
        /// Result of one layout attempt: a rectangle per child, the number of children placed from
        /// StartIndex on, and the extent those children use.
        /// </summary>
        private class ArrangementInfo
        {
            public ArrangementInfo(int qty)
            {
                // Every child starts with an empty rectangle at the origin, and children that are
                // not placed are arranged into it.
                this.Places = new Rect[qty];
                for (int i = 0; i < qty; i++)
                {
                    this.Places[i] = new Rect(0, 0, 0, 0);
                }

                this.TimeSpan = DateTime.Today.Ticks;
            }

            public Rect[] Places { get; set; }

            public int ArrangedItems { get; set; }

            public double UsedWidth { get; set; }

            public double UsedHeight { get; set; }

            public long TimeSpan { get; set; }
        }

        /// <summary>
        /// Gets or sets the horizontal or vertical orientation of 
        /// the tab control's content.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// OrientationProperty property changed handler.
        /// </summary>
        /// <param name="d">C1TabPanel that changed its Orientation.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabPanel panel = d as C1TabPanel;
            Orientation oldValue = (Orientation)e.OldValue;
            Orientation newValue = (Orientation)e.NewValue;
            // Only a real change triggers a new measure pass, because both the measured size and
            // the places depend on this value.
            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        internal int Overlap
        {
            get { return (int)GetValue(OverlapProperty); }
            set { SetValue(OverlapProperty, value); }
        }

        private static void OnOverlapPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabPanel panel = d as C1TabPanel;
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        internal C1TabPanelOverlapDirection OverlapDirection
        {
            get { return (C1TabPanelOverlapDirection)GetValue(OverlapDirectionProperty); }
            set { SetValue(OverlapDirectionProperty, value); }
        }

        private static void OnOverlapDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TabPanel panel = d as C1TabPanel;
            C1TabPanelOverlapDirection oldValue = (C1TabPanelOverlapDirection)e.OldValue;
            C1TabPanelOverlapDirection newValue = (C1TabPanelOverlapDirection)e.NewValue;
            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Set of default values for some properties of the <see cref="T:C1.WPF.C1TabPanel" />.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // These are local values, so they take precedence over style setters for these two
            // properties.
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
        }
        
        /// <summary>
        /// Initializes a new instance of the C1TabPanel class.
        /// </summary>
        public C1TabPanel()
        {
            SetCustomDefaultValues();
        }

        internal event EventHandler VisibleItemsChanged;

        internal int VisibleItems { get; set; }

        private int _startIndex = 0;

        internal bool _isLoaded;

        internal int StartIndex
        {
            get
            {
                return _startIndex;
            }

            set
            {
                // Out-of-range or unchanged values are ignored; only arrange is invalidated,
                // because the measured size does not depend on the start index.
                if (_startIndex != value && value >= 0 && value < this.Children.Count)
                {
                    _startIndex = value;
                    this.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Measures the dependency object for docking tabs.
        /// </summary>
        /// <param name="availableSize">Available size for Children(C1TabItem)</param>
        /// <returns>returns a size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            double currentHorizontal = 0.0;
            double currentVertical = 0.0;
            double currentOverlap;

            int count = 0;
            for (int i = 0; i < this.Children.Count; i++)
            {
                var child = this.Children[i];
                // Every child, visible or not, is measured with unlimited space, so DesiredSize is
                // its natural size; CalcSafeOverlap and the arrange pass read these sizes
                // afterwards.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (child.Visibility == Visibility.Visible)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        currentHorizontal += child.DesiredSize.Width;
                        currentVertical = Math.Max(currentVertical, child.DesiredSize.Height);
                    }
                    else
                    {
                        currentHorizontal = Math.Max(currentHorizontal, child.DesiredSize.Width);
                        currentVertical += child.DesiredSize.Height;
                    }

                    count++;
                }
            }

            // Each overlap between neighbours shrinks the extent: three visible tabs 100 wide with
            // an overlap of 10 measure 300 - 2 * 10 = 280, clipped to the available width.
            currentOverlap = count > 1 ? this.CalcSafeOverlap() * (count - 1) : 0;

            if (this.Orientation == Orientation.Horizontal)
            {
                return new Size(
                    Math.Min(availableSize.Width, Math.Max(0.0, currentHorizontal - currentOverlap)),
                    Math.Min(availableSize.Height, currentVertical));
            }
            else
            {
                return new Size(
                    Math.Min(availableSize.Width, currentHorizontal),
                    Math.Min(availableSize.Height, Math.Max(0.0, currentVertical - currentOverlap)));
            }
        }

        private double CalcSafeOverlap()
        {
            // Clamps Overlap to between 0 and half the smallest visible extent along the
            // orientation: an Overlap of 30 with tabs 50 and 80 wide gives 25, and a negative
            // Overlap gives 0.
            double safeOverlap = Math.Max(0, this.Overlap);
            foreach (UIElement child in this.Children)
            {
                if (child.Visibility == Visibility.Visible)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        safeOverlap = Math.Min(safeOverlap, child.DesiredSize.Width / 2);
                    }
                    else
                    {
                        safeOverlap = Math.Min(safeOverlap, child.DesiredSize.Height / 2);
                    }
                }
            }

            return safeOverlap;
        }

        /// <summary>
        /// Arranges tabs on the sertain panel relative to its size.
        /// </summary>
        /// <param name="finalSize">Size of the panel.</param>
        /// <returns>returns a size.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            ArrangementInfo arrangementInfo = new ArrangementInfo(this.Children.Count);

            // Children may have been removed since StartIndex was set, so the field is pulled back
            // into range directly, bypassing the setter.
            if (this._startIndex >= this.Children.Count)
            {
                this._startIndex = Math.Max(0, this.Children.Count - 1);
            }

            // With a zero width or height nothing is placed, and all children are arranged into
            // empty rectangles.
            if (finalSize.Width > 0 && finalSize.Height > 0)
            {
                bool isAgain = true;
                double safeOverlap = this.CalcSafeOverlap();
                while (isAgain)
                {
                    isAgain = false;

                    arrangementInfo = this.CalculatePlaces(finalSize, safeOverlap);

                    // Not every child fits and some are scrolled off before StartIndex, so this
                    // checks whether the previous one could be shown as well.
                    if (arrangementInfo.ArrangedItems < this.Children.Count && this.StartIndex > 0)
                    {
                        Size prevItemDesSize = this.Children[this.StartIndex - 1].DesiredSize;
                        bool isLastItemsVisible = this._startIndex + arrangementInfo.ArrangedItems == this.Children.Count;
                        // This applies only when the placed tabs reach the last child. If the
                        // spare space covers the previous tab minus one overlap, StartIndex steps
                        // back and the places are recomputed; for example, width 300, used 200,
                        // previous tab 100 and overlap 10 gives 300 >= 290.
                        if ((isLastItemsVisible && this.Orientation == Orientation.Horizontal && finalSize.Width >= arrangementInfo.UsedWidth + prevItemDesSize.Width - safeOverlap) ||
                            (isLastItemsVisible && this.Orientation == Orientation.Vertical && finalSize.Height >= arrangementInfo.UsedHeight + prevItemDesSize.Height - safeOverlap))
                        {
                            this._startIndex--;
                            isAgain = true;
                        }
                    }
                }
            }

            // Every child is arranged, including those before StartIndex and those that did not
            // fit, which keep their empty rectangle.
            for (int i = 0; i < this.Children.Count; i++)
            {
                this.Children[i].Arrange(arrangementInfo.Places[i]);
            }

            this.SetZIndex();
            this.VisibleItems = arrangementInfo.ArrangedItems;
            // Raised after every arrange pass, whether or not the count has changed.
            if (this.VisibleItemsChanged != null)
            {
                this.VisibleItemsChanged(this, EventArgs.Empty);
            }

            return new Size(Math.Max(0, arrangementInfo.UsedWidth), Math.Max(0, arrangementInfo.UsedHeight));
        }

        private ArrangementInfo CalculatePlaces(Size finalSize, double safeOverlap)
        {
            ArrangementInfo arrangementInfo = new ArrangementInfo(this.Children.Count);

            Point next = new Point();//Where the next Item will appear
            for (int i = this.StartIndex; i < this.Children.Count; i++)
            {
                UIElement item = this.Children[i];

                // The rectangle is taken at the current position, before next is advanced past
                // this item.
                Rect finalRect = this.GetRect(next, item);

                //Track where next item should appear
                //Makes sense only if it will be visible.
                if (item.Visibility == Visibility.Visible)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        // Advancing by the size minus the overlap makes the next tab start over
                        // the end of this one; collapsed items do not advance.
                        next.X += item.DesiredSize.Width - safeOverlap;
                    }
                    else
                    {
                        next.Y += item.DesiredSize.Height - safeOverlap;
                    }
                }

                // next plus the overlap is the far edge of the current item, so an item is placed
                // only if it fits entirely, and all later items stay unplaced. For example, with
                // width 250, tabs 100 wide and overlap 10, the edges 100 and 190 fit but 280 does
                // not, so two items are placed and UsedWidth is 190.
                if (this.Orientation == Orientation.Horizontal && next.X + safeOverlap > finalSize.Width ||
                    this.Orientation == Orientation.Vertical && next.Y + safeOverlap > finalSize.Height)
                {
                    break;
                }

                // Collapsed items that fit are also given a place and counted in ArrangedItems.
                arrangementInfo.Places[i] = finalRect;
                arrangementInfo.ArrangedItems++;
                
                if (item.Visibility == Visibility.Visible)
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        arrangementInfo.UsedWidth = next.X + safeOverlap;
                        arrangementInfo.UsedHeight = Math.Max(arrangementInfo.UsedHeight, item.DesiredSize.Height);
                    }
                    else
                    {
                        arrangementInfo.UsedWidth = Math.Max(arrangementInfo.UsedWidth, item.DesiredSize.Width);
                        arrangementInfo.UsedHeight = next.Y + safeOverlap;
                    }
                }
            }

            if (arrangementInfo.UsedWidth < 0 || arrangementInfo.UsedHeight < 0)
            {
                arrangementInfo.UsedWidth = Math.Max(0, arrangementInfo.UsedWidth);
                arrangementInfo.UsedHeight = Math.Max(0, arrangementInfo.UsedHeight);
            }

            return arrangementInfo;
        }

        private void SetZIndex()
        {
            // Index of the selected tab; it stays 0 when no C1TabItem is selected, and the last
            // selected one wins if several are.
            int zIndexSelected = 0;
            for (int i = 0; i < this.Children.Count; i++)
            {
                C1TabItem tab = this.Children[i] as C1TabItem;
                if (tab == null)
                {
                    continue;
                }

                if (tab.IsSelected)
                {
                    zIndexSelected = i;
                    continue;
                }
            }

            switch (this.OverlapDirection)
            {
                // Z-index falls from left to right, so each tab is drawn over the one after it.
                case C1TabPanelOverlapDirection.Right:
                    for (int i = 0; i < this.Children.Count; i++)
                    {
                        Panel.SetZIndex(this.Children[i], this.Children.Count - i);
                    }

                    break;
                // Z-index rises from left to right, so each tab is drawn over the one before it.
                case C1TabPanelOverlapDirection.Left:
                    for (int i = 0; i < this.Children.Count; i++)
                    {
                        Panel.SetZIndex(this.Children[i], i);
                    }

                    break;
                // Z-index climbs toward the selected tab from both sides: with 5 children and the
                // selected one at 2, the values are 3, 4, 5, 4, 3.
                case C1TabPanelOverlapDirection.RightLeftFromSelected:
                    for (int i = 0; i <= zIndexSelected - 1; i++)
                    {
                        Panel.SetZIndex(this.Children[i], this.Children.Count - zIndexSelected + i);
                    }

                    for (int i = zIndexSelected; i < Children.Count; i++)
                    {
                        Panel.SetZIndex(this.Children[i], Children.Count - i + zIndexSelected);
                    }

                    break;
            }

            // The selected tab gets the highest value in every mode; for any other
            // OverlapDirection value, this is the only z-index set.
            if (this.Children.Count > 0)
            {
                Panel.SetZIndex(this.Children[zIndexSelected], this.Children.Count);
            }
        }

        private Rect GetRect(Point nextLocation, UIElement item)
        {
            FrameworkElement element = item as FrameworkElement;

            double height = item.DesiredSize.Height;
            double top = nextLocation.Y;
            double width = item.DesiredSize.Width;
            double left = nextLocation.X;

            if (element != null)
            {
                if (this.Orientation == Orientation.Horizontal)
                {
                    // Cross-axis placement uses the panel's own DesiredSize from measure, not the
                    // final arrange size, and Stretch takes the panel's full desired height.
                    switch (element.VerticalAlignment)
                    {
                        case VerticalAlignment.Stretch:
                            height = (double)DesiredSize.Height;
                            break;
                        case VerticalAlignment.Bottom:
                            top += DesiredSize.Height - item.DesiredSize.Height;
                            break;
                        case VerticalAlignment.Center:
                            // Example: with a panel height of 30 and a tab height of 20, Center
                            // adds 5 to top.
                            top += (DesiredSize.Height - item.DesiredSize.Height) * 0.5;
                            break;
                        case VerticalAlignment.Top:
                        default:
                            break;
                    }
                }

                // In a column only the horizontal alignment matters, mirroring the row case above.
                if (this.Orientation == Orientation.Vertical)
                {
                    switch (element.HorizontalAlignment)
                    {
                        case HorizontalAlignment.Center:
                            left += (DesiredSize.Width - item.DesiredSize.Width) * 0.5;
                            break;
                        case HorizontalAlignment.Right:
                            left += DesiredSize.Width - item.DesiredSize.Width;
                            break;
                        case HorizontalAlignment.Stretch:
                            width = (double)DesiredSize.Width;
                            break;
                        case HorizontalAlignment.Left:
                        default:
                            break;
                    }
                }
            }

            // The position is rounded up to whole units, while width and height are kept as they
            // are.
            return new Rect(Math.Ceiling(left), Math.Ceiling(top), width, height);
        }
    }
}
