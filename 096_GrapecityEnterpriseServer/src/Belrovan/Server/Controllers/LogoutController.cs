/*
 * Ends the caller's session by deleting both integration-token cookies. A request carrying an
 * Authorization header is sent on to the account logout path without signing out here. Any other
 * request is signed out of the default authentication scheme and redirected to the application
 * root.
 */
using System;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Server.Services;

namespace Belrovan.Server.Controllers
{
    public class LogoutController: BaseController<LogoutController>
    {
        public LogoutController(IConfiguration config): base(config)
        {

        }
        [AllowAnonymous]
        public async Task<IActionResult> Index([FromServices] IHttpLoopback2 httpLoopback)
        {
            this.Response.Cookies.Delete(AppExtensions.HasIntegrationTokenCookieName);
            this.Response.Cookies.Delete(AppExtensions.IntegrationTokenCookieName);

            // Only the header's presence matters, so even an empty Authorization value takes this
            // branch.
            if(this.HttpContext.Request.Headers.TryGetValue("Authorization",out _))
                return Redirect(_pathBase + "/account/logout");

            await HttpContext.SignOutAsync();
            // With no path base the target is "/"; with a path base such as "/app", the target is
            // "/app".
            return Redirect(String.IsNullOrEmpty(_pathBase) ? "/" : _pathBase);
        }
    }
}
