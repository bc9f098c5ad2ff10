/*
 * Exposes two anonymous probes: a liveness check that always returns 200, and a readiness check
 * that returns 200 only once the ServerInitializing setting parses as false.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace Grapecity.Enterprise.Server.Controllers
{
    public class HealthCheckController : BaseController<HealthCheckController>
    {
        [AllowAnonymous]
        [HttpGet("/api/healthcheck")]
        public ActionResult HealthCheck()
        {
            return Ok();
        }

        [AllowAnonymous]
        [HttpGet("/api/readiness")]
        public ActionResult HealthCheck([FromServices] IConfiguration configuration)
        {
            // A missing or unparsable value counts as not ready, so the probe answers 404.
            if (bool.TryParse(configuration["ServerInitializing"] ?? string.Empty, out var initializing) && !initializing)
            {
                return Ok();
            }
            else
            {
                return NotFound();
            }
        }
    }
}
