namespace PrireRia.Utils
{
    /// <summary>
    /// Enum strings of parameter values that the code compares against or sets.
    /// </summary>
    public static class ParameterValues
    {
        public const string Yes = "Yes";
        public const string No = "No";
        public const string QSonicMax = "QSonicMax";
        public const string QSonic6D = "QSonic6D";
        public const string QSonic6Dplus2 = "QSonic6Dplus2";
    }
}
