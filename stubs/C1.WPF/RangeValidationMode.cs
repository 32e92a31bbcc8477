// Stand-in for the control library's RangeValidationMode enum (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public enum RangeValidationMode
    {
        OnLostFocus,
        Instantly
    }
}
