/*
 * Holds the execute session configuration and stores the alternative read permission that the
 * caller picks. ValidateConfig throws StorageConfigurationException unless that value is exactly
 * one of Execute, Update, ChangePermission, Read or Delete. It then clears the Read flag from the
 * value, so a configured Read becomes zero.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageExecuteSessionConfigurator : IStorageExecuteSessionConfigurator, IStorageConfigProvider<StorageExecuteSessionConfig>
    {
        /// <summary>
        /// Created once and returned by reference from GetConfig, so later changes are visible to
        /// anyone already holding the config.
        /// </summary>
        private readonly StorageExecuteSessionConfig _config = new StorageExecuteSessionConfig();

        public StorageExecuteSessionConfig GetConfig()
        {
            return this._config;
        }

        public void UseAlternativeReadPermission(Operations operation)
        {
            this._config.UseAlternativeReadPermission = operation;
        }

        public void ValidateConfig()
        {
            // Only a single listed operation passes; a combination of flags such as Update |
            // Delete equals none of them and throws.
            if (this._config.UseAlternativeReadPermission != Operations.Execute &&
                this._config.UseAlternativeReadPermission != Operations.Update &&
                this._config.UseAlternativeReadPermission != Operations.ChangePermission &&
                this._config.UseAlternativeReadPermission != Operations.ChangePermission &&
                this._config.UseAlternativeReadPermission != Operations.Read &&
                this._config.UseAlternativeReadPermission != Operations.Delete)
            {
                throw new StorageConfigurationException("Invalid alternative READ permission configured.");
            }


            // Because x & ~x is zero, Read turns into the empty value here, and this must follow
            // the check, which accepts Read.
            this._config.UseAlternativeReadPermission &= ~Operations.Read; // Remove Read operation
        }
    }
}
