namespace Grapecity.Enterprise.Server.Controllers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Grapecity.Enterprise.Server.Services;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Configuration;

    /// <summary>
    /// Turns the caller's access token into a one-time "authToken" key (AuthTokenDbService): a link
    /// "…?authToken=KEY" then signs the browser in once (UseTokenAuthorization sets the token cookie
    /// for the token's lifetime and drops the key). The endpoint is listed without authorization
    /// (ServerAsPlugin EndPoints, "/api/authtoken"): the token itself comes in the Authorization
    /// header ("Bearer …") or as "token" in the form/query, and is checked when it is used.
    /// The cookie lifetime (seconds) is the requested "lifetime", else the "server:authTokenSettings:
    /// lifetime" setting, else <see cref="DefaultLifetime"/>, kept within Min/MaxLifetime.
    /// The bounds are the settings form's (ServerAsPlugin); their values are this build's choice.
    /// Written for the build from the references in ServerAsPlugin and AppExtensions.
    /// </summary>
    [Route("api/authtoken")]
    public class AuthTokenController : BaseController<AuthTokenController>
    {
        public const int DefaultLifetime = 3600;
        public const int MinLifetime = 60;
        public const int MaxLifetime = 7 * 24 * 3600;

        [HttpPost]
        public async Task<IActionResult> CreateAsync([FromServices] IConfiguration configuration, int? lifetime = null)
        {
            string token = null;
            var authorization = Request.Headers["Authorization"].FirstOrDefault();
            if (!string.IsNullOrEmpty(authorization) && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                token = authorization.Substring("Bearer ".Length).Trim();
            }
            if (string.IsNullOrEmpty(token) && Request.HasFormContentType)
            {
                token = Request.Form["token"].FirstOrDefault();
            }
            if (string.IsNullOrEmpty(token))
            {
                token = Request.Query["token"].FirstOrDefault();
            }
            if (string.IsNullOrEmpty(token))
            {
                return Unauthorized();
            }

            var seconds = lifetime
                ?? (int.TryParse(configuration["server:authTokenSettings:lifetime"]?.Trim('"'), out var configured) ? configured : DefaultLifetime);
            seconds = Math.Clamp(seconds, MinLifetime, MaxLifetime);

            var key = await AuthTokenDbService.AddAsync(token, seconds);
            return Ok(new { authToken = key, lifetime = seconds });
        }
    }
}
