// Stand-in for C1.WPF.C1Chart3D.Axis3D (ComponentOne WPF 3D chart): an axis's gridline and label brushes.
using System.Windows.Media;

namespace C1.WPF.C1Chart3D
{
    public class Axis3D
    {
        public Brush MajorGridlineStroke { get; set; }

        public Brush Foreground { get; set; }
    }
}
