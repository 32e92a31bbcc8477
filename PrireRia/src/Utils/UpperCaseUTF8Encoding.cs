namespace PrireRia.Utils
{
    using System.Text;

    /// <summary>
    /// UTF-8 without byte order mark whose name is written in upper case, so XML files saved with it
    /// declare encoding="UTF-8" as the meter's own .par files do.
    /// </summary>
    public class UpperCaseUTF8Encoding : UTF8Encoding
    {
        private static readonly UpperCaseUTF8Encoding mUpperCaseUTF8 = new UpperCaseUTF8Encoding();

        public UpperCaseUTF8Encoding()
            : base(false)
        {
        }

        public static UpperCaseUTF8Encoding UpperCaseUTF8
        {
            get { return mUpperCaseUTF8; }
        }

        public override string WebName
        {
            get { return base.WebName.ToUpperInvariant(); }
        }
    }
}
