using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Conversion
{
    /// <summary>
    /// Density conversion.
    /// </summary>
    public class Density
    {
        /// <summary>
        /// Supported unit of density conversion.
        /// </summary>
        [DataContract]
        public enum Unit
        {
            /// <summary>
            /// Kilogram per cubic meter.
            /// </summary>
            [EnumMember]
            Kgm3,

            /// <summary>
            /// Pound per cubic feet.
            /// </summary>
            [EnumMember]
            Lbft3
        }

        /// <summary>
        /// Density conversion errors.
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
            /// Unit of density conversion from is not supported.
            /// </summary>
            [EnumMember]
            UnitFrom,

            /// <summary>
            /// Unit of density conversion to is not supported.
            /// </summary>
            [EnumMember]
            UnitTo
        }

        /// <summary>
        /// Converts one unit of density to another.
        /// </summary>
        /// <param name="densityFrom">Density to be converted.</param>
        /// <param name="unitFrom">Density converted from unit.</param>
        /// <param name="unitTo">Density converted to unit.</param>
        /// <param name="densityTo">Converted density.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Conversion_Density_Convert(double densityFrom, Unit unitFrom, Unit unitTo, out double densityTo);

        /// <summary>
        /// Converts one unit of density to another.
        /// </summary>
        /// <param name="densityFrom">Density to be converted.</param>
        /// <param name="unitFrom">Density converted from unit.</param>
        /// <param name="unitTo">Density converted to unit.</param>
        /// <param name="densityTo">Converted density.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        public static Error ConvertNoEx(double densityFrom, Unit unitFrom, Unit unitTo, out double densityTo)
        {
            return Elm_Conversion_Density_Convert(densityFrom, unitFrom, unitTo, out densityTo);
        }

        /// <summary>
        /// Converts one unit of density to another.
        /// </summary>
        /// <param name="densityFrom">Density to be converted.</param>
        /// <param name="unitFrom">Density converted from unit.</param>
        /// <param name="unitTo">Density converted to unit.</param>
        /// <returns>Converted density.</returns>
        public static double Convert(double densityFrom, Unit unitFrom, Unit unitTo)
        {
            double densityTo;
            Error error = Elm_Conversion_Density_Convert(densityFrom, unitFrom, unitTo, out densityTo);
            if (error != Error.None)
            {
                throw new MathException("Elm_Conversion_Density_Convert", error.ToString(), (int)error);
            }
            return densityTo;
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
                a1 = Convert(100, Unit.Kgm3, Unit.Lbft3);
                returnValues.Add((WrapperUtilities.IsExpected(a1, 6.24279639605955)).ToString());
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
                a2 = Convert(100, (Unit)(-1), Unit.Lbft3);
                returnValues.Add((WrapperUtilities.IsExpected(a2, 6.24279639605955)).ToString());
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
