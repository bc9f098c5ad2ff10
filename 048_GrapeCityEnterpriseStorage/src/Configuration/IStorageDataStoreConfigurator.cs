/*
 * Chainable data store settings: either a built-in database type or an external IStorageDatabase
 * with a connection string, switches for LINQ client evaluation and concurrent factory
 * initialization, an attachment cache sized in bytes with sliding expiry, an envelope cache
 * provider, and a DbContext cache size.
 */
using System;
using GrapeCity.Enterprise.Storage.Databases;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageDataStoreConfigurator
    {
        IStorageDataStoreConfigurator UseDataStore(StorageEngineDatabaseType databaseType, string connectionString);
        IStorageDataStoreConfigurator UseExternalDataStore(IStorageDatabase externalDatabase, string connectionString);
        IStorageDataStoreConfigurator PreventLINQClientEvaluation(bool flag);
        IStorageDataStoreConfigurator UseAttachmentCache(uint cacheSizeInByte, TimeSpan slidingExpiryTime);
        IStorageDataStoreConfigurator UseEnvelopeCacheProvider(IEnvelopeCacheProvider envelopeCacheProvider);
        IStorageDataStoreConfigurator PreventMultiFactoryConcurrentInitialization(bool flag);
        IStorageDataStoreConfigurator ConfigDbContextCache(bool enabled, int entrySize);
        /// <summary>
        /// The default 209715200 equals 200 × 1024 × 1024.
        /// </summary>
        IStorageDataStoreConfigurator SetMaxAttachmentChunkSize(int maxChunkSize = 209715200);
    }
}
