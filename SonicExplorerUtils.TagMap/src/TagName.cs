/*
 * Holds one tag entry as a key and value, plus an optional data type, numeric range and flag, all
 * settable after construction.
 */
namespace SonicExplorerUtils.TagMap
{
    public class TagName
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string DataType { get; set; }
        
        public float Min { get; set; }

        public float Max { get; set; }

        public bool MultiLiveValue { get; set; }

        /// <summary>
        /// Only key and value are required; omitted arguments leave DataType null, Min and Max
        /// zero, and MultiLiveValue false.
        /// </summary>
        public TagName(string key, string value, string datatype = null, float min = 0, float max = 0, bool multilivevalue = false)
        {
            Key = key;
            Value = value;
            DataType = datatype;
            Min = min;
            Max = max;
            MultiLiveValue = multilivevalue;
        }
    }
}
