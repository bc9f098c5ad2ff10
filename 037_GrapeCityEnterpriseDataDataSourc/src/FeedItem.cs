using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.SalesforceServiceReference
{
    [GeneratedCode("dotnet-svcutil", "0.5.0.0")]
    [DebuggerStepThrough]
    [XmlType(Namespace="urn:sobject.enterprise.soap.sforce.com")]
    public class FeedItem : sObject
    {

        private FeedComment bestCommentField;

        private string bestCommentIdField;

        private string bodyField;

        private System.Nullable<int> commentCountField;

        private bool commentCountFieldSpecified;

        private sObject createdByField;

        private string createdByIdField;

        private System.Nullable<System.DateTime> createdDateField;

        private bool createdDateFieldSpecified;

        private QueryResult feedAttachmentsField;

        private QueryResult feedCommentsField;

        private QueryResult feedLikesField;

        private QueryResult feedRevisionsField;

        private QueryResult feedTrackedChangesField;

        private System.Nullable<bool> hasContentField;

        private bool hasContentFieldSpecified;

        private System.Nullable<bool> hasFeedEntityField;

        private bool hasFeedEntityFieldSpecified;

        private System.Nullable<bool> hasLinkField;

        private bool hasLinkFieldSpecified;

        private sObject insertedByField;

        private string insertedByIdField;

        private System.Nullable<bool> isDeletedField;

        private bool isDeletedFieldSpecified;

        private System.Nullable<bool> isRichTextField;

        private bool isRichTextFieldSpecified;

        private string lastEditByIdField;

        private System.Nullable<System.DateTime> lastEditDateField;

        private bool lastEditDateFieldSpecified;

        private System.Nullable<System.DateTime> lastModifiedDateField;

        private bool lastModifiedDateFieldSpecified;

        private System.Nullable<int> likeCountField;

        private bool likeCountFieldSpecified;

        private string linkUrlField;

        private sObject parentField;

        private string parentIdField;

        private string relatedRecordIdField;

        private System.Nullable<int> revisionField;

        private bool revisionFieldSpecified;

        private string statusField;

        private System.Nullable<System.DateTime> systemModstampField;

        private bool systemModstampFieldSpecified;

        private string titleField;

        private QueryResult topicAssignmentsField;

        private string typeField;

        [XmlElement(IsNullable=true, Order=0)]
        public FeedComment BestComment
        {
            get
            {
                return this.bestCommentField;
            }
            set
            {
                this.bestCommentField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=1)]
        public string BestCommentId
        {
            get
            {
                return this.bestCommentIdField;
            }
            set
            {
                this.bestCommentIdField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=2)]
        public string Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=3)]
        public System.Nullable<int> CommentCount
        {
            get
            {
                return this.commentCountField;
            }
            set
            {
                this.commentCountField = value;
            }
        }

        [XmlIgnore]
        public bool CommentCountSpecified
        {
            get
            {
                return this.commentCountFieldSpecified;
            }
            set
            {
                this.commentCountFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=4)]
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

        [XmlElement(IsNullable=true, Order=5)]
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

        [XmlElement(IsNullable=true, Order=6)]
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

        [XmlElement(IsNullable=true, Order=7)]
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

        [XmlElement(IsNullable=true, Order=8)]
        public QueryResult FeedComments
        {
            get
            {
                return this.feedCommentsField;
            }
            set
            {
                this.feedCommentsField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=9)]
        public QueryResult FeedLikes
        {
            get
            {
                return this.feedLikesField;
            }
            set
            {
                this.feedLikesField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=10)]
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

        [XmlElement(IsNullable=true, Order=11)]
        public QueryResult FeedTrackedChanges
        {
            get
            {
                return this.feedTrackedChangesField;
            }
            set
            {
                this.feedTrackedChangesField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=12)]
        public System.Nullable<bool> HasContent
        {
            get
            {
                return this.hasContentField;
            }
            set
            {
                this.hasContentField = value;
            }
        }

        [XmlIgnore]
        public bool HasContentSpecified
        {
            get
            {
                return this.hasContentFieldSpecified;
            }
            set
            {
                this.hasContentFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=13)]
        public System.Nullable<bool> HasFeedEntity
        {
            get
            {
                return this.hasFeedEntityField;
            }
            set
            {
                this.hasFeedEntityField = value;
            }
        }

        [XmlIgnore]
        public bool HasFeedEntitySpecified
        {
            get
            {
                return this.hasFeedEntityFieldSpecified;
            }
            set
            {
                this.hasFeedEntityFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=14)]
        public System.Nullable<bool> HasLink
        {
            get
            {
                return this.hasLinkField;
            }
            set
            {
                this.hasLinkField = value;
            }
        }

        [XmlIgnore]
        public bool HasLinkSpecified
        {
            get
            {
                return this.hasLinkFieldSpecified;
            }
            set
            {
                this.hasLinkFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=15)]
        public sObject InsertedBy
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

        [XmlElement(IsNullable=true, Order=16)]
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

        [XmlElement(IsNullable=true, Order=17)]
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

        [XmlElement(IsNullable=true, Order=18)]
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

        [XmlElement(IsNullable=true, Order=19)]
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

        [XmlElement(IsNullable=true, Order=20)]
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

        [XmlElement(IsNullable=true, Order=21)]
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

        [XmlElement(IsNullable=true, Order=22)]
        public System.Nullable<int> LikeCount
        {
            get
            {
                return this.likeCountField;
            }
            set
            {
                this.likeCountField = value;
            }
        }

        [XmlIgnore]
        public bool LikeCountSpecified
        {
            get
            {
                return this.likeCountFieldSpecified;
            }
            set
            {
                this.likeCountFieldSpecified = value;
            }
        }

        [XmlElement(IsNullable=true, Order=23)]
        public string LinkUrl
        {
            get
            {
                return this.linkUrlField;
            }
            set
            {
                this.linkUrlField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=24)]
        public sObject Parent
        {
            get
            {
                return this.parentField;
            }
            set
            {
                this.parentField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=25)]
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

        [XmlElement(IsNullable=true, Order=26)]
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

        [XmlElement(IsNullable=true, Order=27)]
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

        [XmlElement(IsNullable=true, Order=28)]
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

        [XmlElement(IsNullable=true, Order=29)]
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

        [XmlElement(IsNullable=true, Order=30)]
        public string Title
        {
            get
            {
                return this.titleField;
            }
            set
            {
                this.titleField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=31)]
        public QueryResult TopicAssignments
        {
            get
            {
                return this.topicAssignmentsField;
            }
            set
            {
                this.topicAssignmentsField = value;
            }
        }

        [XmlElement(IsNullable=true, Order=32)]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }
    }
}
