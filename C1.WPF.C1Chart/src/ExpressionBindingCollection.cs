using System;
using System.Collections.Generic;
using System.Text;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// <para>
	/// Represents an ExpressionBinding collection that is supposed to be
	/// applied to a single target object.
	/// </para>
	/// </summary>
	internal class ExpressionBindingCollection : List<ExpressionBinding>
	{
		// Representation as string, for Xaml converters

		internal static string Stringify(ExpressionBindingCollection ebc)
		{
			int n = ebc.Count;
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < n; i++)
			{
				if (i > 0)
					text.Append(';');
				text.Append(ExpressionBinding.Stringify(ebc[i]));
			}
			return text.ToString();
		}

		internal static ExpressionBindingCollection Destringify(string text)
		{
			string[] parts = text.Split(';');
			int n = parts.Length;
			if (n > 0)
			{
				ExpressionBindingCollection result = new ExpressionBindingCollection();
				for (int i = 0; i < n; i++)
				{
					ExpressionBinding eb = ExpressionBinding.Destringify(parts[i]);
					if (eb != null)
						result.Add(eb);
				}
				if (result.Count > 0)
					return result;
			}
			return null;
		}
	}
}
