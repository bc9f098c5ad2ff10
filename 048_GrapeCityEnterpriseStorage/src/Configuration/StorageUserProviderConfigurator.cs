/*
 * Holds the function that produces an IUser from a service provider and requires that it has been
 * set. GetConfig returns null until SetUserProvider is called, and in that case ValidateConfig
 * throws StorageConfigurationException.
 */
using System;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageUserProviderConfig
    {
        public Func<IServiceProvider, IUser> UserProvider { get; set; }
    }

    internal class StorageUserProviderConfigurator : IStorageUserProviderConfigurator, IStorageConfigProvider<StorageUserProviderConfig>
    {
        private StorageUserProviderConfig _config;

        public StorageUserProviderConfig GetConfig()
        {
            return this._config;
        }

        public void SetUserProvider(Func<IServiceProvider, IUser> userProvider)
        {
            // Each call builds a new config object, so a config returned earlier by GetConfig
            // keeps the old provider.
            this._config = new StorageUserProviderConfig
            {
                UserProvider = userProvider
            };
        }

        public void ValidateConfig()
        {
            if (this._config == null)
            {
                throw new StorageConfigurationException("User provider is not configured.");
            }
        }
    }
}
