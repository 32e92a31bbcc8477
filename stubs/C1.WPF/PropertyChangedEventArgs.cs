// Stand-in for the control library's PropertyChangedEventArgs<T> (C1.WPF), which no file of the project holds.
using System;

namespace C1.WPF
{
    /// <summary>
    /// Carries the old and the new value of a changed property.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public T OldValue { get; set; }

        public T NewValue { get; set; }
    }
}
