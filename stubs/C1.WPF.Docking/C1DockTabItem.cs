// Stand-in for C1.WPF.Docking's C1DockTabItem: a tab of a dock tab control (all it needs is the tab item's).
namespace C1.WPF.Docking
{
    public class C1DockTabItem : C1TabItem
    {
    }
}
