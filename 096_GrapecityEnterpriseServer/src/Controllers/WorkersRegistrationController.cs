/*
 * Lets worker processes announce themselves to a registry and withdraw from it, and lets callers
 * find workers by capability. A worker posts its URL, display name and semicolon-separated
 * specializations; these are validated and stored through the injected registry. Leaving removes a
 * worker by its URI. A lookup returns every registered worker that offers all of the requested
 * specializations.
 */
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.Controllers
{
    // ReSharper disable once InconsistentNaming
    public class RegisterWorkerRequest
    {
        // ReSharper disable InconsistentNaming
        public string Url;
        /// <summary>
        /// Optional; it is only used in the log message and passed to the registry as is.
        /// </summary>
        public string DisplayName;
        /// <summary>
        /// Semicolon-separated list such as "pdf;excel", which is split before registration.
        /// </summary>
        public string Specs;
        // ReSharper restore InconsistentNaming
    }

    /// <summary>
    /// API endpoint for workers to register themselves at the server.
    /// </summary>
    [Produces("application/json")]
    [Route("api/workers")]
    public class WorkersRegistrarController : BaseController<WorkersRegistrarController>
    {
        // workers register and leave without a user's token (WorkerApp sends none)
        [HttpPost, AllowAnonymous]
        public IActionResult Register([FromBody] RegisterWorkerRequest req, [FromServices] IWorkerRegistry registry)
        {
            // The null-conditional check also rejects a missing body, so req is non-null from here
            // on.
            if (string.IsNullOrWhiteSpace(req?.Url))
            {
                return BadRequest("Remote port or URI is not specified");
            }

            if (string.IsNullOrWhiteSpace(req.Specs))
            {
                return BadRequest("Worker specializations are not specified");
            }

            Logger.LogInformation($"Registering worker '{req.DisplayName}' at {req.Url} with specs '{req.Specs}'.");

            var specs = req.Specs.Split(separator: ';');
            // new Uri throws UriFormatException for a URL it cannot parse, which surfaces as an
            // unhandled error rather than a 400.
            registry.Register(WorkerInfo.New(new Uri(req.Url), specs, req.DisplayName));

            return Ok();
        }

        [HttpPost, AllowAnonymous]
        [Route("leave")]
        public void Leave([FromBody] Uri uri, [FromServices] IWorkerRegistry registry)
        {
            // The URI is not validated here; a missing or unknown value goes to the registry as
            // is.
            registry.Leave(uri);
            Logger.LogInformation($"Worker '{uri}' has left.");
        }

        [HttpGet("{specs}")]
        [ProducesResponseType(typeof(IEnumerable<WorkerInfo>), 200)]
        public IActionResult GetSpecifiedWorkers([FromServices] IWorkerRegistry workerRegistry, string specs)
        {
            if (string.IsNullOrWhiteSpace(specs))
            {
                return BadRequest("Worker specializations are not specified.");
            }

            // A worker matches only if it has every requested spec: {pdf, excel} matches "pdf" but
            // not "pdf;word". The query is deferred, so it runs once for Any and again for ToList.
            var workers = workerRegistry.GetWorkers().Where(w => w.Specializations.IsSupersetOf(specs.Split(separator: ';')));
            if (workers.Any())
            {
                return Ok(workers.ToList());
            }
            else
            {
                // No match returns 400 rather than 404.
                return BadRequest($"Worker with specializations '{specs}' not found.");
            }
        }
    }
}
