using System;
using System.Windows.Input;

#if C1WPF_NAMESPACE
namespace C1.WPF
#else
namespace Xceed.Wpf.Toolkit
#endif
{
	public class TextEditedEventArgs : EventArgs
	{
		public Key LastKey { get; set; }
		public string CurrentText { get; set; }
		public int CurrentSelectionStart { get; set; }

		public string NewText { get; set; }
		public int NewSelectionStart { get; set; }
		public bool Cancel { get; set; }
	}
}
