// Stand-in for Midafen.SkidFlow.SkidFlow (the maker's gas library): line density, compressibility and velocity of
// sound of a natural gas, handed on to Midafen.Lib.Math.Standard.Aga.Aga8Aga10Version1994 (AGA 8 / AGA 10).
using System;
using Midafen.Lib.Math.Standard.Aga;

namespace Midafen.SkidFlow
{
    /// <summary>
    /// Callers pass the line pressure in bar(a), the line temperature in degrees C and the mole fractions (0..1) in
    /// the AGA 8 component order (methane, nitrogen, carbon dioxide, ethane ...). A calculation that fails gives NaN,
    /// which the callers turn into 0 (Utils.ZeroNan).
    /// </summary>
    public static class SkidFlow
    {
        // Base conditions of the AGA calls: 15 degC and 101.325 kPa(abs).
        private const double BaseTemperatureC = 15.0;
        private const double BasePressureKPa = 101.325;

        /// <summary>Line density in kg/m3 (AGA 8).</summary>
        public static double CalculateDensity(double pressure, double temperature, double[] gasComp)
        {
            Aga8Aga10Version1994.OutputParametersStruct outPar;
            return Calculate(false, pressure, temperature, gasComp, out outPar) ? outPar.densityLine : double.NaN;
        }

        /// <summary>Line compressibility Z (AGA 8).</summary>
        public static double CalculateCompressibility(double pressure, double temperature, double[] gasComp)
        {
            Aga8Aga10Version1994.OutputParametersStruct outPar;
            return Calculate(false, pressure, temperature, gasComp, out outPar) ? outPar.compressibilityLine : double.NaN;
        }

        /// <summary>Velocity of sound at line conditions in m/s (AGA 10).</summary>
        public static double CalculateVelocityOfSound(double pressure, double temperature, double[] gasComp)
        {
            Aga8Aga10Version1994.OutputParametersStruct outPar;
            return Calculate(true, pressure, temperature, gasComp, out outPar) ? outPar.speedOfSound : double.NaN;
        }

        private static bool Calculate(bool aga10, double pressureBara, double temperatureC, double[] gasComp,
            out Aga8Aga10Version1994.OutputParametersStruct outPar)
        {
            outPar = new Aga8Aga10Version1994.OutputParametersStruct();
            if (gasComp == null)
                return false;

            // The native struct holds exactly one fraction per AGA 8 component.
            var fractions = new double[Enum.GetValues(typeof(Aga8Aga10Version1994.GasComponent)).Length];
            Array.Copy(gasComp, fractions, Math.Min(gasComp.Length, fractions.Length));

            var inPar = new Aga8Aga10Version1994.InputParametersStruct(fractions, BaseTemperatureC, BasePressureKPa,
                temperatureC, pressureBara * 100.0);
            var err = aga10
                ? Aga8Aga10Version1994.CalculateAga10NoEx(ref inPar, out outPar)
                : Aga8Aga10Version1994.CalculateAga8NoEx(ref inPar, out outPar);
            return err == Aga8Aga10Version1994.Error.None;
        }
    }
}
