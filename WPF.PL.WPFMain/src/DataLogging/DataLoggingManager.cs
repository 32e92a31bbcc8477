/*
 * Keeps in-memory lists of data-logging sessions and their views in step with the .dat files under
 * the meter's log folder. The constructor loads each .dat file found there as a session shell with
 * a view, then starts a FileSystemWatcher over the same folder tree. Files created later are added
 * on the dispatcher thread, and renames update the matching session's OutputFile. NewLog turns the
 * watcher off while it replaces and starts its own file, so the Created handler does not add that
 * log a second time. Deleting, exporting and stopping act on sessions passed in by callers, with
 * confirmation dialogs before files are removed.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Midafen.Languages;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using ISSLib;
using Microsoft.Win32;
using SonicExplorerUtils;
using WPF.PL.WPFMain.CustomControls;
using WPF.PL.WPFMain.Windows.Main.DataVisualization;
using System.Windows.Automation.Peers;
using Path = System.IO.Path;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
	/// <summary>
	/// Event data pairing a session with its view; NewLog(int) passes true for Dialog, while the
	/// watcher and startup paths pass false.
	/// </summary>
	public class LogEventArgs
	{
		public DataLoggingSession DataLoggingSession;
		
		public DataVisLogView DataLoggingSessionView;

		public bool Dialog;

		public LogEventArgs(DataLoggingSession dls, DataVisLogView dlsv, bool dialog)
		{
			DataLoggingSession = dls;
			DataLoggingSessionView = dlsv;
			Dialog = dialog;
		}
	}
	

	public class DataLoggingManager
	{
		public delegate void LogEventDelegate(object sender, LogEventArgs e);

		public event LogEventDelegate LogAddedHandlers;

		public event LogEventDelegate LogDeletedHandlers;
		
		private LanguageManager mLanguage;
		
		/// <summary>
		/// Watcher events arrive on a thread-pool thread, so the handlers marshal changes to Logs
		/// and LogViews through this dispatcher. The constructor sets it before the watcher starts.
		/// </summary>
		public Dispatcher mDispatcher;

		public string DataLogPath
		{
			get;
			set;
		}
		
		public ObservableCollection<DataVisLogView> LogViews
		{
			get;
			set;
		}
		
		/// <summary>
		/// Parallel to LogViews: the paths in this file add a session here before adding its view,
		/// if it gets one.
		/// </summary>
		public ObservableCollection<DataLoggingSession> Logs
		{
			get;
			set;
		}

		public SonicMeter Meter
		{
			get;
			set;
		}

		public FileSystemWatcher mFileSysWatcher;

		public DataLoggingManager(SonicMeter meter, Dispatcher dispatcher)
		{
			this.mLanguage = Application.Current.Resources["LangNew"] as LanguageManagerEx;

			// Meter must be set first because GetDataLogsFolderPath reads Meter.Preferences, and
			// DataLogPath must be set before InitLogs scans it.
			Meter = meter;
			DataLogPath = GetDataLogsFolderPath();
			this.mDispatcher = dispatcher;

			InitLogs();
			InitFileSysWatcher();
		}

		~DataLoggingManager()
		{
			StopAllLogs();
		}

		/// <summary>
		/// Only the file is removed. The session stays in Logs and LogViews, and the Deleted
		/// watcher handler does nothing.
		/// </summary>
		public void DeleteLogFromDisk(DataLoggingSession dls)
		{
			bool delete = false;
			if (dls.State != DataLoggingSession.LogState.STOPPED)
			{
				if (MidafenMessageBox.ShowDialog(string.Format(mLanguage.GetText("ThelogisnotstoppedDoyouwishtostopitanddeleteitfromdisk"), Path.GetFileNameWithoutExtension(dls.OutputFile)), mLanguage.GetText("ConfirmDeleteLogActive"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					dls.Stop();
					delete = true;
				}
			}
			else
			{
				if (MidafenMessageBox.ShowDialog(string.Format(mLanguage.GetText("Areyousureyouwanttodeletefromdisk"), Path.GetFileNameWithoutExtension(dls.OutputFile)), mLanguage.GetText("ConfirmDelete"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					delete = true;
				}
			}

			if (delete)
			{
				// Attributes are reset first because File.Delete refuses read-only files.
				Utils.SetFileAttributesNormal(new FileInfo(dls.OutputFile));
				File.Delete(dls.OutputFile);
			}
		}

		public void ExportLog(DataLoggingSession dls)
		{
			SaveFileDialog s = new SaveFileDialog()
			{
				Filter = mLanguage.GetText("UDataFormat")
			};

			if (s.ShowDialog() == true)
			{
				// FilterIndex is 1-based, so the first filter entry exports the native format and
				// any other entry goes through the CSV options dialog.
				if (s.FilterIndex == 1)
				{
					dls.ExportData_UDataLog(s.FileName);
				}
				else
				{
					frmExportOptions f = new frmExportOptions();
					if (f.ShowDialog() == true)
					{
						if (f.chkExportParams.IsChecked.HasValue)
						{
							// Only the first character of the delimiter text box is used as the
							// separator.
							dls.ExportData_CSV(s.FileName, f.txtDelim.Text[0], f.chkExportParams.IsChecked.Value);
						}
					}
				}
			}
		}

		public string GetDataLogsFolderPath()
		{
			return Meter.Preferences.LogFolder;
		}

		/// <summary>
		/// Stops at the first session that is not STOPPED. An empty Logs returns false.
		/// </summary>
		public bool HasRunningLogs()
		{
			bool ret = false;
			foreach (DataLoggingSession dls in this.Logs)
			{
				if (dls.State != DataLoggingSession.LogState.STOPPED)
				{
					ret = true;
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Same scan as HasRunningLogs, but running system logs do not count.
		/// </summary>
		public bool HasRunningUserLogs()
		{
			bool ret = false;
			foreach (DataLoggingSession dls in this.Logs)
			{
				if (dls.State != DataLoggingSession.LogState.STOPPED && !dls.Header.IsSystemLog)
				{
					ret = true;
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// Any existing file at the path is deleted and replaced. Because the session is in Logs
		/// before the watcher is re-enabled, a late Created event for this path fails the handler's
		/// path check.
		/// </summary>
		public DataLoggingSession NewLog(string outputFileName, SonicMeter meter, SubMeter submeter = null, bool isSystemLog = false, bool dialog = false, bool makeview = true)
		{
			mFileSysWatcher.EnableRaisingEvents = false;
			Utils.WriteDebug("Writing New Log : " + outputFileName);
			if (File.Exists(outputFileName))
			{
				Utils.SetFileAttributesNormal(new FileInfo(outputFileName));
				File.Delete(outputFileName);
			}

			DataLoggingSession newDls = new DataLoggingSession();
			

			//If we have a log name we're creating a new log for this meter..
			newDls.InitNewLog(outputFileName, meter, submeter, isSystemLog);

			// The session is started before it is listed, so LogAdded subscribers receive a
			// running log.
			newDls.Start();
			Logs.Add(newDls);

			// With makeview false the session goes into Logs only, with no view and no LogAdded
			// event.
			if (makeview)
			{
				DataVisLogView newDlsv = new DataVisLogView(newDls, meter, submeter);
				LogViews.Add(newDlsv);
				RaiseLogAdded(newDls, newDlsv, dialog);
			}
			mFileSysWatcher.EnableRaisingEvents = true;

			return newDls;			
		}



		/// <summary>
		/// ionumber is 1-based: ionumber 1 selects SubMeters[0]. The dialog opens in a subfolder
		/// named after that submeter's meter type, with a name of the meter name, "_" and a
		/// timestamp plus ".dat". Returns null on cancel, or after any exception is logged and
		/// shown.
		/// </summary>
		public DataLoggingSession NewLog(int ionumber)
		{
			DataLoggingSession newDls = null;
			try
			{
				string modelName = Meter.SubMeters[ionumber - 1].PathConfigurations.MeterTypeName;

				DirectoryInfo typeSpecificDirectoryInfo =
					new DirectoryInfo(Utils.GetDataLogFolderPath(Meter) + @"\" + modelName);

				Utils.EnsureDirectoryExists(typeSpecificDirectoryInfo.FullName);

				SaveFileDialog s = new SaveFileDialog()
				{
					InitialDirectory = typeSpecificDirectoryInfo.FullName,
					Filter = mLanguage.GetText("DataLog"),
					FileName = Meter.Name + "_" + string.Format("{0}.dat",PrireRia.Utils.Utils.ConvertToFileNameDate(DateTime.Now.ToString(Utils.Info)))
				};


				if (s.ShowDialog().Value)
				{
					newDls = NewLog(s.FileName, Meter, Meter.SubMeters[ionumber - 1], false, true);
				}
			}
			catch (Exception e)
			{
				Utils.WriteException(e);
				MidafenMessageBox.ShowDialog(mLanguage.GetText("Errorcreatinglognewline") + e.Message, mLanguage.GetText("Errorcreatinglog"), MessageBoxButton.OK);
			}

			return newDls;
		}
		
		public void StopAllLogs()
		{
			foreach (DataLoggingSession dls in Logs)
			{
				if (dls.State != DataLoggingSession.LogState.STOPPED)
				{
					dls.Stop();	
				}
			}
		}

		/// <summary>
		/// Watches .dat files in the whole log folder tree. Deletions are not handled here.
		/// </summary>
		public void InitFileSysWatcher()
		{
			mFileSysWatcher = new FileSystemWatcher()
			{
				Filter = "*.dat",
				Path = GetDataLogsFolderPath(),
				IncludeSubdirectories = true
			};
			
			mFileSysWatcher.Created += FileSysWatcher_Created;
			mFileSysWatcher.Deleted += FileSysWatcher_Deleted;
			mFileSysWatcher.Renamed += FileSysWatcher_Renamed;
			mFileSysWatcher.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Called only from the constructor, so no handler can be subscribed yet and the LogAdded
		/// events raised here reach nobody; subscribers must read Logs and LogViews directly. A
		/// file that fails to load is offered for deletion, and the loop moves on.
		/// </summary>
		private void InitLogs()
		{
			Logs = new ObservableCollection<DataLoggingSession>();
			LogViews = new ObservableCollection<DataVisLogView>();

			Utils.EnsureDirectoryExists(DataLogPath);

			DirectoryInfo di = new DirectoryInfo(DataLogPath);

			foreach (FileInfo fi in di.GetFiles("*.dat", SearchOption.AllDirectories))
			{
				try
				{
					DataLoggingSession dls = new DataLoggingSession();
					dls.InitLogShell(fi.FullName, Meter);
					Logs.Add(dls);

					DataVisLogView dlsv = new DataVisLogView(dls, Meter, true);

					LogViews.Add(dlsv);
					RaiseLogAdded(dls, dlsv);
				}
				catch (Exception e)
				{
					Utils.WriteDebug(string.Format("Error: {0}\r\nCallstack: {1}", e.Message, e.StackTrace));
					
					if (MidafenMessageBox.ShowDialog(string.Format(mLanguage.GetText("ThefileisnotaproperlyformattedSonicExplorerdatalogDoyouwanttodeleteitfromdisk"), fi.Name), mLanguage.GetText("InvalidDataLog"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
					{
						Utils.SetFileAttributesNormal(new FileInfo(fi.FullName));
						File.Delete(fi.FullName);
					}
				}
			}
		}

		/// <summary>
		/// Handlers run synchronously on the caller's thread.
		/// </summary>
		public void RaiseLogAdded(DataLoggingSession dls, DataVisLogView dlsv, bool dialog = false)
		{
			if (LogAddedHandlers != null)
				LogAddedHandlers(this, new LogEventArgs(dls, dlsv, dialog));
		}

		public void RaiseLogDeleted(DataLoggingSession dls, DataVisLogView dlsv, bool dialog = false)
		{
			if (LogDeletedHandlers != null)
				LogDeletedHandlers(this, new LogEventArgs(dls, dlsv, dialog));
		}

		/// <summary>
		/// Invoke blocks the watcher thread until the UI thread has handled the file. Files are
		/// skipped while NewLog has the watcher off or when a session already uses the path. The
		/// file is added only if WaitForFileClosed reports it closed within 10000; the new session
		/// and view get no meter or submeter.
		/// </summary>
		public void FileSysWatcher_Created(object sender, FileSystemEventArgs e)
		{
			mDispatcher.Invoke(new Action(() =>
			{
				try
				{
					if (mFileSysWatcher.EnableRaisingEvents && Logs.Count(l => l.OutputFile == e.FullPath) == 0)
					{
						if (Utils.WaitForFileClosed(e.FullPath, 10000))
						{
							DataLoggingSession dls = new DataLoggingSession();

							//Dialog set to false.
							dls.InitFromExistingFile(e.FullPath, null, false);
							Logs.Add(dls);

							DataVisLogView dlsv = new DataVisLogView(dls, (SonicMeter)null, (SubMeter)null);
							LogViews.Add(dlsv);
							RaiseLogAdded(dls, dlsv);
						}
					}	
				}
				catch (Exception ex)
				{
					Utils.WriteException(ex);
				}
			}));
		}

		public void FileSysWatcher_Deleted(object sender, FileSystemEventArgs e)
		{
			//Delete will be done when the log is deleted from the UI.
		}

		/// <summary>
		/// When no session has the old path, First throws and the catch logs it, so the rename is
		/// ignored.
		/// </summary>
		public void FileSysWatcher_Renamed(object sender, RenamedEventArgs e)
		{
			mDispatcher.Invoke(new Action(() =>
			{
				try
				{
					DataLoggingSession foundDls = Logs.First(p => p.OutputFile == e.OldFullPath);
					if (foundDls == null)
					{
						throw new Exception(string.Format(mLanguage.GetText("CantfindassociatedLogfileinPath"), e.OldFullPath));
					}

					foundDls.OutputFile = e.FullPath;
				}
				catch (Exception ex)
				{
					Utils.WriteException(ex);
				}

			}));
		}
	}

	/// <summary>
	/// Event data holding a note's text and the time given with it.
	/// </summary>
	public class ParameterChangedNoteAddedEventArgs
	{
		public ParameterChangedNoteAddedEventArgs(string sText, DateTime time)
		{
			Text = sText;
			Time = time;

		}
		public string Text
		{
			get;
			set;
		}

		public System.DateTime Time { get; set; }
	}

	/// <summary>
	/// The given array reference is stored as is.
	/// </summary>
	public class DataUpdatedEventArgs
	{
        public Object[] Values;
        public DataUpdatedEventArgs(Object[] values)
		{
            Values = values;
		}
	}
}
