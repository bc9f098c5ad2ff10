namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeGlobalTheme {
        
        private DescribeGlobalResult globalField;
        
        private DescribeThemeItem[] themeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public DescribeGlobalResult global {
            get {
                return this.globalField;
            }
            set {
                this.globalField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("themeItems", IsNullable=false)]
        public DescribeThemeItem[] theme {
            get {
                return this.themeField;
            }
            set {
                this.themeField = value;
            }
        }
    }
}
