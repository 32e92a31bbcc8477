using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
[assembly: EdmRelationshipAttribute("MeasConModel", "MeterMeterType", "MeterType", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(HealthCareDataModel.MeterType), "Meter", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.Meter1))]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_ProcessConditions_0", "TestRun", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(HealthCareDataModel.TestRun), "ProcessConditions", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(HealthCareDataModel.ProcessCondition))]
[assembly: EdmRelationshipAttribute("MeasConModel", "ReferenceCaseReferenceCalibrationType", "ReferenceCalibrationType", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(HealthCareDataModel.ReferenceCalibrationType), "ReferenceCase", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.ReferenceCase))]
[assembly: EdmRelationshipAttribute("MeasConModel", "ReferenceCaseReferenceSet", "ReferenceCase", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.ReferenceCase), "ReferenceSet", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.ReferenceSet), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "ReferenceSetReferenceSetLimitFactor", "ReferenceSet", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.ReferenceSet), "ReferenceSetLimitFactor", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.ReferenceSetLimitFactor), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_TestConfigurationValue_0", "TestRun", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.TestRun), "TestConfigurationValue", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.TestConfigurationValue), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_GasComponent_0", "TestRun", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.TestRun), "GasComponent", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.GasComponent), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_TestRun_0", "TestLimits", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.TestLimit1), "TestRun", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.TestRun), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_TestParameter_0", "TestRun", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.TestRun), "TestParameter", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.TestParameter), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_TestResult_0", "TestRun", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.TestRun), "TestResult", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.TestResult), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_TestResultsChart_0", "TestRun", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.TestRun), "TestResultsChart", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.TestResultsChart), true)]
[assembly: EdmRelationshipAttribute("MeasConModel", "FK_TestLimit_0", "TestLimits", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(HealthCareDataModel.TestLimit1), "TestLimit", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(HealthCareDataModel.TestLimit), true)]

#region Entities

