using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Suppresses gradient background.
    /// </summary>
    public sealed class BackgroundGradientSuppressor : DependencyObject
    {
        /// <summary>
        /// Default background property value.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.RegisterAttached("Background", typeof(Brush), typeof(BackgroundGradientSuppressor),
            new PropertyMetadata(new SolidColorBrush(), OnBackgroundPropertyChanged));

        /// <summary>
        /// Gets background property's value.
        /// </summary>
        /// <param name="obj">Element to get value from.</param>
        /// <returns>Background brush.</returns>
        public static Brush GetBackground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(BackgroundProperty);
        }

        /// <summary>
        /// Sets background property's value.
        /// </summary>
        /// <param name="obj">Element to set value to.</param>
        /// <param name="value">Brush to be set.</param>
        public static void SetBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(BackgroundProperty, value);
        }

        /// <summary>
        /// Handles background property's changes.
        /// </summary>
        /// <param name="d">Element to handle property changes.</param>
        /// <param name="e">Event args.</param>
        private static void OnBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement item = (FrameworkElement)d;
            var value = (Brush)e.NewValue;

            item.Visibility = Visibility.Visible;

            if ((value == null) ||
                (value.Opacity == 0) ||
                ((value is SolidColorBrush) && (value as SolidColorBrush).Color.A == 0) ||
                (value is LinearGradientBrush))
            {
                item.Visibility = Visibility.Collapsed;
            }
        }
    }
}
