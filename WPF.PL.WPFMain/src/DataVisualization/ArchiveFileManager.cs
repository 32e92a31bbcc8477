/*
 * Tracks CSV archives in two folders: the group folder fills ArchiveFiles and ArchiveFileViews,
 * the main-archive folder fills ArchiveMainFiles and ArchiveMainFileViews, and Remove, Add and
 * AddToMain change a file list and its view list together. The constructor creates the folders,
 * scans their top-level .csv files, builds shell views that load data later, then starts two
 * FileSystemWatchers whose delete and rename handlers update the lists on the main window's
 * dispatcher. Merge adds an archive's new rows to the same-named main archive, or copies it in as
 * a new one. ArchiveFileView sorts and exports rows, where row 0 is the header.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Midafen.Languages;
using PrireRia.Utils;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
	internal class ArchiveFileGroupView {

		public ArchiveFileGroupView()
		{

		}
	}

	public class ArchiveFileManager
	{
		LanguageManager mLanguage;

		/// <summary>
		/// Captured from the main window so watcher callbacks, which run on thread-pool threads,
		/// can change the observable collections on the UI thread through Invoke.
		/// </summary>
		public Dispatcher mDispatcher;
		/// <summary>
		/// Watches the group folder behind ArchiveFiles; mFileSysWatcher2 watches the main-archive
		/// folder behind ArchiveMainFiles.
		/// </summary>
		public FileSystemWatcher mFileSysWatcher;
		public FileSystemWatcher mFileSysWatcher2;

		/// <summary>
		/// Each view list mirrors its file list by FilePath; Remove and the watcher handlers take
		/// entries out of both by that path.
		/// </summary>
		public ObservableCollection<ArchiveFileView> ArchiveFileViews { get; set; }
		public ObservableCollection<ArchiveFile> ArchiveFiles { get; set; }

		public ObservableCollection<ArchiveFileView> ArchiveMainFileViews { get; set; }
		public ObservableCollection<ArchiveFile> ArchiveMainFiles { get; set; }

		public SonicMeter Meter {get; set;}
		public ArchiveFileManager(SonicMeter meter)
		{

			// The "as" cast yields null if the resource is missing or of another type; mLanguage
			// is read only to format the not-found message in the rename handlers.
			this.mLanguage = Application.Current.Resources["LangNew"] as PrireRia.LanguageManagerEx;

			this.Meter = meter;

			string standardpath = PrireRia.Utils.Utils.GetArchivesFolderPath(this.Meter);
			string archivespath = PrireRia.Utils.Utils.GetArchivesArchivesFolderPath(this.Meter);
			string archivegroup = PrireRia.Utils.Utils.GetArchiveGroupFolderPath(this.Meter);
			// Requires Application.Current and its MainWindow to exist when the manager is built.
			this.mDispatcher = Application.Current.MainWindow.Dispatcher;
			PrireRia.Utils.Utils.EnsureDirectoryExists(standardpath);
			PrireRia.Utils.Utils.EnsureDirectoryExists(archivespath);
			PrireRia.Utils.Utils.EnsureDirectoryExists(archivegroup);
			// Note the pairing: the group folder fills ArchiveFiles and the archives folder fills
			// ArchiveMainFiles.
			this.ArchiveFiles = this.GetArchiveFiles(archivegroup);
			this.ArchiveMainFiles = this.GetArchiveFiles(archivespath);
			// Must follow both scans because it iterates the two file lists; the views it makes
			// are shells with no data list until LoadArchiveFile runs.
			this.BuildArchiveShellFileViews();
			// Started last so no watcher event can arrive before the collections exist.
			this.InitFileSysWatcher();
		}

		/// <summary>
		/// Takes the first entry whose FilePath equals filePath out of all four lists, then deletes
		/// the file; the match is exact string equality, so a differently cased or relative path
		/// removes nothing from the lists though the file is still deleted.
		/// </summary>
		public void Remove(string filePath)
		{
			try
			{
				// The break is required: removing from a collection inside its foreach makes the
				// next MoveNext throw.
				foreach (ArchiveFile item in this.ArchiveFiles)
				{
					if (item.FilePath == filePath)
					{
						this.ArchiveFiles.Remove(item);
						break;
					}
				}

				foreach (ArchiveFileView item in this.ArchiveFileViews)
				{
					if (item.FilePath == filePath)
					{
						this.ArchiveFileViews.Remove(item);
						break;
					}
				}

				foreach (ArchiveFile item in this.ArchiveMainFiles)
				{
					if (item.FilePath == filePath)
					{
						this.ArchiveMainFiles.Remove(item);
						break;
					}
				}

				foreach (ArchiveFileView item in this.ArchiveMainFileViews)
				{
					if (item.FilePath == filePath)
					{
						this.ArchiveMainFileViews.Remove(item);
						break;
					}
				}

				PrireRia.Utils.Utils.SetFileAttributesNormal(new FileInfo(filePath));
				// The in-memory entries are already gone, so the watcher's Deleted handler then
				// finds no entry, First throws, and that exception is logged.
				File.Delete(filePath);
			}
			catch (Exception ex)
			{
				// Failures are logged and swallowed, so callers cannot tell whether the file was
				// deleted.
				PrireRia.Utils.Utils.WriteException(ex, "");
			}
		}

		/// <summary>
		/// Registers a group-folder file in memory only, with a full view that reads the file's
		/// ArchiveData; nothing is written to disk.
		/// </summary>
		public ArchiveFile Add(string filePath)
		{
			ArchiveFile af = new ArchiveFile(filePath);
			this.ArchiveFiles.Add(af);
			this.ArchiveFileViews.Add(new ArchiveFileView(af, this.Meter));
			return af;
		}

		public void Merge(ArchiveFileView arc)
		{
			bool exists = false;
			ArchiveFileView mcontent = new ArchiveFileView();
			foreach (ArchiveFileView item in this.ArchiveMainFileViews)
			{
				// Shell main views have a null ArchiveName until loaded, so each is loaded lazily
				// before comparing.
				if (item != null && item.ArchiveName == null)
				{
					item.LoadArchiveFile();
				}
				if (item != null && item.ArchiveName != null)
				{
					// Example: a main file named "Site_ArchiveMain" gets ArchiveName
					// "Site_ArchiveMain" (the whole regex match), which becomes "Site" here and
					// matches an arc whose ArchiveName is "Site".
					if (item.ArchiveName.Replace("_ArchiveMain",string.Empty) == arc.ArchiveName)
					{
						mcontent = item;
						exists = true;
						break;
					}
				}
			}

			if (exists)
			{
				// Column indexes in the archive being merged
				int arcEntryIndex = -1;
				int arcTimeIndex = -1;
				int arcOffsetIndex = -1;
				// Row 0 is the header, so column positions are found by header text and the two
				// files may order columns differently; a missing header leaves its index at -1,
				// and the row comparison below then throws, which Merge does not catch.
				for (int i = 0; i < arc.archivefile[0].Data.Count(); i++)
				{
					switch (arc.archivefile[0].Data[i].ToString())
					{
						case "EntryIdentifier":
							arcEntryIndex = i;
							break;
						case "OccurrenceTime":
							arcTimeIndex = i;
							break;
						case "UtcOffset":
							arcOffsetIndex = i;
							break;
						default:
							break;
					}
				}

				// Column indexes in the main archive
				int mainEntryIndex = -1;
				int mainTimeIndex = -1;
				int mainOffsetIndex = -1;
				for (int i = 0; i < mcontent.archivefile[0].Data.Count(); i++)
				{
					switch (mcontent.archivefile[0].Data[i].ToString())
					{
						case "EntryIdentifier":
							mainEntryIndex = i;
							break;
						case "OccurrenceTime":
							mainTimeIndex = i;
							break;
						case "UtcOffset":
							mainOffsetIndex = i;
							break;
						default:
							break;
					}
				}

				// Only add rows that are not yet in the main archive
				List<ArchiveFileRow> newRows = new List<ArchiveFileRow>();
				// A row is new unless some main row has the same entry, time and offset text; the
				// two header rows match each other on these columns, so arc's header is not
				// appended. Cost grows with the product of the two row counts.
				foreach (ArchiveFileRow row in arc.archivefile)
				{
					bool duplicate = false;
					foreach (ArchiveFileRow mainRow in mcontent.archivefile)
					{
						if (mainRow.Data[mainEntryIndex].ToString() == row.Data[arcEntryIndex].ToString()
							&& mainRow.Data[mainTimeIndex].ToString() == row.Data[arcTimeIndex].ToString()
							&& mainRow.Data[mainOffsetIndex].ToString() == row.Data[arcOffsetIndex].ToString())
						{
							duplicate = true;
							break;
						}
					}

					if (!duplicate)
					{
						newRows.Add(row);
					}
				}

				// Rows are appended, the combined list is sorted and the main file is rewritten in
				// place; the appended row objects still reference arc's ArchiveFile.
				mcontent.archivefile.AddRange(newRows);
				mcontent.SortArchiveFile(mainEntryIndex, mainTimeIndex, mainOffsetIndex);
				mcontent.Export(mcontent.FilePath, true);
				return;
			}

			// No main archive matched: the file is copied, overwriting any file of the target
			// name, so ArchiveName "Site" becomes "Site_ArchiveMain.csv" in the archives folder.
			if (!Directory.Exists(PrireRia.Utils.Utils.GetArchivesArchivesFolderPath(this.Meter)))
			{
					Directory.CreateDirectory(PrireRia.Utils.Utils.GetArchivesArchivesFolderPath(this.Meter));
			}
			string filename = PrireRia.Utils.Utils.GetArchivesArchivesFolderPath(this.Meter) + "\\" + string.Format("{0}_ArchiveMain.csv", arc.ArchiveName);
			File.Copy(arc.FilePath, filename, true);
			// The watchers handle only deletes and renames, so a new file must be registered
			// explicitly.
			this.AddToMain(filename);
		}

		/// <summary>
		/// Main-folder counterpart of Add: in memory only, with a full view.
		/// </summary>
		public ArchiveFile AddToMain(string filePath)
		{
			ArchiveFile af = new ArchiveFile(filePath);
			this.ArchiveMainFiles.Add(af);
			this.ArchiveMainFileViews.Add(new ArchiveFileView(af, this.Meter));
			return af;
		}

		/// <summary>
		/// Replaces both view lists with new collections rather than clearing them, so anything
		/// holding the old instances no longer sees later changes.
		/// </summary>
		public void BuildArchiveShellFileViews()
		{
			this.ArchiveFileViews = new ObservableCollection<ArchiveFileView>();
			this.ArchiveMainFileViews = new ObservableCollection<ArchiveFileView>();
			foreach (ArchiveFile af in this.ArchiveFiles)
			{
				this.ArchiveFileViews.Add(new ArchiveFileView(af, this.Meter, true));
			}

			foreach (ArchiveFile af in this.ArchiveMainFiles)
			{
				this.ArchiveMainFileViews.Add(new ArchiveFileView(af, this.Meter, true));
			}
		}

		/// <summary>
		/// Rebuilds only ArchiveFileViews, with full views; each ArchiveFile's ArchiveData must
		/// already be non-null or the view constructor throws.
		/// </summary>
		public void BuildArchiveFileViews()
		{
			PrireRia.Utils.Utils.WriteDebug("Begin Archive File Views");
			this.ArchiveFileViews = new ObservableCollection<ArchiveFileView>();
			PrireRia.Utils.Utils.WriteDebug("Created collection");
			foreach (ArchiveFile af in this.ArchiveFiles)
			{
				this.ArchiveFileViews.Add(new ArchiveFileView(af, this.Meter));
			}
			PrireRia.Utils.Utils.WriteDebug("End Archive Iteration");
		}

		/// <summary>
		/// Main-list counterpart of BuildArchiveFileViews, with the same non-null ArchiveData
		/// requirement.
		/// </summary>
		public void BuildArchiveMainFileViews()
		{
			PrireRia.Utils.Utils.WriteDebug("Begin Archive File Views");
			this.ArchiveMainFileViews = new ObservableCollection<ArchiveFileView>();
			PrireRia.Utils.Utils.WriteDebug("Created collection");
			foreach (ArchiveFile af in this.ArchiveMainFiles)
			{
				this.ArchiveMainFileViews.Add(new ArchiveFileView(af, this.Meter));
			}
			PrireRia.Utils.Utils.WriteDebug("End Archive Iteration");
		}

		/// <summary>
		/// Reads only the folder's top level, while the watchers include subdirectories; GetFiles
		/// returns files in no guaranteed order and none is imposed here.
		/// </summary>
		public ObservableCollection<ArchiveFile> GetArchiveFiles(string pathname, bool shell = false)
		{
			ObservableCollection<ArchiveFile> files = new ObservableCollection<ArchiveFile>();
			DirectoryInfo info = new DirectoryInfo(pathname);
			foreach (FileInfo fi in info.GetFiles("*.csv",SearchOption.TopDirectoryOnly))
			{
				files.Add(new ArchiveFile(fi.FullName,true));
			}
			return files;
		}

		/// <summary>
		/// Both watchers filter on *.csv, and EnableRaisingEvents is set only after both have their
		/// handlers attached.
		/// </summary>
		public void InitFileSysWatcher()
		{
			string path = PrireRia.Utils.Utils.GetArchiveGroupFolderPath(this.Meter);

			// Ensure directory is present
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			mFileSysWatcher = new FileSystemWatcher
			{
				Path = path,
				Filter = "*.csv",
				IncludeSubdirectories = true
			};

			mFileSysWatcher.Deleted += new FileSystemEventHandler(this.FileSysWatcher_Deleted);
			mFileSysWatcher.Renamed += new RenamedEventHandler(this.FileSysWatcher_Renamed);

			path = PrireRia.Utils.Utils.GetArchivesArchivesFolderPath(this.Meter);

			// Ensure directory is present
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			mFileSysWatcher2 = new FileSystemWatcher
			{
				Path = path,
				Filter = "*.csv",
				IncludeSubdirectories = true
			};

			mFileSysWatcher2.Deleted += new FileSystemEventHandler(this.FileSysWatcher_Deleted2);
			mFileSysWatcher2.Renamed += new RenamedEventHandler(this.FileSysWatcher_Renamed2);

			mFileSysWatcher.EnableRaisingEvents = true;
			mFileSysWatcher2.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Runs on a watcher thread; if a file has reappeared at the path by then, nothing is
		/// removed. Invoke blocks until the UI thread has removed the view and then the file entry;
		/// First throws when no entry matches, and that is logged.
		/// </summary>
		public void FileSysWatcher_Deleted(object sender, FileSystemEventArgs e)
		{
			try
			{
				if (!File.Exists(e.FullPath))
				{
					this.mDispatcher.Invoke((Action)(() =>
					{
						try
						{
							this.ArchiveFileViews.Remove(this.ArchiveFileViews.First(p => p.FilePath == e.FullPath));
							this.ArchiveFiles.Remove(this.ArchiveFiles.First(p => p.FilePath == e.FullPath));
						}
						catch (Exception ex)
						{
							PrireRia.Utils.Utils.WriteException(ex, "");
						}
					}));
				}
			}
			catch (Exception ex)
			{
				PrireRia.Utils.Utils.WriteException(ex, "");
			}
		}

		/// <summary>
		/// First throws rather than returning null when no main file has the old path, so a miss
		/// reaches the catch as InvalidOperationException. Only the ArchiveFile's FilePath changes;
		/// views read their path through it, so they follow the rename.
		/// </summary>
		public void FileSysWatcher_Renamed2(object sender, RenamedEventArgs e)
		{
			this.mDispatcher.Invoke((Action)(() =>
			{
				try
				{
					ArchiveFile mpcf = this.ArchiveMainFiles.First(p => p.FilePath == e.OldFullPath);
					if (mpcf == null)
					{
						throw new Exception(string.Format(this.mLanguage.GetText("CantfindassociatedMPCfileinMPCFileManagerPath"), e.OldFullPath));
					}

					mpcf.FilePath = e.FullPath;
				}
				catch (Exception ex)
				{
					PrireRia.Utils.Utils.WriteException(ex, "");
				}
			}));
		}

		/// <summary>
		/// Counterpart of FileSysWatcher_Deleted for the main-archive lists.
		/// </summary>
		public void FileSysWatcher_Deleted2(object sender, FileSystemEventArgs e)
		{
			try
			{
				if (!File.Exists(e.FullPath))
				{
					this.mDispatcher.Invoke((Action)(() =>
					{
						try
						{
							this.ArchiveMainFileViews.Remove(this.ArchiveMainFileViews.First(p => p.FilePath == e.FullPath));
							this.ArchiveMainFiles.Remove(this.ArchiveMainFiles.First(p => p.FilePath == e.FullPath));
						}
						catch (Exception ex)
						{
							PrireRia.Utils.Utils.WriteException(ex, "");
						}
					}));
				}
			}
			catch (Exception ex)
			{
				PrireRia.Utils.Utils.WriteException(ex, "");
			}
		}

		/// <summary>
		/// Counterpart of FileSysWatcher_Renamed2 for the group lists.
		/// </summary>
		public void FileSysWatcher_Renamed(object sender, RenamedEventArgs e)
		{
			this.mDispatcher.Invoke((Action)(() =>
			{
				try
				{
					ArchiveFile mpcf = this.ArchiveFiles.First(p => p.FilePath == e.OldFullPath);
					if (mpcf == null)
					{
						throw new Exception(string.Format(this.mLanguage.GetText("CantfindassociatedMPCfileinMPCFileManagerPath"), e.OldFullPath));
					}

					mpcf.FilePath = e.FullPath;
				}
				catch (Exception ex)
				{
					PrireRia.Utils.Utils.WriteException(ex, "");
				}
			}));
		}
	}

	/// <summary>
	/// Class that holds a line of a archive CSV Archive File. It contains the line's data, and also a reference
	/// to the archive file that it's from.
	/// </summary>
	public class ArchiveFileRow
	{
		/// <summary>
		/// Initialize a ArchiveFileRow object.
		/// </summary>
		/// <param name="sr">StreamReader that contains the data points to read from</param>
		/// <param name="af">Archive File object that the data is from.</param>
		public ArchiveFileRow(StreamReader sr, ArchiveFile af)
		{
			// Set the Archive file for this rows data
			this.ArchiveFile = af;

			// read the line of the file into an object array
			object[] temp = sr.ReadLine().Split(new[] { ',', '\t' });
			// Splits on every comma and tab with no special handling of quotes, so a quoted field
			// containing a comma becomes two values; ReadLine returns null at end of stream, which
			// makes Split throw, so callers must check first.
			Data = temp;
		}
		
		public ArchiveFileRow(object[] data, ArchiveFile af)
		{
			// Set the Archive file for this rows data
			this.ArchiveFile = af;
			// The array is stored as passed, not copied.
			Data = data;
		}

		/// <summary>
		/// ArchiveFile that this row is a part of.
		/// </summary>
		public ArchiveFile ArchiveFile { get; set; }

		/// <summary>
		/// Data in this archive object
		/// </summary>
		public object[] Data { get; set; }
	}

	/// <summary>
	/// This object is for holding archive data from a single "column" from an archive csv
	/// </summary>
	public class ArchiveData
	{
		public ArchiveData()
		{
		}

		// Archive variable
		private string name;
		/// <summary>
		/// Acutal full name of the archive data. (Usually has "name" [units] format.
		/// </summary>
		public string Name {
			get
			{
				return name;
			}
			set 
			{
				name = value;
				// Example: "Flow Rate [m3/h_LR]" gives DisplayName "Flow Rate" and Unit "m3/h".
				// Without brackets Unit is empty; the match is greedy, so "A [x] B [y]" yields
				// unit "x] B [y". A null name makes Regex.Replace throw ArgumentNullException.
				DisplayName = Regex.Replace(name, @"(\s*)\[(.*)\]", string.Empty);
				Match m = Regex.Match(name, @"\[(.*)\]");
				Unit = m.Groups[1].Value.Replace("_LR", string.Empty);
			}
		}

		private string unit;
		/// <summary>
		/// Gets units that can be parsed from the name.
		/// </summary>
		public string Unit
		{
			get
			{
				return unit;
			}
			set 
			{
				unit = value;
			}
		}
		/// <summary>
		/// Gets name excluded units
		/// </summary>
		public string DisplayName { get; set; }
		/// <summary>
		/// Gets reference to archive file that this was from
		/// </summary>
		public ArchiveFile ArchiveFile { get; set; }
		/// <summary>
		/// Gets data points
		/// </summary>
		public object[] Data { get; set; }
	}

	// What to pass through a control event for file drag drop
	public class ArchiveFileDragDropInfo
	{
		// Used to hold the filename and full path.
		public string FileName { get; set; }
		// Used to hold the Archiveview
		public ArchiveFileView ArchiveView { get; set; }
	}

	// What to pass through a control event for itemdragdrop
	public class ArchiveDataDragDropInfo
	{
		// Used to hold the filename and full path.
		public string FileName { get; set; }
		// Used to hold the Archiveview
		public ArchiveDataView ArchiveView { get; set; }
	}

	public class ArchiveDataView
	{
		public ArchiveData ArchiveData;
		public SonicMeter Meter { get; set; }
		public bool ShowData { get; set; }
		/// <summary>
		/// Goes straight to ArchiveData.DisplayName, so setting it leaves ArchiveData.Name and Unit
		/// untouched; after the parameterless constructor ArchiveData is null and both accessors
		/// throw.
		/// </summary>
		public string Name 
		{ 
			get
			{
				return this.ArchiveData.DisplayName;
			}
			set 
			{
				ArchiveData.DisplayName = value;
			}
		}

		public ArchiveDataView()
		{
		}

		public ArchiveDataView(ArchiveData archiveData,SonicMeter meter)
		{
			this.Meter = meter;
			ArchiveData = archiveData;
		}
	}

	public class ArchiveFileView
	{
		/// <summary>
		/// Holds the rows; row 0 is the header that Merge, SortArchiveFile and Export rely on.
		/// </summary>
		public ArchiveFile archivefile;

		public ArchiveFileView()
		{
			ArchiveDataList = new ObservableCollection<ArchiveDataView>();
		}

		/// <summary>
		/// Shell view: ArchiveDataList and ArchiveName stay null until LoadArchiveFile fills them.
		/// </summary>
		public ArchiveFileView(ArchiveFile archiveFile, SonicMeter meter, bool shell)
		{
			this.archivefile = archiveFile;
			this.Meter = meter;
		}

		public ArchiveFileView(ArchiveFile archiveFile, SonicMeter meter)
		{
			this.Meter = meter;
			this.archivefile = archiveFile;
			ArchiveDataList = new ObservableCollection<ArchiveDataView>();
			// For Name "Site_ArchiveMain" ArchiveName takes Groups[0], the whole match, not the
			// part before "_ArchiveMain"; names without "_ArchiveMain" leave ArchiveName null.
			Regex splitname = new Regex("(.*)_(ArchiveMain)(.*)");
			if (archiveFile.Name != null && splitname.IsMatch(archiveFile.Name))
			{
				Match match = splitname.Match(archivefile.Name);
				ArchiveName = match.Groups[0].Value;
			}
			foreach (ArchiveData ard in archiveFile.ArchiveData)
			{
				ArchiveDataList.Add(new ArchiveDataView(ard, meter));
			}
		}

		/// <summary>
		/// Loads only when the file has no rows and no ArchiveData, so calling it again on a loaded
		/// or full view does nothing.
		/// </summary>
		public void LoadArchiveFile()
		{
			if (this.archivefile.Count == 0 && this.archivefile.ArchiveData == null)
			{
				this.archivefile.LoadArchiveFile();
				ArchiveDataList = new ObservableCollection<ArchiveDataView>();

				Regex splitname = new Regex("(.*)_(ArchiveMain)(.*)");
				if (this.archivefile.Name != null && splitname.IsMatch(this.archivefile.Name))
				{
					Match match = splitname.Match(this.archivefile.Name);
					ArchiveName = match.Groups[0].Value;
				}
				foreach (ArchiveData ard in this.archivefile.ArchiveData)
				{
					ArchiveDataList.Add(new ArchiveDataView(ard, Meter));
				}
			}
			
		}

		/// <summary>
		/// Bubble sort keyed on the column at curfileindex, read as Int32; j starts at 1 so the
		/// header at index 0 never moves, and Data arrays are swapped rather than row objects.
		/// Example with keys [header,3,1,2]: j=1 swaps 3 and 1, j=2 swaps 3 and 2, giving 1,2,3;
		/// the next pass swaps nothing and the loop ends. A non-numeric key makes Convert.ToInt32
		/// throw.
		/// </summary>
		public void SortArchiveFile(int curfileindex, int dateindex, int offsetindex)
		{
			int max = archivefile.Count;
			int passes = 1;
			int switched = 1;
			while ((passes <= max) && (switched == 1))
			{
				switched = 0;
				for (int j = 1; j < max - 1; j++)
				{
					// file index
					if (Convert.ToInt32(archivefile[j+1].Data[curfileindex]) < Convert.ToInt32(archivefile[j].Data[curfileindex]))
					{
						object[] tempobject = archivefile[j].Data;
						archivefile[j].Data = archivefile[j + 1].Data;
						archivefile[j + 1].Data = tempobject;
						switched = 1;
					}
				}
				passes++;
			}
		}

		/// <summary>
		/// File.CreateText overwrites filename; failures are logged and swallowed, possibly leaving
		/// a partly written file.
		/// </summary>
		public void Export(string filename, bool fromMeter)
		{
			try
			{
				using (StreamWriter sw = File.CreateText(filename))
				{
					// Iterate through archive rows
					for (int i = 0; i < archivefile.Count; ++i)
					{
						// Add this particular data points
						// Add commas if they are not the last data point in the row.
						string curline = string.Empty;
						for (int j = 0; j < archivefile[i].Data.Count(); ++j)
						{

							if (i == 0)
							{
								// Header cells: the bracketed unit is cut off and re-added with no
								// space, so "Flow Rate [m3/h_LR]" becomes "Flow Rate[m3/h]" when
								// fromMeter is false; with fromMeter the unit first goes through
								// GetTrueUnitNameFromUnitString.
								string displayname = Regex.Replace(archivefile[i].Data[j].ToString(), @"(\s*)\[(.*)\]", string.Empty);
								string units = Regex.Match(archivefile[i].Data[j].ToString(), @"\[(.*)\]").Groups[1].Value.Replace("_LR", string.Empty);

								if (fromMeter)
								{
									// Try to look up the units
									units = PrireRia.Utils.Utils.GetTrueUnitNameFromUnitString(units);
								}

								if (units == string.Empty)
								{
									curline += displayname;
								}
								else
								{
									curline += displayname + "[" + units + "]";
								}
							}
							else
							{
								// Cells holding '\x1D' are split into segments and one is kept:
								// the second when the meter's language preference is "English",
								// otherwise the third, then any text from "\x1FW" or "\x1FA" on is
								// dropped. Example: "a\x1Db\x1Dc\x1Dd" exports as "b" in English
								// and "c" otherwise.
								if (archivefile[i].Data[j].ToString().Contains('\x1D'))
								{
									if (Meter.Preferences.Language == "English")
									{
										string englishTestId = archivefile[i].Data[j].ToString();
										englishTestId = englishTestId.Remove(0, englishTestId.IndexOf('\x1D') + 1);
										// If no further '\x1D' follows, IndexOf returns -1, Remove
										// throws, and the outer catch ends the export.
										englishTestId = englishTestId.Remove(englishTestId.IndexOf('\x1D'));
										if (englishTestId.IndexOf('\x1D') != -1)
										{
											englishTestId = englishTestId.Remove(englishTestId.IndexOf('\x1D'));
										}
										if (englishTestId.IndexOf("\x1F" + "W") != -1)
										{
											englishTestId = englishTestId.Remove(englishTestId.IndexOf("\x1F" + "W"));
										}
										if (englishTestId.IndexOf("\x1F" + "A") != -1)
										{
											englishTestId = englishTestId.Remove(englishTestId.IndexOf("\x1F" + "A"));
										}
										curline += englishTestId;
									}
									else
									{
										string japaneseTestID = archivefile[i].Data[j].ToString();
										japaneseTestID = japaneseTestID.Remove(0, japaneseTestID.IndexOf('\x1D') + 1);
										japaneseTestID = japaneseTestID.Remove(0, japaneseTestID.IndexOf('\x1D') + 1);
										japaneseTestID = japaneseTestID.Remove(japaneseTestID.IndexOf('\x1D'));
										japaneseTestID = japaneseTestID.Remove(0, japaneseTestID.IndexOf('\x1D') + 1);
										if (japaneseTestID.IndexOf('\x1D') != -1)
										{
											japaneseTestID = japaneseTestID.Remove(japaneseTestID.IndexOf('\x1D'));
										}
										if (japaneseTestID.IndexOf("\x1F" + "W") != -1)
										{
											japaneseTestID = japaneseTestID.Remove(japaneseTestID.IndexOf("\x1F" + "W"));
										}
										if (japaneseTestID.IndexOf("\x1F" + "A") != -1)
										{
											japaneseTestID = japaneseTestID.Remove(japaneseTestID.IndexOf("\x1F" + "A"));
										}
										curline += japaneseTestID;
									}
								}
								else
								{
									// Other values are written as their ToString text, unquoted.
									curline += archivefile[i].Data[j];
								}
							}

							// Add commas if they are not the last data point in the row.
							if ((j + 1) != archivefile[i].Data.Count())
							{
								curline += ",";
							}
						}
						sw.WriteLine(curline);
					}
				}
			}
			catch (Exception ex)
			{
				PrireRia.Utils.Utils.WriteException(ex, "");
			}
		}
		
		/// <summary>
		/// Always empty.
		/// </summary>
		public string Date { get { return string.Empty; } }
		public string FilePath {
			get
			{
				return this.archivefile.FilePath;
			}
		}
		public SonicMeter Meter { get; set; }
		public string Name {
			get
			{
				// Example: a path ending in "Site_ArchiveMain.csv" gives "Site".
				return Path.GetFileNameWithoutExtension(FilePath).Replace("_ArchiveMain", string.Empty);
			}
		}

		/// <summary>
		/// Unlike Name, ArchiveName keeps the "_ArchiveMain" suffix from the regex match; Merge
		/// strips it before comparing.
		/// </summary>
		private string archivename;
		public string ArchiveName 
		{
			get
			{
				return archivename;
			}
			set 
			{
				archivename = value;
			}
		}

		public string Tooltip
		{
			get
			{
				return FilePath;
			}
		}

		public ObservableCollection<ArchiveDataView> ArchiveDataList { get; set; }
	}
}
