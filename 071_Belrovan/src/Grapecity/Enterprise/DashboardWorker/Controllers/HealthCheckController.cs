/*
 * Exposes an anonymous GET /api/healthcheck that always returns 200 OK with no body, so probes
 * need no token to reach it.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Serilog;

namespace Grapecity.Enterprise.DashboardWorker.Controllers
{
    public class HealthCheckController
    {
        [AllowAnonymous]
        [HttpGet("/api/healthcheck")]
        public ActionResult HealthCheck()
        {
            return new OkResult();
        }
    }
}
