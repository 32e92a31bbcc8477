/*
 * Computes ultrasonic-meter asymmetry factors from per-path gas velocities in the native library,
 * one public method for each kind of asymmetry. Each passes its arguments unchanged to a matching
 * Cdecl import and returns the native double, NaN when the paths give no figure. Test runs the
 * three forms on one eight-path velocity set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
	public class AsymmetryFactor
	{
		/// <summary>
		/// Largest over smallest velocity of the valid axial paths.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Product_Usm_Health_AsymmetryFactor_CalculateForAxialAsymmetry(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths,	// The number of valid ultrasound paths in the meter [0..10]
			Int16 pathStatus // The status of individual paths. Each bit represents one path.
			);
		/// <summary>
		/// Average velocity of the right half of the meter's axial and swirl paths over that of the
		/// left half.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Product_Usm_Health_AsymmetryFactor_CalculateForRightLeftAsymmetry(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths,	// The number of valid ultrasound paths in the meter [0..10]
			Int16 pathStatus // The status of individual paths. Each bit represents one path.
			);
		/// <summary>
		/// Average velocity of the top swirl paths over that of the bottom ones; like the
		/// half-square flow profile forms it takes no path-status mask.
		/// </summary>
		[DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern double Elm_Product_Usm_Health_AsymmetryFactor_CalculateForTopBottomAsymmetry(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths	// The number of valid ultrasound paths in the meter [0..10]
			);

		public static double CalculateForAxialAsymmetry(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths,	// The number of valid ultrasound paths in the meter [0..10]
			Int16 pathStatus // The status of individual paths. Each bit represents one path.
			)
		{
			return Elm_Product_Usm_Health_AsymmetryFactor_CalculateForAxialAsymmetry(vog, numberOfPaths, pathStatus);
		}
		public static double CalculateForRightLeftAsymmetry(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths,	// The number of valid ultrasound paths in the meter [0..10]
			Int16 pathStatus // The status of individual paths. Each bit represents one path.
			)
		{
			return Elm_Product_Usm_Health_AsymmetryFactor_CalculateForRightLeftAsymmetry(vog, numberOfPaths, pathStatus);
		}
		public static double CalculateForTopBottomAsymmetry(
			double[] vog,	// Velocity of gas in the meter [in m/s]
			Int16 numberOfPaths	// The number of valid ultrasound paths in the meter [0..10]
			)
		{
			return Elm_Product_Usm_Health_AsymmetryFactor_CalculateForTopBottomAsymmetry(vog, numberOfPaths);
		}

		/// <summary>
		/// Returned entries come in a fixed order: axial, right-left, then top-bottom.
		/// </summary>
		public static List<String> Test()
		{
			List<String> result = new List<String>();
			// Eight paths at 12 to 19 m/s, all valid: axial paths 4 and 5 give 16 / 15, the right
			// half (paths 5-7) against the left (paths 2-4) 17 / 14, the top swirl paths (2, 6)
			// against the bottom ones (3, 7) 15 / 16.
			double[] vog = new[] { 12.0, 13.0, 14.0, 15.0, 16.0, 17.0, 18.0, 19.0 };
			result.Add(WrapperUtilities.IsExpected(CalculateForAxialAsymmetry(vog, 8, 255), 16.0 / 15.0).ToString());
			result.Add(WrapperUtilities.IsExpected(CalculateForRightLeftAsymmetry(vog, 8, 255), 17.0 / 14.0).ToString());
			result.Add(WrapperUtilities.IsExpected(CalculateForTopBottomAsymmetry(vog, 8), 15.0 / 16.0).ToString());
			return result;
		}
	}
}
