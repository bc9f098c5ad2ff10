/*
 * Keeps a mutable logger configuration whose factory is NullLoggerFactory.Instance until
 * UseLoggerFactory replaces it. GetConfig returns that same instance, and validation accepts any
 * state.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageLoggerConfig
    {
        /// <summary>
        /// With the null factory as default, loggers created from an unconfigured setup discard
        /// their output instead of being absent.
        /// </summary>
        public ILoggerFactory LoggerFactory { get; set; } = NullLoggerFactory.Instance;
    }
    internal class StorageLoggerConfigurator : IStorageLoggerConfigurator, IStorageConfigProvider<StorageLoggerConfig>
    {
        private readonly StorageLoggerConfig _config = new StorageLoggerConfig();

        public StorageLoggerConfig GetConfig()
        {
            return this._config;
        }

        public void UseLoggerFactory(ILoggerFactory loggerFactory)
        {
            this._config.LoggerFactory = loggerFactory;
        }

        public void ValidateConfig()
        {
            // NOP
        }
    }
}
