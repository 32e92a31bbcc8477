/*
 * Keeps one double threshold per meter diagnostic value in a data contract, so the whole set can
 * be serialized. The default constructor zeroes every value through Clear, and the copy
 * constructor copies another instance member by member. Three groups of values (flow profile
 * factors, asymmetry factors and swirl angles) can also be read and written through a selector
 * enum, so a caller can loop over a group instead of naming each property. A selector value that
 * no switch covers reads as 0 and is ignored when written.
 */
namespace EvdeNia.MeasConReference
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Only members marked DataMember are serialized. DataContractSerializer does not run
    /// constructors when it reads an instance back, so a member missing from the data keeps the
    /// double default of 0, which is also what Clear sets.
    /// </summary>
    [DataContract]
    public class LimitThresholds
    {

        [DataMember]
        public double AgcLevel { get; set; }

        [DataMember]
        public double AgcLevelMismatch { get; set; }

        [DataMember]
        public double AgcLevelRatioAxialPaths { get; set; }

        [DataMember]
        public double AgcLevelRatioSwirlPaths { get; set; }

        [DataMember]
        public double AgcLevelRatioDirectPaths { get; set; }

        /// <summary>
        /// The three asymmetry thresholds are also reached through GetAsymmetryFactor and
        /// SetAsymmetryFactor, so a renamed or added asymmetry property must be changed in both
        /// switches too.
        /// </summary>
        [DataMember]
        public double AsymmetryFactorAxial { get; set; }

        [DataMember]
        public double AsymmetryFactorRightLeft { get; set; }

        [DataMember]
        public double AsymmetryFactorTopBottom { get; set; }

        /// <summary>
        /// The four flow profile thresholds map one to one onto the EnumFlowProfileFactorType cases
        /// in GetFlowProfileFactor and SetFlowProfileFactor. Keep those switches in step with these
        /// properties.
        /// </summary>
        [DataMember]
        public double FlowProfileFactorAxialSwirl { get; set; }

        [DataMember]
        public double FlowProfileFactorOuterCenter { get; set; }

        [DataMember]
        public double FlowProfileFactorSwirlOuter { get; set; }

        [DataMember]
        public double FlowProfileFactorCenterSwirl { get; set; }

        [DataMember]
        public double Performance { get; set; }

        [DataMember]
        public double RelativeTimingDifference { get; set; }

        [DataMember]
        public double SignalNoiseRatio { get; set; }

        /// <summary>
        /// SwirlAngleOnePair and SwirlAngleTwoPairs are the two values that GetSwirlAngle and
        /// SetSwirlAngle select between.
        /// </summary>
        [DataMember]
        public double SwirlAngleOnePair { get; set; }

        [DataMember]
        public double SwirlAngleTwoPairs { get; set; }

        [DataMember]
        public double Turbulence { get; set; }

        [DataMember]
        public double VogRatioAxial { get; set; }

        [DataMember]
        public double VogRatioSwirl { get; set; }

        [DataMember]
        public double VosAgainstVosAga10 { get; set; }

        [DataMember]
        public double VosDeviation { get; set; }

        /// <summary>
        /// Starts from an all-zero set by calling Clear, so the defaults are defined in one place.
        /// </summary>
        public LimitThresholds()
        {
            Clear();
        }

        /// <summary>
        /// Copies every threshold from other. All values are doubles, so the new instance shares no
        /// state with the source, and a later edit to either leaves the other unchanged. A null
        /// other throws NullReferenceException on the first read. A property that is not assigned
        /// here stays 0 in copies, because this constructor does not call Clear.
        /// </summary>
        public LimitThresholds(LimitThresholds other)
        {
            AgcLevel = other.AgcLevel;
            AgcLevelMismatch = other.AgcLevelMismatch;
            AgcLevelRatioAxialPaths = other.AgcLevelRatioAxialPaths;
            AgcLevelRatioSwirlPaths = other.AgcLevelRatioSwirlPaths;
            AgcLevelRatioDirectPaths = other.AgcLevelRatioDirectPaths;
            AsymmetryFactorAxial = other.AsymmetryFactorAxial;
            AsymmetryFactorRightLeft = other.AsymmetryFactorRightLeft;
            AsymmetryFactorTopBottom = other.AsymmetryFactorTopBottom;
            FlowProfileFactorAxialSwirl = other.FlowProfileFactorAxialSwirl;
            FlowProfileFactorOuterCenter = other.FlowProfileFactorOuterCenter;
            FlowProfileFactorSwirlOuter = other.FlowProfileFactorSwirlOuter;
            FlowProfileFactorCenterSwirl = other.FlowProfileFactorCenterSwirl;
            Performance = other.Performance;
            RelativeTimingDifference = other.RelativeTimingDifference;
            SignalNoiseRatio = other.SignalNoiseRatio;
            SwirlAngleOnePair = other.SwirlAngleOnePair;
            SwirlAngleTwoPairs = other.SwirlAngleTwoPairs;
            Turbulence = other.Turbulence;
            VogRatioAxial = other.VogRatioAxial;
            VogRatioSwirl = other.VogRatioSwirl;
            VosAgainstVosAga10 = other.VosAgainstVosAga10;
            VosDeviation = other.VosDeviation;
        }

        /// <summary>
        /// Sets all 22 thresholds back to 0. After this, every getter below returns 0 for any
        /// selector, which is the same value as its default branch.
        /// </summary>
        public void Clear()
        {
            AgcLevel = 0;
            AgcLevelMismatch = 0;
            AgcLevelRatioAxialPaths = 0;
            AgcLevelRatioSwirlPaths = 0;
            AgcLevelRatioDirectPaths = 0;
            AsymmetryFactorAxial = 0;
            AsymmetryFactorRightLeft = 0;
            AsymmetryFactorTopBottom = 0;
            FlowProfileFactorAxialSwirl = 0;
            FlowProfileFactorOuterCenter = 0;
            FlowProfileFactorSwirlOuter = 0;
            FlowProfileFactorCenterSwirl = 0;
            Performance = 0;
            RelativeTimingDifference = 0;
            SignalNoiseRatio = 0;
            SwirlAngleOnePair = 0;
            SwirlAngleTwoPairs = 0;
            Turbulence = 0;
            VogRatioAxial = 0;
            VogRatioSwirl = 0;
            VosAgainstVosAga10 = 0;
            VosDeviation = 0;
        }

        /// <summary>
        /// Maps the selector to its property. An unmatched selector value returns 0, so a caller
        /// cannot tell an unknown type from a cleared threshold. For example, after new
        /// LimitThresholds(), GetFlowProfileFactor(EnumFlowProfileFactorType.CenterSwirl) returns
        /// 0, and so does a value that matches no case.
        /// </summary>
        public double GetFlowProfileFactor(EnumFlowProfileFactorType flowProfileFactorType)
        {
            switch (flowProfileFactorType)
            {
                case EnumFlowProfileFactorType.AxialSwirl:
                    return FlowProfileFactorAxialSwirl;
                case EnumFlowProfileFactorType.OuterCenter:
                    return FlowProfileFactorOuterCenter;
                case EnumFlowProfileFactorType.SwirlOuter:
                    return FlowProfileFactorSwirlOuter;
                case EnumFlowProfileFactorType.CenterSwirl:
                    return FlowProfileFactorCenterSwirl;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Writes referenceDeviation into the property that the selector names. A selector value
        /// that matches no case falls out of the switch, nothing changes and no error is raised.
        /// </summary>
        public void SetFlowProfileFactor(EnumFlowProfileFactorType flowProfileFactorType, double referenceDeviation)
        {
            switch (flowProfileFactorType)
            {
                case EnumFlowProfileFactorType.AxialSwirl:
                    FlowProfileFactorAxialSwirl = referenceDeviation;
                    break;
                case EnumFlowProfileFactorType.OuterCenter:
                    FlowProfileFactorOuterCenter = referenceDeviation;
                    break;
                case EnumFlowProfileFactorType.SwirlOuter:
                    FlowProfileFactorSwirlOuter = referenceDeviation;
                    break;
                case EnumFlowProfileFactorType.CenterSwirl:
                    FlowProfileFactorCenterSwirl = referenceDeviation;
                    break;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetFlowProfileFactor for the three asymmetry thresholds and
        /// returns 0 for any other selector value.
        /// </summary>
        public double GetAsymmetryFactor(EnumAsymmetryFactorType asymmetryFactorType)
        {
            switch (asymmetryFactorType)
            {
                case EnumAsymmetryFactorType.Axial:
                    return AsymmetryFactorAxial;
                case EnumAsymmetryFactorType.RightLeft:
                    return AsymmetryFactorRightLeft;
                case EnumAsymmetryFactorType.TopBottom:
                    return AsymmetryFactorTopBottom;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Stores referenceDeviation for Axial, RightLeft or TopBottom. Any other selector value
        /// leaves the object untouched.
        /// </summary>
        public void SetAsymmetryFactor(EnumAsymmetryFactorType asymmetryFactorType, double referenceDeviation)
        {
            switch (asymmetryFactorType)
            {
                case EnumAsymmetryFactorType.Axial:
                    AsymmetryFactorAxial = referenceDeviation;
                    break;
                case EnumAsymmetryFactorType.RightLeft:
                    AsymmetryFactorRightLeft = referenceDeviation;
                    break;
                case EnumAsymmetryFactorType.TopBottom:
                    AsymmetryFactorTopBottom = referenceDeviation;
                    break;
            }
        }

        /// <summary>
        /// Returns SwirlAngleOnePair or SwirlAngleTwoPairs. Any other selector value yields 0.
        /// </summary>
        public double GetSwirlAngle(EnumSwirlAngleType swirlAngleType)
        {
            switch (swirlAngleType)
            {
                case EnumSwirlAngleType.OnePair:
                    return SwirlAngleOnePair;
                case EnumSwirlAngleType.TwoPairs:
                    return SwirlAngleTwoPairs;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Writes only the two swirl angle thresholds. An unmatched selector is ignored without an
        /// error.
        /// </summary>
        public void SetSwirlAngle(EnumSwirlAngleType swirlAngleType, double referenceDeviation)
        {
            switch (swirlAngleType)
            {
                case EnumSwirlAngleType.OnePair:
                    SwirlAngleOnePair = referenceDeviation;
                    break;
                case EnumSwirlAngleType.TwoPairs:
                    SwirlAngleTwoPairs = referenceDeviation;
                    break;
            }
        }
    }
}
