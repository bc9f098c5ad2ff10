/*
 * Reads the "Authentication:OAuth" configuration section into OAuthConfig objects and returns null
 * when either section is absent.
 */
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.OAuth
{
    public class OAuthConfigHelper
    {
        public static IDictionary<string, OAuthConfig> GetOAuthConfigs(IConfiguration config)
        {
            var authSection = config?.GetSection(OAuthConsts.AuthenticationConfigSection);
            if(authSection.Exists())
            {
                var oAuthSection = authSection.GetSection(OAuthConsts.OAuthConfigSection);
                if(oAuthSection.Exists())
                {
                    // Each child section under OAuth binds to one OAuthConfig, and the child's
                    // name becomes its dictionary key.
                    var dictRep = oAuthSection.Get<Dictionary<string,OAuthConfig>>();
                    return dictRep;
                }
            }

            return null;
        }
    }
}
