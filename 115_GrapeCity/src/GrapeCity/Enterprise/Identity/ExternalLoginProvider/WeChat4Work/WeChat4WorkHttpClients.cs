using System.Net.Http;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.WeChat4Work
{
    /// <summary>
    /// Shared client reused across calls so that each request does not open new sockets.
    /// </summary>
    public static class WeChat4WorkHttpClients
    {
        public const string IdentityServiceHttpClientName = "identity-service";

        public static readonly HttpClient DefaultHttpClient = new HttpClient();

        /// <summary>
        /// Address of the platform's server API; each provider sets it from its ApiBaseAddress
        /// setting.
        /// </summary>
        public static string ApiBaseAddress { get; set; } = WeChat4WorkAuthenticationDefaults.ApiBaseAddress;
    }
}
