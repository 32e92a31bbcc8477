// Stand-in for ComponentOne C1.WPF.Docking.C1DockGroup: a group of dock tab controls side by side.
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    public class C1DockGroup : ItemsControl
    {
        public C1.WPF.Dock Dock { get; set; }
        public DockMode DockMode { get; set; }
    }
}
