namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    /// <summary>
    /// Shared HTTP clients, so requests reuse one HttpClient instance.
    /// </summary>
    public static class DingTalkHttpClients
    {
        public const string IdentityServiceHttpClientName = "identity-service";

        public static readonly HttpClient DefaultHttpClient = new HttpClient();

        /// <summary>
        /// Address of the DingTalk open API; each provider sets it from its ApiBaseAddress setting.
        /// </summary>
        public static string ApiBaseAddress { get; set; } = DingTalkAuthenticationDefaults.ApiBaseAddress;
    }
}
