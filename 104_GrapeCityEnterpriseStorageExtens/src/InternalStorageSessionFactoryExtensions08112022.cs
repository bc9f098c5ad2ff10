/*
 * Casts a session factory to an interface that exposes a runtime cache configuration, and the
 * public RoleAclCacheConfig extension reads it through this cast. A factory without the interface
 * makes the call throw StorageInternalException.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    // The following interfaces and methods are internal purpose and MUST NOT be used by any clients.
    internal static class InternalStorageSessionFactoryExtensions08112022
    {
        public static IExtendedStorageSessionFactory08112022 Extend08112022(this IStorageSessionFactory sessionFactory)
        {
            if (sessionFactory is IExtendedStorageSessionFactory08112022 extended)
            {
                return extended;
            }

            throw new StorageInternalException("StorageSessionFactory didn't implement Fennetix.Storage.Extension interfaces ver-01142022.");
        }
    }

    public interface IExtendedStorageSessionFactory08112022
    {
        /// <summary>
        /// The returned object is the chaining config whose Enable and Disable calls act per entity
        /// type or on all types.
        /// </summary>
        IRoleAclCacheRuntimeConfig RoleAclCacheConfig { get; }
    }
}
