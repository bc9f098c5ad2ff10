using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// The class of document to manipulate.
    /// </summary>
    [RowAccessControl]
    [Versioning]
    public class Document
    {
        /// <summary>
        /// Gets/sets the title of the document.
        /// </summary>
        [Index(false)]
        public string Title
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the document type of the document.
        /// </summary>
        [Index(false)]
        public string DocumentType
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the file extension of the document
        /// </summary>
        public string FileExt
        {
            get; set;
        }

        /// <summary>
        /// Stored without an index, so it is not available as a fast lookup key like Title and
        /// DocumentType.
        /// </summary>
        public string ContentType
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the name of the document creator.
        /// </summary>
        public string CreatorName
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the name of the document modifier.
        /// </summary>
        public string ModifierName
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the name of the document deleter.
        /// Is not null when the document has been deleted.
        /// </summary>
        public string DeleterName
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the description of the document.
        /// </summary>
        public string Description
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the property to detect whether the document is a system-reserved document.
        /// </summary>
        public bool? IsSystemReserved
        {
            // Nullable, so checks elsewhere compare with true and treat null as not reserved.
            get; set;
        }
        public bool IsResource { get; set; }

        /// <summary>
        /// hide document on mobile
        /// </summary>
        public bool? HideOnMobile { get; set; }


        /// <summary>
        /// Gets/sets the meta description of the document.
        /// </summary>
        public string Meta
        {
            get; set;
        }

        /// <summary>
        /// hide document in DocumentPortal
        /// </summary>
        public bool? HideInDocumentPortal { get; set; }

        /// <summary>
        /// OrganizationIdPath is kept next to OrganizationId and set separately; nothing here keeps
        /// the two consistent.
        /// </summary>
        public string OrganizationId { get; set; }

        public string OrganizationIdPath { get; set; }

        /// <summary>
        /// 文档缩略图 /api/v3/documents/overview?id=document-system-commu-1"
        /// Document thumbnail /api/v3/documents/overview?Id=document-system-commu-1"
        /// </summary>
        public string Thumbnail { get; set; }

        /// <summary>
        /// 模板版本,用于文档模板迁移
        /// Domain schema version,used for documents schema migration
        /// </summary>
        public string SchemaVersion { get; set; }
    }
}
