namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="renderStoredEmailTemplateResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class renderStoredEmailTemplateResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.RenderStoredEmailTemplateResult result;
        
        public renderStoredEmailTemplateResponse() {
        }
        
        public renderStoredEmailTemplateResponse(LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.RenderStoredEmailTemplateResult result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class PerformQuickActionRequest {
        
        private string contextIdField;
        
        private string quickActionNameField;
        
        private sObject[] recordsField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string contextId {
            get {
                return this.contextIdField;
            }
            set {
                this.contextIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string quickActionName {
            get {
                return this.quickActionNameField;
            }
            set {
                this.quickActionNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("records", IsNullable=true, Order=2)]
        public sObject[] records {
            get {
                return this.recordsField;
            }
            set {
                this.recordsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class PerformQuickActionResult {
        
        private string contextIdField;
        
        private bool createdField;
        
        private GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.Error[] errorsField;
        
        private string[] feedItemIdsField;
        
        private string[] idsField;
        
        private bool successField;
        
        private string successMessageField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string contextId {
            get {
                return this.contextIdField;
            }
            set {
                this.contextIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool created {
            get {
                return this.createdField;
            }
            set {
                this.createdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("errors", Order=2)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.Error[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("feedItemIds", IsNullable=true, Order=3)]
        public string[] feedItemIds {
            get {
                return this.feedItemIdsField;
            }
            set {
                this.feedItemIdsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ids", IsNullable=true, Order=4)]
        public string[] ids {
            get {
                return this.idsField;
            }
            set {
                this.idsField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string successMessage {
            get {
                return this.successMessageField;
            }
            set {
                this.successMessageField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="performQuickActions", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class performQuickActionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AssignmentRuleHeader AssignmentRuleHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.MruHeader MruHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllowFieldTruncationHeader AllowFieldTruncationHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DisableFeedTrackingHeader DisableFeedTrackingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.StreamingEnabledHeader StreamingEnabledHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllOrNoneHeader AllOrNoneHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DuplicateRuleHeader DuplicateRuleHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingHeader DebuggingHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.EmailHeader EmailHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("options")]
        public OwnerChangeOption[] OwnerChangeOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("quickActions")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PerformQuickActionRequest[] quickActions;
        
        public performQuickActionsRequest() {
        }
        
        public performQuickActionsRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AssignmentRuleHeader AssignmentRuleHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.MruHeader MruHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllowFieldTruncationHeader AllowFieldTruncationHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DisableFeedTrackingHeader DisableFeedTrackingHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.StreamingEnabledHeader StreamingEnabledHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.AllOrNoneHeader AllOrNoneHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DuplicateRuleHeader DuplicateRuleHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DebuggingHeader DebuggingHeader, PackageVersion[] PackageVersionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.EmailHeader EmailHeader, OwnerChangeOption[] OwnerChangeOptions, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PerformQuickActionRequest[] quickActions) {
            this.SessionHeader = SessionHeader;
            this.AssignmentRuleHeader = AssignmentRuleHeader;
            this.MruHeader = MruHeader;
            this.AllowFieldTruncationHeader = AllowFieldTruncationHeader;
            this.DisableFeedTrackingHeader = DisableFeedTrackingHeader;
            this.StreamingEnabledHeader = StreamingEnabledHeader;
            this.AllOrNoneHeader = AllOrNoneHeader;
            this.DuplicateRuleHeader = DuplicateRuleHeader;
            this.LocaleOptions = LocaleOptions;
            this.DebuggingHeader = DebuggingHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.EmailHeader = EmailHeader;
            this.OwnerChangeOptions = OwnerChangeOptions;
            this.quickActions = quickActions;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="performQuickActionsResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class performQuickActionsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PerformQuickActionResult[] result;
        
        public performQuickActionsResponse() {
        }
        
        public performQuickActionsResponse(LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.PerformQuickActionResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeQuickActionResult {
        
        private ShareAccessLevel? accessLevelRequiredField;
        
        private string actionEnumOrIdField;
        
        private string canvasApplicationIdField;
        
        private string canvasApplicationNameField;
        
        private DescribeColor[] colorsField;
        
        private string contextSobjectTypeField;
        
        private DescribeQuickActionDefaultValue[] defaultValuesField;
        
        private int? heightField;
        
        private string iconNameField;
        
        private string iconUrlField;
        
        private DescribeIcon[] iconsField;
        
        private string labelField;
        
        private DescribeLayoutSection layoutField;
        
        private string lightningComponentBundleIdField;
        
        private string lightningComponentBundleNameField;
        
        private string lightningComponentQualifiedNameField;
        
        private string miniIconUrlField;
        
        private string nameField;
        
        private bool showQuickActionLcHeaderField;
        
        private bool showQuickActionVfHeaderField;
        
        private string targetParentFieldField;
        
        private string targetRecordTypeIdField;
        
        private string targetSobjectTypeField;
        
        private string typeField;
        
        private string visualforcePageNameField;
        
        private string visualforcePageUrlField;
        
        private int? widthField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public ShareAccessLevel? accessLevelRequired {
            get {
                return this.accessLevelRequiredField;
            }
            set {
                this.accessLevelRequiredField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string actionEnumOrId {
            get {
                return this.actionEnumOrIdField;
            }
            set {
                this.actionEnumOrIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string canvasApplicationId {
            get {
                return this.canvasApplicationIdField;
            }
            set {
                this.canvasApplicationIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string canvasApplicationName {
            get {
                return this.canvasApplicationNameField;
            }
            set {
                this.canvasApplicationNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("colors", Order=4)]
        public DescribeColor[] colors {
            get {
                return this.colorsField;
            }
            set {
                this.colorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string contextSobjectType {
            get {
                return this.contextSobjectTypeField;
            }
            set {
                this.contextSobjectTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("defaultValues", IsNullable=true, Order=6)]
        public DescribeQuickActionDefaultValue[] defaultValues {
            get {
                return this.defaultValuesField;
            }
            set {
                this.defaultValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public int? height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public string iconName {
            get {
                return this.iconNameField;
            }
            set {
                this.iconNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public string iconUrl {
            get {
                return this.iconUrlField;
            }
            set {
                this.iconUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("icons", Order=10)]
        public DescribeIcon[] icons {
            get {
                return this.iconsField;
            }
            set {
                this.iconsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public DescribeLayoutSection layout {
            get {
                return this.layoutField;
            }
            set {
                this.layoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public string lightningComponentBundleId {
            get {
                return this.lightningComponentBundleIdField;
            }
            set {
                this.lightningComponentBundleIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public string lightningComponentBundleName {
            get {
                return this.lightningComponentBundleNameField;
            }
            set {
                this.lightningComponentBundleNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public string lightningComponentQualifiedName {
            get {
                return this.lightningComponentQualifiedNameField;
            }
            set {
                this.lightningComponentQualifiedNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
        public string miniIconUrl {
            get {
                return this.miniIconUrlField;
            }
            set {
                this.miniIconUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool showQuickActionLcHeader {
            get {
                return this.showQuickActionLcHeaderField;
            }
            set {
                this.showQuickActionLcHeaderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public bool showQuickActionVfHeader {
            get {
                return this.showQuickActionVfHeaderField;
            }
            set {
                this.showQuickActionVfHeaderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=20)]
        public string targetParentField {
            get {
                return this.targetParentFieldField;
            }
            set {
                this.targetParentFieldField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public string targetRecordTypeId {
            get {
                return this.targetRecordTypeIdField;
            }
            set {
                this.targetRecordTypeIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public string targetSobjectType {
            get {
                return this.targetSobjectTypeField;
            }
            set {
                this.targetSobjectTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=24)]
        public string visualforcePageName {
            get {
                return this.visualforcePageNameField;
            }
            set {
                this.visualforcePageNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public string visualforcePageUrl {
            get {
                return this.visualforcePageUrlField;
            }
            set {
                this.visualforcePageUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=26)]
        public int? width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeQuickActionDefaultValue {
        
        private string defaultValueField;
        
        private string fieldField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public string defaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string @field {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeQuickActions", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class describeQuickActionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("quickActions")]
        public string[] quickActions;
        
        public describeQuickActionsRequest() {
        }
        
        public describeQuickActionsRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions, string[] quickActions) {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.quickActions = quickActions;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeQuickActionsResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class describeQuickActionsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DescribeQuickActionResult[] result;
        
        public describeQuickActionsResponse() {
        }
        
        public describeQuickActionsResponse(LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DescribeQuickActionResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeAvailableQuickActionResult {
        
        private string actionEnumOrIdField;
        
        private string labelField;
        
        private string nameField;
        
        private string typeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string actionEnumOrId {
            get {
                return this.actionEnumOrIdField;
            }
            set {
                this.actionEnumOrIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeAvailableQuickActions", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class describeAvailableQuickActionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string contextType;
        
        public describeAvailableQuickActionsRequest() {
        }
        
        public describeAvailableQuickActionsRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions, string contextType) {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.contextType = contextType;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeAvailableQuickActionsResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class describeAvailableQuickActionsResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DescribeAvailableQuickActionResult[] result;
        
        public describeAvailableQuickActionsResponse() {
        }
        
        public describeAvailableQuickActionsResponse(LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.DescribeAvailableQuickActionResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class QuickActionTemplateResult {
        
        private sObject defaultValueFormulasField;
        
        private sObject defaultValuesField;
        
        private GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.Error[] errorsField;
        
        private bool successField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public sObject defaultValueFormulas {
            get {
                return this.defaultValueFormulasField;
            }
            set {
                this.defaultValueFormulasField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public sObject defaultValues {
            get {
                return this.defaultValuesField;
            }
            set {
                this.defaultValuesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("errors", Order=2)]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.Error[] errors {
            get {
                return this.errorsField;
            }
            set {
                this.errorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool success {
            get {
                return this.successField;
            }
            set {
                this.successField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="retrieveQuickActionTemplates", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class retrieveQuickActionTemplatesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("quickActionNames")]
        public string[] quickActionNames;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string contextId;
        
        public retrieveQuickActionTemplatesRequest() {
        }
        
        public retrieveQuickActionTemplatesRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.LocaleOptions LocaleOptions, string[] quickActionNames, string contextId) {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.quickActionNames = quickActionNames;
            this.contextId = contextId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="retrieveQuickActionTemplatesResponse", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class retrieveQuickActionTemplatesResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("limitInfo", IsNullable=false)]
        public LimitInfo[] LimitInfoHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.QuickActionTemplateResult[] result;
        
        public retrieveQuickActionTemplatesResponse() {
        }
        
        public retrieveQuickActionTemplatesResponse(LimitInfo[] LimitInfoHeader, GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.QuickActionTemplateResult[] result) {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeVisualForceResult {
        
        private string domainField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="describeVisualForce", WrapperNamespace="urn:enterprise.soap.sforce.com", IsWrapped=true)]
    public class describeVisualForceRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        public GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItemAttribute("packageVersions", IsNullable=false)]
        public PackageVersion[] PackageVersionHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=0)]
        public bool includeAllDetails;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:enterprise.soap.sforce.com", Order=1)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string namespacePrefix;
        
        public describeVisualForceRequest() {
        }
        
        public describeVisualForceRequest(GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference.SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, bool includeAllDetails, string namespacePrefix) {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.includeAllDetails = includeAllDetails;
            this.namespacePrefix = namespacePrefix;
        }
    }
}
