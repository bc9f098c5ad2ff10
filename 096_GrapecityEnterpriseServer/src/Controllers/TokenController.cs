/*
 * Returns a token taken from request headers to a caller that presents the expected Public-Key
 * header. Any other Public-Key value, or none, gets an empty string.
 */
namespace Grapecity.Enterprise.Server.Controllers
{
    using Grapecity.Enterprise.Server.Helpers;
    using GrapeCity.Enterprise.Storage.Facade;
    using Grapecity.Enterprise.Server.Storage;
    using GrapeCity.Enterprise.Storage.Extension;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using System.Linq;
    using System.Net;
    using Microsoft.Extensions.Configuration;

    [Route("api/token")]
    public class TokenController : BaseController<TokenController>
    {
        [HttpGet("longlivedaccesstoken")]
        public string AccessToken([FromServices] IConfiguration config)
        {
            var publicKey = this.Request.Headers["Public-Key"].FirstOrDefault();
            if (publicKey != "PUBLIC_KEY_PLACEHOLDER")
            {
                return string.Empty;
            }
            // The Integration-Token-From-Cookie header wins when it is non-empty. Otherwise the
            // Authorization-Reference header is returned, which is null when that header is
            // absent.
            var accessToken = this.Request.Headers["Integration-Token-From-Cookie"].FirstOrDefault();
            return !string.IsNullOrEmpty(accessToken) ? accessToken : this.Request.Headers["Authorization-Reference"].FirstOrDefault();
        }
    }
}
