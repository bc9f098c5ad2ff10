/*
 * Answers an anonymous GET on /api/healthcheck with an empty 200 OK response, writing a trace
 * entry when a logger is injected.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Belrovan.Scheduler.Service.Controllers
{
    public class HealthCheckController : Controller
    {
        [AllowAnonymous]
        [HttpGet("/api/healthcheck")]
        public ActionResult HealthCheck([FromServices] ILogger<HealthCheckController> logger)
        {
            logger?.LogTrace("Enter Schedule Service HealthCheck");
            return Ok();
        }
    }
}
