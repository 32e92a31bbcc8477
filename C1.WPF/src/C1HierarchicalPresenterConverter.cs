using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace C1.WPF
{
    internal class C1HierarchicalPresenterConverter : StringTypeConverter
    {
        #region Constructor
        internal C1HierarchicalPresenterConverter()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns whether this converter can convert an object of the given type
        /// to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from. </param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (typeof(C1HierarchicalPresenter).IsAssignableFrom(sourceType) || typeof(string).IsAssignableFrom(sourceType));
        }

        /// <summary>
        /// Converts the specified value to an C1HierarchicalPresenter instance.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>    
        /// <param name="culture">The CultureInfo representing the culture to use as the current culture.</param>    
        /// <param name="text">An object that represents the converted text.</param>
        /// <returns>An object that represents the converted text.</returns>
        public override object ConvertFromString(ITypeDescriptorContext context, CultureInfo culture, string text)
        {
            return new C1HierarchicalPresenter() { Header = text };
        }

        /// <summary>
        /// Converts the specified value to a string.
        /// </summary>
        /// <param name="context">Provides format information.</param>
        /// <param name="culture">The current culture.</param>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is a null reference (Nothing in Visual Basic). </exception>
        public override string ConvertToString(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            C1HierarchicalPresenter presenter = value as C1HierarchicalPresenter;
            if (presenter != null && presenter.Header != null)
            {
                return presenter.Header.ToString();
            }
            return value.ToString();
        }
        #endregion
	}
}
