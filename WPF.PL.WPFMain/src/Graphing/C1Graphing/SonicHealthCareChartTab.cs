/*
 * Builds one dock tab of health-care test charts. The constructor gives the tab a status header
 * and a C1DockControl holding a top and a bottom C1DockGroup. AddChart and
 * AddNotPerformedIndicator then place each chart, or a NOT PERFORMED label, into one of those
 * rows. Each item sits in a Grid named ChartGrid inside a single-tab C1DockTabControl, unless a
 * companion chart is passed, in which case it joins the companion's grid. Two charts that share a
 * grid and have annotations get a pair of radio buttons that swap which one is shown. Each
 * AddChart call and each child tab folds its outcome into HealthCareOutcome, which is mirrored
 * onto the header.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using C1.WPF.Docking;
using System.Windows;
using System.Windows.Media;
using PrireRia.Utils;
using System.Windows.Input;
using PrireRia;
using HealthCareDataModel;
using PrireRia.Meters;
using C1.WPF;
using C1.WPF.C1Chart;
using EvdeNia;
using Midafen.Languages;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    public class SonicHealthCareChartTab : C1DockTabItem
    {
        /// <summary>
        /// Setting the property stores the value and copies it onto the StatusTabItemHeader made in
        /// the constructor, so the header shows the tab's combined status.
        /// </summary>
        public EHealthcareTestOutcome HealthCareOutcome
        {
            get
            {
                return (EHealthcareTestOutcome)GetValue(HealthCareOutcomeProperty);
            }
            set
            {
                SetValue(HealthCareOutcomeProperty, value);
                (Header as StatusTabItemHeader).HealthCareOutcome = value;
            }

        }

        /// <summary>
        /// The change callback routes changes made through SetValue, bindings or styles back into
        /// the CLR setter so the header is updated too. The setter's own SetValue then stores an
        /// equal value, which raises no further callback, so the loop ends.
        /// </summary>
        public static DependencyProperty HealthCareOutcomeProperty = DependencyProperty.Register("HealthCareOutcome", typeof(EHealthcareTestOutcome),
            typeof(SonicHealthCareChartTab), new FrameworkPropertyMetadata(new PropertyChangedCallback(ChangeOutcome)));

        /// <summary>
        /// Property changed event on a dependency property
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void ChangeOutcome(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as SonicHealthCareChartTab).HealthCareOutcome = (EHealthcareTestOutcome)e.NewValue;
        }

        /// <summary>
        /// Language lookup used for the NOT PERFORMED label text; it is read from the application
        /// resource LangNew in the constructor.
        /// </summary>
        private Midafen.Languages.LanguageManager mLanguage;

        /// <summary>
        /// Gets the C1DockControl that is in the content for this tab item.
        /// </summary>
        public C1.WPF.Docking.C1DockControl DockControl
        {
            get
            {
                return Content as C1.WPF.Docking.C1DockControl;
            }
        }

        /// <summary>
        /// The title text block of the tab item.
        /// </summary>
        public string Title
        {
            get
            {
                // Takes the first visual descendant named Title and treats it as a TextBlock; the
                // cast throws if that element is of another type.
                TextBlock tt = (TextBlock)Utils.FindVisualChildrenByName(this, "Title")[0];
                return tt.Text;
            }
        }

        /// <summary>
        /// The collection of all charts on this tab item.
        /// </summary>
        public List<SonicHealthCareChart> Charts { get; set; }


        #region Constructor(s)
        /// <summary>
        /// Constructor.  You must give all C1DockTabItems a title
        /// because that will be the initial header test on the tab item.
        /// </summary>
        /// <param name="headerText"></param>
        public SonicHealthCareChartTab(string headerText)
        {
            // Resolved once here; AddNotPerformedIndicator reads its label text through it.
            mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;

            StatusTabItemHeader lSetupStatusTabHeaderItem = new StatusTabItemHeader( headerText );
            Charts = new List<SonicHealthCareChart>();
            // The handler is attached to this tab itself, so the sender it receives is this
            // instance.
            MouseDown += SonicHealthCareChartTab_MouseDown;

            // Only the header starts at NotPerformed. The tab's own HealthCareOutcome keeps the
            // dependency property's default until a chart or child tab is added.
            lSetupStatusTabHeaderItem.HealthCareOutcome = EvdeNia.EHealthcareTestOutcome.NotPerformed;

            Template = (ControlTemplate) Application.Current.FindResource("c1DockTabItemStyle");
            Header = lSetupStatusTabHeaderItem;
            BorderBrush = Brushes.HotPink;

            C1.WPF.Docking.C1DockControl control = new C1.WPF.Docking.C1DockControl
            {
                Name = "c1Dockwinner",
                BorderThickness = new Thickness(2.0)
            };
            // NaN width and height mean Auto in WPF, so the element sizes to its layout slot;
            // every element built in this class uses the same setting.
            control.Height = Double.NaN;
            control.Width = Double.NaN;

            control.SetResourceReference( Control.BorderBrushProperty, "TabItemBackground" );

            // Row1 is added first and so sits at Items index 0, docked top; Row2 becomes index 1,
            // docked bottom. The row argument of AddChart and AddNotPerformedIndicator indexes
            // these two groups.
            C1DockGroup group = new C1DockGroup { Name = "Row1" }; // first group is defined as main
            group.Height = Double.NaN;
            group.Width = Double.NaN;
            group.Dock = C1.WPF.Dock.Top;
            group.SetResourceReference( Control.BackgroundProperty, "TabControlBackground" ); 
            control.Items.Add( group );

            group = new C1DockGroup { Name = "Row2" };
            group.Height = Double.NaN;
            group.Width = Double.NaN;
            group.Dock = C1.WPF.Dock.Bottom;
            group.SetResourceReference( Control.BackgroundProperty, "TabControlBackground" );
            control.Items.Add( group );

            Content = control; 
        }

        /// <summary>
        /// Sets the active tab page when clicked
        /// </summary>
        /// <param name="sender">Test item tab header</param>
        /// <param name="e">Mouse button details</param>
        private void SonicHealthCareChartTab_MouseDown( object sender, MouseButtonEventArgs e )
        {
            SonicHealthCareChartTab item = sender as SonicHealthCareChartTab;

            // MouseDown bubbles up from the header and content, so a press anywhere in the tab
            // selects it.
            item.IsSelected = true;
        }
        #endregion Constructor(s)

        /// <summary>
        /// Call this method to add tab to the DockControl
        /// </summary>
        /// <param name="tab"></param>
        public void AddChartTab(SonicHealthCareChartTab tab)
        {
            // The child tab goes into this tab's own dock control. Its outcome is merged into this
            // tab's through TestResults.UpdateOutcome, and the setter passes the result on to the
            // header.
            DockControl.Items.Add(tab);
            this.HealthCareOutcome = TestResults.UpdateOutcome(tab.HealthCareOutcome, this.HealthCareOutcome);
        }
 
        public C1Chart AddMultiLimitChart( 
            string title,
            ChartType chartType,
            string units,
            HealthCareLimits[] limits, 
            double[] data,
            List<AxisAnnotation> annotations,
            EHealthcareTestOutcome outcome,
            bool addToCurrentTag = false,
            C1.WPF.Dock dock = C1.WPF.Dock.Left )
        {
             return null;

        }

        public SonicHealthCareChart AddChart(
            Meter meter,
            string title,
            ChartType chartType,
            string units,
            HealthCareLimits limits,
            ChartLimit chartLimits,
            double[] data,
            List<AxisAnnotation> annotations,
            string annoTemplateName,
            EHealthcareTestOutcome outcome,
            bool addToCurrentTag,
            int row,
            C1.WPF.Dock dock = C1.WPF.Dock.Left,
            string seriesName = null,
            SonicHealthCareChart chartfriend = null,
            string chartName = null,
            Utils.HealthCareChartType typeoffriend = Utils.HealthCareChartType.Normal )
        {
            C1DockTabControl dockTabControl = new C1DockTabControl();
            // The chart's outcome is merged into the tab's before any layout work, and the setter
            // refreshes the header.
            HealthCareOutcome = TestResults.UpdateOutcome(outcome, HealthCareOutcome);

            var dockControl = Content as C1DockControl;
            dockControl.SetResourceReference(C1DockControl.BackgroundProperty, "TabItemBackground");

            Grid grid = new Grid();
            grid.SetResourceReference(Grid.BackgroundProperty, "TabItemBackground");
            grid.Name = "ChartGrid";
            grid.Height = Double.NaN;
            grid.Width = Double.NaN;

            SonicHealthCareChart chart = new SonicHealthCareChart();
            chart.Background = new SolidColorBrush(Colors.White);

            // chartfriend marks a companion: a chart without one is named chart1, and a chart
            // added alongside an existing one is named chart2.
            if (chartfriend == null)
                chart.Name = "chart1";
            else
                chart.Name = "chart2";

            chart.Height = Double.NaN;
            chart.Width = Double.NaN;
            
            chart.AddSeries(meter, chartType, limits, chartLimits, data, annotations, annoTemplateName, seriesName);
            chart.Loaded += new RoutedEventHandler(chart_Loaded);
            chart.Visibility = Visibility.Visible;
            chart.TestOutcome = outcome;

            // Only a chart without a friend goes into this new grid; a companion chart is placed
            // into the friend's grid further down.
            if (chartfriend == null)
                grid.Children.Add(chart);

            // The header joins title and units with a space, e.g. Flow and L/min give "Flow
            // L/min".
            C1DockTabItem tabItem = new C1DockTabItem { Name = "Title", Header = title + " " + units };
            tabItem.Template = Application.Current.FindResource("c1DockTabItemStyle") as ControlTemplate;
            tabItem.Height = Double.NaN;
            tabItem.Width = Double.NaN;
            tabItem.Content = grid;
            tabItem.TabShape = C1TabItemShape.Rectangle;

            // The friend's enclosing Grid named ChartGrid decides the branch. When one is found
            // the chart joins that grid; otherwise a new single-tab dock control is built for it.
            Grid chartGrid = Utils.FindFrameworkElementParentByName(chartfriend, "ChartGrid") as Grid;

            if (chartGrid == null)
            {
                // A fresh single-tab control with every user docking action switched off and its
                // header hidden, so the chart stays where it is docked.
                dockTabControl = new C1DockTabControl();
                dockTabControl.Style = Application.Current.FindResource("c1SingleTabDockStyle") as System.Windows.Style;
                dockTabControl.Name = "ChartDockTabControl";
                dockTabControl.Background = Brushes.Red;
                dockTabControl.Height = Double.NaN;
                dockTabControl.Width = Double.NaN;
                dockTabControl.TabStripPlacement = C1.WPF.Dock.Top;
                dockTabControl.ShowSingleTab = true;
                dockTabControl.CanUserDock = false;
                dockTabControl.CanUserFloat = false;
                dockTabControl.CanUserHide = false;
                dockTabControl.CanUserReorder = false;
                dockTabControl.CanUserSlide = false;
                dockTabControl.ShowHeader = false;
                dockTabControl.Dock = dock;


                //only gets called the first time for each chart
                //this controlls row (top or bottom)
                C1DockGroup groupRow = dockControl.Items[row] as C1DockGroup;
                // 0 picks the top group and 1 the bottom one; dock then places the control within
                // that row.
                groupRow.Items.Add(dockTabControl);
            }
            else
            {
                // Both charts now share one grid cell, and what happens next depends on the
                // friend's type.
                chartGrid.Children.Add(chart);
                
                if (typeoffriend == Utils.HealthCareChartType.Normal)
                {
                    // With annotations, radio buttons are added to switch between the two charts;
                    // with none, both stay visible in the same cell.
                    if (annotations.Count > 0)
                    {
                        AddRadioButtonsToChart(chart, chartfriend, chartGrid, chartName, annotations);
                    }
                }
                else if(typeoffriend == Utils.HealthCareChartType.SonicMeter)
                {
                    // Next to a SonicMeter friend the new chart starts hidden with its limits
                    // turned off, and no switch is added for it.
                    chart.Visibility = Visibility.Collapsed;
                    chart.ShowLimits(false);
                    
                }
            }
            if (chartGrid == null)
            {
                // Only a chart that got its own dock control gets a tab. The item is added after
                // the control is already in its row, and the user cannot close it.
                dockTabControl.Items.Add(tabItem);
                tabItem.CanUserClose = false;
            }

            // Every chart is recorded, including hidden companions.
            Charts.Add(chart);     
            return chart;
        }

        //For flow standard performed indicators, just put up a NOT PERFORMED NOTE
        public void AddNotPerformedIndicator(string title, int row, C1.WPF.Dock dock = C1.WPF.Dock.Left, string seriesName = null, SonicHealthCareChart chartfriend = null, string chartName = null)
        {
            // Lays out a NOT PERFORMED label the way AddChart lays out a chart, but it neither
            // changes HealthCareOutcome nor adds anything to Charts.
            C1DockTabControl dockTabControl = new C1DockTabControl();            

            Label label = new Label();
            // The text comes from the language manager under NOTPERFORMEDCAPS, so mLanguage must
            // have been resolved in the constructor.
            label.Content = mLanguage.GetText("NOTPERFORMEDCAPS");
            label.FontSize = 24;

            label.Foreground = Brushes.Gray;
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.VerticalAlignment = VerticalAlignment.Center;

            var dockControl = Content as C1DockControl;
            dockControl.SetResourceReference(C1DockControl.BackgroundProperty, "TabItemBackground");

            Grid grid = new Grid();
            // Unlike AddChart, this grid's background is fixed white rather than taken from the
            // TabItemBackground resource.
            grid.Background = Brushes.White;
            grid.Name = "ChartGrid";
            grid.Height = Double.NaN;
            grid.Width = Double.NaN;

            // The header is the title alone, with no units.
            C1DockTabItem tabItem = new C1DockTabItem { Name = "Title", Header = title};
            tabItem.Template = Application.Current.FindResource("c1DockTabItemStyle") as ControlTemplate;
            tabItem.Height = Double.NaN;
            tabItem.Width = Double.NaN;
            tabItem.Content = grid;
            tabItem.TabShape = C1TabItemShape.Rectangle;

            Grid chartGrid = Utils.FindFrameworkElementParentByName(chartfriend, "ChartGrid") as Grid;

          

            if (chartGrid == null)
            {
                dockTabControl = new C1DockTabControl();
                dockTabControl.Style = Application.Current.FindResource("c1SingleTabDockStyle") as System.Windows.Style;
                dockTabControl.Name = "ChartDockTabControl";
                dockTabControl.Background = Brushes.Red;
                dockTabControl.Height = Double.NaN;
                dockTabControl.Width = Double.NaN;
                dockTabControl.TabStripPlacement = C1.WPF.Dock.Top;
                dockTabControl.ShowSingleTab = true;
                dockTabControl.CanUserDock = false;
                dockTabControl.CanUserFloat = false;
                dockTabControl.CanUserHide = false;
                dockTabControl.CanUserReorder = false;
                dockTabControl.CanUserSlide = false;
                dockTabControl.ShowHeader = false;
                dockTabControl.Dock = dock;


                //only gets called the first time for each chart
                //this controlls row (top or bottom)
                C1DockGroup groupRow = dockControl.Items[row] as C1DockGroup;
                groupRow.Items.Add(dockTabControl);
            }
            else
            {
                // Next to an existing chart the label is added to the friend's grid with no row
                // set and no visibility change.
                chartGrid.Children.Add(label);
            }
            if (chartGrid == null)
            {
                // The label has one parent in each branch: here it goes into the new grid, which
                // becomes the content of the new tab.
                grid.Children.Add(label);
                dockTabControl.Items.Add(tabItem);
                tabItem.CanUserClose = false;
            }
        }

        /// <summary>
        /// Adds a 30-pixel strip above a pair of charts with two radio buttons. The first, labeled
        /// rbChartName, stands for chartFriend and starts checked; the second, labeled with the
        /// first annotation's text, stands for chart. annons must hold at least one item.
        /// </summary>
        private void AddRadioButtonsToChart(SonicHealthCareChart chart, SonicHealthCareChart chartFriend, Grid chartGrid, string rbChartName, List<AxisAnnotation> annons)
        {
            RadioButton rb = new RadioButton();
            RadioButton rb2 = new RadioButton();

            rb.Content = rbChartName;
            rb2.Content = annons[0].Text;

            rb.Margin = new Thickness(10, 0, 0, 0);
            rb2.Margin = new Thickness(10, 0, 0, 0);

            // Checked is set before the handlers are attached, so setting the initial state does
            // not toggle the charts.
            rb.IsChecked = true;

            rb.Checked += chartButton1_Checked;
            rb2.Checked += chartButton2_Checked;

            // With no GroupName, WPF groups radio buttons by their parent. Sharing this panel
            // makes the two buttons exclusive, so each click on the unchecked one fires one
            // Checked event.
            StackPanel rbPanel = new StackPanel { Name = "pnlChartButtons" };
            rbPanel.Orientation = Orientation.Horizontal;

            rbPanel.Children.Add(rb);
            rbPanel.Children.Add(rb2);

            rbPanel.SetResourceReference(Panel.BackgroundProperty, "TabItemBackground");
            chartGrid.Children.Add(rbPanel);

            RowDefinition rDef1 = new RowDefinition();
            RowDefinition rDef2 = new RowDefinition();

            // Row 0 is a fixed 30 pixels for the buttons. The second RowDefinition keeps the
            // default star height and takes the rest for the charts.
            rDef1.Height = new GridLength(30, GridUnitType.Pixel);
            rDef1.SetResourceReference(Panel.BackgroundProperty, "TabItemBackground");

            chartGrid.RowDefinitions.Add(rDef1);
            chartGrid.RowDefinitions.Add(rDef2);

            Grid.SetRow(rbPanel, 0);
            // Both charts share row 1, so only visibility decides which one is seen.
            Grid.SetRow(chartFriend, 1);
            Grid.SetRow(chart, 1);

            // The start state matches the checked first button: the friend is shown, and the new
            // chart is collapsed with its limits off.
            chart.Visibility = Visibility.Collapsed;
            chart.ShowLimits(false);
            chartFriend.Visibility = Visibility.Visible;
        }

        void chart_Loaded(object sender, RoutedEventArgs e)
        {
        }



        /// <summary>
        /// Swaps the charts by flipping every direct SonicHealthCareChart child of the button's
        /// ChartGrid between Visible and Collapsed. With one of each, a click on either button
        /// shows the other. Hidden children and subclasses are left alone, because the checks
        /// compare Visibility values and the exact type.
        /// </summary>
        private void ShowHideChart(object sender)
        {
            RadioButton rb = (RadioButton)sender;
            // The button sits in the strip panel, which is a child of the ChartGrid holding both
            // charts.
            Grid chartGrid = Utils.FindFrameworkElementParentByName(rb, "ChartGrid") as Grid;
            foreach (var item in chartGrid.Children)
            {
                if (item.GetType() == typeof(SonicHealthCareChart))
                {
                    if (((SonicHealthCareChart)item).Visibility == Visibility.Visible)
                    {
                        ((SonicHealthCareChart)item).Visibility = Visibility.Collapsed;
                    }
                    else if (((SonicHealthCareChart)item).Visibility == Visibility.Collapsed)
                    {
                        ((SonicHealthCareChart)item).Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Both buttons use the same toggle, which works because Checked fires only when the
        /// checked button changes. Any exception is logged instead of leaving the event handler.
        /// </summary>
        private void chartButton1_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowHideChart(sender);
            }
            catch (Exception ex)
            {

                Utils.WriteException(ex);
            }

        }
        /// <summary>
        /// Same toggle and logging as the first button.
        /// </summary>
        private void chartButton2_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowHideChart(sender);
            }
            catch (Exception ex)
            {

                Utils.WriteException(ex);
            }
        }
    }
}
