/*
 * Stores key/value pairs as a list of Entry objects, so the collection serializes as a list while
 * still offering dictionary-style access through a linear search. Add appends without checking
 * whether the key already exists. The indexer setter updates the first entry with that key or
 * appends a new one, and the getter reads the first match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PrireRia.Utils
{
    ///<summary>
    ///This Serializable class was written since the IDictionary interface is not serializable.
    ///</summary>
    [Serializable]
    public class SerializableHashtable<keyType, valueType> : List<Entry<keyType, valueType>>
    {
        public void Add(keyType key, valueType value)
        {
            Entry<keyType, valueType> newEntry = new Entry<keyType, valueType>(key, value);
            base.Add(newEntry);
        }

        public valueType this[keyType key]
        {
            get
            {
                Entry<keyType, valueType> oEntry = null;
                valueType vResult;
                vResult = default(valueType);
                // A missing key returns default(valueType); an exception thrown during the search,
                // such as from a null key inside an entry, is logged and also yields the default.
                try { oEntry = this.Cast<Entry<keyType, valueType>>().Where(e => e.Key.Equals(key)).FirstOrDefault(); }
                catch (Exception ex)
                {
                    Utils.WriteException(ex);
                }
                //If the item was in the hashtable, return it, else return the default value
                if (oEntry != null)
                {
                    vResult = oEntry.Value;
                }
                return vResult;
            }
            set
            {
                Entry<keyType, valueType> oEntry = this.Cast<Entry<keyType, valueType>>().Where(e => e.Key.Equals(key)).FirstOrDefault();

                //If the item was in the hashtable, update it, else add it
                if (oEntry != null)
                {
                    // The existing Entry is changed in place, so setting a known key keeps the
                    // list's order and length.
                    oEntry.Value = value;
                }
                else
                {
                    base.Add(new Entry<keyType, valueType>(key, value));
                }
            }
        }

        public bool Contains(keyType key)
        {
            bool bRes = false;
            int iCount = this.Cast<Entry<keyType, valueType>>().Where(e => e.Key.Equals(key)).Count();
            if (iCount > 0)
                bRes = true;
            return bRes;
        }

        /// <summary>
        /// Compares name to each key's ToString and keeps scanning after a hit, so with duplicate
        /// names the last matching index is returned; returns -1 when none match.
        /// </summary>
        public int GetIndexByName(string name)
        {
            int iRes = -1;
            for (int i = 0; i < this.Count; i++)
            {
                if (name == this[i].Key.ToString())
                    iRes = i;
            }
            return iRes;
        }
    }
}
