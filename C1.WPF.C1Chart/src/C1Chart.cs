/*
 * Hosts a chart inside a ContentControl whose Content is pinned to a private DockPanel, exposed as
 * Children, into which the plot element is placed. Data and View are coerced to default instances
 * when unset. Data, palette, binding and DataContext changes only set the _shouldRescaleAxis and
 * _shouldRegenerateSeries flags and call Invalidate. The resulting render runs _ensureRenderer,
 * which picks a renderer, resolves bindings into series values, fills the legend and swaps the
 * plot element into the panel. BeginUpdate/EndUpdate batch redraws, and themes, custom palettes,
 * keyboard scroll commands and mouse-driven Actions also live here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Collections.Generic;
using C1.Util.Licensing;
using System.Windows.Markup;
using System.Windows.Input;
using System.Collections;
using System.Reflection;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using C1.Util;

namespace C1.WPF.C1Chart
{
	/// <summary>
	/// Represents C1.WPF.C1Chart enhanced with WPF-specific features.
	/// </summary>
    [LicenseProvider(typeof(System.ComponentModel.LicenseProvider))]
	[ContentProperty("Children")]
	public class C1Chart : ContentControl, INotifyPropertyChanged
	{
        /// <summary>
        /// Returns the assembly captured while this instance's field initializers ran, which
        /// execute inside the constructor, so it reflects the code that created the chart and not
        /// whoever calls this method.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Assembly GetCallingAssembly()
        {
            return _callingAssembly;
        }

        private Assembly _callingAssembly = Assembly.GetCallingAssembly();

        /// <summary>
        /// Identifies the <see cref="ChartType">ChartType</see> dependency property.
        /// </summary>
		public static readonly DependencyProperty ChartTypeProperty = Utils.CreateProperty("ChartType", typeof(ChartType), typeof(C1Chart), _OnChartTypeChanged, ChartType.Column);

        /// <summary>
        /// Identifies the <see cref="Data">Data</see> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
			"Data", typeof(ChartData), typeof(C1Chart), new PropertyMetadata(null, _OnDataChanged, _CoerceData));

        /// <summary>
        /// Default ChartData created on the first coercion and kept, so later coercions of an unset
        /// Data return this same instance instead of a new one each time.
        /// </summary>
        private ChartData _data;
		/// <summary>
		/// Coercion for Data: a null value is replaced by the chart's own default ChartData only
		/// when the base value comes from the property default or inheritance. For a local null,
		/// such as one set by ResetData, the base source is Local, so null is kept.
		/// </summary>
		private static object _CoerceData(DependencyObject d, object value)
		{
            // set default value if user did not set a value
            if (value == null)
			{
				var prov = DependencyPropertyHelper.GetValueSource(d, DataProperty);
				// For example, the constructor's CoerceValue runs before anything is assigned, the
				// base source is Default, and Data becomes _data.
				if (prov.BaseValueSource == BaseValueSource.Default || prov.BaseValueSource == BaseValueSource.Inherited)
				{
					var instance = d as C1Chart;
					if (instance._data == null)
						instance._data = new ChartData();
					value = instance._data;
				}
			}
			return value;
		}

        /// <summary>
        /// Identifies the <see cref="View">View</see> dependency property.
        /// </summary>
		public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
			"View", typeof(ChartView), typeof(C1Chart), new PropertyMetadata(null, _OnViewChanged, _CoerceView));

        /// <summary>
        /// Default ChartView created on the first coercion of an unset View and reused by later
        /// coercions.
        /// </summary>
        private ChartView _view;
		/// <summary>
		/// Same coercion rule as _CoerceData, applied to View: only a defaulted or inherited null
		/// is replaced by the chart's own ChartView, while an explicit local null stays null.
		/// </summary>
		private static object _CoerceView(DependencyObject d, object value)
		{
            // set default view the first time
            if (value == null)
			{
				var prov = DependencyPropertyHelper.GetValueSource(d, ViewProperty);
				if (prov.BaseValueSource == BaseValueSource.Default || prov.BaseValueSource == BaseValueSource.Inherited)
				{
					var instance = d as C1Chart;
					if (instance._view == null)
						instance._view = new ChartView();
					value = instance._view;
				}
			}
			return value;
		}

        /// <summary>
        /// Panel that _CGetContent and ArrangeOverride keep as Content; its Children collection is
        /// the one exposed through the Children property.
        /// </summary>
        private DockPanel _panel;
        /// <summary>
        /// Root element loaded from View.ViewTemplate on the previous swap. It wraps the plot
        /// element, is hidden and removed on the next swap, and ArrangeOverride reattaches
        /// ViewElement as its Child.
        /// </summary>
        private FrameworkElement _lastElement;
        /// <summary>
        /// Set for the whole of _ensureRenderer, so DataChanged or item PropertyChanged events
        /// raised while the renderer is rebuilt do not re-flag and re-invalidate the chart.
        /// </summary>
        internal bool _ignoreDataChanged;

        /// <summary>
        /// Built lazily by the Renderers property; _OnDataChanged compares a detached ChartData's
        /// renderer against these instances.
        /// </summary>
        private Renderers _renderers;
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate; Invalidate drops every request while it is above
        /// zero.
        /// </summary>
        private int _updateCount;
        /// <summary>
        /// Plot element currently shown, read and written through ViewElement.
        /// </summary>
        private FrameworkElement _currentElement = null;

        /// <summary>
        /// When true, the next _ensureRenderer runs its layout pass (item names, legend, styles,
        /// view element, AttachRenderer) and clears the flag first. It is internal so other chart
        /// types can request that pass.
        /// </summary>
        internal bool _shouldRescaleAxis = true;
        /// <summary>
        /// Asks the next layout pass to clear the renderer and rebuild all series through
        /// _initRenderer. It is only checked inside the _shouldRescaleAxis branch, so setting it
        /// alone waits until a rescale is also flagged.
        /// </summary>
        private bool _shouldRegenerateSeries = true;
        /// <summary>
        /// Every object whose PropertyChanged was hooked by _AddPropChangedHandler, kept so
        /// _ClearPropChangedHandler can unhook them all before the next rebuild.
        /// </summary>
        private List<INotifyPropertyChanged> _inpCollection = new List<INotifyPropertyChanged>();
        /// <summary>
        /// Three-state value stored by AutoGenerateSeries; null until it is assigned.
        /// </summary>
        private bool? _autoGenerateSeries = null;

        /// <summary>
		/// Initializes a new instance of the C1Chart class.
		/// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"), SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public C1Chart()
		{
            // License validation runs under a lock on the C1Chart type object, so charts
            // constructed concurrently validate one at a time.
            lock (typeof(C1Chart))
            {
                C1.Util.Licensing.LicenseManager.Validate(typeof(C1Chart), this);
            }            
            _panel = new DockPanel();
			// Children is the panel's own collection, so elements added through Children end up in
			// the panel that becomes Content.
			Children = _panel.Children;

			// bootstrap to create defaults for data and view
			this.CoerceValue(DataProperty);
			// With nothing assigned yet, these calls run the coercions above and install the
			// default ChartData and ChartView. The change callbacks then hook DataChanged and set
			// the view's Chart, and the view becomes a logical child later, in OnInitialized.
			this.CoerceValue(ViewProperty);

			// DataContext is the fallback item source in _initRenderer, so a change must request
			// series regeneration.
			DataContextChanged += _OnDataContextChanged;

			// Renderers write into the mutable _legendItems. Callers only see the read-only
			// wrapper, and _OnLegendItemsChanged puts that wrapper back if anything else is
			// assigned to LegendItems.
			_legendItems = new LegendItems();
			_legendItemsReadOnly = new LegendItemCollection(_legendItems);
			this.LegendItems = _legendItemsReadOnly;

		}

		/// <summary>
		/// Merges the default theme when no Theme is set and pins Content to the panel. After base
		/// initialization it makes View and Data logical children if they are not already.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			// Reference comparison: it holds when Theme is null, because ActiveTheme then falls
			// back to the cached DefaultTheme.
			if (ActiveTheme == DefaultTheme)
			{
				Resources.MergedDictionaries.Add(DefaultTheme);
			}

			// put our panel into the container so we don't lose our children
			this.Content = _panel;

			base.OnInitialized(e);

			// _OnViewChanged skips AddLogicalChild before initialization, so the view is attached
			// here. The parent check skips children already attached to this chart, such as the
			// Data that _OnDataChanged attached during construction.
			if (this.View != null && LogicalTreeHelper.GetParent(this.View) != this)
				this.AddLogicalChild(this.View);
			if (Data != null && LogicalTreeHelper.GetParent(Data) != this)
				this.AddLogicalChild(Data);
		}

        /// <summary>
        /// Only flags regeneration; the rebuild waits for a pass in which _shouldRescaleAxis is
        /// also set (see _shouldRegenerateSeries).
        /// </summary>
        private void _OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _shouldRegenerateSeries = true;
            Invalidate();
        }

        /// <summary>
        /// Gets the renderers.
        /// </summary>
        internal Renderers Renderers
        {
            // Created on first access and reused, so reference comparisons against Pie, Radar and
            // Renderer2D stay meaningful across calls.
            get
            {
                if (_renderers == null)
                    _renderers = new Renderers();
                return _renderers;
            }
        }

		/// <summary>
		/// Central redraw request: InvalidateVisual leads to OnRender, which runs _ensureRenderer.
		/// Requests made inside a BeginUpdate block or before initialization are dropped, not
		/// queued.
		/// </summary>
		internal void Invalidate()
		{
            if (UpdateCount > 0)
			    return;
			if (IsInitialized)
			    InvalidateVisual();
		}

        /// <summary>
        /// The setter clamps at zero. Any value of zero or less resets the count and invalidates.
        /// For example: Begin (1), Begin (2), End (1, no redraw), End (0, redraw), and an extra End
        /// (-1 becomes 0) redraws again.
        /// </summary>
        internal int UpdateCount
        {
            set
            {
                if (value <= 0)
                {
                    _updateCount = 0;
                    Invalidate();
                }
                else
                {
                    _updateCount = value;
                }
            }
            get { return _updateCount; }
        }

        /// <summary>
        /// Nestable; each call needs a matching EndUpdate before Invalidate takes effect again.
        /// </summary>
        public void BeginUpdate()
        {
            UpdateCount++;
        }

        public void EndUpdate()
        {
            UpdateCount--;
        }

        /// <summary>
        /// Moves the chart's ties from the old ChartData to the new one: renderer ownership, the
        /// DataChanged subscription and the logical parent. It then restarts palette assignment
        /// through StyleGenerator.Reset and invalidates when initialized.
        /// </summary>
        static void _OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = d as C1Chart;
			var oldValue = e.OldValue as ChartData;
			if (oldValue != null)
			{
				// Only this chart's built-in renderer instances are taken off the old data, so
				// they are not shared with a detached ChartData; any other renderer stays with it.
				if (oldValue.Renderer == chart.Renderers.Pie || oldValue.Renderer == chart.Renderers.Radar || oldValue.Renderer == chart.Renderers.Renderer2D)
				{
                    oldValue.Renderer = null;
				}
				oldValue.DataChanged -= chart._data_DataChanged;
				chart.RemoveLogicalChild(oldValue);
			}

			var newValue = e.NewValue as ChartData;
			if (newValue != null)
			{
                newValue.DataChanged += chart._data_DataChanged;
			}

            // Restarting the generator makes the new data's series take palette entries from the
            // beginning again.
            chart.StyleGenerator.Reset();

            if (newValue != null)
                chart.AddLogicalChild(newValue);

			if (chart.IsInitialized)
				chart.Invalidate();
		}

		/// <summary>
		/// Moves the view's Chart back-reference from the old view to the new one. Adding the
		/// logical child waits until initialization; before that, OnInitialized does it.
		/// </summary>
		static void _OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = d as C1Chart;
			var oldValue = e.OldValue as ChartView;
			if (oldValue != null)
			{
				chart.RemoveLogicalChild(oldValue);
				oldValue.Chart = null;
			}

			var newValue = e.NewValue as ChartView;
			if (newValue != null)
			{
				newValue.Chart = chart;
			}

			if (chart.IsInitialized)
			{
				chart.AddLogicalChild(newValue);
				chart.Invalidate();
			}
		}

        /// <summary>
        /// Reading Data normally yields the coerced default ChartData; it is null only after an
        /// explicit local null.
        /// </summary>
        [DefaultValue((string)null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ChartData Data
        {
            get { return (ChartData)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeData()
		{
			return Data != null;
		}

		/// <summary>
		/// Sets a local null, whose base source is Local, so _CoerceData keeps it null and does not
		/// restore the default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetData()
		{
			this.Data = null;
		}

		/// <summary>
		/// Wrapped in BeginUpdate/EndUpdate so the many resets below cause one invalidation, when
		/// EndUpdate brings the count back to zero.
		/// </summary>
		public void Reset(bool clearData)
		{
			BeginUpdate();
			// Clears every action and restores the 40 value declared as ActionUpdateDelay's
			// default.
			Actions.Clear();
			ActionUpdateDelay = 40;

			if (Data != null)
			{
				// With clearData false, series data and Bindings are kept; only the view, actions
				// and per-chart-type options are reset.
				if (clearData)
				{
					Data.Reset();
                    Bindings = null;
					StyleGenerator.Reset();
				}
			}
			if (View != null)
			{
				View.Reset();
			}

			BarColumnOptions.Reset(this);
			PieOptions.ClearLocals(this);
			LineAreaOptions.Reset(this);
			PolarRadarOptions.Reset(this);

			EndUpdate();
		}

		/// <summary>
		/// Receives Data.DataChanged and, through inp_PropertyChanged, item edits. It does nothing
		/// while _ignoreDataChanged is set. Otherwise it flags a full rebuild for the next render.
		/// </summary>
		void _data_DataChanged(object sender, EventArgs e)
		{
			if (!_ignoreDataChanged)
			{
                // Once every series is removed, palette assignment restarts, so the next series
                // added gets the first palette entry again.
                if (Data != null && Data.Children.Count == 0)
					StyleGenerator.Reset();
				_shouldRescaleAxis = true;
				_shouldRegenerateSeries = true;
				Invalidate();
			}
		}

        /// <summary>
        /// The plot element. The getter returns the element last assigned, not the template wrapper
        /// around it. The setter removes the current element from the panel; with a ViewTemplate it
        /// loads a fresh wrapper, puts value inside it and adds the wrapper instead. Exceptions
        /// during the swap are caught and go no further than the setter.
        /// </summary>
        internal FrameworkElement ViewElement
        {
            get
            {
                return _currentElement;
            }
            set
            {
                try
                {
                    if (_currentElement != value)
                    {
                        if (null != _currentElement)
                        {
                            if (Children.Contains(_currentElement))
                            {
                                Children.Remove(_currentElement);
                            }
                        }
                        // Template path: the previous wrapper is collapsed, its local Border
                        // values are cleared and it is removed before a new wrapper is loaded.
                        if (View.ViewTemplate != null)
                        {
                            if (_lastElement != null)
                            {
                                _lastElement.Visibility = Visibility.Collapsed;

                                var border = _lastElement as Border;
                                if (border != null)
                                {
                                    border.ClearValue(Border.BorderBrushProperty);
                                    border.ClearValue(Border.BorderThicknessProperty);
                                    border.ClearValue(Border.PaddingProperty);
                                    border.ClearValue(Border.BackgroundProperty);
                                    border.ClearValue(Border.CornerRadiusProperty);
                                }

                                if (Children.Contains(_lastElement))
                                    Children.Remove(_lastElement);
                            }

                            // LoadContent builds a new element tree on every call, so each swap
                            // shows a fresh wrapper and _lastElement always points at the one just
                            // added.
                            _currentElement = View.ViewTemplate.LoadContent() as FrameworkElement;
                            if (_currentElement != null)
                            {
                                var decorator = _currentElement as Decorator;
                                // A WPF element can have only one parent, so value is taken out of
                                // any Decorator that holds it, such as the previous wrapper,
                                // before it becomes this decorator's Child.
                                if (value.Parent != null)
                                {
                                    var parentDeco = value.Parent as Decorator;
                                    if (parentDeco != null)
                                    {
                                        // detach from old parent
                                        parentDeco.Child = null;
                                    }
                                }
                                if (decorator != null)
                                {
                                    decorator.Child = value;
                                }
                                if (!Children.Contains(_currentElement))
                                {
                                    Children.Add(_currentElement);
                                }
                            }
                            _lastElement = _currentElement;
                            _currentElement = value;
                        }
                        else
                        {
                            // No template: value itself goes into the panel; assigning null only
                            // removes the current element.
                            _currentElement = value;

                            if (null != _currentElement)
                                if (!Children.Contains(_currentElement))
                                    Children.Add(_currentElement);
                        }
                    }
                }
                catch (Exception)
                {                    
                }
            }
        }
        
        /// <summary>
        /// Coerced like Data, so reading it normally gives the default ChartView unless null was
        /// set locally.
        /// </summary>
        public ChartView View
		{
			get { return (ChartView)GetValue(ViewProperty); }
			set { SetValue(ViewProperty, value); }
		}

        /// <summary>
        /// Looks the name up through FrameworkElement.FindName on the current plot element.
        /// ViewElement stays null until a render has run _ensureRenderer with a View, so call this
        /// only after that.
        /// </summary>
        public object FindPlotElement(string name)
        {
            return ViewElement.FindName(name);
        }

        /// <summary>
        /// Mutable legend list that BaseRenderer.UpdateLegend fills during the layout pass.
        /// </summary>
        LegendItems _legendItems;
        internal LegendItems LegendItemsInternal
        {
            get
            {
                return _legendItems;
            }
        }

        /// <summary>
        /// Read-only wrapper around _legendItems, created once in the constructor and the only
        /// value LegendItems is meant to hold.
        /// </summary>
        LegendItemCollection _legendItemsReadOnly;
		public static readonly DependencyProperty LegendItemsProperty =
			DependencyProperty.Register("LegendItems", typeof(LegendItemCollection), typeof(C1Chart),
			  new PropertyMetadata(_OnLegendItemsChanged));

		/// <summary>
		/// Public read-only view of the legend entries; the setter is private and only used to
		/// install or restore the wrapper.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LegendItemCollection LegendItems
        {
            get { return (LegendItemCollection)GetValue(LegendItemsProperty); }
			private set { SetValue(LegendItemsProperty, value); }
        }
		/// <summary>
		/// Any value other than the wrapper, for example one pushed by a binding, is replaced at
		/// once by _legendItemsReadOnly, which re-enters this callback with an equal value and
		/// stops.
		/// </summary>
		static void _OnLegendItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            var c1Chart = d as C1Chart;
            if (e.NewValue != c1Chart._legendItemsReadOnly)
            {
                c1Chart.LegendItems = c1Chart._legendItemsReadOnly;
            }
        }

        /// <summary>
        /// Used as StyleGenerator.Convert on every generated brush. With None it returns the brush
        /// unchanged. Radial, or Linear on a chart type whose name starts with "Pie", turns a
        /// LinearGradientBrush into a RadialGradientBrush with the same stops; every other brush
        /// passes through.
        /// </summary>
        private Brush _ApplyGradient(Brush b)
        {
            if (GradientMethod == C1.WPF.C1Chart.GradientMethod.None)
                return b;

            // For example: Linear with Column leaves a linear brush as it is; Linear with a Pie
            // type, or Radial with any type, makes it radial.
            bool pie = ChartType.ToString().StartsWith("Pie") && GradientMethod == WPF.C1Chart.GradientMethod.Linear;
            pie = pie || GradientMethod == C1.WPF.C1Chart.GradientMethod.Radial;
            if (pie)
            {
                var br = b as LinearGradientBrush;
                if (br != null && br.GradientStops != null)
                {
                    // The stops are copied into new GradientStop objects with the same color and
                    // offset rather than reusing the source brush's instances.
                    var stops = new GradientStopCollection();
                    for (var i = 0; i < br.GradientStops.Count; i++)
                    {
                        stops.Add(new GradientStop
                        {
                            Color = br.GradientStops[i].Color,
                            Offset = br.GradientStops[i].Offset
                        });
                    }
                    {
                        var b2 = new RadialGradientBrush(stops);
                        b = b2;
                    }
                }
            }
            
            return b;
        }

        /// <summary>
        /// Created on first access with Convert wired to _ApplyGradient, then handed to every
        /// BaseRenderer in _ensureRenderer, so palette and gradient settings reach all series.
        /// </summary>
        private StyleGenerator _styleGenerator;
        private StyleGenerator StyleGenerator
        {
            get
            {
                if (_styleGenerator == null)
                {
                    _styleGenerator = new StyleGenerator();
                    _styleGenerator.Convert = _ApplyGradient;
                }
                return _styleGenerator;
            }
        }

        /// <summary>
        /// Gets or sets the color generation method.
        /// </summary>
        [DefaultValue(ColorGeneration.Default)]
        [Category("Appearance")]
        public ColorGeneration Palette
        {
            get { return StyleGenerator.Palette; }
            // The palette is stored on the style generator, and setting it flags a rescale so the
            // next render recolors.
            set
            {
                StyleGenerator.Palette = value;
                _shouldRescaleAxis = true;
                Invalidate();
            }
        }
		/// <summary>
		/// Setting ChartType runs the registered configuration for that type on this chart (see
		/// _OverwriteChartType).
		/// </summary>
		[Category("Appearance")]
		[TypeConverter(typeof(ChartTypeConverter))]
		public ChartType ChartType
		{
			get { return (ChartType)GetValue(ChartTypeProperty); }
			set { SetValue(ChartTypeProperty, value); }
		}

		/// <summary>
		/// The change callback only forwards the new enum value; all of the work happens in
		/// _OverwriteChartType.
		/// </summary>
		private static void _OnChartTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = d as C1Chart;
			var ctype = (ChartType)e.NewValue;
			chart._OverwriteChartType(ctype);
		}

		private void _OverwriteChartType(ChartType type)
		{
			_OverwriteChartType(type.ToString());
		}
		/// <summary>
		/// Looks up the registration by the type's name and lets it configure this chart. Empty
		/// names and names without a registration are ignored. _ensureRenderer also calls this when
		/// Data has no renderer yet, then checks whether one was installed.
		/// </summary>
		private void _OverwriteChartType(string type)
		{
			if (!string.IsNullOrEmpty(type))
			{
				var reg = ChartTypes.GetByName(type);
				if (reg != null)
					reg.Config(this);
			}
		}


        /// <summary>
        /// Each subscription is recorded, so an item that occurs twice in a source is hooked twice
        /// and later unhooked twice, keeping the two counts balanced.
        /// </summary>
        private void _AddPropChangedHandler(System.ComponentModel.INotifyPropertyChanged inp)
        {
            inp.PropertyChanged += new PropertyChangedEventHandler(inp_PropertyChanged);
            _inpCollection.Add(inp);
        }

        /// <summary>
        /// Unhooks every recorded object. A new delegate can remove the old one because delegates
        /// compare equal when their target and method match.
        /// </summary>
        private void _ClearPropChangedHandler()
        {
            var count = _inpCollection.Count;
            if (count > 0)
            {
                for (var i = 0; i < count; i++)
                {
                    _inpCollection[i].PropertyChanged -= new PropertyChangedEventHandler(inp_PropertyChanged);
                }
                _inpCollection.Clear();
            }
        }

		/// <summary>
		/// Rebuilds the series values from an item source. It subscribes to item edits and collects
		/// member-path bindings for series without their own ItemsSource. It then enumerates the
		/// items once, evaluates each binding per item, hands each value list to its series with
		/// SetResolvedValues, and finally adds every series to the renderer.
		/// </summary>
		void _initRenderer(IRenderer renderer)
		{
            var data = Data.ItemsSource;

            // Previous subscriptions are dropped first, so items removed from the source stop
            // triggering redraws.
            _ClearPropChangedHandler();

            if (data == null)
            {
                // Falls back to DataContext only when it is enumerable. With neither source, no
                // bindings are resolved and only series with their own ItemsSource get
                // subscriptions.
                data = DataContext as System.Collections.IEnumerable;
            }

            if (data != null)
            {
                DataBindingHelper.AutoResolveBindings(this, data);

                // generate item name if needed
                List<object> itemNames = null;
                // Data's own ItemNameBinding wins over the one in Bindings, and names are
                // collected only when Data.ItemNames is not set explicitly.
                BindingBase nameBinding = Data.ItemNameBinding;
                if (nameBinding == null && Bindings != null)
                    nameBinding = Bindings.ItemNameBinding;
                if (nameBinding != null && Data.ItemNames == null)
                {
                    itemNames = new List<object>();
                }

                // collect bindings
                var seriesCount = Data.Children.Count;
                // Maps each series to its binding array. realCount sums the array lengths
                // including null entries, so some value lists may stay unused. For example, arrays
                // of 2 and 3 with one null give realCount 5, but only 4 lists are filled.
                var dict = new Dictionary<IDataSeriesInfo, BindingBase[]>();
                int realCount = 0;
                for (var i = 0; i < seriesCount; i++)
                {
                    IDataSeriesInfo ds = Data.Children[i];
                    var mps = ds.MemberPaths;
                    // Series with their own ItemsSource are left out here and handled by
                    // EnumerateItemsSource below.
                    if (mps != null && Data.Children[i].ItemsSource == null)
                    {
                        dict.Add(ds, mps);
                        realCount += mps.Length;
                    }
                }

                // resolve binding
                var enumerator = data.GetEnumerator();
                DataUtils.MoveFirst(enumerator);

                // One value list per binding slot, filled in parallel as the items are enumerated.
                var itemValueLists = new List<object>[realCount];
                {
                    int k = 0;
                    for (k = 0; k < itemValueLists.Length; k++)
                        itemValueLists[k] = new List<object>();
                }

                // A single proxy is reused: setting DataContext to the current item lets GetValue
                // evaluate any binding against that item.
                var proxy = new DataBindingProxy();
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;
                    {
                        // k restarts for each item, and dict is not modified while it is
                        // enumerated, so slot k maps to the same series and binding for every
                        // item.
                        int k = 0;

                        proxy.DataContext = item;

                        if (itemNames != null)
                        {
                            itemNames.Add(proxy.GetValue(nameBinding));
                        }
                        foreach (var pair in dict)
                        {
                            var bindingList = pair.Value;
                            for (int ind = 0; ind < bindingList.Length; ind++)
                            {
                                if (bindingList[ind] != null)
                                {
                                    itemValueLists[k++].Add(proxy.GetValue(bindingList[ind]));
                                }
                            }
                        }
                        // Cleared so the proxy does not keep the last item alive.
                        proxy.DataContext = null;


                        // Items that report property changes are subscribed, so editing one
                        // triggers a rebuild through inp_PropertyChanged.
                        if (item is INotifyPropertyChanged)
                        {
                            _AddPropChangedHandler((INotifyPropertyChanged)item);
                        }
                    }
                }
                {
                    // Walks dict in the same order and skips the same null bindings as the fill
                    // loop, so k finds the matching list. For example, bindings [x, null, y] give
                    // the series index 0 from the first list and index 2 from the second.
                    int k = 0;
                    foreach (var pair in dict)
                    {
                        var bindingList = pair.Value;
                        for (int ind = 0; ind < bindingList.Length; ind++)
                        {
                            if (bindingList[ind] != null)
                            {
                                pair.Key.SetResolvedValues(ind, itemValueLists[k++].ToArray());
                            }
                        }
                    }
                }
                // An empty source leaves ItemNamesInternal as it was, because names are only
                // stored when at least one item was read.
                if (itemNames != null && itemNames.Count > 0)
                {
                    Data.ItemNamesInternal = itemNames.ToArray();
                }
            }
            // Copied on every rebuild, so the current Aggregate reaches the data before the
            // renderer sees the series.
            Data.Aggregate = Aggregate;

			for (int i = 0; i < Data.Children.Count; i++)
			{
				var series = Data.Children[i];

                // Items of a series' own source are hooked through the same handler, so the next
                // rebuild unhooks them too.
                if (series.ItemsSource != null)
                    series.EnumerateItemsSource(_AddPropChangedHandler);

                renderer.AddSeries(series);
			}
		}

		/// <summary>
		/// The panel's children collection, assigned once in the constructor; the ContentProperty
		/// attribute makes XAML content go here.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public UIElementCollection Children
		{
			[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
			get { return (UIElementCollection)GetValue(ChildrenProperty); }
			set { SetValue(ChildrenProperty, value); }
		}

		#region Command section
		public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register(
			"Children", typeof(UIElementCollection), typeof(C1Chart));

		/// <summary>
		/// Routed scroll commands for the axes, handled by OnScrollCommand; only the four
		/// single-step commands get arrow-key gestures in the static constructor.
		/// </summary>
		public static readonly RoutedCommand ScrollLeftCommand = new RoutedCommand("ScrollLeft", typeof(C1Chart));
		public static readonly RoutedCommand ScrollRightCommand = new RoutedCommand("ScrollRight", typeof(C1Chart));
		public static readonly RoutedCommand ScrollUpCommand = new RoutedCommand("ScrollUp", typeof(C1Chart));
		public static readonly RoutedCommand ScrollDownCommand = new RoutedCommand("ScrollDown", typeof(C1Chart));
		public static readonly RoutedCommand ScrollToLeftEndCommand = new RoutedCommand("ScrollToLeftEnd", typeof(C1Chart));
		public static readonly RoutedCommand ScrollToRightEndCommand = new RoutedCommand("ScrollToRightEnd", typeof(C1Chart));
		public static readonly RoutedCommand ScrollToBottomCommand = new RoutedCommand("ScrollToBottom", typeof(C1Chart));
		public static readonly RoutedCommand ScrollToTopCommand = new RoutedCommand("ScrollToTop", typeof(C1Chart));

		/// <summary>
		/// Registers the default style key and the class-wide command and arrow-key bindings, and
		/// overrides Content metadata so its coercion always yields this chart's panel.
		/// </summary>
		static C1Chart()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(C1Chart), new FrameworkPropertyMetadata(typeof(C1Chart)));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollLeftCommand, OnScrollCommand, OnQueryScrollCommand));
			CommandManager.RegisterClassInputBinding(typeof(C1Chart), new InputBinding(ScrollLeftCommand, new KeyGesture(Key.Left)));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollRightCommand, OnScrollCommand, OnQueryScrollCommand));
			CommandManager.RegisterClassInputBinding(typeof(C1Chart), new InputBinding(ScrollRightCommand, new KeyGesture(Key.Right)));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollDownCommand, OnScrollCommand, OnQueryScrollCommand));
			CommandManager.RegisterClassInputBinding(typeof(C1Chart), new InputBinding(ScrollDownCommand, new KeyGesture(Key.Down)));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollUpCommand, OnScrollCommand, OnQueryScrollCommand));
			CommandManager.RegisterClassInputBinding(typeof(C1Chart), new InputBinding(ScrollUpCommand, new KeyGesture(Key.Up)));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollToLeftEndCommand, OnScrollCommand, OnQueryScrollCommand));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollToRightEndCommand, OnScrollCommand, OnQueryScrollCommand));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollToBottomCommand, OnScrollCommand, OnQueryScrollCommand));

			CommandManager.RegisterClassCommandBinding(typeof(C1Chart), new CommandBinding(ScrollToTopCommand, OnScrollCommand, OnQueryScrollCommand));

            // _CGetContent ignores the incoming value and returns _panel, so assigning another
            // Content still leaves the panel in place.
            ContentProperty.OverrideMetadata(typeof(C1Chart), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(_OnContentChanged), new CoerceValueCallback(_CGetContent)));
            DependencyProperty.Register("FlowDirection", typeof(FlowDirection), typeof(C1Chart), new PropertyMetadata(FlowDirection.LeftToRight));
		}

        /// <summary>
        /// Hides the inherited FlowDirection for code typed as C1Chart: reads return LeftToRight
        /// and writes are ignored. Access through FrameworkElement or its dependency property still
        /// reaches the base property.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new FlowDirection FlowDirection
        {
            get
            {
                return FlowDirection.LeftToRight;
            }
            set
            {
                // do nothing
            }
        }

        private static void _OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Coercion result for Content, whatever value is being assigned.
		/// </summary>
		private static object _CGetContent(DependencyObject d, object value)
		{
			var chart = d as C1Chart;
			return chart._panel;
		}

		/// <summary>
		/// The single-step commands move the axis Value by theW times Scale, and the end commands
		/// set Value to 0 or 1. For example, theW 0.1 and Scale 0.5 make ScrollRight add 0.05. No
		/// clamping happens here.
		/// </summary>
		static void OnScrollCommand(object sender, ExecutedRoutedEventArgs e)
		{
			var c1Chart = sender as C1Chart;
			var xAxis = c1Chart.View.AxisX;
			var yAxis = c1Chart.View.AxisY;

			if (e.Command == ScrollLeftCommand)
			{
				// Left and down subtract, while right and up add.
				xAxis.Value -= xAxis.theW * xAxis.Scale;
			}
			else if (e.Command == ScrollRightCommand)
			{
				xAxis.Value += xAxis.theW * xAxis.Scale;
			}
			else if (e.Command == ScrollDownCommand)
			{
				yAxis.Value -= yAxis.theW * yAxis.Scale;
			}
			else if (e.Command == ScrollUpCommand)
			{
				yAxis.Value += yAxis.theW * yAxis.Scale;
			}
			else if (e.Command == ScrollToLeftEndCommand)
			{
				// 0 and 1 are the two ends that OnQueryScrollCommand checks against.
				xAxis.Value = 0;
			}
			else if (e.Command == ScrollToRightEndCommand)
			{
				xAxis.Value = 1;
			}
			else if (e.Command == ScrollToBottomCommand)
			{
				yAxis.Value = 0;
			}
			else if (e.Command == ScrollToTopCommand)
			{
				yAxis.Value = 1;
			}
		}

		/// <summary>
		/// Enables scrolling only with a view, a renderer whose AxisView is not None, and an axis
		/// that is zoomed in (Scale below 1) and not already at the end in that direction.
		/// </summary>
		static void OnQueryScrollCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			var c1Chart = sender as C1Chart;
			if (c1Chart.View == null || c1Chart.View.Renderer == null)
			{
				e.CanExecute = false;
				return;
			}
			// The renderer is cast to BaseRenderer to read AxisView.
			if (((BaseRenderer)c1Chart.View.Renderer).AxisView == AxisView.None)
			{
				e.CanExecute = false;
				return;
			}

			var xAxis = c1Chart.View.AxisX;
			var yAxis = c1Chart.View.AxisY;

			// For example, Scale 1 disables every command on that axis, and Scale 0.5 with Value 0
			// enables the right commands but not the left ones.
			if (e.Command == ScrollLeftCommand || e.Command == ScrollToLeftEndCommand)
			{
				e.CanExecute = xAxis.Scale < 1 && xAxis.Value > 0;
			}
			else if (e.Command == ScrollRightCommand || e.Command == ScrollToRightEndCommand)
			{
				e.CanExecute = xAxis.Scale < 1 && xAxis.Value < 1;
			}
			else if (e.Command == ScrollDownCommand || e.Command == ScrollToBottomCommand)
			{
				e.CanExecute = yAxis.Scale < 1 && yAxis.Value > 0;
			}
			else if (e.Command == ScrollUpCommand || e.Command == ScrollToTopCommand)
			{
				e.CanExecute = yAxis.Scale < 1 && yAxis.Value < 1;
			}
		}

		#endregion

        /// <summary>
        /// Before base arrangement, re-pins Content and makes sure the plot element is hosted:
        /// inside the template wrapper when there is one, otherwise directly in the panel. It then
        /// refreshes every axis, including AxisZ.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Undoes any replacement of Content that bypassed the coercion.
            if (Content != _panel)
                Content = _panel;

            // The wrapper case only reattaches when _lastElement is a Decorator; otherwise the
            // element is added to the panel only if it is not there yet.
            if (ViewElement != null)
            {
                if (_lastElement != null)
                {
                    var deco = _lastElement as Decorator;
                    if (deco != null)
                    {
                        if (deco.Child != ViewElement)
                            deco.Child = ViewElement;
                    }
                }
                else if (!Children.Contains(ViewElement))
                {
                    Children.Add(ViewElement);
                }
            }

			// Axes are refreshed on each arrange, so axes added after the last theme change also
			// get their Chart reference.
			if (View != null)
			{
				foreach (var axis in View.Axes)
				{
					_AssingProperty(axis);
				}
                _AssingProperty(View.AxisZ);
			}

			return base.ArrangeOverride(arrangeSize);
		}

        /// <summary>
        /// Sets the axis' Chart first, then re-evaluates any brush property that is currently null,
        /// so the new value is computed with the chart reference in place.
        /// </summary>
        void _AssingProperty(Axis axis)
        {
            axis.Chart = this;
			if (axis.Foreground == null)
			{
				axis.InvalidateProperty(Axis.ForegroundProperty);
			}
			if (axis.MajorGridStroke == null)
			{
				axis.InvalidateProperty(Axis.MajorGridStrokeProperty);
			}
			if (axis.MinorGridStroke == null)
			{
				axis.InvalidateProperty(Axis.MinorGridStrokeProperty);
			}
		}


		/// <summary>
		/// Runs on each render. It first makes sure Data has a renderer, then hands it the style
		/// generator, chart type and visual. When a rescale is flagged, it optionally rebuilds the
		/// series, sets item names, legend and styles, swaps in the view's plot element and
		/// attaches the renderer at the chart's Width and Height.
		/// </summary>
		private void _ensureRenderer()
		{
			// Every data or item notification raised between here and the reset at the end is
			// ignored by _data_DataChanged.
			_ignoreDataChanged = true;

            var data = Data;
			if (data != null)
			{
                // generate stock renderer if not present yet
				var renderer = data.Renderer;

                // A missing renderer is first requested from the ChartType registration; when that
                // installs none, a Renderer2D is used.
                if (renderer == null)
                {
                    _OverwriteChartType(ChartType);
                    renderer = data.Renderer;
                    if (renderer == null)
                    {
                        data.Renderer = new Renderer2D();
                        renderer = data.Renderer;
                    }
                }

                // These are passed on every pass, so a new ChartType or palette reaches the
                // renderer even when no rebuild happens.
                var r2 = renderer as BaseRenderer;
			    if (r2 != null)
			    {
				    r2.StyleGen = StyleGenerator;
				    r2.ChartType = ChartType;
			    }

                // The renderer is given this chart as its visual.
                renderer.Visual = this;

				// A dirty renderer forces the layout pass; Dirty itself is cleared only in the
				// regeneration branch below.
				if (renderer.Dirty)
				{
					_shouldRescaleAxis = true;
				}
            }

            // The flag is cleared before the work, and events raised during it are ignored, so the
            // pass does not schedule itself again.
            if (_shouldRescaleAxis)
		    {
                _shouldRescaleAxis = false;
                if (data != null)
			    {
                    var renderer = data.Renderer;
                    if (renderer != null)
                    {
                        // Regeneration happens only inside a rescale, which is why other code sets
                        // both flags when the data itself changed.
                        if (_shouldRegenerateSeries)
                        {
                            _shouldRegenerateSeries = false;

                            // The view is pointed at the renderer before it is cleared and
                            // refilled by _initRenderer.
                            renderer.Dirty = false;

                            if (View != null)
                                View.Renderer = renderer;

                            renderer.Clear();
                            this._initRenderer(renderer);
                        }

                        if (renderer is BaseRenderer)
                        {
                            BaseRenderer br = (BaseRenderer)renderer;
                            var itemNames = Data.ItemNamesInternal;

                            // delete duplicated names on RowWise and ColumnWise aggregation
                            if (Data.Aggregate != C1.WPF.C1Chart.Aggregate.None && itemNames != null)
                            {
                                var newItemNames = new List<object>();
                                foreach (var item in itemNames)
                                {
                                    if (!newItemNames.Contains(item))
                                    {
                                        newItemNames.Add(item);
                                    }
                                }
                                br.ItemNames = newItemNames.ToArray();
                            }
                            else
                            {
                                br.ItemNames = itemNames;
                            }

                            // Refills the internal legend list that LegendItems exposes read-only.
                            br.UpdateLegend(LegendItemsInternal);
                            br.Styles = data.Styles;
                        }
                    }
			    }

                if (View != null)
				{
					// Width and Height are the chart's own properties, which are NaN unless set
					// explicitly, and those values go to AttachRenderer.
					ViewElement = View.ViewElement;
					ViewElement.Width = Width;
					ViewElement.Height = Height;

					// calculate series size
					View.AttachRenderer(Width, Height);
				}
		    }
        

			// Cleared unconditionally, so notifications after this pass are handled again.
			_ignoreDataChanged = false;
		}

        /// <summary>
        /// Rendering drives the whole pipeline: Invalidate leads here, and _ensureRenderer runs
        /// before the base control renders.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
			// A legend without a style gets the "Legend" style from the active theme.
			if (_legend != null && _legend.Style == null)
				_legend.Style = ActiveTheme["Legend"] as Style;

            _ensureRenderer();
            base.OnRender(dc);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ShowAboutBox()
        {
            AboutBox.Show(this);
        }

		/// <summary>
		/// Each dependency property change is reported through the INotifyPropertyChanged event
		/// under the property's name before base handling. A solid Background or Foreground color
		/// is then written into the active theme, so theme resources that use those keys follow it.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{

            // Fires for every dependency property, not only the ones declared here.
            if (_PropertyChanged != null)
                _PropertyChanged(this, new PropertyChangedEventArgs(e.Property.Name));

			base.OnPropertyChanged(e);

			// for M18N support, underlying theme values must be updated when
			// setting latest Background and Foreground values.
			if (e.Property == C1Chart.BackgroundProperty)
			{
				// Only SolidColorBrush values are mirrored; any other brush leaves the theme
				// colors as they are.
				var scbrush = e.NewValue as SolidColorBrush;
				if (scbrush != null)
				{
					ActiveTheme["C1Chart_Background_Color"] = scbrush.Color;
				}
			}
			else if (e.Property == C1Chart.ForegroundProperty)
			{
				var scbrush = e.NewValue as SolidColorBrush;
				if (scbrush != null)
				{
					ActiveTheme["C1Chart_Foreground_Color"] = scbrush.Color;
				}
			}
		}

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Add and remove use a compare-exchange loop: build the combined delegate, swap it in only
        /// if the field still holds the value read, and otherwise retry with the newer value.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this._PropertyChanged;
                PropertyChangedEventHandler value2;
                do
                {
                    value2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Combine(value2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChanged, handler3, value2);
                }
                while (handler != value2);
            }
            remove
            {
                PropertyChangedEventHandler handler = this._PropertyChanged;
                PropertyChangedEventHandler value2;
                do
                {
                    value2 = handler;
                    PropertyChangedEventHandler handler3 = (PropertyChangedEventHandler)Delegate.Remove(value2, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._PropertyChanged, handler3, value2);
                }
                while (handler != value2);
            }
        }
        /// <summary>
        /// Backing delegate for PropertyChanged, invoked from OnPropertyChanged.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;

		#endregion

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0")]
		protected override void OnVisualParentChanged(DependencyObject oldParent)
		{
			base.OnVisualParentChanged(oldParent);
		}

        /// <summary>
        /// Content is always the coerced panel, so it is left out of serialization; the chart's
        /// elements serialize through Children.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool ShouldSerializeContent()
        {
            return false;
        }

		/// <summary>
		/// Identifies the <see cref="Theme"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ThemeProperty =
			DependencyProperty.Register("Theme", typeof(ResourceDictionary), typeof(C1Chart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, _OnCurrentThemeChanged));

		/// <summary>
		/// Per-chart cache of the packaged default theme, loaded on first use by DefaultTheme.
		/// </summary>
		private ResourceDictionary _theme;

		/// <summary>
		/// Legend tied to this chart; its Style is filled from the theme only while it is null.
		/// </summary>
		internal C1ChartLegend _legend;

		internal bool _enableOfflineRendering;
		internal bool _resetCameraTransform;
		internal bool _needLayout;

		/// <summary>
		/// Gets or sets the legend that shows the chart's items.
		/// </summary>
		public C1ChartLegend Legend
		{
			// Plain field access; assigning a legend does not invalidate the chart.
			get { return _legend; }
			set { _legend = value; }
		}

		/// <summary>
		/// Flags the layout pass, then asks for both a new measure and a redraw.
		/// </summary>
		internal void InvalidateLayout()
		{
			_shouldRescaleAxis = true;
			InvalidateMeasure();
			Invalidate();
		}

		/// <summary>
		/// Gets or sets the current theme.
		/// </summary>
		[TypeConverter(typeof(ThemeConverter))]
		[ValueSerializer(typeof(ThemeSerializer))]
		public ResourceDictionary Theme
		{
			get { return (ResourceDictionary)GetValue(ThemeProperty); }
			set { SetValue(ThemeProperty, value); }
		}

		/// <summary>
		/// Loads the packaged Default.xaml resource dictionary once per chart through
		/// Application.LoadComponent and reuses it afterwards.
		/// </summary>
		internal ResourceDictionary DefaultTheme
		{
			get
			{
				if (_theme == null)
				{
					var uri = new Uri("C1.WPF.C1Chart;component/themes/Default.xaml", UriKind.RelativeOrAbsolute);
					_theme = (ResourceDictionary)Application.LoadComponent(uri);
				}
				return _theme;
			}
		}

		/// <summary>
		/// The user's Theme when set, otherwise the default; OnRender and OnPropertyChanged read
		/// and write this dictionary.
		/// </summary>
		internal ResourceDictionary ActiveTheme
		{
			get { return Theme ?? DefaultTheme; }
		}

		/// <summary>
		/// The clone of the user theme that is currently merged into Resources, remembered so it
		/// can be removed on the next change.
		/// </summary>
		private ResourceDictionary _currentTheme;

		/// <summary>
		/// Copies the dictionary's top-level entries: brushes are cloned so the chart's copies are
		/// independent of the source dictionary, and other values are shared.
		/// </summary>
		private static ResourceDictionary CloneTheme(ResourceDictionary d)
		{
			var dict = new ResourceDictionary();
			foreach (DictionaryEntry de in d)
			{
				if (de.Value is System.Windows.Media.Brush)
				{
					dict.Add(de.Key, ((System.Windows.Media.Brush)de.Value).Clone());
				}
				else
				{
					dict.Add(de.Key, de.Value);
				}
			}
			return dict;
		}

		/// <summary>
		/// Swaps the merged theme. It removes the previous clone and merges a clone of the new
		/// Theme, or the default theme when Theme is null. It then re-evaluates the view and axis
		/// brushes so they pick up the new resources, styles an unstyled legend and redraws.
		/// </summary>
		private static void _OnCurrentThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = d as C1Chart;
			var newValue = e.NewValue;
			var mergedDictionaries = chart.Resources.MergedDictionaries;
			// Only the clone this chart added is removed; dictionaries merged by others are left
			// alone.
			if (chart._currentTheme != null && mergedDictionaries.Contains(chart._currentTheme))
			{
				// remove old theme
				mergedDictionaries.Remove(chart._currentTheme);
			}
			chart._currentTheme = null;

			// Later merged dictionaries take precedence in WPF resource lookup, so the added clone
			// overrides a default theme merged earlier.
			if (newValue is System.Windows.ResourceDictionary)
			{
				var theme = newValue as ResourceDictionary;
				chart._currentTheme = CloneTheme(theme);
				mergedDictionaries.Add(chart._currentTheme);
			}
			else 
			{
				// The contains check prevents a second copy, since OnInitialized may already have
				// merged the default theme.
				if (!mergedDictionaries.Contains(chart.DefaultTheme))
					mergedDictionaries.Add(chart.DefaultTheme);
			}

			// remove registerd theme
			if (e.OldValue is ResourceDictionary)
			{
				// The old Theme object itself is removed too, in case it had been merged directly
				// rather than as a clone.
				if (mergedDictionaries.Contains((ResourceDictionary)e.OldValue))
					mergedDictionaries.Remove((ResourceDictionary)e.OldValue);
			}

			// Invalidating makes these properties re-evaluate against the updated merged
			// resources.
			if (chart.View != null)
			{
				chart.View.InvalidateProperty(ChartView.BackgroundProperty);
				chart.View.InvalidateProperty(ChartView.ForegroundProperty);
				chart.View.InvalidateProperty(ChartView.PlotBackgroundProperty);

				foreach (var axis in chart.View.Axes)
				{
					axis.Chart = chart;
					axis.InvalidateProperty(Axis.ForegroundProperty);
					axis.InvalidateProperty(Axis.MajorGridStrokeProperty);
					axis.InvalidateProperty(Axis.MinorGridStrokeProperty);
				}
			}

			// Here the legend style comes from resource lookup on the chart, which includes the
			// newly merged dictionaries.
			if (chart._legend != null && chart._legend.Style == null)
				chart._legend.Style = chart.TryFindResource("Legend") as Style;
            chart.Invalidate();
		}

        private ActionCollection _actions;

        /// <summary>
        /// Gets the collection of actions.
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ActionCollection Actions
        {
            // Created on first access, which includes the first mouse event. Its changes make sure
            // the viewport's hit area exists, so actions can receive input.
            get
            {
                if (_actions == null)
                {
                    _actions = new ActionCollection(this);
                    _actions.CollectionChanged += new NotifyCollectionChangedEventHandler(_actions_CollectionChanged);
                }
                return _actions;
            }
        }

        /// <summary>
        /// Runs on every add, remove or reset of actions, but only when the view and its viewport
        /// exist.
        /// </summary>
        void _actions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (View != null && View.Viewport != null)
                View.Viewport.EnsureHitArea();
        }

		/// <summary>
		/// Base handling runs first. Actions get the event only when at least one is registered;
		/// the same pattern holds for move, up and wheel.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			if (Actions.Count > 0)
				Actions.OnMouseDown(e);
		}

		protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (Actions.Count > 0)
				Actions.OnMouseMove(e);
		}

		protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			if (Actions.Count > 0)
				Actions.OnMouseUp(e);
		}

		protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);
			if (Actions.Count > 0)
				Actions.OnMouseWheel(e);
		}

		/// <summary>
		/// Identifies the <see cref="CustomPalette"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CustomPaletteProperty =
			DependencyProperty.Register("CustomPalette", typeof(IEnumerable), typeof(C1Chart), new PropertyMetadata(_OnCustomPaletteChanged));

		public IEnumerable CustomPalette
		{
            get { return (IEnumerable)GetValue(CustomPaletteProperty); }
			set { SetValue(CustomPaletteProperty, value); }
		}
		/// <summary>
		/// Turns the assigned value into a Brush array for StyleGenerator.CustomBrushes, or null to
		/// clear it. An ArrayExtension is expanded first. Colors become SolidColorBrushes. A
		/// non-empty Brush array is used as given. A ResourceDictionary supplies brushes under the
		/// keys "0", "1" and onward. Any other enumerable contributes its Brush and Color items.
		/// </summary>
		private static void _OnCustomPaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chart = d as C1Chart;

			var value = e.NewValue;

			// ProvideValue on the extension yields the array it describes, which the checks below
			// then treat like any other value.
			if (value is ArrayExtension)
				value = ((ArrayExtension)value).ProvideValue(null);

			// A Color array implements IList<Color>, so it becomes a Brush array here and
			// continues through the Brush array branch.
			var colorList = value as IList<Color>;
			if (colorList != null)
			{
				var brushes = new Brush[colorList.Count];
				for (var i = 0; i < colorList.Count; i++)
				{
					brushes[i] = new SolidColorBrush(colorList[i]);
				}
				value = brushes;
			}

			var paletteArray = value as Brush[];
			// For example, three colors become three brushes and are stored; an empty array falls
			// through to the next branch.
			if (paletteArray != null && paletteArray.Length > 0)
			{
				chart.StyleGenerator.CustomBrushes = paletteArray;
			}
            else if (paletteArray != null)
            {
                // Reached with a zero-length array, so the count is 0 and CustomBrushes ends up
                // null.
                var paletteList = paletteArray as IList<Brush>;
                var count = paletteList.Count;
                if (count > 0)
                {
                    var newBrushes = new Brush[count];
                    for (var i = 0; i < count; i++)
                    {
                        newBrushes[i] = paletteList[i];
                    }
                    chart.StyleGenerator.CustomBrushes = newBrushes;
                }
                else
                {
                    chart.StyleGenerator.CustomBrushes = null;
                }
            }
            else
            {
                var res = value as ResourceDictionary;
                if (res != null)
                {
                    var resList = new List<Brush>();
                    // Keys are the strings of consecutive integers from "0", and the scan stops at
                    // the first missing key, so keys "0", "1" and "3" yield two brushes. Each
                    // entry found must be a Brush for the cast to succeed.
                    for (var i = 0; ; i++)
                    {
                        if (!res.Contains(i.ToString()))
                            break;
                        resList.Add((Brush)res[i.ToString()]);
                    }
                    chart.StyleGenerator.CustomBrushes = resList.Count > 0 ? resList.ToArray() : null;
                }
                else
                {
                    // Items that are neither Brush nor Color are skipped; when none remain, the
                    // custom palette is cleared.
                    var list = value as IEnumerable;
                    if (list != null)
                    {
                        var enumerator = list.GetEnumerator();
                        var resList = new List<Brush>();
                        while (enumerator.MoveNext())
                        {
                            var item = enumerator.Current;
                            if (item is Brush)
                            {
                                resList.Add((Brush)item);
                            }
                            else if (item is Color)
                            {
                                resList.Add(new SolidColorBrush((Color)item));
                            }
                        }
                        chart.StyleGenerator.CustomBrushes = resList.Count > 0 ? resList.ToArray() : null;
                    }
                    else
                    {
                        chart.StyleGenerator.CustomBrushes = null;
                    }
                }
            }
            // Every palette change, including clearing it, flags a rescale so the next render
            // regenerates the colors.
            chart._shouldRescaleAxis = true;
			chart.Invalidate();
		}

        /// <summary>
        /// Subscriptions use the same compare-exchange loop as PropertyChanged; the event is raised
        /// only through FireActionEnter, and ActionLeave below works the same way.
        /// </summary>
        public event EventHandler ActionEnter
        {
            add
            {
                EventHandler handler = this._ActionEnter;
                EventHandler value2;
                do
                {
                    value2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(value2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._ActionEnter, handler3, value2);
                }
                while (handler != value2);
            }
            remove
            {
                EventHandler handler = this._ActionEnter;
                EventHandler value2;
                do
                {
                    value2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(value2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._ActionEnter, handler3, value2);
                }
                while (handler != value2);
            }
        }
        private EventHandler _ActionEnter;

        public event EventHandler ActionLeave
        {
            add
            {
                EventHandler handler = this._ActionLeave;
                EventHandler value2;
                do
                {
                    value2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Combine(value2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._ActionLeave, handler3, value2);
                }
                while (handler != value2);
            }
            remove
            {
                EventHandler handler = this._ActionLeave;
                EventHandler value2;
                do
                {
                    value2 = handler;
                    EventHandler handler3 = (EventHandler)Delegate.Remove(value2, value);
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this._ActionLeave, handler3, value2);
                }
                while (handler != value2);
            }
        }
        private EventHandler _ActionLeave;

        /// <summary>
        /// Passes the given sender and arguments through unchanged, and does nothing when there are
        /// no subscribers.
        /// </summary>
        internal void FireActionEnter(object sender, EventArgs e)
        {
            if (_ActionEnter != null)
                _ActionEnter(sender, e);
        }

        internal void FireActionLeave(object sender, EventArgs e)
        {
            if (_ActionLeave != null)
                _ActionLeave(sender, e);
        }

        /// <summary>
        /// Forwards to Actions, creating the collection on first access; Reset restores 40.
        /// </summary>
        [DefaultValue(40)]
        public double ActionUpdateDelay
        {
            get { return Actions.UpdateDelay; }
            set { Actions.UpdateDelay = value; }
        }

        private GradientMethod _gradientMethod;
        public GradientMethod GradientMethod
        {
            get { return _gradientMethod; }
            // A plain field rather than a dependency property; only an actual change triggers a
            // redraw.
            set
            {
                if (_gradientMethod != value)
                {
                    _gradientMethod = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Handles a property change of the chart or of a data series.
        /// </summary>
        /// <param name="sender">
        /// The chart or the data series.
        /// </param>
        /// <param name="e">
        /// The <see cref="DependencyPropertyChangedEventArgs"/> 
        /// instance containing the event data.
        /// </param>
        internal static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Shared change callback: for the chart it flags a rescale, while for a DataSeries it
            // passes the property's name, the result of DependencyProperty.ToString, to
            // AssignPropertyChanged.
            var c1Chart = sender as C1Chart;
            if (c1Chart != null)
            {
                // Both operands are object, so this compares references: boxed value types count
                // as changed even when they are equal, and only the identical reference, or null
                // to null, is skipped.
                if (e.NewValue != e.OldValue)
                {
                    c1Chart._shouldRescaleAxis = true;
                    c1Chart.Invalidate();
                }
            }
            else
            {
                var ds = sender as DataSeries;
                if (ds != null)
                {
                    ds.AssignPropertyChanged(e.Property.ToString());
                }
            }
        }

        /// <summary>
        /// Any property change on a subscribed item is treated like a DataChanged event, so it is
        /// also ignored while _ignoreDataChanged is set.
        /// </summary>
        private void inp_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _data_DataChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fails when any element, including this chart, already holds the mouse capture; otherwise
        /// it returns the result of CaptureMouse.
        /// </summary>
        internal bool AcquireMouseCapture()
        {
            if (Mouse.Captured != null)
                return false;

            return CaptureMouse();
        }



        public Aggregate Aggregate
        {
            get { return (Aggregate)GetValue(AggregateProperty); }
            set { SetValue(AggregateProperty, value); }
        }

        public static readonly DependencyProperty AggregateProperty =
            DependencyProperty.Register(
                "Aggregate",
                typeof(Aggregate),
                typeof(C1Chart),
                new PropertyMetadata(C1.WPF.C1Chart.Aggregate.None, _OnAggregateChanged));

        /// <summary>
        /// Marks every series Dirty and flags both a rebuild and a rescale. The next pass copies
        /// Aggregate into Data and, when it is not None, collapses duplicate item names.
        /// </summary>
        static void _OnAggregateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = d as C1Chart;
            if (chart.Data != null)
            {
                foreach (var ser in chart.Data.Children)
                    ser.Dirty = true;
            }
            chart._shouldRegenerateSeries = true;
            chart._shouldRescaleAxis = true;
            chart.Invalidate();
        }

        [TypeConverter(typeof(NullableBoolConverter))]
		public bool? AutoGenerateSeries
		{
            get
            {
                return _autoGenerateSeries;
            }
            // Only a real change of the stored value flags regeneration; like DataContextChanged,
            // it does not set _shouldRescaleAxis.
            set
            {
                var oldValue = _autoGenerateSeries;
                var newValue = value;
                if (oldValue != newValue)
                {
                    _autoGenerateSeries = value;
                    _shouldRegenerateSeries = true;
                    Invalidate();
                }
            }
		}

        private ChartBindings _bindings;

        /// <summary>
        /// Chart-level bindings; their ItemNameBinding is the fallback in _initRenderer when Data
        /// has none, and Reset(true) sets them back to null.
        /// </summary>
        public ChartBindings Bindings
        {
            get
            {
                return _bindings;
            }
            // Compared by reference, and a change only flags regeneration, which takes effect at
            // the next pass where a rescale is also flagged.
            set
            {
                if (_bindings != value)
                {
                    _bindings = value;
                    _shouldRegenerateSeries = true;
                    Invalidate();
                }
            }
        }
	}
}
