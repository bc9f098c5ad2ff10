using GrapeCity.Enterprise.Storage.Configuration;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal class AttachmentStreamFactory : IAttachmentStreamFactory
    {
        /// <summary>
        /// 200 MiB, the default of SetMaxAttachmentChunkSize.
        /// </summary>
        private const int DefaultMaxChunkSize = 209715200;

        private readonly IAttachmentCacheManager _cacheManager;
        private readonly int _maxChunkSize;

        public AttachmentStreamFactory(StorageDataStoreConfig dataStoreConfig, IAttachmentCacheManager cacheManager)
        {
            _cacheManager = cacheManager;
            _maxChunkSize = dataStoreConfig.MaxAttachmentChunkSize ?? DefaultMaxChunkSize;
        }

        public ReadableAttachmentStream CreateReadStream(Func<ReadableAttachmentStreamContext, ReadChunkResult> readChunk, ReadChunkResult initialData, string attachmentId)
            => new ReadableAttachmentStream(readChunk, null, initialData, attachmentId, _cacheManager);

        public ReadableAttachmentStream CreateAsyncReadStream(Func<ReadableAttachmentStreamContext, Task<ReadChunkResult>> readChunk, ReadChunkResult initialData, string attachmentId)
            => new ReadableAttachmentStream(null, readChunk, initialData, attachmentId, _cacheManager);

        public WritableAttachmentStream CreateWriteStream(Func<WritableAttachmentStreamContext, object> action, object firstContextData)
            => new WritableAttachmentStream(action, null, firstContextData, _maxChunkSize);

        public WritableAttachmentStream CreateAsyncWriteStream(Func<WritableAttachmentStreamContext, Task<object>> action, object firstContextData)
            => new WritableAttachmentStream(null, action, firstContextData, _maxChunkSize);
    }
}
