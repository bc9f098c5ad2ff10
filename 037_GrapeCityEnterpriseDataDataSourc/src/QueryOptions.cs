namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:enterprise.soap.sforce.com")]
    public partial class QueryOptions {
        private int batchSizeField;

        private bool batchSizeFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int batchSize {
            get {
                return this.batchSizeField;
            }
            set {
                this.batchSizeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool batchSizeSpecified {
            get {
                return this.batchSizeFieldSpecified;
            }
            set {
                this.batchSizeFieldSpecified = value;
            }
        }
    }
}
