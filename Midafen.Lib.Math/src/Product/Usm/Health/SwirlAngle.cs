/*
 * Computes a swirl angle from per-path gas velocities in the native library. It can use one or two
 * named swirl-path pairs with their beam angles given singly, or a per-path beam angle array.
 * Arrays pass straight through with no managed length check, so the native side sees only a
 * pointer and relies on numberOfPaths for the length. pathStatus goes in as a short alongside the
 * velocities, and Test compares fixed cases against expected angles.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    public class SwirlAngle
    {
        #region Unmanaged methods

        /// <summary>
        /// A double[] is passed as a pointer to its first element, so vog must hold at least
        /// numberOfPaths values or the native code reads past its end.
        /// </summary>
        [DllImport(
            "Elm.dll",
            EntryPoint = "Elm_Product_Usm_Health_SwirlAngle_CalculateForOneSwirlPair",
            CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_SwirlAngle_CalculateForOneSwirlPair(
            double[] vog,
            short numberOfPaths,
            short pathStatus,
            double soundBeamAngleFirstSwirlPath,
            double soundBeamAngleSecondSwirlPath);

        [DllImport(
            "Elm.dll",
            EntryPoint = "Elm_Product_Usm_Health_SwirlAngle_CalculateForTwoSwirlPairs",
            CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_SwirlAngle_CalculateForTwoSwirlPairs(
            double[] vog,
            short numberOfPaths,
            short pathStatus,
            double soundBeamAngleFirstSwirlPath,
            double soundBeamAngleSecondSwirlPath,
            double soundBeamAngleThirdSwirlPath,
            double soundBeamAngleFourthSwirlPath);

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_SwirlAngle_Calculate", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_SwirlAngle_Calculate(
            double[] vog,
            double[] soundBeamAngle,
            short numberOfPaths,
            short pathStatus);

        #endregion

        #region Managed methods

        /// <summary>
        /// With vog 14–17, 4 paths, status 15 and both angles 60.0, the test expects -1.93548. The
        /// status 15 is what PathStatus.Calculate returns in its own test for four paths above the
        /// minimum.
        /// </summary>
        public static double CalculateForOneSwirlPair(
            double[] vog,
            short numberOfPaths,
            short pathStatus,
            double soundBeamAngleFirstSwirlPath,
            double soundBeamAngleSecondSwirlPath)
        {
            return Elm_Product_Usm_Health_SwirlAngle_CalculateForOneSwirlPair(
                vog,
                numberOfPaths,
                pathStatus,
                soundBeamAngleFirstSwirlPath,
                soundBeamAngleSecondSwirlPath);
        }

        /// <summary>
        /// The two-pair form takes four beam angles. The test passes eight velocities 14–21, 8
        /// paths, status 255 and all angles 60.0, and expects -6.85714.
        /// </summary>
        public static double CalculateForTwoSwirlPairs(
            double[] vog,
            short numberOfPaths,
            short pathStatus,
            double soundBeamAngleFirstSwirlPath,
            double soundBeamAngleSecondSwirlPath,
            double soundBeamAngleThirdSwirlPath,
            double soundBeamAngleFourthSwirlPath)
        {
            return Elm_Product_Usm_Health_SwirlAngle_CalculateForTwoSwirlPairs(
                vog,
                numberOfPaths,
                pathStatus,
                soundBeamAngleFirstSwirlPath,
                soundBeamAngleSecondSwirlPath,
                soundBeamAngleThirdSwirlPath,
                soundBeamAngleFourthSwirlPath);
        }

        /// <summary>
        /// soundBeamAngle is per path and must be at least numberOfPaths long. In the test, NaN
        /// marks paths 1 and 4 and 60.0 marks paths 2 and 3; with status 255 the result, -1.93548,
        /// matches the one-pair case for the same velocities.
        /// </summary>
        public static double Calculate(
            double[] vog,
            double[] soundBeamAngle,
            short numberOfPaths,
            short pathStatus)
        {
            return Elm_Product_Usm_Health_SwirlAngle_Calculate(
                vog,
                soundBeamAngle,
                numberOfPaths,
                pathStatus);
        }

        #endregion

        #region Test

        public static List<string> Test()
        {
            List<string> outputValues = new List<string>();

            double swirlAngle = CalculateForOneSwirlPair(
                new double[] { 14.0, 15.0, 16.0, 17.0 },
                4, 15,
                60.0,
                60.0);
            outputValues.Add(WrapperUtilities.IsExpected(swirlAngle, -1.93548).ToString());

            swirlAngle = CalculateForTwoSwirlPairs(
                new double[] { 14.0, 15.0, 16.0, 17.0, 18.0, 19.0, 20.0, 21.0 },
                8, 255,
                60.0,
                60.0,
                60.0,
                60.0);
            outputValues.Add(WrapperUtilities.IsExpected(swirlAngle, -6.85714).ToString());

            swirlAngle = Calculate(
                new double[] { 14.0, 15.0, 16.0, 17.0 },
                new double[] { double.NaN, 60.0, 60.0, double.NaN },
                4, 255);
            outputValues.Add(WrapperUtilities.IsExpected(swirlAngle, -1.93548).ToString());

            return outputValues;
        }

        #endregion
    }
}
