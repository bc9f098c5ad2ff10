/*
 * Serves the list of loaded data providers and checks whether a provider and connection string can
 * open a connection. It also forwards a request for unavailable providers to a data source proxy
 * set in configuration. The constructor reads the proxy address and optional basic credentials
 * once, and the proxy call reuses them with one HttpClient shared by every instance. A failed
 * connection test still answers with a normal JSON body whose verified flag is 0, while a failed
 * proxy call produces an error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Dataset
{
    [Route("/api/dataprovider")]
    public class DataProviderController : NoCacheControllerBase<DataProviderController>
    {
        private readonly AuthenticationHeaderValue _authenticationHeaderValue;

        private readonly string _proxyUri;

        private readonly ILogger<DataProviderController> _logger;

        public DataProviderController(
            IConfiguration configuration,
            IHttpLoopback2 httpLoopback2,
            [FromServices]
            ILogger<DataProviderController> logger
        ) : base(configuration, httpLoopback2)
        {
            // Stays null when the setting is missing or empty.
            var dspmUri = configuration["DataSourceProxy:URI"];
            if (!string.IsNullOrEmpty(dspmUri))
            {
                _proxyUri = dspmUri;
            }

            var dspmAuthUsername = configuration["DataSourceProxy:Auth:UserName"];
            // The password is read only when a user name is set, so a header is built only when
            // both values are non-empty. Otherwise _authenticationHeaderValue stays null and proxy
            // requests go out without an Authorization header.
            var dspmAuthPassword = !string.IsNullOrEmpty(dspmAuthUsername) ? configuration["DataSourceProxy:Auth:Password"] : null;
            if (!string.IsNullOrEmpty(dspmAuthPassword))
            {
                var userPass = $"{dspmAuthUsername}:{dspmAuthPassword}";
                // Basic scheme: the UTF-8 bytes of "user:password" in Base64. For example, user a
                // and password b give "a:b" and then "YTpi".
                var basicAuth = Convert.ToBase64String(Encoding.UTF8.GetBytes(userPass));
                _authenticationHeaderValue = new AuthenticationHeaderValue("Basic", basicAuth);
            }

            _logger = logger;
        }

        /// <summary>
        /// Get the list of all data provider categories.
        /// </summary>
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<DataSourceCategory>), 200)]
        public IActionResult GetDataProviders(
            [FromServices]
            IProviderManager providerMgr)
        {

            // Each loaded provider is projected to its name, display name and category, and the
            // list is materialized before it is returned.
            var providerList = providerMgr.GetLoadedProviders(false).Select(p => new DataSourceCategory
            {
                Name = p.ProviderName,
                DisplayName = p.DisplayName,
                Category = p.Category
            }).ToList();

            return Ok(providerList);
        }

        /// <summary>
        /// Test connection string
        /// </summary>
        [HttpPost("verify")]
        public IActionResult TestConnection(
            [FromBody]
            DataSourceDocument model,
            [FromServices]
            IProviderManager providerMgr)
        {

            try
            {
                // Only opening the connection is tested, and the using block disposes the
                // connection right after Open succeeds.
                var (connection, extDataWrapper) = providerMgr.CreateConnection(model.Provider, model.ConnectionString);
                using (connection)
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Test connection failed.");
                // After logging, any exception from creating or opening the connection becomes a
                // 200 JSON body with verified 0 and the exception text.
                return new JsonResult(new
                {
                    verified = 0,
                    message = ex.Message
                });
            }
            return new JsonResult(new
            {
                verified = 1
            });
        }

        [HttpGet]
        [Route("unavailableproviders")]
        public async Task<IActionResult> GetUnavailableProvidersAsync()
        {
            try
            {
                var requestUri = _proxyUri + "/api/datasource/unavailableproviders/get";
                using var req = new HttpRequestMessage(HttpMethod.Get, requestUri);
                req.Headers.Authorization = _authenticationHeaderValue;
                using var res = await _httpClient.SendAsync(req).ConfigureAwait(false);
                // Non-success status codes throw here, so they reach the catch block and become
                // error code 5001, the same as network failures.
                res.EnsureSuccessStatusCode();
                var unavailableProviders = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The proxy's response body is passed on as an unparsed string, so the client
                // receives it as a JSON string value under providers.
                return new JsonResult(new
                {
                    succeed = true,
                    providers = unavailableProviders
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Get unavailable providers(async) failed.");
                return new ErrorResult(new DatasetPluginError(5001, e.Message));
            }
        }

        #region static fields

        /// <summary>
        /// Static, so every controller instance reuses one client and its connections instead of
        /// creating a new one per request.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        #endregion
    }
}
