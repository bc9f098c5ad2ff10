#pragma warning disable 1591

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class SearchLayoutFieldsDisplayed {
        
        private bool applicableField;
        
        private SearchLayoutField[] fieldsField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool applicable {
            get {
                return this.applicableField;
            }
            set {
                this.applicableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("fields", Order=1)]
        public SearchLayoutField[] fields {
            get {
                return this.fieldsField;
            }
            set {
                this.fieldsField = value;
            }
        }
    }
}
