using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference
{
    [GeneratedCode("dotnet-svcutil", "0.5.0.0")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class CollaborationGroupMemberRequest : sObject
    {

        private CollaborationGroup collaborationGroupField;

        private string collaborationGroupIdField;

        private User createdByField;

        private string createdByIdField;

        private System.Nullable<System.DateTime> createdDateField;

        private bool createdDateFieldSpecified;

        private User lastModifiedByField;

        private string lastModifiedByIdField;

        private System.Nullable<System.DateTime> lastModifiedDateField;

        private bool lastModifiedDateFieldSpecified;

        private User requesterField;

        private string requesterIdField;

        private string responseMessageField;

        private string statusField;

        private System.Nullable<System.DateTime> systemModstampField;

        private bool systemModstampFieldSpecified;

        [XmlElement(IsNullable=true, Order=0)]
        public CollaborationGroup CollaborationGroup
        {
            get
            {
                return this.collaborationGroupField;
            }
            set
            {
                this.collaborationGroupField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=1)]
        public string CollaborationGroupId
        {
            get
            {
                return this.collaborationGroupIdField;
            }
            set
            {
                this.collaborationGroupIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=2)]
        public User CreatedBy
        {
            get
            {
                return this.createdByField;
            }
            set
            {
                this.createdByField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=3)]
        public string CreatedById
        {
            get
            {
                return this.createdByIdField;
            }
            set
            {
                this.createdByIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=4)]
        public System.Nullable<System.DateTime> CreatedDate
        {
            get
            {
                return this.createdDateField;
            }
            set
            {
                this.createdDateField = value;
            }
        }

        [XmlIgnore]
        public bool CreatedDateSpecified
        {
            get
            {
                return this.createdDateFieldSpecified;
            }
            set
            {
                this.createdDateFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=5)]
        public User LastModifiedBy
        {
            get
            {
                return this.lastModifiedByField;
            }
            set
            {
                this.lastModifiedByField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=6)]
        public string LastModifiedById
        {
            get
            {
                return this.lastModifiedByIdField;
            }
            set
            {
                this.lastModifiedByIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=7)]
        public System.Nullable<System.DateTime> LastModifiedDate
        {
            get
            {
                return this.lastModifiedDateField;
            }
            set
            {
                this.lastModifiedDateField = value;
            }
        }

        [XmlIgnore]
        public bool LastModifiedDateSpecified
        {
            get
            {
                return this.lastModifiedDateFieldSpecified;
            }
            set
            {
                this.lastModifiedDateFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=8)]
        public User Requester
        {
            get
            {
                return this.requesterField;
            }
            set
            {
                this.requesterField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=9)]
        public string RequesterId
        {
            get
            {
                return this.requesterIdField;
            }
            set
            {
                this.requesterIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=10)]
        public string ResponseMessage
        {
            get
            {
                return this.responseMessageField;
            }
            set
            {
                this.responseMessageField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=11)]
        public string Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=12)]
        public System.Nullable<System.DateTime> SystemModstamp
        {
            get
            {
                return this.systemModstampField;
            }
            set
            {
                this.systemModstampField = value;
            }
        }

        [XmlIgnore]
        public bool SystemModstampSpecified
        {
            get
            {
                return this.systemModstampFieldSpecified;
            }
            set
            {
                this.systemModstampFieldSpecified = value;
            }
        }
    }
}
