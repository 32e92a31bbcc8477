// Stand-in for ComponentOne C1.WPF.Docking.C1DockControl: the docking host; holds its groups and tab controls
// docked in a DockPanel by their Dock value.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public class C1DockControl : ItemsControl
    {
        public C1DockControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DockPanel)));
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var group = item as C1DockGroup;
            var tabs = item as C1DockTabControl;
            if (group != null)
                DockPanel.SetDock(group, (System.Windows.Controls.Dock)group.Dock);
            else if (tabs != null)
                DockPanel.SetDock(tabs, (System.Windows.Controls.Dock)tabs.Dock);
        }
    }
}
