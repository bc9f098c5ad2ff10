namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class MergeResult {
        
        private Error[] errorsField;
        
        private string idField;
        
        private string[] mergedRecordIdsField;
        
        private bool successField;
        
        private string[] updatedRelatedIdsField;
        
        [System.Xml.Serialization.XmlElementAttribute("errors", Order=0)]
        public Error[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("mergedRecordIds", Order=2)]
        public string[] mergedRecordIds {
            get {
                return this.mergedRecordIdsField;
            }
            set {
                this.mergedRecordIdsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("updatedRelatedIds", Order=4)]
        public string[] updatedRelatedIds {
            get {
                return this.updatedRelatedIdsField;
            }
            set {
                this.updatedRelatedIdsField = value;
            }
        }
    }
}
