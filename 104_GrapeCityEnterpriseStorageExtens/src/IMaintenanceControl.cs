using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// This class is used for setup storage into maintenance mode when any operation may tamper the data.
    /// In maintenance mode, all reading and write operation will be blocked and raise <see cref="StorageMaintenanceException"/> exception.
    /// </summary>
    public interface IMaintenanceControl
    {
        /// <summary>
        /// In maintenace mode?
        /// </summary>
        public bool InMaintenanceMode { get; set; }
    }
}
