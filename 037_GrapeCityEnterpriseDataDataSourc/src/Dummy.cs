namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference
{
    #region DescribeSObjectResult

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class DescribeSObjectResult
    {

        private ActionOverride[] actionOverridesField;

        private bool activateableField;

        private ChildRelationship[] childRelationshipsField;

        private bool compactLayoutableField;

        private bool createableField;

        private bool customField;

        private bool customSettingField;

        private bool deletableField;

        private bool deprecatedAndHiddenField;

        private bool feedEnabledField;

        private Field[] fieldsField;

        private bool hasSubtypesField;

        private bool idEnabledField;

        private bool isSubtypeField;

        private string keyPrefixField;

        private string labelField;

        private string labelPluralField;

        private bool layoutableField;

        private bool mergeableField;

        private bool mruEnabledField;

        private string nameField;

        private NamedLayoutInfo[] namedLayoutInfosField;

        private string networkScopeFieldNameField;

        private bool queryableField;

        private RecordTypeInfo[] recordTypeInfosField;

        private bool replicateableField;

        private bool retrieveableField;

        private bool searchLayoutableField;

        private bool searchLayoutableFieldSpecified;

        private bool searchableField;

        private ScopeInfo[] supportedScopesField;

        private bool triggerableField;

        private bool triggerableFieldSpecified;

        private bool undeletableField;

        private bool updateableField;

        private string urlDetailField;

        private string urlEditField;

        private string urlNewField;

        [System.Xml.Serialization.XmlElementAttribute("actionOverrides", IsNullable=true, Order=0)]
        public ActionOverride[] actionOverrides
        {
            get
            {
                return this.actionOverridesField;
            }
            set
            {
                this.actionOverridesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool activateable
        {
            get
            {
                return this.activateableField;
            }
            set
            {
                this.activateableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("childRelationships", Order=2)]
        public ChildRelationship[] childRelationships
        {
            get
            {
                return this.childRelationshipsField;
            }
            set
            {
                this.childRelationshipsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool compactLayoutable
        {
            get
            {
                return this.compactLayoutableField;
            }
            set
            {
                this.compactLayoutableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool createable
        {
            get
            {
                return this.createableField;
            }
            set
            {
                this.createableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool custom
        {
            get
            {
                return this.customField;
            }
            set
            {
                this.customField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool customSetting
        {
            get
            {
                return this.customSettingField;
            }
            set
            {
                this.customSettingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool deletable
        {
            get
            {
                return this.deletableField;
            }
            set
            {
                this.deletableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool deprecatedAndHidden
        {
            get
            {
                return this.deprecatedAndHiddenField;
            }
            set
            {
                this.deprecatedAndHiddenField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool feedEnabled
        {
            get
            {
                return this.feedEnabledField;
            }
            set
            {
                this.feedEnabledField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("fields", IsNullable=true, Order=10)]
        public Field[] fields
        {
            get
            {
                return this.fieldsField;
            }
            set
            {
                this.fieldsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public bool hasSubtypes
        {
            get
            {
                return this.hasSubtypesField;
            }
            set
            {
                this.hasSubtypesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public bool idEnabled
        {
            get
            {
                return this.idEnabledField;
            }
            set
            {
                this.idEnabledField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public bool isSubtype
        {
            get
            {
                return this.isSubtypeField;
            }
            set
            {
                this.isSubtypeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=14)]
        public string keyPrefix
        {
            get
            {
                return this.keyPrefixField;
            }
            set
            {
                this.keyPrefixField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string label
        {
            get
            {
                return this.labelField;
            }
            set
            {
                this.labelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string labelPlural
        {
            get
            {
                return this.labelPluralField;
            }
            set
            {
                this.labelPluralField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public bool layoutable
        {
            get
            {
                return this.layoutableField;
            }
            set
            {
                this.layoutableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool mergeable
        {
            get
            {
                return this.mergeableField;
            }
            set
            {
                this.mergeableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public bool mruEnabled
        {
            get
            {
                return this.mruEnabledField;
            }
            set
            {
                this.mruEnabledField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("namedLayoutInfos", Order=21)]
        public NamedLayoutInfo[] namedLayoutInfos
        {
            get
            {
                return this.namedLayoutInfosField;
            }
            set
            {
                this.namedLayoutInfosField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public string networkScopeFieldName
        {
            get
            {
                return this.networkScopeFieldNameField;
            }
            set
            {
                this.networkScopeFieldNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool queryable
        {
            get
            {
                return this.queryableField;
            }
            set
            {
                this.queryableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("recordTypeInfos", Order=24)]
        public RecordTypeInfo[] recordTypeInfos
        {
            get
            {
                return this.recordTypeInfosField;
            }
            set
            {
                this.recordTypeInfosField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public bool replicateable
        {
            get
            {
                return this.replicateableField;
            }
            set
            {
                this.replicateableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public bool retrieveable
        {
            get
            {
                return this.retrieveableField;
            }
            set
            {
                this.retrieveableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public bool searchLayoutable
        {
            get
            {
                return this.searchLayoutableField;
            }
            set
            {
                this.searchLayoutableField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool searchLayoutableSpecified
        {
            get
            {
                return this.searchLayoutableFieldSpecified;
            }
            set
            {
                this.searchLayoutableFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public bool searchable
        {
            get
            {
                return this.searchableField;
            }
            set
            {
                this.searchableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("supportedScopes", IsNullable=true, Order=29)]
        public ScopeInfo[] supportedScopes
        {
            get
            {
                return this.supportedScopesField;
            }
            set
            {
                this.supportedScopesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public bool triggerable
        {
            get
            {
                return this.triggerableField;
            }
            set
            {
                this.triggerableField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool triggerableSpecified
        {
            get
            {
                return this.triggerableFieldSpecified;
            }
            set
            {
                this.triggerableFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public bool undeletable
        {
            get
            {
                return this.undeletableField;
            }
            set
            {
                this.undeletableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public bool updateable
        {
            get
            {
                return this.updateableField;
            }
            set
            {
                this.updateableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=33)]
        public string urlDetail
        {
            get
            {
                return this.urlDetailField;
            }
            set
            {
                this.urlDetailField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=34)]
        public string urlEdit
        {
            get
            {
                return this.urlEditField;
            }
            set
            {
                this.urlEditField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=35)]
        public string urlNew
        {
            get
            {
                return this.urlNewField;
            }
            set
            {
                this.urlNewField = value;
            }
        }
    }

    #endregion

    #region ActionOverride

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class ActionOverride
    {
        private string formFactorField;
        private bool isAvailableInTouchField;
        private string nameField;
        private string pageIdField;
        private string urlField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string formFactor
        {
            get { return this.formFactorField; }
            set { this.formFactorField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool isAvailableInTouch
        {
            get { return this.isAvailableInTouchField; }
            set { this.isAvailableInTouchField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string pageId
        {
            get { return this.pageIdField; }
            set { this.pageIdField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public string url
        {
            get { return this.urlField; }
            set { this.urlField = value; }
        }
    }

    #endregion

    #region ChildRelationship

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class ChildRelationship
    {
        private bool cascadeDeleteField;

        private string childSObjectField;

        private bool deprecatedAndHiddenField;

        private string fieldField;

        private string[] junctionIdListNamesField;

        private string[] junctionReferenceToField;

        private string relationshipNameField;

        private bool restrictedDeleteField;

        private bool restrictedDeleteFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool cascadeDelete
        {
            get {
                return this.cascadeDeleteField;
            }
            set {
                this.cascadeDeleteField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string childSObject
        {
            get {
                return this.childSObjectField;
            }
            set {
                this.childSObjectField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool deprecatedAndHidden
        {
            get {
                return this.deprecatedAndHiddenField;
            }
            set {
                this.deprecatedAndHiddenField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string field
        {
            get {
                return this.fieldField;
            }
            set {
                this.fieldField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("junctionIdListNames", IsNullable=true, Order=4)]
        public string[] junctionIdListNames
        {
            get {
                return this.junctionIdListNamesField;
            }
            set {
                this.junctionIdListNamesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("junctionReferenceTo", IsNullable=true, Order=5)]
        public string[] junctionReferenceTo
        {
            get {
                return this.junctionReferenceToField;
            }
            set {
                this.junctionReferenceToField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string relationshipName
        {
            get {
                return this.relationshipNameField;
            }
            set {
                this.relationshipNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool restrictedDelete
        {
            get {
                return this.restrictedDeleteField;
            }
            set {
                this.restrictedDeleteField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool restrictedDeleteSpecified
        {
            get {
                return this.restrictedDeleteFieldSpecified;
            }
            set {
                this.restrictedDeleteFieldSpecified = value;
            }
        }
    }

    #endregion

    #region Field

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class Field
    {
        private bool aggregatableField;

        private bool autoNumberField;

        private int byteLengthField;

        private bool calculatedField;

        private string calculatedFormulaField;

        private bool cascadeDeleteField;

        private bool cascadeDeleteFieldSpecified;

        private bool caseSensitiveField;

        private string compoundFieldNameField;

        private string controllerNameField;

        private bool createableField;

        private bool customField;

        private object defaultValueField;

        private string defaultValueFormulaField;

        private bool defaultedOnCreateField;

        private bool dependentPicklistField;

        private bool dependentPicklistFieldSpecified;

        private bool deprecatedAndHiddenField;

        private int digitsField;

        private bool displayLocationInDecimalField;

        private bool displayLocationInDecimalFieldSpecified;

        private bool encryptedField;

        private bool encryptedFieldSpecified;

        private bool externalIdField;

        private bool externalIdFieldSpecified;

        private string extraTypeInfoField;

        private bool filterableField;

        private FilteredLookupInfo filteredLookupInfoField;

        private bool groupableField;

        private bool highScaleNumberField;

        private bool highScaleNumberFieldSpecified;

        private bool htmlFormattedField;

        private bool htmlFormattedFieldSpecified;

        private bool idLookupField;

        private string inlineHelpTextField;

        private string labelField;

        private int lengthField;

        private string maskField;

        private string maskTypeField;

        private string nameField1;

        private bool nameFieldField;

        private bool namePointingField;

        private bool namePointingFieldSpecified;

        private bool nillableField;

        private bool permissionableField;

        private PicklistEntry[] picklistValuesField;

        private bool polymorphicForeignKeyField;

        private int precisionField;

        private bool queryByDistanceField;

        private string referenceTargetFieldField;

        private string[] referenceToField;

        private string relationshipNameField;

        private int relationshipOrderField;

        private bool relationshipOrderFieldSpecified;

        private bool restrictedDeleteField;

        private bool restrictedDeleteFieldSpecified;

        private bool restrictedPicklistField;

        private int scaleField;

        private bool searchPrefilterableField;

        private soapType soapTypeField;

        private bool sortableField;

        private bool sortableFieldSpecified;

        private fieldType typeField;

        private bool uniqueField;

        private bool updateableField;

        private bool writeRequiresMasterReadField;

        private bool writeRequiresMasterReadFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool aggregatable
        {
            get { return this.aggregatableField; }
            set { this.aggregatableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool autoNumber
        {
            get { return this.autoNumberField; }
            set { this.autoNumberField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int byteLength
        {
            get { return this.byteLengthField; }
            set { this.byteLengthField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool calculated
        {
            get { return this.calculatedField; }
            set { this.calculatedField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string calculatedFormula
        {
            get { return this.calculatedFormulaField; }
            set { this.calculatedFormulaField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool cascadeDelete
        {
            get { return this.cascadeDeleteField; }
            set { this.cascadeDeleteField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cascadeDeleteSpecified
        {
            get { return this.cascadeDeleteFieldSpecified; }
            set { this.cascadeDeleteFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public bool caseSensitive
        {
            get { return this.caseSensitiveField; }
            set { this.caseSensitiveField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string compoundFieldName
        {
            get { return this.compoundFieldNameField; }
            set { this.compoundFieldNameField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string controllerName
        {
            get { return this.controllerNameField; }
            set { this.controllerNameField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public bool createable
        {
            get { return this.createableField; }
            set { this.createableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public bool custom
        {
            get { return this.customField; }
            set { this.customField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public object defaultValue
        {
            get { return this.defaultValueField; }
            set { this.defaultValueField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string defaultValueFormula
        {
            get { return this.defaultValueFormulaField; }
            set { this.defaultValueFormulaField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public bool defaultedOnCreate
        {
            get { return this.defaultedOnCreateField; }
            set { this.defaultedOnCreateField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool dependentPicklist
        {
            get { return this.dependentPicklistField; }
            set { this.dependentPicklistField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dependentPicklistSpecified
        {
            get { return this.dependentPicklistFieldSpecified; }
            set { this.dependentPicklistFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public bool deprecatedAndHidden
        {
            get { return this.deprecatedAndHiddenField; }
            set { this.deprecatedAndHiddenField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public int digits
        {
            get { return this.digitsField; }
            set { this.digitsField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public bool displayLocationInDecimal
        {
            get { return this.displayLocationInDecimalField; }
            set { this.displayLocationInDecimalField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayLocationInDecimalSpecified
        {
            get { return this.displayLocationInDecimalFieldSpecified; }
            set { this.displayLocationInDecimalFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool encrypted
        {
            get { return this.encryptedField; }
            set { this.encryptedField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool encryptedSpecified
        {
            get { return this.encryptedFieldSpecified; }
            set { this.encryptedFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public bool externalId
        {
            get { return this.externalIdField; }
            set { this.externalIdField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool externalIdSpecified
        {
            get { return this.externalIdFieldSpecified; }
            set { this.externalIdFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string extraTypeInfo
        {
            get { return this.extraTypeInfoField; }
            set { this.extraTypeInfoField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public bool filterable
        {
            get { return this.filterableField; }
            set { this.filterableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=22)]
        public FilteredLookupInfo filteredLookupInfo
        {
            get { return this.filteredLookupInfoField; }
            set { this.filteredLookupInfoField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool groupable
        {
            get { return this.groupableField; }
            set { this.groupableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public bool highScaleNumber
        {
            get { return this.highScaleNumberField; }
            set { this.highScaleNumberField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool highScaleNumberSpecified
        {
            get { return this.highScaleNumberFieldSpecified; }
            set { this.highScaleNumberFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public bool htmlFormatted
        {
            get { return this.htmlFormattedField; }
            set { this.htmlFormattedField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool htmlFormattedSpecified
        {
            get { return this.htmlFormattedFieldSpecified; }
            set { this.htmlFormattedFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public bool idLookup
        {
            get { return this.idLookupField; }
            set { this.idLookupField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string inlineHelpText
        {
            get { return this.inlineHelpTextField; }
            set { this.inlineHelpTextField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string label
        {
            get { return this.labelField; }
            set { this.labelField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public int length
        {
            get { return this.lengthField; }
            set { this.lengthField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string mask
        {
            get { return this.maskField; }
            set { this.maskField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string maskType
        {
            get { return this.maskTypeField; }
            set { this.maskTypeField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string name
        {
            get { return this.nameField1; }
            set { this.nameField1 = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public bool nameField
        {
            get { return this.nameFieldField; }
            set { this.nameFieldField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public bool namePointing
        {
            get { return this.namePointingField; }
            set { this.namePointingField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool namePointingSpecified
        {
            get { return this.namePointingFieldSpecified; }
            set { this.namePointingFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public bool nillable
        {
            get { return this.nillableField; }
            set { this.nillableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public bool permissionable
        {
            get { return this.permissionableField; }
            set { this.permissionableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute("picklistValues", IsNullable=true, Order=37)]
        public PicklistEntry[] picklistValues
        {
            get { return this.picklistValuesField; }
            set { this.picklistValuesField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public bool polymorphicForeignKey
        {
            get { return this.polymorphicForeignKeyField; }
            set { this.polymorphicForeignKeyField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public int precision
        {
            get { return this.precisionField; }
            set { this.precisionField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public bool queryByDistance
        {
            get { return this.queryByDistanceField; }
            set { this.queryByDistanceField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public string referenceTargetField
        {
            get { return this.referenceTargetFieldField; }
            set { this.referenceTargetFieldField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute("referenceTo", IsNullable=true, Order=42)]
        public string[] referenceTo
        {
            get { return this.referenceToField; }
            set { this.referenceToField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=43)]
        public string relationshipName
        {
            get { return this.relationshipNameField; }
            set { this.relationshipNameField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=44)]
        public int relationshipOrder
        {
            get { return this.relationshipOrderField; }
            set { this.relationshipOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool relationshipOrderSpecified
        {
            get { return this.relationshipOrderFieldSpecified; }
            set { this.relationshipOrderFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=45)]
        public bool restrictedDelete
        {
            get { return this.restrictedDeleteField; }
            set { this.restrictedDeleteField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool restrictedDeleteSpecified
        {
            get { return this.restrictedDeleteFieldSpecified; }
            set { this.restrictedDeleteFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=46)]
        public bool restrictedPicklist
        {
            get { return this.restrictedPicklistField; }
            set { this.restrictedPicklistField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=47)]
        public int scale
        {
            get { return this.scaleField; }
            set { this.scaleField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=48)]
        public bool searchPrefilterable
        {
            get { return this.searchPrefilterableField; }
            set { this.searchPrefilterableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=49)]
        public soapType soapType
        {
            get { return this.soapTypeField; }
            set { this.soapTypeField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=50)]
        public bool sortable
        {
            get { return this.sortableField; }
            set { this.sortableField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sortableSpecified
        {
            get { return this.sortableFieldSpecified; }
            set { this.sortableFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=51)]
        public fieldType type
        {
            get { return this.typeField; }
            set { this.typeField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=52)]
        public bool unique
        {
            get { return this.uniqueField; }
            set { this.uniqueField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=53)]
        public bool updateable
        {
            get { return this.updateableField; }
            set { this.updateableField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=54)]
        public bool writeRequiresMasterRead
        {
            get { return this.writeRequiresMasterReadField; }
            set { this.writeRequiresMasterReadField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool writeRequiresMasterReadSpecified
        {
            get { return this.writeRequiresMasterReadFieldSpecified; }
            set { this.writeRequiresMasterReadFieldSpecified = value; }
        }
    }

    #endregion

    #region FilteredLookupInfo

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class FilteredLookupInfo
    {
        private string[] controllingFieldsField;
        private bool dependentField;
        private bool optionalFilterField;

        [System.Xml.Serialization.XmlElementAttribute("controllingFields", Order=0)]
        public string[] controllingFields
        {
            get { return this.controllingFieldsField; }
            set { this.controllingFieldsField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool dependent
        {
            get { return this.dependentField; }
            set { this.dependentField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool optionalFilter
        {
            get { return this.optionalFilterField; }
            set { this.optionalFilterField = value; }
        }
    }

    #endregion

    #region PicklistEntry

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class PicklistEntry
    {
        private bool activeField;

        private bool defaultValueField;

        private string labelField;

        private byte[] validForField;

        private string valueField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool active
        {
            get {
                return this.activeField;
            }
            set {
                this.activeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool defaultValue
        {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public string label
        {
            get {
                return this.labelField;
            }
            set {
                this.labelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=3)]
        public byte[] validFor
        {
            get {
                return this.validForField;
            }
            set {
                this.validForField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string value
        {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    #endregion

    #region NamedLayoutInfo

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:enterprise.soap.sforce.com")]
    public class NamedLayoutInfo
    {
        private string nameField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string name
        {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }

    #endregion
}
