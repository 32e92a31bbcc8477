/*
 * Turns mouse drags on an element into rotation and panning of one or more Viewport3D scenes, and
 * wheel turns into a zoom value. A press with the configured button and modifiers captures the
 * mouse and fixes the mode: rotate, or pan while Space is held. Each move rebuilds the drag from
 * the press point and writes it into every slave viewport's transforms, and release folds it into
 * the stored orientation or offset so the next drag continues from there. These handlers share all
 * state through fields, and nothing responds until Enabled sees at least one slave.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Input;


namespace C1.WPF.C1Chart
{
    internal class Trackball
    {
        #region ** fields

        Rotate3DAction r3daction;

        private bool enabled;
        private bool initialized = false;

        /// <summary>
        /// Committed translation, increased by each finished pan.
        /// </summary>
        private Vector3D initial;

        private double scale;

        /// <summary>
        /// Rotation of the drag in progress; it is folded into trackSphere on release.
        /// </summary>
        Quaternion current;

        private List<Viewport3D> slave;

        private double zoom;
        /// <summary>
        /// Committed orientation, identity after Reset.
        /// </summary>
        private Quaternion trackSphere;
        private Point trackBall;
        /// <summary>
        /// Offset of the pan in progress; it is added to initial on release and then cleared.
        /// </summary>
        private Vector3D lookAt;
        private bool rotate;

        #endregion

        #region ** ctor

        public Trackball()
        {
            initial = new Vector3D(0, 0, 0);
            lookAt = new Vector3D(0, 0, 0);
            Reset();
        }

        #endregion

        #region ** methods

        /// <summary>
        /// Handlers are hooked only for a non-null action. Detach unhooks only while the stored
        /// action is non-null, so a later Attach with null leaves earlier handlers attached.
        /// </summary>
        public void Attach(FrameworkElement element, Rotate3DAction action)
        {
            r3daction = action;
            if (action != null)
            {
                element.MouseMove += this.D2M_MouseMove;
                element.MouseDown += this.Plot_MouseDown;
                element.MouseUp += this.Plot_MouseUp;
                element.MouseWheel += this.Plot_MouseWheel;
            }
        }

        public void Detach(FrameworkElement element)
        {
            if (r3daction != null)
            {
                element.MouseMove -= this.D2M_MouseMove;
                element.MouseDown -= this.Plot_MouseDown;
                element.MouseUp -= this.Plot_MouseUp;
                element.MouseWheel -= this.Plot_MouseWheel;
            }
        }

        #endregion

        #region ** properties

        /// <summary>
        /// Creates the list on first read, so callers can add viewports to it directly; Enabled
        /// stays false until one is added.
        /// </summary>
        public List<Viewport3D> Slaves
        {
            get 
            {
                if (slave == null)
                {
                    slave = new List<Viewport3D>();
                }
                return slave; 
            }
            set { slave = value; }
        }

        public bool Enabled
        {
            get { return this.enabled && this.slave != null && this.slave.Count > 0; }
            set { this.enabled = value; }
        }

        #endregion

        #region ** non-public methods

        /// <summary>
        /// Each viewport must have a ModelVisual3D as its first child, whose Transform is a
        /// Transform3DGroup with a RotateTransform3D at index 1 and a TranslateTransform3D at index
        /// 2. Any other layout makes the casts throw. The offsets replace the old ones rather than
        /// adding to them.
        /// </summary>
        private void UpdateRotation(Quaternion rotation, double scale, Vector3D translate)
		{
            if (this.slave != null)
            {
                foreach (Viewport3D v3d in this.slave)
                {
                    ModelVisual3D mv3d = (ModelVisual3D)v3d.Children[0];
                    Transform3DGroup tg = (Transform3DGroup)mv3d.Transform;
                    RotateTransform3D xModelTransform = (RotateTransform3D)tg.Children[1];
                    TranslateTransform3D move3d = (TranslateTransform3D)tg.Children[2];
                    xModelTransform.Rotation = new AxisAngleRotation3D(rotation.Axis, rotation.Angle);
                    move3d.OffsetX = translate.X;
                    move3d.OffsetY = translate.Y;
                    move3d.OffsetZ = translate.Z;
                }
            }
        }

        private void D2M_MouseMove(object sender, MouseEventArgs e)
        {
            if (!this.Enabled)
                return;

            // Marked handled whenever enabled, even with no drag active; only a captured mouse,
            // set on a valid press, changes anything.
            e.Handled = true;

            UIElement uie = (UIElement)sender;
            if (uie.IsMouseCaptured)
            {
                // Press point minus current point, halved, so two pixels of movement make one
                // unit.
                Vector arcBall = trackBall - e.MouseDevice.GetPosition(uie);
                Vector3D move = new Vector3D();

                arcBall /= 2;

                Quaternion newTrackSphere = trackSphere;

                if (this.rotate)
                {
                    Vector3D v3dArcbal = new Vector3D(arcBall.X, -arcBall.Y, 0);
                    // Crossing the drag (with screen Y flipped) with the Z axis gives an axis
                    // perpendicular to the drag, and its length, half the drag distance, becomes
                    // the angle in degrees. Dragging 40 pixels right gives arcBall (-20, 0) and
                    // axis (0, 20, 0), so the turn is 20 degrees about +Y.
                    Vector3D v3dAxis = Vector3D.CrossProduct(v3dArcbal, new Vector3D(0, 0, 1));
                    double distance = v3dAxis.Length;
                    // A near-zero axis cannot define a rotation, so a press without movement uses
                    // a zero-degree turn instead.
                    if (distance < 0.00001)
                    {
                        this.current = new Quaternion(new Vector3D(0, 0, 1), 0);
                    }
                    else
                    {
                        this.current = new Quaternion(v3dAxis, distance);
                    }
                    // trackSphere is unchanged while dragging, so each move recomputes the whole
                    // drag from the press point instead of compounding it.
                    newTrackSphere = this.current * trackSphere;
                }
                else
                {
                    // Pan divides by a further 20, so 40 pixels make one unit. Dragging 80 pixels
                    // right sets lookAt.X to 2, and dragging down gives a negative Y because
                    // screen Y grows downward.
                    arcBall /= 20;
                    this.lookAt.X = arcBall.X * -1;
                    this.lookAt.Y = arcBall.Y;
                }

                move = initial + this.lookAt;
                this.UpdateRotation(newTrackSphere, zoom * scale, move);
            }
        }

        Vector3D lookDir3D;
        private void Plot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.r3daction == null)
                return;

            // Only the configured button with exactly the configured modifiers starts a drag.
            if (e.ChangedButton != this.r3daction.MouseButton || Keyboard.Modifiers != this.r3daction.Modifiers)
                return;

            if (!this.Enabled)
                return;

            e.Handled = true;

            // Holding F1 on press resets the view and starts no gesture or capture.
            if (Keyboard.IsKeyDown(Key.F1))
            {
                this.Reset();
                return;
            }

            if (this.r3daction != null && this.r3daction.ChartView != null)
                this.r3daction.ChartView.BeginGesture();

            UIElement uie = (UIElement)sender;
            trackBall = e.MouseDevice.GetPosition(uie);
            if (!initialized)
            {

                ProjectionCamera cam = (ProjectionCamera)slave[0].Camera;
                lookDir3D = cam.LookDirection;
                initialized = true;
            }

            // Press Space to move the axes
			if (!Keyboard.IsKeyDown(Key.Space))
			{
				this.rotate = true;
            }
			else
			{
				this.rotate = false;
			}
			// MouseMove checks this capture before acting, and it keeps moves arriving outside the
			// element.
			uie.CaptureMouse();
		}

        private void Plot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Checks the raw flag rather than Enabled, and not the button or the capture, so any
            // release while enabled commits the last drag state.
            if (!this.enabled)
                return;

            e.Handled = true;

			if (this.rotate)
			{
				this.trackSphere = this.current * this.trackSphere;
				this.current = Quaternion.Identity;
			}
			else
			{
				this.initial += this.lookAt;
				this.lookAt.X = 0;
				this.lookAt.Y = 0;
			}
			UIElement uie = (UIElement)sender;
            uie.ReleaseMouseCapture();

            if (this.r3daction != null && this.r3daction.ChartView != null)
                this.r3daction.ChartView.EndGesture();
        }

        private void Plot_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            e.Handled = true;
            // A wheel notch of 120 changes zoom by 0.12. The view is re-applied with the committed
            // orientation and offset, without any pan in progress.
            this.zoom += (e.Delta / 1000.0);
            Quaternion currentTrackSphere = this.trackSphere;
            this.UpdateRotation(currentTrackSphere, zoom * scale, initial);
        }

        private void Plot_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Reset();
        }

        private void Reset()
        {
            // The constructor calls this before any slave exists, so the final UpdateRotation then
            // changes nothing.
            this.trackSphere = new Quaternion(0, 0, 0, 1);
            this.zoom = 1;
            this.initial.X = 0;
            this.initial.Y = 0;
            this.initial.Z = 0;
            this.lookAt.X = 0;
            this.lookAt.Y = 0;
            this.lookAt.Z = 0;

            this.current = Quaternion.Identity;

            this.scale = 1.0;
            this.UpdateRotation(this.trackSphere, this.zoom, this.initial);
        }

        #endregion
    }
}
