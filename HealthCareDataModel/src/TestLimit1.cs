/*
 * Represents a header record, keyed by ID, that holds the engineer, the date and an optional
 * comment for a group of TestLimit rows. It is the "one" side of two associations: FK_TestLimit_0
 * collects its TestLimit rows and FK_TestRun_0 collects its TestRun rows. Both collections are
 * read and initialized through the relationship manager. Clone copies only the header fields, so
 * copying a whole set also requires each TestLimit to be cloned and linked to the new header.
 */
using System;
using System.Runtime.Serialization;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Xml.Serialization;
namespace HealthCareDataModel
{
    [Serializable(), 
    DataContractAttribute(IsReference=true), 
    EdmEntityTypeAttribute(NamespaceName="MeasConModel", Name="TestLimit1")]
    public class TestLimit1 : EntityObject
    {
        /// <summary>
        /// Fills the single key and both required fields, and leaves Comment null.
        /// </summary>
        public static TestLimit1 CreateTestLimit1(long id, string engineer, global::System.DateTime date)
        {
            TestLimit1 testLimit1 = new TestLimit1();
            testLimit1.ID = id;
            testLimit1.Engineer = engineer;
            testLimit1.Date = date;
            return testLimit1;
        }
        private long _ID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public long ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // The guard keeps a same-value write of the key from raising change notifications.
                if (_ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    this._ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
        private string _Engineer;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Engineer
        {
            get
            {
                return _Engineer;
            }
            set
            {
                this.ReportPropertyChanging("Engineer");
                // Passing false makes SetValidValue reject null, so Engineer can never be assigned
                // null.
                this._Engineer = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Engineer");
            }
        }
        private global::System.DateTime _Date;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime Date
        {
            get
            {
                return _Date;
            }
            set
            {
                this.ReportPropertyChanging("Date");
                this._Date = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Date");
            }
        }
        private string _Comment;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                this.ReportPropertyChanging("Comment");
                this._Comment = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Comment");
            }
        }
    
        /// <summary>
        /// Holds the limit rows whose TestLimit1 reference points to this header. Adding a
        /// TestLimit here and setting that TestLimit's TestLimit1 are two views of the same
        /// FK_TestLimit_0 link.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestLimit_0", "TestLimit")]
        public EntityCollection<TestLimit> TestLimits
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TestLimit>("MeasConModel.FK_TestLimit_0", "TestLimit");
            }
            set
            {
                // The setter serves data contract deserialization and ignores null, so it cannot
                // be used to clear the collection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TestLimit>("MeasConModel.FK_TestLimit_0", "TestLimit", value);
                }
            }
        }
        /// <summary>
        /// Holds the runs tied to this header through FK_TestRun_0. Like TestLimits, it is hidden
        /// from the XML and SOAP serializers but kept for WCF.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("MeasConModel", "FK_TestRun_0", "TestRun")]
        public EntityCollection<TestRun> TestRuns
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<TestRun>("MeasConModel.FK_TestRun_0", "TestRun");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<TestRun>("MeasConModel.FK_TestRun_0", "TestRun", value);
                }
            }
        }
        /// <summary>
        /// Produces a header copy whose TestLimits and TestRuns collections are empty. The copy is
        /// not added to mce here.
        /// </summary>
        public TestLimit1 Clone(MeasConEntities2 mce)
        {
            TestLimit1 t = mce.CreateObject<TestLimit1>();
            t.Comment = this.Comment;
            t.Date = this.Date;
            t.Engineer = this.Engineer;
            // A fresh object's ID is already 0, so the guarded setter fires no notification here.
            t.ID = 0;
            return t;
        }
    }
}
