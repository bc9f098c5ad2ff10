using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Storage
{

    /// <summary>
    /// Same reference record, but DocumentId points to a draft rather than a published document.
    /// </summary>
    public class DocumentDraftReference : DocumentReference
    {
        /// <summary>
        /// Gets/sets the document id of the documet to manipulate.
        /// Is related to <see cref="Document"/> class.
        /// </summary>
        [Required]
        [ForeignKey(typeof(DocumentDraft), false)]
        public new string DocumentId { get; set; }

        /// <summary>
        /// Hides the base method; calls through a DocumentReference variable still reach the base
        /// version, not this empty one.
        /// </summary>
        [Obsolete("This function can not ues in document draft reference")]
        public new void SetRemovedRefDocument(Remove<Document> refDoc)
        {
        }
        /// <summary>
        /// Always returns null through this type, whatever RemovedRefInfo holds.
        /// </summary>
        [Obsolete("This function can not ues in document draft reference")]
        public new Remove<Document> GetRemovedRefDocument()
        {
            return null;
        }
    }
}
