/*
 * Offers chained EnableSoftDeletion calls, taking either a generic argument or a Type, and both
 * add to one StorageDeletionPolicyConfig. GetConfig returns that same instance, and ValidateConfig
 * makes no checks.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageDeletionPolicyConfigurator:
        IStorageDeletionPolicyConfigurator,
        IStorageConfigProvider<StorageDeletionPolicyConfig>
    {
        private StorageDeletionPolicyConfig _config = new StorageDeletionPolicyConfig();

        public IStorageDeletionPolicyConfigurator EnableSoftDeletion<TEntity>()
        {
            _config.EnableSoftDelete(typeof(TEntity));
            return this;
        }

        /// <summary>
        /// Registering the same type twice is harmless, because the underlying set keeps one entry.
        /// </summary>
        public IStorageDeletionPolicyConfigurator EnableSoftDeletion(Type entityType)
        {
            _config.EnableSoftDelete(entityType);
            return this;
        }

        public StorageDeletionPolicyConfig GetConfig()
        {
            return _config;
        }

        public void ValidateConfig()
        {
        }
    }
}
