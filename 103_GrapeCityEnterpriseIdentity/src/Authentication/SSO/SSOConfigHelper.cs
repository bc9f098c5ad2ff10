using Microsoft.Extensions.Configuration;

namespace GrapeCity.Enterprise.Identity.Authentication.SSO
{
    /// <summary>
    /// SSO config helper
    /// </summary>
    public class SSOConfigHelper
    {
        /// <summary>
        /// Read the "Authentication:SSO" config section to get the SSO configuration.
        /// </summary>
        public static SSOConfig GetSSOConfig(IConfiguration config)
        {
            var authConfigSection = config?.GetSection("Authentication");
            if (authConfigSection.Exists())
            {
                var ssoSchemesSection = authConfigSection.GetSection("SSO");
                if (ssoSchemesSection.Exists())
                {
                    // Binds the whole "Authentication:SSO" section to one config. A null config
                    // throws at Exists, because the ?. leaves null.
                    var schemeConfig = ssoSchemesSection.Get<SSOConfig>();
                    return schemeConfig;
                }
            }

            return null;
        }
    }
}
