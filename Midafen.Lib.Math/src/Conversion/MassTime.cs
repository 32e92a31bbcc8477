/*
 * Converts a mass-per-time value between the units in Unit through one native call. ConvertNoEx
 * returns the native error code, while Convert throws MathException on any code other than None.
 * Test checks one valid conversion and one with an undefined source unit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace Midafen.Lib.Math.Conversion
{
    //----------------------------------------------------------------------
    // Summary description for MassTime.
    //----------------------------------------------------------------------
    //----------------------------------------------------------------------
    public class MassTime
    {
        #region Extern
        // Convert
        [DllImport("Elm.dll", EntryPoint = "Elm_Conversion_MassTime_Convert", CallingConvention = CallingConvention.Cdecl)]
        extern static Error Elm_Conversion_MassTime_Convert(double massTimeFrom, Unit unitFrom, Unit unitTo, out double massTimeTo);
        #endregion Extern

        #region Interface
        //--------------------------------------------------------------------------
        // Convert
        public static Error ConvertNoEx(double massTimeFrom, Unit unitFrom, Unit unitTo, out double massTimeTo)
        {
            // massTimeTo is whatever the native side wrote, so read it only after checking the
            // returned code.
            return Elm_Conversion_MassTime_Convert(massTimeFrom, unitFrom, unitTo, out massTimeTo);
        }

        //--------------------------------------------------------------------------
        public static double Convert(double massTimeFrom, Unit unitFrom, Unit unitTo)
        {
            // Calculate
            double massTimeTo;
            Error error = Elm_Conversion_MassTime_Convert(massTimeFrom, unitFrom, unitTo, out massTimeTo);
            // Codes with no name in Error throw too, and error.ToString() then yields the number
            // rather than a name.
            if (error != Error.None)
            {
                throw new MathException("Elm_Conversion_MassTime_Convert", error.ToString(), (int)error);
            }
            // Reached only when the code is None.
            return massTimeTo;
        }

        //--------------------------------------------------------------------------
        // Test
        public static List<string> Test()
        {
            List<string> result = new List<string>();

            try
            {
                // Reference case: 1000 KgPerSec to LbPerDay, which must land within
                // 1.9047938192967975E8 ± about 1905.
                double massTimeTo = Convert(1000.0, Unit.KgPerSec, Unit.LbPerDay);
                result.Add(WrapperUtilities.IsExpected(massTimeTo, 1.9047938192967975E8).ToString());
            }
            catch (MathException ex)
            {
                // In the valid case a MathException counts as True only when its code is None.
                result.Add((ex.error == (int)Error.None).ToString());
            }
            catch (Exception)
            {
                result.Add("exception");
            }

            try
            {
                // The undefined source unit -1 reaches the native code through the cast; the
                // expected outcome is a MathException with code UnitFrom, recorded below as True.
                double massTimeTo = Convert(1000.0, (Unit)(-1), Unit.LbPerDay);
                result.Add(WrapperUtilities.IsExpected(massTimeTo, 1.9047938192967975E8).ToString());
            }
            catch (MathException ex)
            {
                result.Add((ex.error == (int)Error.UnitFrom).ToString());
            }
            catch (Exception)
            {
                result.Add("exception");
            }

            return result;
        }
        #endregion Interface

        #region Types
		// Error
        [DataContract]
        public enum Error : int
        {
            /// <summary>
            /// The returned int is read directly into this enum, so the values must match the
            /// native codes.
            /// </summary>
            [EnumMember]
            None = 0,

            [EnumMember]
            UnitFrom = 1,

            [EnumMember]
            UnitTo = 2,
        };

		// Mass time unit
        [DataContract]
		public enum Unit : int
		{
            /// <summary>
            /// Values run in groups of three per mass unit, each ordered second, hour, day, so kg,
            /// tonne, lb and ton start at 0, 3, 6 and 9; the number is what the native call
            /// receives, so renumbering changes which unit is meant.
            /// </summary>
            [EnumMember]
            KgPerSec = 0,
            [EnumMember]
            KgPerHour = 1,
            [EnumMember]
            KgPerDay = 2,
            [EnumMember]
            TonnePerSec = 3,
            [EnumMember]
            TonnePerHour = 4,
            [EnumMember]
            TonnePerDay = 5,
            [EnumMember]
            LbPerSec = 6,
            [EnumMember]
            LbPerHour = 7,
            [EnumMember]
            LbPerDay = 8,
            [EnumMember]
            TonPerSec = 9,
            [EnumMember]
            TonPerHour = 10,
            [EnumMember]
            TonPerDay = 11,
        };

        #endregion Types
    }
}
