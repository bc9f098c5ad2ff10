/*
 * Serves the HTTP endpoints for data monitorings: create, edit, delete, read, list, count, enable
 * or disable, rename and change description. Each action gets a storage session and the monitoring
 * service from the container and runs its own checks. It then hands the work to the service. Add
 * and edit apply their gates in the same order: license, model validity, configured portal URI,
 * case-insensitive name uniqueness, then dashboard existence. Only after those gates do they
 * attach the caller's token and persist. Success and failure both return a JSON
 * DataMonitoringResponse, and failures are mapped by BuildResultOnException into an error code and
 * a string data dictionary.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Server.DataMonitoring.Exceptions;
using GrapeCity.Enterprise.Server.DataMonitoring.Helper;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Server.DataMonitoring.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.DataMonitoring
{
    /// <summary>
    /// All actions are relative to this route, which is the same path the plugin registers as its
    /// endpoint.
    /// </summary>
    [Route("/api/data/monitorings")]
    public class DataMonitoringController : NoCacheControllerBase<DataMonitoringController>
    {
        private ILogger _logger;
        private IConfiguration _configuration;

        /// <summary>
        /// Config goes to the base class and is also kept so add and edit can read the portal URI.
        /// </summary>
        public DataMonitoringController(IConfiguration config, IHttpLoopback2 httpLoopback2, ILogger<DataMonitoringController> logger) : base(config, httpLoopback2)
        {
            _logger = logger;
            _configuration = config;
        }

        /// <summary>
        /// 添加数据监控
        /// </summary>
        /// <param name="addModel">DataMonitoringRequestModel</param>
        /// <returns>string</returns>
        [HttpPost]
        [Authorize(Roles = "create-data-monitoring")]
        public async Task<IActionResult> AddDataMonitoring([FromBody]DataMonitoringRequestModel addModel, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService, [FromServices] ILicenseService licenseService)
        {
            // The license check runs first, so once the licensed document count for this plugin
            // key is exceeded, no validation or storage query happens.
            if (licenseService.DocumentsExceedLicensedCount(Constants.DATA_MONITORING_PLUGIN_KEY))
            {
                return Json(BuildResultOnException(DataMonitoringException.BuildLicenseInvalid()));
            }

            // The null check comes before IsValid so a missing body is reported as an invalid
            // parameter rather than throwing; the model is logged in both cases.
            if (addModel == null || !addModel.IsValid())
            {
                _logger.LogError("The model is not invalid. Model: {@addModel}", addModel);
                return Json(BuildResultOnException(DataMonitoringException.BuildInvalidParameterException()));
            }

            // A missing or empty value under the nested key portal:portal:portalUri stops the
            // request before anything is stored.
            var portalUri = _configuration["portal:portal:portalUri"];
            if (string.IsNullOrEmpty(portalUri))
            {
                return Json(BuildResultOnException(DataMonitoringException.BuildPortalUriIsEmpty()));
            }

            // Both names are lowercased inside the query, so an existing monitoring named "Sales"
            // blocks adding "SALES".
            var isExist = await session.AsAsync(session.Query<DataMonitoring.Models.DataMonitoring>().Where(d => d.Value.Name.ToLower() == addModel.Name.ToLower())).AnyAsync();
            if (isExist)
            {
                // The rejected name is placed in the error data under "name" so the response can
                // show it.
                var nameDict = new Dictionary<string, string> { { "name", addModel.Name } };
                return Json(BuildResultOnException(DataMonitoringException.BuildDuplicateNameFound(nameDict)));
            }

            // Passes only when the session can fetch a document with this id; otherwise the id is
            // reported under "id" as document not found.
            var isPermissionPass = await ValidateDashboardPermission(session, addModel.DashboardId);
            if (!isPermissionPass)
            {
                var idDict = new Dictionary<string, string> { { "id", addModel.DashboardId } };
                return Json(BuildResultOnException(DataMonitoringException.BuildDocumentNotFound(idDict)));
            }

            try
            {
                // The caller's refresh token is extracted from the current request and stored
                // encrypted on the query, along with whether the request came from an integration.
                // Both are set before the service saves the model, so they are stored with it.
                addModel.Query.EncryptReferenceToken = TokenHelper.ExtractAndEncryptRefreshToken(HttpContext);
                addModel.Query.CreatedByIntegration = TokenHelper.ExtractIsIntegration(HttpContext);
                await dataMonitoringService.AddDataMonitoring(session, addModel);
                return Json(new DataMonitoringResponse { Success = true });
            }
            catch (Exception ex)
            {
                // Any exception from token extraction or saving becomes a failed response instead
                // of propagating.
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 更新数据监控
        /// </summary>
        /// <param name="id">string</param>
        /// <param name="updateModel">DataMonitoringRequestModel</param>
        /// <returns>string</returns>
        [HttpPut("{id?}")]
        public async Task<IActionResult> EditDataMonitoring(string id, [FromBody]DataMonitoringRequestModel updateModel, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService, [FromServices] ILicenseService licenseService)
        {
            // Edit applies the same gates as add, in the same order.
            if (licenseService.DocumentsExceedLicensedCount(Constants.DATA_MONITORING_PLUGIN_KEY))
            {
                return Json(BuildResultOnException(DataMonitoringException.BuildLicenseInvalid()));
            }

            if (updateModel == null || !updateModel.IsValid())
            {
                _logger.LogError("The model is not invalid. Model: {@updateModel}", updateModel);
                return Json(BuildResultOnException(DataMonitoringException.BuildInvalidParameterException()));
            }

            var portalUri = _configuration["portal:portal:portalUri"];
            if (string.IsNullOrEmpty(portalUri))
            {
                return Json(BuildResultOnException(DataMonitoringException.BuildPortalUriIsEmpty()));
            }

            // Unlike add, this query excludes the monitoring being edited, so keeping its own name
            // or changing only its case passes.
            var dm = await session.AsAsync(session.Query<DataMonitoring.Models.DataMonitoring>().Where(d => d.Id != id && d.Value.Name.ToLower() == updateModel.Name.ToLower())).AnyAsync();
            if (dm)
            {
                var nameDict = new Dictionary<string, string> { { "name", updateModel.Name } };
                return Json(BuildResultOnException(DataMonitoringException.BuildDuplicateNameFound(nameDict)));
            }

            // The dashboard may change on edit, so its existence is checked again.
            var isPermissionPass = await ValidateDashboardPermission(session, updateModel.DashboardId);
            if (!isPermissionPass)
            {
                var idDict = new Dictionary<string, string> { { "id", updateModel.DashboardId } };
                return Json(BuildResultOnException(DataMonitoringException.BuildDocumentNotFound(idDict)));
            }

            try
            {
                // Token and integration flag come from the editing request and replace whatever
                // the model carried before UpdateDataMonitoring runs.
                updateModel.Query.EncryptReferenceToken = TokenHelper.ExtractAndEncryptRefreshToken(HttpContext);
                updateModel.Query.CreatedByIntegration = TokenHelper.ExtractIsIntegration(HttpContext);
                await dataMonitoringService.UpdateDataMonitoring(session, id, updateModel);
                return Json(new DataMonitoringResponse { Success = true });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 删除数据监控
        /// </summary>
        /// <param name="model">DataMonitoringDeleteRequestModel</param>
        /// <returns>string</returns>
        [HttpDelete]
        public async Task<IActionResult> DeleteDataMonitoring([FromBody]DataMonitoringDeleteRequestModel model, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            try
            {
                // No license, name or dashboard checks run here. The body's id list goes straight
                // to the service, and a null body fails inside the try, so it returns an error
                // response.
                await dataMonitoringService.DeleteDataMonitoring(session, model.IdList);
                return Json(new DataMonitoringResponse { Success = true });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 获取数据监控Info
        /// </summary>
        /// <param name="id">string</param>
        /// <returns>DataMonitoring</returns>
        [HttpGet("info/{id?}")]
        [Authorize(Roles = "view-data-monitoring")]
        public async Task<IActionResult> GetDataMonitoringInfo(string id, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            try
            {
                // Info and detail differ only in which service call builds the result; either way
                // the result is wrapped in Result.
                var result = await dataMonitoringService.GetDataMonitoringInfo(session, id);
                return Json(new DataMonitoringResponse { Success = true, Result = result });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 获取数据监控详情信息
        /// </summary>
        /// <param name="id">string</param>
        /// <returns>DataMonitoring</returns>
        [HttpGet("detail/{id?}")]
        [Authorize(Roles = "view-data-monitoring")]
        public async Task<IActionResult> GetDataMonitoringDetail(string id, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            try
            {
                var result = await dataMonitoringService.GetDataMonitoringDetail(session, id);
                return Json(new DataMonitoringResponse { Success = true, Result = result });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 获取数据监控列表
        /// </summary>
        /// <param name="orderby">string</param>
        /// <param name="limit">int</param>
        /// <param name="offset">int</param>
        [HttpGet]
        [Authorize(Roles = "view-data-monitoring")]
        public async Task<IActionResult> GetAllDataMonitorings([FromQuery] string orderby, [FromQuery] int limit, [FromQuery] int offset, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            try
            {
                // Ordering and paging values pass through unchanged; absent query parameters bind
                // as a null orderby and a limit and offset of 0.
                var result = await dataMonitoringService.GetDataMonitoringModelList(session, orderby, limit, offset);
                return Json(new DataMonitoringResponse { Success = true, Result = result });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 数据监控列表总数
        /// </summary>
        [HttpGet("count")]
        [Authorize(Roles = "view-data-monitoring")]
        public async Task<IActionResult> GetDataMonitoringCount([FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            try
            {
                // The count is returned as the Result of a successful response.
                var result = await dataMonitoringService.GetDataMonitoringCount(session);
                return Json(new DataMonitoringResponse { Success = true, Result = result });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 批量更新数据监控启用状态
        /// </summary>
        /// <param name="model">DataMonitoringStatusRequestModel</param>
        [HttpPut("status")]
        public async Task<IActionResult> BatchUpdateEnabledStatus([FromBody]DataMonitoringStatusRequestModel model, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            try
            {
                // One flag chooses the branch: true enables every listed id, false disables them,
                // with false passed as the third argument to DisableDataMonitoring.
                if (model.Enabled)
                {
                    await dataMonitoringService.EnableDataMonitoring(session, model.IdList);
                }
                else
                {
                    await dataMonitoringService.DisableDataMonitoring(session, model.IdList, false);
                }
                return Json(new DataMonitoringResponse { Success = true });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="id">string</param>
        /// <param name="newName">string</param>
        [HttpPut("rename/{id?}")]
        public async Task<IActionResult> Rename(string id, [FromBody] string newName, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            // 名称检验
            if (string.IsNullOrEmpty(newName))
            {
                // Only null or empty names are rejected here, so a name of spaces reaches the
                // uniqueness check.
                return Json(BuildResultOnException(DataMonitoringException.BuildInvalidParameterException()));
            }

            // The uniqueness check is case-insensitive and excludes this id, the same as on edit.
            var dm = await session.AsAsync(session.Query<DataMonitoring.Models.DataMonitoring>().Where(d => d.Id != id && d.Value.Name.ToLower() == newName.ToLower())).AnyAsync();
            if (dm)
            {
                var nameDict = new Dictionary<string, string> { { "name", newName } };
                return Json(BuildResultOnException(DataMonitoringException.BuildDuplicateNameFound(nameDict)));
            }
            try
            {
                await dataMonitoringService.Rename(session, id, newName);
                return Json(new DataMonitoringResponse { Success = true });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// 修改备注
        /// </summary>
        /// <param name="id">string</param>
        /// <param name="newDescription">string</param>
        [HttpPut("description/{id?}")]
        public async Task<IActionResult> UpdateDescription(string id, [FromBody] string newDescription, [FromServices] IStorageSession session, [FromServices] IDataMonitoringService dataMonitoringService)
        {
            try
            {
                // The description is not checked, so null or empty text reaches the service
                // unchanged.
                await dataMonitoringService.UpdateDescription(session, id, newDescription);
                return Json(new DataMonitoringResponse { Success = true });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(ex));
            }
        }

        /// <summary>
        /// Fetches the id as a generic Document, and the result is true only when the session
        /// returns a non-null envelope.
        /// </summary>
        private async Task<bool> ValidateDashboardPermission(IStorageSession session, string dashboardId)
        {
            var dashboardEnvelope = await session.FetchAsync<Document>(dashboardId);
            var isPermissionPass = dashboardEnvelope != null;
            return isPermissionPass;
        }

        /// <summary>
        /// Turns any exception into a DataMonitoringException so every failure carries a numeric
        /// error code, then flattens its Data into strings for the response.
        /// </summary>
        private DataMonitoringResponse BuildResultOnException(Exception capturedException)
        {
            DataMonitoringException dme;
            if (capturedException is DataMonitoringException)
            {
                dme = capturedException as DataMonitoringException;
            }
            else if (capturedException.GetType().Name == "DataProviderServiceException")
            {
                // Data provider exceptions are recognised by type name and must carry an
                // "_errCode" entry whose text parses as an int. That code is reused, with the
                // original exception as the inner one.
                var errCode = int.Parse(capturedException.Data["_errCode"].ToString());
                dme = new DataMonitoringException(errCode, capturedException);
            }
            else if (capturedException is IntegrityValidationException ive)
            {
                // Integrity validation and storage exceptions keep their own error codes.
                dme = new DataMonitoringException(ive.ErrorCode, ive);
            }
            else if (capturedException is StorageException se)
            {
                dme = new DataMonitoringException(se.ErrorCode, se);
            }
            else
            {
                // Any other exception falls back to code 540000, with its message under "exmsg"
                // and no inner exception.
                dme = new DataMonitoringException(540000, new Dictionary<string, string>
                {
                    {"exmsg", capturedException.Message }
                }, null);
            }

            // Keys become strings and values are converted with ToString, and null values stay
            // null; for example, Data holding name = Sales yields {"name": "Sales"}.
            var errorData = dme.Data.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => dme.Data[k]?.ToString());
            return new DataMonitoringResponse
            {
                Success = false,
                ErrorCode = dme.ErrorCode,
                ErrorDataDict = errorData,
                InnerError = (InnerError)dme.InnerException
            };
        }
    }
}
