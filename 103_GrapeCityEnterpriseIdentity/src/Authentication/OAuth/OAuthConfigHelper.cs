/*
 * Binds the "Authentication:OAuth" configuration section to a dictionary of OAuthConfig keyed by
 * scheme name, returning null when either section is absent.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;

namespace GrapeCity.Enterprise.Identity.Authentication.OAuth
{
    /// <summary>
    /// OAuth config helper
    /// </summary>
    public class OAuthConfigHelper
    {
        public static IDictionary<string, OAuthConfig> GetOAuthConfigs(IConfiguration config)
        {
            var authConfigSection = config?.GetSection("Authentication");
            if (authConfigSection.Exists())
            {
                var oauthSchemesSection = authConfigSection.GetSection("OAuth");
                if (oauthSchemesSection.Exists())
                {
                    // Child section names become dictionary keys, so
                    // Authentication:OAuth:GitHub:ClientId fills ["GitHub"].ClientId.
                    var schemesConfig = oauthSchemesSection.Get<Dictionary<string, OAuthConfig>>();
                    return schemesConfig;
                }
            }

            return null;
        }
    }
}
