#pragma warning disable 1591

namespace IxraNo.Data {
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="IxraNo.Data", Name="Sample")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [System.Serializable()]
    public class Sample : EntityObject {

        /// <summary>
        /// Create a new Sample object.
        /// </summary>
        /// <param name="sampleId">Initial value of the SampleId property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static Sample CreateSample(int sampleId, string name) {
            Sample sample = new Sample();
            sample.SampleId = sampleId;
            sample.Name = name;
            return sample;
        }

        private int _SampleId;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int SampleId {
            get {
                return _SampleId;
            }
            set {
                this.ReportPropertyChanging("SampleId");
                this._SampleId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SampleId");
            }
        }

        private string _Name;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }

        private string _Data;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Data {
            get {
                return _Data;
            }
            set {
                this.ReportPropertyChanging("Data");
                this._Data = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Data");
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("IxraNo.Data", "FK_Sample_Parent", "Parent")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        [System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public Parent Parent {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Parent>("IxraNo.Data.FK_Sample_Parent", "Parent").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Parent>("IxraNo.Data.FK_Sample_Parent", "Parent").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Parent> ParentReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Parent>("IxraNo.Data.FK_Sample_Parent", "Parent");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Parent>("IxraNo.Data.FK_Sample_Parent", "Parent", value);
                }
            }
        }
    }
}

#pragma warning restore 1591
