/*
 * Fetches the tenant list from the identity service configured under IdentityServer:Url.
 * GetTenantsAsync first polls a health-check endpoint until it answers with success. It then gets
 * a client-credentials access token through one shared TokenClient and calls the organizations API
 * with that bearer token, deserializing the JSON array into TenantBizModel objects. It returns
 * null when the service never becomes healthy or the organizations request fails.
 */
using IdentityModel.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services
{
    internal class TenantService : ITenantService
    {
        public const string TENANT_CLAIM_PREFIX = "tenant$";

        private string _identityServerUrl;

        private readonly ILogger<TenantService> _logger;

        private CancellationTokenSource _cancellation = new CancellationTokenSource();

        private readonly HttpClient _httpClient = new HttpClient();

        private readonly TokenClient _tokenClient = null;

        public TenantService(IConfiguration configuration, ILoggerFactory loggerFactory)
        {
            // Trailing slashes are trimmed, so appending paths such as /connect/token never
            // produces a double slash.
            _identityServerUrl = configuration["IdentityServer:Url"]?.TrimEnd('/');
            _logger = loggerFactory?.CreateLogger<TenantService>();

            // The token client reuses the same HttpClient as the other calls, and its settings are
            // fixed once here.
            _tokenClient = new TokenClient(_httpClient, new TokenClientOptions
            {
                Address = _identityServerUrl + "/connect/token",
                ClientId = "worker",
                ClientSecret = GrapeCity.Enterprise.Identity.Services.SecretGenerator.ConstSecret
            });
        }

        public async Task<IEnumerable<TenantBizModel>> GetTenantsAsync()
        {
            var identityStatus = await this.CheckIdentityOnlineAsync().ConfigureAwait(false);
            if (!identityStatus)
            {
                return null;
            }

            string accessToken = await this.GetAccessTokenAsync().ConfigureAwait(false);
            TenantBizModel[] tenants = null;
            // The query requests organizations with includeProps=true, and the response is read as
            // a JSON array that matches TenantBizModel.
            using (var msg = new HttpRequestMessage(HttpMethod.Get, _identityServerUrl + "/api/v1/organizations?includeProps=true"))
            {
                msg.Headers.Add("Authorization", "Bearer " + accessToken);
                using (var response = await _httpClient.SendAsync(msg).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        _logger.LogWarning("Request organization information failed");
                        return null;
                    }

                    var jsonString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    _logger?.LogDebug("Tenants is " + jsonString);
                    // Deserialized as an array, so a JSON body that is not an array throws.
                    tenants = JsonConvert.DeserializeObject<TenantBizModel[]>(jsonString);
                    return tenants;
                }
            }
        }

        private async Task<bool> CheckIdentityOnlineAsync()
        {
            var healthCheckUrl = _identityServerUrl.TrimEnd('/') + "/api/healthcheck";

            // Each failed attempt increments count, and the loop gives up once count exceeds 30.
            // At most 31 requests are sent, with 30 waits between them.
            int maxTry = 30;
            int count = 0;
            while (true)
            {
                var unavailable = false;
                using (var req = new HttpRequestMessage(HttpMethod.Get, healthCheckUrl))
                {
                    try
                    {
                        // Each probe times out after 10 seconds; a timeout throws, is caught and
                        // marks the service unavailable.
                        var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));
                        using (var res = await _httpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, tokenSource.Token).ConfigureAwait(false))
                        {
                            if (res.IsSuccessStatusCode)
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        unavailable = true;
                        _logger.LogWarning($"Identity Server Health Check Failed: {ex.Message}");
                    }
                }

                if (++count > maxTry)
                {
                    return false;
                }

                // After an exception such as a timeout, the next probe waits 10 seconds; after a
                // non-success status it waits 1 second. In the worst case, 31 timeouts plus 30
                // ten-second waits come to about 610 seconds.
                await Task.Delay(unavailable ? 1000 * 10 : 1000);
            }
        }

        private async Task<string> GetAccessTokenAsync()
        {
            var tokenResponse = await _tokenClient.RequestClientCredentialsTokenAsync("server_portal",null, _cancellation.Token).ConfigureAwait(false);

            return tokenResponse.AccessToken;
        }
    }
}
