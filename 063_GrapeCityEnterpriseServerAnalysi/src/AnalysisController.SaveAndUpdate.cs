/*
 * Creates or updates an analysis data model stored as a storage document, through two POST
 * endpoints. Save adds a new document and Update replaces the attachment of an existing one. Both
 * first revise and check the data source infos, then build a model JObject and load it with
 * DataAnalysisModelSerializer. Each uploads the model plus designer view as a UTF-8 JSON
 * attachment, records a DocumentReference per referenced data source and commits with
 * ApplyChangesAsync. An audit entry is then queued on a background task. For cache-mode models
 * Save also creates a MonetDB schema on a cluster node and takes an exclusive lock, whose number
 * is returned to the caller.
 */
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.Helper;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Document = Grapecity.Enterprise.Server.Storage.Document;
using DocumentReference = Grapecity.Enterprise.Server.Storage.DocumentReference;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        #region endpoints

        /// <summary>
        /// save/update(without schema, recreate schema and refresh data now not supported)
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="storageSession"></param>
        /// <param name="datasourceBridgeFactory"></param>
        /// <param name="correlationContextAccessor"></param>
        /// <param name="auditLogService"></param>
        /// <param name="compressor"></param>
        /// <param name="clusterClient"></param>
        /// <param name="lockService"></param>
        /// <param name="lockStore"></param>
        /// <returns></returns>
        [Authorize(Roles = "create-semantic-model")]
        [HttpPost("/api/analysis/save")]
        [ProducesResponseType(typeof(ModelingApiResponse), StatusCodes.Status200OK)]
        public async Task<IActionResult> Save(
            [FromBody] SaveViewRequestModel viewModel,
            [FromServices] IStorageSession storageSession,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ILocalEntityCompressor compressor,
            [FromServices] IMonetDbClusterClient clusterClient,
            [FromServices] ILockService lockService,
            [FromServices] ILockStore lockStore
            )
        {
            // Rejects a null body, a null Model or a null or empty title before any storage or
            // cluster work is done. The error is still returned as a JSON body, like every other
            // failure here.
            if (!(viewModel?.Model != null && !string.IsNullOrEmpty(viewModel.DocumentTitle)))
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));

            AnalysisControllerException dsEx;
            // Runs before CheckDataSourceInfos. If it fails, its exception becomes the result and
            // the check is never reached.
            if (!ReviseDataSourceInfos(viewModel.DataSourceInfos, storageSession, out var tableMappingInfos, out dsEx))
            {
                return Json(BuildResultOnException(dsEx));
            }

            AnalysisControllerException ace;
            // Any failure here is returned directly and is not wrapped by SaveModelFailed, because
            // it happens outside the try block.
            if (!CheckDataSourceInfos(viewModel.DataSourceInfos, datasourceBridgeFactory, out ace))
            {
                return Json(BuildResultOnException(ace));
            }

            // Exceptions raised inside this block are all caught below and handed to
            // SaveModelFailed. This includes the cluster errors 98032 and 98029.
            try
            {
                // Combines the model type, data source infos, model, data packets, incremental
                // entities and calculated expressions into one JObject, using the compressor.
                var jObj = GetDataSourceModelObject(viewModel.ModelType, viewModel.DataSourceInfos, viewModel.Model, viewModel.DataPackets, viewModel.IncrementalEntities, viewModel.CalculatedExpressions, compressor);
                // Loading into a model object gives access to Type and DataSources and
                // re-serializes through ToJObject. Save checks integrity only for DirectQuery
                // models, while Update checks every model.
                var dam = DataAnalysisModelSerializer.FromJObject(jObj);

                //validation
                if (viewModel.ModelType == ViewModelModelType.DirectQuery)
                    dam.ValidateIntegrity();

                //生成唯一标识
                string newModelId = null;
                // Stays null unless the model is cache mode, so the response carries a null LockNo
                // for other model types.
                string lockNo = null;
                // newModelId is set only in this branch, and its null or non-null state later
                // decides which AddAsync overload is used.
                if (viewModel.ModelType == ViewModelModelType.CacheMode)
                {
                    // One GUID serves as both the document id and, through PatchSchemaName, the
                    // schema name, which ties the schema to the saved document.
                    newModelId = Guid.NewGuid().ToString();
                    var schemaName = PatchSchemaName(newModelId);
                    //create schema
                    MonetDbNode node;
                    try
                    {
                        // Waits at most 20 seconds for a node. Any failure, timeout included, is
                        // rethrown as code 98032 with the cause attached.
                        node = await clusterClient.SelectOneAvailableNodeAsync(schemaName, TimeSpan.FromSeconds(20));
                    }
                    catch (Exception ex)
                    {
                        throw new AnalysisControllerException(98032, ex);
                    }

                    try
                    {
                        // The schema is created first and the lock is requested afterwards on the
                        // same node, so both operations target the node chosen above.
                        await clusterClient.RunDDLCommandAsync($"create schema \"{PatchSchemaName(newModelId)}\";", node);
                        // Item1 reports whether the lock was taken and Item2 holds the lock
                        // number. The request's abort token is passed through, so a cancelled
                        // request can end the wait.
                        var Result = await TryGetExclusiveLock(clusterClient, lockService, lockStore, newModelId, HttpContext.RequestAborted, node);
                        if (!Result.Item1)
                        {
                            // This exception is itself caught by the handler below and rethrown as
                            // 98029 wrapping it. A refused lock and a DDL or lock error therefore
                            // surface under the same code.
                            throw new AnalysisControllerException(98029);

                        }

                        // This value is the lock number returned to the caller in
                        // SaveViewResponseModel.LockNo.
                        lockNo = Result.Item2;
                    }
                    catch (Exception ex)
                    {
                        throw new AnalysisControllerException(98029, ex);
                    }
                }

                //存储新文档
                var attachment = new AnalysisDataModelDocument()
                {
                    DataAnalysisModel = dam.ToJObject(),
                    DesignerView = viewModel.DesignerView
                };

                // The attachment holds the normalized model from ToJObject, not the raw request
                // model, alongside the designer view as received.
                var attachmentJson = JsonConvert.SerializeObject(attachment);
                // Uploaded before the document exists, because AddAsync needs the attachment id.
                var attId = await storageSession.UploadAttachmentAsync<Document>(new MemoryStream(Encoding.UTF8.GetBytes(attachmentJson)));

                // Meta starts from null, so the document carries only the ANALYSIS_MODEL_TYPE
                // entry, for example the string form of dam.Type.
                var newDoc = new Document
                {
                    Title = viewModel.DocumentTitle,
                    Description = null,
                    DocumentType = DATA_MODEL_DOC_TYPE,
                    FileExt = "modelx",
                    IsResource = false,
                    Meta = Utils.AddOrUpdateDocumentMeta(null, "ANALYSIS_MODEL_TYPE", dam.Type.ToString())
                };

                // For cache mode the GUID is passed as the document id; otherwise the storage
                // layer assigns the id.
                Envelope<Document> env;
                if (newModelId == null)
                    env = await storageSession.AddAsync(newDoc, attId, viewModel.SaveComment);
                else
                    env = await storageSession.AddAsync(newModelId,newDoc, attId, viewModel.SaveComment);

                //添加新添加资源的依赖关系
                foreach (var dsWrap in dam.DataSources)
                {
                    // Only reference data sources produce reference records. Each record links the
                    // new document id and version to the referenced document's id, version, type
                    // and title.
                    if (dsWrap.Type == DataSourceType.ReferenceDataSource)
                    {
                        var refDs = dsWrap.Read<IReferencedDatasource>();
                        // Fetches the referenced document by the id stored in the data source, to
                        // read its current version, type and title.
                        var ds = await storageSession.FetchAsync<Document>(refDs.DocumentId);
                        await storageSession.AddAsync(new DocumentReference
                        {
                            DocumentId = env.Id,
                            RefId = ds.Id,
                            RefVersion = ds.Version,
                            DocumentVersion = env.Version,
                            ResourceType = ds.Value.DocumentType,
                            ResourceName = ds.Value.Title
                        });
                    }
                }

                // The new document, its attachment link and the references are committed together
                // here.
                await storageSession.ApplyChangesAsync();

                //write audit log async
                var requestID = correlationContextAccessor.CorrelationContext.CorrelationId;
                // Runs after the commit, so an exception from here on reports failure even though
                // the document is already stored.
                var serverIP = HttpContext.Connection.LocalIpAddress.ToString();
                var userInfo = HttpContext.User;
                Microsoft.Extensions.Primitives.StringValues clientIP;
                // An absent header leaves the StringValues empty, and the audit entry gets an
                // empty value rather than an error.
                Request.Headers.TryGetValue("RemoteIpAddress", out clientIP);
                Microsoft.Extensions.Primitives.StringValues requestDevice;
                Request.Headers.TryGetValue("RequestDevice", out requestDevice);
                Microsoft.Extensions.Primitives.StringValues requestSource;
                Request.Headers.TryGetValue("RequestSource", out requestSource);

                // A newly created document is always logged as version 1 with action type Create.
                var requestInfo = new RequestInfo
                {
                    RequestID = requestID,
                    ActionType = "Create",
                    RequestDevice = requestDevice,
                    RequestSource = requestSource,
                    DocumentId = env.Id,
                    DocumentName = viewModel.DocumentTitle,
                    DocumentType = DATA_MODEL_DOC_TYPE,
                    DocumentVersion = "1",
                    ClientIP = clientIP,
                    ServerIP = serverIP,
                    Description = string.IsNullOrEmpty(viewModel.SaveComment) ? "Document created successfully" : viewModel.SaveComment,
                };
                // Not awaited: the response does not wait for the audit log, and this request
                // never sees an exception from AddRequestLog.
                Task.Run(() =>
                {
                    auditLogService.AddRequestLog(requestInfo, userInfo);
                });

                // Returns the new document id and the lock number, which is null unless the model
                // is cache mode.
                return Json(new ModelingApiResponse
                {
                    Succeeded = true,
                    Result = new SaveViewResponseModel()
                    {
                        NewDocumentId = env.Id,
                        LockNo = lockNo
                    }
                });
            }
            catch (Exception ex)
            {
                // Wraps any failure from the try block, including 98032 and 98029, through
                // SaveModelFailed.
                return Json(BuildResultOnException(AnalysisControllerException.SaveModelFailed(ex)));
            }
        }

        /// <summary>
        /// save/update(without schema, recreate schema and refresh data now not supported)
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="storageSession"></param>
        /// <param name="datasourceBridgeFactory"></param>
        /// <param name="correlationContextAccessor"></param>
        /// <param name="auditLogService"></param>
        /// <param name="compressor"></param>
        /// <returns></returns>
        [HttpPost("/api/analysis/update")]
        [ProducesResponseType(typeof(ModelingApiResponse), StatusCodes.Status200OK)]
        public async Task<IActionResult> Update(
            [FromBody] UpdateRequestViewModel viewModel,
            [FromServices] IStorageSession storageSession,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ILocalEntityCompressor compressor
            )
        {
            // Update needs an existing DocumentId instead of a title, because the title comes from
            // the stored document.
            if (!(viewModel?.Model != null && !string.IsNullOrEmpty(viewModel.DocumentId)))
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));

            AnalysisControllerException dsEx;
            // Same revision step as Save, done before the document lookup, so a data source error
            // is reported even for an unknown id.
            if (!ReviseDataSourceInfos(viewModel.DataSourceInfos, storageSession, out var tableMappingInfos, out dsEx))
            {
                return Json(BuildResultOnException(dsEx));
            }

            AnalysisControllerException ace;
            // A failed check returns before any storage query or permission test.
            if (!CheckDataSourceInfos(viewModel.DataSourceInfos, datasourceBridgeFactory, out ace))
            {
                return Json(BuildResultOnException(ace));
            }

            // Exceptions raised inside this block are reported through UpdateModelFailed.
            try
            {
                //find the document and check permission
                var env = storageSession.Query<Document>()
                    .Where(e => e.Id == viewModel.DocumentId)
                    .Where(e => e.Value.DocumentType == DATA_MODEL_DOC_TYPE)
                    .Where(e => e.Value.FileExt == "modelx" || e.Value.FileExt == ".modelx")
                    .FirstOrDefault();
                // The query matches the id, the model document type and the extension with or
                // without a leading dot. Null means no such model document exists and gives 98004.
                if (env is null)
                    return Json(BuildResultOnException(new AnalysisControllerException(98004)));

                // Permission to update is checked before the model is built or uploaded, so a
                // denied caller (98005) leaves no new attachment.
                if (!await storageSession.HasPermissionsAsync(env, Operations.Update))
                    return Json(BuildResultOnException(new AnalysisControllerException(98005)));

                // Built the same way as in Save, from the update request's fields.
                var jObj = GetDataSourceModelObject(viewModel.ModelType, viewModel.DataSourceInfos, viewModel.Model, viewModel.DataPackets, viewModel.IncrementalEntities, viewModel.CalculatedExpressions, compressor);
                // Integrity is validated here for every model type, unlike Save.
                var dam = DataAnalysisModelSerializer.FromJObject(jObj);

                //validation
                dam.ValidateIntegrity();

                //更新新文档
                var attachment = new AnalysisDataModelDocument()
                {
                    DataAnalysisModel = dam.ToJObject(),
                    DesignerView = viewModel.DesignerView
                };

                var attachmentJson = JsonConvert.SerializeObject(attachment);
                // Uploaded before UpdateAsync, which takes the new attachment id.
                var attId = await storageSession.UploadAttachmentAsync<Document>(new MemoryStream(Encoding.UTF8.GetBytes(attachmentJson)));

                // Keeps the existing meta entries and only adds or overwrites ANALYSIS_MODEL_TYPE.
                env.Value.Meta = Utils.AddOrUpdateDocumentMeta(env.Value.Meta, "ANALYSIS_MODEL_TYPE", dam.Type.ToString());

                // The last argument is true only for DirectQuery. The returned envelope replaces
                // env, so env.Version below is the updated version.
                env = await storageSession.UpdateAsync(env, attId, viewModel.UpdateComment, viewModel.ModelType == ViewModelModelType.DirectQuery);

                //删除原有资源依赖关系
                if (viewModel.ModelType == ViewModelModelType.CacheMode)
                {
                    // Existing references are removed only for cache-mode models. For other types
                    // the old references stay and the loop below adds new ones beside them.
                    var oldRefIds = storageSession.Query<DocumentReference>()
            .Where(dr => dr.Value.DocumentId == viewModel.DocumentId)
            .Select(p => p.Id)
            .ToList();
                    // ToList above materializes the ids before the deletes start, so the query is
                    // not re-run while records are being removed.
                    foreach (var id in oldRefIds)
                        await storageSession.DeleteAsync<DocumentReference>(id);
                }

                //添加新添加资源的依赖关系
                foreach (var dsWrap in dam.DataSources)
                {
                    // Records new references against the updated document version, as in Save.
                    if (dsWrap.Type == DataSourceType.ReferenceDataSource)
                    {
                        var refDs = dsWrap.Read<IReferencedDatasource>();
                        var ds = await storageSession.FetchAsync<Document>(refDs.DocumentId);
                        await storageSession.AddAsync(new DocumentReference
                        {
                            DocumentId = env.Id,
                            RefId = ds.Id,
                            RefVersion = ds.Version,
                            DocumentVersion = env.Version,
                            ResourceType = ds.Value.DocumentType,
                            ResourceName = ds.Value.Title
                        });
                    }
                }

                // Commits the attachment update, the reference deletions and the additions
                // together.
                await storageSession.ApplyChangesAsync();

                //write audit log async
                var requestID = correlationContextAccessor.CorrelationContext.CorrelationId;
                // Like Save, any exception from here on reports failure although the update is
                // already committed.
                var serverIP = HttpContext.Connection.LocalIpAddress.ToString();
                var userInfo = HttpContext.User;
                Microsoft.Extensions.Primitives.StringValues clientIP;
                Request.Headers.TryGetValue("RemoteIpAddress", out clientIP);
                Microsoft.Extensions.Primitives.StringValues requestDevice;
                Request.Headers.TryGetValue("RequestDevice", out requestDevice);
                Microsoft.Extensions.Primitives.StringValues requestSource;
                Request.Headers.TryGetValue("RequestSource", out requestSource);

                // DocumentName comes from the stored title, since the update request carries none,
                // and the version from the updated envelope.
                var requestInfo = new RequestInfo
                {
                    RequestID = requestID,
                    ActionType = "Update",
                    RequestDevice = requestDevice,
                    RequestSource = requestSource,
                    DocumentId = viewModel.DocumentId,
                    DocumentName = env.Value.Title,
                    DocumentType = DATA_MODEL_DOC_TYPE,
                    DocumentVersion = env.Version.ToString(),
                    ClientIP = clientIP,
                    ServerIP = serverIP,
                    Description = string.IsNullOrEmpty(viewModel.UpdateComment) ? "Document updated successfully" : viewModel.UpdateComment,
                };
                // Fire-and-forget, as in Save; it captures the request info and user taken above.
                Task.Run(() =>
                {
                    auditLogService.AddRequestLog(requestInfo, userInfo);
                });

                // A successful update returns no result payload, only Succeeded.
                return Json(new ModelingApiResponse
                {
                    Succeeded = true
                });
            }
            catch (Exception ex)
            {
                // Wraps any failure from the try block through UpdateModelFailed.
                return Json(BuildResultOnException(AnalysisControllerException.UpdateModelFailed(ex)));
            }
        }
        #endregion
    }
}
