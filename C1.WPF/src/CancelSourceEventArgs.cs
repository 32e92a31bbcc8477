using System.ComponentModel;

namespace C1.WPF
{
    /// <summary>
    /// Provides information about routed events that provide source for cancellation.
    /// </summary>
    public class CancelSourceEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Gets or sets source object of event.
        /// </summary>
        public object Source { get; set; }
    }
}
