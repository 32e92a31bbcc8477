/*
 * Builds and drives the data-source tree from the meters of the main window. DataVisOverallView
 * supplies the top-level nodes. Every node keeps its data object in Tag, and its name and children
 * are found by reflection. Children are built when a node is first expanded and rebuilt when their
 * collection changes. GetVisualization turns a node into a format and data object, and the same
 * result is used for dragging, double-clicking and the Chart and Grid menu entries. Meter,
 * signal-file and log events are subscribed per meter and mostly passed on through this control's
 * events, on the UI thread where they touch controls.
 */
namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using HealthCareDataModel;
    using ISSLib.Delegates;
    using PrireRia;
    using PrireRia.Utils;
    using WPF.PL.WPFMain.CustomControls;
    using WPF.PL.WPFMain.Windows.Main.DataLogging;
    using WPF.PL.WPFMain.Windows.Main.Graphing;

    public delegate void CreateVisualizationEventHandler(object sender, CreateVisualizationEventArgs e);

    /// <summary>
    /// The data is whatever BuildMenu passes: a single view, a Tuple of meter and sub-meter, or an
    /// object array whose layout depends on the event.
    /// </summary>
    public delegate void DataVisSelectorEventHandler(object sender, object data);

    public delegate void DataVisLogAddedEventHandler(object sender, DataVisLogView e);

    /// <summary>
    /// The data-source tree of the data visualization window: the meters with their sub-meters,
    /// live values, logs, signal (MPC) files, archives, customer-service files, health-care reports
    /// and reference cases, and the files found on disk. A node's context menu, a double click or a
    /// drag onto the chart area raises the event that the window turns into a chart, a grid, a
    /// report, a log or a reference-case screen. The drag data carries the format names the charts
    /// accept (e.g. "MeterTag_Format", "DataLoggingSessionTag_Format"). The tree is built lazily:
    /// a node's children are made when it is expanded, and they follow their collection's changes.
    /// </summary>
    public partial class DataVisualizationSelector : UserControl
    {
        /// <summary>
        /// Placeholder child. It makes a collapsed node show an expander before its real children
        /// exist, and finding it as the only child marks a node that has never been filled.
        /// </summary>
        private const string DummyChild = "...";

        private Midafen.Languages.LanguageManager mLanguage;
        /// <summary>
        /// Position where the left button went down, relative to the window, used to tell a drag
        /// from a click.
        /// </summary>
        private Point mDragStart;

        public DataVisualizationSelector()
        {
            InitializeComponent();
            // Starts empty so the loops and OverallView still work when the main window has no
            // meters.
            Meters = new ObservableCollection<DataVisMeterView>();
            // The tree is built here, not at Loaded: the window's Loaded (raised before its children's)
            // shows the home screens of the meters listed by then.
            UserControl_Loaded(this, null);
        }

        #region Events

        public event CreateVisualizationEventHandler CreateChart;
        public event CreateVisualizationEventHandler CreateGrid;
        public event CreateVisualizationEventHandler CreateHealthCareReport;
        public event CreateVisualizationEventHandler EditReferenceCase;
        public event DataVisSelectorEventHandler CreateLog;
        public event DataVisSelectorEventHandler ExportReferenceCase;
        public event DataVisSelectorEventHandler ImportReferenceCase;
        public event DataVisSelectorEventHandler NewReferenceCase;
        public event DataVisSelectorEventHandler OpenCalibration;
        public event DataVisSelectorEventHandler ShowMeterHomeScreen;
        public event DataVisSelectorEventHandler MeterInitialized;
        public event DataVisSelectorEventHandler MeterDisconnected;
        /// <summary>
        /// Passes on the DataLoggingSessionView from a meter's DataLoggingManager when a log is
        /// added.
        /// </summary>
        public event DataVisLogAddedEventHandler logAdded;

        #endregion

        public ObservableCollection<DataVisMeterView> Meters { get; private set; }

        /// <summary>
        /// Root of the tree. Its Children become the top-level nodes, and its FileSystemLogs and
        /// FileSystemMPCFiles groups are compared by reference in BuildMenu.
        /// </summary>
        public DataVisOverallView OverallView { get; private set; }

        #region Building

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
                FrmMain main = Application.Current.MainWindow as FrmMain;
                if (main != null && main.Meters != null)
                {
                    // Meters is replaced only when the main window is a FrmMain with meters;
                    // otherwise the empty list stays.
                    Meters = DataVisMeterView.CreateList(main.Meters);
                }
                OverallView = new DataVisOverallView(Meters);
                foreach (DataVisMeterView dvmv in Meters)
                {
                    SubscribeMeter(dvmv);
                }
                // The tree is cleared before it is filled, so a second call rebuilds it instead of
                // adding the nodes twice.
                tvDataSources.Items.Clear();
                foreach (object child in OverallView.Children)
                {
                    TreeViewItem item = MakeNode(child);
                    item.IsExpanded = true;
                    tvDataSources.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the tree keeps the nodes added up to that point.
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so subscribing the same meter again still
        /// leaves one handler per event.
        /// </summary>
        private void SubscribeMeter(DataVisMeterView dvmv)
        {
            SonicMeter meter = dvmv.Meter;
            if (meter.Tags != null && meter.Tags["DataSequence"] != null)
            {
                meter.Tags["DataSequence"].TagValueChanged -= new DataEventHandler(DataVisualizationSelector_TagValueChanged);
                meter.Tags["DataSequence"].TagValueChanged += new DataEventHandler(DataVisualizationSelector_TagValueChanged);
            }
            if (meter.MPCFileManager != null)
            {
                meter.MPCFileManager.MPCFileCreated -= new SignalDataMgr.MPCFileCreatedDelegate(MPCFileManager_MPCFileCreated);
                meter.MPCFileManager.MPCFileCreated += new SignalDataMgr.MPCFileCreatedDelegate(MPCFileManager_MPCFileCreated);
                meter.MPCFileManager.MPCFileCreateFailed -= new SignalDataMgr.MPCFileCreateFailedDelegate(MPCFileManager_MPCFileCreateFailed);
                meter.MPCFileManager.MPCFileCreateFailed += new SignalDataMgr.MPCFileCreateFailedDelegate(MPCFileManager_MPCFileCreateFailed);
            }
            meter.CommStatusChanged -= new DataEventHandler(Meter_Initalized);
            meter.CommStatusChanged += new DataEventHandler(Meter_Initalized);
            meter.Disconnected -= new DataEventHandler(Meter_Disconnected);
            meter.Disconnected += new DataEventHandler(Meter_Disconnected);
            if (meter.DataLoggingManager != null)
            {
                meter.DataLoggingManager.LogAddedHandlers -= DataLoggingManager_LogAddedHandlers;
                meter.DataLoggingManager.LogAddedHandlers += DataLoggingManager_LogAddedHandlers;
            }
        }

        /// <summary>
        /// A tree node for an item; items with children get a placeholder child until expanded.
        /// </summary>
        private TreeViewItem MakeNode(object data)
        {
            // Tag holds the data object; the expand, menu, drag and ancestor lookups all read it
            // from there.
            TreeViewItem item = new TreeViewItem() { Header = GetName(data), Tag = data };
            IEnumerable children = GetChildren(data);
            // An archive file gets a placeholder even without a child list, because its entries
            // appear only after LoadArchiveFile runs on expansion.
            if (children != null || data is ArchiveFileView)
            {
                item.Items.Add(DummyChild);
                item.Expanded += Node_Expanded;
                INotifyCollectionChanged observable = children as INotifyCollectionChanged;
                if (observable != null)
                {
                    // Change notices can arrive on another thread, so the refill is queued on the
                    // dispatcher. The subscription lasts as long as the collection holds the
                    // handler.
                    observable.CollectionChanged += (s, e) => Dispatcher.BeginInvoke(new Action(() => RefillNode(item)));
                }
            }
            return item;
        }

        private void Node_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            // Expanded bubbles up from child nodes, so only the node that was itself expanded is
            // handled.
            if (item == null || e.OriginalSource != item)
            {
                return;
            }
            // The node is filled only on its first expansion, while the placeholder is its only
            // child. Later changes come through RefillNode.
            if (item.Items.Count == 1 && DummyChild.Equals(item.Items[0]))
            {
                LoadIfShell(item.Tag);
                RefillNode(item);
            }
        }

        private void RefillNode(TreeViewItem item)
        {
            // A collapsed node that was never opened keeps its placeholder, so collection changes
            // do not build its children early.
            if (!item.IsExpanded && item.Items.Count == 1 && DummyChild.Equals(item.Items[0]))
            {
                return;
            }
            // Every child node is recreated, so nodes that were expanded below this one come back
            // collapsed.
            item.Items.Clear();
            IEnumerable children = GetChildren(item.Tag);
            if (children != null)
            {
                // Works on a copy, so changes made while the nodes are being built do not break
                // the loop. String entries are skipped.
                foreach (object child in children.Cast<object>().ToArray())
                {
                    if (child is string)
                    {
                        continue;
                    }
                    item.Items.Add(MakeNode(child));
                }
            }
        }

        /// <summary>
        /// A log, archive, signal file or customer-service package listed as a shell reads its file
        /// when first opened in the tree.
        /// </summary>
        private void LoadIfShell(object data)
        {
            try
            {
                ArchiveFileView archiveView = data as ArchiveFileView;
                if (archiveView != null)
                {
                    archiveView.LoadArchiveFile();
                }
                CSFileView packageView = data as CSFileView;
                if (packageView != null)
                {
                    packageView.LoadEntries();
                }
                MPCFileView mpcView = data as MPCFileView;
                // A signal file is read only while its view holds no entries.
                if (mpcView != null && mpcView.mMPCFile.Count == 0)
                {
                    mpcView.LoadMPCFileView(new MPCFile(mpcView.FilePath));
                }
                DataVisLogView dlv = data as DataVisLogView;
                // A log is read from its file once, while the view is not yet Loaded.
                if (dlv != null && !dlv.Loaded)
                {
                    SonicMeter meter = dlv.Meter as SonicMeter;
                    dlv.DataLoggingSession.InitFromExistingFile(dlv.FilePath, meter, true);
                    // The sub-meter's ionumber, or 1 when the log has no sub-meter.
                    int instance = dlv.DataLoggingSession.SubMeter != null ? dlv.DataLoggingSession.SubMeter.ionumber : 1;
                    // The shell's entries are cleared before the view is rebuilt from the loaded
                    // session.
                    dlv.Children.Clear();
                    dlv.InitVisLogViewLoaded(dlv.DataLoggingSession, dlv.Meter, true, instance);
                }
            }
            catch (Exception ex)
            {
                // A file that fails to load is only logged; the node then shows whatever children
                // already exist.
                Utils.WriteException(ex, "");
            }
        }

        private static IEnumerable GetChildren(object data)
        {
            // Strings such as the placeholder, and tag views, are leaves.
            if (data == null || data is string || data is TagView)
            {
                return null;
            }
            ParmSetItem psi = data as ParmSetItem;
            if (psi != null)
            {
                // A parameter item without items is a leaf.
                return psi.HasItems ? psi.Items : null;
            }
            // The first of these names that exists as an enumerable, non-string property wins, so
            // a type with both Children and Items uses Children. A property whose value is null
            // makes the node a leaf.
            foreach (string name in new[] { "Children", "Items", "PathViews", "ArchiveDataList" })
            {
                PropertyInfo pi = data.GetType().GetProperty(name);
                if (pi != null && typeof(IEnumerable).IsAssignableFrom(pi.PropertyType) && pi.PropertyType != typeof(string))
                {
                    return pi.GetValue(data, null) as IEnumerable;
                }
            }
            return null;
        }

        private static string GetName(object data)
        {
            PropertyInfo pi = data.GetType().GetProperty("Name");
            object name = pi != null && pi.PropertyType == typeof(string) ? pi.GetValue(data, null) : null;
            // Uses a string Name property if it is not null, and otherwise ToString.
            return name != null ? (string)name : data.ToString();
        }

        #endregion

        #region Finding parents

        /// <summary>
        /// Walks up the visual tree starting with the item itself, so a node whose own Tag is a T
        /// returns itself. Returns null when no node above holds a T.
        /// </summary>
        private static T FindAncestorData<T>(TreeViewItem item) where T : class
        {
            DependencyObject d = item;
            while (d != null)
            {
                TreeViewItem tvi = d as TreeViewItem;
                if (tvi != null && tvi.Tag is T)
                {
                    return (T)tvi.Tag;
                }
                d = VisualTreeHelper.GetParent(d);
            }
            return null;
        }

        private DataVisMeterView GetMeterView(DataVisSubMeterView submeterview)
        {
            // Finds the meter whose Children contain this sub-meter view, or null.
            return Meters.FirstOrDefault(m => m.Children.Contains(submeterview));
        }

        #endregion

        #region Visualizations

        /// <summary>
        /// The format and data a node is shown with as a chart or grid; null when the node has none.
        /// </summary>
        private CreateVisualizationEventArgs GetVisualization(TreeViewItem item)
        {
            object data = item.Tag;
            // Shells are loaded first, so a drag, a double click or a menu acts on loaded data.
            LoadIfShell(data);
            ParmSetItem psi = data as ParmSetItem;
            if (psi != null)
            {
                // A parameter under a log is shown from that log; only when there is no log above
                // it is it shown live from its sub-meter. A parameter under neither gives null.
                DataVisLogView logView = FindAncestorData<DataVisLogView>(item);
                if (logView != null)
                {
                    return new CreateVisualizationEventArgs() { Format = "DataLoggingSessionTag_Format", Data = new DataLoggingSessionViewDragDropInfo(logView.DataLoggingSession, psi) };
                }
                DataVisSubMeterView submeterview = FindAncestorData<DataVisSubMeterView>(item);
                if (submeterview != null)
                {
                    return new CreateVisualizationEventArgs() { Format = "MeterTag_Format", Data = new DataVisSubMeterViewDragDropInfo(submeterview, psi) };
                }
                return null;
            }
            if (data is MPCFileView)
            {
                return new CreateVisualizationEventArgs() { Format = "MPCFile_Format", Data = data };
            }
            MPCFilePathView pathView = data as MPCFilePathView;
            if (pathView != null)
            {
                MPCFileView fileView = FindAncestorData<MPCFileView>(item);
                // FileName is null when no signal-file node lies above the path.
                return new CreateVisualizationEventArgs() { Format = "MPCFilePath_Format", Data = new MPCFilePathDragDropInfo() { FileName = fileView != null ? fileView.FilePath : null, PathView = pathView } };
            }
            ArchiveFileView archiveFileView = data as ArchiveFileView;
            if (archiveFileView != null)
            {
                return new CreateVisualizationEventArgs() { Format = "ArchiveFilePath_Format", Data = new ArchiveFileDragDropInfo() { FileName = archiveFileView.archivefile.FilePath, ArchiveView = archiveFileView } };
            }
            ArchiveDataView archiveDataView = data as ArchiveDataView;
            if (archiveDataView != null)
            {
                ArchiveFileView parentFile = FindAncestorData<ArchiveFileView>(item);
                return new CreateVisualizationEventArgs() { Format = "ArchiveDataPath_Format", Data = new ArchiveDataDragDropInfo() { FileName = parentFile != null ? parentFile.archivefile.FilePath : null, ArchiveView = archiveDataView } };
            }
            CSFileView csFileView = data as CSFileView;
            if (csFileView != null)
            {
                // A package gives null here, so it offers no chart, grid or drag.
                return csFileView.GetGridEventArgs();
            }
            return null;
        }

        private void RaiseVisualization(CreateVisualizationEventHandler handler, CreateVisualizationEventArgs e)
        {
            // Nothing is raised when no one listens or the node has nothing to show.
            if (handler != null && e != null)
            {
                handler(this, e);
            }
        }

        private void Raise(DataVisSelectorEventHandler handler, object data)
        {
            if (handler != null)
            {
                handler(this, data);
            }
        }

        #endregion

        #region Mouse and menus

        /// <summary>
        /// Climbs from the element under the mouse to its node. Non-visual elements such as text
        /// runs are climbed through their logical parent. Returns null outside any node.
        /// </summary>
        private static TreeViewItem ItemUnder(DependencyObject d)
        {
            while (d != null && !(d is TreeViewItem))
            {
                d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            }
            return d as TreeViewItem;
        }

        private void tvDataSources_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mDragStart = e.GetPosition(null);
        }

        private void tvDataSources_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = mDragStart - e.GetPosition(null);
            // The drag starts only once the mouse has moved past the system drag distance on
            // either axis. With a distance of 4, a move of 3 by 2 stays a click.
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            TreeViewItem item = ItemUnder(e.OriginalSource as DependencyObject);
            if (item == null)
            {
                return;
            }
            CreateVisualizationEventArgs v = GetVisualization(item);
            if (v != null)
            {
                DataObject dragData = new DataObject(v.Format, v.Data);
                // Also sets a Text form without the "_Format" suffix, so "MPCFile_Format" becomes
                // "MPCFile". DoDragDrop does not return until the drop ends.
                dragData.SetData("Text", v.Format.Replace("_Format", string.Empty));
                DragDrop.DoDragDrop(item, dragData, DragDropEffects.Copy);
            }
        }

        private void tvDataSources_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = ItemUnder(e.OriginalSource as DependencyObject);
            // Acts only when the node under the mouse is the selected one.
            if (item == null || item != tvDataSources.SelectedItem)
            {
                return;
            }
            CreateVisualizationEventArgs v = GetVisualization(item);
            if (v != null)
            {
                // A CSV file opens as a grid; everything else opens as a chart.
                RaiseVisualization(v.Format == "CSVFile_Format" ? CreateGrid : CreateChart, v);
                e.Handled = true;
            }
        }

        private void tvDataSources_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = ItemUnder(e.OriginalSource as DependencyObject);
            if (item == null)
            {
                return;
            }
            // The node is selected first, so the menu visibly belongs to it. An empty menu is not
            // assigned, and the node keeps any menu it had before.
            item.IsSelected = true;
            ContextMenu menu = BuildMenu(item);
            if (menu.Items.Count > 0)
            {
                item.ContextMenu = menu;
            }
        }

        private static void AddMenuItem(ContextMenu menu, string header, Action action)
        {
            MenuItem mi = new MenuItem() { Header = header };
            // An exception from a menu action is logged and goes no further.
            mi.Click += (s, e) =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Utils.WriteException(ex, "");
                }
            };
            menu.Items.Add(mi);
        }

        private ContextMenu BuildMenu(TreeViewItem item)
        {
            ContextMenu menu = new ContextMenu();
            object data = item.Tag;

            CreateVisualizationEventArgs v = GetVisualization(item);
            if (v != null)
            {
                // Every node that can be shown gets Grid, and all except CSV files also get Chart.
                if (v.Format != "CSVFile_Format")
                {
                    AddMenuItem(menu, mLanguage.GetText("Chart"), () => RaiseVisualization(CreateChart, v));
                }
                AddMenuItem(menu, mLanguage.GetText("Grid"), () => RaiseVisualization(CreateGrid, v));
            }

            DataVisMeterView meterView = data as DataVisMeterView;
            if (meterView != null)
            {
                AddMenuItem(menu, mLanguage.GetText("HomeScreen"), () => Raise(ShowMeterHomeScreen, meterView));
                AddMenuItem(menu, mLanguage.GetText("ImportReferenceCase"), () => Raise(ImportReferenceCase, new object[] { meterView }));
            }

            DataVisSubMeterView submeterView = data as DataVisSubMeterView;
            if (submeterView != null)
            {
                DataVisMeterView parent = GetMeterView(submeterView);
                AddMenuItem(menu, mLanguage.GetText("HomeScreen"), () => Raise(ShowMeterHomeScreen, Tuple.Create(parent, submeterView)));
                AddMenuItem(menu, mLanguage.GetText("NewDataLog"), () => Raise(CreateLog, submeterView));
                AddMenuItem(menu, mLanguage.GetText("NewReferenceCase"), () => Raise(NewReferenceCase, new object[] { parent, submeterView.SubMeter.ionumber }));
                AddMenuItem(menu, mLanguage.GetText("OpenCalibration"), () => Raise(OpenCalibration, new object[] { parent, submeterView }));
                AddMenuItem(menu, mLanguage.GetText("Archives"), () => new frmArchives(submeterView.Meter).ShowDialog());
            }

            DataVisLogView logView = data as DataVisLogView;
            // Log actions are offered only for a log under a sub-meter; logs opened in the
            // file-system group get none.
            DataVisSubMeterView logOwner = logView != null ? FindAncestorData<DataVisSubMeterView>(item) : null;
            if (logOwner != null)
            {
                DataLoggingManager dlm = logOwner.Meter.DataLoggingManager;
                DataLoggingSession dls = logView.DataLoggingSession;
                if (dls.State != DataLoggingSession.LogState.STOPPED)
                {
                    AddMenuItem(menu, mLanguage.GetText("StopLog"), () => dls.Stop());
                }
                AddMenuItem(menu, mLanguage.GetText("ExportLog"), () => dlm.ExportLog(dls));
                AddMenuItem(menu, mLanguage.GetText("DeleteLog"), () =>
                {
                    dlm.DeleteLogFromDisk(dls);
                    // The log leaves the lists only if its file is gone after the delete, so a
                    // failed delete keeps the node.
                    if (!System.IO.File.Exists(dls.OutputFile))
                    {
                        dlm.Logs.Remove(dls);
                        dlm.LogViews.Remove(logView);
                        logOwner.LogList.Items.Remove(logView);
                    }
                });
            }

            DataVisReferenceCaseView caseView = data as DataVisReferenceCaseView;
            if (caseView != null)
            {
                DataVisSubMeterView owner = FindAncestorData<DataVisSubMeterView>(item);
                if (owner != null)
                {
                    DataVisMeterView parent = GetMeterView(owner);
                    AddMenuItem(menu, mLanguage.GetText("EditReferenceCase"), () => RaiseVisualization(EditReferenceCase, new CreateVisualizationEventArgs() { Data = new object[] { parent, caseView, owner.SubMeter.ionumber } }));
                    AddMenuItem(menu, mLanguage.GetText("ExportReferenceCase"), () => Raise(ExportReferenceCase, new object[] { parent, caseView }));
                }
            }

            // The group nodes are matched by reference to the objects held by OverallView.
            if (OverallView != null && data == OverallView.FileSystemLogs)
            {
                AddMenuItem(menu, mLanguage.GetText("OpenDataLog"), () => OpenFile("*.dat|*.dat", path =>
                {
                    DataLoggingSession dls = new DataLoggingSession();
                    dls.InitFromExistingFile(path, null, true);
                    // A log opened from disk has no meter and is added to the file-system group.
                    OverallView.FileSystemLogs.Items.Add(new DataVisLogView(dls, null, null));
                }));
            }
            if (OverallView != null && data == OverallView.FileSystemMPCFiles)
            {
                AddMenuItem(menu, mLanguage.GetText("OpenSignalFile"), () => OpenFile(mLanguage.GetText("MPCFilesFormat"), path =>
                    OverallView.FileSystemMPCFiles.Items.Add(new MPCFileView(new MPCFile(path), null))));
            }

            DataVisHealthCareReportView reportView = data as DataVisHealthCareReportView;
            if (reportView != null)
            {
                // The report receives the test run's ID, the test run and the meter name, in that
                // order.
                AddMenuItem(menu, mLanguage.GetText("Report"), () => RaiseVisualization(CreateHealthCareReport, new CreateVisualizationEventArgs() { Data = new object[] { reportView.TestRun.ID, reportView.TestRun, reportView.MeterName } }));
            }

            return menu;
        }

        /// <summary>
        /// Asks for a file and hands its path on; the file-system groups list only what the user opened.
        /// </summary>
        private static void OpenFile(string filter, Action<string> open)
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog() { Filter = filter };
            // ShowDialog returns a nullable bool, and only true, meaning the user chose a file,
            // opens it.
            if (ofd.ShowDialog() == true)
            {
                open(ofd.FileName);
            }
        }

        #endregion

        #region Meter events

        /// <summary>
        /// A new data set of a meter: the meter's node title shows the time of its last data.
        /// </summary>
        public void DataVisualizationSelector_TagValueChanged(object sender, object data)
        {
            // Runs on the UI thread. The meter node whose DataSequence tag raised the event is
            // found by searching the built nodes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (TreeViewItem meterNode in FindNodes<DataVisMeterView>(tvDataSources.Items))
                {
                    DataVisMeterView dvmv = (DataVisMeterView)meterNode.Tag;
                    if (dvmv.Meter.Tags != null && dvmv.Meter.Tags["DataSequence"] == sender)
                    {
                        // The time shown is the clock at the moment this runs, for example "Meter1
                        // (14:05:09)".
                        meterNode.Header = string.Format("{0} ({1:HH:mm:ss})", dvmv.Name, DateTime.Now);
                    }
                }
            }));
        }

        public void MPCFileManager_MPCFileCreated(object sender, string sFilePath, bool addfile)
        {
            // A created signal file is only written to the debug log; it does not change the tree.
            Utils.WriteDebug("MPC file created: " + sFilePath);
        }

        public void MPCFileManager_MPCFileCreateFailed(object sender, string sMsg)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // sMsg is a text key, translated together with the caption.
                MidafenMessageBox.ShowDialog(mLanguage.GetText(sMsg), mLanguage.GetText("MPCFiles"), MessageBoxButton.OK);
            }));
        }

        public void Meter_Initalized(object sender, object data)
        {
            DataVisMeterView dvmv = FindMeterView(sender);
            // Passed on only once the meter's view reports a connection.
            if (dvmv != null && dvmv.IsConnectedToMeter)
            {
                Raise(MeterInitialized, dvmv);
            }
        }

        public void Meter_Disconnected(object sender, object data)
        {
            DataVisMeterView dvmv = FindMeterView(sender);
            if (dvmv != null)
            {
                Raise(MeterDisconnected, dvmv);
            }
        }

        private void DataLoggingManager_LogAddedHandlers(object sender, LogEventArgs e)
        {
            if (logAdded != null)
            {
                logAdded(this, e.DataLoggingSessionView);
            }
        }

        private DataVisMeterView FindMeterView(object sender)
        {
            // The sender can be the meter or its DataLoggingManager, and both map to the same
            // meter view.
            return Meters.FirstOrDefault(m => m.Meter == sender || (sender is DataLoggingManager && m.Meter.DataLoggingManager == sender));
        }

        /// <summary>
        /// Searches depth first, parents before children, through the nodes already built.
        /// Placeholders are skipped, and nodes never expanded have no children to search.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<TreeViewItem> FindNodes<T>(ItemCollection items)
        {
            foreach (object o in items)
            {
                TreeViewItem tvi = o as TreeViewItem;
                if (tvi == null)
                {
                    continue;
                }
                if (tvi.Tag is T)
                {
                    yield return tvi;
                }
                foreach (TreeViewItem child in FindNodes<T>(tvi.Items))
                {
                    yield return child;
                }
            }
        }

        #endregion
    }
}
