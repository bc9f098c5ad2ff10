/*
 * Narrows a session factory to the interface exposing envelope cache and trigger configuration.
 * Both public factory extensions go through this cast, so an unsupported factory throws
 * StorageInternalException.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionFactoryExtensions
    {
        public static IExtendedStorageSessionFactory Extend(this IStorageSessionFactory sessionFactory)
        {
            if (sessionFactory is IExtendedStorageSessionFactory extSessionFactory)
                return extSessionFactory;
            throw new StorageInternalException("StorageSessionFactory didn't implement Fennetix.Storage.Extension interfaces.");
        }
    }
}
