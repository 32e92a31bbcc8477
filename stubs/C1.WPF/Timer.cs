// Stand-in for the control library's C1.Util.Timer (C1.WPF), which no file of the project holds: a UI-thread timer.
using System;
using System.Windows.Threading;

namespace C1.Util
{
    /// <summary>
    /// Raises Tick every Interval while IsEnabled is true, on the dispatcher of the thread that made it.
    /// </summary>
    public class Timer
    {
        private readonly DispatcherTimer mTimer = new DispatcherTimer();

        public Timer()
        {
            mTimer.Tick += (s, e) =>
            {
                EventHandler tick = Tick;
                if (tick != null)
                {
                    tick(this, e);
                }
            };
        }

        public event EventHandler Tick;

        public TimeSpan Interval
        {
            get { return mTimer.Interval; }
            set { mTimer.Interval = value; }
        }

        public bool IsEnabled
        {
            get { return mTimer.IsEnabled; }
            set { mTimer.IsEnabled = value; }
        }
    }
}
