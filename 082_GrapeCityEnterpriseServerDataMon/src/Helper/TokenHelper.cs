using System.Linq;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Helper
{
    /// <summary>
    /// Keeps the token a scheduled run acts with: an integration request's reference token (the
    /// server puts it in "Authorization-Reference" and marks the request "Is-Integration"),
    /// otherwise the sign-in's refresh token; stored protected under <see cref="Purpose"/>.
    /// </summary>
    public static class TokenHelper
    {
        public const string Purpose = "DataMonitoring.RefreshToken";

        public static string ExtractAndEncryptRefreshToken(HttpContext httpContext)
        {
            var token = ExtractIsIntegration(httpContext)
                ? httpContext.Request.Headers["Authorization-Reference"].FirstOrDefault()
                : httpContext.GetTokenAsync("refresh_token").GetAwaiter().GetResult();
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            return httpContext.RequestServices.GetDataProtectionProvider().CreateProtector(Purpose).Protect(token);
        }

        public static bool ExtractIsIntegration(HttpContext httpContext)
        {
            return string.Equals(httpContext.Request.Headers["Is-Integration"].FirstOrDefault(), "True", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
