using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// Links one version of a document to the exact version of a document it refers to, and
    /// remembers the target if it is removed.
    /// </summary>
    public class DocumentReference
    {
        /// <summary>
        /// Gets/sets the document id of the documet to manipulate.
        /// Is related to <see cref="Document"/> class.
        /// </summary>
        [Required]
        [ForeignKey(typeof(Document), false)]
        public string DocumentId
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the document version of the documet to manipulate.
        /// Is related to <see cref="Document"/> class.
        /// </summary>
        [Required]
        public int DocumentVersion
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the reference document id reference to.
        /// Is related to <see cref="Document"/> class.
        /// </summary>
        [Required]
        public string RefId
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the reference document version reference to.
        /// Is related to <see cref="Document"/> class.
        /// </summary>
        [Required]
        public int RefVersion
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the resource name about the reference.
        /// </summary>
        public string ResourceName
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the resource type about the reference.
        /// </summary>
        public string ResourceType
        {
            get; set;
        }

        /// <summary>
        /// Null or true only; RestoreRemovedRefDocument sets it back to null, never to false.
        /// </summary>
        public bool? RefHasBeenRemoved { get; private set; }
        public string RemovedRefTitle { get; private set; }
        public string RemovedRefInfo { get; private set; }

        /// <summary>
        /// A null argument clears only RemovedRefInfo, leaving RefHasBeenRemoved and
        /// RemovedRefTitle as they were.
        /// </summary>
        public void SetRemovedRefDocument(Remove<Document> refDoc)
        {
            if (refDoc == null)
            {
                this.RemovedRefInfo = null;
                return;
            }

            this.RefHasBeenRemoved = true;
            this.RemovedRefTitle = refDoc.Value.Title;
            // The whole removal record is stored as JSON text so GetRemovedRefDocument can rebuild
            // it later.
            this.RemovedRefInfo = JsonConvert.SerializeObject(refDoc);
        }

        /// <summary>
        /// Does nothing unless the reference is marked removed; otherwise it clears all three
        /// removal fields.
        /// </summary>
        public void RestoreRemovedRefDocument()
        {
            if (this.RefHasBeenRemoved != true)
            {
                return;
            }
            this.RefHasBeenRemoved = null;
            this.RemovedRefTitle = null;
            this.RemovedRefInfo = null;
        }
        /// <summary>
        /// Returns null when no removal record is stored.
        /// </summary>
        public Remove<Document> GetRemovedRefDocument()
        {
            if (this.RemovedRefInfo == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<Remove<Document>>(this.RemovedRefInfo);
        }

        /// <summary>
        /// A copy of this reference, removal record included, for a new document version to
        /// point at the same target.
        /// </summary>
        public DocumentReference Clone()
        {
            return (DocumentReference)MemberwiseClone();
        }
    }
}
