// Stand-in for the control library's SourcedEventArgs (C1.WPF), which no file of the project holds.
using System;

namespace C1.WPF
{
    /// <summary>
    /// Event data that names the element the event comes from.
    /// </summary>
    public class SourcedEventArgs : EventArgs
    {
        public object Source { get; set; }
    }
}
