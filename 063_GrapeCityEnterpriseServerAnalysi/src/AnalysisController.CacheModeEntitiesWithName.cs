/*
 * Returns, for a cache-mode data model document, the list of its entities with their cached row
 * counts and update times. The endpoint loads the model document from storage and deserializes it,
 * then rejects summarized models. It joins the model's entities with the table metadata from the
 * MonetDB cluster schema by entity id, and flags the entities that appear in the model's
 * incremental entity list. Any exception is turned into a GetEntitiesInfoFailed result.
 * PatchDataModel separately replaces a model's referenced data sources with embedded copies of
 * their connection settings.
 */
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using Microsoft.AspNetCore.Mvc;
using NewLife.Caching;
using NewLife.Log;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Storage.Facade;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO.Compression;
using Microsoft.AspNetCore.Http.Features;
using GrapeCity.Enterprise.Server.AnalysisModel.Models;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Analysis.Modeling;


namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        /// <summary>
        /// 取得缓存模式模型表实体信息（包含名称）
        /// </summary>
        /// <param name="docId">模型文档 Id。</param>
        /// <param name="client">MonetDB 集群客户端。</param>
        /// <param name="storageSession">文档服务会话。</param>
        /// <param name="modelService">建模分析模型服务</param>
        /// <returns>包含实体名称的实体信息列表。</returns>
        [HttpGet("/api/analysis/cachemode/{docId}/entities")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public async Task<IActionResult> GetEntitiesInfoWithName(string docId,
            [FromServices] IMonetDbClusterClient client,
            [FromServices] IStorageSession storageSession,
            [FromServices] IAnalyticModelService modelService)
        {
            // A null or empty id is answered with BadRequestBody before storage is queried.
            if (string.IsNullOrEmpty(docId))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            try
            {
                // The document must match the id, have the data model document type and have the
                // modelx extension, stored either with or without the leading dot.
                var env = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>()
                    .Where(e => e.Id == docId)
                    .Where(e => e.Value.DocumentType == DATA_MODEL_DOC_TYPE)
                    .Where(e => e.Value.FileExt == "modelx" || e.Value.FileExt == ".modelx")
                    .FirstOrDefault();
                if (env == null)
                {
                    return Json(BuildResultOnException(new AnalysisControllerException(ResultCode.DocumentNotFound)));
                }

                // The attachment holds the serialized model, which is read as an
                // AnalysisDataModelDocument.
                var doc = await storageSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, AnalysisDataModelDocument>(env);

                var modelRoot = modelService.GetSerializer().DeserializeFromJObject(doc.DataAnalysisModel);
                // Summarized models are refused with CannotCacheSummarizedModel.
                if (modelRoot.Type == GrapeCity.Enterprise.Analysis.Modeling.Abstractions.ModelType.Summarized)
                {
                    return Json(BuildResultOnException(new AnalysisControllerException(ResultCode.CannotCacheSummarizedModel)));
                }

                // Each entity is reduced to a tuple whose EntityId is matched against the cache
                // table names below.
                var modelEntities = ModelViewModel.FromModel(modelRoot.Model).Entities
                    .Select(entity => (EntityId: entity.Id, entity.Name, entity.BindingType));
                var meta = await client.GetMonetDbSchemaMeta(PatchSchemaName(docId));
                // If Tables is null, cacheEntities is null, and the Join below throws; the catch
                // then reports GetEntitiesInfoFailed.
                var cacheEntities = meta.Tables?.Select(t => (EntityId: t.Name, t.RowCount, t.LastUpdate));

                // A model without incremental entities gets an empty array, so the outer join
                // below still works.
                var incrementalEntities = modelRoot.IncrementalEntities?.Select(incrementalEntity =>
                    new IncrementalEntityViewModel()
                {
                    EntityId = incrementalEntity.EntityId,
                    AttributeId = incrementalEntity.AttributeId
                }).ToArray() ?? Array.Empty<IncrementalEntityViewModel>();

                // The Join is inner: a model entity with no cache table, or a table with no model
                // entity, is left out. GroupJoin with DefaultIfEmpty is a left outer join on the
                // incremental list. For example, entity A with table A whose RowCount is null, and
                // no incremental entry, yields RowCount 0 and IsSupportedIncrementalUpdate false.
                // If the incremental list has two entries for A, A appears twice in Infos.
                var result = new GetEntitiesInfoResponseViewModel()
                {
                    Infos = modelEntities.Join(cacheEntities,
                        modelEntity => modelEntity.EntityId,
                        cacheEntity => cacheEntity.EntityId,
                        (modelEntity, cacheEntity) => (
                            modelEntity,
                            cacheEntity
                        )).
                    GroupJoin(incrementalEntities,
                        a => a.modelEntity.EntityId,
                        incrementalEntity => incrementalEntity.EntityId,
                        (a, nullableIncrementalEntities) => (
                                a,
                                nullableIncrementalEntities)).
                    SelectMany(a => a.nullableIncrementalEntities.DefaultIfEmpty(),
                        (a, incrementalEntity) => new EntityInfoWithName()
                        {
                            EntityId = a.a.modelEntity.EntityId,
                            EntityName = a.a.modelEntity.Name,
                            BindingType = a.a.modelEntity.BindingType,
                            LastUpdate = a.a.cacheEntity.LastUpdate,
                            RowCount = a.a.cacheEntity.RowCount ?? 0,
                            IsSupportedIncrementalUpdate = incrementalEntity != null
                        }).ToArray()
                };
                return Json(new ModelingApiResponse
                {
                    Succeeded = true,
                    Result = result,
                });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(AnalysisControllerException.GetEntitiesInfoFailed(ex)));
            }
        }

        /// <summary>
        /// Each referenced data source is resolved by its document id and turned into an
        /// EmbeddedDataSource that carries only the connection string and provider.
        /// </summary>
        private IDataAnalysisModel PatchDataModel(IStorageSession session, IDataAnalysisModel dataModel)
        {
            return dataModel.ParseReferencedDataSource(refDatasource =>
            {
                var hyDs = session.GetAttachmentContent<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(refDatasource.DocumentId);
                // A connection string with tenant or user context tokens aborts the whole parse
                // with ReloadingCacheFailed. The exception is thrown out of the callback to the
                // caller.
                if (ConnectionStringChecker.HasTenantContextTokens(hyDs.ConnectionString) ||
                    ConnectionStringChecker.HasUserContextTokens(hyDs.ConnectionString))
                {
                    throw new AnalysisControllerException(ResultCode.ReloadingCacheFailed);
                }
                return new EmbeddedDataSource()
                {
                    ConnectionString = hyDs.ConnectionString,
                    Provider = hyDs.Provider
                };
            });
        }
    }
}
