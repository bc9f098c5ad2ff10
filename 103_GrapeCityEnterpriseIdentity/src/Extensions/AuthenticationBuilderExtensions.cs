using System;
using GrapeCity.Enterprise.Identity.Authentication.OAuth;
using GrapeCity.Enterprise.Identity.Authentication.SSO;
using GSS.Authentication.CAS.AspNetCore;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OAuth;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.Identity.Extensions
{
    /// <summary>
    /// The sign-in schemes the settings ask for: single sign-on over CAS, OIDC or OAuth
    /// ("SSO" section, see <see cref="SSOConfigHelper"/>) and further OAuth logins
    /// ("Authentication:OAuth").
    /// </summary>
    public static class AuthenticationBuilderExtensions
    {
        public static AuthenticationBuilder AddSSO(this AuthenticationBuilder builder, IConfiguration config)
        {
            var ssoConfig = SSOConfigHelper.GetSSOConfig(config);
            if (ssoConfig == null || !ssoConfig.IsValid())
            {
                return builder;
            }

            var scheme = ssoConfig.AuthScheme;
            switch (ssoConfig.AuthProtocol)
            {
                case SSOAuthProtocol.CAS:
                    builder.Services.AddOptions<CasAuthenticationOptions>(scheme)
                        .Configure<IServiceProvider>((options, sp) => ssoConfig.CopyToCasOptions(sp, options));
                    builder.AddCAS(scheme, _ => { });
                    break;
                case SSOAuthProtocol.OIDC:
                    builder.Services.AddOptions<OpenIdConnectOptions>(scheme)
                        .Configure<IServiceProvider>((options, sp) => ssoConfig.CopyToOidcOptions(sp, options));
                    builder.AddOpenIdConnect(scheme, _ => { });
                    break;
                case SSOAuthProtocol.OAUTH:
                    builder.Services.AddOptions<OAuthOptions>(scheme)
                        .Configure<IServiceProvider>((options, sp) => ssoConfig.CopyToOAuthOptions(sp, options));
                    builder.AddOAuth(scheme, _ => { });
                    break;
            }

            return builder;
        }

        public static AuthenticationBuilder AddOAuthLogins(this AuthenticationBuilder builder, IConfiguration config)
        {
            var oauthConfigs = OAuthConfigHelper.GetOAuthConfigs(config);
            if (oauthConfigs == null)
            {
                return builder;
            }

            foreach (var (scheme, oauthConfig) in oauthConfigs)
            {
                if (oauthConfig != null && oauthConfig.IsValid())
                {
                    builder.AddOAuth(scheme, options => oauthConfig.CopyToOAuthOptions(scheme, options));
                }
            }

            return builder;
        }
    }
}
