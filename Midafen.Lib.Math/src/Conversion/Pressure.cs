using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Midafen.Lib.Math.Conversion
{
    /// <summary>
    /// Pressure conversion.
    /// </summary>
    public class Pressure
    {
        /// <summary>
        /// Supported unit of pressure conversion.
        /// </summary>
        [DataContract]
        public enum Unit
        {
            /// <summary>
            /// Pascal.
            /// </summary>
            [EnumMember]
            Pa,

            /// <summary>
            /// Bar.
            /// </summary>
            [EnumMember]
            Bar,

            /// <summary>
            /// Kilogram per square centimeter.
            /// </summary>
            [EnumMember]
            Kgcm2,

            /// <summary>
            /// Pound per square inch.
            /// </summary>
            [EnumMember]
            Psi,

            /// <summary>
            /// Millimeter of mercury.
            /// </summary>
            [EnumMember]
            Mmhg
        }

        /// <summary>
        /// Pressure conversion errors.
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
            /// Unit of pressure conversion from is not supported.
            /// </summary>
            [EnumMember]
            UnitFrom,

            /// <summary>
            /// Unit of pressure conversion to is not supported.
            /// </summary>
            [EnumMember]
            UnitTo,

            /// <summary>
            /// Unit of atmospheric pressure is not supported.
            /// </summary>
            [EnumMember]
            UnitAtmosphere
        }

        /// <summary>
        /// Converts one unit of pressure to another.
        /// </summary>
        /// <param name="pressureFrom">Pressure to be converted.</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <param name="pressureTo">Converted pressure.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Conversion_Pressure_Convert(double pressureFrom, Unit unitFrom, Unit unitTo, out double pressureTo);

        /// <summary>
        /// Converts absolute pressure to gauge pressure.
        /// </summary>
        /// <param name="pressureFrom">Absolute pressure to be converted.</param>
        /// <param name="pressureAtmosphere">Atmospheric pressure.</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitAtmosphere">Atmospheric pressure unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <param name="pressureTo">Converted pressure.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Conversion_Pressure_ConvertAbsToGauge(double pressureFrom, double pressureAtmosphere, Unit unitFrom, Unit unitAtmosphere, Unit unitTo, out double pressureTo);

        /// <summary>
        /// Converts gauge pressure to absolute pressure.
        /// </summary>
        /// <param name="pressureFrom">Gauge pressure to be converted.</param>
        /// <param name="pressureAtmosphere">Atmospheric pressure.</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitAtmosphere">Atmospheric pressure unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <param name="pressureTo">Converted pressure.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        [DllImport("Elm.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Error Elm_Conversion_Pressure_ConvertGaugeToAbs(double pressureFrom, double pressureAtmosphere, Unit unitFrom, Unit unitAtmosphere, Unit unitTo, out double pressureTo);

        /// <summary>
        /// Converts one unit of pressure to another.
        /// </summary>
        /// <param name="pressureFrom">Pressure to be converted.</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <param name="pressureTo">Converted pressure.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        public static Error ConvertNoEx(double pressureFrom, Unit unitFrom, Unit unitTo, out double pressureTo)
        {
            return Elm_Conversion_Pressure_Convert(pressureFrom, unitFrom, unitTo, out pressureTo);
        }

        /// <summary>
        /// Converts one unit of pressure to another.
        /// </summary>
        /// <param name="pressureFrom">Pressure to be converted.</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <returns>Converted pressure.</returns>
        public static double Convert(double pressureFrom, Unit unitFrom, Unit unitTo)
        {
            double pressureTo;
            Error error = Elm_Conversion_Pressure_Convert(pressureFrom, unitFrom, unitTo, out pressureTo);
            if (error != Error.None)
            {
                throw new MathException("Elm_Conversion_Pressure_Convert", error.ToString(), (int)error);
            }
            return pressureTo;
        }

        /// <summary>
        /// Converts absolute pressure to gauge pressure.
        /// </summary>
        /// <param name="pressureFrom">Absolute pressure to be converted.</param>
        /// <param name="pressureAtmosphere">Atmospheric pressure.</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitAtmosphere">Atmospheric pressure unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <param name="pressureTo">Converted pressure.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        public static Error ConvertAbsToGaugeNoEx(double pressureFrom, double pressureAtmosphere, Unit unitFrom, Unit unitAtmosphere, Unit unitTo, out double pressureTo)
        {
            return Elm_Conversion_Pressure_ConvertAbsToGauge(pressureFrom, pressureAtmosphere, unitFrom, unitAtmosphere, unitTo, out pressureTo);
        }

        /// <summary>
        /// Converts absolute pressure to gauge pressure.
        /// </summary>
        /// <param name="pressureFrom">Absolute pressure to be converted.</param>
        /// <param name="pressureAtmosphere">Atmospheric pressure</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitAtmosphere">Atmospheric pressure unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <returns>Converted pressure.</returns>
        public static double ConvertAbsToGauge(double pressureFrom, double pressureAtmosphere, Unit unitFrom, Unit unitAtmosphere, Unit unitTo)
        {
            double pressureTo;
            Error error = Elm_Conversion_Pressure_ConvertAbsToGauge(pressureFrom, pressureAtmosphere, unitFrom, unitAtmosphere, unitTo, out pressureTo);
            if (error != Error.None)
            {
                throw new MathException("Elm_Conversion_Pressure_ConvertAbsToGauge", error.ToString(), (int)error);
            }
            return pressureTo;
        }

        /// <summary>
        /// Converts gauge pressure to absolute pressure.
        /// </summary>
        /// <param name="pressureFrom">Gauge pressure to be converted.</param>
        /// <param name="pressureAtmosphere">Atmospheric pressure</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitAtmosphere">Atmospheric pressure unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <param name="pressureTo">Converted pressure.</param>
        /// <returns>
        /// Conversion error status.
        /// No exception is thrown in case of conversion error.
        /// </returns>
        public static Error ConvertGaugeToAbsNoEx(double pressureFrom, double pressureAtmosphere, Unit unitFrom, Unit unitAtmosphere, Unit unitTo, out double pressureTo)
        {
            return Elm_Conversion_Pressure_ConvertGaugeToAbs(pressureFrom, pressureAtmosphere, unitFrom, unitAtmosphere, unitTo, out pressureTo);
        }

        /// <summary>
        /// Converts gauge pressure to absolute pressure.
        /// </summary>
        /// <param name="pressureFrom">Gauge pressure to be converted.</param>
        /// <param name="pressureAtmosphere">Atmospheric pressure</param>
        /// <param name="unitFrom">Pressure converted from unit.</param>
        /// <param name="unitAtmosphere">Atmospheric pressure unit.</param>
        /// <param name="unitTo">Pressure converted to unit.</param>
        /// <returns>Converted pressure.</returns>
        public static double ConvertGaugeToAbs(double pressureFrom, double pressureAtmosphere, Unit unitFrom, Unit unitAtmosphere, Unit unitTo)
        {
            double pressureTo;
            Error error = Elm_Conversion_Pressure_ConvertGaugeToAbs(pressureFrom, pressureAtmosphere, unitFrom, unitAtmosphere, unitTo, out pressureTo);
            if (error != Error.None)
            {
                throw new MathException("Elm_Conversion_Pressure_ConvertGaugeToAbs", error.ToString(), (int)error);
            }
            return pressureTo;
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
                a1 = Convert(10, Unit.Pa, Unit.Bar);
                returnValues.Add((WrapperUtilities.IsExpected(a1, 0.0001)).ToString());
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
                a2 = Convert(10, (Unit)(-1), Unit.Bar);
                returnValues.Add((WrapperUtilities.IsExpected(a2, 0.0001)).ToString());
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

            double a3;
            try
            {
                a3 = ConvertAbsToGauge(2, 1.01325, Unit.Bar, Unit.Bar, Unit.Pa);
                returnValues.Add((WrapperUtilities.IsExpected(a3, 98675)).ToString());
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

            double a4;
            try
            {
                a4 = ConvertAbsToGauge(2, 1.01325, Unit.Bar, (Unit)(-1), Unit.Pa);
                returnValues.Add((WrapperUtilities.IsExpected(a4, 98675)).ToString());
            }
            catch (MathException ex)
            {
                returnValues.Add((ex.error == (int)Error.UnitAtmosphere).ToString());
            }
            catch (Exception)
            {
                // not a MathException
                returnValues.Add("exception");
            }

            double a5;
            try
            {
                a5 = ConvertGaugeToAbs(2, 1.01325, Unit.Bar, Unit.Bar, Unit.Pa);
                returnValues.Add((WrapperUtilities.IsExpected(a5, 301325)).ToString());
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

            double a6;
            try
            {
                a6 = ConvertGaugeToAbs(2, 1.01325, Unit.Bar, (Unit)(-1), Unit.Pa);
                returnValues.Add((WrapperUtilities.IsExpected(a6, 301325)).ToString());
            }
            catch (MathException ex)
            {
                returnValues.Add((ex.error == (int)Error.UnitAtmosphere).ToString());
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
