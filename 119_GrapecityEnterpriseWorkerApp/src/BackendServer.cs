using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.WorkerApp
{
    internal class BackendServer : IBackendServer
    {
        internal const string HttpClientName = "backend";
        internal const string ServerUrlKey = "Backend:ServerUrl";

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly ITokenCache _tokenCache;

        public BackendServer(IHttpClientFactory httpClientFactory, ITokenCache tokenCache, IConfiguration configuration)
        {
            _httpClientFactory = httpClientFactory;
            _tokenCache = tokenCache;
            Url = GetServerUrl(configuration);
        }

        public Uri Url { get; }

        internal static Uri GetServerUrl(IConfiguration configuration)
        {
            var url = configuration[ServerUrlKey];
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                throw new InvalidOperationException($"Setting '{ServerUrlKey}' must hold the server's absolute URL.");
            }
            return uri;
        }

        public Task<HttpResponseMessage> Get(Uri uri)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Get, uri.IsAbsoluteUri ? uri : new Uri(Url, uri)));
        }

        public async Task<DocumentDescription> GetDocumentDescription(string documentId)
        {
            using var response = await Get(new Uri($"/internalApi/documents/{Uri.EscapeDataString(documentId)}/description", UriKind.Relative));
            await ThrowIfRefused(response);
            var json = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<DocumentDescription>(json, JsonOptions);
        }

        public async Task<HttpResponseMessage> ReadDocument(string documentId)
        {
            var response = await Get(new Uri($"/internalApi/documents/{Uri.EscapeDataString(documentId)}", UriKind.Relative));
            try
            {
                await ThrowIfRefused(response);
            }
            catch
            {
                response.Dispose();
                throw;
            }
            return response;
        }

        public Task<HttpResponseMessage> GraphQl(string query)
        {
            return SendAsync(new HttpRequestMessage(HttpMethod.Post, new Uri(Url, "/api/graphql"))
            {
                Content = new StringContent(query, Encoding.UTF8, "application/json")
            });
        }

        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            // The caller's token goes only to the server itself, not to other hosts (web fonts).
            var token = _tokenCache?.GetToken();
            if (!string.IsNullOrEmpty(token) && Uri.Compare(request.RequestUri, Url, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
            {
                request.Headers.Authorization = token.StartsWith("Bearer ", StringComparison.Ordinal)
                    ? AuthenticationHeaderValue.Parse(token)
                    : new AuthenticationHeaderValue("Bearer", token);
            }
            using (request)
            {
                return await _httpClientFactory.CreateClient(HttpClientName).SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            }
        }

        /// <summary>
        /// The server answers a refused document with {message, code}; other failures without such
        /// a body surface as HttpRequestException.
        /// </summary>
        private static async Task ThrowIfRefused(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }
            var body = await response.Content.ReadAsStringAsync();
            string message = null;
            int? code = null;
            try
            {
                using var doc = JsonDocument.Parse(body);
                if (doc.RootElement.ValueKind == JsonValueKind.Object)
                {
                    foreach (var property in doc.RootElement.EnumerateObject())
                    {
                        if (string.Equals(property.Name, "message", StringComparison.OrdinalIgnoreCase) && property.Value.ValueKind == JsonValueKind.String)
                        {
                            message = property.Value.GetString();
                        }
                        else if (string.Equals(property.Name, "code", StringComparison.OrdinalIgnoreCase) && property.Value.ValueKind == JsonValueKind.Number && property.Value.TryGetInt32(out var c))
                        {
                            code = c;
                        }
                    }
                }
            }
            catch (JsonException)
            {
            }
            if (message != null)
            {
                throw new InternalDocumentApiException(message, code);
            }
            response.EnsureSuccessStatusCode();
        }
    }
}
