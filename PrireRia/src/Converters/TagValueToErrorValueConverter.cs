/*
 * Turns a numeric tag reading into display text, or into the text ERROR when the reading is not a
 * double or int below the limit, which includes any string input.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrireRia.Converters
{
    public class TagValueToErrorValueConverter : IValueConverter
    {
        /// <summary>
        /// Integer division gives 21474836; readings at or above it show as ERROR.
        /// </summary>
        private const int badValue = Int32.MaxValue / 100;
    
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            string rv = "ERROR";

            double tagval;

            if (value is double && double.TryParse(value.ToString(), out tagval) && tagval < Math.Abs(badValue))
            {
                // A string converter parameter is used as the numeric format; without one, doubles
                // use N2, so 3.14159 shows as 3.14 with two decimals.
                string formatString = parameter as string;
                
                if (formatString != null)
                {
                    rv = tagval.ToString(formatString);
                }
                else
                {
                    rv = tagval.ToString("N2");
                }
            }

            int intVal;

            if (value is int && int.TryParse(value.ToString(), out intVal) && intVal < Math.Abs(badValue))
            {
                string formatString = parameter as string;

                if (formatString != null)
                {
                    rv = intVal.ToString(formatString);
                }
                else
                {
                    // Ints without a format parameter use their plain ToString, so 1234 shows as
                    // 1234.
                    rv = intVal.ToString();
                }

            }

            return rv;
        } // object Convert( ... )

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    } // class TagValueToErrorValueConverter
}
