/*
 * Computes natural gas properties for a 21-component mixture at base and line conditions by
 * passing a marshalled input struct to the native AGA 8 or AGA 10 routine and reading back a
 * 19-field output struct. Each routine is offered three ways: a NoEx variant that returns the
 * native Error code, a ref/out variant that throws MathException on any code other than None, and
 * a plain-argument variant that builds the input struct and wraps the result in an
 * OutputParameters object. AGA 8 and AGA 10 share the same input and output layouts, but the test
 * expects AGA 10 to fill heat capacity, enthalpy, specific-heat ratio, isentropic exponent and
 * speed-of-sound fields that AGA 8 leaves as NaN. Test covers one mixture through each routine,
 * plus an all-zero composition that is expected to fail.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Standard.Aga
{
	/// <summary>
	/// All members are static; the nested structs define the exact memory layout shared with the
	/// native library.
	/// </summary>
	public class Aga8Aga10Version1994
	{
		/// <summary>
		/// Codes arrive from native code as integers, so the numeric order from None = 0 through
		/// General must stay as declared; MathException carries the same integer.
		/// </summary>
		[DataContract]
		public enum Error
		{
			[EnumMember]
			None = 0,
			[EnumMember]
			MaxIterations,
			[EnumMember]
			MaxDensity,
			[EnumMember]
			NegativeDensity,
			[EnumMember]
			General,
		};

		/// <summary>
		/// Each member's numeric value is its index in molarFraction, and the 21 members match the
		/// 21-element inline array, so reordering or inserting a member would shift every
		/// composition entry.
		/// </summary>
		[DataContract]
		public enum GasComponent
		{
			[EnumMember]
			Methane = 0,
			[EnumMember]
			Nitrogen,
			[EnumMember]
			CarbonDioxide,
			[EnumMember]
			Ethane,
			[EnumMember]
			Propane,
			[EnumMember]
			Water,
			[EnumMember]
			HydrogenSulphide,
			[EnumMember]
			Hydrogen,
			[EnumMember]
			CarbonMonoxide,
			[EnumMember]
			Oxygen,
			[EnumMember]
			IButane,
			[EnumMember]
			NButane,
			[EnumMember]
			IPentane,
			[EnumMember]
			NPentane,
			[EnumMember]
			NHexane,
			[EnumMember]
			NHeptane,
			[EnumMember]
			NOctane,
			[EnumMember]
			NNonane,
			[EnumMember]
			NDecane,
			[EnumMember]
			Helium,
			[EnumMember]
			Argon,
		};

		/// <summary>
		/// A C# struct gets sequential layout by default, so declaration order is the order native
		/// code reads: 21 composition doubles followed by four condition doubles.
		/// </summary>
		[DataContract]
		public struct InputParametersStruct
		{
			/// <summary>
			/// Marshalled as 21 doubles embedded inline in the struct rather than as a pointer,
			/// which is why the test sizes its arrays from the GasComponent count.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
			[DataMember]
			public double[] molarFraction;
			[DataMember]
			public double temperatureBase;
			[DataMember]
			public double pressureBase;
			[DataMember]
			public double temperatureLine;
			[DataMember]
			public double pressureLine;

			/// <summary>
			/// Stores the caller's array reference without copying it, so the struct and the caller
			/// share one array.
			/// </summary>
			public InputParametersStruct(double[] molarFraction, double temperatureBase, double pressureBase, double temperatureLine, double pressureLine)
			{
				// For its valid mixture the test passes values that sum to 1.0 (0.75 + 0.2 +
				// 0.05).
				this.molarFraction = molarFraction;			// Molar composition in percentage [%]
				this.temperatureBase = temperatureBase;		// Temperature in standard condition [C degrees]
				this.pressureBase = pressureBase;			// Pressure in standard condition [kPa(abs)]
				this.temperatureLine = temperatureLine;		// Temperature in operating condition [C degrees]
				this.pressureLine = pressureLine;			// Pressure in operating condition [kPa(abs)]
			}
		};

		/// <summary>
		/// Written entirely by the native call through an out parameter; its 19 doubles must stay
		/// in this order to match the native layout, and the test expects NaN in some of them,
		/// which differ between AGA 8 and AGA 10.
		/// </summary>
		[DataContract]
		public struct OutputParametersStruct
		{
			[DataMember]
			public double mixtureMolarMass;			// Mass in [g/mol]
			/// <summary>
			/// The test values fit superCompressibility = sqrt(compressibilityBase /
			/// compressibilityLine): sqrt(0.996559 / 0.848871) ≈ sqrt(1.17398) ≈ 1.0835.
			/// </summary>
			[DataMember]
			public double superCompressibility;			// Unitless [ ]
			[DataMember]
			public double densityBase;					// Density in [kg/m^3]
			/// <summary>
			/// For the test gas the value fits p·M/(Z·R·T): 4000 kPa × 20.2511 g/mol / (0.848871 ×
			/// 8.31451 × 283.15 K) ≈ 40.533 kg/m³.
			/// </summary>
			[DataMember]
			public double densityLine;					// Density in [kg/m^3]
			[DataMember]
			public double compressibilityBase;			// Unitless [ ]
			[DataMember]
			public double compressibilityLine;			// Unitless [ ]
			[DataMember]
			public double molarDensityBase;			// Molar density in [mol/dm^3] units
			/// <summary>
			/// For the test gas this equals mass density over molar mass: 40.533448 / 20.2511 ≈
			/// 2.0015 mol/dm³.
			/// </summary>
			[DataMember]
			public double molarDensityLine;			// Molar density in [mol/dm^3] units
			[DataMember]
			public double relativeDensityRealGas;		// Relative density (with respect to the density of dry air at the same temperature and pressure) for real gas [-[
			/// <summary>
			/// The test value equals molar mass over the molar mass of air: 20.2511 / 28.9625 ≈
			/// 0.6992.
			/// </summary>
			[DataMember]
			public double relativeDensityIdealGas;		// Relative density (with respect to the density of dry air at the same temperature and pressure) for ideal gas [-[
			[DataMember]
			public double heatCapacityCpRealGas;		// Molar real-gas constant-pressure-heat-capacity in [J K^-1 mol^-1] units
			[DataMember]
			public double heatCapacityCvRealGas;		// Molar real-gas constant-volume-heat-capacity in [J K^-1 mol^-1] units
			[DataMember]
			public double specificEnthalpyRealGas;		// Real-gas specific enthalpy in [J mol^-1] units
			[DataMember]
			public double specificEnthalpyIdealGas;		// Ideal-gas specific enthalpy (relative to ideal-gas enthalpy at 298.15 K) in [J mol^-1] units
			[DataMember]
			public double specificEntropyRealGas;		// Real-gas specific entropy in [J K^-1 mol^-1] units
			[DataMember]
			public double constantPressureHeatCapacityIdealGas;		// Constant-pressure-ideal-gas heat-capacity in [J K^-1 mol^-1] units
			/// <summary>
			/// In the AGA 10 test, 2488.627 / 1657.606 ≈ 1.5013, which is Cp/Cv taken from the two
			/// heat capacity fields.
			/// </summary>
			[DataMember]
			public double ratioOfSpecificHeats;		// Ratio of specific heats (Cp/Cv) [-]
			[DataMember]
			public double isentropicExponent;			// Isentropic exponent [-]
			[DataMember]
			public double speedOfSound;				// Speed of sound in [m s^-1] units

			/// <summary>
			/// Positional constructor in field order; the test uses it to lay out expected values,
			/// so the argument order must follow the field list.
			/// </summary>
			public OutputParametersStruct(double mixtureMolarMass, double superCompressibility, double densityBase, double densityLine, double compressibilityBase, double compressibilityLine, double molarDensityBase, double molarDensityLine, double relativeDensityRealGas, double relativeDensityIdealGas, double heatCapacityCpRealGas, double heatCapacityCvRealGas, double specificEnthalpyRealGas, double specificEnthalpyIdealGas, double specificEntropyRealGas, double constantPressureHeatCapacityIdealGas, double ratioOfSpecificHeats, double isentropicExponent, double speedOfSound)
			{
				this.mixtureMolarMass = mixtureMolarMass;
				this.superCompressibility = superCompressibility;
				this.densityBase = densityBase;
				this.densityLine = densityLine;
				this.compressibilityBase = compressibilityBase;
				this.compressibilityLine = compressibilityLine;
				this.molarDensityBase = molarDensityBase;
				this.molarDensityLine = molarDensityLine;
				this.relativeDensityRealGas = relativeDensityRealGas;
				this.relativeDensityIdealGas = relativeDensityIdealGas;
				this.heatCapacityCpRealGas = heatCapacityCpRealGas;
				this.heatCapacityCvRealGas = heatCapacityCvRealGas;
				this.specificEnthalpyRealGas = specificEnthalpyRealGas;
				this.specificEnthalpyIdealGas = specificEnthalpyIdealGas;
				this.specificEntropyRealGas = specificEntropyRealGas;
				this.constantPressureHeatCapacityIdealGas = constantPressureHeatCapacityIdealGas;
				this.ratioOfSpecificHeats = ratioOfSpecificHeats;
				this.isentropicExponent = isentropicExponent;
				this.speedOfSound = speedOfSound;
			}
		};

		/// <summary>
		/// Both imports take the input by reference and fill the output, and the int-sized return
		/// is read directly as the Error enum.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Error Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga8(ref InputParametersStruct inPar,
			out OutputParametersStruct outPar);
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Error Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga10(ref InputParametersStruct inPar,
			out OutputParametersStruct outPar);

		/// <summary>
		/// Returns the native code without throwing and leaves the handling of codes other than
		/// None to the caller, with outParStruct as the native call left it.
		/// </summary>
		public static Error CalculateAga8NoEx(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			return Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga8(ref inParStruct, out outParStruct);
		}

		/// <summary>
		/// Same native call, but any code other than None becomes a MathException naming the native
		/// function, the error name and its integer value.
		/// </summary>
		public static void CalculateAga8(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			Error err = Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga8(ref inParStruct, out outParStruct);
			if (err != Error.None)
			{
				throw new MathException("Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga8", err.ToString(), (int)err);
			}
		}

		/// <summary>
		/// Packs the five arguments into an InputParametersStruct and throws on any code other than
		/// None; on success it wraps the output in a reference-type OutputParameters.
		/// </summary>
		public static OutputParameters CalculateAga8(double[] molarFraction, double temperatureBase, double pressureBase, double temperatureLine, double pressureLine)
		{
			InputParametersStruct inParStruct = new InputParametersStruct(molarFraction, temperatureBase, pressureBase, temperatureLine, pressureLine);
			OutputParametersStruct outParStruct;
			Error err = Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga8(ref inParStruct, out outParStruct);
			if (err != Error.None)
			{
				throw new MathException("Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga8", err.ToString(), (int)err);
			}
			return new OutputParameters(outParStruct);
		}

		/// <summary>
		/// Uses the same structs as CalculateAga8NoEx; only the native entry point differs.
		/// </summary>
		public static Error CalculateAga10NoEx(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			return Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga10(ref inParStruct, out outParStruct);
		}

		/// <summary>
		/// Throws in the same way as CalculateAga8, with the AGA 10 function name in the exception.
		/// </summary>
		public static void CalculateAga10(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			Error err = Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga10(ref inParStruct, out outParStruct);
			if (err != Error.None)
			{
				throw new MathException("Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga10", err.ToString(), (int)err);
			}
		}

		/// <summary>
		/// Besides the AGA 8 fields, the test expects this to fill the heat capacity, enthalpy,
		/// Cp/Cv, isentropic exponent and speed-of-sound fields.
		/// </summary>
		public static OutputParameters CalculateAga10(double[] molarFraction, double temperatureBase, double pressureBase, double temperatureLine, double pressureLine)
		{
			InputParametersStruct inParStruct = new InputParametersStruct(molarFraction, temperatureBase, pressureBase, temperatureLine, pressureLine);
			OutputParametersStruct outParStruct;
			Error err = Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga10(ref inParStruct, out outParStruct);
			if (err != Error.None)
			{
				throw new MathException("Elm_Standard_Aga_Aga8Aga10Version1994_CalculateAga10", err.ToString(), (int)err);
			}
			return new OutputParameters(outParStruct);
		}

		/// <summary>
		/// The struct is a value type, so it is copied into the field on construction, and later
		/// changes to the caller's struct do not reach this holder.
		/// </summary>
		public class OutputParameters
		{
			public OutputParametersStruct outParStruct;

			public OutputParameters(OutputParametersStruct outParStruct)
			{
				this.outParStruct = outParStruct;
			}
		};

		/// <summary>
		/// Returns one string per case, in this order: AGA 8 on a methane, ethane and propane mix,
		/// AGA 10 on the same mix, then AGA 10 on an all-zero composition.
		/// </summary>
		public static List<String> Test()
		{
			List<String> result = new List<String>();
			{
				try
				{
					// Sized from the enum count (21) so the array exactly fills the struct's
					// 21-element inline array.
					double[] molarFraction = new double[Enum.GetValues(typeof(GasComponent)).Length];
					Array.Clear(molarFraction, 0, molarFraction.Length);
					// Indices come from the enum values; 0.75 + 0.2 + 0.05 = 1.0, and every other
					// component stays zero.
					molarFraction[(int)GasComponent.Methane] = 0.75;
					molarFraction[(int)GasComponent.Ethane] = 0.2;
					molarFraction[(int)GasComponent.Propane] = 0.05;
					// Base conditions are 15 °C and 101.325 kPa(abs), and line conditions 10 °C
					// and 4000 kPa(abs), in the units given by the struct.
					OutputParameters actRslt = CalculateAga8(molarFraction, 15.0, 101.325, 10.0, 4000.0);
					// The NaN entries are fields this AGA 8 case expects to be left uncomputed.
					OutputParametersStruct expRslt = new OutputParametersStruct(
						20.2511,	// mixtureMolarMass in [g/mol]
						1.083504,	// superCompressibility unitless [-]
						0.859423,	// densityBase in [kg/m^3]
						40.533448,	// densityLine in [kg/m^3]
						0.996559,	// compressibilityBase unitless [-]
						0.848871,	// compressibilityLine unitless [-]
						Double.NaN,	// molarDensityBase in [mol/dm^3]
						2.001543,	// molarDensityLine in [mol/dm^3]
						0.701336,	// relativeDensityRealGas unitless [-]
						0.699217,	// relativeDensityIdealGas unitless [-]
						Double.NaN,	// heatCapacityCpRealGas in [J K^-1 mol^-1]
						Double.NaN,	// heatCapacityCvRealGas in [J K^-1 mol^-1]
						Double.NaN,	// specificEnthalpyRealGas in [J mol^-1]
						Double.NaN,	// specificEnthalpyIdealGas in [J mol^-1]
						Double.NaN,	// specificEntropyRealGas in [J K^-1 mol^-1]
						Double.NaN,	// constantPressureHeatCapacityIdealGas in [J K^-1 mol^-1]
						Double.NaN,	// ratioOfSpecificHeats in [-]
						Double.NaN,	// isentropicExponent unitless [-]
						Double.NaN	// speedOfSound in [m s^-1]
					);
					// The && chain stops at the first mismatch and yields one pass or fail per
					// case; molarDensityBase and specificEntropyRealGas are not compared.
					bool tstRslt =
						WrapperUtilities.IsExpected(actRslt.outParStruct.mixtureMolarMass, expRslt.mixtureMolarMass) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.superCompressibility, expRslt.superCompressibility) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.densityBase, expRslt.densityBase) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.densityLine, expRslt.densityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.compressibilityBase, expRslt.compressibilityBase) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.compressibilityLine, expRslt.compressibilityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.molarDensityLine, expRslt.molarDensityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.relativeDensityRealGas, expRslt.relativeDensityRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.relativeDensityIdealGas, expRslt.relativeDensityIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.heatCapacityCpRealGas, expRslt.heatCapacityCpRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.heatCapacityCvRealGas, expRslt.heatCapacityCvRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.specificEnthalpyRealGas, expRslt.specificEnthalpyRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.specificEnthalpyIdealGas, expRslt.specificEnthalpyIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.constantPressureHeatCapacityIdealGas, expRslt.constantPressureHeatCapacityIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.ratioOfSpecificHeats, expRslt.ratioOfSpecificHeats) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.isentropicExponent, expRslt.isentropicExponent) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.speedOfSound, expRslt.speedOfSound);
					result.Add(tstRslt.ToString());
				}
				catch (MathException ex)
				{
					// A MathException from a native failure carries a code other than None, so a
					// failing AGA 8 call is recorded as False.
					result.Add((ex.error == (int)Error.None).ToString());
				}
				catch (Exception)
				{
					// Any other exception, such as a marshalling failure, is recorded as the
					// literal "exception".
					result.Add("exception");
				}
			}
			{
				try
				{
					double[] molarFraction = new double[Enum.GetValues(typeof(GasComponent)).Length];
					Array.Clear(molarFraction, 0, molarFraction.Length);
					molarFraction[(int)GasComponent.Methane] = 0.75;
					molarFraction[(int)GasComponent.Ethane] = 0.2;
					molarFraction[(int)GasComponent.Propane] = 0.05;
					OutputParameters actRslt = CalculateAga10(molarFraction, 15.0, 101.325, 10.0, 4000.0);
					// Same mixture and conditions as the AGA 8 case; the first ten expected values
					// are the same, and AGA 10 adds the thermodynamic and acoustic fields.
					OutputParametersStruct expRslt = new OutputParametersStruct(
						20.2511,	// mixtureMolarMass in [g/mol]
						1.083504,	// superCompressibility unitless [-]
						0.859423,	// densityBase in [kg/m^3]
						40.533448,	// densityLine in [kg/m^3]
						0.996559,	// compressibilityBase unitless [-]
						0.848871,	// compressibilityLine unitless [-]
						Double.NaN,	// molarDensityBase in [mol/dm^3]
						2.001543,	// molarDensityLine in [mol/dm^3]
						0.701336,	// relativeDensityRealGas unitless [-]
						0.699217,	// relativeDensityIdealGas unitless [-]
						2488.627,	// heatCapacityCpRealGas in [J K^-1 mol^-1]
						1657.606,	// heatCapacityCvRealGas in [J K^-1 mol^-1]
						434197.305,	// specificEnthalpyRealGas in [J mol^-1]
						494614.428,	// specificEnthalpyIdealGas in [J mol^-1]
						Double.NaN,	// specificEntropyRealGas in [J K^-1 mol^-1]
						1977.967,	// constantPressureHeatCapacityIdealGas in [J K^-1 mol^-1]
						1.501338,	// ratioOfSpecificHeats in [-]
						1.265999,	// isentropicExponent unitless [-]
						353.459747	// speedOfSound in [m s^-1]
					);
					bool tstRslt =
						WrapperUtilities.IsExpected(actRslt.outParStruct.mixtureMolarMass, expRslt.mixtureMolarMass) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.superCompressibility, expRslt.superCompressibility) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.densityBase, expRslt.densityBase) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.densityLine, expRslt.densityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.compressibilityBase, expRslt.compressibilityBase) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.compressibilityLine, expRslt.compressibilityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.molarDensityLine, expRslt.molarDensityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.relativeDensityRealGas, expRslt.relativeDensityRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.relativeDensityIdealGas, expRslt.relativeDensityIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.heatCapacityCpRealGas, expRslt.heatCapacityCpRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.heatCapacityCvRealGas, expRslt.heatCapacityCvRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.specificEnthalpyRealGas, expRslt.specificEnthalpyRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.specificEnthalpyIdealGas, expRslt.specificEnthalpyIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.constantPressureHeatCapacityIdealGas, expRslt.constantPressureHeatCapacityIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.ratioOfSpecificHeats, expRslt.ratioOfSpecificHeats) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.isentropicExponent, expRslt.isentropicExponent) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.speedOfSound, expRslt.speedOfSound);
					result.Add(tstRslt.ToString());
				}
				catch (MathException ex)
				{
					result.Add((ex.error == (int)Error.None).ToString());
				}
				catch (Exception)
				{
					result.Add("exception");
				}
			}
			// Input all zeros
			{
				try
				{
					// No component is set, so the composition sums to zero.
					double[] molarFraction = new double[Enum.GetValues(typeof(GasComponent)).Length];
					Array.Clear(molarFraction, 0, molarFraction.Length);
					// This call is expected to fail in native code; the expected struct below
					// reuses the mixture values and matters only if the call returns normally.
					OutputParameters actRslt = CalculateAga10(molarFraction, 15.0, 101.325, 10.0, 4000.0);
					OutputParametersStruct expRslt = new OutputParametersStruct(
						20.2511,	// mixtureMolarMass in [g/mol]
						1.083504,	// superCompressibility unitless [-]
						0.859423,	// densityBase in [kg/m^3]
						40.533448,	// densityLine in [kg/m^3]
						0.996559,	// compressibilityBase unitless [-]
						0.848871,	// compressibilityLine unitless [-]
						Double.NaN,	// molarDensityBase in [mol/dm^3]
						2.001543,	// molarDensityLine in [mol/dm^3]
						0.701336,	// relativeDensityRealGas unitless [-]
						0.699217,	// relativeDensityIdealGas unitless [-]
						2488.627,	// heatCapacityCpRealGas in [J K^-1 mol^-1]
						1657.606,	// heatCapacityCvRealGas in [J K^-1 mol^-1]
						434197.305,	// specificEnthalpyRealGas in [J mol^-1]
						494614.428,	// specificEnthalpyIdealGas in [J mol^-1]
						Double.NaN,	// specificEntropyRealGas in [J K^-1 mol^-1]
						1977.967,	// constantPressureHeatCapacityIdealGas in [J K^-1 mol^-1]
						1.501338,	// ratioOfSpecificHeats in [-]
						1.265999,	// isentropicExponent unitless [-]
						353.459747	// speedOfSound in [m s^-1]
					);
					bool tstRslt =
						WrapperUtilities.IsExpected(actRslt.outParStruct.mixtureMolarMass, expRslt.mixtureMolarMass) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.superCompressibility, expRslt.superCompressibility) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.densityBase, expRslt.densityBase) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.densityLine, expRslt.densityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.compressibilityBase, expRslt.compressibilityBase) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.compressibilityLine, expRslt.compressibilityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.molarDensityLine, expRslt.molarDensityLine) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.relativeDensityRealGas, expRslt.relativeDensityRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.relativeDensityIdealGas, expRslt.relativeDensityIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.heatCapacityCpRealGas, expRslt.heatCapacityCpRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.heatCapacityCvRealGas, expRslt.heatCapacityCvRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.specificEnthalpyRealGas, expRslt.specificEnthalpyRealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.specificEnthalpyIdealGas, expRslt.specificEnthalpyIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.constantPressureHeatCapacityIdealGas, expRslt.constantPressureHeatCapacityIdealGas) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.ratioOfSpecificHeats, expRslt.ratioOfSpecificHeats) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.isentropicExponent, expRslt.isentropicExponent) &&
						WrapperUtilities.IsExpected(actRslt.outParStruct.speedOfSound, expRslt.speedOfSound);
					result.Add(tstRslt.ToString());
				}
				catch (MathException ex)
				{
					// For this case, passing means a MathException that carries Error.General.
					result.Add((ex.error == (int)Error.General).ToString());
				}
				catch (Exception)
				{
					result.Add("exception");
				}
			}

			return result;
		}
	}
}
