namespace HealthCareDataModel
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="ReferenceCase")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class ReferenceCase : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ReferenceCase object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="caseType">Initial value of the CaseType property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="subMeterActive">Initial value of the SubMeterActive property.</param>
        public static ReferenceCase CreateReferenceCase(long id, string caseType, string name, long subMeterActive)
        {
            ReferenceCase referenceCase = new ReferenceCase();
            referenceCase.ID = id;
            referenceCase.CaseType = caseType;
            referenceCase.Name = name;
            referenceCase.SubMeterActive = subMeterActive;
            return referenceCase;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    this._ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private long _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string CaseType
        {
            get
            {
                return _CaseType;
            }
            set
            {
                this.ReportPropertyChanging("CaseType");
                this._CaseType = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("CaseType");
            }
        }
        private string _CaseType;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                this._Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                this.ReportPropertyChanging("Notes");
                this._Notes = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Notes");
            }
        }
        private string _Notes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Meter
        {
            get
            {
                return _Meter;
            }
            set
            {
                this.ReportPropertyChanging("Meter");
                this._Meter = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Meter");
            }
        }
        private string _Meter;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<bool> Active
        {
            get
            {
                return _Active;
            }
            set
            {
                this.ReportPropertyChanging("Active");
                this._Active = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Active");
            }
        }
        private global::System.Nullable<bool> _Active;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> MinVOG
        {
            get
            {
                return _MinVOG;
            }
            set
            {
                this.ReportPropertyChanging("MinVOG");
                this._MinVOG = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("MinVOG");
            }
        }
        private global::System.Nullable<double> _MinVOG;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Engineer
        {
            get
            {
                return _Engineer;
            }
            set
            {
                this.ReportPropertyChanging("Engineer");
                this._Engineer = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Engineer");
            }
        }
        private string _Engineer;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> CreateDate
        {
            get
            {
                return _CreateDate;
            }
            set
            {
                this.ReportPropertyChanging("CreateDate");
                this._CreateDate = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CreateDate");
            }
        }
        private global::System.Nullable<global::System.DateTime> _CreateDate;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long SubMeterActive
        {
            get
            {
                return _SubMeterActive;
            }
            set
            {
                this.ReportPropertyChanging("SubMeterActive");
                this._SubMeterActive = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SubMeterActive");
            }
        }
        private long _SubMeterActive;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("MeasConModel", "ReferenceCaseReferenceSet", "ReferenceSet")]
        public global::System.Data.Objects.DataClasses.EntityCollection<ReferenceSet> ReferenceSets
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ReferenceSet>("MeasConModel.ReferenceCaseReferenceSet", "ReferenceSet");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ReferenceSet>("MeasConModel.ReferenceCaseReferenceSet", "ReferenceSet", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("MeasConModel", "ReferenceCaseReferenceCalibrationType", "ReferenceCalibrationType")]
        public HealthCareDataModel.ReferenceCalibrationType ReferenceCalibrationTypes
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceCalibrationType>("MeasConModel.ReferenceCaseReferenceCalibrationType", "ReferenceCalibrationType").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceCalibrationType>("MeasConModel.ReferenceCaseReferenceCalibrationType", "ReferenceCalibrationType").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<HealthCareDataModel.ReferenceCalibrationType> ReferenceCalibrationTypesReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceCalibrationType>("MeasConModel.ReferenceCaseReferenceCalibrationType", "ReferenceCalibrationType");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<HealthCareDataModel.ReferenceCalibrationType>("MeasConModel.ReferenceCaseReferenceCalibrationType", "ReferenceCalibrationType", value);
                }
            }
        }

        #endregion

        public bool IsDefault => Name == "(default)";

        public ReferenceCase Clone(MeasConEntities2 mce)
        {
            var newRefCase = mce.CreateObject<ReferenceCase>();
            newRefCase.Active = false;
            newRefCase.CaseType = CaseType;
            newRefCase.Meter = Meter;
            newRefCase.MinVOG = MinVOG;
            newRefCase.Name = Name;
            newRefCase.Notes = Notes;
            newRefCase.SubMeterActive = SubMeterActive;

            return newRefCase;
        }

        public override string ToString()
        {
            return CaseType + " - " + Name;
        }
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="ReferenceSet")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class ReferenceSet : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ReferenceSet object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="referenceCase_ID">Initial value of the ReferenceCase_ID property.</param>
        /// <param name="vOG">Initial value of the VOG property.</param>
        public static ReferenceSet CreateReferenceSet(long id, long referenceCase_ID, double vOG)
        {
            ReferenceSet referenceSet = new ReferenceSet();
            referenceSet.ID = id;
            referenceSet.ReferenceCase_ID = referenceCase_ID;
            referenceSet.VOG = vOG;
            return referenceSet;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    this._ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private long _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long ReferenceCase_ID
        {
            get
            {
                return _ReferenceCase_ID;
            }
            set
            {
                this.ReportPropertyChanging("ReferenceCase_ID");
                this._ReferenceCase_ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ReferenceCase_ID");
            }
        }
        private long _ReferenceCase_ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public double VOG
        {
            get
            {
                return _VOG;
            }
            set
            {
                this.ReportPropertyChanging("VOG");
                this._VOG = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("VOG");
            }
        }
        private double _VOG;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> TestRun_ID
        {
            get
            {
                return _TestRun_ID;
            }
            set
            {
                this.ReportPropertyChanging("TestRun_ID");
                this._TestRun_ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TestRun_ID");
            }
        }
        private global::System.Nullable<long> _TestRun_ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> TestRun_RunDate
        {
            get
            {
                return _TestRun_RunDate;
            }
            set
            {
                this.ReportPropertyChanging("TestRun_RunDate");
                this._TestRun_RunDate = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TestRun_RunDate");
            }
        }
        private global::System.Nullable<global::System.DateTime> _TestRun_RunDate;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> TestLimits_ID
        {
            get
            {
                return _TestLimits_ID;
            }
            set
            {
                this.ReportPropertyChanging("TestLimits_ID");
                this._TestLimits_ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TestLimits_ID");
            }
        }
        private global::System.Nullable<long> _TestLimits_ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> VOGStdDev
        {
            get
            {
                return _VOGStdDev;
            }
            set
            {
                this.ReportPropertyChanging("VOGStdDev");
                this._VOGStdDev = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("VOGStdDev");
            }
        }
        private global::System.Nullable<double> _VOGStdDev;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("MeasConModel", "ReferenceCaseReferenceSet", "ReferenceCase")]
        public HealthCareDataModel.ReferenceCase ReferenceCase
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceCase>("MeasConModel.ReferenceCaseReferenceSet", "ReferenceCase").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceCase>("MeasConModel.ReferenceCaseReferenceSet", "ReferenceCase").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<HealthCareDataModel.ReferenceCase> ReferenceCaseReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceCase>("MeasConModel.ReferenceCaseReferenceSet", "ReferenceCase");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<HealthCareDataModel.ReferenceCase>("MeasConModel.ReferenceCaseReferenceSet", "ReferenceCase", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("MeasConModel", "ReferenceSetReferenceSetLimitFactor", "ReferenceSetLimitFactor")]
        public global::System.Data.Objects.DataClasses.EntityCollection<ReferenceSetLimitFactor> ReferenceSetLimitFactors
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<ReferenceSetLimitFactor>("MeasConModel.ReferenceSetReferenceSetLimitFactor", "ReferenceSetLimitFactor");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<ReferenceSetLimitFactor>("MeasConModel.ReferenceSetReferenceSetLimitFactor", "ReferenceSetLimitFactor", value);
                }
            }
        }

        #endregion

        public bool IsDefault => this.ReferenceCase.IsDefault;

        public ReferenceSet Clone(MeasConEntities2 mce)
        {
            var newRefSet = mce.CreateObject<ReferenceSet>();
            newRefSet.ID = 0;
            newRefSet.ReferenceCase_ID = 0;
            newRefSet.TestLimits_ID = 0;
            newRefSet.TestRun_ID = 0;
            newRefSet.TestRun_RunDate = TestRun_RunDate;
            newRefSet.VOG = VOG;
            newRefSet.VOGStdDev = VOGStdDev;

            return newRefSet;
        }

        public override string ToString()
        {
            return string.Format("VOG: {0:F4}", VOG);
        }
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="ReferenceSetLimitFactor")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class ReferenceSetLimitFactor : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ReferenceSetLimitFactor object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="referenceSet_ID">Initial value of the ReferenceSet_ID property.</param>
        /// <param name="testName">Initial value of the TestName property.</param>
        public static ReferenceSetLimitFactor CreateReferenceSetLimitFactor(long id, long referenceSet_ID, string testName)
        {
            ReferenceSetLimitFactor referenceSetLimitFactor = new ReferenceSetLimitFactor();
            referenceSetLimitFactor.ID = id;
            referenceSetLimitFactor.ReferenceSet_ID = referenceSet_ID;
            referenceSetLimitFactor.TestName = testName;
            return referenceSetLimitFactor;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    this._ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private long _ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long ReferenceSet_ID
        {
            get
            {
                return _ReferenceSet_ID;
            }
            set
            {
                this.ReportPropertyChanging("ReferenceSet_ID");
                this._ReferenceSet_ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ReferenceSet_ID");
            }
        }
        private long _ReferenceSet_ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TestName
        {
            get
            {
                return _TestName;
            }
            set
            {
                this.ReportPropertyChanging("TestName");
                this._TestName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("TestName");
            }
        }
        private string _TestName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> AlarmHigh
        {
            get
            {
                return _AlarmHigh;
            }
            set
            {
                this.ReportPropertyChanging("AlarmHigh");
                this._AlarmHigh = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AlarmHigh");
            }
        }
        private global::System.Nullable<double> _AlarmHigh;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> AlarmLow
        {
            get
            {
                return _AlarmLow;
            }
            set
            {
                this.ReportPropertyChanging("AlarmLow");
                this._AlarmLow = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AlarmLow");
            }
        }
        private global::System.Nullable<double> _AlarmLow;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> WarnHigh
        {
            get
            {
                return _WarnHigh;
            }
            set
            {
                this.ReportPropertyChanging("WarnHigh");
                this._WarnHigh = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("WarnHigh");
            }
        }
        private global::System.Nullable<double> _WarnHigh;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> WarnLow
        {
            get
            {
                return _WarnLow;
            }
            set
            {
                this.ReportPropertyChanging("WarnLow");
                this._WarnLow = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("WarnLow");
            }
        }
        private global::System.Nullable<double> _WarnLow;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> DefaultValue
        {
            get
            {
                return _DefaultValue;
            }
            set
            {
                this.ReportPropertyChanging("DefaultValue");
                this._DefaultValue = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DefaultValue");
            }
        }
        private global::System.Nullable<double> _DefaultValue;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<bool> IsCalculated
        {
            get
            {
                return _IsCalculated;
            }
            set
            {
                this.ReportPropertyChanging("IsCalculated");
                this._IsCalculated = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsCalculated");
            }
        }
        private global::System.Nullable<bool> _IsCalculated;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("MeasConModel", "ReferenceSetReferenceSetLimitFactor", "ReferenceSet")]
        public HealthCareDataModel.ReferenceSet ReferenceSet
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceSet>("MeasConModel.ReferenceSetReferenceSetLimitFactor", "ReferenceSet").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceSet>("MeasConModel.ReferenceSetReferenceSetLimitFactor", "ReferenceSet").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<HealthCareDataModel.ReferenceSet> ReferenceSetReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<HealthCareDataModel.ReferenceSet>("MeasConModel.ReferenceSetReferenceSetLimitFactor", "ReferenceSet");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<HealthCareDataModel.ReferenceSet>("MeasConModel.ReferenceSetReferenceSetLimitFactor", "ReferenceSet", value);
                }
            }
        }

        #endregion

        public bool IsDefault => this.ReferenceSet.IsDefault;

        public ReferenceSetLimitFactor Clone(MeasConEntities2 mce)
        {
            var newRsLimitFactor = mce.CreateObject<ReferenceSetLimitFactor>();
            newRsLimitFactor.AlarmHigh = AlarmHigh;
            newRsLimitFactor.AlarmLow = AlarmLow;
            newRsLimitFactor.DefaultValue = DefaultValue;
            newRsLimitFactor.IsCalculated = IsCalculated;
            newRsLimitFactor.TestName = TestName;
            newRsLimitFactor.WarnHigh = WarnHigh;
            newRsLimitFactor.WarnLow = WarnLow;
            newRsLimitFactor.ID = 0;
            newRsLimitFactor.ReferenceSet_ID = 0;

            return newRsLimitFactor;
        }
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestConfigurationValue")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class TestConfigurationValue : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new TestConfigurationValue object.
        /// </summary>
        /// <param name="testRun_ID">Initial value of the TestRun_ID property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static TestConfigurationValue CreateTestConfigurationValue(long testRun_ID, string name)
        {
            TestConfigurationValue testConfigurationValue = new TestConfigurationValue();
            testConfigurationValue.TestRun_ID = testRun_ID;
            testConfigurationValue.Name = name;
            return testConfigurationValue;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long TestRun_ID
        {
            get
            {
                return _TestRun_ID;
            }
            set
            {
                if (_TestRun_ID != value)
                {
                    this.ReportPropertyChanging("TestRun_ID");
                    this._TestRun_ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TestRun_ID");
                }
            }
        }
        private long _TestRun_ID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    this.ReportPropertyChanging("Name");
                    this._Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("Name");
                }
            }
        }
        private string _Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Value
        {
            get
            {
                return _Value;
            }
            set
            {
                this.ReportPropertyChanging("Value");
                this._Value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Value");
            }
        }
        private string _Value;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Unit
        {
            get
            {
                return _Unit;
            }
            set
            {
                this.ReportPropertyChanging("Unit");
                this._Unit = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Unit");
            }
        }
        private string _Unit;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Label
        {
            get
            {
                return _Label;
            }
            set
            {
                this.ReportPropertyChanging("Label");
                this._Label = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Label");
            }
        }
        private string _Label;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestConfigurationValue_0", "TestRun")]
        public TestRun TestRun
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestConfigurationValue_0", "TestRun").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestConfigurationValue_0", "TestRun").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<TestRun> TestRunReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestConfigurationValue_0", "TestRun");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<TestRun>("MeasConModel.FK_TestConfigurationValue_0", "TestRun", value);
                }
            }
        }

        #endregion

        public TestConfigurationValue Clone(MeasConEntities2 mce)
        {
            var newTestRunConfig = mce.CreateObject<TestConfigurationValue>();
            newTestRunConfig.Name = Name;
            newTestRunConfig.TestRun_ID = 0;
            newTestRunConfig.Unit = Unit;
            newTestRunConfig.Value = Value;
            newTestRunConfig.Label = Label;

            return newTestRunConfig;
        }
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestConfigurationValueNameMap")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class TestConfigurationValueNameMap : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new TestConfigurationValueNameMap object.
        /// </summary>
        /// <param name="testConfigurationValue_Name">Initial value of the TestConfigurationValue_Name property.</param>
        /// <param name="display_Name">Initial value of the Display_Name property.</param>
        public static TestConfigurationValueNameMap CreateTestConfigurationValueNameMap(string testConfigurationValue_Name, string display_Name)
        {
            TestConfigurationValueNameMap testConfigurationValueNameMap = new TestConfigurationValueNameMap();
            testConfigurationValueNameMap.TestConfigurationValue_Name = testConfigurationValue_Name;
            testConfigurationValueNameMap.Display_Name = display_Name;
            return testConfigurationValueNameMap;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string TestConfigurationValue_Name
        {
            get
            {
                return _TestConfigurationValue_Name;
            }
            set
            {
                if (_TestConfigurationValue_Name != value)
                {
                    this.ReportPropertyChanging("TestConfigurationValue_Name");
                    this._TestConfigurationValue_Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("TestConfigurationValue_Name");
                }
            }
        }
        private string _TestConfigurationValue_Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Display_Name
        {
            get
            {
                return _Display_Name;
            }
            set
            {
                if (_Display_Name != value)
                {
                    this.ReportPropertyChanging("Display_Name");
                    this._Display_Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("Display_Name");
                }
            }
        }
        private string _Display_Name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                this.ReportPropertyChanging("GroupName");
                this._GroupName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("GroupName");
            }
        }
        private string _GroupName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<long> Sequence
        {
            get
            {
                return _Sequence;
            }
            set
            {
                this.ReportPropertyChanging("Sequence");
                this._Sequence = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Sequence");
            }
        }
        private global::System.Nullable<long> _Sequence;

        #endregion

    }

    #endregion

    
}
