/*
 * Holds a superuser's key and name, an admin flag and a list of users.
 */
using System.Collections.Generic;

namespace PrireRia.Parm
{
    /// <summary>
    /// Class that holds the superuser info.
    /// </summary>
    public class ParmSuperUser
    {
        public ParmSuperUser()
        {
            // Strings start empty and Users starts as an empty list, so none of them is null after
            // construction.
            Key = string.Empty;
            User = string.Empty;
            Users = new List<ParmUser>();
            IsAdmin = false;
        }
        public string Key{ get; set; }
        public string User{ get; set; }
        public List<ParmUser> Users {get; set;}

        public bool IsAdmin;
    }
}
