using System;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// The bearer token of the request the current asynchronous flow serves (it flows on into the
    /// export/import work the request starts), for calls the server makes to the identity service
    /// on the user's behalf.
    /// </summary>
    public class TokenCache : ITokenCache
    {
        private static readonly AsyncLocal<string> _token = new AsyncLocal<string>();

        public bool HasToken => _token.Value != null;

        public void InitToken()
        {
            if (_token.Value == null)
            {
                _token.Value = string.Empty;
            }
        }

        public void SetToken(string token)
        {
            _token.Value = token;
        }

        public string GetToken()
        {
            return _token.Value;
        }
    }

    public static class TokenCacheExtensions
    {
        public static IServiceCollection AddTokenCache(this IServiceCollection services)
        {
            return services.AddSingleton<ITokenCache, TokenCache>();
        }

        /// <summary>
        /// Each request's "Authorization: Bearer …" header value becomes the cached token for the
        /// work the request does (it is sent on as the Authorization header).
        /// </summary>
        public static IApplicationBuilder UseTokenCache(this IApplicationBuilder app)
        {
            return app.Use(async (context, next) =>
            {
                string authorization = context.Request.Headers["Authorization"];
                var tokenCache = context.RequestServices.GetService<ITokenCache>();
                if (tokenCache != null && !string.IsNullOrEmpty(authorization) && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    tokenCache.SetToken(authorization);
                }
                await next();
            });
        }
    }
}
