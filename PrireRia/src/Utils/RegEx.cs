namespace PrireRia.Utils
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Regular expressions shared by the parameter and meter code.
    /// </summary>
    public static class RegEx
    {
        /// <summary>
        /// Full path of a .par file in an AFB folder, with '/' separators:
        /// (1) folders before the AFB folder, (2) the AFB folder, (3) the AFB's folder, (4) the instance
        /// folder (I01 ...), (5) the file name without ".par".
        /// </summary>
        public static readonly Regex fullpath = new Regex(@"^(.*)/([^/]+)/([^/]+)/(I[0-9]+)/([^/]+)\.par$", RegexOptions.IgnoreCase);

        /// <summary>An IPv4 address, optionally with a port (e.g. 192.0.2.10:102).</summary>
        public static readonly Regex ip4reg = new Regex(@"^((25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])(:[0-9]{1,5})?$");

        /// <summary>An IPv6 address (full or shortened with ::).</summary>
        public static readonly Regex ip6reg = new Regex(@"^(([0-9A-Fa-f]{1,4}:){7}[0-9A-Fa-f]{1,4}|(([0-9A-Fa-f]{1,4}:){0,6}[0-9A-Fa-f]{1,4})?::(([0-9A-Fa-f]{1,4}:){0,6}[0-9A-Fa-f]{1,4})?)$");
    }
}
