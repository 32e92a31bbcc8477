/*
 * Wraps a WPF KeyEventArgs with its key, a platform key code, and a Handled flag that writes
 * through to the wrapped event.
 */
using System.Windows.Input;

namespace C1.WPF
{
    internal class C1KeyEventArgs
    {
        private bool _handled;

        public KeyEventArgs Args { get; private set; }

        public Key Key { get; set; }

        public int PlatformKeyCode { get; set; }

        public bool Handled
        {
            get
            {
                return _handled;
            }

            set
            {
                _handled = value;

                // Without wrapped args, the flag is kept only here.
                if (Args != null)
                {
                    Args.Handled = value;
                }
            }
        }

        public C1KeyEventArgs()
        {
        }

        public C1KeyEventArgs(KeyEventArgs e)
        {
            Key = e.Key;
            // This is set before Args, so copying the flag does not write back into e.
            Handled = e.Handled;
            PlatformKeyCode = PlatformIndependent.C1GetPlatformKeyCode(e);
            Args = e;
        }
    }
}
