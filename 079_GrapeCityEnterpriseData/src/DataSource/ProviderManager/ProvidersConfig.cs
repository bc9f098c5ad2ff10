using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    /// <summary>
    /// Provider Config Object, used to store provider configs of current environment, the values inside are not necessarily realistic.
    /// </summary>
    public class ProvidersConfig
    {
        /// <summary>
        /// Path to the plugin Provider folder
        /// </summary>
        public string[] Directories { get; set; }

        /// <summary>
        /// Whether to include Provider inside the app domain, default is false.
        /// </summary>
        public bool SearchInAppDomain { get; set; }
    }

    /// <summary>
    /// Storage Config Object, used to store storage configs of current environment, the values inside are not necessarily realistic, including the type and connection string of the storage.
    /// </summary>
    public class DataExtractionConfig
    {
        /// <summary>
        /// The connection string of underlying storage
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// The type of underlying storage
        /// </summary>
        public string StorageType { get; set; }
    }

    /// <summary>
    /// Loaded Provider info Object, used to stored loaded Provider information of current environment, contains Provider type, name, display name, parameter declarations, and connection type.
    /// </summary>
    public class LoadedProviderInfo
    {

        /// <summary>
        /// Whether or not it can be imported into the local database, which is available in the downstream applications.
        /// </summary>
        public bool IsExtractionDataAccessProvider { get; set; }

        /// <summary>
        /// The editor configuration of LDM.
        /// </summary>
        public string EditorConfig { get; set; }

        /// <summary>
        /// The provider info object.
        /// </summary>
        public ProviderInfoBase ProviderInfo { get; set; }
    }
}
