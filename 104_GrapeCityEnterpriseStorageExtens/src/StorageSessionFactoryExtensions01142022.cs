/*
 * Public entry for registering soft-deletion triggers on a session factory. It reads the property
 * through the internal cast, which throws when the factory lacks that capability.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System.Runtime.CompilerServices;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionFactoryExtensions01142022;

namespace GrapeCity.Enterprise.Storage.Extension
{
    public static class StorageSessionFactoryExtensions01142022
    {
        public static ISoftDeletionTriggerRuntimeConfig SoftDeletionTriggerConfig(this IStorageSessionFactory sessionFactory) =>
             sessionFactory.Extend01142022().SoftDeletionTriggerConfig;
    }
}
