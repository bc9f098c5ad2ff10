using Google.Apis.Auth.OAuth2.Flows;

namespace Grapecity.Enterprise.Server.Services.GoogleApis
{
    /// <summary>
    /// A Google authorization code flow (client, scopes, token store) and the user id its tokens
    /// are stored under.
    /// </summary>
    public class FlowMetaData
    {
        public FlowMetaData(IAuthorizationCodeFlow flow, string userId)
        {
            Flow = flow;
            UserId = userId;
        }

        public IAuthorizationCodeFlow Flow { get; }

        public string UserId { get; }
    }
}
