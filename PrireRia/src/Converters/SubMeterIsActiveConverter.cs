/*
 * Reports true when a sub-meter's io bit is set in the bound operating-status word, and false
 * otherwise. The first value must be a boxed long and the second a SubMeter; io numbers 1 to 3 map
 * to masks 1, 2 and 4.
 */
using System;
using System.Windows.Data;

namespace PrireRia.Converters
{
    public class SubMeterIsActiveConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            bool retVal = false;

            long opstatus;

            var zeroVal = values[0];

            if (zeroVal is long)
            {
                opstatus = (long)zeroVal;

                // A second value that is not a SubMeter, or a status boxed as another type, gives
                // false.
                Meters.SubMeter sm = values[1] as Meters.SubMeter;

                if (sm != null)
                {
                    int ionumber = sm.ionumber;

                    uint bitopstatus = System.Convert.ToUInt32(opstatus);
                    uint bit1 = System.Convert.ToUInt32("1");
                    uint bit2 = System.Convert.ToUInt32("2");
                    uint bit3 = System.Convert.ToUInt32("4");

                    // With a status of 2, only io number 2 is active; io numbers outside 1 to 3
                    // are never active.
                    if (ionumber == 1)
                    {
                        retVal = checkbitvalue(bitopstatus, bit1);
                    }
                    else if (ionumber == 2)
                    {
                        retVal = checkbitvalue(bitopstatus, bit2);
                    }
                    else if (ionumber == 3)
                    {
                        retVal = checkbitvalue(bitopstatus, bit3);
                    }
                }
            }

            return retVal;
        } // object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture ) 

        /// <summary>
        /// True when any bit of the mask is set in the status.
        /// </summary>
        private static bool checkbitvalue(uint bitopstatus, uint bitvalue)
        {
            var retVal = false;

            if ((bitopstatus & bitvalue) != 0)
            {
                retVal = true;
            }

            return retVal;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    } // class SubMeterIsActiveConverter
} // namespace PrireRia.Converters
