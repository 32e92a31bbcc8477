using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Conversion
{
    /// <summary>
    /// Mass conversion.
    /// </summary>
    public class Mass
    {
        /// <summary>
        /// Supported unit of mass conversion.
        /// </summary>
        [DataContract]
        public enum Unit
        {
            /// <summary>
            /// Kilogram.
            /// </summary>
            [EnumMember]
            Kg,

            /// <summary>
            /// Metric tonne.
            /// </summary>
            [EnumMember]
            Tonne,

            /// <summary>
            /// Pound.
            /// </summary>
            [EnumMember]
            Lb,

            /// <summary>
            /// US customary ton.
            /// </summary>
            [EnumMember]
            Ton
        }

        /// <summary>
        /// Mass conversion errors.
        /// </summary>
        [DataContract]
        public enum Error
        {
            /// <summary>
            /// No error.
            /// </summary>
            [EnumMember]
            None,

            /// <summary>
            /// Unit of mass conversion from is not supported.
            /// </summary>
            [EnumMember]
            UnitFrom,

            /// <summary>
            /// Unit of mass conversion to is not supported.
            /// </summary>
            [EnumMember]
            UnitTo
        }

        /// <summary>
        /// Converts one unit of mass to another.
        /// </summary>
        /// <param name="massFrom">Mass to be converted.</param>
        /// <param name="unitFrom">Mass converted from unit.</param>
        /// <param name="unitTo">Mass converted to unit.</param>
        /// <param name="massTo">Converted mass.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Conversion_Mass_Convert(double massFrom, Unit unitFrom, Unit unitTo, out double massTo);

        /// <summary>
        /// Converts one unit of mass to another.
        /// </summary>
        /// <param name="massFrom">Mass to be converted.</param>
        /// <param name="unitFrom">Mass converted from unit.</param>
        /// <param name="unitTo">Mass converted to unit.</param>
        /// <param name="massTo">Converted mass.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        public static Error ConvertNoEx(double massFrom, Unit unitFrom, Unit unitTo, out double massTo)
        {
            return Elm_Conversion_Mass_Convert(massFrom, unitFrom, unitTo, out massTo);
        }

        /// <summary>
        /// Converts one unit of mass to another.
        /// </summary>
        /// <param name="massFrom">Mass to be converted.</param>
        /// <param name="unitFrom">Mass converted from unit.</param>
        /// <param name="unitTo">Mass converted to unit.</param>
        /// <returns>Converted mass.</returns>
        public static double Convert(double massFrom, Unit unitFrom, Unit unitTo)
        {
            double massTo;
            Error error = Elm_Conversion_Mass_Convert(massFrom, unitFrom, unitTo, out massTo);
            if (error != Error.None)
            {
                throw new MathException("Elm_Conversion_Mass_Convert", error.ToString(), (int)error);
            }
            return massTo;
        }

        /// <summary>
        /// Test
        /// </summary>
        /// <returns></returns>
        public static List<string> Test()
        {
            List<string> returnValues = new List<string>();

            double a1;
            try
            {
                a1 = Convert(1000, Unit.Kg, Unit.Lb);
                returnValues.Add((WrapperUtilities.IsExpected(a1, 2204.62247603796)).ToString());
            }
            catch (MathException ex)
            {
                returnValues.Add((ex.error == (int)Error.None).ToString());
            }
            catch (Exception)
            {
                // not a MathException
                returnValues.Add("exception");
            }

            double a2;
            try
            {
                a2 = Convert(1000, (Unit)(-1), Unit.Lb);
                returnValues.Add((WrapperUtilities.IsExpected(a2, 2204.62247603796)).ToString());
            }
            catch (MathException ex)
            {
                returnValues.Add((ex.error == (int)Error.UnitFrom).ToString());
            }
            catch (Exception)
            {
                // not a MathException
                returnValues.Add("exception");
            }

            return returnValues;
        }
    }
}
