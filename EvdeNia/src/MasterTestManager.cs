/*
 * Runs the health-care tests of one sub-meter (IONumber) of a meter. It keeps one list of tag
 * accumulators per test input (path VOG, VOG, VOS, AGC levels, SNR, performance, VOS and velocity
 * ratios), collects NumDataPointsNeeded samples into them, then freezes them as CompletedAccumulators,
 * loads the test limits from the MeasCon database for the measured VOG, and runs the tests on the
 * frozen samples into Results. Subclasses (the log-file manager) override where the accumulators take
 * their samples from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HealthCareDataModel;
using Midafen.Languages;
using PrireRia.ISS;
using PrireRia.Meters;
using PrireRia.Utils;

namespace EvdeNia
{
    public class MasterTestManager
    {
        #region Fields

        /// <summary>Held while the accumulators are being filled or replaced.</summary>
        protected readonly object mAccumulatorLock = new object();

        /// <summary>The meter configuration written with the results (see GetConfiguration).</summary>
        protected WPFIssTagList configurationtags;

        private readonly MeasConEntities2 mMCE;
        private WPFIssTag mUpdateTag;
        private int mNumGoodPaths = -1;

        #endregion

        #region Constructors

        public MasterTestManager(MeasConEntities2 mce, Meter meter, PathConfigurations pathConfigs, string units,
            int numDataPointsNeeded, int ionumber)
        {
            mMCE = mce;
            Meter = meter;
            PathConfigurations = pathConfigs;
            Units = units;
            NumDataPointsNeeded = numDataPointsNeeded;
            IONumber = ionumber;
            NumUpdates = -1;
            UpdatesEnabled = true;
            CheckDiagBits = true;
            PromptBadCheckVOG = true;
            Accumulators = new Hashtable();
            CompletedAccumulators = new Hashtable();
            TestLimits = new SerializableHashtable<string, HealthCareLimits>();
            Results = new TestResults(Language);
        }

        #endregion

        #region Events

        /// <summary>Raised on every sample from the NumDataPointsNeeded-th on (the results re-run the tests on each).</summary>
        public event Action DataCollectionComplete;

        /// <summary>Raised when the number of good paths changes; the data is the new count.</summary>
        public event ISSLib.Delegates.DataEventHandler NumGoodPathsChanged;

        #endregion

        #region Properties

        public Meter Meter { get; set; }

        public PathConfigurations PathConfigurations { get; private set; }

        public string Units { get; private set; }

        /// <summary>Measurement application (sub-meter) number the tests run on, from 1.</summary>
        public int IONumber { get; set; }

        public SubMeter TestSubMeter
        {
            get
            {
                return Meter == null || Meter.SubMeters == null
                    ? null
                    : Meter.SubMeters.FirstOrDefault(sm => sm.ionumber == IONumber);
            }
        }

        public eMeterType SubMeterType
        {
            get { return TestSubMeter != null ? TestSubMeter.MeterType : PathConfigurations.MeterType; }
        }

        public int NumPaths
        {
            get { return PathConfigurations.Paths.Count; }
        }

        public WPFIssTagList Tags
        {
            get { return Meter.Tags; }
        }

        public Hashtable Accumulators { get; protected set; }

        /// <summary>The accumulators as they were when data collection completed; the tests read these.</summary>
        public Hashtable CompletedAccumulators { get; protected set; }

        public SerializableHashtable<string, HealthCareLimits> TestLimits { get; set; }

        public TestResults Results { get; set; }

        public int NumDataPointsNeeded { get; set; }

        /// <summary>Samples collected so far; -1 while not collecting.</summary>
        public int NumUpdates { get; set; }

        public bool UpdatesEnabled { get; set; }

        public bool PromptBadCheckVOG { get; set; }

        /// <summary>A path whose diagnostic bits are set counts as bad.</summary>
        public bool CheckDiagBits { get; set; }

        /// <summary>Row of the data log the last sample came from.</summary>
        public int LastRowIndex { get; set; }

        /// <summary>Row of the data log the collected samples start at.</summary>
        public int ReportIndex
        {
            get { return Math.Max(0, LastRowIndex - NumDataPointsNeeded + 1); }
        }

        /// <summary>VOG standard deviation limit of the reference the limits were interpolated from.</summary>
        public double VOGStdDevLimit { get; private set; }

        private LanguageManager Language
        {
            get { return Meter != null ? Meter.languageManager : null; }
        }

        #endregion

        #region Collecting

        /// <summary>
        /// Starts collecting live samples: every new value of the sub-meter's VOG tag accumulates one
        /// sample of every accumulator.
        /// </summary>
        public void Start()
        {
            ResetAccumulators();
            NumUpdates = 0;
            var vog = Accumulators["VOG"] as List<WPFIssTagAccumulator>;
            mUpdateTag = vog != null && vog.Count > 0 ? vog[0].Tag : null;
            if (mUpdateTag != null)
                mUpdateTag.TagValueChanged += UpdateTag_TagValueChanged;
        }

        /// <summary>Stops collecting.</summary>
        public void ResetTesting()
        {
            if (mUpdateTag != null)
                mUpdateTag.TagValueChanged -= UpdateTag_TagValueChanged;
            mUpdateTag = null;
            NumUpdates = -1;
        }

        private void UpdateTag_TagValueChanged(object sender, object data)
        {
            if (!UpdatesEnabled || NumUpdates < 0)
                return;
            lock (mAccumulatorLock)
            {
                DateTime now = DateTime.Now;
                foreach (DictionaryEntry de in Accumulators)
                {
                    var lstacc = de.Value as List<WPFIssTagAccumulator>;
                    if (lstacc != null)
                        foreach (WPFIssTagAccumulator acc in lstacc)
                            acc.AccumulateNextValue(now);
                }
                NumUpdates++;
            }
            if (NumUpdates >= NumDataPointsNeeded)
            {
                // The samples are frozen and the limits loaded once, at the N-th sample.
                if (NumUpdates == NumDataPointsNeeded)
                    InitLimitsAndResults();
                RaiseDataCollectionCompleteEvent();
            }
        }

        public virtual void ResetAccumulators()
        {
            InitTestDataAccumulators(false);
            NumUpdates = -1;
        }

        /// <summary>
        /// Makes the accumulator lists afresh. hasAccumulators: the lists are made of samples already
        /// taken, so collection is complete at once.
        /// </summary>
        protected void InitTestDataAccumulators(bool hasAccumulators)
        {
            lock (mAccumulatorLock)
            {
                var accumulators = new Hashtable
                {
                    { "PathVOG", GetPathVOGAccumulators() },
                    { "VOG", GetVOGAccumulators() },
                    { "VOS_Test", GetPathVosAccumulators() },
                    { "AGCLevels_Test", GetAGCAccumulators() },
                    { "SNR_Test", GetSNRAccumulators() },
                    { "Performance_Test", GetPerformanceAccumulators() },
                    { "VOSRatio_Test", GetVOSRatioAccumulators() },
                    { "VelocityPathRatio_Test", GetVelocityPathRatioAccumulators() }
                };
                Accumulators = accumulators;
                var swirlPaths = new List<WPFIssTagAccumulator>();
                // The swirl angle takes the beam angles from the meter's parameter tags.
                if (PathConfigurations.GetSwirlPaths().Length > 0 && TestSubMeter != null && Meter.ParameterTags != null)
                    swirlPaths.Add(new WPFIssSwirlAngleAccumulator_SwirlPaths("SwirlAngle_SwirlPaths", Math.Max(1, NumDataPointsNeeded), this));
                Accumulators["SwirlAngle_SwirlPaths"] = swirlPaths;
                if (hasAccumulators)
                    CompletedAccumulators = Accumulators;
            }
        }

        protected virtual List<WPFIssTagAccumulator> GetPathVOGAccumulators()
        {
            return GetPathAccumulators("MeasAppl$I0{0}$Diagnostics$VoGpath$Path_{1}$Val", 1f);
        }

        protected virtual List<WPFIssTagAccumulator> GetVOGAccumulators()
        {
            return GetTagAccumulators(new[] { string.Format("MeasAppl$I0{0}$Results$Vline$Val", IONumber) }, 1f);
        }

        /// <summary>The average VOS first, then the VOS of each path.</summary>
        protected virtual List<WPFIssTagAccumulator> GetPathVosAccumulators()
        {
            var lst = GetTagAccumulators(new[] { string.Format("MeasAppl$I0{0}$Results$VoS_avg$Val", IONumber) }, 1f);
            lst.AddRange(GetPathAccumulators("MeasAppl$I0{0}$Diagnostics$VoSpath$Path_{1}$Val", 1f));
            return lst;
        }

        /// <summary>Transducer A then B of each path.</summary>
        protected virtual List<WPFIssTagAccumulator> GetAGCAccumulators()
        {
            return GetTagAccumulators(PathTransducerTagNames("GainTrA", "GainTrB"), 1f);
        }

        /// <summary>Transducer A then B of each path.</summary>
        protected virtual List<WPFIssTagAccumulator> GetSNRAccumulators()
        {
            return GetTagAccumulators(PathTransducerTagNames("SNRTrA", "SNRTrB"), 1f);
        }

        protected virtual List<WPFIssTagAccumulator> GetPerformanceAccumulators()
        {
            return GetPathAccumulators("MeasAppl$I0{0}$Results$Performance$Performance_{1}$Val", 0.01f);
        }

        protected virtual List<WPFIssTagAccumulator> GetVOSRatioAccumulators()
        {
            return GetPathAccumulators("MeasAppl$I0{0}$Diagnostics$VoS_ratio$Path_{1}$Val", 1f);
        }

        protected virtual List<WPFIssTagAccumulator> GetVelocityPathRatioAccumulators()
        {
            return GetPathAccumulators("MeasAppl$I0{0}$Diagnostics$VoG_ratio$Path_{1}$Val", 1f);
        }

        private IEnumerable<string> PathTransducerTagNames(string a, string b)
        {
            for (int i = 1; i <= NumPaths; i++)
            {
                yield return string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}${2}$Val", IONumber, i, a);
                yield return string.Format("MeasAppl$I0{0}$Diagnostics$DSP_TrSNRGain$Path_{1}${2}$Val", IONumber, i, b);
            }
        }

        private List<WPFIssTagAccumulator> GetPathAccumulators(string format, float multiplier)
        {
            return GetTagAccumulators(Enumerable.Range(1, NumPaths).Select(i => string.Format(format, IONumber, i)), multiplier);
        }

        private List<WPFIssTagAccumulator> GetTagAccumulators(IEnumerable<string> tagNames, float multiplier)
        {
            return tagNames.Select(name => new WPFIssTagAccumulator(Tags != null ? Tags[name] : null, name,
                Math.Max(1, NumDataPointsNeeded), multiplier)).ToList();
        }

        protected void RaiseDataCollectionCompleteEvent()
        {
            var handler = DataCollectionComplete;
            if (handler != null)
                handler();
        }

        #endregion

        #region Limits and results

        /// <summary>
        /// Loads the test limits for the VOG collected: interpolated from the meter's active reference
        /// case, else the latest limit set of the database.
        /// </summary>
        public void InitLimits(bool saveLimitsToDatabase)
        {
            var loader = new TestLimitsLoader(Units, Language);
            double vog = GetAverage(CompletedAccumulators, "VOG", 0);
            if (double.IsNaN(vog))
                vog = GetAverage(Accumulators, "VOG", 0);
            long limitsID;
            double vogStdDevLimit;
            var limits = loader.GetInterpolatedLimitsBasedOnVOG(mMCE, double.IsNaN(vog) ? 0 : Math.Abs(vog),
                out vogStdDevLimit, out limitsID, Meter, saveLimitsToDatabase, IONumber);
            if (limits == null)
                limits = loader.GetLatestFromDatabase(mMCE, out limitsID);
            VOGStdDevLimit = vogStdDevLimit;
            TestLimits = limits;
            Results.LimitsID = limitsID;
        }

        /// <summary>
        /// Freezes the collected samples for the tests, loads the limits for them and starts new results.
        /// </summary>
        public void InitLimitsAndResults(bool saveLimitsToDatabase = true)
        {
            lock (mAccumulatorLock)
            {
                CompletedAccumulators = new Hashtable();
                foreach (DictionaryEntry de in Accumulators)
                    CompletedAccumulators[de.Key] = new List<WPFIssTagAccumulator>((List<WPFIssTagAccumulator>)de.Value);
            }
            Results = new TestResults(Language)
            {
                MeterName = Meter != null ? Meter.Name : string.Empty,
                InstrumentType = SubMeterType.ToString(),
                Accumulators = CompletedAccumulators,
                Configuration = GetConfiguration()
            };
            var vog = CompletedAccumulators["VOG"] as List<WPFIssTagAccumulator>;
            if (vog != null && vog.Count > 0 && vog[0].NumValuesAccumulated > 0)
            {
                Results.StartDate = vog[0].ValueTimes[0];
                Results.EndDate = vog[0].LastValueTime;
            }
            InitLimits(saveLimitsToDatabase);
        }

        /// <summary>The meter configuration to store with the results: the meter's parameter tags.</summary>
        public virtual WPFIssTagList GetConfiguration()
        {
            return Meter.ParameterTags;
        }

        #endregion

        #region Paths

        /// <summary>
        /// A path is good unless its diagnostic bits are set (when checked) or its performance is below 20 %.
        /// </summary>
        public virtual bool IsGoodPath(int pathnumber)
        {
            bool rv = true;
            int tagval;
            WPFIssTag diagBits = Tags != null
                ? Tags[string.Format("MeasAppl$I0{0}$Results$DiagBits$DiagBits_{1}$Val", IONumber, pathnumber + 1)]
                : null;
            if (diagBits != null && diagBits.Value != null && int.TryParse(diagBits.Value.ToString(), out tagval))
            {
                if ((CheckDiagBits && tagval != 0) || GetPathPerformance(pathnumber) < 20)
                    rv = false;
            }
            return rv;
        }

        /// <summary>Average performance of a path in percent, 100 when not measured.</summary>
        protected double GetPathPerformance(int pathnumber)
        {
            var source = CompletedAccumulators.ContainsKey("Performance_Test") ? CompletedAccumulators : Accumulators;
            double fraction = GetAverage(source, "Performance_Test", pathnumber);
            return double.IsNaN(fraction) ? 100.0 : fraction * 100.0;
        }

        /// <summary>The good paths (0-based); raises NumGoodPathsChanged when their number changed.</summary>
        public List<int> GetGoodPaths()
        {
            var goodPaths = Enumerable.Range(0, NumPaths).Where(IsGoodPath).ToList();
            if (goodPaths.Count != mNumGoodPaths)
            {
                bool changed = mNumGoodPaths != -1;
                mNumGoodPaths = goodPaths.Count;
                var handler = NumGoodPathsChanged;
                if (changed && handler != null)
                    handler(this, mNumGoodPaths);
            }
            return goodPaths;
        }

        public List<int> GetGoodPathsByPathTypeAndDir(ePathType pathType, ePathDirection direction)
        {
            return PathConfigurations.GetPathsByTypeAndDirection(pathType, direction).Where(IsGoodPath).ToList();
        }

        /// <summary>Number of good paths among those given.</summary>
        public int GoodPathsCheck(int[] paths)
        {
            return paths.Count(IsGoodPath);
        }

        #endregion

        #region Tests

        /// <summary>
        /// Runs the health-care tests of this sub-meter on the completed samples. The calculated VOS
        /// comes from the gas composition at the line pressure and temperature (in the user's units), or
        /// is the manual VOS when that is on. restrictAVGToNValues &gt; 0 averages only the last N samples.
        /// Returns whether any test could be performed (passed, warned or failed).
        /// </summary>
        public virtual bool ExecuteTests(double[] gasComp, double press, double temp, int restrictAVGToNValues,
            double manualvos, bool manualvosonoff)
        {
            if (restrictAVGToNValues > 0)
                foreach (DictionaryEntry de in CompletedAccumulators)
                    foreach (WPFIssTagAccumulator acc in (List<WPFIssTagAccumulator>)de.Value)
                        if (acc.NumValuesAccumulated > restrictAVGToNValues)
                            acc.MaxValues = restrictAVGToNValues;

            // The gas library takes bar(a) and degC; press and temp are in the user's units.
            double pressBara = ConversionFactors.ConvertPreferencePressureToBara(press, Meter.Preferences, Meter.Units);
            double tempC = Units == Utils.UnitsUS ? ConversionFactors.ConvertFtoC(temp) : temp;
            double calculatedVos = manualvosonoff
                ? manualvos
                : SkidFlowWrapper.CalculateSkidFlowResults(pressBara, tempC, gasComp).VOS;
            if (!manualvosonoff && Units == Utils.UnitsUS)
                calculatedVos = ConversionFactors.ConvertMetersToFeet(calculatedVos);

            var tests = new List<KeyValuePair<string, HealthCareTest>>();
            tests.Add(Entry("VOS_Test", new VOSTest(this)));
            tests.Add(Entry("VOSRatio_Test", new VOSRatioTest(this)));
            tests.Add(Entry("Performance_Test", new PerformanceTest(this)));
            tests.Add(Entry("SNR_Test", new SNRTest(this)));
            tests.Add(Entry("AGCElevated_Level_Test", new ElevatedAGCTest(this)));
            tests.Add(Entry("AGCRatioAvsB_Test", new AGCRatioAvsBTest(this)));
            foreach (ePathType pathType in new[] { ePathType.Swirl, ePathType.Direct, ePathType.Axial, ePathType.HalfSquare })
                if (PathConfigurations.GetPathsByType(pathType).Length > 0)
                    tests.Add(Entry(string.Format("AGCLevel_{0}Comparison_Test", PathConfigurations.GetLabelPathTypeString(pathType)),
                        new PathTypeAGCLevelComparisonTest(this, pathType)));
            tests.Add(Entry("VelocityPathRatio_Test", new VelocityPathRatioTest(this)));
            tests.Add(Entry("Turbulence_Test", new TurbulenceTest(this)));
            tests.Add(Entry("Asymmetry_Test", new AsymmetryTest(this)));
            // The same meters as the results view shows these tests for.
            if (SubMeterType != eMeterType.QSonicAtom &&
                ((PathConfigurations.GetSwirlPaths().Length > 0 && SubMeterType != eMeterType.QSonicPlus) ||
                 (PathConfigurations.GetSwirlPaths().Length == 0 && PathConfigurations.GetPathsByType(ePathType.Direct).Length > 0)))
                tests.Add(Entry("ProfileFactor_Test", new ProfileFactorTest(this, string.Empty)));
            if (Meter.MeterType != eMeterType.QSonicAtom)
            {
                tests.Add(Entry("SwirlAngle_Test", new SwirlAngleTest(this)));
                tests.Add(Entry("PeakSkipTransitTime_Test", new PeakSkipTransitTimeTest(this)));
            }

            Results.Tests = new Hashtable();
            Results.Outcome = EHealthcareTestOutcome.NotPerformed;
            bool performed = false;
            foreach (var test in tests)
            {
                EHealthcareTestOutcome outcome = test.Key == "VOS_Test"
                    ? test.Value.Execute(calculatedVos, GetAverage(CompletedAccumulators, "VOS_Test", 0),
                        TestLimits["VOS_Test"], GetGoodPaths().Count)
                    : test.Value.Execute();
                Results.Tests[test.Key] = test.Value;
                Results.UpdateOutcome(outcome);
                performed |= outcome != EHealthcareTestOutcome.NotPerformed;
            }
            return performed;
        }

        private static KeyValuePair<string, HealthCareTest> Entry(string key, HealthCareTest test)
        {
            return new KeyValuePair<string, HealthCareTest>(key, test);
        }

        private static double GetAverage(Hashtable accumulators, string key, int index)
        {
            var lst = accumulators[key] as List<WPFIssTagAccumulator>;
            return lst != null && lst.Count > index ? lst[index].Average : double.NaN;
        }

        #endregion
    }
}
