/*
 * Divides one value by another in the native library and returns a double; the test checks that
 * 1.0 / 2.0 gives 0.5. No managed check guards a zero divisor, so that case is left entirely to
 * the native code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    public class Ratio
    {
        #region Unmanaged methods

        [DllImport("Elm.dll", EntryPoint = "Elm_Product_Usm_Health_Ratio_Calculate", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_Ratio_Calculate(
            double dividend,
            double divisor);

        #endregion

        #region Managed methods

        public static double Calculate(double dividend, double divisor)
        {
            return Elm_Product_Usm_Health_Ratio_Calculate(dividend, divisor);
        }

        #endregion

        #region Test

        public static List<string> Test()
        {
            List<string> outputValues = new List<string>();

            double ratio = Calculate(1.0, 2.0);
            outputValues.Add(WrapperUtilities.IsExpected(ratio, 0.5).ToString());

            return outputValues;
        }

        #endregion
    }
}
