// Stand-in for C1.WPF.C1Chart3D.C1Chart3D (ComponentOne WPF 3D chart): a plain control holding view angles, palette, axes and grid series.
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.C1Chart3D
{
    public class C1Chart3D : Control
    {
        public C1Chart3D()
        {
            AxisX = new Axis3D();
            AxisY = new Axis3D();
            AxisZ = new Axis3D();
            Children = new ObservableCollection<GridDataSeries>();
        }

        public double Azimuth { get; set; }

        public double Elevation { get; set; }

        public Color[] ColorPalette { get; set; }

        public int ContourLevelsCount { get; set; }

        public Axis3D AxisX { get; private set; }

        public Axis3D AxisY { get; private set; }

        public Axis3D AxisZ { get; private set; }

        public ObservableCollection<GridDataSeries> Children { get; private set; }
    }
}
