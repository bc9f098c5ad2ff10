using System;
using System.IO;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Facade
{
    /// <summary>
    /// Provides IStorageSession instances.
    /// </summary>
    public interface IStorageSessionFactory
    {
        /// <summary>
        /// Gets an IStorageSession instance. The instance must eventually be disposed by the caller.
        /// </summary>
        IStorageSession OpenSession(IUser user);

        /// <summary>
        /// Gets an IExecuteSession instance. The instance must eventually be disposed by the caller.
        /// </summary>
        IExecuteSession OpenExecuteSession(IUser user);

        /// <summary>
        /// Registers a object-to-stream serializer used by <see cref="IStorageSession.UploadAttachment{TEntity,TValue}"/>.
        /// </summary>
        void RegisterAttachmentSerializer<TValue>(Func<TValue, Stream> serializer, Func<Stream, TValue> deserializer) where TValue : class;

        /// <summary>
        /// Registers a async object-to-stream serializer used by <see cref="IStorageSession.UploadAttachmentAsync{TEntity,TValue}"/>.
        /// </summary>
        void RegisterAttachmentSerializer<TValue>(Func<TValue, Task<Stream>> serializer, Func<Stream, Task<TValue>> deserializer) where TValue : class;
    }
}
