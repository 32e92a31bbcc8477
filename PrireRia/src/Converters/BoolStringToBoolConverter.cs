/*
 * Maps between text flags and bool for WPF data binding: Convert reads a string as true or false,
 * and ConvertBack writes a bool back as "1" or "0".
 */
using System;
using System.Windows.Data;

namespace PrireRia.Converters
{
    public class BoolStringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            bool ret = false;
            // Only an actual string is examined; null or any other type, such as a boxed bool,
            // yields false.
            if (value != null && value.GetType() == typeof(string))
            {
                string val = (string)value;
                if (val.ToUpper() == "TRUE" || val == "1")
                    ret = true;
                else if (val.ToUpper() == "FALSE" || val == "0")
                    ret = false;
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = "0";
            
            // Anything but a boxed true, including null or the string "True", goes back as "0".
            if (value != null && value.GetType() == typeof(bool) && (bool) value)
                ret = "1";
            return ret;
        }
    }
}
