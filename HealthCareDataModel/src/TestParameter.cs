/*
 * Stores one sampled measurement of a named parameter within a test run, together with its value,
 * unit and time. The key is the run ID, the parameter name and the sample index taken together.
 * Key setters report a change only when the value differs, other setters report on every write,
 * and both go through Entity Framework's change tracking. TestRun and TestRunReference expose the
 * FK_TestParameter_0 link to the owning run through the relationship manager. Unlike limits and
 * results, the class has no Clone.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
namespace HealthCareDataModel
{
    [Serializable(), 
    DataContractAttribute(IsReference=true), 
    EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestParameter")]
    public class TestParameter : EntityObject
    {
        /// <summary>
        /// Every property is required, so the factory takes all six. The returned object is not
        /// attached to any context.
        /// </summary>
        public static TestParameter CreateTestParameter(long testRunID, string parameterName, long sampleIndex, double sampleValue, string sampleUnit, global::System.DateTime sampleTime)
        {
            TestParameter testParameter = new TestParameter();
            testParameter.TestRunID = testRunID;
            testParameter.ParameterName = parameterName;
            testParameter.SampleIndex = sampleIndex;
            testParameter.SampleValue = sampleValue;
            testParameter.SampleUnit = sampleUnit;
            testParameter.SampleTime = sampleTime;
            return testParameter;
        }
        /// <summary>
        /// This is the first of three key parts. Samples of one parameter in one run share
        /// TestRunID and ParameterName and differ only in SampleIndex, for example (7, "Pressure",
        /// 0) and (7, "Pressure", 1).
        /// </summary>
        private long _TestRunID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long TestRunID
        {
            get
            {
                return _TestRunID;
            }
            set
            {
                if (_TestRunID != value)
                {
                    this.ReportPropertyChanging("TestRunID");
                    this._TestRunID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TestRunID");
                }
            }
        }
        private string _ParameterName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string ParameterName
        {
            get
            {
                return _ParameterName;
            }
            set
            {
                if (_ParameterName != value)
                {
                    this.ReportPropertyChanging("ParameterName");
                    this._ParameterName = StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("ParameterName");
                }
            }
        }
        private long _SampleIndex;
        /// <summary>
        /// Because SampleIndex is part of the key, a repeated run, name and index triple names the
        /// same row rather than a second sample.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long SampleIndex
        {
            get
            {
                return _SampleIndex;
            }
            set
            {
                if (_SampleIndex != value)
                {
                    this.ReportPropertyChanging("SampleIndex");
                    this._SampleIndex = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("SampleIndex");
                }
            }
        }
        private double _SampleValue;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public double SampleValue
        {
            get
            {
                return _SampleValue;
            }
            set
            {
                // As a non-key setter, it raises notifications even when the value is unchanged.
                this.ReportPropertyChanging("SampleValue");
                this._SampleValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SampleValue");
            }
        }
        private string _SampleUnit;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string SampleUnit
        {
            get
            {
                return _SampleUnit;
            }
            set
            {
                this.ReportPropertyChanging("SampleUnit");
                // This string is required: SetValidValue with false rejects null.
                this._SampleUnit = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("SampleUnit");
            }
        }
        private global::System.DateTime _SampleTime;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime SampleTime
        {
            get
            {
                return _SampleTime;
            }
            set
            {
                this.ReportPropertyChanging("SampleTime");
                this._SampleTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SampleTime");
            }
        }
    
        /// <summary>
        /// Navigates to the run that owns this sample, and setting null removes the link. The XML
        /// and SOAP serializers skip it, while DataMember keeps it in WCF graphs.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestParameter_0", "TestRun")]
        public TestRun TestRun
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestParameter_0", "TestRun").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestParameter_0", "TestRun").Value = value;
            }
        }
        /// <summary>
        /// Returns the EntityReference for the same association. Its setter ignores null and only
        /// initializes the reference, for use during deserialization.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TestRun> TestRunReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestParameter_0", "TestRun");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TestRun>("MeasConModel.FK_TestParameter_0", "TestRun", value);
                }
            }
        }
    }
}
