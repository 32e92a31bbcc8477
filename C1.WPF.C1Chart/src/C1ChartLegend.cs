/*
 * Provides the chart legend control. It finds its parent C1Chart by walking the logical tree,
 * adopts the chart as DataContext, and registers itself as the chart's Legend. A Style coercion
 * callback takes the chart theme's "Legend" style whenever no explicit style is set, so the style
 * is re-coerced each time the chart changes. _dcIsAutoSet records whether the DataContext was set
 * by the legend itself, so a user-supplied chart is never overwritten and only an automatic one is
 * cleared when the legend leaves a chart. Background and border settings are copied onto the
 * template's root Border.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Specialized;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Represents a class which describes a legend in a C1Chart control.
	/// </summary>
	public class C1ChartLegend : ItemsControl
	{
        // True when the DataContext was set automatically from the parent chart.
        bool _dcIsAutoSet = false;
        
        /// <summary>
        /// Coercing Style lets a null or cleared style fall back to the chart theme instead of
        /// staying empty.
        /// </summary>
        static C1ChartLegend()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ChartLegend),
				new FrameworkPropertyMetadata(typeof(C1ChartLegend)));
            StyleProperty.OverrideMetadata(typeof(C1ChartLegend),
				new FrameworkPropertyMetadata(null, null, new CoerceValueCallback(CoerceStyle)));                
		}

        /// <summary>
        /// Get the C1Chart.Legend default style.
        /// </summary>
		static object CoerceStyle(DependencyObject d, object baseValue)
		{
			// An explicit style always wins; the theme is consulted only when the base value is
			// null and the DataContext is already a chart.
			if (baseValue == null)
			{
				C1ChartLegend legend = (C1ChartLegend)d;
				C1Chart chart = legend.DataContext as C1Chart;
				if (chart != null)
					baseValue = chart.ActiveTheme["Legend"] as Style;
			}
			return baseValue;
		}
		static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
		}

        /// <summary>
        /// Gets a value that marks the C1Chart.Legend default Foreground.
        /// </summary>
		static object OnGetForeground(DependencyObject d, object baseValue)
		{
			C1ChartLegend legend = (C1ChartLegend)d;
			if (legend.DataContext is C1Chart)
			{
				return ((C1Chart)legend.DataContext).ActiveTheme["C1Chart_LegendForeground_Brush"];
			}
			return baseValue;
		}

        /// <summary>
        /// Initializes a new instance of the C1ChartLegend class.
        /// </summary>
		public C1ChartLegend()
		{
            // In a DockPanel the legend docks to the right unless this attached value is changed.
            DockPanel.SetDock(this, System.Windows.Controls.Dock.Right);
            DataContextChanged += new DependencyPropertyChangedEventHandler(C1ChartLegend_DataContextChanged);
            this.Loaded += new RoutedEventHandler(C1ChartLegend_Loaded);
		}

        void C1ChartLegend_Loaded(object sender, RoutedEventArgs e)
        {
            // If the visual parent change came before the chart was reachable, the load event
            // gives SetupDataContext a second try.
            if (!(DataContext is C1Chart))
            {
                SetupDataContext();
            }
        }

        void C1ChartLegend_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			_dcIsAutoSet = false;
			C1Chart chart = e.NewValue as C1Chart;
			if (chart != null)
			{
				// Setting the DataContext by hand to a chart also attaches the legend to that
				// chart.
				chart.Legend = this;
				// Forces CoerceStyle to run again now that a chart, and so a theme, is available.
				this.InvalidateProperty(C1ChartLegend.StyleProperty);
			}
        }

        /// <summary>
        /// Returns a value which marks the Legend style.
        /// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStyle()
		{
			// Returning false keeps the Style, which may come from the theme, out of serialized
			// output.
			return false;
		}

        /// <summary>
        /// Called when the content of the ItemsControl changes.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
        }

        /// <summary>
        /// Called when the VisualParent of the C1Chart.Legend has changed.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // Every reparenting re-checks which chart, if any, encloses the legend.
            SetupDataContext();
        }

        /// <summary>
        /// Setup the data context of the C1Chart.Legend.
        /// </summary>
        void SetupDataContext()
        {
            C1Chart chart = GetC1Chart();
            if (chart != null)
            {
                // A DataContext that is not a chart, or one this code set itself, may be replaced;
                // a chart the user assigned is left alone.
                if (!(DataContext is C1Chart) || _dcIsAutoSet)
                {
                    DataContext = chart;
                    _dcIsAutoSet = true;
                    chart.Legend = this;
                }
            }
            else if (_dcIsAutoSet)
            {
                // Only a DataContext this code set is cleared, so a user-set value survives the
                // legend leaving the chart.
                _dcIsAutoSet = false;
                DataContext = null;
            }
        }

        /// <summary>
        /// Called when the value of a dependency property changes in the C1Chart.Legend.
        /// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			DependencyProperty dp = e.Property;
			// Only these three properties are mirrored onto the template Border; other changes
			// need no border update.
			if (dp == C1ChartLegend.BackgroundProperty ||
				dp == C1ChartLegend.BorderBrushProperty ||
				dp == C1ChartLegend.BorderThicknessProperty
				)
			{
				UpdateBorder();
			}

		}
		void UpdateBorder()
		{
			// Expects the template's root to be a Border; any other root leaves the legend's own
			// properties untouched.
			if (VisualChildrenCount > 0)
			{
				Border bd = GetVisualChild(0) as Border;
				if (bd != null)
				{
					// if background is fully transparent, use system's default background.
					SolidColorBrush sbrush = Background as SolidColorBrush;
					// A SolidColorBrush that is exactly transparent is not copied, so the Border
					// keeps its own background; any other brush, including null, is copied.
					if (sbrush == null || sbrush.Color != Colors.Transparent)
						bd.Background = this.Background;
					bd.BorderBrush = this.BorderBrush;
					bd.BorderThickness = this.BorderThickness;
				}
			}
		}

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // By arrange time the template is applied, so the Border exists even if the property
            // changes came before it.
            UpdateBorder();
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// Get the parent c1chart of the C1Chart.Legend.
        /// </summary>
		C1Chart GetC1Chart()
		{
			C1Chart parent = null;
			// Climbs the logical tree from the logical Parent and stops at the first C1Chart; null
			// when there is none.
			DependencyObject p = this.Parent;
			while (p != null)
			{
				if (p is C1Chart)
				{
					parent = (C1Chart)p;
					break;
				}
				p = LogicalTreeHelper.GetParent(p);
			}
			return (parent);
		}

        /// <summary>
        /// Gets or sets the orientation of the C1Chart.Legend.
        /// </summary>
		public Orientation Orientation
		{
			get { return (Orientation)GetValue(C1ChartLegend.OrientationProperty); }
			set { SetValue(C1ChartLegend.OrientationProperty, value); }
		}

		/// <summary>
		/// Defaults to Vertical.
		/// </summary>
		public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1ChartLegend),
            new PropertyMetadata(Orientation.Vertical));


        /// <summary>
        /// Gets or sets the title of the C1Chart.Legend.
        /// </summary>
		public object Title
		{
			get { return GetValue(C1ChartLegend.TitleProperty); }
			set { SetValue(C1ChartLegend.TitleProperty, value); }
		}

		static void OnTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(object), typeof(C1ChartLegend), new PropertyMetadata(new PropertyChangedCallback(OnTitlePropertyChanged)));
	}

	/// <summary>
	/// This class is obsolete, please use C1ChartLegend instead.
	/// </summary>
	[Obsolete("Please use C1ChartLegend instead")]
	public class Legend : C1ChartLegend
	{

	}
}
