namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="retrieve", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class retrieveRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.QueryOptions QueryOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.MruHeader MruHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        public string fieldList;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=1)]
        public string sObjectType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute("ids")]
        public string[] ids;
        
        public retrieveRequest() {
        }
        
        public retrieveRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.QueryOptions QueryOptions, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.MruHeader MruHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PackageVersion[] PackageVersionHeader, string fieldList, string sObjectType, string[] ids) {
            this.SessionHeader = SessionHeader;
            this.QueryOptions = QueryOptions;
            this.MruHeader = MruHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.fieldList = fieldList;
            this.sObjectType = sObjectType;
            this.ids = ids;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="retrieveResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class retrieveResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result", IsNullable=true)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.sObject[] result;
        
        public retrieveResponse() {
        }
        
        public retrieveResponse(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.sObject[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProcessWorkitemRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ProcessSubmitRequest))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class ProcessRequest {
        
        private string commentsField;
        
        private string[] nextApproverIdsField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("nextApproverIds", IsNullable=true, Order=1)]
        public string[] nextApproverIds {
            get {
                return this.nextApproverIdsField;
            }
            set {
                this.nextApproverIdsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class ProcessWorkitemRequest : ProcessRequest {
        
        private string actionField;
        
        private string workitemIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string workitemId {
            get {
                return this.workitemIdField;
            }
            set {
                this.workitemIdField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class ProcessSubmitRequest : ProcessRequest {
        
        private string objectIdField;
        
        private string submitterIdField;
        
        private string processDefinitionNameOrIdField;
        
        private System.Nullable<bool> skipEntryCriteriaField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string objectId {
            get {
                return this.objectIdField;
            }
            set {
                this.objectIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string submitterId {
            get {
                return this.submitterIdField;
            }
            set {
                this.submitterIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string processDefinitionNameOrId {
            get {
                return this.processDefinitionNameOrIdField;
            }
            set {
                this.processDefinitionNameOrIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<bool> skipEntryCriteria {
            get {
                return this.skipEntryCriteriaField;
            }
            set {
                this.skipEntryCriteriaField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class ProcessResult {
        
        private string[] actorIdsField;
        
        private string entityIdField;
        
        private Error[] errorsField;
        
        private string instanceIdField;
        
        private string instanceStatusField;
        
        private string[] newWorkitemIdsField;
        
        private bool successField;
        
        [System.Xml.Serialization.XmlElementAttribute("actorIds", Order=0)]
        public string[] actorIds {
            get {
                return this.actorIdsField;
            }
            set {
                this.actorIdsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string entityId {
            get {
                return this.entityIdField;
            }
            set {
                this.entityIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("errors", Order=2)]
        public Error[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string instanceId {
            get {
                return this.instanceIdField;
            }
            set {
                this.instanceIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string instanceStatus {
            get {
                return this.instanceStatusField;
            }
            set {
                this.instanceStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("newWorkitemIds", IsNullable=true, Order=5)]
        public string[] newWorkitemIds {
            get {
                return this.newWorkitemIdsField;
            }
            set {
                this.newWorkitemIdsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="process", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class processRequest1 {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllowFieldTruncationHeader AllowFieldTruncationHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DisableFeedTrackingHeader DisableFeedTrackingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.StreamingEnabledHeader StreamingEnabledHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DuplicateRuleHeader DuplicateRuleHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingHeader DebuggingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("actions")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.ProcessRequest[] actions;
        
        public processRequest1() {
        }
        
        public processRequest1(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllowFieldTruncationHeader AllowFieldTruncationHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DisableFeedTrackingHeader DisableFeedTrackingHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.StreamingEnabledHeader StreamingEnabledHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DuplicateRuleHeader DuplicateRuleHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingHeader DebuggingHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PackageVersion[] PackageVersionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.ProcessRequest[] actions) {
            this.SessionHeader = SessionHeader;
            this.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            this.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            this.StreamingEnabledHeader = StreamingEnabledHeader;
            this.DuplicateRuleHeader = DuplicateRuleHeader;
            this.LocaleOptions = LocaleOptions;
            this.DebuggingHeader = DebuggingHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.actions = actions;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="processResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class processResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingInfo DebuggingInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.ProcessResult[] result;
        
        public processResponse() {
        }
        
        public processResponse(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingInfo DebuggingInfo, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.ProcessResult[] result) {
            this.DebuggingInfo = DebuggingInfo;
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class LeadConvert {
        
        private string accountIdField;
        
        private string contactIdField;
        
        private string convertedStatusField;
        
        private bool doNotCreateOpportunityField;
        
        private string leadIdField;
        
        private string opportunityIdField;
        
        private string opportunityNameField;
        
        private bool overwriteLeadSourceField;
        
        private string ownerIdField;
        
        private bool sendNotificationEmailField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string accountId {
            get {
                return this.accountIdField;
            }
            set {
                this.accountIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string contactId {
            get {
                return this.contactIdField;
            }
            set {
                this.contactIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string convertedStatus {
            get {
                return this.convertedStatusField;
            }
            set {
                this.convertedStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool doNotCreateOpportunity {
            get {
                return this.doNotCreateOpportunityField;
            }
            set {
                this.doNotCreateOpportunityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string leadId {
            get {
                return this.leadIdField;
            }
            set {
                this.leadIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string opportunityId {
            get {
                return this.opportunityIdField;
            }
            set {
                this.opportunityIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string opportunityName {
            get {
                return this.opportunityNameField;
            }
            set {
                this.opportunityNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool overwriteLeadSource {
            get {
                return this.overwriteLeadSourceField;
            }
            set {
                this.overwriteLeadSourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public string ownerId {
            get {
                return this.ownerIdField;
            }
            set {
                this.ownerIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool sendNotificationEmail {
            get {
                return this.sendNotificationEmailField;
            }
            set {
                this.sendNotificationEmailField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class LeadConvertResult {
        
        private string accountIdField;
        
        private string contactIdField;
        
        private Error[] errorsField;
        
        private string leadIdField;
        
        private string opportunityIdField;
        
        private bool successField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string accountId {
            get {
                return this.accountIdField;
            }
            set {
                this.accountIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string contactId {
            get {
                return this.contactIdField;
            }
            set {
                this.contactIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("errors", Order=2)]
        public Error[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string leadId {
            get {
                return this.leadIdField;
            }
            set {
                this.leadIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string opportunityId {
            get {
                return this.opportunityIdField;
            }
            set {
                this.opportunityIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="convertLead", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class convertLeadRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllowFieldTruncationHeader AllowFieldTruncationHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DisableFeedTrackingHeader DisableFeedTrackingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.StreamingEnabledHeader StreamingEnabledHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DuplicateRuleHeader DuplicateRuleHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingHeader DebuggingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("leadConverts")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LeadConvert[] leadConverts;
        
        public convertLeadRequest() {
        }
        
        public convertLeadRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllowFieldTruncationHeader AllowFieldTruncationHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DisableFeedTrackingHeader DisableFeedTrackingHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.StreamingEnabledHeader StreamingEnabledHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DuplicateRuleHeader DuplicateRuleHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingHeader DebuggingHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PackageVersion[] PackageVersionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LeadConvert[] leadConverts) {
            this.SessionHeader = SessionHeader;
            this.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            this.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            this.StreamingEnabledHeader = StreamingEnabledHeader;
            this.DuplicateRuleHeader = DuplicateRuleHeader;
            this.LocaleOptions = LocaleOptions;
            this.DebuggingHeader = DebuggingHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.leadConverts = leadConverts;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="convertLeadResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class convertLeadResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingInfo DebuggingInfo;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LeadConvertResult[] result;
        
        public convertLeadResponse() {
        }
        
        public convertLeadResponse(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingInfo DebuggingInfo, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LeadConvertResult[] result) {
            this.DebuggingInfo = DebuggingInfo;
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="logout", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class logoutRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        public logoutRequest() {
        }
        
        public logoutRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader) {
            this.SessionHeader = SessionHeader;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="logoutResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class logoutResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader;
        
        public logoutResponse() {
        }
        
        public logoutResponse(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader) {
            this.LimitInfoHeader = LimitInfoHeader;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class InvalidateSessionsResult {
        
        private Error[] errorsField;
        
        private bool successField;
        
        [System.Xml.Serialization.XmlElementAttribute("errors", Order=0)]
        public Error[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="invalidateSessions", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class invalidateSessionsRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("sessionIds")]
        public string[] sessionIds;
        
        public invalidateSessionsRequest() {
        }
        
        public invalidateSessionsRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, string[] sessionIds) {
            this.SessionHeader = SessionHeader;
            this.sessionIds = sessionIds;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="invalidateSessionsResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class invalidateSessionsResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.InvalidateSessionsResult[] result;
        
        public invalidateSessionsResponse() {
        }
        
        public invalidateSessionsResponse(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.InvalidateSessionsResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class GetDeletedResult {
        
        private DeletedRecord[] deletedRecordsField;
        
        private System.DateTime earliestDateAvailableField;
        
        private System.DateTime latestDateCoveredField;
        
        [System.Xml.Serialization.XmlElementAttribute("deletedRecords", Order=0)]
        public DeletedRecord[] deletedRecords {
            get {
                return this.deletedRecordsField;
            }
            set {
                this.deletedRecordsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime earliestDateAvailable {
            get {
                return this.earliestDateAvailableField;
            }
            set {
                this.earliestDateAvailableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public System.DateTime latestDateCovered {
            get {
                return this.latestDateCoveredField;
            }
            set {
                this.latestDateCoveredField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public partial class DeletedRecord {
        
        private System.DateTime deletedDateField;
        
        private string idField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime deletedDate {
            get {
                return this.deletedDateField;
            }
            set {
                this.deletedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getDeleted", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class getDeletedRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        public string sObjectType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=1)]
        public System.DateTime startDate;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=2)]
        public System.DateTime endDate;
        
        public getDeletedRequest() {
        }
        
        public getDeletedRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, string sObjectType, System.DateTime startDate, System.DateTime endDate) {
            this.SessionHeader = SessionHeader;
            this.sObjectType = sObjectType;
            this.startDate = startDate;
            this.endDate = endDate;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="getDeletedResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public partial class getDeletedResponse {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.GetDeletedResult result;
        
        public getDeletedResponse() {
        }
        
        public getDeletedResponse(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.GetDeletedResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
}
