/*
 * Narrows a session factory to the interface exposing version update configuration for
 * VersionUpdateConfig. A factory of any other type makes the call throw StorageInternalException
 * rather than return null.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionFactoryExtensions10262021
    {
        public static IExtendedStorageSessionFactory10262021 Extend10262021(this IStorageSessionFactory sessionFactory)
        {
            if (sessionFactory is IExtendedStorageSessionFactory10262021 extSessionFactory)
                return extSessionFactory;
            throw new StorageInternalException("StorageSessionFactory didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }
}
