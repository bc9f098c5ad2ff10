/*
 * Collects data plugin entries and the model validation policy into one StorageDataPluginConfig,
 * which GetConfig hands out as the same live instance. AddPlugin requires every plugin to have a
 * name and refuses a second plugin whose name matches an earlier one. It returns the configurator
 * so that calls can be chained.
 */
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal class StorageDataPluginConfigurator:
        IStorageDataPluginConfigurator,
        IStorageConfigProvider<StorageDataPluginConfig>
    {
        private readonly StorageDataPluginConfig _config = new StorageDataPluginConfig();

        public IStorageDataPluginConfigurator AddPlugin(StorageDataPluginConfigItem plugin)
        {
            if (string.IsNullOrEmpty(plugin.PluginName))
            {
                throw new StorageConfigurationException("Name of data plugin config can not be empty.");
            }
            // The comparison ignores case, so adding "sales" after "Sales" throws. Entries already
            // in the list passed the empty-name check above, so their names are never null here.
            if (_config.DataPlugins.Any(p => p.PluginName.Equals(plugin.PluginName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new StorageConfigurationException("Duplicated name of data plugin config found.");
            }

            _config.DataPlugins.Add(plugin);
            return this;
        }

        /// <summary>
        /// The returned object is not a copy: a later AddPlugin or SetModelValidationPolicy call
        /// still changes what the caller holds.
        /// </summary>
        public StorageDataPluginConfig GetConfig()
        {
            return _config;
        }

        public void SetModelValidationPolicy(DataModelValidationPolicy policy)
        {
            _config.DataModelValidationPolicy = policy;
        }

        public void ValidateConfig()
        {
        }
    }
}
