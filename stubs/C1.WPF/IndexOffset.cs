// Stand-in for the control library's IndexOffset<T> (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    /// <summary>
    /// An index and the summed length of the items before it.
    /// </summary>
    internal struct IndexOffset<T>
    {
        public int Index;

        public T Offset;
    }
}
