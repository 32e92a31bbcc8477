/*
 * WPF binding converters plus a static class of shared instances. Parameters arrive as strings,
 * and several are split on '|' into an operation, a format, a count or value/URI pairs.
 * MathConverter formats the number computed by the shared MathConverterBin, so both read one
 * parameter string. ConvertBack throws in the math, image and width converters; the date, colour,
 * radio, float and nullable-double converters convert both ways.
 */
namespace PrireRia.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// One shared instance of each converter sits in a public static field; MathConverter reaches
    /// MathConverterBin through here instead of creating its own.
    /// </summary>
    public static class Converters
    {
        public static BooleanToVisibilityConverter BooleanToVisibilityConverter = new BooleanToVisibilityConverter();
        public static ColorConverter ColorConverter = new ColorConverter();
        public static DoubleToDateTimeStringConverter DoubleToDateTimeStringConverter = new DoubleToDateTimeStringConverter();
        public static FormattingConverter FormattingConverter = new FormattingConverter();
        public static InverterConverter InverterConverter = new InverterConverter();
        public static ListViewWidthConverter ListViewWidthConverter = new ListViewWidthConverter();
        public static MathConverter MathConverter = new MathConverter();
        public static MathConverterBin MathConverterBin = new MathConverterBin();
        public static MeterNumPathsConverter MeterNumPathsConverter = new MeterNumPathsConverter();
        public static MeterTypeConverter MeterTypeConverter = new MeterTypeConverter();
        public static PressureColorConverter PressureColorConverter = new PressureColorConverter();
        public static NegatingConverter NegatingConverter = new NegatingConverter();
        public static PressureUnitConverter PressureUnitConverter = new PressureUnitConverter();
        public static RadioBoolToIntConverter RadioBoolToIntConverter = new RadioBoolToIntConverter();
        public static RadioBoolToMultipleIntConverter RadioBoolToMultipleIntConverter = new RadioBoolToMultipleIntConverter();
        public static SingleToInt32Converter SingleToInt32Converter = new SingleToInt32Converter();
        public static TextToNullableDoubleConverter TextToNullableDoubleConverter = new TextToNullableDoubleConverter();
        public static ValueToImageConverter ValueToImageConverter = new ValueToImageConverter();
    }

    /// <summary>
    /// Applies one operation to a multi-binding's values and returns a double. Parameter segment 0
    /// names AVG, SUM, DIV, MULT or SUB. Segment 2, when present, is how many values to use, and
    /// each Calc method reads only that many.
    /// </summary>
    [ValueConversion(typeof(object), typeof(double))]
    public class MathConverterBin : IMultiValueConverter
    {
        /// <summary>
        /// Divides the parsed sum by iNumVals, so unparsable values add nothing but still count:
        /// "2", "4", "x" with a count of 3 give 6 / 3 = 2. A zero sum returns 0 without dividing.
        /// </summary>
        public double CalcAvg(object[] values, int iNumVals)
        {
            double ret = CalcSum(values, iNumVals);
            if (ret != 0.0)
            {
                ret = ret / (double)iNumVals;
            }

            return ret;
        }

        /// <summary>
        /// Works left to right from the first value, as CalcMult and CalcSub do: "100", "5", "2"
        /// gives 10. Unlike CalcSum, double.Parse throws on text that is not a number, and Convert
        /// then returns 0.
        /// </summary>
        public double CalcDiv(object[] values, int iNumVals)
        {
            double ret = double.Parse(values[0].ToString());
            for (int i = 1; i < iNumVals; i++)
            {
                ret = ret / double.Parse(values[i].ToString());
            }

            return ret;
        }

        public double CalcMult(object[] values, int iNumVals)
        {
            double ret = double.Parse(values[0].ToString());
            for (int i = 1; i < iNumVals; i++)
            {
                ret = ret * double.Parse(values[i].ToString());
            }

            return ret;
        }

        public double CalcSub(object[] values, int iNumVals)
        {
            double ret = double.Parse(values[0].ToString());
            for (int i = 1; i < iNumVals; i++)
            {
                ret = ret - double.Parse(values[i].ToString());
            }

            return ret;
        }

        /// <summary>
        /// Skips values that double.TryParse rejects instead of throwing.
        /// </summary>
        public double CalcSum(object[] values, int iNumVals)
        {
            double ret = 0.0;
            for (int i = 0; i < iNumVals; i++)
            {
                double dwTemp = 0.0;
                if (double.TryParse(values[i].ToString(), out dwTemp))
                {
                    ret += dwTemp;
                }
            }

            return ret;
        }

        /// <summary>
        /// The result stays 0 for an unknown operation or when any step throws; the exception is
        /// logged and swallowed. Parsing uses the thread's current culture, not the culture
        /// argument.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameters, CultureInfo culture)
        {
            double dResult = 0;
            try
            {
                string[] paramA = ((string)parameters).Split('|');

                string strType = paramA[0];
                int iNumVals;
                if (paramA.Length >= 3)
                {
                    iNumVals = Int32.Parse(paramA[2]);
                }
                else
                {
                    iNumVals = Int32.Parse(values[0].ToString());
                    // Shifts the operands one slot left in the caller's array so the Calc methods
                    // start at index 0: values 2, 10, 5 become 10, 5, 5 with a count of 2, and SUB
                    // gives 5.
                    Array.Copy(values, 1, values, 0, iNumVals);
                }

                switch (strType)
                {
                    case "AVG":
                        dResult = CalcAvg(values, iNumVals);
                        break;
                    case "SUM":
                        dResult = CalcSum(values, iNumVals);
                        break;
                    case "DIV":
                        dResult = CalcDiv(values, iNumVals);
                        break;
                    case "MULT":
                        dResult = CalcMult(values, iNumVals);
                        break;
                    case "SUB":
                        dResult = CalcSub(values, iNumVals);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Utils.WriteException(e, "");
            }

            return dResult;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("FormattingConverter::ConvertBack is not implemented");
        }
    }

    /// <summary>
    /// Formats the MathConverterBin result as text. The parameter is passed on unchanged, so
    /// "SUM|{0:F2}|3" supplies the operation and count there and the composite format "{0:F2}"
    /// here.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class MathConverter : IMultiValueConverter
    {
        /// <summary>
        /// Results strictly above 10,000,000 are shown as "ERROR"; exactly 10,000,000 is still
        /// formatted.
        /// </summary>
        const double badValue = (10.0 * 1000.0 * 1000.0);

        public object Convert(object[] values, Type targetType, object parameters, CultureInfo culture)
        {
            string[] paramA = ((string)parameters).Split('|');
            // A parameter without a '|' throws IndexOutOfRangeException here, and nothing in this
            // converter catches it.
            string strFormat = paramA[1];
            Array.Copy(paramA, 2, paramA, 1, paramA.Length - 2);

            double dValue = (double)Converters.MathConverterBin.Convert(values, targetType, parameters, culture);
            string retString = string.Format(strFormat, dValue);
            if (dValue > badValue)
            {
                retString = "ERROR";
            }

            return retString;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("FormattingConverter::ConvertBack is not implemented");
        }
    }

    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleToDateTimeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result;
            // The value must be a boxed double in OLE Automation date form; any other type fails
            // the unboxing cast, and nothing here catches it.
            DateTime date = DateTime.FromOADate((double)value);
            string param = parameter as string;
            // A string parameter is a composite format such as "{0:d}", applied with the binding
            // culture; without one, DateTime.ToString uses the current culture.
            if (param != null)
                result = String.Format(culture, param, date);
            else
                result = date.ToString();
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses with the current culture, so anything the display format dropped, such as
            // seconds, is lost on the way back.
            return DateTime.Parse((string)value).ToOADate();
        }
    }

    /// <summary>
    /// Converts between System.Drawing.Color and WPF's System.Windows.Media.Color. Each method
    /// hands the opposite colour type to the other, so either direction accepts either type; any
    /// other value gives null.
    /// </summary>
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = null;
            if (value is System.Drawing.Color)
            {
                ret = (this).ConvertBack(value, targetType, parameter, culture);
            }
            else if (value is System.Windows.Media.Color)
            {
                System.Windows.Media.Color color = (System.Windows.Media.Color)value;
                // All four channels are copied, so the result is an unnamed colour.
                ret = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            }
            else if (value is System.Reflection.PropertyInfo)
            {
                // GetValue(null, null) reads a static, non-indexed property, and its value is
                // returned without conversion.
                ret = (value as System.Reflection.PropertyInfo).GetValue(null, null);
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = null;
            if (value is System.Windows.Media.Color)
            {
                ret = this.Convert(value, targetType, parameter, culture);
            }
            else if (value is System.Drawing.Color)
            {
                System.Drawing.Color color = (System.Drawing.Color)value;
                System.Windows.Media.Color retColor;
                // Named, non-system colours go through WPF's ColorConverter by name; system and
                // unnamed colours copy their ARGB channels.
                if ((true == color.IsNamedColor) && (false == color.IsSystemColor) && (color.Name.Length > 0))
                {
                    retColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color.Name);
                }
                else
                {
                    retColor = System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                }
                ret = retColor;
            }
            else if (value is System.Reflection.PropertyInfo)
            {
                ret = (value as System.Reflection.PropertyInfo).GetValue(null, null);
            }

            return ret;
        }
    }

    /// <summary>
    /// Checks a radio button from two bound numbers. The parameter is two characters, the expected
    /// first and second values, so "21" matches 2 and 1.
    /// </summary>
    public class RadioBoolToMultipleIntConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Handles the startup situation where a value is requested before it has been set
            if (values[0] == DependencyProperty.UnsetValue ||
            values[1] == DependencyProperty.UnsetValue)
                return false;

            // Remove(1, 1) keeps the first character and Remove(0, 1) keeps the rest; a
            // one-character parameter throws.
            string b1 = ((string)parameter).Remove(1, 1);
            string b2 = ((string)parameter).Remove(0, 1);
            // An expected first value of 0 ignores the second value. Convert.ToInt32 rounds before
            // comparing, so 2.0 matches "2".
            if (System.Convert.ToInt32(values[0]).ToString() == b1 && b1 == "0")
            {
                return true;
            }

            if (System.Convert.ToInt32(values[0]).ToString() == b1)
            {
                if (System.Convert.ToInt32(values[1]).ToString() == b2)
                {
                    return true;
                }
            }

            return false;
        }

        public object[] ConvertBack(object value,
                  Type[] targetTypes,
                  object parameter,
                  System.Globalization.CultureInfo culture)
        {
            object[] ret = new object[2];
            // Unchecking returns Binding.DoNothing for both sources, leaving them unchanged.
            if (!(value is bool && (bool)value))
            {
                return new object[] { Binding.DoNothing, Binding.DoNothing };
            }
            string b1 = ((string)parameter).Remove(1, 1);
            string b2 = ((string)parameter).Remove(0, 1);
            // A parameter of "21" writes back 2.0f and 1.0f; the invariant culture keeps the
            // appended ".0" parseable where the decimal separator is a comma.
            float f1 = float.Parse(b1 + ".0", CultureInfo.InvariantCulture);
            float f2 = float.Parse(b2 + ".0", CultureInfo.InvariantCulture);
            ret[0] = f1;
            ret[1] = f2;
            return ret;
        }
    }

    #region SingleToInt32Converter
    [ValueConversion(typeof(float), typeof(int))]
    public class SingleToInt32Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object ret = null;
            try
            {
                // The value must be a boxed float; the cast truncates toward zero, so 3.9 gives 3
                // and -3.9 gives -3. Other types throw, are logged, and null is returned.
                ret = (int)(float)value;
            }
            catch (Exception e)
            {
                Utils.WriteException(e, "");
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (float)(System.Int32)value;
        }
    }
    #endregion SingleToInt32Converter

    #region ValueToImageConverter
    /// <summary>
    /// Picks an image for an integer value from a '|'-separated parameter of value/URI pairs, e.g.
    /// "1|uriA|2|uriB|uriC".
    /// </summary>
    [ValueConversion(typeof(string), typeof(BitmapImage))]
    public class ValueToImageConverter : IValueConverter
    {

        #region IValueConverter Members
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            BitmapImage img = null;

            try
            {
                string[] paramA = ((string)parameter).Split('|');
                int iVal = System.Convert.ToInt32(value);

                // Only even positions are tested. A number there is compared with the value and,
                // on a match, the next entry is loaded and the search stops. A non-number is
                // loaded as a fallback that a later match can replace. With the example, 2 gives
                // uriB and 3 gives uriC.
                for (int i = 0; i < paramA.Length; i = i + 2)
                {
                    int iParam;

                    if (true == Int32.TryParse(paramA[i], out iParam))
                    {
                        if (iParam != iVal)
                        {
                            continue;
                        }
                        else
                        {
                            // The Uri constructor needs an absolute URI; a relative one throws and
                            // is logged, leaving any earlier fallback in img.
                            img = new BitmapImage(new Uri((paramA[i + 1])));
                            break;
                        }
                    }
                    else
                    {
                        img = new BitmapImage(new Uri((paramA[i])));
                    }
                }
            }
            catch (Exception e)
            {
                Utils.WriteDebug(string.Format("Error: {0}\r\nCallstack: {1}", e.Message, e.StackTrace));
            }

            return img;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("FormattingConverter::ConvertBack is not implemented");
        }

        #endregion
    }
    #endregion ValueToImageConverter

    /// <summary>
    /// Returns the width left for a GridView's last column: the ListView's ActualWidth minus every
    /// other column's ActualWidth. A 500-wide list with columns of 100 and 150 before the last
    /// gives 250.
    /// </summary>
    public class ListViewWidthConverter : IValueConverter
    {
        public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be the ListView itself with a GridView as its View; otherwise this
            // throws NullReferenceException.
            ListView aListView = o as ListView;
            GridView gView = aListView.View as GridView;

            double usedWidth = 0;
            for (var x = 0; x < gView.Columns.Count - 1; x++)
            {
                usedWidth += gView.Columns[x].ActualWidth;
            }

            return (aListView.ActualWidth - usedWidth);
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows a nullable double as text, with "NULL" for no value, and parses text back.
    /// </summary>
    [ValueConversion(typeof(string), typeof(double?))]
    public class TextToNullableDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            string result;
            if (value == null)
            {
                result = "NULL";
            }
            else
            {
                string param = (string)parameter;
                // The parameter is a numeric format string such as "F2"; a null parameter gives
                // the general format.
                result = ((double)value).ToString(param);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            double? result;
            string str = value.ToString();
            double d;

            // Empty text, "NULL" and anything that double.TryParse rejects all become null instead
            // of throwing.
            if (string.IsNullOrEmpty(str) ||
                str == "NULL" ||
                !double.TryParse(str, out d))
            {
                result = null;
            }
            else
            {
                result = Double.Parse(value.ToString());
            }

            return result;
        }
    }
}
