using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Belrovan.Server.Controllers;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Exceptions;
using Grapecity.Enterprise.ReportingPayloads.Plugin.Payloads.Reports;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Exceptions;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using System;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Text.Json;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Reporting.Plugin.Controllers
{
    [Route("api/reporting/reports")]
    [Authorize(Roles = "view-report")]
    public class ReportsController : Controller
    {

        private readonly IWorkerJobService _workerJobService;

        public ReportsController(
            [FromServices] IWorkerJobService workerJobService)
        {
            _workerJobService = workerJobService;
        }
        private async Task<IActionResult> RunOnWorkerAndRespond(WorkerJobDescription workerJobDescription)
        {
            try
            {
                await _workerJobService.RunOnWorker(workerJobDescription, async (response, ct) =>
                   {
                     
                        if (!response.IsSuccessStatusCode)
                        {
                            string responseJson= await response.Content.ReadAsStringAsync(ct);
                           var responseObj = JsonSerializer.Deserialize<ReportingWorkerExceptionDTO>(responseJson,new JsonSerializerOptions { PropertyNameCaseInsensitive=true});
                           throw new ReportingPayloads.Plugin.Exceptions.BadWorkerResponseException(responseObj);
                        }
                        await ForwardResponseImpl.ForwardResponse(response, this.HttpContext.Response, ct);
                    }, false, this.HttpContext.RequestAborted);
                    

            }
           
            catch(ReportingPluginException e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(e));
            }
            catch (Exception e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(e)));
            }
            return new EmptyResult();
        }
        [HttpGet("{reportId}/info")]
        public async Task<IActionResult> ParamInfo(
          [FromServices] IConfiguration settings,
          [FromServices] IMemoryCache memoryCache,
          [FromServices] IStorageSession storageSession,
          [FromServices] ILocalStoreService storeService,
          string reportId)
        {
            Document document = null;
           
            try
            {
                document = DocumentHelper.GetAvailableDocumentById(storageSession,storeService, reportId);
            }
            catch (Exception e) when (e.Message.EndsWith("not found"))
            {
                return NotFound(new ReportingPluginExceptionDTO(new ReportingPayloads.Plugin.Exceptions.DataNotFoundException(e.Message, e)));
            }
            catch (Exception e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(e.Message, e)));
            }


            var job = new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = document?.Title,
                DocumentType = document?.DocumentType,
                ContentType = MediaTypeNames.Application.Json,
                WorkerRequirements = "rpt$param",
                Uri = $"/api/reports/{reportId}/info",
                Payload = await CustomContentImpl.InjectCustomContentAsync(settings, memoryCache, ExportController.GetAuthToken(this.Request), "", null)
            };
            job.JobCreator = storageSession.CurrentUser.FriendlyName;
            var result = await RunOnWorkerAndRespond(job);
            return  result;
        }

        [HttpPost("{reportId}/info")]
        public async Task<IActionResult> ParamInfo(
          [FromServices] IConfiguration settings,
          [FromServices] IMemoryCache memoryCache,
          [FromServices] IStorageSession storageSession,
          [FromServices] ILocalStoreService storeService,
          [FromBody] InfoPayload payload,
          string reportId)
        {
            Document document = null;
            
            try
            {
                document = DocumentHelper.GetAvailableDocumentById(storageSession, storeService,reportId);
            }
            catch (Exception e) when (e.Message.EndsWith("not found"))
            {
                return NotFound(new ReportingPluginExceptionDTO(new ReportingPayloads.Plugin.Exceptions.DataNotFoundException(e.Message, e)));
            }
            catch (Exception e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(e.Message, e)));
            }

            var payloadContent = JsonSerializer.Serialize(payload);
            var job = new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = document?.Title,
                DocumentType = document?.DocumentType,
                ContentType = MediaTypeNames.Application.Json,
                WorkerRequirements = "rpt$param",
                Uri = $"/api/reports/{reportId}/info",
                Payload = await CustomContentImpl.InjectCustomContentAsync(settings, memoryCache, ExportController.GetAuthToken(this.Request), payloadContent, null)
            };
            job.JobCreator = storageSession.CurrentUser.FriendlyName;
            var result = await RunOnWorkerAndRespond(job);
            return result;
        }

        [HttpPost("{reportId}/values")]
        public async Task<IActionResult> ParamValue(
            [FromBody] ParameterValidationRequest validateParameters,
            [FromServices] IConfiguration settings,
            [FromServices] IMemoryCache memoryCache,
            [FromServices] IStorageSession storageSession,
             [FromServices] ILocalStoreService storeService,
            string reportId)
        {
            Document document = null;
            
            try
            {
                document = DocumentHelper.GetAvailableDocumentById(storageSession, storeService, reportId);
            }
            catch (Exception e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(e.Message, e)));
            }
            var payloadContent = JsonSerializer.Serialize(validateParameters);

            var job = new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = document?.Title,
                DocumentType = document?.DocumentType,
                ContentType = MediaTypeNames.Application.Json,
                WorkerRequirements = "rpt$param",
                Uri = $"/api/reports/{reportId}/requery",
                Payload = await CustomContentImpl.InjectCustomContentAsync(settings, memoryCache, ExportController.GetAuthToken(this.Request), payloadContent, null)
            };
            job.JobCreator = storageSession.CurrentUser.FriendlyName;
            var result = await RunOnWorkerAndRespond(job);
            return result;
        }

        [HttpPost("{reportId}/values2")]
        public async Task<IActionResult> ParamValue2(
           [FromBody] ParameterValidationRequest2 validateParameters,
           [FromServices] IConfiguration settings,
           [FromServices] IMemoryCache memoryCache,
           [FromServices] IStorageSession storageSession,
            [FromServices] ILocalStoreService storeService,
            [FromServices] IUserFunctionService userFunctionService,
           string reportId)
        {
            Document document=null;
            try
            {
                document = DocumentHelper.GetAvailableDocumentById(storageSession, storeService, reportId);
            }
            catch (Exception e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(e.Message, e)));
            }

            var payloadContent = JsonSerializer.Serialize(validateParameters);

            var job = new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = document?.Title,
                DocumentType = document?.DocumentType,
                ContentType = MediaTypeNames.Application.Json,
                WorkerRequirements = "rpt$param",
                Uri = $"/api/reports/{reportId}/requeryvalues",
                Payload = await CustomContentImpl.InjectCustomContentAsync(settings, memoryCache, ExportController.GetAuthToken(this.Request), payloadContent, userFunctionService)
            };
            job.JobCreator = storageSession.CurrentUser.FriendlyName;
            var result = await RunOnWorkerAndRespond(job);
            return result;
        }

        [HttpPost("{reportId}/filenameTemplateParts")]
        public IActionResult SetFilenameTemplateParts([FromServices] IStorageSession storageSession, [FromBody] FilenameTemplatePartsPayload filenameTemplatePartsPayload, [FromRoute] string reportId,
            [FromServices] IConfiguration settings)
        {
            if (Utils.EnableDocumentDraft(settings) && DocumentDraft.IsDraft(reportId, out var docId))
                return SetMeta<DocumentDraft>(storageSession, docId, "FilenameTemplateParts", filenameTemplatePartsPayload.FilenameTemplateParts);
            else
                return SetMeta<Document>(storageSession, reportId, "FilenameTemplateParts", filenameTemplatePartsPayload.FilenameTemplateParts);
        }

        [HttpPost("{reportId}/commands")]
        public IActionResult SetCommands([FromServices] IStorageSession storageSession, [FromBody] ReportCommands reportCommands, [FromRoute] string reportId,
            [FromServices] IConfiguration settings)
        {
            if (Utils.EnableDocumentDraft(settings) && DocumentDraft.IsDraft(reportId, out var docId))
                return SetMeta<DocumentDraft>(storageSession, docId, "Commands", reportCommands.Commands);
            else
                return SetMeta<Document>(storageSession, reportId, "Commands", reportCommands.Commands);
        }

        private IActionResult SetMeta<T>(IStorageSession storageSession, string reportId, string key, string[] values) where T : Document
        {
            if (string.IsNullOrWhiteSpace(reportId) || !ModelState.IsValid)
                return BadRequest();

            Envelope<T> doc;
            try
            {
                doc = storageSession.Get<T>(reportId);
            }
            catch (EntityNotFoundException)
            {
                return NotFound();
            }

            Utils.SetMeta(doc, key, values);

            var docRevison = storageSession.Get<T>(doc.Id, doc.Version);
            storageSession.Update(doc, updateComment: docRevison.Comment);

            storageSession.ApplyChanges();

            return Ok("{}");
        }

        [HttpGet("{reportId}/embedded/download")]
        public async Task<IActionResult> DownloadEmbeddedReport(
         [FromServices] IStorageSession storageSession,
         [FromServices] ILocalStoreService storeService,
         string reportId)
        {
            Document document = null;


            try
            {
                document = DocumentHelper.GetAvailableDocumentById(storageSession, storeService, reportId);
            }
            catch(Exception e)
            {
                return this.BadRequest(new ReportingPluginExceptionDTO(new UnknownException(e.Message,e)));
            }

            var result = await RunOnWorkerAndRespond(new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = document?.Title,
                DocumentType = document?.DocumentType,
                ContentType = MediaTypeNames.Application.Json,
                WorkerRequirements = "rpt$param",
                Uri = $"/api/reports/{reportId}/embedded/download",
                Payload = String.Empty,
                JobCreator = storageSession.CurrentUser.FriendlyName
            });
            return result;
        }

        [HttpGet("{reportId}/download")]
        public async Task<IActionResult> DownloadReport(
          [FromServices] IStorageSession storageSession,
          [FromServices] IAuditLogService auditLogService,
          [FromServices] ICorrelationContextAccessor correlationContextAccessor,
          string reportId)
        {

            if (!StorageDocumentId.TryParse(reportId, out var docref))
                return NotFound();

            Revision<Grapecity.Enterprise.Server.Storage.Document> reportDocument;
            try
            {
                reportDocument = storageSession.Get<Grapecity.Enterprise.Server.Storage.Document>(docref.DocId, docref.Revision);
            }
            catch (Exception err) when (err is EntityNotFoundException || err is RevisionNotFoundException)
            {
                return NotFound();
            }

            var reportStream = await GetReportDownloadArtifacts(storageSession, reportDocument);
            DocumentAuditLogImpl.AddDocumentAuditLog(storageSession, auditLogService, HttpContext, reportDocument, correlationContextAccessor.CorrelationContext.CorrelationId, "Download", null, "Document downloaded successfully");
           
            return File(reportStream, MediaTypeNames.Application.Octet, 
                Utils.MakeFileName(reportDocument.Value.Title, reportDocument.Value.FileExt));
        }


        [HttpGet("{reportId}/bundle")]
        public async Task<IActionResult> ReportBundle(
         [FromServices] IStorageSession storageSession,
         [FromServices] ILocalStoreService storeService,
         string reportId)
        {
            Document document = null;

           
            try
            {
                document = DocumentHelper.GetAvailableDocumentById(storageSession, storeService, reportId);
            }
            catch (Exception e)
            {
                return BadRequest(new ReportingPluginExceptionDTO(new UnknownException(e.Message, e)));
            }

            var result = await RunOnWorkerAndRespond(new WorkerJobDescription
            {
                JobId = string.Empty,
                DocumentId = reportId,
                DocumentName = document?.Title,
                DocumentType = document?.DocumentType,
                ContentType = MediaTypeNames.Application.Json,
                WorkerRequirements = "rpt$render",
                Uri = $"/api/reports/{reportId}/bundle",
                Payload = String.Empty,
                JobCreator = storageSession.CurrentUser.FriendlyName
            });
            return result;
        }


        [HttpGet("/api/reporting/settings")]
        public IActionResult Settings( [FromServices] IConfiguration settings)
        {
          
           bool hideBlankPageReport =  settings["reports:reporting:hideBlankPageReport"]=="true";
                
            bool hideBlankRDLReport = settings["reports:reporting:hideBlankRDLReport"] == "true";
            return Json(new
            {
                hideBlankPageReport= hideBlankPageReport,
                hideBlankRDLReport= hideBlankRDLReport
            });
        }
        public static async Task<Stream> GetReportDownloadArtifacts(IStorageSession storageSession, Revision<Grapecity.Enterprise.Server.Storage.Document> reportDocument)
        {
            await using var outputStream = new MemoryStream();

            await using (var rdlStream = await storageSession.GetAttachmentContentByIdAsync<Grapecity.Enterprise.Server.Storage.Document>(reportDocument.AttachmentId))
                await rdlStream.CopyToAsync(outputStream);

            var embeddedReferences =
                from docRef in storageSession.Query<Grapecity.Enterprise.Server.Storage.DocumentReference>()
                join doc in storageSession.QueryRevision<Grapecity.Enterprise.Server.Storage.Document>()
                    on new { Id = docRef.Value.RefId, Version = docRef.Value.RefVersion }
                    equals new { Id = doc.RefId, Version = doc.Version }
                where docRef.Value.DocumentId == reportDocument.RefId && docRef.Value.DocumentVersion == reportDocument.Version
                select new GuidedResourceRef(
                    new ResourceRef(docRef.Value.ResourceType, docRef.Value.ResourceName),
                    Utils.MakeFileName(doc.Value.Title, doc.Value.FileExt),
                    new DbReference { Id = doc.RefId, Rev = doc.Version });

            outputStream.Position = 0;
            return ReportResources.UpdateGuidedReferences(outputStream, embeddedReferences);
        }
    }
}
