/*
 * Creates a FlowMetaData from client credentials, a user id and a data store, optionally forcing a
 * refresh token.
 */
using Google.Apis.Util.Store;

namespace Grapecity.Enterprise.Server.Services.GoogleApis
{
    public interface IFlowMetaDataProvider
    {
        FlowMetaData CreateFlowMetaData(string clientId, string clientSecret, string userId, IDataStore dataStore, bool forceGetRefreshToken = false);
    }
}
