/*
 * Pairs a tag name with a value, plus a Convert flag that both constructors set to true.
 */
using PrireRia.Meters;

namespace PrireRia.Parm
{
    public class TagNameValue
    {
        public TagNameValue()
        {
            // Name and value start null here, so ToString returns null until TagName is set.
            TagName = null;
            TagValue = null;
            Convert = true;
        }

        public TagNameValue(string name, string value)
        {
            TagName = name;
            TagValue = value;
            Convert = true;
        }

        public string TagName { get; set; }
        public string TagValue { get; set; }
        public bool Convert { get; set; }
        public override string ToString()
        {
            return TagName;
        }
    }
}
