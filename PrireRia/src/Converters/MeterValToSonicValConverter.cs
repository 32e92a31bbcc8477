/*
 * Shows a parameter item's stored meter value in the unit system named by its SonicUnits, rounded
 * to six decimals. Convert reads the item's value and unit and swaps the placeholder "UnPhDefault"
 * for the default unit of the item's phase. It then passes the value, unit, preferences, version
 * flag and phase to ConversionFactors. Any other SonicUnits shows the raw value.
 */
using System;
using System.Windows.Data;
using PrireRia.Utils;
using PrireRia.Parm;
using ISSLib.Enums;

namespace PrireRia.Converters
{
    public class MeterValToSonicValConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a ParmItem, including null, displays as an empty string.
            String output = "";
            ParmItem pi = value as ParmItem;
            

            if (pi != null)
            {
                parmitem = pi;
                output = pi.Val;
                String curUnits = pi.Un;
                if (curUnits == "UnPhDefault")
                {
                    curUnits = pi.DefaultUnits[pi.Ph].ToString();
                }

                switch (pi.SonicUnits)
                {
                    case "US":
                        output = Math.Round(ConversionFactors.ConvertFromMeterToUSValue(System.Convert.ToDouble(pi.Val), curUnits, pi.Preferences, pi.Version28, pi.Ph),6).ToString();
                        break;
                    case "METRIC":
                        output = Math.Round(ConversionFactors.ConvertFromMeterToMetricValue(System.Convert.ToDouble(pi.Val), curUnits, pi.Preferences, true, pi.Version28, pi.Ph),6).ToString();
                        break;
                    default:
                        break;
                }                
            }

            return output;
        }

        private ParmItem parmitem
        {
            get;
            set;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            // No conversion back to meters happens; the source receives the displayed value as it
            // is.
            return value;
        }
    }
}
