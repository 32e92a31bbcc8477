/*
 * Converts a volume flow rate between cubic metres and cubic feet per second, hour or day through
 * one native call. ConvertNoEx returns the native error code alongside the result, while Convert
 * throws MathException on any code other than None. Test runs one valid conversion and one with an
 * invalid source unit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Conversion
{
	public class VolumeTime
	{
		/// <summary>
		/// Values reach native code as their integer codes, so the order starting at M3PerSec = 0
		/// must match the library.
		/// </summary>
		[DataContract]
		public enum Unit
		{
			[EnumMember]
			M3PerSec = 0,
			[EnumMember]
			M3PerHour,
			[EnumMember]
			M3PerDay,
			[EnumMember]
			Ft3PerSec,
			[EnumMember]
			Ft3PerHour,
			[EnumMember]
			Ft3PerDay,
		};

		/// <summary>
		/// Native return code; None (0) means volumeTimeTo holds a result.
		/// </summary>
		[DataContract]
		public enum Error
		{
			[EnumMember]
			None = 0,
			[EnumMember]
			UnitFrom,
			[EnumMember]
			UnitTo,
		};

		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Error Elm_Conversion_VolumeTime_Convert(double volumeTimeFrom, Unit unitFrom, Unit unitTo,
			out double volumeTimeTo);

		public static Error ConvertNoEx(double volumeTimeFrom, Unit unitFrom, Unit unitTo, out double volumeTimeTo)
		{
			return Elm_Conversion_VolumeTime_Convert(volumeTimeFrom, unitFrom, unitTo, out volumeTimeTo);
		}

		public static double Convert(double volumeTimeFrom, Unit unitFrom, Unit unitTo)
		{
			double volumeTimeTo;
			Error err = Elm_Conversion_VolumeTime_Convert(volumeTimeFrom, unitFrom, unitTo, out volumeTimeTo);
			// The exception carries the native function name, the error name and its integer code,
			// and the result is returned only when no throw happens.
			if (err != Error.None)
			{
				throw new MathException("Elm_Conversion_VolumeTime_Convert", err.ToString(), (int)err);
			}
			return volumeTimeTo;
		}

		public static List<String> Test()
		{
			List<String> result = new List<String>();
			{
				try
				{
					// 100 m³/s × 86400 s/day × about 35.3147 ft³/m³ ≈ 3.0512e8 ft³/day, the
					// expected value.
					double actRslt = Convert(100.0, Unit.M3PerSec, Unit.Ft3PerDay);
					result.Add(WrapperUtilities.IsExpected(actRslt, 3.051186837519e+08).ToString());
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
			{
				try
				{
					// Casting -1 gives a Unit outside the defined codes; the native side is
					// expected to report UnitFrom, and the catch records whether it did.
					double actRslt = Convert(100.0, (Unit)(-1), Unit.Ft3PerDay);
					result.Add(WrapperUtilities.IsExpected(actRslt, 3.051186837519e+08).ToString());
				}
				catch (MathException ex)
				{
					result.Add((ex.error == (int)Error.UnitFrom).ToString());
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
