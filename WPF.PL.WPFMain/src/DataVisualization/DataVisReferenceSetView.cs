/*
 * Wraps one stored reference set (a calibration point) so it can be shown and edited: it gives the
 * gas velocity and its standard deviation in metric or US units, loads the set's test results,
 * test limits and limit factors from the entity context, and turns them into an ordered list of
 * per-test views. The loading constructors first rescale stored performance and turbulence limits
 * that lie between -1 and 1 and save if anything changed. They then find the meter type through the
 * reference case, load the related rows and build the views. CopyReferenceCase and
 * BuildReferenceCase instead create a new reference set in the same context, cloning limits from
 * another view or from the "(default)" reference case, with new IDs. A property-change handler
 * keeps the limit factors of the two axial/swirl profile-factor tests equal to each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Midafen.Languages;
using PrireRia;
using PrireRia.Meters;
using PrireRia.Utils;
using HealthCareDataModel;

namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    public class DataVisReferenceSetView : INotifyPropertyChanged, IComparable
    {
        /// <summary>
        /// Used only to look up the localized comment text written onto newly created TestLimit1
        /// rows.
        /// </summary>
        private LanguageManager mLanguage = Application.Current.FindResource("LangNew") as LanguageManagerEx;

        /// <summary>
        /// Entity context passed to every constructor; all queries, new objects and saves go
        /// through it, so the objects this view creates belong to that context.
        /// </summary>
        private MeasConEntities2 MCE;

        /// <summary>
        /// Set only while dvctv_PropertyChanged copies limit factors from one profile-factor view
        /// to its partner, so the change it makes does not start another copy.
        /// </summary>
        private bool _changingDependantTest = false;

        #region Proporties

        /// <summary>
        /// Replaced by a newly created set in CopyReferenceCase and BuildReferenceCase; otherwise
        /// it is the set passed to the loading constructor.
        /// </summary>
        public ReferenceSet ReferenceSet { get; private set; }

        /// <summary>
        /// Only the exact string "US" switches to feet; any other value, including null, shows
        /// metric units.
        /// </summary>
        public string GlobalUnits { get; set; }

        public eMeterType CurrentMeterType { get; set; }

        /// <summary>
        /// The underlying ReferenceSet.VOG holds metres per second; the getter converts to feet
        /// when US units are active and the setter converts back, so bound editors read and write
        /// in the displayed unit.
        /// </summary>
        public double VOG
        {
            get
            {
                return (GlobalUnits == "US") ? ConversionFactors.ConvertMetersToFeet(ReferenceSet.VOG) : ReferenceSet.VOG;
            }
            set
            {
                double temp = (GlobalUnits == "US") ? (ConversionFactors.ConvertFeetToMeters(value)) : value;
                ReferenceSet.VOG = temp;
                NotifyPropertyChanged("VOG");
            }
        }

        /// <summary>
        /// Unit label for VOG and StdDev, chosen by the same "US" test as the conversions.
        /// </summary>
        public string Unit
        {
            get
            {
                return (GlobalUnits == "US") ? "ft/s" : "m/s";
            }
        }

        /// <summary>
        /// Same metric storage and US conversion as VOG, but setting it raises no change
        /// notification.
        /// </summary>
        public double StdDev
        {
            get
            {
                double temp = (double)ReferenceSet.VOGStdDev;
                temp = (GlobalUnits == "US") ? ConversionFactors.ConvertMetersToFeet(temp) : temp;
                return temp;
            }
            set
            {
                double temp = value;
                temp = (GlobalUnits == "US") ? ConversionFactors.ConvertFeetToMeters(temp) : temp;
                ReferenceSet.VOGStdDev = temp;
            }
        }
        /// <summary>
        /// Rows of the set's test run; BuildTestViews averages them per test name. Created empty
        /// for new sets.
        /// </summary>
        public List<TestResult> TestResults { get; private set; }

        /// <summary>
        /// Alarm and warning limits that share the set's TestLimits_ID, matched to tests by
        /// TestName.
        /// </summary>
        public List<TestLimit> TestLimits { get; private set; }

        /// <summary>
        /// One entry per test; BuildTestViews only considers tests that have a limit factor here.
        /// </summary>
        public List<ReferenceSetLimitFactor> LimitFactors { get; private set; }

        /// <summary>
        /// Ordered output of BuildTestViews; null until one of the loading constructors or the
        /// build methods has run.
        /// </summary>
        public List<DataVisCalTestView> TestViews { get; private set; }
        
        #endregion 

        #region Constructors

        /// <summary>
        /// Order matters: the limit rescaling is saved before the set's lists are queried, and
        /// CurrentMeterType and all three lists must be set before BuildTestViews uses them.
        /// </summary>
        public DataVisReferenceSetView(MeasConEntities2 mce, ReferenceSet rs)
        {
            this.MCE = mce;

            // Units come from the first meter of the main window; the direct cast and index
            // require the main window to be a FrmMain with at least one meter.
            this.GlobalUnits = ((FrmMain)Application.Current.MainWindow).Meters[0].Units;

            
            // Each reference case with the set's case ID is visited and the last one wins. A meter
            // name with no Meter1 row gives TYPE_NOT_SUPPORTED, and if no case matches, the meter
            // type stays at its default enum value.
            foreach (ReferenceCase rcl in mce.ReferenceCases.Where(rc => rc.ID == rs.ReferenceCase_ID).ToList())
            {
                List<Meter1> m = mce.Meter1s.Where(m2 => m2.MeterName == rcl.Meter).ToList();
                if (m.Count > 0)
                {
                    CurrentMeterType = (eMeterType)m[0].MeterType;
                }
                else
                {
                    CurrentMeterType = eMeterType.TYPE_NOT_SUPPORTED;
                }
            }

            // Both update methods are called as separate statements, so the limit factors are
            // rescaled even when the test limits already changed; they scan the whole context, not
            // only this set.
            bool updated = false;
            bool changed = this.UpdateTestLimits(mce);
            updated = this.UpdateLimitFactors(mce);
            if (changed || updated)
            {
                mce.SaveChanges();
            }

            // Queried after the save, so the lists already hold the rescaled values.
            ReferenceSet = rs;
            TestResults = mce.TestResults.Where(tr => tr.TestRun_ID == rs.TestRun_ID).ToList();
            TestLimits = mce.TestLimits.Where(tl => tl.TestLimits_ID == rs.TestLimits_ID).ToList();
            LimitFactors = mce.ReferenceSetLimitFactors.Where(l => l.ReferenceSet_ID == rs.ID).ToList();

            this.BuildTestViews();
        }

        /// <summary>
        /// Follows the same steps as the first constructor: units, meter type, rescaling and save,
        /// then loading and building the views.
        /// </summary>
        public DataVisReferenceSetView(MeasConEntities2 mce, ReferenceSet rs, bool temp)
        {
            this.MCE = mce;

            this.GlobalUnits = ((FrmMain)Application.Current.MainWindow).Meters[0].Units;


            foreach (ReferenceCase rcl in mce.ReferenceCases.Where(rc => rc.ID == rs.ReferenceCase_ID).ToList())
            {
                List<Meter1> m = mce.Meter1s.Where(m2 => m2.MeterName == rcl.Meter).ToList();
                if (m.Count > 0)
                {
                    CurrentMeterType = (eMeterType)m[0].MeterType;
                }
                else
                {
                    CurrentMeterType = eMeterType.TYPE_NOT_SUPPORTED;
                }
            }

            bool updated = false;
            bool changed = this.UpdateTestLimits(mce);
            updated = this.UpdateLimitFactors(mce);
            if (changed || updated)
            {
                mce.SaveChanges();
            }

            ReferenceSet = rs;
            TestResults = mce.TestResults.Where(tr => tr.TestRun_ID == rs.TestRun_ID).ToList();
            TestLimits = mce.TestLimits.Where(tl => tl.TestLimits_ID == rs.TestLimits_ID).ToList();
            LimitFactors = mce.ReferenceSetLimitFactors.Where(l => l.ReferenceSet_ID == rs.ID).ToList();

            this.BuildTestViews();
        }

        /// <summary>
        /// Sets only the context and units; ReferenceSet, the lists and TestViews stay null until
        /// CopyReferenceCase or BuildReferenceCase is called. Without a FrmMain main window,
        /// GlobalUnits stays null and metric is shown.
        /// </summary>
        public DataVisReferenceSetView(MeasConEntities2 mce)
        {
            this.MCE = mce;
            FrmMain frm = Application.Current.MainWindow as FrmMain;
            if (frm != null)
            {
                this.GlobalUnits = frm.Meters[0].Units;
            }
        }

        /// <summary>
        /// Creates a new set under referencecase with copyview's velocity, standard deviation,
        /// limit factors and test limits, and shares copyview's test run. Nothing is saved here, so
        /// the caller must call SaveChanges on the context.
        /// </summary>
        public void CopyReferenceCase(ReferenceCase referencecase, eMeterType metertype, DataVisReferenceSetView copyview, List<DataVisReferenceSetView> addeditems)
        {
            CurrentMeterType = metertype;
            this.TestResults = new List<TestResult>();
            this.LimitFactors = new List<ReferenceSetLimitFactor>();
            this.TestLimits = new List<TestLimit>();

            this.ReferenceSet = new ReferenceSet();
            this.ReferenceSet = MCE.CreateObject<ReferenceSet>();
            this.ReferenceSet.VOG = copyview.ReferenceSet.VOG;
            this.ReferenceSet.VOGStdDev = copyview.ReferenceSet.VOGStdDev;
            this.ReferenceSet.ReferenceCase_ID = referencecase.ID;
            this.ReferenceSet.TestRun_RunDate = DateTime.Now;

            // MaxID skips IDs already used by stored rows or by the views in addeditems.
            long id = MaxID(addeditems, "ReferenceSets");
            this.ReferenceSet.ID = id; // Give it a unique rs ID
            // Adding the set to the case's navigation collection links it to the case within the
            // context.
            referencecase.ReferenceSets.Add(this.ReferenceSet);

            // Needs exactly one "(default)" reference case for this case type with at least one
            // set, or Single or First throws; the & is the non-short-circuit boolean and, so both
            // conditions are always evaluated.
            List<ReferenceSetLimitFactor> defaultreferenceset =
                MCE.ReferenceCases.Single(
                    rc => rc.Meter == "(default)" & rc.CaseType == referencecase.CaseType).ReferenceSets.First().
                    ReferenceSetLimitFactors.ToList();

            // Each copied factor is attached to the new set's collection and also kept in
            // LimitFactors, which BuildTestViews reads.
            foreach (ReferenceSetLimitFactor limitfactor in copyview.LimitFactors)
            {
                ReferenceSetLimitFactor tilim = this.CopyReferenceSetLimitFactor(limitfactor,
                                                                                 this.ReferenceSet.ID);
                this.ReferenceSet.ReferenceSetLimitFactors.Add(tilim);
                this.LimitFactors.Add(tilim);
            }

            // New parent row that groups the copied test limits; the localized comment text
            // receives the new set ID through its format placeholder.
            TestLimit1 tl = MCE.CreateObject<TestLimit1>();
            tl.Date = DateTime.Now;
            tl.Engineer = "Calibration";
            tl.Comment = (string.Format(mLanguage.GetText("CreatedfornewCalibrationPointforReferenceCase"), this.ReferenceSet.ID));
            long newLimitparentId = MaxID(addeditems, "TestLimits1");
            tl.ID = newLimitparentId; // Give it a unique tl ID
            MCE.AddToTestLimits1(tl);
            this.ReferenceSet.TestLimits_ID = tl.ID;
            // The new set points at copyview's test run, but TestResults stays empty, so the views
            // built below use each factor's DefaultValue.
            this.ReferenceSet.TestRun_ID = copyview.ReferenceSet.TestRun_ID;
            this.TestLimits = new List<TestLimit>();
            // Each limit is cloned field by field and linked to the new parent both by ID and by
            // navigation property, then added to the context and to the local list.
            foreach (TestLimit copytl in copyview.TestLimits)
            {
                TestLimit otl = MCE.CreateObject<TestLimit>();
                otl.AlarmHigh = copytl.AlarmHigh;
                otl.AlarmLow = copytl.AlarmLow;
                otl.WarnHigh = copytl.WarnHigh;
                otl.WarnLow = copytl.WarnLow;
                otl.TestName = copytl.TestName;
                otl.TestLimits_ID = tl.ID;
                otl.TestLimit1 = tl;
                this.TestLimits.Add(otl);
                this.MCE.TestLimits.AddObject(otl);
            }

            this.BuildTestViews();
        }

        /// <summary>
        /// Like CopyReferenceCase, but it starts from a velocity of 10.0 m/s and a standard
        /// deviation of 0.0 and takes its factors and limits from the "(default)" case. IDs come
        /// from MaxID, so sets in addeditems that are not yet saved are not given the same ID.
        /// </summary>
        public void BuildReferenceCase(ReferenceCase referencecase, eMeterType metertype, List<DataVisReferenceSetView> addeditems)
        {
            CurrentMeterType = metertype;
            this.TestResults = new List<TestResult>();
            this.LimitFactors = new List<ReferenceSetLimitFactor>();
            this.TestLimits = new List<TestLimit>();

            this.ReferenceSet = new ReferenceSet();
            this.ReferenceSet = MCE.CreateObject<ReferenceSet>();
            this.ReferenceSet.VOG = 10.0;
            this.ReferenceSet.VOGStdDev = 0.0;
            this.ReferenceSet.ReferenceCase_ID = referencecase.ID;
            this.ReferenceSet.TestRun_RunDate = DateTime.Now;

            // MaxID skips IDs already used by stored rows or by the views in addeditems.
            long id = MaxID(addeditems, "ReferenceSets");
            this.ReferenceSet.ID = id; // Give it a unique rs ID
            referencecase.ReferenceSets.Add(this.ReferenceSet);

            List<ReferenceSetLimitFactor> defaultreferenceset =
                MCE.ReferenceCases.Single(
                    rc => rc.Meter == "(default)" & rc.CaseType == referencecase.CaseType).ReferenceSets.First().
                    ReferenceSetLimitFactors.ToList();

            foreach (ReferenceSetLimitFactor limitfactor in defaultreferenceset)
            {
                ReferenceSetLimitFactor tilim = this.CopyReferenceSetLimitFactor(limitfactor, this.ReferenceSet.ID);
                this.ReferenceSet.ReferenceSetLimitFactors.Add(tilim);
                this.LimitFactors.Add(tilim);
            }

            // If the default set has no TestLimits_ID, no TestLimit1 or limits are created and the
            // new set gets no TestLimits_ID or TestRun_ID. BuildTestViews then finds no TestLimit
            // for any factor and TestViews ends up empty.
            ReferenceSet rs1 = MCE.ReferenceCases.Single(rc => rc.Meter == "(default)" & rc.CaseType == referencecase.CaseType).ReferenceSets.First();
            if (rs1.TestLimits_ID.HasValue)
            {
                long defaultTestLimitID = rs1.TestLimits_ID.Value;
                var defaultTestLimits = MCE.TestLimits.Where(tl => tl.TestLimits_ID == defaultTestLimitID).ToList();
                TestLimit1 tl = MCE.CreateObject<TestLimit1>();
                tl.Date = DateTime.Now;
                tl.Engineer = "Calibration";
                tl.Comment = (string.Format(mLanguage.GetText("CreatedfornewCalibrationPointforReferenceCase"), this.ReferenceSet.ID));
                // Checks the TestLimits_ID of the views in addeditems as well as the stored
                // TestLimits1 rows.
                long newLimitparentId = MaxID(addeditems, "TestLimits1");
                tl.ID = newLimitparentId;
                MCE.AddToTestLimits1(tl);
                this.ReferenceSet.TestLimits_ID = tl.ID;
                this.ReferenceSet.TestRun_ID = rs1.TestRun_ID;
                this.TestLimits = new List<TestLimit>();
                foreach (TestLimit dtl in defaultTestLimits)
                {
                    TestLimit otl = MCE.CreateObject<TestLimit>();
                    otl.AlarmHigh = dtl.AlarmHigh;
                    otl.AlarmLow = dtl.AlarmLow;
                    otl.WarnHigh = dtl.WarnHigh;
                    otl.WarnLow = dtl.WarnLow;
                    otl.TestName = dtl.TestName;
                    otl.TestLimits_ID = tl.ID;
                    otl.TestLimit1 = tl;
                    this.TestLimits.Add(otl);
                    this.MCE.TestLimits.AddObject(otl);
                }
            }

            this.BuildTestViews();
        }
 
        /// <summary>
        /// Starts from the stored maximum plus one and increases the candidate until neither an
        /// added view nor a stored row uses it. Example: stored maximum 7 and added views using 8
        /// and 9 give 8, 9, then 10, which is free, so 10 is returned. A table name that is not in
        /// the switch returns 0.
        /// </summary>
        private long MaxID(List<DataVisReferenceSetView> addeditems, string table)
        {
            long maxRetID = 0;
            long maxSaveID = 0;
            switch (table)
            {
                case "TestLimits1":
                    maxSaveID = MCE.TestLimits1.Max(i => i.ID) + 1;
                    break;
                case "ReferenceSets":
                    maxSaveID = MCE.ReferenceSets.Max(i => i.ID) + 1;
                    break;
            }

            maxRetID = maxSaveID;

            bool breakout = false;
            while (!breakout)
            {
                bool saveadd = false;
                // The scan starts again from the first view after every increase, because
                // addeditems is not ordered by ID.
                foreach (DataVisReferenceSetView rsv in addeditems)
                {
                    bool add = false;
                    switch (table)
                    {
                        case "TestLimits1":
                            if (rsv.ReferenceSet.TestLimits_ID == maxSaveID)
                            {
                                add = true;
                            }
                            break;
                        case "ReferenceSets":
                            if (rsv.ReferenceSet.ID == maxSaveID)
                            {
                                add = true;
                            }
                            break;
                    }
                    if (add)
                    {
                        maxSaveID++;
                        saveadd = true;
                        break;
                    }
                }
                // The database is checked only after a full pass finds no added view holding the
                // candidate ID.
                if (!saveadd)
                {
                    int count = 0;
                    switch (table)
                    {
                        case "TestLimits1":
                            count = MCE.TestLimits1.Where(id => id.ID == maxSaveID).Count();
                            break;
                        case "ReferenceSets":
                            count = MCE.ReferenceSets.Where(id => id.ID == maxSaveID).Count();
                            break;
                    }
                    if (count == 0)
                    {
                        maxRetID = maxSaveID;
                        breakout = true;
                    }
                    else
                    {
                        maxSaveID++;
                    }
                }
            }
            return maxRetID;
        }

        /// <summary>
        /// Copies the limits, default value, name and IsCalculated flag into a new object created
        /// by the context and points it at lhsRefSetID; the caller attaches it by adding it to a
        /// set's collection.
        /// </summary>
        private ReferenceSetLimitFactor CopyReferenceSetLimitFactor(ReferenceSetLimitFactor rhs, long lhsRefSetID)
        {
            ReferenceSetLimitFactor retval = MCE.CreateObject<ReferenceSetLimitFactor>();

            retval.AlarmHigh = rhs.AlarmHigh;
            retval.AlarmLow = rhs.AlarmLow;
            retval.WarnHigh = rhs.WarnHigh;
            retval.WarnLow = rhs.WarnLow;
            retval.DefaultValue = rhs.DefaultValue;
            retval.TestName = rhs.TestName;
            retval.IsCalculated = rhs.IsCalculated;

            retval.ReferenceSet_ID = lhsRefSetID;
            return retval;
        }

        /// <summary>
        /// Every nonzero limit between -1 and 1 on performance or turbulence tests is multiplied by
        /// 100, for example 0.05 becomes 5. Values of 1 or more either way and zeros are left alone,
        /// so a later run does not rescale 5 or -2 again. Returns true if anything changed, so the
        /// caller knows to save.
        /// </summary>
        private bool UpdateTestLimits(MeasConEntities2 mce)
        {
            bool updated = false;
            foreach (TestLimit tl in mce.TestLimits)
            {
                if (tl.TestName.Contains("Performance_Test") || tl.TestName.Contains("Turbulence_Test"))
                {
                    if (tl.AlarmHigh < 1 && tl.AlarmHigh > -1 && tl.AlarmHigh != 0)
                    {
                        tl.AlarmHigh = 100 * tl.AlarmHigh;
                        updated = true;
                    }
                    if (tl.AlarmLow < 1 && tl.AlarmLow > -1 && tl.AlarmLow != 0)
                    {
                        tl.AlarmLow = 100 * tl.AlarmLow;
                        updated = true;
                    }
                    if (tl.WarnHigh < 1 && tl.WarnHigh > -1 && tl.WarnHigh != 0)
                    {
                        tl.WarnHigh = 100 * tl.WarnHigh;
                        updated = true;
                    }
                    if (tl.WarnLow < 1 && tl.WarnLow > -1 && tl.WarnLow != 0)
                    {
                        tl.WarnLow = 100 * tl.WarnLow;
                        updated = true;
                    }

                }
            }
            return updated;
        }

        /// <summary>
        /// Same rescaling for limit factors, except that here any name containing "Turbulence"
        /// matches, not only names containing "Turbulence_Test".
        /// </summary>
        private bool UpdateLimitFactors(MeasConEntities2 mce)
        {
            bool updated = false;
            foreach (ReferenceSetLimitFactor lf in mce.ReferenceSetLimitFactors)
            {
                if (lf.TestName.Contains("Performance_Test") || lf.TestName.Contains("Turbulence"))
                {
                    if (lf.AlarmHigh < 1 && lf.AlarmHigh > -1 && lf.AlarmHigh != 0)
                    {
                        lf.AlarmHigh = 100 * lf.AlarmHigh;
                        updated = true;
                    }
                    if (lf.AlarmLow < 1 && lf.AlarmLow > -1 && lf.AlarmLow != 0)
                    {
                        lf.AlarmLow = 100 * lf.AlarmLow;
                        updated = true;
                    }
                    if (lf.WarnHigh < 1 && lf.WarnHigh > -1 && lf.WarnHigh != 0)
                    {
                        lf.WarnHigh = 100 * lf.WarnHigh;
                        updated = true;
                    }
                    if (lf.WarnLow < 1 && lf.WarnLow > -1 && lf.WarnLow != 0)
                    {
                        lf.WarnLow = 100 * lf.WarnLow;
                        updated = true;
                    }
                }
            }
            return updated;
        }

        /// <summary>
        /// Pushes the current limit and factor to each view by test name; Find returns null when no
        /// entry matches, and that null is passed to Update as it is. TestViews must already have
        /// been built.
        /// </summary>
        public void UpdateTestViews()
        {
            foreach (DataVisCalTestView dvctv in this.TestViews)
            {
                TestLimit tl = TestLimits.Find(tl1 => tl1.TestName == dvctv.TestName);
                ReferenceSetLimitFactor lf = LimitFactors.Find(lf1 => lf1.TestName == dvctv.TestName);

                dvctv.Update(tl, lf);
            }
        }

        /// <summary>
        /// Gives the fallback unit used when a test has no results. The display name is compared in
        /// upper case, so case does not matter, and unlisted names give an empty string.
        /// </summary>
        private static string ChangeUnitsByDisplayName(string displayname)
        {
            string ret = "";
            switch (displayname.ToUpper())
            {
                case "PATH PERFORMANCE":
                    ret = "[%]";
                    break;
                case "SWIRL ANGLE":
                    ret = "[°]";
                    break;
                case "RTD / TRANSIT TIME":
                case "PEAK SKIP / TRANSIT TIME":
                    ret = "[µs]";
                    break;
                case "TURBULENCE":
                    ret = "[%]";
                    break;
            }
            return ret;
        }

        /// <summary>
        /// For each limit factor, exactly one HealthCareTest with the same name must exist, or
        /// Single throws. A view is built only when IsReferenceTest is non-null and nonzero and a
        /// TestLimit with that name exists. The value is the average of the non-null results, for
        /// example results of 2.0 and 4.0 give 3.0; with no results, the factor's DefaultValue and
        /// the fallback unit are used.
        /// </summary>
        private void BuildTestViews()
        {
            // Both value and unit are assigned in each branch before they are used, so nothing
            // carries over between tests.
            double value = (double)0;
            string unit;

            List<DataVisCalTestView> currentlist = new List<DataVisCalTestView>();

            foreach (ReferenceSetLimitFactor lf in LimitFactors)
            {
                HealthCareTest testView = MCE.HealthCareTests.Single(h => h.TestName == lf.TestName);

                if (testView.IsReferenceTest != null)
                {
                    if (testView.IsReferenceTest != 0)
                    {
                        TestLimit tl = TestLimits.Find(tl1 => tl1.TestName == lf.TestName);
                        if (tl != null)
                        {
                            // Get the test results for the test
                            List<TestResult> results = TestResults.Where(tr => tr.TestLimitName == lf.TestName && tr.Result != null).ToList();
                            if(results.Count > 0)
                            {
                                value = results.Average(tr => (double)tr.Result);
                                unit = results[0].ResultUnit;
                            }
                            else
                            {
                                value = (double)lf.DefaultValue;
                                unit = DataVisReferenceSetView.ChangeUnitsByDisplayName(testView.DisplayName);
                            }
                            // The converted name is written back onto the tracked HealthCareTest
                            // entity itself, not only into the view.
                            testView.DisplayName = PathParsing.ConvertProfileFactorName(testView.TestName, testView.DisplayName, CurrentMeterType);
                            DataVisCalTestView dvctv = new DataVisCalTestView(lf.TestName, testView.DisplayName, value, unit, tl, lf);

                            // Removing the handler before adding it keeps at most one subscription
                            // per view, so each change is mirrored only once.
                            if ((lf.TestName == "ProfileFactor_Axial_Swirl_Test" || lf.TestName == "ProfileFactor_Swirl_Axial_Test"))
                            {
                                dvctv.PropertyChanged -= dvctv_PropertyChanged;
                                dvctv.PropertyChanged += dvctv_PropertyChanged;
                            }
                            bool addtotestview = true;

                            // The three checks are chained through addtotestview, so once a check
                            // returns false it stays false. For example, a meter with no swirl
                            // paths drops VelocityPathRatio_Swirl_Test and
                            // AGCLevel_SwirlComparison_Test.
                            addtotestview = CheckTestMeterPathTypes(dvctv, new string[] { "AxialComparison", "VelocityPathRatio_Axial_Test" }, ePathType.AXIAL, CurrentMeterType, addtotestview);
                            addtotestview = CheckTestMeterPathTypes(dvctv, new string[] { "DirectComparison", "VelocityPathRatio_Direct_Test" }, ePathType.DIRECT, CurrentMeterType, addtotestview);
                            addtotestview = CheckTestMeterPathTypes(dvctv, new string[] { "SwirlComparison", "VelocityPathRatio_Swirl_Test" }, ePathType.SWIRL, CurrentMeterType, addtotestview);
                            
                            if (addtotestview)
                            {
                                currentlist.Add(dvctv);
                            }
                        }
                    }
                }
            }
            // Sorting also drops any view whose test name is not in the fixed order list.
            this.TestViews = GetSortedTests(currentlist);
        }

        /// <summary>
        /// Keeps an earlier false. Otherwise it returns false when the test name contains any of
        /// the check strings and the meter's path configuration has no paths of the given type.
        /// </summary>
        private bool CheckTestMeterPathTypes(DataVisCalTestView testview, string[] check, ePathType path, eMeterType meter, bool addtotestview)
        {
            bool ret = addtotestview;
            if(ret)
            {
                foreach(string s in check)
                {
                    if (testview.TestName.Contains(s))
                    {
                        if (MeterPathTypeConfigurations.GetMeterPathTypeConfigurations(meter).GetPathsByType(path).Length == 0)
                        {
                            ret = false;
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Output follows the fixed order list; views whose names are not listed are left out, and
        /// if two views have the same name, only the first is taken.
        /// </summary>
        private List<DataVisCalTestView> GetSortedTests(List<DataVisCalTestView> currentlist)
        {
            List<DataVisCalTestView> newlist = new List<DataVisCalTestView>();
            string[] tests = { "VOS_Test", "Performance_Test", "VOSRatio_Test", "VelocityPathRatio_Axial_Test", "VelocityPathRatio_Swirl_Test", "VelocityPathRatio_Direct_Test", "ProfileFactor_Swirl_Axial_Test", "ProfileFactor_Axial_Swirl_Test", "ProfileFactor_Direct_Axial_Test", "ProfileFactor_Axial_Direct_Test", "Asymmetry_Test", "SwirlAngle_Test", "AGCElevated_Level_Test", "SNR_Test", "AGCRatioAvsB_Test", "AGCLevel_AxialComparison_Test", "AGCLevel_DirectComparison_Test", "AGCLevel_SwirlComparison_Test", "PeakSkipTransitTime_Test", "Turbulence_Test" };

            for (int i = 0; i < tests.Length; i++)
            {
                foreach (DataVisCalTestView dvctv in currentlist)
                {
                    if (dvctv.TestName == tests[i])
                    {
                        newlist.Add(dvctv);
                        break;
                    }
                }
            }
            return newlist;
        }

        /// <summary>
        /// When one profile-factor test changes, its four limit factors are copied into its
        /// partner's limits. Both handlers are detached and the guard is set during the copy, so
        /// the partner's setters do not copy the values back.
        /// </summary>
        private void dvctv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataVisCalTestView dvctv = sender as DataVisCalTestView;
            DataVisCalTestView dvctvToChange = null;
            if (dvctv != null && _changingDependantTest == false)
            {
                if (dvctv.TestName == "ProfileFactor_Axial_Swirl_Test")
                {
                    dvctvToChange = TestViews.Find(tv => tv.TestName == "ProfileFactor_Swirl_Axial_Test");

                }
                else if (dvctv.TestName == "ProfileFactor_Swirl_Axial_Test")
                {
                    dvctvToChange = TestViews.Find(tv => tv.TestName == "ProfileFactor_Axial_Swirl_Test");
                }

                if (dvctvToChange != null)
                {
                    _changingDependantTest = true;
                    dvctvToChange.PropertyChanged -= dvctv_PropertyChanged;
                    dvctv.PropertyChanged -= dvctv_PropertyChanged;
                    dvctvToChange.AlarmHigh.LimitFactor = dvctv.LimitFactor.AlarmHigh;
                    dvctvToChange.AlarmLow.LimitFactor = dvctv.LimitFactor.AlarmLow;
                    dvctvToChange.WarnHigh.LimitFactor = dvctv.LimitFactor.WarnHigh;
                    dvctvToChange.WarnLow.LimitFactor = dvctv.LimitFactor.WarnLow;
                    dvctvToChange.PropertyChanged += dvctv_PropertyChanged;
                    dvctv.PropertyChanged += dvctv_PropertyChanged;
                    _changingDependantTest = false;
                }

            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Formats VOG in display units with four decimals, for example "VOG: 10.0000 m/s".
        /// </summary>
        public override string ToString()
        {
            return string.Format("VOG: {0:F4} {1}",VOG, Unit);
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when there are subscribers; only the VOG setter calls it.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders views by velocity, ascending. A null argument or any other type returns 0, so it
        /// is treated as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            int ret = 0;
            DataVisReferenceSetView rhs = obj as DataVisReferenceSetView;
            if (rhs != null)
            {
                if (this.ReferenceSet.VOG > rhs.ReferenceSet.VOG)
                {
                    ret = 1;
                }
                else if (this.ReferenceSet.VOG < rhs.ReferenceSet.VOG)
                {
                    ret = -1;
                }
            }
            return ret;
        }

        #endregion

    }
}
