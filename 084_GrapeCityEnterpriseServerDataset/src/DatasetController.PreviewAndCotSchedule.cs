/*
 * Serves HTTP endpoints that preview data from a data source, pass identity server property
 * lookups through, return SQL function help, and start or cancel cot tasks for a dataset. The
 * three preview actions each load the data source document from the storage session and build
 * their query input in their own way. Each then calls a dataset manager method that returns a
 * result plus a cleanup value, and hands both to GetPreviewData with the action context and the
 * JSON executor. The refresh action checks permission, the cached dataset and its Indexed flag. It
 * then runs one worker task per tenant in parallel, or a single task, and waits for each to end
 * before reporting success or errors.
 */
using Grapecity.Enterprise.Server.Dataset.Services;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Utils;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Data.DatasetManager;
using static GrapeCity.Enterprise.Data.DatasetManager.DatasetModelValidators;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using Sturity = Grapecity.Enterprise.Server.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using GrapeCity.Enterprise.Data.Abstraction;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Grapecity.Enterprise.Server.Storage;
using System.Web;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Server.Services;
using CorrelationId.Abstractions;
using GrapeCity.DataModel.RelationalProvider;
using Newtonsoft.Json.Converters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Data.Common;
using Newtonsoft.Json.Serialization;
using System.Collections.Concurrent;
using GrapeCity.Enterprise.Data.DataEngine;
using System.Diagnostics;
using GrapeCity.Enterprise.Data.Streaming.Host;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.SemanticModelDataProvider.Extensibility;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using Grapecity.Enterprise.Scheduler.Facade;
using System.Threading;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using daa = GrapeCity.Enterprise.Data.Abstraction;
using Microsoft.AspNetCore.Http.Features;
using Grapecity.Enterprise.Server.Dataset;
using Microsoft.Extensions.Primitives;
using System.Buffers;
using Belrovan.Data.DatasetManager;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {

        #region Public methods

        [HttpPost("customTablePreview")]
        public async Task<IActionResult> CustomTablePreview([FromBody] PreivewCustomTableViewModel viewModel,
            [FromServices] IStorageSession documentSession, [FromServices] IDatasetManager datasetManager,
             [FromServices] IActionContextAccessor actionContextAccessor, [FromServices] IActionResultExecutor<JsonResult> executor)
        {
            // Looks up the data source by ConnectId and reads its attachment, which supplies the
            // provider and connection string for the query.
            var datasourceEnv = await documentSession.GetDatasourceAsync(viewModel.ConnectId);
            var source = await documentSession.GetAttachmentContentAsync<Sturity.Document, DataSourceDocument>(datasourceEnv);
            var queryParameters = new List<DataSetQueryValue>();
            var sql = string.Empty;
            // Keyed by table name and filled only for stored-procedure queries, so a plain SQL
            // preview passes an empty dictionary to PreviewDataBySql.
            Dictionary<string, (string procedureSchema, string procedureName, List<CustomTableProcedureParameter> procedureParameters)> customTableProcedureParmetersDic = new Dictionary<string, (string procedureSchema, string procedureName, List<CustomTableProcedureParameter> procedureParameters)>();
            List<CustomTableProcedureParameter> customTableProcedureParmeters = new List<CustomTableProcedureParameter>();
            // For a stored procedure the text sent as SQL is just the procedure name, and
            // parameters come from the view model; otherwise parameter placeholders are parsed out
            // of the SQL command itself.
            if (viewModel.QueryType == QueryType.StoredProcedure)
            {
                sql = viewModel.ProcedureName;
                if (viewModel.ProcedureParameters != null && viewModel.ProcedureParameters.Any())
                {
                    // Copies each incoming parameter field by field, including whether it is an
                    // output result set; a null or empty list leaves the procedure with no
                    // parameters.
                    foreach (var param in viewModel.ProcedureParameters)
                    {
                        customTableProcedureParmeters.Add(new CustomTableProcedureParameter()
                        {
                            ParameterName = param.ParameterName,
                            ParameterType = param.ParameterType,
                            ParameterMode = param.ParameterMode,
                            ParameterPosition = param.ParameterPosition,
                            ParameterValueType = param.ParameterValueType,
                            ParameterDefaultValue = param.ParameterDefaultValue,
                            IsOutResultSet=param.IsOutResultSet
                        });
                    }
                }
                // The dictionary was created empty in this call, so this entry under TableName is
                // its only one.
                customTableProcedureParmetersDic.Add(viewModel.TableName, (viewModel.ProcedureSchema, viewModel.ProcedureName, customTableProcedureParmeters));
            }
            else
            {
                sql = viewModel.SqlCommand;
                //有查询参数，需要在自定义数据表中预览参数化的自定义表
                queryParameters = new SqlGenerator(datasetManager.LoggerFactory).ReadParametersInCustomSql(viewModel.SqlCommand);
            }

            // Turns the declared parameter map (name to data type) into DataSetQueryParameter
            // definitions so the values can be revised against them; a null Parameters map gives a
            // null list.
            var fakeDataSetQueryParameters = viewModel?.Parameters?.Select(p => new DataSetQueryParameter { Name = p.Key, DataType = p.Value }).ToList();
            // The revised values are materialized with ToList before being merged, so the
            // service's sequence is enumerated once.
            var revisedParameterValues = documentSession.Services
               .GetRequiredService<IOperativeDatasetService>()
               .ReviseParameterValues(User, viewModel.ParameterValues, fakeDataSetQueryParameters, null, true).ToList();
            // Merges three inputs: the placeholders parsed from SQL (empty for procedures), the
            // declared types and the revised values. The query type is passed along with them.
            var sqlParameteres = CombineParameterValue(queryParameters, viewModel.Parameters, revisedParameterValues, viewModel.QueryType);
            // The cleanup value is not run here; it travels with the result to GetPreviewData.
            var (result, cleanUp) = datasetManager.PreviewDataBySql(
                source.Provider,
                source.ConnectionString,
                viewModel.TableName,
                sql,
                viewModel.QueryType,
                viewModel.RowLimit,
                sqlParameteres,
                viewModel.DataSourceParameters, customTableProcedureParmetersDic);
            return await GetPreviewData(result, false, cleanUp, actionContextAccessor.ActionContext, executor);
        }

        [HttpPost("tablePreview")]
        public async Task<IActionResult> TablePreview([FromBody] PreviewTableViewModel viewModel,
            [FromServices] IStorageSession documentSession, [FromServices] IDatasetManager datasetManager,
             [FromServices] IActionContextAccessor actionContextAccessor, [FromServices] IActionResultExecutor<JsonResult> executor)
        {
            var datasourceEnv = await documentSession.GetDatasourceAsync(viewModel.DatasourceId);
            var source = await documentSession.GetAttachmentContentAsync<Sturity.Document, DataSourceDocument>(datasourceEnv);
            var schemaName = viewModel.SchemaName;
            var tableName = viewModel.TableName;
            // With no mapping configs the schema and table names from the request are used
            // unchanged.
            if (source.MappingConfigs != null)
            {
                // For example, schema "dbo" and table "Orders" give "dbo.Orders", while an empty
                // schema gives just "Orders".
                var tableFullName = string.IsNullOrEmpty(viewModel.SchemaName) ? viewModel.TableName : viewModel.SchemaName + "." + viewModel.TableName;
                // A config matches when its display name equals the full name, or its original
                // name does; an empty display name falls back to the original name. This lets a
                // table shown under a display name be queried by its original name.
                var currentMappingConfig = source.MappingConfigs?.Find(conf => (string.IsNullOrEmpty(conf.TableDisplayName) ? conf.TableOriginalName : conf.TableDisplayName).Equals(tableFullName) || conf.TableOriginalName.Equals(tableFullName));
                // Without a match the requested name itself is split. For example "sales.Orders"
                // gives schema "sales" and table "Orders", and a name without a dot gives schema
                // "" and the whole name as table; only the first two parts are used.
                var mappingInfos = currentMappingConfig == null ? tableFullName.Split('.') : currentMappingConfig.TableOriginalName.Split('.');
                schemaName = mappingInfos.Length > 1 ? mappingInfos[0] : "";
                tableName = mappingInfos.Length > 1 ? mappingInfos[1] : mappingInfos[0];
            }
            // The mapping configs are passed on with the connection details so the manager gets
            // the same table mapping.
            var dataSourceInfo = new DataSourceInfo
            {
                Id = viewModel.DatasourceId,
                Provider = source.Provider,
                Name = source.Name,
                ConnectionString = source.ConnectionString,
                MappingConfigs = source.MappingConfigs
            };
            var (result, cleanUp) = datasetManager.PreviewTableData(dataSourceInfo, schemaName, tableName, viewModel.RowLimit, viewModel.DataSourceParameters, null);
            return await GetPreviewData(result, false, cleanUp, actionContextAccessor.ActionContext, executor);
        }

        [HttpPost("preview")]
        public async Task<IActionResult> Preview([FromBody]PreviewDatasetViewModel viewModel,
            [FromServices] IExecuteSession documentSession, [FromServices] IDatasetManager datasetManager,
            [FromServices] IActionContextAccessor actionContextAccessor, [FromServices] IActionResultExecutor<JsonResult> executor, [FromServices] IDatasetModelValidatorFactory modelValidatorFactory)
        {
            //修正输入参数回dataset的问题
            viewModel.CorrectViewModel();
            var datasetViewModel = viewModel.DataSetDoc;
            var parameterValues = viewModel.Parameters;
            // Options come from the raw query string rather than the body: ignoreusercontext
            // defaults to true when absent, and bool.Parse accepts only true or false in any case.
            var queries = HttpUtility.ParseQueryString(Request.QueryString.Value);
            var tempDatasetDoc = datasetViewModel.ToDataModel();
            var ignoreUserContext = bool.Parse(queries.Get("ignoreusercontext") ?? "True");
            FennetixQueryParameter parameter;
            try
            {
                //预览的时候需要替换dataset的的displayName,因为在DB上的时候，显示名称替换成了唯一标识,为了预览的时候的查询及对数据的DisplayName的处理，需要替换回显示名称。
                parameter = await FennetixQueryParameterHelper.CreateQueryParameterAsync(User, documentSession, tempDatasetDoc, true, parameterValues, ignoreUserContext: ignoreUserContext);
                parameter.DatasetModelConverterWithDisplayName(true);
            }
            catch (ParameterFormatException ex)
            {
                // Copies the exception's Data entries into a string-keyed context so the error
                // result carries the details of the bad parameter.
                var context = new Dictionary<string, object>();
                foreach (var key in ex.Data.Keys)
                {
                    context.Add(key.ToString(), ex.Data[key]);
                }
                return new ErrorResult(ex.ErrorCode, ex.Message, context);
            }
            catch (EntityNotFoundException e)
            {
                // A missing entity is reported with its own error code and message and no context.
                return new ErrorResult(e.ErrorCode, e.Message);
            }
            // The validator runs three checks, covering field references, parameters and
            // incremental update settings.
            var validator = modelValidatorFactory.Build(ctx => ctx.AddValidationItem<CheckFieldReferencesValidator>()
                                                                  .AddValidationItem<CheckParametersValidator>()
                                                                  .AddValidationItem<CheckIncrementalUpdateDatasetValidator>());
            // Validation uses the temporary model together with the data sources that the query
            // parameter resolved.
            var validationResults = validator.Validate(new DatasetModelValidatorContext { DatasetDoc = tempDatasetDoc, DatasourceInfoList = parameter.DataSourceInfos.ToList() });
            // Warnings alone do not stop the preview; the first non-warning result in validator
            // order becomes the error response.
            if (validationResults.Any(r => !r.IsWarning))
            {
                var error = validationResults.First(r => !r.IsWarning);
                return new ErrorResult(error.ErrorCode, error.Message, error.Variables);
            }
            // The rowcount query value must be present and an integer, or Int32.Parse throws.
            var rowCount = Int32.Parse(queries.Get("rowcount"));
            var (result, cleanUp) = datasetManager.QueryData(parameter, rowCount);
            return await GetPreviewData(result, false, cleanUp, actionContextAccessor.ActionContext, executor);
        }

        [HttpGet("customizeProperties")]
        public async Task<IActionResult> GetCustomizePropertiesAsync([FromServices] IConfiguration config)
        {
           // IDENTSERVER_URL takes precedence over the IdentityServer:Url setting.
           var authorizeUrl = config["IDENTSERVER_URL"] ?? config["IdentityServer:Url"];
           // Only an Authorization value starting with "Bearer " is forwarded; without one an
           // empty header value is sent.
           var authHeader = this.HttpContext.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
           // A base URL with or without a trailing slash both end up with exactly one slash before
           // api/v1/users/available-context.
           var requestUri = new Uri(authorizeUrl.EndsWith("/") ? authorizeUrl + "api/v1/users/available-context" : authorizeUrl + "/api/v1/users/available-context");

           var request = new HttpRequestMessage {
                Method = HttpMethod.Get,
                RequestUri = requestUri,
                Headers = { { "Authorization", authHeader ?? "" } }
              
            };
            // The response body is read as text and returned through Ok as it came back.
            var ResponseMsg = await _httpClient.SendAsync(request);
            string responseMsgBody = await ResponseMsg.Content.ReadAsStringAsync();
            return Ok(responseMsgBody);
        }

        [HttpGet("organizationProperties")]
        public async Task<IActionResult> GetOrganizationPropertiesAsync([FromServices] IConfiguration config)
        {
            var authorizeUrl = config["IDENTSERVER_URL"] ?? config["IdentityServer:Url"];
            var authHeader = this.HttpContext.Request.Headers["Authorization"]
                                                            .FirstOrDefault(h => h.StartsWith("Bearer "));     
            // TrimEnd strips every trailing slash, so a base ending in one or more slashes still
            // joins with a single slash.
            var requestUri = new Uri(authorizeUrl.TrimEnd('/') + "/api/v1/organizations/props?includeBuiltInProps=true");

            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = requestUri,
                Headers = { { "Authorization", authHeader ?? "" } }

            };
            var ResponseMsg = await _httpClient.SendAsync(request);
            string responseMsgBody = await ResponseMsg.Content.ReadAsStringAsync();
            return Ok(responseMsgBody);
        }

        /// <summary>
        /// Gets the SQL functions description for prompt message.
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        [HttpGet("functionDescription")]
        public IActionResult FunctionDescription(string culture)
        {
            return Json(FunctionResourceLoader.GetFunctionConfig(culture));
        }

        [HttpGet("sqlFucntions")]
        public IActionResult SqlFucntions(string culture)
        {
            // Same loader as the function description, but returns the SQL function config for the
            // requested culture.
            return Json(FunctionResourceLoader.GetSqlFunctionConfig(culture));
        }

        [HttpPost("/api/cot/cancel")]
        public async Task<IActionResult> CancelRefreshCotTask([FromBody] string taskId,[FromServices] IScheduleService scheduleService)
        {
            // Ok is returned whether or not CancelTask throws; the request abort token lets
            // cancellation stop if the client disconnects.
            try
            {
                await scheduleService.CancelTask(taskId, HttpContext.RequestAborted);
            }
            catch
            {
            }
            return Ok();
        }


        [HttpPost("refreshCotSchedule/{documentId}")]
        public async Task<IActionResult> RefreshCotForSchedulerAsync(string documentId, [FromServices] IStorageSessionFactory sessionFactory,
            [FromServices] IAuditLogService auditLogService, [FromServices] ICorrelationContextAccessor correlationContextAccessor,
            [FromServices] IServiceProvider services, [FromServices] IDatasetTaskManager taskMgr, [FromServices] ITenantService tenantService, [FromServices] IScheduleService scheduleService, [FromQuery] bool overwrite)
        {
            // Each failed precondition returns a JSON body with its own numeric errorCode instead
            // of an HTTP error status.
            if (string.IsNullOrEmpty(documentId))
            {
                //"417001", "datasetschedule.cotTask.datasetId.empty"
                return Json(new { errorCode = 417001 });
            }
           
            // The session runs as the local admin, and the FullControl check is made for that
            // session.
            var session = sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);

            if (!await session.HasPermissionsAsync<Document>(documentId, GrapeCity.Enterprise.Storage.Facade.Operations.FullControl))
            {
                //"417002", "datasetschedule.cotTask.noPermisson.toCotdataset"
                return Json(new { errorCode = 417002 });
            }

            // Reads the dataset by its "DocId" key; a missing entry and a dataset that is not
            // Indexed each stop the refresh with their own code.
            var datasetExtEnv = await session.ReadCacheOrFetchAsync<Grapecity.Enterprise.Server.Dataset.Dataset>("DocId", documentId);
            if (datasetExtEnv == null)
            { //"417003", "datasetschedule.cotTask.catchEmpty"
                return Json(new { errorCode = 417003 });
            }
            if ( !datasetExtEnv.Value.Indexed)
            { //"417004", "datasetschedule.cotTask.CatchSwitch.off"
                return Json(new { errorCode = 417004 });
            }

            // The audit entry is written once, before any task starts, and the same audit value is
            // handed to every tenant's task.
            var docEnv = session.Get<Document>(documentId);
            var audit = SaveRefreshAuditLog(correlationContextAccessor, documentId, docEnv, null, auditLogService);

            if (datasetExtEnv.Value.IsMultiTenant)
            {
                // Tenants are fetched first, then the run stops with 417005 when the worker check
                // fails, before any task is queued.
                var taskTenants = await tenantService.GetTenantsAsync();
                //在其他app上cot时，检查app上的cot是否有空闲cot worker
                if (!await HasCotWorkerAsync(scheduleService))
                {
                    return Json(new { errorCode = 417005 });
                }
                // Each task yields (tenant name, error key, message); a null error key means that
                // tenant succeeded.
                var tasks = new List<Task<(string, string, string)>>();
                foreach (var taskTenant in taskTenants)
                {
                    // Task.Run starts every tenant at once; each waits for its own cot task with
                    // no cancellation token, so the request lasts until the slowest tenant ends.
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {
                            var taskInfo = await taskMgr.RunCotTaskInWorkerAsync(services, session.CurrentUser, documentId, audit, true, taskTenant, overwrite);
                            await taskMgr.WaitAsync(taskInfo.TaskId, CancellationToken.None);
                            // A Finished status gives a null error key; any other status uses the
                            // task's ErrorMessageKey, or 417006 when that key is empty.
                            if (taskInfo.Status == DatasetTaskStatus.Finished)
                            {
                                return (taskTenant.Name, null, taskInfo.ExceptionFullMessage);
                            }
                            else
                            {
                                return (taskTenant.Name, string.IsNullOrEmpty(taskInfo.ErrorMessageKey) ? "417006" : taskInfo.ErrorMessageKey, taskInfo.ExceptionFullMessage);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions are caught inside each task so WhenAll never faults and
                            // every tenant reports a row.
                            return (taskTenant.Name, "417006", ex.ToString());
                        }
                    }));
                }
                // After WhenAll each Result is complete, so reading t.Result below does not block.
                await Task.WhenAll(tasks);
                //任意一个出错
                if (tasks.Any(t => t.Result.Item2 != null))
                {
                    var errorList = tasks.Where(t => t.Result.Item2 != null).Select(t => new
                    { errorKey = t.Result.Item2, tenantName = t.Result.Item1, errorMessage = t.Result.Item3 }).ToList();
                    return Json(new { data = errorList });
                }
                else
                {
                    return Json(new { success = true });
                }
            }
            else
            {
                //数据请求
                try
                {
                    // The single-tenant path passes no tenant, and its errors are returned as
                    // top-level errorKey and errorMessage rather than a data list.
                    var taskInfo = await taskMgr.RunCotTaskInWorkerAsync(services, session.CurrentUser, documentId, audit, true, null, overwrite);
                    await taskMgr.WaitAsync(taskInfo.TaskId, CancellationToken.None);
                    if (taskInfo.Status == DatasetTaskStatus.Finished)
                    {
                        return Json(new { success = true });
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(taskInfo.ErrorMessageKey))
                        {
                            return Json(new { errorKey = taskInfo.ErrorMessageKey, errorMessage = taskInfo.ExceptionFullMessage });
                        }
                        else
                        {
                            return Json(new { errorKey = "417006", errorMessage = taskInfo.ExceptionFullMessage });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception from starting or waiting on the task is reported with 417006
                    // and the exception's full text.
                    return Json(new { errorKey = "417006", errorMessage = ex.ToString()});
                }
            }          
        }

        #endregion
    }
}
