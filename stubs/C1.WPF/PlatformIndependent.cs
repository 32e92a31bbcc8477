// Stand-in for the control library's PlatformIndependent helpers (C1.WPF), which no file of the project holds.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// WPF forms of focus, root visual, dispatcher and XAML helpers.
    /// </summary>
    internal static class PlatformIndependent
    {
        /// <summary>
        /// Runs <paramref name="action"/> later on the element's dispatcher.
        /// </summary>
        public static void C1BeginInvoke(this DependencyObject element, Action action)
        {
            element.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// The element that has logical focus in the focus scope of <paramref name="element"/>.
        /// </summary>
        public static FrameworkElement C1GetLogicalFocusedElement(this DependencyObject element)
        {
            DependencyObject scope = FocusManager.GetFocusScope(element);
            return scope == null ? null : FocusManager.GetFocusedElement(scope) as FrameworkElement;
        }

        public static DependencyObject GetKeyboardFocusedElement()
        {
            return Keyboard.FocusedElement as DependencyObject;
        }

        /// <summary>
        /// The topmost visual ancestor of <paramref name="element"/>.
        /// </summary>
        public static UIElement C1GetRootVisual(this UIElement element)
        {
            UIElement root = element;
            DependencyObject current = element;
            while (current != null)
            {
                if (current is UIElement)
                    root = (UIElement)current;
                current = current is Visual ? VisualTreeHelper.GetParent(current) : null;
            }
            return root;
        }

        public static bool IsInVisualTree(UIElement element)
        {
            return PresentationSource.FromVisual(element) != null;
        }

        public static int C1GetPlatformKeyCode(KeyEventArgs e)
        {
            return KeyInterop.VirtualKeyFromKey(e.Key);
        }

        public static T C1LoadXaml<T>(string xaml)
        {
            return (T)XamlReader.Parse(xaml);
        }
    }
}
