/*
 * Computes ultrasonic-meter asymmetry factors from per-path gas velocities in the native library,
 * one public method for each kind of asymmetry. Each passes its arguments unchanged to a matching
 * Cdecl import and returns the native double, NaN when the paths give no figure.
 */
using System;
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
	}
}
