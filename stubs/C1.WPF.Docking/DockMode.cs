// Stand-in for C1.WPF.Docking's DockMode: how a dock group or tab control sits in its dock control.
namespace C1.WPF.Docking
{
    public enum DockMode
    {
        Normal,
        Floating,
        Sliding
    }
}
