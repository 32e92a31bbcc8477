// Stand-in for BaseRenderer3D (the chart library's C1.WPF.C1Chart): a plain version with only the members this program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Base of the 3D renderers: measures the data box, generates the 3D elements and places
    /// their point labels.
    /// </summary>
    public class BaseRenderer3D : BaseRenderer, IView3DRenderer
    {
        readonly Dictionary<Visual, Point3D> _labels = new Dictionary<Visual, Point3D>();

        /// <summary>Point labels and the 3D points they belong to.</summary>
        internal Dictionary<Visual, Point3D> Labels
        {
            get { return _labels; }
        }

        internal override AxisView AxisView
        {
            get { return AxisView.Cartseian3D; }
        }

        /// <summary>Relative size of the plot box along X, Y and Z.</summary>
        internal virtual Size3D GetRatio()
        {
            return new Size3D(1, 1, 1);
        }

        /// <summary>Bounds of the data in data units.</summary>
        internal virtual Rect3D Measure(Size sz)
        {
            return Rect3D.Empty;
        }

        /// <summary>Creates the 3D elements, the first row at depth <paramref name="zshift"/>.</summary>
        internal virtual FrameworkElement3D[] Generate(double zshift)
        {
            return null;
        }

        /// <summary>Places the point labels on the 2D canvas.</summary>
        internal virtual void ArrangeLabels(Matrix3D m3, Matrix m2)
        {
        }

        /// <summary>A value the value axis must include: 0, the base the 3D bars rise from (Renderer3D.Generate).</summary>
        internal double GetMinimum()
        {
            return 0;
        }

        /// <summary>How many series are drawn side by side with the given clustered setting.</summary>
        internal int NClustered(bool clustered)
        {
            return clustered ? Series.Count : 0;
        }

        /// <summary>Width of one cluster of bars in data units.</summary>
        internal double GetClusterWidth()
        {
            return SizeX;
        }

        /// <summary>Creates a 3D element from a template, styles and renders it.</summary>
        internal FrameworkElement3D CreateObjectFromTemplate(DataTemplate template, Style style, RenderContext rc)
        {
            if (template == null)
                return null;
            var fe = template.LoadContent() as FrameworkElement3D;
            if (fe == null)
                return null;
            if (style != null)
                fe.Style = style;
            ((IPlotElement)fe).Render(rc);
            return fe;
        }

        #region IView3DRenderer

        ICoordConverter IView3DRenderer.CoordConverter
        {
            get { return CoordConverter; }
            set { CoordConverter = value; }
        }

        Rect3D IView3DRenderer.GetAxesRect(Size sz)
        {
            return Measure(sz);
        }

        Size3D IView3DRenderer.GetAxisSize()
        {
            return GetRatio();
        }

        FrameworkElement3D[] IView3DRenderer.CreatePlotElements(double dz)
        {
            return Generate(dz);
        }

        IChartViewportSettings IView3DRenderer.GetViewportSettings()
        {
            return null;
        }

        #endregion
    }
}
