// Stand-in for the control library's PropertyInfoProvider (C1.WPF), which no file of the project holds.
using System.ComponentModel;

namespace C1.WPF
{
    /// <summary>
    /// Reads property values of objects that describe their own properties (ICustomTypeDescriptor).
    /// </summary>
    internal static class PropertyInfoProvider
    {
        /// <summary>
        /// Value of the property <paramref name="name"/> of a self-describing object.
        /// </summary>
        public static object GetPropertyValue(object target, string name)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(target)[name];
            return property != null ? property.GetValue(target) : null;
        }

        /// <summary>
        /// True (with the value) when <paramref name="target"/> describes its own properties and has one at <paramref name="path"/>.
        /// </summary>
        internal static bool GetPropertyValue(object target, string path, out object result)
        {
            result = null;
            if (!(target is ICustomTypeDescriptor) || path.Contains(".") || path.Contains("["))
                return false;
            PropertyDescriptor property = TypeDescriptor.GetProperties(target)[path];
            if (property == null)
                return false;
            result = property.GetValue(target);
            return true;
        }
    }
}
