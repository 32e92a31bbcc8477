/*
 * Holds a key/value pair together with a float Min/Max range, a live-value flag and a data-type
 * string, and is marked serializable. Equality compares only Key and Value, each with its own
 * Equals, and the hash uses Key alone, so equal entries always share a hash. Min, Max,
 * MultiLiveValue and DataType never affect equality.
 */
using System;

namespace PrireRia.Utils
{
    [System.Serializable]
    public class Entry<keyType, valueType>
    {
        public keyType Key;
        public valueType Value;
        public float Min;
        public float Max;
        public bool MultiLiveValue;
        public string DataType;

        public Entry()
        { }
        public Entry(keyType key, valueType value)
        {
            Key = key;
            Value = value;
        }
        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
        public static bool operator ==(Entry<keyType, valueType> lhs, Entry<keyType, valueType> rhs)
        {
            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
            {
                return ReferenceEquals(lhs, null) && ReferenceEquals(rhs, null);
            }
            return (lhs.Key.Equals(rhs.Key)) && lhs.Value.Equals(rhs.Value);
        }
        public static bool operator !=(Entry<keyType, valueType> lhs, Entry<keyType, valueType> rhs)
        {
            if (!ReferenceEquals(rhs, null) && !ReferenceEquals(lhs, null))
            {
                return !(lhs.Key.Equals(rhs.Key) && lhs.Value.Equals(rhs.Value));
            }
            // This line is reached only when one side or both sides are null: two nulls count as
            // equal, and one null against an entry counts as unequal.
            return !ReferenceEquals(rhs, null) || !ReferenceEquals(lhs, null);
        }
        public override bool Equals(object obj)
        {
            bool ret = false;
            Entry<keyType, valueType> entry = obj as Entry<keyType, valueType>;
            if (entry != null)
            {
                ret = this == entry;
            }
            return ret;
        }

    }
}
