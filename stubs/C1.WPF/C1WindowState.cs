// Stand-in for the control library's C1WindowState enum (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public enum C1WindowState
    {
        Floating,
        Minimized,
        Maximized
    }
}
