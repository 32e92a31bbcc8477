/*
 * Holds the three axis planes and three face planes of the plot box, sized by each axis's
 * Extension so the box spans minus to plus extension on every axis around the origin.
 * CreateModelVisual3D assembles the faces and axes into one model, while GetBound and GetDiameter
 * measure that same box. CheckCube finds which corners lie nearest to and farthest from a look
 * point and publishes them through Cube, NearPoint and FarPoint. The class also acts as the
 * coordinate converter, passing each axis to its AxisPlane.
 */
using System;
using System.Windows;
using System.Windows.Media;
using C1.WPF.C1Chart;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
	internal class View : ICoordConverter
	{
		#region ** fields

		// the three axes
		AxisPlane ap_x;
		AxisPlane ap_y;
		AxisPlane ap_z;

		// the three viewing planes
		ViewPlane vp_xy;
		ViewPlane vp_zx;
		ViewPlane vp_yz;

		// if viewing planes should be shown at all
		bool showPlanes = true;

		// show the axes when in true 3d mode of C1Chart3D
		bool showAxes = true;

		// Cube coorners in data size
		Point3D[] cube = new Point3D[8];

		// Cube coorners in screen size
		Point3D[] screen = new Point3D[8];
		/// <summary>
		/// Indices into cube set by CheckCube; both are 0 until it runs.
		/// </summary>
		private int near_point;
		private int far_point;

		// The chart view
		ChartView chartView;

		#endregion

		#region ** ctor

		public View(ChartView parent)
		{
			// Each AxisPlane and ViewPlane receives this view and reads the shared axis extensions
			// through it.
			this.chartView = parent;
			ap_x = new AxisPlane(parent.AxisX, this, AxisType.X);
			ap_y = new AxisPlane(parent.AxisY, this, AxisType.Y);
			ap_z = new AxisPlane(parent.AxisZ, this, AxisType.Z);
			vp_xy = new ViewPlane(this, ViewPlaneType.XY);
			vp_yz = new ViewPlane(this, ViewPlaneType.YZ);
			vp_zx = new ViewPlane(this, ViewPlaneType.ZX);
		}

		#endregion

		#region ** interface

		/// <summary>
		/// Access to the X-Axis
		/// </summary>
		public AxisPlane AxisX
		{
			get { return this.ap_x; }
		}

		/// <summary>
		/// Access to the Y-Axis
		/// </summary>
		public AxisPlane AxisY
		{
			get { return this.ap_y; }
		}

		/// <summary>
		/// Access to the Z-Axis
		/// </summary>
		public AxisPlane AxisZ
		{
			get { return this.ap_z; }
		}

		/// <summary>
		/// Show the view planes (XY, YZ, ZX)
		/// </summary>
		public bool ShowPlanes
		{
			get { return this.showPlanes; }
			set { this.showPlanes = value; }
		}

		public bool ShowAxes
		{
			get { return showAxes; }
			set { showAxes = value; }
		}

		/// <summary>
		/// Foreground for the axes and planes
		/// </summary>
		public Brush Foreground
		{
			set
			{
				// Write-only; a null value is ignored and the planes keep their previous brushes.
				if (value != null)
				{
					vp_xy.Foreground = value;
					vp_zx.Foreground = value;
					vp_yz.Foreground = value;
				}
			}
		}

		/// <summary>
		/// Background for the planes
		/// </summary>
		public Brush PlotBackground
		{
			set
			{
				if (value != null)
				{
					vp_xy.Background = value;
					vp_zx.Background = value;
					vp_yz.Background = value;
				}
			}
		}

		#endregion

		internal Point3D[] Cube
		{
			get { return cube; }
		}

		internal int NearPoint
		{
			get { return near_point; }
		}

		internal int FarPoint
		{
			get { return far_point; }
		}

		internal ChartView ChartView
		{
			get { return chartView; }
		}

		/// <summary>
		/// Space diagonal of the box. With extensions 1, 1 and 1 the corners are (-1,-1,-1) and
		/// (1,1,1), giving sqrt(12), about 3.46.
		/// </summary>
		internal double GetDiameter()
		{
			Point3D p1 = new Point3D(-this.AxisX.Extension, -AxisY.Extension, -AxisZ.Extension);
			Point3D p2 = new Point3D(this.AxisX.Extension, AxisY.Extension, AxisZ.Extension);

			double dx = p2.X - p1.X;
			double dy = p2.Y - p1.Y;
			double dz = p2.Z - p1.Z;

			return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		private Material GetMaterial(Brush brush)
		{
			return new MaterialGroup() { Children = { new DiffuseMaterial(brush) } };
		}

		/// <summary>
		/// Each face brush is built once and shared by the two opposite faces across its missing
		/// axis: one receives it as its material, the other through BackMaterial. When showPlanes
		/// is false, GetBrush returns transparent brushes, so all six faces still exist but show
		/// nothing.
		/// </summary>
		internal ModelVisual3D CreateModelVisual3D()
		{
			ModelVisual3D mv3d = new ModelVisual3D();
			double x, y, z;

			// extension from the center in X, Y, Z
			x = this.AxisX.Extension;
			y = this.AxisY.Extension;
			z = this.AxisZ.Extension;

			Model3DGroup mh3dg = new Model3DGroup();

			//RightView Rect
			Material right = GetMaterial(this.vp_yz.GetBrush(showPlanes));
			Plane rightView = new Plane(new Point3D(x, y, -z), new Point3D(x, y, z), new Point3D(x, -y, z), new Point3D(x, -y, -z), right );
			mh3dg.Children.Add(rightView.ModelGroup);

			//LeftView Rect
			Plane leftView = new Plane(
				new Point3D(-x, y, -z),
				new Point3D(-x, y, z),
				new Point3D(-x, -y, z),
				new Point3D(-x, -y, -z), null);
			leftView.BackMaterial = right;
			mh3dg.Children.Add(leftView.ModelGroup);

			//XY View Rect
			Material backMaterial = GetMaterial(this.vp_xy.GetBrush(showPlanes));
			Plane xyView = new Plane(
				new Point3D(-x, y, -z),
				new Point3D(x, y, -z),
				new Point3D(x, -y, -z),
				new Point3D(-x, -y, -z), backMaterial );
			mh3dg.Children.Add(xyView.ModelGroup);

			Plane xyReverse = new Plane(
				new Point3D(-x, y, z),
				new Point3D(x, y, z),
				new Point3D(x, -y, z),
				new Point3D(-x, -y, z), null);
			xyReverse.BackMaterial = backMaterial;
			mh3dg.Children.Add(xyReverse.ModelGroup);

			//ZX-View Rect
			Material front = GetMaterial( this.vp_zx.GetBrush(showPlanes) );
			Plane zxView = new Plane(
				new Point3D(-x, -y, -z),
				new Point3D(x, -y, -z),
				new Point3D(x, -y, z),
				new Point3D(-x, -y, z), front );
			mh3dg.Children.Add(zxView.ModelGroup);

			Plane zxReverse = new Plane(
				new Point3D(-x, y, -z),
				new Point3D(x, y, -z),
				new Point3D(x, y, z),
				new Point3D(-x, y, z), null);
			zxReverse.BackMaterial = front;
			mh3dg.Children.Add(zxReverse.ModelGroup);

            // Axes are added in Y, X, Z order, and each is left out only when its Visibility is
            // exactly Hidden.
            if (this.ShowAxes)
            {
                //the three axes X, Y, Z
                if (this.ap_y.Visibility != Visibility.Hidden)
                    mh3dg.Children.Add(this.ap_y.AxPlane.ModelGroup);
                if (this.ap_x.Visibility != Visibility.Hidden)
                    mh3dg.Children.Add(this.ap_x.AxPlane.ModelGroup);
                if (this.ap_z.Visibility != Visibility.Hidden)
                    mh3dg.Children.Add(this.ap_z.AxPlane.ModelGroup);
            }

			mv3d.Content = mh3dg;

			return mv3d;
		}

		internal Rect3D GetBound(bool withAxes)
		{
			Rect3D rc;
			// With axes, the bound is the union of the three axis models alone; without them, it
			// is the box itself, the same as ViewBounds.
			if (withAxes)
			{
				rc = this.ap_x.AxPlane.ModelGroup.Bounds;
				rc.Union(this.ap_y.AxPlane.ModelGroup.Bounds);
				rc.Union(this.ap_z.AxPlane.ModelGroup.Bounds);
				return rc;
			}

			double x = AxisX.Extension;
			double y = AxisY.Extension;
			double z = AxisZ.Extension;

			rc = new Rect3D(-x, -y, -z, 2 * x, 2 * y, 2 * z);
			return rc;
		}
		/// <summary>
		/// Checking All the points of Cube and find
		///which point is closer to the camera and which is far and on screen
		/// </summary>
		internal void CheckCube(Point3D look, Matrix3D transformationMatrix, Matrix3D cam)
		{
			// Corners are indexed by bits: 4 selects +x, 2 selects +y and 1 selects +z. So cube[0]
			// is (-x,-y,-z), cube[5] is (x,-y,z) and cube[7] is (x,y,z).
			double x = AxisX.Extension;
			double y = AxisY.Extension;
			double z = AxisZ.Extension;

			cube[0] = new Point3D(-x, -y, -z);
			cube[1] = new Point3D(-x, -y, z);
			cube[2] = new Point3D(-x, y, -z);
			cube[3] = new Point3D(-x, y, z);
			cube[4] = new Point3D(x, -y, -z);
			cube[5] = new Point3D(x, -y, z);
			cube[6] = new Point3D(x, y, -z);
			cube[7] = new Point3D(x, y, z);

			// get the closest and most distanced point
			double maxDist = 0;
			// minDist starts at MaxValue, so the first corner always becomes the nearest
			// candidate; maxDist starts at 0.
			double minDist = Double.MaxValue;
			// Each screen position comes from the corner before cube[i] is overwritten with its
			// transformed position. After the call, Cube holds the transformed corners, and the
			// next call rebuilds them from the extensions.
			for (int i = 0; i < 8; i++)
			{
                //store the position on screen to the opposite Array
                screen[i] = cam.Transform(cube[i]);
                // rotate the point to match the view angle of the camera
                cube[i] = transformationMatrix.Transform(cube[i]);
				// get distance from camera to point in 3D
				Vector3D v = Point3D.Subtract(look, cube[i]);
                // Squared length keeps the order of distances without a square root.
                double len = v.LengthSquared;

				// looking for maximum (farthest)
				if (len > maxDist)
				{
					maxDist = len;
    				far_point = i; // position in array of cube
				}
                // the biggist X position must be the first to be shown
                else if (len == maxDist)
                {
                    // if the X position on screen is greater and the distance still the same set the new one as the first to be shown
                    if (screen[i].X > screen[far_point].X)
                    {
                        // Reached on an exact tie: the later corner wins if it lies further right
                        // on screen, or else if it lies higher (smaller screen Y); otherwise the
                        // earlier index stays.
                        maxDist = len;
                        far_point = i;
                    }
                    // or if the new point has a negative Y coordinates on the screen,
                    // it must be the first to be shown
                    else if (screen[i].Y < screen[far_point].Y)
                    {
                        maxDist = len;
                        far_point = i;
                    }
                }

				// looking for minimum (closest)
				if (len < minDist)
				{
					minDist = len;
					near_point = i;
				}
                // the biggist X position must be the first to be shown
                else if (len == minDist)
                {
                    // if the X position on screen is greater and the distance still the same set the new one as the first to be shown
                    if (screen[i].X > screen[near_point].X)
                    {
                        // Same tie rule for the nearest corner.
                        minDist = len;
                        near_point = i;
                    }
                    // or if the new point has a negative Y coordinates on the screen,
                    // it must be the first to be shown
                    else if (screen[i].Y < screen[near_point].Y)
                    {
                        minDist = len;
                        near_point = i;
                    }
                }
			}
		}

        #region ICoordConverter Members

        public double ConvertX(double x)
        {
            // Conversion from data to plot units is done entirely by each axis's DataToPlotDirect.
            return AxisX.DataToPlotDirect(x);
        }

        public double ConvertY(double y)
        {
            return AxisY.DataToPlotDirect(y);
        }

        public double ConvertZ(double z)
        {
            return AxisZ.DataToPlotDirect(z);
        }

        public Point ConvertPoint(Point point)
        {
            // Only per-axis conversion is available; point conversion always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        Rect3D ICoordConverter.DataBounds
        {
            // Spans each axis from Min to Max; DataBounds2D below keeps only X and Y.
            get { return new Rect3D(AxisX.Min, AxisY.Min, AxisZ.Min, AxisX.Max - AxisX.Min, AxisY.Max - AxisY.Min, AxisZ.Max - AxisZ.Min); }
        }

        Rect ICoordConverter.DataBounds2D
        {
            get { return new Rect(AxisX.Min, AxisY.Min, AxisX.Max - AxisX.Min, AxisY.Max - AxisY.Min); }
        }

        Rect3D ICoordConverter.ViewBounds
        {
            get
            {
                double x = AxisX.Extension;
                double y = AxisY.Extension;
                double z = AxisZ.Extension;
                // The same origin-centred box as GetBound(false).
                return new Rect3D(-x, -y, -z, 2 * x, 2 * y, 2 * z);
            }
        }

        #endregion
    }
}
