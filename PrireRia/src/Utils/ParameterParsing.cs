namespace PrireRia.Utils
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Normalises parameter texts by their .def type and checks them against a parameter's range.
    /// </summary>
    public static class ParameterParsing
    {
        /// <summary>
        /// The value as the .par file stores it for the type: numbers of Float/Double types in invariant
        /// culture, numbers of Int/UInt types as whole numbers, Bool as 0/1; a text that does not parse,
        /// and every other type, is kept as it is. Null gives an empty string.
        /// </summary>
        public static string ConvertToType(string type, string value)
        {
            if (value == null)
                return string.Empty;
            string t = (type ?? string.Empty).ToUpperInvariant();
            string v = value.Trim();
            double d;
            if (t.StartsWith("FLOAT") || t.StartsWith("DOUBLE") || t.StartsWith("REAL"))
            {
                if (TryParse(v, out d))
                    return d.ToString("R", CultureInfo.InvariantCulture);
            }
            else if (t.StartsWith("INT") || t.StartsWith("UINT") || t.StartsWith("LONG") || t.StartsWith("ULONG"))
            {
                if (TryParse(v, out d) && d == Math.Floor(d))
                    return d.ToString("0", CultureInfo.InvariantCulture);
            }
            else if (t.StartsWith("BOOL"))
            {
                if (v.Equals("true", StringComparison.OrdinalIgnoreCase) || v == "1")
                    return "1";
                if (v.Equals("false", StringComparison.OrdinalIgnoreCase) || v == "0")
                    return "0";
            }
            return value;
        }

        /// <summary>
        /// True when the number lies in the range text of a parameter ("min..max", "min;max" or
        /// "[min,max]", either end may be left empty); also true when there is no range.
        /// </summary>
        public static bool RangeCheck(string value, string range)
        {
            if (string.IsNullOrWhiteSpace(range))
                return true;
            double v;
            if (!TryParse(value, out v))
                return false;
            Match m = Regex.Match(range.Trim(), @"^[\[\(]?\s*([^;,\.\s][^;,]*?|)\s*(\.\.|;|,)\s*([^;,\]\)]*?)\s*[\]\)]?$");
            if (!m.Success)
                return true;
            double min, max;
            if (m.Groups[1].Value.Length > 0 && TryParse(m.Groups[1].Value, out min) && v < min)
                return false;
            if (m.Groups[3].Value.Length > 0 && TryParse(m.Groups[3].Value, out max) && v > max)
                return false;
            return true;
        }

        private static bool TryParse(string text, out double d)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out d);
        }
    }
}
