#pragma warning disable 1591

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class UserEntityAccess : sObject {
        
        private string durableIdField;
        
        private EntityDefinition entityDefinitionField;
        
        private string entityDefinitionIdField;
        
        private System.Nullable<bool> isActivateableField;
        
        private bool isActivateableFieldSpecified;
        
        private System.Nullable<bool> isCreatableField;
        
        private bool isCreatableFieldSpecified;
        
        private System.Nullable<bool> isDeletableField;
        
        private bool isDeletableFieldSpecified;
        
        private System.Nullable<bool> isEditableField;
        
        private bool isEditableFieldSpecified;
        
        private System.Nullable<bool> isFlsUpdatableField;
        
        private bool isFlsUpdatableFieldSpecified;
        
        private System.Nullable<bool> isMergeableField;
        
        private bool isMergeableFieldSpecified;
        
        private System.Nullable<bool> isReadableField;
        
        private bool isReadableFieldSpecified;
        
        private System.Nullable<bool> isUndeletableField;
        
        private bool isUndeletableFieldSpecified;
        
        private System.Nullable<bool> isUpdatableField;
        
        private bool isUpdatableFieldSpecified;
        
        private User userField;
        
        private string userIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string DurableId {
            get {
                return this.durableIdField;
            }
            set {
                this.durableIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public EntityDefinition EntityDefinition {
            get {
                return this.entityDefinitionField;
            }
            set {
                this.entityDefinitionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string EntityDefinitionId {
            get {
                return this.entityDefinitionIdField;
            }
            set {
                this.entityDefinitionIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<bool> IsActivateable {
            get {
                return this.isActivateableField;
            }
            set {
                this.isActivateableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsActivateableSpecified {
            get {
                return this.isActivateableFieldSpecified;
            }
            set {
                this.isActivateableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<bool> IsCreatable {
            get {
                return this.isCreatableField;
            }
            set {
                this.isCreatableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCreatableSpecified {
            get {
                return this.isCreatableFieldSpecified;
            }
            set {
                this.isCreatableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public System.Nullable<bool> IsDeletable {
            get {
                return this.isDeletableField;
            }
            set {
                this.isDeletableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsDeletableSpecified {
            get {
                return this.isDeletableFieldSpecified;
            }
            set {
                this.isDeletableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public System.Nullable<bool> IsEditable {
            get {
                return this.isEditableField;
            }
            set {
                this.isEditableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsEditableSpecified {
            get {
                return this.isEditableFieldSpecified;
            }
            set {
                this.isEditableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public System.Nullable<bool> IsFlsUpdatable {
            get {
                return this.isFlsUpdatableField;
            }
            set {
                this.isFlsUpdatableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsFlsUpdatableSpecified {
            get {
                return this.isFlsUpdatableFieldSpecified;
            }
            set {
                this.isFlsUpdatableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public System.Nullable<bool> IsMergeable {
            get {
                return this.isMergeableField;
            }
            set {
                this.isMergeableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsMergeableSpecified {
            get {
                return this.isMergeableFieldSpecified;
            }
            set {
                this.isMergeableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public System.Nullable<bool> IsReadable {
            get {
                return this.isReadableField;
            }
            set {
                this.isReadableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsReadableSpecified {
            get {
                return this.isReadableFieldSpecified;
            }
            set {
                this.isReadableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public System.Nullable<bool> IsUndeletable {
            get {
                return this.isUndeletableField;
            }
            set {
                this.isUndeletableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsUndeletableSpecified {
            get {
                return this.isUndeletableFieldSpecified;
            }
            set {
                this.isUndeletableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public System.Nullable<bool> IsUpdatable {
            get {
                return this.isUpdatableField;
            }
            set {
                this.isUpdatableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsUpdatableSpecified {
            get {
                return this.isUpdatableFieldSpecified;
            }
            set {
                this.isUpdatableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public User User {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public string UserId {
            get {
                return this.userIdField;
            }
            set {
                this.userIdField = value;
            }
        }
    }
}
