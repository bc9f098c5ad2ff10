/*
 * Sets the ILoggerFactory kept in the storage logger configuration.
 */
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageLoggerConfigurator
    {
        void UseLoggerFactory(ILoggerFactory loggerFactory);
    }
}
