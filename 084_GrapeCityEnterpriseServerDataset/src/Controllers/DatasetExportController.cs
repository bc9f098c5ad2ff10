/*
 * Handles POST api/datasets/{id}/export, which loads a dataset document, fetches its records
 * through the dataset service and writes them into memory in the file type chosen by the request.
 * On success it adds an audit entry and returns the bytes as an octet-stream file. A failed
 * document lookup or record fetch returns 400. Plugin and other exceptions return 500 with an
 * ErrorResult code.
 */
using Grapecity.Enterprise.Server.Dataset.FileWriter;
using System;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Http;

using GrapeCity.Enterprise.Storage.Facade;
using IExecuteSession = GrapeCity.Enterprise.Storage.Facade.IExecuteSession;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.IO;
using Grapecity.Enterprise.Server.Dataset.Model;

namespace Grapecity.Enterprise.Server.Dataset.Controllers
{
    [Route("api/datasets")]
    public class DatasetExportController : NoCacheControllerBase<DatasetExportController>
    {

        private IServiceProvider serviceProvider;

        public DatasetExportController(IConfiguration config, IHttpLoopback2 httpLoopback, IServiceProvider serviceProvider_)
            : base(config, httpLoopback)
        {
            this.serviceProvider = serviceProvider_;
        }

        [HttpPost("{id}/export")]
        [ProducesResponseType(typeof(Microsoft.AspNetCore.Mvc.FileContentResult), StatusCodes.Status200OK)]
        public async Task<IActionResult> ExportDatasetRecordAsync(string id,[FromServices] IServiceProvider serviceProvider,
            [FromServices] IOperativeDatasetService datasetService,[FromServices] IExecuteSession documentSession,
            [FromBody] DatasetExportModel model)
        {
            // When the lookup fails, doc and dataModel are not used and the error string becomes
            // the 400 message.
            var (isOk, dataModel, doc, errorString) = await datasetService.GetDataSetDocumentByDocIdAsync(id, documentSession);
            if (!isOk)
                return this.BadRequest(new ErrorResult(100001, errorString, null));


            var datasetRecord = new Server.Dataset.FileWriter.FileContent();

            try
            {
                // The stored extension loses its leading dot, for example ".csv" becomes "csv",
                // before it is passed to the record fetch.
                string dataModelFileExtension = doc.Value.FileExt.TrimStart('.');
                string docName = doc.Value.Title;

                // The request's abort token is passed through, so a client disconnect can cancel
                // the fetch.
                datasetRecord = await datasetService.GetDatasetRecordAsync(id, dataModel, dataModelFileExtension,
                    HttpContext.RequestAborted, model, this.User, serviceProvider);

                // The writer implementation is chosen from model.fileType, and
                // model.advancedSetting is passed on to it.
                IFileWriter datasetDataProvider = FileWriterFactory.CreateFileWriter(model.fileType);

                var memoryStream = new MemoryStream();

                await datasetDataProvider.WriteFileAsync(memoryStream, datasetRecord, model.advancedSetting);

                // Writing leaves the stream at its end, so it is rewound or File would send
                // nothing.
                if (memoryStream.Position != 0)
                { 
                    memoryStream.Position = 0;
                }

                // The audit entry is written only after the file has been built.
                AuditLogImpl.AddDocumentAuditLog(serviceProvider,
                    "Dataset Record Export",
                    id, docName, docType: "dataset",
                    docRevision: doc.Version.ToString(),
                    "Document record export successfully");

               return File(memoryStream, "application/octet-stream");
            }
            catch (GetDatasetRecordException e)
            {
                return this.BadRequest(new ErrorResult(100001, e.Message, null));
            }
            catch (DatasetPluginException e)
            {
                var errorResult = new ErrorResult(100002, e.Message, null);
                // The generic 100002 error is replaced with a more specific code only when the
                // message key matches and the context has the expected entry; that context value
                // then becomes the error message.
                if (e.ErrorMessageKey.Equals("err_DataSourceNotFound") && e.Context.ContainsKey("datasourceId"))
                {
                    string notFoundDatasetIds = e.Context["datasourceId"];
                    errorResult = new ErrorResult(20005, notFoundDatasetIds, null);
                }
                else if(e.ErrorMessageKey.Equals("err_DataSourceAccessDenied") && e.Context.ContainsKey("datasourceName"))
                {
                    string datasourceName = e.Context["datasourceName"];
                    errorResult = new ErrorResult(20004, datasourceName, null);
                }

                // Every plugin error returns 500, whichever code was chosen.
                return this.StatusCode(500, errorResult);
            }
            catch (Exception e)
            {
                return StatusCode(500, new ErrorResult(100002, e.Message, null));
            }
        }
    }
}
