/*
 * Turns a theme's display name into the theme it names, by an exact match against the list of
 * available themes. Only conversion from strings is added; conversion to other types, and from
 * other sources, is left to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF.C1Chart
{
	// Gets a text representation of the Theme.
	// The text could be converted to a real Theme using the ThemeManager.
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class ThemeConverter : TypeConverter
	{
        /// <summary>
        /// Determines whether the converter can convert the specified 
        /// object to an instance of a System.String type.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Determines whether the converter can convert an object of 
        /// the specified type to an instance of the Theme class.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            else
            {
                return base.CanConvertFrom(context, sourceType);
            }
        }

        /// <summary>
        /// Converts the specified object to an instance of the Theme class.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object source)
        {
            // A null source has no name to match, so it fails at once with the standard conversion
            // exception.
            if (source == null)
                throw GetConvertFromException(source);

            if (source is string)
            {
                // The list is fetched on every call, and the first theme whose name matches
                // exactly, case included, wins.
                ThemeInfo[] themes = Themes.GetAvailableThemes();
                foreach( ThemeInfo theme in themes)
                {
                    if( theme.DisplayName == (string)source)
                        return theme.Theme;
                }
            }

            // A name that matches no theme, or a source that is not a string, falls to the base
            // converter, which throws for such input.
            return base.ConvertFrom(typeDescriptorContext, cultureInfo, source);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }
	}
}
