using Google.Apis.Util.Store;

namespace Grapecity.Enterprise.Server.Services.GoogleApis
{
    /// <summary>
    /// Configuration and Null ignore tenantId, so callers may pass null for those types.
    /// </summary>
    public interface IDataStoreProvider
    {
        /// <summary>
        /// Create an instance of IDataStore
        /// </summary>
        /// <param name="type">DataStore type</param>
        /// <param name="tenantId">Only used for type==Temp</param>
        /// <param name="detectValidKey">Whether automatically detect valid key for type==Temp</param>
        IDataStore CreateDataStore(DataStoreType type, string tenantId, bool detectValidKey = true);
    }
}
