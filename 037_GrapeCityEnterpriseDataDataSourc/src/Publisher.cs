#pragma warning disable 1591

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class Publisher : sObject {
        
        private string durableIdField;
        
        private QueryResult installedEntityDefinitionsField;
        
        private QueryResult installedFieldDefinitionsField;
        
        private System.Nullable<bool> isSalesforceField;
        
        private bool isSalesforceFieldSpecified;
        
        private System.Nullable<int> majorVersionField;
        
        private bool majorVersionFieldSpecified;
        
        private System.Nullable<int> minorVersionField;
        
        private bool minorVersionFieldSpecified;
        
        private string nameField;
        
        private string namespacePrefixField;
        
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
        public QueryResult InstalledEntityDefinitions {
            get {
                return this.installedEntityDefinitionsField;
            }
            set {
                this.installedEntityDefinitionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public QueryResult InstalledFieldDefinitions {
            get {
                return this.installedFieldDefinitionsField;
            }
            set {
                this.installedFieldDefinitionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<bool> IsSalesforce {
            get {
                return this.isSalesforceField;
            }
            set {
                this.isSalesforceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSalesforceSpecified {
            get {
                return this.isSalesforceFieldSpecified;
            }
            set {
                this.isSalesforceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<int> MajorVersion {
            get {
                return this.majorVersionField;
            }
            set {
                this.majorVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MajorVersionSpecified {
            get {
                return this.majorVersionFieldSpecified;
            }
            set {
                this.majorVersionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public System.Nullable<int> MinorVersion {
            get {
                return this.minorVersionField;
            }
            set {
                this.minorVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinorVersionSpecified {
            get {
                return this.minorVersionFieldSpecified;
            }
            set {
                this.minorVersionFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public string NamespacePrefix {
            get {
                return this.namespacePrefixField;
            }
            set {
                this.namespacePrefixField = value;
            }
        }
    }
}
