/*
 * Minimum, maximum, sum and average of an array of doubles, computed in the native library. The
 * FromArray forms take the number of values to use; the FromArrayWithSize forms take an array
 * whose first element holds that number, followed by the values. Each method passes its
 * arguments straight through and returns the native double, NaN when there is no value to use.
 */
using System;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math
{
    public class Utilities
    {
        #region Unmanaged methods

        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_MinFromArray", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_MinFromArray(double[] values, short size);

        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_MaxFromArray", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_MaxFromArray(double[] values, short size);

        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_SumFromArray", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_SumFromArray(double[] values, short size);

        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_AverageFromArray", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_AverageFromArray(double[] values, short size);

        /// <summary>
        /// The array's own length travels with it, so the native side reads no further than the
        /// array holds whatever size its first element gives.
        /// </summary>
        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_MinFromArrayWithSize", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_MinFromArrayWithSize(double[] arrayWithSize, short arrayLength);

        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_MaxFromArrayWithSize", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_MaxFromArrayWithSize(double[] arrayWithSize, short arrayLength);

        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_SumFromArrayWithSize", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_SumFromArrayWithSize(double[] arrayWithSize, short arrayLength);

        [DllImport("Elm.dll", EntryPoint = "Elm_Utilities_AverageFromArrayWithSize", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Utilities_AverageFromArrayWithSize(double[] arrayWithSize, short arrayLength);

        #endregion

        #region Managed methods

        public static double MinFromArray(double[] values, short size)
        {
            return Elm_Utilities_MinFromArray(values, size);
        }

        public static double MaxFromArray(double[] values, short size)
        {
            return Elm_Utilities_MaxFromArray(values, size);
        }

        public static double SumFromArray(double[] values, short size)
        {
            return Elm_Utilities_SumFromArray(values, size);
        }

        public static double AverageFromArray(double[] values, short size)
        {
            return Elm_Utilities_AverageFromArray(values, size);
        }

        /// <summary>
        /// arrayWithSize[0] is the number of values that follow it.
        /// </summary>
        public static double MinFromArrayWithSize(double[] arrayWithSize)
        {
            return Elm_Utilities_MinFromArrayWithSize(arrayWithSize, (short)arrayWithSize.Length);
        }

        public static double MaxFromArrayWithSize(double[] arrayWithSize)
        {
            return Elm_Utilities_MaxFromArrayWithSize(arrayWithSize, (short)arrayWithSize.Length);
        }

        public static double SumFromArrayWithSize(double[] arrayWithSize)
        {
            return Elm_Utilities_SumFromArrayWithSize(arrayWithSize, (short)arrayWithSize.Length);
        }

        public static double AverageFromArrayWithSize(double[] arrayWithSize)
        {
            return Elm_Utilities_AverageFromArrayWithSize(arrayWithSize, (short)arrayWithSize.Length);
        }

        #endregion
    }
}
