/*
 * Serves the data source designer and its helper endpoints: it renders the designer page, returns
 * embedded images, parses uploaded CSV mapping files, lists databases, and reports column schemas,
 * expression types and data previews for stored or ad-hoc connections. Most schema actions follow
 * one path. They load the data source document through the storage session, read its attachment
 * for the provider name and connection string, and run a query through PreviewDataBySql. They then
 * turn the returned columns into ColumnViewModel items and release the cleanup handle that came
 * with the result. Failures come back in three ways: as ErrorResult responses, as anonymous error
 * objects inside an OK body, or as a GcException thrown to outer handling. The injected storage
 * session is shared by every action of one request.
 */
#nullable disable


using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Dataset.Services;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using static GrapeCity.Enterprise.Data.DatasetManager.DatasetModelValidators;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Helper;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.Hosting;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// 数据源服务
    /// </summary>
    [Route("/api/datasource")]
    public class DataSourceController : NoCacheControllerBase<DataSourceController>
    {
        /// <summary>
        /// Storage session from the constructor; actions without their own injected session use it
        /// to load data source documents and attachments, and Download also uses it to read the
        /// current user.
        /// </summary>
        private readonly IStorageSession _docSession;

        /// <summary>
        /// 构造方法
        /// </summary>
        public DataSourceController(IStorageSession docSession, IConfiguration configuration, Grapecity.Enterprise.Server.Services.IHttpLoopback2 httpLoopback2)
            : base(configuration, httpLoopback2)
        {
            _docSession = docSession;
        }

        /// <summary>
        /// Only users in the create role reach this; an empty id is handed to the designer setup,
        /// so the page opens without an existing document.
        /// </summary>
        [Authorize(Roles = "create-data-source")]
        [HttpGet("/datasources/create")]
        public async Task<IActionResult> Create(
            [FromServices] Microsoft.Extensions.Hosting.IHostEnvironment env,
            [FromServices] IConfiguration config,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices] ICustomThemeService themeService)
        {
            SetDesignerInitData(string.Empty, env, config, themeService, supportLanguageService);
            return View("Views/DataSource/Index.cshtml");
        }

        /// <summary>
        /// 打开数据源设计器
        /// </summary>
        /// <param name="id">数据源Id</param>
        /// <returns></returns>
        [HttpGet("/datasources/edit/{id?}")]
        public async Task<IActionResult> Index(
            string id,
            [FromServices] IStorageSession documentSession,
            [FromServices] Microsoft.Extensions.Hosting.IHostEnvironment env,
            [FromServices] IConfiguration config,
            [FromServices] ILogger<DataSourceController> logger,
            [FromServices] ISupportLanguageService supportLanguageService,
            [FromServices] ICustomThemeService themeService)
        {
            // All failures end on the same error page. A missing document is redirected at once,
            // other exceptions are logged first, and a user without Update permission falls
            // through to the final redirect without a log entry.
            try
            {
                if (await documentSession.HasPermissionsAsync<Grapecity.Enterprise.Server.Storage.Document>(id, Operations.Update))
                {
                    SetDesignerInitData(id, env, config, themeService, supportLanguageService);
                    return View();
                }
            }
            catch (EntityNotFoundException)
            {
                return this.Redirect("/error/?errorid=common_10003&hidebackbtn=true");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Set data source designer init data failed.");
            }
            return this.Redirect("/error/?errorid=common_10003&hidebackbtn=true");
        }

        /// <summary>
        /// The image is cached by any cache for Int32.MaxValue seconds, so a changed image under
        /// the same name is not picked up by clients that already hold it.
        /// </summary>
        [ResponseCache(Location = ResponseCacheLocation.Any, Duration = Int32.MaxValue)]
        [HttpGet("image/{filename}")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public IActionResult GetImageFile(string filename)
        {
            // An empty name is rejected before the loader is asked for the image.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }

            var file = ImageResourceLoaer.GetImage(filename);
            return File(file, "image/*", filename);
        }

        [HttpGet("edition")]
        public IActionResult GetEdition(
            [FromServices] IConfiguration config)
        {
            return Json(new { edition = GetProductEdition(config) });
        }

        /// <summary>
        /// Reads the first uploaded form file as plain comma-separated lines into a four-column
        /// table; the first line must be the header and is validated against the edition's template
        /// before it is dropped.
        /// </summary>
        [HttpPost("mappingData")]
        [ProducesResponseType(typeof(DataTable), 200)]
        public IActionResult GenerateMappingData(string edition)
        {
            // Lowercased so the template lookup gets one spelling; a missing edition stays null.
            string tmpEdition = edition?.ToLower();

            var result = Request.Form.Files[0].OpenReadStream();
            var mappingInfoTable = new DataTable { TableName = "mappingConfigTable" };
            mappingInfoTable.Columns.Add("TableOriginalName", typeof(string));
            mappingInfoTable.Columns.Add("TableDisplayName", typeof(string));
            mappingInfoTable.Columns.Add("FieldOriginalName", typeof(string));
            mappingInfoTable.Columns.Add("FieldDisplayName", typeof(string));

            using (StreamReader sr = new StreamReader(result))
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine();
                    // The split is a plain comma split with no quoting, so a field holding a
                    // comma, or a blank line, gives a count other than four and fails the whole
                    // upload.
                    var lineFields = line.Split(',');
                    //文件内没有表头的话，也报错
                    if (lineFields.Length != mappingInfoTable.Columns.Count)
                    {
                        return new Utils.ErrorResult(Utils.DatasetPluginErrors.MappingConfigInvalidDatasetError());
                    }
                    mappingInfoTable.Rows.Add(lineFields);
                }
            }
            // Validation needs the header still in the table, so it runs before the header row is
            // removed.
            var error = MappingTableValidation(mappingInfoTable, tmpEdition);
            if (error != null) return error;
            // Drops the header row. For an upload of one header line plus two mapping lines, the
            // result has two rows. CopyToDataTable would throw on an empty sequence, but
            // validation has already rejected files without data rows.
            var resultTable = mappingInfoTable.AsEnumerable().Skip(1).CopyToDataTable();
            return Ok(resultTable);

        }


        /// <summary>
        /// 获取所有数据源的表
        /// </summary>
        /// <returns></returns>
        [HttpGet("schemas")]
        public async Task<IActionResult> GenerateSchemas([FromServices] IProviderManager providerMgr)
        {
            // The ids come from the raw query string as one comma-separated value; a request
            // without ids fails on the Split call.
            var ids = HttpUtility.ParseQueryString(Request.QueryString.Value)["ids"].Split(',');
            var schemas = new List<DataSourceSchemaViewModel>();

            // Documents are loaded one after another, and the schema list keeps the order of the
            // ids.
            foreach (var item in ids)
            {
                var doc = await _docSession.GetDatasourceAsync(item);
                var attachment = await _docSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(doc);
                DataSourceSchemaViewModel dscSchemaViewModel = new DataSourceSchemaViewModel(providerMgr, doc.RefId, doc.Value.Title, attachment.Provider, attachment.ConnectionString, false, attachment.MappingConfigs);
                schemas.Add(dscSchemaViewModel);
            }

            return Json(new { result = schemas });
        }

        /// <summary>
        /// 获取Tables列表的Schemas信息（物理表获取结构Schema和自定义SQL表获取结构Schema）
        /// </summary>
        /// <param name="tables"></param>
        /// <param name="providerMgr"></param>
        /// <returns></returns>
        [HttpPost("tableCollectionSchema")]
        [ProducesResponseType(typeof(IDictionary<string, object>), 200)]
        public async Task<IActionResult> GenerateTablesSchemas(
            [FromBody] List<TableSchemaQueryViewModel> tables,
            [FromServices] IProviderManager providerMgr,
            [FromServices] IOperativeDataSourceService datasourceSvc)
        {
            // Results are keyed by each table's FullName, so two requested tables with the same
            // FullName make Add throw and fail the whole request.
            Dictionary<string, object> tableCollectionSchemas = new Dictionary<string, object>();
            foreach (TableSchemaQueryViewModel table in tables)
            {
                IEnumerable<ColumnViewModel> colSchemas = await datasourceSvc.GetTableSchemasAsync(_docSession, providerMgr, table.DataSourceId, table.Schema, table.TableName, table.Type);
                if (colSchemas != null)
                {
                    tableCollectionSchemas.Add(table.FullName, colSchemas);
                }
                else
                {
                    // A table with no column schema still gets an entry, with the string "Empty"
                    // in place of a column list, so the client sees every requested key.
                    tableCollectionSchemas.Add(table.FullName, "Empty");
                }
            }
            return Json(tableCollectionSchemas);
        }



        [HttpGet("tableSchema")]
        [ProducesResponseType(typeof(IEnumerable<ColumnViewModel>), 200)]
        public async Task<IActionResult> GenerateTableSchemas([FromServices] IProviderManager providerMgr, [FromServices] IOperativeDataSourceService datasourceSvc)
        {
            // All four values are read from the query string; a missing one arrives as null and is
            // passed on unchanged to the service.
            var query = HttpUtility.ParseQueryString(Request.QueryString.Value);
            var datasourceId = query.Get("datasourceId");
            var schema = query.Get("schema");
            var tablename = query.Get("tablename");
            var type = query.Get("type");
            var colSchemas = await datasourceSvc.GetTableSchemasAsync(_docSession, providerMgr, datasourceId, schema, tablename, type);
            // When the service finds no schema, the action returns null instead of a JSON body.
            return colSchemas == null ? null : Json(colSchemas);

        }

        [HttpPost("schemas/sqltable")]
        public async Task<IActionResult> GenerateSqlTabelSchemas([FromBody] CustomSqlTablesSchemaViewModel model, [FromServices] IProviderManager providerMgr, [FromServices] IDatasetManager datasetManager, [FromServices] IOperativeDataSourceService datasourceSvc)
        {
            // Previews every custom SQL table of the request. It collects each table's columns
            // under its custom name, and a failing table does not stop the loop.
            var schemas = new Dictionary<string, List<ColumnViewModel>>();
            var tables = model.Tables;
            var dataModelTables = tables.ToDataModel();
            object error = null;
            var datasetQueryParameters = model.Parameters?.Select(p => new DataSetQueryParameter()
            {
                Name = p.Name,
                ParameterValue = p.ParameterValue,
                IsMultivalue = p.Multivalue,
                ParameterDefaultValue = p.ParameterDefaultValue,
                DataType = p.DataType,
                ParameterType = p.ParameterType
            }).ToList();
            var runtimeParameters = ConvertQueryParameterViewModelToDatasetParameterValue(model.Parameters);
            // Fake parameter values stand in for real ones so that parameterized SQL can run
            // during schema discovery; each tuple's first item is the parameter identifier.
            var parameters = datasourceSvc.GenerateFakeParameterValue(model.Parameters);
            foreach (var table in dataModelTables)
            {
                var doc = await _docSession.GetDatasourceAsync(table.DataSourceId);
                var attachment = await _docSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(doc);

                var sql = table.SqlCommand;
                // For text queries, only the parameters that the SQL actually references are
                // passed, in the order they appear. For example, SQL using @a and @b with fake
                // values only for a gives a list whose second entry is the default tuple. Other
                // query types get the full fake list.
                var queryParameters = new SqlGenerator(providerMgr.LoggerFactory).ReadParametersInCustomSql(table.SqlCommand);
                var matchedParameters = table.QueryType == QueryType.Text
                       ? queryParameters.Select(s => parameters.FirstOrDefault(v => SqlGeneratorConstants.IdentifierComparer.Equals(v.Item1, s.ParameterIdentifier))).ToList()
                       : parameters;
                var procedureParameters = table.ProcedureParameters.Parameters.ToList();
               
                // The dictionary holds one entry, keyed by the table's custom name, with the
                // procedure schema, procedure name and parameter list; the preview uses it when
                // the table is a procedure call.
                var procedureParametersDic = new Dictionary<string, (string procedureSchema, string procedureName, List<CustomTableProcedureParameter> customTableProcedureParameters)> ();
                procedureParametersDic.Add(table.CustomName,(table.ProcedureSchema, table.ProcedureName, procedureParameters));
             

                try
                {
                    // Provider names are compared ignoring case; these providers need their rows
                    // read before their schema can be trusted.
                    bool needRowValidation = attachment.Provider.Equals("Json", StringComparison.InvariantCultureIgnoreCase) ||
                        attachment.Provider.Equals("Excel", StringComparison.InvariantCultureIgnoreCase) ||
                        attachment.Provider.Equals("Csv", StringComparison.InvariantCultureIgnoreCase) ||
                        attachment.Provider.Equals("Xml", StringComparison.InvariantCultureIgnoreCase) ||
                        attachment.Provider.Equals("OData", StringComparison.InvariantCultureIgnoreCase) ||
                        attachment.Provider.Equals("MongoDB", StringComparison.InvariantCultureIgnoreCase);

                    // These providers ask the preview for one row and all others pass 0; the row
                    // read below depends on that row being requested.
                    int dynamicRowLimit = needRowValidation ? 1 : 0;


                    var (resultSchema, resourceCleanUp) = datasetManager.PreviewDataBySql(attachment.Provider, attachment.ConnectionString, table.CustomName, sql, table.QueryType, dynamicRowLimit, matchedParameters, datasourceParameters: null, procedureParametersDic: procedureParametersDic);
                    var colList = new List<ColumnViewModel>();
                    var columns = resultSchema.GetColumns();

                    // Column names are grouped ignoring case, so "Id" and "ID" in one result count
                    // as a duplicate. The first such group raises ResultDataDuplicateColumn with
                    // its name, and the catch below turns it into the table's error.
                    var duplicatedColumn = columns.GroupBy(s => s.Item1, StringComparer.InvariantCultureIgnoreCase).FirstOrDefault(s => s.Count() > 1);
                    if (duplicatedColumn != null)
                    {
                        throw new GcException(GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.ResultDataDuplicateColumn).AddInfo("ColumnName", duplicatedColumn.Key);
                    }



                    if (needRowValidation)
                    {
                        // The empty loops enumerate every value only to make the provider read the
                        // data, so read errors are raised here inside the try rather than later.
                        var data = resultSchema.GetRows();
                        // 触发数据读取
                        foreach (var row in data)
                        {
                            foreach (var val in row)
                            {

                            }
                        }
                    }


                    foreach (var (ColumnName, DataType) in columns)
                    {
                        colList.Add(new ColumnViewModel { DataType = DataType.Name, Name = ColumnName });
                    }
                    // A second table with the same custom name makes Add throw; the general catch
                    // below reports that as a failed SQL table.
                    schemas.Add(table.CustomName, colList);
                    resourceCleanUp.Release();
                }
                catch (GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcException gcEx)
                {
                    gcEx.AddInfo("Provider", attachment.Provider);
                    error = BuildErrorResult(gcEx);
                }
                catch (Exception ex)
                {
                    error = BuildErrorResult(new GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcException(
                        GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.SqlTableResultFailed, ex)
                        .AddInfo("PrimitiveSQLError", $"[{attachment.Provider}]: {ex.Message}"));
                }
            }

            // Schemas and error always return together in an OK response; the client has to check
            // error itself.
            return Ok(new { result = new { schemas, error } });
        }

        /// <summary>
        /// 获取数据库列表
        /// </summary>
        /// <param name="model">获取数据库列表的请求参数</param>
        /// <param name="providerMgr"></param>
        /// <returns></returns>
        [HttpPost("databases")]
        public async Task<IActionResult> GetDatabases([FromBody] GetDatabasesRequestModel model, [FromServices] IProviderManager providerMgr)
        {
            // The connection work runs on a pool thread, and the tuple reports three outcomes. A
            // connection supporting IGetDatabases gives the list with a null error, any exception
            // gives a null list with the exception, and a connection without that interface gives
            // two nulls. The connection is closed in every case.
            var task = Task.Run<(string[], Exception)>(() =>
            {
                IDbConnection connection = null;
                try
                {
                    connection = providerMgr.CreateConnection(model.Provider, model.ConnectionString).Item1;
                    if (connection is IGetDatabases getDatabase)
                    {
                        var databases = getDatabase.GetDatabases();
                        return (databases, null);
                    }
                }
                catch (Exception ex)
                {
                    return (null, ex);
                }
                finally
                {
                    connection?.Close();
                }

                return (null, null);
            });
            // Waits for whichever finishes first, the lookup or a 45 second delay. The lookup is
            // not cancelled, so on timeout it keeps running on its own thread until the connection
            // gives up.
            var waitTask = Task.Delay(TimeSpan.FromSeconds(45));
            await Task.WhenAny(task, waitTask);

            if (task.IsCompleted)
            {
                // A completed task with no exception returns its list, which is null when the
                // connection lacked IGetDatabases.
                if (task.Result.Item2 == null)
                {
                    return Json(new { databases = task.Result.Item1 });
                }
                else
                {
                    return new Utils.ErrorResult(10026, "Get database list failed. The server is not found or is not accessible. Please verify your settings and make sure the server allows remote connections. If connection still failed, please input the database/service name manually.", null);
                }
            }
            else
            {
                // The task was still running when the delay ended; this timeout case uses its own
                // error code and text.
                return new Utils.ErrorResult(10025, "Get databases failed. The server is not found or is not accessible. Please verify your settings and make sure the server allows remote connections.", null);
            }

        }

        [HttpGet("download/{id}")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public async Task<ActionResult> Download(
            string id,
            [FromServices] IProviderManager providerManager,
            [FromServices] IDatasetManager datasetManager,
            [FromServices] IAuditLogService auditLogService,
            [FromServices] ICorrelationContextAccessor correlationContextAccessor)
        {
            try
            {
                // ConfigureAwait(false) is used on every await in this action.
                var document = await _docSession.GetDatasourceAsync(id).ConfigureAwait(false);
                if (document == null)
                {
                    return NotFound(new { message = $"Document with id <{id}> was not found!" });
                }

                // Only a super user or the user who created the document may download it; everyone
                // else gets 403.
                if (!_docSession.CurrentUser.IsSuperUser() && _docSession.CurrentUser.Key != document.CreatedBy)
                {
                    return new ForbidResult();
                }

                var attachment = await _docSession.GetAttachmentContentAsync(document).ConfigureAwait(false);
                // The download artifacts are written as text into a memory stream, flushed and
                // rewound to position 0, so the file result streams them from the start.
                var updateAttachment = new MemoryStream();
                var writer = new StreamWriter(updateAttachment);
                writer.Write(await DownloadHelper.GetDataSourceDownloadArtifactsAsync(_docSession, providerManager, attachment).ConfigureAwait(false));
                await writer.FlushAsync().ConfigureAwait(false);
                updateAttachment.Position = 0;
                // The file result reads the stream after the action returns, so the attachment,
                // the memory stream and the writer are disposed only when the response is
                // finished; disposing them here would end the download early.
                Response.RegisterForDispose(attachment);
                Response.RegisterForDispose(updateAttachment);
                Response.RegisterForDispose(writer);

                // Audit logging runs in its own try with an empty catch, so a logging failure
                // never stops the file from being sent.
                try
                {
                    var requestID = correlationContextAccessor.CorrelationContext.CorrelationId;
                    var serverIP = this.HttpContext.Connection.LocalIpAddress.ToString();
                    var userInfo = this.HttpContext.User;
                    // Client IP, device and source are read from custom request headers; a missing
                    // header leaves an empty value in the log entry.
                    Request.Headers.TryGetValue("RemoteIpAddress", out var clientIP);
                    Request.Headers.TryGetValue("RequestDevice", out var requestDevice);
                    Request.Headers.TryGetValue("RequestSource", out var requestSource);

                    RequestInfo requestInfo = new RequestInfo()
                    {
                        RequestID = requestID,
                        ActionType = "Download",
                        RequestDevice = requestDevice,
                        RequestSource = requestSource,
                        DocumentId = document.RefId,
                        DocumentName = document.Value.Title,
                        DocumentType = document.Value.DocumentType,
                        DocumentVersion = document.Version.ToString(),
                        ClientIP = clientIP,
                        ServerIP = serverIP,
                        Link = Request.Path.Value,
                        Description = "Document downloaded successfully",
                    };

                    auditLogService.AddRequestLog(requestInfo, userInfo);
                }
                catch
                {
                }

                // The file name falls back to the id when there is no title, and a leading dot on
                // the extension is removed. For example, title "Sales" with extension ".abc" gives
                // "Sales.abc", and an empty extension gives "Sales.".
                var fileName = document.Value?.Title ?? id;
                var ext = document.Value?.FileExt ?? string.Empty;
                return File(updateAttachment, "application/octet-stream", fileName + "." + ext.TrimStart('.'));
            }
            catch (Exception err)
            {
                return BadRequest(new { message = err.Message, detail = err.ToString() });
            }
        }

        /// <summary>
        /// Checks a column expression by running "select &lt;expression&gt; from &lt;table&gt;"
        /// against the data source and returning the result columns; the rows are read to force the
        /// expression to execute.
        /// </summary>
        [HttpPost("validateSqlExpression")]
        [ProducesResponseType(typeof(IDictionary<string, IEnumerable<ColumnViewModel>>), 200)]
        public async Task<IActionResult> validateSqlExpression(
            [FromServices] IStorageSession documentSession,
            [FromServices] IDatasetManager datasetManager,
            [FromBody] ValidateSqlExpressionViewModel model,
            [FromServices] IProviderManager providerMgr,
            [FromServices] IOperativeDataSourceService datasourceSvc
            )
        {
            var schemas = new Dictionary<string, List<ColumnViewModel>>();

            var source = await documentSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(model.DatasourceId);

            var quotedTableName = string.Empty;

            var schemaName = model.SelectedTableSchema;
            var tableName = model.SelectedTableName;
            // With mapping configs, the selected name may be a display name, so it is resolved
            // back to the original name. For example, with a config whose display name is "Sales"
            // and original name "dbo.Orders", selecting "Sales" gives schema "dbo" and table
            // "Orders". With no matching config, the selected name is split itself, and only the
            // first two dot-separated parts are used.
            if (source.MappingConfigs != null)
            {
                var tableFullName = string.IsNullOrEmpty(model.SelectedTableSchema) ? model.SelectedTableName : model.SelectedTableSchema + "." + model.SelectedTableName;
                var currentMappingConfig = source.MappingConfigs?.Find(conf => (string.IsNullOrEmpty(conf.TableDisplayName) ? conf.TableOriginalName : conf.TableDisplayName).Equals(tableFullName) || conf.TableOriginalName.Equals(tableFullName));
                var mappingInfos = currentMappingConfig == null ? tableFullName.Split('.') : currentMappingConfig.TableOriginalName.Split('.');
                schemaName = mappingInfos.Length > 1 ? mappingInfos[0] : "";
                tableName = mappingInfos.Length > 1 ? mappingInfos[1] : mappingInfos[0];
            }

            // ODBC quoting needs a live connection, so one is created and closed around the call;
            // other providers quote without a connection.
            if (StringComparer.InvariantCultureIgnoreCase.Equals(source.Provider, "ODBC"))
            {
                DbConnection dbconn = null;
                try
                {
                    dbconn = providerMgr.CreateConnection(source.Provider, source.ConnectionString).Item1;
                    quotedTableName = datasetManager.ProviderManager.GetProviderInfo(source.Provider).FuncQuoteTableName(schemaName, tableName, dbconn);

                }
                finally
                {
                    dbconn?.Close();
                }
            }
            else
            {
                quotedTableName = datasetManager.ProviderManager.GetProviderInfo(source.Provider).FuncQuoteTableName(schemaName, tableName, null);
            }





            // The expression is inserted as given. For example, expression "Price * 2" on a quoted
            // table T gives "select Price * 2 from T".
            var sql = "select " + model.Expression + " from " + quotedTableName;
            var (result, cleanUp) = datasetManager.PreviewDataBySql(source.Provider, source.ConnectionString, null, sql, QueryType.Text, rowLimit: 0, parameters: datasourceSvc.GenerateFakeParameterValue(model.Parameters), datasourceParameters: null, procedureParametersDic: null);

            var colList = new List<ColumnViewModel>();
            var columns = result.GetColumns();

            foreach (var (ColumnName, DataType) in columns)
            {
                colList.Add(new ColumnViewModel { DataType = DataType.Name, Name = ColumnName });
            }
            // The result is keyed by the table name from the request, not by the resolved original
            // name.
            schemas.Add(model.SelectedTableName, colList);

            // Reading every row makes the provider execute the expression; any read failure
            // becomes InvalidSqlExpression, and the cleanup handle is released either way.
            try
            {
                var data = result.GetRows().ToList();
            }
            catch (Exception)
            {
                throw new GcException(GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.InvalidSqlExpression);
            }
            finally
            {
                cleanUp.Release();
            }

            return Ok(schemas);
        }

        /// <summary>
        /// Request body shared by the group-by and aggregation expression checks. Expression
        /// becomes the data field of a temporary field, UseCache becomes the dataset's Indexed
        /// flag, and CommandModel gives the tables and joins the SQL is built from.
        /// </summary>
        public class ChechGroupExpressionModel
        {
            /// <summary>
            /// 分组表达式
            /// </summary>
            public string Expression { get; set; }
            public bool UseCache { get; set; }
            public List<QueryParameterViewModel> Parameters { get; set; }
            /// <summary>
            /// sql查询模型
            /// </summary>
            public TableJoinQueryViewModel CommandModel { get; set; }
        }

        [HttpPost("sqlexpressionGroupBy")]
        [ProducesResponseType(typeof(ColumnViewModel), 200)]
        public async Task<IActionResult> GetGroupModeSqlExpressionInfo(
            string expression,
            [FromBody] ChechGroupExpressionModel model,
            [FromServices] IStorageSession documentSession,
            [FromServices] IDatasetManager datasetManager,
            [FromServices] IProviderManager providerMgr,
            [FromServices] IOperativeDataSourceService datasourceSvc,
            [FromServices] IDatasetModelValidatorFactory modelValidatorFactory)
        {
            // Wraps the expression in a single field named "tmp" that serves as both a field and a
            // group field, so the generated SQL groups by the expression.
            var field = new DataSetField()
            {
                FieldType = "GroupBySqlExpression",
                DataField = model?.Expression,
                Name = "tmp",
            };
            var commandModel = model.CommandModel.ToDataModel();

            var document = new DataSetDocument
            {
                Query = new DataSetQuery()
                {
                    CommandModel = commandModel,
                    QueryParameters = model.Parameters.ToDataModel(), //处理Model内的参数（主要是时间类型）
                },
                Fields = new List<DataSetField>()
                {
                    field
                },
                GroupFields = new List<DataSetField>()
                {
                    field
                },
                Indexed = model.UseCache
            };
            return await GetGroupModeSqlExpressionInternalAsync(document, model.Parameters, documentSession, datasetManager, providerMgr, datasourceSvc, modelValidatorFactory);
        }

        [HttpPost("sqlexpressionAggregation")]
        [ProducesResponseType(typeof(ColumnViewModel), 200)]
        public async Task<IActionResult> GetAggregationSqlExpressionInfo(
            string expression,
            [FromBody] ChechGroupExpressionModel model,
            [FromServices] IStorageSession documentSession,
            [FromServices] IDatasetManager datasetManager,
            [FromServices] IProviderManager providerMgr,
            [FromServices] IOperativeDataSourceService datasourceSvc,
            [FromServices] IDatasetModelValidatorFactory modelValidatorFactory)
        {
            // Same temporary field as the group-by check, but with no group fields, so the
            // expression is used as an aggregate over the whole query.
            var field = new DataSetField()
            {
                FieldType = "GroupBySqlExpression",
                DataField = model?.Expression,
                Name = "tmp",
            };
            var commandModel = model.CommandModel.ToDataModel();


            var document = new DataSetDocument
            {
                Query = new DataSetQuery()
                {
                    CommandModel = commandModel,
                    QueryParameters = model.Parameters.ToDataModel(), //处理Model内的参数（主要是时间类型）
                },
                Fields = new List<DataSetField>()
                {
                    field
                },
                Indexed = model.UseCache
            };
            return await GetGroupModeSqlExpressionInternalAsync(document, model.Parameters, documentSession, datasetManager, providerMgr, datasourceSvc, modelValidatorFactory);
        }

        /// <summary>
        /// Shared by both expression checks. It builds SQL for a one-field dataset, validates
        /// references and parameters, runs the query with fake parameter values, and returns the
        /// type of the first result column.
        /// </summary>
        private async Task<IActionResult> GetGroupModeSqlExpressionInternalAsync(DataSetDocument dataSetDocument,
            List<QueryParameterViewModel> parameters,
            IStorageSession documentSession,
            IDatasetManager datasetManager,
            IProviderManager providerMgr,
            IOperativeDataSourceService datasourceSvc,
            IDatasetModelValidatorFactory modelValidatorFactory)
        {
            // Only the first table's data source is loaded, and the generator and validator see
            // only that one source.
            string datasourceId = dataSetDocument.Query.CommandModel.FirstTable.DataSourceId;
            var source = await documentSession.GetAttachmentContentAsync<Grapecity.Enterprise.Server.Storage.Document, DataSourceDocument>(datasourceId);

            var datasourceInfoList = new List<DataSourceInfo>
            {
                new DataSourceInfo()
                {
                    ConnectionString = source.ConnectionString,
                    Id = datasourceId,
                    Name = source.Name,
                    Provider = source.Provider,
                    MappingConfigs = source.MappingConfigs
                }
            };
            var parameterModel = new FennetixQueryParameter() { DataSetDocument = dataSetDocument, DataSourceInfos = datasourceInfoList };
            // Converts the dataset from display names to original names before validation and SQL
            // generation, which both work on the converted document.
            FennetixQueryParameterHelper.DatasetModelConverterWithDisplayName(parameterModel, true);
            var dstDocument = parameterModel.DataSetDocument;
            var validator = modelValidatorFactory.Build(ctx => ctx.AddValidationItem<CheckFieldReferencesValidator>().AddValidationItem<CheckParametersValidator>());
            var validationResults = validator.Validate(new DatasetModelValidatorContext()
            {
                DatasetDoc = dstDocument,
                DatasourceInfoList = datasourceInfoList,
            });
            // Warnings are ignored; the first non-warning result becomes the error response, and
            // its code, message and variables are returned unchanged.
            if (validationResults.Any(r => !r.IsWarning))
            {
                var error = validationResults.First(r => !r.IsWarning);
                return new Utils.ErrorResult(error.ErrorCode,
                    error.Message, error.Variables);
            }

            var sql = string.Empty;

            List<DataSetQueryValue> sqlParameters;
            try
            {
                // Only the first generated statement is used; any generation failure becomes
                // InvalidSqlExpression, and the original exception is not attached.
                var generateResult = new SqlGenerator(datasetManager.LoggerFactory).Generate(dstDocument, datasourceInfoList, providerMgr);
                sql = generateResult.First();
                sqlParameters = dstDocument.Query.SqlParameters;
            }
            catch (Exception e)
            {
                throw new GcException(GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.InvalidSqlExpression);
            }


            var fakeParameters = datasourceSvc.GenerateFakeParameterValue(parameters);

            // Each parameter that the generator produced takes its fake value when one matches by
            // identifier, and otherwise keeps its own value. For example, a generated parameter p1
            // with a fake value of 5 yields (p1, 5, null, target type). A missing match returns
            // the default tuple, whose null value triggers the fallback.
            var queryParameters = sqlParameters.Select(s =>
            {

                var (_, value, _, _) = fakeParameters.FirstOrDefault(v => SqlGeneratorConstants.IdentifierComparer.Equals(v.Item1, s.ParameterIdentifier));
                return (s.ParameterIdentifier, value ?? s.Value, (Type)null, s.TargetType);
            }).ToList();

            var (result, cleanUp) = datasetManager.PreviewDataBySql(source.Provider, source.ConnectionString, null, sql, QueryType.Text, rowLimit: 0, parameters: queryParameters, datasourceParameters: null, procedureParametersDic: null);

            var columns = result.GetColumns();

            // Only the first column's type is reported; a result with no columns makes First
            // throw.
            var columnViewModel = new ColumnViewModel { DataType = columns.First().Item2.Name };
            try
            {
                // Rows are read only to make the database execute the expression; any failure is
                // reported as InvalidSqlExpression, and the cleanup handle is always released.
                var data = result.GetRows().ToList();
            }
            catch (Exception e)
            {
                throw new GcException(GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.InvalidSqlExpression);
            }
            finally
            {
                cleanUp.Release();
            }


            return Ok(columnViewModel);
        }

        /// <summary>
        /// 获取表结构
        /// </summary>
        /// <param name="model">二次数据源的参数</param>
        /// <param name="schemaDefinitionService">二次数据源</param>
        /// <returns></returns>
        [HttpPost("schemadefinition")]
        [ProducesResponseType(typeof(GetSchemaDefinitionReturnModel), 200)]
        public IActionResult GetSchemaDefinition([FromBody] GetSchemaDefinitionViewModel model, [FromServices] ISchemaDefinitionService schemaDefinitionService)
        {
            // The service reports failure through the out parameter, which is returned as-is in
            // place of the tables.
            var tables = schemaDefinitionService.GetSchemaDefinition(model, out Utils.ErrorResult error);
            if (error != null)
            {
                return error;
            }
            return Json(tables);
        }

        /// <summary>
        /// 数据预览
        /// </summary>
        /// <param name="model">二次数据源的参数</param>
        ///<param name="providerMgr"> </param>
        /// <returns></returns>
        [HttpPost("preQueryPreview")]
        [ProducesResponseType(typeof(PreQueryPreviewResult), 200)]
        public IActionResult GetPreQueryPreview([FromBody] GetSchemaDefinitionViewModel model, [FromServices] IProviderManager providerMgr)
        {
            // Builds a preview straight from the request's provider and connection string. One
            // pass groups the "columns" schema rows into tables, and a second pass reads up to 100
            // rows from each table.
            var result = new PreQueryPreviewResult();

            using (var conn = providerMgr.CreateConnection(model.Provider, model.ConnectionString).Item1)
            {
                conn.Open();

                // The connection must implement IGetUnifiedSchema, otherwise the cast throws.
                var schema = ((GrapeCity.Enterprise.Data.DataSource.Common.Schema.IGetUnifiedSchema)conn).GetSchema("columns");

                var colNameSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                // An empty column schema is treated as a connection or settings problem rather
                // than an empty source.
                if (schema.Rows.Count == 0)
                {
                    return new Utils.ErrorResult(10027, "Get schema failed. Please verify your settings and make sure the server allows remote connections.", null);
                }

                foreach (DataRow row in schema.Rows)
                {
                    var columnName = (string)row["ColumnName"];
                    var tableName = (string)row["TableName"];
                    // The duplicate key is table name plus "_" plus column name, ignoring case.
                    // For example, "Orders" and "Id" give "Orders_Id". The key leaves out the
                    // schema, so the same table and column name under two schemas also throws.
                    if (!colNameSet.Add(tableName + "_" + columnName))
                    {
                        throw new GcException(GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode.ResultDataDuplicateColumn);
                    }
                    var tableSchema = row["TableSchema"] as string;
                    // Tables are matched on both name and schema, so the result lists them in the
                    // order their first column appears.
                    var tableInResult = result.Tables.FirstOrDefault(t => t.TableName == tableName && t.SchemaName == tableSchema);
                    if (tableInResult == null)
                    {
                        tableInResult = new PreQueryPreviewResultTable() { TableName = tableName, SchemaName = tableSchema };
                        result.Tables.Add(tableInResult);
                    }

                    tableInResult.Columns.Add(new PreQueryPreviewResultColumn() { ColumnName = columnName });
                }

                var providerInfo = providerMgr.GetProviderInfo(model.Provider);

                foreach (var tableInResult in result.Tables)
                {
                    // Each table's rows are read with a LIMIT 100 query; every row keeps its
                    // values in reader column order as an object list.
                    tableInResult.Rows = new List<RowData>(100);
                    var command = conn.CreateCommand();
                    command.CommandText = $@"select * from {providerInfo.FuncQuoteTableName(tableInResult.SchemaName, tableInResult.TableName, null)} limit {100}";
                    using (var tableReader = command.ExecuteReader())
                    {
                        while (tableReader.Read())
                        {
                            object[] cols = new object[tableReader.FieldCount];
                            tableReader.GetValues(cols);
                            tableInResult.Rows.Add(new RowData { Data = cols.ToList() });
                        }
                    }
                }
            }

            return Json(result);
        }

        /// <summary>
        /// 获取映射文件模版
        /// </summary>
        /// <param name="edition">版本号</param>
        /// <returns></returns>
        [HttpGet("mappingFileTemplate")]
        [ProducesResponseType(typeof(FileContentResult), 200)]
        public IActionResult MappingFileTemplate(string edition)
        {
            // Any failure in loading the edition's template becomes a GetMappingFileFailed error
            // instead of an exception.
            string tmpEdition = edition?.ToLower();
            try
            {
                var (fileName, file) = MappingTemplateFileLoader.GetMappingTemplateFile(tmpEdition);
                return File(file, "text/csv", fileName);
            }
            catch
            {
                return new Utils.ErrorResult(Utils.DatasetPluginErrors.GetMappingFileFailed());
            }
        }

        /// <summary>
        /// Returns null when the mapping table is valid, otherwise the first error found. The first
        /// row must match the template's four header names in order, compared case-insensitively
        /// through ToUpper; there must be at least one data row; and every display table name
        /// (column 1) and display field name (column 3) must pass the name checks.
        /// </summary>
        private static Utils.ErrorResult MappingTableValidation(DataTable dt, string edition)
        {
            //文件内表头列校验
            var fileContent = MappingTemplateFileLoader.GetFileContent(edition);
            var templateFileHeaderInfo = MappingTemplateFileLoader.GetTemplateHeaderInfos(fileContent);
            var header = dt.AsEnumerable().FirstOrDefault()?.ItemArray;
            var data = dt.AsEnumerable().Skip(1);
            if (header == null || data.Count() == 0) //文件内没有表头或者表内没有数据的话，返回错误
            {
                return new Utils.ErrorResult(Utils.DatasetPluginErrors.MappingConfigInvalidDatasetError());
            }
            //表内列名判断
            if (header[0].ToString().ToUpper() == templateFileHeaderInfo[0].ToUpper() &&
                        header[1].ToString().ToUpper() == templateFileHeaderInfo[1].ToUpper() &&
                        header[2].ToString().ToUpper() == templateFileHeaderInfo[2].ToUpper() &&
                        header[3].ToString().ToUpper() == templateFileHeaderInfo[3].ToUpper())
            {
                var contentTable = data.CopyToDataTable();

                //表名字段校验
                EnumerableRowCollection<string> tableNames = contentTable.AsEnumerable().Select(e => e.ItemArray[1].ToString());
                if (tableNames.Any(name => !Utils.Utils.IsValidMappingTableName(name)))
                {
                    return new Utils.ErrorResult(Utils.DatasetPluginErrors.MappingConfigInvalidTableNameDatasetError());
                }

                //字段名字段校验
                EnumerableRowCollection<string> columnNames = contentTable.AsEnumerable().Select(e => e.ItemArray[3].ToString());
                if (columnNames.Any(name => !Utils.Utils.IsValidMappingColumnName(name)))
                {
                    return new Utils.ErrorResult(Utils.DatasetPluginErrors.MappingConfigInvalidColumnNameDatasetError());
                }
            }
            else
            {
                return new Utils.ErrorResult(Utils.DatasetPluginErrors.MappingConfigInvalidDatasetError());
            }

            return null;
        }


        /// <summary>
        /// Builds the error object returned inside an OK body. The message comes from the
        /// "_gcErrorMessage" data entry, which must be present. Every data key not starting with
        /// "_" is appended as its own "key = value" line; for example, Provider set to Excel adds
        /// "\r\nProvider = Excel". The raw data and GcErrors are also included.
        /// </summary>
        private static object BuildErrorResult(GcException gcEx)
        {
            string errorCode = gcEx.ErrorCode.ToString();
            var error = gcEx.Data["_gcErrorMessage"].ToString();
            foreach (DictionaryEntry item in gcEx.Data)
            {
                if (!item.Key.ToString().StartsWith("_"))
                {
                    error += $"\r\n{item.Key} = {item.Value}";
                }
            }
            return new { errorCode, error, data = gcEx.Data, isGcError = true, gcErrors = gcEx.GcErrors };
        }

        /// <summary>
        /// Returns an empty list for null or empty input. A multivalue parameter falls back to its
        /// default and then to an empty string, drops its outer brackets and splits on commas, so
        /// "[a,b]" becomes the strings "a" and "b". A single-value parameter becomes a one-item
        /// list holding its value or its default, which may be null.
        /// </summary>
        private static List<DatasetParameterValue> ConvertQueryParameterViewModelToDatasetParameterValue(List<QueryParameterViewModel> viewParameters)
        {
            var param = new List<DatasetParameterValue>();
            if (viewParameters?.Any() == true)
            {
                foreach (var item in viewParameters)
                {
                    var p = new DatasetParameterValue();
                    p.Name = item.Name;
                    p.Value = item.Multivalue ? (item.ParameterValue ?? item.ParameterDefaultValue ?? string.Empty).TrimStart('[').TrimEnd(']').Split(',')
                            .Select(x => (object)x).ToList() : new List<object>() { item.ParameterValue ?? item.ParameterDefaultValue };
                    param.Add(p);
                }
            }
            return param;
        }
    }
}
