/*
 * Turns a mouse drag on the 3D chart into rotation: a press captures the mouse and records the
 * start point, each move while it is set shifts Azimuth and Elevation by 0.2 per pixel of offset,
 * and a release or leaving the control clears it.
 */
using C1.WPF.C1Chart3D;
using PrireRia.Utils;
using System;
using System.Windows;
using System.Windows.Input;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    class Sonic3DChart : C1Chart3D
    {
        /// <summary>
        /// Null means no drag is in progress, so moves are ignored.
        /// </summary>
        private Nullable<Point> mMouseStartPoint;

        public Sonic3DChart() : base()
        {
            mMouseStartPoint = null;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            this.CaptureMouse();
            // The handler removes itself on release, so each press adds one.
            Mouse.AddMouseUpHandler(this, Mouse_OnMouseUp);
            mMouseStartPoint = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mMouseStartPoint != null)
            {
                Point lCurrentPoint = e.GetPosition(this);
                // The offset is measured from the press point, which stays fixed until release.
                double lDiffX = mMouseStartPoint.Value.X - lCurrentPoint.X;
                double lDiffY = mMouseStartPoint.Value.Y - lCurrentPoint.Y;

                // Outside 0..359 the angle resets to 0 rather than wrapping: from 355, dragging 30
                // pixels right gives 361, so Azimuth becomes 0.
                if (this.Azimuth - lDiffX * 0.2 > 359 || this.Azimuth - lDiffX * 0.2 < 0)
                {
                    this.Azimuth = 0;
                }
                else
                {
                    this.Azimuth = this.Azimuth - lDiffX * 0.2;
                }

                if (this.Elevation + lDiffY * 0.2 > 359 || this.Elevation + lDiffY * 0.2 < 0)
                {
                    this.Elevation = 0;
                }
                else
                {
                    this.Elevation = this.Elevation + lDiffY * 0.2;
                }
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.ReleaseMouseCapture();
            mMouseStartPoint = null;
            Mouse.RemoveMouseUpHandler(this, Mouse_OnMouseUp);
        }

        private void Mouse_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.ReleaseMouseCapture();
                mMouseStartPoint = null;
                Mouse.RemoveMouseUpHandler(this, Mouse_OnMouseUp);
            }
            catch (Exception lE)
            {
                Utils.WriteException(lE, "");
            }
        }
    }
}
