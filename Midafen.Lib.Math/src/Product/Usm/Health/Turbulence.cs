/*
 * Computes a turbulence figure for an ultrasonic meter path in the native library. CalculateType1
 * works from gas velocity and its standard deviation, and CalculateType2 from path geometry and
 * the spread of the two transit times. Calculate takes a meter id plus every input of both forms.
 * Each method passes its arguments straight through with no managed validation, and Test checks
 * one fixed case of each form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    public class Turbulence
    {
        #region Unmanaged methods

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_Turbulence_CalculateType1", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_Turbulence_CalculateType1(
            double vog,
            double vogStandardDeviation);

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_Turbulence_CalculateType2", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_Turbulence_CalculateType2(
            double vog,
            double pathLength,
            double soundBeamAngleAverage,
            double transitTimeAB,
            double transitTimeABStandardDeviation,
            double transitTimeBA,
            double transitTimeBAStandardDeviation);

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_Turbulence_Calculate", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_Turbulence_Calculate(
            short usmId,
            double vog,
            double vogStandardDeviation,
            double pathLength,
            double soundBeamAngleAverage,
            double transitTimeAB,
            double transitTimeABStandardDeviation,
            double transitTimeBA,
            double transitTimeBAStandardDeviation);

        #endregion

        #region Managed methods

        /// <summary>
        /// In the test, vog 15.0 and deviation 1.0 give 6.66667, which equals 100 × 1.0 / 15.0.
        /// </summary>
        public static double CalculateType1(double vog, double vogStandardDeviation)
        {
            return Elm_Product_Usm_Health_Turbulence_CalculateType1(vog, vogStandardDeviation);
        }

        /// <summary>
        /// Transit times AB and BA each come with their own standard deviation. The test passes vog
        /// 15.0, path length 1.0, angle 60.0, AB 9.0 ± 0.4 and BA 10.0 ± 0.5, and expects 0.074299.
        /// </summary>
        public static double CalculateType2(
            double vog,
            double pathLength,
            double soundBeamAngleAverage,
            double transitTimeAB,
            double transitTimeABStandardDeviation,
            double transitTimeBA,
            double transitTimeBAStandardDeviation)
        {
            return Elm_Product_Usm_Health_Turbulence_CalculateType2(
                vog,
                pathLength,
                soundBeamAngleAverage,
                transitTimeAB,
                transitTimeABStandardDeviation,
                transitTimeBA,
                transitTimeBAStandardDeviation);
        }

        /// <summary>
        /// Every input of both forms is passed, so callers fill all of them. With id 44 the test
        /// expects 6.66667, identical to the Type1 result for the same vog and deviation, so a
        /// change to either native form can show up here.
        /// </summary>
        public static double Calculate(
            short usmId,
            double vog,
            double vogStandardDeviation,
            double pathLength,
            double soundBeamAngleAverage,
            double transitTimeAB,
            double transitTimeABStandardDeviation,
            double transitTimeBA,
            double transitTimeBAStandardDeviation)
        {
            return Elm_Product_Usm_Health_Turbulence_Calculate(
                usmId,
                vog,
                vogStandardDeviation,
                pathLength,
                soundBeamAngleAverage,
                transitTimeAB,
                transitTimeABStandardDeviation,
                transitTimeBA,
                transitTimeBAStandardDeviation);
        }

        #endregion

        #region Test

        public static List<string> Test()
        {
            List<string> outputValues = new List<string>();

            double turbulence = CalculateType1(15.0, 1.0);
            outputValues.Add(WrapperUtilities.IsExpected(turbulence, 6.66667).ToString());

            turbulence = CalculateType2(15.0, 1.0, 60.0, 9.0, 0.4, 10.0, 0.5);
            outputValues.Add(WrapperUtilities.IsExpected(turbulence, 0.074299).ToString());

            turbulence = Calculate(44, 15.0, 1.0, 1.0, 60.0, 9.0, 0.4, 10.0, 0.5);
            outputValues.Add(WrapperUtilities.IsExpected(turbulence, 6.66667).ToString());
        
            return outputValues;
        }

        #endregion
    }
}
