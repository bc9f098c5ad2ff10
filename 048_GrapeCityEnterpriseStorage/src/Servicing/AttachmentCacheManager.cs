using GrapeCity.Enterprise.Storage.Configuration;
using Microsoft.Extensions.Caching.Memory;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Size-limited memory cache of attachment contents and deserialized attachment objects, on
    /// only when the data store was configured with UseAttachmentCache.
    /// </summary>
    internal class AttachmentCacheManager : IAttachmentCacheManager, IDisposable
    {
        private readonly MemoryCache _cache;
        private readonly TimeSpan _slidingExpiry;

        public AttachmentCacheManager(StorageDataStoreConfig dataStoreConfig)
        {
            var cacheConfig = dataStoreConfig.AttachmentCacheConfig;
            if (cacheConfig != null)
            {
                _cache = new MemoryCache(new MemoryCacheOptions { SizeLimit = cacheConfig.AttachmentCacheSize });
                _slidingExpiry = cacheConfig.AttachmentSlidingExpiryTimeout;
            }
        }

        public bool Enabled => _cache != null;

        private static string ObjectKey<TValue>(string attachmentId) => $"obj:{typeof(TValue).FullName}:{attachmentId}";
        private static string StreamKey(string attachmentId) => $"stream:{attachmentId}";

        private void Set(string key, object value, long size)
        {
            _cache.Set(key, value, new MemoryCacheEntryOptions
            {
                Size = Math.Max(size, 1),
                SlidingExpiration = _slidingExpiry,
            });
        }

        public bool TryGetAttachmentObject<TValue>(string attachmentId, out TValue attachmentObject) where TValue : class
        {
            attachmentObject = null;
            return Enabled && _cache.TryGetValue(ObjectKey<TValue>(attachmentId), out attachmentObject);
        }

        public void SetAttachmentObject<TValue>(string attachmentId, TValue attachmentObject, long approximateSize) where TValue : class
        {
            if (Enabled && attachmentObject != null)
                Set(ObjectKey<TValue>(attachmentId), attachmentObject, approximateSize);
        }

        public bool TryGetAttachmentStream(string attachmentId, out AttachmentChunkComplex attachment)
        {
            attachment = null;
            return Enabled && _cache.TryGetValue(StreamKey(attachmentId), out attachment);
        }

        public void SetAttachmentStream(string attachmentId, AttachmentChunkComplex attachment)
        {
            if (Enabled && attachment != null)
                Set(StreamKey(attachmentId), attachment, attachment.Size);
        }

        public void RemoveAttachmentObject(string attachmentId)
        {
            if (!Enabled)
                return;
            // Objects are kept per deserialized type; every registered type's entry for the id goes.
            foreach (var key in _cache.Keys.OfType<string>().Where(k => k.StartsWith("obj:") && k.EndsWith(":" + attachmentId)).ToList())
                _cache.Remove(key);
        }

        public void RemoveAttachmentStream(string attachmentId)
        {
            if (Enabled)
                _cache.Remove(StreamKey(attachmentId));
        }

        public void Dispose() => _cache?.Dispose();
    }
}
