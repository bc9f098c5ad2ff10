/*
 * Renders the dataset viewer page and returns preview rows for three kinds of dataset: streaming
 * and push datasets, told apart by the stored document's file extension, and ordinary query
 * datasets. For an ordinary dataset, the GET preview first looks for user-input query parameters.
 * If any exist it returns only their descriptions, and rows come from the POST endpoint with
 * values. All row results go through WriteJsonTextAsync, which serializes columns and rows
 * straight into the response with preview-specific settings and reports conversion failures as
 * error results.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.FileWriter;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Grapecity.Enterprise.Server.Dataset
{
    [Route("api/datasets")]
    public class DatasetPreviewController : NoCacheControllerBase<DatasetPreviewController>
    {
        public DatasetPreviewController(
            IConfiguration configuration,
            IHttpLoopback2 httpLoopback2
        ) : base(configuration, httpLoopback2)
        {
        }

        /// <summary>
        /// The leading slash makes this route absolute and ignores the controller's api/datasets
        /// prefix, so the page lives at /datasets/view/{id}.
        /// </summary>
        [HttpGet("/datasets/view/{id}")]
        public async Task<IActionResult> Index(
            string id,
            [FromServices]
            IHostEnvironment env,
            [FromServices]
            IStorageSession documentSession,
            [FromServices]
            IConfigurationService settings,
            [FromServices]
            ISupportLanguageService supportLanguageService,
            [FromServices]
            ICustomThemeService themeService
            )
        {
            if (string.IsNullOrEmpty(id))
            {
                return new BadRequestResult();
            }

            Envelope<Storage.Document> document;
            // Permission and not-found failures redirect to the shared error page with different
            // error ids instead of throwing, and both pass the hidebackbtn flag.
            try
            {
                document = await documentSession.GetAsync<Storage.Document>(id);
            }
            catch (NoEntityPermissionException)
            {
                return Redirect("/error/?errorid=common_10002&hidebackbtn=true");
            }
            catch (EntityNotFoundException)
            {
                return Redirect("/error/?errorid=common_10003&hidebackbtn=true");
            }

            // A null envelope is treated the same as a missing document.
            if (document == null)
            {
                return Redirect("/error/?errorid=common_10003&hidebackbtn=true");
            }

            // The document title reaches the view through ViewBag before the shared designer data
            // is set up.
            ViewBag.DocName = document.Value.Title;

            SetDesignerInitData(id, env, settings, themeService, supportLanguageService);

            return View();
        }

        [HttpGet("preview/{id}")]
        public async Task<IActionResult> Preview(
            string id,
            [FromQuery]
            int rowCount,
            [FromServices]
            IStorageSession documentStorSession,
            [FromServices]
            IExecuteSession documentSession,
            [FromServices]
            IDatasetManager datasetManager,
            [FromServices]
            IHttpContextAccessor httpContextAccessor,
            [FromServices]
            IDatasetModelValidatorFactory modelValidatorFactory,
            [FromServices]
            IDatabaseOperationService databaseOperationService,
            [FromServices]
            IStreamingDatasetService streamingDatasetService,
            [FromServices]
            IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter,
            [FromServices]
            IOperativeDatasetService datasetService,
            [FromServices]
            IActionContextAccessor actionContextAccessor,
            [FromServices]
            IActionResultExecutor<JsonResult> executor
            )
        {
            //判断是否是数据集doc
            var (isOk, dataModel, doc, errorString) = await datasetService.GetDataSetDocumentByDocIdAsync(id, documentStorSession);
            // The service both loads the document and reports whether it is a dataset; on failure
            // its message becomes the 400 body.
            if (!isOk) return BadRequest(errorString);

            // Leading dots are removed before the comparison with the extension constants, so
            // ".abc" and "abc" match the same constant.
            var dataModelFileExtension = doc.Value.FileExt.TrimStart('.');
            if (dataModelFileExtension == DatasetConstants.StreamingDatasetFileExtension)
            {
                // dataModel is cast to the concrete model that matches the extension, and
                // streaming and push datasets skip the parameter check below.
                return await GetStreamingDatasetPreviewDataAsync(id, databaseOperationService, streamingDatasetService, (StreamingDatasetModel)dataModel, actionContextAccessor, executor, rowCount).ConfigureAwait(false);
            }

            if (dataModelFileExtension == DatasetConstants.PushDatasetFileExtension)
            {
                return await GetPushDatasetPreviewDataAsync(id, pushDatasetDatabaseAdapter, (PushDatasetModel)dataModel, actionContextAccessor, executor, rowCount).ConfigureAwait(false);
            }

            // Only parameters whose ParameterType is exactly "User Input" are collected, and the
            // comparison is case-sensitive.
            var userInputParameters = ((DataSetDocument)dataModel).Query.QueryParameters
                .Where(qParam => qParam.ParameterType == "User Input").ToList();
            if (userInputParameters.Count > 0)
            {
                // No rows are fetched in this case: the response carries only the parameter
                // descriptions, and the values are expected through the POST endpoint.
                return Ok(new DatasetPreviewModel
                {
                    Parameters = userInputParameters.ToViewModel(),
                });
            }

            try
            {
                // Parameters are null because this path runs only when no user-input parameters
                // exist. rowCount comes from the query string, binds to 0 when absent and is
                // passed through unchanged. The request-aborted token is passed on for
                // cancellation.
                var result = await datasetService.GetCacheOrDirectDatasetRecordAsync(id, (DataSetDocument)dataModel, null, documentSession, datasetManager, httpContextAccessor, modelValidatorFactory, User, true, HttpContext.RequestAborted, rowCount);
                return await WriteJsonTextAsync(actionContextAccessor, executor, result.Cols, result.Rows).ConfigureAwait(false);
            }
            catch (DatasetDataProviderBase.ContextParameterValueEmptyException parameterValueEmptyEx)
            {
                // A missing context parameter value and a failed record fetch each carry a
                // ready-made error result, which is returned as is; other exceptions propagate.
                return parameterValueEmptyEx.ErrorResult;
            }
            catch (GetDatasetRecordException ex)
            {
                return ex.ErrorResult;
            }
        }

        /// <summary>
        /// Do preview of dataset with parameters
        /// </summary>
        [HttpPost("preview/{id}")]
        public async Task<IActionResult> PreviewWithParameters(
            string id,
            [FromQuery]
            int rowCount,
            [FromBody]
            UserInputParameters parameters,
            [FromServices]
            IStorageSession documentStorSession,
            [FromServices]
            IExecuteSession documentSession,
            [FromServices]
            IDatasetManager datasetManager,
            [FromServices]
            IHttpContextAccessor httpContextAccessor,
            [FromServices]
            IDatasetModelValidatorFactory modelValidatorFactory,
            [FromServices]
            IOperativeDatasetService datasetService,
            [FromServices]
            IActionContextAccessor actionContextAccessor,
            [FromServices]
            IActionResultExecutor<JsonResult> executor
            )
        {
            //判断是否是数据集doc
            var (isOk, dataModel, _, errorString) = await datasetService.GetDataSetDocumentByDocIdAsync(id, documentStorSession);
            if (!isOk) return BadRequest(errorString);

            try
            {
                // User-supplied values from the body replace the null that the GET path passes.
                // This path does not branch on file extension and always casts to DataSetDocument.
                var result = await datasetService.GetCacheOrDirectDatasetRecordAsync(id, (DataSetDocument)dataModel, parameters.Parameters, documentSession, datasetManager, httpContextAccessor, modelValidatorFactory, User, true, HttpContext.RequestAborted, rowCount);
                return await WriteJsonTextAsync(actionContextAccessor, executor, result.Cols, result.Rows).ConfigureAwait(false);
            }
            catch (GetDatasetRecordException ex)
            {
                return ex.ErrorResult;
            }
        }



        #region Private methods

        /// <summary>
        /// Reads up to rowCount rows of a streaming dataset. The default of 100 applies only when a
        /// caller omits the argument, which Preview never does. Any exception is reported as an
        /// internal server error that carries its message.
        /// </summary>
        private static async Task<IActionResult> GetStreamingDatasetPreviewDataAsync(
            string datasetId,
            IDatabaseOperationService databaseOperationService,
            IStreamingDatasetService streamingDatasetService,
            StreamingDatasetModel streamingDatasetModel,
            IActionContextAccessor actionContextAccessor,
            IActionResultExecutor<JsonResult> executor,
            int rowCount = 100
            )
        {
            try
            {
                var (rows, fields)
                    = await streamingDatasetService.GetAllStreamingDatasetDataAsync(datasetId, streamingDatasetModel, databaseOperationService, rowCount).ConfigureAwait(false);
                return await WriteJsonTextAsync(actionContextAccessor, executor, fields, rows).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                return new ErrorResult(DatasetPluginErrors.InternalServerError(e.Message));
            }
        }

        /// <summary>
        /// Same shape as the streaming helper, but the adapter returns column objects that are
        /// reduced to ColDefinition entries holding only Name.
        /// </summary>
        private static async Task<IActionResult> GetPushDatasetPreviewDataAsync(
            string datasetId,
            IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter,
            PushDatasetModel pushDatasetModel,
            IActionContextAccessor actionContextAccessor,
            IActionResultExecutor<JsonResult> executor,
            int rowCount = 100
            )
        {
            try
            {
                var (rows, columns) = await pushDatasetDatabaseAdapter.QueryDataAsync(datasetId, pushDatasetModel, rowCount);
                var fields = columns.Select(c =>
                new ColDefinition
                {
                    Name = c.Name
                }).ToList();

                return await WriteJsonTextAsync(actionContextAccessor, executor, fields, rows).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                return new ErrorResult(DatasetPluginErrors.InternalServerError(e.Message));
            }
        }

        private static async Task<IActionResult> WriteJsonTextAsync(
            IActionContextAccessor actionContextAccessor,
            IActionResultExecutor<JsonResult> executor,
            System.Collections.Generic.List<ColDefinition> fields,
            System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<object>> rows
            )
        {
            try
            {
                // The executor writes the JSON directly into the current response. Serialization
                // therefore happens inside this try block, so a FormatException or
                // NullReferenceException it throws can be turned into a conversion error.
                await executor.ExecuteAsync(
                    actionContextAccessor.ActionContext,
                    new JsonResult(new {
                            fields,
                            rows
                        },
                        JsonHelper.DataPreviewJsonSerializerSettings)
                ).ConfigureAwait(false);
            }
            catch (FormatException)
            {
                return new ErrorResult(DatasetPluginErrors.CanNotConvertError());
            }
            catch (NullReferenceException)
            {
                return new ErrorResult(DatasetPluginErrors.CanNotConvertError());
            }

            // The body has already been written, so an EmptyResult keeps MVC from writing anything
            // further.
            return new EmptyResult();
        }

        #endregion
    }
}
