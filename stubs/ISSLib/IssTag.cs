// Stand-in for ISSLib: a tag (name, id, value) with its definition and a value-changed event.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ISSLib.Delegates;
using ISSLib.Enums;
using ISSProtocol;

namespace ISSLib.Tag
{
    [Serializable]
    public class IssTag
    {
        private object mTagValue;

        public IssTag() : this(string.Empty) { }

        public IssTag(string name)
        {
            Name = name;
            Definition = new TagDefinition { TagAddress = name };
        }

        public string Name { get; set; }
        public int TagId { get; set; }
        public TagDefinition Definition { get; set; }

        /// <summary>The value; setting a different value raises TagValueChanged.</summary>
        public object TagValue
        {
            get { return mTagValue; }
            set
            {
                bool changed = !Equals(mTagValue, value);
                mTagValue = value;
                if (changed)
                {
                    var evnt = TagValueChanged;
                    if (evnt != null) evnt(this, value);
                }
            }
        }

        [field: NonSerialized]
        public event DataEventHandler TagValueChanged;

        /// <summary>Name, id, data type and value as bytes (UTF-8 strings with their length in front).</summary>
        public byte[] ToByteArray(ESerializeType serializeType)
        {
            var bytes = new List<byte>();
            if (serializeType == ESerializeType.Full)
            {
                AddString(bytes, Name);
                bytes.AddRange(BitConverter.GetBytes(TagId));
                bytes.AddRange(BitConverter.GetBytes((int)Definition.DataType));
            }
            AddString(bytes, Convert.ToString(TagValue, System.Globalization.CultureInfo.InvariantCulture));
            return bytes.ToArray();
        }

        private static void AddString(List<byte> bytes, string s)
        {
            byte[] b = System.Text.Encoding.UTF8.GetBytes(s ?? string.Empty);
            bytes.AddRange(BitConverter.GetBytes(b.Length));
            bytes.AddRange(b);
        }

        public override string ToString()
        {
            return Name + "=" + TagValue;
        }
    }
}
