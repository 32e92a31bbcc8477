// Stand-in for the control library's Anchor enum (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public enum Anchor
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}
