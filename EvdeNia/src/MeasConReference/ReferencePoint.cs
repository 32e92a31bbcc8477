/*
 * Holds a set of reference values, each an AnonymousReference built from one double and a Limits
 * of four doubles, and makes them serializable through the DataContract attributes. Single values
 * sit in named properties, while the per-path values sit in ten arrays whose length comes from
 * NumberOfPaths. The constructors set NumberOfPaths first and then call Clear, which builds every
 * property and array from that count; the copy constructor instead copies each entry from another
 * instance. The paired Get/Set methods map an enum value or a small integer index onto one of the
 * named properties, so callers can loop over related values instead of naming each property.
 */
using System.Runtime.Serialization;

namespace EvdeNia.MeasConReference
{
    /// <summary>
    /// The class is a plain property bag with lookup helpers. It never checks that the array
    /// lengths match NumberOfPaths after construction, so code that replaces an array through its
    /// setter must keep them consistent itself. With DataContractSerializer no constructor runs
    /// during deserialization, so a deserialized instance holds only what the serialized data
    /// supplied.
    /// </summary>
    [DataContract]
    public class ReferencePoint
    {
        /// <summary>
        /// Sets the length of every per-path array when Clear or the copy constructor runs.
        /// Changing it later through the setter does not resize the existing arrays; call Clear
        /// afterwards to rebuild them at the new length, which also resets every value to zero.
        /// </summary>
        [DataMember]
        public int NumberOfPaths { get; set; }

        /// <summary>
        /// Vog is a plain double rather than an AnonymousReference, so it has no limits attached.
        /// Clear resets it to 0.0 and the copy constructor copies it by value.
        /// </summary>
        [DataMember]
        public double Vog { get; set; }

        /// <summary>
        /// The properties from here through SwirlAngleTwoPairs are single values. Besides direct
        /// access, the flow profile, asymmetry and swirl angle groups can also be reached through
        /// the enum-keyed Get/Set methods further down.
        /// </summary>
        [DataMember]
        public AnonymousReference VosAgainstVosAga10 { get; set; }

        [DataMember]
        public AnonymousReference PerformanceAverage { get; set; }

        [DataMember]
        public AnonymousReference FlowProfileFactorAxialSwirl { get; set; }

        [DataMember]
        public AnonymousReference FlowProfileFactorOuterCenter { get; set; }

        [DataMember]
        public AnonymousReference FlowProfileFactorSwirlOuter { get; set; }

        [DataMember]
        public AnonymousReference FlowProfileFactorCenterSwirl { get; set; }

        [DataMember]
        public AnonymousReference AsymmetryFactorAxial { get; set; }

        [DataMember]
        public AnonymousReference AsymmetryFactorRightLeft { get; set; }

        [DataMember]
        public AnonymousReference AsymmetryFactorTopBottom { get; set; }

        [DataMember]
        public AnonymousReference SwirlAngleOnePair { get; set; }

        [DataMember]
        public AnonymousReference SwirlAngleTwoPairs { get; set; }

