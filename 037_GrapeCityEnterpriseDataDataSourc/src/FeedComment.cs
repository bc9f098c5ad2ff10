using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference
{
    [GeneratedCode("dotnet-svcutil", "0.5.0.0")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class FeedComment : sObject
    {

        private string commentBodyField;

        private string commentTypeField;

        private sObject createdByField;

        private string createdByIdField;

        private System.Nullable<System.DateTime> createdDateField;

        private bool createdDateFieldSpecified;

        private QueryResult feedAttachmentsField;

        private string feedItemIdField;

        private QueryResult feedRevisionsField;

        private User insertedByField;

        private string insertedByIdField;

        private System.Nullable<bool> isDeletedField;

        private bool isDeletedFieldSpecified;

        private System.Nullable<bool> isRichTextField;

        private bool isRichTextFieldSpecified;

        private string lastEditByIdField;

        private System.Nullable<System.DateTime> lastEditDateField;

        private bool lastEditDateFieldSpecified;

        private string parentIdField;

        private string relatedRecordIdField;

        private System.Nullable<int> revisionField;

        private bool revisionFieldSpecified;

        private string statusField;

        private System.Nullable<System.DateTime> systemModstampField;

        private bool systemModstampFieldSpecified;

        [XmlElement(IsNullable=true, Order=0)]
        public string CommentBody
        {
            get
            {
                return this.commentBodyField;
            }
            set
            {
                this.commentBodyField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=1)]
        public string CommentType
        {
            get
            {
                return this.commentTypeField;
            }
            set
            {
                this.commentTypeField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=2)]
        public sObject CreatedBy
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
        public QueryResult FeedAttachments
        {
            get
            {
                return this.feedAttachmentsField;
            }
            set
            {
                this.feedAttachmentsField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=6)]
        public string FeedItemId
        {
            get
            {
                return this.feedItemIdField;
            }
            set
            {
                this.feedItemIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=7)]
        public QueryResult FeedRevisions
        {
            get
            {
                return this.feedRevisionsField;
            }
            set
            {
                this.feedRevisionsField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=8)]
        public User InsertedBy
        {
            get
            {
                return this.insertedByField;
            }
            set
            {
                this.insertedByField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=9)]
        public string InsertedById
        {
            get
            {
                return this.insertedByIdField;
            }
            set
            {
                this.insertedByIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=10)]
        public System.Nullable<bool> IsDeleted
        {
            get
            {
                return this.isDeletedField;
            }
            set
            {
                this.isDeletedField = value;
            }
        }

        [XmlIgnore]
        public bool IsDeletedSpecified
        {
            get
            {
                return this.isDeletedFieldSpecified;
            }
            set
            {
                this.isDeletedFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=11)]
        public System.Nullable<bool> IsRichText
        {
            get
            {
                return this.isRichTextField;
            }
            set
            {
                this.isRichTextField = value;
            }
        }

        [XmlIgnore]
        public bool IsRichTextSpecified
        {
            get
            {
                return this.isRichTextFieldSpecified;
            }
            set
            {
                this.isRichTextFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=12)]
        public string LastEditById
        {
            get
            {
                return this.lastEditByIdField;
            }
            set
            {
                this.lastEditByIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=13)]
        public System.Nullable<System.DateTime> LastEditDate
        {
            get
            {
                return this.lastEditDateField;
            }
            set
            {
                this.lastEditDateField = value;
            }
        }

        [XmlIgnore]
        public bool LastEditDateSpecified
        {
            get
            {
                return this.lastEditDateFieldSpecified;
            }
            set
            {
                this.lastEditDateFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=14)]
        public string ParentId
        {
            get
            {
                return this.parentIdField;
            }
            set
            {
                this.parentIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=15)]
        public string RelatedRecordId
        {
            get
            {
                return this.relatedRecordIdField;
            }
            set
            {
                this.relatedRecordIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=16)]
        public System.Nullable<int> Revision
        {
            get
            {
                return this.revisionField;
            }
            set
            {
                this.revisionField = value;
            }
        }

        [XmlIgnore]
        public bool RevisionSpecified
        {
            get
            {
                return this.revisionFieldSpecified;
            }
            set
            {
                this.revisionFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=17)]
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

        [XmlElement(IsNullable=true, Order=18)]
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
