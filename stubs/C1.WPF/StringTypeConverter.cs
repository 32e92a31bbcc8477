// Stand-in for the control library's StringTypeConverter (C1.WPF), which no file of the project holds.
using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// A type converter that converts from and to strings through two overridable methods.
    /// </summary>
    public abstract class StringTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null && value != null)
                return base.ConvertFrom(context, culture, value);
            return ConvertFromString(context, culture, text);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
                return ConvertToString(context, culture, value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public new virtual object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text)
        {
            return text;
        }

        public new virtual string ConvertToString(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
