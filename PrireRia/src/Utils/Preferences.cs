/*
 * Holds one device's settings as bindable properties, reads them from and writes them to a
 * Preferences.xml file in that device's configuration folder with XmlSerializer, and replaces any
 * data folder that is empty or missing with a standard path under the user's documents. The device
 * name is stored first, because it picks which file is read and written. LoadPreferences
 * deserializes a temporary instance, CopyPreferences moves its values into this one, and
 * LoadDefaultFolderPaths then fixes the folders and saves again if it changed any. Most setters
 * raise PropertyChanged so that bound views refresh.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Configuration;
using ISSLib;

using System.Xml.Serialization;


namespace PrireRia.Utils
{
	/// <summary>
	/// XmlSerializer writes and reads only the public read/write properties, so the private fields
	/// below travel through the XML only by way of their properties.
	/// </summary>
	[Serializable()]
	public class Preferences : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The handler list is read, checked and invoked here. With no subscribers the call does
		/// nothing.
		/// </summary>
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// Numbers such as the pressures, the minimum velocity and the data point count are kept as
		/// strings and are written to the XML as text.
		/// </summary>
		String atmosphericPressure;
		String csfilepath;
		String configurationReportsfolder;
		String defaultpressvalue;
		String defaulttempvalue;
		String elstersupportemailaddress;
		String minimumvelocitylimit;
		String gascompfolder;
		String healthCareReportsfolder;
		String langpref;
		String language;
		String logfolder;
		/// <summary>
		/// Has no property, so it is never stored in the XML. It only selects the configuration
		/// folder and the Devices subfolder. It stays null after the parameterless constructor
		/// until LoadDefaultFolderPaths sets it.
		/// </summary>
		String metername;
		String metricpressureunits;
		String mpcFileFolder;
		String refcaseFolder;
		String archiveFileFolder;
		String numberofdatapoints;
		String parametersfolder;
		String pressuretype;
		/// <summary>
		/// The update settings and the background signal settings below are plain integers. Nothing
		/// in this class checks their range.
		/// </summary>
		Int32 servicescreenupdates;
		Int32 healthscreenupdates;
        Boolean parametertree;
        Boolean downloadmeterfiles;
		Boolean threedchart;
		Boolean backgroundsignals;
		int backgroundsignalstimer;
		Boolean autoreconnect;
		Boolean enginelogging;
		Boolean caneditsharedparameters;
		int backgroundsignalsamount;

        /// <summary>
        /// Used by XmlSerializer when it builds the temporary instance in LoadPreferences. It
        /// leaves metername, defaulttempvalue and defaultpressvalue null, so those two defaults
        /// stay null unless the file supplies them.
        /// </summary>
        public Preferences()
        {
            this.gascompfolder = string.Empty;
            this.logfolder = string.Empty;
            this.healthCareReportsfolder = string.Empty;
            this.configurationReportsfolder = string.Empty;
            this.mpcFileFolder = string.Empty;
            this.refcaseFolder = string.Empty;
            this.archiveFileFolder = string.Empty;
            this.CSFilepath = string.Empty;
            this.parametersfolder = string.Empty;
            this.elstersupportemailaddress = string.Empty;
            this.minimumvelocitylimit = string.Empty;
            this.language = string.Empty;
            this.langpref = string.Empty;
            this.metricpressureunits = string.Empty;
            this.parametertree = false;
            this.downloadmeterfiles = true;
            this.threedchart = true;
            this.backgroundsignals = false;
            this.backgroundsignalsamount = 1;
            this.backgroundsignalstimer = 60;
            this.autoreconnect = false;
            this.enginelogging = false;
            this.caneditsharedparameters = false;
            this.servicescreenupdates = 1;
            this.healthscreenupdates = 1;
            this.numberofdatapoints = "120";
            this.pressuretype = string.Empty;
            this.atmosphericPressure = string.Empty;
        }

        /// <summary>
        /// Sets the same defaults as the parameterless constructor plus the device name, then loads
        /// from disk if asked. newmeter is passed through so that every data folder is reset to the
        /// standard path for this device.
        /// </summary>
        public Preferences(bool load, String currentmetername = null, bool newmeter = false)
        {
            this.gascompfolder = string.Empty;
            this.logfolder = string.Empty;
            this.healthCareReportsfolder = string.Empty;
            this.configurationReportsfolder = string.Empty;
            this.mpcFileFolder = string.Empty;
            this.refcaseFolder = string.Empty;
            this.archiveFileFolder = string.Empty;
            this.defaulttempvalue = string.Empty;
            this.defaultpressvalue = string.Empty;
            this.parametersfolder = string.Empty;
            this.elstersupportemailaddress = string.Empty;
            this.minimumvelocitylimit = string.Empty;
            this.language = string.Empty;
            this.langpref = string.Empty;
            this.metricpressureunits = string.Empty;
            this.metername = currentmetername;
            this.parametertree = false;
            this.downloadmeterfiles = true;
            this.threedchart = true;
            this.backgroundsignals = false;
            this.backgroundsignalsamount = 1;
            this.backgroundsignalstimer = 60;
            this.autoreconnect = false;
            this.enginelogging = false;
            this.caneditsharedparameters = false;
            this.servicescreenupdates = 1;
            this.healthscreenupdates = 1;
            this.numberofdatapoints = "120";
            this.pressuretype = string.Empty;
            this.atmosphericPressure = string.Empty;

            // metername must already be set at this point, since LoadPreferences builds the file
            // path from it. When load is false, nothing is read and no folders are created.
            if (load)
                LoadPreferences(newmeter);
        }

        public Boolean ParameterTree
        {
            get { return this.parametertree; }
            set { this.parametertree = value; NotifyPropertyChanged("ParameterTree"); }
        }
        public Boolean DownloadMeterFiles
        {
            get { return this.downloadmeterfiles; }
            set { this.downloadmeterfiles = value; NotifyPropertyChanged("DownloadMeterFiles"); }
        }

        public Boolean ThreeDChart
        {
            get { return this.threedchart; }
            set { this.threedchart = value; NotifyPropertyChanged("ThreeDChart"); }
        }

        public Boolean BackgroundSignals
        {
            get { return this.backgroundsignals; }
            set { this.backgroundsignals = value; NotifyPropertyChanged("BackgroundSignals"); }
        }

        public int BackgroundSignalsAmount
        {
            get { return this.backgroundsignalsamount; }
            set { this.backgroundsignalsamount = value; NotifyPropertyChanged("BackgroundSignalsAmount"); }
        }

        public int BackgroundSignalsTimer
        {
            get { return this.backgroundsignalstimer; }
            set { this.backgroundsignalstimer = value; NotifyPropertyChanged("BackgroundSignalsTimer"); }
        }

        public Boolean AutoReconnect
        {
            get { return this.autoreconnect; }
            set { this.autoreconnect = value; NotifyPropertyChanged("AutoReconnect"); }
        }

        public Boolean CanEditSharedParameters
        {
            get { return this.caneditsharedparameters; }
            set { this.caneditsharedparameters = value; NotifyPropertyChanged("CanEditSharedParameters"); }
        }

        public Boolean EngineLogging
        {
            get { return this.enginelogging; }
            set { this.enginelogging = value; NotifyPropertyChanged("EngineLogging"); }
        }

        public Int32 ServiceScreenUpdates
        {
            get { return this.servicescreenupdates; }
            set { this.servicescreenupdates = value; NotifyPropertyChanged("ServiceScreenUpdates"); }
        }

        public Int32 HealthScreenUpdates
        {
            get { return this.healthscreenupdates; }
            set { this.healthscreenupdates = value; NotifyPropertyChanged("HealthScreenUpdates"); }
        }
        public String AtmosphericPressure
        {
            get { return this.atmosphericPressure; }
            set { this.atmosphericPressure = value; NotifyPropertyChanged("AtmosphericPressure"); }
        }

        public string CSFilepath
        {
            get { return csfilepath; }
            set { csfilepath = value; NotifyPropertyChanged("CSFilepath"); }
        }

		public String ConfigurationReportsFolder
		{
			get { return configurationReportsfolder; }
			set { configurationReportsfolder = value; NotifyPropertyChanged("ConfigurationReportsFolder"); }
		}

        public String DefaultPressValue
        {
            get { return defaultpressvalue; }
            set { defaultpressvalue = value; NotifyPropertyChanged("DefaultPressValue"); }
        }

        public String DefaultTempValue
        {
            get { return defaulttempvalue; }
            set { defaulttempvalue = value; NotifyPropertyChanged("DefaultTempValue"); }
        }

        public String MidafenSupportEmailAddress
        {
            get { return elstersupportemailaddress; }
            set { elstersupportemailaddress = value; NotifyPropertyChanged("MidafenSupportEmailAddress"); }
        }

        public String MinimumVelocity
        {
            get { return minimumvelocitylimit; }
            set { minimumvelocitylimit = value; NotifyPropertyChanged("MinimumVelocity"); }
        }

        public String GasCompFolder
        {
            get { return gascompfolder; }
            set { gascompfolder = value; NotifyPropertyChanged("GasCompFolder"); }
        }

        public String HealthCareReportsFolder
        {
            get { return healthCareReportsfolder; }
            set { healthCareReportsfolder = value; NotifyPropertyChanged("HealthCareReportsFolder"); }
        }

        public String Language
        {
            get { return language; }
            set { language = value; NotifyPropertyChanged("Language"); }
        }

        public String LanguagePrefix
        {
            get { return langpref; }
            set { langpref = value; NotifyPropertyChanged("LanguagePrefix"); }
        }

        public String LogFolder
        {
            get { return logfolder; }
            set { logfolder = value; NotifyPropertyChanged("LogFolder"); }
        }

        public String MPCFileFolder
        {
            get { return mpcFileFolder; }
            set { mpcFileFolder = value; NotifyPropertyChanged("MPCFileFolder"); }
        }

        public String RefCaseFolder
        {
            get { return refcaseFolder; }
            set { refcaseFolder = value; NotifyPropertyChanged("RefCaseFolder"); }
        }

        public String ArchiveFileFolder
        {
            get { return archiveFileFolder; }
            set { archiveFileFolder = value; NotifyPropertyChanged("ArchiveFileFolder"); }
        }

		public String MetricPressureUnits
		{
			get { return metricpressureunits; }
			set { metricpressureunits = value; NotifyPropertyChanged("MetricPressureUnits"); }
		}

        public String NumberOfDataPoints
        {
            get { return numberofdatapoints; }
            set { numberofdatapoints = value; NotifyPropertyChanged("NumberOfDataPoints"); }
        }

        public String ParametersFolder
        {
            get { return parametersfolder; }
            set { parametersfolder = value; NotifyPropertyChanged("ParametersFolder"); }
        }

        public String PressureType
        {
            get { return pressuretype; }
            set { pressuretype = value; NotifyPropertyChanged("PressureType"); }
        }

        /// <summary>
        /// Returns the opposite of Utils.DesignMode(). It is true when running normally and false
        /// inside a designer, so callers can skip file access at design time.
        /// </summary>
        public static Boolean RuntimePrefs()
        {
            Boolean isRuntime = true;

            if (Utils.DesignMode())
            {
                isRuntime = false;
            }
            return isRuntime;
        }

        /// <summary>
        /// Reads p's fields directly and writes them into this instance. Every field goes through
        /// its setter and raises PropertyChanged, so bound views are notified of each change.
        /// metername is not copied, so this instance keeps its own file
        /// location.
        /// </summary>
        public void CopyPreferences(Preferences p)
        {
            this.GasCompFolder = p.gascompfolder;
            this.MPCFileFolder = p.mpcFileFolder;
            this.ArchiveFileFolder = p.archiveFileFolder;
            this.RefCaseFolder = p.refcaseFolder;
            this.LogFolder = p.logfolder;
            this.HealthCareReportsFolder = p.healthCareReportsfolder;
            this.ConfigurationReportsFolder = p.configurationReportsfolder;
            this.CSFilepath = p.csfilepath;
            this.DefaultPressValue = p.defaultpressvalue;
            this.DefaultTempValue = p.defaulttempvalue;
            this.MidafenSupportEmailAddress = p.elstersupportemailaddress;
            this.MinimumVelocity = p.minimumvelocitylimit;
            this.ParametersFolder = p.parametersfolder;
            this.Language = p.language;
            this.LanguagePrefix = p.langpref;
            this.MetricPressureUnits = p.metricpressureunits;
            this.ParameterTree = p.parametertree;
            this.DownloadMeterFiles = p.downloadmeterfiles;
            this.ThreeDChart = p.threedchart;
            this.BackgroundSignals = p.backgroundsignals;
            this.BackgroundSignalsAmount = p.backgroundsignalsamount;
            this.BackgroundSignalsTimer = p.backgroundsignalstimer;
            this.AutoReconnect = p.autoreconnect;
            this.EngineLogging = p.enginelogging;
            this.CanEditSharedParameters = p.caneditsharedparameters;
            this.ServiceScreenUpdates = p.servicescreenupdates;
            this.HealthScreenUpdates = p.healthscreenupdates;
            this.ServiceScreenUpdates = p.servicescreenupdates;
            this.HealthScreenUpdates = p.healthscreenupdates;
            this.NumberOfDataPoints = p.numberofdatapoints;
            this.AtmosphericPressure = p.atmosphericPressure;
            this.PressureType = p.pressuretype;
        }

		/// <summary>
		/// The file path depends only on metername. For example, "M1" gives
		/// GetDevicesMeterConfigurationFolder("M1") + "\Preferences.xml". A null or empty name
		/// passes "" instead.
		/// </summary>
		public void LoadPreferences(bool newmeter = false)
		{
			FileStream fs = null;
			String fname;
			if (!string.IsNullOrEmpty(metername))
				fname = Utils.GetDevicesMeterConfigurationFolder(metername) + "\\Preferences.xml";
			else
				fname = Utils.GetDevicesMeterConfigurationFolder("") + "\\Preferences.xml";

			// When the file is missing, deserialization is skipped and the constructor defaults
			// stay. The folder step below still runs, so a first start creates the folders and the
			// file.
			if (System.IO.File.Exists(fname))
			try
			{
				// The file is opened for read and write with shared read/write access, so another
				// open handle on it does not block the load.
				fs = new FileStream(fname, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
				XmlSerializer mySerializer = new XmlSerializer(typeof(Preferences));
				
				// Deserialize builds a separate Preferences through the parameterless constructor.
				// Copying from it keeps this instance, which bound views may hold, and its
				// PropertyChanged subscribers.
				CopyPreferences((Preferences)mySerializer.Deserialize(fs));
			}
			catch
			{
				// Any failure, including a malformed XML file, is only logged. Every value that
				// has not yet been copied keeps its earlier value.
				Utils.WriteDebug("Problem writing to " + fname);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}

			// Runs whether or not the load succeeded, so folders that are missing on this machine
			// are replaced even when the XML names them.
			LoadDefaultFolderPaths(newmeter);
		}

		/// <summary>
		/// Uses the same path rule as LoadPreferences, so a save followed by a load reaches the
		/// same file while metername is unchanged.
		/// </summary>
		public void SavePreferences()
		{
			FileStream fs = null;
			String fname;
			if (!string.IsNullOrEmpty(metername))
				fname = Utils.GetDevicesMeterConfigurationFolder(metername) + "\\Preferences.xml";
			else
				fname = Utils.GetDevicesMeterConfigurationFolder("") + "\\Preferences.xml";

			try
			{
				// FileMode.Create truncates an existing file or creates a new one. Only
				// FileNotFoundException is caught below. Other failures, such as a missing
				// configuration folder or denied access, leave this method. When the call comes
				// from LoadDefaultFolderPaths, its own catch logs them.
				fs = new FileStream(fname, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);

				XmlSerializer mySerializer = new XmlSerializer(typeof(Preferences));
				mySerializer.Serialize(fs, this);
			}
			catch (FileNotFoundException)
			{
				Utils.WriteDebug("Problem writing to " + fname);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Checks each data folder in turn. If the folder is empty, does not exist, or newmeter is
		/// set, it is replaced with Devices\&lt;metername&gt;\Data\&lt;fixed name&gt; under the
		/// user's documents and created. A single save follows if any folder changed.
		/// </summary>
		private void LoadDefaultFolderPaths(bool newmeter = false)
		{
			Boolean save = false;

			try
			{
				// A null name becomes "Global", both for the paths below and for any later save.
				// An empty name is left as it is, which puts the data directly under Devices.
				if (metername == null)
					metername = "Global";

				// The non-short-circuit | evaluates every part, but the result is the same as ||.
				// For example, an existing folder with newmeter false is kept, while the same
				// folder with newmeter true is reset to the standard path.
				if ((MPCFileFolder == string.Empty || !Directory.Exists(MPCFileFolder)) | newmeter)
				{
					MPCFileFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\MPC Files";
					Utils.EnsureDirectoryExists(MPCFileFolder);
					save = true;
				}
				if ((RefCaseFolder == string.Empty || !Directory.Exists(RefCaseFolder)) | newmeter)
				{
					RefCaseFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\ReferenceCases";
					Utils.EnsureDirectoryExists(RefCaseFolder);
					save = true;
				}
				if ((ArchiveFileFolder == string.Empty || !Directory.Exists(ArchiveFileFolder)) | newmeter)
				{
					ArchiveFileFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\Archives";
					Utils.EnsureDirectoryExists(ArchiveFileFolder);
					// The archive folder also gets its two fixed subfolders, created only when the
					// archive path itself is being reset.
					Utils.EnsureDirectoryExists(ArchiveFileFolder + @"\Archives");
					Utils.EnsureDirectoryExists(ArchiveFileFolder + @"\Archive Groups");
					save = true;
				}
				if ((LogFolder == string.Empty || !Directory.Exists(LogFolder)) | newmeter)
				{
					LogFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\Log Files";
					Utils.EnsureDirectoryExists(LogFolder);
					save = true;
				}
				if ((ConfigurationReportsFolder == string.Empty || !Directory.Exists(ConfigurationReportsFolder)) | newmeter)
				{
					ConfigurationReportsFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\Configuration Reports";
					Utils.EnsureDirectoryExists(ConfigurationReportsFolder);
					save = true;
				}
				if ((ParametersFolder == string.Empty || !Directory.Exists(ParametersFolder)) | newmeter)
				{
					ParametersFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\Parameter Files";
					Utils.EnsureDirectoryExists(ParametersFolder);
					save = true;
				}
				if ((HealthCareReportsFolder == string.Empty || !Directory.Exists(HealthCareReportsFolder)) | newmeter)
				{
					HealthCareReportsFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\Reports";
					Utils.EnsureDirectoryExists(HealthCareReportsFolder);
					save = true;
				}
				if ((GasCompFolder == string.Empty || !Directory.Exists(GasCompFolder)) | newmeter)
				{
					GasCompFolder = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\GCFiles";
					Utils.EnsureDirectoryExists(GasCompFolder);
					save = true;
				}
				// Despite its name, CSFilepath is checked and created as a directory.
				if ((CSFilepath == string.Empty || !System.IO.Directory.Exists(CSFilepath)) | newmeter)
				{
                    CSFilepath = Utils.GetMyDocumentsLocation() + @"\Midafen\SonicExplorer\Devices\" + metername + @"\Data\Customer Service Packages";
					Utils.EnsureDirectoryExists(CSFilepath);
					save = true;
				}
				// A save happens only when a folder was reset, so a normal load with valid folders
				// writes nothing back.
				if (save)
					SavePreferences();
			}
			catch (Exception e)
			{
				// Any failure, such as a folder that cannot be created, stops the remaining
				// checks. Folders already changed stay changed in memory, and nothing is saved.
				Utils.WriteException(e, "");
			}
		}
	}

}
