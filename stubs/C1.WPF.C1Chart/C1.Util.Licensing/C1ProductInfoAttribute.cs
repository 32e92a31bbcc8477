// Stand-in for the chart library's C1ProductInfoAttribute (C1.Util.Licensing): product and platform of an assembly.
using System;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Names the platform and the product of an assembly or class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    internal class C1ProductInfoAttribute : Attribute
    {
        internal readonly string _platform;
        internal readonly string _name;

        public C1ProductInfoAttribute(string platform, string name)
        {
            _platform = platform ?? string.Empty;
            _name = name ?? string.Empty;
        }
    }
}
