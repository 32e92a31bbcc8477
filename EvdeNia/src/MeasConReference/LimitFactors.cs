/*
 * Holds a Limits value for each diagnostic value. The member names and selector methods match
 * those of the threshold class, so the two can be used side by side. The default constructor fills
 * every member with its own Limits(1, 1, 1, 1) through Clear. The copy constructor builds a new
 * Limits from each member of the source. Getters for the flow profile, asymmetry and swirl angle
 * groups return the stored Limits for a known selector and a freshly built all-NaN Limits
 * otherwise. Setters store what they are given and ignore unknown selectors.
 */
namespace EvdeNia.MeasConReference
{
    using System.Runtime.Serialization;

    /// <summary>
    /// DataContractSerializer skips constructors when reading, so a member absent from the
    /// serialized data keeps the default of its type, not the Limits(1, 1, 1, 1) that Clear would
    /// give it.
    /// </summary>
    [DataContract]
    public class LimitFactors
    {
        [DataMember]
        public Limits AgcLevel { get; set; }

        [DataMember]
        public Limits AgcLevelMismatch { get; set; }

        [DataMember]
        public Limits AgcLevelRatioAxialPaths { get; set; }

        [DataMember]
        public Limits AgcLevelRatioSwirlPaths { get; set; }

        [DataMember]
        public Limits AgcLevelRatioDirectPaths { get; set; }

        /// <summary>
        /// The asymmetry members from here, the flow profile members and the two swirl angle
        /// members are the ones the selector methods read and write. Each switch must list every
        /// member of its group.
        /// </summary>
        [DataMember]
        public Limits AsymmetryFactorAxial { get; set; }

        [DataMember]
        public Limits AsymmetryFactorRightLeft { get; set; }

        [DataMember]
        public Limits AsymmetryFactorTopBottom { get; set; }

        [DataMember]
        public Limits FlowProfileFactorAxialSwirl { get; set; }

        [DataMember]
        public Limits FlowProfileFactorOuterCenter { get; set; }

        [DataMember]
        public Limits FlowProfileFactorSwirlOuter { get; set; }

        [DataMember]
        public Limits FlowProfileFactorCenterSwirl { get; set; }

        [DataMember]
        public Limits Performance { get; set; }

        [DataMember]
        public Limits RelativeTimingDifference { get; set; }

        [DataMember]
        public Limits SignalNoiseRatio { get; set; }

        [DataMember]
        public Limits SwirlAngleOnePair { get; set; }

        [DataMember]
        public Limits SwirlAngleTwoPairs { get; set; }

        [DataMember]
        public Limits Turbulence { get; set; }

        [DataMember]
        public Limits VogRatioAxial { get; set; }

        [DataMember]
        public Limits VogRatioSwirl { get; set; }

        [DataMember]
        public Limits VosAgainstVosAga10 { get; set; }

        [DataMember]
        public Limits VosDeviation { get; set; }

        /// <summary>
        /// Calls Clear, so every member of a new instance holds a Limits built there.
        /// </summary>
        public LimitFactors()
        {
            Clear();
        }

        /// <summary>
        /// Builds each member as new Limits(other.X) instead of assigning other.X, so the two
        /// instances never share a Limits instance. How deeply the values inside are copied depends
        /// on the Limits constructor. A null other throws NullReferenceException on the first
        /// member read.
        /// </summary>
        public LimitFactors(LimitFactors other)
        {
            AgcLevel = new Limits(other.AgcLevel);
            AgcLevelMismatch = new Limits(other.AgcLevelMismatch);
            AgcLevelRatioAxialPaths = new Limits(other.AgcLevelRatioAxialPaths);
            AgcLevelRatioSwirlPaths = new Limits(other.AgcLevelRatioSwirlPaths);
            AgcLevelRatioDirectPaths = new Limits(other.AgcLevelRatioDirectPaths);
            AsymmetryFactorAxial = new Limits(other.AsymmetryFactorAxial);
            AsymmetryFactorRightLeft = new Limits(other.AsymmetryFactorRightLeft);
            AsymmetryFactorTopBottom = new Limits(other.AsymmetryFactorTopBottom);
            FlowProfileFactorAxialSwirl = new Limits(other.FlowProfileFactorAxialSwirl);
            FlowProfileFactorOuterCenter = new Limits(other.FlowProfileFactorOuterCenter);
            FlowProfileFactorSwirlOuter = new Limits(other.FlowProfileFactorSwirlOuter);
            FlowProfileFactorCenterSwirl = new Limits(other.FlowProfileFactorCenterSwirl);
            Performance = new Limits(other.Performance);
            RelativeTimingDifference = new Limits(other.RelativeTimingDifference);
            SignalNoiseRatio = new Limits(other.SignalNoiseRatio);
            SwirlAngleOnePair = new Limits(other.SwirlAngleOnePair);
            SwirlAngleTwoPairs = new Limits(other.SwirlAngleTwoPairs);
            Turbulence = new Limits(other.Turbulence);
            VogRatioAxial = new Limits(other.VogRatioAxial);
            VogRatioSwirl = new Limits(other.VogRatioSwirl);
            VosAgainstVosAga10 = new Limits(other.VosAgainstVosAga10);
            VosDeviation = new Limits(other.VosDeviation);
        }

