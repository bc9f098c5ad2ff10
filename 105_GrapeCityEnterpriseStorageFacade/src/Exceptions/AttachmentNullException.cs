/*
 * Five attachment errors, generic over a reference type, with codes 10101 to 10105; each records
 * typeof(TValue) in AttachmentType, and each message that names the type uses its short Name.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public class NullUploadingAttachmentObjectException<TValue> : StorageException
        where TValue : class
    {
        /// <summary>
        /// Set per instance from the type argument, so no constructor argument is needed.
        /// </summary>
        public Type AttachmentType { get; } = typeof(TValue);

        public NullUploadingAttachmentObjectException()
            : base("Uploading attachment object can not be null.")
        {
        }

        public override int ErrorCode => 10101;
    }

    /// <summary>
    /// The serializer and deserializer errors take no arguments; the message uses
    /// typeof(TValue).Name, so for List&lt;string&gt; it shows the short name List`1.
    /// </summary>
    public class AttachmentSerializerNotRegisteredException<TValue> : StorageException
        where TValue : class
    {
        public Type AttachmentType { get; } = typeof(TValue);

        public AttachmentSerializerNotRegisteredException()
            : base($"Attachment serializer of type {typeof(TValue).Name} not registered.")
        {
        }

        public override int ErrorCode => 10102;
    }

    public class AttachmentDeserializerNotRegisteredException<TValue> : StorageException
        where TValue : class
    {
        public Type AttachmentType { get; } = typeof(TValue);

        public AttachmentDeserializerNotRegisteredException()
    : base($"Attachment deserializer of type {typeof(TValue).Name} not registered.")
        {
        }

        public override int ErrorCode => 10103;
    }

    public class AttachmentSerializationException<TValue> : StorageException
        where TValue : class
    {
        public Type AttachmentType { get; } = typeof(TValue);

        /// <summary>
        /// Wraps the failure thrown during serialization as InnerException, so the original message
        /// and stack stay reachable.
        /// </summary>
        public AttachmentSerializationException(Exception innerException)
            : base($"Failed to serialize attachment object of type {typeof(TValue).Name} to stream.", innerException)
        {
        }

        public override int ErrorCode => 10104;
    }

    public class AttachmentDeserializationException<TValue> : StorageException
        where TValue : class
    {
        public Type AttachmentType { get; } = typeof(TValue);

        /// <summary>
        /// Wraps a deserialization failure the same way, under its own code 10105.
        /// </summary>
        public AttachmentDeserializationException(Exception innerException)
            : base($"Failed to deserialize attachment object of type {typeof(TValue).Name} to stream.", innerException)
        {
        }

        public override int ErrorCode => 10105;
    }
}
