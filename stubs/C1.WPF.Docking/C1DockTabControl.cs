// Stand-in for ComponentOne C1.WPF.Docking.C1DockTabControl: a tab control that docks to a side of its
// C1DockControl; the docking options are kept, the user cannot drag panes.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public class C1DockTabControl : TabControl
    {
        public C1DockTabControl()
        {
            ShowHeader = true;
            ShowSingleTab = true;
        }

        public bool CanUserDock { get; set; }
        public bool CanUserFloat { get; set; }
        public bool CanUserHide { get; set; }
        public bool CanUserReorder { get; set; }
        public bool CanUserSlide { get; set; }
        public C1.WPF.Dock Dock { get; set; }
        public double DockHeight { get; set; }
        public double DockMinHeight { get; set; }
        public double DockMinWidth { get; set; }
        public DockMode DockMode { get; set; }
        public double DockWidth { get; set; }
        public bool HorizontalFill { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowMenu { get; set; }
        public bool ShowSingleTab { get; set; }
        public C1TabItemCloseOptions TabItemClose { get; set; }
        public C1TabItemShape TabItemShape { get; set; }
        public HorizontalAlignment TabStripHorizontalAlignment { get; set; }
        public Visibility TabStripMenuVisibility { get; set; }
        public C1TabPanelOverlapDirection TabStripOverlapDirection { get; set; }
        public double TabStripOverlap { get; set; }
        public VerticalAlignment TabStripVerticalAlignment { get; set; }

        /// <summary>The side of the tab strip, as the library's Dock (same order as the WPF Dock).</summary>
        public new C1.WPF.Dock TabStripPlacement
        {
            get { return (C1.WPF.Dock)base.TabStripPlacement; }
            set { base.TabStripPlacement = (System.Windows.Controls.Dock)value; }
        }
        public bool VerticalFill { get; set; }
    }
}
