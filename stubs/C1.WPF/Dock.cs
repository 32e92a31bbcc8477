// Stand-in for the control library's Dock enum (C1.WPF), the docking side its tab strips and dock controls take; no file of the project holds it.
namespace C1.WPF
{
    public enum Dock
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
