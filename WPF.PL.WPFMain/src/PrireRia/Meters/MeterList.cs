/*
 * Loads meter records from the database context into an observable collection of meter objects and
 * writes the collection back. The constructor builds one MeterT per Meter1 row and initializes it.
 * It keeps the meter only if the device's configuration folder exists, and also indexes it by name
 * in ListofMeters. Save inserts or updates one row per meter by name and commits. It then deletes
 * rows whose name no longer appears in the collection and commits again.
 */
using Midafen.Languages;
using PrireRia.ISS;
using PrireRia.Utils;
using HealthCareDataModel;
using ISSLib;
using SonicExplorerUtils.TagMap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using ISSLib.Delegates;

namespace PrireRia.Meters
{
    /// <summary>
    /// The language manager is excluded from serialization.
    /// </summary>
    [Serializable]
    public class MeterList<MeterT> : System.Collections.ObjectModel.ObservableCollection<MeterT> where MeterT : Meter, new()
    {
        public MeasConEntities2 MCE { get; set; }
        /// <summary>
        /// Backs the string indexer. It is filled only by the constructor, so meters added to the
        /// collection later are not in it.
        /// </summary>
        public Dictionary<string, MeterT> ListofMeters = new Dictionary<string, MeterT>();
        [NonSerialized]
        private LanguageManager mLanguage;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeterList(MeasConEntities2 mce, string issEngineAddress, LanguageManager languageManager, Dispatcher MeterDispatcher)
        {
            Utils.Utils.WriteDebug("StartMeterList");
            mLanguage = languageManager;
            MCE = mce;
            try
            {
                TagNameMap mTagMap = new TagNameMap(true);
                foreach (Meter1 item in MCE.Meter1s)
                {
                    MeterT mMeter = new MeterT();
                    mMeter.Name = item.MeterName;
                    mMeter.MeterType = (eMeterType)item.MeterType;
                    mMeter.IPAddress = item.IPAddress;
                    // 0 means not simulated; any other value means simulated.
                    mMeter.SimulationMode = item.IsSimulated == 0 ? false : true;
                    mMeter.languageManager = languageManager;

                    WPFLogFileClient mFileClient = null;

                    // The IPAddress column is tested as a file path. If it names an existing file,
                    // the meter gets a log-file client for that file; otherwise null is passed to
                    // InitMeter.
                    if (File.Exists(item.IPAddress))
                    {
                        string fileName = item.IPAddress;
                        mFileClient = new WPFLogFileClient(item.MeterName, fileName, mTagMap, mLanguage);
                    }

                    Utils.Utils.WriteDebug("Init Meters");
                    // A meter without a configuration folder is left out of the collection and the
                    // dictionary. Its database row is therefore deleted by the next Save.
                    if (Directory.Exists(Utils.Utils.GetDevicesMeterConfigurationFolder(mMeter.Name)))
                    {
                        mMeter.MeterManagerDispatcher = MeterDispatcher;
                        mMeter.InitMeter(issEngineAddress, mFileClient, false);
                        this.Items.Add(mMeter);
                        // A duplicate name makes Dictionary.Add throw ArgumentException, which
                        // ends the loop through the catch below. Meters added before that point
                        // stay in the list.
                        ListofMeters.Add(mMeter.Name, mMeter);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, then passed to any Error subscribers.
                Utils.Utils.WriteException(ex, "");
                RaiseError(ex);
            }
        }

        public event DataEventHandler Error;

        public MeterT this[string sName]
        {
            // Throws KeyNotFoundException for a name that is not in ListofMeters.
            get{return ListofMeters[sName];}
        }
        public void Save()
        {
            foreach (MeterT NewMeter in this)
            {
                
                // Rows are matched by meter name. When several rows share a name, only the first
                // is updated.
                IQueryable<Meter1> meters = from m1 in MCE.Meter1s where m1.MeterName == NewMeter.Name select m1;

                if (meters.Count() == 0)
                {
                    Meter1 m1 = MCE.CreateObject<Meter1>();
                    m1.MeterName = NewMeter.Name;
                    m1.IPAddress = NewMeter.IPAddress;
                    m1.MeterType = (long)NewMeter.MeterType;
                    m1.IsSimulated = NewMeter.SimulationMode ? 1 : 0;
                    MCE.Meter1s.AddObject(m1);
                }
                else
                {
                    Meter1 m1 = meters.First();
                    m1.MeterName = NewMeter.Name;
                    m1.IPAddress = NewMeter.IPAddress;
                    m1.MeterType = (long)NewMeter.MeterType;
                    m1.IsSimulated = NewMeter.SimulationMode ? 1 : 0;
                }
            }
            //save changes
            MCE.SaveChanges();
            //remove all removed ports, whose meters are removed from the meters table in the database
            RemoveDeletedMetersFromDatabase();
        }

        private void RaiseError(Exception ex)
        {
            if (Error != null)
                Error(this, ex);
        }

        /// <summary>
        /// A database row is deleted when no meter in the collection has its MeterName. Matching is
        /// by name only.
        /// </summary>
        private void RemoveDeletedMetersFromDatabase()
        {
            //create a list from the list
            List<MeterT> listOfTrackedMeters = this.ToList();

            //select all meters from database
            foreach (Meter1 meter in MCE.Meter1s)
            {
                //check if some meter from the database is not contained in the new meter list:...
                if (!listOfTrackedMeters.Exists(mm => mm.Name == meter.MeterName))
                    //delete it from the database as it is not in the list
                    MCE.Meter1s.DeleteObject(meter);
            }
            //save the result
            MCE.SaveChanges();
        }
    }
}
