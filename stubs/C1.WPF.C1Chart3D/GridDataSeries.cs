// Stand-in for C1.WPF.C1Chart3D.GridDataSeries (ComponentOne WPF 3D chart): a surface given as a grid of Z values.
using System.Windows.Media;

namespace C1.WPF.C1Chart3D
{
    public class GridDataSeries
    {
        public double[,] ZData { get; set; }

        public Brush Stroke { get; set; }

        public Brush Fill { get; set; }

        public Brush BackStroke { get; set; }

        public Brush BackFill { get; set; }
    }
}
