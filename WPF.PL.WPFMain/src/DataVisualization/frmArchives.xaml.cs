/*
 * Lists the data archives of a flow meter and exports chosen records to CSV. It draws on two
 * sources: a SQLite database copied off the meter as a file, and archives read directly through
 * the meter's MMS client. The constructor uses a meter version check to decide whether the
 * database path is offered, then loads or downloads the database and asks the client for archive
 * names. Get Archive Data first queries the local tables with a count or date filter. It then
 * queues MMS archives in DownloadedItemList and reads them one at a time, each ArchiveComplete
 * event saving a CSV and requesting the next. Client events arrive off the UI thread and are
 * pushed onto the dispatcher, and two counters decide when the shared WorkingIndicator closes.
 */
using C1.WPF.C1Chart;
using Midafen.CommManager.Protocols.Mms.MMSBase.Archives;
using Midafen.CommManager.Protocols.Mms.MMSBase.Types;
using Midafen.CommManager.Protocols.Mms.MMSBase.VMD;
using Midafen.CommManager.Protocols.Mms.MMSBase.Variables;
using Midafen.Languages;
using PrireRia;
using PrireRia.ArchiveInfo;
using PrireRia.Meters;
using PrireRia.Utils;
using ISSLib;
using ISSLib.Delegates;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.MainUtils;
using WPF.PL.WPFMain.Styles;
using Midafen.CommManager.Protocols.Mms.MMSBase;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Interaction logic for frmArchives.xaml
    /// </summary>
    public partial class frmArchives : SonicWindow, INotifyPropertyChanged
    {
	    #region fields

        /// <summary>
        /// Signature for ArchiveFileCreated: the path of the archive file and a flag passed through
        /// unchanged by RaiseArchiveFileCreated.
        /// </summary>
        public delegate void ArchiveFileCreatedDelegate(object sender, string sFilePath, bool addfile);
        public ArchiveFileManager ArchiveFileManager;
        SonicMeter ArchiveMeter;
        /// <summary>
        /// Set while the database file read started by GetArchivesDB is in flight; GetArchivesDB
        /// refuses a second read until Client_FileRead clears it. It is a separate field from
        /// gettingarchives, which guards MMS archive reads.
        /// </summary>
        private bool GettingArchives = false;
        private string currentarchivecount;
	    /// <summary>
	    /// Bound to ArchiveNameListView; holds SQLite archives (MMSArchive false), inserted at the
	    /// front by GetArchiveTables, followed by MMS archives added by MMSGetArchiveNames.
	    /// </summary>
	    public ObservableCollection<ArchiveDownloadInfo> Archives { get; set; }
	    public ObservableCollection<MmsArchiveEntry> ArchiveEntries { get; set; }
	    public ObservableCollection<MmsArchive> ArchiveMmsEntries { get; set; }
	    /// <summary>
	    /// Queue of MMS archives still to be read for the current Get Archive Data click;
	    /// currentnumberinlist indexes the one being read now.
	    /// </summary>
	    private List<ArchiveDownloadInfo> DownloadedItemList = new List<ArchiveDownloadInfo>();
	    /// <summary>
	    /// Stamped once per Get Archive Data click so every CSV written for that click, SQLite or
	    /// MMS, carries the same date in its file name.
	    /// </summary>
	    private DateTime DownloadDate;
	    /// <summary>
	    /// completebutton, datebutton and enteriesbutton record which read mode the first MMS
	    /// request used, so MMSGetArchiveValues requests the following archives the same way;
	    /// exactly one is set by CallGetArchivesMMSData.
	    /// </summary>
	    private bool completebutton = true;
	    /// <summary>
	    /// Replaced before every MMS ReadArchive call and cancelled by LoadingInfo_Canceled, so a
	    /// cancel affects only the read in progress.
	    /// </summary>
	    private CancellationTokenSource cancelTokenSource;
	
	    /// <summary>
	    /// Kept open after LoadArchiveData so Get Archive Data can query it later; closed before
	    /// the database file is overwritten and when the window closes.
	    /// </summary>
	    private SQLiteConnection conn;
	
	    /// <summary>
	    /// Dispatcher of the thread that built the window, used to run UI work from client event
	    /// handlers that may fire on other threads.
	    /// </summary>
	    private Dispatcher archivedispatcher;
	    /// <summary>
	    /// True while an MMS archive read is running; blocks new Get Archive Data reads and the
	    /// start of a new queue.
	    /// </summary>
	    private bool gettingarchives;
	    /// <summary>
	    /// Per-click flags for the MMS prompt in GetArchiveTableDataRows: warneduser means the user
	    /// has already been asked, getmmsarchives means they agreed, so later selected MMS archives
	    /// are queued without asking again.
	    /// </summary>
	    private bool warneduser = false;
	    private bool getmmsarchives = false;
	    /// <summary>
	    /// totalNumberToDownload counts requests (database file, archive name list) that should
	    /// finish before the loading indicator closes; currentNumberOfDownloads counts those that
	    /// have finished. When the two are equal, both reset to zero.
	    /// </summary>
	    private int totalNumberToDownload = 0;
	    private int currentNumberOfDownloads = 0;
	    private string currentarchiverowcount;
	    private int currentnumberinlist;
	    private bool datebutton = false;
	    private bool enteriesbutton = false;
	    /// <summary>
	    /// Entry count remembered from the Latest box so later archives in the MMS queue are read
	    /// with the same limit.
	    /// </summary>
	    private uint numentries;
        /// <summary>
        /// Date range remembered from the pickers so later archives in the MMS queue are read with
        /// the same range.
        /// </summary>
        private DateTime DateFrom;
        private DateTime DateTo;
        /// <summary>
        /// True when the version check selects the MMS-only path: the database button is hidden and
        /// every archive name the meter reports is listed.
        /// </summary>
        private bool MMSOnly = false;

        LanguageManager mLanguage;
        private WorkingIndicator LoadingInfo;
	    #endregion fields
        #region constructors
        /// <summary>
        /// Builds the window for one meter and starts loading. Event handlers are attached before
        /// any request is sent, so replies to GetArchives or the database read are not missed.
        /// </summary>
        public frmArchives(SonicMeter meter)
        {
            InitializeComponent();
            Archives = new ObservableCollection<ArchiveDownloadInfo>();
            // The language manager comes from application resources under the key LangNew and
            // supplies every user-visible string in this window.
            mLanguage =
                    System.Windows.Application.Current.Resources["LangNew"] as
                    LanguageManagerEx;
            this.WindowTitle = mLanguage.GetText("Archives") + " - " + meter.Name;

            warneduser = false;
            gettingarchives = false;
            CompleteCollection.IsChecked = true;
            LatestCollection.IsChecked = false;
            archivedispatcher = Dispatcher.CurrentDispatcher;
            // Both bound controls use this window as their data context, so Archives and
            // CurrentArchiveCount resolve against its properties.
            this.ArchiveNameListView.DataContext = this;
            this.CurrentArchiveCountlb.DataContext = this;
            ArchiveMeter = meter;
            ArchiveEntries = new ObservableCollection<MmsArchiveEntry>();
            ArchiveMmsEntries = new ObservableCollection<MmsArchive>();

            // Removing the handlers before adding them keeps each one attached at most once on the
            // shared client.
            CleanUpEvents();
            SetupEvents();
						
			// The result of the meter version check chooses between the MMS-only path and the
			// database-plus-MMS path.
			if (Utils.CompareVersions(ArchiveMeter, new Version("2.9.0.0000"), true))
            {
                MMSOnly = true;
                GetArchivesBtn.Visibility = Visibility.Hidden;
                // On the MMS-only path no indicator is shown and totalNumberToDownload is not
                // raised, so the completion check in MMSGetArchiveNames finds LoadingInfo null and
                // shows no message.
                if (ArchiveMeter.IsConnectedToMeter)
                    ArchiveMeter.Client.Client.GetArchives(ArchiveMeter.Name);
            }
            else
            {
                MMSOnly = false;
                GetArchivesBtn.Visibility = Visibility.Visible;
                
                // Set when GetArchivesDB has already opened the loading indicator, so the
                // archive-name request below does not open a second one.
                bool alreadyasked = false;
                string sDBLocation = Utils.GetDevicesMeterConfigurationFolder(ArchiveMeter.Name) + "\\ArchiveDB.db";
                if (ArchiveMeter.IsConnectedToMeter)
                {
                    if (File.Exists(sDBLocation))
                    {
                        // A database copy older than two hours prompts for a fresh download. If
                        // the user declines, the stale copy is loaded; a copy two hours old or
                        // newer is loaded without asking.
                        if (((DateTime.Now - File.GetLastWriteTime(sDBLocation)).TotalHours > 2))
                        {
                            if (MidafenMessageBox.ShowDialog(mLanguage.GetText("DateDownloadedDetail"), mLanguage.GetText("DateDownloadedMessage"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                alreadyasked = true;
                                GetArchivesDB(null, null);
                            }
                            else
                                LoadArchiveData();

                        }
                        else
                        {
                            // load current archive data
                            LoadArchiveData();
                        }

                    }
                    else
                    {
                        // Connected but no local copy: the user may download one. If they decline,
                        // nothing is loaded from SQLite and only MMS names will appear.
                        if (MidafenMessageBox.ShowDialog(mLanguage.GetText("DateDownloadedDetail"), mLanguage.GetText("DateDownloadedMessage"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            alreadyasked = true;
                            GetArchivesDB(null, null);
                        }
                    }
                }
                else if (File.Exists(sDBLocation))
                {
                    // Offline with a local copy: it is loaded as is; no MMS names can be
                    // requested.
                    LoadArchiveData();
                }

                // Whenever connected, the archive name list is also requested. For example, after
                // a Yes above totalNumberToDownload is 2, so the indicator closes only once both
                // the file and the name list have arrived.
                if (ArchiveMeter.IsConnectedToMeter)
                {
                    if(!alreadyasked)
                        InitLoadingInfo(mLanguage.GetText("LoadingArchives"));
                    totalNumberToDownload++;
                    ArchiveMeter.Client.Client.GetArchives(ArchiveMeter.Name);
                }
            }
            #endregion constructors
        }
        /// <summary>
        /// Detaches the client handlers this window attaches in SetupEvents; FileRead is attached
        /// and detached separately by GetArchivesDB and Client_FileRead.
        /// </summary>
        private void CleanUpEvents()
        {
            ArchiveMeter.Client.Client.ArchiveComplete -= new DataEventHandler(this.MMSGetArchiveValues);
            ArchiveMeter.Client.Client.ArchiveError -= new DataEventHandler(ArchiveError);
            ArchiveMeter.Client.Client.ArchiveNamesComplete -= new DataEventHandler(this.MMSGetArchiveNames);
            ArchiveMeter.Client.Client.InformationReport -= this.Client_InformationReport;
        }

        /// <summary>
        /// Attaches the completion, error, name list and progress handlers on the meter client. All
        /// of them may be raised off the UI thread, so each handler marshals UI work through a
        /// dispatcher.
        /// </summary>
        private void SetupEvents()
        {
            ArchiveMeter.Client.Client.ArchiveComplete += new DataEventHandler(this.MMSGetArchiveValues);
            ArchiveMeter.Client.Client.ArchiveError += new DataEventHandler(ArchiveError); ;
            ArchiveMeter.Client.Client.ArchiveNamesComplete += new DataEventHandler(this.MMSGetArchiveNames);
            ArchiveMeter.Client.Client.InformationReport += this.Client_InformationReport;
        }

        /// <summary>
        /// Rebuilds the SQLite part of Archives from the local database copy: it drops the old
        /// SQLite entries, reads archive tables and their columns, and shows the file's write time.
        /// MMS entries already in the list are kept.
        /// </summary>
        public void LoadArchiveData()
        {
            try
            {
                // Clearing first stops GetArchiveUnitsData from appending columns to entries that
                // already have them.
                ClearOnlyArchives();
                string sDBLocation = Utils.GetDevicesMeterConfigurationFolder(ArchiveMeter.Name) + "\\ArchiveDB.db";
                // The connection is stored in the field so Get Archive Data can reuse it; it stays
                // open after this method returns.
                conn = new SQLiteConnection("Data Source=" + sDBLocation);
                try
                {
                    conn.Open();

                    // Tables must be read before columns, because GetArchiveUnitsData walks the
                    // entries that GetArchiveTables inserts.
                    GetArchiveTables(conn);
                    GetArchiveUnitsData(conn);
                    DBDateLbl.Content = File.GetLastWriteTime(sDBLocation).ToString();
                }
                catch (Exception ex)
                {
                    // A database whose message contains malformed gets a user notice, queued on
                    // the dispatcher; every failure is logged either way.
                    if (ex.Message.Contains("malformed"))
                    {
                        archivedispatcher.BeginInvoke(new Action(() =>
                        {
                            MidafenMessageBox.ShowDialog(mLanguage.GetText("UnableToReadArchivesDBMessage"), mLanguage.GetText("UnableToReadArchivesDB"), MessageBoxButton.OK);
                        }));
                    }
                    Utils.WriteException(ex, "");
                }

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Runs when the client finishes reading the database file: it replaces the local copy with
        /// the received bytes, reloads it and, when this was the last pending request, closes the
        /// indicator.
        /// </summary>
        private void Client_FileRead(object sender, object data)
        {
            try
            {
                archivedispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                    // Counted on the UI thread so the comparison below sees this completion.
                    currentNumberOfDownloads++;
                    GettingArchives = false;
                    VmdFileNode vfn = (VmdFileNode)data;
                    string sDBLocation = Utils.GetDevicesMeterConfigurationFolder(ArchiveMeter.Name) + "\\ArchiveDB.db";
                    if (File.Exists(sDBLocation))
                    {
                        // Attributes are reset before deleting so a read-only copy can still be
                        // replaced.
                        Utils.SetFileAttributesNormal(new FileInfo(sDBLocation));
                        File.Delete(sDBLocation);
                    }

                    // FileMode.Create truncates any file left at the path, so the result holds
                    // only the received bytes.
                    using (FileStream DBFile = new FileStream(sDBLocation, FileMode.Create))
                    {
                        DBFile.Write(vfn.Data, 0, vfn.Data.Length);
                    }
                    LoadArchiveData();
                    // GetArchivesDB attaches this handler for each download, so it detaches itself
                    // after one file to avoid running twice on the next download.
                    ArchiveMeter.Client.Client.FileRead -= this.Client_FileRead;
                    // Example: with the database and name list both requested, total is 2; the
                    // first completion brings current to 1 and leaves the indicator open, and the
                    // second brings it to 2 and closes it.
                    if (currentNumberOfDownloads == totalNumberToDownload)
                    {
                        currentNumberOfDownloads = 0;
                        totalNumberToDownload = 0;
                        LoadingInfo.Close();
                        MidafenMessageBox.ShowDialog(mLanguage.GetText("DownloadArchiveSucessMessage"), mLanguage.GetText("DownloadArchiveSucess"), MessageBoxButton.OK);
                    }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteException(ex, "");
                    }
                }));
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Adds the archive names reported by the meter to Archives. On the database path only
        /// names whose device name contains LOGARCHIVE are listed, since the others come from the
        /// SQLite copy.
        /// </summary>
        public void MMSGetArchiveNames(object sender, object data)
        {
            try
            {
                // The completion is counted in the UI work below even when the list turns out
                // empty, so it still counts toward totalNumberToDownload.
                List<MmsArchive> archives = data as List<MmsArchive>;
                if (archives == null) archives = new List<MmsArchive>();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (MmsArchive ma in archives)
                    {
                        if (ma.DeviceName.ToUpper().Contains("LOGARCHIVE") || MMSOnly)//MMSOnly means the meter already supports MMS, so just show all archives
                        {
                            ArchiveDownloadInfo adi = new ArchiveDownloadInfo() { Name = ma.Name, TableName = ma.Name, MMSArchive = true };
                            // Contains uses ArchiveDownloadInfo's own equality, so a repeat name
                            // reply adds nothing only if that type compares by content.
                            if (!Archives.Contains(adi))
                                Archives.Add(adi);

                        }
                    }

                }));
                archivedispatcher.BeginInvoke(new Action(() =>
                {
                    currentNumberOfDownloads++;

                    // If the database file was also downloaded (total above 1), the general
                    // success message is shown; otherwise the message about the MMS archive names
                    // is shown.
                    if (LoadingInfo != null && currentNumberOfDownloads == totalNumberToDownload)
                    {
                        LoadingInfo.Close();
                        if (totalNumberToDownload > 1)
                            MidafenMessageBox.ShowDialog(mLanguage.GetText("DownloadArchiveSucessMessage"), mLanguage.GetText("DownloadArchiveSucess"), MessageBoxButton.OK);
                        else
                            MidafenMessageBox.ShowDialog(mLanguage.GetText("MMSArchiveLoadedLogbookMessage"), mLanguage.GetText("MMSArchiveLoadedLogbook"), MessageBoxButton.OK);
                        currentNumberOfDownloads = 0;
                        totalNumberToDownload = 0;
                    }
                }));

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Wraps a table name in double quotes for SQLite and doubles any quote inside it, so a
        /// name such as a"b becomes "a""b"; null becomes an empty quoted name.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Returns the timezone value used for date filters. The value is the lower 32 bits of
        /// column 1 of the table's first row, read only when the table belongs to a SQLite archive
        /// in Archives. An unknown table, an empty table or a read error gives 0.
        /// </summary>
        public int GetTimeZoneFromTable(SQLiteConnection conn, string tablename)
        {
            int timezone = 0;
            try
            {
                foreach (ArchiveDownloadInfo adi in Archives)
                {
                    if (!adi.MMSArchive)
                    {
                        if (tablename == adi.TableName)
                        {
                            using SQLiteCommand command5 = new SQLiteCommand("SELECT * FROM " + QuoteIdentifier(tablename) + " LIMIT 1", conn);
                            using SQLiteDataReader s = command5.ExecuteReader();
                            int columncount = adi.ArchiveColumns.Count;
                            try
                            {
                                while (s.Read())
                                {
                                    // The (int) cast keeps only the lower 32 bits of the stored
                                    // timestamp, the part other readers store as ExtraUTC.
                                    timezone = (int)s.GetInt64(1);
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Utils.WriteException(ex, "");
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return timezone;
        }
        /// <summary>
        /// Runs a prepared SELECT against one SQLite archive table, turns each row into an
        /// ArchiveDataRow and writes this query's rows to a CSV. If the name instead belongs to an
        /// MMS archive, it asks once per click whether to read MMS archives and queues the archive
        /// in DownloadedItemList.
        /// </summary>
        public void GetArchiveTableDataRows(SQLiteConnection conn, string tablename, string sql)
        {
            try
            {

                foreach (ArchiveDownloadInfo adi in Archives)
                {
                    if (!adi.MMSArchive)
                    {
                        if (tablename == adi.TableName)
                        {
                            // The copy shares the column list but gets its own row collection, so
                            // the CSV holds only this query's rows while adi.ArchiveRows keeps
                            // accumulating across queries.
                            ArchiveDownloadInfo adic = new ArchiveDownloadInfo()
                            {
                                AGName = adi.AGName,
                                ArchiveColumns = adi.ArchiveColumns,
                                ID = adi.ID,
                                MMSArchive = adi.MMSArchive,
                                Name = adi.Name,
                                TableName = adi.TableName
                            };

                            using SQLiteCommand command5 = new SQLiteCommand(sql, conn);
                            using SQLiteDataReader s = command5.ExecuteReader();
                            int columncount = adi.ArchiveColumns.Count;
                            while (s.Read())
                            {
                                ArchiveDataRow adr = new ArchiveDataRow();
                                adr.ID = s[0].ToString();
                                // The 64-bit timestamp holds seconds since 1970 in the upper 32
                                // bits and a second value in the lower 32 bits. Example:
                                // 4294967296060 is 1000<<32 plus 60, so UTC is 1000, ExtraUTC is
                                // 60 and DataTimeStamp is 1970-01-01 00:16:40 UTC.
                                Int64 timestamp = s.GetInt64(1);
                                adr.ExtraUTC = (Int32)timestamp;
                                adr.UTC = (Int32)(timestamp >> 32);
                                adr.DataTimeStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                adr.DataTimeStamp = adr.DataTimeStamp.AddSeconds(adr.UTC);
                                // Data columns start at index 2 and only even indices are read, so
                                // with 3 archive columns i takes 2, 4 and 6, mapping to
                                // ArchiveColumns 0, 1 and 2, while 3, 5 and 7 are skipped.
                                for (int i = 2; i < (adi.ArchiveColumns.Count * 2) + 2; i++) //skip us as we already got it
                                {
                                    if (i % 2 == 0)//i don't know why there were two times for each row in the db.
                                    {
                                        ArchiveDataItem ardi = new ArchiveDataItem();
                                        ardi.Value = s[i].ToString();
                                        int lookup = (i-2) / 2;
                                        ardi.Unit = adi.ArchiveColumns[lookup].UnitName;
                                        // Values of columns whose DotType is "7" are divided by
                                        // one million, so a stored 2500000 is written as 2.5.
                                        if (adi.ArchiveColumns[lookup].DotType == "7")
                                        {
                                            ardi.Value = (Convert.ToDouble(ardi.Value) / 1000000).ToString();
                                        }
                                        adr.DataItems.Add(ardi);
                                    }
                                }

                                // Rows are matched by DataTimeStamp alone, so two rows in the same
                                // second keep only the first; the linear search makes each insert
                                // cost the size of the list.
                                if (!HasArchiveRow(adr, adi.ArchiveRows))
                                    adi.ArchiveRows.Add(adr);
                                if (!HasArchiveRow(adr, adic.ArchiveRows))
                                    adic.ArchiveRows.Add(adr);
                            }
                            WriteArchiveToFile(adic);
                        }
                    }
                }

                // Second pass: the same table name on an MMS entry means the selected archive must
                // be read from the meter, not from SQLite.
                foreach (ArchiveDownloadInfo adi in Archives)
                {
                    if (adi.MMSArchive)
                    {
                        if (adi.TableName == tablename)
                        {
                            // warneduser is reset on each Get Archive Data click, so the question
                            // is asked at most once per click unless the MMS-only prompt is
                            // declined.
                            if (!warneduser)
                            {
                                if (ArchiveMeter.IsConnectedToMeter)
                                {
                                    if (MMSOnly)
                                    {
                                        // MMS-only: answering No skips only this archive and
                                        // leaves warneduser false, so the next selected MMS
                                        // archive asks again.
                                        if (MidafenMessageBox.ShowDialog(mLanguage.GetText("MMSQuestionDetail"), mLanguage.GetText("MMSQuestion"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                        {
                                            warneduser = true;
                                            getmmsarchives = true;
                                            DownloadedItemList.Add(adi);
                                        }
                                        else continue;
                                    }
                                    else
                                    {
                                        // Database path: answering No also records the answer, so
                                        // no later MMS archive in this click is queued or asked
                                        // about.
                                        if (MidafenMessageBox.ShowDialog(mLanguage.GetText("MMSLogbookQuestionDetail"), mLanguage.GetText("MMSLogbookQuestion"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                        {
                                            warneduser = true;
                                            getmmsarchives = true;
                                            DownloadedItemList.Add(adi);
                                        }
                                        else
                                        {
                                            getmmsarchives = false;
                                            warneduser = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // Offline on the database path, a notice is shown once and
                                    // nothing is queued; offline in MMS-only mode nothing is shown
                                    // at all.
                                    if (!MMSOnly)
                                    {
                                        MidafenMessageBox.ShowDialog(mLanguage.GetText("MMSLogbookOfflineQuestionDetail"), mLanguage.GetText("MMSLogbookOfflineQuestion"), MessageBoxButton.OK);
                                        warneduser = true;
                                    }
                                }
                                // The archive that triggered the prompt is queued inside the
                                // prompt branch, so this skips the plain queueing below.
                                continue;
                            }
                            else if (getmmsarchives)
                            {
                                // Later MMS archives in the same click are queued once the user
                                // has agreed.
                                DownloadedItemList.Add(adi);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
                throw;
            }
        }

        /// <summary>
        /// Builds a CSV from a SQLite archive: a header of column names with units followed by one
        /// line per row. It then saves the CSV through SaveArchiveFileView.
        /// </summary>
        private void WriteArchiveToFile(ArchiveDownloadInfo adi)
        {
            try
            {
                ArchiveFile csvfile = new ArchiveFile();
                int columncount = adi.ArchiveColumns.Count;
                // Three extra slots after the data columns hold the entry id, the offset and the
                // time. With 2 data columns, for example, each line has 5 fields.
                object[] data = new object[columncount + 3];
                for (int i = 0; i < columncount; i++)
                {
                    data[i] = adi.ArchiveColumns[i].ColumnName + " [" + adi.ArchiveColumns[i].UnitName + "]";
                }
                //add EntryIdentifier,UtcOffset and OccurrenceTime column
                data[columncount] = "EntryIdentifier";
                data[columncount + 1] = "UtcOffset";
                data[columncount + 2] = "OccurrenceTime";
                // The header row is added first so it becomes the first line of the file.
                ArchiveFileRow titles = new ArchiveFileRow(data, csvfile);
                csvfile.Add(titles);
                for (int r = 0; r < adi.ArchiveRows.Count; r++)
                {
                    object[] data2 = new object[columncount + 3];
                    for (int i = 0; i < columncount; i++)
                    {
                        // Each row must carry one DataItem per archive column, which
                        // GetArchiveTableDataRows guarantees by reading exactly
                        // ArchiveColumns.Count values.
                        data2[i] = adi.ArchiveRows[r].DataItems[i].Value;

                    }

                    data2[columncount] = adi.ArchiveRows[r].ID;//store archive EntryIdentifier
                    data2[columncount + 1] = "0";//store 0 as offset
                    data2[columncount + 2] = adi.ArchiveRows[r].DataTimeStamp; //store ocurrence date time 

                    ArchiveFileRow afr2 = new ArchiveFileRow(data2, csvfile);
                    csvfile.Add(afr2);
                }
                // The view links the rows to a meter and receives the archive name used in the
                // file name.
                ArchiveFileView afv = new ArchiveFileView(csvfile, ArchiveMeter);
                afv.ArchiveName = adi.Name;
                SaveArchiveFileView(afv);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Returns true when a row with the same DataTimeStamp is already in the list; an empty
        /// list gives false.
        /// </summary>
        private bool HasArchiveRow(ArchiveDataRow adr, ObservableCollection<ArchiveDataRow> listofadr)
        {
            bool exists = false;
            try
            {
                foreach (ArchiveDataRow adr2 in listofadr)
                {
                    if (adr.DataTimeStamp == adr2.DataTimeStamp)
                    {
                        exists = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return exists;
        }


        /// <summary>
        /// Reads every row of every SQLite archive table into that archive's ArchiveRows, with no
        /// filter, no duplicate check and no DotType scaling, using the same timestamp and
        /// even-column layout as GetArchiveTableDataRows.
        /// </summary>
        public void GetAllArchiveDataRows(SQLiteConnection conn)
        {
            try
            {

                foreach (ArchiveDownloadInfo adi in Archives)
                {
                    if (!adi.MMSArchive)
                    {
                        using SQLiteCommand command5 = new SQLiteCommand("SELECT * FROM " + QuoteIdentifier(adi.TableName), conn);
                        using SQLiteDataReader s = command5.ExecuteReader();
                        int columncount = adi.ArchiveColumns.Count;
                        try
                        {
                            while (s.Read())
                            {
                                ArchiveDataRow adr = new ArchiveDataRow();
                                adr.ID = s[0].ToString();
                                Int64 timestamp = s.GetInt64(1);
                                adr.ExtraUTC = (Int32)timestamp;
                                adr.UTC = (Int32)(timestamp >> 32);
                                adr.DataTimeStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                adr.DataTimeStamp = adr.DataTimeStamp.AddSeconds(adr.UTC);
                                for (int i = 2; i < (adi.ArchiveColumns.Count * 2) + 2; i++) //skip us as we already got it
                                {
                                    if (i % 2 == 0)
                                    {
                                        ArchiveDataItem ardi = new ArchiveDataItem();
                                        ardi.Value = s[i].ToString();
                                        int lookup = (i - 2) / 2;
                                        ardi.Unit = adi.ArchiveColumns[lookup].UnitName;
                                        adr.DataItems.Add(ardi);
                                    }
                                }
                                adi.ArchiveRows.Add(adr);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A read error on one table ends reading that table only; the loop
                            // goes on with the next archive, and the error is not logged.
                            var error = ex.Message;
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
        /// Lists the archive groups in the database, one per local name. With MAX(version) and
        /// GROUP BY, SQLite takes the other columns from the row that has the highest version.
        /// </summary>
        public void GetArchiveTables(SQLiteConnection conn)
        {
            try
            {
                using SQLiteCommand command = new SQLiteCommand("SELECT id, MAX(version), localname, agname, vtname FROM agt GROUP BY localname", conn);
                using SQLiteDataReader datavalue = command.ExecuteReader();
                int i = 0;
                while (datavalue.Read())
                {
                    ArchiveDownloadInfo adi = new ArchiveDownloadInfo();
                    adi.ID = datavalue[0].ToString();
                    adi.Max = datavalue[1].ToString();
                    adi.Name = datavalue[2].ToString();
                    adi.AGName = datavalue[3].ToString();
                    adi.TableName = datavalue[4].ToString();
                    // Inserting at the running index puts SQLite archives at the front of the
                    // list, ahead of any MMS entries kept by ClearOnlyArchives, in query order.
                    Archives.Insert(i, adi);
                    i++;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Loads each SQLite archive's column definitions from the dot and ldt tables. The order
        /// they are returned in is the order data columns are mapped to in GetArchiveTableDataRows
        /// and written to the CSV header.
        /// </summary>
        public void GetArchiveUnitsData(SQLiteConnection conn)
        {
            try
            {
                foreach (ArchiveDownloadInfo adi in Archives)
                {
                    if (!adi.MMSArchive)
                    {
                        using SQLiteCommand command5 =
                    new SQLiteCommand("SELECT dot.dompath,dot.doname, dot.dotype, dot.agtid, dot.localname, dot.dompathimport, ldt.fixed " +
                        "FROM dot JOIN ldt ON dot.id = ldt.dotid " +
                        "WHERE ldt.dotid = dot.id " +
                        "AND ldt.leaftype = 2 " +
                        "AND dot.agtid = @agtid", conn);
                        long agtid;
                        // The archive id is sent as an integer when it parses as one, so it
                        // compares as a number against dot.agtid; otherwise it is sent as text.
                        command5.Parameters.AddWithValue("@agtid", long.TryParse(adi.ID, out agtid) ? (object)agtid : adi.ID);
                        using SQLiteDataReader unitvalue = command5.ExecuteReader();
                        while (unitvalue.Read())
                        {
                            ArchiveColumnInfo ac = new ArchiveColumnInfo();
                            ac.DomPath = unitvalue[0].ToString();
                            ac.DomName = unitvalue[1].ToString();
                            ac.DotType = unitvalue[2].ToString();
                            ac.AgtId = unitvalue[3].ToString();
                            ac.ColumnName = unitvalue[4].ToString();
                            ac.DomPathImport = unitvalue[5].ToString();
                            // The unit shown in brackets in the CSV header comes from the
                            // ldt.fixed column.
                            ac.UnitName = unitvalue[6].ToString();
                            adi.ArchiveColumns.Add(ac);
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
        /// Shows read progress for the MMS archive being downloaded, using currentnumberinlist to
        /// name it. Reports of other types, or any report with an empty queue, are ignored.
        /// </summary>
        private void Client_InformationReport(object sender, object data)
        {
            try
            {
                
                var archiveUpdate = data as MmsArchiveUpdate;
                if (data.GetType() == typeof(MmsArchiveUpdate) && DownloadedItemList.Count > 0)
                {
                    
                 // currentnumberinlist is only advanced by MMSGetArchiveValues, so this names the
                 // archive whose read is in progress.
                 ArchiveDownloadInfo archive = DownloadedItemList[currentnumberinlist];
                    Utils.WriteDebug("Got Archive Information Report" + archive.Name + archiveUpdate.TotalToDownload.ToString());
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CurrentArchiveCount = archive.Name + " " + string.Format(mLanguage.GetText("ArchiveDownloaded"), archiveUpdate.TotalDownloaded);
                    }));
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }


        /// <summary>
        /// Creates and shows the shared progress window; the fields that later close it all refer
        /// to the most recent one. A second call replaces the reference without closing the earlier
        /// window.
        /// </summary>
        private void InitLoadingInfo(string statustext, bool showcancel = false)
        {
            LoadingInfo = new WorkingIndicator();
            LoadingInfo.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            LoadingInfo.ShowCancel(showcancel);
            LoadingInfo.Canceled += new DataEventHandler(LoadingInfo_Canceled);

            LoadingInfo.SetStatusText(statustext);
            LoadingInfo.Topmost = true;
            // This later setting overrides CenterOwner above, so the indicator opens at screen
            // centre.
            LoadingInfo.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            LoadingInfo.WindowTitle = ArchiveMeter.Name;
            LoadingInfo.Show();
            // Topmost is set again after Show so the indicator stays in front once visible.
            LoadingInfo.Topmost = true;
        }

        /// <summary>
        /// Handles the indicator's cancel button: it empties the MMS queue, clears the progress
        /// label, allows new reads and cancels the read in progress through its token.
        /// </summary>
        public void LoadingInfo_Canceled(object sender, object data)
        {
            try
            {
                Utils.WriteDebug("Canceling Archives");
                DownloadedItemList.Clear();
                CurrentArchiveCount = String.Empty;
                gettingarchives = false;
                if (cancelTokenSource != null)
                    cancelTokenSource.Cancel(); 
                if (LoadingInfo != null)
                    LoadingInfo.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }


        /// <summary>
        /// Raises ArchiveFileCreated with the given path and flag when anyone is subscribed.
        /// </summary>
        public void RaiseArchiveFileCreated(string sFileName, bool addfile)
        {
            if (ArchiveFileCreated != null)
                this.ArchiveFileCreated(this, sFileName,addfile);
        }

        /// <summary>
        /// Clears gettingarchives, so a new Get Archive Data click can start reads again, and
        /// empties the MMS queue and closes the indicator.
        /// </summary>
        public void ArchiveError(object sender, object data)
        {

            gettingarchives = false;
            currentnumberinlist = 0;
            archivedispatcher.BeginInvoke(new Action(() =>
            {
                if (DownloadedItemList.Count > 0)
                {
                    DownloadedItemList.Clear();
                    if (LoadingInfo != null)
                        LoadingInfo.Close();
                }
            }));
        }


        /// <summary>
        /// Handles one finished MMS archive read: it builds and saves its CSV on the UI thread,
        /// then moves to the next queued archive. When the queue is exhausted it resets and shows
        /// the completion message.
        /// </summary>
        public void MMSGetArchiveValues(object sender, object data)
        {
            try
            {
                MmsArchive list = data as MmsArchive;
                // A payload that is not an MmsArchive is ignored and does not advance the queue.
                if (list == null) return;


                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ArchiveFile csvfile = new ArchiveFile();
                    int columncount = list.Columns.Count;
                    object[] columndata = new object[columncount];
                    for (int i = 0; i < columncount; i++)
                    {
                        columndata[i] = list.Columns[i].ColumnName;
                        // The three fixed columns keep their own names in the header; every other
                        // column is shown as its Name with its LabelRef in brackets.
                        if (columndata[i].ToString() != "OccurrenceTime"
                            && columndata[i].ToString() != "EntryIdentifier"
                            && columndata[i].ToString() != "UtcOffset")
                            columndata[i] = list.Columns[i].Name + " [" + list.Columns[i].LabelRef + "]";
                    }
                    ArchiveFileRow titles = new ArchiveFileRow(columndata, csvfile);
                    csvfile.Add(titles);
                    // A second array holds the raw column names, used below to look up each
                    // entry's values.
                    columndata = new object[columncount];
                    //get the mms variable/tag names of the columns
                    //we need the names, not the labels for getting the output for the csv
                    for (int i = 0; i < columncount; i++)
                    {
                        columndata[i] = list.Columns[i].ColumnName;
                    }
                    int rownum = 0;
                    foreach (MmsArchiveEntry mae in list.Entries)
                    {
                        object[] data2 = new object[columncount];
                        for (int i = 0; i < columncount; i++)
                        {
                            // Values of columns with DefDataType "C" are divided by one million,
                            // so 2500000 becomes 2.5.
                            if (list.Columns[i].DefDataType == "C")
                            {
                                double rawValue = Convert.ToDouble(mae[columndata[i].ToString()].Value);
                                data2[i] = rawValue / 1000000;
                            }
                            else
                                data2[i] = mae[columndata[i].ToString()].Value;

                        }
                        ArchiveFileRow afr2 = new ArchiveFileRow(data2, csvfile);
                        csvfile.Add(afr2);
                        rownum++;
                    }


                    ArchiveFileView afv = new ArchiveFileView(csvfile, ArchiveMeter);
                    afv.ArchiveName = list.Name;
                    SaveArchiveFileView(afv);

                }));
                // The index is advanced here on the event thread, not inside the queued UI work,
                // so the next request can go out immediately.
                currentnumberinlist++;
                // Example: with 3 queued archives the index runs 1 and 2 and asks for the next
                // each time; at 3 it returns to 0 and the finish branch runs.
                if (currentnumberinlist >= DownloadedItemList.Count)
                {
                    currentnumberinlist = 0;
                    gettingarchives = false;

                    // The queue is emptied on the UI thread after the CSV work queued above, so
                    // that work has already run.
                    archivedispatcher.BeginInvoke(new Action(() =>
                    {
                        DownloadedItemList.Clear();
                        if (LoadingInfo != null)
                            LoadingInfo.Close();
                            MidafenMessageBox.ShowDialog(mLanguage.GetText("DownloadedArchivesDetails"), mLanguage.GetText("DownloadedArchives"), MessageBoxButton.OK);
                    }));
                }
                // An index of 0 here means the queue has just finished, so no further request is
                // sent.
                if (currentnumberinlist != 0)
                {
                    if (enteriesbutton)
                        GetArchivesNumEntries(numentries, DownloadedItemList[currentnumberinlist]);
                    else if (completebutton)
                        GetArchivesCompleteEntries(DownloadedItemList[currentnumberinlist]);
                    else if (datebutton)
                        GetArchivesDateTime(DownloadedItemList[currentnumberinlist],
                            DateFrom, DateTo);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }


        /// <summary>
        /// Exports the view as a CSV named meter_archive_date under the meter's archive folder, in
        /// an Archive Groups subfolder it creates if needed. The file is then registered with the
        /// meter's ArchiveFileManager.
        /// </summary>
        private void SaveArchiveFileView(ArchiveFileView afv)
        {
            try
            {
                // The date part comes from DownloadDate. Example: meter M1 and archive Hourly give
                // M1_Hourly_ followed by the converted date and .csv.
                string sFileName = string.Format("{0}_{1}_{2}.csv", ArchiveMeter.Name, afv.ArchiveName, Utils.ConvertToFileNameDate(DownloadDate.ToString(Utils.Info)));
                if(!Directory.Exists(ArchiveMeter.Preferences.ArchiveFileFolder))
                    Directory.CreateDirectory(ArchiveMeter.Preferences.ArchiveFileFolder);
                string archiveFileFolderSubGroup = ArchiveMeter.Preferences.ArchiveFileFolder + "\\Archive Groups";
                if(!Directory.Exists(archiveFileFolderSubGroup))
                    Directory.CreateDirectory(archiveFileFolderSubGroup);
                sFileName = ArchiveMeter.Preferences.ArchiveFileFolder + "\\Archive Groups\\" + sFileName;
                afv.Export(sFileName, true);
                afv.archivefile.FilePath = sFileName;
                // The path is added to the manager, then the view is merged into it.
                ArchiveMeter.ArchiveFileManager.Add(sFileName);
                ArchiveMeter.ArchiveFileManager.Merge(afv);
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Occurs when a new Archive File has been created or an existing one reduced in size.
        /// </summary>
        public event ArchiveFileCreatedDelegate ArchiveFileCreated;

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Starts copying the archive database file from the meter to the local ArchiveDB.db path;
        /// Client_FileRead handles the arrival. It runs from the button and from the constructor,
        /// where sender and e are null.
        /// </summary>
        private void GetArchivesDB(object sender, RoutedEventArgs e)
        {
            try
            {
                DataBaseUtils.WriteToActivity(ArchiveMeter.MCE, string.Empty, "Downloading Archives Database", ArchiveMeter.Name);
                if (!GettingArchives && ArchiveMeter.IsConnectedToMeter)
                {
                    // The request is counted only when a read is started.
                    totalNumberToDownload++;
                    // The open connection is closed first because Client_FileRead deletes and
                    // rewrites the file it points at.
                    if (conn != null)
                        conn.Close();
                    // Attached per download and detached by Client_FileRead after one file
                    // arrives.
                    ArchiveMeter.Client.Client.FileRead += new DataEventHandler(Client_FileRead);
                    string sDBLocation = Utils.GetDevicesMeterConfigurationFolder(ArchiveMeter.Name) + "\\ArchiveDB.db";
                    ArchiveMeter.Client.ReadFile("/SDCard/Current/AFB/ArchiveFiscal/UserData/I01/database_fiscal_V01.db", Utils.GetDevicesMeterConfigurationFolder(ArchiveMeter.Name) + "\\ArchiveDB.db");
                    InitLoadingInfo(mLanguage.GetText("ArchivesDataBaseDownload"));                     
                    // Set after the read is issued; cleared by Client_FileRead when the file
                    // arrives.
                    GettingArchives = true;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }


        /// <summary>
        /// Raises PropertyChanged for the named property when anyone is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Progress text bound to CurrentArchiveCountlb; every set raises PropertyChanged so the
        /// label updates.
        /// </summary>
        public string CurrentArchiveCount
        {
            get { return currentarchivecount; }
            set
            {
                currentarchivecount = value;

                NotifyPropertyChanged("CurrentArchiveCount");
            }
        }

        /// <summary>
        /// Row count text that raises PropertyChanged on every set, like CurrentArchiveCount.
        /// </summary>
        public string CurrentArchiveRowCount
        {
            get { return currentarchiverowcount; }
            set
            {
                currentarchiverowcount = value;
                NotifyPropertyChanged("CurrentArchiveRowCount");
            }
        }

        /// <summary>
        /// Reads the selected archives: SQLite archives are queried locally and written to CSV at
        /// once. MMS archives, and SQLite tables that failed with a SQLite error if the user
        /// agrees, are queued and read from the meter afterwards.
        /// </summary>
        private void GetArchiveData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataBaseUtils.WriteToActivity(ArchiveMeter.MCE, string.Empty, "Reading Archives", ArchiveMeter.Name);
                bool downloaded = false;
                // One timestamp per click, shared by every CSV file this click produces.
                DownloadDate = DateTime.Now;
                // Reset so the MMS question can be asked again on this click.
                warneduser = false;
                getmmsarchives = false;
                List<ArchiveDownloadInfo> lstsqlfailure = new List<ArchiveDownloadInfo>();
                // With nothing selected, or an MMS read still running, no work is done and the
                // finished message below is shown.
                if (ArchiveNameListView.SelectedItem != null && !gettingarchives)
                {

                    foreach (var unitvaluen in ArchiveNameListView.SelectedItems)
                    {
                        try
                        {

                            string limit = "";
                            string wherestatement = "";

                            bool norowstoget = false;
                            // A Latest count that does not parse as an integer skips this archive
                            // altogether.
                            if (LatestCollection.IsChecked == true)
                            {
                                int i = 0;
                                if (int.TryParse(NumEntriesTB.Text, out i))
                                    limit = " LIMIT " + i.ToString();
                                else
                                    norowstoget = true;
                            }
                            if (DateCollection.IsChecked == true)
                            {
                                DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                // The timezone comes from the table's first row and is added to
                                // both bounds so they line up with the stored 64-bit timestamps.
                                int timezonetouse = GetTimeZoneFromTable(conn, ((ArchiveDownloadInfo)unitvaluen).TableName);
                                string wherestate = "";
                                if (DateFromPicker.Value.HasValue)
                                {
                                    // The picked time becomes seconds since 1970 in the upper 32
                                    // bits. Example: 1970-01-02 00:00 is 86400 seconds, shifted to
                                    // 371085174374400, before the timezone is added.
                                    long from = (long)(DateFromPicker.Value.Value - unixEpoch).TotalSeconds;
                                    from = from << 32;
                                    from += timezonetouse;
                                    wherestate = "timestamp >= " + from.ToString();
                                }
                                if (DateToPicker.Value.HasValue)
                                {

                                    long to2 = (long)(DateToPicker.Value.Value - unixEpoch).TotalSeconds;
                                    to2 = to2 << 32;
                                    to2 += timezonetouse;
                                    if (string.IsNullOrEmpty(wherestate))
                                        wherestate = "timestamp <= " + to2.ToString();
                                    else
                                        wherestate += " AND timestamp <= " + to2.ToString();
                                }
                                // With neither picker set, no WHERE clause is added and the whole
                                // table is read.
                                if (!string.IsNullOrEmpty(wherestate))
                                    wherestatement = " WHERE " + wherestate;
                            }
                            if (!norowstoget)
                            {
                                // The same SQL also reaches GetArchiveTableDataRows for MMS
                                // entries, where only the table name is used.
                                string sql = "SELECT * FROM " + QuoteIdentifier(((ArchiveDownloadInfo)unitvaluen).TableName) + limit + wherestatement;
                                GetArchiveTableDataRows(conn, ((ArchiveDownloadInfo)unitvaluen).TableName, sql);
                            }
                        }
                        catch (Exception ex)
                        {
                            //the data base is malformed because the write never finished
                            //System.Data.SQLite.SQLiteException: {"file is encrypted or is not a database"}
                            if (ex.Message.Contains("malformed")||ex.StackTrace.Contains("SQLite"))
                                lstsqlfailure.Add(((ArchiveDownloadInfo)unitvaluen));
                            Utils.WriteException(ex, "");
                        }
                        
                    }
                    // Tables that failed with a SQLite error are listed by name, and the user can
                    // fetch them over MMS instead.
                    if (lstsqlfailure.Count > 0)
                    {
                        string tablenames = String.Empty;
                        foreach (ArchiveDownloadInfo adi in lstsqlfailure)
                        {
                            tablenames = tablenames + "\n" + adi.Name;
                        }
                        if (MidafenMessageBox.ShowDialog(mLanguage.GetText("MMSArchiveBadDBTableMessage1") + tablenames +
                            "\n" + mLanguage.GetText("MMSArchiveBadDBTableMessage2"), mLanguage.GetText("MMSArchiveBadDBTable"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            DownloadedItemList.AddRange(lstsqlfailure);
                        }
                    }
                    // Offline, only the local SQLite reads happen and no finished message is shown
                    // here.
                    if (ArchiveMeter.IsConnectedToMeter)
                        downloaded = CallGetArchivesMMSData();
                    else
                        downloaded = true;
                }
                if (!downloaded)
                {
                    MidafenMessageBox.ShowDialog(mLanguage.GetText("DownloadedArchivesDetails"), mLanguage.GetText("DownloadedArchives"), MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Starts reading the first queued MMS archive in the mode chosen by the radio buttons and
        /// records that mode for MMSGetArchiveValues. When the call gets past its own test it
        /// returns true, whether or not a read was started.
        /// </summary>
        private bool CallGetArchivesMMSData()
        {
            bool tc = false;//we may not have called get mms archives data, so there's no reason to say we're finished with the method
            try
            {
                if (DownloadedItemList.Count > 0 && !gettingarchives)
                {
                    tc = true;//we're calling get mms archives, so we're done here after
                    InitLoadingInfo(mLanguage.GetText("DownloadingSelectedArchives"), true);
                    currentnumberinlist = 0;
                    // Latest mode: a negative count falls back to 100 entries, so -5 reads 100
                    // while 250 reads 250; a non-numeric count starts no read.
                    if (LatestCollection.IsChecked == true)
                    {
                        enteriesbutton = true;
                        completebutton = false;
                        datebutton = false;
                        int i = 0;
                        if (int.TryParse(NumEntriesTB.Text, out i))
                        {
                            uint numentries = 100;
                            if (i >= 0)
                                numentries = (uint)i;
                            GetArchivesNumEntries(numentries, DownloadedItemList[currentnumberinlist]);
                            this.numentries = numentries;
                        }
                    }
                    else if (CompleteCollection.IsChecked == true)
                    {
                        enteriesbutton = false;
                        completebutton = true;
                        datebutton = false;
                        GetArchivesCompleteEntries(DownloadedItemList[currentnumberinlist]);
                    }
                    else if (DateCollection.IsChecked == true)
                    {
                        enteriesbutton = false;
                        completebutton = false;
                        datebutton = true;
                        // The chosen range is stored in DateFrom and DateTo so the following
                        // archives in the queue are read over the same range.
                        if (!DateFromPicker.Value.HasValue)
                            DateFrom = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        else
                            DateFrom = (DateTime)DateFromPicker.Value;
                        if (!DateToPicker.Value.HasValue)
                            DateTo = DateTime.MaxValue;
                        else
                            DateTo = (DateTime)DateToPicker.Value;

                        GetArchivesDateTime(DownloadedItemList[currentnumberinlist], DateFrom, DateTo);
                    }
                    else
                    {
                        // With no radio button checked, the complete archive is read.
                        enteriesbutton = false;
                        completebutton = true;
                        datebutton = false;
                        GetArchivesCompleteEntries(DownloadedItemList[currentnumberinlist]);
                    }
                }
                else tc = true;

            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
            return tc;
        }
        /// <summary>
        /// Requests a whole MMS archive from the meter; the answer arrives through ArchiveComplete.
        /// Input that is not an ArchiveDownloadInfo is ignored.
        /// </summary>
        private void GetArchivesCompleteEntries(object o)
        {
            try
            {
                ArchiveDownloadInfo adi = o as ArchiveDownloadInfo;
                if (adi != null)
                {
                    gettingarchives = true;
                    // The previous token source is disposed and replaced, so the cancel button
                    // affects only the newest read.
                    if (cancelTokenSource != null)
                        cancelTokenSource.Dispose();
                    cancelTokenSource = new CancellationTokenSource();
                    ArchiveMeter.Client.Client.ReadArchive(ArchiveMeter.Name, adi.Name, cancelTokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Requests a range of entries of an MMS archive by index, starting at 0 and ending at the
        /// given count; the answer arrives through ArchiveComplete.
        /// </summary>
        private void GetArchivesNumEntries(uint numberOfEntriesToRead, object o)
        {
            try
            {
                ArchiveDownloadInfo adi = o as ArchiveDownloadInfo;
                if (adi != null)
                {
                    gettingarchives = true;
                    if (cancelTokenSource != null)
                        cancelTokenSource.Dispose();
                    cancelTokenSource = new CancellationTokenSource();
                    uint startEntryIndex = 0;
                    uint endEntryIndex = (uint)numberOfEntriesToRead;
                    ArchiveMeter.Client.Client.ReadArchive(ArchiveMeter.Name, adi.Name, startEntryIndex, endEntryIndex, cancelTokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Requests the entries of an MMS archive between two times; the answer arrives through
        /// ArchiveComplete.
        /// </summary>
        private void GetArchivesDateTime(object o, DateTime from, DateTime to)
        {
            try
            {
                ArchiveDownloadInfo adi = o as ArchiveDownloadInfo;
                if (adi != null)
                {
                    gettingarchives = true;
                    if (cancelTokenSource != null)
                        cancelTokenSource.Dispose();
                    cancelTokenSource = new CancellationTokenSource();
                    ArchiveMeter.Client.Client.ReadArchive(ArchiveMeter.Name, adi.Name, from,
                        to, cancelTokenSource.Token);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }


        /// <summary>
        /// Detaches every client handler, including FileRead, so the shared meter client stops
        /// calling into this window after it closes, then closes the database connection.
        /// </summary>
        private void SonicWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                ArchiveMeter.Client.Client.ArchiveComplete -= new DataEventHandler(this.MMSGetArchiveValues);
                ArchiveMeter.Client.Client.ArchiveError -= new DataEventHandler(ArchiveError);
                ArchiveMeter.Client.Client.ArchiveNamesComplete -= new DataEventHandler(this.MMSGetArchiveNames);
                ArchiveMeter.Client.Client.InformationReport -= new DataEventHandler(Client_InformationReport);
                ArchiveMeter.Client.Client.FileRead -= this.Client_FileRead;
                if (conn != null) conn.Close();
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

        /// <summary>
        /// Removes SQLite archive entries from Archives and keeps MMS entries.
        /// </summary>
        private void ClearOnlyArchives()
        {
            try
            {
                for (int i = 0; i < Archives.Count; i++)
                {
                    if (!Archives[i].MMSArchive)
                    {
                        Archives.Remove(Archives[i]);
                        // Stepping back after a removal keeps the item that moved into this slot
                        // from being skipped. Example: with [A sql, B mms, C sql], A is removed, i
                        // returns to 0 and B is kept, then C is removed.
                        i--;
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex, "");
            }
        }

    }
}
