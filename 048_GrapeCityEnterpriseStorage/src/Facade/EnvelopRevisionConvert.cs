/*
 * Extension methods that copy metadata and value between a revision and an envelope, mapping the
 * revision's RefId to the envelope's Id and back.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade
{
    public static class EnvelopRevisionConvert
    {
        /// <summary>
        /// The revision's own Id and Comment are not carried over, so only RefId identifies the
        /// envelope.
        /// </summary>
        public static Envelope<T> CastToEnvelope<T>(this Revision<T> revision)
        {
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
        /// Returns a new revision with Id and Comment left null; the envelope's Id is kept as
        /// RefId.
        /// </summary>
        public static Revision<T> CastToRevision<T>(this Envelope<T> envelope)
        {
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
