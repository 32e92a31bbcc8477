// Stand-in for the control library's C1.C1Localizer, which no file of the project holds.
using System.Windows;

namespace C1
{
    /// <summary>
    /// Applies the current culture to a control's template.
    /// </summary>
    internal static class C1Localizer
    {
        public static void UpdateCultureTemplate(FrameworkElement element)
        {
            element.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag);
        }
    }
}
