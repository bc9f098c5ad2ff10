using System;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("dotnet-svcutil", "0.5.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class UserRecordAccess : sObject
    {
        
        private System.Nullable<bool> hasAllAccessField;
        
        private bool hasAllAccessFieldSpecified;
        
        private System.Nullable<bool> hasDeleteAccessField;
        
        private bool hasDeleteAccessFieldSpecified;
        
        private System.Nullable<bool> hasEditAccessField;
        
        private bool hasEditAccessFieldSpecified;
        
        private System.Nullable<bool> hasReadAccessField;
        
        private bool hasReadAccessFieldSpecified;
        
        private System.Nullable<bool> hasTransferAccessField;
        
        private bool hasTransferAccessFieldSpecified;
        
        private string maxAccessLevelField;
        
        private string recordIdField;
        
        private string userIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=0)]
        public System.Nullable<bool> HasAllAccess
        {
            get
            {
                return this.hasAllAccessField;
            }
            set
            {
                this.hasAllAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasAllAccessSpecified
        {
            get
            {
                return this.hasAllAccessFieldSpecified;
            }
            set
            {
                this.hasAllAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=1)]
        public System.Nullable<bool> HasDeleteAccess
        {
            get
            {
                return this.hasDeleteAccessField;
            }
            set
            {
                this.hasDeleteAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasDeleteAccessSpecified
        {
            get
            {
                return this.hasDeleteAccessFieldSpecified;
            }
            set
            {
                this.hasDeleteAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=2)]
        public System.Nullable<bool> HasEditAccess
        {
            get
            {
                return this.hasEditAccessField;
            }
            set
            {
                this.hasEditAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasEditAccessSpecified
        {
            get
            {
                return this.hasEditAccessFieldSpecified;
            }
            set
            {
                this.hasEditAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=3)]
        public System.Nullable<bool> HasReadAccess
        {
            get
            {
                return this.hasReadAccessField;
            }
            set
            {
                this.hasReadAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasReadAccessSpecified
        {
            get
            {
                return this.hasReadAccessFieldSpecified;
            }
            set
            {
                this.hasReadAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=4)]
        public System.Nullable<bool> HasTransferAccess
        {
            get
            {
                return this.hasTransferAccessField;
            }
            set
            {
                this.hasTransferAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HasTransferAccessSpecified
        {
            get
            {
                return this.hasTransferAccessFieldSpecified;
            }
            set
            {
                this.hasTransferAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=5)]
        public string MaxAccessLevel
        {
            get
            {
                return this.maxAccessLevelField;
            }
            set
            {
                this.maxAccessLevelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=6)]
        public string RecordId
        {
            get
            {
                return this.recordIdField;
            }
            set
            {
                this.recordIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true, Order=7)]
        public string UserId
        {
            get
            {
                return this.userIdField;
            }
            set
            {
                this.userIdField = value;
            }
        }
    }
}
