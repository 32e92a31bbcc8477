/*
 * Chooses the font brush for a parameter tree item from a two-value multi-binding: an int count of
 * removed entries and a bool dirty flag. A positive count gives red, otherwise a set dirty flag
 * gives blue, and anything else, including a wrong value count or wrong types, falls back to the
 * dark default brush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PrireRia.Converters
{
    public class ParmTreeItemToFontColorConverter : IMultiValueConverter
    {
        /// <summary>
        /// The three brushes are parsed once from hex colors and shared by every converter
        /// instance.
        /// </summary>
        public static Brush removedDRBrush = new BrushConverter().ConvertFromString("#B0171F") as SolidColorBrush; //red for removed DR's
        public static Brush defaultBrush = new BrushConverter().ConvertFromString("#FF373B3E") as SolidColorBrush;  //default dark complement text
        public static Brush changedBrush = new BrushConverter().ConvertFromString("#FF00B2EE") as SolidColorBrush;

        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            Brush rv = defaultBrush;

            if (values.Length == 2)
            {
                int removedDR;
                bool isDirty = false;
                var zeroVal = values[0];

                if (zeroVal is int)
                {
                    removedDR = (int)zeroVal;

                    var oneVal = values[1];

                    if (oneVal is bool)
                    {
                        isDirty = (bool)oneVal;

                        // The removed count outranks the dirty flag: with values 2 and true the
                        // result is red, with 0 and true it is blue; a zero or negative count lets
                        // the flag decide.
                        if (removedDR > 0)
                        {
                            rv = removedDRBrush;
                        }
                        else if (isDirty)
                        {
                            rv = changedBrush;
                        }
                    }
                }
            }

            return rv;
        } // object Convert( ... )

        private static SolidColorBrush checkbitvalue(uint bitopstatus, uint bitvalue)
        {
            var retVal = Brushes.Black;

            if ((bitopstatus & bitvalue) != 0)
            {
                retVal = Brushes.Green;
            }

            return retVal;

        } // checkbitvalue( uint bitopstatus, uint bitvalue ) 

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    } // class ParmTreeItemToFontColorConverter
} // namespace PrireRia.Converters
