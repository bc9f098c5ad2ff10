using GrapeCity.Enterprise.Storage.Facade;
using System.Runtime.ExceptionServices;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionFactoryExtensions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory Extensions
    /// </summary>
    public static class StorageSessionFactoryExtensions
    {
        /// <summary>
        /// Get Value Cache capability of sessions.
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <returns></returns>
        public static IEnvelopeCacheRuntimeConfig EnvelopeCacheConfig(this IStorageSessionFactory sessionFactory) => sessionFactory.Extend().EnvelopeCacheConfig;

        /// <summary>
        ///Get Trigger capability of sessions.
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <returns></returns>
        public static ITriggerRuntimeConfig TriggerConfig(this IStorageSessionFactory sessionFactory) => sessionFactory.Extend().TriggerConfig;
    }
}
