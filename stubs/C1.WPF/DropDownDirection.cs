// Stand-in for the control library's DropDownDirection enum (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public enum DropDownDirection
    {
        BelowOrAbove,
        AboveOrBelow,
        ForceBelow,
        ForceAbove
    }
}
