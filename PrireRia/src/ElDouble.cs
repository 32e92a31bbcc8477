/*
 * Wraps a double whose default of positive infinity serves as "no value", plus error text and an
 * error flag for a bound view. Arithmetic operators return that default for null operands or a
 * zero divisor. Parsing and formatting use a per-instance number format with a comma decimal
 * separator and a period group separator. Only ErrorText and HasError raise PropertyChanged;
 * changes to the number do not. Binary serialization stores just the number and its format, so
 * error text and flag come back empty and false.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace PrireRia
{
    [Serializable]
    public class ElDouble : INotifyPropertyChanged, ISerializable
    {
        public string ErrorText
        {
            // Setters raise PropertyChanged even when the new value equals the old one.
            get { return mErrorText; }
            set
            {
                mErrorText = value;
                NotifyPropertyChanged("ErrorText");
            }
        }

        public bool HasError
        {
            get { return mHasError; }
            set
            {
                mHasError = value;
                NotifyPropertyChanged("HasError");
            }
        }

        /// <summary>
        /// Starts at positive infinity, so a parameterless instance reads as "no value" through
        /// IsInfinity.
        /// </summary>
        public ElDouble()
        {
            mValue = double.PositiveInfinity;
            mConvertInfo = new NumberFormatInfo
            {
                NegativeSign = "-",
                PositiveSign = "+",
                NumberDecimalDigits = 20,
                NumberDecimalSeparator = ",",
                NumberGroupSeparator = ".",
                NaNSymbol = "NaN",
                PositiveInfinitySymbol = "Infinity"
            };
            // Builds "-Infinity" from the two symbols above so negative infinity formats and
            // parses consistently.
            mConvertInfo.NegativeInfinitySymbol = mConvertInfo.NegativeSign + mConvertInfo.PositiveInfinitySymbol;
        }

        public ElDouble(double value) : this()
        {
            mValue = value;
        }

        /// <summary>
        /// A null source leaves the default infinity in place.
        /// </summary>
        public ElDouble(ElDouble value) : this()
        {
            if (value != null)
                mValue = value.mValue;
        }
        
        public static implicit operator ElDouble(double d)
        {
            return (new ElDouble(d));
        }

        public static implicit operator double(ElDouble d)
        {
            // A null reference converts to the same infinity used for "no value".
            if(d == null)
                return(double.PositiveInfinity);
            return d.mValue;
        }

        public static ElDouble operator +(ElDouble ed1, ElDouble ed2)
        {
            if(ed1 == null || ed2 == null)
                return new ElDouble();
            return new ElDouble(ed1.mValue + ed2.mValue);
        }

        public static ElDouble operator -(ElDouble ed1, ElDouble ed2)
        {
            if (ed1 == null || ed2 == null)
                return new ElDouble();
            return (new ElDouble(ed1.mValue - ed2.mValue));
        }

        public static ElDouble operator *(ElDouble ed1, ElDouble ed2)
        {
            if (ed1 == null || ed2 == null)
                return new ElDouble();
            return new ElDouble(ed1.mValue * ed2.mValue);
        }

        public static ElDouble operator /(ElDouble ed1, ElDouble ed2)
        {
            if (ed1 == null || ed2 == null)
                return new ElDouble();

            // A zero divisor gives the infinity default instead of a signed infinity or NaN.
            if (0.0 == ed2.mValue)
                return new ElDouble();

            return (new ElDouble(ed1.mValue / ed2.mValue));
        }

        public static bool operator ==(ElDouble ed1, ElDouble ed2)
        {
            // Casting to object compares references; writing ed1 == null here would call this
            // operator again and recurse forever.
            if (((object)ed1 == null) && ((object)ed2 == null))
                return true;
            if (((object)ed1 == null) || ((object)ed2 == null))
                return false;
            return ed1.Equals(ed2);
        }

        public static bool operator !=(ElDouble ed1, ElDouble ed2)
        {
            return !(ed1 == ed2);
        }

        public override bool Equals(object obj)
        {
            // double.Equals treats NaN as equal to NaN, so two NaN instances compare equal here
            // and through ==.
            return
                (obj is ElDouble) && 
                ( ((ElDouble)obj).mValue.Equals( mValue ) );
        }

        public override int GetHashCode()
        {
            return mValue.GetHashCode();
        }

        public void FromString(string value)
        {
            // Accepts the comma format, e.g. "1.234,5" parses to 1234.5. On failure TryParse
            // writes 0 into the value and no error is reported.
            double.TryParse(value, NumberStyles.Any & ~NumberStyles.AllowCurrencySymbol, mConvertInfo, out mValue);
        }

        public override string ToString()
        {
            // Formats with ten decimals and trims trailing zeros, then the separator: 2.5 gives
            // "2,5000000000" then "2,5", and 3 gives "3,0000000000" then "3," then "3".
            return (mValue.ToString("F" + 10, mConvertInfo).TrimEnd(new char[] { '0' }).TrimEnd(mConvertInfo.NumberDecimalSeparator.ToCharArray()));
        }

        public string ToString(int decimals)
        {
            // Keeps trailing zeros: 2.5 with 3 decimals gives "2,500".
            return mValue.ToString("F" + decimals, mConvertInfo);
        }

        public bool IsInfinity()
        {
            return double.IsInfinity(mValue);
        }

        public bool IsNaN()
        {
            return double.IsNaN(mValue);
        }

        /// <summary>
        /// Compares after rounding both to 8 decimals, so 0.123456781 and 0.123456784 count as
        /// equal. A null argument always counts as different.
        /// </summary>
        public bool NotEqual(ElDouble ed)
        {
            if (ed == null)
                return true;
            if (Math.Round(ed.mValue, 8) != Math.Round(mValue, 8))
                return true;
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        private readonly NumberFormatInfo mConvertInfo;
        private string mErrorText;
        private bool mHasError;
        private double mValue;

        /// <summary>
        /// Does not chain to the parameterless constructor, so the format object comes from the
        /// stream and the error fields keep their defaults.
        /// </summary>
        public ElDouble(SerializationInfo info, StreamingContext context)
        {
            mConvertInfo = (NumberFormatInfo)info.GetValue("mConvertInfo", typeof(NumberFormatInfo));
            mValue = (double)info.GetValue("mValue", typeof(double));
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("mConvertInfo", mConvertInfo);
            info.AddValue("mValue", mValue);
        }
    }
}
