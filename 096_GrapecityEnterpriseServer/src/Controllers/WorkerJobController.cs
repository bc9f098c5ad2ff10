/*
 * Relays worker job output to HTTP clients: the shared job service runs or locates a job on a
 * worker, and the worker's HTTP response is streamed straight back as this request's response.
 * Start launches a job, then reads its result and forwards the caller's bearer token. GetJobResult
 * and VerifyResult address an existing result by id without authentication. Start and GetJobResult
 * hand the service a callback that copies status, headers and body onto the client response.
 * VerifyResult instead captures the worker's body as an error description. A "Job not found"
 * failure becomes 404.
 */
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Controllers
{
    [Route("api/workerJob")]
    public class WorkerJobController : BaseController<WorkerJobController>
    {
        [HttpPost]
        public async Task<IActionResult> Start([FromBody] WorkerJobDescription jobDescriptionDTO, [FromServices] IWorkerJobService workerJobService)
        {
            // The request-abort token is passed on so a client disconnect cancels the worker call
            // as well.
            var result = await workerJobService.StartAndAwaitResultOnWorker(jobDescriptionDTO, HttpContext.RequestAborted);

            Func<HttpResponseMessage, CancellationToken, Task> responseHandler = async (result, cancellationToken) =>
            {
                await RedirectResponse(result, cancellationToken);
            };

            // Only an Authorization value starting with "Bearer " is kept; otherwise null is
            // passed and no token is forwarded.
            string authorization = Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
            await workerJobService.ReadResultFromWorker(result, responseHandler, HttpContext.RequestAborted, authorization);

            // The body has already been written by the handler, so an empty result keeps MVC from
            // writing anything further.
            return new EmptyResult();
        }

        [HttpGet]
        [AllowAnonymous]
        [Route("{resultId}")]
        public async Task<IActionResult> GetJobResult(string resultId, [FromServices] IWorkerJobService workerJobService)
        {
            Func<HttpResponseMessage, CancellationToken, Task> responseHandler = async (result, cancellationToken) =>
            {
                await RedirectResponse(result, cancellationToken);
            };

            try
            {
                // Other exceptions from the service propagate to the caller unchanged.
                await workerJobService.ReadResultFromWorker(new WorkerJobResultRef(resultId, true, HttpStatusCode.OK), responseHandler, HttpContext.RequestAborted);
                return new EmptyResult();
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("Job not found"))
            {
                return NotFound(ex.Message);
            }
        }

        [HttpGet]
        [AllowAnonymous]
        [Route("{resultId}/verify")]
        public async Task<IActionResult> VerifyResult(string resultId, [FromServices] IWorkerJobService workerJobService)
        {
            // Stays null unless the service invokes the handler; a null means the result is
            // reported as valid.
            dynamic error = null;

            Func<HttpResponseMessage, CancellationToken, Task> responseHandler = async (result, cancellationToken) =>
            {
                // Any JSON body becomes a dynamic value returned as the reason, e.g.
                // {"msg":"expired"} gives {valid:false, reason:{msg:"expired"}}.
                error = Newtonsoft.Json.JsonConvert.DeserializeObject(await result.Content.ReadAsStringAsync());
            };

            try
            {
                await workerJobService.VerifyResult(new WorkerJobResultRef(resultId, true, HttpStatusCode.OK), responseHandler, HttpContext.RequestAborted);
                return new JsonResult(error == null ? new { valid = true } : new { valid = false, reason = error });
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("Job not found"))
            {
                return NotFound(ex.Message);
            }
        }

        /// <summary>
        /// Mirrors a worker's response onto the current client response, and always disposes it
        /// afterwards, even on failure or cancellation.
        /// </summary>
        private async Task RedirectResponse(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            try
            {
                var clientResponse = HttpContext.Response;
                clientResponse.StatusCode = (int)response.StatusCode;

                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                {
                    // Transfer-Encoding is a hop-by-hop header; the local server frames the body
                    // itself, so copying it could corrupt the response.
                    if (header.Key.Equals("Transfer-Encoding"))
                    {
                        continue;
                    }

                    clientResponse.Headers[header.Key] = header.Value.ToArray();
                }

                // Content headers such as Content-Type are copied second, so on a duplicate key
                // they overwrite the value set above.
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                {
                    clientResponse.Headers[header.Key] = header.Value.ToArray();
                }

                using (var responseStream = await response.Content.ReadAsStreamAsync())
                {
                    // The stream is copied in 81920-byte chunks and honours cancellation, so large
                    // results are never fully buffered in memory.
                    await responseStream.CopyToAsync(clientResponse.Body, 81920, cancellationToken);
                }
            }
            finally
            {
                response.Dispose();
            }
        }
    }
}
