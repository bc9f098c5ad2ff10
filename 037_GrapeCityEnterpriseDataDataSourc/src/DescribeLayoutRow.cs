namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeLayoutRow {
        
        private DescribeLayoutItem[] layoutItemsField;
        
        private int numItemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("layoutItems", Order=0)]
        public DescribeLayoutItem[] layoutItems {
            get {
                return this.layoutItemsField;
            }
            set {
                this.layoutItemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int numItems {
            get {
                return this.numItemsField;
            }
            set {
                this.numItemsField = value;
            }
        }
    }
}
