/*
 * Picks display text for a multi-binding from two parameter items, returning the Val of the first
 * binding value when it is a ParmItem and an empty string otherwise.
 */
using PrireRia.Parm;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrireRia.Converters
{
    public class MultiCriteriaConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            string rv = string.Empty;
            string dispval = string.Empty;
            string typeval = string.Empty;

            // The values array must hold at least two entries, since index 0 and index 1 are both
            // read without a length check.
            var zeroVal = values[0];

            if (zeroVal != null)
            {
                // A non-null value of another type leaves the text empty, the same as null.
                ParmItem zeroValParm = zeroVal as ParmItem;

                if (zeroValParm != null)
                {
                    typeval = zeroValParm.Val;
                }
            }

            var oneVal = values[1];

            if (oneVal != null)
            {
                // The second item is read the same way; its Val is only compared against a fixed
                // display setting name.
                ParmItem oneValParm = oneVal as ParmItem;

                if (oneValParm != null)
                {
                    dispval = oneValParm.Val;
                }
            }

            if (dispval == "DSP_DETECTION_METHOD_T_PED_METHOD_LR")
            {
                rv = typeval;
            }
            else
            {
                rv = typeval;
            }

            return rv;
        } // object Convert( object[] values, Type targetType, object parameter, CultureInfo culture ) 

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    } // class MultiCriteriaConverter
} // namespace PrireRia.Converters
