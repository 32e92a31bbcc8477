// Stand-in for the control library's licence check C1.Util.Licensing.LicenseHelper: it always refuses (no licence can be had).
using System;
using System.ComponentModel;

namespace C1.Util.Licensing
{
    /// <summary>
    /// The library's licence check. No licence is available, so every check refuses.
    /// </summary>
    public static class LicenseHelper
    {
        public static void License(Type type, object instance)
        {
            throw new LicenseException(type, instance, "No valid licence was found for " + type.FullName + ".");
        }
    }
}
