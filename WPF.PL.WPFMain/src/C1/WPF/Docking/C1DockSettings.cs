/*
 * Saves a tree of docking controls to XML and rebuilds one from it. Save walks the dock control's
 * items recursively and writes one element per group, tab control and tab item, with chosen
 * dependency properties as attributes; any other object is handed to a caller-supplied delegate.
 * Load reads the same element names back, creates new controls and appends them to the dock
 * control's items. Each Attributes overload lists the properties for one control type and is used
 * by both the writer and the reader, so saving and loading cover the same properties. Every object
 * visited is recorded with its element in Items.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace C1.WPF.Docking
{
    public class C1DockSettings
    {
        /// <summary>
        /// These names are written on save and matched on load, so changing one stops existing
        /// layouts from loading.
        /// </summary>
        private const string XElementName_DockControl = "dockControl";
        private const string XElementName_DockGroup = "dockGroup";
        private const string XElementName_DockTabControl = "dockTabControl";
        private const string XElementName_DockTabItem = "dockTabItem";

        /// <summary>
        /// Object/element pairs in the order they are visited. Items wraps this same list, so pairs
        /// added later also appear through Items.
        /// </summary>
        private List<DockSettingsItem> _items = new List<DockSettingsItem>();

        public delegate object LoadElement_Delegate(XElement element);
        /// <summary>
        /// Called for any object that is not a group, tab control or tab item. The returned element
        /// is attached under the current parent. If the object is an ItemsControl or
        /// ContentControl, the element also receives that object's children.
        /// </summary>
        public delegate XElement SaveElement_Delegate(C1DockSettings sender, Object element);

        /// <summary>
        /// Private, so instances come only from Load or Save, and each of those records the dock
        /// control first.
        /// </summary>
        private C1DockSettings()
        {
            Items = new System.Collections.ObjectModel.ReadOnlyCollection<DockSettingsItem>(_items);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<DockSettingsItem> Items { get; private set; }

        public XElement Root { get; private set; }

        /// <summary>
        /// elem must be a dockControl element, which Trace.Assert checks. Rebuilt controls are
        /// appended to dockControl.Items and do not replace what is already there.
        /// </summary>
        public static C1DockSettings Load(C1DockControl dockControl, XElement elem)
        {
            System.Diagnostics.Trace.Assert(elem.Name.LocalName == XElementName_DockControl);

            C1DockSettings settings = new C1DockSettings();

            settings.Root = elem;
            settings._items.Add(new DockSettingsItem() { Object = dockControl, Element = settings.Root });

            settings.LoadItems(dockControl.Items, elem);

            return settings;
        }

        /// <summary>
        /// Builds a fresh dockControl root and fills it. The finished XML is read from Root.
        /// </summary>
        public static C1DockSettings Save(C1DockControl dockControl, SaveElement_Delegate saveDelegate)
        {
            C1DockSettings settings = new C1DockSettings();

            settings.Root = new XElement(XElementName_DockControl);
            settings._items.Add(new DockSettingsItem() { Object = dockControl, Element = settings.Root });

            settings.SaveContent(dockControl.Items, settings.Root, saveDelegate);

            return settings;
        }

        /// <summary>
        /// content may be an ItemCollection, a UIElementCollection or a single object. Collections
        /// are copied into a list. Anything else, null included, is treated as one item, and a null
        /// item ends up passed to saveDelegate.
        /// </summary>
        public void SaveContent(Object content, XElement parent, SaveElement_Delegate saveDelegate)
        {
            List<Object> contentList = new List<object>();

            if (content is ItemCollection)
            {
                foreach (Object item in (ItemCollection)content)
                {
                    contentList.Add(item);
                }
            }
            else if (content is UIElementCollection)
            {
                foreach (Object item in (UIElementCollection)content)
                {
                    contentList.Add(item);
                }
            }
            else
            {
                contentList.Add(content);
            }

            foreach (Object item in contentList)
            {
                XElement elem = null;

                // Each known type writes its attributes and recurses into its children before its
                // own pair is recorded, so Items lists descendants ahead of their containers. For
                // example, a group holding one tab control with two tab items records both tab
                // items (and their content), then the tab control, then the group.
                if (item is C1DockGroup)
                {
                    C1DockGroup group = (C1DockGroup)item;
                    elem = new XElement(XElementName_DockGroup);

                    Attributes(new AttributeWriter<C1DockGroup>()
                    {
                        elem = elem,
                        obj = group
                    });

                    SaveContent(group.Items, elem, saveDelegate);
                }
                else if (item is C1DockTabControl)
                {
                    C1DockTabControl tabControl = (C1DockTabControl)item;
                    elem = new XElement(XElementName_DockTabControl);

                    Attributes(new AttributeWriter<C1DockTabControl>()
                    {
                        elem = elem,
                        obj = tabControl
                    });

                    SaveContent(tabControl.Items, elem, saveDelegate);
                }
                else if (item is C1DockTabItem)
                {
                    C1DockTabItem tabItem = (C1DockTabItem)item;
                    elem = new XElement(XElementName_DockTabItem);

                    Attributes(new AttributeWriter<C1DockTabItem>()
                    {
                        elem = elem,
                        obj = tabItem
                    });

                    // A tab item's Content is a single object, so it goes through the single-item
                    // branch; a group or tab control placed there is still written as a known
                    // element.
                    SaveContent(tabItem.Content, elem, saveDelegate);
                }
                else
                {
                    elem = saveDelegate(this, item);

                    if (item is ItemsControl)
                    {
                        SaveContent(((ItemsControl)item).Items, elem, saveDelegate);
                    }
                    else if (item is ContentControl)
                    {
                        SaveContent(((ContentControl)item).Content, elem, saveDelegate);
                    }
                }

                // The pair is recorded and the element attached only after all children are
                // written, which gives the post-order described above.
                _items.Add(new DockSettingsItem() { Object = item, Element = elem });
                parent.Add(elem);
            }
        }

        #region Settings

        #region Delcaration

        /// <summary>
        /// Declaration order fixes the attribute order in saved elements and the order in which
        /// properties are assigned on load.
        /// </summary>
        private static void Attributes(AttributeDeclarer<C1DockTabControl> d)
        {
            d.Declare(x => x.CanUserDock);
            d.Declare(x => x.CanUserFloat);
            d.Declare(x => x.CanUserHide);
            d.Declare(x => x.CanUserReorder);
            d.Declare(x => x.CanUserSlide);
            d.Declare(x => x.Dock);
            d.Declare(x => x.DockHeight);
            d.Declare(x => x.DockMinHeight);
            d.Declare(x => x.DockMinWidth);
            d.Declare(x => x.DockMode);
            d.Declare(x => x.DockWidth);
            d.Declare(x => x.HorizontalFill);
            d.Declare(x => x.SelectedIndex);
            d.Declare(x => x.ShowHeader);
            d.Declare(x => x.ShowMenu);
            d.Declare(x => x.ShowSingleTab);
            d.Declare(x => x.TabItemClose);
            d.Declare(x => x.TabItemShape);
            d.Declare(x => x.TabStripHorizontalAlignment);
            d.Declare(x => x.TabStripMenuVisibility);
            d.Declare(x => x.TabStripOverlapDirection);
            d.Declare(x => x.TabStripOverlap);
            d.Declare(x => x.TabStripPlacement);
            d.Declare(x => x.TabStripVerticalAlignment);
            d.Declare(x => x.VerticalFill);
        }

        private static void Attributes(AttributeDeclarer<C1DockGroup> d)
        {
            d.Declare(x => x.Dock);
            d.Declare(x => x.DockMode);
        }

        private static void Attributes(AttributeDeclarer<C1DockTabItem> d)
        {
            d.Declare(x => x.CanUserClose);
            d.Declare(x => x.IsSelectable);
            d.Declare(x => x.IsSelected);
        }

        /// <summary>
        /// Turns a lambda such as x =&gt; x.DockWidth into "DockWidth". If the body is a
        /// UnaryExpression such as a conversion, its operand is used instead. Any other body shape
        /// makes one of the casts throw.
        /// </summary>
        private static String GetMemberName<T, Y>(Expression<Func<T, Y>> expr)
        {
            var e1 = expr.Body;

            MemberExpression member = e1 as MemberExpression;
            if (member == null)
                member = (MemberExpression)((UnaryExpression)e1).Operand;

            return member.Member.Name;
        }

        /// <summary>
        /// elem and obj must be set before the instance is passed to Attributes. The typed Declare
        /// turns each lambda into a property name and type, and the subclass decides whether to
        /// write or read.
        /// </summary>
        public abstract class AttributeDeclarer<TObj> where TObj : DependencyObject
        {
            public XElement elem;
            public TObj obj;

            protected abstract void Declare(string propertyName, Type propertyType);

            public void Declare<TProp>(Expression<Func<TObj, TProp>> expr)
            {
                var propName = GetMemberName(expr);
                Declare(propName, typeof(TProp));
            }
        }

        public class AttributeWriter<TObj> : AttributeDeclarer<TObj> where TObj : DependencyObject
        {
            protected override void Declare(string propertyName, Type propertyType)
            {
                // Looks up the public static field named after the property plus "Property", so
                // "DockWidth" resolves to DockWidthProperty. FlattenHierarchy lets the field be
                // declared on a base class.
                var prop = (DependencyProperty)(typeof(TObj).GetField(propertyName + "Property", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).GetValue(null));
                // ReadLocalValue returns UnsetValue for properties that were never set locally, so
                // default or style-supplied values produce no attribute. A binding or other
                // expression is replaced by its current effective value, so the attribute holds
                // data rather than the expression object.
                var value = obj.ReadLocalValue(prop);
                if (value is System.Windows.Expression)
                    value = obj.GetValue(prop);

                if (value != DependencyProperty.UnsetValue)
                {
                    string strValue;
                    if (propertyType.IsEnum)
                    {
                        strValue = value.ToString();
                    }
                    else if (propertyType == typeof(Int32))
                    {
                        // Int32, Double and Boolean are formatted with the invariant culture, so a
                        // DockWidth of 250.5 is written as "250.5" whatever the current culture's
                        // decimal separator. This matches the invariant parsing in
                        // AttributeReader. Enums are written by name.
                        strValue = ((Int32)(value)).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (propertyType == typeof(Double))
                    {
                        strValue = ((Double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (propertyType == typeof(Boolean))
                    {
                        strValue = ((Boolean)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        strValue = value.ToString();
                    }

                    var newAttr = new XAttribute(propertyName, strValue);
                    elem.Add(newAttr);
                }
            }
        }

        /// <summary>
        /// A missing attribute leaves the property untouched. Values are assigned through the CLR
        /// property via reflection, not through the DependencyProperty field.
        /// </summary>
        private class AttributeReader<TObj> : AttributeDeclarer<TObj> where TObj : DependencyObject
        {
            protected override void Declare(string propertyName, Type propertyType)
            {
                var attr = elem.Attribute(propertyName);

                if (attr == null)
                {
                    return;
                }

                var propInfo = obj.GetType().GetProperty(propertyName);
                Object value;
                if (propertyType.IsEnum)
                {
                    // Enum names match case-insensitively, and an unknown name throws
                    // ArgumentException. Int32.Parse and Double.Parse throw FormatException on
                    // malformed text. Boolean.Parse accepts "True" as written by the writer, as
                    // well as "true".
                    value = Enum.Parse(propertyType, attr.Value, true);
                }
                else if (propertyType == typeof(Int32))
                {
                    value = Int32.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (propertyType == typeof(Double))
                {
                    value = Double.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
                else if (propertyType == typeof(Boolean))
                {
                    value = Boolean.Parse(attr.Value);
                }
                else
                {
                    // Property types other than enum, Int32, Double and Boolean are skipped on
                    // load, even though the writer saves them with ToString.
                    return;
                }

                propInfo.SetValue(obj, value, null);
            }
        }

        #endregion

        /// <summary>
        /// Only the three known element names are recognized. Any other element, including those
        /// produced by saveDelegate, is skipped along with its whole subtree. Tab item elements get
        /// their attributes applied, but their child elements are not read.
        /// </summary>
        private void LoadItems(ItemCollection items, XElement parent)
        {
            foreach (XElement elem in parent.Elements())
            {
                Object item;

                if (elem.Name.LocalName == XElementName_DockGroup)
                {
                    C1DockGroup group = new C1DockGroup();
                    item = group;

                    Attributes(new AttributeReader<C1DockGroup>()
                    {
                        elem = elem,
                        obj = group
                    });

                    // Children are added to group.Items before the group joins its parent
                    // collection, so _items is again filled in post-order.
                    LoadItems(group.Items, elem);
                }
                else if (elem.Name.LocalName == XElementName_DockTabControl)
                {
                    C1DockTabControl tabControl = new C1DockTabControl();
                    item = tabControl;

                    Attributes(new AttributeReader<C1DockTabControl>()
                    {
                        elem = elem,
                        obj = tabControl
                    });

                    LoadItems(tabControl.Items, elem);
                }
                else if (elem.Name.LocalName == XElementName_DockTabItem)
                {
                    C1DockTabItem tabItem = new C1DockTabItem();
                    item = tabItem;

                    Attributes(new AttributeReader<C1DockTabItem>()
                    {
                        elem = elem,
                        obj = tabItem
                    });
                }
                else
                {
                    continue;
                }

                items.Add(item);
                _items.Add(new DockSettingsItem() { Object = item, Element = elem });
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs a live object with the XML element it was saved to or loaded from.
    /// </summary>
    public struct DockSettingsItem
    {
        public Object Object { get; internal set; }
        public XElement Element { get; internal set; }
    }
}
