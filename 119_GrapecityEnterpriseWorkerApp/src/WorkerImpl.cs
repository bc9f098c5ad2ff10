using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.WorkerApp
{
    /// <summary>
    /// Keeps a worker registered with the server's api/workers: the server drops a worker it has
    /// not heard from for 60 seconds, so registration is repeated; on stop the worker leaves.
    /// </summary>
    public class WorkerImpl
    {
        internal const string DisplayNameKey = "Server:DisplayName";

        internal static readonly TimeSpan RegistrationInterval = TimeSpan.FromSeconds(20);
        internal static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(5);

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IConfiguration _configuration;
        private readonly ILogger<WorkerImpl> _logger;

        public WorkerImpl(IHttpClientFactory httpClientFactory, IConfiguration configuration, ILogger<WorkerImpl> logger)
        {
            _httpClientFactory = httpClientFactory;
            _configuration = configuration;
            _logger = logger;
        }

        /// <summary>
        /// Registers until the token is cancelled, then leaves. Failed registrations are logged and
        /// retried.
        /// </summary>
        public async Task RunAsync(Uri workerUrl, IEnumerable<string> specializations, CancellationToken token)
        {
            var serverUrl = BackendServer.GetServerUrl(_configuration);
            var request = new
            {
                Url = workerUrl.ToString(),
                DisplayName = _configuration[DisplayNameKey],
                Specs = string.Join(";", specializations)
            };
            var registered = false;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await PostAsync(new Uri(serverUrl, "api/workers"), JsonSerializer.Serialize(request), token);
                    if (!registered)
                    {
                        _logger.LogInformation("Registered at {ServerUrl} as worker {WorkerUrl} for '{Specs}'.", serverUrl, workerUrl, request.Specs);
                        registered = true;
                    }
                }
                catch (Exception ex) when (!token.IsCancellationRequested)
                {
                    _logger.LogWarning("Failed to register at {ServerUrl}: {Message}. Retrying.", serverUrl, ex.Message);
                    registered = false;
                }
                catch (OperationCanceledException)
                {
                    // Stopped while the post was on its way: the server may have registered the worker.
                    registered = true;
                }
                try
                {
                    await Task.Delay(registered ? RegistrationInterval : RetryInterval, token);
                }
                catch (OperationCanceledException)
                {
                }
            }

            if (registered)
            {
                try
                {
                    using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                    await PostAsync(new Uri(serverUrl, "api/workers/leave"), JsonSerializer.Serialize(workerUrl.ToString()), cts.Token);
                    _logger.LogInformation("Left {ServerUrl}.", serverUrl);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning("Failed to leave {ServerUrl}: {Message}", serverUrl, ex.Message);
                }
            }
        }

        private async Task PostAsync(Uri uri, string json, CancellationToken token)
        {
            using var content = new StringContent(json, Encoding.UTF8, "application/json");
            using var response = await _httpClientFactory.CreateClient(BackendServer.HttpClientName).PostAsync(uri, content, token);
            if (!response.IsSuccessStatusCode)
            {
                var body = await response.Content.ReadAsStringAsync(token);
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase} {body}".Trim(), null, response.StatusCode);
            }
        }

        /// <summary>
        /// The address the server reaches this worker at: the first address the host listens on,
        /// with a wildcard host replaced by this machine's name.
        /// </summary>
        internal static Uri GetWorkerUrl(IEnumerable<string> addresses)
        {
            var address = addresses?.FirstOrDefault(a => a.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                ?? addresses?.FirstOrDefault()
                ?? throw new InvalidOperationException("The worker listens on no address.");
            var wildcard = address.Contains("://*") || address.Contains("://+");
            var builder = new UriBuilder(wildcard ? address.Replace("://*", "://localhost").Replace("://+", "://localhost") : address);
            if (wildcard || builder.Host == IPAddress.Any.ToString() || builder.Host == "[::]")
            {
                builder.Host = Dns.GetHostName();
            }
            return builder.Uri;
        }
    }
}
