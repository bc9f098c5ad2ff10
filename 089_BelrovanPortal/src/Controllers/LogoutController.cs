/*
 * Signs a user out in one of two ways, chosen by the IdentityServer:Provider setting. With
 * "Server" in any case, the caller's Authorization header is forwarded to the identity server's
 * logout endpoint, the default local sign-out runs, and the user is redirected to the path base or
 * "/". Any other value returns a sign-out of the OpenIdConnect and Cookies schemes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace Belrovan.Portal.Controllers
{
    public class LogoutController : BaseController<LogoutController>
    {
        public LogoutController(IConfiguration config) : base(config)
        {

        }

        [AllowAnonymous]
        public async Task<IActionResult> Index()
        {
            var identityProvider = _config["IdentityServer:Provider"];
            if (String.Equals(identityProvider, "Server", StringComparison.OrdinalIgnoreCase))
            {
                if (this.HttpContext.Request.Headers.TryGetValue("Authorization", out var authHeader))
                {
                    using (var httpClient = new HttpClient())
                    {
                        // Trailing slashes are trimmed so the appended "/account/logout" does not
                        // produce a double slash.
                        string idpUrl = _config["IdentityServer:Url"].Trim().TrimEnd('/');
                        using (var reqMsg = new HttpRequestMessage(HttpMethod.Post, $"{idpUrl}/account/logout"))
                        {
                            reqMsg.Headers.Add("Authorization", authHeader.First());
                            // The response is not checked, so local sign-out follows even when the
                            // identity server rejects the call. A network exception ends the
                            // action before the sign-out.
                            await httpClient.SendAsync(reqMsg);
                        }
                    }
                }
                await this.HttpContext.SignOutAsync();
                return Redirect(String.IsNullOrEmpty(_pathBase) ? "/" : _pathBase);
            }
            else
            {
                return new SignOutResult(new[] { "OpenIdConnect", "Cookies" });
            }
        }
    }
}
