// Stand-in for the control library's DependencyPropertyHelper (C1.WPF), which no file of the project holds.
using System;
using System.Linq.Expressions;
using System.Windows;

namespace C1.WPF
{
    /// <summary>
    /// Registers a dependency property named after the CLR property the expression points at.
    /// </summary>
    internal static class DependencyPropertyHelper
    {
        public static DependencyProperty Register<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> property, TProperty defaultValue)
        {
            return Register(property, defaultValue, null);
        }

        public static DependencyProperty Register<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> property, TProperty defaultValue, PropertyChangedCallback changed)
        {
            string name = ((MemberExpression)property.Body).Member.Name;
            return DependencyProperty.Register(name, typeof(TProperty), typeof(TOwner), new PropertyMetadata(defaultValue, changed));
        }
    }
}
