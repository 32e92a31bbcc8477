/*
 * Extension methods on Dock that give the orientation associated with a docking side and the
 * opposite side; only the four defined sides are accepted.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace C1.WPF
{
    /// <summary>
    /// Represents extensions for the <see cref="Dock"/> enumeration.
    /// </summary>
    static public class DockExtensions
    {
        /// <summary>
        /// Gets orientation of a specified dock.
        /// </summary>
        /// <param name="dock">
        /// The dock for which you wand to find orientation.
        /// </param>
        /// <returns>
        /// The <see cref="Orientation"/> enumeration.
        /// </returns>
        static public Orientation GetOrientation(this Dock dock)
        {
            // Left and Right map to Horizontal and Top and Bottom to Vertical; any other value,
            // such as an integer cast to Dock, throws ArgumentException.
            switch (dock)
            {
                case Dock.Left:
                case Dock.Right:
                    return Orientation.Horizontal;
                case Dock.Top:
                case Dock.Bottom:
                    return Orientation.Vertical;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Gets dock opposite to a specified dock.
        /// </summary>
        /// <param name="dock">
        /// The dock for which you wand to find opposite.
        /// </param>
        /// <returns>
        /// The <see cref="Dock"/> enumeration.
        /// </returns>
        static public Dock GetOpposite(this Dock dock)
        {
            // Swaps each side with the one across from it, so applying GetOpposite twice returns
            // the original side.
            switch (dock)
            {
                case Dock.Left:
                    return Dock.Right;
                case Dock.Top:
                    return Dock.Bottom;
                case Dock.Right:
                    return Dock.Left;
                case Dock.Bottom:
                    return Dock.Top;
                default:
                    // Values outside the four defined sides throw ArgumentException.
                    throw new ArgumentException();
            }
        }
    }
}
