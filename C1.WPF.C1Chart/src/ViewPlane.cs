/*
 * Renders one of the plot box's three background faces as a DrawingBrush. GetBrush sizes a
 * rectangle centred on the origin from two axis extensions, outlines and fills it, then calls
 * AddGridLines once per axis of that face. The rectangle is kept in a field because AddGridLines
 * positions every line relative to it, so AddGridLines must only run after GetBrush has set it.
 * When showing is off, the brush is transparent and the stored rectangle is left as it was.
 */
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.C1Chart
{
	internal class ViewPlane
	{
		#region ** fields

		View view;
		ViewPlaneType viewType;
		/// <summary>
		/// Face rectangle in axis-extension units, rebuilt by each visible GetBrush call and Empty
		/// until then.
		/// </summary>
		Rect plane = Rect.Empty;
		Brush foreground = Brushes.Black;
		Brush background = Brushes.White;

		#endregion

		#region ** ctor

		internal ViewPlane(View view, ViewPlaneType viewType)
		{
			this.view = view;
			this.viewType = viewType;
		}

		#endregion

		#region ** object model

        internal Brush GetBrush(bool show)
        {
            // A hidden face still gets a brush, just a transparent one, so the face can keep its
            // place in the model.
            if (!show)
                return new SolidColorBrush(Colors.Transparent);

            double wid_x = view.AxisX.Extension;
            double wid_y = view.AxisY.Extension;
            double wid_z = view.AxisZ.Extension;

            // XY spans X across and Y up, YZ spans Z across and Y up, and ZX spans X across and Z
            // up. With X extension 2 and Y extension 1, the XY face becomes the rectangle from
            // (-2,-1) sized 4 by 2.
            switch (this.viewType)
            {
                case ViewPlaneType.XY:
                    plane = new Rect(-wid_x, -wid_y, 2.0 * wid_x, 2.0 * wid_y);
                    break;

                case ViewPlaneType.YZ:
                    plane = new Rect(-wid_z, -wid_y, 2.0 * wid_z, 2.0 * wid_y);
                    break;

                case ViewPlaneType.ZX:
                    plane = new Rect(-wid_x, -wid_z, 2.0 * wid_x, 2.0 * wid_z);
                    break;
            }

            GeometryDrawing gdRect = new GeometryDrawing();

            RectangleGeometry rcRectangle = new RectangleGeometry();
            Rect rc = plane;
            rcRectangle.Rect = rc;

            gdRect.Geometry = rcRectangle;
            // Pen thickness is measured in the rectangle's own units, the same units the grid pens
            // are scaled into below.
            gdRect.Pen = new Pen(this.Foreground, 0.01);
            gdRect.Brush = this.view.ChartView.PlotBackground;

            DrawingGroup dgRight = new DrawingGroup();
            dgRight.Children.Add(gdRect);

            // The horizontal axis of each face gets vertical lines (is_x true) and the vertical
            // axis gets horizontal ones, matching the pairing chosen above.
            switch (this.viewType)
            {
                case ViewPlaneType.XY:
                    AddGridLines(view.AxisX, dgRight, true);
                    AddGridLines(view.AxisY, dgRight, false);
                    break;

                case ViewPlaneType.YZ:
                    AddGridLines(view.AxisY, dgRight, false);
                    AddGridLines(view.AxisZ, dgRight, true);
                    break;

                case ViewPlaneType.ZX:
                    AddGridLines(view.AxisX, dgRight, true);
                    AddGridLines(view.AxisZ, dgRight, false);
                    break;
            }

            DrawingBrush rcBrush = new DrawingBrush(dgRight);

            return rcBrush;
        }

        /// <summary>
        /// Offsets from GetGridLines are distances from the left edge (is_x) or from the bottom
        /// edge. NaN entries are skipped, and offsets at zero or within 1E-06 of the far edge are
        /// dropped because the outline already draws those edges. With Left -2 and Width 4, offset
        /// 1 becomes a vertical line at x = -1, while offset 4 is skipped. A null array adds
        /// nothing; an array with no usable offsets still adds an empty drawing.
        /// </summary>
        private void AddGridLines(AxisPlane ap, DrawingGroup dg, bool is_x)
		{
            double[] arr = ap.GetGridLines();
            if (arr != null)
            {
                GeometryGroup gg = new GeometryGroup();
                int n = arr.Length;
                for (int i = 0; i < n; i++)
                {
                    if (!double.IsNaN(arr[i]))
                    {
                        if (is_x)
                        {
                            if (arr[i] > 0.0 && this.plane.Width - arr[i] > 1E-06)
                            {
                                Point p1 = new Point(this.plane.Left + arr[i], this.plane.Top);
                                Point p2 = new Point(this.plane.Left + arr[i], this.plane.Bottom);

                                // Make a line.
                                LineGeometry lgGridLine = new LineGeometry(p1, p2);
                                gg.Children.Add(lgGridLine);
                            }
                        }
                        else if (arr[i] > 0.0 && this.plane.Height - arr[i] > 1E-06)
                        {
                            Point p1 = new Point(this.plane.Left, this.plane.Bottom - arr[i]);
                            Point p2 = new Point(this.plane.Right, this.plane.Bottom - arr[i]);

                            // Make a line.
                            LineGeometry lgGridLine = new LineGeometry(p1, p2);
                            gg.Children.Add(lgGridLine);
                        }
                    }
                }

                GeometryDrawing gdGridLines = new GeometryDrawing();
                gdGridLines.Geometry = gg;
                gdGridLines.Pen = new Pen(ap.Axis.MajorGridStroke, ap.Axis.MajorGridStrokeThickness);
                // Scale the axis's configured stroke thickness by 0.01 into the face's units, the
                // same factor used for the outline pen.
                gdGridLines.Pen.Thickness *= .01;
                dg.Children.Add(gdGridLines);
            }
		}

		#endregion

		#region ** properties

		public Brush Foreground
		{
			get { return foreground; }
			set { foreground = value; }
		}

		public Brush Background
		{
			get { return background; }
			set { background = value; }
		}

		#endregion
	}
}
