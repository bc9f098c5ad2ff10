/*
 * Builds a Google API OAuth authorization code flow from a client id and secret, with an optional
 * data store.
 */
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Util.Store;

namespace Grapecity.Enterprise.Server.Services.GoogleApis
{
    public interface IAuthorizationCodeFlowProvider
    {
        IAuthorizationCodeFlow CreateFlow(string clientId, string clientSecret, IDataStore dataStore = null, bool forceGetRefreshToken = false);
    }
}
