// Stand-in for the control library's IAggregator<T> (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    /// <summary>
    /// Adds and compares values of T for an AggregatingTable.
    /// </summary>
    internal interface IAggregator<T>
    {
        T Zero();

        T Sum(T left, T right);

        int Compare(T x, T y);
    }
}
