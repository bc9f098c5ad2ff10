/*
 * Serves HTTP endpoints for streaming datasets. Each dataset's metadata is a storage document with
 * a StreamingDatasetModel attachment, and its rows live in a table named "table-" plus the dataset
 * id, managed through IDatabaseOperationService. Create generates the id itself, so the table
 * exists before the metadata is written. Update either rebuilds the table structure or only
 * changes its residence time, then saves the metadata. Data pushes are anonymous and are gated by
 * CheckIdentity against the stored push token, read under a local-admin impersonated session.
 * Results mostly come back as HTTP 200 carrying success, errorDetail and errorCode fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;

namespace Grapecity.Enterprise.Server.Dataset.Controllers
{
    /// <summary>
    /// 流式数据集 api接口
    /// </summary>
    [Route("api/streamingdatasets")]
    public class StreamingDatasetApiController : NoCacheControllerBase<StreamingDatasetApiController>
    {
        /// <summary>
        /// Passed to the audit log writer after a create and after a successful update.
        /// </summary>
        private IServiceProvider serviceProvider;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="httpLoopback2"></param>
        /// <param name="serviceProvider_"></param>
        public StreamingDatasetApiController(IConfiguration configuration, IHttpLoopback2 httpLoopback2, IServiceProvider serviceProvider_) : base(configuration, httpLoopback2)
        {
            serviceProvider = serviceProvider_;
        }

        /// <summary>
        /// 获取流式数据集-Id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="streamingDatasetService"></param>
        /// <param name="session"></param>
        /// <returns></returns>
        [HttpGet("{id}")]
        public async Task<IActionResult> GetStreamingDataset(string id, [FromServices] IStreamingDatasetService streamingDatasetService, [FromServices] IStorageSession session)
        {
            // A null or empty id is rejected with a bare 400 before the service is called.
            if (string.IsNullOrEmpty(id))
            {
                return new BadRequestResult();
            }
            try
            {
                var dataset = await streamingDatasetService.GetStreamingDatasetAsync(session, id);
                // The response uses the pushDataset key, so clients read streaming and push
                // datasets from the same field.
                return Ok(new { success = true, pushDataset = dataset });
            }
            catch (EntityNotFoundException)
            {
                // Not-found, no-permission and missing-attachment all return 404, differing only
                // in errorDetail.
                return NotFound(new { errorDetail = $"Document with id <{id}> was not found!" });
            }
            catch (NoEntityPermissionException)
            {
                return NotFound(new { errorDetail = $"You have no permission to access document with id <{id}>." });
            }
            catch (AttachmentNotFoundException)
            {
                return NotFound();
            }
        }

        /// <summary>
        /// 获取流式数据集
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> GetAllStreamingDataset([FromServices] IStorageSession session)
        {
            // The impersonated session reads each attachment's content, while the document list
            // itself comes from the caller's session.
            using (var adminSession = session.Impersonate(Users.LocalAdmin))
            {
                // Documents are selected by either streaming file extension constant, and only
                // their attachment id and document id are projected.
                var list = await session.Query<Server.Storage.Document>()
                    .Where(item => item.Value.FileExt == DatasetConstants.StreamingDatasetFileExtension || item.Value.FileExt == DatasetConstants.DotStreamingDatasetFileExtension)
                    .Select(item => new { item.AttachmentId, item.Id })
                    .AsAsync(session)
                    .ToListAsync();
                var resultList = new List<StreamingDatasetModel>(list.Count);
                foreach (var item in list)
                {
                    // Attachments are fetched one at a time, so the number of storage round trips
                    // grows with the number of datasets.
                    var content = await adminSession.GetAttachmentContentByIdAsync<Server.Storage.Document, StreamingDatasetModel>(item.AttachmentId);
                    // DatasetId is set from the document id so each returned model carries the id
                    // the other endpoints take in their routes.
                    content.DatasetId = item.Id;
                    resultList.Add(content);
                }
                return Ok(new { success = true, pushDataset = resultList });
            }
        }

        /// <summary>
        /// 新增流式数据集
        /// </summary>
        /// <param name="databaseOperationService"></param>
        /// <param name="streamingDatasetService"></param>
        /// <param name="session"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Authorize(Roles = "create-dataset")]
        public async Task<IActionResult> AddStreamingDataset(
            [FromServices] IDatabaseOperationService databaseOperationService,
            [FromServices] IStreamingDatasetService streamingDatasetService,
            [FromServices] IStorageSession session,
            [FromBody] AddStreamingDatasetRequestModel model)
        {
            // An invalid model answers 200 with success=false and a string error code.
            if (!model.IsValid())
            {
                return Ok(new { success = false, errorDetail = "invalid request model.", errorCode = "Invalid parameter." });
            }
            //判断数据集名称是否存在
            if (await session.Query<Document>().Where(d => d.Value.DocumentType == DatasetConstants.DocumentType && d.Value.Title.ToLower() == model.Name.ToLower()).AsAsync(session).AnyAsync())
            {
                return Ok(new { success = false, errorDetail = "document name exist.", errorCode = 100004 });
            }

            // Only AddIndex, DbColumnName and Type go into the table definition; the public Name
            // is not sent to the database service.
            List<Column> modelColumns = model.Columns.Select(item => new Column()
            {
                AddIndex = item.AddIndex,
                DbColumnName = item.DbColumnName,
                Type = item.Type,
            }).ToList();
            // 数据集id改由内置生成(创建表的命名使用 数据集id)
            var newDatasetId = Guid.NewGuid().ToString();
            // The table name comes from the generated id; for example, id "a1b2" gives
            // "table-a1b2", and UpdateStreamingDataset rebuilds the same name from its route id.
            var tableName = "table-" + newDatasetId;
            //向MemoryDB发送建表语句
            var param = new AddTableParam(tableName, modelColumns, model.ResidenceTime);
            // The table is created before the metadata; if creation fails, no metadata document is
            // written and the service's error fields are returned.
            var result = await databaseOperationService.AddTableAsync(param);
            if (result.Success)
            {
                //向元数据发送请求
                await streamingDatasetService.AddDatasetAsync(session, model, newDatasetId);
            }
            Utils.AuditLogImpl.AddDocumentAuditLog(serviceProvider, "Create", newDatasetId, model.Name, "dataset", "1", "Document created successfully");


            // newDatasetId is returned whether or not the table was created, and success tells the
            // caller which.
            return Ok(new { success = result.Success, newDatasetId = newDatasetId, errorDetail = result.ErrorMessage, errorCode = result.ErrorCode });
        }

        /// <summary>
        /// 推送数据到流式数据集
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="pushDataToken"></param>
        /// <param name="databaseOperationService"></param>
        /// <param name="session"></param>
        /// <param name="insertParam"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpPost("{datasetId}/data")]
        public async Task<IActionResult> AddStreamingDatasetData(string datasetId, [FromQuery] string pushDataToken, [FromServices] IDatabaseOperationService databaseOperationService, [FromServices] IStorageSession session, [FromBody] InsertDataParam insertParam)
        {
            // The dataset attachment is read as local admin so its stored push token and columns
            // are available, and the session is disposed when the response is built.
            using (var adminSession = session.Impersonate(Users.LocalAdmin))
            {
                var dataset = await adminSession.GetAttachmentContentAsync<Server.Storage.Document, StreamingDatasetModel>(
                        datasetId);
                // The token check runs before body validation, so a wrong token gives 401
                // regardless of the body.
                if (!CheckIdentity(dataset.PushDataToken, pushDataToken))
                {
                    return Unauthorized();
                }
                if (!insertParam.IsValid())
                {
                    return Json("invalid request model");
                }
                // DatasetId is set from the route, so the database service targets this dataset
                // whatever the body held.
                insertParam.DatasetId = datasetId;
                // Every requested column must exist by Name in the dataset, and one unknown name
                // rejects the whole request; this also guarantees the FirstOrDefault below finds a
                // match.
                if (insertParam.Columns.Any(c => !dataset.Columns.Any(dc => dc.Name == c)))
                {
                    return Json("invalid request model");
                }
                // 插入值时，服务器要使用columnName对应的dbColumnName做数据操作
                insertParam.Columns = insertParam.Columns.Select(c => dataset.Columns.FirstOrDefault(dc => dc.Name == c).DbColumnName).ToList();
                try
                {
                    //向MemoryDB推送数据
                    var result = await databaseOperationService.InsertDataAsync(insertParam);
                    // A failure reported by the service returns success=false with its message;
                    // only thrown exceptions are logged.
                    return Ok(new { success = result.Success, errorDetail = result.ErrorMessage });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "connect memory database error.");
                    return Ok(new { success = false, errorDetail = e.Message });
                }
            }
        }

        /// <summary>
        /// 修改流式数据集
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="databaseOperationService"></param>
        /// <param name="streamingDatasetService"></param>
        /// <param name="session"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{datasetId}")]
        public async Task<IActionResult> UpdateStreamingDataset(string datasetId, [FromServices] IDatabaseOperationService databaseOperationService, [FromServices] IStreamingDatasetService streamingDatasetService, [FromServices] IStorageSession session, [FromBody] UpdateStreamingDatasetRequestModel model)
        {
            if (!model.IsValid())
            {
                return Ok(new { success = false, errorDetail = "invalid request model", errorCode = "Invalid parameter." });
            }
            // Name is left out so the table update compares columns by DbColumnName alone.
            List<Column> modelColumns = model.Columns.Select(item => new Column()
            {
                AddIndex = item.AddIndex,
                DbColumnName = item.DbColumnName,
                Type = item.Type,
            }).ToList();
            try
            {
                // Same naming rule as creation: "table-" plus the route id.
                var tableName = "table-" + datasetId;
                //元数据中表对应的列结构是否变化
                if (model.IsTableStructureChanged)
                {
                    //向MemoryDB发送建表语句
                    //已通过Name是否变化，判断dbColumnName是否也会变化，所以传入参数不再用model.Columns，避免服务端用改变了的dbColumnName去判断列是否等同
                    var param = new AddTableParam(tableName, modelColumns, model.ResidenceTime);
                    // A failed structure update returns before the metadata is touched, so the
                    // document keeps its previous content.
                    var result = await databaseOperationService.UpdateTableAsync(param);
                    if (!result.Success)
                    {
                        return Ok(new { success = false, errorDetail = result.ErrorMessage, errorCode = result.ErrorCode });
                    }
                }
                else
                {
                    //表结构未变化，修改表过期时间
                    await databaseOperationService.UpdateExpirationTimeAsync(tableName, model.ResidenceTime);
                }
                //修改元数据
                var updateDocument = await streamingDatasetService.UpdateDatasetAsync(session, model);
                // The audit version is taken from the document returned by UpdateDatasetAsync.
                Utils.AuditLogImpl.AddDocumentAuditLog(serviceProvider, "Update", datasetId, model.Name, "dataset", updateDocument.Version + "", "Document update successfully");
                return Ok(new { success = true });
            }
            catch (EntityNotFoundException)
            {
                // A missing document puts the dataset id in errorCode and the numeric code 100018
                // in errorCode2.
                return Ok(new { success = false, errorDetail = "Entity not found: " + datasetId, errorCode = datasetId, errorCode2 = 100018 });
            }
            catch (Exception e)
            {
                Logger.Error(e, "connect memory database error.");
                // All other exceptions, including metadata failures, are logged and reported as a
                // generic "Network error" with code 100002.
                return Ok(new { success = false, errorDetail = "Network error", errorCode = 100002 });
            }
        }

        /// <summary>
        /// 校验流式数据的API Token
        /// </summary>
        /// <param name="insertToken">访问token,总领服务间携带</param>
        /// <param name="pushDataToken">访问encode</param>
        /// <returns></returns>
        private bool CheckIdentity(string insertToken, string pushDataToken)
        {
            // web前台访问
            var requestPushDataToken = (string)HttpContext.Request.Headers["PushDataToken"];

            // 校验token
            if (!string.IsNullOrEmpty(insertToken) && insertToken != requestPushDataToken && insertToken != pushDataToken)
            {
                // Uses IsNullOrEmpty, so unlike the push dataset check, a whitespace-only stored
                // token is still compared and must match the header or the query value.
                return false;
            }

            // A null or empty stored token lets every caller through.
            return true;
        }
    }
}
