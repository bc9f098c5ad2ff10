/*
 * Serves the user function endpoints. It lists the stored source and the extracted documentation.
 * It replaces the source of languages that already exist. It sends source to a render worker for
 * building and streams the worker's reply back to the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Reporting.Plugin.Collections;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Belrovan.Server.Controllers;
using Microsoft.AspNetCore.Mvc;
using Grapecity.Enterprise.Server.Services;
using System.Net.Http;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Reporting.Plugin.Controllers
{
    [Route("api/reporting/userfunctions")]
    public class UserFunctionsController : Controller
    {
        private readonly IUserFunctionService _userFunctionService;

        public UserFunctionsController([FromServices] IUserFunctionService userFunctionService)
        {
            _userFunctionService = userFunctionService;
        }

        [HttpGet("descriptions")]
        public IActionResult GetDescriptions()
        {
            // Keeps only functions whose source yielded at least one documented function, and
            // reports the language by its enum name.
            var descriptions = _userFunctionService
                    .Get()
                    .Where(f => f.Descriptions.Length > 0)
                    .Select(f => new { language = f.Language.ToString(), descriptions = f.Descriptions })
                    .ToArray();
            return this.Ok(descriptions);
        }

        [HttpGet]
        public IActionResult Get()
        {
            // Returns id, source and language name; the extracted descriptions are left out of
            // this listing.
            var userFunctions = _userFunctionService.Get().Select(f => new { Id = f.Id, SourceCode = f.SourceCode, Language = f.Language.ToString() }).ToArray();
            return this.Ok(userFunctions);
        }

        /// <summary>
        /// A null body answers 404. A language with no stored function is skipped, so this never
        /// creates functions. Each update rebuilds the descriptions from the new source and keeps
        /// the stored Id.
        /// </summary>
        [HttpPut]
        public IActionResult Update([FromBody] Dictionary<Language, string> userFunctions)
        {
            if (userFunctions == null)
            {
                return this.NotFound();
            }

            // Read once before any update; if two stored functions share a language, only the
            // first one found is replaced.
            var collection = _userFunctionService.Get().ToArray();
            foreach (var lang in userFunctions.Keys)
            {
                var userFunction = collection.FirstOrDefault(f => f.Language == lang);
                if (userFunctions.ContainsKey(lang) && userFunction != null)
                {
                    var newUserFunction = UserFunction.MakeUserFunction(userFunction.Id, userFunctions[lang], lang);
                    _userFunctionService.Update(newUserFunction);
                }
            }
            return this.NoContent();
        }

        [HttpPost("build")]
        public async Task<IActionResult> BuildAsync(
            [FromServices] IWorkerJobService workerJobService,
            [FromServices] IStorageSession storageSession,
            [FromBody] Dictionary<Language, string> userFunctions)
        {

            /* Run build working job */
            WorkerJobDescription job = new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = string.Empty,
            };

            var firstElement = userFunctions.First();
            // The job's document name comes from the first body entry's language; a null name
            // becomes an empty string.
            job.DocumentName = Utils.GetUserFunctionsLanguageName(firstElement.Key) ?? "";
            job.DocumentType = "userFunction";
            job.ContentType = "application/json";
            job.WorkerRequirements = "rpt$render";
            job.Uri = $"/api/userfunctions/build";
            // keyed by the worker's Language names, as in export payloads
            job.Payload = JsonSerializer.Serialize(userFunctions.ToDictionary(
                f => f.Key == Language.CSharp ? global::ReportingPayloads.Worker.Language.C_Sharp : global::ReportingPayloads.Worker.Language.VB, f => f.Value));
            // The current session user's friendly name is recorded as the job's creator.
            job.JobCreator = storageSession.CurrentUser.FriendlyName;

            // On a failed status the worker's response text becomes the exception message. On
            // success the worker's response is forwarded into this request's response.
            async Task callback(HttpResponseMessage response, CancellationToken ct)
            {
                if (!response.IsSuccessStatusCode)
                {
                    var text = await response.Content.ReadAsStringAsync(ct);
                    throw new Exception(text);
                }
                await ForwardResponseImpl.ForwardResponse(response, this.Response, ct);
            }
            // Passes the token that fires when the client disconnects.
            await workerJobService.RunOnWorker(job, callback, false, this.HttpContext.RequestAborted);

            // The callback has already written the response, so the action adds no body of its
            // own.
            return new EmptyResult();
        }
    }
}
