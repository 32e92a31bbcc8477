/*
 * Enumerations for test limits, asymmetry factors, swirl angle pairs, flow profile factors and
 * reference set type, marked for data contract serialization. No EnumMember sets a Value, so each
 * member's name is the text written and read, and renaming a member changes the serialized form.
 */
using System.Runtime.Serialization;

namespace EvdeNia.MeasConReference
{
    [DataContract]
    public enum EnumTestLimitType
    {
        [EnumMember]
        Relative,
        [EnumMember]
        Absolute
    }
    [DataContract]
    public enum EnumAsymmetryFactorType
    {
        [EnumMember]
        Axial,
        [EnumMember]
        RightLeft,
        [EnumMember]
        TopBottom
    }
    [DataContract]
    public enum EnumSwirlAngleType
    {
        [EnumMember]
        OnePair,
        [EnumMember]
        TwoPairs
    }
    [DataContract]
    public enum EnumFlowProfileFactorType
    {
        [EnumMember]
        AxialSwirl,
        [EnumMember]
        OuterCenter,
        [EnumMember]
        SwirlOuter,
        [EnumMember]
        CenterSwirl
    }
    [DataContract]
    public enum EnumReferenceSetType
    {
        [EnumMember]
        PerSubTest,
        [EnumMember]
        PerTest
    }

}
