/*
 * Wraps an expression as the body of a generated JScript class method and compiles it in memory
 * with the JScript code provider. It then calls that method through a delegate. Compilation is
 * lazy: Get builds code on its first call after Expression changes, because the setter clears the
 * delegate.
 */
using System;
using System.Reflection;
using Microsoft.JScript;
using System.CodeDom.Compiler;
using System.IO;


namespace C1.WPF.C1Chart
{
	internal class JSExpression
	{
		string _expression;
		JScriptCodeProvider _compiler;
		CompilerParameters _cps;
		Evaluate _evaluate;

		public string Expression
		{
			get 
			{ return _expression; }
			set 
			{ 
				_expression = value;	
				_evaluate = null;	
			}
		}

		void BuildCode()
		{
			if (_compiler == null)
				_compiler = new JScriptCodeProvider();

			// The Guid is 32 hex digits; the "c" prefix makes the class name start with a letter,
			// so it is a valid identifier.
			string prefix = "c";
			string suffix = System.Guid.NewGuid().ToString("N");
			string platform = prefix + suffix;
			string code = @"import System;

                class " + platform + @"{
                    public function Evaluate(context: Object) : Object
                    {
                        return " + _expression + @";
                    }
                }";

			// The references are collected once, so assemblies loaded after the first build are
			// not added.
			if (_cps == null)
			{
				_cps = new CompilerParameters();
				_cps.GenerateInMemory = true;
				Assembly[] assemblies = (System.AppDomain.CurrentDomain.GetAssemblies());
				int j = assemblies.Length;
				for (int i = 0; i < j; i++)
				{
					// Reading Location can throw for some assemblies, and in-memory ones give a
					// path that File.Exists rejects; either way they are skipped.
					try
					{
						string location = assemblies[i].Location;
						if (File.Exists(location))
							_cps.ReferencedAssemblies.Add(location);
					}
					catch
					{
					}
				}
			}
			CompilerResults compilerResults = _compiler.CompileAssemblyFromSource(_cps, new string[] { code });
			// On compile errors _evaluate stays null, so Get returns null and tries to compile
			// again on every call.
			if (!compilerResults.Errors.HasErrors)
			{
				Assembly compiledAssembly = compilerResults.CompiledAssembly;
				if (compiledAssembly != null)
				{
					Type platformType = compiledAssembly.GetType(platform);
					_evaluate = Delegate.CreateDelegate(typeof(Evaluate), Activator.CreateInstance(platformType), "Evaluate") as Evaluate;
				}
			}
		}

		///<summary>
		///Evaluates the JScript expression and returns the result.
		///</summary>
		public object Get(object context)
		{
			if (_evaluate == null)
				BuildCode();
			if (_evaluate != null)
				return _evaluate(context);
			return null;
		}

		private delegate object Evaluate(object context);
	}
}
