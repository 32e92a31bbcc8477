/*
 * A type converter whose string parsing either passes the text through or returns null, as fixed
 * at construction, and whose formatting uses ToString.
 */
using System.ComponentModel;
using System.Globalization;

namespace C1.WPF
{
	internal class StringToObjectConverter : StringTypeConverter
	{
		bool _convertFromStringToString;

		public StringToObjectConverter(bool convertFromStringToString)
		{
			_convertFromStringToString = convertFromStringToString;
		}

		public override object ConvertFromString(ITypeDescriptorContext context,
			CultureInfo culture, string text)
		{
			if (_convertFromStringToString)
			{
				return text;
			}
			return null;
		}

		public override string ConvertToString(ITypeDescriptorContext context,
			CultureInfo culture, object value)
		{
			if (value != null)
			{
				return value.ToString();
			}
			// A null value formats as an empty string rather than null.
			return string.Empty;
		}
	}
}
