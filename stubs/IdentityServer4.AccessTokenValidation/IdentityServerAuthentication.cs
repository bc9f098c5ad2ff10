// Stand-in for IdentityServer4.AccessTokenValidation (not served by NuGet): the options and the
// registration the identity service calls. JWT access tokens are checked against the authority's
// discovery document and keys by the framework's JwtBearer handler; with no ApiName, the audience is
// not checked, as in the original.
using System;
using System.Net.Http;
using IdentityServer4.AccessTokenValidation;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;

namespace IdentityServer4.AccessTokenValidation
{
    public class IdentityServerAuthenticationOptions
    {
        /// <summary>Base address of the token server.</summary>
        public string Authority { get; set; }

        public bool RequireHttpsMetadata { get; set; } = true;

        /// <summary>Name of the API; when set, tokens must carry it as audience.</summary>
        public string ApiName { get; set; }

        public string NameClaimType { get; set; } = "name";

        public string RoleClaimType { get; set; } = "role";

        public bool SaveToken { get; set; } = true;

        /// <summary>Handler for the requests to the token server (discovery document and keys).</summary>
        public HttpMessageHandler JwtBackChannelHandler { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class IdentityServerAuthenticationExtensions
    {
        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder, string authenticationScheme, Action<IdentityServerAuthenticationOptions> configureOptions)
        {
            var options = new IdentityServerAuthenticationOptions();
            configureOptions?.Invoke(options);
            return builder.AddJwtBearer(authenticationScheme, jwt =>
            {
                jwt.Authority = options.Authority;
                jwt.RequireHttpsMetadata = options.RequireHttpsMetadata;
                jwt.SaveToken = options.SaveToken;
                jwt.MapInboundClaims = false;
                jwt.TokenValidationParameters.NameClaimType = options.NameClaimType;
                jwt.TokenValidationParameters.RoleClaimType = options.RoleClaimType;
                jwt.TokenValidationParameters.ValidateAudience = !string.IsNullOrEmpty(options.ApiName);
                jwt.TokenValidationParameters.ValidAudience = options.ApiName;
                jwt.TokenValidationParameters.ValidTypes = new[] { "at+jwt", "JWT" };
                if (options.JwtBackChannelHandler != null)
                {
                    jwt.BackchannelHttpHandler = options.JwtBackChannelHandler;
                }
            });
        }

        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder, Action<IdentityServerAuthenticationOptions> configureOptions)
        {
            return builder.AddIdentityServerAuthentication("Bearer", configureOptions);
        }
    }
}
