using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.Diagnostics.CodeAnalysis;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionFactoryExtensions12012021;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory extensions.
    /// </summary>
    public static class StorageSessionFactoryExtensions12012021
    {
        /// <summary>
        /// Get <see cref="IMaintenanceControl"/>.
        /// This is used for setup storage into maintenance mode when any operation may tamper the data.
        /// In maintenance mode, all reading and write operation will be blocked and raise <see cref="StorageMaintenanceException"/> exception.
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <returns></returns>
        public static IMaintenanceControl MaintenanceControl(this IStorageSessionFactory sessionFactory) => sessionFactory.Extend12012021().MaintenanceControl;
    }
}
