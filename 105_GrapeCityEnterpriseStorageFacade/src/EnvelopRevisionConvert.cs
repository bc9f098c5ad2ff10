/*
 * Extension methods that copy the shared fields between an Envelope and a Revision of the same
 * value type, moving the entity id between Envelope.Id and Revision.RefId.
 */
namespace GrapeCity.Enterprise.Storage.Facade
{
    public static class EnvelopRevisionConvert
    {
        /// <summary>
        /// 将版本转换为实体
        /// </summary>
        public static Envelope<T> CastToEnvelope<T>(this Revision<T> revision)
        {
            // Id comes from RefId; the soft-delete fields have no source in a Revision and stay
            // null, and Comment is dropped. Value is assigned, not cloned, so a reference-type T
            // is shared by both objects.
            return new Envelope<T>()
            {
                Id = revision.RefId,
                AttachmentId = revision.AttachmentId,
                Created = revision.Created,
                CreatedBy = revision.CreatedBy,
                Modified = revision.Modified,
                ModifiedBy = revision.ModifiedBy,
                Value = revision.Value,
                Version = revision.Version
            };

        }
        /// <summary>
        /// 将实体转换为版本
        /// </summary>
        public static Revision<T> CastToRevision<T>(this Envelope<T> envelope)
        {
            // Id and Comment start as null; the envelope's Id moves to RefId, and the soft-delete
            // fields are not carried over.
            return new Revision<T>()
            {
                Id = null,
                Comment = null,
                AttachmentId = envelope.AttachmentId,
                Created = envelope.Created,
                CreatedBy = envelope.CreatedBy,
                Modified = envelope.Modified,
                ModifiedBy = envelope.ModifiedBy,
                Value = envelope.Value,
                Version = envelope.Version,
                RefId = envelope.Id
            };

        }

    }
}
