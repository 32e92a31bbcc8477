/*
 * Calculations shared by the meter configuration tab and the configuration report. The meter factor
 * of a frequency output is the number of pulses per unit of the physical value at full scale: the
 * maximum frequency divided by the value at that frequency. A volume flow rate (actual or normal) is
 * given per hour and is turned into a rate per second first; any other physical value is used as
 * it is. A value or frequency that does not parse gives "0".
 */
using System;

namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    public static class Calculations
    {
        /// <summary>
        /// Meter factor of a frequency output, formatted with format ("" for the general format).
        /// Example: volume maximum 3600 (PhVolFlowrate, per hour) and frequency maximum 1000 give 1000.
        /// </summary>
        public static string CalcMeterFactor(string volumemax, string freqmax, string physicalkind, string format)
        {
            double retval = 0;
            double tvolmax;
            double tfreqmax;
            if (double.TryParse(volumemax, out tvolmax) && double.TryParse(freqmax, out tfreqmax))
            {
                switch (physicalkind)
                {
                    case "PhVolFlowrate":
                    case "PhVolNormFlowrate":
                        tvolmax = tvolmax / 60 / 60;
                        break;
                }
                retval = tfreqmax / tvolmax;
            }
            return retval.ToString(format);
        }
    }
}
