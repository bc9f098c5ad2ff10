/*
 * Narrows a session factory to the interface exposing soft-deletion trigger configuration. The
 * check is a runtime type test, so a factory without it fails only when the extension is first
 * called.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    internal static class InternalStorageSessionFactoryExtensions01142022
    {
        public static IExtendedStorageSessionFactory01142022 Extend01142022(this IStorageSessionFactory sessionFactory)
        {
            if (sessionFactory is IExtendedStorageSessionFactory01142022 extSessionFactory)
                return extSessionFactory;
            throw new StorageInternalException("StorageSessionFactory didn't implement Fennetix.Storage.Extension interfaces ver-01142022.");
        }
    }
}
