namespace PrireRia.Parm
{
    /// <summary>
    /// Class that holds the user information.
    /// </summary>
    public class ParmUser
    {
        public ParmUser()
        {
            Key = string.Empty;
            User = string.Empty;
            SuperUser = new ParmSuperUser();
        }
        public string Key { get; set; }
        public string User{ get; set; }
        public ParmSuperUser SuperUser{ get; set; }
    }
}
