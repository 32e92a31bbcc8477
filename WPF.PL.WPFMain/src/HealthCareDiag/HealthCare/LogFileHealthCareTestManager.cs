/*
 * Runs meter health-care diagnostics against a data-logging session, in one of two modes chosen
 * once in the constructor. For a session that is not STARTED, the rows between two times are
 * loaded into a DataTable, and each accumulator is built from whole columns of that table plus a
 * shared array of row times. For a STARTED session, accumulators are bound to live tags and fed
 * one row at a time from the DataUpdated event until enough rows have arrived. The overridden
 * Get...Accumulators methods build the tag names per path, and the base class combines their
 * results when tests run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using EvdeNia;

using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;

using HealthCareDataModel;
using WPF.PL.WPFMain.Windows.Main.DataLogging;
using System.Data;



namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare
{
    public class LogFileHealthCareTestManager : MasterTestManager
    {
        /// <summary>
        /// Source session for both the mode test (State) and all row, header and tag lookups.
        /// </summary>
        public DataLoggingSession datalog;
        
        
        /// <summary>
        /// Rows of the finished log between the requested times; left null for a STARTED session.
        /// </summary>
        public DataTable mLogData;
        /// <summary>
        /// Number of paths in the sub-meter's path configuration, used as the upper bound of the
        /// 1-based path loops below.
        /// </summary>
        public int SubMeterNumPaths
        {
            get
            {
                return datalog.SubMeter.PathConfigurations.Paths.Count;
            }
        }
        /// <summary>
        /// One time per log row, shared by every accumulator built from the log; left null for a
        /// STARTED session.
        /// </summary>
        public DateTime[] mTagReadTimes;

        public LogFileHealthCareTestManager(DataLoggingSession dls, DateTime startTime, DateTime endTime,
           MeasConEntities2 mce, PathConfigurations pathConfigs, string units, bool browseforfiles = false)
            : base(mce, dls.Meter, pathConfigs, units, 0, dls.SubMeter.ionumber)
        {
            // The session must be stored before anything below, since the accumulator builders and
            // event handler read it.
            datalog = dls;
            //set io number based on log file
            IONumber = datalog.SubMeter.ionumber;
            //never prompt for check vog because its based off on the past
            PromptBadCheckVOG = false;
            // State is read only here and in the builders, so a session that starts or stops after
            // construction keeps the mode chosen now.
            if (datalog.State != DataLoggingSession.LogState.STARTED)
            {
                // Set on the session before GetValuesAsDataTable, which is the call that reads the
                // log.
                dls.browseforfiles = browseforfiles;
                mLogData = dls.GetValuesAsDataTable(startTime, endTime);
                // Both counts equal the row count, so a finished log counts as already complete;
                // with 0 rows every later array is empty.
                NumDataPointsNeeded = NumUpdates = mLogData.Rows.Count;
                // Must follow the line above, because GetTagReadTimes sizes and fills its array
                // from NumDataPointsNeeded.
                mTagReadTimes = GetTagReadTimes();
            }
            else
            {
                NumDataPointsNeeded = Convert.ToInt32(datalog.Meter.Preferences.NumberOfDataPoints);
                // Starting at -1 means the first update brings the count to 0, so
                // NumDataPointsNeeded + 1 updates are needed: with 10 needed, the 11th update
                // reaches 10.
                NumUpdates = -1;
                datalog.DataUpdated += mDls_DataUpdated;
            }
        }
        /// <summary>
        /// Called for each new row of a running log; ignored while UpdatesEnabled is false.
        /// </summary>
        void mDls_DataUpdated(object sender, DataUpdatedEventArgs e)
        {
            try
            {

                if (UpdatesEnabled)
                {
                    // The count and the accumulator update happen together under mAccumulatorLock,
                    // which the base class also holds, so readers never see one without the other.
                    lock (mAccumulatorLock)
                    {
                        NumUpdates++;
                        UpdateAccumulatorsFromRunningLog();
                    }

                    // Checked outside the lock; every update at or past the target raises the
                    // completion event again, while limits and results are set up only on the
                    // exact update that reaches it.
                    if (NumUpdates >= NumDataPointsNeeded)
                    {
                        //only init accumulators once. 
                        if (NumUpdates == NumDataPointsNeeded)
                        { InitLimitsAndResults(); }
                        RaiseDataCollectionCompleteEvent();
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteException(ex);
                // The exception is logged here and then passed on to whoever raised DataUpdated.
                throw;
            }
        }

        /// <summary>
        /// Feeds the newest log row to every accumulator list held in Accumulators.
        /// </summary>
        void UpdateAccumulatorsFromRunningLog()
        {
            //get the lastrow of the datalog
            object[] datarow = datalog.GetLastDataRow();
            // Records how many rows the log header reports, whether or not a row came back.
            LastRowIndex = datalog.Header.TotalDataRows;
            if (datarow != null)
            {
                //time is always the first thing
                DateTime time = (DateTime)datarow[0];
                // Entries whose value is not a List<WPFIssTagAccumulator> are skipped.
                foreach (DictionaryEntry de in Accumulators)
                {
                    List<WPFIssTagAccumulator> lstacc = de.Value as List<WPFIssTagAccumulator>;
                    if (lstacc != null)
                        foreach (WPFIssTagAccumulator acc in lstacc)
                        {
                            // The column index is the tag index plus 1 because column 0 holds the
                            // time; a failure on one tag is logged and the remaining accumulators
                            // still get their values.
                            if (acc.Tag != null)
                                try { int index = datalog.GetTagIndexByName(acc.Tag.Name) + 1; acc.AccumulateNextValue(time, (double)datarow[index]); }
                                catch (Exception ex) { Utils.WriteException(ex); }
                            else
                            { acc.AccumulateNextValue(time, double.NaN); }
                        }
                }
            }


        }
        /// <summary>
        /// Copies the Time column of the first NumDataPointsNeeded rows; more rows needed than
        /// present would throw.
        /// </summary>
        public DateTime[] GetTagReadTimes()
        {
            DateTime[] ptr = new DateTime[NumDataPointsNeeded];
            for (int i = 0; i < NumDataPointsNeeded; i++)
            {
                ptr[i] = (DateTime)mLogData.Rows[i]["Time"];
            }
            return ptr;
        }

        /// <summary>
        /// Reads one column as doubles; if the column is missing or a cell cannot be converted, the
        /// catch keeps what was filled so far and leaves the rest at 0.
        /// </summary>
        public double[] GetTagValuesFromDataLog(string tagName)
        {

            double[] ptr = new double[NumDataPointsNeeded];
            try
            {

                for (int i = 0; i < NumDataPointsNeeded; i++)
                {
                    ptr[i] = Convert.ToDouble(mLogData.Rows[i][tagName]);
                }
            }
            catch { }
            return ptr;
        }

        /// <summary>
        /// Adds one accumulator per tag name to lstAccs, bound to the live tag for a STARTED
        /// session or filled from the log column otherwise.
        /// </summary>
        private void AddTagsToAcccumulatorList(IEnumerable<string> lstTagNames, List<WPFIssTagAccumulator> lstAccs, float multipler = 1.0f)
        {

            foreach (string name in lstTagNames)
            {
                //we already read from the log so we cant use the accumulator to deal with the tag.
                WPFIssTagAccumulator acc;
                if (datalog.State == DataLoggingSession.LogState.STARTED)
                    acc = new WPFIssTagAccumulator(Tags[name], name, NumDataPointsNeeded, multipler);
                else
                {
                    // In log mode the column is found by the tag's GenericName, not by its full
                    // name.
                    double[] doublevals = GetTagValuesFromDataLog(Tags[name].GenericName);
                    doublevals = doublevals.Select(tv => tv ).ToArray();

                    acc = new WPFIssTagAccumulator(name, doublevals, mTagReadTimes, multipler);
                }
                lstAccs.Add(acc);
            }


        }


        /// <summary>
        /// Performance tags are scaled by 0.01 through the accumulator multiplier; with IONumber 1
        /// the first name is MeasAppl$I01$Results$Performance$Performance_1$Val.
        /// </summary>
        protected override List<WPFIssTagAccumulator> GetPerformanceAccumulators()
        {
            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();
            List<string> lstTagNames = new List<string>();
            for (int i = 1; i <= SubMeterNumPaths; i++)
            {
                lstTagNames.Add(
                    string.Format("MeasAppl$I0{0}$Results$Performance$Performance_{1}$Val", IONumber, i));
            }
            AddTagsToAcccumulatorList(lstTagNames, lstAccs, 0.01f);
            return lstAccs;

        }
        protected override List<WPFIssTagAccumulator> GetVOSRatioAccumulators()
        {
            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();
            List<string> lstTagNames = new List<string>();
            for (int i = 1; i <= SubMeterNumPaths; i++)
            {
                lstTagNames.Add(
                    string.Format("MeasAppl$I0{0}$Diagnostics$VoS_ratio$Path_{1}$Val", IONumber, i));
            }

            AddTagsToAcccumulatorList(lstTagNames, lstAccs);
            return lstAccs;


        }
        /// <summary>
        /// Returns a list holding one accumulator, taken from the session's own tag list in live
        /// mode and from the MeasVLine column otherwise.
        /// </summary>
        protected override List<WPFIssTagAccumulator> GetVOGAccumulators()
        {
            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();
            // only one speed of gas accumulator
            WPFIssTagAccumulator acc;
            if (datalog.State == DataLoggingSession.LogState.STARTED)
                acc = new
                   WPFIssTagAccumulator(datalog.Tags[string.Format("MeasAppl$I0{0}$Results$Vline$Val", IONumber)],
                       string.Format("MeasAppl$I0{0}$Results$Vline$Val", IONumber),
                       NumDataPointsNeeded);

            else
            {
                double[] doublevals = GetTagValuesFromDataLog("MeasVLine");
                acc= new WPFIssTagAccumulator(string.Format("MeasAppl$I0{0}$Results$Vline$Val", IONumber),
                       doublevals, mTagReadTimes);
            }
            lstAccs.Add(acc);
            return lstAccs;
        }
        protected override List<WPFIssTagAccumulator> GetVelocityPathRatioAccumulators()
        {

            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();
            List<string> lstTagNames = new List<string>();
            for (int i = 1; i <= SubMeterNumPaths; i++)
            {
                lstTagNames.Add(
                    string.Format("MeasAppl$I0{0}$Diagnostics$VoG_ratio$Path_{1}$Val", IONumber, i));
            }
            AddTagsToAcccumulatorList(lstTagNames, lstAccs);
            return lstAccs;
        }
        protected override List<WPFIssTagAccumulator> GetPathVOGAccumulators()
        {

            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();
            List<string> lstTagNames = new List<string>();
            for (int i = 1; i <= SubMeterNumPaths; i++)
            {
                lstTagNames.Add(
                    string.Format("MeasAppl$I0{0}$Diagnostics$VoGpath$Path_{1}$Val", IONumber, i));
            }
            AddTagsToAcccumulatorList(lstTagNames, lstAccs);
            return lstAccs;
        }
        /// <summary>
        /// Returns the average speed-of-sound accumulator first, then one per path, so the list has
        /// SubMeterNumPaths + 1 entries.
        /// </summary>
        protected override List<WPFIssTagAccumulator> GetPathVosAccumulators()
        {
            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();
            //one speed of sound accumulator
            WPFIssTagAccumulator acc;
            if (datalog.State == DataLoggingSession.LogState.STARTED)
                acc = new WPFIssTagAccumulator(Tags[string.Format("MeasAppl$I0{0}$Results$VoS_avg$Val", IONumber)],
                string.Format("MeasAppl$I0{0}$Results$VoS_avg$Val", IONumber),
                NumDataPointsNeeded);
            else
            {
                double[] doublevals = GetTagValuesFromDataLog("MeasVOS");
                acc=new WPFIssTagAccumulator(string.Format("MeasAppl$I0{0}$Results$VoS_avg$Val", IONumber),
                        doublevals, mTagReadTimes);

            }
            lstAccs.Add(acc);

            List<string> lstTagNames = new List<string>();
            for (int i = 1; i <= SubMeterNumPaths; i++)
            {
                lstTagNames.Add(
                    string.Format("MeasAppl$I0{0}$Diagnostics$VoSpath$Path_{1}$Val", IONumber, i));
            }
            AddTagsToAcccumulatorList(lstTagNames, lstAccs);
            return lstAccs;
        }

        /// <summary>
        /// Builds an A and a B accumulator for each path up to NumPaths, giving 2 × NumPaths
        /// entries ordered A, B per path.
        /// </summary>
        protected override List<WPFIssTagAccumulator> GetAGCAccumulators()
        {
            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();

            for (int i = 1; i <= NumPaths; i++)
            {

                string tagAname = string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrA$Val", IONumber, i);

                string tagBname = string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$GainTrB$Val", IONumber, i);


                WPFIssTagAccumulator ctagA, ctagB;

                if (datalog.State == DataLoggingSession.LogState.STARTED)
                {
                    ctagA = new WPFIssTagAccumulator(Tags[tagAname], tagAname, NumDataPointsNeeded);
                    ctagB = new WPFIssTagAccumulator(Tags[tagBname], tagBname, NumDataPointsNeeded);
                }
                else
                {
                    // Log columns number paths from 0 while tag names number them from 1: path 1
                    // reads MeasAGCLevel_0_A and MeasAGCLevel_0_B.
                    double[] AGCA = GetTagValuesFromDataLog(string.Format("MeasAGCLevel_{0}_A", (i - 1)));
                    double[] AGCB = GetTagValuesFromDataLog(string.Format("MeasAGCLevel_{0}_B", (i - 1)));
                    ctagA = new WPFIssTagAccumulator( tagAname, AGCA, mTagReadTimes);
                    ctagB = new WPFIssTagAccumulator(tagBname, AGCB, mTagReadTimes);
                }

                lstAccs.Add(ctagA);
                lstAccs.Add(ctagB);
            }


            return lstAccs;

        }
        /// <summary>
        /// Same A/B layout as the AGC builder, with log columns SNR_{n}_A and SNR_{n}_B, where n is
        /// the path number minus 1.
        /// </summary>
        protected override List<WPFIssTagAccumulator> GetSNRAccumulators()
        {

            List<WPFIssTagAccumulator> lstAccs = new List<WPFIssTagAccumulator>();
            for (int i = 1; i <= NumPaths; i++)
            {

                string tagAname = string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$SNRTrA$Val", IONumber, i);

                string tagBname = string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}$SNRTrB$Val", IONumber, i);



                WPFIssTagAccumulator ctagA, ctagB;
                if (datalog.State == DataLoggingSession.LogState.STARTED)
                {
                    ctagA = new WPFIssTagAccumulator(Tags[tagAname], tagAname, NumDataPointsNeeded);
                    ctagB = new WPFIssTagAccumulator(Tags[tagBname], tagBname, NumDataPointsNeeded);
                }
                else
                {
                    double[] SNRA = GetTagValuesFromDataLog(string.Format("SNR_{0}_A", (i - 1)));
                    double[] SNRB = GetTagValuesFromDataLog(string.Format("SNR_{0}_B", (i - 1)));
                    ctagA = new WPFIssTagAccumulator(tagAname, SNRA, mTagReadTimes);
                    ctagB = new WPFIssTagAccumulator(tagBname, SNRB, mTagReadTimes);
                }



                lstAccs.Add(ctagA);
                lstAccs.Add(ctagB);
            }
            return lstAccs;


        }



       //----- functional overrides-------------

        public override bool ExecuteTests(double[] gasComp, double press, double temp, int restrictAVGToNValues, double manualvos, bool manualvosonoff)
        {
            return base.ExecuteTests(gasComp, press, temp, restrictAVGToNValues, manualvos, manualvosonoff);
           
        } 
       
       
        /// <summary>
        /// Returns the cached configuration tags, rebuilding them from the log header when the
        /// cache is null or empty or its CMBStartFreq value is 0.
        /// </summary>
        public override WPFIssTagList GetConfiguration()
        {
            if (configurationtags == null || configurationtags.Count == 0 ||
                Convert.ToDouble(configurationtags["CMBStartFreq"].Value) == 0)
            {
                // The session's tag map turns the header's configuration into named tags.
                SonicExplorerUtils.TagMap.TagNameMap tnm = datalog.Tags.TagMap;
                configurationtags = datalog.Header.GetConfigurationAsTagList(tnm);
            }

            return configurationtags;
        }
        /// <summary>
        /// Rebuilds the accumulators and puts the update count back to the state the constructor
        /// leaves for this mode.
        /// </summary>
        public override void ResetAccumulators()
        {
            //recreates accumulators from the log file in case the user changed something
            bool has_accs=false;
            if (datalog.State != DataLoggingSession.LogState.STARTED)
                has_accs = true;
            // Passes true for a finished log, so the accumulators are rebuilt from the stored
            // table.
            InitTestDataAccumulators(has_accs);
            // allow tests to go... we just need to reexecute 
           if (datalog.State == DataLoggingSession.LogState.STARTED)
              NumUpdates = -1;
            else
               NumUpdates = NumDataPointsNeeded;
        }
        /// <summary>
        /// pathnumber is 0-based; the DiagBits tag name uses pathnumber + 1.
        /// </summary>
        public override bool IsGoodPath(int pathnumber)
        {
            bool rv = true;
            //if Diag Bits are not connected, then all paths are assumed to be good
            //must call GetConfiguration for the DiagBits to be put in
            int tagval;
            // When Meter is null or the tag value does not parse as an int, the path stays good.
            if (Meter != null && int.TryParse(Meter.Tags[string.Format("MeasAppl$I0{0}$Results$DiagBits$DiagBits_{1}$Val", IONumber, pathnumber + 1)].Value.ToString(),
                out tagval))
            {
                // A path fails when diag-bit checking is on and any bit is set, or when its
                // performance is below 20.
                if ((CheckDiagBits && tagval != 0) || (GetPathPerformance(pathnumber)) < 20)
                    rv = false;
            }
            return rv;
        }
    }
}
