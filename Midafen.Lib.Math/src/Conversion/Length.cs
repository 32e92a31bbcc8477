using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Conversion
{
    /// <summary>
    /// Length conversion.
    /// </summary>
    public class Length
    {
        /// <summary>
        /// Supported unit of length conversion.
        /// </summary>
        [DataContract]
        public enum Unit
        {
            /// <summary>
            /// Meter.
            /// </summary>
            [EnumMember]
            M,

            /// <summary>
            /// Foot.
            /// </summary>
            [EnumMember]
            Ft
        }

        /// <summary>
        /// Length conversion errors.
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
            /// Unit of length conversion from is not supported.
            /// </summary>
            [EnumMember]
            UnitFrom,

            /// <summary>
            /// Unit of length conversion to is not supported.
            /// </summary>
            [EnumMember]
            UnitTo
        }

        /// <summary>
        /// Converts one unit of length to another.
        /// </summary>
        /// <param name="lengthFrom">Length to be converted.</param>
        /// <param name="unitFrom">Length converted from unit.</param>
        /// <param name="unitTo">Length converted to unit.</param>
        /// <param name="lengthTo">Converted length.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Conversion_Length_Convert(double lengthFrom, Unit unitFrom, Unit unitTo, out double lengthTo);

        /// <summary>
        /// Converts one unit of length to another.
        /// </summary>
        /// <param name="lengthFrom">Length to be converted.</param>
        /// <param name="unitFrom">Length converted from unit.</param>
        /// <param name="unitTo">Length converted to unit.</param>
        /// <param name="lengthTo">Converted length.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        public static Error ConvertNoEx(double lengthFrom, Unit unitFrom, Unit unitTo, out double lengthTo)
        {
            return Elm_Conversion_Length_Convert(lengthFrom, unitFrom, unitTo, out lengthTo);
        }

        /// <summary>
        /// Converts one unit of length to another.
        /// </summary>
        /// <param name="lengthFrom">Length to be converted.</param>
        /// <param name="unitFrom">Length converted from unit.</param>
        /// <param name="unitTo">Length converted to unit.</param>
        /// <returns>Converted length.</returns>
        public static double Convert(double lengthFrom, Unit unitFrom, Unit unitTo)
        {
            double lengthTo;
            Error error = Elm_Conversion_Length_Convert(lengthFrom, unitFrom, unitTo, out lengthTo);
            if (error != Error.None)
            {
                throw new MathException("Elm_Conversion_Length_Convert", error.ToString(), (int)error);
            }
            return lengthTo;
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
                a1 = Convert(1000, Unit.M, Unit.Ft);
                returnValues.Add((WrapperUtilities.IsExpected(a1, 3280.83989501312)).ToString());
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
                a2 = Convert(1000, (Unit)(-1), Unit.Ft);
                returnValues.Add((WrapperUtilities.IsExpected(a2, 3280.83989501312)).ToString());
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
