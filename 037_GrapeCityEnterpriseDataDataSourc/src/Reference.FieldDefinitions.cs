namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [GeneratedCode("dotnet-svcutil", "0.5.0.0")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "urn:sobject.enterprise.soap.sforce.com")]
    public class FieldDefinition : sObject {
        private QueryResult controlledFieldsField;
        private FieldDefinition controllingFieldDefinitionField;
        private string controllingFieldDefinitionIdField;
        private string dataTypeField;
        private string developerNameField;
        private string durableIdField;
        private EntityDefinition entityDefinitionField;
        private string entityDefinitionIdField;
        private string extraTypeInfoField;
        private bool? isApiFilterableField;
        private bool isApiFilterableFieldSpecified;
        private bool? isApiGroupableField;
        private bool isApiGroupableFieldSpecified;
        private bool? isApiSortableField;
        private bool isApiSortableFieldSpecified;
        private bool? isCalculatedField;
        private bool isCalculatedFieldSpecified;
        private bool? isCompactLayoutableField;
        private bool isCompactLayoutableFieldSpecified;
        private bool? isCompoundField;
        private bool isCompoundFieldSpecified;
        private bool? isFieldHistoryTrackedField;
        private bool isFieldHistoryTrackedFieldSpecified;
        private bool? isHighScaleNumberField;
        private bool isHighScaleNumberFieldSpecified;
        private bool? isHtmlFormattedField;
        private bool isHtmlFormattedFieldSpecified;
        private bool? isIndexedField;
        private bool isIndexedFieldSpecified;
        private bool? isListFilterableField;
        private bool isListFilterableFieldSpecified;
        private bool? isListSortableField;
        private bool isListSortableFieldSpecified;
        private bool? isListVisibleField;
        private bool isListVisibleFieldSpecified;
        private bool? isNameFieldField;
        private bool isNameFieldFieldSpecified;
        private bool? isNillableField;
        private bool isNillableFieldSpecified;
        private bool? isSearchPrefilterableField;
        private bool isSearchPrefilterableFieldSpecified;
        private bool? isWorkflowFilterableField;
        private bool isWorkflowFilterableFieldSpecified;
        private string labelField;
        private User lastModifiedByField;
        private string lastModifiedByIdField;
        private DateTime? lastModifiedDateField;
        private bool lastModifiedDateFieldSpecified;
        private int? lengthField;
        private bool lengthFieldSpecified;
        private string masterLabelField;
        private string namespacePrefixField;
        private QueryResult particlesField;
        private int? precisionField;
        private bool precisionFieldSpecified;
        private Publisher publisherField;
        private string publisherIdField;
        private string qualifiedApiNameField;
        private string referenceTargetFieldField;
        private string[] referenceToField;
        private QueryResult relationshipDomainsField;
        private string relationshipNameField;
        private UserFieldAccess runningUserFieldAccessField;
        private string runningUserFieldAccessIdField;
        private int? scaleField;
        private bool scaleFieldSpecified;
        private DataType serviceDataTypeField;
        private string serviceDataTypeIdField;
        private DataType valueTypeField;
        private string valueTypeIdField;

        [XmlElement(IsNullable = true, Order = 0)]
        public QueryResult ControlledFields {
            get { return controlledFieldsField; }
            set { controlledFieldsField = value; }
        }

        [XmlElement(IsNullable = true, Order = 1)]
        public FieldDefinition ControllingFieldDefinition {
            get { return controllingFieldDefinitionField; }
            set { controllingFieldDefinitionField = value; }
        }

        [XmlElement(IsNullable = true, Order = 2)]
        public string ControllingFieldDefinitionId {
            get { return controllingFieldDefinitionIdField; }
            set { controllingFieldDefinitionIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 3)]
        public string DataType {
            get { return dataTypeField; }
            set { dataTypeField = value; }
        }

        [XmlElement(IsNullable = true, Order = 4)]
        public string DeveloperName {
            get { return developerNameField; }
            set { developerNameField = value; }
        }

        [XmlElement(IsNullable = true, Order = 5)]
        public string DurableId {
            get { return durableIdField; }
            set { durableIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 6)]
        public EntityDefinition EntityDefinition {
            get { return entityDefinitionField; }
            set { entityDefinitionField = value; }
        }

        [XmlElement(IsNullable = true, Order = 7)]
        public string EntityDefinitionId {
            get { return entityDefinitionIdField; }
            set { entityDefinitionIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 8)]
        public string ExtraTypeInfo {
            get { return extraTypeInfoField; }
            set { extraTypeInfoField = value; }
        }

        [XmlElement(IsNullable = true, Order = 9)]
        public bool? IsApiFilterable {
            get { return isApiFilterableField; }
            set { isApiFilterableField = value; }
        }

        [XmlIgnore]
        public bool IsApiFilterableSpecified {
            get { return isApiFilterableFieldSpecified; }
            set { isApiFilterableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 10)]
        public bool? IsApiGroupable {
            get { return isApiGroupableField; }
            set { isApiGroupableField = value; }
        }

        [XmlIgnore]
        public bool IsApiGroupableSpecified {
            get { return isApiGroupableFieldSpecified; }
            set { isApiGroupableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 11)]
        public bool? IsApiSortable {
            get { return isApiSortableField; }
            set { isApiSortableField = value; }
        }

        [XmlIgnore]
        public bool IsApiSortableSpecified {
            get { return isApiSortableFieldSpecified; }
            set { isApiSortableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 12)]
        public bool? IsCalculated {
            get { return isCalculatedField; }
            set { isCalculatedField = value; }
        }

        [XmlIgnore]
        public bool IsCalculatedSpecified {
            get { return isCalculatedFieldSpecified; }
            set { isCalculatedFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 13)]
        public bool? IsCompactLayoutable {
            get { return isCompactLayoutableField; }
            set { isCompactLayoutableField = value; }
        }

        [XmlIgnore]
        public bool IsCompactLayoutableSpecified {
            get { return isCompactLayoutableFieldSpecified; }
            set { isCompactLayoutableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 14)]
        public bool? IsCompound {
            get { return isCompoundField; }
            set { isCompoundField = value; }
        }

        [XmlIgnore]
        public bool IsCompoundSpecified {
            get { return isCompoundFieldSpecified; }
            set { isCompoundFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 15)]
        public bool? IsFieldHistoryTracked {
            get { return isFieldHistoryTrackedField; }
            set { isFieldHistoryTrackedField = value; }
        }

        [XmlIgnore]
        public bool IsFieldHistoryTrackedSpecified {
            get { return isFieldHistoryTrackedFieldSpecified; }
            set { isFieldHistoryTrackedFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 16)]
        public bool? IsHighScaleNumber {
            get { return isHighScaleNumberField; }
            set { isHighScaleNumberField = value; }
        }

        [XmlIgnore]
        public bool IsHighScaleNumberSpecified {
            get { return isHighScaleNumberFieldSpecified; }
            set { isHighScaleNumberFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 17)]
        public bool? IsHtmlFormatted {
            get { return isHtmlFormattedField; }
            set { isHtmlFormattedField = value; }
        }

        [XmlIgnore]
        public bool IsHtmlFormattedSpecified {
            get { return isHtmlFormattedFieldSpecified; }
            set { isHtmlFormattedFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 18)]
        public bool? IsIndexed {
            get { return isIndexedField; }
            set { isIndexedField = value; }
        }

        [XmlIgnore]
        public bool IsIndexedSpecified {
            get { return isIndexedFieldSpecified; }
            set { isIndexedFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 19)]
        public bool? IsListFilterable {
            get { return isListFilterableField; }
            set { isListFilterableField = value; }
        }

        [XmlIgnore]
        public bool IsListFilterableSpecified {
            get { return isListFilterableFieldSpecified; }
            set { isListFilterableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 20)]
        public bool? IsListSortable {
            get { return isListSortableField; }
            set { isListSortableField = value; }
        }

        [XmlIgnore]
        public bool IsListSortableSpecified {
            get { return isListSortableFieldSpecified; }
            set { isListSortableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 21)]
        public bool? IsListVisible {
            get { return isListVisibleField; }
            set { isListVisibleField = value; }
        }

        [XmlIgnore]
        public bool IsListVisibleSpecified {
            get { return isListVisibleFieldSpecified; }
            set { isListVisibleFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 22)]
        public bool? IsNameField {
            get { return isNameFieldField; }
            set { isNameFieldField = value; }
        }

        [XmlIgnore]
        public bool IsNameFieldSpecified {
            get { return isNameFieldFieldSpecified; }
            set { isNameFieldFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 23)]
        public bool? IsNillable {
            get { return isNillableField; }
            set { isNillableField = value; }
        }

        [XmlIgnore]
        public bool IsNillableSpecified {
            get { return isNillableFieldSpecified; }
            set { isNillableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 24)]
        public bool? IsSearchPrefilterable {
            get { return isSearchPrefilterableField; }
            set { isSearchPrefilterableField = value; }
        }

        [XmlIgnore]
        public bool IsSearchPrefilterableSpecified {
            get { return isSearchPrefilterableFieldSpecified; }
            set { isSearchPrefilterableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 25)]
        public bool? IsWorkflowFilterable {
            get { return isWorkflowFilterableField; }
            set { isWorkflowFilterableField = value; }
        }

        [XmlIgnore]
        public bool IsWorkflowFilterableSpecified {
            get { return isWorkflowFilterableFieldSpecified; }
            set { isWorkflowFilterableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 26)]
        public string Label {
            get { return labelField; }
            set { labelField = value; }
        }

        [XmlElement(IsNullable = true, Order = 27)]
        public User LastModifiedBy {
            get { return lastModifiedByField; }
            set { lastModifiedByField = value; }
        }

        [XmlElement(IsNullable = true, Order = 28)]
        public string LastModifiedById {
            get { return lastModifiedByIdField; }
            set { lastModifiedByIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 29)]
        public DateTime? LastModifiedDate {
            get { return lastModifiedDateField; }
            set { lastModifiedDateField = value; }
        }

        [XmlIgnore]
        public bool LastModifiedDateSpecified {
            get { return lastModifiedDateFieldSpecified; }
            set { lastModifiedDateFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 30)]
        public int? Length {
            get { return lengthField; }
            set { lengthField = value; }
        }

        [XmlIgnore]
        public bool LengthSpecified {
            get { return lengthFieldSpecified; }
            set { lengthFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 31)]
        public string MasterLabel {
            get { return masterLabelField; }
            set { masterLabelField = value; }
        }

        [XmlElement(IsNullable = true, Order = 32)]
        public string NamespacePrefix {
            get { return namespacePrefixField; }
            set { namespacePrefixField = value; }
        }

        [XmlElement(IsNullable = true, Order = 33)]
        public QueryResult Particles {
            get { return particlesField; }
            set { particlesField = value; }
        }

        [XmlElement(IsNullable = true, Order = 34)]
        public int? Precision {
            get { return precisionField; }
            set { precisionField = value; }
        }

        [XmlIgnore]
        public bool PrecisionSpecified {
            get { return precisionFieldSpecified; }
            set { precisionFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 35)]
        public Publisher Publisher {
            get { return publisherField; }
            set { publisherField = value; }
        }

        [XmlElement(IsNullable = true, Order = 36)]
        public string PublisherId {
            get { return publisherIdField; }
            set { publisherIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 37)]
        public string QualifiedApiName {
            get { return qualifiedApiNameField; }
            set { qualifiedApiNameField = value; }
        }

        [XmlElement(IsNullable = true, Order = 38)]
        public string ReferenceTargetField {
            get { return referenceTargetFieldField; }
            set { referenceTargetFieldField = value; }
        }

        [XmlArray(IsNullable = true, Order = 39)]
        [XmlArrayItem("referenceTo", Namespace = "urn:enterprise.soap.sforce.com", IsNullable = false)]
        public string[] ReferenceTo {
            get { return referenceToField; }
            set { referenceToField = value; }
        }

        [XmlElement(IsNullable = true, Order = 40)]
        public QueryResult RelationshipDomains {
            get { return relationshipDomainsField; }
            set { relationshipDomainsField = value; }
        }

        [XmlElement(IsNullable = true, Order = 41)]
        public string RelationshipName {
            get { return relationshipNameField; }
            set { relationshipNameField = value; }
        }

        [XmlElement(IsNullable = true, Order = 42)]
        public UserFieldAccess RunningUserFieldAccess {
            get { return runningUserFieldAccessField; }
            set { runningUserFieldAccessField = value; }
        }

        [XmlElement(IsNullable = true, Order = 43)]
        public string RunningUserFieldAccessId {
            get { return runningUserFieldAccessIdField; }
            set { runningUserFieldAccessIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 44)]
        public int? Scale {
            get { return scaleField; }
            set { scaleField = value; }
        }

        [XmlIgnore]
        public bool ScaleSpecified {
            get { return scaleFieldSpecified; }
            set { scaleFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 45)]
        public DataType ServiceDataType {
            get { return serviceDataTypeField; }
            set { serviceDataTypeField = value; }
        }

        [XmlElement(IsNullable = true, Order = 46)]
        public string ServiceDataTypeId {
            get { return serviceDataTypeIdField; }
            set { serviceDataTypeIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 47)]
        public DataType ValueType {
            get { return valueTypeField; }
            set { valueTypeField = value; }
        }

        [XmlElement(IsNullable = true, Order = 48)]
        public string ValueTypeId {
            get { return valueTypeIdField; }
            set { valueTypeIdField = value; }
        }
    }

    [GeneratedCode("dotnet-svcutil", "0.5.0.0")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "urn:sobject.enterprise.soap.sforce.com")]
    public class UserFieldAccess : sObject {
        private string durableIdField;
        private EntityDefinition entityDefinitionField;
        private string entityDefinitionIdField;
        private FieldDefinition fieldDefinitionField;
        private string fieldDefinitionIdField;
        private bool? isAccessibleField;
        private bool isAccessibleFieldSpecified;
        private bool? isCreatableField;
        private bool isCreatableFieldSpecified;
        private bool? isUpdatableField;
        private bool isUpdatableFieldSpecified;
        private User userField;
        private string userIdField;

        [XmlElement(IsNullable = true, Order = 0)]
        public string DurableId {
            get { return durableIdField; }
            set { durableIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 1)]
        public EntityDefinition EntityDefinition {
            get { return entityDefinitionField; }
            set { entityDefinitionField = value; }
        }

        [XmlElement(IsNullable = true, Order = 2)]
        public string EntityDefinitionId {
            get { return entityDefinitionIdField; }
            set { entityDefinitionIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 3)]
        public FieldDefinition FieldDefinition {
            get { return fieldDefinitionField; }
            set { fieldDefinitionField = value; }
        }

        [XmlElement(IsNullable = true, Order = 4)]
        public string FieldDefinitionId {
            get { return fieldDefinitionIdField; }
            set { fieldDefinitionIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 5)]
        public bool? IsAccessible {
            get { return isAccessibleField; }
            set { isAccessibleField = value; }
        }

        [XmlIgnore]
        public bool IsAccessibleSpecified {
            get { return isAccessibleFieldSpecified; }
            set { isAccessibleFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 6)]
        public bool? IsCreatable {
            get { return isCreatableField; }
            set { isCreatableField = value; }
        }

        [XmlIgnore]
        public bool IsCreatableSpecified {
            get { return isCreatableFieldSpecified; }
            set { isCreatableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 7)]
        public bool? IsUpdatable {
            get { return isUpdatableField; }
            set { isUpdatableField = value; }
        }

        [XmlIgnore]
        public bool IsUpdatableSpecified {
            get { return isUpdatableFieldSpecified; }
            set { isUpdatableFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 8)]
        public User User {
            get { return userField; }
            set { userField = value; }
        }

        [XmlElement(IsNullable = true, Order = 9)]
        public string UserId {
            get { return userIdField; }
            set { userIdField = value; }
        }
    }

    [GeneratedCode("dotnet-svcutil", "0.5.0.0")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "urn:sobject.enterprise.soap.sforce.com")]
    public class DataType : sObject {
        private string contextServiceDataTypeIdField;
        private string contextWsdlDataTypeIdField;
        private string developerNameField;
        private string durableIdField;
        private bool? isComplexField;
        private bool isComplexFieldSpecified;

        [XmlElement(IsNullable = true, Order = 0)]
        public string ContextServiceDataTypeId {
            get { return contextServiceDataTypeIdField; }
            set { contextServiceDataTypeIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 1)]
        public string ContextWsdlDataTypeId {
            get { return contextWsdlDataTypeIdField; }
            set { contextWsdlDataTypeIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 2)]
        public string DeveloperName {
            get { return developerNameField; }
            set { developerNameField = value; }
        }

        [XmlElement(IsNullable = true, Order = 3)]
        public string DurableId {
            get { return durableIdField; }
            set { durableIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 4)]
        public bool? IsComplex {
            get { return isComplexField; }
            set { isComplexField = value; }
        }

        [XmlIgnore]
        public bool IsComplexSpecified {
            get { return isComplexFieldSpecified; }
            set { isComplexFieldSpecified = value; }
        }
    }

    [GeneratedCode("dotnet-svcutil", "0.5.0.0")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "urn:sobject.enterprise.soap.sforce.com")]
    public class RelationshipDomain : sObject {
        private EntityDefinition childSobjectField;
        private string childSobjectIdField;
        private string durableIdField;
        private FieldDefinition fieldField;
        private string fieldIdField;
        private bool? isCascadeDeleteField;
        private bool isCascadeDeleteFieldSpecified;
        private bool? isDeprecatedAndHiddenField;
        private bool isDeprecatedAndHiddenFieldSpecified;
        private bool? isRestrictedDeleteField;
        private bool isRestrictedDeleteFieldSpecified;
        private string[] junctionIdListNamesField;
        private EntityDefinition parentSobjectField;
        private string parentSobjectIdField;
        private RelationshipInfo relationshipInfoField;
        private string relationshipInfoIdField;
        private string relationshipNameField;

        [XmlElement(IsNullable = true, Order = 0)]
        public EntityDefinition ChildSobject {
            get { return childSobjectField; }
            set { childSobjectField = value; }
        }

        [XmlElement(IsNullable = true, Order = 1)]
        public string ChildSobjectId {
            get { return childSobjectIdField; }
            set { childSobjectIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 2)]
        public string DurableId {
            get { return durableIdField; }
            set { durableIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 3)]
        public FieldDefinition Field {
            get { return fieldField; }
            set { fieldField = value; }
        }

        [XmlElement(IsNullable = true, Order = 4)]
        public string FieldId {
            get { return fieldIdField; }
            set { fieldIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 5)]
        public bool? IsCascadeDelete {
            get { return isCascadeDeleteField; }
            set { isCascadeDeleteField = value; }
        }

        [XmlIgnore]
        public bool IsCascadeDeleteSpecified {
            get { return isCascadeDeleteFieldSpecified; }
            set { isCascadeDeleteFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 6)]
        public bool? IsDeprecatedAndHidden {
            get { return isDeprecatedAndHiddenField; }
            set { isDeprecatedAndHiddenField = value; }
        }

        [XmlIgnore]
        public bool IsDeprecatedAndHiddenSpecified {
            get { return isDeprecatedAndHiddenFieldSpecified; }
            set { isDeprecatedAndHiddenFieldSpecified = value; }
        }

        [XmlElement(IsNullable = true, Order = 7)]
        public bool? IsRestrictedDelete {
            get { return isRestrictedDeleteField; }
            set { isRestrictedDeleteField = value; }
        }

        [XmlIgnore]
        public bool IsRestrictedDeleteSpecified {
            get { return isRestrictedDeleteFieldSpecified; }
            set { isRestrictedDeleteFieldSpecified = value; }
        }

        [XmlArray(IsNullable = true, Order = 8)]
        [XmlArrayItem("names", Namespace = "urn:enterprise.soap.sforce.com", IsNullable = false)]
        public string[] JunctionIdListNames {
            get { return junctionIdListNamesField; }
            set { junctionIdListNamesField = value; }
        }

        [XmlElement(IsNullable = true, Order = 9)]
        public EntityDefinition ParentSobject {
            get { return parentSobjectField; }
            set { parentSobjectField = value; }
        }

        [XmlElement(IsNullable = true, Order = 10)]
        public string ParentSobjectId {
            get { return parentSobjectIdField; }
            set { parentSobjectIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 11)]
        public RelationshipInfo RelationshipInfo {
            get { return relationshipInfoField; }
            set { relationshipInfoField = value; }
        }

        [XmlElement(IsNullable = true, Order = 12)]
        public string RelationshipInfoId {
            get { return relationshipInfoIdField; }
            set { relationshipInfoIdField = value; }
        }

        [XmlElement(IsNullable = true, Order = 13)]
        public string RelationshipName {
            get { return relationshipNameField; }
            set { relationshipNameField = value; }
        }
    }
}
