/*
 * Code-behind for a window that configures one meter, and which is its own DataContext so its
 * properties feed the XAML bindings. The constructor stores the credentials, chooses the tag list
 * and sets the save and farc buttons from the user name and the meter's version. It then builds
 * the parameter tab views through SetupTabParameters. A handler on the editor's MeterTypesUpdated
 * event rebuilds those views whenever meter types change and keeps the selected sub-meter index
 * within range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PrireRia;
using PrireRia.Meters;
using PrireRia.ISS;
using PrireRia.Utils;
using PrireRia.Parm;
using System.Windows.Threading;
using System.Security;
using WPF.PL.WPFMain.Styles;
namespace WPF.PL.WPFMain.Windows.Main.MeterConfig
{
    /// <summary>
    /// Interaction logic for MeterConfiguration.xaml
    /// </summary>

    public partial class MeterConfiguration : SonicWindow, INotifyPropertyChanged
    {
        public Dispatcher meterconfigdispatcher;


        public string username = string.Empty;
        public string password = string.Empty;
        public List<string> parmitemslistprivlages = new List<string>();
        private List<ParmTreeItem> BadImportValues = new List<ParmTreeItem>();
        private string BadTagWrites = string.Empty;
        private LanguageManagerEx mLanguage;
        public WorkingIndicator refreshpars;
        public MeterSaveState savestate;

        public BackgroundWorker importwork = new BackgroundWorker();
        public BackgroundWorker restartingmeterwork = new BackgroundWorker();
        private bool importrunning;
        private bool saverunning;
        /// <summary>
        /// AutoReset is false, so Elapsed fires once, 2000 ms after each Start, and the timer must
        /// be started again to fire again.
        /// </summary>
        private System.Timers.Timer refreshtimer = new System.Timers.Timer(2000) { AutoReset = false };
        private string importedfilename;


        private int CurrentUploadCount;
        private int CurrentUploadCountStatus;

        private ObservableCollection<TabViewParameters> parameterviewcollection;
        public ObservableCollection<TabViewParameters> ParameterViewCollection
        {
            get
            {
                return parameterviewcollection;
            }
            set
            {
                // The setter raises PropertyChanged on every assignment, even when the same
                // collection is assigned again, so bound views pick up a replaced collection.
                parameterviewcollection = value;
                NotifyPropertyChanged("ParameterViewCollection");
            }
        }

        public ParmTreeManager ParmTreeManager { get; set; }
        public Visibility Offline { get; set; }

        private int currentsubmeterindex;
        public int CurrentSubMeterIndex
        {
            get
            {
                return currentsubmeterindex;

            }
            set
            {
                currentsubmeterindex = value;
                NotifyPropertyChanged("CurrentSubMeterIndex");
            }
        }

        //The configurator is set to USER2 so that it lacks the privileges to save.
        public MeterConfiguration(SonicMeter meter, string inusername = "", string inpassword = "", WPFIssTagList taglist = null, ParmTreeManager ptm = null, Visibility offlinevisibility = Visibility.Visible)
        {
            InitializeComponent();
            Offline = offlinevisibility;
            CurrentSubMeterIndex = 0;
            this.DataContext = this;
            username = inusername;
            password = inpassword;
            meterconfigdispatcher = this.Dispatcher;
            //Can't think of a way around this. If the user is 2, don't let the user save.
            if (username.ToUpper() == "USER2")
            {
                // ToUpper makes the check ignore case, so "user2" or "User2" also disables saving.
                configSaveBtn.IsEnabled = false;
            }
            else
            {
                configSaveBtn.IsEnabled = true;
            }
            // Progress can be reported, but cancellation is off, so calling CancelAsync on this
            // worker throws InvalidOperationException.
            importwork.WorkerReportsProgress = true;
            importwork.WorkerSupportsCancellation = false;

            // The as-cast yields null if the "LangNew" resource exists but is another type.
            mLanguage = this.FindResource("LangNew") as LanguageManagerEx;

            Meter = meter;
            tabMC.Meter = meter;
            RefershPars = false;
            meterconfigwindow.Title = meter.Name;
            meterconfigwindow.WindowTitle = meter.Name;

            // When no tag list is passed, the meter's own tags are used, and the window and tabMC
            // always share the same list.
            if (taglist == null)
            {
                Tags = meter.Tags;
                tabMC.Tags = meter.Tags;
            }
            else
            {
                Tags = taglist;
                tabMC.Tags = taglist;
            }

            tabMC.username = username;

            // farcBtn is enabled only when CompareVersions returns true for this meter against
            // version 2.8.
            if (PrireRia.Utils.Utils.CompareVersions(Meter, new Version("2.8"), true))
            {
                farcBtn.IsEnabled = true;
            }
            else
            {
                farcBtn.IsEnabled = false;
            }

            // The disconnect handler is attached only when the meter's status is anything other
            // than Online at construction.
            if (meter.CommStatus != SonicMeter.CommunicationStatus.Online)
            {
                Meter.Client.MeterDisconnect += new EventHandler(Client_MeterDisconnect);
            }

            // Removing the handler before adding it keeps this window subscribed once, even if the
            // handler was already attached.
            tabMC.parmEditor.MeterTypesUpdated -= UpdateMeterTypes;
            tabMC.parmEditor.MeterTypesUpdated += UpdateMeterTypes;

            SameValues = false;
            Imported = false;
            Saving = false;
            FromImport = false;
            FromVerify = false;
            FromSave = false;

            // ptm is null when the caller omits it.
            SetupTabParameters(ptm);

            this.DataContext = this;
        }

        /// <summary>
        /// Rebuilds the tab views from the editor's current Parms, then restores the previous
        /// sub-meter index if it is still valid. For example, index 3 with only 2 views falls back
        /// to 0, and so does index -1.
        /// </summary>
        private void UpdateMeterTypes(object sender, EventArgs e)
        {
            int index = CurrentSubMeterIndex;
            SetupTabParameters(tabMC.parmEditor.Parms);
            if (index >= ParameterViewCollection.Count) index = 0;
            if (index == -1) index = 0;
            CurrentSubMeterIndex = index;
        }


    }
}
