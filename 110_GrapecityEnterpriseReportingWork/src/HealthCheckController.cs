using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Grapecity.Enterprise.ReportingWorker
{
    /// <summary>
    /// Provides an endpoint to check the status of the worker.
    /// </summary>
    public class HealthCheckController : Controller
    {
        /// <summary>
        /// Checks the status of the worker.
        /// </summary>
        /// <returns>HTTP status code 200 status indicating the worker is ready to take requests.</returns>
        [AllowAnonymous]
        [HttpGet("/api/healthcheck")]
        public ActionResult HealthCheck()
        {
            // Performs no checks, so any response means only that the process is serving requests.
            return Ok();
        }
    }
}
