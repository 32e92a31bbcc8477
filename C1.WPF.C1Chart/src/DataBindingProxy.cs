/*
 * Evaluates a binding against this element's data context by briefly attaching it to a dependency
 * property, and turns XML attributes and elements into their text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace C1.WPF.C1Chart
{
    internal class DataBindingProxy : FrameworkElement
    {
        public static readonly DependencyProperty ObjectProperty = Utils.CreateProperty("Object", typeof(object), typeof(DataBindingProxy));
        public object Object
        {
            get { return GetValue(ObjectProperty); }
            set { SetValue(ObjectProperty, value); }
        }

        public object GetValue(BindingBase binding)
        {
            BindingOperations.SetBinding(this, DataBindingProxy.ObjectProperty, binding);
            object value = Object;
            // Detaching right after the read lets the same proxy evaluate the next binding.
            BindingOperations.ClearBinding(this, DataBindingProxy.ObjectProperty);
            if (value is XmlAttribute)
                value = ((XmlAttribute)value).Value;
            else if (value is XmlElement)
                value = ((XmlElement)value).InnerText;

            // This is the fallback when the binding gave nothing: its XPath is used as a plain
            // attribute name, so an XPath of "Value" reads the context node's Value attribute.
            if (value == null && this.DataContext is XmlNode)
            {
                var bdg = binding as Binding;
                if (bdg != null && !string.IsNullOrEmpty(bdg.XPath))
                {
                    XmlAttribute attrib = (((XmlNode)this.DataContext).Attributes[bdg.XPath]);
                    if (attrib != null)
                        value = attrib.Value;
                }
            }

            return value;
        }
    }
}
