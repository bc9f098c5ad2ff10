using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Belrovan.Server.Helpers;
using Microsoft.AspNetCore.Http;

namespace Belrovan.Server.License
{
    /// <summary>
    /// Concurrent-user licence check of the single server: every signed-in request counts as an
    /// access of the user from that address; a banned user is sent to the disconnected page, and a
    /// user who cannot get one of the licensed concurrent places to the concurrence page. Worker
    /// calls with a valid worker token and the pages those redirects lead to are not counted.
    /// </summary>
    public class ConcurrenceTokenValidateMiddleware
    {
        private static readonly string[] _exemptPaths =
        {
            "/ConcurrenceCountInsufficient", "/ServerDisconnected", "/Logout", "/Error", "/No-Connection", "/favicon"
        };

        private readonly RequestDelegate _next;

        public ConcurrenceTokenValidateMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context, IConcurrenceProvider concurrenceProvider)
        {
            if (_exemptPaths.Any(p => context.Request.Path.StartsWithSegments(p, StringComparison.OrdinalIgnoreCase)))
            {
                await _next(context);
                return;
            }

            string authorization = context.Request.Headers["Authorization"];
            if (!string.IsNullOrEmpty(authorization) && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                && concurrenceProvider.IsValidWorkerToken(context, authorization.Substring("Bearer ".Length).Trim()))
            {
                await _next(context);
                return;
            }

            var userId = UserInfoHelper.GetUserId(context);
            if (string.IsNullOrEmpty(userId))
            {
                await _next(context);
                return;
            }

            var roles = UserInfoHelper.GetAllRoles(context).ToList();
            var userIdentity = new UserIdentity(userId, IpHelper.GetKeyOfIp(context.Connection.RemoteIpAddress ?? IPAddress.Loopback));
            var result = concurrenceProvider.UpdateUserIdentityWhenValid(userIdentity, null, roles);
            if (result == UserIdentityValidateResult.Banned)
            {
                context.Response.Redirect(context.Request.PathBase + "/ServerDisconnected");
                return;
            }
            if (result == UserIdentityValidateResult.Expired
                && !concurrenceProvider.TryForNewLoggingIn(userIdentity, context.User?.FindFirst("name")?.Value, roles,
                    context.Request.Headers["User-Agent"], null))
            {
                context.Response.Redirect(context.Request.PathBase + "/ConcurrenceCountInsufficient");
                return;
            }

            await _next(context);
        }
    }
}
