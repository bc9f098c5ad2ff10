/*
 * Serves files embedded in the assembly to anonymous callers at api/v1/assets/{folder}/{name},
 * choosing the Content-Type from the name's extension.
 */
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.IO;

namespace GrapeCity.Enterprise.Identity.Controllers
{
    [AllowAnonymous]
    public class AssetsController : Controller
    {
        [HttpGet("api/v1/assets/{folder}/{name}")]
        public IActionResult GetAsset(string folder, string name)
        {
            var stream = EmbedResources.GetResourceStream(folder, name);
            string contentType = string.Empty;
            // The extension is the text after the last dot, lowercased, so 'site.min.JS' gives
            // 'js'. With no dot, LastIndexOf returns -1 and the whole name is used; any value not
            // listed falls to application/octet-stream.
            var extensionName = name.Substring(name.LastIndexOf(".") + 1).ToLower();
            switch (extensionName)
            {
                case "css":
                    contentType = "text/css";
                    break;
                case "js":
                    contentType = "text/javascript";
                    break;
                case "jpg":
                case "jpeg":
                    contentType = "image/jpeg";
                    break;
                case "png":
                    contentType = "image/png";
                    break;
                case "icon":
                    contentType = "image/x-icon";
                    break;
                default:
                    contentType = "application/octet-stream";
                    break;
            }
            return File(stream, contentType);
        }
    }
}
