/*
 * Colors a tag reading with the default brush when it is a usable number and red otherwise, such
 * as for the text ERROR, unparsable text, other types or values at or above the limit.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using PrireRia.Utils;

namespace PrireRia.Converters
{
    public class TagValueToColorConverter : IValueConverter
    {
        /// <summary>
        /// Integer division gives 21474836; readings must stay below it, and since only the upper
        /// bound is checked, negative numbers count as usable.
        /// </summary>
        private const int badValue = Int32.MaxValue / 100;

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            Brush rv = Brushes.Red;

            string errormsg = value as string;

            double tagval;

            if (errormsg != null && errormsg != "ERROR" && double.TryParse(value.ToString(), out tagval) && tagval < Math.Abs(badValue))
            {
                rv = Utils.Utils.defaultBrush;
            }
            if (value is double && double.TryParse(value.ToString(), out tagval) && tagval < Math.Abs(badValue))
            {
                rv = Utils.Utils.defaultBrush;
            }

            int intVal;

            // An int is checked the same way, so 42 gives the default brush.
            if (value is int && int.TryParse(value.ToString(), out intVal) && intVal < Math.Abs(badValue))
            {
                rv = Utils.Utils.defaultBrush;
            }

            return rv;
        } // object Convert( ... )

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    } // class TagValueToColorConverter
}
