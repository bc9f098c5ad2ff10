namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeLayoutResult {
        
        private DescribeLayout[] layoutsField;
        
        private RecordTypeMapping[] recordTypeMappingsField;
        
        private bool recordTypeSelectorRequiredField;
        
        [System.Xml.Serialization.XmlElementAttribute("layouts", Order=0)]
        public DescribeLayout[] layouts {
            get {
                return this.layoutsField;
            }
            set {
                this.layoutsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("recordTypeMappings", Order=1)]
        public RecordTypeMapping[] recordTypeMappings {
            get {
                return this.recordTypeMappingsField;
            }
            set {
                this.recordTypeMappingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool recordTypeSelectorRequired {
            get {
                return this.recordTypeSelectorRequiredField;
            }
            set {
                this.recordTypeSelectorRequiredField = value;
            }
        }
    }
}
