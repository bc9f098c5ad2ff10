namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider.DingTalk
{
    /// <summary>
    /// Shared HTTP clients, so requests reuse one HttpClient instance.
    /// </summary>
    public static class DingTalkHttpClients
    {
        public const string IdentityServiceHttpClientName = "identity-service";

        public static readonly HttpClient DefaultHttpClient = new HttpClient();
    }
}
