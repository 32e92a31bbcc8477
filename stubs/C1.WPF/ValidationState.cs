// Stand-in for the control library's ValidationState enum (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public enum ValidationState
    {
        Valid,
        InvalidUnfocused,
        InvalidFocused
    }
}
