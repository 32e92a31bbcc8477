/*
 * Defines two Entity Framework entity classes whose property setters all follow one path: an
 * optional partial Changing hook, then ReportPropertyChanging, then a check through
 * StructuralObject.SetValidValue, then ReportPropertyChanged, then a partial Changed hook. Because
 * of this path, an ObjectContext that tracks the object records every edit. TestRun reaches its
 * related rows through its RelationshipManager, using one relationship name and target role per
 * link, and a getter and its setter must use the same pair. Clone builds an unattached copy
 * through a context. Data-contract serialization keeps shared objects as references, while XML and
 * SOAP serialization skip the navigation links.
 */
using System;
using System.ComponentModel;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace HealthCareDataModel
{
    /// <summary>
    /// There are no comments for TestRun in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestRun")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class TestRun : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new TestRun object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="testLimits_ID">Initial value of the TestLimits_ID property.</param>
        /// <param name="meterName">Initial value of the MeterName property.</param>
        /// <param name="instrumentType">Initial value of the InstrumentType property.</param>
        /// <param name="runDate">Initial value of the RunDate property.</param>
        /// <param name="engineerName">Initial value of the EngineerName property.</param>
        /// <param name="units">Initial value of the Units property.</param>
        public static TestRun CreateTestRun(long id, long testLimits_ID, string meterName, string instrumentType, global::System.DateTime runDate, string engineerName, string units)
        {
            // The factory fills every property marked IsNullable=false, so a non-nullable string
            // that is null fails here, in its setter. VOG and both version strings stay null, and
            // no related rows are linked. The result belongs to no context until a caller adds it.
            TestRun testRun = new TestRun();
            testRun.ID = id;
            testRun.TestLimits_ID = testLimits_ID;
            testRun.MeterName = meterName;
            testRun.InstrumentType = instrumentType;
            testRun.RunDate = runDate;
            testRun.EngineerName = engineerName;
            testRun.Units = units;
            return testRun;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for Property ID in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ID
        {
            get
            {
                // The getter returns the backing field directly and does no tracking or loading.
                return _ID;
            }
            set
            {
                // Only the key setter has this equality guard, so assigning the value it already
                // holds raises no change events. While the object is tracked, the context does not
                // accept a changed key, so a real change to ID must happen before the object is
                // attached.
                if (_ID != value)
                {
                    // The Changing hook runs before the field changes, so an implementation in
                    // another part of the partial class can inspect or reject the incoming value
                    // while the old one is still stored.
                    OnIDChanging(value);
                    // This tells the change tracker and any PropertyChanging listeners which
                    // property is about to change. The name must match the property exactly, or
                    // tracking fails for that property.
                    ReportPropertyChanging("ID");
                    // For a long, SetValidValue hands the value back unchanged, so any long is
                    // accepted, including 0 and negative numbers.
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    // The Changed hook runs last, after listeners have seen the new value through
                    // ReportPropertyChanged.
                    OnIDChanged();
                }
            }
        }
        /// <summary>
        /// This field backs the entity key. It starts at 0 on a new object and is written only
        /// through the ID setter.
        /// </summary>
        private long _ID;
        /// <summary>
        /// These partial methods are hooks. Without an implementation elsewhere in the partial
        /// class, calls to them do nothing.
        /// </summary>
        partial void OnIDChanging(long value);
        partial void OnIDChanged();
    
        /// <summary>
        /// There are no comments for Property TestLimits_ID in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long TestLimits_ID
        {
            get
            {
                return _TestLimits_ID;
            }
            set
            {
                // This setter has no equality check, so assigning the value it already holds still
                // reports a change. When the object is tracked, this marks TestLimits_ID as
                // modified.
                OnTestLimits_IDChanging(value);
                ReportPropertyChanging("TestLimits_ID");
                // Any long is stored as given. Nothing here checks that a matching TestLimit1 row
                // exists.
                _TestLimits_ID = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TestLimits_ID");
                OnTestLimits_IDChanged();
            }
        }
        /// <summary>
        /// This field backs TestLimits_ID and is 0 until a value is assigned.
        /// </summary>
        private long _TestLimits_ID;
        partial void OnTestLimits_IDChanging(long value);
        partial void OnTestLimits_IDChanged();
    
        /// <summary>
        /// There are no comments for Property MeterName in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string MeterName
        {
            get
            {
                return _MeterName;
            }
            set
            {
                OnMeterNameChanging(value);
                ReportPropertyChanging("MeterName");
                // With isNullable false, SetValidValue throws a ConstraintException for null. The
                // field keeps its old value and ReportPropertyChanged never runs. An empty string
                // is accepted.
                _MeterName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("MeterName");
                OnMeterNameChanged();
            }
        }
        private string _MeterName;
        partial void OnMeterNameChanging(string value);
        partial void OnMeterNameChanged();
    
        /// <summary>
        /// There are no comments for Property InstrumentType in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string InstrumentType
        {
            get
            {
                return _InstrumentType;
            }
            set
            {
                OnInstrumentTypeChanging(value);
                ReportPropertyChanging("InstrumentType");
                // InstrumentType follows the same null rule as MeterName: null is rejected before
                // the field is written.
                _InstrumentType = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("InstrumentType");
                OnInstrumentTypeChanged();
            }
        }
        private string _InstrumentType;
        partial void OnInstrumentTypeChanging(string value);
        partial void OnInstrumentTypeChanged();
    
        /// <summary>
        /// There are no comments for Property RunDate in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime RunDate
        {
            get
            {
                return _RunDate;
            }
            set
            {
                OnRunDateChanging(value);
                ReportPropertyChanging("RunDate");
                // RunDate is a non-nullable DateTime, so an object that never had it set holds
                // DateTime.MinValue rather than null. The value is stored without changing its
                // Kind.
                _RunDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RunDate");
                OnRunDateChanged();
            }
        }
        private global::System.DateTime _RunDate;
        partial void OnRunDateChanging(global::System.DateTime value);
        partial void OnRunDateChanged();
    
        /// <summary>
        /// There are no comments for Property EngineerName in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string EngineerName
        {
            get
            {
                return _EngineerName;
            }
            set
            {
                OnEngineerNameChanging(value);
                ReportPropertyChanging("EngineerName");
                // EngineerName is required in the same way: null throws, and any other string,
                // including an empty one, is stored as given.
                _EngineerName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("EngineerName");
                OnEngineerNameChanged();
            }
        }
        private string _EngineerName;
        partial void OnEngineerNameChanging(string value);
        partial void OnEngineerNameChanged();
    
        /// <summary>
        /// There are no comments for Property Units in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Units
        {
            get
            {
                return _Units;
            }
            set
            {
                OnUnitsChanging(value);
                ReportPropertyChanging("Units");
                // Units is free text that is stored as given. No unit conversion or check against
                // a fixed list happens here.
                _Units = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Units");
                OnUnitsChanged();
            }
        }
        private string _Units;
        partial void OnUnitsChanging(string value);
        partial void OnUnitsChanged();
    
        /// <summary>
        /// There are no comments for Property VOG in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<double> VOG
        {
            get
            {
                return _VOG;
            }
            set
            {
                OnVOGChanging(value);
                ReportPropertyChanging("VOG");
                // VOG is a nullable double, so null means no value was recorded, and it stays
                // distinct from 0.0.
                _VOG = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("VOG");
                OnVOGChanged();
            }
        }
        private global::System.Nullable<double> _VOG;
        partial void OnVOGChanging(global::System.Nullable<double> value);
        partial void OnVOGChanged();
    
        /// <summary>
        /// There are no comments for Property SonicExplorerVersion in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SonicExplorerVersion
        {
            get
            {
                return _SonicExplorerVersion;
            }
            set
            {
                OnSonicExplorerVersionChanging(value);
                ReportPropertyChanging("SonicExplorerVersion");
                // With isNullable true, SetValidValue lets null through, so the version can be
                // cleared as well as set.
                _SonicExplorerVersion = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SonicExplorerVersion");
                OnSonicExplorerVersionChanged();
            }
        }
        private string _SonicExplorerVersion;
        partial void OnSonicExplorerVersionChanging(string value);
        partial void OnSonicExplorerVersionChanged();
    
        /// <summary>
        /// There are no comments for Property MeterSoftwareVersion in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string MeterSoftwareVersion
        {
            get
            {
                return _MeterSoftwareVersion;
            }
            set
            {
                OnMeterSoftwareVersionChanging(value);
                ReportPropertyChanging("MeterSoftwareVersion");
                // MeterSoftwareVersion uses the same nullable rule as SonicExplorerVersion.
                _MeterSoftwareVersion = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("MeterSoftwareVersion");
                OnMeterSoftwareVersionChanged();
            }
        }
        private string _MeterSoftwareVersion;
        partial void OnMeterSoftwareVersionChanging(string value);
        partial void OnMeterSoftwareVersionChanged();

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for GasComponents in the schema.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_GasComponent_0", "GasComponent")]
        public EntityCollection<GasComponent> GasComponents
        {
            get
            {
                // The RelationshipManager returns the same tracked collection on every call for
                // this relationship and role. It holds only the GasComponent rows that have been
                // loaded or added, so an empty collection can also mean the rows were not loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<GasComponent>("MeasConModel.FK_GasComponent_0", "GasComponent");
            }
            set
            {
                // A null assignment is ignored, so the existing collection stays in place. A
                // non-null value is installed as this end of the relationship, which lets a
                // deserialized collection be restored.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<GasComponent>("MeasConModel.FK_GasComponent_0", "GasComponent", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for ProcessConditions in the schema.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_ProcessConditions_0", "ProcessConditions")]
        public ProcessCondition ProcessCondition
        {
            get
            {
                // Value is null when no ProcessCondition is linked, and also when the linked row
                // has not been loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ProcessCondition>("MeasConModel.FK_ProcessConditions_0", "ProcessConditions").Value;
            }
            // Assigning Value links the given ProcessCondition to this run and replaces any
            // earlier link. Assigning null removes the link.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ProcessCondition>("MeasConModel.FK_ProcessConditions_0", "ProcessConditions").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for ProcessConditions in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ProcessCondition> ProcessConditionReference
        {
            get
            {
                // This returns the EntityReference object itself rather than its target, which
                // gives access to Load, IsLoaded and EntityKey for the ProcessCondition link.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ProcessCondition>("MeasConModel.FK_ProcessConditions_0", "ProcessConditions");
            }
            set
            {
                // As with the collections, null is ignored. A non-null reference is installed as
                // this end of FK_ProcessConditions_0.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ProcessCondition>("MeasConModel.FK_ProcessConditions_0", "ProcessConditions", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for TestLimits in the schema.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestRun_0", "TestLimits")]
        public TestLimit1 TestLimit
        {
            get
            {
                // The target type is TestLimit1, reached through the TestLimits role of
                // FK_TestRun_0. This getter returns null when that link is empty or not yet
                // loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestLimit1>("MeasConModel.FK_TestRun_0", "TestLimits").Value;
            }
            // This setter replaces the linked TestLimit1 through the same reference that the
            // getter reads.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestLimit1>("MeasConModel.FK_TestRun_0", "TestLimits").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for TestLimits in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TestLimit1> TestLimitReference
        {
            get
            {
                // The getter hands back the reference for FK_TestRun_0 so callers can load it or
                // read its key.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestLimit1>("MeasConModel.FK_TestRun_0", "TestLimits");
            }
            set
            {
                // A null assignment leaves the current reference untouched.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TestLimit1>("MeasConModel.FK_TestRun_0", "TestLimits", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for TestParameter in the schema.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestParameter_0", "TestParameter")]
        public EntityCollection<TestParameter> TestParameters
        {
            get
            {
                // The getter returns the tracked TestParameter collection, which holds only rows
                // that have been loaded or added.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TestParameter>("MeasConModel.FK_TestParameter_0", "TestParameter");
            }
            set
            {
                // A null assignment is skipped, and a non-null collection becomes the
                // FK_TestParameter_0 end for this run.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TestParameter>("MeasConModel.FK_TestParameter_0", "TestParameter", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for TestResults in the schema.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestResult_0", "TestResult")]
        public EntityCollection<TestResult> TestResults
        {
            get
            {
                // TestResults works like the other collections, through FK_TestResult_0 and the
                // TestResult role.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TestResult>("MeasConModel.FK_TestResult_0", "TestResult");
            }
            set
            {
                // A null assignment keeps the current TestResult collection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TestResult>("MeasConModel.FK_TestResult_0", "TestResult", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for TestResultsCharts in the schema.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestResultsChart_0", "TestResultsChart")]
        public EntityCollection<TestResultsChart> TestResultsCharts
        {
            get
            {
                // TestResultsCharts returns the tracked collection for FK_TestResultsChart_0, with
                // the same loading rule as the other collections.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TestResultsChart>("MeasConModel.FK_TestResultsChart_0", "TestResultsChart");
            }
            set
            {
                // A null assignment is ignored here as well.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TestResultsChart>("MeasConModel.FK_TestResultsChart_0", "TestResultsChart", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for TestConfigurationValue in the schema.
        /// </summary>
        [XmlIgnore()]
        [SoapIgnore()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestConfigurationValue_0", "TestConfigurationValue")]
        public EntityCollection<TestConfigurationValue> TestConfigurationValues
        {
            get
            {
                // TestConfigurationValues returns the tracked collection for
                // FK_TestConfigurationValue_0.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TestConfigurationValue>("MeasConModel.FK_TestConfigurationValue_0", "TestConfigurationValue");
            }
            set
            {
                // A null assignment keeps the existing collection, and any other value is
                // installed for this run.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TestConfigurationValue>("MeasConModel.FK_TestConfigurationValue_0", "TestConfigurationValue", value);
                }
            }
        }

        #endregion
        #region extension

        /// <summary>
        /// Clone copies only the scalar values assigned below onto a fresh object from mce.
        /// Navigation collections and references on the copy start empty, so related rows have to
        /// be linked separately before saving.
        /// </summary>
        public TestRun Clone(MeasConEntities2 mce)
        {
            // ObjectContext.CreateObject builds a new instance of the type for this context but
            // does not add it, so the copy is not tracked until the caller adds it to an entity
            // set.
            var newTR = mce.CreateObject<TestRun>();
            newTR.EngineerName = this.EngineerName;
            // On a fresh object _ID is already 0, so the guarded ID setter sees no difference and
            // raises no events. Assigning 0 leaves the key at the default of a new object.
            newTR.ID = 0;
            newTR.InstrumentType = this.InstrumentType;
            newTR.MeterName = this.MeterName;
            newTR.RunDate = this.RunDate;
            // This setter has no guard, so this line always reports a change, even though the
            // value was already 0. The copy keeps no link to the source run's test limits.
            newTR.TestLimits_ID = 0;
            newTR.Units = this.Units;
            // The nullable VOG is copied as is, so a source without a value gives a copy without a
            // value.
            newTR.VOG = this.VOG;
            // The copy is returned unattached and unsaved, and the source run is not changed.
            return newTR;
        }
        #endregion
    }

    /// <summary>
    /// There are no comments for User in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="User")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class User : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new User object.
        /// </summary>
        /// <param name="user1">Initial value of the User1 property.</param>
        /// <param name="password">Initial value of the Password property.</param>
        public static User CreateUser(string user1, string password)
        {
            // CreateUser sets only the key and the password. Hint and AccessRights stay null, and
            // a null key or password throws in its setter.
            User user = new User();
            user.User1 = user1;
            user.Password = password;
            return user;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for Property User1 in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string User1
        {
            get
            {
                return _User1;
            }
            set
            {
                // The string key uses the same equality guard as TestRun.ID. The comparison is
                // ordinal and case-sensitive, so a value that differs only in letter case is
                // treated as a change.
                if (_User1 != value)
                {
                    OnUser1Changing(value);
                    ReportPropertyChanging("User1");
                    // The key must not be null, because the false flag makes SetValidValue throw
                    // for null.
                    _User1 = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("User1");
                    OnUser1Changed();
                }
            }
        }
        /// <summary>
        /// This field backs the string key and is null until CreateUser or the setter assigns it.
        /// </summary>
        private string _User1;
        partial void OnUser1Changing(string value);
        partial void OnUser1Changed();
    
        /// <summary>
        /// There are no comments for Property Password in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                OnPasswordChanging(value);
                ReportPropertyChanging("Password");
                // Password must not be null. The setter stores exactly the string it is given.
                _Password = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Password");
                OnPasswordChanged();
            }
        }
        private string _Password;
        partial void OnPasswordChanging(string value);
        partial void OnPasswordChanged();
    
        /// <summary>
        /// There are no comments for Property Hint in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Hint
        {
            get
            {
                return _Hint;
            }
            set
            {
                OnHintChanging(value);
                ReportPropertyChanging("Hint");
                // Hint accepts null, so it can be cleared.
                _Hint = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Hint");
                OnHintChanged();
            }
        }
        private string _Hint;
        partial void OnHintChanging(string value);
        partial void OnHintChanged();
    
        /// <summary>
        /// There are no comments for Property AccessRights in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AccessRights
        {
            get
            {
                return _AccessRights;
            }
            set
            {
                OnAccessRightsChanging(value);
                ReportPropertyChanging("AccessRights");
                // AccessRights accepts null and is stored as an unparsed string. Nothing in this
                // class interprets its contents.
                _AccessRights = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AccessRights");
                OnAccessRightsChanged();
            }
        }
        private string _AccessRights;
        partial void OnAccessRightsChanging(string value);
        partial void OnAccessRightsChanged();

        #endregion

    }
}
