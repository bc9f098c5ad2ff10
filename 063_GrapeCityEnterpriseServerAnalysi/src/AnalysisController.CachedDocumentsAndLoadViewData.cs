/*
 * Two members of the analysis controller work against the storage session. The first lists saved
 * cache-mode data model documents and throws a wrapped exception if that fails. The second loads
 * one saved model document for the designer and returns the result as JSON. For cache-mode models,
 * it first refuses to load while a recent rebuild is flagged, then takes an exclusive lock keyed
 * by the document id. Errors in the second method are never thrown to the caller; each becomes a
 * JSON error result carrying a specific code.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxParser.Ast;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Formula.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Formula.Relational;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ModelExecutionPlan;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Processor;
using GrapeCity.Enterprise.Server.AnalysisModel.CompressCore.Compress;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.Services;
using GrapeCity.Enterprise.Server.AnalysisModel.Services.Projection;
using GrapeCity.Enterprise.Server.AnalysisService.Contract.DTO;
using Grapecity.Enterprise.Server.Cache;
using GrapeCity.Enterprise.Server.DataModeling.Utility;
using GrapeCity.Enterprise.Server.Logging;
using GrapeCity.Enterprise.Server.NotifyCenter;
using GrapeCity.Enterprise.Server.Scheduling.Contract.Dto;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Server.UserCenter;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.EntityService;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.IO.Compression;
using GrapeCity.Enterprise.Server.AnalysisModel.Dto;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions.ModelingEngine;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.Service;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.Service.Adapters;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Server.Facade;
using GrapeCity.Serialization.Compression;
using Grapecity.Enterprise.MonetDb.Cluster.Functionalities;
using Grapecity.Enterprise.Server.AnalysisModel.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.Interfaces;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.Compress;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.Service.Adapters.Relation;
using GrapeCity.Enterprise.Server.AnalysisModel.Source;
using GrapeCity.Enterprise.Server.AnalysisService.Contract.ErrorCode;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelConvert;
using GrapeCity.Enterprise.Server.Facade.Authentication;
using GrapeCity.Enterprise.Server.Logging.Facade;
using GrapeCity.Enterprise.Server.Manage.Facade;
using GrapeCity.Enterprise.Server.Manage.Facade.ErrorCode;
using GrapeCity.Enterprise.Server.Storage.EntityService.Utilities;
using Relationship = GrapeCity.Enterprise.Analysis.Modeling.Relationship;
using Response = GrapeCity.Enterprise.Server.AnalysisModel.ViewModels.ModelingApiResponse;
using Document = Grapecity.Enterprise.Server.Storage.Document;
using Microsoft.AspNetCore.Mvc;
using GrapeCity.Enterprise.Server.NotifyCenter.Notification;
using GrapeCity.Enterprise.Storage.Facade.Basic.Entity;
using ModelType = GrapeCity.Enterprise.Analysis.Modeling.Abstractions.ModelType;
using Belrovan.MonetDb.Cluster.Functionalities.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode.LockServices;
using Serilog;
using Belrovan.Server.AnalysisModel.Plugin.Controllers;
using Microsoft.AspNetCore.Http;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions.ModelServer;
using Microsoft.Extensions.Logging;
using Belrovan.Server.AnalysisModel.Plugin.Provider;
using SqlGenerator;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        /// <summary>
        /// 获取已保存的所有的CacheMode的数据文档
        /// 这里值主动从数据库取得，被用来遍历更新集中式缓存模式的记录。
        /// </summary>
        public async Task<List<CachedModelDocument>> GetAllCachedDataModelDocuments(IStorageSession session)
        {
            // Any failure, whether in the query, in materialising it, or in reading meta values,
            // is rethrown as a GetDataModelDocumentsFailed controller exception. LoadViewData
            // instead turns its errors into JSON.
            try
            {
                // Formatting the enum yields its name, so the condition reads
                // "ANALYSIS_MODEL_TYPE=CacheMode". It is only a coarse substring filter that can
                // run inside the query.
                string condition = string.Format("{0}={1}", "ANALYSIS_MODEL_TYPE", ModelType.CacheMode);

                // The projection pulls just five fields, so attachment content is not loaded while
                // listing. AsAsync lets the list be fetched asynchronously.
                var docs = await session.AsAsync(session
                    .Query<Document>()
                    .Where(doc => doc.Value.DocumentType == DATA_MODEL_DOC_TYPE)
                    .Where(doc => !string.IsNullOrEmpty(doc.Value.Meta) && doc.Value.Meta.Contains(condition))
                    .Select(doc => new
                    {
                        doc.Id,
                        doc.Value.Title,
                        doc.Modified,
                        doc.Value.CreatorName,
                        doc.Value.Meta
                    }))
                    .ToListAsync();

                // The substring test also accepts metas where the text merely contains the
                // condition, for example a longer value such as "CacheMode2". The exact value is
                // therefore re-read with GetMetaValue and compared. Meta itself is dropped from
                // the result.
                var cachedModelDocuments = docs.Where(doc => Utils.GetMetaValue(doc.Meta, "ANALYSIS_MODEL_TYPE") == "CacheMode").Select(doc => new CachedModelDocument
                {
                    Id = doc.Id,
                    Title = doc.Title,
                    Modified = doc.Modified,
                    CreatedBy = doc.CreatorName,
                });

                // ToList forces the deferred Where/Select to run inside the try, so mapping errors
                // are wrapped like query errors.
                return cachedModelDocuments.ToList();
            }
            catch (Exception ex)
            {
                throw BuildAnalysisControllerException(AnalysisControllerException.GetDataModelDocumentsFailed(ex));
            }
        }
        
        /// <summary>
        /// Loads a saved model for editing through a pipeline: validate the body, find the
        /// document, read its attachment, and deserialize the model. For cache mode, it then checks
        /// the rebuild flag and takes a lock. Finally it assembles the view response. Every exit
        /// returns JSON, and only the success path is wrapped in a succeeded Response.
        /// </summary>
        public async Task<IActionResult> LoadViewData(
            [FromBody]LoadRequestViewModel viewModel,
            [FromServices]IStorageSession storageSession,
            [FromServices]IAnalyticModelService modelService,
            [FromServices]ILocalEntityCompressor compressor,
            [FromServices]IMonetDbClusterClient client,
            [FromServices]ILockService lockService,
            [FromServices]ILockStore lockStore,
            [FromServices]ILogger<AnalysisController> logger
            )
        {
            // A missing body or an empty DocumentId is rejected before storage is touched.
            if (viewModel == null || string.IsNullOrEmpty(viewModel.DocumentId))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            
            try
            {
                // The document must match the id, be a data model document, and carry the modelx
                // extension written with or without a leading dot. Anything else counts as not
                // found.
                var modelDoc = storageSession
                    .Query<Document>()
                    .Where(e => e.Id == viewModel.DocumentId)
                    .Where(e => e.Value.DocumentType == DATA_MODEL_DOC_TYPE)
                    .Where(e => e.Value.FileExt == "modelx" || e.Value.FileExt == ".modelx")
                    .FirstOrDefault();

                if (modelDoc == null)
                {
                    // A missing document yields error code 98004 rather than an exception.
                    return Json(BuildResultOnException(new AnalysisControllerException(98004)));
                }

                // The serialized model and the designer view live in the attachment, not in the
                // document metadata. The raw DataAnalysisModel object is reused below to read
                // "DataPackets".
                var analysisDataModelDocument = await storageSession
                    .GetAttachmentContentAsync<Document, AnalysisDataModelDocument>(modelDoc);

                // The deserialized model supplies the type, model, data sources, incremental
                // entities and calculated expressions used in the response.
                var model = modelService.GetSerializer().DeserializeFromJObject(analysisDataModelDocument.DataAnalysisModel);

                // For non-cache-mode models, no lock is taken, so LockNo in the response stays
                // null.
                string lockNo = null;
                if (model.Type == ModelType.CacheMode)
                {
                    // The rebuild guard applies only when the meta flag is exactly "true"; any
                    // other value skips straight to locking.
                    if (Utils.GetMetaValue(modelDoc.Value.Meta, "ANALYSIS_MODEL_REBUILD") == "true")
                    {
                        // The rebuild time is stored as UTC ticks. An empty or non-numeric value
                        // skips the time check, and loading continues.
                        var time1 = Utils.GetMetaValue(modelDoc.Value.Meta, "ANALYSIS_MODEL_REBUILD_TIME");
                        if (!string.IsNullOrEmpty(time1))
                        {
                            // new DateTime throws for ticks outside DateTime's range, for example
                            // a negative number. The empty catch swallows that, so a bad timestamp
                            // does not block loading.
                            try
                            {
                                if (long.TryParse(time1, out var ticks))
                                {
                                    var dt = new DateTime(ticks, DateTimeKind.Utc); //Duration计算绝对值
                                    logger.LogDebug("A rebuild task is detected, starting at {@time1}", dt);
                                    // Duration takes the absolute difference, so a start time in
                                    // the future counts too. A rebuild flagged 30 minutes ago
                                    // gives 0:30 < 1:00 and returns 98038. One flagged 2 hours ago
                                    // lets loading proceed.
                                    if ((DateTime.UtcNow - dt).Duration() < TimeSpan.FromHours(1))
                                    {
                                        return Json(BuildResultOnException(new AnalysisControllerException(98038)));
                                    }
                                }
                            }
                            catch
                            {
                                //ignored
                            }
                        }
                    }
                    
                    try
                    {
                        // The lock is keyed by the document id and honours the request's abort
                        // token. The rebuild check above runs first, so a model under a recent
                        // rebuild is never locked here.
                        var (succeeded, lockNo1) = await TryGetExclusiveLock(
                            client,
                            lockService, lockStore,
                            viewModel.DocumentId,
                            HttpContext.RequestAborted
                        );
                        if (!succeeded)
                        {
                            // A lock held elsewhere and an exception while locking both report
                            // code 98029. The second case keeps the inner exception.
                            return Json(BuildResultOnException(new AnalysisControllerException(98029)));
                        }

                        // The lock number is returned to the client in LockNo.
                        lockNo = lockNo1;
                    }
                    catch (Exception ex)
                    {
                        return Json(BuildResultOnException(new AnalysisControllerException(98029, ex)));
                    }
                }
                
                // The response is built only after locking succeeds, so cache-mode responses
                // always carry a lock number.
                var loadModelResponse = new LoadViewResponseModel
                {
                    Model = ModelViewModel.FromModel(model.Model),
                    DataSourceInfos = model.DataSources.Select(ds =>
                    {
                        // Each data source is converted with access to the document and session,
                        // then SetConnectionInfo adjusts its DataSourceInformation before it is
                        // returned.
                        var dataSourceInfoViewModel = DataSourceInfoViewModelConvert.IDataSource2DataSourceInfoViewModel(ds, modelDoc, storageSession);
                        AnalysisHelper.SetConnectionInfo(dataSourceInfoViewModel.DataSourceInformation);
                        return dataSourceInfoViewModel;
                    }).ToList(),
                    DataPackets = DecompressLocalEntity(analysisDataModelDocument.DataAnalysisModel["DataPackets"], compressor),
                    DesignerView = analysisDataModelDocument.DesignerView,
                    DocumentTitle = modelDoc.Value.Title,
                    LockNo = lockNo,
                    ModelType = model.Type,
                    IncrementalEntityViewModels = model.IncrementalEntities.Select(entity => new IncrementalEntityViewModel()
                    {
                        EntityId = entity.EntityId,
                        AttributeId = entity.AttributeId
                    }).ToList(),
                    CalculatedExpressionViewModels = model.CalculatedExpressions.Select(calculatedExpression => new CalculatedExpressionViewModel()
                    {
                        Name = calculatedExpression.Name,
                        EntityId = calculatedExpression.EntityId,
                        DataType = calculatedExpression.DataType,
                        Expression = calculatedExpression.Expression,
                        Type = calculatedExpression.Type,
                        IsHidden = calculatedExpression.IsHidden,
                        IsError = calculatedExpression.IsError,
                    }).ToList(),
                };
                // Succeeded is set only here. Every error path uses BuildResultOnException
                // instead.
                var apiResponse = new Response
                {
                    Succeeded = true,
                    Result = loadModelResponse
                };
                // To maintain compatibility, result is wrapped.
                return Json(apiResponse);
            }
            catch (Exception ex)
            {
                // Remaining failures, such as a missing attachment, a deserialization error or a
                // conversion error, become LoadModelFailed with the original exception.
                return Json(BuildResultOnException(AnalysisControllerException.LoadModelFailed(ex)));
            }
        }
    }
}
