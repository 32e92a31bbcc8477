using System;

#if C1WPF_NAMESPACE
namespace C1.WPF
#else
namespace Xceed.Wpf.Toolkit
#endif
{
	public class ValidateInputEventArgs : EventArgs
	{
		public string Input
		{
			get;
			internal set;
		}

		public bool IsValidInput
		{
			get;
			set;
		}
	}
}
