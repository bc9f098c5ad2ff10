/*
 * Error with code 10021 for an attachment id that does not belong to a collection type, keeping
 * both the type and the id for the handler.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class AttachmentNotBelongToCollectionException : StorageException
    {
        public AttachmentNotBelongToCollectionException(Type collectionType, string attachmentId) : base(
            "Attachment does not belong to specified collection.")
        {
            CollectionType = collectionType;
            AttachmentId = attachmentId;
        }

        public Type CollectionType { get; }

        public string AttachmentId { get; }

        public override int ErrorCode => 10021;
    }

    public class AttachmentNotBelongToCollectionException<T> : AttachmentNotBelongToCollectionException
    {
        /// <summary>
        /// The generic form fills CollectionType with typeof(T), so throwing it for an Order
        /// collection records typeof(Order).
        /// </summary>
        public AttachmentNotBelongToCollectionException(string attachmentId) : base(typeof(T), attachmentId)
        {
        }
    }
}
