// Stand-in for ComponentOne C1.WPF.Docking.DockMode: whether a dock pane stays docked or floats.
namespace C1.WPF.Docking
{
    public enum DockMode
    {
        Normal,
        Floating,
        Hidden,
        Sliding
    }
}
