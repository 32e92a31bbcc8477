/*
 * A path's transit time difference per unit of gas velocity is fixed by its geometry, so its drift
 * shows a timing fault. The native library gives the deviation, in percent, of one such ratio from
 * a reference ratio, or of one path's ratio from the average of the other paths. No managed
 * checks; NaN when the inputs give no figure.
 */
using System;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    public class RelativeTimingDifference
    {
        #region Unmanaged methods

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_RelativeTimingDifference_Calculate", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_RelativeTimingDifference_Calculate(
            double timeDifference,
            double vog,
            double timeDifferenceReference,
            double vogReference);

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_RelativeTimingDifference_CalculateForOnePath", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_RelativeTimingDifference_CalculateForOnePath(
            double[] timeDifference,
            double[] vog,
            short numberOfPaths,
            short selectedPath);

        #endregion

        #region Managed methods

        public static double Calculate(double timeDifference, double vog, double timeDifferenceReference, double vogReference)
        {
            return Elm_Product_Usm_Health_RelativeTimingDifference_Calculate(timeDifference, vog, timeDifferenceReference, vogReference);
        }

        /// <summary>
        /// Both arrays hold one value per path and must be at least numberOfPaths long;
        /// selectedPath is zero based.
        /// </summary>
        public static double CalculateForOnePath(double[] timeDifference, double[] vog, short numberOfPaths, short selectedPath)
        {
            return Elm_Product_Usm_Health_RelativeTimingDifference_CalculateForOnePath(timeDifference, vog, numberOfPaths, selectedPath);
        }

        #endregion
    }
}
