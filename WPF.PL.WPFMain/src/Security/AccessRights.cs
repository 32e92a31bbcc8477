/*
 * The rights a local user holds, kept in the Users table's AccessRights column as the names of
 * the rights joined by commas, e.g. "Configuration,Admin". Admin holds every right. A value that
 * is not such a list (for example the encoded value the installer stores for the ADMIN user)
 * grants nothing here; it is left as it is and never decoded. Granting a right adds its name to
 * the list and saves the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HealthCareDataModel;

namespace WPF.PL.WPFMain.Windows.Main.Security
{
    public static class AccessRights
    {
        [Flags]
        public enum EAccessRights
        {
            None = 0,
            Configuration = 1,
            Admin = 2
        }

        /// <summary>
        /// Reads the rights held in a stored AccessRights value; null, empty or unreadable text
        /// gives None.
        /// </summary>
        public static EAccessRights ParseAccessRights(string stored)
        {
            EAccessRights rights = EAccessRights.None;
            if (string.IsNullOrEmpty(stored))
            {
                return rights;
            }
            foreach (string name in stored.Split(','))
            {
                EAccessRights right;
                string trimmed = name.Trim();
                if (trimmed.Length == 0 || char.IsDigit(trimmed[0]) || trimmed[0] == '-' ||
                    !Enum.TryParse(trimmed, false, out right))
                {
                    return EAccessRights.None;
                }
                rights |= right;
            }
            return rights;
        }

        /// <summary>
        /// True when the user holds the right, or is an Admin. No user (nobody logged in) has no
        /// rights.
        /// </summary>
        public static bool DoesUserHaveAccess(User user, EAccessRights right)
        {
            if (user == null)
            {
                return false;
            }
            EAccessRights rights = ParseAccessRights(user.AccessRights);
            if ((rights & EAccessRights.Admin) == EAccessRights.Admin)
            {
                return true;
            }
            return right != EAccessRights.None && (rights & right) == right;
        }

        /// <summary>
        /// Adds the right to the user's stored rights and saves the change. An unreadable stored
        /// value is replaced by the new right alone.
        /// </summary>
        public static void AddUserAccessRight(MeasConEntities2 mce, User user, EAccessRights right)
        {
            EAccessRights rights = ParseAccessRights(user.AccessRights) | right;
            List<string> names = new List<string>();
            foreach (EAccessRights value in Enum.GetValues(typeof(EAccessRights)))
            {
                if (value != EAccessRights.None && (rights & value) == value)
                {
                    names.Add(value.ToString());
                }
            }
            user.AccessRights = string.Join(",", names);
            mce.SaveSonicChanges();
        }
    }
}
