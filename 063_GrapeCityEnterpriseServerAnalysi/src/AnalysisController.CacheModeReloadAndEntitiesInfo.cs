/*
 * Serves the cache-mode endpoints of an analysis model. ReloadData starts a background reload of
 * entity data into the MonetDB cache and returns a query id. QueryReloadDataState polls that id
 * for overall and per-entity progress. GetEntitiesInfo joins cached table metadata with the
 * model's incremental-entity settings, and GetUsedEntities lists a model's entities. The two
 * reload endpoints share state only through ICacheModeTaskStore, keyed by the generated query id,
 * so polling finds a task only after ReloadData has stored it. Validation failures and caught
 * exceptions are returned through Json as results built by BuildResultOnException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.Query.Interface;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using System.Security.Claims;
using ModelType = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.ModelType;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController
    {
        /// <summary>
        /// Validates the body and confirms the document lock, then builds a model from the posted
        /// data sources and entities and starts the reload without awaiting it, so the response
        /// carries only the query id to poll.
        /// </summary>
        [HttpPost("/api/analysis/cachemode/reload")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<IActionResult> ReloadData([FromBody] ReloadRequestViewModel viewModel,
            [FromServices] IExecuteSession executeSession,
            [FromServices] IMonetDbCacheFactory monetDbCacheFactory,
            [FromServices] IMonetDbClusterClient client,
            [FromServices] IStorageSessionFactory sessionFactory,
            [FromServices] ICacheModeTaskStore cacheModeTaskStore,
            [FromServices] ILockStore lockStore,
            [FromServices] INotifyCenter notify)
        {
            // Rejects a missing document id or lock number, an empty data source list, an empty
            // entity list, or any entity without attributes, before anything is looked up.
            if (viewModel == null
                || string.IsNullOrEmpty(viewModel.DocumentId)
                || string.IsNullOrEmpty(viewModel.LockNo)
                || viewModel.DataSourceInfos == null
                || viewModel.DataSourceInfos.Count == 0
                || viewModel.Entities == null || viewModel.Entities.Count == 0
                || viewModel.Entities.Any(entity => entity.Attributes == null || entity.Attributes.Count == 0))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            // Maps each data source id to its position in the list. TryAdd keeps the first
            // position when an id repeats, so ids a, b, a give a→0 and b→1. Only key membership is
            // checked below.
            var dsMap = new Dictionary<string, int>();
            var index = 0;
            foreach (var ds in viewModel.DataSourceInfos)
            {
                dsMap.TryAdd(ds.Id, index++);
            }
            // Every entity needs a name and a data source id, and every attribute needs a name and
            // a binding. The data source id is lowercased before it is looked up in dsMap, so it
            // must match one of the listed ids in lowercase form.
            if (viewModel.Entities.Any(entity => string.IsNullOrEmpty(entity.Name)
                || entity.DataSourceId == null || !dsMap.ContainsKey(entity.DataSourceId.ToLower())
                || entity.Attributes.Any(att => string.IsNullOrEmpty(att.Name) || string.IsNullOrEmpty(att.Binding))))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            try
            {
                // An inactive lock for this document and lock number throws code 98029. The catch
                // below catches it and returns it wrapped in ReloadDataFailed.
                var active = await CheckLockActive(client, lockStore, viewModel.DocumentId, viewModel.LockNo);
                if (!active)
                {
                    throw new AnalysisControllerException(98029);
                }
                var modelBuilder = ModelBuilderFactory.GetModelBuilder();
                foreach (var ds in viewModel.DataSourceInfos)
                {
                    // Every posted data source is registered with the builder, whether or not an
                    // entity refers to it.
                    modelBuilder.UseEmbeddedDatasource(CreateDataSource(executeSession, ds));
                }
                foreach (var entityViewModel in viewModel.Entities)
                {
                    // Each entity's attributes are added inside its builder callback, in the order
                    // they were posted.
                    modelBuilder.AddEntity(entityViewModel.Name, entityBuilder =>
                    {
                        entityBuilder.SetEntityId(entityViewModel.Id)
                            .SetBinding(entityViewModel.Binding, entityViewModel.BindingType.ToModel());
                        foreach (var attViewModel in entityViewModel.Attributes)
                        {
                            entityBuilder.AddAttribute(attViewModel.Name, attributeBuilder => attributeBuilder
                                .SetAttributeId(attViewModel.Id)
                                .SetBinding(attViewModel.Binding, attViewModel.BindingType.ToModel())
                                .SetDataType(attViewModel.DataType.ToModel())
                                .SetCLRDataType(attViewModel.CLRDataTypeName)
                                .IsNullable(attViewModel.IsNullable));
                        }
                    });
                }
                // Incremental entities are optional; when the list is null the built model carries
                // none from the request.
                if (viewModel.IncrementalEntities != null)
                {
                    viewModel.IncrementalEntities.ForEach(incrementalEntity =>
                    {
                        modelBuilder.AddIncrementalEntity(incrementalEntity.EntityId, incrementalEntity.AttributeId);
                    });
                }

                // A fresh GUID keys the task store entry; the client later passes it to
                // QueryReloadDataState.
                var queryId = Guid.NewGuid().ToString();
                // The task info is stored before the reload starts, so a poll that arrives at once
                // still finds it.
                var taskInfo = cacheModeTaskStore.CreateAndStore(queryId);
                var task = taskInfo.GetTask();
                var model = modelBuilder.Build();
                var entities = model.Model.Entities.ToArray();
                var incrementalEntities = model.IncrementalEntities;

                // The caller's claims are placed in UserContext.Current before the reload is
                // started.
                UserContext.Current = HttpContext.User.Claims.ToArray();
                // FixedModelDocumentId comes from PatchSchemaName, the same conversion
                // GetEntitiesInfo uses to find the cached schema. The progress recorder provider
                // receives taskInfo by ref together with the built entities. The returned task is
                // not awaited; its continuation records the outcome on the stored task.
                monetDbCacheFactory.ReloadData(
                    new ModelId
                    {
                        ModelDocumentId = viewModel.DocumentId,
                        FixedModelDocumentId = PatchSchemaName(viewModel.DocumentId)
                    }, entities, incrementalEntities, default, new[] { new GetDataProgressRecorderProvider(ref taskInfo, entities) })
                    .ContinueWith(reloadTask =>
                    {
                        // A cancelled reload matches neither branch, so neither LogSuccess nor
                        // LogFail is called for it.
                        if (reloadTask.IsCompletedSuccessfully)
                        {
                            task.LogSuccess();
                        }
                        else if (reloadTask.IsFaulted)
                        {
                            task.LogFail(reloadTask.Exception);
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously);
                // Succeeded here means only that the reload was started; its outcome is read
                // through the query endpoint.
                return Json(new ModelingApiResponse
                {
                    Succeeded = true,
                    Result = new ReloadDataResponseViewModel
                    {
                        QueryId = queryId
                    }
                });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(AnalysisControllerException.ReloadDataFailed(ex)));
            }
        }

        /// <summary>
        /// Reports the state of a reload started by ReloadData, using the task info stored under
        /// the query id.
        /// </summary>
        [HttpGet("/api/analysis/cachemode/reload/query/{queryId}")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult QueryReloadDataState(string queryId, [FromServices] ICacheModeTaskStore cacheModeTaskStore)
        {
            if (string.IsNullOrEmpty(queryId))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // An unknown query id gets the same bad-request result as an empty one.
            if (!cacheModeTaskStore.TryGetTaskInfo(queryId, out var taskInfo))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            var task = taskInfo.GetTask();
            // A faulted overall task returns a failure result instead of the per-entity list.
            if (task.IsFaulted)
            {
                return Json(BuildResultOnException(AnalysisControllerException.ReloadDataFailed(task.Exception)));
            }
            var reloadDataState = new QueryReloadDataState
            {
                Completed = task.IsCompleted,
                EntityProcesses = taskInfo.GetAllEntityProcesses().Select(p =>
                {
                    // A null status counts as Running, so an entity is marked completed only after
                    // a non-Running status has been set.
                    var entityProcessViewModel = new EntityProcessViewModel
                    {
                        EntityId = p.EntityId,
                        Completed = (p.EntityStatus ?? EntityStatus.Running) != EntityStatus.Running,
                        Progress = p.Progress
                    };
                    if (entityProcessViewModel.Completed)
                    {
                        // Any completed status other than Successful is reported as a failure.
                        if (p.EntityStatus == EntityStatus.Successful)
                        {
                            entityProcessViewModel.Succeeded = true;
                            entityProcessViewModel.RowCount = p.RowCount;
                        }
                        else
                        {
                            entityProcessViewModel.Succeeded = false;
                            // The error code is taken from the exception's Data entry "_errorCode"
                            // when it exists, otherwise 98034. The cast requires the stored value
                            // to be a boxed int.
                            entityProcessViewModel.ErrorCode = p.Exception.Data.Contains("_errorCode")
                                ? (int)p.Exception.Data["_errorCode"]
                                : 98034;
                            entityProcessViewModel.InnerError = p.Exception;
                        }
                    }

                    return entityProcessViewModel;
                }).ToArray()
            };
            return Json(new ModelingApiResponse
            {
                Succeeded = true,
                Result = reloadDataState
            });
        }

        /// <summary>
        /// Lists each cached table of a model with its row count and whether it supports
        /// incremental update.
        /// </summary>
        [HttpGet("/api/analysis/cachemode/getentitiesinfo/{docId}")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<IActionResult> GetEntitiesInfo(string docId, [FromServices] IMonetDbClusterClient client, [FromServices] IStorageSession storageSession, [FromServices] IAnalyticModelService modelService)
        {
            if (string.IsNullOrEmpty(docId))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            // Only a document with the data model type and a modelx extension, with or without the
            // dot, is accepted.
            try
            {
                // get incremental entityId from model document
                var env = storageSession.Query<Document>()
                    .Where(e => e.Id == docId
                                && e.Value.DocumentType == DATA_MODEL_DOC_TYPE
                                && (e.Value.FileExt == "modelx" || e.Value.FileExt == ".modelx"))
                    .FirstOrDefault();
   // No matching model document gives error 98004.
   if (env == null)
   {
       return Json(BuildResultOnException(new AnalysisControllerException(98004)));
   }
   var modelRoot = await storageSession.GetAttachmentContentAsync<Document, IDataAnalysisModel>(env);
   // A root of type ModelItem is rejected with 98100.
   if (modelRoot.Type == ModelType.ModelItem)
   {
       return Json(BuildResultOnException(new AnalysisControllerException(98100)));
   }
   // Stays null when the model has no incremental entities; the join below substitutes an empty
   // array.
   var incrementalEntities = modelRoot.IncrementalEntities?.Select(incrementalEntity => new IncrementalEntityViewModel
   {
       EntityId = incrementalEntity.EntityId,
       AttributeId = incrementalEntity.AttributeId
   }).ToArray();
   // join
   var meta = await client.GetMonetDbSchemaMeta(PatchSchemaName(docId));
   // GroupJoin followed by DefaultIfEmpty is a left outer join, so every table appears at least
   // once. For tables t1 and t2 and one incremental entry (t1, a1), the result is t1 with true and
   // a1, and t2 with false and null. A table matched by two entries appears twice.
   var result = new GetEntitiesInfoResponseViewModel
   {
       Infos = meta.Tables
        .GroupJoin(incrementalEntities ?? Array.Empty<IncrementalEntityViewModel>()
                , table => table.Name
                , incrementalEntity => incrementalEntity.EntityId
                , (table, nullableIncrementalEntities) => new { table, nullableIncrementalEntities })
        .SelectMany(a => a.nullableIncrementalEntities.DefaultIfEmpty(), (a, incrementalEntity) => new EntityInfo
               {
                   EntityId = a.table.Name,
                   RowCount = a.table.RowCount,
                   IsSupportedIncrementalUpdate = incrementalEntity != null,
                   IncrementalAttributeId = incrementalEntity?.AttributeId,
               })
        .ToArray()
   };
   return Json(new ModelingApiResponse
   {
       Succeeded = true,
       Result = result
   });
}
catch (Exception ex)
{
   // Any failure in the lookups above, including the schema metadata request, is wrapped by
   // GetEntitiesInfoFailed.
   return Json(BuildResultOnException(AnalysisControllerException.GetEntitiesInfoFailed(ex)));
}
        }

        /// <summary>
        /// Lists the entities of a model and marks those that are configured for incremental
        /// update.
        /// </summary>
        [HttpGet("/api/analysis/cachemode/getUsedEntities/{modelId}")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<IActionResult> GetUsedEntities(string modelId, [FromServices] IStorageSession storageSession)
        {
   // Only null is rejected; an empty string goes on to the storage lookup.
   if (modelId == null)
       return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            // The model is loaded directly by id with no document-type check. There is no
            // try/catch here, so a failure leaves this method as an exception instead of a Json
            // error result.
            var dataModel = await storageSession.GetAttachmentContentAsync<Document, IDataAnalysisModel>(modelId);
            var usedEntities = new List<EntityViewModel>();
            // The set is null when the model has no incremental entities; the comparison with true
            // below then turns null into false.
            var incrementalEntityIdSet = dataModel.IncrementalEntities?.Select(incrementalEntity => incrementalEntity.EntityId).ToHashSet();
            foreach (var entity in dataModel.Model.Entities)
{
    usedEntities.Add(new EntityViewModel
    {
        Id = entity.Id,
        Name = entity.Name,
        IsSupportIncrementalUpdate = incrementalEntityIdSet?.Contains(entity.Id) == true,
    });
}
            // The result is an anonymous object whose single property, usedEntities, holds the
            // list.
            return Json(new ModelingApiResponse
            {
                Succeeded = true,
                Result = new
                {
                    usedEntities
                }
            });
        }
    }
}
