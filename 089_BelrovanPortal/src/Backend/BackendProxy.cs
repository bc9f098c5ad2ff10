using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belrovan.Portal.Backend.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Portal.Backend
{
    /// <summary>
    /// Hands requests under the server's endpoints (Startup.ProxyEndpoints, from
    /// /config/endpoints) on to the server at BackendClient.BackendUrl and copies the answer back.
    /// Endpoints that require authorization get the signed-in user's access token when the request
    /// carries no Authorization header of its own.
    /// </summary>
    internal static class BackendProxy
    {
        private static readonly HttpClient _httpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

        private static readonly string[] _skippedResponseHeaders = { "Transfer-Encoding", "Connection" };

        public static IApplicationBuilder UseBackendProxy(this IApplicationBuilder app)
        {
            return app.Use(async (context, next) =>
            {
                var endPoint = Startup.ProxyEndpoints?.FirstOrDefault(e => e.Url != null && e.Url.StartsWith("/") && e.Url != "/"
                    && context.Request.Path.StartsWithSegments(e.Url.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
                if (endPoint == null)
                {
                    await next();
                    return;
                }
                await ForwardAsync(context, endPoint);
            });
        }

        private static async Task ForwardAsync(HttpContext context, EndPoint endPoint)
        {
            var request = context.Request;
            // The endpoints are the server's own absolute paths, so they go to its root.
            using var message = new HttpRequestMessage(new HttpMethod(request.Method), new Uri(new Uri(BackendClient.BackendUrl), request.Path.ToUriComponent() + request.QueryString.ToUriComponent()));
            if (request.ContentLength > 0 || request.Headers.ContainsKey("Transfer-Encoding"))
            {
                message.Content = new StreamContent(request.Body);
            }
            foreach (var header in request.Headers)
            {
                if (string.Equals(header.Key, "Host", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray()))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray());
                }
            }
            if (endPoint.AuthorizationRequired && !request.Headers.ContainsKey("Authorization")
                && await context.GetTokenAsync("access_token") is string accessToken)
            {
                message.Headers.TryAddWithoutValidation("Authorization", "Bearer " + accessToken);
            }

            using var response = await _httpClient.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, context.RequestAborted);
            context.Response.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers.Concat(response.Content.Headers))
            {
                if (!_skippedResponseHeaders.Contains(header.Key, StringComparer.OrdinalIgnoreCase))
                {
                    context.Response.Headers[header.Key] = header.Value.ToArray();
                }
            }
            await response.Content.CopyToAsync(context.Response.Body);
        }
    }
}
