// Stand-in for IdentityServer4.AccessTokenValidation (not served by NuGet): the options and the
// registration the identity service calls. JWT access tokens are checked against the authority's
// discovery document and keys by the framework's JwtBearer handler; the callers set no ApiName, so,
// as in the original without one, the audience is not checked.
using System;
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

        public string NameClaimType { get; set; } = "name";

        public string RoleClaimType { get; set; } = "role";

        public bool SaveToken { get; set; } = true;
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
                jwt.TokenValidationParameters.ValidateAudience = false;
                jwt.TokenValidationParameters.ValidTypes = new[] { "at+jwt", "JWT" };
            });
        }

        public static AuthenticationBuilder AddIdentityServerAuthentication(this AuthenticationBuilder builder, Action<IdentityServerAuthenticationOptions> configureOptions)
        {
            return builder.AddIdentityServerAuthentication("Bearer", configureOptions);
        }
    }
}
