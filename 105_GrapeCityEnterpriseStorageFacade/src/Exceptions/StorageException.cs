/*
 * Abstract base for every storage error; each subclass must supply a fixed numeric ErrorCode, so a
 * handler can read the code from any caught StorageException.
 */
using System;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.Storage.Facade.Exceptions
{
    public abstract class StorageException : Exception
    {
        public abstract int ErrorCode { get; }

        public StorageException()
        {
        }

        public StorageException(string message) : base(message)
        {
        }

        public StorageException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, protected so only subclasses can chain to it.
        /// </summary>
        protected StorageException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

}
