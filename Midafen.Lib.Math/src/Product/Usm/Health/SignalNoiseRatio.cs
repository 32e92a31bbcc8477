using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Product.Usm.Health
{
    /// <summary>
    /// Class for USM health
    /// </summary>
    public class SignalNoiseRatio
    {
        /// <summary>
        /// Calculation of the Signal to Noise Ratio for Type1 USM
        /// </summary>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>        
        /// <param name="agcLevel">AGC level</param>        
        /// <returns>Returns the SNR in the range 0 to 1.</returns>       
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType1(double agcLimit, double agcLevel);

        /// <summary>
        /// Calculation of the Signal to Noise Ratio for Type2 USM
        /// </summary>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>        
        /// <param name="agcLevel">AGC level</param>        
        ///<param name="pulseLength">Time length of the drive pule</param>        
        /// <returns>Returns the SNR in the range 0 to 1.</returns>       
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType2(double agcLimit, double agcLevel, double pulseLength);

        /// <summary>
        /// Calculation of the Signal to Noise Ratio for Type3 USM
        /// </summary>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>                     
        /// <returns>Returns the SNR in the range 0 to 1.</returns>       
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType3(double agcLimit);


        /// <summary>
        /// Calculation of the Signal to Noise Ratio
        /// </summary>
        /// <param name="usmId">Type of USM</param>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>        
        /// <param name="agcLevel">AGC level</param>        
        ///<param name="pulseLength">Time length of the drive pule</param>        
        /// <returns>Returns the SNR in the range 0 to 1.</returns> 
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double Elm_Product_Usm_Health_SignalNoiseRatio_Calculate(short usmId, double agcLimit, double agcLevel, double pulseLength);

        /// <summary>
        /// Calculation of the Signal to Noise Ratio for Type1 USM
        /// </summary>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>        
        /// <param name="agcLevel">AGC level</param>        
        /// <returns>Returns the SNR in the range 0 to 1.</returns>    
        public static double CalculateType1(double agcLimit, double agcLevel)
        {
            return Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType1(agcLimit, agcLevel);
        }

        /// <summary>
        /// Calculation of the Signal to Noise Ratio for Type2 USM
        /// </summary>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>        
        /// <param name="agcLevel">AGC level</param>        
        ///<param name="pulseLength">Time length of the drive pule</param>        
        /// <returns>Returns the SNR in the range 0 to 1.</returns> 
        public static double CalculateType2(double agcLimit, double agcLevel, double pulseLength)
        {
            return Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType2(agcLimit, agcLevel, pulseLength);
        }

        /// <summary>
        /// Calculation of the Signal to Noise Ratio for Type3 USM
        /// </summary>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>                     
        /// <returns>Returns the SNR in the range 0 to 1.</returns>   
        public static double CalculateType3(double agcLimit)
        {
            return Elm_Product_Usm_Health_SignalNoiseRatio_CalculateType3(agcLimit);
        }

        /// <summary>
        /// Calculation of the Signal to Noise Ratio
        /// </summary>
        /// <param name="usmId">Type of USM</param>
        /// <param name="agcLimit">Maximum AGC Level that can be calculated</param>        
        /// <param name="agcLevel">AGC level</param>        
        ///<param name="pulseLength">Time length of the drive pule</param>        
        /// <returns>Returns the SNR in the range 0 to 1.</returns> 
        public static double Calculate(short usmId, double agcLimit, double agcLevel, double pulseLength)
        {
            return Elm_Product_Usm_Health_SignalNoiseRatio_Calculate(usmId, agcLimit, agcLevel, pulseLength);
        }

        /// <summary>
        /// Test
        /// </summary>
        public static List<string> Test()
        {
            List<string> returnValues = new List<string>();

            returnValues.Add((WrapperUtilities.IsExpected(CalculateType1(400, 500), 0.8)).ToString());

            returnValues.Add((WrapperUtilities.IsExpected(CalculateType2(600, 15, 10), 1)).ToString());

            returnValues.Add((WrapperUtilities.IsExpected(CalculateType3(1), 1)).ToString());

            returnValues.Add((WrapperUtilities.IsExpected(Calculate(34, 400, 500, Double.NaN), 0.8)).ToString());
            return returnValues;
        }
    }
}
