/*
 * Holds one chart image for a test run as raw bytes, together with its image type and a path,
 * keyed by run ID and chart name. All five scalars are required, so the factory takes every one of
 * them, and the setters reject null strings and a null byte array. TestRun and TestRunReference
 * reach the owning run over FK_TestResultsChart_0 through the relationship manager. Change
 * reporting follows the same pattern as the other entities: key setters are guarded and all others
 * notify on every write.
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
    EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestResultsChart")]
    public class TestResultsChart : EntityObject
    {
        /// <summary>
        /// Returns a detached chart with all required values set, without involving any context.
        /// </summary>
        public static TestResultsChart CreateTestResultsChart(long testRun_ID, string chartName, byte[] data, string imageType, string imagePath)
        {
            TestResultsChart testResultsChart = new TestResultsChart();
            testResultsChart.TestRun_ID = testRun_ID;
            testResultsChart.ChartName = chartName;
            testResultsChart.Data = data;
            testResultsChart.ImageType = imageType;
            testResultsChart.ImagePath = imagePath;
            return testResultsChart;
        }
        private long _TestRun_ID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long TestRun_ID
        {
            get
            {
                return _TestRun_ID;
            }
            set
            {
                // The key guard means a same-value write raises no notification.
                if (_TestRun_ID != value)
                {
                    this.ReportPropertyChanging("TestRun_ID");
                    this._TestRun_ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TestRun_ID");
                }
            }
        }
        private string _ChartName;
        /// <summary>
        /// Together with TestRun_ID this forms the key, so a run can hold at most one chart per
        /// name.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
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
                    this.ReportPropertyChanging("ChartName");
                    this._ChartName = StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("ChartName");
                }
            }
        }
        private byte[] _Data;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public byte[] Data
        {
            // The getter passes the field through GetValidValue instead of returning it directly.
            get
            {
                return StructuralObject.GetValidValue(_Data);
            }
            set
            {
                this.ReportPropertyChanging("Data");
                // SetValidValue with false rejects a null array. Because there is no equality
                // guard, even reassigning the same array reports a change.
                this._Data = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Data");
            }
        }
        private string _ImageType;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ImageType
        {
            get
            {
                return _ImageType;
            }
            set
            {
                this.ReportPropertyChanging("ImageType");
                // ImageType and ImagePath are required strings, so null is rejected for both.
                this._ImageType = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("ImageType");
            }
        }
        private string _ImagePath;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ImagePath
        {
            get
            {
                return _ImagePath;
            }
            set
            {
                this.ReportPropertyChanging("ImagePath");
                this._ImagePath = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("ImagePath");
            }
        }
    
        /// <summary>
        /// Navigates to the owning run over FK_TestResultsChart_0, and setting null removes the
        /// link. The XML and SOAP serializers skip this property.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestResultsChart_0", "TestRun")]
        public TestRun TestRun
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestResultsChart_0", "TestRun").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestResultsChart_0", "TestRun").Value = value;
            }
        }
        /// <summary>
        /// Returns the EntityReference for the same link. Its setter initializes only from a
        /// non-null value, as deserialization requires, and ignores null.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TestRun> TestRunReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestResultsChart_0", "TestRun");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TestRun>("MeasConModel.FK_TestResultsChart_0", "TestRun", value);
                }
            }
        }
    }
}
