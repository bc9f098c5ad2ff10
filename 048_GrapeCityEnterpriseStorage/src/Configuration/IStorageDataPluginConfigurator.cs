/*
 * Adds data plugin items in a chainable way and sets the DataModelValidationPolicy applied to the
 * database.
 */
namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageDataPluginConfigurator
    {
        IStorageDataPluginConfigurator AddPlugin(StorageDataPluginConfigItem plugin);
        void SetModelValidationPolicy(DataModelValidationPolicy policy);
    }
}
