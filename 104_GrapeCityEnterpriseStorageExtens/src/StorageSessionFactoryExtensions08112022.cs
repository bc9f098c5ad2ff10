/*
 * Public entry for the factory's runtime cache settings. It forwards through Extend08112022, which
 * throws StorageInternalException if the factory lacks the extension interface.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    public static class StorageSessionFactoryExtensions08112022
    {
        /// <summary>
        /// RoleAclCahce runtime config.
        /// </summary>
        public static IRoleAclCacheRuntimeConfig RoleAclCacheConfig(this IStorageSessionFactory sessionFactory)
        {
            return sessionFactory.Extend08112022().RoleAclCacheConfig;
        }
    }
}
