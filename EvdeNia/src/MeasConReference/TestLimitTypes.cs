/*
 * Records, for each of fifteen quality diagnostics, which kind of limit is applied when judging a
 * measurement. Every member is a serialized EnumTestLimitType. The default constructor and Clear
 * set all of them to Relative, while the copy constructor duplicates another instance field by
 * field so the two can then change separately.
 */
using System.Runtime.Serialization;


namespace EvdeNia.MeasConReference
{
    /// <summary>
    /// Holds one EnumTestLimitType per diagnostic, named after the value it governs. Only the kind
    /// of limit is stored here, not the limit values themselves.
    /// </summary>
    [DataContract]
    public class TestLimitTypes
    {
        [DataMember]
        public EnumTestLimitType Performance { get; set; }

        [DataMember]
        public EnumTestLimitType AgcLevel { get; set; }

        [DataMember]
        public EnumTestLimitType AgcLevelRatioAxialPaths { get; set; }

        [DataMember]
        public EnumTestLimitType AgcLevelRatioSwirlPaths { get; set; }

        [DataMember]
        public EnumTestLimitType AgcLevelRatioDirectPaths { get; set; }

        [DataMember]
        public EnumTestLimitType AgcLevelMismatch { get; set; }

        [DataMember]
        public EnumTestLimitType SignalNoiseRatio { get; set; }

        [DataMember]
        public EnumTestLimitType VogRatio { get; set; }

        [DataMember]
        public EnumTestLimitType AsymmetryFactor { get; set; }

        [DataMember]
        public EnumTestLimitType FlowProfileFactor { get; set; }

        [DataMember]
        public EnumTestLimitType SwirlAngle { get; set; }

        [DataMember]
        public EnumTestLimitType Turbulence { get; set; }

        [DataMember]
        public EnumTestLimitType VosDeviation { get; set; }

        [DataMember]
        public EnumTestLimitType VosAgainstVosAga10 { get; set; }

        [DataMember]
        public EnumTestLimitType RelativeTimingDifference { get; set; }

        /// <summary>
        /// Starts every diagnostic at Relative by delegating to Clear, so both paths share one list
        /// of defaults.
        /// </summary>
        public TestLimitTypes()
        {
            Clear();
        }

        /// <summary>
        /// Copies all fifteen modes one by one. A property added to the class must also be added
        /// here, or copies will leave it at the enum's default value, since this constructor does
        /// not call Clear.
        /// </summary>
        public TestLimitTypes(TestLimitTypes other)
        {
            Performance = other.Performance;
            AgcLevel = other.AgcLevel;
            AgcLevelRatioAxialPaths = other.AgcLevelRatioAxialPaths;
            AgcLevelRatioSwirlPaths = other.AgcLevelRatioSwirlPaths;
            AgcLevelRatioDirectPaths = other.AgcLevelRatioDirectPaths;
            AgcLevelMismatch = other.AgcLevelMismatch;
            SignalNoiseRatio = other.SignalNoiseRatio;
            VogRatio = other.VogRatio;
            AsymmetryFactor = other.AsymmetryFactor;
            FlowProfileFactor = other.FlowProfileFactor;
            SwirlAngle = other.SwirlAngle;
            Turbulence = other.Turbulence;
            VosDeviation = other.VosDeviation;
            VosAgainstVosAga10 = other.VosAgainstVosAga10;
            RelativeTimingDifference = other.RelativeTimingDifference;
        }

        /// <summary>
        /// Resets every mode to Relative. Each new property needs a line here too, otherwise the
        /// default constructor will leave it at the enum's default value.
        /// </summary>
        public void Clear()
        {
            Performance = EnumTestLimitType.Relative;
            AgcLevel = EnumTestLimitType.Relative;
            AgcLevelRatioAxialPaths = EnumTestLimitType.Relative;
            AgcLevelRatioSwirlPaths = EnumTestLimitType.Relative;
            AgcLevelRatioDirectPaths = EnumTestLimitType.Relative;
            AgcLevelMismatch = EnumTestLimitType.Relative;
            SignalNoiseRatio = EnumTestLimitType.Relative;
            VogRatio = EnumTestLimitType.Relative;
            AsymmetryFactor = EnumTestLimitType.Relative;
            FlowProfileFactor = EnumTestLimitType.Relative;
            SwirlAngle = EnumTestLimitType.Relative;
            Turbulence = EnumTestLimitType.Relative;
            VosDeviation = EnumTestLimitType.Relative;
            VosAgainstVosAga10 = EnumTestLimitType.Relative;
            RelativeTimingDifference = EnumTestLimitType.Relative;
        }
    }
}
