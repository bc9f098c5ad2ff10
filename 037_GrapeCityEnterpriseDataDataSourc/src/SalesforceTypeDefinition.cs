namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference
{
    using System.Diagnostics;
    using System.Xml;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class RecordTypeInfo
    {
        private bool availableField;

        private bool defaultRecordTypeMappingField;

        private bool masterField;

        private string nameField;

        private string recordTypeIdField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public bool available
        {
            get
            {
                return this.availableField;
            }
            set
            {
                this.availableField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public bool defaultRecordTypeMapping
        {
            get
            {
                return this.defaultRecordTypeMappingField;
            }
            set
            {
                this.defaultRecordTypeMappingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public bool master
        {
            get
            {
                return this.masterField;
            }
            set
            {
                this.masterField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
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

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 4)]
        public string recordTypeId
        {
            get
            {
                return this.recordTypeIdField;
            }
            set
            {
                this.recordTypeIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class ScopeInfo
    {
        private string labelField;

        private string nameField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeSObject", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeSObjectRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("packageVersions", IsNullable = false)]
        public PackageVersion[] PackageVersionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public LocaleOptions LocaleOptions;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        public string sObjectType;

        public describeSObjectRequest()
        {
        }

        public describeSObjectRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string sObjectType)
        {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.sObjectType = sObjectType;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeSObjectResponse", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeSObjectResponse
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("limitInfo", IsNullable = false)]
        public LimitInfo[] LimitInfoHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public DescribeSObjectResult result;

        public describeSObjectResponse()
        {
        }

        public describeSObjectResponse(LimitInfo[] LimitInfoHeader, DescribeSObjectResult result)
        {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeSObjects", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeSObjectsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("packageVersions", IsNullable = false)]
        public PackageVersion[] PackageVersionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public LocaleOptions LocaleOptions;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute("sObjectType")]
        public string[] sObjectType;

        public describeSObjectsRequest()
        {
        }

        public describeSObjectsRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] sObjectType)
        {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.sObjectType = sObjectType;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeSObjectsResponse", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeSObjectsResponse
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("limitInfo", IsNullable = false)]
        public LimitInfo[] LimitInfoHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute("result", IsNullable = true)]
        public DescribeSObjectResult[] result;

        public describeSObjectsResponse()
        {
        }

        public describeSObjectsResponse(LimitInfo[] LimitInfoHeader, DescribeSObjectResult[] result)
        {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class DescribeGlobalResult
    {
        private string encodingField;

        private int maxBatchSizeField;

        private DescribeGlobalSObjectResult[] sobjectsField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 0)]
        public string encoding
        {
            get
            {
                return this.encodingField;
            }
            set
            {
                this.encodingField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public int maxBatchSize
        {
            get
            {
                return this.maxBatchSizeField;
            }
            set
            {
                this.maxBatchSizeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("sobjects", Order = 2)]
        public DescribeGlobalSObjectResult[] sobjects
        {
            get
            {
                return this.sobjectsField;
            }
            set
            {
                this.sobjectsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class DescribeGlobalSObjectResult
    {
        private bool activateableField;

        private bool createableField;

        private bool customField;

        private bool customSettingField;

        private bool deletableField;

        private bool deprecatedAndHiddenField;

        private bool feedEnabledField;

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

        private bool queryableField;

        private bool replicateableField;

        private bool retrieveableField;

        private bool searchableField;

        private bool triggerableField;

        private bool undeletableField;

        private bool updateableField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 7)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 8)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 9)]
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

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true, Order = 10)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 11)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 12)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 13)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 14)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 15)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 16)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 17)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 18)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 19)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 20)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 21)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 22)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 23)]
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeGlobal", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeGlobalRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("packageVersions", IsNullable = false)]
        public PackageVersion[] PackageVersionHeader;

        public describeGlobalRequest()
        {
        }

        public describeGlobalRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader)
        {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeGlobalResponse", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeGlobalResponse
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("limitInfo", IsNullable = false)]
        public LimitInfo[] LimitInfoHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        public DescribeGlobalResult result;

        public describeGlobalResponse()
        {
        }

        public describeGlobalResponse(LimitInfo[] LimitInfoHeader, DescribeGlobalResult result)
        {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class DescribeDataCategoryGroupResult
    {
        private int categoryCountField;

        private string descriptionField;

        private string labelField;

        private string nameField;

        private string sobjectField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public int categoryCount
        {
            get
            {
                return this.categoryCountField;
            }
            set
            {
                this.categoryCountField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
        public string sobject
        {
            get
            {
                return this.sobjectField;
            }
            set
            {
                this.sobjectField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeDataCategoryGroups", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeDataCategoryGroupsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("packageVersions", IsNullable = false)]
        public PackageVersion[] PackageVersionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public LocaleOptions LocaleOptions;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute("sObjectType")]
        public string[] sObjectType;

        public describeDataCategoryGroupsRequest()
        {
        }

        public describeDataCategoryGroupsRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, string[] sObjectType)
        {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.sObjectType = sObjectType;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeDataCategoryGroupsResponse", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeDataCategoryGroupsResponse
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("limitInfo", IsNullable = false)]
        public LimitInfo[] LimitInfoHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public DescribeDataCategoryGroupResult[] result;

        public describeDataCategoryGroupsResponse()
        {
        }

        public describeDataCategoryGroupsResponse(LimitInfo[] LimitInfoHeader, DescribeDataCategoryGroupResult[] result)
        {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class DataCategoryGroupSobjectTypePair
    {
        private string dataCategoryGroupNameField;

        private string sobjectField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public string dataCategoryGroupName
        {
            get
            {
                return this.dataCategoryGroupNameField;
            }
            set
            {
                this.dataCategoryGroupNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public string sobject
        {
            get
            {
                return this.sobjectField;
            }
            set
            {
                this.sobjectField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class DescribeDataCategoryGroupStructureResult
    {
        private string descriptionField;

        private string labelField;

        private string nameField;

        private string sobjectField;

        private DataCategory[] topCategoriesField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public string sobject
        {
            get
            {
                return this.sobjectField;
            }
            set
            {
                this.sobjectField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("topCategories", Order = 4)]
        public DataCategory[] topCategories
        {
            get
            {
                return this.topCategoriesField;
            }
            set
            {
                this.topCategoriesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class DataCategory
    {
        private DataCategory[] childCategoriesField;

        private string labelField;

        private string nameField;

        [System.Xml.Serialization.XmlElementAttribute("childCategories", Order = 0)]
        public DataCategory[] childCategories
        {
            get
            {
                return this.childCategoriesField;
            }
            set
            {
                this.childCategoriesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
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

        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeDataCategoryGroupStructures", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeDataCategoryGroupStructuresRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("packageVersions", IsNullable = false)]
        public PackageVersion[] PackageVersionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public LocaleOptions LocaleOptions;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute("pairs")]
        public DataCategoryGroupSobjectTypePair[] pairs;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 1)]
        public bool topCategoriesOnly;

        public describeDataCategoryGroupStructuresRequest()
        {
        }

        public describeDataCategoryGroupStructuresRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions, DataCategoryGroupSobjectTypePair[] pairs, bool topCategoriesOnly)
        {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
            this.pairs = pairs;
            this.topCategoriesOnly = topCategoriesOnly;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeDataCategoryGroupStructuresResponse", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeDataCategoryGroupStructuresResponse
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("limitInfo", IsNullable = false)]
        public LimitInfo[] LimitInfoHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "urn:enterprise.soap.sforce.com", Order = 0)]
        [System.Xml.Serialization.XmlElementAttribute("result")]
        public DescribeDataCategoryGroupStructureResult[] result;

        public describeDataCategoryGroupStructuresResponse()
        {
        }

        public describeDataCategoryGroupStructuresResponse(LimitInfo[] LimitInfoHeader, DescribeDataCategoryGroupStructureResult[] result)
        {
            this.LimitInfoHeader = LimitInfoHeader;
            this.result = result;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class KnowledgeSettings
    {
        private string defaultLanguageField;

        private bool knowledgeEnabledField;

        private KnowledgeLanguageItem[] languagesField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public string defaultLanguage
        {
            get
            {
                return this.defaultLanguageField;
            }
            set
            {
                this.defaultLanguageField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public bool knowledgeEnabled
        {
            get
            {
                return this.knowledgeEnabledField;
            }
            set
            {
                this.knowledgeEnabledField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("languages", Order = 2)]
        public KnowledgeLanguageItem[] languages
        {
            get
            {
                return this.languagesField;
            }
            set
            {
                this.languagesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
    public class KnowledgeLanguageItem
    {
        private bool activeField;

        private string nameField;

        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public bool active
        {
            get
            {
                return this.activeField;
            }
            set
            {
                this.activeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [MessageContractAttribute(WrapperName = "describeKnowledgeSettings", WrapperNamespace = "urn:enterprise.soap.sforce.com", IsWrapped = true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class describeKnowledgeSettingsRequest
    {
        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public SessionHeader SessionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        [System.Xml.Serialization.XmlArrayItem("packageVersions", IsNullable = false)]
        public PackageVersion[] PackageVersionHeader;

        [System.ServiceModel.MessageHeaderAttribute(Namespace = "urn:enterprise.soap.sforce.com")]
        public LocaleOptions LocaleOptions;

        public describeKnowledgeSettingsRequest()
        {
        }

        public describeKnowledgeSettingsRequest(SessionHeader SessionHeader, PackageVersion[] PackageVersionHeader, LocaleOptions LocaleOptions)
        {
            this.SessionHeader = SessionHeader;
            this.PackageVersionHeader = PackageVersionHeader;
            this.LocaleOptions = LocaleOptions;
        }
    }
}
