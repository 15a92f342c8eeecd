namespace IxraNo.Data {
    using System;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// There are no comments for SampleModel in the schema.
    /// </summary>
    public class SampleModel : ObjectContext {
        #region Constructors
        
        /// <summary>
        /// Initializes a new SampleModel object using the connection string found in the 'SampleModel' section of the application configuration file.
        /// </summary>
        public SampleModel() : 
                base("name=SampleModel", "SampleModel") {
        }
        
        /// <summary>
        /// Initialize a new SampleModel object.
        /// </summary>
        public SampleModel(string connectionString) : 
                base(connectionString, "SampleModel") {
        }
        
        /// <summary>
        /// Initialize a new SampleModel object.
        /// </summary>
        public SampleModel(EntityConnection connection) : 
                base(connection, "SampleModel") {
        }
        #endregion

        private ObjectQuery<Sample> _Sample;

        public ObjectQuery<Sample> Sample {
            get {
                if ((this._Sample == null)) {
                    // The query is built once per context on first access and then reused;
                    // "[Sample]" must match the entity set name in the model.
                    this._Sample = base.CreateQuery<Sample>("[Sample]", new ObjectParameter[0]);
                }
                return _Sample;
            }
        }
        
        private ObjectQuery<Parent> _Parent;
        
        public ObjectQuery<Parent> Parent {
            get {
                if ((this._Parent == null)) {
                    // Built lazily like Sample; "[Parent]" must match the entity set name in the
                    // model.
                    this._Parent = base.CreateQuery<Parent>("[Parent]", new ObjectParameter[0]);
                }
                return _Parent;
            }
        }

        /// <summary>
        /// The set name passed here must match the model's entity set, or AddObject cannot find
        /// where the new object belongs.
        /// </summary>
        public void AddToSample(Sample sample) {
            base.AddObject("Sample", sample);
        }
        
        public void AddToParent(Parent parent) {
            base.AddObject("Parent", parent);
        }
    }


    /// <summary>
    /// There are no comments for Parent in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="IxraNo.Data", Name="Parent")]
    [Serializable()]
    [DataContract(IsReference=true)]
    public class Parent : EntityObject {
        /// <summary>
        /// Create a new Parent object.
        /// </summary>
        /// <param name="parentId">Initial value of ParentId.</param>
        public static Parent CreateParent(int parentId) {
            // Only the key is set; ParentData stays null until assigned.
            Parent parent = new Parent();
            parent.ParentId = parentId;
            return parent;
        }
        private int _ParentId;
        
        /// <summary>
        /// There are no comments for Property ParentId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ParentId {
            get {
                return _ParentId;
            }
            // The changing and changed notifications bracket the assignment so the context's
            // change tracking records the old and new values.
            set {
                this.ReportPropertyChanging("ParentId");
                // ParentId is the entity key and is declared non-nullable in the model.
                this._ParentId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ParentId");
            }
        }
        private string _ParentData;
        
        /// <summary>
        /// There are no comments for Property ParentData in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute()]
        [DataMember()]
        public string ParentData {
            get {
                return _ParentData;
            }
            set {
                this.ReportPropertyChanging("ParentData");
                // The true argument allows null, matching the nullable ParentData column.
                this._ParentData = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ParentData");
            }
        }

        /// <summary>
        /// Relationship and role names here must match those used in the getter and setter below,
        /// or the collection cannot be resolved.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("IxraNo.Data", "FK_Sample_Parent", "Sample")]
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMember()]
        public EntityCollection<Sample> Sample {
            get {
                return ((IEntityWithRelationships)(this)).RelationshipManager.GetRelatedCollection<Sample>("IxraNo.Data.FK_Sample_Parent", "Sample");
            }
            set {
                // A null value is ignored, so the existing related collection is kept rather than
                // cleared.
                if ((value != null)) {
                    ((IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedCollection<Sample>("IxraNo.Data.FK_Sample_Parent", "Sample", value);
                }
            }
        }
    }
}
