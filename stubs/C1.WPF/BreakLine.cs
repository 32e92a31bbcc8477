// Stand-in for the control library's BreakLine enum (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public enum BreakLine
    {
        None,
        Before,
        After,
        AfterAndBefore
    }
}
