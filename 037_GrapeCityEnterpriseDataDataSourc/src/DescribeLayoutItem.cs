namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeLayoutItem {
        
        private bool editableForNewField;
        
        private bool editableForUpdateField;
        
        private string labelField;
        
        private DescribeLayoutComponent[] layoutComponentsField;
        
        private bool placeholderField;
        
        private bool requiredField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool editableForNew {
            get {
                return this.editableForNewField;
            }
            set {
                this.editableForNewField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool editableForUpdate {
            get {
                return this.editableForUpdateField;
            }
            set {
                this.editableForUpdateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("layoutComponents", Order=3)]
        public DescribeLayoutComponent[] layoutComponents {
            get {
                return this.layoutComponentsField;
            }
            set {
                this.layoutComponentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool placeholder {
            get {
                return this.placeholderField;
            }
            set {
                this.placeholderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool required {
            get {
                return this.requiredField;
            }
            set {
                this.requiredField = value;
            }
        }
    }
}
