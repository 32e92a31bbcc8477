using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    /// <summary>
    /// Class for USM health
    /// </summary>
    public class VosAga10Ratio
    {
        /// <summary>
        /// Calculation of the VoS/AGA10 Ratio.
        /// </summary>
        /// <param name="vosAverage">The average of all the available paths' VoS</param>
        /// <param name="vosAga10">AGA10 VoS.</param>        
        /// <returns>VoS/AGA10 Ratio</returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_VosAga10Ratio_Calculate(double vosAverage, double vosAga10);

        /// <summary>
        /// Calculation of the VoS/AGA10 Ratio.
        /// </summary>
        /// <param name="vosAverage">The average of all the available paths' VoS</param>
        /// <param name="vosAga10">AGA10 VoS.</param>        
        /// <returns>VoS/AGA10 Ratio</returns>
        public static double Calculate(double vosAverage, double vosAga10)
        {
            return Elm_Product_Usm_Health_VosAga10Ratio_Calculate(vosAverage, vosAga10);
        }

        /// <summary>
        /// Test
        /// </summary>
        public static List<string> Test()
        {
            List<string> returnValues = new List<string>();

            returnValues.Add((WrapperUtilities.IsExpected(Calculate(341, 340), 0.294118)).ToString());

            return returnValues;
        }
    }
}
