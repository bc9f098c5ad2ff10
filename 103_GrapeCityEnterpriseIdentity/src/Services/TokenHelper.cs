using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Controllers.Account;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using IdentityModel.Client;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.Services
{
    /// <summary>
    /// Gets the tokens of a signed-in user from the service's own token endpoint with a password grant.
    /// The request carries who signs in and how: the provider, a security provider's or JWT token in
    /// place of the password, and the tenant path (ResourceOwnerValidator reads the same names).
    /// </summary>
    public static class TokenHelper
    {
        public const string KeyGrantType = "grant_type";
        public const string KeyUserName = "username";
        public const string KeyPassword = "password";
        public const string KeyProvider = "provider";
        public const string KeyJwtToken = "jwt_token";
        public const string KeyExternalToken = "ext_token";
        public const string KeyTenantPath = "tenant_path";

        /// <summary>
        /// The portal client signs its users in.
        /// </summary>
        public const string ClientId = "http-portal";

        /// <summary>
        /// The tokens to keep with the sign-in cookie (access_token, refresh_token, token_type,
        /// expires_at); null when the token endpoint refuses.
        /// </summary>
        public static async Task<IEnumerable<AuthenticationToken>> GetTokenAsync(string identityServerUrl, TokenGenerationContext context, HttpClient client, ILogger logger)
        {
            var parameters = new Parameters();
            if (!string.IsNullOrEmpty(context.ProviderName))
            {
                parameters.Add(KeyProvider, context.ProviderName);
            }

            if (!string.IsNullOrEmpty(context.JwtToken))
            {
                parameters.Add(KeyJwtToken, context.JwtToken);
            }

            if (!string.IsNullOrEmpty(context.ExtToken))
            {
                parameters.Add(KeyExternalToken, context.ExtToken);
            }

            if (!string.IsNullOrEmpty(context.TenantPath))
            {
                parameters.Add(KeyTenantPath, context.TenantPath);
            }

            var response = await client.RequestPasswordTokenAsync(new PasswordTokenRequest
            {
                Address = identityServerUrl.TrimEnd('/') + "/connect/token",
                ClientId = ClientId,
                ClientSecret = SecretGenerator.ConstSecret,
                Scope = string.Join(' ', ClientScopeConsts.DefaultClientScopes.Append("offline_access")),
                UserName = context.UserName,
                // The token endpoint refuses a password grant without a password; a sign-in by token
                // sends its token in its place (ResourceOwnerValidator then reads the token).
                Password = context.Password ?? context.ExtToken ?? context.JwtToken,
                Parameters = parameters
            });

            if (response.IsError)
            {
                logger?.LogWarning($"Request token for user '{context.UserName}' failed: {response.Error} {response.ErrorDescription}");
                return null;
            }

            var tokens = new List<AuthenticationToken>
            {
                new AuthenticationToken { Name = "access_token", Value = response.AccessToken },
                new AuthenticationToken { Name = "token_type", Value = response.TokenType },
                new AuthenticationToken
                {
                    Name = "expires_at",
                    Value = DateTime.UtcNow.AddSeconds(response.ExpiresIn).ToString("o", CultureInfo.InvariantCulture)
                }
            };
            if (!string.IsNullOrEmpty(response.RefreshToken))
            {
                tokens.Add(new AuthenticationToken { Name = "refresh_token", Value = response.RefreshToken });
            }

            return tokens;
        }
    }
}
