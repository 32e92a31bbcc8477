using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    /// <summary>
    /// Class for USM health
    /// </summary>
    public class VosRatio
    {
        /// <summary>
        /// Calculation of the VoS Ratio.
        /// </summary>
        /// <param name="vos">VoS for each path.</param>
        /// <param name="numberOfPaths">Number of paths.</param>
        /// <param name="selectedPath">Selected path.</param>
        /// <param name="pathStatus">A value equal to MePathOk if the measurement is valid for the path; otherwise a value different from MeOk.</param>
        /// <returns>VoS Ratio</returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_VosRatio_Calculate(double[] vos, short numberOfPaths, short selectedPath, short pathStatus);

        /// <summary>
        /// Calculation of the VoS Ratio.
        /// </summary>
        /// <param name="vos">VoS for each path.</param>
        /// <param name="numberOfPaths">Number of paths.</param>
        /// <param name="selectedPath">Selected path.</param>
        /// <param name="pathStatus">A value equal to MeOk if the measurement is valid for the path; otherwise a value different from MeOk.</param>
        /// <returns>VoS Ratio</returns>
        public static double Calculate(double[] vos, short numberOfPaths, short selectedPath, short pathStatus)
        {
            return Elm_Product_Usm_Health_VosRatio_Calculate(vos, numberOfPaths, selectedPath, pathStatus);
        }

        /// <summary>
        /// Test
        /// </summary>
        public static List<string> Test()
        {
            List<string> returnValues = new List<string>();

            returnValues.Add((WrapperUtilities.IsExpected(Calculate(new double[] { 342, 344, 346, 348 }, 4, 0, 15), 0.98844)).ToString());

            return returnValues;
        }
    }
}
