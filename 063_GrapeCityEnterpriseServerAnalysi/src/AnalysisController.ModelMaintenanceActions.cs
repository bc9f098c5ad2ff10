/*
 * Serves the maintenance endpoints of an analysis model document and its cache-mode (ADC) stored
 * data. Requests can update the model after checkout, refresh the cached entity data, add or
 * remove entities and attributes, and report per-entity row counts with incremental-update
 * attributes. Other requests extract column lineage, build preview columns and stream report query
 * results. The update-then-refresh path runs through UpdateModelAfterDocumentCheckoutAsync, then
 * RefreshCacheModeDocumentAsync, whose RefreshResult decides the "Refresh" or "NoneAction" command
 * sent back. Most endpoints open a model repository or storage session factory per request. Most
 * turn exceptions into JSON with success=false, while a few write raw text to the response or
 * rethrow.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Processor;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.Query.Interface;
using GrapeCity.Enterprise.Server.AnalysisModel.ExposedService;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Storage.Facade.DTO;
using Grapecity.Enterprise.Storage.Facade.DTO.Query;
using Grapecity.Enterprise.Storage.Facade.Helper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NewLife.Serialization;
using Serilog;
using Serilog.Core;
using AttributeBindingType = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.AttributeBindingType;
using EntityDataValue = GrapeCity.Enterprise.Analysis.Modeling.Maintenance.EntityDataValue;
using EntityViewModel = GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.EntityViewModel;

namespace GrapeCity.Enterprise.Server.AnalysisModel;

public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
{
    #region 更新全过程

    /// <summary>
    /// 执行最新补丁，更新模型
    /// </summary>
    /// <param name="viewModel"></param>
    /// <returns></returns>
    private async Task<JsonResult> UpdateModelAndCacheAsync(GetDataRequestViewModel viewModel)
    {
        // The model update is awaited to completion before the cache refresh starts, and both
        // results feed the one response.
        try
        {
            IStorageSessionFactory sessionFactory = GetStorageSessionFactory();
            var updateResult = await UpdateModelAfterDocumentCheckoutAsync(sessionFactory, viewModel.DocumentId);
            var refreshResult = await RefreshCacheModeDocumentAsync(sessionFactory, viewModel, null);

            // cacheDataChanged is true when either step reports a change, e.g. update false and
            // refresh true gives true; the rename and remove flags come only from the update step.
            return Json(new
            {
                success = true,
                message = "Update model successfully",
                cacheDataChanged = updateResult.cacheDataChanged || refreshResult.cacheDataChanged,
                updatingRenameEntity = updateResult.updatingRenameEntity,
                updatingRemoveEntity = updateResult.updatingRemoveEntity,
            });
        }
        catch (Exception ex)
        {
            // Any exception, including the one RefreshCacheModeDocumentAsync wraps and rethrows,
            // becomes a success=false JSON body carrying the full exception text instead of an
            // HTTP error.
            return Json(new { success = false, exception = ex.ToString() });
        }
    }

    /// <summary>
    /// 刷新报表（从暂存）对应的 CacheModeDocument（ADC 模式）
    /// </summary>
    /// <param name="sessionFactory"></param>
    /// <param name="viewModel">Stateful ADC 的 viewModel 在 Left Join 语境下不为 null</param>
    /// <param name="notify">PCV 处理不为 null，在刷新完成后将 "CachedModelRefreshed" 事件通知给前端</param>
    private async Task<RefreshResult> RefreshCacheModeDocumentAsync(IStorageSessionFactory sessionFactory, GetDataRequestViewModel viewModel, INotifyCenter notify)
    {
        // Failures from both the refresh pipeline and lineage extraction are caught below and
        // rethrown wrapped with an error code, so callers must catch them.
        try
        {
            var manager = DIUtil.ResolveService<ICacheModeManager>();
            var task = manager.RefreshTaskAsync(viewModel.DocumentId, false);

            // The continuation runs whether the pipeline task succeeded or faulted, logging the
            // outcome on the refresh task before its result is inspected.
            var result = await task.StartTask().ContinueWith(t =>
            {
                if (t.IsCompletedSuccessfully)
                {
                    task.LogSuccess();
                }
                else if (t.IsFaulted)
                {
                    task.LogFail(t.Exception);
                }

                // If the pipeline task faulted, reading Result rethrows its exception, so the
                // awaited continuation fails and control goes to the outer catch.
                var pipelineResult = t.Result;
                // At least one entity that completed successfully is enough to count the refresh
                // as having changed data; a null EntityResults list counts as no change.
                if (pipelineResult.EntityResults != null && pipelineResult.EntityResults.Any(r => r.IsCompletedSuccessfully))
                {
                    // The last-modified update is not awaited, and its continuation runs whatever
                    // that update's outcome, so the notification follows it asynchronously. When
                    // notify is null, as in every call here, no event is raised.
                    UpdateLastModified(sessionFactory, viewModel.DocumentId).ContinueWith(_ =>
                    {
                        if (notify != null)
                        {
                            var args = new Dictionary<string, object>
                            {
                                { "CachedModelDocId", viewModel.DocumentId },
                                { "CacheDataChanged", true },
                            };
                            notify.Trigger("CachedModelRefreshed", args);
                        }
                    });
                }

                return pipelineResult;
            });

            // 血缘抽取失败，向用户展示暂存成功
            bool extractLineageFailed = await StoreCacheDataExtractLineageAsync(sessionFactory, viewModel.DocumentId);

            // Same rule as inside the continuation: e.g. three entity results with one succeeded
            // yields "Refresh" with success true, while all failed or null yields "NoneAction"
            // with success false. Lineage extraction has already run in both cases.
            if (result.EntityResults != null && result.EntityResults.Any(r => r.IsCompletedSuccessfully))
            {
                return new RefreshResult()
                {
                    cacheDataChanged = true,
                    command = "Refresh",
                    success = true,
                    extractLineageFailed = extractLineageFailed,
                };
            }
            else
            {
                return new RefreshResult()
                {
                    cacheDataChanged = false,
                    command = "NoneAction",
                    success = false,
                    extractLineageFailed = extractLineageFailed,
                };
            }
        }
        catch (Exception ex)
        {
            // The full exception text, not only its message, is passed on so the wrapped exception
            // keeps the original stack trace.
            throw Utility.WrapExceptionWithErrorCode(ex.ToString());
        }
    }

    #endregion UpdateModelAndCache

    #region CacheModelPlugin

    /// <summary>
    /// Endpoint with no try/catch, so builder or repository exceptions reach the ASP.NET Core
    /// pipeline instead of a success=false body.
    /// </summary>
    [Authorize]
    [HttpPost]
    public JsonResult AddEntity(EntityViewModel entityViewModel)
    {
        // The repository is scoped with using and disposed when the method returns, after the
        // entity has been added.
        var service = GetModelService();

        using var repository = service.GetModelRepository(entityViewModel.DocumentId);
        // The request Id is used both as the repository key and as the builder's entity id; the
        // data source is set to the default value of the DataSourceType enum.
        repository.AddEntity(entityViewModel.Id, b =>
        {
            var setter = b.SetEntityId(entityViewModel.Id)
                .SetBinding(entityViewModel.Binding, entityViewModel.BindingType)
                .SetDataSource(default(DataSourceType));

            // One attribute builder per incoming attribute, keyed by its Name; an entity sent with
            // an empty list gets no attributes.
            foreach (var attrViewModel in entityViewModel.Attributes)
            {
                setter.AddAttribute(attrViewModel.Name, attrBuilder =>
                {
                    attrBuilder.SetAttributeId(attrViewModel.Id)
                        .SetBinding(attrViewModel.Binding, attrViewModel.BindingType)
                        .SetDataType(attrViewModel.DataType)
                        .SetCLRDataType(attrViewModel.CLRDataTypeName)
                        .SetOriginName(attrViewModel.OriginName);
                });
            }
        });

        // The returned result is the caller's own entity Id echoed back, not an id produced by the
        // repository.
        return Json(new { success = true, result = entityViewModel.Id });
    }

    /// <summary>
    /// Adds one attribute to an existing entity, configured exactly as AddEntity configures each of
    /// its attributes.
    /// </summary>
    [Authorize]
    [HttpPost]
    public JsonResult AddAttribute(AttributeViewModel attrViewModel)
    {
        var service = GetModelService();

        using var repository = service.GetModelRepository(attrViewModel.DocumentId);
        repository.AddAttribute(attrViewModel.EntityId, attrViewModel.Id, attrViewModel.Name,
            attrBuilder =>
            {
                attrBuilder.SetAttributeId(attrViewModel.Id)
                    .SetBinding(attrViewModel.Binding, attrViewModel.BindingType)
                    .SetDataType(attrViewModel.DataType)
                    .SetCLRDataType(attrViewModel.CLRDataTypeName)
                    .SetOriginName(attrViewModel.OriginName);
            });

        // result is the constant true; failure only shows up as an exception from the repository
        // or builder.
        return Json(new { success = true, result = true });
    }

    /// <summary>
    /// Removal endpoints report true unconditionally once the repository call returns without
    /// throwing.
    /// </summary>
    [Authorize]
    [HttpPost]
    public JsonResult RemoveEntity(string documentId, string entityId)
    {
        var service = GetModelService();
        using var repository = service.GetModelRepository(documentId);
        repository.RemoveEntity(entityId);
        return Json(new { success = true, result = true });
    }

    [Authorize]
    [HttpPost]
    public JsonResult RemoveAttribute(string documentId, string entityId, string attributeId)
    {
        var service = GetModelService();
        using var repository = service.GetModelRepository(documentId);
        repository.RemoveAttribute(entityId, attributeId);
        return Json(new { success = true, result = true });
    }

    /// <summary>
    /// 更新模型定义
    /// </summary>
    /// <param name="documentId"></param>
    /// <returns>True 表示模型已被修改，False 表示模型无修改</returns>
    [Authorize]
    [HttpPost]
    public async Task<JsonResult> UpdateModel(string documentId)
    {
        // Updates the model only; even when cacheDataChanged is true no refresh happens here, and
        // the flag is just reported to the client.
        try
        {
            IStorageSessionFactory sessionFactory = GetStorageSessionFactory();
            var updateResult = await UpdateModelAfterDocumentCheckoutAsync(sessionFactory, documentId);
            return Json(new
            {
                success = true,
                result = updateResult.modelChanged,
                cacheDataChanged = updateResult.cacheDataChanged,
                updatingRenameEntity = updateResult.updatingRenameEntity,
                updatingRemoveEntity = updateResult.updatingRemoveEntity,
            });
        }
        catch (Exception ex)
        {
            return Json(new { success = false, exception = ex.ToString() });
        }
    }

    /// <summary>
    /// 先更新模型，如果 ADC 模型缓存对应之实体数据需要刷新则刷新对应之实体数据
    /// </summary>
    /// <param name="documentId"></param>
    /// <returns></returns>
    [Authorize]
    [HttpGet]
    public async Task<JsonResult> UpdateModelWithRefreshCachedModel(string documentId)
    {
        try
        {
            IStorageSessionFactory sessionFactory = GetStorageSessionFactory();
            var updateResult = await UpdateModelAfterDocumentCheckoutAsync(sessionFactory, documentId);
            bool cacheRefreshed = false, refreshSuccess = false, extractLineageFailed = false;
            // The cached entity data is refreshed only when the model update says cache data
            // changed; otherwise all three flags stay false and the command is "NoneAction".
            if (updateResult.cacheDataChanged)
            {
                var manager = DIUtil.ResolveService<ICacheModeManager>();
                var task = manager.RefreshTaskAsync(documentId, false);
                // StartTask is awaited directly here, so a faulted pipeline throws into the catch
                // below instead of being logged as a failed refresh.
                var result = await task.StartTask();
                // A refresh counts as successful when any entity result completed successfully;
                // lineage is extracted only in that case.
                if (result.EntityResults != null && result.EntityResults.Any(r => r.IsCompletedSuccessfully))
                {
                    task.LogSuccess();
                    refreshSuccess = true;
                    extractLineageFailed = await StoreCacheDataExtractLineageAsync(sessionFactory, documentId);
                }
                else { task.LogFail(result.GetException("Update model refresh cache model fail:")); }

                // Set whenever a refresh was attempted, so the command is "Refresh" even for a
                // failed attempt; refreshSuccess tells the two apart.
                cacheRefreshed = true;
            }
            return Json(new
            {
                success = true,
                result = updateResult.modelChanged,
                cacheDataChanged = updateResult.cacheDataChanged,
                updatingRenameEntity = updateResult.updatingRenameEntity,
                updatingRemoveEntity = updateResult.updatingRemoveEntity,
                command = cacheRefreshed ? "Refresh" : "NoneAction",
                refreshSuccess = refreshSuccess,
                extractLineageFailed = extractLineageFailed,
            });
        }
        catch (Exception ex)
        {
            return Json(new { success = false, exception = ex.ToString() });
        }
    }

    /// <summary>
    /// ADC 模型暂存
    /// </summary>
    [HttpGet]
    public async Task<JsonResult> RefreshCachedModelEntity(string docId)
    {
        // Stores the cache data first, then extracts lineage with a fresh session factory; no
        // try/catch, so failures surface as HTTP errors.
        var response = await StoreCacheDataAsync(docId);

        IStorageSessionFactory sessionFactory = GetStorageSessionFactory();
        bool extractLineageFailed = await StoreCacheDataExtractLineageAsync(sessionFactory, docId);

        // changedData is reported as true on every successful return, and only exceptionHandled
        // and extractLineageFailed vary.
        return Json(new
        {
            success = true,
            result = new
            {
                changedData = true,
                exceptionHandled = response.FailedCacheDataExceptionHandled,
                extractLineageFailed = extractLineageFailed
            }
        });
    }
    #endregion CacheModelPlugin

    #region AttributeOrEntityData

    [Authorize]
    [HttpGet]
    public JsonResult GetEntityInfoIncludeIncrementalUpdateAttribute(string docId, string entityId)
    {
        var service = GetModelService();
        using var repository = service.GetModelRepository(docId);
        var entity = repository.GetEntity(entityId);
        // The first incremental entity whose EntityId matches, or null when the entity does not
        // support incremental update.
        var incrementalEntity = repository.GetIncrementalEntities().FirstOrDefault(e => e.EntityId == entityId);

        // The failure lambda returns the full exception string when one is present; the success
        // lambda merges the table metadata with the possibly null incremental entity.
        return CacheModeHelper.BuildJsonResult<MonetDbTableMeta>(
            t => Json(new { success = false, reason = t.Exception?.GetFullExceptionString() }),
            r => Json(new { success = true, result = ConvertToEntityInfo(r.Result, CreateNullableIncrementalEntityViewModel(incrementalEntity)) }));
    }

    [Authorize]
    [HttpPost]
    public async Task<JsonResult> GetEntityInfoListIncludeIncrementalUpdateAttribute([FromBody] GetEntityInfoRequestParameter parameter)
    {
        try
        {
            // Incremental-update settings are taken from the model document commits returned by
            // the comparison, streamed asynchronously to GetIncrementalEntitiesAsync.
            var response = await CompareCheckoutedAndModelDocumentAsync(parameter.DocumentId, true);
            var commits = response.ModelDocCommits.ToAsyncEnumerable<ICommitData>();

            var incrementalEntities = (await GetIncrementalEntitiesAsync(commits))
                .Select(e => new IncrementalEntityViewModel() { EntityId = e.EntityId, AttributeId = e.AttributeId });

            // The cache document id and requested entity ids describe which cache tables to fetch
            // metadata for.
            var request = new RequestEntityDescriptionRequest(parameter.CacheDocId, parameter.EntityIds, null);
            var allMonetDbTableMetas = await QueryEntityInfoAsync(request);

            // Left outer join of table metadata to incremental entities by table name: e.g. table
            // "Orders" with an incremental entry on attribute "UpdatedAt" gives
            // IsSupportedIncrementalUpdate true and IncrementalAttributeId "UpdatedAt". An
            // unmatched table gives false and null, and a table with two incremental entries
            // appears twice.
            var rets = from table in allMonetDbTableMetas
                       join e in incrementalEntities on table.Name equals e.EntityId into ee
                       from nullableIncrementalEntity in ee.DefaultIfEmpty()
                       select new EntityInfo()
                       {
                           EntityId = table.Name,
                           RowCount = table.RowCount,
                           LastUpdate = table.LastUpdate,
                           IsSupportedIncrementalUpdate = nullableIncrementalEntity != null,
                           IncrementalAttributeId = nullableIncrementalEntity?.AttributeId
                       };
            // rets is a lazy LINQ query; it is enumerated when the JsonResult is serialized after
            // this method returns, so errors raised there bypass this catch.
            return Json(new
            {
                success = true,
                result = rets
            });
        }
        catch (Exception ex)
        {
            // The exception is logged and its full string is returned as reason with
            // success=false.
            Serilog.Log.Error("GetEntityInfoListIncludeIncrementalUpdateAttribute, {Exception}", ex);
            return Json(new
            {
                success = false,
                reason = ex.GetFullExceptionString()
            });
        }
    }

    [Authorize]
    [HttpPost]
    public JsonResult GetEntityInfoListWithNameIncludeIncrementalUpdateAttribute([FromBody] GetEntityInfoRequestParameter parameter)
    {
        var service = GetModelService();
        using var repository = service.GetModelRepository(parameter.DocumentId);

        // Incremental settings come from the current repository here, not from commit history as
        // in the async variant above.
        var incrementalEntities = repository.GetIncrementalEntities()
            .Select(e => new IncrementalEntityViewModel() { EntityId = e.EntityId, AttributeId = e.AttributeId });

        // Entity metadata is requested separately from the repository, and BuildJsonResult selects
        // the failure or success lambda for its outcome.
        var task = RequestEntityInfoAsync(parameter.CacheMode, parameter.CacheDocId, parameter.EntityIds);

        return CacheModeHelper.BuildJsonResult<MonetDbTableMeta>(task,
            t => Json(new { success = false, reason = t.Exception?.GetFullExceptionString() }),
            r =>
            {
                if (parameter.CacheMode)
                {
                    // Cache table names are matched to request items by dropping their first 19
                    // characters, e.g. a name made of 19 leading characters followed by X matches
                    // CacheEntityId X; unmatched tables are dropped by the inner join.
                    var cacheEntities = from e in r
                                        join cacheEntity in parameter.EntityIds on e.table.Name.Substring(19) equals cacheEntity.CacheEntityId
                                        select new { modelEntity = cacheEntity, cacheEntity = e.table };

                    // Second, outer join by model entity id attaches incremental settings while
                    // keeping every matched table, and the name and binding type come from the
                    // request item.
                    return Json(new
                    {
                        success = true,
                        result = from c in cacheEntities
                                 join i in incrementalEntities on c.modelEntity.EntityId equals i.EntityId into ii
                                 from nullableIncrementalEntity in ii.DefaultIfEmpty()
                                 select new EntityInfoWithName()
                                 {
                                     EntityId = c.modelEntity.EntityId,
                                     EntityName = c.modelEntity.EntityName,
                                     RowCount = c.cacheEntity.RowCount,
                                     LastUpdate = c.cacheEntity.LastUpdate,
                                     IsSupportedIncrementalUpdate = nullableIncrementalEntity != null,
                                     IncrementalAttributeId = nullableIncrementalEntity?.AttributeId,
                                     BindingType = c.modelEntity.BindingType
                                 }
                    });
                }
                else
                {
                    // Without cache mode the request is refused with success=false and a fixed
                    // reason text.
                    return Json(new
                    {
                        success = false,
                        reason = "不支持流式数据源"
                    });
                }
            });
    }

    #endregion AttributeOrEntityData

    #region Command

    /// <summary>
    /// 更新数据 ADC 模式框架底层会判断最新模型下的缓存数据是否存在
    /// </summary>
    [Authorize]
    [HttpPost]
    public async Task<JsonResult> GetData([FromBody] GetDataRequestViewModel viewModel)
    {
        // With CacheDataIfNotExist the full update-and-refresh path runs and its JSON is returned
        // as is; otherwise only the refresh runs.
        try
        {
            IStorageSessionFactory sessionFactory = GetStorageSessionFactory();

            RefreshResult result;
            if (viewModel.CacheDataIfNotExist)
            {
                // 检出时检查最新的暂存数据并更新一定会走这个流程
                return await UpdateModelAndCacheAsync(viewModel);
            }

            // 不检查最新的暂存数据
            result = await RefreshCacheModeDocumentAsync(sessionFactory, viewModel, null);

            // The RefreshResult is serialized directly, so its fields form the top-level JSON.
            return Json(result);
        }
        catch (Exception ex)
        {
            return Json(new { success = false, exception = ex.ToString() });
        }
    }

    /// <summary>
    /// 刷新 ADC 模式报表（从暂存）
    /// </summary>
    [Authorize]
    [HttpPost]
    public async Task GetDataComplete([FromBody] GetDataRequestViewModel viewModel)
    {
        // Writes the result straight to the response body instead of returning a JsonResult; on
        // error the body is the plain exception text, with no JSON wrapper.
        try
        {
            IStorageSessionFactory sessionFactory = GetStorageSessionFactory();

            RefreshResult refreshResult;
            if (viewModel.CacheDataIfNotExist)
            {
                // Uses UpdateModelAsync rather than the post-checkout update, and refreshes only
                // when that update reports changed cache data.
                var updateResult = await UpdateModelAsync(sessionFactory, viewModel.DocumentId);
                if (updateResult.cacheDataChanged)
                {
                    refreshResult = await RefreshCacheModeDocumentAsync(sessionFactory, viewModel, null);
                }
                else
                {
                    // Unchanged cache data is reported as a successful "NoneAction" without
                    // touching the cache.
                    refreshResult = new RefreshResult()
                    {
                        cacheDataChanged = false,
                        command = "NoneAction",
                        success = true,
                    };
                }
            }
            else
            {
                refreshResult = await RefreshCacheModeDocumentAsync(sessionFactory, viewModel, null);
            }

            // The text written is the string read with the `_` extension under key "Value" from
            // the JsonResult's value.
            await Response.WriteAsync($"{Json(refreshResult).Value._<string>("Value")}");
        }
        catch (Exception ex)
        {
            await Response.WriteAsync(ex.ToString());
        }
    }

    #endregion Command

    #region PCV

    /// <summary>
    /// Copies an attribute into a view model, turning its CLR type into a type name; used when
    /// building lineage columns.
    /// </summary>
    private AttributeViewModel ConvertToAttributeViewModel(IAttribute attribute)
    {
        return new AttributeViewModel()
        {
            Binding = attribute.Binding,
            BindingType = attribute.BindingType,
            CLRDataTypeName = attribute.CLRDataType.GetTypeName(),
            DataType = attribute.DataType,
            EntityId = attribute.EntityId,
            Id = attribute.AttributeId,
            IsHidden = attribute.IsHidden,
            Name = attribute.AttributeName,
            OriginName = attribute.OriginName
        };
    }

    public async Task StoreCacheDataComplete([FromBody] GetDataRequestViewModel viewModel)
    {
        try
        {
            IStorageSessionFactory sessionFactory = GetStorageSessionFactory();

            // 血缘抽取存在数据链设置更新，需要等待模型更新完成
            await UpdateModelAsync(sessionFactory, viewModel.DocumentId);
            // The lineage-failure flag returned here is discarded; the response reports success
            // once both awaits finish.
            await StoreCacheDataExtractLineageAsync(sessionFactory, viewModel.DocumentId);

            await Response.WriteAsync($"{Json(new { success = true, result = true }).Value._<string>("Value")}");
        }
        catch (Exception ex)
        {
            await Response.WriteAsync(ex.ToString());
        }
    }

    /// <summary>
    /// 查找缓存模式的模型文档
    /// </summary>
    public async Task<JsonResult> SearchCacheModelDocumentsCanCheckout()
    {
        try
        {
            IStorageSessionFactory sessionFactory = GetStorageSessionFactory();
            // Documents are kept only when their ANALYSIS_MODEL_TYPE meta value is exactly
            // "CacheMode", and each is reduced to id, title, modified time and creator name.
            var allCachedModelsWithoutThoseCheckouted = from d in await GetCacheModelDocumentsAsync(sessionFactory)
                                                        where Utils.GetMetaValue(d.Meta, "ANALYSIS_MODEL_TYPE") == "CacheMode"
                                                        select new CachedModelDocument { Id = d.Id, Title = d.Title, Modified = d.Modified, CreatedBy = d.CreatorName };

            return Json(new
            {
                success = true,
                result = allCachedModelsWithoutThoseCheckouted
            });
        }
        catch (Exception ex)
        {
            // Logged under the name SearchCachedModelDocuments, then returned as success=false
            // with the full exception string.
            Serilog.Log.Error("SearchCachedModelDocuments, {Exception}", ex);
            return Json(new
            {
                success = false,
                reason = ex.GetFullExceptionString()
            });
        }
    }

    #endregion PCV

    #region ConfigTableSchema

    [Authorize]
    [HttpPost]
    public async Task<JsonResult> ConfigTableSchemaFromPresentationModel(string presentationModel, string userName, List<DataSourceInfoViewModel> dataSources, LimitedTableNameViewModel[] tableNames)
    {
        try
        {
            // A MonetDb data source is required; without one an ArgumentException is thrown and
            // returned as success=false.
            var dataSource = GetMonetDbDataSource(dataSources);
            if (dataSource == null) throw new ArgumentException("Please configure a Monetdb data source for the analysis model");
            // The presentation model arrives Base64Url-encoded and is decoded before use.
            presentationModel = presentationModel.Base64UrlDecode();
            // The only claim passed to schema generation is the caller-supplied userName.
            var userClaims = new List<Claim>() { new Claim("userName", userName) };
            // Table names are passed as (Schema, Table) tuples; generation runs synchronously
            // inside this async method.
            TableSchemaGenerateService.Generate(presentationModel, dataSource.ConnectionString, dataSource.JSONConnectionInfo,
                userClaims, tableNames.Select(n => (n.Schema, n.Table)).ToArray());

            return Json(new { success = true, result = true });
        }
        catch (Exception ex)
        {
            // The exception is logged, then returned as success=false with its full string.
            Log.Error(ex, "ConfigTableSchemaFromPresentationModel Fail");
            return Json(new { success = false, reason = ex.GetFullExceptionString() });
        }
    }

    #endregion ConfigTableSchema

    #region AnalysisModelProvider

    /// <summary>
    /// 以实体为单元抽取血缘关系
    /// </summary>
    private async Task<ILookup<string, ColumnInfo>> QueryLineageAsync(AnalysisModelPresentationModel model)
    {
        try
        {
            // Every data context is built from the first data source's authenticated connection
            // string, with long.MaxValue as the limit passed to DataContextWithDeleg.
            var alds = new AnalysisDataSourceAdapter(model, userClaims =>
            {
                var connectionString = new ExternalAuthHelper(model.DataSources[0]).GetAuthConnectionString();
                return new DataContextWithDeleg(connectionString, long.MaxValue, userClaims);
            });

            // The query window spans one hour before to one hour after the current local time.
            var executor = new AnalysisModelQueryExecutor(alds,
                new TimeRange(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)),
                new StatisticsContext(),
                int.MaxValue);

            // SelectAwait queries entities one after another; each yields the columns of its
            // result that carry a span.
            var lineages = (await model.Entities.ToAsyncEnumerable().SelectAwait(async e =>
            {
                try
                {
                    // Builds a GetRowsTableQuery for the entity with 1 as its second argument,
                    // executes it and waits for the data.
                    var tableResult = await (await executor.ExecuteAsync(new GetRowsTableQuery<CacheModel>(e.EntityId, 1))).WaitDataAsync();

                    // Columns without a span value are skipped; the cache column name is null when
                    // a column has no expanded attribute.
                    var lineage = tableResult.Columns.Where(c => ((ISpanInfo)c.Data).Span.HasValue).Select(c => new ColumnInfo(ConvertToAttributeViewModel(c.ModelAttribute), c.ExpandedAttribute?.CacheColumnName));
                    return lineage;
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "QueryLineage Fail, EntityId: {EntiyId}", e.EntityId);
                    return Enumerable.Empty<ColumnInfo>(); //忽略单个实体查询者抽取血缘的异常
                }
            }).ToArrayAsync()).SelectMany(c => c).ToLookup(c => c.ColumnName);

            return lineages;
        }
        catch (Exception ex)
        {
            // Only failures outside the per-entity loop reach here; they are logged with the data
            // sources and rethrown.
            Log.Error(ex, "QueryLineage Fail, DataSource: {@Datasources}", model.DataSources);
            throw;
        }
    }

    /// <summary>
    /// 仅返回呈现模型中有效的属性血缘
    /// </summary>
    [Authorize]
    [HttpPost]
    public async Task<JsonResult> QueryColumnInfo([FromBody] QueryColumnInfoParameter parameter)
    {
        try
        {
            var parser = AnalysisModelPresentationModelParserBuilder.CreateParser();
            // The presentation model arrives Base64Url-encoded and is parsed after decoding.
            var model = parser.Parse(parameter.Base64PresentationModel.Base64UrlDecode());

            // Classified view-model arguments (model name, creator, session factory) are supplied
            // only in cache mode, otherwise null.
            var (_, monetDbTables) = await RequestEntityInfoAsync(model.CacheMode, parameter.Command,
                    model.Entities.Select(x => CreateRequestDescription(model.CacheMode, x.EntityId)).ToArray(),
                    model.CacheMode ? new RequestClassifiedViewModelArgs(model.Name, model.CreatorName, GetStorageSessionFactory()) : null);

            // Only entities whose table has RowCount greater than zero are kept. In cache mode the
            // first 19 characters of the table name are dropped before matching, otherwise the
            // whole name must equal EntityId.
            var targetEntityIds = model.CacheMode ? from m in monetDbTables
                                                    join e in model.Entities on m.table.Name.Substring(19) equals e.EntityId
                                                    where m.table.RowCount is > 0
                                                    select e.EntityId
                                                : from m in monetDbTables
                                                  join e in model.Entities on m.table.Name equals e.EntityId
                                                  where m.table.RowCount is > 0
                                                  select e.EntityId;

            // Each kept entity is copied with a new designer-property dictionary and an array of
            // its attributes.
            var targetEntities = model.Entities.Where(n => targetEntityIds.Contains(n.EntityId))
                .Select(e => new Entity(e.EntityId, e.EntityName, new Dictionary<string, object>(e.DesignerProperties)) { Attributes = e.Attributes.ToArray() })
                .ToArray();

            IEnumerable<IColumnInfo> columns;

            // No entity with rows yields an empty column list, still returned with success=true.
            if (!targetEntities.Any())
            {
                columns = Enumerable.Empty<IColumnInfo>();
            }
            else
            {
                IEnumerable<AttributeViewModel> filteredAttributes;

                if (model.CacheMode)
                {
                    // An attribute is kept only when its Binding text contains its OriginName.
                    filteredAttributes = from e in targetEntities.SelectMany(n => model.GetAttributeViewModels(n.EntityId))
                                         where e.Binding.Contains(e.OriginName)
                                         select e;
                }
                else
                {
                    filteredAttributes = from e in targetEntities.SelectMany(n => model.GetAttributeViewModels(n.EntityId))
                                         where e.Binding.Contains(e.OriginName)
                                         select e;
                }

                // In cache mode the column name is the command, two underscores and the binding
                // after its first 12 characters, e.g. command "C" and a binding whose 12 leading
                // characters precede "Amount" gives "C__Amount"; otherwise the binding is used
                // verbatim.
                columns = model.CacheMode ? filteredAttributes.Select(e => new ColumnInfo(e, $"{parameter.Command}__{e.Binding.Substring(12)}"))
                                            : filteredAttributes.Select(e => new ColumnInfo(e, $"{e.Binding}"));
            }

            return Json(new
            {
                success = true,
                result = columns.Select(e => new PreviewAttributeViewModel()
                {
                    Id = e.AttributeId,
                    Name = e.ColumnName,
                    DataType = e.DataType,
                    Binding = e.Binding,
                    BindingType = e.BindingType,
                    OriginName = e.AttributeId,
                    CLRDataTypeName = e.CLRDataTypeName
                })
            });
        }
        catch (Exception ex)
        {
            // The parameter is logged as a structured object, and both message and full exception
            // text are returned.
            Log.Warning(ex, "QueryColumnInfo Fail, ${@Parameter}", parameter);

            return Json(new
            {
                success = false,
                reason = ex.Message,
                exception = ex.ToString()
            });
        }
    }

    /// <summary>
    /// Maps each cache column to a visible column-bound attribute whose binding is the bracketed
    /// cache column name as a formula, with an empty column name.
    /// </summary>
    private IEnumerable<IColumnInfo> GetColumnInfo(IEnumerable<Column> columns)
    {
        var ret = columns.Select(c => new ColumnInfo(new AttributeViewModel
        {
            DataType = c.CacheColumnType,
            Binding = $"[{c.CacheColumnName}]".MakeFieldRefAsFormula(),
            BindingType = AttributeBindingType.Column,
            Id = c.CacheColumnName,
            IsHidden = false,
            Name = c.DisplayName,
            OriginName = c.CacheColumnName,
            EntityId = c.CacheTableName,
            CLRDataTypeName = ((GrapeCity.Enterprise.Query.Interface.DataType)c.ModelDataType).GetClrType().GetTypeName()
        }, ""));
        return ret;
    }

    /// <summary>
    /// 仅获取呈现模型编辑器所需数据
    /// </summary>
    [Authorize]
    [HttpPost]
    public async Task<JsonResult> GetDataSourceInfo([FromBody] AnalysisModelPresentationModel model)
    {
        try
        {
            // Only MonetDb data sources are returned.
            return Json(new
            {
                success = true,
                result = model.DataSources.Where(ds => ds.Type == GrapeCity.Enterprise.Analysis.Modeling.Abstractions.DataSourceType.MonetDb).Select(ds => new DataSourceInfoViewModel()
                {
                    DesignerProperties = ds.DesignerProperties,
                    Id = ds.DataSourceId,
                    JSONConnectionInfo = model.CacheMode ? $"{new CacheModeConnectionInfo() { DataSourceId = ds.DataSourceId, DocumentId = ds.DataSourceId, DocumentVersion = -1 }.ToJson()}" : string.Empty,
                    Name = ds.DataSourceName,
                    Type = ds.Type
                })
            });
        }
        catch (Exception ex)
        {
            return Json(new
            {
                success = false,
                exception = ex.ToString(),
            });
        }
    }

    /// <summary>
    /// 返回报表数据
    /// </summary>
    [Authorize]
    [HttpPost]
    public async Task GetAnalysisData([FromBody] AnalysisModelPresentationModel model)
    {
        try
        {
            // Normalization runs first; models not in cache mode are then wrapped and adapted,
            // preparing their data for cache mode.
            model = CacheModeDataAdapter.NormalizeModelForCachemode(model); //兼容CacheMode

            var wrappedModel = model.CacheMode ? model : await WrapThenAdaptModelWithPreparingDataForCacheMode(model);

            // The connection string comes from the first data source of the wrapped model; a
            // non-null value sets the serializer flag below.
            var connectionString = new ExternalAuthHelper(wrappedModel.DataSources[0]).GetAuthConnectionString();
            // TimeRange holds hour offsets from now, e.g. [-24, 0] queries from 24 hours ago up to
            // now.
            var executor = new AnalysisModelQueryExecutor(new AnalysisDataSourceAdapter(wrappedModel, CreateDataContextWithDeleg),
                new TimeRange(DateTime.Now.AddHours(wrappedModel.TimeRange[0]), DateTime.Now.AddHours(wrappedModel.TimeRange[1])),
                new StatisticsContext(),
                int.MaxValue);

            var queryModel = AnalysisModelQueryExecutorFactory.CreateQueryModel(wrappedModel, executor.DataAdapter);
            var dataProvider = AnalysisModelQueryExecutorFactory.CreateDataProvider(executor, wrappedModel);

            // Binary output is chosen by what the request accepts and is echoed back as
            // useBytesResponse.
            var useBytesResponse = WebUtil.AcceptBinaryResponse(Request);

            #region 注册回调函数

            var processor = new RequestExceptionProcessor();
            // Exceptions raised by the data provider are collected by the processor, which is read
            // after each query.
            dataProvider.ExceptionHandle = ex => processor.Handle(ex, false);

            #endregion 注册回调函数


            #region 构造

            var context = new QuerySerializerContext { DataProvider = dataProvider, UseBytesResponse = useBytesResponse };

            // The chain stops at the first call reporting true; the three names checked first take
            // precedence over the three settings read from wrappedModel.
            if (HideMasterDetailColumnsIfSet.TryActivateSerializerContextOrNull(context)) { }
            else if (ShowUnshownDetailEntityAttributesIfSet.TryActivateSerializerContextOrNull(context)) { }
            else if (IgnoreCacheModeHiddenIfSet.TryActivateSerializerContextOrNull(context)) { }
            else if (wrappedModel.HideMasterDetailColumns.TryActivateSerializerContextOrNull(context)) { }
            else if (wrappedModel.ShowAllDetailEntityAttributesOnExpansion.TryActivateSerializerContextOrNull(context)) { }
            else if (wrappedModel.IgnoreCacheModeHidden.TryActivateSerializerContextOrNull(context)) { }

            #endregion 构造

            #region 执行序列化

            var serializer = new DefaultQuerySerializer(context);

            object rets = null;
            IDictionary<string, object> additionalInfo = null;

            // No header gives no queries, a single header gives one, and anything else is treated
            // as MultipleSheetsHeader and uses its Headers.
            var sheetHeaders = model.ReportHeader is not null ? (model.ReportHeader is SingleSheetHeader h ? new SheetHeader[] { h } : ((MultipleSheetsHeader)model.ReportHeader).Headers) : Array.Empty<SheetHeader>();

            // Each pass replaces rets and additionalInfo, so the response carries the last
            // header's result; with no headers data is null.
            foreach (var header in sheetHeaders)
            {
                var query = header.CreateQueryRequestDescription(queryModel);
                var ret = await executor.DataAdapter.IssueQueryAsync(query);

                rets = serializer.Serialize(connectionString != null, ret);
                additionalInfo = processor.GetResult();
            }

            #endregion 执行序列化

            object data;
            // Only a materialized row collection, not an enumerator, gets null and boolean
            // post-processing; other results are sent as serialized.
            if (rets is IEnumerable<IEnumerable<object>> data2 && !(data2 is IEnumerator<IEnumerable<object>>))
            {
                // Per-column markers are read from the first row: a Column contributes its
                // ModelDBNullMarker, any other item DBNull.Value.
                var monetDBNullMarkers = data2.First().Select(e => e.GetType() == typeof(Column) ? ((Column)e).ModelDBNullMarker : DBNull.Value).ToArray();
                // A column is treated as boolean when it is a Column whose CLR type name equals
                // that of bool.
                var monetIsBooleanMarkers = data2.First().Select(e => e is Column && ((Column)e).CLRDataTypeName == typeof(bool).GetTypeName()).ToArray();

                // Rows are rewritten lazily, one at a time, while the response is serialized; the
                // first row passes through the same rewrite.
                IEnumerable<IEnumerable<object>> ReplaceNullMarkerIfNeccessary(IEnumerable<IEnumerable<object>> originRows)
                {
                    foreach (var originRow in originRows)
                    {
                        yield return ReplaceNullMarkerOfRow(originRow);
                    }
                }

                // i is advanced in every branch so each value is checked against the markers of
                // its own column position.
                IEnumerable<object> ReplaceNullMarkerOfRow(IEnumerable<object> originRow)
                {
                    var i = 0;
                    foreach (var item in originRow)
                    {
                        var currentMarker = monetDBNullMarkers[i];
                        // A value equal to its column's null marker is sent as null.
                        if (item.Equals(currentMarker))
                        {
                            i++;
                            yield return null;
                            continue;
                        }

                        if (monetIsBooleanMarkers[i])
                        {
                            i++;
                            // Boolean cells: empty text becomes null, "1" becomes true and any
                            // other text, such as "0", becomes false.
                            yield return string.IsNullOrEmpty(item?.ToString()) ? null : item.ToString().Equals("1");
                            continue;
                        }

                        i++;
                        yield return item;
                    }
                }

                data = ReplaceNullMarkerIfNeccessary(data2);
            }
            else
            {
                data = rets;
            }

            // Sorting prefers the serializer context's own sorting, then GetSortMethod's, and
            // falls back to a new LongSorting.
            await WebUtil.AttachJsonBytesToResponse(new
            {
                data = data,
                sorting = (ISorting)context.Sorting ?? (GetSortMethod(executor.DataAdapter, wrappedModel, dataProvider) ?? new LongSorting()),
                useBytesResponse = useBytesResponse
            }, Response);
        }
        catch (Exception ex)
        {
            // The model is logged as a structured object and the exception is rethrown to the
            // ASP.NET Core pipeline.
            Log.Warning(ex, "GetAnalysisData Fail, ${@Parameter}", model);
            throw;
        }
    }

    #endregion AnalysisModelProvider
}
