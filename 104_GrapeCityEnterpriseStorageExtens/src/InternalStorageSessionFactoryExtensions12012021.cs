/*
 * Narrows a session factory to the interface exposing maintenance mode control. MaintenanceControl
 * relies on this cast, so unsupported factories throw StorageInternalException before the mode can
 * be read or set.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionFactoryExtensions12012021
    {
        public static IExtendedStorageSessionFactory12012021 Extend12012021(this IStorageSessionFactory sessionFactory)
        {
            if (sessionFactory is IExtendedStorageSessionFactory12012021 extSessionFactory)
                return extSessionFactory;
            throw new StorageInternalException("StorageSessionFactory didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }
}
