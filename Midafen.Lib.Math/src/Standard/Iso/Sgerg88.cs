/*
 * Wraps the native compressibility and molar-mass calculation. Inputs go to the native side by
 * reference in InputParametersStruct, and results come back in OutputParametersStruct along with
 * an Error code that decides the outcome. CalculateNoEx returns that code unchanged, and both
 * Calculate overloads throw MathException on any nonzero code. The field-based overload packs its
 * arguments into the struct and wraps the result in OutputParameters. Test checks one valid case
 * against reference values and one case with an out-of-range temperature.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Standard.Iso
{
	public class Sgerg88
	{
		// Wrapper -----------------------------------------------------------------------------

		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Error Elm_Standard_Iso_Sgerg88_Calculate(
			ref InputParametersStruct inPar,
			out OutputParametersStruct outPar);

		/// <summary>
		/// Never throws; check the result for None before relying on outParStruct.
		/// </summary>
		public static Error CalculateNoEx(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			return Elm_Standard_Iso_Sgerg88_Calculate(ref inParStruct, out outParStruct);
		}

		public static void Calculate(ref InputParametersStruct inParStruct, out OutputParametersStruct outParStruct)
		{
			Error error = Elm_Standard_Iso_Sgerg88_Calculate(ref inParStruct, out outParStruct);
			if (error != Error.None)
			{
				throw new MathException("Elm_Standard_Iso_Sgerg88_Calculate", error.ToString(), (int)error);
			}
		}

		// Helper -----------------------------------------------------------------------------

		public class OutputParameters
		{
			/// <summary>
			/// Holds its own copy of the results, since OutputParametersStruct is a value type.
			/// </summary>
			public OutputParametersStruct outParStruct;

			public OutputParameters(OutputParametersStruct outParStruct)
			{
				this.outParStruct = outParStruct;
			}
		}

		public static OutputParameters Calculate(
			double temperature,
			double pressure,
			double relativeDensity,
			double molarFractionN2,
			double molarFractionCO2,
			double molarFractionH2,
			double calorificValue,
			double temperatureAbsoluteZero,
			Method method)
		{
			InputParametersStruct inPar = new InputParametersStruct(temperature, pressure, relativeDensity, molarFractionN2, molarFractionCO2, molarFractionH2, calorificValue, temperatureAbsoluteZero, method);
			OutputParametersStruct outPar;
			Error error = Elm_Standard_Iso_Sgerg88_Calculate(ref inPar, out outPar);
			if (error != Error.None)
			{
				throw new MathException("Elm_Standard_Iso_Sgerg88_Calculate", error.ToString(), (int)error);
			}
			return new OutputParameters(outPar);
		}

		#region Test

		public static List<string> Test()
		{
			List<string> ret = new List<string>();

			try
			{
				// With temperature -3.15, absolute zero -273.15, pressure 60 and method N2, the
				// results must match compressibility 0.88569 and molar mass 17.32474 within
				// IsExpected.
				OutputParameters outParTemp = Calculate(-3.15, 60, 0.599, 0, 0.016, 0.095, 34.16, -273.15, Method.N2);
				OutputParametersStruct outPar = new OutputParametersStruct(0.88569, 17.32474);
				bool res = WrapperUtilities.IsExpected(outParTemp.outParStruct.compressibility, outPar.compressibility) && WrapperUtilities.IsExpected(outParTemp.outParStruct.molarMass, outPar.molarMass);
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
				// Only the temperature changes, to 100; a throw with code 1 (Temperature) records
				// True.
				OutputParameters outParTemp = Calculate(100, 60, 0.599, 0, 0.016, 0.095, 34.16, -273.15, Method.N2);
				OutputParametersStruct outPar = new OutputParametersStruct(0.88569, 17.32474);
				bool res = WrapperUtilities.IsExpected(outParTemp.outParStruct.compressibility, outPar.compressibility) && WrapperUtilities.IsExpected(outParTemp.outParStruct.molarMass, outPar.molarMass);
				ret.Add((res).ToString());
			}
			catch (MathException ex)
			{
				ret.Add((ex.error == (int)Error.Temperature).ToString());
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
			/// Field declaration order is the sequential layout the native function reads, so
			/// reordering fields changes which native parameter each value lands in.
			/// </summary>
			[DataMember]
			public double temperature;
			[DataMember]
			public double pressure;
			[DataMember]
			public double relativeDensity;
			[DataMember]
			public double molarFractionN2;
			[DataMember]
			public double molarFractionCO2;
			[DataMember]
			public double molarFractionH2;
			[DataMember]
			public double calorificValue;
			[DataMember]
			public double temperatureAbsoluteZero;
			[DataMember]
			public Method method;

			public InputParametersStruct(double temperature, double pressure, double relativeDensity, double molarFractionN2, double molarFractionCO2, double molarFractionH2, double calorificValue, double temperatureAbsoluteZero, Method method)
			{
				this.temperature = temperature;
				this.pressure = pressure;
				this.relativeDensity = relativeDensity;
				this.molarFractionN2 = molarFractionN2;
				this.molarFractionCO2 = molarFractionCO2;
				this.molarFractionH2 = molarFractionH2;
				this.calorificValue = calorificValue;
				this.temperatureAbsoluteZero = temperatureAbsoluteZero;
				this.method = method;
			}
		}

		[DataContract]
		public struct OutputParametersStruct
		{
			[DataMember]
			public double compressibility;
			[DataMember]
			public double molarMass;

			public OutputParametersStruct(double compressibility, double molarMass)
			{
				this.compressibility = compressibility;
				this.molarMass = molarMass;
			}
		}

		/// <summary>
		/// Values are taken directly from the native return value, and MathException keeps both the
		/// integer and the member name.
		/// </summary>
		[DataContract]
		public enum Error
		{
			[EnumMember]
			None = 0,
			[EnumMember]
			Temperature = 1,
			[EnumMember]
			Pressure = 2,
			[EnumMember]
			RelativeDensity = 3,
			[EnumMember]
			CalorificValue = 4,
			[EnumMember]
			N2 = 5,
			[EnumMember]
			CO2 = 6,
			[EnumMember]
			N2CO2 = 7,
			[EnumMember]
			Input = 8,
			[EnumMember]
			Converge = 9,
			[EnumMember]
			Solution = 10,
			[EnumMember]
			Method = 11,
		}

		/// <summary>
		/// The numeric value of the chosen member is passed unchanged to the native side inside
		/// InputParametersStruct.
		/// </summary>
		[DataContract]
		public enum Method
		{
			[EnumMember]
			N2 = 0,
			[EnumMember]
			CO2 = 1,
			[EnumMember]
			Energy = 2,
			[EnumMember]
			RelativeDensity = 3
		}

		#endregion
	}
}
