using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace Belrovan.Server.Services
{
    /// <summary>
    /// Turns a reference token (from an integration link or the sign-in cookie) into a JWT access
    /// token with the identity service's "delegation" grant, and keeps each exchanged token until
    /// shortly before it expires (or until the licence changes, ClearCache).
    /// </summary>
    public static class TokenExchangeService
    {
        private const string DelegationClientId = "delegation";
        private static readonly HttpClient Http = new HttpClient();
        private static readonly ConcurrentDictionary<string, (TokenResponse Response, DateTime ExpiresAt)> Cache = new();
        private static string _tokenEndpoint;

        public static void Init(IConfiguration configuration)
        {
            var identityUrl = configuration["IdentityServer:Url"] ?? configuration["IDENTSERVER_URL"];
            _tokenEndpoint = string.IsNullOrEmpty(identityUrl) ? null : identityUrl.TrimEnd('/') + "/connect/token";
        }

        public static void ClearCache()
        {
            Cache.Clear();
        }

        /// <summary>
        /// Null when the identity service refuses the token or cannot be reached.
        /// </summary>
        public static async Task<TokenResponse> GetTokenFromReferenceTokenAsync(string referenceToken)
        {
            if (string.IsNullOrEmpty(referenceToken) || _tokenEndpoint == null)
            {
                return null;
            }
            if (Cache.TryGetValue(referenceToken, out var cached) && cached.ExpiresAt > DateTime.UtcNow)
            {
                return cached.Response;
            }
            try
            {
                var response = await Http.RequestTokenAsync(new TokenRequest
                {
                    Address = _tokenEndpoint,
                    GrantType = "delegation",
                    ClientId = DelegationClientId,
                    ClientSecret = GrapeCity.Enterprise.Identity.Services.SecretGenerator.ConstSecret,
                    Parameters = { { "token", referenceToken } }
                });
                if (response.IsError)
                {
                    Log.Warning("Reference token exchange failed: {Error}", response.Error);
                    return null;
                }
                // Cached for all but the last minute of the token's lifetime.
                var lifetime = Math.Max(0, response.ExpiresIn - 60);
                Cache[referenceToken] = (response, DateTime.UtcNow.AddSeconds(lifetime));
                return response;
            }
            catch (Exception e)
            {
                Log.Warning(e, "Reference token exchange failed.");
                return null;
            }
        }
    }
}
