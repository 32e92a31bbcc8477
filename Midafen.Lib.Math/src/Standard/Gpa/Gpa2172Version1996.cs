/*
 * Wraps the native calculation of heating values, relative density, compressibility and molar mass
 * for a gas mixture given as 21 molar fractions indexed by GasComponent. Inputs go by reference in
 * InputParametersStruct, whose fraction array is marshaled inline as 21 doubles, and results
 * return in OutputParametersStruct with an Error code. CalculateNoEx returns the code as is, and
 * the Calculate overloads throw MathException on any nonzero code. The field-based overload builds
 * the struct and wraps the result in OutputParameters. Test checks one mixture against reference
 * values after scaling and one all-zero mixture that must be rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Standard.Gpa
{
	public class Gpa2172Version1996
	{
		// Wrapper -----------------------------------------------------------------------------

		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Error Elm_Standard_Gpa_Gpa2172Version1996_Calculate(
			ref InputParametersStruct inPar,
			out OutputParametersStruct outPar);

		/// <summary>
		/// Never throws; check the result for None before using outParStruct.
		/// </summary>
		public static Error CalculateNoEx(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			return Elm_Standard_Gpa_Gpa2172Version1996_Calculate(ref inParStruct, out outParStruct);
		}

		public static void Calculate(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			Error error = Elm_Standard_Gpa_Gpa2172Version1996_Calculate(ref inParStruct, out outParStruct);
			if (error != Error.None)
			{
				throw new MathException("Elm_Standard_Gpa_Gpa2172Version1996_Calculate", error.ToString(), (int)error);
			}
		}

		// Helper ---------------------------------------------------------------------------

		public class OutputParameters
		{
			public OutputParametersStruct outParStruct;

			public OutputParameters(OutputParametersStruct outParStruct)
			{
				this.outParStruct = outParStruct;
			}
		}

		/// <summary>
		/// molarFraction needs 21 entries in GasComponent order to match the SizeConst of the
		/// marshaled array.
		/// </summary>
		public static OutputParameters Calculate(
			CalculationType calculationType,
			double temperatureDensity,
			double temperatureHeating,
			double pressure,
			double[] molarFraction,
			double humidityRelative,
			double humidityGas,
			double excessAirFraction)
		{
			InputParametersStruct inPar = new InputParametersStruct(calculationType, temperatureDensity, temperatureHeating, pressure, molarFraction, humidityRelative, humidityGas, excessAirFraction);
			OutputParametersStruct outPar;
			Error error = Elm_Standard_Gpa_Gpa2172Version1996_Calculate(ref inPar, out outPar);
			if (error != Error.None)
			{
				throw new MathException("Elm_Standard_Gpa_Gpa2172Version1996_Calculate", error.ToString(), (int)error);
			}
			return new OutputParameters(outPar);
		}

		#region Test

		public static List<string> Test()
		{
			List<string> ret = new List<string>();

			try
			{
				// Sizing from the GasComponent count gives 21 entries, the length SizeConst
				// requires.
				double[] molarFraction = new double[Enum.GetValues(typeof(GasComponent)).Length];
				Array.Clear(molarFraction, 0, molarFraction.Length);
				// Indices 0 to 7 are Methane through NHexane; together with helium, nitrogen and
				// carbon dioxide the fractions sum to 0.9763 + 0.0003 + 0.0032 + 0.0202 = 1.0000.
				molarFraction[(int)GasComponent.Methane] = 0.8302;
				molarFraction[(int)GasComponent.Ethane] = 0.0745;
				molarFraction[(int)GasComponent.Propane] = 0.0439;
				molarFraction[(int)GasComponent.IButane] = 0.0083;
				molarFraction[(int)GasComponent.NButane] = 0.0108;
				molarFraction[(int)GasComponent.IPentane] = 0.0031;
				molarFraction[(int)GasComponent.NPentane] = 0.0025;
				molarFraction[(int)GasComponent.NHexane] = 0.0030;
				molarFraction[(int)GasComponent.Helium] = 0.0003;
				molarFraction[(int)GasComponent.Nitrogen] = 0.0032;
				molarFraction[(int)GasComponent.CarbonDioxide] = 0.0202;
				// Dry case: the same temperature is used for density and heating, and humidity and
				// excess air are zero.
				OutputParameters outParTemp = Calculate(CalculationType.Dry, 288.705555555555562, 288.705555555555562, 101.325344608558811, molarFraction, 0, 0, 0);
				OutputParametersStruct outPar = new OutputParametersStruct(22111.0, 1179.7, 1183.6, 0.70109, 0.99677, 20.248, 0.69909);
				// The three heating values are scaled by fixed factors before comparison, while
				// the other outputs are compared as returned.
				outParTemp.outParStruct.heatingValueMass *= 0.429923;
				outParTemp.outParStruct.heatingValueIdeal *= 0.0268392;
				outParTemp.outParStruct.heatingValueReal *= 0.0268392;
				// Each output is rounded to the precision of its reference value before IsExpected
				// compares them; for example, molar mass is compared at 3 decimals against 20.248.
				bool res = WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.heatingValueMass, 0), WrapperUtilities.Round(outPar.heatingValueMass, 0)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.heatingValueIdeal, 1), WrapperUtilities.Round(outPar.heatingValueIdeal, 1)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.heatingValueReal, 1), WrapperUtilities.Round(outPar.heatingValueReal, 1)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.relativeDensity, 5), WrapperUtilities.Round(outPar.relativeDensity, 5)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.compressibility, 5), WrapperUtilities.Round(outPar.compressibility, 5)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.molarMass, 3), WrapperUtilities.Round(outPar.molarMass, 3)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.molarMassRatio, 5), WrapperUtilities.Round(outPar.molarMassRatio, 5));
				ret.Add((res).ToString());
			}
			catch (MathException ex)
			{
				// Calculate throws only for nonzero codes, so this branch always records False.
				ret.Add((ex.error == (int)Error.None).ToString());
			}
			catch (Exception)
			{
				ret.Add("exception");
			}

			try
			{
				double[] molarFraction = new double[Enum.GetValues(typeof(GasComponent)).Length];
				// Every fraction stays zero, so the total is 0; a throw with code 2
				// (MolarFractionsTotal) records True.
				Array.Clear(molarFraction, 0, molarFraction.Length);
				OutputParameters outParTemp = Calculate(CalculationType.Dry, 288.705555555555562, 288.705555555555562, 101.325344608558811, molarFraction, 0, 0, 0);
				OutputParametersStruct outPar = new OutputParametersStruct(22111.0, 1179.7, 1183.6, 0.70109, 0.99677, 20.248, 0.69909);
				outParTemp.outParStruct.heatingValueMass *= 0.429923;
				outParTemp.outParStruct.heatingValueIdeal *= 0.0268392;
				outParTemp.outParStruct.heatingValueReal *= 0.0268392;
				bool res = WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.heatingValueMass, 0), WrapperUtilities.Round(outPar.heatingValueMass, 0)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.heatingValueIdeal, 1), WrapperUtilities.Round(outPar.heatingValueIdeal, 1)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.heatingValueReal, 1), WrapperUtilities.Round(outPar.heatingValueReal, 1)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.relativeDensity, 5), WrapperUtilities.Round(outPar.relativeDensity, 5)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.compressibility, 5), WrapperUtilities.Round(outPar.compressibility, 5)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.molarMass, 3), WrapperUtilities.Round(outPar.molarMass, 3)) &&
					WrapperUtilities.IsExpected(WrapperUtilities.Round(outParTemp.outParStruct.molarMassRatio, 5), WrapperUtilities.Round(outPar.molarMassRatio, 5));
				ret.Add((res).ToString());
			}
			catch (MathException ex)
			{
				ret.Add((ex.error == (int)Error.MolarFractionsTotal).ToString());
			}
			catch (Exception)
			{
				ret.Add("exception");
			}

			return ret;
		}

		#endregion

		// Types -------------------------------------------------------------------------------

		#region Types

		[DataContract]
		public struct InputParametersStruct
		{
			/// <summary>
			/// The fields are private, so the struct is filled only through its constructor, and
			/// their declaration order is the layout the native function reads.
			/// </summary>
			[DataMember]
			CalculationType calculationType;
			[DataMember]
			double temperatureDensity;
			[DataMember]
			double temperatureHeating;
			[DataMember]
			double pressure;
			/// <summary>
			/// ByValArray embeds the doubles in the struct itself rather than passing a pointer, so
			/// the array length must equal SizeConst, which matches the 21 GasComponent members.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
			[DataMember()]
			double[] molarFraction;
			[DataMember]
			double humidityRelative;
			[DataMember]
			double humidityGas;
			[DataMember]
			double excessAirFraction;


			public InputParametersStruct(
				CalculationType calculationType,
				double temperatureDensity,
				double temperatureHeating,
				double pressure,
				double[] molarFraction,
				double humidityRelative,
				double humidityGas,
				double excessAirFraction)
			{
				this.calculationType = calculationType;
				this.temperatureDensity = temperatureDensity;
				this.temperatureHeating = temperatureHeating;
				this.pressure = pressure;
				this.molarFraction = molarFraction;
				this.humidityRelative = humidityRelative;
				this.humidityGas = humidityGas;
				this.excessAirFraction = excessAirFraction;
			}
		}

		/// <summary>
		/// Field order must match the native output layout, because the native function writes the
		/// values in declaration order.
		/// </summary>
		[DataContract]
		public struct OutputParametersStruct
		{
			[DataMember]
			public double heatingValueMass;
			[DataMember]
			public double heatingValueIdeal;
			[DataMember]
			public double heatingValueReal;
			[DataMember]
			public double relativeDensity;
			[DataMember]
			public double compressibility;
			[DataMember]
			public double molarMass;
			[DataMember]
			public double molarMassRatio;

			/// <summary>
			/// Argument order follows field order; Test uses this constructor to hold reference
			/// values.
			/// </summary>
			public OutputParametersStruct(double heatingValueMass, double heatingValueIdeal, double heatingValueReal, double relativeDensity, double compressibility, double molarMass, double molarMassRatio)
			{
				this.heatingValueMass = heatingValueMass;
				this.heatingValueIdeal = heatingValueIdeal;
				this.heatingValueReal = heatingValueReal;
				this.relativeDensity = relativeDensity;
				this.compressibility = compressibility;
				this.molarMass = molarMass;
				this.molarMassRatio = molarMassRatio;
			}
		}

		/// <summary>
		/// Only Dry is used by Test, with both humidity inputs set to zero.
		/// </summary>
		[DataContract]
		public enum CalculationType
		{
			[EnumMember]
			Dry = 0,
			[EnumMember]
			Saturated = 1,
			[EnumMember]
			Wet = 2
		}


		/// <summary>
		/// Codes come directly from the native return value, and MathException keeps both the
		/// integer and the name.
		/// </summary>
		[DataContract]
		public enum Error
		{
			[EnumMember]
			None = 0,
			[EnumMember]
			CalculationType = 1,
			[EnumMember]
			MolarFractionsTotal = 2,
			[EnumMember]
			Humidity = 3
		}


		/// <summary>
		/// Member order fixes each component's index into molarFraction, counting from Methane = 0
		/// to CarbonDioxide = 20; inserting or reordering members shifts every index sent to the
		/// native side and changes the array length Test allocates.
		/// </summary>
		[DataContract]
		public enum GasComponent
		{
			[EnumMember]
			Methane = 0,
			[EnumMember]
			Ethane,
			[EnumMember]
			Propane,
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
			Hydrogen,
			[EnumMember]
			Helium,
			[EnumMember]
			Water,
			[EnumMember]
			CarbonMonoxide,
			[EnumMember]
			Nitrogen,
			[EnumMember]
			Oxygen,
			[EnumMember]
			HydrogenSulphide,
			[EnumMember]
			Argon,
			[EnumMember]
			CarbonDioxide
		}
		#endregion
	}
}
