/*
 * Admin-only endpoint that streams a chosen set of documents back as a downloadable attachment
 * with a .zip file name. The posted model's document list is wrapped as one "$$documents" export
 * item. An export context is built and given the request's logger, licensed plugins, audit log
 * data and abort token. The download headers are set next, and then the export service writes
 * directly into the response body. Once streaming ends, the context's collections are released.
 */
#nullable enable
using Grapecity.Enterprise.Server.Areas.System.Model;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.ImportExportService;
using CorrelationId.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using System;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Areas.System.Controllers
{
    [Authorize("AdminOnly")]
    [Area("System")]
    [Route("system/api/export")]
    public class ExportController : Controller
    {
        [HttpPost, ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<IActionResult> Index([FromBody] ExportModel model,
            [FromServices] IExportService export, [FromServices] ILicensedPlugins plugins,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] ILogger<ExportController> logger)
        {
            // A null model, missing Items or Documents, or an empty document list returns 400
            // before any export work or headers are produced.
            if (model == null || model.Items == null || model.Items.Documents == null || model.Items.Documents.Length == 0)
            {
                return new BadRequestResult();
            }

            ExportContext context = export.CreateContext(new Services.ImportExportService.ExportItemModel[] { new Services.ImportExportService.ExportItemModel { Type = "$$documents", Items = model.Items.Documents } });
            context.Logger = logger;
            context.Plugins = plugins;
            context.AuditLogService = auditLogService;
            context.AuditLogData = AuditLogData.CreateInstance(correlationContextAccessor, HttpContext);
            // Passing RequestAborted lets the export service observe a client disconnect while it
            // is still writing.
            context.Token = HttpContext.RequestAborted;

            // Headers must be set before the body is written, because once the stream starts the
            // response headers are already sent. The timestamp is local server time to the second,
            // for example cyravex-export-20240131153000.zip.
            SetResponseHeader(HttpContext.Response, "cyravex-export-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");

            // The export writes straight into the response body, so the file content never passes
            // through the returned action result.
            await export.ExportContextToStream(context, HttpContext.Response.Body, false);

            // Emptying and then nulling Refs and Docs drops the context's hold on the exported
            // data as soon as the stream is complete.
            context.Refs.Clear();
            context.Docs.Clear();
            context.Refs = null;
            context.Docs = null;

            // The body has already been written, so an empty result is returned rather than file
            // content.
            return new EmptyResult();
        }

        private void SetResponseHeader(Microsoft.AspNetCore.Http.HttpResponse response, string fileName)
        {
            response.ContentType = "application/octet-stream";
            var disposition = new ContentDispositionHeaderValue("attachment");
            // SetHttpFileName fills in both the plain filename and the encoded filename*
            // parameters of the header.
            disposition.SetHttpFileName(fileName);
            response.Headers["Content-Disposition"] = disposition.ToString();
        }
    }
}
