using System;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    /// <summary>
    /// Class for USM health
    /// </summary>
    public class VogRatio
    {
        /// <summary>
        /// Calculation of the VoG Ratio.
        /// </summary>
        /// <param name="vog">VoG of the selected path.</param>
        /// <param name="vogAverage">Average VoG of the meter.</param>
        /// <param name="selectedPath">Selected path.</param>
        /// <param name="pathStatus">The status of individual paths. Each bit represents one path; NaN when the selected path's bit is not set.</param>
        /// <returns>VoG Ratio</returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_VogRatio_Calculate(double vog, double vogAverage, short selectedPath, short pathStatus);

        /// <summary>
        /// Calculation of the VoG Ratio.
        /// </summary>
        /// <param name="vog">VoG of the selected path.</param>
        /// <param name="vogAverage">Average VoG of the meter.</param>
        /// <param name="selectedPath">Selected path.</param>
        /// <param name="pathStatus">The status of individual paths. Each bit represents one path; NaN when the selected path's bit is not set.</param>
        /// <returns>VoG Ratio</returns>
        public static double Calculate(double vog, double vogAverage, short selectedPath, short pathStatus)
        {
            return Elm_Product_Usm_Health_VogRatio_Calculate(vog, vogAverage, selectedPath, pathStatus);
        }
    }
}
