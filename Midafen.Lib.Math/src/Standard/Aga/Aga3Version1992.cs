/*
 * Wraps one native orifice-flow calculation behind three entry points that all call the same
 * imported function. CalculateNoEx hands back the native error code. The ref/out Calculate throws
 * MathException on any code other than None. The long-argument Calculate packs its arguments into
 * InputParametersStruct, throws the same way, and wraps the filled OutputParametersStruct in an
 * OutputParameters object. Both structs go straight to native code, so their field order and types
 * are the layout shared with the library. Test runs one valid and one invalid input through the
 * throwing overload and returns one string per case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Standard.Aga
{
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// Summary description for Aga3Version1992.
    /// </summary>
    ///-----------------------------------------------------------------------------
    public class Aga3Version1992
    {
        //  -----------------------------------------------------------------------------
        /// Main calculation methods
        //  -----------------------------------------------------------------------------
        #region Extern

        // Calculation Method
        [DllImport("Elm.dll", EntryPoint = "Elm_Standard_Aga_Aga3Version1992_Calculate", CallingConvention = CallingConvention.Cdecl)]
        extern static Error Elm_Standard_Aga_Aga3Version1992_Calculate(ref InputParametersStruct inPar, out OutputParametersStruct outPar);

        #endregion Extern

        /// <summary>
        /// Does not turn a native error into an exception: outParStruct holds whatever the native
        /// call wrote, so the caller has to check the returned code before reading it.
        /// </summary>
        public static Error CalculateNoEx(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
        {
            // inParStruct goes by reference, so the native side receives the address of the
            // caller's struct rather than a copy.
            return Elm_Standard_Aga_Aga3Version1992_Calculate(ref inParStruct, out outParStruct);
        }

        /// <summary>
        /// Same call as CalculateNoEx, but any return code other than None is raised as
        /// MathException, so a normal return means outParStruct came from a successful call.
        /// </summary>
        public static void Calculate(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
        {
            Error error = Elm_Standard_Aga_Aga3Version1992_Calculate(ref inParStruct, out outParStruct);
            // Codes with no name in Error also fail this test, since any nonzero int differs from
            // None, and error.ToString() then yields the bare number instead of a name.
            if (error != Error.None)
            {
                // Casting back to int keeps the raw native code even when Error has no member for
                // it.
                throw new MathException("Elm_Standard_Aga_Aga3Version1992_Calculate", error.ToString(), (int)error);
            }
            return;
        }

        //  -----------------------------------------------------------------------------
        public static OutputParameters Calculate(double temperatureBase, double pressureBase, double temperatureStandard,
                                                 double pressureStandard, double temperatureLine, double pressureLine,
                                                 double temperatureCalibrationOrifice, double temperatureCalibrationPipe,
                                                 double temperatureCoefficientOrifice, double temperatureCoefficientPipe,
                                                 double boreOrifice, double borePipe, double pressureDifferential,
                                                 double isentropicExponent, double dynamicViscosity,
                                                 double dischargeCoefficienFlangeTappedPreset, StreamDirection streamDirection,
                                                 double realRelativeDensityGas, double compressibilityBaseGas, double compressibilityStandardGas,
                                                 double compressibilityFlangeTappedGas, double compressibilityBaseAir)
        {
            // Input parameters
            InputParametersStruct inParStruct = new InputParametersStruct(temperatureBase, pressureBase, temperatureStandard,
                                                                         pressureStandard, temperatureLine, pressureLine,
                                                                         temperatureCalibrationOrifice, temperatureCalibrationPipe,
                                                                         temperatureCoefficientOrifice, temperatureCoefficientPipe,
                                                                         boreOrifice, borePipe, pressureDifferential,
                                                                         isentropicExponent, dynamicViscosity,
                                                                         dischargeCoefficienFlangeTappedPreset, streamDirection,
                                                                         realRelativeDensityGas, compressibilityBaseGas, compressibilityStandardGas,
                                                                         compressibilityFlangeTappedGas, compressibilityBaseAir);

            // Output parameters
            OutputParametersStruct outParStruct;
    
            // Calculation
            Error error = Elm_Standard_Aga_Aga3Version1992_Calculate(ref inParStruct, out outParStruct);
            // The 22 arguments above go positionally to the struct constructor, so adding or
            // reordering a parameter has to be mirrored in that constructor, in the field list and
            // in the native layout.
            if (error != Error.None)
            {
                // On failure the filled output struct is dropped along with the exception, so this
                // overload never hands back partial results.
                throw new MathException("Elm_Standard_Aga_Aga3Version1992_Calculate", error.ToString(), (int)error);
            }

            // Output parameters
            OutputParameters outParameters = new OutputParameters(outParStruct);
    
            // Result
            return outParameters;
        }

        //  -----------------------------------------------------------------------------
        /// Test method
        //  -----------------------------------------------------------------------------
        public static List<string> Test()
        {
            // Each case appends exactly one string: "True" or "False" from bool.ToString, or the
            // literal "exception", so the list holds one entry per case in order.
            List<string> result = new List<string>();

            // First case: reference inputs with StreamDirection.Upstream, expected to succeed and
            // to match every reference output.
            try
            {
                // Calculation
                OutputParameters outPar = Calculate(509.67, 14.65, 519.67, 14.73, 65, 370, 68, 68, 9.25E-06, 6.2E-06, 4, 8.071, 50, 1.3, 
                                                    6.9E-06, 0.6, StreamDirection.Upstream, 0.57, 0.997839, 0.997971, 0.951308, 0.99959);
                // Reference outputs in constructor order: boreLineOrifice 3.99989, boreLinePipe
                // 8.07085, diameterRatio 0.4956, velocityOfApproachFactor 1.0316, expansionFactor
                // 0.99838, reynoldsNumber 2.05134311363E+06, dischargeCoefficienFlangeTapped
                // 0.60294, then the standard and base volume flow rates and massFlowRateStandard.
                OutputParametersStruct outParExpected = new OutputParametersStruct(3.99989, 8.07085, 0.4956, 1.0316, 0.99838,
                                                                                   2.05134311363E+06, 0.60294, 617046.14573, 608396.5515, 26916.37179);

                // Validation
                Boolean isExpected = WrapperUtilities.IsExpected(outPar.outParStruct.boreLineOrifice, outParExpected.boreLineOrifice) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.boreLinePipe, outParExpected.boreLinePipe) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.diameterRatio, outParExpected.diameterRatio) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.velocityOfApproachFactor, outParExpected.velocityOfApproachFactor) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.expansionFactor, outParExpected.expansionFactor) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.reynoldsNumber, outParExpected.reynoldsNumber) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.dischargeCoefficienFlangeTapped, outParExpected.dischargeCoefficienFlangeTapped) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.volumeFlowRateStandard, outParExpected.volumeFlowRateStandard) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.volumeFlowRateBase, outParExpected.volumeFlowRateBase) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.massFlowRateStandard, outParExpected.massFlowRateStandard);
                // The && chain stops at the first field outside tolerance, so one entry covers all
                // ten outputs; tolerances scale with each reference, e.g. 2051343.11363 / 100000 ≈
                // 20.5 for reynoldsNumber against 0.4956 / 100000 ≈ 0.000005 for diameterRatio.
                result.Add(isExpected.ToString());
            }
            catch (MathException ex)
            {
                // In this valid case a MathException is recorded as True only if its code equals
                // None, so a native error is reported here instead of escaping Test.
                result.Add((ex.error == (int)Error.None).ToString());
            }
            catch (Exception)
            {
                // Any other exception, such as a failure to load the native library, is reduced to
                // the text "exception" and the next case still runs.
                result.Add("exception");
            }

            // Second case: identical inputs except the stream direction, which is the undefined
            // value -1; the cast lets it reach the native code unchecked.
            try
            {
                // Calculation
                OutputParameters outPar = Calculate(509.67, 14.65, 519.67, 14.73, 65, 370, 68, 68, 9.25E-06, 6.2E-06, 4, 8.071, 50, 1.3,
                                                    6.9E-06, 0.6, (StreamDirection)(-1), 0.57, 0.997839, 0.997971, 0.951308, 0.99959);
                // The same reference outputs as the first case, compared only if the native call
                // returns without error.
                OutputParametersStruct outParExpected = new OutputParametersStruct(3.99989, 8.07085, 0.4956, 1.0316, 0.99838,
                                                                                   2.05134311363E+06, 0.60294, 617046.14573, 608396.5515, 26916.37179);

                // Validation
                Boolean isExpected = WrapperUtilities.IsExpected(outPar.outParStruct.boreLineOrifice, outParExpected.boreLineOrifice) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.boreLinePipe, outParExpected.boreLinePipe) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.diameterRatio, outParExpected.diameterRatio) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.velocityOfApproachFactor, outParExpected.velocityOfApproachFactor) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.expansionFactor, outParExpected.expansionFactor) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.reynoldsNumber, outParExpected.reynoldsNumber) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.dischargeCoefficienFlangeTapped, outParExpected.dischargeCoefficienFlangeTapped) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.volumeFlowRateStandard, outParExpected.volumeFlowRateStandard) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.volumeFlowRateBase, outParExpected.volumeFlowRateBase) &&
                                    WrapperUtilities.IsExpected(outPar.outParStruct.massFlowRateStandard, outParExpected.massFlowRateStandard);
                result.Add(isExpected.ToString());
            }
            catch (MathException ex)
            {
                // The expected outcome for this case: the exception's code equals
                // Error.StreamDirection, recorded as True; any other code is recorded as False.
                result.Add((ex.error == (int)Error.StreamDirection).ToString());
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
            /// The native function's return int is read directly into this enum, so each numeric
            /// value must equal the native code it names.
            /// </summary>
            [EnumMember]
            None = 0,

            /// <summary>
            /// The second Test case expects this code for streamDirection -1.
            /// </summary>
            [EnumMember]
            StreamDirection = 1,

            [EnumMember]
            Temperature = 2,
        };

        /// <summary>
        /// Passed to native code as a 4-byte int, since the enum's underlying type is int.
        /// </summary>
        [DataContract]
        public enum StreamDirection : int
        {
            /// <summary>
            /// Zero, so a default-initialized InputParametersStruct has the Downstream direction.
            /// </summary>
            [EnumMember]
            Downstream = 0,

            [EnumMember]
            Upstream = 1,
        };

        // Input parameters
        [DataContract]
        public struct InputParametersStruct
        {
            /// <summary>
            /// A C# struct is laid out sequentially by default, so fields are marshalled in
            /// declaration order and their order and types must match the native input structure;
            /// DataMember also exposes each field to DataContractSerializer.
            /// </summary>
            [DataMember]
            public double temperatureBase;
            [DataMember]
            public double pressureBase;
            [DataMember]
            public double temperatureStandard;
            [DataMember]
            public double pressureStandard;
            [DataMember]
            public double temperatureLine;
            [DataMember]
            public double pressureLine;
            [DataMember]
            public double temperatureCalibrationOrifice;
            [DataMember]
            public double temperatureCalibrationPipe;
            [DataMember]
            public double temperatureCoefficientOrifice;
            [DataMember]
            public double temperatureCoefficientPipe;
            [DataMember]
            public double boreOrifice;
            [DataMember]
            public double borePipe;
            [DataMember]
            public double pressureDifferential;
            [DataMember]
            public double isentropicExponent;
            [DataMember]
            public double dynamicViscosity;
            /// <summary>
            /// The name is kept as spelled, because DataContractSerializer uses the field name as
            /// the data member name when none is given.
            /// </summary>
            [DataMember]
            public double dischargeCoefficienFlangeTappedPreset;
            /// <summary>
            /// Marshalled as a 4-byte int between doubles; any int can be stored here, including
            /// undefined values like the -1 in Test.
            /// </summary>
            [DataMember]
            public StreamDirection streamDirection;
            [DataMember]
            public double realRelativeDensityGas;
            [DataMember]
            public double compressibilityBaseGas;
            [DataMember]
            public double compressibilityStandardGas;
            [DataMember]
            public double compressibilityFlangeTappedGas;
            [DataMember]
            public double compressibilityBaseAir;

            // Constructor
            public InputParametersStruct(double temperatureBase, double pressureBase, double temperatureStandard,
                                         double pressureStandard, double temperatureLine, double pressureLine,
                                         double temperatureCalibrationOrifice, double temperatureCalibrationPipe,
                                         double temperatureCoefficientOrifice, double temperatureCoefficientPipe,
                                         double boreOrifice, double borePipe, double pressureDifferential,
                                         double isentropicExponent, double dynamicViscosity,
                                         double dischargeCoefficienFlangeTappedPreset, StreamDirection streamDirection,
                                         double realRelativeDensityGas, double compressibilityBaseGas, double compressibilityStandardGas,
                                         double compressibilityFlangeTappedGas, double compressibilityBaseAir)
            {
                // Input parameters
                this.temperatureBase = temperatureBase;
                // A struct constructor must assign every field before it returns, so each new
                // field needs a line here as well as a constructor parameter.
                this.pressureBase = pressureBase;
                this.temperatureStandard = temperatureStandard;
                this.pressureStandard = pressureStandard; 
                this.temperatureLine = temperatureLine;
                this.pressureLine = pressureLine;
                this.temperatureCalibrationOrifice = temperatureCalibrationOrifice;
                this.temperatureCalibrationPipe = temperatureCalibrationPipe;
                this.temperatureCoefficientOrifice = temperatureCoefficientOrifice;
                this.temperatureCoefficientPipe = temperatureCoefficientPipe;
                this.boreOrifice = boreOrifice;
                this.borePipe = borePipe;
                this.pressureDifferential = pressureDifferential;
                this.isentropicExponent = isentropicExponent;                      
                this.dynamicViscosity = dynamicViscosity;                       
                this.dischargeCoefficienFlangeTappedPreset = dischargeCoefficienFlangeTappedPreset; 
                // Stored without any range check; the only validation is whatever the native call
                // applies.
                this.streamDirection = streamDirection;
                this.realRelativeDensityGas = realRelativeDensityGas;
                this.compressibilityBaseGas = compressibilityBaseGas;
                this.compressibilityStandardGas = compressibilityStandardGas;
                this.compressibilityFlangeTappedGas = compressibilityFlangeTappedGas;
                this.compressibilityBaseAir = compressibilityBaseAir; 
            }
        };

        // Output parameters
        [DataContract]
        public struct OutputParametersStruct
        {
            /// <summary>
            /// Filled entirely by the native call through the out parameter; for the same reason as
            /// the inputs, field order must match the native output structure.
            /// </summary>
            [DataMember]
            public double boreLineOrifice;
            [DataMember]
            public double boreLinePipe;
            [DataMember]
            public double diameterRatio;
            [DataMember]
            public double velocityOfApproachFactor;
            [DataMember]
            public double expansionFactor;
            [DataMember]
            public double reynoldsNumber;
            [DataMember]
            public double dischargeCoefficienFlangeTapped;
            [DataMember]
            public double volumeFlowRateStandard;
            [DataMember]
            public double volumeFlowRateBase;
            [DataMember]
            public double massFlowRateStandard;
              
            // Constructor
            public OutputParametersStruct(double boreLineOrifice, double boreLinePipe, double diameterRatio, double velocityOfApproachFactor,
                                          double expansionFactor, double reynoldsNumber, double dischargeCoefficienFlangeTapped,
                                          double volumeFlowRateStandard, double volumeFlowRateBase, double massFlowRateStandard)
            {
                // Output parameters
                this.boreLineOrifice = boreLineOrifice;
                // As with the input struct, all ten fields must be assigned here; Test uses this
                // constructor to hold reference values.
                this.boreLinePipe = boreLinePipe;     
                this.diameterRatio = diameterRatio;    
                this.velocityOfApproachFactor = velocityOfApproachFactor;
                this.expansionFactor = expansionFactor;     
                this.reynoldsNumber = reynoldsNumber;
                this.dischargeCoefficienFlangeTapped = dischargeCoefficienFlangeTapped;
                this.volumeFlowRateStandard = volumeFlowRateStandard;
                this.volumeFlowRateBase = volumeFlowRateBase;
                this.massFlowRateStandard = massFlowRateStandard;
            }
        };

        /// <summary>
        /// Reference-type holder for one result, returned by the long-argument Calculate.
        /// </summary>
        public class OutputParameters
        {
            /// <summary>
            /// Public and mutable, and it holds its own copy of the struct, since assigning a
            /// struct copies its fields.
            /// </summary>
            public OutputParametersStruct outParStruct;

            public OutputParameters(OutputParametersStruct outParStruct)
            {
                // Output parameters
                this.outParStruct = outParStruct;
            }
        };

        #endregion Types
    }
}
