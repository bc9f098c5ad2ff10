/*
 * Wraps a stored value with its id, audit times and users, version number, attachment id and
 * soft-delete state.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade
{
    public class Envelope<T>
    {
        public string Id { get; internal set; }
        public DateTime Created { get; internal set; }
        public string CreatedBy { get; internal set; }
        public DateTime Modified { get; internal set; }
        public string ModifiedBy { get; internal set; }
        public int Version { get; internal set; }
        public T Value { get; internal set; }
        public string AttachmentId { get; internal set; }
        public bool? IsSoftDeleted { get; internal set; }
        public DateTime? DeletedAt { get; internal set; }
        public string DeletedBy { get; internal set; }

        /// <summary>
        /// The internal constructor and internal setters mean only this assembly can create and
        /// fill an envelope; other code can only read it.
        /// </summary>
        internal Envelope()
        {
        }
    }
}
