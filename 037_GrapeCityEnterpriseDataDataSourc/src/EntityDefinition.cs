namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class EntityDefinition : sObject {
        
        private QueryResult childRelationshipsField;
        
        private string defaultCompactLayoutIdField;
        
        private string detailUrlField;
        
        private string developerNameField;
        
        private string durableIdField;
        
        private string editDefinitionUrlField;
        
        private string editUrlField;
        
        private string externalSharingModelField;
        
        private QueryResult fieldsField;
        
        private System.Nullable<bool> hasSubtypesField;
        
        private bool hasSubtypesFieldSpecified;
        
        private string helpSettingPageNameField;
        
        private string helpSettingPageUrlField;
        
        private string internalSharingModelField;
        
        private System.Nullable<bool> isApexTriggerableField;
        
        private bool isApexTriggerableFieldSpecified;
        
        private System.Nullable<bool> isCompactLayoutableField;
        
        private bool isCompactLayoutableFieldSpecified;
        
        private System.Nullable<bool> isCustomSettingField;
        
        private bool isCustomSettingFieldSpecified;
        
        private System.Nullable<bool> isCustomizableField;
        
        private bool isCustomizableFieldSpecified;
        
        private System.Nullable<bool> isDeprecatedAndHiddenField;
        
        private bool isDeprecatedAndHiddenFieldSpecified;
        
        private System.Nullable<bool> isEverCreatableField;
        
        private bool isEverCreatableFieldSpecified;
        
        private System.Nullable<bool> isEverDeletableField;
        
        private bool isEverDeletableFieldSpecified;
        
        private System.Nullable<bool> isEverUpdatableField;
        
        private bool isEverUpdatableFieldSpecified;
        
        private System.Nullable<bool> isFeedEnabledField;
        
        private bool isFeedEnabledFieldSpecified;
        
        private System.Nullable<bool> isIdEnabledField;
        
        private bool isIdEnabledFieldSpecified;
        
        private System.Nullable<bool> isLayoutableField;
        
        private bool isLayoutableFieldSpecified;
        
        private System.Nullable<bool> isMruEnabledField;
        
        private bool isMruEnabledFieldSpecified;
        
        private System.Nullable<bool> isProcessEnabledField;
        
        private bool isProcessEnabledFieldSpecified;
        
        private System.Nullable<bool> isQueryableField;
        
        private bool isQueryableFieldSpecified;
        
        private System.Nullable<bool> isReplicateableField;
        
        private bool isReplicateableFieldSpecified;
        
        private System.Nullable<bool> isRetrieveableField;
        
        private bool isRetrieveableFieldSpecified;
        
        private System.Nullable<bool> isSearchLayoutableField;
        
        private bool isSearchLayoutableFieldSpecified;
        
        private System.Nullable<bool> isSearchableField;
        
        private bool isSearchableFieldSpecified;
        
        private System.Nullable<bool> isSubtypeField;
        
        private bool isSubtypeFieldSpecified;
        
        private System.Nullable<bool> isTriggerableField;
        
        private bool isTriggerableFieldSpecified;
        
        private System.Nullable<bool> isWorkflowEnabledField;
        
        private bool isWorkflowEnabledFieldSpecified;
        
        private string keyPrefixField;
        
        private string labelField;
        
        private User lastModifiedByField;
        
        private string lastModifiedByIdField;
        
        private System.Nullable<System.DateTime> lastModifiedDateField;
        
        private bool lastModifiedDateFieldSpecified;
        
        private string masterLabelField;
        
        private string namespacePrefixField;
        
        private string newUrlField;
        
        private QueryResult ownerChangeOptionsField;
        
        private QueryResult particlesField;
        
        private string pluralLabelField;
        
        private Publisher publisherField;
        
        private string publisherIdField;
        
        private string qualifiedApiNameField;
        
        private RecordTypeInfo[] recordTypesSupportedField;
        
        private QueryResult relationshipDomainsField;
        
        private UserEntityAccess runningUserEntityAccessField;
        
        private string runningUserEntityAccessIdField;
        
        private QueryResult searchLayoutsField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public QueryResult ChildRelationships {
            get {
                return this.childRelationshipsField;
            }
            set {
                this.childRelationshipsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public string DefaultCompactLayoutId {
            get {
                return this.defaultCompactLayoutIdField;
            }
            set {
                this.defaultCompactLayoutIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string DetailUrl {
            get {
                return this.detailUrlField;
            }
            set {
                this.detailUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public string DeveloperName {
            get {
                return this.developerNameField;
            }
            set {
                this.developerNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string DurableId {
            get {
                return this.durableIdField;
            }
            set {
                this.durableIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string EditDefinitionUrl {
            get {
                return this.editDefinitionUrlField;
            }
            set {
                this.editDefinitionUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string EditUrl {
            get {
                return this.editUrlField;
            }
            set {
                this.editUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public string ExternalSharingModel {
            get {
                return this.externalSharingModelField;
            }
            set {
                this.externalSharingModelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=8)]
        public QueryResult Fields {
            get {
                return this.fieldsField;
            }
            set {
                this.fieldsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=9)]
        public System.Nullable<bool> HasSubtypes {
            get {
                return this.hasSubtypesField;
            }
            set {
                this.hasSubtypesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasSubtypesSpecified {
            get {
                return this.hasSubtypesFieldSpecified;
            }
            set {
                this.hasSubtypesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=10)]
        public string HelpSettingPageName {
            get {
                return this.helpSettingPageNameField;
            }
            set {
                this.helpSettingPageNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=11)]
        public string HelpSettingPageUrl {
            get {
                return this.helpSettingPageUrlField;
            }
            set {
                this.helpSettingPageUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=12)]
        public string InternalSharingModel {
            get {
                return this.internalSharingModelField;
            }
            set {
                this.internalSharingModelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=13)]
        public System.Nullable<bool> IsApexTriggerable {
            get {
                return this.isApexTriggerableField;
            }
            set {
                this.isApexTriggerableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsApexTriggerableSpecified {
            get {
                return this.isApexTriggerableFieldSpecified;
            }
            set {
                this.isApexTriggerableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public System.Nullable<bool> IsCompactLayoutable {
            get {
                return this.isCompactLayoutableField;
            }
            set {
                this.isCompactLayoutableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCompactLayoutableSpecified {
            get {
                return this.isCompactLayoutableFieldSpecified;
            }
            set {
                this.isCompactLayoutableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=15)]
        public System.Nullable<bool> IsCustomSetting {
            get {
                return this.isCustomSettingField;
            }
            set {
                this.isCustomSettingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCustomSettingSpecified {
            get {
                return this.isCustomSettingFieldSpecified;
            }
            set {
                this.isCustomSettingFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=16)]
        public System.Nullable<bool> IsCustomizable {
            get {
                return this.isCustomizableField;
            }
            set {
                this.isCustomizableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCustomizableSpecified {
            get {
                return this.isCustomizableFieldSpecified;
            }
            set {
                this.isCustomizableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=17)]
        public System.Nullable<bool> IsDeprecatedAndHidden {
            get {
                return this.isDeprecatedAndHiddenField;
            }
            set {
                this.isDeprecatedAndHiddenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsDeprecatedAndHiddenSpecified {
            get {
                return this.isDeprecatedAndHiddenFieldSpecified;
            }
            set {
                this.isDeprecatedAndHiddenFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=18)]
        public System.Nullable<bool> IsEverCreatable {
            get {
                return this.isEverCreatableField;
            }
            set {
                this.isEverCreatableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsEverCreatableSpecified {
            get {
                return this.isEverCreatableFieldSpecified;
            }
            set {
                this.isEverCreatableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=19)]
        public System.Nullable<bool> IsEverDeletable {
            get {
                return this.isEverDeletableField;
            }
            set {
                this.isEverDeletableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsEverDeletableSpecified {
            get {
                return this.isEverDeletableFieldSpecified;
            }
            set {
                this.isEverDeletableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=20)]
        public System.Nullable<bool> IsEverUpdatable {
            get {
                return this.isEverUpdatableField;
            }
            set {
                this.isEverUpdatableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsEverUpdatableSpecified {
            get {
                return this.isEverUpdatableFieldSpecified;
            }
            set {
                this.isEverUpdatableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=21)]
        public System.Nullable<bool> IsFeedEnabled {
            get {
                return this.isFeedEnabledField;
            }
            set {
                this.isFeedEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsFeedEnabledSpecified {
            get {
                return this.isFeedEnabledFieldSpecified;
            }
            set {
                this.isFeedEnabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public System.Nullable<bool> IsIdEnabled {
            get {
                return this.isIdEnabledField;
            }
            set {
                this.isIdEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsIdEnabledSpecified {
            get {
                return this.isIdEnabledFieldSpecified;
            }
            set {
                this.isIdEnabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=23)]
        public System.Nullable<bool> IsLayoutable {
            get {
                return this.isLayoutableField;
            }
            set {
                this.isLayoutableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsLayoutableSpecified {
            get {
                return this.isLayoutableFieldSpecified;
            }
            set {
                this.isLayoutableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=24)]
        public System.Nullable<bool> IsMruEnabled {
            get {
                return this.isMruEnabledField;
            }
            set {
                this.isMruEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsMruEnabledSpecified {
            get {
                return this.isMruEnabledFieldSpecified;
            }
            set {
                this.isMruEnabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=25)]
        public System.Nullable<bool> IsProcessEnabled {
            get {
                return this.isProcessEnabledField;
            }
            set {
                this.isProcessEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsProcessEnabledSpecified {
            get {
                return this.isProcessEnabledFieldSpecified;
            }
            set {
                this.isProcessEnabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=26)]
        public System.Nullable<bool> IsQueryable {
            get {
                return this.isQueryableField;
            }
            set {
                this.isQueryableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsQueryableSpecified {
            get {
                return this.isQueryableFieldSpecified;
            }
            set {
                this.isQueryableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=27)]
        public System.Nullable<bool> IsReplicateable {
            get {
                return this.isReplicateableField;
            }
            set {
                this.isReplicateableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsReplicateableSpecified {
            get {
                return this.isReplicateableFieldSpecified;
            }
            set {
                this.isReplicateableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=28)]
        public System.Nullable<bool> IsRetrieveable {
            get {
                return this.isRetrieveableField;
            }
            set {
                this.isRetrieveableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsRetrieveableSpecified {
            get {
                return this.isRetrieveableFieldSpecified;
            }
            set {
                this.isRetrieveableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=29)]
        public System.Nullable<bool> IsSearchLayoutable {
            get {
                return this.isSearchLayoutableField;
            }
            set {
                this.isSearchLayoutableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSearchLayoutableSpecified {
            get {
                return this.isSearchLayoutableFieldSpecified;
            }
            set {
                this.isSearchLayoutableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=30)]
        public System.Nullable<bool> IsSearchable {
            get {
                return this.isSearchableField;
            }
            set {
                this.isSearchableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSearchableSpecified {
            get {
                return this.isSearchableFieldSpecified;
            }
            set {
                this.isSearchableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=31)]
        public System.Nullable<bool> IsSubtype {
            get {
                return this.isSubtypeField;
            }
            set {
                this.isSubtypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSubtypeSpecified {
            get {
                return this.isSubtypeFieldSpecified;
            }
            set {
                this.isSubtypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=32)]
        public System.Nullable<bool> IsTriggerable {
            get {
                return this.isTriggerableField;
            }
            set {
                this.isTriggerableField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsTriggerableSpecified {
            get {
                return this.isTriggerableFieldSpecified;
            }
            set {
                this.isTriggerableFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=33)]
        public System.Nullable<bool> IsWorkflowEnabled {
            get {
                return this.isWorkflowEnabledField;
            }
            set {
                this.isWorkflowEnabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsWorkflowEnabledSpecified {
            get {
                return this.isWorkflowEnabledFieldSpecified;
            }
            set {
                this.isWorkflowEnabledFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=34)]
        public string KeyPrefix {
            get {
                return this.keyPrefixField;
            }
            set {
                this.keyPrefixField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=35)]
        public string Label {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=36)]
        public User LastModifiedBy {
            get {
                return this.lastModifiedByField;
            }
            set {
                this.lastModifiedByField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=37)]
        public string LastModifiedById {
            get {
                return this.lastModifiedByIdField;
            }
            set {
                this.lastModifiedByIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=38)]
        public System.Nullable<System.DateTime> LastModifiedDate {
            get {
                return this.lastModifiedDateField;
            }
            set {
                this.lastModifiedDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastModifiedDateSpecified {
            get {
                return this.lastModifiedDateFieldSpecified;
            }
            set {
                this.lastModifiedDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=39)]
        public string MasterLabel {
            get {
                return this.masterLabelField;
            }
            set {
                this.masterLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=40)]
        public string NamespacePrefix {
            get {
                return this.namespacePrefixField;
            }
            set {
                this.namespacePrefixField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=41)]
        public string NewUrl {
            get {
                return this.newUrlField;
            }
            set {
                this.newUrlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=42)]
        public QueryResult OwnerChangeOptions {
            get {
                return this.ownerChangeOptionsField;
            }
            set {
                this.ownerChangeOptionsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=43)]
        public QueryResult Particles {
            get {
                return this.particlesField;
            }
            set {
                this.particlesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=44)]
        public string PluralLabel {
            get {
                return this.pluralLabelField;
            }
            set {
                this.pluralLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=45)]
        public Publisher Publisher {
            get {
                return this.publisherField;
            }
            set {
                this.publisherField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=46)]
        public string PublisherId {
            get {
                return this.publisherIdField;
            }
            set {
                this.publisherIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=47)]
        public string QualifiedApiName {
            get {
                return this.qualifiedApiNameField;
            }
            set {
                this.qualifiedApiNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true, Order=48)]
        [System.Xml.Serialization.XmlArrayItemAttribute("recordTypeInfos", Namespace="urn:enterprise.soap.sforce.com", IsNullable=false)]
        public RecordTypeInfo[] RecordTypesSupported {
            get {
                return this.recordTypesSupportedField;
            }
            set {
                this.recordTypesSupportedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=49)]
        public QueryResult RelationshipDomains {
            get {
                return this.relationshipDomainsField;
            }
            set {
                this.relationshipDomainsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=50)]
        public UserEntityAccess RunningUserEntityAccess {
            get {
                return this.runningUserEntityAccessField;
            }
            set {
                this.runningUserEntityAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=51)]
        public string RunningUserEntityAccessId {
            get {
                return this.runningUserEntityAccessIdField;
            }
            set {
                this.runningUserEntityAccessIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=52)]
        public QueryResult SearchLayouts {
            get {
                return this.searchLayoutsField;
            }
            set {
                this.searchLayoutsField = value;
            }
        }
    }
}
