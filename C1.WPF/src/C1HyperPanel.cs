using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using C1.Util.Licensing;
using System.Windows.Controls.Primitives;





namespace C1.WPF
{
	/// <summary>
	/// The <see cref="C1HyperPanel"/> control arranges its children in a line with horizontal 
	/// or vertical orientation and provides a hyper panel effect by changing the visual 
	/// appearance of the panel children depending on the mouse location.
	/// </summary>
	/// <remarks>
	/// <para>The children of the <see cref="C1HyperPanel"/> control must not be specified. They are set automaticaly by adding them to the <see cref="C1HyperPanel.Children"/> collection.</para>
	/// <para>The <see cref="C1HyperPanel"/> control recognizes the <see cref="Orientation"/> property to control its element arrangement.
	/// If set to <b>Horizontal</b> the elements are placed from left to right in a row, if set to 
	/// <b>Vertical</b> they are placed from top to bottom in a column.</para>
	/// 
	/// <para>To control the hyper panel effect use the following properties : </para>
	/// <list type="bullet">
	/// <item><term><see cref="Center"/> property</term><description>to define the mouse postion (relative to the control) wich corresponds to the center of the displayed effect.</description></item>
	/// <item><term><see cref="Distribution"/> property</term><description>to define the spread of the displayed effect.</description></item>
	/// <item><term><see cref="MinElementScale"/> property</term><description>to define the minimum required scale describing the visual appearance.</description></item>
	/// <item><term><see cref="ApplyOpacity"/> property</term><description>to use the effect on element opacity property.
	/// By default the elements opacity is set from 0 (element is not at center) to 1 (element is at center).</description></item>
	/// </list>
	/// </remarks>
	[LicenseProvider()]
	public class C1HyperPanel : Panel
	{
		private double _scaledChildSize;

		#region initialization

		private void SetCustomDefaultValues()
		{
			C1.Util.Licensing.LicenseHelper.License(typeof(C1HyperPanel), this);
			this.SnapsToDevicePixels = false;           
			MouseMove += C1HyperPanel_MouseMove;
			Background = new SolidColorBrush(Colors.Transparent);
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets a value that indicates the orientation of the line
		/// </summary>
		/// <remarks>
		/// <para>if set to <b>Vertical</b> the elements are arranged from top to bottom.</para>
		/// <para>if set to <b>Horizontal</b> the elements are arranged from left to right.</para>
		/// </remarks>
		public Orientation Orientation
		{
			get { return (Orientation)GetValue(OrientationProperty); }
			set { this.SetValue(OrientationProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="Orientation"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
			"Orientation"
			, typeof(Orientation)
			, typeof(C1HyperPanel)
			, new PropertyMetadata(Orientation.Vertical
				, new PropertyChangedCallback(OnOrientationPropertyChanged))
			);

		/// <summary>
		/// The OrientationPropertu PropertyChanged Event Handler
		/// </summary>
		/// <param name="d"><see cref="DependencyObject"/> of the <see cref="C1HyperPanel"/></param>
		/// <param name="e"><see cref="DependencyPropertyChangedEventArgs"/></param>
		private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HyperPanel c = d as C1HyperPanel;
			Orientation oldValue = (Orientation)e.OldValue;
			Orientation newValue = (Orientation)e.NewValue;

			if (newValue != oldValue)
			{
				c.InvalidateMeasure();
			}
		}


		/// <summary>
		/// Gets or sets a value that the hyper panel effect distribution.
		/// </summary>
		public double Distribution
		{
			get { return (double)GetValue(DistributionProperty); }
			set { this.SetValue(DistributionProperty, value); }
		}

		public static readonly DependencyProperty DistributionProperty = DependencyProperty.Register("Distribution", typeof(double), typeof(C1HyperPanel), new PropertyMetadata(0.5, new PropertyChangedCallback(OnDistributionPropertyChanged)));

		private static void OnDistributionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HyperPanel panel = d as C1HyperPanel;
			double oldValue = (double)e.OldValue;
			panel.OnDistributionChanged(oldValue);
		}

		private void OnDistributionChanged(double oldValue)
		{
			double val = Math.Max(0.1, Math.Min(1, this.Distribution));
			if (val != this.Distribution)
			{
				this.Distribution = val;
			}
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Gets or sets a value which indicates if the hyper panel opacity has to be applied.
		/// </summary>
		public bool ApplyOpacity
		{
			get { return (bool)GetValue(ApplyOpacityProperty); }
			set { this.SetValue(ApplyOpacityProperty, value); }
		}

		public static readonly DependencyProperty ApplyOpacityProperty = DependencyProperty.Register("ApplyOpacity", typeof(bool), typeof(C1HyperPanel), new PropertyMetadata(true, new PropertyChangedCallback(OnApplyOpacityPropertyChanged)));

		private static void OnApplyOpacityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HyperPanel panel = d as C1HyperPanel;
			bool oldValue = (bool)e.OldValue;
			panel.OnApplyOpacityChanged(oldValue);
		}

		private void OnApplyOpacityChanged(bool oldValue)
		{
			if (ApplyOpacity)
			{
				InvalidateMeasure();
			}
			else
			{
				foreach (UIElement element in this.Children)
				{
					element.Opacity = 1;
				}
			}
		}

		/// <summary>
		/// Gets or sets the position (relative to the control) of the sensor.
		/// </summary>
		/// <remarks>Values of the property are in the range 0.0 to 1.0 and corresponds to the distance 
		/// factor between the top/left of the control and the sensor position.</remarks>
		public double Center
		{
			get { return (double)GetValue(CenterProperty); }
			set { this.SetValue(CenterProperty, value); }
		}

		public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(double), typeof(C1HyperPanel), new PropertyMetadata(0.5, new PropertyChangedCallback(OnCenterPropertyChanged)));

