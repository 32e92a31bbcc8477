/*
 * Keeps the list of MPC CSV files for one SonicMeter in step with its MPC folder and exposes it as
 * two parallel observable collections, MPCFiles and MPCFileViews. The constructor works in this
 * order: it scans the folder recursively, builds one view per file, subscribes to a SignalDataMgr
 * for newly collected files, and starts a FileSystemWatcher for deletions and renames.
 * RequestSignals runs the user-facing checks before handing collection to SignalDataMgr. The
 * manager forwards SignalDataMgr's created and failed events through its own events. Watcher
 * callbacks are marshalled onto the main window's dispatcher before they touch either collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrireRia.Utils;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Windows;
using PrireRia;
using PrireRia.Meters;
using WPF.PL.WPFMain.Windows.Main.Security;
using Midafen.Languages;
using System.IO;
using System.Windows.Threading;
using WPF.PL.WPFMain.Windows.Main.Graphing;
using Utils = PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class MPCFileManager
    {
        private Midafen.Languages.LanguageManager mLanguage;
        /// <summary>
        /// Captured from the main window in the constructor; the watcher handlers use it to reach
        /// the UI thread.
        /// </summary>
        public Dispatcher mDispatcher;
        public FileSystemWatcher mFileSysWatcher;

        public MPCFileManager(SonicMeter meter)
        {
            mLanguage = (System.Windows.Application.Current.Resources["LangNew"] as LanguageManagerEx);
            this.Meter = meter;
            string sMPCFolder = this.Meter.Preferences.MPCFileFolder;
            // Application.Current.MainWindow must already exist when the manager is created.
            mDispatcher = System.Windows.Application.Current.MainWindow.Dispatcher;
            Utils.Utils.EnsureDirectoryExists(sMPCFolder);
            // MPCFiles must be filled before BuildMPCFileViews runs, because that method iterates
            // it.
            this.MPCFiles = this.GetMPCFiles(sMPCFolder);
            this.BuildMPCFileViews();
            this.InitSignalDataMgr(meter);
            this.InitFileSysWatcher();
        }

        #region MPC Events
        /// <summary>
        /// Raised for failures forwarded from SignalDataMgr, and also when RequestSignals decides
        /// not to start collection.
        /// </summary>
        public event SignalDataMgr.MPCFileCreateFailedDelegate MPCFileCreateFailed;
        public event SignalDataMgr.MPCFileCreatedDelegate MPCFileCreated;
        #endregion

        #region Properties
        public ObservableCollection<MPCFileView> MPCFileViews { get; set; }
        public ObservableCollection<MPCFile> MPCFiles { get; set; }
        public SonicMeter Meter { get; set; }
        public SignalDataMgr SignalDataMgr { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Creates an MPCFile for the path and appends it to both collections. Any exception is
        /// logged and the new MPCFile is still returned, so if adding to MPCFiles fails, no view is
        /// added.
        /// </summary>
        public MPCFile Add(string filePath)
        {
            MPCFile mpcFile = new MPCFile(filePath);
            try
            {
                //Add to MPCFile ObservableCollection
                this.MPCFiles.Add(mpcFile);
                //Add to MPCFileView ObservableCollection
                this.MPCFileViews.Add(new MPCFileView(mpcFile, this.Meter));
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
            return mpcFile;
        }

        /// <summary>
        /// Background requests, and foreground ones where CompareVersions returns true for the
        /// meter against 2.05.00.0003, skip the login, access check and confirmation. Otherwise the
        /// user must be logged in (a login prompt appears if not) and must hold Configuration
        /// rights. A user without those rights gets neither collection nor a failure event.
        /// </summary>
        public void RequestSignals(bool autoGenerateFileNames, int numberOfFilesToCollect, Window owner, bool cspack, bool backgroundsignals)
        {
            try
            {
                bool mboolstartsignalcollection = true;
                FrmMain mainwin = null;
                if (!backgroundsignals)
                {
                    // Stays null for background requests, which never use trusted signalling, so
                    // the mainwin accesses guarded by _usetrustedsignaling are not reached without
                    // it.
                    mainwin = (FrmMain)Application.Current.MainWindow;
                }

                bool _usetrustedsignaling = true;
                if (!backgroundsignals)
                {
                    if (PrireRia.Utils.Utils.CompareVersions(this.Meter, new Version("2.05.00.0003"), true))
                    {
                        _usetrustedsignaling = false;
                    }
                }
                else
                {
                    _usetrustedsignaling = false;
                }

                if (_usetrustedsignaling && mainwin.LoggedInUser == null)
                {
                    mainwin.CmdLogin_OnExecuted(null, null);
                }


                // Passes for a foreground user with Configuration access, or for any request that
                // does not use trusted signalling.
                if ((mainwin != null && (mainwin.LoggedInUser != null
                        && AccessRights.DoesUserHaveAccess(mainwin.LoggedInUser, AccessRights.EAccessRights.Configuration)))
                        ||
                        _usetrustedsignaling == false
                        )
                {

                    if (_usetrustedsignaling && CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("AcquiringsignalswillbrieflyhaltflowmeasurmentonthemeterDoyouwanttocontinue"), mLanguage.GetText("FlowMeasurementWarning"), MessageBoxButton.YesNo) == MessageBoxResult.No)
                    {
                        mboolstartsignalcollection = false;
                    }
                    // In the foreground, a count of zero or less asks the user for one, defaulting
                    // to 1. Collection starts only if the dialog returns true and the entry parses
                    // as a positive integer: "3" starts three files, while "0" or "abc" shows the
                    // invalid-number message. Background requests keep the count they were given.
                    if (mboolstartsignalcollection && numberOfFilesToCollect <= 0 && !backgroundsignals)
                    {
                        mboolstartsignalcollection = false;
                        GenericUserControls.InputBox input = new WPF.PL.WPFMain.Windows.Main.GenericUserControls.InputBox();
                        input.Prompt = mLanguage.GetText("NumberofMPCfilestocreate");
                        input.Input = "1";
                        input.SetWindowTitle(this.Meter.Name);
                        input.WindowTitle = this.Meter.Name;
                        bool? result = input.ShowDialog();  
                        

                        if (result == true)
                        {
                            if (!int.TryParse(input.txtInput.Text, out numberOfFilesToCollect) || numberOfFilesToCollect <= 0)
                            {
                                CustomControls.MidafenMessageBox.ShowDialog(mLanguage.GetText("InvalidnumberofMPCfilestocollect"), mLanguage.GetText("InvalidInput"), MessageBoxButton.OK);
                            }
                            else
                            {
                                mboolstartsignalcollection = true;
                            }
                        }
                    }
                    if (mboolstartsignalcollection)
                    {
                        this.SignalDataMgr.RequestSignals(Meter, autoGenerateFileNames, numberOfFilesToCollect, owner, cspack, backgroundsignals);
                    }
                    // Declining the warning, closing the count dialog without confirming, or
                    // entering an invalid count all end here with the "DontStopFlow" message.
                    if (!mboolstartsignalcollection)
                    {
                        RaiseMPCFileCreateFailed("DontStopFlow");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }
        #region Self Database
        /// <summary>
        /// Assigns a new MPCFileViews instance holding one view per entry of MPCFiles, in the same
        /// order.
        /// </summary>
        public void BuildMPCFileViews()
        {
            try
            {
                this.MPCFileViews = new ObservableCollection<MPCFileView>();
                foreach (MPCFile mpcFile in this.MPCFiles)
                {
                    MPCFileViews.Add(new MPCFileView(mpcFile, this.Meter));
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }
        /// <summary>
        /// Collects every file whose extension is .csv in any letter case, from pathname and then
        /// recursively from each subfolder, so a folder's own files come before those of its
        /// subfolders. A file whose MPCFile constructor throws is logged and skipped. An error
        /// while listing a folder is logged and the files gathered so far are returned.
        /// </summary>
        public ObservableCollection<MPCFile> GetMPCFiles(string pathname)
        {
            ObservableCollection<MPCFile> MPCFiles = new ObservableCollection<MPCFile>();
            try
            {

                DirectoryInfo diTop = new DirectoryInfo(pathname);

                foreach (FileInfo fi in diTop.GetFiles())
                {
                    if (fi.Extension.ToUpper() == ".CSV")
                    {
                        try
                        {
                            MPCFiles.Add(new MPCFile(fi.FullName, true));
                        }
                        catch (Exception ex)
                        {
                            Utils.Utils.WriteException(ex);
                        }
                    }
                }

                foreach (DirectoryInfo di in diTop.GetDirectories())
                {
                    foreach (MPCFile mpcfile in GetMPCFiles(di.FullName))
                    {
                        MPCFiles.Add(mpcfile);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
            return MPCFiles;
        }
        /// <summary>
        /// Watches the meter's MPC folder and its subfolders for deletes and renames of *.csv files
        /// only; new files enter through SignalDataMgr_MPCFileCreated instead.
        /// </summary>
        public void InitFileSysWatcher()
        {
            try
            {
                mFileSysWatcher = new FileSystemWatcher();
                mFileSysWatcher.Path = this.Meter.Preferences.MPCFileFolder;
                mFileSysWatcher.Filter = "*.csv";
                mFileSysWatcher.IncludeSubdirectories = true;
                mFileSysWatcher.Deleted += new FileSystemEventHandler(FileSysWatcher_Deleted);
                mFileSysWatcher.Renamed += new RenamedEventHandler(FileSysWatcher_Renamed);
                // Events start only once this is set, after both handlers are attached.
                mFileSysWatcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }
        #endregion

        #region Signal Data Manager
        /// <summary>
        /// Creates a SignalDataMgr for the meter and routes its created and failed events to the
        /// handlers below.
        /// </summary>
        public void InitSignalDataMgr(PrireRia.Meters.Meter meter)
        {
            try
            {
                this.SignalDataMgr = new SignalDataMgr(meter);
                this.SignalDataMgr.MPCFileCreated += new WPF.PL.WPFMain.Windows.Main.Graphing.SignalDataMgr.MPCFileCreatedDelegate(SignalDataMgr_MPCFileCreated);
                this.SignalDataMgr.MPCFileCreateFailed += new SignalDataMgr.MPCFileCreateFailedDelegate(SignalDataMgr_MPCFileCreateFailed);
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }
        #endregion Signal Data Manager

        #region Events
        /// <summary>
        /// Passes this manager as the sender, not the SignalDataMgr that reported the failure.
        /// </summary>
        public void RaiseMPCFileCreateFailed(string message)
        {
            if (this.MPCFileCreateFailed != null)
            {
                this.MPCFileCreateFailed(this, message);
            }
        }
        public void RaiseMPCFileCreated(string fileName)
        {
            if (this.MPCFileCreated != null)
            {
                // The add-file flag passed to subscribers is always true.
                this.MPCFileCreated(this, fileName, true);
            }
        }
        /// <summary>
        /// An occurrence of MPC file create failed from SignalDataMgr
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="message">The error to be displayed</param>
        public void SignalDataMgr_MPCFileCreateFailed(object sender, string message)
        {
            try
            {
                this.RaiseMPCFileCreateFailed(message);
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }
        /// <summary>
        /// An occurrence of MPC file created 
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="filePath">The filePath of the file created</param>
        /// <param name="addfile">True/False on whether this should be a new file, or replace an existing one previously found at this filepath</param>
        public void SignalDataMgr_MPCFileCreated(object sender, string filePath, bool addfile)
        {
            try
            {
                //Populate UI
                if (addfile == true)
                {
                    this.Add(filePath);
                    this.RaiseMPCFileCreated(filePath);
                }
                else
                {
                    // When replacing, only the first view with the same path is removed and a new
                    // view is appended at the end; MPCFiles itself is left as it was. The break
                    // ends the loop right after Remove, because continuing a foreach over a
                    // modified ObservableCollection throws.
                    foreach (MPCFileView item in this.MPCFileViews)
                    {
                        if (item.FilePath == filePath)
                        {
                            this.MPCFileViews.Remove(item);
                            break;
                        }
                    }

                    this.MPCFileViews.Add(new MPCFileView(new MPCFile(filePath), this.Meter));
                    this.RaiseMPCFileCreated(filePath);

                }

            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }
        /// <summary>
        /// FileSystemWatcher raises this on a thread-pool thread, so the collection updates run
        /// through mDispatcher.Invoke, which blocks until the UI thread has done them.
        /// </summary>
        public void FileSysWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Acts only if the path is really gone by the time the event is handled.
                if (System.IO.File.Exists(e.FullPath) == false)
                {
                    mDispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            //Remove From MPCFileView ObservableCollection
                            foreach (MPCFileView mpcFileView in this.MPCFileViews)
                            {
                                // Removes at most one entry from each collection, views first and
                                // then MPCFiles; each break is needed because the collection has
                                // just been changed under the foreach.
                                if(mpcFileView.FilePath == e.FullPath)
                                {                                
                                    this.MPCFileViews.Remove(mpcFileView);
                                    break;
                                }
                            }
                            //Remove from MPCFile ObservableCollection
                            foreach (MPCFile mpcFile in this.MPCFiles)
                            {
                                if(mpcFile.FilePath==e.FullPath)
                                {                                
                                    this.MPCFiles.Remove(mpcFile);
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Utils.Utils.WriteException(ex);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Utils.Utils.WriteException(ex);
            }
        }
        /// <summary>
        /// Gives the new path only to the first MPCFile whose path equals the old one; MPCFileViews
        /// is not touched here. The loop runs on the UI thread through mDispatcher for the same
        /// reason as the delete handler.
        /// </summary>
        public void FileSysWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            mDispatcher.Invoke(new Action(() =>
            {
                try
                {
                    foreach (MPCFile mpcFile in this.MPCFiles)
                    {
                        if(mpcFile.FilePath == e.OldFullPath)
                        {
                            if (mpcFile != null)
                            {
                                mpcFile.FilePath = e.FullPath;
                                break;
                            }
                            else
                            {
                                throw new Exception(string.Format(mLanguage.GetText("CantfindassociatedMPCfileinMPCFileManagerPath"), e.OldFullPath));
                            }

                        }
                    }

                }
                catch (Exception ex)
                {
                    Utils.Utils.WriteException(ex);
                }
            }));

        }

        #endregion
        #endregion //Methods
    }
}
