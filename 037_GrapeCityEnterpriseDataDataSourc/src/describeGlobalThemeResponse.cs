namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="describeGlobalThemeResponse", WrapperNamespace="urn:enterprise.soap.sforce.com")]
    public class describeGlobalThemeResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        public DescribeGlobalTheme result;
        
        public describeGlobalThemeResponse() {
        }
        
        public describeGlobalThemeResponse(LimitInfo[] LimitInfoHeader, DescribeGlobalTheme result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
}
