/*
 * Type converter for expression bindings that adds nothing and defers CanConvertFrom to
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF.C1Chart
{
	internal class ExpressionBindingConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return base.CanConvertFrom(context, sourceType);
		}
	}
}
