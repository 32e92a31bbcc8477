using System;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// Provides data for events raised when a position changes.
    /// </summary>
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(Point previousPosition)
        {
            PreviousPosition = previousPosition;
        }

        /// <summary>
        /// Gets the position before the change.
        /// </summary>
        public Point PreviousPosition { get; private set; }
    }
}
