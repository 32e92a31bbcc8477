/*
 * Lets a binding treat a value as a nullable double, parsing text when the bound value is a
 * string. Both directions handle a double or a string the same way, and anything that cannot be
 * parsed, or is of another type, becomes null.
 */
using System;
using System.Windows.Data;

namespace PrireRia.Converters
{
    public class DoubleToDoubleNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            double? retval = null;
            if (value is double)
            {
                double val = (double)value;
                retval = val;
            }
            else if (value is string)
            {
                string strValue = value as string;
                if (String.IsNullOrEmpty(strValue))
                {
                    retval = null;
                }
                else
                {
                    double doubleValue;
                    // Parsing uses the thread's current culture, not the culture argument, so
                    // "1,5" reads as 1.5 under a comma-decimal culture; text such as "abc" fails
                    // and leaves retval null.
                    if (Double.TryParse(strValue, out doubleValue))
                    {
                        retval = doubleValue;
                    }
                }
            }
            // A null double? boxes to a null reference, so the target sees either null or a plain
            // boxed double.
            return retval;
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            double? retval = null;

            if (value is double)
            {
                double val = (double)value;
                retval = val;
            }
            else if (value is string)
            {
                double doubleValue;
                string strValue = value as string;
                // A null or empty string fails TryParse, so it yields null just as the explicit
                // check in Convert does.
                if (Double.TryParse(strValue, out doubleValue))
                {
                    retval = doubleValue;
                }
            }
            return retval;
        }
    }
}