        /// <summary>
        /// Resets every member to a separately built Limits(1, 1, 1, 1), so no two members share
        /// one Limits instance. The default constructor also runs this.
        /// </summary>
        public void Clear()
        {
            AgcLevel = new Limits(1, 1, 1, 1);
            AgcLevelMismatch = new Limits(1, 1, 1, 1);
            AgcLevelRatioAxialPaths = new Limits(1, 1, 1, 1);
            AgcLevelRatioSwirlPaths = new Limits(1, 1, 1, 1);
            AgcLevelRatioDirectPaths = new Limits(1, 1, 1, 1);
            AsymmetryFactorAxial = new Limits(1, 1, 1, 1);
            AsymmetryFactorRightLeft = new Limits(1, 1, 1, 1);
            AsymmetryFactorTopBottom = new Limits(1, 1, 1, 1);
            FlowProfileFactorAxialSwirl = new Limits(1, 1, 1, 1);
            FlowProfileFactorOuterCenter = new Limits(1, 1, 1, 1);
            FlowProfileFactorSwirlOuter = new Limits(1, 1, 1, 1);
            FlowProfileFactorCenterSwirl = new Limits(1, 1, 1, 1);
            Performance = new Limits(1, 1, 1, 1);
            RelativeTimingDifference = new Limits(1, 1, 1, 1);
            SignalNoiseRatio = new Limits(1, 1, 1, 1);
            SwirlAngleOnePair = new Limits(1, 1, 1, 1);
            SwirlAngleTwoPairs = new Limits(1, 1, 1, 1);
            Turbulence = new Limits(1, 1, 1, 1);
            VogRatioAxial = new Limits(1, 1, 1, 1);
            VogRatioSwirl = new Limits(1, 1, 1, 1);
            VosAgainstVosAga10 = new Limits(1, 1, 1, 1);
            VosDeviation = new Limits(1, 1, 1, 1);
        }

        /// <summary>
        /// For a matched selector, returns the stored member directly without building a new
        /// Limits. For any other selector value, each call builds a fresh Limits from four
        /// double.NaN arguments. This differs from the 0 that the threshold getter returns in the
        /// same case.
        /// </summary>
        public Limits GetFlowProfileFactor(EnumFlowProfileFactorType flowProfileFactorType)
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
                    return new Limits(double.NaN, double.NaN, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Assigns limitFactors directly, without building a new Limits and without a null check,
        /// so a null argument is stored as it is. Unmatched selector values fall through the switch
        /// and change nothing.
        /// </summary>
        public void SetFlowProfileFactor(EnumFlowProfileFactorType flowProfileFactorType, Limits limitFactors)
        {
            switch (flowProfileFactorType)
            {
                case EnumFlowProfileFactorType.AxialSwirl:
                    FlowProfileFactorAxialSwirl = limitFactors;
                    break;
                case EnumFlowProfileFactorType.OuterCenter:
                    FlowProfileFactorOuterCenter = limitFactors;
                    break;
                case EnumFlowProfileFactorType.SwirlOuter:
                    FlowProfileFactorSwirlOuter = limitFactors;
                    break;
                case EnumFlowProfileFactorType.CenterSwirl:
                    FlowProfileFactorCenterSwirl = limitFactors;
                    break;
            }
        }

        /// <summary>
        /// Returns AsymmetryFactorAxial, AsymmetryFactorRightLeft or AsymmetryFactorTopBottom as
        /// stored. For any other selector value, returns a freshly built all-NaN Limits.
        /// </summary>
        public Limits GetAsymmetryFactor(EnumAsymmetryFactorType asymmetryFactorType)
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
                    return new Limits(double.NaN, double.NaN, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Assigns limitFactors to one of the three asymmetry members without a null check. Other
        /// selector values are ignored.
        /// </summary>
        public void SetAsymmetryFactor(EnumAsymmetryFactorType asymmetryFactorType, Limits limitFactors)
        {
            switch (asymmetryFactorType)
            {
                case EnumAsymmetryFactorType.Axial:
                    AsymmetryFactorAxial = limitFactors;
                    break;
                case EnumAsymmetryFactorType.RightLeft:
                    AsymmetryFactorRightLeft = limitFactors;
                    break;
                case EnumAsymmetryFactorType.TopBottom:
                    AsymmetryFactorTopBottom = limitFactors;
                    break;
            }
        }

        /// <summary>
        /// Picks between SwirlAngleOnePair and SwirlAngleTwoPairs. Every other selector value gets
        /// a new Limits built from four double.NaN arguments.
        /// </summary>
        public Limits GetSwirlAngle(EnumSwirlAngleType swirlAngleType)
        {
            switch (swirlAngleType)
            {
                case EnumSwirlAngleType.OnePair:
                    return SwirlAngleOnePair;
                case EnumSwirlAngleType.TwoPairs:
                    return SwirlAngleTwoPairs;
                default:
                    return new Limits(double.NaN, double.NaN, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Replaces the chosen swirl angle member with limitFactors. An unmatched selector leaves
        /// both members unchanged.
        /// </summary>
        public void SetSwirlAngle(EnumSwirlAngleType swirlAngleType, Limits limitFactors)
        {
            switch (swirlAngleType)
            {
                case EnumSwirlAngleType.OnePair:
                    SwirlAngleOnePair = limitFactors;
                    break;
                case EnumSwirlAngleType.TwoPairs:
                    SwirlAngleTwoPairs = limitFactors;
                    break;
            }
        }
    }
}
