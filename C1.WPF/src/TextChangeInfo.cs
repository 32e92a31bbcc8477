using System.Windows;

#if C1WPF_NAMESPACE
namespace C1.WPF
#else
namespace Xceed.Wpf.Toolkit
#endif
{
	class TextChangeInfo
	{
		public int Offset{ get; set; }
		public int AddedLength{ get; set; }
		public int RemovedLength{ get; set; }
	}
}
