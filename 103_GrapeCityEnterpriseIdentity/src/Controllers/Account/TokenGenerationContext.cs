namespace GrapeCity.Enterprise.Identity.Controllers.Account
{
    /// <summary>
    /// Who signs in, through which provider, and into which tenant.
    /// </summary>
    public class TokenGenerationContext
    {
        public UserProviderTypes? ProviderType { get; set; }

        public string ProviderName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string ExtToken { get; set; }

        public string JwtToken { get; set; }

        public string TenantId { get; set; }

        public string TenantPath { get; set; }
    }
}
