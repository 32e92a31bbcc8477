// Stand-in for the control library's IOrderedSet<T> (C1.WPF), which no file of the project holds.
using System.Collections.Generic;

namespace C1.WPF
{
    /// <summary>
    /// A set whose items are enumerated in order.
    /// </summary>
    public interface IOrderedSet<T> : ICollection<T>
    {
    }
}
