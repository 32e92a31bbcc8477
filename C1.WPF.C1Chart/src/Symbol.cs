using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// It's a class that serves as base for all types of 
    /// Charts symbols.
    /// </summary>
    public class Symbol : PlotElement
    {
        /// <summary>
        /// The center point of the symbol, set at rendering time.
        /// </summary>
		protected Point symCenter = new Point();

        /// <summary>
        /// Adjusts a legend shape.
        /// </summary>
        /// <param name="shape">A Shape value.</param>
        /// <returns>A Shape value.</returns>
        protected Shape AdjustLegendShape(Shape shape)
        {
            if (shape != null)
            {
                shape.VerticalAlignment = VerticalAlignment.Center;
                shape.HorizontalAlignment = HorizontalAlignment.Center;
                Size size = Size;
                if (size.Width > 16) size.Width = 16;
                if (size.Height > 16) size.Height = 16;
                shape.Width = size.Width;
                shape.Height = size.Height;

                shape.RenderTransform = this.RenderTransform;
                shape.RenderTransformOrigin = this.RenderTransformOrigin;
            }
            return shape;
        }

        /// <summary>
        /// Updates the geometry of the symbol.
        /// </summary>
        /// <param name="pg">A PathGeometry value that is the result
        /// of the conversion, is ignored in the default implementation.</param>
        /// <param name="sz">argument states the size of the legend
        /// the program wants this symbol to be displayed.</param>
        protected virtual void UpdateGeometry(PathGeometry pg, Size sz)
        {
        }

        /// <summary>
        /// Renders the chart symbol. This function is called 
        /// during the render phase for every point in the chart to display.
        /// </summary>
        /// <returns>A Boolean value representing whether an error occurred during rendering</returns>
        protected override bool Render(RenderContext rc)
        {
            symCenter.X = rc.Current.X;
            symCenter.Y = rc.Current.Y;
            return true;
        }

        /// <summary>
        /// Measures this element.
        /// </summary>
        /// <param name="constraint">Constraint value.</param>
        /// <returns>The measured size of the element.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            UpdateGeometry(null, Size);
            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Determines if a <see cref="IRenderer"/> is compatible with this element.
        /// </summary>
        /// <param name="rend">A <see cref="IRenderer"/> value.</param>
        /// <returns>A Boolean value.</returns>
        protected override bool IsCompatible(IRenderer rend)
        {
            return base.IsCompatible(rend) || rend is RadarRenderer;
        }

        internal override Rect LabelRect
        {
            get
            {
                UpdateGeometry(null, Size);
                return base.LabelRect;
            }
        }
    }
}
