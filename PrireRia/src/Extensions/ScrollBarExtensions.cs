using System.Windows.Controls.Primitives;

// as found here: http://stackoverflow.com/questions/407942/how-to-get-and-set-the-thumb-size-and-position-in-a-wpf-scrollbar
namespace PrireRia.Extensions
{
    /// <summary>
    /// Provides several extension methods to get and set the thumb center and length of a scrollbar.
    /// </summary>
    public static class ScrollBarExtensions
    {
        /// <summary>
        /// Gets the center of the scroll bar's thumb.
        /// </summary>
        /// <param name="s">An enabled scroll bar.</param>
        /// <returns>Gets the center of the scroll bar's thumb.</returns>
        public static double GetThumbCenter(this ScrollBar s)
        {
            double length = GetThumbLength(s);
            double range = s.Maximum - s.Minimum;
            return length / 2.0 + s.Minimum + (s.Value - s.Minimum) * (range - length) / range;
        }

        /// <summary>
        /// Gets the length of the scrollbar's thumb.
        /// </summary>
        /// <param name="s">An enabled scroll bar.</param>
        /// <returns>The length of the scrollbar's thumb.</returns>
        public static double GetThumbLength(this ScrollBar s)
        {
            double range = s.Maximum - s.Minimum;
            return (range * s.ViewportSize) / (range + s.ViewportSize);
        }

        /// <summary>
        /// Sets the center position of the scrollbar's thumb.
        /// </summary>
        /// <param name="s">An enabled scroll bar.</param>
        /// <param name="thumbCenter">The new center of the thumb.</param>
        public static void SetThumbCenter(this ScrollBar s, double thumbCenter)
        {
            double length = GetThumbLength(s);
            double range = s.Maximum - s.Minimum;
            // Set the position of the thumb to the desired value
            if (thumbCenter >= s.Maximum - length / 2.0)
            {
                s.Value = s.Maximum;
                return;
            }
            if (thumbCenter <= s.Minimum + length / 2.0)
            {
                s.Value = s.Minimum;
                return;
            }
            if (length >= range)
            {
                s.Value = s.Minimum; // if length = range, thumb in new position is the entire scrollbar
                return;
            }
            s.Value = s.Minimum + range * ((thumbCenter - s.Minimum - length / 2.0) / (range - length));
        }

        public static void SetThumbLength(this ScrollBar s, double thumbLength)
        {
            double range = s.Maximum - s.Minimum;
            // Set the length of the thumb to the value given
            if (thumbLength < 0.0)
            {
                s.ViewportSize = 0.0;
                return;
            }
            if (thumbLength < range)
            {
                s.ViewportSize = range * thumbLength / (range - thumbLength);
                return;
            }
            s.ViewportSize = double.MaxValue;
        }
    }
}
