using GrapeCity.Enterprise.Storage.Facade;
using System;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionFactoryExtensions10262021;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory extensions.
    /// </summary>
    public static class StorageSessionFactoryExtensions10262021
    {
        /// <summary>
        /// Get Version Update capability of sessions.
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <returns></returns>
        public static IVersionUpdateConfig VersionUpdateConfig(this IStorageSessionFactory sessionFactory) => sessionFactory.Extend10262021().VersionUpdateConfig;
    }
}
