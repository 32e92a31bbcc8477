// Stand-in for ComponentOne C1.WPF.Docking.C1DockTabItem: one pane of a dock tab control.
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public class C1DockTabItem : TabItem
    {
        public C1DockTabItem()
        {
            IsSelectable = true;
        }

        public bool CanUserClose { get; set; }
        public bool IsSelectable { get; set; }
        public C1TabItemShape TabShape { get; set; }
    }
}
