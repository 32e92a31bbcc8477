/*
 * Holds one timestamped snapshot of meter readings as plain settable numbers, with no methods or
 * validation.
 */
using System;

namespace PrireRia.Meters
{
    public class TagCollections
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// VOS and VOG each have one property for every index from 0 through 5, and SNR has an A
        /// and a B property for each index. Adding an index therefore means adding properties in
        /// every group.
        /// </summary>
        public double VOS0 { get; set; }
        public double VOS1 { get; set; }
        public double VOS2 { get; set; }
        public double VOS3 { get; set; }
        public double VOS4 { get; set; }
        public double VOS5 { get; set; }

        public double VOG0 { get; set; }
        public double VOG1 { get; set; }
        public double VOG2 { get; set; }
        public double VOG3 { get; set; }
        public double VOG4 { get; set; }
        public double VOG5 { get; set; }

        public double SNR0A { get; set; }
        public double SNR0B { get; set; }
        public double SNR1A { get; set; }
        public double SNR1B { get; set; }
        public double SNR2A { get; set; }
        public double SNR2B { get; set; }
        public double SNR3A { get; set; }
        public double SNR3B { get; set; }
        public double SNR4A { get; set; }
        public double SNR4B { get; set; }
        public double SNR5A { get; set; }
        public double SNR5B { get; set; }

        /// <summary>
        /// The averages and the performance value are stored as given, and nothing here derives
        /// them from the indexed values.
        /// </summary>
        public double AverageVOS { get; set; }
        public double AverageVOG { get; set; }

        public double FwdVolume { get; set; }
        public double RevVolume { get; set; }

        public double AveragePerformance { get; set; }
    }
}
