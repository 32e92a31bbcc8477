/*
 * Lays children out in lines along the Orientation axis and starts a new line when the next child
 * would exceed the available length, when a child is marked to break before itself, or when the
 * previous child is marked to break after itself. MeasureOverride and ArrangeOverride repeat the
 * same line-breaking rules, so the lines measured are the lines arranged; ArrangeLine then places
 * one finished line of children. ItemWidth and ItemHeight, when not NaN, replace each child's
 * desired size in those calculations. Changes to Orientation, the item sizes or a child's
 * BreakLine invalidate measure so the lines are rebuilt.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Util.Licensing;

#endregion

namespace C1.WPF
{
    /// <summary>
    /// Positions child elements sequentially from left to right or top to bottom.
    /// </summary>
    public class C1WrapPanel : Panel
    {
        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                            "Orientation",
                            typeof(Orientation),
                            typeof(C1WrapPanel),
                            new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        /// <summary>
        /// Identifies the ItemWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register(
                            "ItemWidth",
                            typeof(double),
                            typeof(C1WrapPanel),
                            new PropertyMetadata(Double.NaN, OnItemWidthPropertyChanged));

        /// <summary>
        /// Identifies the ItemHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(
                            "ItemHeight",
                            typeof(double),
                            typeof(C1WrapPanel),
                            new PropertyMetadata(Double.NaN, OnItemHeightPropertyChanged));

        /// <summary>
        /// Identifies the BreakLine XAML attached property.
        /// </summary>
        public static readonly DependencyProperty BreakLineProperty =
            DependencyProperty.RegisterAttached(
                            "BreakLine",
                            typeof(BreakLine),
                            typeof(C1WrapPanel),
                            new PropertyMetadata(OnBreakLinePropertyChanged));

        #region Private members

        /// <summary>
        /// Orientation-neutral size: U is the length along the line (width when horizontal, height
        /// when vertical) and V is the thickness across lines, so one algorithm serves both
        /// orientations.
        /// </summary>
        private struct UVSize
        {
            internal double U;
            internal double V;
            private Orientation _orientation;

            /// <summary>
            /// Both fields are zeroed first because struct fields must be assigned before the
            /// constructor can use other members.
            /// </summary>
            internal UVSize(Orientation orientation) { U = V = 0d; _orientation = orientation; }

            /// <summary>
            /// The fields are zeroed and _orientation stored before the Width and Height setters
            /// run, since those setters read _orientation to choose between U and V.
            /// </summary>
            internal UVSize(Orientation orientation, double width, double height) { U = V = 0d; _orientation = orientation; Width = width; Height = height; }

            /// <summary>
            /// For a vertical panel Width maps to V; for example, a vertical UVSize built from
            /// width 40 and height 10 has U = 10 and V = 40.
            /// </summary>
            internal double Width { get { return _orientation == Orientation.Horizontal ? U : V; } set { if (_orientation == Orientation.Horizontal) U = value; else V = value; } }

            /// <summary>
            /// The counterpart of Width: height is U for a vertical panel and V for a horizontal
            /// one.
            /// </summary>
            internal double Height { get { return _orientation == Orientation.Horizontal ? V : U; } set { if (_orientation == Orientation.Horizontal) V = value; else U = value; } }
        }

        #endregion Private members

        #region Public members

        /// <summary>
        /// Applies the licensing on initialization.
        /// </summary>
        void SetCustomDefaultValues()
        {
            // Called from the constructor, so licensing is applied to every new panel.
            LicenseHelper.License(typeof(C1WrapPanel), this);
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the FrameworkElement-derived class.
        /// </summary>
        /// <param name="constraint">The available size that parent can give to the child. </param>
        /// <returns>The size that this element determines it needs during layout, based on its calculations of child element sizes.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // lineSize accumulates the line being built and panelSize the finished lines: U of the
            // panel is the longest line, V the sum of line thicknesses.
            UVSize lineSize = new UVSize(Orientation);
            UVSize panelSize = new UVSize(Orientation);
            // The available space in U/V form, so the overflow test compares against the line's
            // own axis whatever the orientation.
            UVSize UVConstraint = new UVSize(Orientation, constraint.Width, constraint.Height);

            double itemWidth = this.ItemWidth;
            double itemHeight = this.ItemHeight;

            // NaN means automatic sizing; any other value overrides the child's desired size on
            // that axis.
            bool itemWidthSet = !double.IsNaN(itemWidth);
            bool itemHeightSet = !double.IsNaN(itemHeight);

            // A fixed item size is also what children are measured against; otherwise they get the
            // whole available size.
            Size childConstraint = new Size(itemWidthSet ? itemWidth : constraint.Width,
                                            itemHeightSet ? itemHeight : constraint.Height);

            // Carries a break-after request from one child to the next, since that break is
            // applied when the following child is placed.
            bool lineBreaked = false;
            foreach (UIElement child in Children)
            {
                if (child != null)
                {
                    // Every non-null child is measured before the line decision, so DesiredSize is
                    // current for ArrangeOverride as well.
                    child.Measure(childConstraint);

                    // Fixed item dimensions take priority over DesiredSize, so with ItemWidth 50
                    // every child occupies 50 along a horizontal line.
                    UVSize sz = new UVSize(Orientation, itemWidthSet ? itemWidth : child.DesiredSize.Width,
                                                        itemHeightSet ? itemHeight : child.DesiredSize.Height);
                    // A new line starts when the child would overflow, when the previous child
                    // asked to break after, or when this child asks to break before. Example,
                    // horizontal with width 100 and children 40, 50, 30 wide: 40 and 90 fit, and
                    // 90 + 30 = 120 overflows, so the third child starts a second line.
                    if (lineSize.U + sz.U > UVConstraint.U || lineBreaked || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.Before
                                                                          || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore)
                    {
                        // Closes the current line into the panel size; if the line is still empty,
                        // as for a break-before on the first child, this adds nothing.
                        panelSize.U = Math.Max(lineSize.U, panelSize.U);
                        panelSize.V = panelSize.V + lineSize.V;
                        lineSize = sz;

                        // A child longer than the whole constraint gets a line of its own: it is
                        // added to the panel at once and the line restarts empty, so the next
                        // child begins fresh. A 150-wide child in a 100-wide panel makes the panel
                        // 150 wide.
                        if (sz.U > UVConstraint.U)
                        {
                            panelSize.U = Math.Max(sz.U, panelSize.U);
                            panelSize.V = panelSize.V + sz.V;
                            lineSize = new UVSize(Orientation);
                        }
                    }
                    else
                    {
                        // The child fits: the line grows by its length and becomes as thick as its
                        // thickest child.
                        lineSize.U = lineSize.U + sz.U;
                        lineSize.V = Math.Max(sz.V, lineSize.V);
                    }
                    // Read after placement so the break applies before the next child, not this
                    // one; AfterAndBefore triggers both rules.
                    lineBreaked = (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.After || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore;
                }
            }
            // The last open line is folded in; in the 40, 50, 30 example with heights 10, 20, 15
            // the result is 90 wide and 20 + 15 = 35 high.
            panelSize.U = Math.Max(lineSize.U, panelSize.U);
            panelSize.V = panelSize.V + lineSize.V;
            // Converted back from U/V into width and height for the caller.
            return new Size(panelSize.Width, panelSize.Height);
        }

        /// <summary>
        /// Places children from index start up to but excluding end at offset v across lines, each
        /// given the full line thickness lineV; an empty range places nothing.
        /// </summary>
        void ArrangeLine(double v, double lineV, int start, int end, bool useItemU, double itemU)
        {
            double u = 0.0;
            bool isHorizontal = (Orientation == Orientation.Horizontal);
            var ic = Children;
            for (int i = start; i < end; ++i)
            {
                var child = ic[i];
                if (child != null)
                {
                    // DesiredSize from the earlier measure pass; only its U part is used, and only
                    // when no fixed item length is set.
                    var sz = new UVSize(Orientation, child.DesiredSize.Width, child.DesiredSize.Height);
                    // With a fixed item length every child gets the same slot; otherwise the slot
                    // is the child's own desired length.
                    double layoutSlotU = useItemU ? itemU : sz.U;
                    // U and V are mapped back to x and y: for a horizontal panel u is x and v is
                    // y, for a vertical one they swap.
                    child.Arrange(new Rect(isHorizontal ? u : v,
                                           isHorizontal ? v : u,
                                           isHorizontal ? layoutSlotU : lineV,
                                           isHorizontal ? lineV : layoutSlotU));
                    // Slots are packed end to end along the line with no gaps.
                    u += layoutSlotU;
                }
            }
        }

        /// <summary>
        /// When implemented in a derived class, positions child elements and determines a size for a FrameworkElement derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this element should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // firstInLine and lastInLine delimit the children of the line being built, as a
            // half-open index range handed to ArrangeLine.
            int firstInLine = 0;
            double itemWidth = ItemWidth;
            double itemHeight = ItemHeight;
            double accumulatedV = 0.0;
            // The fixed length along the line: ItemWidth for horizontal, ItemHeight for vertical;
            // used only when useItemU is true.
            var itemU = (Orientation == Orientation.Horizontal ? itemWidth : itemHeight);
            var lineSize = new UVSize(Orientation);
            var UVFinalSize = new UVSize(Orientation, finalSize.Width, finalSize.Height);

            bool itemWidthSet = !Double.IsNaN(itemWidth);
            bool itemHeightSet = !Double.IsNaN(itemHeight);
            // Tells ArrangeLine whether the along-line slot comes from the fixed item size or from
            // each child's desired size.
            bool useItemU = (Orientation == Orientation.Horizontal ? itemWidthSet : itemHeightSet);

            bool lineBreaked = false;
            int lastInLine = 0;
            // lastInLine is set to the next index after each iteration, so at the top of each pass
            // it equals the current child's index and a line closed here ends just before this
            // child.
            for (int i = 0; i < Children.Count; lastInLine = ++i)
            {
                var child = Children[i];
                if (child != null)
                {
                    var sz = new UVSize(Orientation, itemWidthSet ? itemWidth : child.DesiredSize.Width,
                                                     itemHeightSet ? itemHeight : child.DesiredSize.Height);

                    if (lineSize.U + sz.U > UVFinalSize.U || lineBreaked || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.Before
                                                                          || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore)
                    {
                        // Arranges the line that ends before the current child, then moves down by
                        // its thickness; the break rules match MeasureOverride so lines come out
                        // as measured.
                        ArrangeLine(accumulatedV, lineSize.V, firstInLine, lastInLine, useItemU, itemU);
                        accumulatedV += lineSize.V;
                        lineSize = sz;

                        // An oversize child is arranged alone on its own line at once;
                        // ++lastInLine makes the range cover just that child, and the line
                        // restarts empty.
                        if (sz.U > UVFinalSize.U)
                        {
                            // The pre-increment both ends that single-child range and moves
                            // lastInLine past it, so the firstInLine set below skips it.
                            ArrangeLine(accumulatedV, sz.V, lastInLine, ++lastInLine, useItemU, itemU);
                            accumulatedV += sz.V;
                            lineSize = new UVSize(Orientation);
                        }
                        // The next line starts at the current child, or after it when it was
                        // placed alone on its own line.
                        firstInLine = lastInLine;
                    }
                    else
                    {
                        lineSize.U = lineSize.U + sz.U;
                        lineSize.V = Math.Max(sz.V, lineSize.V);
                    }
                    // The break-after flag is kept for the next child, as in MeasureOverride.
                    lineBreaked = (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.After || (BreakLine)child.GetValue(BreakLineProperty) == BreakLine.AfterAndBefore;
                }
            }

            // Arranges the children still in the open line; when every line has already been
            // placed, firstInLine equals the count and nothing remains.
            if (firstInLine < Children.Count)
                ArrangeLine(accumulatedV, lineSize.V, firstInLine, Children.Count, useItemU, itemU);

            // The panel takes all the space given, not the size computed during measure.
            return finalSize;
        }
        #endregion Public members

        #region Public Properties

        /// <summary>
        /// Gets or sets a value that indicates the dimension by which child
        /// elements are stacked.
        /// </summary>
        /// <returns>One of the <see cref="Orientation"/> enumeration values. The default is
        /// <see cref="Orientation.Horizontal"/>.</returns>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Invalidating measure also leads to a new arrange, so the lines are rebuilt along the new
        /// axis.
        /// </summary>
        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1WrapPanel;
            var oldValue = (Orientation)e.OldValue;
            var newValue = (Orientation)e.NewValue;

            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the width that is applied to all items that are contained within the panel.
        /// </summary>
        /// <returns>The width that is applied to all a <see cref="C1WrapPanel"/> instance's child elements. The default value is <see cref="Double.NaN"/>, which is interpreted as automatic sizing.</returns>
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        /// <summary>
        /// A change to ItemWidth alters both measure constraints and slot sizes, so a new measure
        /// pass is requested.
        /// </summary>
        private static void OnItemWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1WrapPanel;
            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;

            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the height that is applied to all items that are contained within the panel.
        /// </summary>
        /// <returns>The height that is applied to all a <see cref="C1WrapPanel"/> instance's child elements. The default value is <see cref="Double.NaN"/> which is interpreted as automatic sizing.</returns>
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>
        /// ItemHeight works the same way as ItemWidth on the other axis.
        /// </summary>
        private static void OnItemHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1WrapPanel;
            var oldValue = (double)e.OldValue;
            var newValue = (double)e.NewValue;

            if (newValue != oldValue)
            {
                panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets the value of the BreakLineProperty XAML attached property for a specified UIElement.
        /// </summary>
        /// <param name="element">The UIElement from which the BreakLined property value is read.</param>
        /// <returns>The BreakLine value of the element.</returns>
        public static BreakLine GetBreakLine(DependencyObject element)
        {
            // Null elements are rejected with ArgumentNullException before the value is read.
            if (element == null)
                throw new ArgumentNullException("element");

            return (BreakLine)element.GetValue(BreakLineProperty);
        }

        /// <summary>
        /// Sets the value of the BreakLine XAML attached property to a specified UIElement.
        /// </summary>
        /// <param name="element">The UIElement to which the attached property is written.</param>
        /// <param name="value">The needed BreakLine value. </param>
        public static void SetBreakLine(DependencyObject element, BreakLine value)
        {
            // Null elements are rejected with ArgumentNullException before the value is written.
            if (element == null)
                throw new ArgumentNullException("element");

            element.SetValue(BreakLineProperty, value);
        }

        /// <summary>
        /// Only elements whose direct visual parent is a C1WrapPanel trigger relayout; elsewhere
        /// the value is stored but has no effect until the panel measures again.
        /// </summary>
        private static void OnBreakLinePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var child = d as FrameworkElement;
            if (child != null)
            {
                var panel = VisualTreeHelper.GetParent(child) as C1WrapPanel;
                // Equal old and new values are skipped, so setting the same break again causes no
                // extra layout pass.
                if (panel != null && !Object.Equals(e.OldValue, e.NewValue))
                {
                    panel.InvalidateMeasure();
                }
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="C1WrapPanel" /> class.
        /// </summary>
        public C1WrapPanel()
        {
            this.SetCustomDefaultValues();
        }

        #endregion Constructors
    }
}
