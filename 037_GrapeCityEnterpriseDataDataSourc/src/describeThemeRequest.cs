namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="describeTheme", WrapperNamespace="urn:enterprise.soap.sforce.com")]
    public class describeThemeRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("sobjectType")]
        public string[] sobjectType;
        
        public describeThemeRequest() {
        }
        
        public describeThemeRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, string[] sobjectType) {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.sobjectType = sobjectType;
        }
    }
}
