namespace GrapeCity.Enterprise.Data.DataSource.Common.Authentication
{
    /// <summary>
    /// Credentials of a network data source: user name and password for basic authentication, plus
    /// the token endpoint, client and scope for OAuth 2.0 (password or client-credentials grant).
    /// </summary>
    public class AuthenticationSettings
    {
        public string TokenEndpoint { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Scope { get; set; }

        public GrantType GrantType { get; set; } = GrantType.password;
    }
}
