using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Server.Controllers
{
    public static class ForwardResponseImpl
    {
        /// <summary>
        /// Copies a worker's response (status, headers and body) onto the response to the caller.
        /// </summary>
        public static async Task ForwardResponse(HttpResponseMessage response, HttpResponse target, CancellationToken cancellationToken)
        {
            target.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers.Concat(response.Content.Headers))
            {
                if (string.Equals(header.Key, "Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                target.Headers[header.Key] = header.Value.ToArray();
            }
            await response.Content.CopyToAsync(target.Body, cancellationToken);
        }
    }
}
