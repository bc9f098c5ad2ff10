/*
 * Serves HTTP endpoints for push datasets. Each dataset's metadata is a storage document with a
 * PushDatasetModel attachment, and its rows live in a table reached through
 * IPushDatasetDatabaseAdapter. Create and update change the metadata and the table, then write an
 * audit entry through the injected service provider. The data endpoints accept anonymous callers.
 * They load the dataset under a local-admin impersonated session to read its stored push token,
 * and CheckIdentity must pass before the table is touched. Most failures come back as HTTP 200
 * with success=false and an error code, not as error statuses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Grapecity.Enterprise.Server.Dataset.Helper;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Utils;
using System;

namespace Grapecity.Enterprise.Server.Dataset.Controllers
{
    /// <summary>
    /// 推流数据集controller
    /// </summary>
    [Route("api/pushdatasets")]
    public class PushDatasetController : NoCacheControllerBase<PushDatasetController>
    {
        /// <summary>
        /// Kept only to pass to the audit log writer after a create or an update has succeeded.
        /// </summary>
        private IServiceProvider serviceProvider;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="httpLoopback2"></param>
        /// <param name="serviceProvider_"></param>
        public PushDatasetController(IConfiguration configuration, IHttpLoopback2 httpLoopback2, IServiceProvider serviceProvider_) : base(configuration, httpLoopback2)
        {
            serviceProvider = serviceProvider_;
        }

        /// <summary>
        /// 获取推流数据集
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pushDatasetService"></param>
        /// <returns></returns>
        [HttpGet("{id}")]
        public async Task<IActionResult> GetPushDataset(string id, [FromServices] IPushDatasetService pushDatasetService, [FromServices] IStorageSession session)
        {
            // A null or empty id is rejected with a bare 400 before any storage call is made.
            if (string.IsNullOrEmpty(id))
            {
                return new BadRequestResult();
            }
            try
            {
                var dataset = await pushDatasetService.GetPushDatasetAsync(session, id);
                return Ok(new { success = true, pushDataset = dataset });
            }
            catch (EntityNotFoundException)
            {

                // A missing document, a missing permission and a missing attachment all map to
                // 404, so the status alone does not tell a forbidden dataset from an absent one.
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
        /// 新增推流数据集
        /// </summary>
        /// <param name="pushDatasetService"></param>
        /// <param name="session"></param>
        /// <param name="pushDatasetDatabaseAdapter"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Authorize(Roles = "create-dataset")]
        public async Task<IActionResult> AddPushDataset(
            [FromServices] IPushDatasetService pushDatasetService,
            [FromServices] IStorageSession session,
            [FromServices] IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter,
            [FromBody] AddPushDatasetRequestModel model)
        {
            // An invalid model still answers 200, with success=false and a string error code,
            // unlike the numeric codes used further down.
            if (!model.IsValid())
                return Ok(new { success = false, errorDetail = "invalid request model.", errorCode = "Invalid parameter." });

            //判断数据集名称是否存在
            if (await session.Query<Document>().Where(d => d.Value.DocumentType == DatasetConstants.DocumentType && d.Value.Title.ToLower() == model.Name.ToLower()).AsAsync(session).AnyAsync())
            {
                // The name check lower-cases both sides, so "Sales" and "sales" count as the same
                // dataset name and the create stops here.
                return Ok(new { success = false, errorDetail = "document name exist.", errorCode = 100004 });
            }
            //添加元数据对象
            string datasetId = null;
            // datasetId starts as null and is assigned inside the try, so the catch below sees
            // whatever id exists when the failure happens.
            try
            {
                // The metadata document is written first, because the id it returns is what
                // CreateTableAsync receives.
                datasetId = await pushDatasetService.AddDatasetAsync(session, model);
                if (string.IsNullOrEmpty(datasetId))
                {
                    // A null or empty id is treated as a failed create and returns before any
                    // table is made.
                    return Ok(new { success = false, errorCode = 100002 });
                }
                //MonetDB创建表
                await pushDatasetDatabaseAdapter.CreateTableAsync(datasetId, model.Columns);
            }
            catch (Exception e)
            {
                // Any exception from either step triggers DeleteDatasetAsync with the current id;
                // when AddDatasetAsync itself threw, that id is still null.
                await pushDatasetService.DeleteDatasetAsync(session, datasetId);
                return Ok(new { success = false, errorDetail = e.Message, errorCode = 100002 });
            }
            // The audit entry is written only after both the metadata and the table exist, with
            // version "1" for a new document.
            Utils.AuditLogImpl.AddDocumentAuditLog(serviceProvider, "Create", datasetId, model.Name, "dataset", "1", "Document created successfully");
            return Ok(new { success = true, newDatasetId = datasetId });
        }

        /// <summary>
        /// 修改推流数据集
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="pushDatasetService"></param>
        /// <param name="pushDatasetDatabaseAdapter"></param>
        /// <param name="session"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{datasetId}")]
        public async Task<IActionResult> UpdatePushDataset(string datasetId, [FromServices] IPushDatasetService pushDatasetService, [FromServices] IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter, [FromServices] IStorageSession session, [FromBody] UpdatePushDatasetRequestModel model)
        {
            if (!model.IsValid())
            {
                return Ok(new { success = false, errorDetail = "invalid request model", errorCode = "Invalid parameter." });
            }
            // Only AddIndex, DbColumnName and Type are copied into the Column objects handed to
            // the table change; Name is not carried over.
            List<Column> modelColumns = model.Columns.Select(item => new Column()
            {
                AddIndex = item.AddIndex,
                DbColumnName = item.DbColumnName,
                Type = item.Type,
            }).ToList();
            // The table is altered before the metadata, so if the table change throws, the stored
            // metadata is left as it was.
            try
            {
                //元数据中表对应的列结构是否变化
                if (model.IsTableStructureChanged)
                {
                    //修改MonetDB表
                    await pushDatasetDatabaseAdapter.UpdateTableAsync(datasetId, modelColumns);
                }
                //修改元数据
                var updateDocument = await pushDatasetService.UpdateDatasetAsync(session, model);
                // The audit version is taken from the document returned by UpdateDatasetAsync.
                Utils.AuditLogImpl.AddDocumentAuditLog(serviceProvider, "Update", datasetId, model.Name, "dataset", updateDocument.Version + "", "Document update successfully");
                return Ok(new { success = true });
            }
            catch (Exception e)
            {
                // Every exception, including a metadata failure, is logged under the same message
                // and reported as a generic "Network error" with code 100002.
                Logger.Error(e, "connect MonetDB error.");
                return Ok(new { success = false, errorDetail = "Network error", errorCode = 100002 });
            }
        }

        /// <summary>
        /// 推送数据到推流数据集
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="pushDataToken"></param>
        /// <param name="session"></param>
        /// <param name="pushDatasetDatabaseAdapter"></param>
        /// <param name="insertParam"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpPost("{datasetId}/data")]
        public async Task<IActionResult> AddPushDatasetData(string datasetId, [FromQuery] string pushDataToken, [FromServices] IStorageSession session, [FromServices] IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter, [FromBody] InsertDataParam insertParam)
        {
            // The dataset attachment is read under a local-admin impersonated session, which the
            // using block disposes once the response is built.
            using (var adminSession = session.Impersonate(Users.LocalAdmin))
            {
                var dataset = await adminSession.GetAttachmentContentAsync<Server.Storage.Document, PushDatasetModel>(datasetId);
                // The token check runs before the body is validated, so a wrong token yields 401
                // even when the body is malformed.
                if (!CheckIdentity(dataset.PushDataToken, pushDataToken))
                {
                    return Unauthorized();
                }
                if (!insertParam.IsValid())
                {
                    // An invalid body is answered with a JSON string and status 200, not with a
                    // 400.
                    return Json("invalid request model");
                }

                // Each requested column name is mapped to the dataset's Column definition with the
                // same Name, in the request's order, so the list lines up with the values in each
                // row.
                List<Column> columns = insertParam.Columns.Select(c => dataset.Columns.FirstOrDefault(dc => dc.Name == c)).ToList();
                try
                {
                    //向MonetDB推送数据
                    await pushDatasetDatabaseAdapter.AddDataAsync(datasetId, columns, insertParam.Rows, insertParam.Overwrite);
                    return Ok(new { success = true });
                }
                catch (Exception e)
                {
                    Logger.Error(e, "connect MonetDB error.");
                    // Unlike the update endpoint, the raw exception message is returned to the
                    // caller.
                    return Ok(new { success = false, errorDetail = e.Message });
                }
            }
        }
        /// <summary>
        /// 清除推送数据
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="pushDataToken"></param>
        /// <param name="clearDataParam"></param>
        /// <param name="session"></param>
        /// <param name="pushDatasetDatabaseAdapter"></param>
        /// <returns></returns>
        [AllowAnonymous]
        [HttpDelete("{datasetId}/data")]
        public async Task<IActionResult> ClearPushDatasetData(string datasetId, [FromQuery] string pushDataToken, [FromBody] ClearDataParam clearDataParam, [FromServices] IStorageSession session, [FromServices] IPushDatasetDatabaseAdapter pushDatasetDatabaseAdapter)
        {
            // A missing body or a blank ColumnName becomes null, so the column lookup and value
            // conversion below are skipped and BuildWhereClause receives null.
            if (clearDataParam == null || string.IsNullOrWhiteSpace(clearDataParam.ColumnName))
            {
                clearDataParam = null;
            }
            if (clearDataParam != null)
            {
                clearDataParam.IsValid();
            }
            // Declared outside the using so the column definitions are still available after the
            // admin session is disposed.
            PushDatasetModel dataset;
            using (var adminSession = session.Impersonate(Users.LocalAdmin))
            {
                dataset = await adminSession.GetAttachmentContentAsync<Server.Storage.Document, PushDatasetModel>(datasetId);
                // Same token gate as the insert endpoint, applied before any data is removed.
                if (!CheckIdentity(dataset.PushDataToken, pushDataToken))
                {
                    return Unauthorized();
                }
            }
            if (clearDataParam != null)
            {
                // The public column Name is swapped for its DbColumnName; for example, Name
                // "Amount" mapped to DbColumnName "c1" makes the filter use "c1".
                var dbColumn = dataset.Columns.FirstOrDefault(c => c.Name == clearDataParam.ColumnName);
                if (dbColumn != null)
                {
                    clearDataParam.ColumnName = dbColumn.DbColumnName;
                }
                // A column that is not defined keeps its name, and its value is quoted as text.
                clearDataParam.Value = PushDatasetDataTypeHelper.ConvertValue(clearDataParam.Value, dbColumn?.Type ?? "String");
            }
            // The where clause is built only after the column name and value have been converted,
            // so it reflects the table's own names.
            var whereClause = PushDatasetSqlBuilder.BuildWhereClause(clearDataParam);
            try
            {
                await pushDatasetDatabaseAdapter.ClearDataAsync(datasetId, whereClause);
            }
            catch (Exception e)
            {
                // A failure from the adapter returns success=false with the exception message and
                // is not logged.
                return Ok(new { success = false, errorDetail = e.Message });
            }

            return Ok(new { success = true });
        }

        /// <summary>
        /// 校验推送数据的API Token
        /// </summary>
        /// <param name="insertToken">访问token,总领服务间携带</param>
        /// <param name="pushDataToken">访问encode</param>
        /// <returns></returns>
        private bool CheckIdentity(string insertToken, string pushDataToken)
        {
            // web前台访问
            var requestPushDataToken = (string)HttpContext.Request.Headers["PushDataToken"];

            // 校验token
            if (!string.IsNullOrWhiteSpace(insertToken) && insertToken != requestPushDataToken && insertToken != pushDataToken)
            {
                // Returns false only when a non-blank stored token matches neither the
                // PushDataToken header nor the query value; for stored "abc", either header "abc"
                // or query "abc" passes.
                return false;
            }

            // A stored token that is null, empty or whitespace lets every caller through.
            return true;
        }
    }
}
