using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    /// <summary>
    /// Class for Performance calculation.
    /// </summary>
    public class Performance
    {
        /// <summary>
        /// Calculates the performance as a percentage.
        /// </summary>
        /// <param name="validSamples">valid measurements in a sample</param>
        /// <param name="sampleRate">profile samples in a path</param>
        /// <returns>Performance of the meter, as a percentage.</returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_Performance_Calculate(double validSamples, double sampleRate);

        /// <summary>
        /// Calculates a average performance of the meter.
        /// </summary>
        /// <param name="performance">Performance of each USM, as a percentage.</param>
        /// <param name="numberOfPaths">Measurement paths available in the meter</param>
        /// <returns>Average performance of the meter, as a percentage.</returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_Performance_CalculateAverage(double[] performance, short numberOfPaths);

        /// <summary>
        /// Calculates the performance as a percentage.
        /// </summary>
        /// <param name="validSamples">valid measurements in a sample</param>
        /// <param name="sampleRate">profile samples in a path</param>
        /// <returns>Performance of the meter, as a percentage.</returns>
        public static double Calculate(double validSamples, double sampleRate)
        {
            return Elm_Product_Usm_Health_Performance_Calculate(validSamples, sampleRate);
        }

        /// <summary>
        /// Calculates a average performance of the meter.
        /// </summary>
        /// <param name="performance">Performance of each USM, as a percentage.</param>
        /// <param name="numberOfPaths">Measurement paths available in the meter</param>
        /// <returns>Average performance of the meter, as a percentage.</returns>
        public static double CalculateAverage(double[] performance, short numberOfPaths)
        {
            return Elm_Product_Usm_Health_Performance_CalculateAverage(performance, numberOfPaths);
        }

        /// <summary>
        /// Test
        /// </summary>
        public static List<string> Test()
        {
            List<string> returnValues = new List<string>();

            double performance1 = Calculate(90, 100);
            returnValues.Add((WrapperUtilities.IsExpected(performance1, 90.0)).ToString());

            double[] performanceArray = { 92, 94, 96, 98 };
            double performance2 = CalculateAverage(performanceArray, 4);
            returnValues.Add((WrapperUtilities.IsExpected(performance2, 95.0)).ToString());

            return returnValues;
        }
    }
}
