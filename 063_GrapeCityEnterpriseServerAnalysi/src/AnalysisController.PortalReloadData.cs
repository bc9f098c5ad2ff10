/*
 * Reloads imported data for chosen entities of a stored data model document when the portal asks.
 * It checks the request and loads the model attachment. It rejects sales models, and rejects
 * models with any reloadable table whose provider is not MonetDB. It then registers a cache-mode
 * task under a new query id, takes an exclusive lock on the document, and starts the MonetDB cache
 * reload without awaiting it. The lock number and query id go back at once, while the reload's
 * progress is recorded into the stored task.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using GrapeCity.Enterprise.Query;
using GrapeCity.Enterprise.Query.Abstractions;
using GrapeCity.Enterprise.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Query.Model;
using GrapeCity.Enterprise.Server.AnalysisModel.Common;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.AnalysisService;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Server.Configuration;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using QueryModel = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.Query.QueryModel;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        [HttpPost]
        public async Task<IActionResult> ReloadData(string docId, [FromBody] PortalReloadDataRequestViewModel portalReloadViewModel, [FromServices] IMonetDbCacheFactory monetDbCacheFactory,
            [FromServices] IMonetDbClusterClient client, [FromServices] IStorageSessionFactory sessionFactory, [FromServices] ICacheModeTaskStore cacheModeTaskStore, [FromServices] ILockService lockService, [FromServices] ILockStore lockStore,
            [FromServices] INotifyCenter notify, [FromServices] IStorageSession storageSession)
        {
            // An empty entity list counts as a bad request, since there would be nothing to
            // reload.
            if (string.IsNullOrEmpty(docId) || portalReloadViewModel == null || portalReloadViewModel.entityIds.Length == 0)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Matches on id, data model type and a "modelx" extension with or without a leading
            // dot, and takes the first match.
            var envl = storageSession.Query<Document>().Where(e => e.Id == docId).Where(e => e.Value.DocumentType == DATA_MODEL_DOC_TYPE).Where(e => e.Value.FileExt == "modelx" || e.Value.FileExt == ".modelx").FirstOrDefault();
            if (envl == null)
                return Json(BuildResultOnException(new AnalysisControllerException(98004)));

            try
            {
                // The raw attachment is kept because its incremental entity list is read later,
                // while the patched model drives the remaining checks.
                IDataAnalysisModel raw = await storageSession.GetAttachmentContentAsync<Document, IDataAnalysisModel>(envl);
                var dataModel = PatchDataModel(storageSession, raw);
                if (dataModel.Type == ModelType.SalesModel)
                {
                    return Json(BuildResultOnException(new AnalysisControllerException(98100)));
                }

                // Maps each data source id to its position; TryAdd keeps the first index of a
                // repeated id while the counter still advances, so ids A, B, A give A→0 and B→1.
                Dictionary<string, int> dsMap = new Dictionary<string, int>();
                int dsNo = 0;
                foreach (var ds in dataModel.DataSources)
                {
                    dsMap.TryAdd(ds.Id, dsNo++);
                }

                var model = ModelViewModel.FromModel(dataModel.Model);
                // A single reloadable table backed by another provider rejects the whole request.
                if (model.Entities.Any(e => e.Schema is ReloadableTableSchemaViewModel s && s.ProviderInfo.ProviderType != ProviderType.MonetDB))
                {
                    return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
                }

                // The query id keys the cache-mode task and is returned so the caller can find
                // that task.
                var queryId = Guid.NewGuid().ToString();

                var cacheModeTask = cacheModeTaskStore.CreateAndStore(queryId);

                var task = cacheModeTask.GetTask();

                // Requested ids go into a set for lookup, so duplicates collapse.
                var requestIds = new HashSet<string>(portalReloadViewModel.entityIds);

                // Only requested entities in Import mode are reloaded; other requested ids are
                // dropped without error.
                var entitiesToLoad = dataModel.Model.Entities.Where(e => e.EntityMode == EntityMode.Import && requestIds.Contains(e.Id)).ToArray();

                List<IIncrementalEntity> incrementalEntities = null;
                //处理增量表
                if (portalReloadViewModel.IncrementalEntityIds != null && portalReloadViewModel.IncrementalEntityIds.Length > 0 && raw.IncrementalEntities != null && raw.IncrementalEntities.Count > 0)
                {
                    // Incremental entities are chosen only when both the request and the stored
                    // model have them, and only those whose active partition is ".Current";
                    // otherwise the list stays null.
                    var requestIncrementalIds = new HashSet<string>(portalReloadViewModel.IncrementalEntityIds);
                    incrementalEntities = raw.IncrementalEntities.Where(e => requestIncrementalIds.Contains(e.EntityId) && e.ActivePartition == ".Current").ToList();
                }

                // The caller's claims are set on the user context before locking and reloading.
                UserContext.Current = HttpContext.User.Claims.ToArray();
                (bool, string) lockState = await TryGetExclusiveLock(client, lockService, lockStore, docId, HttpContext.RequestAborted);
                // If the lock is not obtained, an error is returned and no reload starts.
                if (!lockState.Item1)
                    return Json(BuildResultOnException(new AnalysisControllerException(98029)));

                string lockNo = lockState.Item2;
                // The recorder receives the cache-mode task by reference and the entity list, and
                // writes reload progress into that task.
                IProgressLoggerProvider[] providers = new[] { new GetDataProgressRecorderProvider(ref cacheModeTask, entitiesToLoad) };
                // The reload is not awaited and gets a default cancellation token, so it keeps
                // running after this response and is not stopped when the request aborts.
                monetDbCacheFactory.ReloadData(new ModelId { ModelDocumentId = docId, FixedModelDocumentId = PatchSchemaName(docId) },
                        entitiesToLoad, incrementalEntities, default(CancellationToken), providers, null, true, true, false)
                    .ContinueWith(pipelinesTask =>
                    {
                        // Runs only on success; the LoadData pipeline result is extracted, or null
                        // if the reload returned nothing.
                        var loadDataPipelineResult = pipelinesTask.Result?.GetPipelineResult<IPipelineResult>(nameof(PipelineType.LoadData));
                        return loadDataPipelineResult;
                    }, TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously)
                    .ContinueWith(loadDataPipelineResult =>
                    {
                    }, TaskContinuationOptions.ExecuteSynchronously);

                // This reply only means the reload has started; completion has to be followed
                // through the query id.
                return Json(new ModelingApiResponse
                {
                    Succeeded = true,
                    Result = new PortalReloadDataResponseViewModel
                    {
                        LockNo = lockNo,
                        QueryId = queryId
                    }
                });
            }
            catch (Exception e)
            {
                // Any exception from loading, checking, locking or starting the reload becomes a
                // reload-failed response.
                return Json(BuildResultOnException(AnalysisControllerException.ReloadDataFailed(e)));
            }
        }
    }
}
