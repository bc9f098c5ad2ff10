/*
 * Exposes a finished configuration object and a check that validates it.
 */
namespace GrapeCity.Enterprise.Storage.Configuration
{
    internal interface IStorageConfigProvider<out TConfig>
    {
        TConfig GetConfig();

        void ValidateConfig();
    }
}
