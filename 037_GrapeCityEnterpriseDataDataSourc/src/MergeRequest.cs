namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class MergeRequest {
        
        private AdditionalInformationMap[] additionalInformationMapField;
        
        private sObject masterRecordField;
        
        private string[] recordToMergeIdsField;
        
        [System.Xml.Serialization.XmlElementAttribute("additionalInformationMap", Order=0)]
        public AdditionalInformationMap[] additionalInformationMap {
            get {
                return this.additionalInformationMapField;
            }
            set {
                this.additionalInformationMapField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public sObject masterRecord {
            get {
                return this.masterRecordField;
            }
            set {
                this.masterRecordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("recordToMergeIds", Order=2)]
        public string[] recordToMergeIds {
            get {
                return this.recordToMergeIdsField;
            }
            set {
                this.recordToMergeIdsField = value;
            }
        }
    }
}
