using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// The many-to-many class to associate the document with the tag.
    /// </summary>
    public class DocumentTag
    {
        /// <summary>
        /// Gets/set the document id to associate with the tag.
        /// </summary>
        [Required]
        [ForeignKey(typeof(Document), false)]
        public string DocumentId
        {
            get; set;
        }

        /// <summary>
        /// Gets/sets the tag id to associate with the document.
        /// </summary>
        [Required]
        [ForeignKey(typeof(Tag), false)]
        public string TagId
        {
            get; set;
        }
    }
}
