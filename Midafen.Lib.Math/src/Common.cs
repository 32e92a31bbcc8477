/*
 * Produces and classifies IEEE 754 special values (NaN, positive and negative infinity) through
 * the native library, so managed code sees the same values the native routines produce. The
 * generator methods return native results such as 0/0 and ±1/0, and the predicate methods let
 * native code classify a managed double. Test checks both directions: native-made values are
 * classified with Double's own predicates, and CLR constants are classified by the native
 * predicates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math
{
	public class Common
	{
		/// <summary>
		/// Parameterless imports that return doubles; under IEEE 754, 0/0 gives NaN, +1/0 positive
		/// infinity and −1/0 negative infinity.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Common_DivideZeroByZero();
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Common_DividePlusOneByZero();
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Common_DivideMinusOneByZero();
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Common_Nan();
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Common_PosInf();
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Common_NegInf();
		/// <summary>
		/// Boolean returns use the default 4-byte BOOL marshalling, so any nonzero native value
		/// reads as true.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Boolean Elm_Common_IsNan(double value);
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Boolean Elm_Common_IsPosInf(double value);
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Boolean Elm_Common_IsNegInf(double value);
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern Boolean Elm_Common_IsInvalid(double value);


		/// <summary>
		/// Lets callers get 0/0 computed in native code rather than in the CLR.
		/// </summary>
		public static double DivideZeroByZero()
		{
			return Elm_Common_DivideZeroByZero();
		}
		public static double DividePlusOneByZero()
		{
			return Elm_Common_DividePlusOneByZero();
		}
		public static double DivideMinusOneByZero()
		{
			return Elm_Common_DivideMinusOneByZero();
		}
		public static double Nan()
		{
			return Elm_Common_Nan();
		}
		public static double PosInf()
		{
			return Elm_Common_PosInf();
		}
		public static double NegInf()
		{
			return Elm_Common_NegInf();
		}
		public static Boolean IsNan(double value)
		{
			return Elm_Common_IsNan(value);
		}
		public static Boolean IsPosInf(double value)
		{
			return Elm_Common_IsPosInf(value);
		}
		public static Boolean IsNegInf(double value)
		{
			return Elm_Common_IsNegInf(value);
		}
		/// <summary>
		/// Test expects true for NaN and for both infinities, so this one check covers all three
		/// non-finite cases.
		/// </summary>
		public static Boolean IsInvalid(double value)
		{
			return Elm_Common_IsInvalid(value);
		}

		public static List<String> Test()
		{
			List<String> result = new List<String>();
			// Twelve entries in a fixed order; each is "True" when its check passes.
			result.Add(Double.IsNaN(DivideZeroByZero()).ToString());
			result.Add(Double.IsPositiveInfinity(DividePlusOneByZero()).ToString());
			result.Add(Double.IsNegativeInfinity(DivideMinusOneByZero()).ToString());
			result.Add(Double.IsNaN(Nan()).ToString());
			result.Add(Double.IsPositiveInfinity(PosInf()).ToString());
			result.Add(Double.IsNegativeInfinity(NegInf()).ToString());
			// Reverse direction: CLR constants are passed into native code and classified there.
			result.Add(IsNan(Double.NaN).ToString());
			result.Add(IsPosInf(Double.PositiveInfinity).ToString());
			result.Add(IsNegInf(Double.NegativeInfinity).ToString());
			result.Add(IsInvalid(Double.NaN).ToString());
			result.Add(IsInvalid(Double.PositiveInfinity).ToString());
			result.Add(IsInvalid(Double.NegativeInfinity).ToString());
			return result;
		}
	}
}
