// Stand-in for the control library's licence provider C1LicenseProvider<T> (C1.WPF): it always refuses (no licence can be had).
using System;
using System.ComponentModel;

namespace C1.WPF
{
    /// <summary>
    /// The library's licence provider. No licence is available, so it grants none.
    /// </summary>
    public class C1LicenseProvider<T> : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            throw new LicenseException(type, instance, "No valid licence was found for " + type.FullName + ".");
        }
    }
}
