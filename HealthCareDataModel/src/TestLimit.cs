/*
 * Holds one named limit row with optional alarm and warning bounds, a required VOG value and an
 * optional Path, keyed jointly by TestLimits_ID and TestName. Each scalar setter reports the
 * change to Entity Framework's change tracking before and after storing the value. TestLimit1 and
 * TestLimit1Reference read and write the same FK_TestLimit_0 link through the relationship
 * manager. Clone builds an unlinked copy in a given context, so a limit can be reused under
 * another TestLimit1.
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
    EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestLimit")]
    public class TestLimit : EntityObject
    {
        /// <summary>
        /// Builds a detached instance holding both key parts and the one required non-key value.
        /// AlarmHigh, WarnHigh, WarnLow, AlarmLow and Path stay null until they are set.
        /// </summary>
        public static TestLimit CreateTestLimit(long testLimits_ID, string testName, double vOG)
        {
            TestLimit testLimit = new TestLimit();
            testLimit.TestLimits_ID = testLimits_ID;
            testLimit.TestName = testName;
            testLimit.VOG = vOG;
            return testLimit;
        }
        private long _TestLimits_ID;
        /// <summary>
        /// This is the first half of the composite key. The equality check means that writing the
        /// current value again raises no change notification for this key property.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long TestLimits_ID
        {
            get
            {
                return _TestLimits_ID;
            }
            set
            {
                if (_TestLimits_ID != value)
                {
                    this.ReportPropertyChanging("TestLimits_ID");
                    this._TestLimits_ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TestLimits_ID");
                }
            }
        }
        private string _TestName;
        /// <summary>
        /// This is the second key part. SetValidValue with false rejects a null name, while the
        /// equality guard works as it does for TestLimits_ID.
        /// </summary>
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
        /// All four bound properties are nullable, so any of them may be absent. This class
        /// enforces no ordering between AlarmLow, WarnLow, WarnHigh and AlarmHigh.
        /// </summary>
        private Nullable<double> _AlarmHigh;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<double> AlarmHigh
        {
            get
            {
                return _AlarmHigh;
            }
            set
            {
                // Non-key setters have no equality guard, so every assignment raises both
                // notifications, even when the value is unchanged.
                this.ReportPropertyChanging("AlarmHigh");
                this._AlarmHigh = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AlarmHigh");
            }
        }
        private Nullable<double> _WarnHigh;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<double> WarnHigh
        {
            get
            {
                return _WarnHigh;
            }
            set
            {
                this.ReportPropertyChanging("WarnHigh");
                this._WarnHigh = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("WarnHigh");
            }
        }
        private Nullable<double> _WarnLow;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<double> WarnLow
        {
            get
            {
                return _WarnLow;
            }
            set
            {
                this.ReportPropertyChanging("WarnLow");
                this._WarnLow = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("WarnLow");
            }
        }
        private Nullable<double> _AlarmLow;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<double> AlarmLow
        {
            get
            {
                return _AlarmLow;
            }
            set
            {
                this.ReportPropertyChanging("AlarmLow");
                this._AlarmLow = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AlarmLow");
            }
        }
        /// <summary>
        /// VOG is a required double and cannot be null. On a new object it holds 0 until it is set.
        /// </summary>
        private double _VOG;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public double VOG
        {
            get
            {
                return _VOG;
            }
            set
            {
                this.ReportPropertyChanging("VOG");
                this._VOG = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("VOG");
            }
        }
        private string _Path;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                this.ReportPropertyChanging("Path");
                this._Path = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Path");
            }
        }
    
        /// <summary>
        /// Navigates to the owning TestLimit1 over FK_TestLimit_0, and assigning null removes the
        /// link. XmlIgnore and SoapIgnore keep it out of XML and SOAP output. DataMember, together
        /// with IsReference=true on the class, lets WCF carry the cycle back through
        /// TestLimit1.TestLimits without duplicating objects.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestLimit_0", "TestLimits")]
        public TestLimit1 TestLimit1
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestLimit1>("MeasConModel.FK_TestLimit_0", "TestLimits").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestLimit1>("MeasConModel.FK_TestLimit_0", "TestLimits").Value = value;
            }
        }
        /// <summary>
        /// Exposes the underlying EntityReference for the same association. Its setter only
        /// initializes the reference from a non-null value, which lets deserialization restore it;
        /// a null value is ignored.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<TestLimit1> TestLimit1Reference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<TestLimit1>("MeasConModel.FK_TestLimit_0", "TestLimits");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<TestLimit1>("MeasConModel.FK_TestLimit_0", "TestLimits", value);
                }
            }
        }
        /// <summary>
        /// Copies every scalar into a new object made by mce.CreateObject. The TestLimit1 link is
        /// not copied, and the object is not added to mce here, so the copy has no parent until the
        /// caller sets one.
        /// </summary>
        public TestLimit Clone(MeasConEntities2 mce)
        {
            TestLimit t = mce.CreateObject<TestLimit>();
            t.AlarmHigh = this.AlarmHigh;
            t.AlarmLow = this.AlarmLow;
            t.Path = this.Path;
            t.TestName = this.TestName;
            t.VOG = this.VOG;
            t.WarnHigh = this.WarnHigh;
            t.WarnLow = this.WarnLow;            
            // A freshly created object already holds 0 in _TestLimits_ID, so this write hits the
            // equality guard and fires no notification. For example, cloning (42, "Flow") yields
            // (0, "Flow").
            t.TestLimits_ID = 0;
            return t;
        }
    }
}
