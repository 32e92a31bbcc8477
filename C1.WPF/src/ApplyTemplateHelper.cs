/*
 * Checks one template part and appends a message to errors when a required part is missing or a
 * found part has the wrong type.
 */
using System;

namespace C1.WPF
{
    internal static class ApplyTemplateHelper
    {
        internal static void VerifyTemplateChild(Type type, string childType, string childName, object child, bool required, ref string errors)
        {
            // A missing optional part is accepted without a message.
            if (child == null)
            {
                if (required)
                {
                    errors += string.Format(System.Globalization.CultureInfo.InvariantCulture, "\nThe {0} {1} is null!", childType, childName);
                }
            }
            else if (!type.IsInstanceOfType(child))
            {
                errors += string.Format(System.Globalization.CultureInfo.InvariantCulture, "The {0} {1} isn't an instance of {2}!", childType, childName, type.Name);
            }
        }
    }
}
