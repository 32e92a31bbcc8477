/*
 * Carries one mouse-wheel event to handlers: the wheel delta and the pointer position are fixed
 * when the event is built, while Handled stays writable so a handler can mark the event as
 * consumed.
 */
using System;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// Arguments for mouse wheel events.
    /// </summary>
    public class MouseWheelEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Both values are set only in the constructor and are exposed read-only.
        /// </summary>
        private double _delta;
        private Point _position;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelEventArgs"/> class.
        /// </summary>
        /// <param name="delta">Delta of mouse wheel.</param>
        /// <param name="position">Mouse position.</param>
        public MouseWheelEventArgs(double delta, Point position)
        {
            _delta = delta;
            _position = position;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the delta of the mouse wheel.
        /// </summary>
        public double Delta
        {
            get
            {
                return this._delta;
            }
        }

        /// <summary>
        /// Gets the position of the mouse pointer.
        /// </summary>
        public Point Position
        {
            get
            {
                return this._position;
            }
        }

        /// <summary>
        /// Gets or sets if this event was handled.
        /// </summary>
        public bool Handled
        {
            // Starts false and is the only member that can change after construction.
            get;
            set;
        }

        #endregion Public Properties
    }
}