        /// <summary>
        /// The AgcLevelRatio properties come in fixed-size groups that the index-based Get/Set
        /// methods reach in letter order. The axial groups have three entries (suffix a to c, index
        /// 0 to 2). The swirl and direct groups have six entries (suffix a to f, index 0 to 5).
        /// Their count does not depend on NumberOfPaths.
        /// </summary>
        [DataMember]
        public AnonymousReference AgcLevelRatioAxialPathsAa { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioAxialPathsAb { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioAxialPathsAc { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioAxialPathsBa { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioAxialPathsBb { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioAxialPathsBc { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsAa { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsAb { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsAc { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsAd { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsAe { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsAf { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsBa { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsBb { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsBc { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsBd { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsBe { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioSwirlPathsBf { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsAa { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsAb { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsAc { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsAd { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsAe { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsAf { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsBa { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsBb { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsBc { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsBd { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsBe { get; set; }

        [DataMember]
        public AnonymousReference AgcLevelRatioDirectPathsBf { get; set; }

        /// <summary>
        /// The ten array properties from here on hold one entry per path. Clear and the copy
        /// constructor allocate each of them with length NumberOfPaths and fill every slot. A
        /// caller that assigns a shorter array breaks the copy constructor of any later copy,
        /// because that constructor reads indexes up to NumberOfPaths - 1.
        /// </summary>
        [DataMember]
        public AnonymousReference[] VosDeviation { get; set; }

        [DataMember]
        public AnonymousReference[] VogRatio { get; set; }

        [DataMember]
        public AnonymousReference[] Performance { get; set; }

        [DataMember]
        public AnonymousReference[] Turbulence { get; set; }

        [DataMember]
        public AnonymousReference[] RelativeTimingDifference { get; set; }

        [DataMember]
        public AnonymousReference[] AgcLevelA { get; set; }

        [DataMember]
        public AnonymousReference[] AgcLevelB { get; set; }

        [DataMember]
        public AnonymousReference[] SignalNoiseRatioA { get; set; }

        [DataMember]
        public AnonymousReference[] SignalNoiseRatioB { get; set; }

        [DataMember]
        public AnonymousReference[] AgcLevelMismatch { get; set; }

        /// <summary>
        /// Builds a point with no paths. Clear still creates every single-value property, but all
        /// per-path arrays have length zero.
        /// </summary>
        public ReferencePoint()
        {
            // NumberOfPaths must be set before Clear runs, because Clear reads it to size the
            // arrays.
            NumberOfPaths = 0;
            Clear();
        }

        /// <summary>
        /// Builds a point with numberOfPaths per-path slots, all zeroed by Clear. For example,
        /// numberOfPaths = 4 gives ten arrays of four zeroed entries each. A negative count makes
        /// the array allocation in Clear throw OverflowException, and zero behaves like the default
        /// constructor.
        /// </summary>
        public ReferencePoint(int numberOfPaths)
        {
            // Assigned before Clear for the same reason as in the default constructor: Clear sizes
            // the arrays from this value.
            NumberOfPaths = numberOfPaths;
            Clear();
        }

        /// <summary>
        /// Builds a copy of other in which every AnonymousReference slot holds a new object made by
        /// the AnonymousReference copy constructor, so reassigning a property on one instance never
        /// affects the other. other must not be null, and each of its ten arrays must have at least
        /// other.NumberOfPaths entries, otherwise indexing throws. Entries beyond that count in
        /// other's arrays are not copied.
        /// </summary>
        public ReferencePoint(ReferencePoint other)
        {
            // The copy takes other's path count, and the arrays below are sized from this copied
            // value rather than from the lengths of other's arrays.
            NumberOfPaths = other.NumberOfPaths;

            Vog = other.Vog;
            // Every single-value property goes through the AnonymousReference copy constructor
            // rather than sharing other's object, so a later Set call or property assignment on
            // either instance leaves the other unchanged.
            VosAgainstVosAga10 = new AnonymousReference(other.VosAgainstVosAga10);
            PerformanceAverage = new AnonymousReference(other.PerformanceAverage);
            FlowProfileFactorAxialSwirl = new AnonymousReference(other.FlowProfileFactorAxialSwirl);
            FlowProfileFactorOuterCenter = new AnonymousReference(other.FlowProfileFactorOuterCenter);
            FlowProfileFactorSwirlOuter = new AnonymousReference(other.FlowProfileFactorSwirlOuter);
            FlowProfileFactorCenterSwirl = new AnonymousReference(other.FlowProfileFactorCenterSwirl);
            AsymmetryFactorAxial = new AnonymousReference(other.AsymmetryFactorAxial);
            AsymmetryFactorRightLeft = new AnonymousReference(other.AsymmetryFactorRightLeft);
            AsymmetryFactorTopBottom = new AnonymousReference(other.AsymmetryFactorTopBottom);
            SwirlAngleOnePair = new AnonymousReference(other.SwirlAngleOnePair);
            SwirlAngleTwoPairs = new AnonymousReference(other.SwirlAngleTwoPairs);
            AgcLevelRatioAxialPathsAa = new AnonymousReference(other.AgcLevelRatioAxialPathsAa);
            AgcLevelRatioAxialPathsAb = new AnonymousReference(other.AgcLevelRatioAxialPathsAb);
            AgcLevelRatioAxialPathsAc = new AnonymousReference(other.AgcLevelRatioAxialPathsAc);
            AgcLevelRatioAxialPathsBa = new AnonymousReference(other.AgcLevelRatioAxialPathsBa);
            AgcLevelRatioAxialPathsBb = new AnonymousReference(other.AgcLevelRatioAxialPathsBb);
            AgcLevelRatioAxialPathsBc = new AnonymousReference(other.AgcLevelRatioAxialPathsBc);
            AgcLevelRatioSwirlPathsAa = new AnonymousReference(other.AgcLevelRatioSwirlPathsAa);
            AgcLevelRatioSwirlPathsAb = new AnonymousReference(other.AgcLevelRatioSwirlPathsAb);
            AgcLevelRatioSwirlPathsAc = new AnonymousReference(other.AgcLevelRatioSwirlPathsAc);
            AgcLevelRatioSwirlPathsAd = new AnonymousReference(other.AgcLevelRatioSwirlPathsAd);
            AgcLevelRatioSwirlPathsAe = new AnonymousReference(other.AgcLevelRatioSwirlPathsAe);
            AgcLevelRatioSwirlPathsAf = new AnonymousReference(other.AgcLevelRatioSwirlPathsAf);
            AgcLevelRatioSwirlPathsBa = new AnonymousReference(other.AgcLevelRatioSwirlPathsBa);
            AgcLevelRatioSwirlPathsBb = new AnonymousReference(other.AgcLevelRatioSwirlPathsBb);
            AgcLevelRatioSwirlPathsBc = new AnonymousReference(other.AgcLevelRatioSwirlPathsBc);
            AgcLevelRatioSwirlPathsBd = new AnonymousReference(other.AgcLevelRatioSwirlPathsBd);
            AgcLevelRatioSwirlPathsBe = new AnonymousReference(other.AgcLevelRatioSwirlPathsBe);
            AgcLevelRatioSwirlPathsBf = new AnonymousReference(other.AgcLevelRatioSwirlPathsBf);
            AgcLevelRatioDirectPathsAa = new AnonymousReference(other.AgcLevelRatioDirectPathsAa);
            AgcLevelRatioDirectPathsAb = new AnonymousReference(other.AgcLevelRatioDirectPathsAb);
            AgcLevelRatioDirectPathsAc = new AnonymousReference(other.AgcLevelRatioDirectPathsAc);
            AgcLevelRatioDirectPathsAd = new AnonymousReference(other.AgcLevelRatioDirectPathsAd);
            AgcLevelRatioDirectPathsAe = new AnonymousReference(other.AgcLevelRatioDirectPathsAe);
            AgcLevelRatioDirectPathsAf = new AnonymousReference(other.AgcLevelRatioDirectPathsAf);
            AgcLevelRatioDirectPathsBa = new AnonymousReference(other.AgcLevelRatioDirectPathsBa);
            AgcLevelRatioDirectPathsBb = new AnonymousReference(other.AgcLevelRatioDirectPathsBb);
            AgcLevelRatioDirectPathsBc = new AnonymousReference(other.AgcLevelRatioDirectPathsBc);
            AgcLevelRatioDirectPathsBd = new AnonymousReference(other.AgcLevelRatioDirectPathsBd);
            AgcLevelRatioDirectPathsBe = new AnonymousReference(other.AgcLevelRatioDirectPathsBe);
            AgcLevelRatioDirectPathsBf = new AnonymousReference(other.AgcLevelRatioDirectPathsBf);

            // The arrays are allocated fresh instead of being cloned from other, so the copy
            // always has exactly NumberOfPaths slots per array. For example, if
            // other.NumberOfPaths is 2 but its VosDeviation holds 3 entries, the copy keeps only
            // entries 0 and 1.
            VosDeviation = new AnonymousReference[NumberOfPaths];
            VogRatio = new AnonymousReference[NumberOfPaths];
            Performance = new AnonymousReference[NumberOfPaths];
            Turbulence = new AnonymousReference[NumberOfPaths];
            RelativeTimingDifference = new AnonymousReference[NumberOfPaths];
            AgcLevelA = new AnonymousReference[NumberOfPaths];
            AgcLevelB = new AnonymousReference[NumberOfPaths];
            SignalNoiseRatioA = new AnonymousReference[NumberOfPaths];
            SignalNoiseRatioB = new AnonymousReference[NumberOfPaths];
            AgcLevelMismatch = new AnonymousReference[NumberOfPaths];

            // One pass fills the same index in all ten arrays. Every source array must therefore
            // have at least NumberOfPaths entries, or the first short array throws
            // IndexOutOfRangeException partway through construction.
            for (int i = 0; i < NumberOfPaths; i++)
            {
                // Each element gets its own new AnonymousReference, so the two instances share no
                // array elements.
                VosDeviation[i] = new AnonymousReference(other.VosDeviation[i]);
                VogRatio[i] = new AnonymousReference(other.VogRatio[i]);
                Performance[i] = new AnonymousReference(other.Performance[i]);
                Turbulence[i] = new AnonymousReference(other.Turbulence[i]);
                RelativeTimingDifference[i] = new AnonymousReference(other.RelativeTimingDifference[i]);
                AgcLevelA[i] = new AnonymousReference(other.AgcLevelA[i]);
                AgcLevelB[i] = new AnonymousReference(other.AgcLevelB[i]);
                SignalNoiseRatioA[i] = new AnonymousReference(other.SignalNoiseRatioA[i]);
                SignalNoiseRatioB[i] = new AnonymousReference(other.SignalNoiseRatioB[i]);
                AgcLevelMismatch[i] = new AnonymousReference(other.AgcLevelMismatch[i]);
            }
        }

        /// <summary>
        /// Resets every value to 0.0 with Limits(0.0, 0.0, 0.0, 0.0) and reallocates the per-path
        /// arrays at the current NumberOfPaths. It leaves NumberOfPaths itself unchanged. Because
        /// it assigns new objects instead of changing the old ones, any AnonymousReference a caller
        /// got earlier from a getter keeps its previous value and no longer belongs to this point.
        /// </summary>
        public void Clear()
        {
            Vog = 0.0;
            // Each property gets its own new AnonymousReference and Limits instead of one shared
            // zero object, so later changes to one entry cannot leak into another.
            VosAgainstVosAga10 = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            PerformanceAverage = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            FlowProfileFactorAxialSwirl = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            FlowProfileFactorOuterCenter = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            FlowProfileFactorSwirlOuter = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            FlowProfileFactorCenterSwirl = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AsymmetryFactorAxial = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AsymmetryFactorRightLeft = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AsymmetryFactorTopBottom = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            SwirlAngleOnePair = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            SwirlAngleTwoPairs = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioAxialPathsAa = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioAxialPathsAb = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioAxialPathsAc = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioAxialPathsBa = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioAxialPathsBb = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioAxialPathsBc = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsAa = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsAb = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsAc = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsAd = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsAe = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsAf = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsBa = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsBb = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsBc = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsBd = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsBe = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioSwirlPathsBf = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsAa = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsAb = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsAc = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsAd = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsAe = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsAf = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsBa = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsBb = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsBc = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsBd = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsBe = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            AgcLevelRatioDirectPathsBf = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));

            // The arrays are replaced, not cleared in place, so this also resizes them whenever
            // NumberOfPaths has changed since they were last built. For example, after setting
            // NumberOfPaths from 2 to 5, calling Clear yields arrays of length 5.
            VosDeviation = new AnonymousReference[NumberOfPaths];
            VogRatio = new AnonymousReference[NumberOfPaths];
            Performance = new AnonymousReference[NumberOfPaths];
            Turbulence = new AnonymousReference[NumberOfPaths];
            RelativeTimingDifference = new AnonymousReference[NumberOfPaths];
            AgcLevelA = new AnonymousReference[NumberOfPaths];
            AgcLevelB = new AnonymousReference[NumberOfPaths];
            SignalNoiseRatioA = new AnonymousReference[NumberOfPaths];
            SignalNoiseRatioB = new AnonymousReference[NumberOfPaths];
            AgcLevelMismatch = new AnonymousReference[NumberOfPaths];

            // Fills every slot so that no array element is left null. The copy constructor depends
            // on this, because it passes every element to the AnonymousReference copy constructor.
            // When NumberOfPaths is zero the loop body never runs.
            for (int i = 0; i < NumberOfPaths; i++)
            {
                VosDeviation[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                VogRatio[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                Performance[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                Turbulence[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                RelativeTimingDifference[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                AgcLevelA[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                AgcLevelB[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                SignalNoiseRatioA[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                SignalNoiseRatioB[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
                AgcLevelMismatch[i] = new AnonymousReference(0.0, new Limits(0.0, 0.0, 0.0, 0.0));
            }
        }

        /// <summary>
        /// Returns the stored flow profile factor object for the given enum value, not a copy, so
        /// changes made through the returned object show up in this point. Any enum value outside
        /// the four handled cases, including an undefined integer cast to the enum, falls to the
        /// default branch.
        /// </summary>
        public AnonymousReference GetFlowProfileFactor(EnumFlowProfileFactorType flowProfileFactorType)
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
                    // An unmatched key yields a new object whose value and all four limits are
                    // NaN. It is not stored anywhere, so writing to it does not change this point,
                    // and any comparison against its NaN values evaluates to false.
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Stores the given object itself, without copying it, in the property chosen by the enum
        /// value, so the caller and this point then share it. Enum values outside the four handled
        /// cases are ignored without any error.
        /// </summary>
        public void SetFlowProfileFactor(EnumFlowProfileFactorType flowProfileFactorType, AnonymousReference anonymousReference)
        {
            switch (flowProfileFactorType)
            {
                case EnumFlowProfileFactorType.AxialSwirl:
                    FlowProfileFactorAxialSwirl = anonymousReference;
                    break;

                case EnumFlowProfileFactorType.OuterCenter:
                    FlowProfileFactorOuterCenter = anonymousReference;
                    break;

                case EnumFlowProfileFactorType.SwirlOuter:
                    FlowProfileFactorSwirlOuter = anonymousReference;
                    break;

                case EnumFlowProfileFactorType.CenterSwirl:
                    FlowProfileFactorCenterSwirl = anonymousReference;
                    break;

                default:
                    // An unmatched type leaves every property untouched, which is the counterpart
                    // of the getter's NaN fallback.
                    break;
            }
        }

        /// <summary>
        /// Maps the three asymmetry enum values onto their properties and returns the stored
        /// object, not a copy. Any other value, including an undefined integer cast to the enum,
        /// returns a new NaN-filled object that is not stored.
        /// </summary>
        public AnonymousReference GetAsymmetryFactor(EnumAsymmetryFactorType asymmetryFactorType)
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
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Stores the given object without copying it in the matching asymmetry property. Enum
        /// values other than Axial, RightLeft and TopBottom leave the point unchanged and raise no
        /// error.
        /// </summary>
        public void SetAsymmetryFactor(EnumAsymmetryFactorType asymmetryFactorType, AnonymousReference anonymousReference)
        {
            switch (asymmetryFactorType)
            {
                case EnumAsymmetryFactorType.Axial:
                    AsymmetryFactorAxial = anonymousReference;
                    break;

                case EnumAsymmetryFactorType.RightLeft:
                    AsymmetryFactorRightLeft = anonymousReference;
                    break;

                case EnumAsymmetryFactorType.TopBottom:
                    AsymmetryFactorTopBottom = anonymousReference;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the stored swirl angle for OnePair or TwoPairs. Any other enum value returns a
        /// new NaN-filled AnonymousReference that this point does not keep.
        /// </summary>
        public AnonymousReference GetSwirlAngle(EnumSwirlAngleType swirlAngleType)
        {
            switch (swirlAngleType)
            {
                case EnumSwirlAngleType.OnePair:
                    return SwirlAngleOnePair;

                case EnumSwirlAngleType.TwoPairs:
                    return SwirlAngleTwoPairs;

                default:
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Stores the given object without copying it in the matching swirl angle property.
        /// Unmatched enum values are ignored, so an unknown type is dropped without any error.
        /// </summary>
        public void SetSwirlAngle(EnumSwirlAngleType swirlAngleType, AnonymousReference anonymousReference)
        {
            switch (swirlAngleType)
            {
                case EnumSwirlAngleType.OnePair:
                    SwirlAngleOnePair = anonymousReference;
                    break;

                case EnumSwirlAngleType.TwoPairs:
                    SwirlAngleTwoPairs = anonymousReference;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Maps an index to the a-series axial AGC ratios: 0, 1 and 2 return the Aa, Ab and Ac
        /// properties. Any other index, for example 3 or -1, returns a new NaN-filled object and
        /// does not throw, so a loop running past 2 gets NaN values rather than an exception.
        /// </summary>
        public AnonymousReference GetAgcLevelRatioAxialPathsA(int index)
        {
            switch (index)
            {
                case 0:
                    return AgcLevelRatioAxialPathsAa;

                case 1:
                    return AgcLevelRatioAxialPathsAb;

                case 2:
                    return AgcLevelRatioAxialPathsAc;

                default:
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Uses the same 0 to 2 index mapping as the getter and stores the given object without
        /// copying it. An index outside that range is ignored, so the write is silently lost.
        /// </summary>
        public void SetAgcLevelRatioAxialPathsA(int index, AnonymousReference anonymousReference)
        {
            switch (index)
            {
                case 0:
                    AgcLevelRatioAxialPathsAa = anonymousReference;
                    break;

                case 1:
                    AgcLevelRatioAxialPathsAb = anonymousReference;
                    break;

                case 2:
                    AgcLevelRatioAxialPathsAc = anonymousReference;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The b-series counterpart of GetAgcLevelRatioAxialPathsA: index 0, 1 and 2 return Ba, Bb
        /// and Bc. Any other index returns a new NaN-filled object that is not stored.
        /// </summary>
        public AnonymousReference GetAgcLevelRatioAxialPathsB(int index)
        {
            switch (index)
            {
                case 0:
                    return AgcLevelRatioAxialPathsBa;

                case 1:
                    return AgcLevelRatioAxialPathsBb;

                case 2:
                    return AgcLevelRatioAxialPathsBc;

                default:
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Writes Ba, Bb or Bc for index 0, 1 or 2, sharing the caller's object without copying it.
        /// Other indexes change nothing.
        /// </summary>
        public void SetAgcLevelRatioAxialPathsB(int index, AnonymousReference anonymousReference)
        {
            switch (index)
            {
                case 0:
                    AgcLevelRatioAxialPathsBa = anonymousReference;
                    break;

                case 1:
                    AgcLevelRatioAxialPathsBb = anonymousReference;
                    break;

                case 2:
                    AgcLevelRatioAxialPathsBc = anonymousReference;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Maps index 0 to 5 onto the six a-series swirl AGC ratios in letter order. For example,
        /// index 3 returns AgcLevelRatioSwirlPathsAd. Index 6 or any negative index returns a new
        /// NaN-filled object.
        /// </summary>
        public AnonymousReference GetAgcLevelRatioSwirlPathsA(int index)
        {
            switch (index)
            {
                case 0:
                    return AgcLevelRatioSwirlPathsAa;

                case 1:
                    return AgcLevelRatioSwirlPathsAb;

                case 2:
                    return AgcLevelRatioSwirlPathsAc;

                case 3:
                    return AgcLevelRatioSwirlPathsAd;

                case 4:
                    return AgcLevelRatioSwirlPathsAe;

                case 5:
                    return AgcLevelRatioSwirlPathsAf;

                // The same NaN fallback as the other getters: a fresh object with NaN in the value
                // and all four limits, not stored in this point.
                default:
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Stores the given object without copying it in Aa to Af for index 0 to 5. Any index
        /// outside that range is ignored.
        /// </summary>
        public void SetAgcLevelRatioSwirlPathsA(int index, AnonymousReference anonymousReference)
        {
            switch (index)
            {
                case 0:
                    AgcLevelRatioSwirlPathsAa = anonymousReference;
                    break;

                case 1:
                    AgcLevelRatioSwirlPathsAb = anonymousReference;
                    break;

                case 2:
                    AgcLevelRatioSwirlPathsAc = anonymousReference;
                    break;

                case 3:
                    AgcLevelRatioSwirlPathsAd = anonymousReference;
                    break;

                case 4:
                    AgcLevelRatioSwirlPathsAe = anonymousReference;
                    break;

                case 5:
                    AgcLevelRatioSwirlPathsAf = anonymousReference;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The b-series counterpart for swirl paths: index 0 to 5 returns Ba to Bf. For example,
        /// index 5 returns AgcLevelRatioSwirlPathsBf, while 6 returns a new NaN-filled object.
        /// </summary>
        public AnonymousReference GetAgcLevelRatioSwirlPathsB(int index)
        {
            switch (index)
            {
                case 0:
                    return AgcLevelRatioSwirlPathsBa;

                case 1:
                    return AgcLevelRatioSwirlPathsBb;

                case 2:
                    return AgcLevelRatioSwirlPathsBc;

                case 3:
                    return AgcLevelRatioSwirlPathsBd;

                case 4:
                    return AgcLevelRatioSwirlPathsBe;

                case 5:
                    return AgcLevelRatioSwirlPathsBf;

                default:
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Writes Ba to Bf for index 0 to 5, keeping the caller's object rather than a copy. Other
        /// indexes leave the point unchanged.
        /// </summary>
        public void SetAgcLevelRatioSwirlPathsB(int index, AnonymousReference anonymousReference)
        {
            switch (index)
            {
                case 0:
                    AgcLevelRatioSwirlPathsBa = anonymousReference;
                    break;

                case 1:
                    AgcLevelRatioSwirlPathsBb = anonymousReference;
                    break;

                case 2:
                    AgcLevelRatioSwirlPathsBc = anonymousReference;
                    break;

                case 3:
                    AgcLevelRatioSwirlPathsBd = anonymousReference;
                    break;

                case 4:
                    AgcLevelRatioSwirlPathsBe = anonymousReference;
                    break;

                case 5:
                    AgcLevelRatioSwirlPathsBf = anonymousReference;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Maps index 0 to 5 onto the six a-series direct-path AGC ratios. For example, index 1
        /// returns AgcLevelRatioDirectPathsAb. Out-of-range indexes return a new NaN-filled object
        /// instead of throwing.
        /// </summary>
        public AnonymousReference GetAgcLevelRatioDirectPathsA(int index)
        {
            switch (index)
            {
                case 0:
                    return AgcLevelRatioDirectPathsAa;

                case 1:
                    return AgcLevelRatioDirectPathsAb;

                case 2:
                    return AgcLevelRatioDirectPathsAc;

                case 3:
                    return AgcLevelRatioDirectPathsAd;

                case 4:
                    return AgcLevelRatioDirectPathsAe;

                case 5:
                    return AgcLevelRatioDirectPathsAf;

                default:
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Stores the given object without copying it in Aa to Af of the direct-path series. An
        /// index outside 0 to 5 is dropped without any error.
        /// </summary>
        public void SetAgcLevelRatioDirectPathsA(int index, AnonymousReference anonymousReference)
        {
            switch (index)
            {
                case 0:
                    AgcLevelRatioDirectPathsAa = anonymousReference;
                    break;

                case 1:
                    AgcLevelRatioDirectPathsAb = anonymousReference;
                    break;

                case 2:
                    AgcLevelRatioDirectPathsAc = anonymousReference;
                    break;

                case 3:
                    AgcLevelRatioDirectPathsAd = anonymousReference;
                    break;

                case 4:
                    AgcLevelRatioDirectPathsAe = anonymousReference;
                    break;

                case 5:
                    AgcLevelRatioDirectPathsAf = anonymousReference;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns Ba to Bf of the direct-path series for index 0 to 5. For example, index 4
        /// returns AgcLevelRatioDirectPathsBe. Any other index returns a fresh NaN-filled object.
        /// </summary>
        public AnonymousReference GetAgcLevelRatioDirectPathsB(int index)
        {
            switch (index)
            {
                case 0:
                    return AgcLevelRatioDirectPathsBa;

                case 1:
                    return AgcLevelRatioDirectPathsBb;

                case 2:
                    return AgcLevelRatioDirectPathsBc;

                case 3:
                    return AgcLevelRatioDirectPathsBd;

                case 4:
                    return AgcLevelRatioDirectPathsBe;

                case 5:
                    return AgcLevelRatioDirectPathsBf;

                default:
                    return new AnonymousReference(double.NaN, new Limits(double.NaN, double.NaN, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Writes Ba to Bf of the direct-path series for index 0 to 5, sharing the caller's object.
        /// Any other index is ignored, which matches the range the getter accepts.
        /// </summary>
        public void SetAgcLevelRatioDirectPathsB(int index, AnonymousReference anonymousReference)
        {
            switch (index)
            {
                case 0:
                    AgcLevelRatioDirectPathsBa = anonymousReference;
                    break;

                case 1:
                    AgcLevelRatioDirectPathsBb = anonymousReference;
                    break;

                case 2:
                    AgcLevelRatioDirectPathsBc = anonymousReference;
                    break;

                case 3:
                    AgcLevelRatioDirectPathsBd = anonymousReference;
                    break;

                case 4:
                    AgcLevelRatioDirectPathsBe = anonymousReference;
                    break;

                case 5:
                    AgcLevelRatioDirectPathsBf = anonymousReference;
                    break;

                default:
                    break;
            }
        }
    }
}
