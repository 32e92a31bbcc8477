/*
 * Provides the object context for the data model: one lazily created ObjectSet per entity set, and
 * an AddTo method per set that passes that set's fixed name to AddObject. SaveSonicChanges saves
 * pending changes while holding back those whose entity set name appears in a fixed exclusion
 * list. RemoveReferenceCaseChanges records those entries and marks them Unchanged.
 * base.SaveChanges then commits the rest, and AddedReferenceCaseChanges sets the recorded entries
 * back to their earlier states. The three Old lists carry state between these steps, so the calls
 * must run in that order on the same context instance.
 */
using System;
using System.Linq;
using System.Data.Objects;
using System.Data.EntityClient;

namespace HealthCareDataModel
{
    public partial class MeasConEntities2 : ObjectContext
    {
        /// <summary>
        /// Reads the connection from the configuration entry named MeasConEntities2 and uses
        /// MeasConEntities2 as the default container name, so the set names passed to
        /// CreateObjectSet and AddObject below resolve against that container.
        /// </summary>
        public MeasConEntities2()
            : base("name=MeasConEntities2", "MeasConEntities2")
        {
            // With lazy loading on, reading a navigation property such as GasComponent.TestRun
            // loads the related row on first access instead of returning null. All three
            // constructors set this, so every instance behaves the same.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Same as the default constructor, except that the caller supplies the whole entity
        /// connection string rather than a configuration entry name.
        /// </summary>
        public MeasConEntities2(string connectionString)
            : base(connectionString, "MeasConEntities2")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Wraps a caller-created EntityConnection rather than opening one from a connection
        /// string.
        /// </summary>
        public MeasConEntities2(EntityConnection connection)
            : base(connection, "MeasConEntities2")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Each of these fields caches the set built on the first read of its matching property and
        /// stays null until then.
        /// </summary>
        private ObjectSet<GasComponent> _GasComponents;
        private ObjectSet<PathConfiguration> _PathConfigurations;
        private ObjectSet<ProcessCondition> _ProcessConditions;
        private ObjectSet<TestConfigurationValueNameMap> _TestConfigurationValueNameMaps;
        private ObjectSet<TestLimit> _TestLimits;
        private ObjectSet<TestLimit1> _TestLimits1;
        private ObjectSet<TestParameter> _TestParameters;
        private ObjectSet<TestResult> _TestResults;
        private ObjectSet<TestResultsChart> _TestResultsCharts;
        private ObjectSet<TestRun> _TestRuns;
        private ObjectSet<ReferenceCase> _ReferenceCases;
        private ObjectSet<ReferenceSet> _ReferenceSets;
        private ObjectSet<ReferenceSetLimitFactor> _ReferenceSetLimitFactors;
        private ObjectSet<ReferenceCalibrationType> _ReferenceCalibrationTypes;
        private ObjectSet<MeterType> _MeterTypes;
        private ObjectSet<Meter1> _Meter1s;
        private ObjectSet<ChartLimit> _ChartLimits;
        private ObjectSet<HealthCareTest> _HealthCareTests;
        private ObjectSet<User> _Users;
        private ObjectSet<ConfigurationReportInfo> _ConfigurationReportInfoes;
        private ObjectSet<TestConfigurationValue> _TestConfigurationValues;
        private ObjectSet<Activity> _Activities;

        public ObjectSet<GasComponent> GasComponents
        {
            get
            {
                // The set is built once and then reused, so every query and insert through this
                // context shares one ObjectSet instance per entity set.
                if ((_GasComponents == null))
                {
                    _GasComponents = base.CreateObjectSet<GasComponent>("GasComponents");
                }
                return _GasComponents;
            }
        }

        public ObjectSet<PathConfiguration> PathConfigurations
        {
            get
            {
                if ((_PathConfigurations == null))
                {
                    _PathConfigurations = base.CreateObjectSet<PathConfiguration>("PathConfigurations");
                }
                return _PathConfigurations;
            }
        }

        public ObjectSet<ProcessCondition> ProcessConditions
        {
            get
            {
                if ((_ProcessConditions == null))
                {
                    _ProcessConditions = base.CreateObjectSet<ProcessCondition>("ProcessConditions");
                }
                return _ProcessConditions;
            }
        }

        public ObjectSet<TestConfigurationValueNameMap> TestConfigurationValueNameMaps
        {
            get
            {
                if ((_TestConfigurationValueNameMaps == null))
                {
                    _TestConfigurationValueNameMaps = base.CreateObjectSet<TestConfigurationValueNameMap>("TestConfigurationValueNameMaps");
                }
                return _TestConfigurationValueNameMaps;
            }
        }

        public ObjectSet<TestLimit> TestLimits
        {
            get
            {
                if ((_TestLimits == null))
                {
                    _TestLimits = base.CreateObjectSet<TestLimit>("TestLimits");
                }
                return _TestLimits;
            }
        }

        /// <summary>
        /// The property name and the entity set name string differ from the TestLimits pair only by
        /// the trailing 1, and both are used as they stand.
        /// </summary>
        public ObjectSet<TestLimit1> TestLimits1
        {
            get
            {
                if ((_TestLimits1 == null))
                {
                    _TestLimits1 = base.CreateObjectSet<TestLimit1>("TestLimits1");
                }
                return _TestLimits1;
            }
        }

        public ObjectSet<TestParameter> TestParameters
        {
            get
            {
                if ((_TestParameters == null))
                {
                    _TestParameters = base.CreateObjectSet<TestParameter>("TestParameters");
                }
                return _TestParameters;
            }
        }

        public ObjectSet<TestResult> TestResults
        {
            get
            {
                if ((_TestResults == null))
                {
                    _TestResults = base.CreateObjectSet<TestResult>("TestResults");
                }
                return _TestResults;
            }
        }

        public ObjectSet<TestResultsChart> TestResultsCharts
        {
            get
            {
                if ((_TestResultsCharts == null))
                {
                    _TestResultsCharts = base.CreateObjectSet<TestResultsChart>("TestResultsCharts");
                }
                return _TestResultsCharts;
            }
        }

        public ObjectSet<TestRun> TestRuns
        {
            get
            {
                if ((_TestRuns == null))
                {
                    _TestRuns = base.CreateObjectSet<TestRun>("TestRuns");
                }
                return _TestRuns;
            }
        }

        public ObjectSet<ReferenceCase> ReferenceCases
        {
            get
            {
                if ((_ReferenceCases == null))
                {
                    _ReferenceCases = base.CreateObjectSet<ReferenceCase>("ReferenceCases");
                }
                return _ReferenceCases;
            }
        }

        public ObjectSet<ReferenceSet> ReferenceSets
        {
            get
            {
                if ((_ReferenceSets == null))
                {
                    _ReferenceSets = base.CreateObjectSet<ReferenceSet>("ReferenceSets");
                }
                return _ReferenceSets;
            }
        }

        public ObjectSet<ReferenceSetLimitFactor> ReferenceSetLimitFactors
        {
            get
            {
                if ((_ReferenceSetLimitFactors == null))
                {
                    _ReferenceSetLimitFactors = base.CreateObjectSet<ReferenceSetLimitFactor>("ReferenceSetLimitFactors");
                }
                return _ReferenceSetLimitFactors;
            }
        }
    
        public ObjectSet<ReferenceCalibrationType> ReferenceCalibrationTypes
        {
            get
            {
                if ((_ReferenceCalibrationTypes == null))
                {
                    _ReferenceCalibrationTypes = base.CreateObjectSet<ReferenceCalibrationType>("ReferenceCalibrationTypes");
                }
                return _ReferenceCalibrationTypes;
            }
        }
    
        public ObjectSet<MeterType> MeterTypes
        {
            get
            {
                if ((_MeterTypes == null))
                {
                    _MeterTypes = base.CreateObjectSet<MeterType>("MeterTypes");
                }
                return _MeterTypes;
            }
        }
    
        public ObjectSet<Meter1> Meter1s
        {
            get
            {
                if ((_Meter1s == null))
                {
                    _Meter1s = base.CreateObjectSet<Meter1>("Meter1s");
                }
                return _Meter1s;
            }
        }

        public ObjectSet<ChartLimit> ChartLimits
        {
            get
            {
                if ((_ChartLimits == null))
                {
                    _ChartLimits = base.CreateObjectSet<ChartLimit>("ChartLimits");
                }
                return _ChartLimits;
            }
        }

        public ObjectSet<HealthCareTest> HealthCareTests
        {
            get
            {
                if ((_HealthCareTests == null))
                {
                    _HealthCareTests = base.CreateObjectSet<HealthCareTest>("HealthCareTests");
                }
                return _HealthCareTests;
            }
        }

        public ObjectSet<User> Users
        {
            get
            {
                if ((_Users == null))
                {
                    _Users = base.CreateObjectSet<User>("Users");
                }
                return _Users;
            }
        }

        public ObjectSet<ConfigurationReportInfo> ConfigurationReportInfoes
        {
            get
            {
                if ((_ConfigurationReportInfoes == null))
                {
                    _ConfigurationReportInfoes = base.CreateObjectSet<ConfigurationReportInfo>("ConfigurationReportInfoes");
                }
                return _ConfigurationReportInfoes;
            }
        }

        public ObjectSet<TestConfigurationValue> TestConfigurationValues
        {
            get
            {
                if ((_TestConfigurationValues == null))
                {
                    _TestConfigurationValues = base.CreateObjectSet<TestConfigurationValue>("TestConfigurationValues");
                }
                return _TestConfigurationValues;
            }
        }

        public ObjectSet<Activity> Activities
        {
            get
            {
                if ((_Activities == null))
                {
                    _Activities = base.CreateObjectSet<Activity>("Activities");
                }
                return _Activities;
            }
        }

        /// <summary>
        /// AddObject attaches the entity in the Added state under the named set. No row is written
        /// until a save runs, and a key that duplicates one already tracked makes AddObject throw.
        /// </summary>
        public void AddToGasComponents(GasComponent gasComponent)
        {
            base.AddObject("GasComponents", gasComponent);
        }

        public void AddToPathConfigurations(PathConfiguration pathConfiguration)
        {
            base.AddObject("PathConfigurations", pathConfiguration);
        }

        public void AddToProcessConditions(ProcessCondition processCondition)
        {
            base.AddObject("ProcessConditions", processCondition);
        }

        public void AddToTestConfigurationValueNameMaps(TestConfigurationValueNameMap testConfigurationValueNameMap)
        {
            base.AddObject("TestConfigurationValueNameMaps", testConfigurationValueNameMap);
        }

        /// <summary>
        /// Entities added here belong to the TestLimits set, whose name matches an entry in the
        /// SaveSonicChanges exclusion list, so that save method holds them back.
        /// </summary>
        public void AddToTestLimits(TestLimit testLimit)
        {
            base.AddObject("TestLimits", testLimit);
        }

        public void AddToTestLimits1(TestLimit1 testLimit1)
        {
            base.AddObject("TestLimits1", testLimit1);
        }

        public void AddToTestParameters(TestParameter testParameter)
        {
            base.AddObject("TestParameters", testParameter);
        }

        public void AddToTestResults(TestResult testResult)
        {
            base.AddObject("TestResults", testResult);
        }

        public void AddToTestResultsCharts(TestResultsChart testResultsChart)
        {
            base.AddObject("TestResultsCharts", testResultsChart);
        }

        public void AddToTestRuns(TestRun testRun)
        {
            base.AddObject("TestRuns", testRun);
        }

        public void AddToReferenceCases(ReferenceCase referenceCase)
        {
            base.AddObject("ReferenceCases", referenceCase);
        }

        /// <summary>
        /// The ReferenceSets name matches an exclusion entry exactly, so a new reference set stays
        /// pending through SaveSonicChanges and is written only by a plain SaveChanges.
        /// </summary>
        public void AddToReferenceSets(ReferenceSet referenceSet)
        {
            base.AddObject("ReferenceSets", referenceSet);
        }

        /// <summary>
        /// Like ReferenceSets, this set's name is in the exclusion list, so its inserts stay
        /// pending through SaveSonicChanges.
        /// </summary>
        public void AddToReferenceSetLimitFactors(ReferenceSetLimitFactor referenceSetLimitFactor)
        {
            base.AddObject("ReferenceSetLimitFactors", referenceSetLimitFactor);
        }

        public void AddToReferenceCalibrationTypes(ReferenceCalibrationType referenceCalibrationType)
        {
            base.AddObject("ReferenceCalibrationTypes", referenceCalibrationType);
        }

        public void AddToMeterTypes(MeterType meterType)
        {
            base.AddObject("MeterTypes", meterType);
        }

        public void AddToMeter1s(Meter1 meter1)
        {
            base.AddObject("Meter1s", meter1);
        }

        public void AddToChartLimits(ChartLimit chartLimit)
        {
            base.AddObject("ChartLimits", chartLimit);
        }

        public void AddToHealthCareTests(HealthCareTest healthCareTest)
        {
            base.AddObject("HealthCareTests", healthCareTest);
        }

        public void AddToUsers(User user)
        {
            base.AddObject("Users", user);
        }

        public void AddToConfigurationReportInfoes(ConfigurationReportInfo configurationReportInfo)
        {
            base.AddObject("ConfigurationReportInfoes", configurationReportInfo);
        }

        public void AddToTestConfigurationValues(TestConfigurationValue testConfigurationValue)
        {
            base.AddObject("TestConfigurationValues", testConfigurationValue);
        }

        public void AddToActivities(Activity activity)
        {
            base.AddObject("Activities", activity);
        }

        /// <summary>
        /// These lists hold the state entries held back by the last RemoveReferenceCaseChanges
        /// call, one list per original state. Each call replaces them, so only the most recent
        /// capture can be restored.
        /// </summary>
        private System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry> OldAdded = new System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry>();
        private System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry> OldDeleted = new System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry>();
        private System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry> OldModified = new System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry>();

        /// <summary>
        /// Public, so a caller can run the hold-back step alone. Until AddedReferenceCaseChanges
        /// runs, the captured entries look Unchanged to the state manager and to any SaveChanges
        /// call.
        /// </summary>
        public void RemoveReferenceCaseChanges()
        {
            // GetExcludedState compares each entry's EntitySetName against these strings with
            // exact, case-sensitive matching. An entry that differs in any character does not
            // match and is saved as normal.
            string[] entitiestonotsave = { "ReferenceSets", "ReferenceSetLimitFactors", "TestLimits1", "TestLimit", "TestLimits" };

            // Each query returns only entries in one state, and the matching entries become
            // Unchanged as they are found. After this call, none of the three lists can contain an
            // entry that another list also holds.
            OldAdded = GetExcludedState(this, System.Data.EntityState.Added, entitiestonotsave);
            OldDeleted = GetExcludedState(this, System.Data.EntityState.Deleted, entitiestonotsave);
            OldModified = GetExcludedState(this, System.Data.EntityState.Modified, entitiestonotsave);
        }

        /// <summary>
        /// Public, so it can also run alone. Calling it with empty lists, or before any capture,
        /// changes nothing.
        /// </summary>
        public void AddedReferenceCaseChanges()
        {
            // Added entries are restored first, so that entities held back as new are tracked as
            // inserts again before the deleted and modified ones are restored.
            UpdateStates(OldAdded, System.Data.EntityState.Added);
            UpdateStates(OldDeleted, System.Data.EntityState.Deleted);
            UpdateStates(OldModified, System.Data.EntityState.Modified);
        }

        /// <summary>
        /// Example: the context holds 2 Added TestRun entities, 1 Modified ReferenceSet and 1
        /// Deleted TestLimits entry. The ReferenceSet and TestLimits entries are recorded and
        /// marked Unchanged, and SaveChanges inserts the two test runs and returns 2. The
        /// ReferenceSet then goes back to Modified and the TestLimits entry back to Deleted, still
        /// pending for a later save.
        /// </summary>
        public int SaveSonicChanges()
        {
            // This step must come before SaveChanges. Otherwise, the excluded entries would still
            // be in the Added, Deleted or Modified state and would be written with everything
            // else.
            RemoveReferenceCaseChanges(); 

            int changes = 0;
            // The count returned covers only the entries that were still pending after the
            // hold-back step, so the held-back changes are not included in it.
            try
            {
                changes = base.SaveChanges();
            }
            finally
            {
                // Runs after SaveChanges has accepted the committed entries. The restored states
                // therefore survive the save and remain pending on this context.
                AddedReferenceCaseChanges();
            }

            return changes;
        }



        /// <summary>
        /// Works on the context passed in, not on this instance, which is why the method can be
        /// static. Matching entries are changed in place and also returned, so that their original
        /// state can be restored later.
        /// </summary>
        private static System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry> GetExcludedState(MeasConEntities2 MCE, System.Data.EntityState state, string[] entitiestonotsave)
        {
            System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry> olds = new System.Collections.Generic.List<ObjectStateEntry>();
            // Passing a single EntityState limits the enumeration to entries in that state.
            // Relationship entries, which have no entity key, are not expected here.
            foreach (var os in MCE.ObjectStateManager.GetObjectStateEntries(state))
            {
                if (entitiestonotsave.Contains(os.EntityKey.EntitySetName))
                {
                    // Moving the entry to Unchanged makes SaveChanges issue no insert, update or
                    // delete command for it.
                    os.ChangeState(System.Data.EntityState.Unchanged);
                    // The list does not record the entry's original state. The caller keeps that
                    // by storing each state's result in its own list.
                    olds.Add(os);
                }
            }

            return olds;
        }

        /// <summary>
        /// Every entry in the list is set to the single state given. The caller must therefore pass
        /// back the same state that was used when the list was captured.
        /// </summary>
        private static void UpdateStates(System.Collections.Generic.List<System.Data.Objects.ObjectStateEntry> objectstates, System.Data.EntityState state)
        {
            // ChangeState(Modified) marks the entry as modified as a whole, not only the
            // properties changed before the hold-back. A later save may therefore write every
            // column of that row.
            foreach (var os in objectstates)
                os.ChangeState(state);
        }
    }
}
