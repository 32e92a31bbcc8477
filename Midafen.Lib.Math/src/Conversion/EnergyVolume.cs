/*
 * Converts an energy-per-volume value between units through the native library. ConvertNoEx
 * returns the native error code unchanged, while Convert throws MathException on any nonzero code.
 * Test runs one valid conversion and one with an out-of-range source unit, and records each
 * outcome as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Conversion
{
	public class EnergyVolume
	{
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Error Elm_Conversion_EnergyVolume_Convert(double energyVolumeFrom, Unit unitFrom, Unit unitTo, out double energyVolumeTo);

		public static Error ConvertNoEx(double energyVolumeFrom, Unit unitFrom, Unit unitTo, out double energyVolumeTo)
		{
			return Elm_Conversion_EnergyVolume_Convert(energyVolumeFrom, unitFrom, unitTo, out energyVolumeTo);
		}

		public static double Convert(double energyVolumeFrom, Unit unitFrom, Unit unitTo)
		{
			double energyVolumeTo;
			Error error = Elm_Conversion_EnergyVolume_Convert(energyVolumeFrom, unitFrom, unitTo, out energyVolumeTo);
			// Any code other than None throws, so the caller never receives the output of a failed
			// conversion.
			if (error != Error.None)
			{
				throw new MathException("Elm_Conversion_EnergyVolume_Convert", error.ToString(), (int)error);
			}
			return energyVolumeTo;
		}

		#region Test

		public static List<string> Test()
		{
			List<string> ret = new List<string>();

			try
			{
				double testValue = Convert(1000000, Unit.JPerM3, Unit.BtuPerFt3);
				ret.Add((WrapperUtilities.IsExpected(testValue, 26.8390897200159)).ToString());
			}
			catch (MathException ex)
			{
				// Convert throws only for nonzero codes, so reaching this branch always records
				// False.
				ret.Add((ex.error == (int)Error.None).ToString());
			}
			catch (Exception)
			{
				ret.Add("exception");
			}

			try
			{
				// Casting -1 gives a Unit outside the enum; the case records True when the call
				// throws with code 1 (UnitFrom).
				double testValue = Convert(1000000, (Unit)(-1), Unit.BtuPerFt3);
				ret.Add((WrapperUtilities.IsExpected(testValue, 26.8390897200159)).ToString());
			}
			catch (MathException ex)
			{
				ret.Add((ex.error == (int)Error.UnitFrom).ToString());
			}
			catch (Exception)
			{
				ret.Add("exception");
			}

			return ret;
		}

		#endregion

		#region Types

		[DataContract]
		public enum Unit
		{
			[EnumMember]
			JPerM3 = 0,
			[EnumMember]
			BtuPerFt3 = 1,
			[EnumMember]
			CalPerM3 = 2,
		}

		[DataContract]
		public enum Error
		{
			[EnumMember]
			None = 0,
			[EnumMember]
			UnitFrom = 1,
			[EnumMember]
			UnitTo = 2,
		}

		#endregion
	}
}
