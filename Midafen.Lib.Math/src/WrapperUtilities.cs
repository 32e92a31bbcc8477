/*
 * Helpers for the wrappers' Test methods: IsExpected accepts a computed value within ±|expected| /
 * 100000 of the reference, and Round rounds to a given number of decimal places.
 */
using System;

namespace Midafen.Lib.Math
{
    ///-----------------------------------------------------------------------------
    /// <summary>
    /// Summary description for WrapperUtilities.
    /// </summary>
    ///-----------------------------------------------------------------------------
    public class WrapperUtilities
    {
        //  -----------------------------------------------------------------------------
        /// Utilities
        //  -----------------------------------------------------------------------------
        //  -----------------------------------------------------------------------------
        public static Boolean IsExpected(double valueCalculated, double valueExpected)
        {
            // Nan expected
            if (Double.IsNaN(valueCalculated) && Double.IsNaN(valueExpected))
            {
                // NaN compares false with everything, so without this check a NaN reference could
                // never match; a NaN against a number still fails the range test below, and an
                // expected 0 demands exactly 0.
                return true;
            }

            // 0.001% precision
            return (valueCalculated >= valueExpected - System.Math.Abs(valueExpected / 100000)) &&
                   (valueCalculated <= valueExpected + System.Math.Abs(valueExpected / 100000));  
        }

        //  -----------------------------------------------------------------------------
        public static double Round(double value, int precision)
        {
            // Scales, adds 0.5 and takes the floor: 0.009384 at 5 places
            // becomes 938.4, then 938.9, then 938, then 0.00938.
            return System.Math.Floor((value * System.Math.Pow(10, precision)) + 0.5) / System.Math.Pow(10, precision);
        }    
    }
}
