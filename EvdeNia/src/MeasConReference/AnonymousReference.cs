/*
 * Holds one numeric value together with a Limits pair and marks both with DataContract attributes
 * so they can be serialized. The copy constructor builds a new Limits from the source's limits
 * instead of assigning the source's Limits directly.
 */
using HealthCareDataModel;
using System.Runtime.Serialization;

namespace EvdeNia.MeasConReference
{
    /// <summary>
    /// Struct for serialization of anonymous types
    /// </summary>
    [DataContract]
    public struct AnonymousReference
    {
        private double _value;
        private Limits _lowHighValues;

        /// <summary>
        /// Both constructors chain to the parameterless struct constructor first, so every backing
        /// field is zero-initialized before the property setters run.
        /// </summary>
        public AnonymousReference(double value, Limits lowHighValues)
            : this()
        {
            Value = value;
            LowHighValues = lowHighValues;
        }

        public AnonymousReference(AnonymousReference other)
            : this()
        {
            Value = other.Value;
            // Constructs a new Limits from the other instance's limits instead of assigning the
            // same Limits.
            LowHighValues = new Limits(other.LowHighValues);
        }        

        [DataMember()]
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        [DataMember()]
        public Limits LowHighValues
        {
            get
            {
                return _lowHighValues;
            }
            set
            {
                _lowHighValues = value;
            }
        }
    }
}
