using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Represents a value serializer for the ShapeStyle type.
    /// </summary>
    internal class ShapeStyleValueSerializer : ValueSerializer
    {
        /// <summary>
        /// Determines whether a specified <see cref="Object"/> can be converted to a string.
        /// </summary>
        /// <param name="value"><see cref="Object"/> to convert.</param>
        /// <param name="context">Context information that is used in conversion.</param>
        /// <returns>true if  value can be converted to a string; otherwise false.</returns>
        public override bool CanConvertToString(object value, IValueSerializerContext context)
        {
            if (value is ShapeStyle)
            {
                return ((ShapeStyle)value).NotChart();
            } else return false;
        }
        /// <summary>
        /// Determines whether a string can be converted to a specified object.
        /// </summary>
        /// <param name="value">The string to test for convertibility.</param>
        /// <param name="context">Context information that is used in conversion.</param>
        public override bool CanConvertFromString(string value, IValueSerializerContext context)
        {
            return true;
        }
        /// <summary>
        /// Converts a string to an instance of the value serializer's associated type.
        /// </summary>
        /// <param name="value">The string to convert.</param>
        /// <param name="context">Context information that is used in conversion.</param>
        /// <returns>A <see cref="ShapeStyle"/> using the provided string.</returns>
        public override object ConvertFromString(string value, IValueSerializerContext context)
        {
            return value != null ? ShapeStyle.FromString(value) : base.ConvertFromString(value, context);
        }
        /// <summary>
        /// Converts a <see cref="Object"/> to a string representation.
        /// </summary>
        /// <param name="value"><see cref="Object"/> to convert.</param>
        /// <param name="context">Context information that is used in conversion.</param>
        /// <returns>A string representation of the value.</returns>
        public override string ConvertToString(object value, IValueSerializerContext context)
        {
            return value is ShapeStyle ? ((ShapeStyle)value).ToString() : base.ConvertToString(value, context);
        }
    }
    /// <summary>
    /// Represents a type converter for the ShapeStyle type.
    /// </summary>
    internal class ShapeStyleConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type
        /// of this converter, using the specified context.
        /// </summary>
        public override bool CanConvertFrom(
            ITypeDescriptorContext context,
            Type objectType)
        {
            if (objectType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, objectType);
        }
        /// <summary>
        /// Gets a value indicating whether this converter can convert an object in the given source
        /// type to the native type of the converter using the specified context.
        /// </summary>
        public override bool CanConvertTo(
            ITypeDescriptorContext context,
            Type destinationType)
        {
            // Is it a request to convert to a string type?
            if (destinationType == typeof(string) && context != null)
            {
                // Is the object we are converting a ShapeStyle
                ShapeStyle d = context.Instance as ShapeStyle;
                if (d != null)
                {
                    if (d.NotChart()) return true;
                }
            }
            return base.CanConvertTo(context, destinationType);
        }
        /// <summary> 
        /// Attempts to convert to a ShapeStyle from the given object. 
        /// </summary> 
        /// <returns> 
        /// The ShapeStyle which was constructed. 
        /// </returns> 
        public override object ConvertFrom(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object source)
        {
            if (source is string)
            {
                return ShapeStyle.FromString((string)source);
            }
            return base.ConvertFrom(context, culture, source);
        }
        /// <summary>
        /// Converts the specified object to a specified type.
        /// </summary>
        public override object ConvertTo(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value,
            Type destinationType)
        {
            if (destinationType == typeof(string) && value is ShapeStyle)
            {
                ShapeStyle d = value as ShapeStyle;
                if (d.NotChart())
                    return d.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
