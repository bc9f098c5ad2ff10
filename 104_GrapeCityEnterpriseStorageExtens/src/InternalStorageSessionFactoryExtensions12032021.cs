/*
 * Narrows a session factory to the interface exposing the raw SQL entry point. RawSQLFacade
 * depends on this cast, and an unsupported factory throws StorageInternalException instead of
 * returning a facade.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionFactoryExtensions12032021
    {
        public static IExtendedStorageSessionFactory12032021 Extend12032021(this IStorageSessionFactory sessionFactory)
        {
            if (sessionFactory is IExtendedStorageSessionFactory12032021 extSessionFactory)
                return extSessionFactory;
            throw new StorageInternalException("StorageSessionFactory didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }
}
