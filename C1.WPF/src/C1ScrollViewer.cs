/*
 * Presents content inside a templated inner ScrollViewer and lets callers or routed commands
 * scroll it by fixed steps or jump it to its edges. When the template is applied, the inner part
 * is looked up, its offset, extent, scrollable and viewport sizes are mirrored into this control's
 * dependency properties through bindings, and its own scroll bars are hidden. After every layout
 * update of the part, the four CanScroll flags are recomputed from those mirrored values. All
 * scrolling goes through ScrollToVerticalOffset or ScrollToHorizontalOffset, which throw until the
 * template has supplied the part, so nothing can scroll before OnApplyTemplate has run.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

#endregion

namespace C1.WPF
{
    /// <summary>
    /// Represents a viewing area that contains a content with scrolling behavior.
    /// </summary>
    [TemplatePart(Name = ScrollViewerElementName, Type = typeof(ScrollViewer))]
    public class C1ScrollViewer : ContentControl
    {

        #region Constants

        /// <summary>
        /// Name of the required template element; the TemplatePart attribute and OnApplyTemplate
        /// both use it, so the control template must name its inner ScrollViewer exactly this.
        /// </summary>
        internal const string ScrollViewerElementName = "ScrollViewer";

        #endregion Constants

        #region Commands

        /// <summary>
        /// Command to be called for moving up current item.
        /// </summary>
        public static readonly RoutedCommand MoveUpCommand;

        /// <summary>
        /// Command to be called for moving down current item.
        /// </summary>
        public static readonly RoutedCommand MoveDownCommand;

        /// <summary>
        /// Command to be called for moving right current item.
        /// </summary>
        public static readonly RoutedCommand MoveRightCommand;

        /// <summary>
        /// Command to be called for moving left current item.
        /// </summary>
        public static readonly RoutedCommand MoveLeftCommand;

        /// <summary>
        /// Command to be called for moving top current item.
        /// </summary>
        public static readonly RoutedCommand MoveTopCommand;

        /// <summary>
        /// Command to be called for moving bottom current item.
        /// </summary>
        public static readonly RoutedCommand MoveBottomCommand;

        /// <summary>
        /// Command to be called for moving Right End current item.
        /// </summary>
        public static readonly RoutedCommand MoveRightEndCommand;

        /// <summary>
        /// Command to be called for moving Left End current item.
        /// </summary>
        public static readonly RoutedCommand MoveLeftEndCommand;

        #endregion Commands

        #region Static members

        /// <summary>
        /// Identifies the ExtentHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtentHeightProperty = DependencyProperty.Register("ExtentHeight", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ExtentWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtentWidthProperty = DependencyProperty.Register("ExtentWidth", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the HorizontalOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ScrollableHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollableHeightProperty = DependencyProperty.Register("ScrollableHeight", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ScrollableWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollableWidthProperty = DependencyProperty.Register("ScrollableWidth", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the VerticalOffset dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ViewportHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register("ViewportHeight", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ViewportWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollUp dependency property.
        /// </summary>
        public static readonly DependencyProperty CanScrollUpProperty = DependencyProperty.Register("CanScrollUp", typeof(bool), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollRight dependency property.
        /// </summary>
        public static readonly DependencyProperty CanScrollRightProperty = DependencyProperty.Register("CanScrollRight", typeof(bool), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollLeft dependency property.
        /// </summary>
        public static readonly DependencyProperty CanScrollLeftProperty = DependencyProperty.Register("CanScrollLeft", typeof(bool), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the CanScrollDown dependency property.
        /// </summary>
        public static readonly DependencyProperty CanScrollDownProperty = DependencyProperty.Register("CanScrollDown", typeof(bool), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the HorizontalSmallChange dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalSmallChangeProperty = DependencyProperty.Register("HorizontalSmallChange", typeof(double), typeof(C1ScrollViewer), new PropertyMetadata(20.0));

        /// <summary>
        /// Identifies the VerticalSmallChange dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalSmallChangeProperty = DependencyProperty.Register("VerticalSmallChange", typeof(double), typeof(C1ScrollViewer), new PropertyMetadata(20.0));

        /// <summary>
        /// Identifies the VerticalScrollBarVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(Visibility), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the HorizontalScrollBarVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(Visibility), typeof(C1ScrollViewer), null);

        /// <summary>
        /// Identifies the ScrollMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollModeProperty = DependencyProperty.Register("ScrollMode", typeof(ClickMode), typeof(C1ScrollViewer), null);

        #endregion

        #region Instance members

        /// <summary>
        /// Inner ScrollViewer taken from the template; it stays null until OnApplyTemplate finds
        /// the part, and EnsureIsLoaded relies on that null to reject early scroll calls.
        /// </summary>
        internal ScrollViewer _elementScrollViewer;

        #endregion

        /// <summary>
        /// Creates the eight routed commands once per type and binds each to OnCommand at class
        /// level, so every C1ScrollViewer instance handles them without per-instance bindings.
        /// </summary>
        static C1ScrollViewer()
        {
            MoveUpCommand = new RoutedCommand("MoveUp", typeof(C1ScrollViewer));
            MoveDownCommand = new RoutedCommand("MoveDown", typeof(C1ScrollViewer));
            MoveRightCommand = new RoutedCommand("MoveRight", typeof(C1ScrollViewer));
            MoveLeftCommand = new RoutedCommand("MoveLeft", typeof(C1ScrollViewer));
            MoveTopCommand = new RoutedCommand("MoveTop", typeof(C1ScrollViewer));
            MoveBottomCommand = new RoutedCommand("MoveBottom", typeof(C1ScrollViewer));
            MoveRightEndCommand = new RoutedCommand("MoveRightEnd", typeof(C1ScrollViewer));
            MoveLeftEndCommand = new RoutedCommand("MoveLeftEnd", typeof(C1ScrollViewer));
            
            // Class bindings apply to all instances, which is why OnCommand receives the target
            // element and must cast it rather than use an instance field.
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveUpCommand, OnCommand));
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveDownCommand, OnCommand));
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveRightCommand, OnCommand));
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveLeftCommand, OnCommand));
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveTopCommand, OnCommand));
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveBottomCommand, OnCommand));
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveRightEndCommand, OnCommand));
            CommandManager.RegisterClassCommandBinding(typeof(C1ScrollViewer), new CommandBinding(MoveLeftEndCommand, OnCommand));
        }

        /// <summary>
        /// Dispatches a routed command to the matching scroll method; the command is compared by
        /// reference against each static field in turn, and the first match runs and returns, so an
        /// unknown command does nothing.
        /// </summary>
        private static void OnCommand(object target, ExecutedRoutedEventArgs args)
        {
            // The cast holds because the bindings are registered only for typeof(C1ScrollViewer).
            var c = (C1ScrollViewer)target;

            // Up.
            if (args.Command == MoveUpCommand)
            {
                c.ScrollUp();
                return;
            }

            // Down.
            if (args.Command == MoveDownCommand)
            {
                c.ScrollDown();
                return;
            }

            // Right.
            if (args.Command == MoveRightCommand)
            {
                c.ScrollRight();
                return;
            }

            // Left.
            if (args.Command == MoveLeftCommand)
            {
                c.ScrollLeft();
                return;
            }

            // Top.
            if(args.Command == MoveTopCommand)
            {
                c.ScrollToTop();
                return;
            }

            // Bottom.
            if (args.Command == MoveBottomCommand)
            {
                c.ScrollToBottom();
                return;
            }

            // Right End.
            if(args.Command == MoveRightEndCommand)
            {
                c.ScrollToRightEnd();
                return;
            }

            // Left End.
            if (args.Command == MoveLeftEndCommand)
            {
                c.ScrollToLeftEnd();
                return;
            }
        }
        
        #region Methods

        /// <summary>
        /// Scrolls up to a specified position.
        /// </summary>
        /// <param name="offset">
        /// A numeric type that specifies a scroll position.
        /// </param>
        public void ScrollToVerticalOffset(double offset)
        {
            // Throws when the template part is absent, so every scroll helper that funnels through
            // here shares that precondition.
            EnsureIsLoaded();
            // The offset is passed on unchanged; no clamping happens in this class.
            _elementScrollViewer.ScrollToVerticalOffset(offset);
        }

        /// <summary>
        /// Scrolls left to a specified position.
        /// </summary>
        /// <param name="offset">
        /// A numeric type that specifies a scroll position.
        /// </param>
        public void ScrollToHorizontalOffset(double offset)
        {
            EnsureIsLoaded();
            _elementScrollViewer.ScrollToHorizontalOffset(offset);
        }

        /// <summary>
        /// Scrolls up to a specified step.
        /// </summary>
        public void ScrollUp()
        {
            // Steps back by VerticalSmallChange (default 20); from offset 30 this asks for 10, and
            // from offset 10 it asks for -10.
            ScrollToVerticalOffset(VerticalOffset - VerticalSmallChange);
        }

        /// <summary>
        /// Scrolls down to a specified step.
        /// </summary>
        public void ScrollDown()
        {
            // Steps forward by VerticalSmallChange; from offset 100 with the default of 20 this
            // asks for 120.
            ScrollToVerticalOffset(VerticalOffset + VerticalSmallChange);
        }

        /// <summary>
        /// Scrolls right to a specified step.
        /// </summary>
        public void ScrollRight()
        {
            // Uses HorizontalSmallChange, which is independent of the vertical step.
            ScrollToHorizontalOffset(HorizontalOffset + HorizontalSmallChange);
        }

        /// <summary>
        /// Scrolls left to a specified step.
        /// </summary>
        public void ScrollLeft()
        {
            ScrollToHorizontalOffset(HorizontalOffset - HorizontalSmallChange);
        }

        /// <summary>
        /// Scrolls to the top.
        /// </summary>
        public void ScrollToHome()
        {
            // Two separate calls: the vertical jump happens first, then the horizontal one, each
            // going through its own offset method.
            ScrollToTop();
            ScrollToLeftEnd();
        }

        /// <summary>
        /// Scrolls to the bottom.
        /// </summary>
        public void ScrollToEnd()
        {
            // Jumps to the bottom first and then to the right end, using the mirrored extent and
            // viewport sizes for both.
            ScrollToBottom();
            ScrollToRightEnd();
        }

        /// <summary>
        /// Scrolls to the top.
        /// </summary>
        public void ScrollToTop()
        {
            ScrollToVerticalOffset(0.0);
        }

        /// <summary>
        /// Scrolls to the bottom.
        /// </summary>
        public void ScrollToBottom()
        {
            // The last reachable offset is the extent minus the viewport; with extent 500 and
            // viewport 200 this scrolls to 300.
            ScrollToVerticalOffset(ExtentHeight - ViewportHeight);
        }

        /// <summary>
        /// Scrolls right to last position.
        /// </summary>
        public void ScrollToRightEnd()
        {
            // Same rule horizontally: extent width 800 and viewport width 300 give offset 500.
            ScrollToHorizontalOffset(ExtentWidth - ViewportWidth);
        }

        /// <summary>
        /// Scrolls left to last position.
        /// </summary>
        public void ScrollToLeftEnd()
        {
            ScrollToHorizontalOffset(0.0);
        }

        /// <summary>
        /// Wires this control to the freshly found part: each binding takes the part as source, so
        /// the read-only getters below report the part's current values without any copying code.
        /// </summary>
        private void InitializeScrollViewerPart()
        {
            // These source properties of ScrollViewer are read-only, so the bindings only carry
            // values from the part to this control; this class exposes no setters for them either.
            this.SetBinding(VerticalOffsetProperty, new Binding("VerticalOffset") { Source = _elementScrollViewer });
            this.SetBinding(HorizontalOffsetProperty, new Binding("HorizontalOffset") { Source = _elementScrollViewer });
            this.SetBinding(ExtentHeightProperty, new Binding("ExtentHeight") { Source = _elementScrollViewer });
            this.SetBinding(ExtentWidthProperty, new Binding("ExtentWidth") { Source = _elementScrollViewer });
            this.SetBinding(ScrollableHeightProperty, new Binding("ScrollableHeight") { Source = _elementScrollViewer });
            this.SetBinding(ScrollableWidthProperty, new Binding("ScrollableWidth") { Source = _elementScrollViewer });
            this.SetBinding(ViewportHeightProperty, new Binding("ViewportHeight") { Source = _elementScrollViewer });
            this.SetBinding(ViewportWidthProperty, new Binding("ViewportWidth") { Source = _elementScrollViewer });

            // The inner bars are hidden so the template can present its own scrolling UI; the
            // visibility this control reports instead comes from the CanScroll flags.
            this._elementScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this._elementScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;

            // LayoutUpdated is raised after layout passes, so the flags are recomputed whenever
            // sizes or offsets may have changed; OnBeforeApplyTemplate removes this handler before
            // the part is replaced.
            _elementScrollViewer.LayoutUpdated += _elementScrollViewer_LayoutUpdated;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating the entire height of the scrolling content.
        /// </summary>
        public double ExtentHeight
        {
            // Mirrored from the part through the binding set in InitializeScrollViewerPart; stays
            // 0.0 until the template has been applied.
            get
            {
                return (double)this.GetValue(ExtentHeightProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating the entire width of the scrolling content.
        /// </summary>
        public double ExtentWidth
        {
            // Mirrored from the part; 0.0 before the template is applied.
            get
            {
                return (double)this.GetValue(ExtentWidthProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating the horizontal offset of the scrolled content.
        /// </summary>
        public double HorizontalOffset
        {
            // Mirrored from the part; ScrollLeft and ScrollRight step from this value.
            get
            {
                return (double)this.GetValue(HorizontalOffsetProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating the vertical size of the area the user can scroll in.
        /// </summary>
        public double ScrollableHeight
        {
            // Mirrored from the part; the layout handler requires it to be above zero before
            // allowing vertical scrolling in either direction.
            get
            {
                return (double)this.GetValue(ScrollableHeightProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating the horizontal size of the area the user can scroll in.
        /// </summary>
        public double ScrollableWidth
        {
            // Mirrored from the part; the layout handler requires it to be above zero before
            // allowing horizontal scrolling.
            get
            {
                return (double)this.GetValue(ScrollableWidthProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating the vertical offset of the scrolled content.
        /// </summary>
        public double VerticalOffset
        {
            // Mirrored from the part; ScrollUp and ScrollDown step from this value.
            get
            {
                return (double)this.GetValue(VerticalOffsetProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating the vertical size of the viewable content.
        /// </summary>
        public double ViewportHeight
        {
            // Mirrored from the part; subtracted from ExtentHeight to find the bottom offset.
            get
            {
                return (double)this.GetValue(ViewportHeightProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating the horizontal size of viewable content.
        /// </summary>
        public double ViewportWidth
        {
            // Mirrored from the part; subtracted from ExtentWidth to find the right end offset.
            get
            {
                return (double)this.GetValue(ViewportWidthProperty);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is possible to scroll up.
        /// </summary>
        public bool CanScrollUp
        {
            // Recomputed by the layout handler after each layout update, so a value set from
            // outside lasts only until the next layout pass.
            get
            {
                return (bool)this.GetValue(CanScrollUpProperty);
            }
            set
            {
                this.SetValue(CanScrollUpProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is possible to scroll right.
        /// </summary>
        public bool CanScrollRight
        {
            // Recomputed by the layout handler, which overwrites any value set from outside.
            get
            {
                return (bool)this.GetValue(CanScrollRightProperty);
            }
            set
            {
                this.SetValue(CanScrollRightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is possible to scroll left.
        /// </summary>
        public bool CanScrollLeft
        {
            // Recomputed by the layout handler, which overwrites any value set from outside.
            get
            {
                return (bool)this.GetValue(CanScrollLeftProperty);
            }
            set
            {
                this.SetValue(CanScrollLeftProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is possible to scroll down.
        /// </summary>
        public bool CanScrollDown
        {
            // Recomputed by the layout handler, which overwrites any value set from outside.
            get
            {
                return (bool)this.GetValue(CanScrollDownProperty);
            }
            set
            {
                this.SetValue(CanScrollDownProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the horizontal size of the scroll offset.
        /// </summary>
        public double HorizontalSmallChange
        {
            // Pixel distance of one horizontal step; the registered default is 20.0.
            get
            {
                return (double)this.GetValue(HorizontalSmallChangeProperty);
            }
            set
            {
                this.SetValue(HorizontalSmallChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the vertical size of the scroll offset.
        /// </summary>
        public double VerticalSmallChange
        {
            // Pixel distance of one vertical step; the registered default is 20.0.
            get
            {
                return (double)this.GetValue(VerticalSmallChangeProperty);
            }
            set
            {
                this.SetValue(VerticalSmallChangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the vertical scroll bar should be visible.
        /// </summary>
        public Visibility VerticalScrollBarVisibility
        {
            // Registered with no metadata, so the default is Visibility.Visible; the layout
            // handler uses it to gate vertical scrolling.
            get
            {
                return (Visibility)this.GetValue(VerticalScrollBarVisibilityProperty);
            }
            set
            {
                this.SetValue(VerticalScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the horizontal scroll bar should be visible.
        /// </summary>
        public Visibility HorizontalScrollBarVisibility
        {
            // Default is Visibility.Visible; the layout handler uses it to gate horizontal
            // scrolling.
            get
            {
                return (Visibility)this.GetValue(HorizontalScrollBarVisibilityProperty);
            }
            set
            {
                this.SetValue(HorizontalScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that describes timing and mechanics of scroll repeat action.
        /// </summary>
        public ClickMode ScrollMode
        {
            // Default is the first ClickMode value, since the property was registered without
            // metadata.
            get
            {
                return (ClickMode)this.GetValue(ScrollModeProperty);
            }
            set
            {
                this.SetValue(ScrollModeProperty, value);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ScrollViewer"/> class.
        /// </summary>
        public C1ScrollViewer()
        {
            // Makes the theme style registered for C1ScrollViewer apply, which is where the
            // template containing the inner ScrollViewer comes from.
            this.DefaultStyleKey = typeof(C1ScrollViewer);
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Builds the visual tree for the <see cref="C1ScrollViewer"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Must run before the old part reference is overwritten, otherwise the LayoutUpdated
            // handler would stay attached to a ScrollViewer that is no longer in the template.
            OnBeforeApplyTemplate();

            // получим части шаблона и сохраним ссылки на них.
            string errors = string.Empty;
            // The base call comes first so the template's elements exist before GetTemplateChild
            // looks them up.
            base.OnApplyTemplate();
            // The part is marked required, so a missing or mistyped element adds a message to
            // errors instead of failing immediately.
            this._elementScrollViewer = GetTemplateChild<ScrollViewer>(ScrollViewerElementName, true, ref errors);
            // Bindings and the layout handler are attached only when the part exists; otherwise
            // _elementScrollViewer stays null and later scroll calls throw.
            if (_elementScrollViewer != null)
                InitializeScrollViewerPart();

            // Accumulated template errors throw at run time, but in the designer they are ignored
            // so the control still renders there.
            if (!string.IsNullOrEmpty(errors) && !DesignerProperties.GetIsInDesignMode(this))
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ScrollViewer.\nDetails: {0}", errors));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Looks up a named template element, hands it to ApplyTemplateHelper.VerifyTemplateChild
        /// together with the error text, and returns it cast to T, which yields null when the
        /// element is absent or of another type.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject part = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, part, required, ref errors);
            return part as T;
        }

        /// <summary>
        /// Same pattern for a keyed entry in the given root's Resources, reported under the kind
        /// "resource".
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        /// <summary>
        /// Shortcut that fixes the resource type to Storyboard.
        /// </summary>
        private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(System.Windows.FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Detaches the handler from the previous part so a re-applied template does not leave two
        /// parts updating the flags.
        /// </summary>
        private void OnBeforeApplyTemplate()
        {
            if (_elementScrollViewer != null)
                _elementScrollViewer.LayoutUpdated -= _elementScrollViewer_LayoutUpdated;
        }

        /// <summary>
        /// Recomputes the four CanScroll flags from the mirrored values. For example, with extent
        /// 500, viewport 200, scrollable height 300 and offset 0, CanScrollUp is false and
        /// CanScrollDown is true; at offset 300, up becomes true and down false.
        /// </summary>
        private void _elementScrollViewer_LayoutUpdated(object sender, EventArgs e)
        {
            // Vertical scrolling is reported only when this control's VerticalScrollBarVisibility
            // passes Extensions.ToBool; the part's own bars are hidden, so their computed
            // visibility is not consulted.
            bool verticalScrollBarVisibility = Extensions.ToBool(this.VerticalScrollBarVisibility);
            CanScrollUp = verticalScrollBarVisibility && this.VerticalOffset > 0 && this.ScrollableHeight > 0;
            // The bottom limit is ExtentHeight minus ViewportHeight, the same value ScrollToBottom
            // jumps to, so after that jump this flag turns false.
            CanScrollDown = verticalScrollBarVisibility && this.VerticalOffset < (this.ExtentHeight - this.ViewportHeight) && this.ScrollableHeight > 0;

            // Horizontal check mirrors the vertical one, using this control's setting.
            bool horizontalScrollBarVisibility = Extensions.ToBool(this.HorizontalScrollBarVisibility);
            CanScrollLeft = horizontalScrollBarVisibility && this.HorizontalOffset > 0 && this.ScrollableWidth > 0;
            // The right limit is ExtentWidth minus ViewportWidth, matching ScrollToRightEnd.
            CanScrollRight = horizontalScrollBarVisibility && this.HorizontalOffset < (this.ExtentWidth - this.ViewportWidth) && this.ScrollableWidth > 0;
        }

        #endregion

        /// <summary>
        /// Ensure the component is loaded, otherwise thrown exception
        /// </summary>
        void EnsureIsLoaded()
        {
            // Null here means OnApplyTemplate has not run yet or the template did not provide the
            // part, which can only happen without an exception in design mode.
            if (_elementScrollViewer == null)
                throw new Exception("Template not applied");
        }
    }
}
