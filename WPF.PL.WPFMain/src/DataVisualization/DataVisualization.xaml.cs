/*
 * Hosts charts, grids, signal views, reference-vector editors and per-submeter home screens as
 * tabs in the dtcCharts dock tab control. The tabs are built in response to events raised by
 * dataVisSelector. Selector handlers pass their payload to CreateChartFromDragDrop,
 * CreateGridFromDragDrop or the reference-case and home-screen routines, and these build a tab
 * through SetupDataLoggingChart, SetupDataLoggingGrid or SetupSignalChart and hand the payload to
 * the new control. Home-screen charts and text displays are kept in HomeScreenCharts and
 * HomeScreenData. When a meter's data-sequence tag changes, the refresh is queued onto the UI
 * thread and reaches only the entries for that meter. Closing a tab or the window goes through
 * RemoveTabItemTags, which removes those entries and shuts the controls down. Mouse preview
 * handlers let a tab be torn off into a floating dock control in dockControl and dropped back
 * again.
 */
namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.ComponentModel;
    using System.Linq;
    using WPF.PL.WPFMain.Styles;
    using System.Windows.Markup;
    using PrireRia;
    using PrireRia.ISS;
    using PrireRia.Meters;
    using PrireRia.UserControls;
    using PrireRia.Utils;
    using SonicExplorerUtils;
    using HealthCareDataModel;
    using WPF.PL.WPFMain.CustomControls;
    using WPF.PL.WPFMain.Windows.Main.Graphing;
    using WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing;
    using C1.WPF;
    using C1.WPF.C1Chart;
    using C1.WPF.Docking;
    using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors;
    using WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.Reports;
    using ISSLib.Tag;
    using ISSLib.Delegates;
    using Dock = C1.WPF.Dock;

    /// <summary>
    /// Interaction logic for DataVisualization.xaml
    /// </summary>
    public partial class DataVisualization : SonicWindow
    {
        /// <summary>
        /// Set in the constructor from the LangNew resource; the localized window title, tab
        /// titles, row labels, dialog titles and message texts in this window are all looked up
        /// through it.
        /// </summary>
        [NonSerialized]
        private Midafen.Languages.LanguageManager mLanguage;

        /// <summary>
        /// Copied from the constructor argument and read only in SonicWindow_Loaded, where true
        /// lets the data-sources pane slide open when no connected meter was found.
        /// </summary>
        private readonly bool LoadRef;
        /// <summary>
        /// Charts that take part in data-sequence refreshes, matched to a meter by ChartMeter.Name.
        /// AddChartToHomeScreen, DropDataLoggingParmSetAsChart and DropMeterParmSetAsChart add to
        /// it, so it is not limited to home-screen tabs; RemoveTabItemTags removes entries when
        /// their tab closes.
        /// </summary>
        private List<SonicDataLoggingChart> HomeScreenCharts = new List<SonicDataLoggingChart>();
        /// <summary>
        /// Summary text displays refreshed together with HomeScreenCharts.
        /// SetupDefaultHomeScreenCharts adds one per submeter even when building it returned null,
        /// so readers skip null entries.
        /// </summary>
        private List<DataVisHomeScreenTextDisplay> HomeScreenData = new List<DataVisHomeScreenTextDisplay>();
        /// <summary>
        /// The tab whose header was pressed, recorded by a mouse-down handler and consumed by
        /// SonicWindow_PreviewMouseLeftButtonDownUp to decide whether to float or re-dock it.
        /// </summary>
        private C1DockTabItem dragtabitem;
        /// <summary>
        /// Only one of these two flags is set by a press: the floating flag when the press began on
        /// a floating tab, the normal flag when it began in dtcCharts. The mouse-up handler clears
        /// both in every case.
        /// </summary>
        private bool mousedownFloatingWindow = false;
        private bool mousedownnormalWindow = false;
        /// <summary>
        /// Its DoWork handler only queues a UI-thread refresh for the meter whose name is passed as
        /// the worker argument; DoWork is attached in the constructor and detached when the window
        /// closes.
        /// </summary>
        private BackgroundWorker ChartUpdater = new BackgroundWorker();
        /// <summary>
        /// Holds the data-sequence tag of the most recently built home screen; each call to
        /// SetupDefaultHomeScreenCharts overwrites it, so DataSequenceTags keeps the full set for
        /// unsubscription at close.
        /// </summary>
        private WPFIssTag DataSequenceTag = null;
        private List<WPFIssTag> DataSequenceTags = new List<WPFIssTag>();
        /// <summary>
        /// loadref defaults to true and only affects whether the data-sources pane auto-opens on
        /// load; the language manager must be resolved here because every later localized lookup
        /// uses it.
        /// </summary>
        public DataVisualization(bool loadref = true)
        {
            this.InitializeComponent();

            // The resource is cast to the derived LanguageManagerEx type, so a resource of any
            // other type leaves mLanguage null and the title setup below is skipped.
            this.mLanguage = this.FindResource("LangNew") as LanguageManagerEx;
            if (mLanguage != null)
            {
                SetWindowTitle(mLanguage.GetText("DataVisTitle"));
                WindowTitle = mLanguage.GetText("DataVisTitle");
                Title = mLanguage.GetText("DataVisTitle");
            }

            LoadRef = loadref;

            // Removing before adding keeps exactly one DoWork subscription even if this handler
            // had already been attached, so one queued refresh is not doubled.
            this.ChartUpdater.DoWork -= new DoWorkEventHandler(ChartUpdater_DoWork);
            this.ChartUpdater.DoWork += new DoWorkEventHandler(ChartUpdater_DoWork);
        }

        /// <summary>
        /// Attached to PreviewMouseLeftButtonDown of every floating dock tab control created when a
        /// tab is torn off. It finds the tab whose header is under the pointer and arms the
        /// mouse-up handler to move that tab back into dtcCharts; the sender must be a
        /// C1DockTabControl or the cast fails and is only logged.
        /// </summary>
        public void FloatingWindowMouseDown(object o, EventArgs e)
        {
            try
            {

                C1DockTabControl dt = (C1DockTabControl)o;
                foreach (C1DockTabItem dti in dt.Items)
                {
                    // An exact type comparison, so headers of a type derived from CloseableHeader
                    // are not considered for dragging.
                    if (typeof(CloseableHeader) == dti.Header.GetType())
                    {
                        // A press on the header's close button is excluded so clicking close never
                        // starts a drag; break keeps only the first matching tab.
                        if (((UIElement)dti.Header).IsMouseOver && !((CloseableHeader)dti.Header).CloseButton.IsMouseOver)
                        {
                            mousedownFloatingWindow = true;
                            dragtabitem = dti;
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Linear search of the meter view's children for the submeter view whose SubMeter.ionumber
        /// equals instance; children of other types are skipped. For example, with children at io
        /// numbers 1 and 2, instance 2 returns the second, and instance 3 returns null.
        /// </summary>
        private DataVisSubMeterView GetDataVisSubMeterView(DataVisMeterView meter, int instance)
        {
            DataVisSubMeterView submeterview = null;
            // Locate the submeterview
            foreach (Object child in meter.Children)
            {
                DataVisSubMeterView tsubmeterview = child as DataVisSubMeterView;
                if (tsubmeterview != null)
                {
                    if (tsubmeterview.SubMeter.ionumber == instance)
                    {
                        submeterview = tsubmeterview;
                        break;
                    }
                }
            }
            return submeterview;
        }

        /// <summary>
        /// Keeps one reference-vector tab per meter, found by its header title. If that tab exists
        /// and newref is true, a freshly initialized view replaces its content and opens on inner
        /// tab 0. If it exists and newref is false, the tab is only selected and its existing view
        /// is returned. If it does not exist, a new closeable tab is built with the inner tab set
        /// to startindex. The returned view is whichever one ends up shown; after a logged
        /// exception it may be the new, uninitialized one.
        /// </summary>
        public ReferenceVectors2 SetupCalibrationViewFromReferenceCase(DataVisMeterView meter, DataVisReferenceCaseView rc, int startindex = 1, int instance = 1, bool newref = false)
        {
            ReferenceVectors2 rv = new ReferenceVectors2();
            // Assigned before the try so even a view returned after a logged failure carries the
            // submeter view for this instance.
            rv.SubMeterView = GetDataVisSubMeterView(meter, instance);

            try
            {
                // The localized ReferenceVar pattern with the meter name in its placeholder; the
                // same formatting is used in SetupCalibrationView, and matching below compares
                // this exact text.
                string tabitemname = string.Format(mLanguage.GetText("ReferenceVar"), meter.Name);
                bool exists = false;
                // newref is if we're creating a new reference case.

                foreach (C1DockTabItem dti in dtcCharts.Items)
                {
                    ReferenceVectors2 tempRef = dti.Content as ReferenceVectors2;
                    if (tempRef != null)
                    {
                        CloseableHeader ch = dti.Header as CloseableHeader;
                        if (ch != null)
                        {
                            // Matching is by title text alone, so two meters with the same name
                            // share one reference tab.
                            if (ch.Title == tabitemname)
                            {
                                exists = true;
                                if (newref)
                                {
                                    DataVisSubMeterView submeterview = GetDataVisSubMeterView(meter, instance);
                                    rv.InitFromReferenceCase(meter, rc, submeterview);
                                    rv.dtcMain.SelectedIndex = 0;
                                    dti.Content = rv;
                                    dtcCharts.SelectedItem = dti;
                                }
                                else
                                {
                                    dtcCharts.SelectedItem = dti;
                                    // The freshly constructed view is dropped here and the caller
                                    // receives the editor already in the tab, with whatever state
                                    // it holds.
                                    rv = tempRef;
                                }
                                break;
                            }
                        }
                    }
                }
                if (!exists)
                {
                    C1DockTabItem tabitem = new C1DockTabItem();
                    tabitem.Template = (ControlTemplate)Application.Current.FindResource("c1DockTabItemStyle");
                    SetupCloseableTabItem(tabitem, tabitemname, false);

                    DataVisSubMeterView submeterview = GetDataVisSubMeterView(meter, instance);
                    rv.InitFromReferenceCase(meter, rc, submeterview);
                    // Callers pass 1 when opening a reference case for editing and 0 when a new
                    // case was just created, choosing which inner tab of the editor is shown
                    // first.
                    rv.dtcMain.SelectedIndex = startindex;
                    tabitem.Content = rv;
                    dtcCharts.Items.Add(tabitem);
                    dtcCharts.SelectedItem = tabitem;
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return rv;
        }
        /// <summary>
        /// Accepts a drag only when the data offers the "Text" format and the text's first
        /// '|'-separated field is DataLoggingSessionTag or ParmSet. For example, "ParmSet|A|B"
        /// allows all effects while "Meter|A" allows none. Text without a '|' splits into a single
        /// element, so the whole text is compared.
        /// </summary>
        protected void DcCharts_DragEnter(object sender, DragEventArgs e)
        {

            try
            {
                if (!e.Data.GetFormats().Contains("Text"))
                {
                    e.Effects = DragDropEffects.None;
                }
                else
                {
                    string[] formats = ((string)e.Data.GetData("Text")).Split('|');
                    if (formats[0] == "DataLoggingSessionTag" || formats[0] == "ParmSet")
                    {
                        e.Effects = DragDropEffects.All;
                    }
                    else
                    {
                        e.Effects = DragDropEffects.None;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }

        }

        protected void DcCharts_Drop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Builds one home-screen chart for a parm set item. SetupDataLoggingChart is called with
        /// the home-tab flag, so the chart is not placed in dtcCharts; instead its Tag holds the
        /// single-tab dock control it lives in. This overload fills the chart from drag-drop info
        /// for the parm set and instance and registers it in HomeScreenCharts. The dock control is
        /// returned so the next chart can be stacked into it, as SNR is into AGC.
        /// </summary>
        private C1DockTabControl AddChartToHomeScreen(DataVisMeterView dvmv, ParmSetItem psi, C1DockControl dc, int row, string title, Dock dock, ChartType chartType = ChartType.Line, string unit = "", C1DockTabControl docktoaddto = null, int instance = 1)
        {
            // Starts as an empty control so a caller that stacks into the result never gets null,
            // even when the chart setup throws and is logged.
            C1DockTabControl result = new C1DockTabControl();
            try
            {
                SonicDataLoggingChart dlchart = SetupDataLoggingChart(title, true, dock, chartType, docktoaddto);
                dlchart.ChartMeter = dvmv.Meter;
                DataVisMeterViewDragDropInfo dragdropinfo = new DataVisMeterViewDragDropInfo(dvmv, psi);
                dlchart.DropMeterTag(dragdropinfo, unit, instance, true);
                dlchart.Name = title;

                // The chart's Tag is either the new wrapper or docktoaddto, so the returned
                // control is the one that actually holds the tab.
                result = dlchart.Tag as C1DockTabControl;
                HomeScreenCharts.Add(dlchart);

                // Together with the 0.55 width given to the summary display, the relative widths
                // are meant to fill a row.
                result.DockWidth = .45;
                // A chart stacked into an existing control must not be added again; only a new
                // wrapper goes into group row, where 0 and 1 are the Row1 and Row2 groups made by
                // InitializeHomeScreen.
                if (docktoaddto == null)
                {
                    ((C1DockGroup)dc.Items[row]).Items.Add(result);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return result;
        }

        /// <summary>
        /// Same placement and registration as the parm-set overload, but the chart is filled from
        /// the named live-value tags of one submeter through DropMeterLiveValue.
        /// </summary>
        private C1DockTabControl AddChartToHomeScreen(SonicMeter meter, SubMeter submeter, C1DockControl dc, int row, List<string> tags, string title, Dock dock, ChartType chartType = ChartType.Line, string unit = "", C1DockTabControl docktoaddto = null)
        {
            C1DockTabControl result = new C1DockTabControl();
            try
            {
                SonicDataLoggingChart dlchart = SetupDataLoggingChart(title, true, dock, chartType, docktoaddto);
                dlchart.ChartMeter = meter;
                dlchart.DropMeterLiveValue(meter, submeter, tags, unit);
                dlchart.Name = title;

                result = dlchart.Tag as C1DockTabControl;
                HomeScreenCharts.Add(dlchart);

                result.DockWidth = .45;
                if (docktoaddto == null)
                {
                    ((C1DockGroup)dc.Items[row]).Items.Add(result);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return result;
        }

        /// <summary>
        /// Builds the summary tab for one submeter only when its "Live Data/VOS/All Paths" parm set
        /// exists; otherwise nothing is added and null is returned. The tab header has no close
        /// button, and its control is docked at dock in group row at width 0.55. Rows are added in
        /// a fixed order: path labels, performance, VOS, VOG, gain, SNR and diagnostic bits. F2, F3
        /// and F4 are standard fixed-point format strings with two, three and four decimals.
        /// </summary>
        private DataVisHomeScreenTextDisplay AddPSITextVisualizationsToHomeScreen(DataVisMeterView dvmv, SonicMeter meter, SubMeter submeter, C1DockControl dc, int row, Dock dock)
        {
            DataVisHomeScreenTextDisplay psitextdisplay = null;
            try
            {

                List<ParmSetItem> AllPaths = dvmv.GetParmSetsByInstance(submeter.ionumber);
                // This lookup only gates the build; the same path is looked up again below when
                // its row is added.
                ParmSetItem psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/VOS/All Paths", submeter.ionumber);

                if (psi != null)
                {
                    C1DockTabItem tabitem = new C1DockTabItem();

                    tabitem.Template = (ControlTemplate)Application.Current.FindResource("c1DockTabItemStyle");
                    SetupCloseableTabItem(tabitem, mLanguage.GetText("DataSummary"), true);

                    C1DockTabControl dtc = new C1DockTabControl()
                    {
                        TabStripPlacement = Dock.Top,
                        ShowSingleTab = true,
                        ShowHeader = false,
                        Dock = dock
                    };
                    dtc.CanUserDock = false;
                    dtc.CanUserReorder = false;

                    dtc.Items.Add(tabitem);

                    psitextdisplay = new DataVisHomeScreenTextDisplay();
                    psitextdisplay.Init(meter, submeter);

                    psitextdisplay.AddLabelRow(submeter.PathConfigurations.GetPathLabels());

                    psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/Performance/All Paths", submeter.ionumber);
                    psitextdisplay.AddPSIRow(mLanguage.GetText("PerformanceSpace"), psi, "F2");

                    psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/VOS/All Paths", submeter.ionumber);
                    // The unit is taken from the first item's tag view, so the parm set must have
                    // at least one item. An exception from any row is logged, and the display it
                    // leaves behind is still returned but never added to the dock group.
                    psitextdisplay.AddPSIRow(mLanguage.GetText("VOSSpace") + psi.Items[0].TagView.Unit, psi, "F3");

                    psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/VOG/All Paths", submeter.ionumber);
                    psitextdisplay.AddPSIRow(mLanguage.GetText("VOGCapsSpace") + psi.Items[0].TagView.Unit, psi, "F4");

                    psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/AGC Level/All Paths", submeter.ionumber);
                    psitextdisplay.AddPSITransducerRow(mLanguage.GetText("Gain"), psi, "F2");

                    psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/SNR/All Paths", submeter.ionumber);
                    psitextdisplay.AddPSITransducerRow(mLanguage.GetText("SNR"), psi, "F2");

                    psitextdisplay.AddDiagBitsRow(mLanguage.GetText("DiagBits"), dvmv, submeter);

                    tabitem.Content = psitextdisplay;

                    // Group index row follows the Row1/Row2 order from InitializeHomeScreen;
                    // SetupDefaultHomeScreenCharts passes 1 with Dock.Right so the summary sits
                    // beside the AGC/SNR charts.
                    C1DockGroup dg = (C1DockGroup)dc.Items[row];
                    dtc.DockWidth = .55;
                    dg.Items.Add(dtc);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return psitextdisplay;
        }

        /// <summary>
        /// Close handler for headers of torn-off tabs. It walks from the button up through
        /// StackPanel, Grid and CloseableHeader with hard casts, so a different header layout
        /// throws and is only logged. It then finds the floating control in dockControl holding
        /// that header and clears the tab's registrations before removing it. The whole floating
        /// control is removed too, because each one is built around a single tab.
        /// </summary>
        private void CloseButtonFloat_Click(object sender, object data)
        {
            try
            {


                Grid g = (Grid)((StackPanel)((Button)sender).Parent).Parent;
                CloseableHeader ch = (CloseableHeader)g.Parent;

                bool exists = false;
                // Each item of dockControl is cast to C1DockTabControl; the breaks after removal
                // end both loops before either enumeration continues over a modified collection.
                foreach (C1DockTabControl ctlDockTabControl in dockControl.Items)
                {
                    foreach (C1DockTabItem ctlDockTabItem in ctlDockTabControl.Items)
                    {
                        if (ReferenceEquals(ctlDockTabItem.Header, ch))
                        {
                            RemoveTabItemTags(ctlDockTabItem);
                            ctlDockTabControl.Items.Remove(ctlDockTabItem);
                            exists = true;
                            break;
                        }
                    }
                    if (exists)
                    {
                        dockControl.Items.Remove(ctlDockTabControl);
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Close handler for tabs in dtcCharts, using the same button-to-header parent chain as
        /// CloseButtonFloat_Click but with safe casts, so any other layout does nothing. The tab is
        /// matched by header reference, not by title.
        /// </summary>
        private void CloseButton_Click(object sender, object data)
        {
            try
            {
                Button b = sender as Button;
                if (b != null)
                {
                    StackPanel sp = b.Parent as StackPanel;
                    if (sp != null)
                    {
                        Grid g = sp.Parent as Grid;
                        if (g != null)
                        {
                            CloseableHeader ch = g.Parent as CloseableHeader;
                            if (ch != null)
                            {
                                foreach (C1DockTabItem ctlDockTabItem in dtcCharts.Items)
                                {
                                    if (ReferenceEquals(ctlDockTabItem.Header, ch))
                                    {
                                        ReferenceVectors2 rv = ctlDockTabItem.Content as ReferenceVectors2;
                                        if (rv != null)
                                        {
                                            // A reference-vector editor gets its own closing call
                                            // before its tab is dismantled; other content needs
                                            // only RemoveTabItemTags.
                                            rv.ClosingReferenceVectors2();
                                        }
                                        RemoveTabItemTags(ctlDockTabItem);
                                        dtcCharts.Items.Remove(ctlDockTabItem);
                                        // Ending the loop immediately is required because the tab
                                        // was just removed from the collection being enumerated.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Chooses the chart builder from the format string; unknown formats are ignored. Payloads
        /// are converted with as, so a payload of the wrong type reaches the builder as null, fails
        /// inside its own try, and is only logged. Only the meter-tag format uses the
        /// add-to-home-tab flag. The two archive formats pick the overload matching the payload
        /// type.
        /// </summary>
        private void CreateChartFromDragDrop(CreateVisualizationEventArgs e)
        {
            try
            {
                string data_format = e.Format;
                object data = e.Data;
                bool addtohome = e.AddToHomeTab;
                if (data_format == "DataLoggingSessionTag_Format")
                {
                    DropDataLoggingParmSetAsChart(data as DataLoggingSessionViewDragDropInfo);
                }
                else if (data_format == "MeterTag_Format")
                {
                    DataVisSubMeterViewDragDropInfo meterInfo = data as DataVisSubMeterViewDragDropInfo;
                    DropMeterParmSetAsChart(meterInfo, addtohome);
                }
                else if (data_format == "MPCFile_Format")
                {
                    DropMPCFileViewAsChart(data as MPCFileView);
                }
                else if (data_format == "MPCFilePath_Format")
                {
                    DropMPCFilePathViewAsChart(data as MPCFilePathDragDropInfo);
                }
                else if (data_format == "ArchiveFilePath_Format")
                {
                    DropArchiveFileViewAsChart(data as ArchiveFileDragDropInfo);
                }
                else if (data_format == "ArchiveDataPath_Format")
                {
                    DropArchiveFileViewAsChart(data as ArchiveDataDragDropInfo);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Chooses the grid builder from the format string, covering formats the chart path has no
        /// case for. CSV payloads carry the file path in Data and the header-row flag in Tag. The
        /// health-care formats use positional object arrays: a test is [run, limits, test name,
        /// title], sample data is [parameters, title] and configuration values are [values, title].
        /// </summary>
        private void CreateGridFromDragDrop(CreateVisualizationEventArgs e)
        {
            try
            {
                string data_format = e.Format;
                object data = e.Data;
                if (data_format == "DataLoggingSessionTag_Format")
                {
                    DropDataLoggingParmSetAsGrid(data as DataLoggingSessionViewDragDropInfo);
                }
                else if (data_format == "MeterTag_Format")
                {
                    DataVisSubMeterViewDragDropInfo meterInfo = data as DataVisSubMeterViewDragDropInfo;
                    DropMeterParmSetAsGrid(meterInfo);
                }
                else if (data_format == "MPCFile_Format")
                {
                    DropMPCFileAsGrid(data as MPCFileView);
                }
                else if (data_format == "CSVFile_Format")
                {
                    DropCSVFileAsGrid((string)e.Data, (bool)e.Tag);
                }
                else if (data_format == "ArchiveFilePath_Format")
                {
                    DropArchiveFileViewAsGrid(data as ArchiveFileDragDropInfo);
                }
                else if (data_format == "ArchiveDataPath_Format")
                {
                    DropArchiveFileViewAsGrid(data as ArchiveDataDragDropInfo);
                }
                else if (data_format == "HCTest_Format")
                {
                    // These positions use as, so a wrong element type becomes null; the
                    // configuration-values branch below uses hard casts and throws instead, which
                    // is caught and logged.
                    TestRun tr = ((object[])e.Data)[0] as TestRun;
                    List<TestLimit> tll = ((object[])e.Data)[1] as List<TestLimit>;
                    string testName = ((object[])e.Data)[2] as string;
                    string gridTitle = ((object[])e.Data)[3] as string;
                    DropHealthCareTestAsGrid(tr, tll, testName, gridTitle);
                }
                else if (data_format == "HCSampleData_Format")
                {
                    List<TestParameter> sampleData = ((object[])e.Data)[0] as List<TestParameter>;
                    string gridTitle = ((object[])e.Data)[1] as string;
                    DropHealthCareSampleDataAsGrid(sampleData, gridTitle);
                }
                else if (data_format == "HCConfigurationValues_Format")
                {
                    object[] dataArray = (object[])e.Data;
                    List<TestConfigurationValue> configurationValues = (List<TestConfigurationValue>)dataArray[0];
                    string gridTitle = (string)dataArray[1];
                    DropHealthCareConfigurationValuesAsGrid(configurationValues, gridTitle);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Loads the report for the test run and meter, hosts it in a new plain window shown
        /// without blocking, and refreshes the viewer three times: after loading, after hosting and
        /// after showing.
        /// </summary>
        private void CreateHealthCareReport(int iTestRunID, SonicMeter healthcaremeter)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                HealthCare_Report hcr = new HealthCare_Report();
                hcr.ShowReport(iTestRunID, healthcaremeter);
                hcr.mReportViewer.RefreshReport();

                Window w = new Window();
                w.Content = hcr;
                hcr.mReportViewer.RefreshReport();
                w.Show();

                hcr.mReportViewer.RefreshReport();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Starts a new log for this one submeter by passing its io number to the meter's logging
        /// manager; failures are only logged.
        /// </summary>
        private void CreateLog(DataVisSubMeterView submeterview)
        {
            try
            {
                submeterview.Meter.DataLoggingManager.NewLog(submeterview.SubMeter.ionumber);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Runs on the UI thread after Meter_Disconnected queues it; a payload that is not a meter
        /// view is ignored.
        /// </summary>
        private void DoMeterDisconnected(object sender, object data)
        {
            try
            {

                DataVisMeterView dvmv = data as DataVisMeterView;
                if (dvmv != null)
                {
                    RemoveAllMeterLiveData(dvmv);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Rebuilds a meter's view after initialization: the submeter views and the meter's
        /// submeter list are cleared, submeters are recreated, and a view is added per submeter.
        /// Only after every view is attached does a second pass build one home screen per submeter,
        /// so no home screen is built while the child list is still partial.
        /// </summary>
        private void DoMeterInitialized(object sender, object data)
        {
            try
            {
                DataVisMeterView dvmv = data as DataVisMeterView;
                // Clearing both collections first keeps repeated initialization from duplicating
                // submeters or views; home-screen tabs already in dtcCharts are not removed here.
                dvmv.Children.Clear();

                // Load submeter views :)
                dvmv.Meter.SubMeters.Clear();
                dvmv.Meter.CreateSubMeters(false);
                foreach (SubMeter submeter in dvmv.Meter.SubMeters)
                {
                    DataVisSubMeterView dvsmv = new DataVisSubMeterView(submeter, dvmv.Meter);
                    dvmv.Children.Add(dvsmv);
                }

                foreach (SubMeter submeter in dvmv.Meter.SubMeters)
                {
                    InitializeHomeScreen(dvmv, dvmv.Meter, submeter);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void DropCSVFileAsGrid(string path, bool headersInFirstRow)
        {
            try
            {
                // The tab title drops the directory, for example logs\run1.csv gives run1.csv.
                string tabtext = System.IO.Path.GetFileName(path);
                SonicGrid sg = SetupDataLoggingGrid(tabtext);
                sg.DropCSVFile(path, headersInFirstRow);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        /// <summary>
        /// The tab title joins session and parm set names, for example Session1 and Flow give
        /// "Session1 - Flow". The chart goes into dtcCharts as a closeable tab but is still added
        /// to HomeScreenCharts, so data-sequence changes for its meter refresh it until its tab is
        /// closed.
        /// </summary>
        private void DropDataLoggingParmSetAsChart(DataLoggingSessionViewDragDropInfo data)
        {
            try
            {
                // Set the Tab title to be the name of the parmset.
                string tabtext = data.DataLoggingSession.Name + " - " + data.ParmSetItem.Name;
                SonicDataLoggingChart dlchart = SetupDataLoggingChart(tabtext, false, Dock.Top);
                dlchart.ChartMeter = data.DataLoggingSession.Meter;
                dlchart.DropDataLoggingSessionTag(data);
                HomeScreenCharts.Add(dlchart);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Same title rule as the chart version; grids are not kept in any list, and closing their
        /// tab calls Shutdown through RemoveTabItemTags.
        /// </summary>
        private void DropDataLoggingParmSetAsGrid(DataLoggingSessionViewDragDropInfo data)
        {
            try
            {
                // Set the Tab title to be the name of the parmset.
                string tabtext = data.DataLoggingSession.Name + " - " + data.ParmSetItem.Name;
                SonicGrid sg = SetupDataLoggingGrid(tabtext);
                sg.DropDataLoggingSessionTag(data);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Archive-file charts are titled with the file name exactly as given and are not
        /// registered for data-sequence refreshes.
        /// </summary>
        private void DropArchiveFileViewAsChart(ArchiveFileDragDropInfo arcInfo)
        {
            try
            {
                // Set the Tab title to be the name of the file.
                string tabtext = arcInfo.FileName;
                SonicDataLoggingChart dlchart = SetupDataLoggingChart(tabtext);
                dlchart.ChartMeter = arcInfo.ArchiveView.Meter;
                dlchart.DropArchiveInfo(arcInfo);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void DropArchiveFileViewAsGrid(ArchiveFileDragDropInfo arcInfo)
        {
            try
            {
                // Set the Tab title to be the name of the file.
                string tabtext = arcInfo.FileName;
                SonicGrid sg = SetupDataLoggingGrid(tabtext);
                sg.DropArchiveValues(arcInfo);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The marker text is removed wherever it occurs in the name, for example
        /// Log_ArchiveMain.dat gives Log.dat; the grid version of this overload keeps the full
        /// name.
        /// </summary>
        private void DropArchiveFileViewAsChart(ArchiveDataDragDropInfo arcInfo)
        {
            try
            {
                // Set the Tab title to be the name of the file.
                string tabtext = arcInfo.FileName.Replace("_ArchiveMain", string.Empty);
                SonicDataLoggingChart dlchart = SetupDataLoggingChart(tabtext);
                dlchart.ChartMeter = arcInfo.ArchiveView.Meter;
                dlchart.DropArchiveInfo(arcInfo);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void DropArchiveFileViewAsGrid(ArchiveDataDragDropInfo arcInfo)
        {
            try
            {
                // Set the Tab title to be the name of the file.
                string tabtext = arcInfo.FileName;
                SonicGrid sg = SetupDataLoggingGrid(tabtext);
                sg.DropArchiveValues(arcInfo);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Health-care grids are titled with the caller's text and filled from the values list; the
        /// grid sits directly in a closeable tab.
        /// </summary>
        private void DropHealthCareConfigurationValuesAsGrid(List<TestConfigurationValue> configurationValues, string gridTitle)
        {
            try
            {
                SonicGrid sg = SetupDataLoggingGrid(gridTitle);
                sg.DropHealthCareConfigurationValues(configurationValues);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void DropHealthCareSampleDataAsGrid(List<TestParameter> sampleData, string gridTitle)
        {
            try
            {
                SonicGrid sg = SetupDataLoggingGrid(gridTitle);
                sg.DropHealthCareSampleData(sampleData);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void DropHealthCareTestAsGrid(TestRun tr, List<TestLimit> limits, string testName, string gridTitle)
        {
            try
            {
                SonicGrid sg = SetupDataLoggingGrid(gridTitle);
                sg.DropHealthCareTest(tr, limits, testName);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Titled with the view's Name, whereas the chart version of an MPC file view uses its full
        /// FilePath.
        /// </summary>
        private void DropMPCFileAsGrid(MPCFileView data)
        {
            try
            {
                string tabtext = data.Name;
                SonicGrid sg = SetupDataLoggingGrid(tabtext);
                sg.DropMPCFileView(data);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Shows one path of an MPC file in a signal chart tab titled with the file name.
        /// </summary>
        private void DropMPCFilePathViewAsChart(MPCFilePathDragDropInfo pathInfo)
        {
            try
            {
                // Set the Tab title to be the name of the file.
                string tabtext = pathInfo.FileName;
                tabSignals sg = SetupSignalChart(tabtext);
                sg.AddPath(pathInfo.PathView);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The whole file view is added to a signal chart titled with its full path, passing 1 as
        /// the second argument.
        /// </summary>
        private void DropMPCFileViewAsChart(MPCFileView fileView)
        {
            try
            {
                // Set the Tab title to be the name of the file.
                string tabtext = fileView.FilePath;
                tabSignals sg = SetupSignalChart(tabtext);
                sg.AddMPCFileView(fileView, 1);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The title combines meter name, meter type and parm set, for example "M1:Gas - Live".
        /// When addToHome is true, SetupDataLoggingChart keeps the tab only inside the wrapper held
        /// in the chart's Tag rather than adding it to dtcCharts. Either way the chart joins
        /// HomeScreenCharts.
        /// </summary>
        private void DropMeterParmSetAsChart(DataVisSubMeterViewDragDropInfo data, bool addToHome)
        {
            try
            {
                // Set the Tab title to be the name of the parmset.
                string tabtext = data.SubMeterView.Meter.Name + ":" + data.SubMeterView.MeterTypeName + " - " + data.ParmSet.Name;
                SonicDataLoggingChart dlchart = SetupDataLoggingChart(tabtext, addToHome, Dock.Top);
                dlchart.ChartMeter = data.SubMeterView.Meter;
                dlchart.DropMeterTag(data);
                HomeScreenCharts.Add(dlchart);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Uses the same title rule as the chart version, always as a closeable tab in dtcCharts.
        /// </summary>
        private void DropMeterParmSetAsGrid(DataVisSubMeterViewDragDropInfo data)
        {
            try
            {
                // Set the Tab title to be the name of the parmset.
                string tabtext = data.SubMeterView.Meter.Name + ":" + data.SubMeterView.MeterTypeName + " - " + data.ParmSet.Name;
                SonicGrid sg = SetupDataLoggingGrid(tabtext);
                sg.DropMeterTag(data);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Adds one home-screen tab per call, with no check for an existing one, titled with the
        /// meter name and meter type name. The title contains the meter name, which is what
        /// RemoveAllMeterLiveData matches on. The content is a dock control with two top-docked
        /// groups whose indexes 0 and 1 are the row numbers used when charts are placed. The tab is
        /// added to dtcCharts before SetupDefaultHomeScreenCharts fills the groups.
        /// </summary>
        private void InitializeHomeScreen(DataVisMeterView dvmv, SonicMeter meter, SubMeter submeter)
        {
            try
            {
                C1DockTabItem tabitem = new C1DockTabItem();
                tabitem.Tag = submeter;
                tabitem.Template = (ControlTemplate)Application.Current.FindResource("c1DockTabItemStyle");
                CloseableHeader ch = new CloseableHeader() { Title = meter.Name + " " + submeter.PathConfigurations.MeterTypeName };
                // Closing goes through CloseButton_Click, so RemoveTabItemTags walks the dock
                // control branch and drops all this tab's charts and displays from the refresh
                // lists.
                ch.CloseButton.Click += new RoutedEventHandler(CloseButton_Click);
                tabitem.Header = ch;

                C1DockControl dc = new C1DockControl() { AllowDrop = false };
                C1DockGroup dg = new C1DockGroup() { Name = "Row1", Dock = Dock.Top };
                dc.Items.Add(dg);
                dg = new C1DockGroup() { Name = "Row2", Dock = Dock.Top };
                dc.Items.Add(dg);

                tabitem.Content = dc;
                dtcCharts.Items.Add(tabitem);

                SetupDefaultHomeScreenCharts(dvmv, meter, submeter, dc);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void MenuItemSaveLayout_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The event may come from a non-UI thread, so the work is queued on the window's
        /// dispatcher; this try only covers queuing, and DoMeterDisconnected logs its own failures.
        /// </summary>
        private void Meter_Disconnected(object sender, object data)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DoMeterDisconnected(sender, data);
                }), null);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Queued to the UI thread like Meter_Disconnected, because DoMeterInitialized creates and
        /// adds UI elements.
        /// </summary>
        private void Meter_Initialized(object sender, object data)
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DoMeterInitialized(sender, data);
                }), null);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Removes every dtcCharts tab whose header title contains the meter name, after clearing
        /// its registrations. The match is a substring, so a meter named M1 also matches a tab
        /// titled "M12 Gas".
        /// </summary>
        private void RemoveAllMeterLiveData(DataVisMeterView dvmv)
        {
            try
            {
                // Create a list to hold all the C1TabItems to remove from the TabControl.
                List<C1TabItem> tabItemsToRemove = new List<C1TabItem>();
                // Add the TabItems to remove to the list.
                foreach (C1TabItem dti in this.dtcCharts.Items)
                {
                    if ((dti.Header as CloseableHeader).Title.Contains(dvmv.Meter.Name))
                    {
                        tabItemsToRemove.Add(dti);
                    }
                }

                // Iterate through the list of TabItems to remove and remove all C1TabItems from the C1TabControl.
                foreach (C1TabItem dti in tabItemsToRemove)
                {
                    C1DockTabItem dockItem = dti as C1DockTabItem;
                    if (dockItem != null)
                    {
                        RemoveTabItemTags(dockItem);
                    }
                    this.dtcCharts.Items.Remove(dti);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Undoes a tab's registrations according to its content. Grid content, built by
        /// SetupDataLoggingChart and SetupSignalChart, has its data-logging charts dropped from
        /// HomeScreenCharts and cleared. A SonicGrid is shut down. A home-screen dock control is
        /// walked through groups, dock tab controls and tabs, and each inner tab is handled
        /// recursively one level down.
        /// </summary>
        private void RemoveTabItemTags(C1DockTabItem tabItem)
        {
            try
            {
                if (tabItem.Content is Grid)
                {
                    Grid content = (Grid)tabItem.Content;
                    if (content.Children.Count > 0)
                    {
                        foreach (Object child in content.Children)
                        {
                            // Signal charts in a Grid are not data-logging charts and are left
                            // untouched.
                            if (child is SonicDataLoggingChart)
                            {
                                SonicDataLoggingChart tchart = (SonicDataLoggingChart)child;
                                HomeScreenCharts.Remove(tchart);
                                tchart.Clear(this, new RoutedEventArgs());
                            }

                        }

                    }
                }
                else if (tabItem.Content as SonicGrid != null)
                {
                    SonicGrid tgrid = tabItem.Content as SonicGrid;
                    if (tgrid != null)
                    {
                        tgrid.Shutdown();
                    }
                }
                else
                {
                    C1DockControl cDock = tabItem.Content as C1DockControl;
                    if (cDock != null)
                    {
                        foreach (C1DockGroup g in cDock.Items)
                        {
                            foreach (C1DockTabControl t in g.Items)
                            {
                                foreach (C1DockTabItem dt in t.Items)
                                {
                                    // Exact type comparisons: only a plain Grid or a
                                    // DataVisHomeScreenTextDisplay is matched, not derived types.
                                    if (dt.Content.GetType() == typeof(Grid))
                                    {
                                        foreach (Object o in ((Grid)dt.Content).Children)
                                        {
                                            if (o.GetType() == typeof(SonicDataLoggingChart))
                                            {
                                                // The recursive call below repeats this removal,
                                                // which List.Remove treats as no change once the
                                                // entry is gone, and then clears the chart through
                                                // the Grid branch.
                                                HomeScreenCharts.Remove((SonicDataLoggingChart)o);
                                            }
                                        }
                                    }
                                    else if (dt.Content.GetType() == typeof(DataVisHomeScreenTextDisplay))
                                    {
                                        HomeScreenData.Remove((DataVisHomeScreenTextDisplay)dt.Content);
                                    }
                                    RemoveTabItemTags(dt);
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Opens a reference-vector editor for the chosen submeter in a new closeable tab. Unlike
        /// SetupCalibrationViewFromReferenceCase, it does not look for an existing tab with the
        /// same title. Both view references are set before Init receives the meter view.
        /// </summary>
        private void SetupCalibrationView(DataVisMeterView meterview, DataVisSubMeterView submeterview)
        {
            try
            {
                C1DockTabItem tabitem = new C1DockTabItem();
                string tabitemname = string.Format(mLanguage.GetText("ReferenceVar"), meterview.Name);
                tabitem.Template = (ControlTemplate)Application.Current.FindResource("c1DockTabItemStyle");
                SetupCloseableTabItem(tabitem, tabitemname, false);

                ReferenceVectors2 rv = new ReferenceVectors2();
                rv.SubMeterView = submeterview;
                rv.MeterView = meterview;
                rv.Init(meterview);

                tabitem.Content = rv;
                dtcCharts.Items.Add(tabitem);
                dtcCharts.SelectedItem = tabitem;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Home-screen headers get a hidden close button and no click handler. All others are wired
        /// to CloseButton_Click, which only searches dtcCharts, so this header suits tabs that live
        /// there.
        /// </summary>
        private void SetupCloseableTabItem(C1DockTabItem dti, string sTitle, bool homescreen)
        {
            try
            {
                CloseableHeader ch = new CloseableHeader();

                if (!homescreen)
                {
                    ch.CloseButton.Click += new RoutedEventHandler(CloseButton_Click);
                    ch.ShowCloseButton = Visibility.Visible;
                }
                else
                {
                    ch.ShowCloseButton = Visibility.Hidden;
                }
                ch.Title = sTitle;
                dti.Header = ch;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Wraps a new chart in a Grid named chartGrid inside a closeable tab, the content shape
        /// RemoveTabItemTags expects. A home tab with no docktoaddto gets a new non-dockable
        /// single-tab control docked at dock, stored in the chart's Tag for the caller to place.
        /// With docktoaddto, the tab is appended there and that control goes in Tag. A non-home tab
        /// is added to dtcCharts and selected, leaving Tag unset. The chart is created outside the
        /// try, so it is always returned.
        /// </summary>
        private SonicDataLoggingChart SetupDataLoggingChart(string sTitle, bool bAddToHomeTab = false, Dock dock = Dock.Top, ChartType chartType = ChartType.Line, C1DockTabControl docktoaddto = null)
        {
            SonicDataLoggingChart sc = new SonicDataLoggingChart() { ChartType = chartType, Background = Brushes.White };

            try
            {
                C1DockTabItem tabitem = new C1DockTabItem();

                tabitem.Template = (ControlTemplate)Application.Current.FindResource("c1DockTabItemStyle");
                SetupCloseableTabItem(tabitem, sTitle, bAddToHomeTab);

                // Remove-then-add keeps one Loaded handler; Chart_Loaded puts back the arrow
                // cursor that the selector handlers switched to wait.
                sc.Loaded -= new RoutedEventHandler(Chart_Loaded);
                sc.Loaded += new RoutedEventHandler(Chart_Loaded);
                Grid gridChart = new Grid();
                gridChart.Children.Add(sc);
                gridChart.Name = "chartGrid";
                tabitem.Content = gridChart;

                if (bAddToHomeTab)
                {
                    if (docktoaddto == null)
                    {
                        C1DockTabControl dtc = new C1DockTabControl()
                        {
                            TabStripPlacement = Dock.Top,
                            ShowSingleTab = true,
                            ShowHeader = false,
                            Dock = dock
                        };
                        dtc.CanUserDock = false;
                        dtc.CanUserReorder = false;

                        dtc.Items.Add(tabitem);

                        sc.Tag = dtc;
                    }
                    else
                    {
                        docktoaddto.Items.Add(tabitem);
                        sc.Tag = docktoaddto;
                    }
                }
                else
                {
                    dtcCharts.Items.Add(tabitem);
                    
                    dtcCharts.SelectedItem = tabitem;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return sc;
        }

        /// <summary>
        /// The grid becomes the tab's direct content, with no Grid wrapper, so closing it reaches
        /// RemoveTabItemTags' SonicGrid branch. It is created outside the try, so callers always
        /// get a grid to fill.
        /// </summary>
        private SonicGrid SetupDataLoggingGrid(string sTitle)
        {
            SonicGrid sg = new SonicGrid();
            try
            {
                C1DockTabItem tabitem = new C1DockTabItem();

                tabitem.Template = (ControlTemplate)Application.Current.FindResource("c1DockTabItemStyle");
                SetupCloseableTabItem(tabitem, sTitle, false);

                tabitem.Content = sg;
                dtcCharts.Items.Add(tabitem);

                dtcCharts.SelectedItem = tabitem;

                sg.Loaded += Grid_Loaded;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return sg;
        }

        /// <summary>
        /// Lays out a submeter's home screen. Row 0 holds VOS and VOG, each in its own control
        /// docked left. Row 1 holds AGC, with SNR stacked into AGC's control as a second tab, both
        /// in dB, and the summary display docked right. Parm set lookups are passed on even when
        /// null. Finally the window subscribes to the submeter's data-sequence live value so each
        /// new sequence refreshes this meter's charts and displays.
        /// </summary>
        private void SetupDefaultHomeScreenCharts(DataVisMeterView dvmv, SonicMeter meter, SubMeter submeter, C1DockControl dc)
        {
            try
            {
                // The dock control's Tag names the submeter it shows, matching the Tag set on its
                // tab in InitializeHomeScreen.
                dc.Tag = submeter;

                List<ParmSetItem> AllPaths = dvmv.GetParmSetsByInstance(submeter.ionumber);
                ParmSetItem psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/VOS/All Paths", submeter.ionumber);
                AddChartToHomeScreen(dvmv, psi, dc, 0, "VOS", Dock.Left, ChartType.Line, "", null, submeter.ionumber);

                psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/VOG/All Paths", submeter.ionumber);
                AddChartToHomeScreen(dvmv, psi, dc, 0, "VOG", Dock.Left, ChartType.Line, "", null, submeter.ionumber);

                psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/AGC Level/All Paths", submeter.ionumber);
                C1DockTabControl dtcAgc = AddChartToHomeScreen(dvmv, psi, dc, 1, "AGC", Dock.Left, ChartType.Line, "dB", null, submeter.ionumber);

                psi = ParmSetItem.FindChildByPath(AllPaths, "Live Data/SNR/All Paths", submeter.ionumber);
                // Passing dtcAgc makes SNR a second tab in AGC's control instead of a new control
                // in row 1.
                AddChartToHomeScreen(dvmv, psi, dc, 1, "SNR", Dock.Left, ChartType.Line, "dB", dtcAgc, submeter.ionumber);

                DataVisHomeScreenTextDisplay datadisp = AddPSITextVisualizationsToHomeScreen(dvmv, meter, submeter, dc, 1, Dock.Right);
                HomeScreenData.Add(datadisp);

                // A value that is not a WPFIssTag becomes null and no subscription is made; the
                // remove-then-add prevents a double handler when the same tag is reused across
                // rebuilds.
                DataSequenceTag = submeter.LiveValues["MeasAppl$I01$Results$DataSequence$Val"] as WPFIssTag;
                if (DataSequenceTag != null)
                {
                    DataSequenceTag.TagValueChanged -= new DataEventHandler(DataSequenceTag_TagValueChanged);
                    DataSequenceTag.TagValueChanged += new DataEventHandler(DataSequenceTag_TagValueChanged);
                    DataSequenceTags.Add(DataSequenceTag);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Runs on a worker thread but only reads the argument, taken as the meter name, and queues
        /// the same UI-thread refresh as DataSequenceTag_TagValueChanged, so DoWork returns at
        /// once.
        /// </summary>
        private void ChartUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string MeterName = e.Argument.ToString();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (SonicDataLoggingChart x in HomeScreenCharts)
                    {
                        if (x != null)
                        {
                            if (x.ChartMeter.Name == MeterName)
                            {
                                x.BatchDoDataSequenceChanged();
                            }
                        }
                    }

                    if (HomeScreenData != null)
                    {
                        foreach (DataVisHomeScreenTextDisplay datadisp in HomeScreenData)
                        {
                            if (datadisp != null)
                            {
                                if (datadisp.Meter.Name == MeterName)
                                {
                                    datadisp.UpdateAccumulators();
                                }
                            }
                        }
                    }


                }), null);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The sender must be a WPFIssTag; its MeterName is read on the raising thread before the
        /// refresh is queued on the dispatcher. All HomeScreenCharts and HomeScreenData entries are
        /// checked, so a tag from meter M2 refreshes every M2 chart and display across all its
        /// submeters and leaves other meters alone.
        /// </summary>
        private void DataSequenceTag_TagValueChanged(object sender, object data)
        {
            try
            {
                string MeterName = ((WPFIssTag)sender).MeterName;
                
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (SonicDataLoggingChart x in HomeScreenCharts)
                    {
                        if (x != null)
                        {
                            // Matching is by meter name, so charts for different meters that share
                            // one name are refreshed together.
                            if (x.ChartMeter.Name == MeterName)
                            {
                                x.BatchDoDataSequenceChanged();
                            }
                        }
                    }

                    if (HomeScreenData != null)
                    {
                        foreach (DataVisHomeScreenTextDisplay datadisp in HomeScreenData)
                        {
                            if (datadisp != null)
                            {
                                if (datadisp.Meter.Name == MeterName)
                                {
                                    datadisp.UpdateAccumulators();
                                }
                            }
                        }
                    }                   

                }), null);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Wraps a signal chart in a Grid named chartGrid inside a closeable tab, adds it to
        /// dtcCharts and selects it. Every call also enables floating on dtcCharts. The Loaded
        /// handler is attached once per new chart to put the cursor back.
        /// </summary>
        private tabSignals SetupSignalChart(string sTitle)
        {
            tabSignals ts = new tabSignals();
            try
            {
                C1DockTabItem tabitem = new C1DockTabItem();

                tabitem.Template = (ControlTemplate)Application.Current.FindResource("c1DockTabItemStyle");
                SetupCloseableTabItem(tabitem, sTitle, false);

                Grid gridChart = new Grid();
                gridChart.Children.Add(ts);
                gridChart.Name = "chartGrid";
                tabitem.Content = gridChart;
                this.dtcCharts.CanUserFloat = true;
                dtcCharts.Items.Add(tabitem);
                dtcCharts.SelectedItem = tabitem;

                ts.Loaded += new RoutedEventHandler(Chart_Loaded);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return ts;
        }

        /// <summary>
        /// Tears down in order: each dtcCharts tab has its editor closing call and registrations
        /// removed. Then the worker, chart, window and data-sequence tag handlers are detached.
        /// Last, for every meter in the selector, the submeter views' data-sequence handler, the
        /// tag-view handlers of the first parm set's items, and the selector's tag, MPC file, comm
        /// status and disconnect handlers are removed.
        /// </summary>
        private void SonicWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Only tabs in dtcCharts are visited; torn-off tabs held in dockControl do not
                // pass through RemoveTabItemTags here.
                foreach (C1DockTabItem dt in dtcCharts.Items)
                {
                    ReferenceVectors2 rv = dt.Content as ReferenceVectors2;
                    if (rv != null)
                    {
                        rv.ClosingReferenceVectors2();
                    }
                    RemoveTabItemTags(dt);
                }

                if (this.ChartUpdater != null)
                {
                    this.ChartUpdater.DoWork -= new DoWorkEventHandler(ChartUpdater_DoWork);
                }

                if (HomeScreenCharts != null)
                {
                    foreach (SonicDataLoggingChart x in HomeScreenCharts)
                    {
                        if (x != null)
                        {
                            if (x.mDataSequenceTag != null)
                            {
                                x.mDataSequenceTag.TagValueChanged -= new DataEventHandler(x.DataSequenceTagValueChanged);
                            }
                        }
                    }
                }
                
                if (this.DataSequenceTag != null)
                {
                    DataSequenceTag.TagValueChanged -= new DataEventHandler(DataSequenceTag_TagValueChanged);
                }

                foreach (WPFIssTag tag in DataSequenceTags)
                {
                    tag.TagValueChanged -= new DataEventHandler(DataSequenceTag_TagValueChanged);
                }

                if (dataVisSelector != null && dataVisSelector.Meters != null)
                {
                    foreach (DataVisMeterView dvmv in dataVisSelector.Meters)
                    {
                        if (dvmv != null && dvmv.Children != null)
                        {
                            foreach (object c in dvmv.Children)
                            {
                                DataVisSubMeterView dv = c as DataVisSubMeterView;
                                if (dv != null)
                                {
                                    if (dvmv != null && dvmv.Meter != null && dvmv.Meter.Tags != null && dvmv.Meter.Tags["DataSequence"] != null)
                                    {
                                        dvmv.Meter.Tags["DataSequence"].TagValueChanged -= new DataEventHandler(dv.DataVisMeterView_TagValueChanged);
                                    }

                                    // Only the items of the first parm set have their tag-view
                                    // handlers removed; further parm sets are not walked.
                                    if (dv.ParmSets != null && dv.ParmSets.Count > 0)
                                    {
                                        if (dv.ParmSets[0].Items != null)
                                        {
                                            foreach (ParmSetItem psi in dv.ParmSets[0].Items)
                                            {
                                                foreach (TagView tv in ParmSetItem.GetTagViews(psi))
                                                {
                                                    if (tv != null && tv.Tag != null)
                                                    {
                                                        tv.Tag.TagValueChanged -= new DataEventHandler(tv.mTag_TagValueChanged);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (this.DataSequenceTag != null)
                        {
                            DataSequenceTag.TagValueChanged -= new DataEventHandler(DataSequenceTag_TagValueChanged);
                        }

                        if (dvmv != null && dvmv.Meter != null)
                        {
                            if (dvmv.Meter.Tags != null && dvmv.Meter.Tags["DataSequence"] != null)
                            {
                                dvmv.Meter.Tags["DataSequence"].TagValueChanged -= new DataEventHandler(dataVisSelector.DataVisualizationSelector_TagValueChanged);
                            }

                            if (dvmv.Meter.MPCFileManager != null)
                            {
                                dvmv.Meter.MPCFileManager.MPCFileCreated -= new WPF.PL.WPFMain.Windows.Main.Graphing.SignalDataMgr.MPCFileCreatedDelegate(dataVisSelector.MPCFileManager_MPCFileCreated);
                                dvmv.Meter.MPCFileManager.MPCFileCreateFailed -= new WPF.PL.WPFMain.Windows.Main.Graphing.SignalDataMgr.MPCFileCreateFailedDelegate(dataVisSelector.MPCFileManager_MPCFileCreateFailed);
                            }

                            dvmv.Meter.CommStatusChanged -= new DataEventHandler(dataVisSelector.Meter_Initalized);
                            dvmv.Meter.Disconnected -= new DataEventHandler(dataVisSelector.Meter_Disconnected);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Builds home screens for the existing submeters of each connected meter, without
        /// recreating submeters as DoMeterInitialized does, and counts those meters. When LoadRef
        /// is true and none is connected, the data-sources pane slides open so a source can be
        /// picked. The arrow cursor is set after the try so it is restored even when setup fails.
        /// </summary>
        private void SonicWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                int cnt = 0;
                foreach (DataVisMeterView dvmv in dataVisSelector.Meters)
                {
                    if (dvmv.IsConnectedToMeter)
                    {
                        cnt += 1;
                        foreach (SubMeter submeter in dvmv.Meter.SubMeters)
                        {
                            InitializeHomeScreen(dvmv, dvmv.Meter, submeter);
                        }

                    }
                }

                dtcDataSources.DockWidth = 380;

                if (LoadRef)
                {
                    if (cnt == 0)
                    {
                        dtcDataSources.SlideOpen();
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            Mouse.SetCursor(Cursors.Arrow);
        }

        /// <summary>
        /// Preview runs before the tab control handles the press. The tab whose header is under the
        /// pointer, but not its close button, is recorded, selected and marked as a possible
        /// tear-off from the main tab control.
        /// </summary>
        private void SonicWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                foreach (C1DockTabItem dti in dtcCharts.Items)
                {
                    if (typeof(CloseableHeader) == dti.Header.GetType())
                    {
                        if (((UIElement)dti.Header).IsMouseOver && !((CloseableHeader)dti.Header).CloseButton.IsMouseOver)
                        {
                            dragtabitem = dti;
                            dtcCharts.SelectedItem = dti;
                            mousedownnormalWindow = true;
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Handles release for both drag cases. A press that started in dtcCharts and ended off the
        /// tab's header tears the tab off into a new floating single-tab control in dockControl. A
        /// press on a floating tab that ended off both its header and its floating control, while
        /// over this window, moves the tab back into dtcCharts. A release still over the header is
        /// a plain click and moves nothing.
        /// </summary>
        private void SonicWindow_PreviewMouseLeftButtonDownUp(object sender, MouseButtonEventArgs e)
        {
            try
            {

                if (mousedownnormalWindow == true)
                {
                    // Leaving the header is the only drag threshold; a release anywhere else, even
                    // inside dtcCharts, floats the tab.
                    if (!((UIElement)dragtabitem.Header).IsMouseOver)
                    {
                        mousedownnormalWindow = false;
                        dtcCharts.Items.Remove(dragtabitem);
                        C1DockTabControl d = new C1DockTabControl()
                        {
                            CanUserFloat = true,
                            CanUserDock = false,
                            CanUserHide = false,
                            CanUserReorder = false,
                            CanUserSlide = false,
                            ShowSingleTab = true,
                            TabStripPlacement = Dock.Top,
                            ShowHeader = true,
                            DockMode = DockMode.Floating,
                            Background = (Brush)this.FindResource("TabControlBackground")
                        };

                        // A fresh header carries only CloseButtonFloat_Click, because the old
                        // header's CloseButton_Click searches only dtcCharts and would not find a
                        // floating tab.
                        CloseableHeader ch = new CloseableHeader();
                        ch.CloseButton.Click += new RoutedEventHandler(CloseButtonFloat_Click);

                        ch.Title = ((CloseableHeader)dragtabitem.Header).Title;
                        dragtabitem.Header = ch;

                        // These hooks let the floating control start and finish the drag back; its
                        // MouseUp re-enters this handler with the floating flag set.
                        d.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(FloatingWindowMouseDown);
                        d.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(SonicWindow_PreviewMouseLeftButtonDownUp2);
                        d.MouseUp += new MouseButtonEventHandler(SonicWindow_PreviewMouseLeftButtonDownUp);
                        dockControl.Items.Add(d);
                        d.Items.Add(dragtabitem);
                        dragtabitem = null;
                    }
                }
                else if (mousedownFloatingWindow == true)
                {
                    // The parent is the floating C1DockTabControl built above, so re-docking
                    // relies on the tab still being its direct item.
                    if (!((UIElement)dragtabitem.Header).IsMouseOver && !((UIElement)dragtabitem.Parent).IsMouseOver && this.IsMouseOver)
                    {
                        mousedownFloatingWindow = false;
                        object tdctControl = dragtabitem.Parent;
                        ((C1DockTabControl)tdctControl).Items.Remove(dragtabitem);
                        ((C1DockTabControl)tdctControl).DockMode = DockMode.Normal;
                        // The emptied floating control is discarded; the close handler is then
                        // swapped back so closing searches dtcCharts again.
                        dockControl.Items.Remove(tdctControl);
                        ((CloseableHeader)dragtabitem.Header).CloseButton.Click -= CloseButtonFloat_Click;
                        ((CloseableHeader)dragtabitem.Header).CloseButton.Click += CloseButton_Click;
                        dtcCharts.Items.Add(dragtabitem);
                    }
                }

                // Both flags are cleared after every release, so an abandoned press cannot trigger
                // a later move.
                mousedownnormalWindow = false;
                mousedownFloatingWindow = false;
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void SonicWindow_PreviewMouseLeftButtonDownUp2(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Shared by data-logging and signal charts; resets the cursor the selector handlers set to
        /// wait once the new chart appears.
        /// </summary>
        private static void Chart_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The chart is built before the dock pane slides closed, whereas the grid handler closes
        /// the pane first.
        /// </summary>
        private void DataVisSelector_CreateChart(object sender, CreateVisualizationEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                CreateChartFromDragDrop(e);
                this.dockControl.SlideClose(true);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        private void DataVisSelector_CreateGrid(object sender, CreateVisualizationEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                dockControl.SlideClose(true);
                CreateGridFromDragDrop(e);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// The payload is an object array with the test run id at 0, as a boxed long, and the meter
        /// name at 2. Unboxing requires exactly a long, so a boxed int throws and is logged. The
        /// long is then narrowed to int, for example 42L gives 42. If no selector meter has that
        /// name, a new empty SonicMeter is passed to the report.
        /// </summary>
        private void DataVisSelector_CreateHealthCareReport(object sender, CreateVisualizationEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                dockControl.SlideClose(true);
                SonicMeter sm = new SonicMeter();

                foreach (DataVisMeterView dvmv in ((DataVisualizationSelector)sender).Meters)
                {
                    if (dvmv.Meter.Name == (string)((object[])e.Data)[2])
                    {
                        sm = dvmv.Meter;
                        break;
                    }
                }
                CreateHealthCareReport((int)(long)((object[])e.Data)[0], sm);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Only a submeter view payload starts a log; anything else is ignored.
        /// </summary>
        private void DataVisSelector_CreateLog(object sender, object data)
        {
            try
            {
                DataVisSubMeterView dv = data as DataVisSubMeterView;
                if (dv != null)
                {
                    CreateLog(dv);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Expects [meter view, reference case view, int instance]; a shorter array, other types or
        /// a non-int instance do nothing. The first reference editor found in dtcCharts' visual
        /// tree is reused when it belongs to this meter or has no meter. Otherwise, or when none is
        /// found, SetupCalibrationViewFromReferenceCase opens the case on inner tab 1, reusing a
        /// tab with the matching title.
        /// </summary>
        private void DataVisSelector_EditReferenceCase(object sender, CreateVisualizationEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                dockControl.SlideClose(true);

                object[] data = e.Data as object[];
                if (data != null)
                {
                    if (data.Length > 2)
                    {
                        DataVisMeterView dvmv = data[0] as DataVisMeterView;
                        if (dvmv != null)
                        {
                            DataVisReferenceCaseView rc = data[1] as DataVisReferenceCaseView;
                            if (rc != null)
                            {
                                int instance;
                                object oInst = data[2];
                                if (oInst is int)
                                {
                                    instance = (int)oInst;
                                    ReferenceVectors2 rv = Utils.FindVisualChild<ReferenceVectors2>(dtcCharts) as ReferenceVectors2;
                                    if (rv != null)
                                    {
                                        if (rv.MeterView != null && rv.MeterView != dvmv)
                                        {
                                            this.SetupCalibrationViewFromReferenceCase(dvmv, rc, 1, instance);
                                        }
                                        else
                                        {
                                            DataVisSubMeterView submeterview = GetDataVisSubMeterView(dvmv, instance);
                                            rv.ShowReferenceCase(dvmv, rc, submeterview);
                                        }
                                    }
                                    else
                                    {
                                        this.SetupCalibrationViewFromReferenceCase(dvmv, rc, 1, instance);
                                    }
                                }
                            }
                        }
                    }
                }
                Mouse.SetCursor(Cursors.Arrow);

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Expects [meter view, reference case view]. The dialog opens in the meter's
        /// reference-case folder when that preference is non-empty. The exporter is chosen by
        /// substring on the upper-cased file name: ".RCS" anywhere wins, so case.rcs.xml goes to
        /// the reference case manager. Otherwise ".XML" uses a ReferenceSetManager bound to the
        /// meter, and a name with neither exports nothing and shows no message.
        /// </summary>
        private void DataVisSelector_ExportReferenceCase(object sender, object data)
        {
            try
            {
                DataVisMeterView dvmv = (DataVisMeterView)((object[])data)[0];
                DataVisReferenceCaseView rc = (DataVisReferenceCaseView)((object[])data)[1];

                Microsoft.Win32.SaveFileDialog svd = new Microsoft.Win32.SaveFileDialog()
                {
                    Title = mLanguage.GetText("ExportReferenceCase"),
                    Filter = mLanguage.GetText("ReferenceCaseFiles")
                };

                if (dvmv.Meter != null)
                {
                    if (dvmv.Meter.Preferences != null)
                    {
                        if (dvmv.Meter.Preferences.RefCaseFolder != null && dvmv.Meter.Preferences.RefCaseFolder != String.Empty)
                        {
                            svd.InitialDirectory = dvmv.Meter.Preferences.RefCaseFolder;
                        }
                    }
                }

                if ((bool)svd.ShowDialog())
                {
                    try
                    {
                        if (svd.FileName.ToUpper().Contains(".RCS"))
                        {
                            if (dvmv.Meter.ReferenceCaseManager.ExportReferenceCase(rc.ReferenceCase, svd.FileName))
                            {
                                MidafenMessageBox.ShowDialog(mLanguage.GetText("ReferenceCaseExportSuccessMessage"), mLanguage.GetText("ReferenceCaseExportHeader"), MessageBoxButton.OK);
                            }
                            else
                            {
                                MidafenMessageBox.ShowDialog(mLanguage.GetText("ReferenceCaseExportFailedMessage"), mLanguage.GetText("ReferenceCaseExportHeader"), MessageBoxButton.OK);
                            }
                        }
                        else if (svd.FileName.ToUpper().Contains(".XML"))
                        {
                            ReferenceSetManager RefMgr = new ReferenceSetManager();
                            RefMgr.ReferenceMeter = dvmv.Meter;

                            bool result = RefMgr.Export(rc.ReferenceCase, svd.FileName);

                            if (result)
                            {
                                MidafenMessageBox.ShowDialog(mLanguage.GetText("ReferenceCaseExportSuccessMessage"), mLanguage.GetText("ReferenceCaseExportHeader"), MessageBoxButton.OK);
                            }
                            else
                            {
                                MidafenMessageBox.ShowDialog(mLanguage.GetText("ReferenceCaseExportFailedMessage"), mLanguage.GetText("ReferenceCaseExportHeader"), MessageBoxButton.OK);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex, "");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Expects the meter view at index 0 and picks the importer the same way as export. The RCS
        /// path derives an import name and checks it against the meter's cases by exact name. On a
        /// duplicate it asks for a new name through the add-case dialog, and cancelling that
        /// aborts. A null import is not added.
        /// </summary>
        private void DataVisSelector_ImportReferenceCase(object sender, object data)
        {
            try
            {
                DataVisMeterView dvmv = (DataVisMeterView)((object[])data)[0];

                Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog()
                {
                    Title = mLanguage.GetText("ImportReferenceCase"),
                    Filter = mLanguage.GetText("ReferenceCaseFiles")
                };

                if (dvmv.Meter != null)
                {
                    if (dvmv.Meter.Preferences != null)
                    {
                        if (dvmv.Meter.Preferences.RefCaseFolder != null && dvmv.Meter.Preferences.RefCaseFolder != String.Empty)
                        {
                            ofd.InitialDirectory = dvmv.Meter.Preferences.RefCaseFolder;
                        }
                    }
                }

                if ((bool)ofd.ShowDialog())
                {

                    try
                    {
                        if (ofd.FileName.ToUpper().Contains(".RCS"))
                        {
                            string newName = dvmv.Meter.ReferenceCaseManager.GetReferenceCaseImportName(dvmv.Name, ofd.FileName);

                            bool duplicateFound = false;
                            foreach (ReferenceCase dataVisReferenceCaseView in dvmv.Meter.ReferenceCases)
                            {
                                if (dataVisReferenceCaseView.Name == newName)
                                {
                                    duplicateFound = true;
                                    break;
                                }
                            }

                            bool cancelImport = false;
                            string finalCaseName = newName;
                            if (duplicateFound)
                            {
                                MidafenMessageBox.ShowDialog(mLanguage.GetText("RefCaseImportDuplicateMessage"), mLanguage.GetText("RefCaseImportDuplicateHeader"), MessageBoxButton.OK);
                                AddReferenceCase arc = new AddReferenceCase(dvmv.Meter.Name, dvmv.Meter.MCE);
                                if (arc.ShowDialog() == true)
                                {
                                    finalCaseName = arc.CaseName;
                                }
                                else
                                {
                                    cancelImport = true;
                                }
                            }
                            if (!cancelImport)
                            {
                                ReferenceCase refcase = dvmv.Meter.ReferenceCaseManager.ImportReferenceCase(dvmv.Name, ofd.FileName, finalCaseName);
                                if (refcase != null)
                                {
                                    dvmv.Meter.ReferenceCases.Add(refcase);
                                }
                            }
                        }
                        else if (ofd.FileName.ToUpper().Contains(".XML"))
                        {
                            ReferenceSetManager RefMgr = new ReferenceSetManager();
                            RefMgr.ReferenceMeter = dvmv.Meter;

                            // The out argument overwrites this initial value. Any result other
                            // than NONE or CANCELLED shows its message and adds nothing, even when
                            // a case object was returned.
                            RefCaseImportResponse result = RefCaseImportResponse.NONE;
                            ReferenceCase refcase = RefMgr.Import(ofd.FileName, out result);

                            if (result != RefCaseImportResponse.NONE && result != RefCaseImportResponse.CANCELLED)
                            {
                                string msg = String.Empty;
                                switch (result)
                                {
                                    case RefCaseImportResponse.FILE_NOT_FOUND:
                                        msg = "RefCaseImportFNF";
                                        break;
                                    case RefCaseImportResponse.METER_TYPE_MISMATCH:
                                        msg = "RefCaseImportMT";
                                        break;
                                    case RefCaseImportResponse.PARSE_FAILURE:
                                        msg = "RefCaseImportE";
                                        break;
                                }
                                MidafenMessageBox.ShowDialog(mLanguage.GetText(msg), mLanguage.GetText("RefCaseImportHeader"), MessageBoxButton.OK);
                            }
                            else if (result != RefCaseImportResponse.CANCELLED && refcase != null)
                            {
                                dvmv.Meter.ReferenceCases.Add(refcase);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex, "");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Expects [meter view, int instance]. A case created by the meter's manager is added to
        /// the meter and opened with startindex 0 and newref true. An existing reference tab for
        /// the same meter name therefore gets a fresh editor instead of keeping the old one.
        /// </summary>
        private void DataVisSelector_NewReferenceCase(object sender, object data)
        {
            try
            {
                object[] lst = data as object[];
                if (lst != null)
                {
                    if (lst.Length > 1)
                    {
                        DataVisMeterView dvmv = lst[0] as DataVisMeterView;
                        if (dvmv != null)
                        {
                            int instance;
                            object oInst = lst[1];
                            if (oInst is int)
                            {
                                instance = (int)oInst;
                                ReferenceCase rc = dvmv.Meter.ReferenceCaseManager.CreateReferenceCase(dvmv.Name, 0);

                                if (rc != null)
                                {
                                    dvmv.Meter.ReferenceCases.Add(rc);
                                    dockControl.SlideClose(true);

                                    DataVisReferenceCaseView rcv = new DataVisReferenceCaseView(dvmv.Meter.MCE, rc, dvmv.Meter);
                                    SetupCalibrationViewFromReferenceCase(dvmv, rcv, 0, instance, true);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Expects [meter view, submeter view] and always opens a new editor tab through
        /// SetupCalibrationView; other payloads only move the cursor.
        /// </summary>
        private void DataVisSelector_OpenCalibration(object sender, object e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                dockControl.SlideClose(true);
                object[] data = e as object[];

                if (data != null)
                {
                    if (data.Length > 1)
                    {
                        DataVisMeterView meterview = data[0] as DataVisMeterView;
                        if (meterview != null)
                        {
                            DataVisSubMeterView submeterview = data[1] as DataVisSubMeterView;
                            if (submeterview != null)
                            {
                                this.SetupCalibrationView(meterview, submeterview);
                            }
                        }
                    }
                }
                Mouse.SetCursor(Cursors.Arrow);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// A meter view payload builds home screens for all its submeters; a (meter view, submeter
        /// view) tuple builds one. Each request adds new tabs, since InitializeHomeScreen does not
        /// check for existing ones.
        /// </summary>
        private void DataVisSelector_ShowMeterHomeScreen(object sender, object e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Wait);
                dockControl.SlideClose(true);
                DataVisMeterView dv = e as DataVisMeterView;
                if (dv != null)
                {
                    LoadAllHomeScreens(dv);
                }
                else
                {
                    Tuple<DataVisMeterView, DataVisSubMeterView> t = e as Tuple<DataVisMeterView, DataVisSubMeterView>;
                    if (t != null)
                    {
                        InitializeHomeScreen(t.Item1, t.Item2.Meter, t.Item2.SubMeter);
                    }
                }
                Mouse.SetCursor(Cursors.Arrow);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Has no try of its own, so a failure stops the remaining submeters and is logged by the
        /// calling handler.
        /// </summary>
        private void LoadAllHomeScreens(DataVisMeterView dvmv)
        {
            foreach (SubMeter submeter in dvmv.Meter.SubMeters)
            {
                InitializeHomeScreen(dvmv, dvmv.Meter, submeter);
            }
        }
        private void DataVisSelector_logAdded(object sender, DataVisLogView e)
        {
        }
        /// <summary>
        /// Grid counterpart of Chart_Loaded, restoring the arrow cursor once a new SonicGrid has
        /// loaded.
        /// </summary>
        private static void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }
        private void DtcCharts_TabItemClosing(object sender, CancelSourceEventArgs e)
        {
        }

        private void DtcCharts_TabItemClosed(object sender, SourcedEventArgs e)
        {
        }
    }
}
