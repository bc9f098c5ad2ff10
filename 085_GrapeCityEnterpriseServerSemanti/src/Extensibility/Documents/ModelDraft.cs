/*
 * Plain data record kept through the storage facade, whose index attributes ask storage to enforce
 * the unique ModelId and User pair and to index Title and DocumentType for lookup without
 * requiring unique values.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents
{
    /// <summary>
    /// At most one record may exist for each pair of ModelId and User values.
    /// </summary>
    [CompositeIndex(isUnique: true, "ModelId", "User")]
    public sealed class ModelDraft
    {
        public string ModelId { get; set; }

        public string User { get; set; }

        [Index(isUnique: false)]
        public string Title { get; set; }

        [Index(isUnique: false)]
        public string DocumentType { get; set; }

        public string FileExt { get; set; }

        public string ContentType { get; set; }

        public string CreatorName { get; set; }

        public string ModifierName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable, so it can be left unset as well as true or false.
        /// </summary>
        public bool? IsSystemReserved { get; set; }

        public bool IsResource { get; set; }
    }
}