		private static void OnCenterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HyperPanel panel = d as C1HyperPanel;
			double oldValue = (double)e.OldValue;
			panel.OnCenterChanged(oldValue);
		}

		private void OnCenterChanged(double oldValue)
		{
			double val = Math.Max(0, Math.Min(1, this.Center));
			if (val != this.Center)
			{
				this.Center = val;
			}
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Gets or sets the minimum scale of the control elements.
		/// </summary>
		/// <remarks>Scale is in the range 0.0 to 1.0</remarks>
		public double MinElementScale
		{
			get { return (double)GetValue(MinElementScaleProperty); }
			set { this.SetValue(MinElementScaleProperty, value); }
		}

		public static readonly DependencyProperty MinElementScaleProperty = DependencyProperty.Register("MinElementScale", typeof(double), typeof(C1HyperPanel), new PropertyMetadata(0.0, new PropertyChangedCallback(OnMinElementScalePropertyChanged)));

		private static void OnMinElementScalePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HyperPanel panel = d as C1HyperPanel;
			double oldValue = (double)e.OldValue;
			panel.OnMinElementScaleChanged(oldValue);
		}

		private void OnMinElementScaleChanged(double oldValue)
		{
			double val = Math.Max(0, Math.Min(1, this.MinElementScale));
			if (val != this.MinElementScale)
			{
				this.MinElementScale = val;
			}
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Gets or sets the horizontal position of the control contents.
		/// </summary>
		public HorizontalAlignment HorizontalContentAlignment
		{
			get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
			set { this.SetValue(HorizontalContentAlignmentProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="HorizontalContentAlignment"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register(
			"HorizontalContentAlignment"
			, typeof(HorizontalAlignment)
			, typeof(C1HyperPanel)
			, new PropertyMetadata(HorizontalAlignment.Center
				, new PropertyChangedCallback(OnHorizontalContentAlignmentPropertyChanged))
			);

		/// <summary>
		/// The HorizontalContentAlignmentPropertyChanged PropertyChanged Event Handler
		/// </summary>
		/// <param name="d"><see cref="DependencyObject"/> of the <see cref="C1HyperPanel"/></param>
		/// <param name="e"><see cref="DependencyPropertyChangedEventArgs"/></param>
		private static void OnHorizontalContentAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HyperPanel c = d as C1HyperPanel;
			HorizontalAlignment oldValue = (HorizontalAlignment)e.OldValue;
			HorizontalAlignment newValue = (HorizontalAlignment)e.NewValue;

			if (newValue != oldValue)
			{
				c.InvalidateMeasure();
			}
		}

		private void OnHorizontalContentAlignmentChanged(HorizontalAlignment oldValue)
		{
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Gets or sets the vertical position of the control contents.
		/// </summary>
		public VerticalAlignment VerticalContentAlignment
		{
			get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
			set { this.SetValue(VerticalContentAlignmentProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="VerticalContentAlignment"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register(
			"VerticalContentAlignment"
			, typeof(VerticalAlignment)
			, typeof(C1HyperPanel)
			, new PropertyMetadata(VerticalAlignment.Center
				, new PropertyChangedCallback(OnVerticalContentAlignmentPropertyChanged))
			);

		/// <summary>
		/// The VerticalContentAlignmentPropertyChanged PropertyChanged Event Handler
		/// </summary>
		/// <param name="d"><see cref="DependencyObject"/> of the <see cref="C1HyperPanel"/></param>
		/// <param name="e"><see cref="DependencyPropertyChangedEventArgs"/></param>
		private static void OnVerticalContentAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HyperPanel c = d as C1HyperPanel;
			VerticalAlignment oldValue = (VerticalAlignment)e.OldValue;
			VerticalAlignment newValue = (VerticalAlignment)e.NewValue;

			if (newValue != oldValue)
			{
				c.InvalidateMeasure();
			}
		}

		private void OnVerticalContentAlignmentChanged(VerticalAlignment oldValue)
		{
			this.InvalidateMeasure();
		}

		#endregion

		#region ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1HyperPanel"/> class.
		/// </summary>
		public C1HyperPanel()
			: base()
		{
			SetCustomDefaultValues();
		}

		#endregion

		#region layout

		/// <summary>
		/// When overridden in a derived class, measures the size in layout
		/// required for child elements and determines a size for the
		/// <see cref="T:System.Windows.FrameworkElement"/>-derived class.
		/// </summary>
		protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
		{
			UpdateTransforms(availableSize);
			_totalWidth = 0;
			_totalHeight = 0;
			foreach (UIElement child in Children)
			{
				if (child != null
					&& child.Visibility == Visibility.Visible)
				{
					child.Measure(availableSize);
					Size scaledSize = GetScaledSize(child);

					if (Orientation == Orientation.Horizontal)
					{
						_totalWidth += scaledSize.Width;
						_totalHeight = Math.Max(child.DesiredSize.Height, _totalHeight);
					}
					else
					{
						_totalHeight += scaledSize.Height;
						_totalWidth = Math.Max(child.DesiredSize.Width, _totalWidth);
					}
				}
			}

			_scaledChildSize = Orientation == Orientation.Horizontal ? _totalWidth : _totalHeight;
			return new Size(_totalWidth, _totalHeight);
		}

		double _totalWidth;
		double _totalHeight;
		double _offsetX;
		double _offsetY;

		/// <summary>
		/// When overridden in a derived class, positions child elements and determines
		/// a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
		/// </summary>
		protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
		{
			switch (HorizontalContentAlignment)
			{
				case HorizontalAlignment.Center:
				case HorizontalAlignment.Stretch:
					_offsetX =  (finalSize.Width - _totalWidth) / 2;
					break;
				case HorizontalAlignment.Right:
					_offsetX = (finalSize.Width - _totalWidth);
					break;
				case HorizontalAlignment.Left:
					_offsetX = 0;
					break;
			}

			switch (VerticalContentAlignment)
			{
				case VerticalAlignment.Center:
				case VerticalAlignment.Stretch:
					_offsetY = (finalSize.Height - _totalHeight) / 2;
					break;
				case VerticalAlignment.Bottom:
					_offsetY = (finalSize.Height - _totalHeight);
					break;
				case VerticalAlignment.Top:
					_offsetY = 0;
					break;
			}

			Rect rcChild = new Rect(_offsetX, _offsetY, finalSize.Width, finalSize.Height);
			Rect rcRect = rcChild;

			foreach (UIElement child in Children)
			{
				if (child != null
					&& child.Visibility == Visibility.Visible)
				{
					Size scaledSize = GetScaledSize(child);

					if (Orientation == Orientation.Horizontal)
					{
						rcRect.Y = rcChild.Y;
						switch (VerticalContentAlignment)
						{
							case VerticalAlignment.Bottom:
								rcRect.Y = rcRect.Y + (child.DesiredSize.Height - scaledSize.Height);
								break;
							case VerticalAlignment.Center:
							case VerticalAlignment.Stretch:
								rcRect.Y = rcRect.Y + (child.DesiredSize.Height - scaledSize.Height) / 2;
								break;
						}

						rcRect.Width = child.DesiredSize.Width;
						rcRect.Height = child.DesiredSize.Height;
						child.Arrange(rcRect);
						rcRect.X += scaledSize.Width;
					}
					else
					{
						rcRect.X = rcChild.X;
						switch (HorizontalContentAlignment)
						{
							case HorizontalAlignment.Right:
								rcRect.X = rcRect.X + (child.DesiredSize.Width - scaledSize.Width);
								break;
							case HorizontalAlignment.Center:
							case HorizontalAlignment.Stretch:
								rcRect.X = rcRect.X + (child.DesiredSize.Width - scaledSize.Width) / 2;
								break;
						}

						rcRect.Height = child.DesiredSize.Height;
						rcRect.Width = child.DesiredSize.Width;
						child.Arrange(rcRect);
						rcRect.Y += scaledSize.Height;
					}
				}
			}

			return finalSize;
		}

		private void C1HyperPanel_MouseMove(object sender, MouseEventArgs e)
		{
			if (_scaledChildSize == 0)
			{
				return;
			}
			Point mousePos = e.GetPosition(this);
			Center = Orientation == Orientation.Horizontal ? (mousePos.X - _offsetX) / _scaledChildSize : (mousePos.Y - _offsetY) / _scaledChildSize;
		}

		private void UpdateTransforms(Size availableSize)
		{
			int count = 0;
			double desiredSize = 0;
			bool horizontal = Orientation == Orientation.Horizontal;
			for (int i = 0; i < Children.Count; i++)
			{
				UIElement child = Children[i];
				if (child != null
					&& child.Visibility == Visibility.Visible)
				{
					child.Measure(availableSize);
					desiredSize += horizontal ? child.DesiredSize.Width : child.DesiredSize.Height;
					count++;
				}
			}

			double[] modifiedSize = new double[count];
			double scaleSum = 0;
			double distribFactor = 2 * Distribution * Distribution;
			int child1 = 0;
			for (int i = 0; i < Children.Count; i++)
			{
				UIElement child = Children[i];
				if (child != null
					&& child.Visibility == Visibility.Visible)
				{
					var rx = Center - (child1 + 0.5) / count;

					var v = rx * rx / distribFactor;
					modifiedSize[child1] = Math.Max(MinElementScale, Math.Exp(-v));
					scaleSum += modifiedSize[child1];

					child1++;
				}
			}

			double kShrink = count / scaleSum;
			if (desiredSize > 0)
			{
				if (!horizontal  && !double.IsNaN(this.Height))
				{
					kShrink *= this.Height / desiredSize;
				}
				else if (horizontal && !double.IsNaN(this.Width))
				{
					kShrink *= this.Width / desiredSize;
				}
			}

			if (kShrink == 0 || kShrink > 1)
			{
				kShrink = 1;
			}
			child1 = 0;
			for (int i = 0; i < Children.Count; i++)
			{
				UIElement child = Children[i];
				if (child != null
					&& child.Visibility == Visibility.Visible)
				{

					ScaleTransform st = child.RenderTransform as ScaleTransform;
					if (st == null)
					{
						st = new ScaleTransform();
						st.CenterX = st.CenterY = 0.5;
						child.RenderTransform = st;
					}

					st.ScaleX = st.ScaleY = modifiedSize[child1] * kShrink;
					if (ApplyOpacity)
					{
						child.Opacity = Math.Min(1, modifiedSize[child1]);
					}
					child1++;
				}
			}
		}

		private Size GetScaledSize(UIElement element)
		{
			Size elementSize = element.DesiredSize;
			ScaleTransform scaleTransform = element.RenderTransform as ScaleTransform;
			if (scaleTransform != null)
			{
				FrameworkElement fe = element as FrameworkElement;
				if (fe != null)
				{
					double offsetWdith = fe.Margin.Left + fe.Margin.Right;
					elementSize.Width = (elementSize.Width - offsetWdith) * scaleTransform.ScaleX + offsetWdith;
					double offsetHeight = fe.Margin.Top + fe.Margin.Bottom;
					elementSize.Height = (elementSize.Height - offsetHeight) * scaleTransform.ScaleY + offsetHeight;
				}
				else
				{
					elementSize.Width *= scaleTransform.ScaleX;
					elementSize.Height *= scaleTransform.ScaleY;
				}
			}

			return elementSize;
		}

		#endregion

	}
};
