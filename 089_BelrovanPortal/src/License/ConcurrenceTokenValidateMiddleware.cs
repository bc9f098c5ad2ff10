using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Serilog;

namespace Belrovan.Portal.License
{
    /// <summary>
    /// Holds each signed-in user to the concurrent-user licence: the licence counts come from the
    /// user's "licenseInfo" claim, every request renews the user's seat, a user without a live seat
    /// takes a new one only while the licence has room, and a banned user is turned away. Calls
    /// made with a worker token the server accepts take no seat.
    /// </summary>
    internal class ConcurrenceTokenValidateMiddleware
    {
        /// <summary>
        /// The pages a refused user is sent to, and the ones that must stay reachable meanwhile.
        /// </summary>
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
            if (!string.IsNullOrEmpty(authorization)
                && await concurrenceProvider.IsValidWorkerToken(context, authorization.Replace("Bearer ", "")))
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

            concurrenceProvider.UpdateLicenseCountIfNecessary(GetLicenseCounts(context), UserInfoHelper.GetAuthTime(context));

            var userIdentity = new UserIdentity(userId, IpHelper.GetKeyOfIp(context.Connection.RemoteIpAddress));
            var result = concurrenceProvider.UpdateUserIdentityWhenValid(userIdentity, null);
            if (result == UserIdentityValidateResult.Banned)
            {
                context.Response.Redirect(context.Request.PathBase + "/ServerDisconnected");
                return;
            }
            if (result == UserIdentityValidateResult.Expired
                && !concurrenceProvider.TryForNewLoggingIn(userIdentity, UserInfoHelper.GetUserName(context),
                    context.GetAllRoles(), context.Request.Headers["User-Agent"], null))
            {
                context.Response.Redirect(context.Request.PathBase + "/ConcurrenceCountInsufficient");
                return;
            }

            await _next(context);
        }

        /// <summary>
        /// The "licenseInfo" claim as module name to licensed count; null when the claim is missing
        /// or unreadable.
        /// </summary>
        private static Dictionary<string, int> GetLicenseCounts(HttpContext context)
        {
            var licenseInfo = UserInfoHelper.GetLicenseInfo(context);
            if (string.IsNullOrEmpty(licenseInfo))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, int>>(licenseInfo);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Deserialize license info failed.");
                return null;
            }
        }
    }
}
