// Stand-in for ComponentOne's C1.WPF.Dock (used by the docking library): the side a tab strip or a dock pane sits on.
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
