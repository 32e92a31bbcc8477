// Stand-in for the control library's VisualStateHelper (C1.WPF), which no file of the project holds.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Moves a control (or a plain element with state groups) to a visual state.
    /// </summary>
    internal static class VisualStateHelper
    {
        public static bool GoToState(FrameworkElement element, string stateName, bool useTransitions)
        {
            var control = element as Control;
            if (control != null)
                return VisualStateManager.GoToState(control, stateName, useTransitions);
            return VisualStateManager.GoToElementState(element, stateName, useTransitions);
        }
    }
}
