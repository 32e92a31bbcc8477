/*
 * Holds one archive cell as value text with its unit.
 */
namespace PrireRia.ArchiveInfo
{
    public class ArchiveDataItem
    {
        public string Value { get; set; }
        public string Unit { get; set; }
    }
}
