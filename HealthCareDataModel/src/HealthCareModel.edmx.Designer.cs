using System;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
using System.Runtime.Serialization;

[assembly: EdmSchemaAttribute()]

#region Entities

namespace HealthCareDataModel
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [SerializableAttribute()]
    [EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="HealthCareTest")]
    [DataContractAttribute(IsReference=true)]
    public partial class HealthCareTest : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new HealthCareTest object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="testName">Initial value of the TestName property.</param>
        /// <param name="defaultValue">Initial value of the DefaultValue property.</param>
        public static HealthCareTest CreateHealthCareTest(global::System.Int64 id, global::System.String testName, global::System.Double defaultValue)
        {
            HealthCareTest healthCareTest = new HealthCareTest();
            healthCareTest.ID = id;
            healthCareTest.TestName = testName;
            healthCareTest.DefaultValue = defaultValue;
            return healthCareTest;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    OnIDChanging(value);
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                    OnIDChanged();
                }
            }
        }
        private global::System.Int64 _ID;
        partial void OnIDChanging(global::System.Int64 value);
        partial void OnIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String TestName
        {
            get
            {
                return _TestName;
            }
            set
            {
                OnTestNameChanging(value);
                ReportPropertyChanging("TestName");
                _TestName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TestName");
                OnTestNameChanged();
            }
        }
        private global::System.String _TestName;
        partial void OnTestNameChanging(global::System.String value);
        partial void OnTestNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte?/*byte?*/ IsReferenceTest
        {
            get
            {
                return _IsReferenceTest;
            }
            set
            {
                OnIsReferenceTestChanging(value);
                ReportPropertyChanging("IsReferenceTest");
                _IsReferenceTest = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsReferenceTest");
                OnIsReferenceTestChanged();
            }
        }
        private global::System.Byte?/*byte?*/ _IsReferenceTest;
        partial void OnIsReferenceTestChanging(global::System.Byte?/*byte?*/ value);
        partial void OnIsReferenceTestChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Double DefaultValue
        {
            get
            {
                return _DefaultValue;
            }
            set
            {
                OnDefaultValueChanging(value);
                ReportPropertyChanging("DefaultValue");
                _DefaultValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DefaultValue");
                OnDefaultValueChanged();
            }
        }
        private global::System.Double _DefaultValue;
        partial void OnDefaultValueChanging(global::System.Double value);
        partial void OnDefaultValueChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte?/*byte?*/ IsCalculated
        {
            get
            {
                return _IsCalculated;
            }
            set
            {
                OnIsCalculatedChanging(value);
                ReportPropertyChanging("IsCalculated");
                _IsCalculated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsCalculated");
                OnIsCalculatedChanged();
            }
        }
        private global::System.Byte?/*byte?*/ _IsCalculated;
        partial void OnIsCalculatedChanging(global::System.Byte?/*byte?*/ value);
        partial void OnIsCalculatedChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte?/*byte?*/ IsPathSpecific
        {
            get
            {
                return _IsPathSpecific;
            }
            set
            {
                OnIsPathSpecificChanging(value);
                ReportPropertyChanging("IsPathSpecific");
                _IsPathSpecific = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsPathSpecific");
                OnIsPathSpecificChanged();
            }
        }
        private global::System.Byte?/*byte?*/ _IsPathSpecific;
        partial void OnIsPathSpecificChanging(global::System.Byte?/*byte?*/ value);
        partial void OnIsPathSpecificChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Byte?/*byte?*/ IsPercentage
        {
            get
            {
                return _IsPercentage;
            }
            set
            {
                OnIsPercentageChanging(value);
                ReportPropertyChanging("IsPercentage");
                _IsPercentage = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsPercentage");
                OnIsPercentageChanged();
            }
        }
        private global::System.Byte?/*byte?*/ _IsPercentage;
        partial void OnIsPercentageChanging(global::System.Byte?/*byte?*/ value);
        partial void OnIsPercentageChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Double?/*double?*/ DefaultAlarmHigh
        {
            get
            {
                return _DefaultAlarmHigh;
            }
            set
            {
                OnDefaultAlarmHighChanging(value);
                ReportPropertyChanging("DefaultAlarmHigh");
                _DefaultAlarmHigh = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DefaultAlarmHigh");
                OnDefaultAlarmHighChanged();
            }
        }
        private global::System.Double?/*double?*/ _DefaultAlarmHigh;
        partial void OnDefaultAlarmHighChanging(global::System.Double?/*double?*/ value);
        partial void OnDefaultAlarmHighChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Double?/*double?*/ DefaultAlarmLow
        {
            get
            {
                return _DefaultAlarmLow;
            }
            set
            {
                OnDefaultAlarmLowChanging(value);
                ReportPropertyChanging("DefaultAlarmLow");
                _DefaultAlarmLow = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DefaultAlarmLow");
                OnDefaultAlarmLowChanged();
            }
        }
        private global::System.Double?/*double?*/ _DefaultAlarmLow;
        partial void OnDefaultAlarmLowChanging(global::System.Double?/*double?*/ value);
        partial void OnDefaultAlarmLowChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Double?/*double?*/ DefaultWarnHigh
        {
            get
            {
                return _DefaultWarnHigh;
            }
            set
            {
                OnDefaultWarnHighChanging(value);
                ReportPropertyChanging("DefaultWarnHigh");
                _DefaultWarnHigh = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DefaultWarnHigh");
                OnDefaultWarnHighChanged();
            }
        }
        private global::System.Double?/*double?*/ _DefaultWarnHigh;
        partial void OnDefaultWarnHighChanging(global::System.Double?/*double?*/ value);
        partial void OnDefaultWarnHighChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Double?/*double?*/ DefaultWarnLow
        {
            get
            {
                return _DefaultWarnLow;
            }
            set
            {
                OnDefaultWarnLowChanging(value);
                ReportPropertyChanging("DefaultWarnLow");
                _DefaultWarnLow = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DefaultWarnLow");
                OnDefaultWarnLowChanged();
            }
        }
        private global::System.Double?/*double?*/ _DefaultWarnLow;
        partial void OnDefaultWarnLowChanging(global::System.Double?/*double?*/ value);
        partial void OnDefaultWarnLowChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                OnDisplayNameChanging(value);
                ReportPropertyChanging("DisplayName");
                _DisplayName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DisplayName");
                OnDisplayNameChanged();
            }
        }
        private global::System.String _DisplayName;
        partial void OnDisplayNameChanging(global::System.String value);
        partial void OnDisplayNameChanged();

        #endregion
    
    
    }

    #endregion
    
}

#endregion
