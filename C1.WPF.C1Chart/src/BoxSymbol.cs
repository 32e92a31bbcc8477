using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// This class represents a BoxSymbol.
    /// </summary>
    public class BoxSymbol : Symbol
    {
        /// <summary>
        /// Constructor.
		/// In this method we have to create a Geometry object, but specifying its properties with 0,0 cordinates,
		/// because only at rendering time we know the x and y position to place the symbol.
        /// </summary>
        public BoxSymbol()
        {
            this.geometry = new RectangleGeometry(new Rect(new Point(0, 0), Size));
        }

        /// <summary>
        /// Updates the geometry of the symbol.
        /// </summary>
        protected override void UpdateGeometry(PathGeometry pg, Size sz)
        {
            double rx = 0.5 * Size.Width;
            double ry = 0.5 * Size.Height;
            double rt = 0.5 * StrokeThickness;
            RectangleGeometry re = (RectangleGeometry)this.geometry;
            re.Rect = new Rect(new Point(rt, rt), Size);

            Canvas.SetLeft(this, symCenter.X - rx - rt);
            Canvas.SetTop(this, symCenter.Y - ry - rt);
        }

        /// <summary>
        /// Gets a legend shape.
        /// </summary>
        protected override Shape LegendShape
        {
            get { return AdjustLegendShape(new Rectangle()); }
        }
    }
}
