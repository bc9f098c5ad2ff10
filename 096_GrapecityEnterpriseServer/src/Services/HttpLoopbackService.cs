/*
 * Sends HTTP requests from the server back to one of its own local addresses, and lets the
 * receiving side recognize them. Construction picks a loopback base address from the "urls" and
 * "LoopbackUrl" settings. Every send path then rebases relative targets onto that address and
 * stamps a per-process marker header. It sends through the named client "for-loopback" and is
 * cancelled when the current incoming request aborts. IsValidLoopbackRequest is the receiving-side
 * check for that marker. The passAuthToken overload also forwards the caller's Bearer token before
 * taking the same path.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    public class HttpLoopbackService : IHttpLoopback, IHttpLoopback2
    {
        private readonly IHttpContextAccessor _httpCtxAccessor;
        private readonly IHttpClientFactory _httpClientFactory;

        private static readonly string LoopbackRequestHeaderName = "loopback-request";
        /// <summary>
        /// Generated once per process when the type is first used, so a request passes
        /// IsValidLoopbackRequest only when it carries this exact value, which another process or a
        /// restarted one will not have.
        /// </summary>
        private static readonly string LoopbackReuqestHeaderValue = Guid.NewGuid().ToString("N");

        public string LoopbackUrl => LoopbackUri.ToString();
        public Uri LoopbackUri { get; }

        public static bool IsValidLoopbackRequest(HttpRequest req) =>
            req.Headers.Any(h => h.Key == LoopbackRequestHeaderName && h.Value == LoopbackReuqestHeaderValue);

        public HttpLoopbackService(IConfiguration configuration,
            ILogger<HttpLoopbackService> logger, IHttpClientFactory httpClientFactory, IHttpContextAccessor httpCtxAccessor)
        {
            _httpCtxAccessor = httpCtxAccessor ?? throw new ArgumentNullException(nameof(httpCtxAccessor));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            // Resolved once here; a missing or unmatched setting throws, so the service cannot be
            // constructed without a usable loopback address.
            LoopbackUri = new Uri(GetLoopbackUriFromConfig(configuration, logger), UriKind.Absolute);
        }

        private string GetLoopbackUriFromConfig(IConfiguration configuration, ILogger<HttpLoopbackService> logger)
        {
            var urls = configuration.GetValue<string>("urls");
            if (urls == null)
            {
                string error = "Failed to initialize loopback service - no urls settings provided in {urls} configuration";
                logger.LogCritical(error);
                throw new ApplicationException(error);
            }
            var availableUrls = urls.Replace("*", "localhost").Split(';');
            var loopbackUrls = availableUrls.Where(url => url.Contains("localhost") || url.Contains("127.0.0.1"));
            if (!loopbackUrls.Any())
            {
                string error = "Failed to initialize loopback service - no localhost address provided in {urls} configuration";
                logger.LogCritical(error);
                throw new ApplicationException(error);
            }
            string selectedUrl = configuration.GetValue<string>("LoopbackUrl");
            // An explicit LoopbackUrl must equal one candidate string exactly, as it reads after
            // the wildcard replacement.
            if (!String.IsNullOrEmpty(selectedUrl) && !loopbackUrls.Any(url => url.Equals(selectedUrl)))
            {
                string error = $"Failed to initialize loopback service - no URL matching to loopback URL {selectedUrl} found in {{urls}} configuration";
                logger.LogCritical(error);
                throw new ApplicationException(error);
            }
            if (String.IsNullOrEmpty(selectedUrl) && loopbackUrls.Count() == 1)
            {
                selectedUrl = loopbackUrls.First();
            }
            logger.LogInformation("LoopbackUrl set to {@loopback}.", selectedUrl);

            return selectedUrl;
        }

        private void AddLoopbackRequestHeader(ref HttpRequestMessage reqMsg)
        {
            // Skip adding header if there already exsists one
            if (!reqMsg.Headers.Any(h => string.Equals(h.Key, LoopbackRequestHeaderName)))
            {
                reqMsg.Headers.Add(LoopbackRequestHeaderName, LoopbackReuqestHeaderValue);
            }
        }

        public async Task<HttpResponseMessage> SendAsync(string endpoint, HttpRequestMessage httpRequestMessage)
        {
            var httpClient = _httpClientFactory.CreateClient("for-loopback");
            var baseUri = new Uri(LoopbackUrl, UriKind.Absolute);
            httpRequestMessage.RequestUri = new Uri(baseUri, endpoint);
            AddLoopbackRequestHeader(ref httpRequestMessage);
            // Outside an HTTP request there is no context, so this send cannot be cancelled by a
            // client disconnect.
            var returnedVal = await httpClient.SendAsync(httpRequestMessage, _httpCtxAccessor.HttpContext?.RequestAborted ?? CancellationToken.None);

            return returnedVal;
        }

        /// <summary>
        /// Ties cancellation to the current incoming request, as the endpoint overload does.
        /// </summary>
        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage,
            HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead)
            => SendAsync(httpRequestMessage, completion, _httpCtxAccessor.HttpContext?.RequestAborted ?? CancellationToken.None);

        private Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage,
            HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead, CancellationToken token = default)
        {
            var httpClient = _httpClientFactory.CreateClient("for-loopback");
            // Absolute URIs, including ones pointing elsewhere, are sent unchanged but still
            // receive the marker header; only relative ones are rebased onto the loopback address.
            if (!httpRequestMessage.RequestUri.IsAbsoluteUri)
            {
                // UriKind.Relative without base uri is not supported in dotnet 5.0, it's supported in dotnetcore 3.1
                // https://github.com/dotnet/runtime/issues/60764#issue-1076008414
                var baseUri = new Uri(LoopbackUrl, UriKind.Absolute);
                httpRequestMessage.RequestUri = new Uri(baseUri, httpRequestMessage.RequestUri);
            }
            AddLoopbackRequestHeader(ref httpRequestMessage);
            return httpClient.SendAsync(httpRequestMessage, completion, token);
        }

        /// <summary>
        /// Copies the caller's Bearer token from the current request. When the incoming request has
        /// none, an empty Authorization value is added. A preset Authorization header is replaced;
        /// a preset Accept header gets a second value.
        /// </summary>
        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage,
            HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead, bool passAuthToken = true)
        {
            // With passAuthToken false, headers stay as the caller set them and no HttpContext is
            // needed.
            if (passAuthToken)
            {
                var req = _httpCtxAccessor?.HttpContext?.Request;
                if (req == null) throw new InvalidOperationException("Please provide headers when using HttpLoopback2 without HttpContext");
                // Only a value starting with "Bearer " in exactly this case is taken; other
                // schemes such as Basic are not forwarded.
                string bearerToken = req.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer ")) ?? "";
                httpRequestMessage.Headers.Remove("Authorization");
                httpRequestMessage.Headers.Add("Authorization", bearerToken);
                httpRequestMessage.Headers.Add("Accept", "application/json");
            }

            // Binds to the two-argument public overload, which adds the request-abort token.
            return SendAsync(httpRequestMessage, completion);
        }
    }
}
