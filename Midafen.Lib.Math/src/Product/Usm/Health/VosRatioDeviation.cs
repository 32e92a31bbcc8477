/*
 * Passes an array of per-path values straight to a native function that returns a single double,
 * with no error code and no exception path; Test checks one four-path reference case.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// Summary description for VosRatioDeviation.
    /// </summary>
    ///-----------------------------------------------------------------------------
    public class VosRatioDeviation
    {
        //  -----------------------------------------------------------------------------
        /// Main calculation methods
        //  -----------------------------------------------------------------------------
        #region Extern

        //  Calculate
        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_VosRatioDeviation_Calculate", CallingConvention = CallingConvention.Cdecl)]
        extern static double Elm_Product_Usm_Health_VosRatioDeviation_Calculate(double[] vos, Int16 numberOfPaths, Int16 selectedPath);
        #endregion Extern

        /// <summary>
        /// numberOfPaths is sent separately from vos.Length and is never checked against it, so the
        /// caller must keep the two consistent; both counts are 2-byte Int16 values.
        /// </summary>
        public static double Calculate(double[] vos, Int16 numberOfPaths, Int16 selectedPath)
        {
            return Elm_Product_Usm_Health_VosRatioDeviation_Calculate(vos, numberOfPaths, selectedPath);
        }

        //  -----------------------------------------------------------------------------
        /// Test method
        //  -----------------------------------------------------------------------------
        public static List<string> Test()
        {
            List<string> result = new List<string>();

            // Four values, four paths and selected path 0; the result must lie within 0.00869565 ±
            // 0.0000000869565.
            double vosRatioDeviation = VosRatioDeviation.Calculate(new double[] { 342, 344, 346, 348 }, 4, 0);

            result.Add(WrapperUtilities.IsExpected(vosRatioDeviation, 0.00869565).ToString());

            // Result
            return result;
        }
    }
}
