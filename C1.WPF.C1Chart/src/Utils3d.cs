/*
 * Builds the 3D matrices that carry world points to 2D viewport pixels. GetViewMatrix for a
 * Viewport3D chains the inverse of the camera transform, a look-at view matrix from the camera's
 * position and directions, a projection matrix chosen by camera type, and a viewport matrix from
 * normalized coordinates to the element's pixel rectangle. The matrices use WPF's row-vector
 * layout, with translation in the last row, so Append applies them in the order written.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.C1Chart
{
    class Utils3D
    {
        public static Vector3D Vector3DAxisX = new Vector3D(0, 1d, 0);
		public static Vector3D Vector3DAxisY = new Vector3D(0, -1d, 0);
		public static Vector3D negate = new Vector3D(0, -1d, 0);
		public static Vector3D positive = new Vector3D(0, 1d, 0);
		public static Material CreateMaterial(Brush brush)
        {
            return new DiffuseMaterial(brush);
        }
        public static Point3D GetCenterPoint(Rect3D rect)
        {
            return new Point3D(rect.X + rect.SizeX * 0.5, rect.Y + rect.SizeY * 0.5, rect.Z + rect.SizeZ * 0.5);
        }

        public static Point3D GetCenterPoint(Point3D pt, Size3D size)
        {
            return new Point3D(pt.X + size.X * 0.5, pt.Y + size.Y * 0.5, pt.Z + size.Z * 0.5);
        }

		/// <summary>
		/// Returns the aspect ratio of a Size, to be used in 3D projections.
		/// </summary>
		public static double GetAspectRatio(Size size)
		{
			// Width over height, e.g. 800 by 400 gives 2.
			return size.Width / size.Height;
		}

        static Matrix3D GetViewMatrix(ProjectionCamera camera)
		{
			// Builds an orthonormal camera basis whose z axis points back along the look
			// direction; the translation row is the negated dot products, so the camera position
			// maps to the origin.
			Vector3D zAxis = -camera.LookDirection;
			zAxis.Normalize();
			Vector3D xAxis = Vector3D.CrossProduct(camera.UpDirection, zAxis);
			xAxis.Normalize();
			Vector3D yAxis = Vector3D.CrossProduct(zAxis, xAxis);

			Vector3D position = (Vector3D)camera.Position;
			double offsetX = -Vector3D.DotProduct(xAxis, position);
			double offsetY = -Vector3D.DotProduct(yAxis, position);
			double offsetZ = -Vector3D.DotProduct(zAxis, position);

			return new Matrix3D(
				xAxis.X, yAxis.X, zAxis.X, 0,
				xAxis.Y, yAxis.Y, zAxis.Y, 0,
				xAxis.Z, yAxis.Z, zAxis.Z, 0,
				offsetX, offsetY, offsetZ, 1);
		}

        /// <summary>
        /// Height follows from width and aspect ratio. Depth maps to 0 at z = -near and to 1 at z =
        /// -far: at -far, (-far + near)/(near - far) = 1.
        /// </summary>
        static Matrix3D GetProjectionMatrix(OrthographicCamera camera, double aspectRatio)
        {
            double width = camera.Width;
            double height = width / aspectRatio;
            double near = camera.NearPlaneDistance;
            double far = camera.FarPlaneDistance;

            double zScale = 1 / (near - far);
            double zOffset = near * zScale;

            return new Matrix3D(
                2 / width, 0, 0, 0,
                0, 2 / height, 0, 0,
                0, 0, zScale, 0,
                0, 0, zOffset, 1);
        }

        /// <summary>
        /// fTmp is the cotangent of half the field of view, so a 90 degree field gives 1; it scales
        /// x, and aspectRatio × fTmp scales y.
        /// </summary>
        static Matrix3D GetProjectionMatrix(PerspectiveCamera camera, double aspectRatio)
        {
			double fovRadians = camera.FieldOfView * Utils.RadiansPerDegree;
			double near = camera.NearPlaneDistance;
			double far = camera.FarPlaneDistance;

			// Compute the focal length of our camera, which is the distance from the camera
			// to the projection plane, from the tangent of half the field of view.
			double fTmp = 1.0 / Math.Tan(fovRadians / 2);

			// Assign the height part of the field of view focal length to the final, w21.
			double w21 = aspectRatio * fTmp;

			// far/(near - far) tends to -1 as far grows without bound, so an infinite far plane
			// uses that limit directly.
			double _fTmp = (far == double.PositiveInfinity) ? -1.0 : (far / (near - far));

			// Assign the projection scaling factor of our depth plane
			double w32 = near * _fTmp;

			// The -1 in the third row copies -z into W for the perspective divide; z = -near gives
			// depth 0.
			return new Matrix3D(
				fTmp, 0, 0, 0,
				0, w21, 0, 0,
				0, 0, _fTmp, -1,
				0, 0, w32, 0);
		}

		/// <summary>
		/// Returns the projection matrix for the camera.
		/// </summary>
		public static Matrix3D GetProjectionMatrix(Camera camera, double aspectRatio)
		{
			if (camera == null)
			{
				throw new ArgumentNullException("camera");
			}

			PerspectiveCamera pcam = camera as PerspectiveCamera;
			if (pcam != null)
			{
				return Utils3D.GetProjectionMatrix(pcam, aspectRatio);
			}
			else // orth
			{
				OrthographicCamera ocam = camera as OrthographicCamera;
				if (ocam != null)
				{
					return Utils3D.GetProjectionMatrix(ocam, aspectRatio);
				}
				else
				{
					MatrixCamera mcam = camera as MatrixCamera;
					if (mcam != null)
					{
						return mcam.ProjectionMatrix;
					}
				}
			}
			throw new ArgumentException(string.Format("Unsupported camera type '{0}'.", camera.GetType().FullName), "camera");
		}

        /// <summary>
        /// Maps x from -1..1 to the rectangle's left..right and flips y, since screen y grows
        /// downward: for width 200 at X 0, x = -1 maps to 0 and x = 1 to 200.
        /// </summary>
        static Matrix3D ComputeViewportMatrix(Rect rect)
        {
            double halfWidth = rect.Width * 0.5;
            double halfHeight = rect.Height * 0.5;
            double offsetX = rect.X + halfWidth;
            double offsetY = rect.Y + halfHeight;

            Matrix3D matrix = new Matrix3D();
            matrix.M11 = halfWidth;
            matrix.M22 = -halfHeight;
            matrix.OffsetX = offsetX;
            matrix.OffsetY = offsetY;

            matrix.M44 = 1;

            return matrix;
        }

		public static Matrix3D GetViewMatrix(Viewport3D viewport)
		{
			Matrix3D matrix = Matrix3D.Identity;

			ProjectionCamera cam = viewport.Camera as ProjectionCamera;
			// Identity is returned when there is no projection camera, when the size rectangle is
			// empty, or when the camera transform cannot be inverted.
			if (cam == null)
			{
				return matrix;
			}
			Rect rect = new Rect(0, 0, viewport.ActualWidth, viewport.ActualHeight);
			if (rect.IsEmpty)
			{
				return matrix;
			}

			Transform3D camTransform = cam.Transform;
			if (camTransform != null)
			{
				Matrix3D inverseCameraTransform = camTransform.Value;
				if (!inverseCameraTransform.HasInverse)
				{
					return matrix;
				}

				// The camera's own transform moves the camera, so its inverse must be applied to
				// the scene first.
				inverseCameraTransform.Invert();
				matrix.Append(inverseCameraTransform);
			}

			matrix.Append(Utils3D.GetViewMatrix(cam));
			matrix.Append(Utils3D.GetProjectionMatrix(cam, Utils3D.GetAspectRatio(rect.Size)));
			matrix.Append(Utils3D.ComputeViewportMatrix(rect));
			return matrix;
		}
	}
}
