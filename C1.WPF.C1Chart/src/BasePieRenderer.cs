using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Base class for pie renderers.
	/// </summary>
	public class BasePieRenderer : BaseRenderer
	{
		#region Dependency properties

		/// <summary>
		/// Identifies the <see cref="Radius"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(BasePieRenderer), new PropertyMetadata(0.8));
		/// <summary>
		/// Identifies the <see cref="InnerRadius"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register("InnerRadius", typeof(double), typeof(BasePieRenderer), new PropertyMetadata(0d));
		/// <summary>
		/// Identifies the <see cref="Offset"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(BasePieRenderer), new PropertyMetadata(0d));

		#endregion

		static BasePieRenderer()
		{
			ColorSchemeProperty.OverrideMetadata(typeof(BasePieRenderer), new PropertyMetadata(ColorScheme.Point));
		}

		#region Public properties

		/// <summary>
		/// Gets or sets pie radius.
		/// </summary>
		public double Radius
		{
			get { return (double)GetValue(RadiusProperty); }
			set { SetValue(RadiusProperty, value); }
		}

		/// <summary>
		/// Gets or sets inner pie radius.
		/// </summary>
		public double InnerRadius
		{
			get { return (double)GetValue(InnerRadiusProperty); }
			set { SetValue(InnerRadiusProperty, value); }
		}

		/// <summary>
		/// Gets or sets pie offset.
		/// </summary>
		public double Offset
		{
			get { return (double)this.GetValue(OffsetProperty); }
			set { this.SetValue(OffsetProperty, value); }
		}		

		#endregion

		#region Protected methods

		protected override void InitOptions()
		{
			this.OptionsBag.Add("InnerRadius", BasePieRenderer.InnerRadiusProperty);
			this.OptionsBag.Add("Offset", BasePieRenderer.OffsetProperty);
		}

		#endregion
	}
}
