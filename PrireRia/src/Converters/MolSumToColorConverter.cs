/*
 * Colors a bound sum red when it lies half a unit or more from 100, whether it arrives as a double
 * or as numeric text, and otherwise returns the default dark text brush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PrireRia.Converters
{
    public class MolSumToColorConverter : IValueConverter
    {
        public static Brush defaultBrush = new BrushConverter().ConvertFromString("#FF373B3E") as SolidColorBrush;  //default dark complement text

        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            Brush rv = defaultBrush;
            if (value is double)
            {
                double molsum = (double)value;
                // Both bounds count as out of range: 99.5 and 100.5 give red, while 100.2 keeps
                // the default.
                if (molsum >= 100.5 || molsum <= 99.5)
                {
                    rv = Brushes.Red;
                }
            }
            else if (value is string)
            {
                double molsum;
                string val = (string)value;
                // Text that fails to parse keeps the default brush, as do values of any other
                // type.
                if (double.TryParse(val, out molsum))
                {
                    if (molsum >= 100.5 || molsum <= 99.5)
                    {
                        rv = Brushes.Red;
                    }
                }
            }
            return rv;
        } // object Convert( ... )

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    } // class MolSumToColorConverter
} // namespace PrireRia.Converters
