/*
 * Error with code 10019 for an attachment id that cannot be found in a collection; it keeps the
 * collection type and id as properties, and the generic form supplies typeof(T) as the type.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class AttachmentNotFoundException : StorageException
    {
        public AttachmentNotFoundException(Type collectionType, string attachmentId) : base("Attachment not found.")
        {
            CollectionType = collectionType;
            AttachmentId = attachmentId;
        }

        public Type CollectionType { get; }

        public string AttachmentId { get; }

        public override int ErrorCode => 10019;
    }

    public class AttachmentNotFoundException<T> : AttachmentNotFoundException
    {
        public AttachmentNotFoundException(string attachmentId) : base(typeof(T), attachmentId)
        {
        }
    }
}
