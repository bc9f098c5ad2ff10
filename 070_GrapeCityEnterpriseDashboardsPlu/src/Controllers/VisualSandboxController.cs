/*
 * Renders the visual sandbox view for anonymous GET requests, passing it the assembly version, an
 * integration token name and a base path through ViewBag, with the base path taken from the query
 * string or, failing that, from configuration.
 */
namespace GrapeCity.Enterprise.Dashboards.Plugin.Controllers
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Configuration;

    /// <summary>
    /// The visual sandbox page controller.
    /// </summary>
    public class VisualSandboxController : Controller
    {
        /// <summary>
        /// The dash application version.
        /// </summary>
        private static System.Version _version;

        /// <summary>
        /// Initializes the <see cref="VisualSandboxController"/> class.
        /// </summary>
        static VisualSandboxController()
        {
            // Read once when the type is first used and shared by every request.
            _version = typeof(VisualSandboxController).Assembly.GetName().Version;
        }

        /// <summary>
        /// Gets the visual sandbox page.
        /// </summary>
        /// <returns>The visual sandbox page.</returns>
        [AllowAnonymous]
        [HttpGet("dashboards/visualSandbox")]
        public IActionResult VisualSandbox([FromServices] IConfiguration settings, [FromQuery] string baseUrl)
        {
            ViewBag.Version = _version;
            // An unset or empty setting falls back to "token".
            ViewBag.IntegrationTokenName = string.IsNullOrEmpty(settings["IntegrationTokenName"]) ? "token" : settings["IntegrationTokenName"];

            string pathBase = settings["PathBase"];
            string pathBaseUrl = string.Empty;

            // A non-blank query value wins over the PathBase setting; for example baseUrl "/app/"
            // yields "app", while PathBase "app/" yields "/app".
            if (!string.IsNullOrWhiteSpace(baseUrl))
            {
                pathBaseUrl = baseUrl.Trim('/') ?? "";
            }
            else if (!string.IsNullOrWhiteSpace(pathBase))
            {
                pathBaseUrl = "/" + pathBase.Trim('/');
            }
            // Stays empty when neither value is given.
            ViewBag.PathBase = pathBaseUrl;
            return View("Views/VisualSandbox.cshtml");
        }
    }
}
