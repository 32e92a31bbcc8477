/*
 * Builds and keeps up to date the tabbed set of health-care diagnostic charts for a meter test.
 * Init creates five default tabs (velocity and performance, flow profile, SNR, AGC, stability)
 * from the results and limits held by the MasterTestManager, and registers each chart in Charts
 * under its name. When the manager reports that data collection is complete, the tests are re-run
 * on the UI thread; each chart's limits, values and sub-outcomes are then refreshed, and each
 * tab's status is recomputed from the tests mapped to it. For reports, a timer-driven pass selects
 * each tab in turn so its charts are laid out before ChartsReady fires. Separate paths either save
 * the live charts as PNG files or build a standalone window of fixed-size charts and export them
 * as bitmaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.WPF.C1Chart;
using C1.WPF.Docking;
using EvdeNia;
using PrireRia.Meters;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.Styles;
using WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing;
using Dock = C1.WPF.Dock;
using IssUtils = PrireRia.Utils.Utils;
using MeterPath = PrireRia.Meters.Path;

namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
	/// <summary>
	/// Interaction logic for HealthCare_Results.xaml
	/// </summary>
	public partial class HealthCare_Results
	{
		#region custom commands
		/// <summary>
		/// Routed commands for adding each chart kind as a column or bar variant. Each pairs
		/// display text with a command name and registers HealthCare_Results as the owning type, so
		/// one static set is shared by every instance.
		/// </summary>
		public static RoutedUICommand cmdAddVOSAGA10RatioColumnChart = new RoutedUICommand("Add VOS AGA10 Ratio Column Chart", "cmdAddVOSAGA10RatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddVOSAGA10RatioBarChart = new RoutedUICommand("Add VOS AGA10 Ratio Bar Chart", "cmdAddVOSAGA10RatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddVOSTrendChart = new RoutedUICommand("Add VOS Trend Chart", "cmdAddVOSTrendChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddVOGTrendChart = new RoutedUICommand("Add VOG Trend Chart", "cmdAddVOGTrendChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathPerformanceColumnChart = new RoutedUICommand("Add Path Performance Column Chart", "cmdAddPathPerformanceColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathPerformanceBarChart = new RoutedUICommand("Add Path Performance Bar Chart", "cmdAddPathPerformanceBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathVOSRatioColumnChart = new RoutedUICommand("Add Path VOS Ratio Column Chart", "cmdAddPathVOSRatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathVOSRatioBarChart = new RoutedUICommand("Add Path VOS Ratio Bar Chart", "cmdAddPathVOSRatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathVelocityRatioColumnChart = new RoutedUICommand("Add Path Velocity Ratio Column Chart", "cmdAddPathVelocityRatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathVelocityRatioBarChart = new RoutedUICommand("Add Path Velocity Ratio Bar Chart", "cmdAddPathVelocityRatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathVOSAGA10RatioColumnChart = new RoutedUICommand("Add Path VOS AGA10 Ratio Column Chart", "cmdAddPathVOSAGA10RatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathVOSAGA10RatioBarChart = new RoutedUICommand("Add Path VOS AGA10 Ratio Bar Chart", "cmdAddPathVOSAGA10RatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPeakSkipTransitTimeAxialColumnChart = new RoutedUICommand("Add Peak Skip Transit Time Axial Column Chart", "cmdAddPeakSkipTransitTimeAxialColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPeakSkipTransitTimeAxialBarChart = new RoutedUICommand("Add Peak Skip Transit Time Axial Bar Chart", "cmdAddPeakSkipTransitTimeAxialBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPeakSkipTransitTimeSwirlColumnChart = new RoutedUICommand("Add Peak Skip Transit Time Swirl Column Chart", "cmdAddPeakSkipTransitTimeSwirlColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPeakSkipTransitTimeSwirlBarChart = new RoutedUICommand("Add Peak Skip Transit Time Swirl Bar Chart", "cmdAddPeakSkipTransitTimeSwirlBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPeakSkipTransitTimeHalfSquareColumnChart = new RoutedUICommand("Add Peak Skip Transit Time HalfSquare Column Chart", "cmdAddPeakSkipTransitTimeHalfSquareColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPeakSkipTransitTimeHalfSquareBarChart = new RoutedUICommand("Add Peak Skip Transit Time HalfSquare Bar Chart", "cmdAddPeakSkipTransitTimeHalfSquareBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSNRColumnChart = new RoutedUICommand("Add SNR Column Chart", "cmdAddSNRColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSNRBarChart = new RoutedUICommand("Add SNR Bar Chart", "cmdAddSNRBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathAGCLevelColumnChart = new RoutedUICommand("Add Path AGC Level Column Chart", "cmdAddPathAGCLevelColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathAGCLevelBarChart = new RoutedUICommand("Add Path AGC Ratio Bar Chart", "cmdAddPathAGCLevelBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathAGCRatioColumnChart = new RoutedUICommand("Add Path AGC Ratio Column Chart", "cmdAddPathAGCRatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddPathAGCRatioBarChart = new RoutedUICommand("Add Path AGC Ratio Bar Chart", "cmdAddPathAGCRatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSwirlAGCRatioColumnChart = new RoutedUICommand("Add Swirl AGC Ratio Column Chart", "cmdAddSwirlAGCRatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSwirlAGCRatioBarChart = new RoutedUICommand("Add Swirl AGC Ratio Bar Chart", "cmdAddSwirlAGCRatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddAxialAGCRatioColumnChart = new RoutedUICommand("Add Axial AGC Ratio Column Chart", "cmdAddAxialAGCRatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddAxialAGCRatioBarChart = new RoutedUICommand("Add Axial AGC Ratio Bar Chart", "cmdAddAxialAGCRatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddHalfSquareAGCRatioColumnChart = new RoutedUICommand("Add HalfSquare AGC Ratio Column Chart", "cmdAddHalfSquareAGCRatioColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddHalfSquareAGCRatioBarChart = new RoutedUICommand("Add HalfSquare AGC Ratio Bar Chart", "cmdAddHalfSquareAGCRatioBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddProfileFactorAxialSwirlColumnChart = new RoutedUICommand("Add Profile Factor Axial/Swirl Column Chart", "cmdAddProfileFactorAxialSwirlColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddProfileFactorAxialSwirlBarChart = new RoutedUICommand("Add Profile Factor Axial/Swirl Bar Chart", "cmdAddProfileFactorAxialSwirlBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddProfileFactorSwirlHalfsquareColumnChart = new RoutedUICommand("Add Profile Factor Swirl/HalfSquare Column Chart", "cmdAddProfileFactorSwirlHalfsquareColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddProfileFactorSwirlHalfsquareBarChart = new RoutedUICommand("Add Profile Factor Swirl/HalfSquare Bar Chart", "cmdAddProfileFactorSwirlHalfsquareBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddProfileFactorSwirlAxialColumnChart = new RoutedUICommand("Add Profile Factor Swirl/Axial Column Chart", "cmdAddProfileFactorSwirlAxialColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddProfileFactorSwirlAxialBarChart = new RoutedUICommand("Add Profile Factor Swirl/Axial Bar Chart", "cmdAddProfileFactorSwirlAxialBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddAsymmetryColumnChart = new RoutedUICommand("Add Asymmetry Column Chart", "cmdAddAsymmetryColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddAsymmetryBarChart = new RoutedUICommand("Add Asymmetry Bar Chart", "cmdAddAsymmetryBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSwirlAngleSwirlColumnChart = new RoutedUICommand("Add Swirl Angle Swirl Column Chart", "cmdAddSwirlAngleSwirlColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSwirlAngleSwirlBarChart = new RoutedUICommand("Add Swirl Angle Swirl Bar Chart", "cmdAddSwirlAngleSwirlBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSwirlAngleHalfSquareColumnChart = new RoutedUICommand("Add Swirl Angle HalfSquare Column Chart", "cmdAddSwirlAngleHalfSquareColumnChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdAddSwirlAngleHalfSquareBarChart = new RoutedUICommand("Add Swirl Angle HalfSquare Bar Chart", "cmdAddSwirlAngleHalfSquareBarChart", typeof(HealthCare_Results));
		public static RoutedUICommand cmdSaveLayout = new RoutedUICommand("Save Layout", "cmdSaveLayout", typeof(HealthCare_Results));
		public static RoutedUICommand cmdLoadLayout = new RoutedUICommand("Load Layout", "cmdLoadLayout", typeof(HealthCare_Results));
		#endregion

		#region event handling
		/// <summary>
		/// Raised by the layout pass once the last tab is selected and laid out, with true as its
		/// data. It tells listeners that each tab has had its turn to render.
		/// </summary>
		public event ISSLib.Delegates.DataEventHandler ChartsReady;
		#endregion

		/// <summary>
		/// Text lookup for tab headers, chart titles and labels. UpdateOutcomes and the layout pass
		/// find tabs by comparing header text with the same GetText keys, so those keys must stay
		/// in step.
		/// </summary>
		private Midafen.Languages.LanguageManager mLanguage;
		/// <summary>
		/// Data model taken from the main window; only GetChartLimits reads it, to get the stored
		/// axis limits for each chart.
		/// </summary>
		private HealthCareDataModel.MeasConEntities2 _mce;
		/// <summary>
		/// Charts that share one slot and are switched through their context menus. The velocity
		/// tab fills it for the grouped sub-meter types, and chart_Loaded reads it.
		/// </summary>
		private List<SonicHealthCareChart> contextchartlist;
		/// <summary>
		/// Second switch group, checked the same way as contextchartlist when a chart loads.
		/// </summary>
		private List<SonicHealthCareChart> contextchartlist2;
		/// <summary>
		/// One-shot timer created after each tab's layout update. Its tick disposes and clears it
		/// before moving the pass on.
		/// </summary>
		private System.Threading.Timer layoutUpdateTimer;
		/// <summary>
		/// Window created by BuildChartImages. It hosts the fixed-size report charts so that they
		/// get an actual size before export.
		/// </summary>
		private Window mChartBitmapWindow;
		/// <summary>
		/// Tabs in the order Init built them. Used to reset and fold tab outcomes and to find a tab
		/// by its header.
		/// </summary>
		private List<SonicHealthCareChartTab> mChartTabs;
		/// <summary>
		/// Path count copied from the test manager in Init; it sets the length of the performance
		/// chart's value array.
		/// </summary>
		private int mNumPaths;
		/// <summary>
		/// Counts exceptions from the data-collection handler so that only the first five go to the
		/// log.
		/// </summary>
		private int mNumUpdateExceptions;
		/// <summary>
		/// When set, the next completed data collection rebuilds the peak-skip and AGC ratio charts
		/// through ReLoad instead of updating their values in place.
		/// </summary>
		private bool mReInitialize;
		private WorkingIndicator mWorkInProgress;
		/// <summary>
		/// While true, UpdateTestChart leaves every chart untouched, so values don't change under a
		/// report that is reading them.
		/// </summary>
		public bool BuildingReport;
		/// <summary>
		/// Shared by GetLimitValues and UpdateTestChart. It is reset before each limit set is
		/// checked and set when any of its four values changed, which makes that chart redraw its
		/// limit lines.
		/// </summary>
		private bool updatelimits;

		public HealthCare_Results()
		{
			// Any failure is logged and shown. The localized caption is used only if the language
			// manager was found before the failure.
			try
			{
				InitializeComponent();
				mLanguage = FindResource("LangNew") as PrireRia.LanguageManagerEx;
				contextchartlist = new List<SonicHealthCareChart>();
				contextchartlist2 = new List<SonicHealthCareChart>();
				ChartBitmapSources = new Hashtable();
				Charts = new Hashtable();
				// The main window is cast to FrmMain; its MCE model supplies the chart limit rows.
				_mce = ((FrmMain)Application.Current.MainWindow).MCE;
				BuildingReport = false;
				Unloaded += HealthCare_Results_Unloaded;
				// Rehooks the bad-path handler on every load. Because Unloaded removes it,
				// removing before adding keeps exactly one subscription when the control is
				// unloaded and loaded again.
				Loaded += (s, e) =>
				{
					if (TestManager != null)
					{
						TestManager.NumGoodPathsChanged -= TestManager_BadPathDetected;
						TestManager.NumGoodPathsChanged += TestManager_BadPathDetected;
					}
				};
			}
			catch (Exception ex)
			{
				IssUtils.WriteException(ex, "");
				if (mLanguage != null)
				{
					MidafenMessageBox.ShowDialog("There was an error displaying the HealthCare window.\r\n" + ex.Message, mLanguage.GetText("ErrordisplayingHealthCarewindow"), MessageBoxButton.OK);
				}
				else
				{
					MidafenMessageBox.ShowDialog("There was an error displaying the HealthCare window.\r\n" + ex.Message, "Error Displaying HealthCare Window", MessageBoxButton.OK);
				}
			}
		}

		/// <summary>
		/// Maps a report label to a BitmapSource and is filled by BuildChartBitmapSources. A chart
		/// that has no size yet maps to null.
		/// </summary>
		public Hashtable ChartBitmapSources { get; set; }

		/// <summary>
		/// Maps a cleaned test name to a PNG file path and is filled by RenderCharts.
		/// BuildChartImages also resets it to empty.
		/// </summary>
		public Hashtable ChartBitmaps { get; set; }

		/// <summary>
		/// Live charts keyed by their Name. SetupChart adds them with Hashtable.Add, so each chart
		/// name must be unique or the add throws.
		/// </summary>
		public Hashtable Charts { get; set; }

		/// <summary>
		/// Maps a report label to its chart for the charts hosted in the window that
		/// BuildChartImages creates.
		/// </summary>
		public Hashtable ChartsForBitmaps { get; set; }

		public tabHealthCare TabHealthCare { get; set; }

		public MasterTestManager TestManager { get; set; }

		private HealthCare_ProcessConditions mHealthCare_ProcessConditions { get; set; }

		private TestResults mLastResults { get; set; }

		private SonicHealthCareChartTab mProfileTab { get; set; }

		/// <summary>
		/// Builds the bitmap window first, then exports each chart to PNG in memory and decodes it.
		/// A failure on one chart is shown in a message box, and the loop goes on with the next
		/// chart.
		/// </summary>
		public void BuildChartBitmapSources()
		{
			// Must come first: it rebuilds ChartsForBitmaps and shows the window that gives the
			// charts their size.
			BuildChartImages();
			ChartBitmapSources = new Hashtable();
			foreach (DictionaryEntry entry in ChartsForBitmaps)
			{
				try
				{
					BitmapSource source = BuildChartBitmapSource((SonicHealthCareChart)entry.Value);
					// Null sources are still stored, so the keys match ChartsForBitmaps even for
					// charts without a size.
					ChartBitmapSources.Add(entry.Key, source);
					if (source != null)
					{
						DebugShowBitmap(source);
					}
				}
				catch (Exception ex)
				{
					MidafenMessageBox.ShowDialog(mLanguage.GetText("Errorbuildingchartimagesforreports") + ex.Message + "\r\n" + ex.StackTrace, "Report Error", MessageBoxButton.OK);
				}
			}
		}

		/// <summary>
		/// Creates a separate set of charts in one tab of a new window, each 520 by 220. The window
		/// is widened by a fixed amount for each chart, so the charts can sit side by side. Example
		/// for a meter with swirl and axial paths, no direct or half-square paths, and none of the
		/// excluded types: 1530 + 510 + 510 + 2040 + 510 for the profile chart + 1530 = 6630.
		/// </summary>
		public void BuildChartImages()
		{
			ChartsForBitmaps = new Hashtable();
			ChartBitmaps = new Hashtable();
			// The empty header is unused: this tab never goes into DockTabControl, only into the
			// bitmap window's own tab control.
			SonicHealthCareChartTab tab = new SonicHealthCareChartTab(string.Empty);
			double windowWidth = 0d;
			ChartsForBitmaps.Add("Elevated AGC", CreatePathElevatedAGCChart(tab, "AGCLevel", ChartType.Column, 0, Dock.Top));
			ChartsForBitmaps.Add("SNR", CreateSNRChart(tab, "SNR", ChartType.Column, 0, Dock.Top));
			ChartsForBitmaps.Add("AGC Ratio", CreatePathAGCRatioChart(tab, "AGCRatio", ChartType.Column, 0, Dock.Top));
			// Covers the three charts just added, at 510 each.
			windowWidth += 1530d;
			if (TestManager.SubMeterType != eMeterType.QSonicAtom)
			{
				if (TestManager.PathConfigurations.GetSwirlPaths().Count() > 0)
				{
					ChartsForBitmaps.Add("Swirl AGC Ratios", CreatePathTypeAGCRatioChart(tab, "SwirlPathAGCComparison", ChartType.Column, ePathType.Swirl, 0, Dock.Top));
					windowWidth += 510d;
				}
				if (TestManager.PathConfigurations.GetPathsByType(ePathType.Direct).Count() > 0)
				{
					ChartsForBitmaps.Add("Direct AGC Ratios", CreatePathTypeAGCRatioChart(tab, "DirectPathAGCComparison", ChartType.Column, ePathType.Direct, 0, Dock.Top));
					windowWidth += 510d;
				}
				// Axial is added without a path check. CreatePathTypeAGCRatioChart returns null
				// when there are no axial paths; the null is stored, and the sizing loop below
				// skips it.
				ChartsForBitmaps.Add("Axial AGC Ratios", CreatePathTypeAGCRatioChart(tab, "AxialPathAGCComparison", ChartType.Column, ePathType.Axial, 0, Dock.Top));
				windowWidth += 510d;
				if (TestManager.PathConfigurations.GetHalfSquarePaths().Count() > 0)
				{
					ChartsForBitmaps.Add("Half-Square", CreatePathTypeAGCRatioChart(tab, "HalfSquarePathAGCComparison", ChartType.Column, ePathType.HalfSquare, 0, Dock.Top));
					windowWidth += 510d;
				}
			}
			ChartsForBitmaps.Add("VOS Check", CreateVOSAGA10RatioChart(tab, "VOSAGA10Ratio", ChartType.Bar, 0, EVOSRatioType.Direct, Dock.Top, null, null));
			ChartsForBitmaps.Add("Performance", CreatePathPerformanceChart(tab, "PathPerformance", ChartType.Column, 0, Dock.Top));
			// The grouped sub-meter types (the four handled together in these switches) chart
			// their ratios with the direct-path selection; every other meter type uses the normal
			// selection over all paths.
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
					ChartsForBitmaps.Add("VOS Ratios", CreatePathVOSRatioChart(tab, "PathVOSAGA10Ratio", ChartType.Column, 0, EVOSRatioType.Direct, Dock.Top, null, null));
					ChartsForBitmaps.Add("Velocity Path Ratios", CreatePathVelocityRatioChart(tab, "VelocityRatios", ChartType.Column, 0, EVOSRatioType.Direct, Dock.Top, null, null));
					break;
				default:
					ChartsForBitmaps.Add("VOS Ratios", CreatePathVOSRatioChart(tab, "PathVOSAGA10Ratio", ChartType.Column, 0, EVOSRatioType.Normal, Dock.Top, null, null));
					ChartsForBitmaps.Add("Velocity Path Ratios", CreatePathVelocityRatioChart(tab, "VelocityRatios", ChartType.Column, 0, EVOSRatioType.Normal, Dock.Top, null, null));
					break;
			}
			// Counts four charts together: VOS check, performance, VOS ratios and velocity ratios.
			windowWidth += 2040d;
			if (TestManager.SubMeterType != eMeterType.QSonicAtom)
			{
				if (TestManager.PathConfigurations.GetSwirlPaths().Count() > 0)
				{
					if (TestManager.SubMeterType != eMeterType.QSonicPlus)
					{
						// Only the axial/swirl chart is stored. The half-square calls below pass
						// it as the target chart, so they add series to it instead of creating new
						// charts.
						SonicHealthCareChart profileChart = CreateProfileFactorChart(tab, EProfileType.AxialSwirl, "AxialSwirl", ChartType.Bar, 0, Dock.Top, EProfileType.AxialSwirl, null, null, null);
						ChartsForBitmaps.Add("Profile Factor", profileChart);
						windowWidth += 510d;
						if (TestManager.PathConfigurations.GetHalfSquarePaths().Count() > 0)
						{
							CreateProfileFactorChart(tab, EProfileType.AxialHalfsquare, "AxialHalfSquare", ChartType.Bar, 0, Dock.Top, EProfileType.AxialHalfsquare, profileChart, null, null);
							CreateProfileFactorChart(tab, EProfileType.SwirlHalfsquare, "SwirlHalfSquare", ChartType.Bar, 0, Dock.Top, EProfileType.SwirlHalfsquare, profileChart, null, null);
						}
					}
				}
				else if (TestManager.PathConfigurations.GetPathsByType(ePathType.Direct).Count() > 0)
				{
					SonicHealthCareChart profileChart = CreateProfileFactorChart(tab, EProfileType.AxialSwirl, "AxialSwirl", ChartType.Bar, 0, Dock.Top, EProfileType.AxialSwirl, null, null, null);
					ChartsForBitmaps.Add("Profile Factor", profileChart);
					windowWidth += 510d;
					if (TestManager.PathConfigurations.GetHalfSquarePaths().Count() > 0)
					{
						CreateProfileFactorChart(tab, EProfileType.AxialHalfsquare, "AxialHalfSquare", ChartType.Bar, 0, Dock.Top, EProfileType.AxialHalfsquare, profileChart, null, null);
						CreateProfileFactorChart(tab, EProfileType.SwirlHalfsquare, "SwirlHalfSquare", ChartType.Bar, 0, Dock.Top, EProfileType.SwirlHalfsquare, profileChart, null, null);
					}
				}
			}
			ChartsForBitmaps.Add("Asymmetry", CreateAsymmetryChart(tab, "Asymmetry", ChartType.Bar, 0, Dock.Top));
			// This check and the next use Meter.MeterType, while the earlier checks use
			// SubMeterType.
			if (TestManager.Meter.MeterType != eMeterType.QSonicAtom)
			{
				ChartsForBitmaps.Add("Swirl Angle", CreateSwirlAngleChart(tab, "SwirlAngle", ChartType.Bar, 0, Dock.Top));
			}
			if (TestManager.Meter.MeterType != eMeterType.QSonicAtom)
			{
				ChartsForBitmaps.Add("Peak-Skip", CreatePeakSkipTransitTimeChart(tab, "PeakSkipTransitTime", ChartType.Bar, 0, Dock.Top));
			}
			// The final 1530 covers asymmetry, swirl angle and peak-skip. It is added even when
			// the last two were skipped.
			windowWidth += 1530d;
			C1DockTabControl tabControl = new C1DockTabControl();
			tabControl.ShowSingleTab = false;
			tabControl.CanUserDock = false;
			tabControl.CanUserFloat = false;
			tabControl.CanUserHide = false;
			tabControl.CanUserSlide = false;
			tabControl.ShowHeader = false;
			tabControl.Items.Add(tab);
			foreach (DictionaryEntry entry in ChartsForBitmaps)
			{
				SonicHealthCareChart chart = entry.Value as SonicHealthCareChart;
				if (chart != null)
				{
					// A fixed size gives every exported image the same dimensions; the as-cast
					// skips null entries.
					chart.Height = 220d;
					chart.Width = 520d;
				}
			}
			C1DockControl dockControl = new C1DockControl();
			dockControl.Items.Add(tabControl);
			// MinWidth equals Width, so the window cannot shrink below the summed chart widths.
			mChartBitmapWindow = new Window { MinHeight = 220d, Height = 320d, MinWidth = windowWidth, Width = windowWidth, Content = dockControl };
			// Showing the window lays the charts out. BuildChartBitmapSource returns null for any
			// chart that still has no actual size.
			mChartBitmapWindow.Show();
		}

		/// <summary>
		/// Empties the chart map and the tab control. mChartTabs is left as is; Init replaces it
		/// itself.
		/// </summary>
		public void Clear()
		{
			Charts.Clear();
			DockTabControl.Items.Clear();
		}

		/// <summary>
		/// Asymmetry chart. Each result name becomes a label, paired by index with its sub-outcome
		/// and its value. For bars, the vertical-label template is used.
		/// </summary>
		public SonicHealthCareChart CreateAsymmetryChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			// Results and limits are looked up by this fixed key. The cast expects the entry to be
			// a multi-outcome test.
			HealthCareMultiOutcomeTest hct = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["Asymmetry_Test"];
			string template = seriesType == ChartType.Bar ? "YAxisVertAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("Asymmetry_Test");
			List<AxisAnnotation> annotations = hct.ResultNames.Select((t, i) => new AxisAnnotation { Text = t, Outcome = hct.SubOutcomes[i] }).ToList();
			double[] values = hct.CalculatedResults;
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("Asymmetry"), seriesType, string.Empty, TestManager.TestLimits["Asymmetry_Test"], chartLimit, values, annotations, template, hct.Outcome, false, row, dock, "Asymmetry_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "Asymmetry_Test";
			return chart;
		}

		/// <summary>
		/// AGC A-versus-B ratio chart, built the same way as the asymmetry chart but with no unit.
		/// </summary>
		public SonicHealthCareChart CreatePathAGCRatioChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			HealthCareMultiOutcomeTest hct = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["AGCRatioAvsB_Test"];
			List<AxisAnnotation> annotations = hct.ResultNames.Select((t, i) => new AxisAnnotation { Text = t, Outcome = hct.SubOutcomes[i] }).ToList();
			double[] values = hct.CalculatedResults;
			string template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("AGCRatioAvsB_Test");
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("AGCRatios"), seriesType, string.Empty, TestManager.TestLimits["AGCRatioAvsB_Test"], chartLimit, values, annotations, template, hct.Outcome, false, row, dock, "AGCRatioAvsB_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "AGCRatioAvsB_Test";
			return chart;
		}

		/// <summary>
		/// Elevated AGC level chart in dB. The loop builds the same index-paired labels as the
		/// Select used in the other builders.
		/// </summary>
		public SonicHealthCareChart CreatePathElevatedAGCChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			HealthCareMultiOutcomeTest test = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["AGCElevated_Level_Test"];
			List<AxisAnnotation> annotations = new List<AxisAnnotation>();
			for (int i = 0; i < test.ResultNames.Count(); i++)
			{
				AxisAnnotation annotation = new AxisAnnotation();
				annotation.Text = test.ResultNames[i];
				annotation.Outcome = test.SubOutcomes[i];
				annotations.Add(annotation);
			}
			double[] values = test.CalculatedResults;
			string template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisMultiLineAnnotationTemplateForColumnGraph";
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("AGCElevated_Level_Test");
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("ElevatedAGC"), seriesType, "dB", TestManager.TestLimits["AGCElevated_Level_Test"], chartLimit, values, annotations, template, test.Outcome, false, row, dock, "AGCElevated_Level_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "AGCElevated_Level_Test";
			return chart;
		}

		/// <summary>
		/// Performance chart that drops the first result entry. Example with four paths: results
		/// [r0, r1, r2, r3, r4] give values [r1..r4], labelled with ResultNames[1..4] and
		/// sub-outcomes [0..3], so each sub-outcome index is one below its name's index.
		/// </summary>
		public SonicHealthCareChart CreatePathPerformanceChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			HealthCareMultiOutcomeTest test = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["Performance_Test"];
			// Sized by path count, so a test that was not performed still shows that many zero
			// bars.
			double[] values = new double[mNumPaths];
			List<AxisAnnotation> annotations = new List<AxisAnnotation>();
			if (test.Outcome != EHealthcareTestOutcome.NotPerformed)
			{
				for (int i = 1; i < test.ResultNames.Length; i++)
				{
					annotations.Add(new AxisAnnotation { Text = test.ResultNames[i], Outcome = test.SubOutcomes[i - 1] });
				}
				double[] results = test.CalculatedResults;
				// Copies results.Length - 1 entries, so that count must not exceed mNumPaths.
				Array.Copy(results, 1, values, 0, results.Length - 1);
			}
			HealthCareLimits limits = TestManager.TestLimits["Performance_Test"];
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("Performance_Test");
			string template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("Performance"), seriesType, "%", limits, chartLimit, values, annotations, template, test.Outcome, false, row, dock, "Performance_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "Performance_Test";
			return chart;
		}

		/// <summary>
		/// AGC ratio chart for one path type. It returns null when the meter has no paths of that
		/// type, and both SetupChart and the bitmap sizing loop allow for that. The test key and
		/// the limits key are the same string, e.g. "AGCLevel_SwirlComparison_Test".
		/// </summary>
		public SonicHealthCareChart CreatePathTypeAGCRatioChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, ePathType pathType, int row, Dock dock = Dock.Top)
		{
			SonicHealthCareChart chart = null;
			if (TestManager.PathConfigurations.GetPathsByType(pathType).Count() > 0)
			{
				string pathTypeName = GetPathTypeString(pathType);
				string testName = string.Format("AGCLevel_{0}Comparison_Test", pathTypeName);
				HealthCareMultiOutcomeTest hct = (HealthCareMultiOutcomeTest)TestManager.Results.Tests[testName];
				HealthCareLimits limits = TestManager.TestLimits[GetTestLimitsNameFromPathType(pathType)];
				HealthCareDataModel.ChartLimit chartLimit = GetChartLimits(testName);
				string template;
				// Swirl column charts get the multi-line label template; other types use the usual
				// template for the series type.
				if (pathType == ePathType.Swirl && seriesType == ChartType.Column)
				{
					template = "XAxisMultiLineAnnotationTemplateForColumnGraph";
				}
				else
				{
					template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
				}
				// The title joins the localized path type name with the localized AGC ratios text.
				string title = mLanguage.GetText(pathTypeName) + " " + mLanguage.GetText("AGCRatios");
				List<AxisAnnotation> annotations = hct.ResultNames.Select((t, i) => new AxisAnnotation { Text = t, Outcome = hct.SubOutcomes[i] }).ToList();
				double[] values = hct.CalculatedResults;
				chart = chartTab.AddChart(TestManager.Meter, title, seriesType, hct.OutcomeUnit, limits, chartLimit, values, annotations, template, hct.Outcome, false, row, dock, testName, null, null, IssUtils.HealthCareChartType.Default);
				chart.Name = testName;
			}
			return chart;
		}

		/// <summary>
		/// Returns the suffix for a chart name. For the grouped sub-meter types, Direct gives
		/// "_Direct", Axial gives "_Axial" and All gives "_All". Normal gives an empty suffix, and
		/// so does every ratio type on other meters. UpdateOutcomes and UpdateTestChart use these
		/// suffixes to find charts and to strip the names back to test keys.
		/// </summary>
		private string GetChartName(EVOSRatioType ratiotype, eMeterType metertype)
		{
			string suffix = string.Empty;
			switch (metertype)
			{
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
					switch (ratiotype)
					{
						case EVOSRatioType.Direct:
							suffix = "_Direct";
							break;
						case EVOSRatioType.Axial:
							suffix = "_Axial";
							break;
						case EVOSRatioType.All:
							suffix = "_All";
							break;
					}
					break;
			}
			return suffix;
		}

		/// <summary>
		/// VOS path ratio chart. For the grouped sub-meter types it picks result indexes by ratio
		/// type; other meters chart every result.
		/// </summary>
		public SonicHealthCareChart CreatePathVOSRatioChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, EVOSRatioType vosratiotype, Dock dock = Dock.Top, SonicHealthCareChart friendChart = null, string friendName = null)
		{
			HealthCareMultiOutcomeTest hct = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["VOSRatio_Test"];
			double[] values;
			List<AxisAnnotation> annotations = new List<AxisAnnotation>();
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
				{
					List<int> pathIndexes = new List<int>();
					switch (vosratiotype)
					{
						case EVOSRatioType.All:
							// All shifts each path number by the total path count minus one. For
							// example, with 4 configured paths, path number 1 reads result index
							// 4.
							foreach (MeterPath path in TestManager.TestSubMeter.Paths)
							{
								pathIndexes.Add(path.PathNumber + TestManager.TestSubMeter.PathConfigurations.GetAllPaths().Count() - 1);
							}
							break;
						case EVOSRatioType.Direct:
							pathIndexes.AddRange(TestManager.TestSubMeter.PathConfigurations.GetPathsByType(ePathType.Direct));
							break;
						case EVOSRatioType.Axial:
							pathIndexes.AddRange(TestManager.TestSubMeter.PathConfigurations.GetAxialPaths());
							break;
						case EVOSRatioType.Normal:
							foreach (MeterPath path in TestManager.TestSubMeter.Paths)
							{
								pathIndexes.Add(path.PathNumber);
							}
							break;
					}
					// Labels come out in ascending result index, but the values below follow the
					// order of pathIndexes. The two line up when pathIndexes is sorted and has no
					// duplicates.
					for (int i = 0; i < hct.ResultNames.Length; i++)
					{
						if (pathIndexes.Contains(i))
						{
							annotations.Add(new AxisAnnotation { Text = hct.ResultNames[i], Outcome = hct.SubOutcomes[i] });
						}
					}
					List<double> selectedValues = new List<double>();
					foreach (int index in pathIndexes)
					{
						selectedValues.Add(hct.CalculatedResults[index]);
					}
					values = selectedValues.ToArray();
					break;
				}
				default:
					annotations = hct.ResultNames.Select((t, i) => new AxisAnnotation { Text = t, Outcome = hct.SubOutcomes[i] }).ToList();
					values = hct.CalculatedResults;
					break;
			}
			string nameSuffix = GetChartName(vosratiotype, TestManager.SubMeterType);
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("VOSRatio_Test");
			string template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			// Built as a ratio chart; friendChart and friendName pass straight through to
			// AddChart.
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("VOSPathRatios"), seriesType, hct.OutcomeUnit, TestManager.TestLimits["VOSRatio_Test"], chartLimit, values, annotations, template, hct.Outcome, false, row, dock, "VOSRatio_Test", friendChart, friendName, IssUtils.HealthCareChartType.Ratio);
			// The suffix keeps the variants apart in Charts, e.g. "VOSRatio_Test_All".
			chart.Name = "VOSRatio_Test" + nameSuffix;
			return chart;
		}

		/// <summary>
		/// Velocity ratio chart with one limit set per path, ordered by display number. The first
		/// set goes to AddChart and the rest are appended to chart.Limits. velocitypathtype only
		/// picks the name suffix; every result is charted.
		/// </summary>
		public SonicHealthCareChart CreatePathVelocityRatioChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, EVOSRatioType velocitypathtype, Dock dock = Dock.Top, SonicHealthCareChart friendChart = null, string friendName = null)
		{
			VelocityPathRatioTest hct = (VelocityPathRatioTest)TestManager.Results.Tests["VelocityPathRatio_Test"];
			List<AxisAnnotation> annotations = hct.ResultNames.Select((t, i) => new AxisAnnotation { Text = t, Outcome = hct.SubOutcomes[i] }).ToList();
			double[] values = hct.CalculatedResults;
			string nameSuffix = GetChartName(velocitypathtype, TestManager.SubMeterType);
			string template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			List<HealthCareLimits> pathLimits = BuildPathTypeLimits();
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("VelocityPathRatio_Test");
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("VelocityPathRatios"), seriesType, hct.OutcomeUnit, pathLimits[0], chartLimit, values, annotations, template, hct.Outcome, false, row, dock, "VelocityPathRatio_Test", friendChart, friendName, IssUtils.HealthCareChartType.Ratio);
			chart.Name = "VelocityPathRatio_Test" + nameSuffix;
			for (int i = 1; i < pathLimits.Count; i++)
			{
				chart.Limits.Add(pathLimits[i]);
			}
			// Pins the Y axis to the stored chart limit range.
			chart.View.AxisY.Min = chartLimit.Minimum;
			chart.View.AxisY.Max = chartLimit.Maximum;
			return chart;
		}

		/// <summary>
		/// Reverses labels and values together, so each label keeps its own value: [a, b, c]
		/// becomes [c, b, a] in both.
		/// </summary>
		public SonicHealthCareChart CreatePeakSkipTransitTimeChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			string template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			PeakSkipTransitTimeTest hct = (PeakSkipTransitTimeTest)TestManager.Results.Tests["PeakSkipTransitTime_Test"];
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("PeakSkipTransitTime_Test");
			List<AxisAnnotation> annotations = hct.ResultNames.Select((t, i) => new AxisAnnotation { Text = t, Outcome = hct.SubOutcomes[i] }).Reverse().ToList();
			double[] values = Enumerable.Reverse(hct.CalculatedResults).ToArray();
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("PeakSkip"), seriesType, hct.OutcomeUnit, TestManager.TestLimits["PeakSkipTransitTime_Test"], chartLimit, values, annotations, template, hct.Outcome, false, row, dock, "PeakSkipTransitTime_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "PeakSkipTransitTime_Test";
			return chart;
		}

		/// <summary>
		/// SNR chart in dB.
		/// </summary>
		public SonicHealthCareChart CreateSNRChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			HealthCareMultiOutcomeTest test = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["SNR_Test"];
			List<AxisAnnotation> annotations = new List<AxisAnnotation>();
			bool hasLongNames = false;
			for (int i = 0; i < test.ResultNames.Count(); i++)
			{
				annotations.Add(new AxisAnnotation { Outcome = test.SubOutcomes[i], Text = test.ResultNames[i] });
				// Any result name longer than four characters switches the whole chart to the
				// compact label template, overriding the bar or column choice. "A1" keeps the
				// normal template; "Path A1" does not.
				if (test.ResultNames[i].Length > 4)
				{
					hasLongNames = true;
				}
			}
			double[] values = test.CalculatedResults;
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("SNR_Test");
			string template = seriesType == ChartType.Bar ? "YAxisVertAnnotationTemplateForBarGraph" : "XAxisMultiLineAnnotationTemplateForColumnGraph";
			if (hasLongNames)
			{
				template = "MiniXAxisAnnotationTemplateForColumnGraph";
			}
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("SNR"), seriesType, "dB", TestManager.TestLimits["SNR_Test"], chartLimit, values, annotations, template, test.Outcome, false, row, dock, "SNR_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "SNR_Test";
			return chart;
		}

		/// <summary>
		/// Swirl angle chart that uses the test's own unit.
		/// </summary>
		public SonicHealthCareChart CreateSwirlAngleChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			SwirlAngleTest hct = (SwirlAngleTest)TestManager.Results.Tests["SwirlAngle_Test"];
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("SwirlAngle_Test");
			string template = seriesType == ChartType.Bar ? "YAxisVertAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			List<AxisAnnotation> annotations = hct.ResultNames.Select((t, i) => new AxisAnnotation { Text = t, Outcome = hct.SubOutcomes[i] }).ToList();
			double[] values = hct.CalculatedResults;
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("SwirlAngle"), seriesType, hct.OutcomeUnit, TestManager.TestLimits["SwirlAngle_Test"], chartLimit, values, annotations, template, hct.Outcome, false, row, dock, "SwirlAngle_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "SwirlAngle_Test";
			return chart;
		}

		/// <summary>
		/// Turbulence chart in percent, built by the stability tab.
		/// </summary>
		public SonicHealthCareChart CreateTurbulenceChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, Dock dock = Dock.Top)
		{
			HealthCareMultiOutcomeTest test = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["Turbulence_Test"];
			List<AxisAnnotation> annotations = new List<AxisAnnotation>();
			for (int i = 0; i < test.ResultNames.Length; i++)
			{
				annotations.Add(new AxisAnnotation { Text = test.ResultNames[i], Outcome = test.SubOutcomes[i] });
			}
			double[] values = test.CalculatedResults;
			HealthCareLimits limits = TestManager.TestLimits["Turbulence_Test"];
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("Turbulence_Test");
			string template = seriesType == ChartType.Bar ? "YAxisHorizAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("Turbulence"), seriesType, "%", limits, chartLimit, values, annotations, template, test.Outcome, false, row, dock, "Turbulence_Test", null, null, IssUtils.HealthCareChartType.Default);
			chart.Name = "Turbulence_Test";
			return chart;
		}

		/// <summary>
		/// VOS check chart: one value against the VOS_Test limits. For the grouped sub-meter types,
		/// Direct and Normal show result 0, All shows result 1, and Axial keeps the single zero
		/// from new double[1]. Other meters show result 0.
		/// </summary>
		public SonicHealthCareChart CreateVOSAGA10RatioChart(SonicHealthCareChartTab chartTab, string sSeriesName, ChartType seriesType, int row, EVOSRatioType type = EVOSRatioType.Direct, Dock dock = Dock.Top, SonicHealthCareChart friendChart = null, string friendName = null)
		{
			List<AxisAnnotation> annotations = new List<AxisAnnotation>();
			HealthCareMultiOutcomeTest test = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["VOS_Test"];
			double[] values;
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
					values = new double[1];
					switch (type)
					{
						case EVOSRatioType.Normal:
							values = new double[] { test.CalculatedResults[0] };
							// Normal adds a label here as well as the one added below, so that
							// chart has two labels for its one value.
							annotations.Add(new AxisAnnotation { Text = mLanguage.GetText("VOSCheck"), Outcome = test.Outcome });
							break;
						case EVOSRatioType.Direct:
							values = new double[] { test.CalculatedResults[0] };
							break;
						case EVOSRatioType.All:
							values = new double[] { test.CalculatedResults[1] };
							break;
					}
					break;
				default:
					values = new double[] { test.CalculatedResults[0] };
					break;
			}
			string nameSuffix = GetChartName(type, TestManager.SubMeterType);
			HealthCareLimits limits = TestManager.TestLimits["VOS_Test"];
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits("VOS_Test");
			// Added in every case. It is the only label except in the Normal case above.
			annotations.Add(new AxisAnnotation { Text = mLanguage.GetText("VOSCheck"), Outcome = test.Outcome });
			string template = seriesType == ChartType.Bar ? "YAxisVertAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			SonicHealthCareChart chart = chartTab.AddChart(TestManager.Meter, mLanguage.GetText("VOSCheck"), seriesType, string.Empty, limits, chartLimit, values, annotations, template, test.Outcome, false, row, dock, "VOS_Test", friendChart, friendName, IssUtils.HealthCareChartType.Ratio);
			// Gives "VOS_Test_Direct" and "VOS_Test_All" for the grouped types and plain
			// "VOS_Test" otherwise.
			chart.Name = "VOS_Test" + nameSuffix;
			return chart;
		}

		/// <summary>
		/// Starts the render pass. It picks index 1 if the first tab is selected and index 0
		/// otherwise, hooks that tab's LayoutUpdated and selects it. From there, dti_LayoutUpdated
		/// and the timer tick step through the tabs until the last one, when ChartsReady fires.
		/// </summary>
		public void EnsureChartsRendered()
		{
			int index = 0;
			if (DockTabControl.SelectedIndex == 0)
			{
				index = 1;
			}
			C1DockTabItem tabItem = (C1DockTabItem)DockTabControl.Items[index];
			tabItem.LayoutUpdated += dti_LayoutUpdated;
			DockTabControl.SelectedItem = tabItem;
		}

		/// <summary>
		/// Localized path type label for display. Unlike GetPathTypeString, its result must not be
		/// used to build test keys.
		/// </summary>
		public string GetLabelPathTypeString(ePathType pathType)
		{
			string label = string.Empty;
			switch (pathType)
			{
				case ePathType.Axial:
					label = mLanguage.GetText("Axial");
					break;
				case ePathType.HalfSquare:
					label = mLanguage.GetText("HalfSquare");
					break;
				case ePathType.Swirl:
					label = mLanguage.GetText("Swirl");
					break;
				case ePathType.Custom:
					label = mLanguage.GetText("Custom");
					break;
				case ePathType.Direct:
					label = mLanguage.GetText("Direct");
					break;
			}
			return label;
		}

		/// <summary>
		/// Fixed, unlocalized type name used to build test and limit keys. Unknown types give an
		/// empty string, which yields "AGCLevel_Comparison_Test".
		/// </summary>
		public string GetPathTypeString(ePathType pathType)
		{
			string name = string.Empty;
			switch (pathType)
			{
				case ePathType.Axial:
					name = "Axial";
					break;
				case ePathType.HalfSquare:
					name = "HalfSquare";
					break;
				case ePathType.Swirl:
					name = "Swirl";
					break;
				case ePathType.Custom:
					name = "Custom";
					break;
				case ePathType.Direct:
					name = "Direct";
					break;
			}
			return name;
		}

		/// <summary>
		/// Sets the control up for a test manager: clears existing charts, builds the default tabs
		/// and subscribes to the manager's events. It must run before any update, render or report
		/// method, since all of them read TestManager and Charts.
		/// </summary>
		public void Init(MasterTestManager tm, HealthCare_ProcessConditions hcpc, bool showWorking = false)
		{
			try
			{
				mWorkInProgress = new WorkingIndicator();
				mWorkInProgress.SetStatusText("Building Health Care Results Charts...");
				// The owner is the window that contains this control, so the indicator stays above
				// it.
				mWorkInProgress.Owner = (Window)IssUtils.FindVisualParent<Window>(this);
				mWorkInProgress.WindowTitle = tm.Meter.Name;
				mWorkInProgress.Show();
				Clear();
				mChartTabs = new List<SonicHealthCareChartTab>();
				TestManager = tm;
				// Removing before adding keeps a single handler when Init is called again with the
				// same manager.
				TestManager.NumGoodPathsChanged -= TestManager_BadPathDetected;
				TestManager.NumGoodPathsChanged += TestManager_BadPathDetected;
				// Lets bindings in the XAML see the test manager.
				DataContext = TestManager;
				mNumPaths = tm.NumPaths;
				mHealthCare_ProcessConditions = hcpc;
				// TestManager.Results and TestLimits must already hold each test the default tabs
				// chart, because the builders index and cast those entries directly.
				InitDefaultLayout();
				TestManager.DataCollectionComplete -= TestManager_DataCollectionComplete;
				TestManager.DataCollectionComplete += TestManager_DataCollectionComplete;
			}
			finally
			{
				// The indicator closes whether building succeeded or threw; an exception still
				// reaches the caller.
				if (mWorkInProgress != null)
				{
					mWorkInProgress.Close();
					mWorkInProgress = null;
				}
			}
		}

		/// <summary>
		/// Rebuilds the peak-skip and AGC ratio charts inside their existing tabs from the current
		/// results. A returned tab named "dontadd" means no matching chart was found, and that
		/// chart is not rebuilt.
		/// </summary>
		public void ReLoad()
		{
			SonicHealthCareChartTab peakSkipTab = ReLoadChartinHealthCare("PeakSkipTransitTime_Test");
			if (peakSkipTab.Name != "dontadd")
			{
				// Only the peak-skip rebuild is guarded. A failure there is logged, and the AGC
				// ratio rebuild still runs.
				try
				{
					SonicHealthCareChart peakSkipChart = CreatePeakSkipTransitTimeChart(peakSkipTab, "PeakSkipTransitTime", ChartType.Bar, 0, Dock.Top);
					// Removes the key before adding it back, because Hashtable.Add throws when the
					// key already exists.
					Charts.Remove(peakSkipChart.Name);
					Charts.Add(peakSkipChart.Name, peakSkipChart);
				}
				catch (Exception ex)
				{
					IssUtils.WriteException(ex, "");
				}
			}
			SonicHealthCareChartTab agcRatioTab = ReLoadChartinHealthCare("AGCRatioAvsB_Test");
			if (agcRatioTab.Name != "dontadd")
			{
				SonicHealthCareChart agcRatioChart = CreatePathAGCRatioChart(agcRatioTab, "AGCRatio", ChartType.Column, 1, Dock.Top);
				Charts.Remove(agcRatioChart.Name);
				Charts.Add(agcRatioChart.Name, agcRatioChart);
			}
		}

		/// <summary>
		/// Saves each live chart as a PNG named after its cleaned test name in the report's chart
		/// images folder, overwriting any file of that name. An empty test argument saves all
		/// charts; otherwise only the chart whose cleaned name equals it is saved.
		/// </summary>
		public void RenderCharts(string test = "")
		{
			string folder = GetChartImagesFolder();
			IssUtils.EnsureDirectoryExists(folder);
			// Reset on each call, so it lists only files written by this call. A chart whose save
			// fails is logged and left out.
			ChartBitmaps = new Hashtable();
			foreach (DictionaryEntry entry in Charts)
			{
				SonicHealthCareChart chart = entry.Value as SonicHealthCareChart;
				if (chart != null)
				{
					string testName = PrireRia.Utils.PathParsing.CleanUpHealthcareTestName(entry.Key.ToString());
					if (test == testName || test == string.Empty)
					{
						string fileName = folder + testName + ".png";
						try
						{
							using (FileStream stream = new FileStream(fileName, FileMode.Create))
							{
								SaveChartImage(chart, stream);
								IssUtils.AddToHashtable(ChartBitmaps, testName, fileName);
							}
						}
						catch (Exception ex)
						{
							IssUtils.WriteException(ex, "");
						}
					}
				}
			}
		}

		/// <summary>
		/// Exports a chart to PNG in memory with the chart library's exporter and decodes it.
		/// OnLoad reads the whole stream during creation. Returns null when the chart has no actual
		/// width or height yet.
		/// </summary>
		private static BitmapSource BuildChartBitmapSource(SonicHealthCareChart chart)
		{
			int height = (int)chart.ActualHeight;
			int width = (int)chart.ActualWidth;
			int stride = width * PixelFormats.Pbgra32.BitsPerPixel / 8;
			BitmapSource source = null;
			if (width != 0 && height != 0)
			{
				MemoryStream stream = new MemoryStream();
				C1.WPF.C1Chart.Extended.Export.SaveImage(chart, stream, C1.WPF.C1Chart.Extended.ImageFormat.Png);
				stream.Position = 0;
				source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
			}
			return source;
		}

		/// <summary>
		/// ConditionalAttribute removes calls to this method unless DEBUG is defined, so only debug
		/// builds write these files.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void DebugShowBitmap(BitmapSource bs)
		{
			using (System.Drawing.Bitmap bitmap = PrireRia.Utils.ImagingUtils.GetBitmap(bs))
			{
				string fileName = "C:\\Documents and Settings\\someuser\\ExampleCorp\\SonicSceens_2011\\ChartBitmaps\\" + string.Format("ChartBitmap_{0:MM_dd_yy_hh_mm_ss_ff}.bmp", DateTime.Now);
				bitmap.Save(fileName);
			}
		}

		/// <summary>
		/// Maps a profile pair to its test key, which is also used as the chart name and the limits
		/// key. Any other profile type gives an empty string.
		/// </summary>
		private static string GetProfileFactorTestNameByProfileType(EProfileType profType)
		{
			string testName = string.Empty;
			switch (profType)
			{
				case EProfileType.AxialSwirl:
					testName = "ProfileFactor_Axial_Swirl_Test";
					break;
				case EProfileType.AxialHalfsquare:
					testName = "ProfileFactor_Axial_HalfSquare_Test";
					break;
				case EProfileType.SwirlHalfsquare:
					testName = "ProfileFactor_Swirl_HalfSquare_Test";
					break;
				case EProfileType.SwirlAxial:
					testName = "ProfileFactor_Swirl_Axial_Test";
					break;
			}
			return testName;
		}

		/// <summary>
		/// Renders the chart's parent grid to PNG at 96 DPI with the switch buttons hidden and each
		/// image in the grid collapsed, then restores both. The height adds the button panel's
		/// height to the chart's, because Hidden keeps the panel's space in the layout.
		/// </summary>
		private static void SaveChartImage(SonicHealthCareChart chart, Stream stream)
		{
			Grid chartParent = (Grid)IssUtils.FindVisualParent<Grid>(chart);
			ShowChartSwitchButtons(chartParent, false);
			foreach (System.Windows.Controls.Image image in IssUtils.FindVisualChildren<System.Windows.Controls.Image>(chartParent, false))
			{
				image.Visibility = Visibility.Collapsed;
			}
			StackPanel buttonPanel = IssUtils.FindVisualChildByName(chartParent, "pnlChartButtons") as StackPanel;
			int width = (int)chart.ActualWidth;
			int height;
			if (buttonPanel != null)
			{
				height = (int)chart.ActualHeight + (int)buttonPanel.ActualHeight;
			}
			else
			{
				height = (int)chart.ActualHeight;
			}
			RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96d, 96d, PixelFormats.Pbgra32);
			bitmap.Render(chartParent);
			PngBitmapEncoder encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmap));
			encoder.Save(stream);
			foreach (System.Windows.Controls.Image image in IssUtils.FindVisualChildren<System.Windows.Controls.Image>(chartParent, false))
			{
				image.Visibility = Visibility.Visible;
			}
			ShowChartSwitchButtons(chartParent, true);
		}

		/// <summary>
		/// Uses Hidden rather than Collapsed, so toggling the panel does not change the grid layout
		/// between capture and restore.
		/// </summary>
		private static void ShowChartSwitchButtons(Grid chartParent, bool show)
		{
			StackPanel buttonPanel = (StackPanel)IssUtils.FindVisualChildByName(chartParent, "pnlChartButtons");
			if (buttonPanel != null)
			{
				buttonPanel.Visibility = show ? Visibility.Visible : Visibility.Hidden;
			}
		}

		/// <summary>
		/// AGC tab. rows holds the row for each group and starts at zero. When there are
		/// half-square paths, swirl and direct move to row 1, and row 0 is left for the axial and
		/// half-square charts; axial docks left.
		/// </summary>
		private void BuildDefaultAGCTab()
		{
			SonicHealthCareChart chart;
			SonicHealthCareChartTab tab = new SonicHealthCareChartTab(mLanguage.GetText("AGC"));
			mChartTabs.Add(tab);
			DockTabControl.Items.Add(tab);
			DockTabControl.SelectedItem = tab;
			int[] rows = new int[3];
			if (TestManager.PathConfigurations.GetHalfSquarePaths().Count() > 0)
			{
				rows[0] = 1;
			}
			if (TestManager.PathConfigurations.GetSwirlPaths().Count() > 0)
			{
				chart = CreatePathTypeAGCRatioChart(tab, "SwirlPathAGCComparison", ChartType.Column, ePathType.Swirl, rows[0], Dock.Top);
				SetupChart(chart);
			}
			if (TestManager.PathConfigurations.GetPathsByType(ePathType.Direct).Count() > 0)
			{
				chart = CreatePathTypeAGCRatioChart(tab, "DirectPathAGCComparison", ChartType.Column, ePathType.Direct, rows[0], Dock.Top);
				SetupChart(chart);
			}
			// The axial chart is skipped for one sub-meter type even when axial paths exist.
			if (TestManager.PathConfigurations.GetAxialPaths().Count() > 0 && TestManager.SubMeterType != eMeterType.QSonicPlusS)
			{
				chart = CreatePathTypeAGCRatioChart(tab, "AxialPathAGCComparison", ChartType.Column, ePathType.Axial, rows[1], Dock.Left);
				SetupChart(chart);
			}
			if (TestManager.PathConfigurations.GetHalfSquarePaths().Count() > 0)
			{
				chart = CreatePathTypeAGCRatioChart(tab, "HalfSquarePathAGCComparison", ChartType.Column, ePathType.HalfSquare, rows[2], Dock.Top);
				SetupChart(chart);
			}
		}

		/// <summary>
		/// Flow profile tab: profile factor charts chosen by meter type, then asymmetry and, except
		/// for one meter type, swirl angle in row 1. The tab is kept in mProfileTab because the
		/// layout pass and CreateProfileFactor use it directly.
		/// </summary>
		private void BuildDefaultProfileFactorTab()
		{
			string header = mLanguage.GetText("FlowProfile");
			mProfileTab = new SonicHealthCareChartTab(header);
			mChartTabs.Add(mProfileTab);
			DockTabControl.Items.Add(mProfileTab);
			DockTabControl.SelectedItem = mProfileTab;
			SonicHealthCareChart chart = null;
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicPlus:
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicPlusS:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
					CreateProfileFactor(EProfileType.DirectAxial, EProfileType.AxialDirect, mLanguage.GetText("DirectAxialSlash"));
					break;
				case eMeterType.QSonicAtom:
					break;
				case eMeterType.CheckSonic:
					break;
				default:
					if (TestManager.PathConfigurations.GetSwirlPaths().Count() > 0)
					{
						CreateProfileFactor(EProfileType.AxialSwirl, EProfileType.SwirlAxial, mLanguage.GetText("AxialSwirlSlash"));
					}
					break;
			}
			chart = CreateAsymmetryChart(mProfileTab, mLanguage.GetText("Asymmetry"), ChartType.Bar, 1, Dock.Left);
			SetupChart(chart);
			if (TestManager.SubMeterType != eMeterType.QSonicAtom)
			{
				chart = CreateSwirlAngleChart(mProfileTab, "SwirlAngle", ChartType.Bar, 1, Dock.Top);
				SetupChart(chart);
			}
		}

		/// <summary>
		/// Registers a chart in Charts under its name and hooks chart_Loaded exactly once. A null
		/// chart from a path-type builder is skipped.
		/// </summary>
		private void SetupChart(SonicHealthCareChart chart)
		{
			if (chart != null)
			{
				Charts.Add(chart.Name, chart);
				chart.Loaded -= chart_Loaded;
				chart.Loaded += chart_Loaded;
			}
		}

		/// <summary>
		/// Builds two profile charts in the same row of mProfileTab; the second is linked to the
		/// first as its friend chart under the given label. Their profile types are fixed to
		/// axial/swirl and swirl/axial, with the direct/axial names as labels. While this tab is
		/// selected, the layout pass swaps the two charts' visibility back and forth.
		/// </summary>
		private void CreateProfileFactor(EProfileType profiletype1, EProfileType profiletype2, string label)
		{
			SonicHealthCareChart axialSwirlChart = CreateProfileFactorChart(mProfileTab, EProfileType.AxialSwirl, "AxialSwirl", ChartType.Bar, 0, Dock.Top, EProfileType.DirectAxial, null, null, null);
			SetupChart(axialSwirlChart);
			SonicHealthCareChart swirlAxialChart = CreateProfileFactorChart(mProfileTab, EProfileType.SwirlAxial, "SwirlAxial", ChartType.Bar, 0, Dock.Left, EProfileType.AxialDirect, null, axialSwirlChart, label);
			SetupChart(swirlAxialChart);
		}

		/// <summary>
		/// SNR tab: elevated AGC docked left and SNR on row 0, with the A-versus-B AGC ratio on row
		/// 1.
		/// </summary>
		private void BuildDefaultSNRTab()
		{
			SonicHealthCareChartTab tab = new SonicHealthCareChartTab(mLanguage.GetText("SNR"));
			mChartTabs.Add(tab);
			DockTabControl.Items.Add(tab);
			DockTabControl.SelectedItem = tab;
			SonicHealthCareChart chart = CreatePathElevatedAGCChart(tab, "AGCLevel", ChartType.Column, 0, Dock.Left);
			SetupChart(chart);
			chart = CreateSNRChart(tab, mLanguage.GetText("SNR"), ChartType.Column, 0, Dock.Top);
			SetupChart(chart);
			chart = CreatePathAGCRatioChart(tab, "AGCRatio", ChartType.Column, 1, Dock.Top);
			SetupChart(chart);
		}

		/// <summary>
		/// Stability tab: peak-skip except for two meter types, then turbulence on row 1.
		/// </summary>
		private void BuildDefaultStabilityTag()
		{
			SonicHealthCareChartTab tab = new SonicHealthCareChartTab(mLanguage.GetText("Stability"));
			mChartTabs.Add(tab);
			DockTabControl.Items.Add(tab);
			DockTabControl.SelectedItem = tab;
			SonicHealthCareChart chart;
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicAtom:
					break;
				case eMeterType.CheckSonic:
					break;
				default:
					chart = CreatePeakSkipTransitTimeChart(tab, "PeakSkipTransitTime", ChartType.Bar, 0, Dock.Top);
					SetupChart(chart);
					break;
			}
			chart = CreateTurbulenceChart(tab, mLanguage.GetText("Turbulence"), ChartType.Column, 1, Dock.Top);
			SetupChart(chart);
		}

		/// <summary>
		/// Velocity and performance tab. For the grouped sub-meter types, the VOS check is built
		/// twice, for direct paths and for all paths, in one slot with a context menu to switch
		/// between them. Other meters get one normal VOS chart.
		/// </summary>
		private void BuildDefaultVelocityPerformanceTab()
		{
			SonicHealthCareChart chart, allPathsChart, otherChart;
			SonicHealthCareChartTab tab = new SonicHealthCareChartTab(mLanguage.GetText("VelAndPerformance"));
			mChartTabs.Add(tab);
			DockTabControl.Items.Add(tab);
			DockTabControl.SelectedItem = tab;
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
					// Two charts with the same base name would clash in Charts; the "_Direct" and
					// "_All" suffixes keep them apart.
					chart = CreateVOSAGA10RatioChart(tab, "VOSAGA10Ratio", ChartType.Bar, 0, EVOSRatioType.Direct, Dock.Left, null, null);
					if (chart != null)
					{
						chart.LabelName = "Direct Paths";
						contextchartlist.Add(chart);
						SetupChart(chart);
						// The friend link ties the all-paths chart to the direct chart. Both join
						// contextchartlist, so each gets a menu entry for the other.
						otherChart = CreateVOSAGA10RatioChart(tab, "VOSAllAGA10Ratio", ChartType.Bar, 0, EVOSRatioType.All, Dock.Left, chart, chart.Name);
						otherChart.LabelName = "All Paths";
						contextchartlist.Add(otherChart);
						SetupChart(otherChart);
					}
					break;
				default:
					chart = CreateVOSAGA10RatioChart(tab, "VOSAGA10Ratio", ChartType.Bar, 0, EVOSRatioType.Normal, Dock.Left, null, null);
					SetupChart(chart);
					break;
			}
			chart = CreatePathPerformanceChart(tab, "PathPerformance", ChartType.Column, 0, Dock.Top);
			SetupChart(chart);
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
					allPathsChart = CreatePathVOSRatioChart(tab, "AllPathVOSAGA10Ratio", ChartType.Column, 1, EVOSRatioType.All, Dock.Left, null, null);
					SetupChart(allPathsChart);
					break;
				default:
					chart = CreatePathVOSRatioChart(tab, "PathVOSAGA10Ratio", ChartType.Column, 1, EVOSRatioType.Normal, Dock.Left, null, null);
					SetupChart(chart);
					break;
			}
			switch (TestManager.SubMeterType)
			{
				case eMeterType.QSonicMax:
				case eMeterType.QSonicMaxL:
				case eMeterType.QSonicMaxS:
				case eMeterType.QSonicMaxX:
					// The grouped types chart velocity ratios with the Normal selection and other
					// meters with All. Since only the name suffix depends on that choice, both
					// come out as plain "VelocityPathRatio_Test".
					chart = CreatePathVelocityRatioChart(tab, "VelocityRatios", ChartType.Column, 1, EVOSRatioType.Normal, Dock.Top, null, null);
					SetupChart(chart);
					break;
				default:
					otherChart = CreatePathVelocityRatioChart(tab, "AllVelocityRatios", ChartType.Column, 1, EVOSRatioType.All, Dock.Top, null, null);
					SetupChart(otherChart);
					break;
			}
		}

		/// <summary>
		/// Gives one velocity ratio limit set per path, placed at the path's display number and
		/// looked up as "VelocityPathRatio_{type}_Test" with the language-aware type name. Display
		/// numbers must run from 0 to the path count minus 1. Example: three paths with display
		/// numbers 2, 0 and 1 fill slots 2, 0 and 1 in that order.
		/// </summary>
		private List<HealthCareLimits> BuildPathTypeLimits()
		{
			HealthCareLimits[] limits = new HealthCareLimits[TestManager.PathConfigurations.Paths.Count];
			for (int i = 0; i < limits.Length; i++)
			{
				int displayNumber = TestManager.PathConfigurations.Paths[i].DisplayNumber;
				string pathTypeName = PrireRia.Meters.PathConfigurations.GetPathTypeString(TestManager.PathConfigurations.GetPathType(i), mLanguage);
				limits[displayNumber] = TestManager.TestLimits[string.Format("VelocityPathRatio_{0}_Test", pathTypeName)];
			}
			return limits.ToList();
		}

		/// <summary>
		/// Builds a profile factor chart from the ProfileFactor_Test results or, when chart is
		/// given, adds a series to it. For the grouped sub-meter types, the entry is found by
		/// LabelName, with "/" removed from result names before comparing, so "Direct/Axial"
		/// matches DirectAxial. For other meters, labels match sSeriesName and the value matches
		/// profType. Limits and chart limits come from the per-pair test key.
		/// </summary>
		private SonicHealthCareChart CreateProfileFactorChart(SonicHealthCareChartTab chartTab, EProfileType profType, string sSeriesName, ChartType seriesType, int row, Dock dock, EProfileType LabelName, SonicHealthCareChart chart = null, SonicHealthCareChart friendChart = null, string friendName = null)
		{
			HealthCareMultiOutcomeTest hct = (HealthCareMultiOutcomeTest)TestManager.Results.Tests["ProfileFactor_Test"];
			List<AxisAnnotation> annotations = new List<AxisAnnotation>();
			string template = seriesType == ChartType.Bar ? "YAxisVertAnnotationTemplateForBarGraph" : "XAxisAnnotationTemplateForColumnGraph";
			string title = mLanguage.GetText("ProfileFactor");
			string testName = GetProfileFactorTestNameByProfileType(profType);
			// Stays a single zero when the results are null or the index is past their end.
			double[] values = new double[1];
			eMeterType subMeterType = TestManager.SubMeterType;
			if (subMeterType == eMeterType.QSonicPlus || subMeterType == eMeterType.QSonicMax || subMeterType == eMeterType.QSonicMaxL || subMeterType == eMeterType.QSonicPlusS || subMeterType == eMeterType.QSonicMaxS || subMeterType == eMeterType.QSonicMaxX)
			{
				int index = 0;
				// Stops at the first name that matches once its slashes are removed.
				for (; index < hct.ResultNames.Length; index++)
				{
					if (hct.ResultNames[index].Replace("/", string.Empty) == LabelName.ToString())
					{
						break;
					}
				}
				annotations.Add(new AxisAnnotation { Text = hct.ResultNames[index], Outcome = hct.SubOutcomes[index] });
				if (hct.CalculatedResults != null && index < hct.CalculatedResults.Length)
				{
					values = new double[] { hct.CalculatedResults[index] };
				}
			}
			else
			{
				annotations = hct.ResultNames
					.Select((t, i) => new { Name = t, Index = i })
					.Where(result => result.Name.Replace("/", string.Empty) == sSeriesName)
					.Select(result => new AxisAnnotation { Text = result.Name, Outcome = hct.SubOutcomes[result.Index] })
					.ToList();
				int index = 0;
				for (; index < hct.ResultNames.Length; index++)
				{
					if (hct.ResultNames[index].Replace("/", string.Empty) == profType.ToString())
					{
						break;
					}
				}
				if (hct.CalculatedResults != null && index < hct.CalculatedResults.Length)
				{
					values = new double[] { hct.CalculatedResults[index] };
				}
			}
			HealthCareDataModel.ChartLimit chartLimit = GetChartLimits(testName);
			if (chart == null)
			{
				chart = chartTab.AddChart(TestManager.Meter, title, seriesType, string.Empty, GetProfileFactorLimits(profType), chartLimit, values, annotations, template, hct.Outcome, false, row, dock, testName, friendChart, friendName, IssUtils.HealthCareChartType.Default);
				chart.Name = testName;
			}
			else
			{
				chart.AddSeries(TestManager.Meter, seriesType, GetProfileFactorLimits(profType), chartLimit, values, annotations, template, null);
				// When the axial/swirl series is added to an existing chart, that chart's limit
				// lines are hidden and limit drawing is turned off.
				if (profType == EProfileType.AxialSwirl)
				{
					chart.ShowLimits(false);
					chart.drawlimits = false;
				}
			}
			// Limits are never drawn for this meter type.
			if (TestManager.SubMeterType == eMeterType.CheckSonic)
			{
				chart.ShowLimits(false);
				chart.drawlimits = false;
			}
			return chart;
		}

		/// <summary>
		/// Ensures the report folder ends in a backslash and appends "ChartImages\", so "Reports"
		/// becomes "Reports\ChartImages\".
		/// </summary>
		private string GetChartImagesFolder()
		{
			string folder = TabHealthCare.ReportFolder;
			IssUtils.EnsureLastChar(ref folder, '\\');
			folder += "ChartImages\\";
			return folder;
		}

		/// <summary>
		/// Prefers the row for this chart and the current meter's name, and otherwise takes the
		/// first row for the chart name alone. First throws InvalidOperationException when no row
		/// has that chart name.
		/// </summary>
		private HealthCareDataModel.ChartLimit GetChartLimits(string chartName)
		{
			HealthCareDataModel.ChartLimit chartLimit;
			if (_mce.ChartLimits.Count(cl => cl.ChartName == chartName && cl.Meter == TestManager.Meter.Name) > 0)
			{
				chartLimit = _mce.ChartLimits.First(cl => cl.ChartName == chartName && cl.Meter == TestManager.Meter.Name);
			}
			else
			{
				chartLimit = _mce.ChartLimits.First(cl => cl.ChartName == chartName);
			}
			return chartLimit;
		}

		private HealthCareLimits GetProfileFactorLimits(EProfileType profType)
		{
			return TestManager.TestLimits[GetProfileFactorTestNameByProfileType(profType)];
		}

		/// <summary>
		/// Uses the same format as the test key in CreatePathTypeAGCRatioChart, so a result and its
		/// limits share one name.
		/// </summary>
		private string GetTestLimitsNameFromPathType(ePathType pathType)
		{
			string pathTypeName = GetPathTypeString(pathType);
			return string.Format("AGCLevel_{0}Comparison_Test", pathTypeName);
		}

		/// <summary>
		/// Drops both test manager subscriptions so the manager stops calling into this control
		/// after it is unloaded. Loaded rehooks only the bad-path handler; Init rehooks both.
		/// </summary>
		public void HealthCare_Results_Unloaded(object sender, RoutedEventArgs e)
		{
			try
			{
				if (TestManager != null)
				{
					TestManager.DataCollectionComplete -= TestManager_DataCollectionComplete;
					TestManager.NumGoodPathsChanged -= TestManager_BadPathDetected;
				}
			}
			catch (Exception ex)
			{
				IssUtils.WriteException(ex, "");
			}
		}

		/// <summary>
		/// The order here sets the order the render pass walks: velocity/performance, flow profile,
		/// SNR, AGC, stability. Each builder selects its own tab as it goes, so the first tab is
		/// selected again at the end, and each tab is then invalidated and laid out.
		/// </summary>
		private void InitDefaultLayout()
		{
			BuildDefaultVelocityPerformanceTab();
			BuildDefaultProfileFactorTab();
			BuildDefaultSNRTab();
			BuildDefaultAGCTab();
			BuildDefaultStabilityTag();
			DockTabControl.SelectedItem = (C1.WPF.C1TabItem)DockTabControl.Items[0];
			foreach (SonicHealthCareChartTab tab in mChartTabs)
			{
				tab.InvalidateVisual();
				tab.UpdateLayout();
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread, so the work is posted to the UI dispatcher.
		/// </summary>
		private void LayoutUpdateTimer_Tick(object o)
		{
			Dispatcher.BeginInvoke(new Action(_LayoutUpdateTime_Tick));
		}

		/// <summary>
		/// Finds a tab holding a chart whose name contains chartname, removes that chart from the
		/// tab's list and removes its dock tab control from the enclosing dock group. Returns a new
		/// tab named "dontadd" when nothing matches; if several tabs match, the last one wins.
		/// </summary>
		private SonicHealthCareChartTab ReLoadChartinHealthCare(string chartname)
		{
			SonicHealthCareChartTab foundTab = new SonicHealthCareChartTab("dontadd");
			foreach (object item in DockTabControl.Items)
			{
				// An exact type check, so subclasses of the tab type are skipped.
				if (item.GetType() == typeof(SonicHealthCareChartTab))
				{
					SonicHealthCareChartTab tab = (SonicHealthCareChartTab)item;
					foreach (SonicHealthCareChart chart in tab.Charts)
					{
						if (chart.Name.Contains(chartname))
						{
							foundTab = tab;
							// Every path after this removal leaves the inner foreach at once, so
							// the changed list is never enumerated again.
							tab.Charts.Remove(chart);
							FrameworkElement chartElement = IssUtils.FindLogicalChildByName(foundTab, chartname);
							DependencyObject tabControl = IssUtils.FindLogicalParent<C1DockTabControl>(chartElement);
							DependencyObject dockGroup = IssUtils.FindLogicalParent<C1DockGroup>(chartElement);
							// With no dock tab control above the chart, the chart is only dropped
							// from the tab's list.
							if (tabControl == null)
							{
								break;
							}
							((C1DockGroup)dockGroup).Items.Remove(tabControl);
							break;
						}
					}
				}
			}
			return foundTab;
		}

		/// <summary>
		/// Starting point for UpdateOutcomes, which then folds each test's outcome into its tab.
		/// </summary>
		private void SetAllTabsToPassedStatus()
		{
			foreach (SonicHealthCareChartTab tab in mChartTabs)
			{
				tab.HealthCareOutcome = EHealthcareTestOutcome.PASSED;
			}
		}

		/// <summary>
		/// Adds one entry to the chart's context menu for each chart in the list, including the
		/// chart itself. The header is the label, and the tag holds the target name and the current
		/// name. An entry whose header is already in the menu is skipped, so repeated Loaded events
		/// don't add it twice.
		/// </summary>
		private void SetupContextMenus(SonicHealthCareChart chart, IEnumerable<SonicHealthCareChart> chartlist)
		{
			foreach (SonicHealthCareChart otherChart in chartlist)
			{
				PrireRia.Parm.UnitType tag = new PrireRia.Parm.UnitType { Name = otherChart.Name, Value = chart.Name };
				MenuItem menuItem = new MenuItem { Header = otherChart.LabelName, Tag = tag };
				menuItem.Click += changechart_Click;
				bool addItem = true;
				foreach (object existingItem in chart.ContextMenu.Items)
				{
					if (((MenuItem)existingItem).Header == menuItem.Header)
					{
						addItem = false;
					}
				}
				if (addItem)
				{
					chart.ContextMenu.Items.Add(menuItem);
				}
			}
		}

		public void TestManager_BadPathDetected(object sender, object data)
		{
		}

		/// <summary>
		/// Called when the test manager finishes collecting data. Re-runs the tests on the UI
		/// thread with the configured restriction count. On success it stores the results and
		/// refreshes the charts; on failure it closes the enclosing window.
		/// </summary>
		public void TestManager_DataCollectionComplete()
		{
			// Read on the calling thread before dispatching. int.Parse throws if the setting is
			// missing or is not an integer.
			int numRestrictedValues = int.Parse(ConfigurationManager.AppSettings["RestrictDynamicHCCalcValues"]);
			Dispatcher.BeginInvoke(new Action(() =>
			{
				try
				{
					if (TabHealthCare.ExecuteTests(numRestrictedValues, false))
					{
						mLastResults = TestManager.Results;
						if (mReInitialize)
						{
							mReInitialize = false;
							ReLoad();
						}
						else
						{
							UpdateOutcomes();
						}
					}
					else
					{
						((SonicWindow)IssUtils.FindParent<SonicWindow>(this)).Close();
					}
				}
				catch (Exception ex)
				{
					// Post-increment means counts 0 to 4 are logged, so five exceptions reach the
					// log. Each later one writes only the debug note.
					if (mNumUpdateExceptions++ < 5)
					{
						IssUtils.WriteException(ex, "");
					}
					else
					{
						IssUtils.WriteDebug("Too many exceptions in TestManager_DataCollectionComplete.TestManager_DataCollectionComplete. Stopping writing these to log.");
					}
				}
			}));
		}

		/// <summary>
		/// Recomputes each tab's status and refreshes chart values. Each row maps a test key to the
		/// localized header of the tab that shows it. Tabs are found by header text, so these keys
		/// must match the ones used when the tabs were built.
		/// </summary>
		private void UpdateOutcomes()
		{
			try
			{
				string[,] testTabs = new string[,]
				{
					{ "AGCElevated_Level_Test", mLanguage.GetText("SNR") },
					{ "SNR_Test", mLanguage.GetText("SNR") },
					{ "AGCRatioAvsB_Test", mLanguage.GetText("SNR") },
					{ "AGCLevel_SwirlComparison_Test", mLanguage.GetText("AGC") },
					{ "AGCLevel_DirectComparison_Test", mLanguage.GetText("AGC") },
					{ "AGCLevel_AxialComparison_Test", mLanguage.GetText("AGC") },
					{ "AGCLevel_HalfSquareComparison_Test", mLanguage.GetText("AGC") },
					{ "VOS_Test", mLanguage.GetText("VelAndPerformance") },
					{ "Performance_Test", mLanguage.GetText("VelAndPerformance") },
					{ "VOSRatio_Test", mLanguage.GetText("VelAndPerformance") },
					{ "VelocityPathRatio_Test", mLanguage.GetText("VelAndPerformance") },
					{ "ProfileFactor_Axial_Swirl_Test", mLanguage.GetText("FlowProfile") },
					{ "ProfileFactor_Swirl_Axial_Test", mLanguage.GetText("FlowProfile") },
					{ "Asymmetry_Test", mLanguage.GetText("FlowProfile") },
					{ "SwirlAngle_Test", mLanguage.GetText("FlowProfile") },
					{ "PeakSkipTransitTime_Test", mLanguage.GetText("Stability") },
					{ "Turbulence_Test", mLanguage.GetText("Stability") }
				};
				// Tabs start at PASSED, and each mapped test's outcome is folded in with
				// TestResults.UpdateOutcome.
				SetAllTabsToPassedStatus();
				for (int i = 0; i < testTabs.GetLength(0); i++)
				{
					string testName = testTabs[i, 0];
					string tabHeader = testTabs[i, 1];
					SonicHealthCareChartTab tab = mChartTabs.Find(t => ((StatusTabItemHeader)t.Header).HeaderText == tabHeader);
					if (tab != null)
					{
						HealthCareTest test = null;
						// Both profile factor rows read the shared ProfileFactor_Test result,
						// while their charts are found under their own names.
						if (testName.StartsWith("ProfileFactor"))
						{
							test = (HealthCareTest)mLastResults.Tests["ProfileFactor_Test"];
						}
						else if (mLastResults.Tests.Contains(testName))
						{
							test = (HealthCareTest)mLastResults.Tests[testName];
						}
						if (test != null)
						{
							tab.HealthCareOutcome = TestResults.UpdateOutcome(test.Outcome, tab.HealthCareOutcome);
							// Falls back to the suffixed names used for the grouped sub-meter
							// types. Both variants may exist, and both are updated.
							if (Charts.ContainsKey(testName))
							{
								UpdateTestChart(testName);
							}
							else
							{
								string directName = testName + "_Direct";
								if (Charts.ContainsKey(directName))
								{
									UpdateTestChart(directName);
								}
								string allName = testName + "_All";
								if (Charts.ContainsKey(allName))
								{
									UpdateTestChart(allName);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				IssUtils.WriteException(ex, "");
			}
		}

		/// <summary>
		/// Returns the test limit unchanged. Sets updatelimits when the test limit differs from the
		/// chart's value after rounding to four decimals, or when exactly one of the two is NaN;
		/// when both are NaN the flag is left alone. Example: 1.00004 and 1.00001 both round to 1.0
		/// and leave the flag alone, while 1.0 against 1.1 sets it.
		/// </summary>
		private double GetLimitValues(double limitvalue, double testlimit)
		{
			bool limitIsNaN = double.IsNaN(limitvalue);
			bool testIsNaN = double.IsNaN(testlimit);
			if (!limitIsNaN || !testIsNaN)
			{
				if (Math.Round(limitvalue, 4) != Math.Round(testlimit, 4))
				{
					updatelimits = true;
				}
				else if (limitIsNaN && !testIsNaN || !limitIsNaN && testIsNaN)
				{
					updatelimits = true;
				}
			}
			return testlimit;
		}

		/// <summary>
		/// Refreshes one chart from mLastResults. It first syncs each named limit set with
		/// TestManager.TestLimits and redraws the limit lines when a set changed, then pushes
		/// outcomes and values. Does nothing while BuildingReport is set.
		/// </summary>
		private void UpdateTestChart(string testName)
		{
			if (!BuildingReport)
			{
				string resultName = testName;
				// "_Direct" is stripped only as a suffix and "_All" wherever it appears, so
				// "VOS_Test_All" reads the VOS_Test result.
				if (resultName.EndsWith("_Direct"))
				{
					resultName = resultName.Replace("_Direct", string.Empty);
				}
				HealthCareTest test = (HealthCareTest)mLastResults.Tests[resultName.Replace("_All", string.Empty)];
				// Profile factor keys fall back to the shared result.
				if (test == null && testName.StartsWith("ProfileFactor"))
				{
					test = (HealthCareTest)mLastResults.Tests["ProfileFactor_Test"];
				}
				SonicHealthCareChart chart = Charts[testName] as SonicHealthCareChart;
				if (chart != null)
				{
					if (chart.Limits.Count > 0)
					{
						for (int i = 0; i < chart.Limits.Count; i++)
						{
							// Reset for each limit set, so a change in one set doesn't force a
							// redraw for the sets after it.
							updatelimits = false;
							if (chart.Limits[i].Name != null)
							{
								string limitsName = chart.Limits[i].Name;
								HealthCareLimits chartLimits = chart.Limits[i];
								// Every limit name on the chart must exist in
								// TestManager.TestLimits.
								HealthCareLimits testLimits = TestManager.TestLimits[limitsName];
								chart.Limits[i].HighLimit = GetLimitValues(chartLimits.HighLimit, testLimits.HighLimit);
								chart.Limits[i].HighWarning = GetLimitValues(chartLimits.HighWarning, testLimits.HighWarning);
								chart.Limits[i].LowLimit = GetLimitValues(chartLimits.LowLimit, testLimits.LowLimit);
								chart.Limits[i].LowWarning = GetLimitValues(chartLimits.LowWarning, testLimits.LowWarning);
								if (updatelimits)
								{
									chart.DrawLimits();
									chart.BuildAxisLimitsIndicators();
								}
							}
						}
					}
					if (test != null)
					{
						chart.TestOutcome = test.Outcome;
						EHealthcareTestOutcome[] outcomes;
						// VOS_Test is kept out of the first branch. Only for the grouped sub-meter
						// types does it use sub-outcomes; otherwise it gets the single overall
						// outcome.
						if (test is HealthCareMultiOutcomeTest && resultName != "VOS_Test")
						{
							outcomes = ((HealthCareMultiOutcomeTest)test).SubOutcomes;
						}
						else if (testName.Contains("VOS_Test") && (TestManager.SubMeterType == eMeterType.QSonicMaxL || TestManager.SubMeterType == eMeterType.QSonicMax || TestManager.SubMeterType == eMeterType.QSonicMaxX || TestManager.SubMeterType == eMeterType.QSonicMaxS))
						{
							outcomes = ((HealthCareMultiOutcomeTest)test).SubOutcomes;
						}
						else
						{
							outcomes = new EHealthcareTestOutcome[] { test.Outcome };
						}
						double[] values = null;
						switch (testName)
						{
							case "VOS_Test":
								values = new double[] { test.CalculatedResults[0] };
								break;
							case "VOS_Test_Direct":
								values = new double[] { test.CalculatedResults[0] };
								// NumBars is set on the shared test object: -1 for the direct
								// variant and 1 for the all variant. The default branch below
								// treats -1 as every result.
								test.NumBars = -1;
								break;
							case "VOS_Test_All":
								values = new double[] { test.CalculatedResults[1] };
								test.NumBars = 1;
								break;
							case "Performance_Test":
								// Drops result 0 as CreatePathPerformanceChart does, so five
								// results give four values.
								values = new double[test.CalculatedResults.Length - 1];
								Array.Copy(test.CalculatedResults, 1, values, 0, test.CalculatedResults.Length - 1);
								break;
							case "ProfileFactor_Axial_Swirl_Test":
								// Axial/swirl takes result 0 and swirl/axial takes result 1 when
								// present. Otherwise values stays null and the series is not
								// updated.
								if (test.CalculatedResults.Length != 0)
								{
									values = new double[] { test.CalculatedResults[0] };
								}
								break;
							case "ProfileFactor_Swirl_Axial_Test":
								if (test.CalculatedResults.Length > 1)
								{
									values = new double[] { test.CalculatedResults[1] };
								}
								break;
							default:
							{
								// Takes NumBars results, or all of them when NumBars is -1. For a
								// bar marked NotPerformed on an "_All" chart, the value is read
								// NumBars further on: with NumBars 4, a not-performed bar 2 reads
								// result 6. outcomes must have at least numBars entries.
								List<double> barValues = new List<double>();
								int numBars = test.NumBars;
								if (numBars == -1)
								{
									numBars = test.CalculatedResults.Count();
								}
								for (int bar = 0; bar < numBars; bar++)
								{
									if (outcomes[bar] != EHealthcareTestOutcome.NotPerformed)
									{
										barValues.Add(test.CalculatedResults[bar]);
									}
									else
									{
										int resultIndex = bar;
										if (testName.Contains("_All"))
										{
											resultIndex += test.NumBars;
										}
										barValues.Add(test.CalculatedResults[resultIndex]);
									}
								}
								values = barValues.ToArray();
								break;
							}
						}
						if (values != null)
						{
							chart.UpdateSeries(testName, values, outcomes, test.NumBars, chart.Visibility);
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread after the 500 ms delay. If the last tab is selected, the pass is
		/// over: the profile tab's marker is cleared and ChartsReady fires. If the flow profile tab
		/// is selected and not yet marked, the two profile charts swap visibility, the tab is
		/// marked with Tag = 1, and the pass waits for its next layout update. Otherwise the next
		/// tab is hooked and selected.
		/// </summary>
		private void _LayoutUpdateTime_Tick()
		{
			try
			{
				// The timer is one-shot; disposing it here lets dti_LayoutUpdated create a fresh
				// one for the next step.
				layoutUpdateTimer.Dispose();
				layoutUpdateTimer = null;
				C1DockTabItem selectedTab = DockTabControl.SelectedItem as C1DockTabItem;
				int index = DockTabControl.Items.IndexOf(selectedTab);
				if (index == DockTabControl.Items.Count - 1)
				{
					// Clears the marker so that a later pass treats the flow profile tab as
					// unvisited.
					mProfileTab.Tag = null;
					if (ChartsReady != null)
					{
						ChartsReady(this, true);
					}
				}
				else if (((StatusTabItemHeader)selectedTab.Header).HeaderText == mLanguage.GetText("FlowProfile") && selectedTab.Tag == null)
				{
					SonicHealthCareChart axialSwirlChart = (SonicHealthCareChart)Charts["ProfileFactor_Axial_Swirl_Test"];
					SonicHealthCareChart swirlAxialChart = (SonicHealthCareChart)Charts["ProfileFactor_Swirl_Axial_Test"];
					if (axialSwirlChart != null && swirlAxialChart != null)
					{
						Visibility visibility = axialSwirlChart.Visibility;
						axialSwirlChart.Visibility = swirlAxialChart.Visibility;
						swirlAxialChart.Visibility = visibility;
					}
					// dti_LayoutUpdated then sees the marker, swaps the charts back and starts the
					// timer again. On that tick this branch is skipped and the pass moves to the
					// next tab.
					selectedTab.LayoutUpdated += dti_LayoutUpdated;
					selectedTab.Tag = 1;
					if (axialSwirlChart != null && swirlAxialChart != null)
					{
						axialSwirlChart.InvalidateVisual();
						swirlAxialChart.InvalidateVisual();
					}
					selectedTab.InvalidateVisual();
				}
				else
				{
					C1DockTabItem nextTab = (C1DockTabItem)DockTabControl.Items[index + 1];
					nextTab.LayoutUpdated += dti_LayoutUpdated;
					DockTabControl.SelectedItem = nextTab;
				}
			}
			catch (Exception ex)
			{
				IssUtils.WriteException(ex, "");
			}
		}

		/// <summary>
		/// Switches a shared chart slot. The menu tag's Name is the chart to show, and its Value is
		/// the chart whose menu was used. The target is found among the visual children of the
		/// nearest ancestor Grid named "ChartGrid"; it becomes visible with its limits, and the
		/// current chart is hidden without them. Choosing the entry for the current chart does
		/// nothing.
		/// </summary>
		private void changechart_Click(object sender, RoutedEventArgs e)
		{
			PrireRia.Parm.UnitType tag = (PrireRia.Parm.UnitType)((MenuItem)sender).Tag;
			string targetName = tag.Name;
			string currentName = tag.Value;
			if (targetName != currentName)
			{
				SonicHealthCareChart currentChart = (SonicHealthCareChart)Charts[currentName];
				FrameworkElement[] targets = IssUtils.FindVisualChildrenByName((Grid)IssUtils.FindVisualParentByName<Grid>(currentChart, "ChartGrid"), targetName);
				if (targets.Length != 0)
				{
					targets[0].Visibility = Visibility.Visible;
					((SonicHealthCareChart)targets[0]).ShowLimits(true);
					currentChart.Visibility = Visibility.Hidden;
					currentChart.ShowLimits(false);
				}
			}
		}

		/// <summary>
		/// Builds context menus once a chart has loaded, for the grouped sub-meter types and for
		/// one other meter type. Only charts in a switch group get menus.
		/// </summary>
		public void chart_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				SonicHealthCareChart chart = sender as SonicHealthCareChart;
				if (chart != null)
				{
					switch (TestManager.SubMeterType)
					{
						case eMeterType.QSonicMax:
						case eMeterType.QSonicMaxL:
						case eMeterType.QSonicMaxS:
						case eMeterType.QSonicMaxX:
							if (contextchartlist.Contains(chart))
							{
								SetupContextMenus(chart, contextchartlist);
							}
							if (contextchartlist2.Contains(chart))
							{
								SetupContextMenus(chart, contextchartlist2);
							}
							break;
					}
					if (TestManager.Meter.MeterType == eMeterType.QSonicPlus)
					{
						if (contextchartlist.Contains(chart))
						{
							SetupContextMenus(chart, contextchartlist);
						}
						if (contextchartlist2.Contains(chart))
						{
							SetupContextMenus(chart, contextchartlist2);
						}
					}
				}
			}
			catch (Exception ex)
			{
				IssUtils.WriteException(ex, "");
			}
		}

		/// <summary>
		/// One step of the render pass, run when the selected tab has finished a layout update. On
		/// the flow profile tab, once its marker is set, it swaps the two profile charts'
		/// visibility back. It then unhooks itself from the selected tab and starts a one-shot 500
		/// ms timer whose tick moves the pass on.
		/// </summary>
		private void dti_LayoutUpdated(object sender, EventArgs e)
		{
			C1DockTabItem selectedTab = DockTabControl.SelectedItem as C1DockTabItem;
			try
			{
				if (selectedTab != null && ((StatusTabItemHeader)selectedTab.Header).HeaderText == mLanguage.GetText("FlowProfile") && selectedTab.Tag != null)
				{
					SonicHealthCareChart axialSwirlChart = (SonicHealthCareChart)Charts["ProfileFactor_Axial_Swirl_Test"];
					SonicHealthCareChart swirlAxialChart = (SonicHealthCareChart)Charts["ProfileFactor_Swirl_Axial_Test"];
					if (axialSwirlChart != null && swirlAxialChart != null)
					{
						Visibility visibility = axialSwirlChart.Visibility;
						axialSwirlChart.Visibility = swirlAxialChart.Visibility;
						swirlAxialChart.Visibility = visibility;
					}
				}
			}
			catch (Exception ex)
			{
				IssUtils.WriteException(ex, "");
			}
			finally
			{
				try
				{
					if (selectedTab != null)
					{
						// Unhooking means each hook causes at most one step, not one per layout
						// update.
						selectedTab.LayoutUpdated -= dti_LayoutUpdated;
					}
					// Overwrites the field; _LayoutUpdateTime_Tick disposes whichever timer is
					// stored when it runs.
					layoutUpdateTimer = new System.Threading.Timer(LayoutUpdateTimer_Tick, null, 500, System.Threading.Timeout.Infinite);
				}
				catch (Exception ex)
				{
					IssUtils.WriteException(ex, "");
				}
			}
		}
	}
}
