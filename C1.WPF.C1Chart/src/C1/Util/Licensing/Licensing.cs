using System;
using System.Windows;
using System.Reflection;

namespace C1.Util.Licensing
{
    /// <summary>
    /// This is no longer used, just remove it.
    /// </summary>
    [Obsolete("This is no longer used, just remove it.", true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    internal class C1LibraryExtensionAttribute : Attribute
    {
#pragma warning disable 169
        internal readonly string _name;
        internal readonly string _tagLine;
        internal readonly string _copyright;

        /// <summary>
        /// This is no longer used, just remove it.
        /// </summary>
        public C1LibraryExtensionAttribute(string name, string tagLine, string copyright)
        {
            _name = string.IsNullOrEmpty(name) ? string.Empty : name;
            _tagLine = string.IsNullOrEmpty(tagLine) ? string.Empty : tagLine;
            _copyright = string.IsNullOrEmpty(copyright) ? string.Empty : copyright;
        }
#pragma warning restore 169
    }

    /// <summary>
    /// Obsolete class, kept for compatibility only.
    /// Replace with a <see cref="C1ProductInfoAttribute"/>.
    /// </summary>
    [Obsolete("Replace with a C1ProductInfoAttribute.", true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    internal class C1ExtensionAttribute : C1ProductInfoAttribute
    {
        /// <summary>
        /// Creates a new <see cref="C1ExtensionAttribute"/> with the given assembly name.
        /// </summary>
        /// <param name="name">The name of the assembly.</param>
        public C1ExtensionAttribute(string name)
            : base(null, name)
        {
        }
    }

    /// <summary>
    /// Obsolete class, kept for compatibility only.
    /// Replace with a <see cref="C1ProductInfoAttribute"/>.
    /// </summary>
    [Obsolete("Replace with a C1ProductInfoAttribute.", true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    internal class C1ExtensionInformationAttribute : C1ProductInfoAttribute
    {
        /// <summary>
        /// Creates a new <see cref="C1ExtensionInformationAttribute"/> with the given platform and assembly name.
        /// </summary>
        /// <param name="platform">The platform of the assembly.</param>
        /// <param name="name">The name of the assembly.</param>
        public C1ExtensionInformationAttribute(string platform, string name)
            : base(platform, name)
        {
        }
    }
}
