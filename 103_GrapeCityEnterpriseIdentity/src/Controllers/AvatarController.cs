/*
 * Returns a user's avatar image, choosing among three sources in order: an image uploaded to the
 * avatar store, then the URL in the user's Avatar field fetched through the named HttpClient, then
 * an embedded default picture. The stored image and the default one carry Last-Modified and
 * no-cache headers and answer If-Modified-Since with 304, while the fetched URL is streamed as is.
 * Every branch sends the bytes as application/octet-stream with the user id as the download name,
 * and any exception becomes a 400 with its message.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.IO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using GrapeCity.Enterprise.Identity.Utility;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Controllers
{
    [Route("api/v1/users")]
    public class AvatarController : Controller
    {
        #region Constructor

        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IUserManagementService _userService;
        private readonly IUserAvatarManagementService _userAvatarService;

        public AvatarController(IHttpClientFactory httpClientFactory,
                                IUserManagementService userService,
                                IUserAvatarManagementService userAvatarService)
        {
            _httpClientFactory = httpClientFactory;
            _userService = userService;
            _userAvatarService = userAvatarService;
        }

        #endregion
        /// <summary>
        /// Get user's avatar
        /// the returned image is defined by the 'link' url field of user info or the image field of user avatar in identityservice
        /// </summary>
        /// <returns></returns>
        [Authorize]
        [HttpGet("{id}/avatar")]
        public async Task<IActionResult> GetUserAvatar(string id)
        {
            // A missing id gets a JSON error body with code 002; a JsonResult with no status code
            // set is sent as 200.
            if (string.IsNullOrEmpty(id))
            {
                return new JsonResult(new ErrorResponse<Error.ErrorMessage[]>(
                    new Error.ErrorMessage[] { new Error.ErrorMessage("002", "Invalid Parameter", null)}));
            }
            try
            {
                var avatar = await _userAvatarService.FindByUserIdAsync(id);
                if (avatar == null)//if not upload in identity, cloud user avatar stream
                {
                    var user = await _userService.FindAsync(id);
                    if (user != null && !string.IsNullOrWhiteSpace(user.Avatar))
                    {
                        // The remote image is streamed from whatever URL the user record holds,
                        // with no conditional-request handling.
                        var client = _httpClientFactory.CreateClient("identity-service");
                        var stream = await client.GetStreamAsync(user.Avatar);
                        return File(stream, "application/octet-stream", id);
                    }
                    // The default image uses a fixed Last-Modified value. A revalidation whose
                    // If-Modified-Since, converted to local time, equals that value exactly gets
                    // 304.
                    var dt = new DateTime(2020, 2, 18);
                    var filename = "avatar.png";
                    if (Request.GetTypedHeaders().IfModifiedSince != null && Request.GetTypedHeaders().IfModifiedSince.Value.LocalDateTime == dt)
                    {
                        return StatusCode(304);
                    }
                    Response.GetTypedHeaders().LastModified = dt;
                    Response.GetTypedHeaders().CacheControl = new Microsoft.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
                    var defaultimagestream = EmbedResources.GetResourceStream("images", filename);
                    return File(defaultimagestream, "application/octet-stream", id);
                }


                // HTTP dates carry whole seconds, so one second is added before comparing. For
                // example, a stored 10:00:00.400 sent back as 10:00:00 becomes 10:00:01, which is
                // not earlier than the stored time, so the reply is 304.
                if (Request.GetTypedHeaders().IfModifiedSince != null && 
                    Request.GetTypedHeaders().IfModifiedSince.Value.LocalDateTime.AddSeconds(1) >= avatar.LastModified)
                {
                    return StatusCode(304);
                }
                Response.GetTypedHeaders().LastModified = avatar.LastModified;
                Response.GetTypedHeaders().CacheControl = new Microsoft.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
                return File(avatar.Image, "application/octet-stream", id);
            }
            catch(Exception ex)
            {
                // Failures in the lookups, the remote fetch or the resource read all return 400
                // with the exception message.
                return BadRequest(ex.Message);
            }
        }
    }
}
