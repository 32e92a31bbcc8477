// Stand-in for the control library's C1ComboBoxItemConverterBridge (C1.WPF), which no file of the project holds.
using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF
{
    /// <summary>
    /// Converts combo box items to text and back: through the user's ItemConverter when one is set,
    /// else through the item's DisplayMemberPath value (or the item itself) and a search of the items.
    /// </summary>
    internal class C1ComboBoxItemConverterBridge : StringTypeConverter
    {
        private readonly C1ComboBox _comboBox;

        public C1ComboBoxItemConverterBridge(C1ComboBox comboBox)
        {
            _comboBox = comboBox;
        }

        public TypeConverter Converter { get; set; }

        private TypeConverter UserConverter
        {
            get { return Converter is C1ComboBoxItemConverterBridge ? null : Converter; }
        }

        public override string ConvertToString(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (UserConverter != null)
                return UserConverter.ConvertToString(context, culture, value);
            if (value == null)
                return string.Empty;
            string path = _comboBox.DisplayMemberPath;
            object shown = string.IsNullOrEmpty(path) || path == "." ? value : Extensions.GetPropertyValue<object>(value, path);
            return shown == null ? string.Empty : shown.ToString();
        }

        public override object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text)
        {
            if (UserConverter != null)
                return UserConverter.ConvertFromString(context, culture, text);
            foreach (object item in _comboBox.Items)
            {
                if (ConvertToString(context, culture, item) == text)
                    return item;
            }
            return null;
        }
    }
}
