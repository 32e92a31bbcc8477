/*
 * Hosts three docked chart tabs, raw, zoomed and FFT, for the two transducers of an
 * MPCFilePathView that arrives as the DataContext. When the DataContext changes, the handler
 * updates the file counters and arrow buttons, fills the raw chart with both series, links the
 * zoomed chart to the raw chart's zoom window and inserts both FFT series. The checkboxes remove
 * and re-add series, and a raw checkbox also drives its zoom twin by raising that twin's click.
 * The arrow buttons only raise ChangeMPCFile, so loading another file is left to the event's
 * subscribers. Context menus that copy chart data as CSV are added on Loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using EvdeNia;
using PrireRia;
using PrireRia.Utils;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using WPF.PL.WPFMain.CustomControls;

using C1.WPF.C1Chart;

namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing {
   /// <summary>
   /// Interaction logic for PathSignalCharts.xaml
   /// </summary>
   public partial class PathSignalCharts : UserControl, System.ComponentModel.INotifyPropertyChanged {

      /// <summary>
      /// Replaced on each DataContext change. Every handler indexes Transducers[0] and [1], so the
      /// view must hold at least two transducers.
      /// </summary>
      public MPCFilePathView mPathView;
      public delegate void MPCChangedEventCallback(Object sender, int mpcfilenumber);
      /// <summary>
      /// Raised with the requested 1-based file number; this control changes none of its own data
      /// in response.
      /// </summary>
      public event MPCChangedEventCallback ChangeMPCFile;
      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      private Midafen.Languages.LanguageManager mLanguage;
      /// <summary>
      /// Indexed by transducer number: 0 (A) is navy and 1 (B) is dark violet.
      /// </summary>
      private Brush[] mCustomPallete;
      /// <summary>
      /// These are strings because the text boxes show them as they are and DataContextChanged
      /// compares them as text.
      /// </summary>
      private String currentmpcfilenumber;
      private String maxmpcfilenumber;

      //****************************************************************************
      public PathSignalCharts() {
         try {
            InitializeComponent();
            // The as-cast yields null if the resource has another type, and a null result takes
            // the branch that shuts the application down.
            this.mLanguage = (this.FindResource("LangNew") as PrireRia.LanguageManagerEx);
            if (this.mLanguage == null) {
               FrmMessage message = new FrmMessage("No languages found", "Initialization error", MessageIcons.Error);
               message.ShowDialog();
               Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
               Application.Current.Shutdown();
            }
            else {
               InitializeCustomPallete();

               //Here I am setting the content in the text boxes to be binded to the current Mpc file number of the transducers
               StartMPCFileBox.DataContext = this;
               EndMPCFileBox.DataContext = this;

               //--Set control specific values
               chartZoomSignal.IsZoomable = false;
               chartRawSignal.IsZoomable = false;
               // Only the FFT chart is zoomable by the user. The zoomed chart's X range is driven
               // from the raw chart's zoom window in ChartZW_PositionChanged.
               chartFFT.IsZoomable = true;

               // The context menus are built only once the control has loaded.
               this.Loaded += new RoutedEventHandler(PathSignalCharts_Loaded);
            }

         } catch (Exception e) {
            // Construction errors are logged and reported in a dialog rather than rethrown, so the
            // control can still exist half initialised.
            Utils.WriteException(e, "");

            //Display Exception message to user
            if (this.mLanguage != null)
               MidafenMessageBox.ShowDialog(this.mLanguage.GetText("Anerrorhasoccuredcreatingasignalchart", new object[0]), this.mLanguage.GetText("Errorcreatingsignalchart", new object[0]), MessageBoxButton.OK);
         }
      }

      //****************************************************************************
      /// <summary>The MPC File Being Viewed</summary>
      public string CurrentMPCFileNumber {
         get { return currentmpcfilenumber; }
         set {
            // There is no equality check, so assigning the same string still notifies the OneWay
            // bindings.
            currentmpcfilenumber = value;
            NotifyPropertyChanged("CurrentMPCFileNumber");
         }
      }
      //****************************************************************************
      /// <summary>The Max MPC File Being Viewed</summary>
      public string MaxMPCFileNumber {
         get { return maxmpcfilenumber; }
         set {
            maxmpcfilenumber = value;
            NotifyPropertyChanged("MaxMPCFileNumber");
         }
      }

      //****************************************************************************
      public virtual void Shutdown() {
         // Forward to the child charts
         chartRawSignal.Shutdown();
         // Each child chart gets its own Shutdown call.
         chartZoomSignal.Shutdown();
         chartFFT.Shutdown();
      }

      //****************************************************************************
      /// <summary>
      /// Raises an event showing that the MPC file has been switched
      /// </summary>
      protected void RaiseChangeMPCFile(int filenumber) {
         // With no subscribers, an arrow click has no effect at all.
         if (ChangeMPCFile != null) {
            ChangeMPCFile(this, filenumber);
         }
      }

      //****************************************************************************
      private void AddFFTDataSeries(int xducer) {
         // Insert FFT at 0(xd0)/1(xd1)
         int index = (xducer == 0) ? 0 : (chartFFT.Data.Children.Count == 1) ? 1 : 0;
         // Keeps A before B in the series list. A always goes to index 0. B goes to index 1 only
         // when exactly one series, A, is present. For example, with A hidden and the chart empty,
         // B goes to 0; with A shown, B goes to 1. The B checkbox handler depends on this when it
         // removes the last child.
         DataSeries fftData = new XYDataSeries() {
            ItemsSource = mPathView.Transducers[xducer].FileRow.GraphingFFTAsPoints(false, true, true),
            ConnectionStroke = mCustomPallete[xducer],
            // Y Axis
            ValueBinding = new System.Windows.Data.Binding("Y"),
            // X Axis
            XValueBinding = new System.Windows.Data.Binding("X"),
            ConnectionStrokeThickness = 1
         };

         // ItemsSource holds point objects, and the X and Y bindings read those properties from
         // each point.
         chartFFT.Data.Children.Insert(index, fftData);
      }

      //****************************************************************************
      private void AddZoomDataSeries(int xducer) {
         // The zoomed chart gets the same raw series as the raw chart and differs only in its X
         // range.
         chartZoomSignal.AddRawDataSeries(mPathView, xducer, mCustomPallete);
      }

      //****************************************************************************
      void ChartZW_PositionChanged(object sender, ZoomWindowMovedArgs e) {
         try {
            chartZoomSignal.BeginUpdate();
            Axis xAxis = chartZoomSignal.View.AxisX;
            // With Scale at 1 the axis shows its whole Min..Max span, so the range set below alone
            // decides what is visible.
            xAxis.Scale = 1;
            xAxis.Value = 0.5;
            // The order of assignment keeps Min below Max at every step. With the axis at 0..100
            // and the window moved to 150..250, Max becomes 250 first and then Min becomes 150, so
            // Min is never 150 while Max is still 100.
            if (e.DataPosXStart > xAxis.Max) {
               xAxis.Max = e.DataPosXEnd;
               xAxis.Min = e.DataPosXStart;
            }
            else {
               xAxis.Min = e.DataPosXStart;
               xAxis.Max = e.DataPosXEnd;
            }
            chartZoomSignal.EndUpdate();
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         }
      }

      //****************************************************************************
      private C1Chart GetChartUnderMouse() {
         //Get the parent C1Chart which the mouse interacted with
         System.Windows.Point p = Mouse.GetPosition(this);
         // The hit test uses the current mouse position, and the walk up the visual tree finds the
         // enclosing C1Chart. One copy handler serves all three charts' menu items, so this is how
         // it learns which chart was clicked. The caller skips copying when no chart is found.
         FrameworkElement elementAtPoint = InputHitTest(p) as FrameworkElement;
         return Utils.FindVisualParent<C1Chart>(elementAtPoint) as C1Chart;
      }

      //****************************************************************************
      private void InitializeCustomPallete() {
         mCustomPallete = new Brush[2] { Brushes.Navy, Brushes.DarkViolet };
      }

      //****************************************************************************
      private void MenuItem_CopyDataClick(object sender, RoutedEventArgs e) {
         try {
            C1Chart chartUnderMouse = GetChartUnderMouse();
            if (chartUnderMouse != null) {
               int nSeries = 0;
               string strData = string.Empty;
               // The FFT chart is recognised by its XAML name. Its series hold point lists in
               // ItemsSource, while raw and zoomed series hold int arrays in ValuesSource.
               if (chartUnderMouse.Name == "chartFFT") {
                  // Enumerate the FFT series and gather the data for pasting into excel
                  foreach (XYDataSeries serie in chartUnderMouse.Data.Children) {
                     if (nSeries > 0)
                        strData += "\r\n";   // Create blank line between series
                     // The cast needs ItemsSource to be a List<Point>. Any other type throws, and
                     // the catch below logs it.
                     strData += Utils.XYDataToCSV((List<Point>)serie.ItemsSource);
                     nSeries++;
                  }
               } else {
                  // Enumerate the Raw or Zoomed series and gather the data for pasting into excel
                  foreach (DataSeries serie in chartUnderMouse.Data.Children) {
                     // Each sample becomes a point with its index as X. For example, samples {5,
                     // -3} become (0,5) and (1,-3).
                     int[] arrSeries = (int[])serie.ValuesSource;
                     List<Point> itemsPoints = new List<Point>();
                     for (int n = 0; n < arrSeries.Length; n++) {
                        itemsPoints.Add(new Point(n, arrSeries[n]));
                     }
                     if (nSeries > 0)
                        strData += "\r\n";   // Create blank line between series
                     strData += Utils.XYDataToCSV(itemsPoints);
                     nSeries++;
                  }

               }
               // The series are joined in chart order, one block each. With no series the
               // clipboard receives an empty string.
               Utils.PutCSVStringToClipboard(strData);
            }
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         }
      }

      /// <summary>
      /// Handles switching to the next MPC File
      /// </summary>
      private void NextMPC_Click(object sender, RoutedEventArgs e) {
         // Both arrow buttons share this handler and are told apart by their Name.
         int newFileNumber = mPathView.MPCFileNumber;
         if (((Button)sender).Name == "nextButton") {
            newFileNumber = mPathView.MPCFileNumber + 1;
         } else {
            newFileNumber = mPathView.MPCFileNumber - 1;
         }
         // File numbers are 1-based. A request is raised only for 1..Count of transducer A's
         // MPCFile, so a step past either end does nothing even if the button is enabled.
         if (newFileNumber <= mPathView.Transducers[0].FileRow.MPCFile.Count && newFileNumber >= 1) {
            RaiseChangeMPCFile(newFileNumber);
         }
      }

      //****************************************************************************
      private void NotifyPropertyChanged(String info) {
         // This is null until the counter boxes' bindings subscribe, which they do because their
         // DataContext is this control.
         if (PropertyChanged != null) {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
         }
      }

      //****************************************************************************
      void PathSignalCharts_Loaded(object sender, RoutedEventArgs e) {
         SetupContextMenus();
      }

      //****************************************************************************
      private void SetupContextMenu(SonicChart chart, bool disableResetZoom = true) {
         // Copy Content Menu
         MenuItem menuItem_CopyData;
         // Each chart gets its own item, but all of them share the one click handler.
         menuItem_CopyData = new MenuItem() {
            Header = this.mLanguage.GetText("Copydatatoclipboard", new object[0])
         };
         menuItem_CopyData.Click += this.MenuItem_CopyDataClick;

         // Setup {ChartName}.ContextMenu.Items
         if (chart.ContextMenu == null) chart.ContextMenu = new ContextMenu();
         // The item is appended to any existing menu rather than replacing it.
         chart.ContextMenu.Items.Add(menuItem_CopyData);
         // When disableResetZoom is true, the item at index 0 is collapsed. That item is the copy
         // item just added only if the menu was empty before.
         if (disableResetZoom) (chart.ContextMenu.Items[0] as MenuItem).Visibility = Visibility.Collapsed;
      }

      //****************************************************************************
      private void SetupContextMenus() {
         // The raw and zoomed charts take the default of true. Only the FFT chart, the one
         // zoomable chart, passes false.
         this.SetupContextMenu(chartRawSignal);
         this.SetupContextMenu(chartZoomSignal);
         this.SetupContextMenu(chartFFT, false);
      }

      //****************************************************************************
      private void SetupZoomWindow(SonicChart parent, SonicChart child) {
         // Add raw data series to the zoomed chart
         this.AddZoomDataSeries(0); // 0 = Xducer 'A'
         // A is added before B so that B sits last, which the zoom checkbox handlers depend on.
         this.AddZoomDataSeries(1); // 1 = Xducer 'B'

         // Show ZW in the raw data chart
         parent.ShowZoomWindow(true);
         // Moving the zoom window from now on re-ranges the zoomed chart.
         parent.ChartZW.PositionChanged -= this.ChartZW_PositionChanged;
         parent.ChartZW.PositionChanged += this.ChartZW_PositionChanged;

         // Setup zoom chart axis range
         child.View.AxisX.Min = parent.View.AxisX.Min;
         // The zoomed chart starts with the raw chart's full span, shown at the window's fraction.
         // For example, an XScale of 0.2 gives Scale 0.2 and Value 0.8.
         child.View.AxisX.Max = parent.View.AxisX.Max;
         child.View.AxisX.Scale = parent.ChartZW.XScale;
         child.View.AxisX.Value = 1 - parent.ChartZW.XScale;

         // Draw initial ZW position
         parent.ChartZW.InitialXPos = mPathView.Transducers[0].FileRow.DetectionPoint - 100;
      }

      //****************************************************************************
      private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
         try {

            // Get the data for the chart
            this.mPathView = this.DataContext as MPCFilePathView;
            // A DataContext that is not an MPCFilePathView, null included, leaves mPathView null.
            // The reads that follow then throw, and the catch logs the error and shows the dialog.
            CurrentMPCFileNumber = mPathView.MPCFileNumber.ToString();
            // This value, transducer A's file number, is the one the box finally shows.
            CurrentMPCFileNumber = mPathView.Transducers[0].FileRow.MPCFileNumber.ToString();
            MaxMPCFileNumber = mPathView.Transducers[0].FileRow.MPCFile.NumberOfFiles.ToString();


            // The counters are compared as text: "1" disables the back button.
            if (CurrentMPCFileNumber == "1") {
               prevButton.IsEnabled = false;
            } else {
               prevButton.IsEnabled = true;
            }

            // For example, "3" of "3" disables the forward button.
            if (CurrentMPCFileNumber == MaxMPCFileNumber) {
               nextButton.IsEnabled = false;
            } else {
               nextButton.IsEnabled = true;
            }
            
            // Raw Signal Chart
            chartRawSignal.BeginUpdate();
            chartRawSignal.Data.Children.Clear();
            // Both series are added inside one BeginUpdate/EndUpdate pair so the chart redraws
            // once.
            this.chartRawSignal.AddRawDataSeries(mPathView, 0, mCustomPallete);
            this.chartRawSignal.AddRawDataSeries(mPathView, 1, mCustomPallete);
            chartRawSignal.EndUpdate();

            // Zoomed Chart & Zoom Window
            chartZoomSignal.Data.Children.Clear();
            this.SetupZoomWindow(chartRawSignal, chartZoomSignal);

            // FFT Chart
            this.chartFFT.View.AxisX.AnnoFormat = "E1";
            this.chartFFT.Data.Children.Clear();
            // The X axis labels use the standard "E1" exponential format, one decimal, such as
            // 1.2E+003. A is added first so AddFFTDataSeries places B at index 1.
            this.AddFFTDataSeries(0); // 0 = Xducer 'A'
            this.AddFFTDataSeries(1); // 1 = Xducer 'B'

         } catch (Exception ex) {
            Utils.WriteException(ex, "");
            MidafenMessageBox.ShowDialog(this.mLanguage.GetText("Anerrorhasoccuredcreatingasignalchart", new object[0]), this.mLanguage.GetText("Errorcreatingsignalchart", new object[0]), MessageBoxButton.OK);
         }
      }

      //****************************************************************************
      // EVENTS
      //****************************************************************************
      private void chkFFTSignalXDucer_A_Click(object sender, RoutedEventArgs e) {
         try {
            chartFFT.BeginUpdate();

            // IsChecked has already toggled when Click fires, so show is true when the box has
            // just been cleared. A's series is then removed from index 0, where it always sits.
            bool? show = !chkFFTSignalXDucer_A.IsChecked;
            if (show.Value) {
               chartFFT.Data.Children.RemoveAt(0);
            } else {
               AddFFTDataSeries(0);
            }
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         } finally {
            chartFFT.EndUpdate();
         }
      }

      //****************************************************************************
      private void chkFFTSignalXDucer_B_Click(object sender, RoutedEventArgs e) {
         try {
            chartFFT.BeginUpdate();

            // B is always the last child, so it is removed from the end. Re-adding it goes through
            // AddFFTDataSeries, which places it after A when A is present.
            int index = chartFFT.Data.Children.Count - 1;
            bool? show = !chkFFTSignalXDucer_B.IsChecked;
            if (show.Value) {
               chartFFT.Data.Children.RemoveAt(index);
            } else {
               AddFFTDataSeries(1);
            }
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         } finally {
            chartFFT.EndUpdate();
         }
      }

      //****************************************************************************
      private void chkRawSignalXDucer_A_Click(object sender, RoutedEventArgs e) {
         try {
            chartRawSignal.BeginUpdate();
            int index = 0;
            bool? show = !chkRawSignalXDucer_A.IsChecked;
            if (show.Value) {
               chartRawSignal.Data.Children.RemoveAt(index); // WARNING: Only works for 2 transducer implementation            
            } else {
               chartRawSignal.AddRawDataSeries(mPathView, index, mCustomPallete);
            }
            // The DC offset and detection point markers for A follow the checkbox's new state.
            chartRawSignal.ShowDCOffset(chkRawSignalXDucer_A.IsChecked.Value, index);
            chartRawSignal.ShowDetectionPoint(chkRawSignalXDucer_A.IsChecked.Value, index);

            // Sincronice A with A checkbox, and trigger the click event
            this.chkZoomSignalXDucer_A.IsChecked = chkRawSignalXDucer_A.IsChecked;
            // Setting IsChecked in code does not raise Click, so the event is raised by hand. The
            // zoom handler runs at once, while the raw chart is still inside its BeginUpdate.
            chkZoomSignalXDucer_A.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this.chkZoomSignalXDucer_A));
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         } finally {
            chartRawSignal.EndUpdate();
         }
      }

      //****************************************************************************
      private void chkRawSignalXDucer_B_Click(object sender, RoutedEventArgs e) {
         try {
            chartRawSignal.BeginUpdate();
            // index starts at B's slot, the last child. After a re-add it moves to the new series.
            // With A shown and B hidden, Count is 1 and index goes from 0 to 1. With both hidden
            // it goes from -1 to 0.
            int index = chartRawSignal.Data.Children.Count - 1;
            bool? show = !chkRawSignalXDucer_B.IsChecked;
            if (show.Value) {
               chartRawSignal.Data.Children.RemoveAt(index); // WARNING: Only works for 2 transducer implementation  
            } else {
               chartRawSignal.AddRawDataSeries(mPathView, 1, mCustomPallete);
               index++;
            }
            chartRawSignal.ShowDCOffset(chkRawSignalXDucer_B.IsChecked.Value, index);
            chartRawSignal.ShowDetectionPoint(chkRawSignalXDucer_B.IsChecked.Value, index);

            // Sincronice B with B checkbox, and trigger the click event
            this.chkZoomSignalXDucer_B.IsChecked = chkRawSignalXDucer_B.IsChecked;
            chkZoomSignalXDucer_B.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this.chkZoomSignalXDucer_B));
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         } finally {
            chartRawSignal.EndUpdate();
         }
      }

      //****************************************************************************
      private void chkZoomSignalXDucer_A_Click(object sender, RoutedEventArgs e) {
         try {
            // A always sits at index 0 of the zoomed chart's series.
            int index = 0;
            chartZoomSignal.BeginUpdate();
            bool? show = !chkZoomSignalXDucer_A.IsChecked;
            if (show.Value) {
               chartZoomSignal.Data.Children.RemoveAt(index); // WARNING: Only works for 2 transducer implementation 
            } else {
               AddZoomDataSeries(index);
            }

            // These markers are addressed by the same index 0 as the series.
            chartZoomSignal.ShowDCOffset(chkZoomSignalXDucer_A.IsChecked.Value, index);
            chartZoomSignal.ShowDetectionPoint(chkZoomSignalXDucer_A.IsChecked.Value, index);
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         } finally {
            chartZoomSignal.EndUpdate();
         }
      }

      //****************************************************************************
      private void chkZoomSignalXDucer_B_Click(object sender, RoutedEventArgs e) {
         try {
            chartZoomSignal.BeginUpdate();
            // B is removed from the end of the series list, where it always sits.
            int index = chartZoomSignal.Data.Children.Count - 1;
            bool? show = !chkZoomSignalXDucer_B.IsChecked;
            if (show.Value) {
               chartZoomSignal.Data.Children.RemoveAt(index); // WARNING: Only works for 2 transducer implementation 
            } else {
               AddZoomDataSeries(1);
               index++;
            }

            // The DC offset and detection point markers for B are toggled at index 1.
            chartZoomSignal.ShowDCOffset(chkZoomSignalXDucer_B.IsChecked.Value, 1);
            chartZoomSignal.ShowDetectionPoint(chkZoomSignalXDucer_B.IsChecked.Value, 1);
         } catch (Exception ex) {
            Utils.WriteException(ex, "");
         } finally {
            chartZoomSignal.EndUpdate();
         }
      }
   }
}
