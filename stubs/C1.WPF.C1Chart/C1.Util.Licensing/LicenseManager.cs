// Stand-in for the chart library's licence check (C1.Util.Licensing.LicenseManager): it always refuses.
using System;
using System.ComponentModel;

namespace C1.Util.Licensing
{
    /// <summary>
    /// The licence check of the chart controls. No licence can be had here, so Validate always
    /// refuses with a <see cref="LicenseException"/>.
    /// </summary>
    internal static class LicenseManager
    {
        /// <summary>Checks the licence of <paramref name="type"/>; always throws.</summary>
        public static void Validate(Type type, object instance)
        {
            throw new LicenseException(type, instance, "No valid licence is installed for " + type.FullName + ".");
        }
    }
}
