using System;
using Midafen.SkidFlow;
using System.Runtime.InteropServices;

namespace EvdeNia
{
    public static class SkidFlowWrapper
    {
        public static double CalcDensity(double pressure, double temperature, double[] gasComp)
        {
                return SkidFlow.CalculateDensity(pressure, temperature, gasComp);
        }

        /* instead of using skidflow dll we have created this function to call when needed */
        /************************************************************************
        * Routine Name: CalcViscosity			12/05/2020
        *
        * Description:
        *
        * This subroutine calculates the viscosity in pascal-seconds of
        * a natural gas mixture at operating conditions from equations presented in
        * NX-19-1963 and based on the extended corresponding states method. The
        * calculated viscosity is valid for pressures to 70000 kPa, temperatures
        * from 250 K to 500 K, for a normalized relative density (specific gravity
        * at 60F relative to air at 60F) from 0.55 to 0.9, and for nitrogen contents
        * less than 15 percent.
        *
        * Parameters:
        * Name Type In/Out Description
        *
        * temperature Double I temperature of the mixture in Kelvin
        * density Double I actual density of the gas mixture in kg/m3
        * gasComp Double[] I mole fractions of the gas mixture components
        *
        *************************************************************************/
        public static double CalcViscosity(double temperature, double density, double[] gasComp)
        {

            /* Pseudocritical Parameters */
            double apc = 0, cpc = 0, epc = 0, omegamix = 0;
            double GasDensity, TML;
            double E, BridgemanTerm1 = 0, BridgemanTerm2, BridgemanTerm3, BridgemanTerm4, SutherlandsLow;
            double reducedpres, reducedtemp;
            double XI;

            double[,] componentConstants = {
    {190.61, 46.0, .288, 16.043}, {126.22, 33.94, .29,  28.013}, {304.22, 73.77, .274, 44.01}, {305.39, 48.84, .285, 30.069},
    {369.78, 42.46, .281, 44.096}, {647.28, 220.49, .229, 18.015}, {373.22, 87.51, .284, 34.08}, {33.22, 12.97, .305, 2.0159},
    {132.89, 34.96, .295, 28.01}, {154.61, 50.46, .288, 31.999}, {408.11, 36.48, .283, 58.12}, {425.22, 38.0, .274, 58.12},
    {460.39, 33.85, .271, 72.15}, {469.61, 33.74, .262, 72.15}, {507.39, 29.69, .26, 86.18}, {540.22, 27.36, .263, 100.21},
    {568.78, 24.83, .259, 114.23}, {594.61, 23.1, .26, 128.2}, {617.61, 21.08, .247, 142.29}, {5.1900, 2.2700, 0.3010, 4.003}, {150.78, 48.74, .291, 39.948}};

            for (int i = 0; i < gasComp.Length; i++)
            {
                apc = apc + gasComp[i] * componentConstants[i, 0];
                cpc = cpc + gasComp[i] * componentConstants[i, 1];
                epc = epc + gasComp[i] * componentConstants[i, 2];
                omegamix = omegamix + gasComp[i] * componentConstants[i, 3];

            }

            GasDensity = 100.0 * cpc * omegamix / (epc * apc * 8.314472);
            reducedpres = density / GasDensity;
            reducedtemp = temperature / apc;
            BridgemanTerm1 = reducedpres;
            BridgemanTerm2 = BridgemanTerm1 * BridgemanTerm1;
            BridgemanTerm3 = BridgemanTerm2 * BridgemanTerm1;
            BridgemanTerm4 = BridgemanTerm3 * BridgemanTerm1;

            E = Math.Pow(1.0230 + 0.23364 * BridgemanTerm1 + 0.58533 * BridgemanTerm2 - 0.40758 * BridgemanTerm3 + 0.093324 * BridgemanTerm4, 4.0);

            XI = Math.Pow(apc, 1.0 / 6.0) / (Math.Sqrt(omegamix) * Math.Pow(cpc, 2.0 / 3.0));

            if (reducedtemp <= 1.0)
            {
                TML = 0.35e-3 * Math.Pow(reducedtemp, 0.965) / XI;
            }
            else
            {
                TML = 0.35e-3 * Math.Pow(reducedtemp, .71 + 0.29 / reducedtemp) / XI;
            }

            SutherlandsLow = TML + (E - 1.0) / E * 0.1e-3;

            return SutherlandsLow * .001;
        }

        public static ProcessConditionsCalcResults CalculateSkidFlowResults(double dPres, double dTemp, double[] molComp)
        {
            ProcessConditionsCalcResults results = new ProcessConditionsCalcResults();

            if (molComp != null)
            {
                results.LineCompressibility = SkidFlow.CalculateCompressibility(dPres, dTemp, molComp);
                results.LineDensity = SkidFlow.CalculateDensity(dPres, dTemp, molComp);
                results.VOS = SkidFlow.CalculateVelocityOfSound(dPres, dTemp, molComp);
            }

            return results;
        }
    }
}
