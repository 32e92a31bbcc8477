// Stand-in for C1.WPF.Docking's C1DockTabControl: a tab control that docks to a side of its dock control, floats or slides.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public class C1DockTabControl : C1TabControl
    {
        /// <summary>
        /// The CanUser and Show flags below are only stored by this stub and change nothing about
        /// the control, while C1.WPF.Docking acts on them to allow the user's dock, float, hide and
        /// slide actions and to show or hide the header, menu and single tab.
        /// </summary>
        public static readonly DependencyProperty CanUserDockProperty =
            DependencyProperty.Register("CanUserDock", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty CanUserFloatProperty =
            DependencyProperty.Register("CanUserFloat", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty CanUserHideProperty =
            DependencyProperty.Register("CanUserHide", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty CanUserSlideProperty =
            DependencyProperty.Register("CanUserSlide", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty DockProperty =
            DependencyProperty.Register("Dock", typeof(Dock), typeof(C1DockTabControl), new PropertyMetadata(Dock.Left, OnDockChanged));

        /// <summary>
        /// This stub only stores DockHeight, DockWidth and their minimums and does not apply them
        /// to the control's size, whereas the library sizes the docked tab control by them.
        /// </summary>
        public static readonly DependencyProperty DockHeightProperty =
            DependencyProperty.Register("DockHeight", typeof(double), typeof(C1DockTabControl), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty DockMinHeightProperty =
            DependencyProperty.Register("DockMinHeight", typeof(double), typeof(C1DockTabControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DockMinWidthProperty =
            DependencyProperty.Register("DockMinWidth", typeof(double), typeof(C1DockTabControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DockModeProperty =
            DependencyProperty.Register("DockMode", typeof(DockMode), typeof(C1DockTabControl), new PropertyMetadata(DockMode.Normal));

        public static readonly DependencyProperty DockWidthProperty =
            DependencyProperty.Register("DockWidth", typeof(double), typeof(C1DockTabControl), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty HorizontalFillProperty =
            DependencyProperty.Register("HorizontalFill", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowHeaderProperty =
            DependencyProperty.Register("ShowHeader", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowMenuProperty =
            DependencyProperty.Register("ShowMenu", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowSingleTabProperty =
            DependencyProperty.Register("ShowSingleTab", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(true));

        public static readonly DependencyProperty TabItemShapeProperty =
            DependencyProperty.Register("TabItemShape", typeof(C1TabItemShape), typeof(C1DockTabControl), new PropertyMetadata(C1TabItemShape.Rectangle));

        public static readonly DependencyProperty TabStripHorizontalAlignmentProperty =
            DependencyProperty.Register("TabStripHorizontalAlignment", typeof(HorizontalAlignment), typeof(C1DockTabControl), new PropertyMetadata(HorizontalAlignment.Stretch));

        public static readonly DependencyProperty TabStripMenuVisibilityProperty =
            DependencyProperty.Register("TabStripMenuVisibility", typeof(Visibility), typeof(C1DockTabControl), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty TabStripOverlapDirectionProperty =
            DependencyProperty.Register("TabStripOverlapDirection", typeof(C1TabPanelOverlapDirection), typeof(C1DockTabControl), new PropertyMetadata(default(C1TabPanelOverlapDirection)));

        public static readonly DependencyProperty TabStripOverlapProperty =
            DependencyProperty.Register("TabStripOverlap", typeof(int), typeof(C1DockTabControl), new PropertyMetadata(0));

        public static readonly DependencyProperty TabStripVerticalAlignmentProperty =
            DependencyProperty.Register("TabStripVerticalAlignment", typeof(VerticalAlignment), typeof(C1DockTabControl), new PropertyMetadata(VerticalAlignment.Stretch));

        public static readonly DependencyProperty VerticalFillProperty =
            DependencyProperty.Register("VerticalFill", typeof(bool), typeof(C1DockTabControl), new PropertyMetadata(false));

        public bool CanUserDock
        {
            get { return (bool)GetValue(CanUserDockProperty); }
            set { SetValue(CanUserDockProperty, value); }
        }

        public bool CanUserFloat
        {
            get { return (bool)GetValue(CanUserFloatProperty); }
            set { SetValue(CanUserFloatProperty, value); }
        }

        public bool CanUserHide
        {
            get { return (bool)GetValue(CanUserHideProperty); }
            set { SetValue(CanUserHideProperty, value); }
        }

        public bool CanUserSlide
        {
            get { return (bool)GetValue(CanUserSlideProperty); }
            set { SetValue(CanUserSlideProperty, value); }
        }

        public Dock Dock
        {
            get { return (Dock)GetValue(DockProperty); }
            set { SetValue(DockProperty, value); }
        }

        public double DockHeight
        {
            get { return (double)GetValue(DockHeightProperty); }
            set { SetValue(DockHeightProperty, value); }
        }

        public double DockMinHeight
        {
            get { return (double)GetValue(DockMinHeightProperty); }
            set { SetValue(DockMinHeightProperty, value); }
        }

        public double DockMinWidth
        {
            get { return (double)GetValue(DockMinWidthProperty); }
            set { SetValue(DockMinWidthProperty, value); }
        }

        /// <summary>
        /// In this stub, setting Floating does not float the control. Only Sliding has any effect,
        /// through SlideOpen, SlideClose and C1DockControl.SlideClose, unlike the library, which
        /// moves a floating tab control into its own window.
        /// </summary>
        public DockMode DockMode
        {
            get { return (DockMode)GetValue(DockModeProperty); }
            set { SetValue(DockModeProperty, value); }
        }

        public double DockWidth
        {
            get { return (double)GetValue(DockWidthProperty); }
            set { SetValue(DockWidthProperty, value); }
        }

        public bool HorizontalFill
        {
            get { return (bool)GetValue(HorizontalFillProperty); }
            set { SetValue(HorizontalFillProperty, value); }
        }

        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        public bool ShowMenu
        {
            get { return (bool)GetValue(ShowMenuProperty); }
            set { SetValue(ShowMenuProperty, value); }
        }

        public bool ShowSingleTab
        {
            get { return (bool)GetValue(ShowSingleTabProperty); }
            set { SetValue(ShowSingleTabProperty, value); }
        }

        public C1TabItemShape TabItemShape
        {
            get { return (C1TabItemShape)GetValue(TabItemShapeProperty); }
            set { SetValue(TabItemShapeProperty, value); }
        }

        public HorizontalAlignment TabStripHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TabStripHorizontalAlignmentProperty); }
            set { SetValue(TabStripHorizontalAlignmentProperty, value); }
        }

        public Visibility TabStripMenuVisibility
        {
            get { return (Visibility)GetValue(TabStripMenuVisibilityProperty); }
            set { SetValue(TabStripMenuVisibilityProperty, value); }
        }

        public C1TabPanelOverlapDirection TabStripOverlapDirection
        {
            get { return (C1TabPanelOverlapDirection)GetValue(TabStripOverlapDirectionProperty); }
            set { SetValue(TabStripOverlapDirectionProperty, value); }
        }

        public int TabStripOverlap
        {
            get { return (int)GetValue(TabStripOverlapProperty); }
            set { SetValue(TabStripOverlapProperty, value); }
        }

        public VerticalAlignment TabStripVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TabStripVerticalAlignmentProperty); }
            set { SetValue(TabStripVerticalAlignmentProperty, value); }
        }

        public bool VerticalFill
        {
            get { return (bool)GetValue(VerticalFillProperty); }
            set { SetValue(VerticalFillProperty, value); }
        }

        /// <summary>
        /// Whether a sliding tab control shows its content (true) or only its tab strip.
        /// </summary>
        public bool IsSlideOpen { get; private set; }

        /// <summary>
        /// Shows the content of a sliding tab control.
        /// </summary>
        public void SlideOpen()
        {
            IsSlideOpen = true;
            SetSlideContentVisibility();
        }

        /// <summary>
        /// Hides the content of a sliding tab control again, leaving its tab strip.
        /// </summary>
        public void SlideClose()
        {
            IsSlideOpen = false;
            SetSlideContentVisibility();
        }

        /// <summary>
        /// This stub slides nothing in or out. It only sets the Visibility of the currently
        /// selected content, and only while DockMode is Sliding, so content selected later keeps
        /// its own visibility. The library instead slides the content out over the dock control.
        /// </summary>
        private void SetSlideContentVisibility()
        {
            UIElement content = SelectedContent as UIElement;
            if (content != null && DockMode == DockMode.Sliding)
            {
                content.Visibility = IsSlideOpen ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private static void OnDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DockPanel.SetDock((UIElement)d, (System.Windows.Controls.Dock)(int)(Dock)e.NewValue);
        }
    }
}
