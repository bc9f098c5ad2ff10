using System;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;

namespace Grapecity.Enterprise.Server.Proxy
{
    /// <summary>
    /// Forwarding of one request to another server and copying its answer back: the shared part of
    /// <see cref="NodeProxy"/> (dashboard node worker) and <see cref="ProxyExtensions.RunProxy"/>
    /// (relay to the cluster node that owns a job). Hop-by-hop headers are not copied; the body is
    /// streamed both ways. Written for the build from the callers in AppExtensions.
    /// </summary>
    internal static class HttpForwarding
    {
        private static readonly string[] HopByHopHeaders =
        {
            "Connection", "Keep-Alive", "Proxy-Authenticate", "Proxy-Authorization", "TE", "Trailer", "Transfer-Encoding", "Upgrade", "Host",
        };

        public static HttpRequestMessage CreateRequestMessage(HttpContext context, Uri target)
        {
            var request = context.Request;
            var message = new HttpRequestMessage(new HttpMethod(request.Method), target);
            var hasBody = request.ContentLength > 0 || request.Headers.ContainsKey("Transfer-Encoding");
            if (hasBody && !HttpMethods.IsGet(request.Method) && !HttpMethods.IsHead(request.Method))
            {
                message.Content = new StreamContent(request.Body);
            }
            foreach (var header in request.Headers)
            {
                if (HopByHopHeaders.Contains(header.Key, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }
                var values = header.Value.ToArray();
                if (!message.Headers.TryAddWithoutValidation(header.Key, values) && message.Content != null)
                {
                    message.Content.Headers.TryAddWithoutValidation(header.Key, values);
                }
            }
            return message;
        }

        public static async Task CopyResponseAsync(HttpContext context, HttpResponseMessage responseMessage, CancellationToken token)
        {
            var response = context.Response;
            response.StatusCode = (int)responseMessage.StatusCode;
            foreach (var header in responseMessage.Headers.Concat(responseMessage.Content.Headers))
            {
                if (HopByHopHeaders.Contains(header.Key, StringComparer.OrdinalIgnoreCase))
                {
                    continue;
                }
                response.Headers[header.Key] = header.Value.ToArray();
            }
            // Kestrel sets the framing itself.
            response.Headers.Remove("transfer-encoding");
            await using var body = await responseMessage.Content.ReadAsStreamAsync(token);
            await body.CopyToAsync(response.Body, 81920, token);
        }

        public static async Task SendAsync(HttpContext context, HttpClient client, HttpRequestMessage message, CancellationToken token)
        {
            using (message)
            using (var responseMessage = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
            {
                await CopyResponseAsync(context, responseMessage, token);
            }
        }
    }

    /// <summary>Proxy to the dashboard node worker, HTTP and WebSocket.</summary>
    internal static class NodeProxy
    {
        /// <param name="destination">The worker's base address (…/dashboardNode).</param>
        /// <param name="appendPathAndQuery">Whether the request's remaining path (after the mapped
        /// "/dashboardNode") and query string are added to the destination.</param>
        /// <returns>True when the request was forwarded.</returns>
        public static async Task<bool> PerformProxyRequest(HttpContext context, HttpClient client, Task<Uri> destination,
            CancellationToken appStopping, bool appendPathAndQuery)
        {
            var baseUri = await destination;
            var target = baseUri;
            if (appendPathAndQuery)
            {
                var builder = new UriBuilder(baseUri);
                builder.Path = builder.Path.TrimEnd('/') + context.Request.Path.Value;
                builder.Query = context.Request.QueryString.HasValue ? context.Request.QueryString.Value.TrimStart('?') : "";
                target = builder.Uri;
            }

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(appStopping, context.RequestAborted);
            if (context.WebSockets.IsWebSocketRequest)
            {
                await ProxyWebSocketAsync(context, target, cts.Token);
                return true;
            }
            await HttpForwarding.SendAsync(context, client, HttpForwarding.CreateRequestMessage(context, target), cts.Token);
            return true;
        }

        private static async Task ProxyWebSocketAsync(HttpContext context, Uri target, CancellationToken token)
        {
            var wsUri = new UriBuilder(target) { Scheme = target.Scheme == Uri.UriSchemeHttps ? "wss" : "ws" }.Uri;
            using var upstream = new ClientWebSocket();
            foreach (var protocol in context.WebSockets.WebSocketRequestedProtocols)
            {
                upstream.Options.AddSubProtocol(protocol);
            }
            foreach (var header in context.Request.Headers)
            {
                if (header.Key.StartsWith("Sec-WebSocket", StringComparison.OrdinalIgnoreCase)
                    || header.Key.Equals("Connection", StringComparison.OrdinalIgnoreCase)
                    || header.Key.Equals("Upgrade", StringComparison.OrdinalIgnoreCase)
                    || header.Key.Equals("Host", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                try { upstream.Options.SetRequestHeader(header.Key, header.Value.ToString()); } catch (ArgumentException) { }
            }
            await upstream.ConnectAsync(wsUri, token);
            using var downstream = await context.WebSockets.AcceptWebSocketAsync(upstream.SubProtocol);
            await Task.WhenAny(PumpAsync(downstream, upstream, token), PumpAsync(upstream, downstream, token));
        }

        private static async Task PumpAsync(WebSocket from, WebSocket to, CancellationToken token)
        {
            var buffer = new byte[16 * 1024];
            while (from.State == WebSocketState.Open && to.State == WebSocketState.Open)
            {
                var result = await from.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await to.CloseOutputAsync(from.CloseStatus ?? WebSocketCloseStatus.NormalClosure, from.CloseStatusDescription, token);
                    return;
                }
                await to.SendAsync(new ArraySegment<byte>(buffer, 0, result.Count), result.MessageType, result.EndOfMessage, token);
            }
        }
    }

    /// <summary>Options of <see cref="ProxyExtensions.RunProxy"/>.</summary>
    internal sealed class ProxyOptions
    {
        /// <summary>Default target host (the request keeps its scheme, path and query); ChangeRequestMessage may retarget.</summary>
        public string Host { get; set; }
        public string Scheme { get; set; }
        public int? Port { get; set; }
        /// <summary>Last change to the outgoing message before it is sent.</summary>
        public Action<HttpContext, HttpRequestMessage> ChangeRequestMessage { get; set; }
        /// <summary>The client to send with; a plain shared client when not set.</summary>
        public Func<HttpContext, HttpClient> ClientRetrieval { get; set; }
    }

    internal static class ProxyExtensions
    {
        private static readonly HttpClient DefaultClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

        /// <summary>Ends the branch by forwarding every request as <paramref name="options"/> say.</summary>
        public static void RunProxy(this IApplicationBuilder app, ProxyOptions options)
        {
            app.Run(async context =>
            {
                var request = context.Request;
                var builder = new UriBuilder(options.Scheme ?? request.Scheme, options.Host ?? request.Host.Host)
                {
                    Path = (request.PathBase + request.Path).Value,
                    Query = request.QueryString.HasValue ? request.QueryString.Value.TrimStart('?') : "",
                };
                if (options.Port.HasValue)
                {
                    builder.Port = options.Port.Value;
                }
                else if (request.Host.Port.HasValue && options.Host == null)
                {
                    builder.Port = request.Host.Port.Value;
                }
                var message = HttpForwarding.CreateRequestMessage(context, builder.Uri);
                options.ChangeRequestMessage?.Invoke(context, message);
                var client = options.ClientRetrieval?.Invoke(context) ?? DefaultClient;
                await HttpForwarding.SendAsync(context, client, message, context.RequestAborted);
            });
        }
    }
}
