/*
 * Records one result of a named test within a run: a label, an outcome string, an optional numeric
 * result, a unit, detail text and a limit name. The key combines TestRun_ID, TestName and
 * ResultSequence, so one test can hold several results in a single run, told apart by sequence.
 * Setters feed Entity Framework's change tracking, and the TestRun properties reach the owning run
 * over FK_TestResult_0. RealName is an extra in-memory value that sits outside the entity model.
 * Clone copies the stored scalars into a new, unlinked object for reuse.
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
    EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestResult")]
    public class TestResult : EntityObject
    {
        /// <summary>
        /// Takes the three key parts and the two required strings. TestLimitName, Result,
        /// ResultUnit and ResultDetail stay null.
        /// </summary>
        public static TestResult CreateTestResult(long testRun_ID, string testName, string resultLabel, string outcome, long resultSequence)
        {
            TestResult testResult = new TestResult();
            testResult.TestRun_ID = testRun_ID;
            testResult.TestName = testName;
            testResult.ResultLabel = resultLabel;
            testResult.Outcome = outcome;
            testResult.ResultSequence = resultSequence;
            return testResult;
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
                // Key setters compare first, so rewriting the current value raises no change
                // notifications.
                if (_TestRun_ID != value)
                {
                    this.ReportPropertyChanging("TestRun_ID");
                    this._TestRun_ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TestRun_ID");
                }
            }
        }
        private string _TestName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string TestName
        {
            get
            {
                return _TestName;
            }
            set
            {
                if (_TestName != value)
                {
                    this.ReportPropertyChanging("TestName");
                    this._TestName = StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("TestName");
                }
            }
        }
        /// <summary>
        /// TestLimitName is kept only as nullable text and carries no relationship to TestLimit in
        /// this class.
        /// </summary>
        private string _TestLimitName;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string TestLimitName
        {
            get
            {
                return _TestLimitName;
            }
            set
            {
                this.ReportPropertyChanging("TestLimitName");
                this._TestLimitName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TestLimitName");
            }
        }
        private string _ResultLabel;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string ResultLabel
        {
            get
            {
                return _ResultLabel;
            }
            set
            {
                // ResultLabel and Outcome both reject null, so every result needs both of them
                // even when Result is null.
                this.ReportPropertyChanging("ResultLabel");
                this._ResultLabel = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("ResultLabel");
            }
        }
        private string _Outcome;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Outcome
        {
            get
            {
                return _Outcome;
            }
            set
            {
                this.ReportPropertyChanging("Outcome");
                this._Outcome = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Outcome");
            }
        }
        /// <summary>
        /// This is the third key part. For example, two readings of "Leak" in run 5 are told apart
        /// as (5, "Leak", 1) and (5, "Leak", 2).
        /// </summary>
        private long _ResultSequence;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ResultSequence
        {
            get
            {
                return _ResultSequence;
            }
            set
            {
                if (_ResultSequence != value)
                {
                    this.ReportPropertyChanging("ResultSequence");
                    this._ResultSequence = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ResultSequence");
                }
            }
        }
        /// <summary>
        /// Result is nullable, so a result may be recorded as an outcome alone, with no numeric
        /// value.
        /// </summary>
        private Nullable<double> _Result;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<double> Result
        {
            get
            {
                return _Result;
            }
            set
            {
                this.ReportPropertyChanging("Result");
                this._Result = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Result");
            }
        }
        private string _ResultUnit;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ResultUnit
        {
            get
            {
                return _ResultUnit;
            }
            set
            {
                this.ReportPropertyChanging("ResultUnit");
                this._ResultUnit = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ResultUnit");
            }
        }
        private string _ResultDetail;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ResultDetail
        {
            get
            {
                return _ResultDetail;
            }
            set
            {
                this.ReportPropertyChanging("ResultDetail");
                this._ResultDetail = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ResultDetail");
            }
        }
    
        /// <summary>
        /// Navigates to the owning run over FK_TestResult_0. The XML and SOAP serializers skip it,
        /// while DataMember and IsReference keep it in WCF graphs.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestResult_0", "TestRun")]
        public TestRun TestRun
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestResult_0", "TestRun").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestResult_0", "TestRun").Value = value;
            }
        }
        /// <summary>
        /// The setter only initializes the reference from a non-null value, which is what
        /// deserialization needs; null is ignored.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TestRun> TestRunReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestRun>("MeasConModel.FK_TestResult_0", "TestRun");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TestRun>("MeasConModel.FK_TestResult_0", "TestRun", value);
                }
            }
        }

        /// <summary>
        /// This field has no Edm or DataMember attribute, so Entity Framework does not store it and
        /// the data contract serializer does not send it. Binary serialization through
        /// [Serializable] still includes it.
        /// </summary>
        private string realname;
        public string RealName
        {
            get { return realname; }
            set { realname=value; }
        }

        
        /// <summary>
        /// Copies every stored scalar into an object created by mce.CreateObject. RealName and the
        /// TestRun link are not copied, and the copy is not added to mce here.
        /// </summary>
        public TestResult Clone(MeasConEntities2 mce)
        {
            TestResult t = mce.CreateObject<TestResult>();
            t.Outcome = this.Outcome;
            t.Result = this.Result;
            t.ResultDetail = this.ResultDetail;
            t.ResultLabel = this.ResultLabel;
            t.ResultSequence = this.ResultSequence;
            t.ResultUnit = this.ResultUnit;
            t.TestLimitName = this.TestLimitName;
            t.TestName = this.TestName;            
            // The new object's TestRun_ID already defaults to 0, so the guarded setter makes this
            // write a no-op. The copy keeps TestName and ResultSequence, so (5, "Leak", 2) becomes
            // (0, "Leak", 2).
            t.TestRun_ID = 0;


            return t;
        }
    }
}
