namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:enterprise.soap.sforce.com")]
    public partial class UserTerritoryDeleteHeader {
        private string transferToUserIdField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string transferToUserId {
            get {
                return this.transferToUserIdField;
            }
            set {
                this.transferToUserIdField = value;
            }
        }
    }
}
