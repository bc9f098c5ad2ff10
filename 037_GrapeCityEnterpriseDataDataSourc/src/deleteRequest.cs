namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="delete", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class deleteRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public PackageVersion[] PackageVersionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public UserTerritoryDeleteHeader UserTerritoryDeleteHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public EmailHeader EmailHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public AllowFieldTruncationHeader AllowFieldTruncationHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public DisableFeedTrackingHeader DisableFeedTrackingHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public StreamingEnabledHeader StreamingEnabledHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public AllOrNoneHeader AllOrNoneHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public DuplicateRuleHeader DuplicateRuleHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public LocaleOptions LocaleOptions;

        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public DebuggingHeader DebuggingHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("ids")]
        public string[] ids;

        public deleteRequest() {
        }

        public deleteRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, UserTerritoryDeleteHeader UserTerritoryDeleteHeader, EmailHeader EmailHeader, AllowFieldTruncationHeader AllowFieldTruncationHeader, DisableFeedTrackingHeader DisableFeedTrackingHeader, StreamingEnabledHeader StreamingEnabledHeader, AllOrNoneHeader AllOrNoneHeader, DuplicateRuleHeader DuplicateRuleHeader, LocaleOptions LocaleOptions, DebuggingHeader DebuggingHeader, string[] ids) {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.UserTerritoryDeleteHeader = UserTerritoryDeleteHeader;
            this.EmailHeader = EmailHeader;
            this.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            this.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            this.StreamingEnabledHeader = StreamingEnabledHeader;
            this.AllOrNoneHeader = AllOrNoneHeader;
            this.DuplicateRuleHeader = DuplicateRuleHeader;
            this.LocaleOptions = LocaleOptions;
            this.DebuggingHeader = DebuggingHeader;
            this.ids = ids;
        }
    }
}
