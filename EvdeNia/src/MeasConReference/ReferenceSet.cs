/*
 * Holds one meter type's reference data together with its per-diagnostic limit modes, as a
 * serializable set. The default constructor and Clear reset every member to a blank state. The
 * copy constructor builds a set from another one, and its limit modes can then be changed
 * independently.
 */
using System.Runtime.Serialization;


namespace EvdeNia.MeasConReference
{
    /// <summary>
    /// A CTS can hold multiple ReferenceSets. Each ReferenceSet represents a different
    /// MeterType. When a meter is measuring, the ReferenceSet for the current meter type
    /// is used to conduct the measurement and to calculate the DataQuality
    /// </summary>
    [DataContract]
    public class ReferenceSet
    {
        [DataMember]
        public int MeterType { get; set; }

        [DataMember]
        public string MeterSerialNumber { get; set; }

        [DataMember]
        public ReferenceData ReferenceData { get; set; }

        [DataMember]
        public TestLimitTypes TestLimitTypes { get; set; }

        public ReferenceSet()
        {
            Clear();
        }

        public ReferenceSet(ReferenceSet other)
        {
            ReferenceData = other.ReferenceData;
            // A fresh TestLimitTypes keeps edits to this set's modes from reaching the other set.
            TestLimitTypes = new TestLimitTypes(other.TestLimitTypes);
        }

        public void Clear()
        {
            MeterType = -1;
            MeterSerialNumber = string.Empty;
            ReferenceData = new ReferenceData();
            TestLimitTypes = new TestLimitTypes();
        }
    }
}
