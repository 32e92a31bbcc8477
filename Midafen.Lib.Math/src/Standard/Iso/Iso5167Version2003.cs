/*
 * Wraps the native orifice calculation with three entry points. CalculateOrificeNoEx returns the
 * native error code. The ref/out CalculateOrifice throws MathException on any code other than
 * None. The ten-argument CalculateOrifice builds OrificeInputParametersStruct, throws the same
 * way, and wraps the filled output in OrificeOutputParameters. The input struct carries two
 * selector enums alongside a separate expansibilityFactor value, and Test runs one accepted and
 * one rejected geometry, returning one string per case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Standard.Iso
{
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// Summary description for Iso5167Version2003.
    /// </summary>
    ///-----------------------------------------------------------------------------
    public class Iso5167Version2003
    {
        //  -----------------------------------------------------------------------------
        /// Main calculation methods
        //  -----------------------------------------------------------------------------
        #region Extern

        // Calculate Orifice
        [DllImport("Elm.dll", EntryPoint = "Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice", CallingConvention = CallingConvention.Cdecl)]
        extern static Error Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice(ref OrificeInputParametersStruct inPar, out OrificeOutputParametersStruct outPar);

        #endregion Extern

        /// <summary>
        /// Returns the native code as is; outParStruct is whatever the native side wrote, so check
        /// the code before using it.
        /// </summary>
        public static Error CalculateOrificeNoEx(ref OrificeInputParametersStruct inParStruct, out OrificeOutputParametersStruct outParStruct)
        {
            return Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice(ref inParStruct, out outParStruct);
        }

        /// <summary>
        /// Throws MathException with the entry-point name, the code's name and its number whenever
        /// the native code is not None.
        /// </summary>
        public static void CalculateOrifice(ref OrificeInputParametersStruct inParStruct, out OrificeOutputParametersStruct outParStruct)
        {
            // Calculation
            Error error = Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice(ref inParStruct, out outParStruct);
            if (error != Error.None)
            {
                // A code with no name in Error still throws, and error.ToString() then gives the
                // number itself.
                throw new MathException("Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice", error.ToString(), (int)error);
            }
            return;
        }

        //  -----------------------------------------------------------------------------
        public static OrificeOutputParameters CalculateOrifice(double referencePressure, double differentialPressure, double density, double dynamicViscosity,
                                                               double isentropicExponentK, ExpansibilityFactor expansibilityFactorType, double expansibilityFactor,
                                                               PressureTapping pressureTapping, double orificePlateDiameter, double pipeDiameter)
        {
            // Input parameters
            OrificeInputParametersStruct inParStruct = new OrificeInputParametersStruct(referencePressure, differentialPressure, density, dynamicViscosity,
                                                                                       isentropicExponentK, expansibilityFactorType, expansibilityFactor,
                                                                                       pressureTapping, orificePlateDiameter, pipeDiameter);

            // Output parameters
            OrificeOutputParametersStruct outParStruct;

            // Calculation
            Error error = Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice(ref inParStruct, out outParStruct);
            // Arguments go positionally to the struct constructor in field order; the parameter
            // called pressureTapping lands in the pressureTappingType field.
            if (error != Error.None)
            {
                // On failure the filled output struct is dropped with the exception, so this
                // overload never returns partial results.
                throw new MathException("Elm_Standard_Iso_Iso5167Version2003_CalculateOrifice", error.ToString(), (int)error);
            }

            // Output parameters
            OrificeOutputParameters outParameters = new OrificeOutputParameters(outParStruct);

            // Result
            return outParameters;
        }

        //  -----------------------------------------------------------------------------
        /// Test method
        //  -----------------------------------------------------------------------------
        public static List<string> Test()
        {
            // One string per case: "True" or "False" from bool.ToString, or "exception" for
            // failures other than MathException.
            List<string> result = new List<string>();

            // First case: corner tapping with orifice and pipe diameters of 0.6687 and 1, expected
            // to succeed.
            try
            {
                // Calculation
                OrificeOutputParameters outPar = CalculateOrifice(20, 0.8, 997, 0.0000208, 1.2, ExpansibilityFactor.Calculated, 1, PressureTapping.Corner, 0.6687, 1);
                // The constructor takes volumeFlowRate first, so the references are a volume of
                // 0.00938 and a mass of 9.35.
                OrificeOutputParametersStruct outParExpected = new OrificeOutputParametersStruct(0.00938, 9.35);

                // Validation
                Boolean isExpected = WrapperUtilities.IsExpected(WrapperUtilities.Round(outPar.outParStruct.massFlowRate, 2), WrapperUtilities.Round(outParExpected.massFlowRate, 2)) &&
                                     WrapperUtilities.IsExpected(WrapperUtilities.Round(outPar.outParStruct.volumeFlowRate, 5), WrapperUtilities.Round(outParExpected.volumeFlowRate, 5));
                // Both sides are rounded before comparing, mass to 2 places and volume to 5, so a
                // computed volume of 0.009384 becomes 0.00938 and must then lie within 0.00938 ±
                // 0.0000000938.
                result.Add(isExpected.ToString());
            }
            catch (MathException ex)
            {
                // In this valid case a MathException counts as True only when its code is None.
                result.Add((ex.error == (int)Error.None).ToString());
            }
            catch (Exception)
            {
                result.Add("exception");
            }

            // Second case: flange tapping with an orifice diameter of 0.01 against a pipe of 1,
            // which Test expects the native code to reject.
            try
            {
                // Calculation
                OrificeOutputParameters outPar = CalculateOrifice(20, 0.8, 997, 0.0000208, 1.2, ExpansibilityFactor.Calculated, 1, PressureTapping.Flange, 0.01, 1);
                // Same references as the first case, compared only if the native call returns
                // without error.
                OrificeOutputParametersStruct outParExpected = new OrificeOutputParametersStruct(0.00938, 9.35);

                // Validation
                Boolean isExpected = WrapperUtilities.IsExpected(WrapperUtilities.Round(outPar.outParStruct.massFlowRate, 2), WrapperUtilities.Round(outParExpected.massFlowRate, 2)) &&
                                     WrapperUtilities.IsExpected(WrapperUtilities.Round(outPar.outParStruct.volumeFlowRate, 5), WrapperUtilities.Round(outParExpected.volumeFlowRate, 5));
                result.Add(isExpected.ToString());
            }
            catch (MathException ex)
            {
                // The expected outcome: True when the raised code is OrificePlateDiameter, False
                // for any other code.
                result.Add((ex.error == (int)Error.OrificePlateDiameter).ToString());
            }
            catch (Exception)
            {
                result.Add("exception");
            }

            // Result
            return result;
        }

        //  -----------------------------------------------------------------------------
        /// Internal types
        //  -----------------------------------------------------------------------------
        #region Types

        // Error
        [DataContract]
        public enum Error : int
        {
            /// <summary>
            /// The returned int is read directly into this enum, so the numeric values must equal
            /// the native codes.
            /// </summary>
            [EnumMember]
            None = 0,

            [EnumMember]
            OrificePlateDiameter = 1,

            [EnumMember]
            PipeDiameter = 2,

            [EnumMember]
            DiameterRatio = 3,

            [EnumMember]
            PressureRatio = 4,

            [EnumMember]
            UnknownExpansibilityType = 5,

            [EnumMember]
            UnknownPressureTappingType = 6,
        }

        /// <summary>
        /// Sent to native code as a 4-byte int in expansibilityFactorType; the separate double
        /// expansibilityFactor travels alongside it whichever value is chosen.
        /// </summary>
        [DataContract]
        // orifice expansibility type
        public enum ExpansibilityFactor : int
        {
            [EnumMember]
            UserEntered = 0,

            [EnumMember]
            Calculated = 1,

            [EnumMember]
            Liquid = 2,
        }

        /// <summary>
        /// Sent as a 4-byte int in pressureTappingType; Test uses Corner and Flange.
        /// </summary>
        [DataContract]
        // pressure tapping type
        public enum PressureTapping : int
        {
            [EnumMember]
            Corner = 0,

            [EnumMember]
            DAndD2 = 1,

            [EnumMember]
            Flange = 2,
        }

        // Input parameters
        [DataContract]
        public struct OrificeInputParametersStruct
        {
            /// <summary>
            /// Marshalled in declaration order as a sequential struct, so field order and types
            /// must match the native input structure.
            /// </summary>
            [DataMember]
            public double referencePressure;
            [DataMember]
            public double differentialPressure;
            [DataMember]
            public double density;
            [DataMember]
            public double dynamicViscosity;
            [DataMember]
            public double isentropicExponentK;
            [DataMember]
            public ExpansibilityFactor expansibilityFactorType;
            [DataMember]
            public double expansibilityFactor;
            [DataMember]
            public PressureTapping pressureTappingType;
            [DataMember]
            public double orificePlateDiameter;
            [DataMember]
            public double pipeDiameter;

            // Constructor
            public OrificeInputParametersStruct(double referencePressure, double differentialPressure, double density, double dynamicViscosity,
                                                double isentropicExponentK, ExpansibilityFactor expansibilityFactorType, double expansibilityFactor,
                                                PressureTapping pressureTappingType, double orificePlateDiameter, double pipeDiameter)
            {
                // Input parameters
                this.referencePressure = referencePressure;
                // A struct constructor must assign every field, so a new field needs a line here
                // as well as a parameter.
                this.differentialPressure = differentialPressure;
                this.density = density;
                this.dynamicViscosity = dynamicViscosity;
                this.isentropicExponentK = isentropicExponentK;
                this.expansibilityFactorType = expansibilityFactorType;
                this.expansibilityFactor = expansibilityFactor;
                this.pressureTappingType = pressureTappingType;
                this.orificePlateDiameter = orificePlateDiameter;
                this.pipeDiameter = pipeDiameter;
            }
        };

        // Output parameters
        [DataContract]
        public struct OrificeOutputParametersStruct
        {
            /// <summary>
            /// Written by the native call through the out parameter, volume first, matching the
            /// native output layout.
            /// </summary>
            [DataMember]
            public double volumeFlowRate;
            [DataMember]
            public double massFlowRate;

            // Constructor
            public OrificeOutputParametersStruct(double volumeFlowRate, double massFlowRate)
            {
                // Output parameters
                this.volumeFlowRate = volumeFlowRate;
                this.massFlowRate = massFlowRate;
            }
        };

        /// <summary>
        /// Reference-type holder returned by the ten-argument CalculateOrifice.
        /// </summary>
        public class OrificeOutputParameters
        {
            /// <summary>
            /// Holds its own copy of the struct, so later changes to the original struct do not
            /// show here.
            /// </summary>
            public OrificeOutputParametersStruct outParStruct;

            public OrificeOutputParameters(OrificeOutputParametersStruct outParStruct)
            {
                // Output parameters
                this.outParStruct = outParStruct;
            }
        };

        #endregion Types
    }
}
