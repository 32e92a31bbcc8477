/*
 * Builds and maintains the tree for one measuring section of a meter. The constructor creates
 * Children and fills it in a fixed order with parameter sets, logs, customer service files,
 * archives, PDF health care reports, MPC files and reference cases, each copied from the
 * SonicMeter's managers. It then subscribes to those managers' change events, and the handlers
 * marshal each add or remove onto the Dispatcher captured at construction, so the bound
 * collections are changed on that one thread. A comm status handler reloads or strips the
 * parameter sets as the meter connects and disconnects. A data sequence tag handler feeds a
 * sliding window that publishes VOG and StdDev through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ISSLib.Delegates;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using WPF.PL.WPFMain.Windows.Main.Graphing;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using Midafen.Languages;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class DataVisSubMeterView : INotifyPropertyChanged
    {
        #region Private Date

        /// <summary>
        /// Sliding window of the most recent live velocity readings.
        /// DataVisMeterView_TagValueChanged drops the oldest reading once the window holds
        /// RunningAvgPoints values, so VOG and StdDev are computed over at most that many readings.
        /// </summary>
        private List<double> mLastNVOGs = new List<double>();
        private LanguageManager mLanguage;
        /// <summary>
        /// Counts every tag update that got as far as reading a value, including the first one. The
        /// first reading is stored in the window but never published.
        /// </summary>
        private int mNumUpdates = 0;
        private int mRunningAvgPoints;

        #endregion Private Date

        #region Public Fields

        public HierachicalTagViewList AllValues { get; set; }

        public DataVisItemList<CSFileView> CSFileList { get; set; }

        public DataVisItemList<DataVisLogView> LogList { get; set; }

        public ObservableCollection<Object> Children { get; set; }

        public Dispatcher Dispatcher { get; private set; }

        public DataVisItemList<ArchiveFileView> ArchiveFileList { get; set; }

        public DataVisItemList<ArchiveFileView> ArchiveMainFileList { get; set; }

        /// <summary>
        /// Parent of the two archive lists. Its Items must keep the main file list at index 0 and
        /// the readouts list at index 1, because both archive change handlers write to those fixed
        /// indices.
        /// </summary>
        public DataVisItemList<DataVisItemList<ArchiveFileView>> ArchiveHeader { get; set; }

        public DataVisItemList<DataVisHealthCareReportView> HCRList { get; set; }

        public DataVisItemList<DataVisPDFHealthCareReportView> HCRPDFList { get; set; }

        /// <summary>
        /// Read straight from Meter on every access, so Meter must be assigned before anything asks
        /// for it; the constructor sets Meter before its first check.
        /// </summary>
        public bool IsConnectedToMeter
        {
            get
            {
                return Meter.IsConnectedToMeter;
            }
        }

        public HealthCareDataModel.MeasConEntities2 MCE { get; set; }

        public DataVisItemList<MPCFileView> MPCFileList { get; set; }

        public SonicMeter Meter { get; set; }

        /// <summary>
        /// the submeter associated with this container object
        /// </summary>
        public SubMeter SubMeter { get; set; }

        public List<ParmSetItem> ParmSets { get; set; }

        /// <summary>
        /// Reference Cases
        /// </summary>
        public DataVisItemList<DataVisReferenceCaseView> ReferenceCaseList { get; set; }

        /// <summary>
        /// Window size for the running statistics, read once from the NumRunningAvgPoints app
        /// setting. Each tag update compares the window's count against this value before adding
        /// the new reading.
        /// </summary>
        public int RunningAvgPoints
        {
            get { return mRunningAvgPoints; }
            set
            {
                mRunningAvgPoints = value;
                RaisePropertyChanged("RunningAvgPoints");
            }
        }

        /// <summary>
        /// Both StdDev and VOG are set only by DataVisMeterView_TagValueChanged. StdDev comes from
        /// Utils.CalcStdDev over the same window whose mean is VOG.
        /// </summary>
        public double StdDev { get; private set; }

        public double VOG { get; private set; }

        public string MeterTypeName { get; set; }

        #endregion Public Fields

        #region Public Constructors

        /// <summary>
        /// Constructor for the DataVisSubMeterView
        /// </summary>
        public DataVisSubMeterView(SubMeter submeter, SonicMeter meter)
        {
            // Reads the submeter and Application resources first. The LangNew resource must be a
            // LanguageManagerEx; otherwise mLanguage ends up null and every later GetText call
            // fails.
            this.MeterTypeName = submeter.PathConfigurations.MeterTypeName;
            this.mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;
            // A missing NumRunningAvgPoints setting comes back as null, which Convert.ToInt32
            // turns into 0. A zero window makes every tag update fail, as described in
            // DataVisMeterView_TagValueChanged.
            this.RunningAvgPoints = Convert.ToInt32(ConfigurationManager.AppSettings["NumRunningAvgPoints"]);

            // The main window must be a FrmMain. Its MCE context is shared with every reference
            // case view created below.
            this.MCE = ((FrmMain)Application.Current.MainWindow).MCE;
            this.Meter = meter;
            this.SubMeter = submeter;

            if (this.IsConnectedToMeter)
            {
                // The tag handler is subscribed here only if the meter is already connected;
                // otherwise CommStatusChanged adds it once a connection comes up. Removing the
                // tag handler before adding it keeps this instance from being subscribed twice.
                ((ISSLib.Tag.IssTag)(this.Meter.Tags["DataSequence"])).TagValueChanged -= DataVisMeterView_TagValueChanged;
                ((ISSLib.Tag.IssTag)(this.Meter.Tags["DataSequence"])).TagValueChanged += DataVisMeterView_TagValueChanged;
            }

            // Whatever thread runs the constructor becomes the thread that every later collection
            // update is marshalled to, so the view should be constructed on the UI thread.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
            // Children and ParmSets must exist before the Init calls run. The order of those calls
            // fixes the order of groups in the tree, and the parameter sets end up ahead of the
            // rest.
            this.Children = new ObservableCollection<Object>();
            this.ParmSets = new List<ParmSetItem>();
            this.InitParmSetItems(this.Meter, this.SubMeter);
            this.InitLogViews();
            this.InitCustomerServicePackageViews();
            this.InitArchiveGroups();
            this.InitHealthCarePDFReportViews();
            this.InitHealthCareReportViews();
            this.InitMPCFileViews();
            this.InitReferenceCases();
            this.Meter.CommStatusChanged += new DataEventHandler(CommStatusChanged);
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Loads the section's parameter sets from ValueSets.xml in the device configuration folder
        /// and puts them at the top of Children; it does nothing while the meter is disconnected.
        /// It is called from the constructor and again from CommStatusChanged after a reconnect,
        /// where the caller first replaces ParmSets with a new list.
        /// </summary>
        public void InitParmSetItems(SonicMeter meter, SubMeter submeter)
        {
            if (this.IsConnectedToMeter)
            {
                string path = Utils.GetDevicesMeterConfigurationFolder("") + "\\ValueSets.xml";
                List<ParmSetItem> items = ParmSetItem.Load(this, path, submeter.PathConfigurations, submeter.LiveValues, submeter.ionumber);

                foreach (ParmSetItem newSet in items)
                {
                    // Appends the meter type so sets from different sections can be told apart.
                    // For example, a set named Diagnostics on type TypeA shows as Diagnostics -
                    // TypeA.
                    newSet.Name += " - " + submeter.PathConfigurations.MeterTypeName;
                    newSet.Instance = submeter.ionumber;
                    this.ParmSets.Add(newSet);
                    newSet.SetParent(this);

                    if (meter.IsConnectedToMeter)
                    {
                        // Strips child items for path numbers the section does not have, counting
                        // down from 8. With 4 configured paths, i runs 8, 7, 6, 5, and each pass
                        // removes items matching the localized Pathspace text followed by that
                        // number. With 8 or more paths the loop does not run.
                        for (int i = 8; i > submeter.PathConfigurations.Paths.Count; i--)
                        {
                            newSet.RemoveChildItemsByRegEx(mLanguage.GetText("Pathspace") + i.ToString());
                        }
                    }
                    // The first set is added to an empty Children and later ones are inserted at
                    // index 0. During construction the sets therefore end up in reverse load
                    // order, and after a reconnect they land above the existing groups.
                    if (this.Children.Count() > 0)
                    { this.Children.Insert(0, newSet); }
                    else
                    { this.Children.Add(newSet); }
                }
            }
        }

        /// <summary>
        /// An event that occurs when you want to notify the UI that a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Copies the event to a local first, so a handler removed on another thread between the
        /// null check and the call cannot cause a null reference.
        /// </summary>
        private void RaisePropertyChanged(string property)
        {
            PropertyChangedEventHandler PropertyChanged = this.PropertyChanged;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Update isConnected to view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void CommStatusChanged(object sender, object data)
        {
            // Invoke blocks the calling thread until the action has run on the Dispatcher's
            // thread, so ParmSets and Children are changed only on that thread.
            Dispatcher.Invoke(new Action(() =>
           {
               try
               {
                   // The comm status has changed, determine if the meter is connected.
                   if (this.IsConnectedToMeter)
                   {
                       // A new list is assigned before reloading because InitParmSetItems only
                       // appends to ParmSets; reusing the old list would keep the sets from the
                       // previous connection.
                       this.ParmSets = new List<ParmSetItem>();
                       this.InitParmSetItems(this.Meter, this.SubMeter);

                       ((ISSLib.Tag.IssTag)(this.Meter.Tags["MeasAppl$I01$Results$DataSequence$Val"])).TagValueChanged -= DataVisMeterView_TagValueChanged;
                       ((ISSLib.Tag.IssTag)(this.Meter.Tags["MeasAppl$I01$Results$DataSequence$Val"])).TagValueChanged += DataVisMeterView_TagValueChanged;
                   }
                   else
                   {
                       // Kind of a hack here to fixup the DataVisualization tree view
                       // If the first item in a meter is a ParmSetList then remove it
                       // so that the view removes all those hierarchal view objects.
                       while (this.Children.Count() > 0 && this.Children[0] is ParmSetItem)
                       {
                           // Tags is cast to object so the null test is a plain reference check
                           // that bypasses any equality operator the tag collection type may
                           // define.
                           if ((object)this.Meter.Tags != null)
                           {
                               ((ISSLib.Tag.IssTag)(this.Meter.Tags["MeasAppl$I01$Results$DataSequence$Val"])).TagValueChanged -= DataVisMeterView_TagValueChanged;
                           }
                           this.Children.RemoveAt(0);
                           ObservableCollection<Object> children = this.Children;
                           this.Children = null;
                           this.Children = children;
                       }
                   }
                   // Raised on both branches, so bindings on IsConnectedToMeter re-read the
                   // meter's state after every comm change.
                   this.RaisePropertyChanged("IsConnectedToMeter");
               }
               catch (Exception excep)
               {
                   // Errors from the rebuild are logged inside the dispatched action rather than
                   // passed back to the thread that raised the comm event.
                   Utils.WriteException(excep, "");
               }
           }));
        }

        /// <summary>
        /// Runs once per data sequence update: it reads the section's live line velocity, slides it
        /// into mLastNVOGs and republishes the mean and spread. Trace with RunningAvgPoints 3 and
        /// readings 10, 12, 14, 16: the first call only stores 10; the second publishes VOG 11; the
        /// third publishes 12; the fourth drops 10 and publishes 14 over 12, 14, 16.
        /// </summary>
        public void DataVisMeterView_TagValueChanged(object sender, object data)
        {
            try
            {
                // The key puts the section's ionumber after I0, so ionumber 2 reads
                // MeasAppl$I02$Results$Vline$Val. A missing key or a non-numeric value throws
                // here, before the counter or the window changes, and the catch below logs it.
                double curVOG = Convert.ToDouble(SubMeter.LiveValues[string.Format("MeasAppl$I0{0}$Results$Vline$Val", SubMeter.ionumber)].Value);
                this.mNumUpdates++;

                // With a window of 0 the list is still empty at this point, so RemoveAt(0) throws.
                // Every update then ends in the catch below, and nothing is published.
                if (this.mLastNVOGs.Count >= this.RunningAvgPoints)
                {
                    mLastNVOGs.RemoveAt(0);
                }

                this.mLastNVOGs.Add(curVOG);

                // The first reading after construction is kept in the window but not published, so
                // VOG and StdDev first change on the second update.
                if (this.mNumUpdates > 1)
                {
                    if (this.mNumUpdates == 2)
                    {
                        this.VOG = curVOG;
                        this.StdDev = 0.0;
                    }
                    
                    // Average and CalcStdDev run over the whole window, so after a step change
                    // both values take up to RunningAvgPoints readings to settle.
                    this.VOG = this.mLastNVOGs.Average();
                    this.StdDev = Utils.CalcStdDev(this.mLastNVOGs.ToArray());

                    // Notifications are raised on whichever thread delivered the tag event; this
                    // handler does not marshal to the Dispatcher.
                    this.RaisePropertyChanged("VOG");
                    this.RaisePropertyChanged("StdDev");
                }
            }
            catch (Exception excep)
            {
                Utils.WriteException(excep, "");
            }
        }

        /// <summary>
        /// A new log viewer has be generated from the log manager
        /// add it to the view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataLoggingManager_LogAddedHandlers(object sender, WPF.PL.WPFMain.Windows.Main.DataLogging.LogEventArgs e)
        {
            try
            {
                // BeginInvoke returns at once, so the surrounding try only guards queueing the
                // action, not running its body.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A new log is accepted if its session's meter type name equals this
                    // section's, or if the log file sits in a folder with the same name as this
                    // meter's data log folder.
                    string subMeterTypeName = this.SubMeter.PathConfigurations.MeterTypeName;
                    DirectoryInfo subMeterTypeDir = new DirectoryInfo(Utils.GetDataLogFolderPath(this.Meter));
                    //Get msn number
                    string msnNum = e.DataLoggingSession.SubMeter.PathConfigurations.MeterTypeName;
                    //Creates file path in obj from message
                    FileInfo logFilePath = new FileInfo(e.DataLoggingSessionView.FilePath);

                    //Adds the new log to 'LogList' list, if meter type name and
                    //parent folder directory match the message's meter type and path
                    if (subMeterTypeName == msnNum || subMeterTypeDir.Name == logFilePath.Directory.Name)
                    {
                        //Adding the new log to the 'LogList' list
                        this.LogList.Items.Add(e.DataLoggingSessionView);
                    }

                    // Raised after every new log, whether or not it matched this section.
                    this.RaisePropertyChanged("LogList");
                }));
            }
            catch (Exception excep)
            {
                Utils.WriteException(excep, "");
            }
        }

        /// <summary>
        /// Mirrors the customer service package's CSFiles collection into CSFileList. Only Add and
        /// Remove are handled, so a Reset, Replace or Move leaves CSFileList as it was.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            foreach (object obj in e.NewItems)
                            {
                                // Each new CSFile gets its own CSFileView with the same localized
                                // header text that InitCustomerServicePackageViews uses.
                                string cspName = mLanguage.GetText("CustServFiles");
                                this.CSFileList.Items.Add(new CSFileView((CSFile)obj, this.Meter, cspName));
                            }
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            foreach (object obj in e.OldItems)
                            {
                                // CSFileList holds views while the removed items are CSFile
                                // objects, so each view is found by FilePath. First requires a
                                // view with that path to exist.
                                this.CSFileList.Items.Remove(this.CSFileList.Items.First(csf => csf.FilePath == ((CSFile)obj).FilePath));
                            }
                            break;
                        }
                }
            }));
        }

        /// <summary>
        /// Keeps the archive main files list at ArchiveHeader.Items[0] in step with
        /// ArchiveFileManager.ArchiveMainFileViews. Only Add and Remove are forwarded.
        /// </summary>
        private void ArchiveMainFileViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            foreach (object obj in e.NewItems)
                            {
                                this.ArchiveHeader.Items[0].Items.Add((ArchiveFileView)obj);
                            }
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            foreach (object obj in e.OldItems)
                            {
                                // Remove works by reference here, since the manager's collection
                                // and the tree hold the same ArchiveFileView objects.
                                this.ArchiveHeader.Items[0].Items.Remove((ArchiveFileView)obj);
                            }
                            break;
                        }
                }
            }));
        }

        /// <summary>
        /// Works like the main file handler, but for the readouts list, the second list that
        /// InitArchiveGroups adds to ArchiveHeader.
        /// </summary>
        private void ArchiveFileViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            foreach (object obj in e.NewItems)
                            {
                                this.ArchiveHeader.Items[1].Items.Add((ArchiveFileView)obj);
                            }
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            foreach (object obj in e.OldItems)
                            {
                                this.ArchiveHeader.Items[1].Items.Remove((ArchiveFileView)obj);
                            }
                            break;
                        }
                }
            }));
        }

        /// <summary>
        /// Forwards adds and removes from MPCFileManager.MPCFileViews to MPCFileList. Both
        /// collections share the same view objects, so Remove matches by reference; other actions
        /// are ignored.
        /// </summary>
        private void MPCFileViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            foreach (object obj in e.NewItems)
                            {
                                this.MPCFileList.Items.Add((MPCFileView)obj);
                            }
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                        {
                            foreach (object obj in e.OldItems)
                            {
                                this.MPCFileList.Items.Remove((MPCFileView)obj);
                            }
                            break;
                        }
                }
            }));
        }

        /// <summary>
        /// Both sub-lists are built and filled before being added, and the order they are added in
        /// fixes indices 0 and 1 for the archive change handlers. The archive group is appended
        /// after the log and customer service groups.
        /// </summary>
        private void InitArchiveGroups()
        {
            string archive = mLanguage.GetText("Archives");
            this.ArchiveHeader = new DataVisItemList<DataVisItemList<ArchiveFileView>>(this, null, archive);
            this.InitArchiveMainViews();
            this.InitArchiveViews();
            this.ArchiveHeader.Items.Add(this.ArchiveMainFileList);
            this.ArchiveHeader.Items.Add(this.ArchiveFileList);
            this.Children.Add(this.ArchiveHeader);
        }

        private void InitArchiveMainViews()
        {
            // The main list reuses the parent's Archives header text, while the readouts list uses
            // ArchiveReadOuts.
            string archive = mLanguage.GetText("Archives");
            this.ArchiveMainFileList = new DataVisItemList<ArchiveFileView>(this, null, archive);

            // Copies the views present now, then subscribes, so later adds and removes are
            // forwarded by ArchiveMainFileViews_CollectionChanged.
            foreach (ArchiveFileView archiveMainFileView in this.Meter.ArchiveFileManager.ArchiveMainFileViews)
            {
                this.ArchiveMainFileList.Items.Add(archiveMainFileView);
            }

            this.Meter.ArchiveFileManager.ArchiveMainFileViews.CollectionChanged += ArchiveMainFileViews_CollectionChanged;
        }

        private void InitArchiveViews()
        {
            string archive = mLanguage.GetText("ArchiveReadOuts");
            this.ArchiveFileList = new DataVisItemList<ArchiveFileView>(this, null, archive);

            foreach (ArchiveFileView archiveFileView in this.Meter.ArchiveFileManager.ArchiveFileViews)
            {
                this.ArchiveFileList.Items.Add(archiveFileView);
            }

            this.Meter.ArchiveFileManager.ArchiveFileViews.CollectionChanged += ArchiveFileViews_CollectionChanged;
        }

        /// <summary>
        /// Initialize all of the log views
        /// </summary>
        private void InitLogViews()
        {
            string logHeader = mLanguage.GetText("Logs");
            LogList = new DataVisItemList<DataVisLogView>(this, null, logHeader);

            // A log belongs to this section if its path contains the meter type name as a whole
            // folder segment, such as a log under a TypeA folder for type TypeA, or if the log's
            // folder has the same name as the meter's data log folder.
            string subMeterTypeName = this.SubMeter.PathConfigurations.MeterTypeName;
            DirectoryInfo subMeterTypeDir = new DirectoryInfo(Utils.GetDataLogFolderPath(this.Meter));

            //Foreach log view from meter's DataLoggingManager
            foreach (DataVisLogView dataLogSessView in this.Meter.DataLoggingManager.LogViews)
            {
                //Create formated file path from the log view
                FileInfo logFilePath = new FileInfo(dataLogSessView.FilePath);

                //If meter type name and path match, add log view to files
                if (dataLogSessView.FilePath.Contains("\\" + subMeterTypeName + "\\") ||
                    subMeterTypeDir.Name == logFilePath.Directory.Name)
                {
                    LogList.Items.Add(dataLogSessView);
                }
            }

            Children.Add(LogList);
            // Subscribed after the initial fill. Later logs arrive through
            // DataLoggingManager_LogAddedHandlers, which applies its own matching test on the
            // Dispatcher's thread.
            this.Meter.DataLoggingManager.LogAddedHandlers += DataLoggingManager_LogAddedHandlers;
        }

        private void InitCustomerServicePackageViews()
        {
            string csp = mLanguage.GetText("CustServFiles");
            CSFileList = new DataVisItemList<CSFileView>(this, null, csp);

            foreach (CSFile logFile in Meter.CSPackageManager.CSFiles)
            {
                CSFileView cView = new CSFileView(logFile, Meter, csp);
                CSFileList.Items.Add(cView);
            }

            Children.Add(CSFileList);
            // Later changes to CSFiles are forwarded by Items_CollectionChanged, which builds a
            // new view for each added file.
            this.Meter.CSPackageManager.CSFiles.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }
        /// <summary>
        /// Scans the meter type's subfolder of the health care folder once, pairs each PDF with its
        /// config and data CSVs, and adds one view per PDF. There is no change subscription, so
        /// reports created later are not shown. If the folder is missing, the group is still added,
        /// empty.
        /// </summary>
        private void InitHealthCarePDFReportViews()
        {
            string hcrHeader = mLanguage.GetText("HealthCareReports");
            this.HCRPDFList = new DataVisItemList<DataVisPDFHealthCareReportView>(this, null, hcrHeader);
            string subMeterTypeName = this.SubMeter.PathConfigurations.MeterTypeName;
            DirectoryInfo subMeterTypeDir = new DirectoryInfo(Utils.GetHealthCareFolderPath(this.Meter) + "\\" + subMeterTypeName);
            if (Directory.Exists(subMeterTypeDir.FullName))
            {
                foreach (FileInfo hcrFileInfo in subMeterTypeDir.GetFiles())
                {
                    //Go through all pdf files in the healthcare reports folder.
                    if (hcrFileInfo.FullName.Contains(".pdf"))
                    {
                        // A folder named like the PDF without its extension may hold the CSVs. For
                        // Report.pdf, the companions are Report_SAMPLE_DATA_CONFIG.csv and
                        // Report_SAMPLE_DATA.csv beside it, and the folder is Report.
                        DirectoryInfo hcrFileDirInfo = new DirectoryInfo(hcrFileInfo.FullName.Replace(".pdf", String.Empty) );
                        string configCSVFilePath = string.Empty;
                        string dataCSVFilePath = string.Empty;
                        string slashedDataCSVPath = hcrFileInfo.FullName.Replace(".pdf", "_SAMPLE_DATA_CONFIG.csv");
                        string nonSlashedDataPath = hcrFileInfo.FullName.Replace(".pdf", "_SAMPLE_DATA.csv");
                        // Companion files already beside the PDF are used as found; each path
                        // stays empty when its file is absent.
                        if (File.Exists(slashedDataCSVPath))
                        {
                            configCSVFilePath = slashedDataCSVPath;
                        }
                        if (File.Exists(nonSlashedDataPath))
                        {
                            dataCSVFilePath = nonSlashedDataPath;
                        }
                        if (hcrFileDirInfo.Exists)
                        {
                            // CSVs found in the report's folder are moved next to the PDF under
                            // the companion names, so later scans find them beside the PDF.
                            // A CSV is moved only when no file of that companion name is already
                            // beside the PDF.
                            foreach (var alternateFileInfo in hcrFileDirInfo.GetFiles())
                            {
                                //Check for the slashed
                                if (alternateFileInfo.Name.Contains("_SAMPLE_DATA_CONFIG.csv") && !File.Exists(slashedDataCSVPath))
                                {
                                    File.Move(alternateFileInfo.FullName, slashedDataCSVPath);
                                    configCSVFilePath = slashedDataCSVPath;
                                    
                                }
                                //Check for non slashed version
                                if(alternateFileInfo.Name.Contains("_SAMPLE_DATA.csv") && !File.Exists(nonSlashedDataPath))
                                {
                                    File.Move(alternateFileInfo.FullName, nonSlashedDataPath);
                                    dataCSVFilePath = nonSlashedDataPath;
                                    
                                }
                            }
                        }
                        this.HCRPDFList.Items.Add(new DataVisPDFHealthCareReportView(hcrFileInfo, dataCSVFilePath, configCSVFilePath));
                    }
                }
            }
            Children.Add(this.HCRPDFList);
        }

        /// <summary>
        /// Lists the health-care runs of this section stored in the database (one view a run, with its
        /// limits, samples and configuration values); the view's Report entry opens it in the report viewer.
        /// </summary>
        private void InitHealthCareReportViews()
        {
            string hcrHeader = mLanguage.GetText("HealthCareResults");
            this.HCRList = new DataVisItemList<DataVisHealthCareReportView>(this, null, hcrHeader);
            string instrumentType = this.SubMeter.MeterType.ToString();
            foreach (HealthCareDataModel.TestRun testRun in this.MCE.TestRuns.Where(tr => tr.MeterName == this.Meter.Name && tr.InstrumentType == instrumentType).ToList())
            {
                this.HCRList.Items.Add(new DataVisHealthCareReportView(testRun,
                    this.MCE.TestLimits.Where(tl => tl.TestLimits_ID == testRun.TestLimits_ID).ToList(),
                    testRun.TestParameters.ToList(), testRun.TestConfigurationValues.ToList()));
            }
            Children.Add(this.HCRList);
        }

        /// <summary>
        /// Copies the MPC file views present at construction, adds the group, and then subscribes
        /// MPCFileViews_CollectionChanged for later changes.
        /// </summary>
        private void InitMPCFileViews()
        {
            string mpcc = mLanguage.GetText("MPCFiles");
            this.MPCFileList = new DataVisItemList<MPCFileView>(this, null, mpcc);

            foreach (MPCFileView mpcFileView in this.Meter.MPCFileManager.MPCFileViews)
            {
                this.MPCFileList.Items.Add(mpcFileView);
            }

            Children.Add(this.MPCFileList);
            this.Meter.MPCFileManager.MPCFileViews.CollectionChanged += new NotifyCollectionChangedEventHandler(MPCFileViews_CollectionChanged);
        }

        /// <summary>
        /// Builds the reference case group from Meter.ReferenceCases, skipping null entries. Views
        /// made here pass true as the last constructor argument, while views added later by the
        /// change handler do not. An exception is logged, and the group may then be missing from
        /// Children.
        /// </summary>
        private void InitReferenceCases()
        {
            try
            {
                string refOffs = mLanguage.GetText("ReferenceCases");
                this.ReferenceCaseList = new DataVisItemList<DataVisReferenceCaseView>(this, null, refOffs);

                foreach (HealthCareDataModel.ReferenceCase rc in Meter.ReferenceCases)
                {
                    if (rc != null)
                    {
                        ReferenceCaseList.Items.Add(new DataVisReferenceCaseView(MCE, rc, Meter, true));
                    }
                }
                Children.Add(ReferenceCaseList);
                // Removing the handler before adding it keeps this instance from handling each
                // change twice if the method runs again.
                Meter.ReferenceCases.CollectionChanged -= ReferenceCases_CollectionChanged;
                Meter.ReferenceCases.CollectionChanged += new NotifyCollectionChangedEventHandler(ReferenceCases_CollectionChanged);
            }
            catch (Exception excep)
            {
                Utils.WriteException(excep, "");
            }
        }

        /// <summary>
        /// Unlike the other collection handlers, this one uses Invoke, so the caller waits until
        /// the tree is updated. PropertyChanged for ReferenceCaseList is then raised on the
        /// caller's thread.
        /// </summary>
        private void ReferenceCases_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            {
                                foreach (object obj in e.NewItems)
                                {
                                    // On add, items that are null or not a ReferenceCase are
                                    // skipped.
                                    HealthCareDataModel.ReferenceCase rc = obj as HealthCareDataModel.ReferenceCase;
                                    if (rc != null)
                                    {
                                        DataVisReferenceCaseView dvrc = new DataVisReferenceCaseView(this.MCE, rc, this.Meter);
                                        ReferenceCaseList.Items.Add(dvrc);
                                    }
                                }
                                break;
                            }
                        case NotifyCollectionChangedAction.Remove:
                            {
                                foreach (object obj in e.OldItems)
                                {
                                    object delItem = obj;
                                    // Removal matches views by Name, so the first view with that
                                    // name is removed. First throws when nothing matches, and the
                                    // catch below logs it.
                                    ReferenceCaseList.Items.Remove(ReferenceCaseList.Items.First(rc => rc.Name == ((HealthCareDataModel.ReferenceCase)delItem).Name));
                                }
                                break;
                            }
                    }
                }
                catch (Exception excep)
                {
                    Utils.WriteException(excep, "");
                }
            }));
            this.RaisePropertyChanged("ReferenceCaseList");
        }

        #endregion Private Methods
    }
}
