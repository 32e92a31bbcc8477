/*
 * Computes ultrasonic-meter flow profile factors from per-path gas velocities by calling into the
 * native library, with one public method for each path-pair formula. Each public method passes its
 * arguments unchanged to a matching Cdecl import and returns the native double, and managed code
 * checks neither the path count nor the array length. Test runs all three formulas on one
 * eight-path velocity set and records each comparison against 1.0 as a string.
 */
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;

namespace Midafen.Lib.Math.Product.Usm.Health
{
	/// <summary>
	/// All members are static, so calls need no instance and share no data.
	/// </summary>
	public class FlowProfileFactor
	{
		/// <summary>
		/// Resolved from Elm.dll on first call; the order and types here (a double array, then
		/// 16-bit integers) must match the native signature exactly, because Cdecl imports carry no
		/// type information across the boundary.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Product_Usm_Health_FlowProfileFactor_CalculateForAxialSwirlPaths(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths,	// The number of valid ultrasound paths in the meter [0..10]
			Int16 pathStatus // The status of individual paths. Each bit represents one path.
			);
		/// <summary>
		/// Unlike the axial-swirl form, the two half-square forms take no path-status mask.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Product_Usm_Health_FlowProfileFactor_CalculateForAxialHalfSquarePaths(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths	// The number of valid ultrasound paths in the meter [0..10]
			);
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Product_Usm_Health_FlowProfileFactor_CalculateForSwirlHalfSquarePaths(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths	// The number of valid ultrasound paths in the meter [0..10]
			);

		/// <summary>
		/// With pathStatus 255 the low eight bits are set, one for each path of an eight-path
		/// meter.
		/// </summary>
		public static double CalculateForAxialSwirlPaths(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths,	// The number of valid ultrasound paths in the meter [0..10]
			Int16 pathStatus // The status of individual paths. Each bit represents one path.
			)
		{
			return Elm_Product_Usm_Health_FlowProfileFactor_CalculateForAxialSwirlPaths(vog, numberOfPaths, pathStatus);
		}
		public static double CalculateForAxialHalfSquarePaths(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths	// The number of valid ultrasound paths in the meter [0..10]
			)
		{
			return Elm_Product_Usm_Health_FlowProfileFactor_CalculateForAxialHalfSquarePaths(vog, numberOfPaths);
		}
		public static double CalculateForSwirlHalfSquarePaths(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths	// The number of valid ultrasound paths in the meter [0..10]
			)
		{
			return Elm_Product_Usm_Health_FlowProfileFactor_CalculateForSwirlHalfSquarePaths(vog, numberOfPaths);
		}

		/// <summary>
		/// Returned entries come in a fixed order: axial-swirl, axial-half-square, then
		/// swirl-half-square.
		/// </summary>
		public static List<String> Test()
		{
			List<String> result = new List<String>();
			// Velocities rise evenly from 12 to 19 m/s over eight paths, and 255 (binary 11111111)
			// marks all eight as valid under the bit-per-path convention.
			double actRslt = FlowProfileFactor.CalculateForAxialSwirlPaths(
				new[] { 12.0, 13.0, 14.0, 15.0, 16.0, 17.0, 18.0, 19.0 }, // Velocity of gas in the meter [in m/s]
				8, // The number of valid ultrasound paths in the meter [0..10]
				255
			);
			result.Add(WrapperUtilities.IsExpected(actRslt, 1.0).ToString());
			// Same velocities and count, with no status mask because the half-square formulas take
			// none.
			actRslt = FlowProfileFactor.CalculateForAxialHalfSquarePaths(
				new[] { 12.0, 13.0, 14.0, 15.0, 16.0, 17.0, 18.0, 19.0 }, // Velocity of gas in the meter [in m/s]
				8 // The number of valid ultrasound paths in the meter [0..10]
			);
			result.Add(WrapperUtilities.IsExpected(actRslt, 1.0).ToString());
			actRslt = FlowProfileFactor.CalculateForSwirlHalfSquarePaths(
				new[] { 12.0, 13.0, 14.0, 15.0, 16.0, 17.0, 18.0, 19.0 }, // Velocity of gas in the meter [in m/s]
				8 // The number of valid ultrasound paths in the meter [0..10]
			);
			result.Add(WrapperUtilities.IsExpected(actRslt, 1.0).ToString());
			return result;
		}

	}
}