namespace HealthCareDataModel
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [SerializableAttribute()]
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="Meter1")]
    [DataContractAttribute(IsReference=true)]
    public partial class Meter1 : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Meter object.
        /// </summary>
        /// <param name="meterName">Initial value of the MeterName property.</param>
        /// <param name="meterType">Initial value of the MeterType property.</param>
        /// <param name="iPAddress">Initial value of the IPAddress property.</param>
        /// <param name="isSimulated">Initial value of the IsSimulated property.</param>
        public static Meter1 CreateMeter1(global::System.String meterName, global::System.Int64 meterType, global::System.String iPAddress, global::System.Int64 isSimulated)
        {
            Meter1 meter = new Meter1();
            meter.MeterName = meterName;
            meter.MeterType = meterType;
            meter.IPAddress = iPAddress;
            meter.IsSimulated = isSimulated;
            return meter;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String MeterName
        {
            get
            {
                return _MeterName;
            }
            set
            {
                if (_MeterName != value)
                {
                    OnMeterNameChanging(value);
                    ReportPropertyChanging("MeterName");
                    _MeterName = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("MeterName");
                    OnMeterNameChanged();
                }
            }
        }
        private global::System.String _MeterName;
        partial void OnMeterNameChanging(global::System.String value);
        partial void OnMeterNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 MeterType
        {
            get
            {
                return _MeterType;
            }
            set
            {
                OnMeterTypeChanging(value);
                ReportPropertyChanging("MeterType");
                _MeterType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MeterType");
                OnMeterTypeChanged();
            }
        }
        private global::System.Int64 _MeterType;
        partial void OnMeterTypeChanging(global::System.Int64 value);
        partial void OnMeterTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String IPAddress
        {
            get
            {
                return _IPAddress;
            }
            set
            {
                OnIPAddressChanging(value);
                ReportPropertyChanging("IPAddress");
                _IPAddress = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("IPAddress");
                OnIPAddressChanged();
            }
        }
        private global::System.String _IPAddress;
        partial void OnIPAddressChanging(global::System.String value);
        partial void OnIPAddressChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 IsSimulated
        {
            get
            {
                return _IsSimulated;
            }
            set
            {
                OnIsSimulatedChanging(value);
                ReportPropertyChanging("IsSimulated");
                _IsSimulated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsSimulated");
                OnIsSimulatedChanged();
            }
        }
        private global::System.Int64 _IsSimulated;
        partial void OnIsSimulatedChanging(global::System.Int64 value);
        partial void OnIsSimulatedChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                OnSerialNumberChanging(value);
                ReportPropertyChanging("SerialNumber");
                _SerialNumber = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SerialNumber");
                OnSerialNumberChanged();
            }
        }
        private global::System.String _SerialNumber;
        partial void OnSerialNumberChanging(global::System.String value);
        partial void OnSerialNumberChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String CustomerID
        {
            get
            {
                return _CustomerID;
            }
            set
            {
                OnCustomerIDChanging(value);
                ReportPropertyChanging("CustomerID");
                _CustomerID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CustomerID");
                OnCustomerIDChanged();
            }
        }
        private global::System.String _CustomerID;
        partial void OnCustomerIDChanging(global::System.String value);
        partial void OnCustomerIDChanged();

        #endregion
    
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "MeterMeterType", "MeterType")]
        public MeterType Type
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MeterType>("MeasConModel.MeterMeterType", "MeterType").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MeterType>("MeasConModel.MeterMeterType", "MeterType").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<MeterType> TypeReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<MeterType>("MeasConModel.MeterMeterType", "MeterType");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<MeterType>("MeasConModel.MeterMeterType", "MeterType", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [SerializableAttribute()]
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="MeterType")]
    [DataContractAttribute(IsReference=true)]
    public partial class MeterType : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new MeterType object.
        /// </summary>
        /// <param name="meterType1">Initial value of the MeterType1 property.</param>
        /// <param name="label">Initial value of the Label property.</param>
        public static MeterType CreateMeterType(global::System.Int64 meterType1, global::System.String label)
        {
            MeterType meterType = new MeterType();
            meterType.MeterType1 = meterType1;
            meterType.Label = label;
            return meterType;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 MeterType1
        {
            get
            {
                return _MeterType1;
            }
            set
            {
                if (_MeterType1 != value)
                {
                    OnMeterType1Changing(value);
                    ReportPropertyChanging("MeterType1");
                    _MeterType1 = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("MeterType1");
                    OnMeterType1Changed();
                }
            }
        }
        private global::System.Int64 _MeterType1;
        partial void OnMeterType1Changing(global::System.Int64 value);
        partial void OnMeterType1Changed();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Label
        {
            get
            {
                return _Label;
            }
            set
            {
                OnLabelChanging(value);
                ReportPropertyChanging("Label");
                _Label = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Label");
                OnLabelChanged();
            }
        }
        private global::System.String _Label;
        partial void OnLabelChanging(global::System.String value);
        partial void OnLabelChanged();

        #endregion
    
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "MeterMeterType", "Meter")]
        public EntityCollection<Meter1> Meters
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Meter1>("MeasConModel.MeterMeterType", "Meter");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Meter1>("MeasConModel.MeterMeterType", "Meter", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [SerializableAttribute()]
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="PathConfiguration")]
    [DataContractAttribute(IsReference=true)]
    public partial class PathConfiguration : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new PathConfiguration object.
        /// </summary>
        /// <param name="meterType">Initial value of the MeterType property.</param>
        /// <param name="pathNumber">Initial value of the PathNumber property.</param>
        /// <param name="label">Initial value of the Label property.</param>
        /// <param name="pathType">Initial value of the PathType property.</param>
        /// <param name="direction">Initial value of the Direction property.</param>
        public static PathConfiguration CreatePathConfiguration(global::System.String meterType, global::System.Int64 pathNumber, global::System.String label, global::System.String pathType, global::System.String direction)
        {
            PathConfiguration pathConfiguration = new PathConfiguration();
            pathConfiguration.MeterType = meterType;
            pathConfiguration.PathNumber = pathNumber;
            pathConfiguration.Label = label;
            pathConfiguration.PathType = pathType;
            pathConfiguration.Direction = direction;
            return pathConfiguration;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String MeterType
        {
            get
            {
                return _MeterType;
            }
            set
            {
                if (_MeterType != value)
                {
                    OnMeterTypeChanging(value);
                    ReportPropertyChanging("MeterType");
                    _MeterType = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("MeterType");
                    OnMeterTypeChanged();
                }
            }
        }
        private global::System.String _MeterType;
        partial void OnMeterTypeChanging(global::System.String value);
        partial void OnMeterTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 PathNumber
        {
            get
            {
                return _PathNumber;
            }
            set
            {
                if (_PathNumber != value)
                {
                    OnPathNumberChanging(value);
                    ReportPropertyChanging("PathNumber");
                    _PathNumber = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("PathNumber");
                    OnPathNumberChanged();
                }
            }
        }
        private global::System.Int64 _PathNumber;
        partial void OnPathNumberChanging(global::System.Int64 value);
        partial void OnPathNumberChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Label
        {
            get
            {
                return _Label;
            }
            set
            {
                OnLabelChanging(value);
                ReportPropertyChanging("Label");
                _Label = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Label");
                OnLabelChanged();
            }
        }
        private global::System.String _Label;
        partial void OnLabelChanging(global::System.String value);
        partial void OnLabelChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String PathType
        {
            get
            {
                return _PathType;
            }
            set
            {
                OnPathTypeChanging(value);
                ReportPropertyChanging("PathType");
                _PathType = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PathType");
                OnPathTypeChanged();
            }
        }
        private global::System.String _PathType;
        partial void OnPathTypeChanging(global::System.String value);
        partial void OnPathTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Direction
        {
            get
            {
                return _Direction;
            }
            set
            {
                OnDirectionChanging(value);
                ReportPropertyChanging("Direction");
                _Direction = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Direction");
                OnDirectionChanged();
            }
        }
        private global::System.String _Direction;
        partial void OnDirectionChanging(global::System.String value);
        partial void OnDirectionChanged();

        #endregion
    
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [SerializableAttribute()]
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="ProcessCondition")]
    [DataContractAttribute(IsReference=true)]
    public partial class ProcessCondition : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new ProcessCondition object.
        /// </summary>
        /// <param name="testRun_ID">Initial value of the TestRun_ID property.</param>
        /// <param name="pressure">Initial value of the Pressure property.</param>
        /// <param name="temerature">Initial value of the Temerature property.</param>
        /// <param name="basePressure">Initial value of the BasePressure property.</param>
        /// <param name="baseTemperature">Initial value of the BaseTemperature property.</param>
        /// <param name="vOS">Initial value of the VOS property.</param>
        /// <param name="vOSUnit">Initial value of the VOSUnit property.</param>
        /// <param name="lineCompressability">Initial value of the LineCompressability property.</param>
        /// <param name="lineDensity">Initial value of the LineDensity property.</param>
        /// <param name="lineDensityUnit">Initial value of the LineDensityUnit property.</param>
        /// <param name="pressureUnit">Initial value of the PressureUnit property.</param>
        /// <param name="temperatureUnit">Initial value of the TemperatureUnit property.</param>
        public static ProcessCondition CreateProcessCondition(global::System.Int64 testRun_ID, global::System.Double pressure, global::System.Double temerature, global::System.Double basePressure, global::System.Double baseTemperature, global::System.Double vOS, global::System.String vOSUnit, global::System.Double lineCompressability, global::System.Double lineDensity, global::System.String lineDensityUnit, global::System.String pressureUnit, global::System.String temperatureUnit)
        {
            ProcessCondition processCondition = new ProcessCondition();
            processCondition.TestRun_ID = testRun_ID;
            processCondition.Pressure = pressure;
            processCondition.Temerature = temerature;
            processCondition.BasePressure = basePressure;
            processCondition.BaseTemperature = baseTemperature;
            processCondition.VOS = vOS;
            processCondition.VOSUnit = vOSUnit;
            processCondition.LineCompressability = lineCompressability;
            processCondition.LineDensity = lineDensity;
            processCondition.LineDensityUnit = lineDensityUnit;
            processCondition.PressureUnit = pressureUnit;
            processCondition.TemperatureUnit = temperatureUnit;
            return processCondition;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 TestRun_ID
        {
            get
            {
                return _TestRun_ID;
            }
            set
            {
                if (_TestRun_ID != value)
                {
                    OnTestRun_IDChanging(value);
                    ReportPropertyChanging("TestRun_ID");
                    _TestRun_ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("TestRun_ID");
                    OnTestRun_IDChanged();
                }
            }
        }
        private global::System.Int64 _TestRun_ID;
        partial void OnTestRun_IDChanging(global::System.Int64 value);
        partial void OnTestRun_IDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double Pressure
        {
            get
            {
                return _Pressure;
            }
            set
            {
                OnPressureChanging(value);
                ReportPropertyChanging("Pressure");
                _Pressure = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Pressure");
                OnPressureChanged();
            }
        }
        private global::System.Double _Pressure;
        partial void OnPressureChanging(global::System.Double value);
        partial void OnPressureChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double Temerature
        {
            get
            {
                return _Temerature;
            }
            set
            {
                OnTemerature_IntegerChanging(value);
                ReportPropertyChanging("Temerature");
                _Temerature = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Temerature");
                OnTemerature_IntegerChanged();
            }
        }
        private global::System.Double _Temerature;
        partial void OnTemerature_IntegerChanging(global::System.Double value);
        partial void OnTemerature_IntegerChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double BasePressure
        {
            get
            {
                return _BasePressure;
            }
            set
            {
                OnBasePressureChanging(value);
                ReportPropertyChanging("BasePressure");
                _BasePressure = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BasePressure");
                OnBasePressureChanged();
            }
        }
        private global::System.Double _BasePressure;
        partial void OnBasePressureChanging(global::System.Double value);
        partial void OnBasePressureChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double BaseTemperature
        {
            get
            {
                return _BaseTemperature;
            }
            set
            {
                OnBaseTemperatureChanging(value);
                ReportPropertyChanging("BaseTemperature");
                _BaseTemperature = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("BaseTemperature");
                OnBaseTemperatureChanged();
            }
        }
        private global::System.Double _BaseTemperature;
        partial void OnBaseTemperatureChanging(global::System.Double value);
        partial void OnBaseTemperatureChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double VOS
        {
            get
            {
                return _VOS;
            }
            set
            {
                OnVOSChanging(value);
                ReportPropertyChanging("VOS");
                _VOS = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("VOS");
                OnVOSChanged();
            }
        }
        private global::System.Double _VOS;
        partial void OnVOSChanging(global::System.Double value);
        partial void OnVOSChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String VOSUnit
        {
            get
            {
                return _VOSUnit;
            }
            set
            {
                OnVOSUnitChanging(value);
                ReportPropertyChanging("VOSUnit");
                _VOSUnit = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("VOSUnit");
                OnVOSUnitChanged();
            }
        }
        private global::System.String _VOSUnit;
        partial void OnVOSUnitChanging(global::System.String value);
        partial void OnVOSUnitChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double LineCompressability
        {
            get
            {
                return _LineCompressability;
            }
            set
            {
                OnLineCompressabilityChanging(value);
                ReportPropertyChanging("LineCompressability");
                _LineCompressability = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LineCompressability");
                OnLineCompressabilityChanged();
            }
        }
        private global::System.Double _LineCompressability;
        partial void OnLineCompressabilityChanging(global::System.Double value);
        partial void OnLineCompressabilityChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double LineDensity
        {
            get
            {
                return _LineDensity;
            }
            set
            {
                OnLineDensityChanging(value);
                ReportPropertyChanging("LineDensity");
                _LineDensity = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LineDensity");
                OnLineDensityChanged();
            }
        }
        private global::System.Double _LineDensity;
        partial void OnLineDensityChanging(global::System.Double value);
        partial void OnLineDensityChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String LineDensityUnit
        {
            get
            {
                return _LineDensityUnit;
            }
            set
            {
                OnLineDensityUnitChanging(value);
                ReportPropertyChanging("LineDensityUnit");
                _LineDensityUnit = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("LineDensityUnit");
                OnLineDensityUnitChanged();
            }
        }
        private global::System.String _LineDensityUnit;
        partial void OnLineDensityUnitChanging(global::System.String value);
        partial void OnLineDensityUnitChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String PressureUnit
        {
            get
            {
                return _PressureUnit;
            }
            set
            {
                OnPressureUnitChanging(value);
                ReportPropertyChanging("PressureUnit");
                _PressureUnit = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PressureUnit");
                OnPressureUnitChanged();
            }
        }
        private global::System.String _PressureUnit;
        partial void OnPressureUnitChanging(global::System.String value);
        partial void OnPressureUnitChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String TemperatureUnit
        {
            get
            {
                return _TemperatureUnit;
            }
            set
            {
                OnTemperatureUnitChanging(value);
                ReportPropertyChanging("TemperatureUnit");
                _TemperatureUnit = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TemperatureUnit");
                OnTemperatureUnitChanged();
            }
        }
        private global::System.String _TemperatureUnit;
        partial void OnTemperatureUnitChanging(global::System.String value);
        partial void OnTemperatureUnitChanged();

        #endregion
    
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_ProcessConditions_0", "TestRun")]
        public TestRun TestRun
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_ProcessConditions_0", "TestRun").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_ProcessConditions_0", "TestRun").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TestRun> TestRunReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_ProcessConditions_0", "TestRun");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TestRun>("MeasConModel.FK_ProcessConditions_0", "TestRun", value);
                }
            }
        }

        #endregion
        #region Methods
        public ProcessCondition Clone(MeasConEntities2 mce)
        {
            ProcessCondition newProcCon = mce.CreateObject<ProcessCondition>();
            newProcCon.BasePressure = this.BasePressure;
            newProcCon.BaseTemperature = this.BaseTemperature;
            newProcCon.LineCompressability = this.LineCompressability;
            newProcCon.LineDensity = this.LineDensity;
            newProcCon.LineDensityUnit = this.LineDensityUnit;
            newProcCon.Pressure = this.Pressure;
            newProcCon.PressureUnit = this.PressureUnit;
            newProcCon.Temerature = this.Temerature;
            newProcCon.TemperatureUnit = this.TemperatureUnit;
            newProcCon.TestRun_ID = 0;
            newProcCon.VOS = this.VOS;
            newProcCon.VOSUnit = this.VOSUnit;
            return newProcCon;
        }
        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [SerializableAttribute()]
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="ReferenceCalibrationType")]
    [DataContractAttribute(IsReference=true)]
    public partial class ReferenceCalibrationType : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new ReferenceCalibrationType object.
        /// </summary>
        /// <param name="name">Initial value of the Name property.</param>
        public static ReferenceCalibrationType CreateReferenceCalibrationType(global::System.String name)
        {
            ReferenceCalibrationType referenceCalibrationType = new ReferenceCalibrationType();
            referenceCalibrationType.Name = name;
            return referenceCalibrationType;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]

        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    OnNameChanging(value);
                    ReportPropertyChanging("Name");
                    _Name = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Name");
                    OnNameChanged();
                }
            }
        }
        private global::System.String _Name;
        partial void OnNameChanging(global::System.String value);
        partial void OnNameChanged();

        #endregion
    
        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "ReferenceCaseReferenceCalibrationType", "ReferenceCase")]
        public EntityCollection<ReferenceCase> ReferenceCase
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ReferenceCase>("MeasConModel.ReferenceCaseReferenceCalibrationType", "ReferenceCase");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ReferenceCase>("MeasConModel.ReferenceCaseReferenceCalibrationType", "ReferenceCase", value);
                }
            }
        }

        #endregion
    }

    #endregion
    
}

#endregion
