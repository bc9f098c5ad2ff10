/*
 * Two endpoints for cache-mode analysis models. The first validates security filters by running a
 * one-row preview query against the MonetDB node that holds the document's cache schema. The
 * second rebuilds cache databases for a batch of documents. Validation checks the request shape,
 * then revises and checks the data source info, then points the data source at the MonetDB node
 * before generating SQL. The batch rebuild loads each document's model attachment and hands it to
 * RebuildModel. RebuildModel schedules a reload task carrying the caller's bearer token and
 * claims, and turns a cancelled or failed task into an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.Scheduler.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ArgumentNullException = System.ArgumentNullException;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        /// <summary>
        /// Every rejection and failure is returned as a JSON payload built by
        /// BuildResultOnException rather than thrown, so callers must check the response body.
        /// </summary>
        [HttpPost("/api/analysis/cachemode/security-filters/validate")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<IActionResult> ValidateCacheModeSecurityFilter(
            [FromBody] PreviewEntityDataViewModel viewModel,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IGeneratePreviewSQLService generatePreviewSQLService,
            [FromServices] IStorageSession storageSession,
            [FromServices] IMonetDbClusterClient monetDbClusterClient)
        {
            // The entity needs a non-empty binding and at least one attribute binding, and every
            // attribute binding must be non-empty; otherwise the body counts as a bad request.
            if (viewModel == null ||
                viewModel.PreviewEntity?.EntityBinding == null ||
                string.IsNullOrEmpty(viewModel.PreviewEntity.EntityBinding.Binding) ||
                viewModel.PreviewEntity.AttributeBindings == null ||
                viewModel.PreviewEntity.AttributeBindings.Length == 0 ||
                viewModel.PreviewEntity.AttributeBindings.Any(p => string.IsNullOrEmpty(p.Binding)))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Local entities are rejected, because validation only works for bindings that can be
            // queried in the cache database.
            if (viewModel.PreviewEntity.EntityBinding.BindingType == ViewModelEntityBindingType.LocalEntity)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Filters and FilterValues are paired by index, so their lengths must match. For
            // example, 2 filters with 1 value is rejected, and so is an empty filter list.
            if (viewModel.Filters == null ||
                viewModel.FilterValues == null ||
                viewModel.FilterValues.Length != viewModel.Filters.Length ||
                viewModel.Filters.Length == 0)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Each filter's SourceAttribute must name one of the previewed attributes. The names
            // go into a set, so duplicate attribute names collapse and each lookup is a hash
            // check.
            var nameHash = viewModel.PreviewEntity.AttributeBindings.Select(p => p.Name).ToHashSet();
            if (viewModel.Filters.Any(p => string.IsNullOrEmpty(p.SourceAttribute) || !nameHash.Contains(p.SourceAttribute)))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // The revised data source output is discarded; only the success flag and the exception
            // are used here.
            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out var _, out var dsEx))
            {
                return Json(BuildResultOnException(dsEx));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out var ace))
            {
                return Json(BuildResultOnException(ace));
            }

            try
            {
                // The revise and check steps above ran against the submitted data source. These
                // assignments then redirect it to the MonetDB cache before QueryCacheMode receives
                // the same view model.
                viewModel.DataSourceInfo.Type = Analysis.Modeling.Abstractions.DataSourceType.LocalDataBase;
                viewModel.DataSourceInfo.Provider = "MonetDB";
                // The node is found by the schema name that PatchSchemaName derives from the
                // document id. Its connection string replaces whatever the request supplied.
                var node = await monetDbClusterClient.FindMonetDbNodeAsync(PatchSchemaName(viewModel.DocumentId),
                    HttpContext.RequestAborted);
                viewModel.DataSourceInfo.ConnectionString = node.ConnectionString;

                var (bindingSQL, parameters) = generatePreviewSQLService.QueryCacheMode(viewModel);

                var providerName = viewModel.DataSourceInfo.Provider;
                var connectionString = viewModel.DataSourceInfo.ConnectionString;
                // One row is enough because the check only needs the generated SQL and filter
                // parameters to execute. Success is decided by PreviewBySQL not throwing.
                const int rowLimit = 1;

                var resultData = datasourceBridge.PreviewBySQL(providerName, connectionString, bindingSQL,
                    rowLimit, true, parameters);

                var apiResponse = new ModelingApiResponse()
                {
                    Succeeded = true,
                };

                return Json(apiResponse);
            }
            catch (AnalysisControllerException e)
            {
                // Controller exceptions are passed through unchanged. Any other failure is wrapped
                // as ValidateSecurityFilterFailed so the caller sees a filter-specific error.
                return Json(BuildResultOnException(e));
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(AnalysisControllerException.ValidateSecurityFilterFailed(ex)));
            }
        }

        /// <summary>
        /// Hidden from API exploration and limited to the administrator role.
        /// </summary>
        [ApiExplorerSettings(IgnoreApi = true)]
        [Authorize(Roles = "administrator")]
        [HttpPost("/api/analysis/cachemode/BatchRebuildModels")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<ActionResult> BatchRebuildModels([FromBody] BatchRebuildModelsRequestViewModel viewModel,
            [FromServices] IScheduleService scheduleService,
            [FromServices] IMonetDbClusterClient monetDbClusterClient,
            [FromServices] IStorageSession storageSession,
            [FromServices] ILoggerFactory loggerFactory)
        {
            // The property pattern rejects a null body or null DocumentIds, and the Any check
            // rejects an empty list.
            if (viewModel is not { DocumentIds: not null } || !viewModel.DocumentIds.Any())
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Falls back to NullLogger when no logger factory is injected, so RebuildModel always
            // gets a non-null logger.
            var logger = loggerFactory?.CreateLogger("BatchRebuildModels") ?? NullLogger.Instance;
            var results = new List<RebuildResult>();
            foreach (var id in viewModel.DocumentIds)
            {
                // Null or empty ids are skipped without adding a result, so Result can have fewer
                // entries than DocumentIds. A duplicate id is rebuilt once per occurrence.
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }

                var result = new RebuildResult()
                {
                    DocumentId = id
                };
                // Each document has its own try block, so one failure is recorded and the loop
                // moves on to the next id.
                try
                {
                    var dataModel =
                        await storageSession.GetAttachmentContentAsync<Document, IDataAnalysisModel>(id);
                    
                    // Rebuilds are awaited one at a time, so each schedule call finishes before
                    // the next document is loaded.
                    await RebuildModel(id, dataModel, HttpContext, logger, monetDbClusterClient, scheduleService, storageSession);
                    
                    result.Succeeded = true;
                }
                catch (Exception ex)
                { 
                    // The error fields of the built response are copied onto this document's
                    // result, and Succeeded stays at its default.
                    var response = BuildResultOnException(ex);
                    result.InnerError = response.InnerError;
                    result.ErrorCode = response.ErrorCode;
                    result.ErrorDataDict = response.ErrorDataDict;
                }
                
                results.Add(result);
            }

            // The overall response reports success even if every document failed; per-document
            // outcomes are only in Result.
            var apiResponse = new ModelingApiResponse()
            {
                Succeeded = true,
                Result = results
            };

            return Json(apiResponse);
        }

        /// <summary>
        /// Rebuilds the cache database for a data analysis model document.
        /// </summary>
        /// <param name="modelDocId">The target model document ID.</param>
        /// <param name="dataAnalysisModel">The associated data analysis model instance.</param>
        /// <param name="httpContext">The Http context instance of the current HTTP request.</param>
        /// <param name="logger">The logger instance.</param>
        /// <param name="monetDbClusterClient">The MonetDB cluster client instance.</param>
        /// <param name="scheduleService">The schedule service instance.</param>
        /// <param name="session">The storage session instance of the current HTTP request.</param>
        /// <exception cref="ArgumentNullException">When the argument <paramref name="modelDocId"/> or <paramref name="dataAnalysisModel"/> is null.</exception>
        private static async Task RebuildModel(string modelDocId, IDataAnalysisModel dataAnalysisModel, 
            HttpContext httpContext, ILogger logger, 
            IMonetDbClusterClient monetDbClusterClient,
            IScheduleService scheduleService,
            IStorageSession session)
        {
            // An empty id is rejected with ArgumentNullException as well, not only a null one.
            if (string.IsNullOrEmpty(modelDocId))
            {
                throw new ArgumentNullException(nameof(modelDocId));
            }

            if (dataAnalysisModel == null)
            {
                throw new ArgumentNullException(nameof(dataAnalysisModel));
            }

            // throw when model entities is null.
            if (dataAnalysisModel.Model == null || dataAnalysisModel.Model.Entities == null)
            {
                // A model without entities cannot be rebuilt, so it is treated as corrupted before
                // any cluster or storage access.
                throw new InvalidOperationException("The model is corrupted");
            }

            // Only cache-mode models own a cache schema to rebuild.
            if (dataAnalysisModel.Type != ModelType.CacheMode)
            {
                throw new InvalidOperationException($"Incorrect model type {dataAnalysisModel.Type}.");
            }

            var schemaName = AnalysisController.PatchSchemaName(modelDocId);

            Grapecity.Enterprise.MonetDb.Cluster.Client.Model.MonetDbNode node;
            // Node selection runs before the document fetch and scheduling, so an unavailable
            // cluster fails early. The original error is logged and kept as the inner exception.
            try
            {
                node = await monetDbClusterClient.SelectOneAvailableNodeAsync(schemaName);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to select an available analysis db");
                throw new InvalidOperationException("The analysis database cluster is unavailable", ex);
            }

            // The document supplies the task's title and type; a missing document raises
            // EntityNotFoundException.
            var doc = session.Fetch<Document>(modelDocId);
            if (doc == null)
            {
                throw new EntityNotFoundException<Document>(modelDocId);
            }

            // Only an Authorization header value starting with "Bearer " is forwarded. The token
            // is null when there is no such header or no HTTP context.
            var token = httpContext?.Request?.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
            // The session user's friendly name is used when the request has no authenticated
            // identity name.
            var userName = httpContext?.User?.Identity?.Name ?? session.CurrentUser.FriendlyName;

            var task = new Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.ScheduleTask()
            {
                DocumentId = modelDocId,
                DocumentName = doc.Value.Title,
                DocumentType = doc.Value.DocumentType,
                Initiator = userName,
                Type = new Grapecity.Enterprise.Scheduler.Facade.Models.UnspecifiedTask("data-model-reload-cache"),
                Token = token
            };

            // Claims stored in the session user's extended info take precedence over the request
            // principal's claims. Either set is cloned, and the fallback is an empty sequence.
            if (session.CurrentUser.ExtendedInfo.TryGetValue("Claims", out var claimsObj) &&
                claimsObj is IEnumerable<System.Security.Claims.Claim> claimCollection)
            {
                task.Claims = claimCollection.Select(p => p.Clone());
            }
            else
            {
                task.Claims = httpContext?.User?.Claims?.Select(p => p.Clone()) ?? Enumerable.Empty<System.Security.Claims.Claim>();
            }
            // The rebuild option marks this reload task as a full rebuild of the cache.
            task.Options.SetValue("rebuild", true);
            
            var result = await scheduleService.Schedule(task);
            // A cancelled task surfaces as OperationCanceledException, which the batch endpoint
            // records like any other error.
            if (result.Cancelled)
            {
                throw new OperationCanceledException();
            }

            // A failed result that carries errors throws using the first error's code and all
            // messages joined by CRLF. A failed result with no errors falls through to the
            // per-entry check.
            if (!result.Succeeded && result.Errors.Length > 0)
            {
                var error = result.Errors.FirstOrDefault();
                throw new TaskException(error.ErrorCode, "failed to rebuild the model: " + modelDocId + ", reason: " + string.Join("\r\n", result.Errors.Select(r => r.Message)));
            }

            // Individual result entries can hold TaskError values instead of normal results.
            List<Grapecity.Enterprise.Scheduler.Facade.Models.TaskError> taskErrorList = new();
            foreach (var r in result.Result)
            {
                if (r.Value is Grapecity.Enterprise.Scheduler.Facade.Models.TaskError error)
                {
                    taskErrorList.Add(error);
                }
            }

            // Throws only when every entry is an error. For example, 3 entries with 2 errors does
            // not throw, and an empty Result never throws.
            if (taskErrorList.Count > 0 && taskErrorList.Count == result.Result.Count)
            {
                var error = taskErrorList.FirstOrDefault();
                throw new TaskException(error.ErrorCode, "failed to rebuild the model: " + modelDocId + ", reason: " + string.Join("\r\n", taskErrorList.Select(r => r.Message)));
            }
        }
    }
}
