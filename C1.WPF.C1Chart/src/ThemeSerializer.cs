/*
 * Lets XAML give a theme by its display name. A string counts as convertible only if some
 * available theme bears that exact name, and converting it returns that theme.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.ComponentModel;

namespace C1.WPF.C1Chart
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class ThemeSerializer : ValueSerializer
	{
		public ThemeSerializer()
		{
		}

        public override bool CanConvertFromString(string value, IValueSerializerContext context)
        {            
            ThemeInfo[] themes = Themes.GetAvailableThemes();
            foreach (ThemeInfo theme in themes)
            {
                if (theme.DisplayName == value)
                    return true;
            }

            // A name that no theme bears falls to the base serializer, which reports false.
            return base.CanConvertFromString(value, context);
        }

        public override bool CanConvertToString(object value, IValueSerializerContext context)
        {
            return base.CanConvertToString(value, context);
        }

        public override object ConvertFromString(string value, IValueSerializerContext context)
        {
            ThemeInfo[] themes = Themes.GetAvailableThemes();
            foreach (ThemeInfo theme in themes)
            {
                if (theme.DisplayName == value)
                    return theme.Theme;
            }

            // This is the same exact, case-sensitive lookup as the check above; an unknown name
            // reaches the base, which throws.
            return base.ConvertFromString(value, context);
        }

        public override string ConvertToString(object value, IValueSerializerContext context)
        {
            // Writing a theme back to text is left to the base serializer.
            return base.ConvertToString(value, context);
        }
    }
}
