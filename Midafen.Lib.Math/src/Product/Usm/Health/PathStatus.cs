/*
 * Derives a path status value, returned as a short, from per-path performance figures compared
 * against a minimum, through one native call with no managed checks. performance is passed as a
 * pointer, so it must hold at least numberOfPaths entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    public class PathStatus
    {
        #region Unmanaged methods
        
        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_PathStatus_Calculate", CallingConvention = CallingConvention.Cdecl)]
        private static extern short Elm_Product_Usm_Health_PathStatus_Calculate(
            double[] performance,
            short numberOfPaths,
            double performanceMin);

        #endregion

        #region Managed methods

        public static short Calculate(double[] performance, short numberOfPaths, double performanceMin)
        {
            return Elm_Product_Usm_Health_PathStatus_Calculate(performance, numberOfPaths, performanceMin);
        }

        #endregion

        #region Test

        public static List<string> Test()
        {
            List<string> outputValues = new List<string>();

            // Four performances of 80–83 are all above the minimum of 20 and are expected to give
            // 15, the status the SwirlAngle test feeds to its one-pair case.
            short pathStatus = Calculate(new double[] { 80.0, 81.0, 82.0, 83.0 }, 4, 20.0);
            outputValues.Add((pathStatus == 15).ToString());
            
            return outputValues;
        }

        #endregion
    }
}
