using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// This class represents a "DotSymbol".
    /// </summary>
    public class DotSymbol : Symbol
    {
        /// <summary>
        /// Constructor.
		/// In this method we have to create a Geometry object, but specifying its properties with 0,0 cordinates,
		/// because only at rendering time we know the x and y position to place the symbol.
        /// </summary>
        public DotSymbol()
        {
            this.geometry = new EllipseGeometry(new Rect(new Point(0, 0), Size));
            this.Stretch = Stretch.None;
        }

        /// <summary>
        /// Updates the geometry of the symbol.
        /// </summary>
        protected override void UpdateGeometry(PathGeometry pg, Size sz)
        {
            double rx = 0.5 * Size.Width;
            double ry = 0.5 * Size.Height;
            double rt = 0.5 * StrokeThickness;
            EllipseGeometry el = (EllipseGeometry)this.geometry;
            el.RadiusX = rx;
            el.RadiusY = ry;
            el.Center = new Point(rx + rt, ry + rt);

            Canvas.SetLeft(this, symCenter.X - rx - rt);
            Canvas.SetTop(this, symCenter.Y - ry - rt);
        }

        /// <summary>
        /// Gets a legend shape.
        /// </summary>
        protected override Shape LegendShape
        {
            get { return AdjustLegendShape(new Ellipse()); }
        }
    }
}
