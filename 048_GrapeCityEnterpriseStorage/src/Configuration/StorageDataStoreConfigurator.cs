/*
 * Builds one StorageDataStoreConfig through chained setters, each of which writes one or two
 * settings and returns the configurator. Attachment cache arguments are checked on entry and throw
 * StorageConfigurationException when too small. ValidateConfig only requires a connection string.
 * GetConfig fills in a default envelope cache provider when none was set, then returns the same
 * instance each time.
 */
using GrapeCity.Enterprise.Storage.Databases;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Servicing;
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageDataStoreConfigurator : IStorageDataStoreConfigurator, IStorageConfigProvider<StorageDataStoreConfig>
    {
        private readonly StorageDataStoreConfig _config;

        public StorageDataStoreConfigurator()
        {
            _config = new StorageDataStoreConfig();
        }

        public StorageDataStoreConfig GetConfig()
        {
            // The default is created lazily here, so UseEnvelopeCacheProvider(null) falls back to
            // the fake provider instead of leaving the field null.
            if (_config.EnvelopeCacheProvider == null)
            {
                _config.EnvelopeCacheProvider = new FakeEnvelopeCacheProvider(new FakeEnvelopeCacheOption());
            }

            return _config;
        }

        public IStorageDataStoreConfigurator UseDataStore(StorageEngineDatabaseType databaseType, string connectionString)
        {
            _config.DatabaseType = databaseType;
            _config.ConnectionString = connectionString;
            return this;
        }

        public void ValidateConfig()
        {
            if (_config == null)
            {
                throw new StorageConfigurationException($"Data store is not configured.");
            }

            // Only the connection string is required; it can come from either UseDataStore or
            // UseExternalDataStore.
            if (string.IsNullOrEmpty(_config.ConnectionString))
            {
                throw new StorageConfigurationException($"Connection string of data store is not configured.");
            }
        }

        public IStorageDataStoreConfigurator PreventLINQClientEvaluation(bool flag)
        {
            _config.PreventClientLINQEvaluation = flag;
            return this;
        }

        public IStorageDataStoreConfigurator UseAttachmentCache(uint cacheSizeInByte, TimeSpan slidingExpiryTime)
        {
            // 10485760 is 10 × 1024 × 1024 bytes. A value of 10485759 throws, while 10485760 is
            // accepted.
            if (cacheSizeInByte < 10485760)
            {
                throw new StorageConfigurationException("Attachment cache size of data store can not be less than 10Mb.");
            }
            // The bound is inclusive: exactly 60 seconds passes, and 59 seconds throws.
            if (slidingExpiryTime < TimeSpan.FromMinutes(1))
            {
                throw new StorageConfigurationException("Attachment cache entry sliding expiry timeout can not be less than 1 minute.");
            }

            // Each call replaces the whole cache settings object, so the size and the timeout are
            // always set together.
            _config.AttachmentCacheConfig = new AttachmentCacheConfig
            {
                AttachmentCacheSize = cacheSizeInByte,
                AttachmentSlidingExpiryTimeout = slidingExpiryTime
            };

            return this;
        }

        public IStorageDataStoreConfigurator UseEnvelopeCacheProvider(IEnvelopeCacheProvider envelopeCacheProvider)
        {
            _config.EnvelopeCacheProvider = envelopeCacheProvider;
            return this;
        }

        public IStorageDataStoreConfigurator PreventMultiFactoryConcurrentInitialization(bool flag)
        {
            _config.PreventMultiFactoryConcurrentInitialization = flag;
            return this;
        }

        public IStorageDataStoreConfigurator ConfigDbContextCache(bool enabled, int entrySize)
        {
            // When the cache is disabled or entrySize is zero or negative, any earlier value is
            // kept. Sizes below 128 are raised to 128: 50 becomes 128, and 500 stays 500.
            if (enabled && entrySize > 0)
            {
                _config.DbContextCacheSize = Math.Max(entrySize, 128);
            }

            return this;
        }

        public IStorageDataStoreConfigurator UseExternalDataStore(IStorageDatabase externalDatabase, string connectionString)
        {
            // This writes the same ConnectionString as UseDataStore, so whichever is called last
            // wins. DatabaseType is left as it was.
            _config.ExternalDatabase = externalDatabase;
            _config.ConnectionString = connectionString;
            return this;
        }

        /// <summary>
        /// The default of 209715200 is 200 × 1024 × 1024 bytes. No range check is made on the
        /// value.
        /// </summary>
        public IStorageDataStoreConfigurator SetMaxAttachmentChunkSize(int maxChunkSize = 209715200)
        {
            _config.MaxAttachmentChunkSize = maxChunkSize;
            return this;
        }
    }
}
