#pragma warning disable 1591

namespace HealthCareDataModel
{
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="Activity")]
    [global::System.Serializable()]
    public partial class Activity : global::System.Data.Objects.DataClasses.EntityObject
    {
        public static Activity CreateActivity(long id, global::System.DateTime date)
        {
            Activity activity = new Activity();
            activity.Id = id;
            activity.Date = date;
            return activity;
        }

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    OnIdChanging(value);
                    ReportPropertyChanging("Id");
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        private long _Id;
        partial void OnIdChanging(long value);
        partial void OnIdChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string User
        {
            get
            {
                return _User;
            }
            set
            {
                OnUserChanging(value);
                ReportPropertyChanging("User");
                _User = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("User");
                OnUserChanged();
            }
        }
        private string _User;
        partial void OnUserChanging(string value);
        partial void OnUserChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Data
        {
            get
            {
                return _Data;
            }
            set
            {
                OnDataChanging(value);
                ReportPropertyChanging("Data");
                _Data = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Data");
                OnDataChanged();
            }
        }
        private string _Data;
        partial void OnDataChanging(string value);
        partial void OnDataChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime Date
        {
            get
            {
                return _Date;
            }
            set
            {
                OnDateChanging(value);
                ReportPropertyChanging("Date");
                _Date = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Date");
                OnDateChanged();
            }
        }
        private global::System.DateTime _Date;
        partial void OnDateChanging(global::System.DateTime value);
        partial void OnDateChanged();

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
                OnMeterChanging(value);
                ReportPropertyChanging("Meter");
                _Meter = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Meter");
                OnMeterChanged();
            }
        }
        private string _Meter;
        partial void OnMeterChanging(string value);
        partial void OnMeterChanged();
    }
    
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="ChartLimit")]
    [global::System.Serializable()]
    public partial class ChartLimit : global::System.Data.Objects.DataClasses.EntityObject
    {
        public static ChartLimit CreateChartLimit(string chartName, double minimum, double maximum, string meter)
        {
            ChartLimit chartLimit = new ChartLimit();
            chartLimit.ChartName = chartName;
            chartLimit.Minimum = minimum;
            chartLimit.Maximum = maximum;
            chartLimit.Meter = meter;
            return chartLimit;
        }

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string ChartName
        {
            get
            {
                return _ChartName;
            }
            set
            {
                if (_ChartName != value)
                {
                    OnChartNameChanging(value);
                    ReportPropertyChanging("ChartName");
                    _ChartName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("ChartName");
                    OnChartNameChanged();
                }
            }
        }
        private string _ChartName;
        partial void OnChartNameChanging(string value);
        partial void OnChartNameChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public double Minimum
        {
            get
            {
                return _Minimum;
            }
            set
            {
                OnMinimumChanging(value);
                ReportPropertyChanging("Minimum");
                _Minimum = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Minimum");
                OnMinimumChanged();
            }
        }
        private double _Minimum;
        partial void OnMinimumChanging(double value);
        partial void OnMinimumChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public double Maximum
        {
            get
            {
                return _Maximum;
            }
            set
            {
                OnMaximumChanging(value);
                ReportPropertyChanging("Maximum");
                _Maximum = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Maximum");
                OnMaximumChanged();
            }
        }
        private double _Maximum;
        partial void OnMaximumChanging(double value);
        partial void OnMaximumChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<double> Origin
        {
            get
            {
                return _Origin;
            }
            set
            {
                OnOriginChanging(value);
                ReportPropertyChanging("Origin");
                _Origin = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Origin");
                OnOriginChanged();

            }
        }
        private global::System.Nullable<double> _Origin;
        partial void OnOriginChanging(global::System.Nullable<double> value);
        partial void OnOriginChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Meter
        {
            get
            {
                return _Meter;
            }
            set
            {
                if (_Meter != value)
                {
                    OnMeterChanging(value);
                    ReportPropertyChanging("Meter");
                    _Meter = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("Meter");
                    OnMeterChanged();
                }
            }
        }
        private string _Meter;
        partial void OnMeterChanging(string value);
        partial void OnMeterChanged();
    }
    
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="ConfigurationReportInfo")]
    [global::System.Serializable()]
    public partial class ConfigurationReportInfo : global::System.Data.Objects.DataClasses.EntityObject
    {
        public static ConfigurationReportInfo CreateConfigurationReportInfo(string meterName, string meterType, string meterIPAddress, string meterSerialNumber, string customerID, global::System.DateTime runDate, string engineerName)
        {
            ConfigurationReportInfo configurationReportInfo = new ConfigurationReportInfo();
            configurationReportInfo.MeterName = meterName;
            configurationReportInfo.MeterType = meterType;
            configurationReportInfo.MeterIPAddress = meterIPAddress;
            configurationReportInfo.MeterSerialNumber = meterSerialNumber;
            configurationReportInfo.CustomerID = customerID;
            configurationReportInfo.RunDate = runDate;
            configurationReportInfo.EngineerName = engineerName;
            return configurationReportInfo;
        }

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MeterName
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
                    _MeterName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("MeterName");
                    OnMeterNameChanged();
                }
            }
        }
        private string _MeterName;
        partial void OnMeterNameChanging(string value);
        partial void OnMeterNameChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MeterType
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
                    _MeterType = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("MeterType");
                    OnMeterTypeChanged();
                }
            }
        }
        private string _MeterType;
        partial void OnMeterTypeChanging(string value);
        partial void OnMeterTypeChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MeterIPAddress
        {
            get
            {
                return _MeterIPAddress;
            }
            set
            {
                if (_MeterIPAddress != value)
                {
                    OnMeterIPAddressChanging(value);
                    ReportPropertyChanging("MeterIPAddress");
                    _MeterIPAddress = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("MeterIPAddress");
                    OnMeterIPAddressChanged();
                }
            }
        }
        private string _MeterIPAddress;
        partial void OnMeterIPAddressChanging(string value);
        partial void OnMeterIPAddressChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string MeterSerialNumber
        {
            get
            {
                return _MeterSerialNumber;
            }
            set
            {
                if (_MeterSerialNumber != value)
                {
                    OnMeterSerialNumberChanging(value);
                    ReportPropertyChanging("MeterSerialNumber");
                    _MeterSerialNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("MeterSerialNumber");
                    OnMeterSerialNumberChanged();
                }
            }
        }
        private string _MeterSerialNumber;
        partial void OnMeterSerialNumberChanging(string value);
        partial void OnMeterSerialNumberChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string CustomerID
        {
            get
            {
                return _CustomerID;
            }
            set
            {
                if (_CustomerID != value)
                {
                    OnCustomerIDChanging(value);
                    ReportPropertyChanging("CustomerID");
                    _CustomerID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("CustomerID");
                    OnCustomerIDChanged();
                }
            }
        }
        private string _CustomerID;
        partial void OnCustomerIDChanging(string value);
        partial void OnCustomerIDChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime RunDate
        {
            get
            {
                return _RunDate;
            }
            set
            {
                if (_RunDate != value)
                {
                    OnRunDateChanging(value);
                    ReportPropertyChanging("RunDate");
                    _RunDate = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("RunDate");
                    OnRunDateChanged();
                }
            }
        }
        private global::System.DateTime _RunDate;
        partial void OnRunDateChanging(global::System.DateTime value);
        partial void OnRunDateChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string EngineerName
        {
            get
            {
                return _EngineerName;
            }
            set
            {
                if (_EngineerName != value)
                {
                    OnEngineerNameChanging(value);
                    ReportPropertyChanging("EngineerName");
                    _EngineerName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("EngineerName");
                    OnEngineerNameChanged();
                }
            }
        }
        private string _EngineerName;
        partial void OnEngineerNameChanging(string value);
        partial void OnEngineerNameChanged();
    }
    
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="GasComponent")]
    [global::System.Serializable()]
    public partial class GasComponent : global::System.Data.Objects.DataClasses.EntityObject
    {
        public static GasComponent CreateGasComponent(long testRun_ID, long sequenceNumber, string name, string acronym, double molPercent)
        {
            GasComponent gasComponent = new GasComponent();
            gasComponent.TestRun_ID = testRun_ID;
            gasComponent.SequenceNumber = sequenceNumber;
            gasComponent.Name = name;
            gasComponent.Acronym = acronym;
            gasComponent.MolPercent = molPercent;
            return gasComponent;
        }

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
                    OnTestRun_IDChanging(value);
                    ReportPropertyChanging("TestRun_ID");
                    _TestRun_ID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("TestRun_ID");
                    OnTestRun_IDChanged();
                }
            }
        }
        private long _TestRun_ID;
        partial void OnTestRun_IDChanging(long value);
        partial void OnTestRun_IDChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public long SequenceNumber
        {
            get
            {
                return _SequenceNumber;
            }
            set
            {
                if (_SequenceNumber != value)
                {
                    OnSequenceNumberChanging(value);
                    ReportPropertyChanging("SequenceNumber");
                    _SequenceNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("SequenceNumber");
                    OnSequenceNumberChanged();
                }
            }
        }
        private long _SequenceNumber;
        partial void OnSequenceNumberChanging(long value);
        partial void OnSequenceNumberChanged();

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
                OnNameChanging(value);
                ReportPropertyChanging("Name");
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
                OnNameChanged();
            }
        }
        private string _Name;
        partial void OnNameChanging(string value);
        partial void OnNameChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Acronym
        {
            get
            {
                return _Acronym;
            }
            set
            {
                OnAcronymChanging(value);
                ReportPropertyChanging("Acronym");
                _Acronym = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Acronym");
                OnAcronymChanged();
            }
        }
        private string _Acronym;
        partial void OnAcronymChanging(string value);
        partial void OnAcronymChanged();

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public double MolPercent
        {
            get
            {
                return _MolPercent;
            }
            set
            {
                OnMolPercentChanging(value);
                ReportPropertyChanging("MolPercent");
                _MolPercent = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("MolPercent");
                OnMolPercentChanged();
            }
        }
        private double _MolPercent;
        partial void OnMolPercentChanging(double value);
        partial void OnMolPercentChanged();
    
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_GasComponent_0", "TestRun")]
        public TestRun TestRun
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_GasComponent_0", "TestRun").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_GasComponent_0", "TestRun").Value = value;
            }
        }
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<TestRun> TestRunReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_GasComponent_0", "TestRun");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TestRun>("MeasConModel.FK_GasComponent_0", "TestRun", value);
                }
            }
        }
    }
}

#pragma warning restore 1591
