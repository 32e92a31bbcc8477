/*
 * Calculates natural gas properties from a molar composition and reference conditions using the
 * ISO 6976 calculation in the native library: molar weight, superior calorific value on molar,
 * mass and volume bases, inferior volume-based value, real and relative density, and mixture
 * compressibility. The input struct goes to one export by ref and the result struct comes back by
 * out, with an Error code returned. CalculateNoEx returns that code. The struct overload of
 * Calculate throws MathException on a non-None code, and the array overload builds the input
 * struct, throws the same way and wraps the output. The enums fix the integer codes sent across
 * the boundary, including each gas component's index in the composition array.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Standard.Iso
{
    public class Iso6976Version1995
    {
        #region Unmanaged methods

        [DllImport("Elm.dll", EntryPoint = "Elm_Standard_Iso_Iso6976Version1995_Calculate", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Standard_Iso_Iso6976Version1995_Calculate(
            ref InputParametersStruct inPar,
            out OutputParametersStruct outPar);

        #endregion

        #region Managed methods

        /// <summary>
        /// Non-throwing form: outParStruct holds whatever the export wrote even when the code is
        /// not None, so read it only after checking the code. Because inParStruct is passed by ref,
        /// it is marshalled both ways and any change made natively is copied back to the caller.
        /// </summary>
        public static Error CalculateNoEx(
            ref InputParametersStruct inParStruct,
            out OutputParametersStruct outParStruct)
        {
            return Elm_Standard_Iso_Iso6976Version1995_Calculate(ref inParStruct, out outParStruct);
        }

        /// <summary>
        /// Makes the same call as CalculateNoEx but throws MathException, with the Error name as
        /// message and its int value as code. When it returns normally, outParStruct holds a
        /// completed result.
        /// </summary>
        public static void Calculate(
            ref InputParametersStruct inParStruct,
            out OutputParametersStruct outParStruct)
        {
            Error retVal = Elm_Standard_Iso_Iso6976Version1995_Calculate(ref inParStruct, out outParStruct);
            if (retVal != Error.None)
                throw new MathException(
                    "Elm_Standard_Iso_Iso6976Version1995_Calculate",
                    retVal.ToString(),
                    (int)retVal);
        }

        /// <summary>
        /// Convenience overload that builds the input struct from plain arguments, so molarFraction
        /// must already have one entry per GasComponent; the test passes 20.0 and 1.01325 as
        /// reference temperature and pressure.
        /// </summary>
        public static OutputParameters Calculate(
            double[] molarFraction,
            HeatingValueTemperature heatingValueTemperature,
            CompressibilityTemperature compressibilityTemperature,
            double temperatureReference,
            double pressureReference)
        {    
            InputParametersStruct inPar = new InputParametersStruct(
                molarFraction,
                heatingValueTemperature,
                compressibilityTemperature,
                temperatureReference,
                pressureReference);

            OutputParametersStruct outParStruct;
            Error retVal = Elm_Standard_Iso_Iso6976Version1995_Calculate(ref inPar, out outParStruct);
            if (retVal != Error.None)
                throw new MathException(
                    "Elm_Standard_Iso_Iso6976Version1995_Calculate",
                    retVal.ToString(),
                    (int)retVal);
            
            // Wrapping happens only after a None result, so a returned object always holds a
            // completed calculation and this overload never returns null.
            return new OutputParameters(outParStruct);
        }

        #endregion

        #region Types

        /// <summary>
        /// Field order matches the native input record. The enum fields travel as their integer
        /// values, which is why the enum numbering below must stay fixed.
        /// </summary>
        [DataContract]
        public struct InputParametersStruct
        {
            /// <summary>
            /// ByValArray copies the array inline as a fixed block of SulphurDioxide + 1 = 55
            /// doubles, so molarFraction is expected to hold exactly one fraction per GasComponent,
            /// indexed by the component's enum value.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)GasComponent.SulphurDioxide + 1)]
            [DataMember]
            public double[] molarFraction;
            [DataMember]
            public HeatingValueTemperature heatingValueTemperature;
            [DataMember]
            public CompressibilityTemperature compressibilityTemperature;
            [DataMember]
            public double temperatureReference;
            [DataMember]
            public double pressureReference;

            public InputParametersStruct(
                double[] molarFraction, 
                HeatingValueTemperature heatingValueTemperature,
                CompressibilityTemperature compressibilityTemperature,
                double temperatureReference,
                double pressureReference)
            {
                this.molarFraction = molarFraction; 
                this.heatingValueTemperature = heatingValueTemperature;
                this.compressibilityTemperature = compressibilityTemperature;
                this.temperatureReference = temperatureReference;
                this.pressureReference = pressureReference;
            }
        }

        /// <summary>
        /// Eight doubles in the native output order. The struct is blittable, so field order alone
        /// decides which native value lands in which field.
        /// </summary>
        [DataContract]
        public struct OutputParametersStruct
        {
            [DataMember]
            public double molarWeight;
            [DataMember]
            public double superiorCalorificValueMolarBased;
            /// <summary>
            /// In the methane test this is the molar-based value divided by the molar weight:
            /// 891.09 / 16.043 ≈ 55.544, against 55.5439 expected.
            /// </summary>
            [DataMember]
            public double superiorCalorificValueMassBased;
            [DataMember]
            public double superiorCalorificValueVolumeBased;
            [DataMember]
            public double inferiorCalorificValueVolumeBased;
            [DataMember]
            public double realRelativeDensity;
            [DataMember]
            public double realDensity;
            [DataMember]
            public double compressibilityMixture;

            public OutputParametersStruct(
                double molarWeight,
                double superiorCalorificValueMolarBased,
                double superiorCalorificValueMassBased,
                double superiorCalorificValueVolumeBased,
                double inferiorCalorificValueVolumeBased,
                double realRelativeDensity,
                double realDensity,
                double compressibilityMixture)
            {
                this.molarWeight = molarWeight;
                this.superiorCalorificValueMolarBased = superiorCalorificValueMolarBased;
                this.superiorCalorificValueMassBased = superiorCalorificValueMassBased;
                this.superiorCalorificValueVolumeBased = superiorCalorificValueVolumeBased;
                this.inferiorCalorificValueVolumeBased = inferiorCalorificValueVolumeBased;
                this.realRelativeDensity = realRelativeDensity;
                this.realDensity = realDensity;
                this.compressibilityMixture = compressibilityMixture;
            }
        }

        /// <summary>
        /// Reference-type holder for the result struct, returned by the array overload of
        /// Calculate.
        /// </summary>
        public class OutputParameters
        {
            public OutputParametersStruct outParStruct;

            public OutputParameters(OutputParametersStruct outParStruct)
            {
                this.outParStruct = outParStruct;
            }
        }

        /// <summary>
        /// Codes 1 and 2 name the input that was rejected; the test expects 1 for a heating value
        /// temperature outside the enum.
        /// </summary>
        [DataContract]
        public enum Error
        {
            [EnumMember]
            None = 0,
            [EnumMember]
            HeatingValueTemperature = 1,
            [EnumMember]
            CompressibilityTemperature = 2
        }

        /// <summary>
        /// Each value is the index into molarFraction for that component. The values run 0–54 with
        /// no gaps, so SulphurDioxide + 1 gives the array length, and inserting or reordering
        /// members would shift every later index sent to native code.
        /// </summary>
        [DataContract]
        public enum GasComponent
        {
            [EnumMember]
            Methane = 0,
            [EnumMember]
            Ethane = 1,
            [EnumMember]
            Propane = 2,
            [EnumMember]
            NButane = 3,
            [EnumMember]
            IButane = 4,
            [EnumMember]
            NPentane = 5,
            [EnumMember]
            IPentane = 6,
            [EnumMember]
            TwoTwoDimethylPropane = 7,
            [EnumMember]
            NHexane = 8,
            [EnumMember]
            TwoMethylPentane = 9,
            [EnumMember]
            ThreeMethylPentane = 10,
            [EnumMember]
            TwoTwoDimethylButane = 11,
            [EnumMember]
            TwoThreeDimethylButane = 12,
            [EnumMember]
            NHeptane = 13,
            [EnumMember]
            NOctane = 14,
            [EnumMember]
            NNonane = 15,
            [EnumMember]
            NDecane = 16,
            [EnumMember]
            Ethylene = 17,
            [EnumMember]
            Propylene = 18,
            [EnumMember]
            OneButene = 19,
            [EnumMember]
            CisTwoButene = 20,
            [EnumMember]
            TransTwoButene = 21,
            [EnumMember]
            TwoMethylPropene = 22,
            [EnumMember]
            OnePentene = 23,
            [EnumMember]
            Propadiene = 24,
            [EnumMember]
            OneTwoButadiene = 25,
            [EnumMember]
            OneThreeButadiene = 26,
            [EnumMember]
            Acetylene = 27,
            [EnumMember]
            CycloPentane = 28,
            [EnumMember]
            MethylCycloPentane = 29,
            [EnumMember]
            EthylCycloPentane = 30,
            [EnumMember]
            CycloHexane = 31,
            [EnumMember]
            MethylCycloHexane = 32,
            [EnumMember]
            EthylCycloHexane = 33,
            [EnumMember]
            Benzene = 34,
            [EnumMember]
            Toluene = 35,
            [EnumMember]
            EthylBenzene = 36,
            [EnumMember]
            OXylene = 37,
            [EnumMember]
            Methanol = 38,
            [EnumMember]
            MethaneThiol = 39,
            [EnumMember]
            Hydrogen = 40,
            [EnumMember]
            Water = 41,
            [EnumMember]
            HydrogenSulphide = 42,
            [EnumMember]
            Ammonia = 43,
            [EnumMember]
            HydrogenCyanide = 44,
            [EnumMember]
            CarbonMonoxide = 45,
            [EnumMember]
            CarbonylSulphide = 46,
            [EnumMember]
            CarbonDisulphide = 47,
            [EnumMember]
            Helium = 48,
            [EnumMember]
            Neon = 49,
            [EnumMember]
            Argon = 50,
            [EnumMember]
            Nitrogen = 51,
            [EnumMember]
            Oxygen = 52,
            [EnumMember]
            CarbonDioxide = 53,
            [EnumMember]
            SulphurDioxide = 54
        }

        /// <summary>
        /// Numbered from the highest temperature down (Temperature25 = 0 through Temperature0 = 3),
        /// the reverse of CompressibilityTemperature. The same temperature therefore has different
        /// integers in the two enums, so one must never be cast to the other.
        /// </summary>
        [DataContract]
        public enum HeatingValueTemperature
        {
            [EnumMember]
            Temperature25 = 0,
            [EnumMember]
            Temperature20 = 1,
            [EnumMember]
            Temperature15 = 2,
            [EnumMember]
            Temperature0 = 3
        }

        /// <summary>
        /// Numbered upward from Temperature0 = 0 and has no Temperature25 member, unlike
        /// HeatingValueTemperature.
        /// </summary>
        [DataContract]
        public enum CompressibilityTemperature
        {
            [EnumMember]
            Temperature0 = 0,
            [EnumMember]
            Temperature15 = 1,
            [EnumMember]
            Temperature20 = 2
        }

        #endregion

        #region Test

        /// <summary>
        /// Runs two pure-methane cases and adds one entry per case: first a valid calculation
        /// compared field by field, then an invalid heating value temperature that is expected to
        /// fail with code 1.
        /// </summary>
        public static List<string> Test()
        {
            List<string> outputValues = new List<string>();
            double[] molarFraction;
            OutputParameters outPar;
            OutputParametersStruct outParStruct;
            bool ok;

            try
            {
                // Sizing the array from Enum.GetValues gives 55, matching SizeConst. Only methane
                // is set to 1.0, so the mixture is pure methane.
                molarFraction = new double[Enum.GetValues(typeof(GasComponent)).Length];
                Array.Clear(molarFraction, 0, molarFraction.Length);
                molarFraction[(int)GasComponent.Methane] = 1.0;

                outPar = Calculate(
                    molarFraction,
                    HeatingValueTemperature.Temperature20,
                    CompressibilityTemperature.Temperature20,
                    20.0,
                    1.01325);

                // Expected results for pure methane with both temperature choices set to
                // Temperature20, reference temperature 20.0 and pressure 1.01325.
                outParStruct = new OutputParametersStruct(
                    16.043,
                    891.09,
                    55.5439,
                    37.114,
                    33.4305,
                    0.55477,
                    0.66819,
                    0.9981);

                // Each field is compared with WrapperUtilities.IsExpected and the checks are
                // joined with &&, so a single mismatch makes the whole entry False.
                ok = WrapperUtilities.IsExpected(outPar.outParStruct.molarWeight, outParStruct.molarWeight) &&
                    WrapperUtilities.IsExpected(
                        outPar.outParStruct.superiorCalorificValueMolarBased, 
                        outParStruct.superiorCalorificValueMolarBased) &&
                    WrapperUtilities.IsExpected(
                        outPar.outParStruct.superiorCalorificValueMassBased,
                        outParStruct.superiorCalorificValueMassBased) &&
                    WrapperUtilities.IsExpected(
                        outPar.outParStruct.superiorCalorificValueVolumeBased,
                        outParStruct.superiorCalorificValueVolumeBased) &&
                   WrapperUtilities.IsExpected(
                        outPar.outParStruct.inferiorCalorificValueVolumeBased,
                        outParStruct.inferiorCalorificValueVolumeBased) && 
                    WrapperUtilities.IsExpected(outPar.outParStruct.realRelativeDensity, outParStruct.realRelativeDensity) && 
                    WrapperUtilities.IsExpected(outPar.outParStruct.realDensity, outParStruct.realDensity) &&
                    WrapperUtilities.IsExpected(outPar.outParStruct.compressibilityMixture, outParStruct.compressibilityMixture);
                outputValues.Add(ok.ToString());
            }
            catch (MathException me)
            {
                // In this valid case, a MathException counts as True only if its code is 0; any
                // other exception is recorded as "exception".
                outputValues.Add((me.error == (int)Error.None).ToString());
            }
            catch (Exception)
            {
                outputValues.Add("exception");
            }

            try
            {
                molarFraction = new double[Enum.GetValues(typeof(GasComponent)).Length];
                Array.Clear(molarFraction, 0, molarFraction.Length);
                molarFraction[(int)GasComponent.Methane] = 1.0;

                // (HeatingValueTemperature)(-1) lies outside the enum, so the native call is
                // expected to return error 1 and Calculate to throw before any comparison. If it
                // does not throw, the entry records the value comparison instead.
                outPar = Calculate(
                    molarFraction,
                    (HeatingValueTemperature)(-1),
                    CompressibilityTemperature.Temperature20,
                    20.0,
                    1.01325);

                outParStruct = new OutputParametersStruct(
                    16.043,
                    891.09,
                    55.5439,
                    37.114,
                    33.4305,
                    0.55477,
                    0.66819,
                    0.9981);

                ok = WrapperUtilities.IsExpected(outPar.outParStruct.molarWeight, outParStruct.molarWeight) &&
                    WrapperUtilities.IsExpected(
                        outPar.outParStruct.superiorCalorificValueMolarBased,
                        outParStruct.superiorCalorificValueMolarBased) &&
                    WrapperUtilities.IsExpected(
                        outPar.outParStruct.superiorCalorificValueMassBased,
                        outParStruct.superiorCalorificValueMassBased) &&
                    WrapperUtilities.IsExpected(
                        outPar.outParStruct.superiorCalorificValueVolumeBased,
                        outParStruct.superiorCalorificValueVolumeBased) &&
                   WrapperUtilities.IsExpected(
                        outPar.outParStruct.inferiorCalorificValueVolumeBased,
                        outParStruct.inferiorCalorificValueVolumeBased) &&
                    WrapperUtilities.IsExpected(outPar.outParStruct.realRelativeDensity, outParStruct.realRelativeDensity) &&
                    WrapperUtilities.IsExpected(outPar.outParStruct.realDensity, outParStruct.realDensity) &&
                    WrapperUtilities.IsExpected(outPar.outParStruct.compressibilityMixture, outParStruct.compressibilityMixture);
                outputValues.Add(ok.ToString());
            }
            catch (MathException me)
            {
                // True only when the exception carries code 1, the HeatingValueTemperature error.
                outputValues.Add((me.error == (int)Error.HeatingValueTemperature).ToString());
            }
            catch (Exception)
            {
                outputValues.Add("exception");
            }

            return outputValues;
        }

        #endregion
    }
}
