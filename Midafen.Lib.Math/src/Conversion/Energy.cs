/*
 * Converts an energy value between joules, watt-hours, BTU and calories through one native export,
 * which returns an error code and writes the result to an out parameter. ConvertNoEx hands that
 * code back for callers who branch on it. Convert throws MathException carrying the code for any
 * result other than None.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Conversion
{
    public class Energy
    {
        #region Unmanaged methods

        [DllImport("Elm.dll", EntryPoint = "Elm_Conversion_Energy_Convert", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Conversion_Energy_Convert(
            double energyFrom,
            Unit unitFrom,
            Unit unitTo,
            out double energyTo);

        #endregion

        #region Managed methods

        public static Error ConvertNoEx(double energyFrom, Unit unitFrom, Unit unitTo, out double energyTo)
        {
            return Elm_Conversion_Energy_Convert(
                energyFrom,
                unitFrom,
                unitTo,
                out energyTo);
        }

        public static double Convert(double energyFrom, Unit unitFrom, Unit unitTo)
        {
            double energyTo;
            Error retVal = Elm_Conversion_Energy_Convert(
                energyFrom,
                unitFrom,
                unitTo,
                out energyTo);
            // The exception code is the Error value cast to int, so 1 means a rejected source unit
            // and 2 a rejected target unit; no converted value is returned in that case.
            if (retVal != Error.None)
                throw new MathException("Elm_Conversion_Energy_Convert", retVal.ToString(), (int)retVal);

            return energyTo;
        }

        #endregion

        #region Types

        [DataContract]
        public enum Error
        {
            [EnumMember]
            None = 0,
            [EnumMember]
            UnitFrom = 1,
            [EnumMember]
            UnitTo = 2
        }

        /// <summary>
        /// The values 0–3 reach native code as plain integers, so renumbering members changes what
        /// the library receives.
        /// </summary>
        [DataContract]
        public enum Unit
        {
            [EnumMember]
            J = 0,
            [EnumMember]
            Whr = 1,
            [EnumMember]
            Btu = 2,
            [EnumMember]
            Cal = 3
        }

        #endregion

        #region Test

        /// <summary>
        /// Expects 1,000,000 J converted to Whr to give 277.777777777778, which is 1,000,000 /
        /// 3600. It then casts -1 to Unit as an undefined source unit and expects error 1
        /// (UnitFrom). A MathException records whether its code matches the expected one, and any
        /// other exception records "exception".
        /// </summary>
        public static List<string> Test()
        {
            List<string> outputValues = new List<string>();
            double energyTo;
            try
            {
                energyTo = Convert(1000000.0, Unit.J, Unit.Whr);
                outputValues.Add(WrapperUtilities.IsExpected(energyTo, 277.777777777778).ToString());
            }
            catch (MathException me)
            {
                outputValues.Add((me.error == (int)Error.None).ToString());
            }
            catch (Exception)
            {
                outputValues.Add("exception");
            }
            try
            {
                energyTo = Convert(1000000.0, (Unit)(-1), Unit.Whr);
                outputValues.Add(WrapperUtilities.IsExpected(energyTo, 277.777777777778).ToString());
            }
            catch (MathException me)
            {
                outputValues.Add((me.error == (int)Error.UnitFrom).ToString());
            }
            catch (Exception)
            {
                outputValues.Add("exception");
            }
            return outputValues;
        }
        #endregion
    }
}
