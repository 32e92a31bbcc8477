// Stand-in for ISSLib: the definition part of a tag (address, device, type, limits).
using System;
using ISSLib.Enums;

namespace ISSLib.Tag
{
    [Serializable]
    public class TagDefinition
    {
        public string TagAddress { get; set; }
        public string DeviceName { get; set; }
        public ETagType TagType { get; set; }
        public EDataType DataType { get; set; }
        public float Minimum { get; set; }
        public float Maximum { get; set; }
    }
}
