using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// Calls the server makes on behalf of a request (to the identity service, to workers) carry
    /// that request's Authorization header and correlation id, unless the call sets its own.
    /// </summary>
    public class AuthDelegateHandler : DelegatingHandler
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public AuthDelegateHandler(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var httpContext = _httpContextAccessor.HttpContext;
            if (httpContext != null)
            {
                if (request.Headers.Authorization == null
                    && httpContext.Request.Headers.TryGetValue("Authorization", out var authorization)
                    && !string.IsNullOrEmpty(authorization))
                {
                    request.Headers.TryAddWithoutValidation("Authorization", authorization.ToString());
                }
                var correlationId = CorrelationContext.GetCorrelationId();
                if (!string.IsNullOrEmpty(correlationId) && !request.Headers.Contains("X-Correlation-ID"))
                {
                    request.Headers.TryAddWithoutValidation("X-Correlation-ID", correlationId);
                }
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
