/*
 * Evaluates a JScript expression against a context object and writes the result into a public
 * property or field of a target object. If a target name is set, the target is first replaced by
 * the element that FrameworkElement.FindName returns for it. The expression text lives in the
 * JSExpression evaluator, which compiles it on the first evaluation after the text is set.
 * Stringify and Destringify turn the three settings into comma-separated text, such as
 * "expr,Name=n,Path=p", and back for XAML.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows;

namespace C1.WPF.C1Chart
{
	internal class ExpressionBinding
	{
		protected string _targetPath;
		protected string _targetName;
		/// <summary>
		/// Expression reads and writes this evaluator directly, so assigning Expression discards
		/// any code compiled earlier.
		/// </summary>
		internal JSExpression _evaluator = new JSExpression();

		public ExpressionBinding(string expression, string target, string path)
		{
			Expression = expression;
			_targetName = target;
			_targetPath = path;
		}

		public ExpressionBinding(string expression)
			: this(expression, null, null)
		{
		}

		public ExpressionBinding(string expression, string target)
			: this(expression, target, null)
		{
		}

		public string TargetName
		{
			get { return _targetName; }
			set { _targetName = value; }
		}

		public string TargetPath
		{
			get { return _targetPath; }
			set { _targetPath = value; }
		}

		public string Expression
		{
			get { return _evaluator.Expression; }
			set { _evaluator.Expression = value; }
		}
		
		// context is the object against which the expression is evaluated
		public void ApplyBinding(object target, object context)
		{
			if (target == null)
			{
				// strict is a static flag fixed to true, so missing input throws here rather than
				// returning silently.
				if (strict) throw new ArgumentNullException("target");
				return;
			}
			if (String.IsNullOrEmpty(Expression))
			{
				if (strict) throw new ArgumentException("Expression");
				return;
			}
			// find the target object
			if (!String.IsNullOrEmpty(TargetName))
			{
				// If target is not a FrameworkElement, TargetName is ignored and the original
				// target is kept; if FindName finds nothing, target becomes null and the check
				// below handles it.
				FrameworkElement fe = target as FrameworkElement;
				if (fe != null)
				{
					object t = fe.FindName(TargetName);
					target = t;
				}
			}
			// apply the expression to the target object
			object value = EvaluateExpression(context);
			if (!String.IsNullOrEmpty(TargetPath))
			{
				if (target == null)
				{
					if (strict) throw new ArgumentException("TargetName");
					return;
				}
				// A public property is preferred; a field of the same name is used only when no
				// such property exists, and if neither exists nothing is set.
				PropertyInfo pInfo = FindProperty(target, TargetPath);
				if (pInfo != null)
				{
					pInfo.SetValue(target, value, null);
				}
				else
				{
					FieldInfo fInfo = FindField(target, TargetPath);
					if (fInfo != null)
						fInfo.SetValue(target, value);
				}
			}
		}

		object EvaluateExpression(object datum)
		{
			return _evaluator.Get(datum);
		}
		
		PropertyInfo FindProperty(object target, string name)
		{
			// Only a single member name is accepted: a path such as "A.B" or "Items[0]" throws.
			if (name.IndexOf('.') != -1 || name.IndexOf('[') != -1)
				throw new ArgumentException("path");
			Type type = target.GetType();
			return type.GetProperty(name);
		}

		FieldInfo FindField(object target, string name)
		{
			if (name.IndexOf('.') != -1 || name.IndexOf('[') != -1)
				throw new ArgumentException("path");
			Type type = target.GetType();
			return type.GetField(name);		
		}

		static bool strict = true;

		// Representation as string, for Xaml converters

		internal static string Stringify(ExpressionBinding ex)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.Append(ex.Expression);
			if (!String.IsNullOrEmpty(ex.TargetName))
				text.AppendFormat(",Name={0}", ex.TargetName);
			if (!String.IsNullOrEmpty(ex.TargetPath))
				text.AppendFormat(",Path={0}", ex.TargetPath);
			return text.ToString();
		}

		// Make an instance based on string formatted per Stringify
		internal static ExpressionBinding Destringify(string text)
		{
			ExpressionBinding result = null;

			string[] parts = text.Split(',');
			string expr = null, target = null, path = null;
			int n = parts.Length;
			if (n > 0)
			{
				// For "a,b,Name=x" the parts are "a", "b" and "Name=x"; "b" has no key, so it is
				// joined back to give the expression "a,b" and the target "x".
				expr = parts[0];
				for (int i = 1; i < n; i++)
				{
					// Trimming is used only to match the keys; untrimmed pieces are joined back
					// with their spaces intact, and a later Name= or Path= overrides an earlier
					// one.
					string s = parts[i].Trim();
					if (s.StartsWith("Name="))
					{
						target = s.Substring(5);
					}
					else if (s.StartsWith("Path="))
					{
						path = s.Substring(5);
					}
					else
					{
						expr += "," + parts[i];
					}
				}
				result = new ExpressionBinding(expr, target, path);
			}
			return result;
		}
	}
}
