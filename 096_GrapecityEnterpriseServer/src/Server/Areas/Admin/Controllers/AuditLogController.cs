/*
 * Serves the admin API for audit logging: checking and preparing an audit-log database, turning
 * auditing on, managing three built-in documents tied to that database, and querying logged
 * requests as pages or chart data. The setup endpoints turn the request's provider into a database
 * type and connection string through the injected database service, then test, migrate or create
 * the database and its tables. EnableAuditLog chains validation, database preparation, a loopback
 * save of the settings and, optionally, ImportBuiltInDocuments. That method rewrites entries of a
 * zip file with the current connection details and then runs the importer. The query endpoints
 * read the saved audit settings from configuration, narrow the request rows with Filter, then page
 * them with Sort and GenerateResponse or aggregate them with ExecuteChartTemplate.
 */
using Grapecity.Enterprise.Server;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Grapecity.Enterprise.Server.Controllers;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.IO;
using System.IO.Compression;
using MySqlConnector;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Server.Areas.Admin.Controllers
{
    [Produces("application/json")]
    [Authorize(Policy = "AdminOnly")]
    [Area("Admin")]
    [Route("admin/api")]
    public partial class AuditLogController : BaseController<AuditLogController>
    {
        /// <summary>
        /// Fixed IDs of the built-in datasource and its two datasets; the same IDs, with the
        /// extensions .dsc, .dst and .cdst, name their entries in the documents zip and the
        /// template files on disk.
        /// </summary>
        private const string BuiltInDatasourceId = "2abead43-1237-419b-9702-899a54fd55df";
        private const string BuiltInDatasetForReportId = "34ed5e5a-0616-4ef9-94d8-215d11d05254";
        private const string BuiltInDatasetForDashboardId = "e69ba464-e9eb-4b15-9b54-75bcce38d719";

        /// <summary>
        /// Only used by EnableAuditLog, always through a null-conditional call, so logging is
        /// skipped if no logger was injected.
        /// </summary>
        private readonly ILogger<AuditLogController> _logger;
        /// <summary>
        /// Performs every database check, creation and connection-string step; the controller only
        /// decides the order and maps the results to responses.
        /// </summary>
        private readonly IAuditLogDatabaseService _dbSvc;

        public AuditLogController(ILogger<AuditLogController> logger, IAuditLogDatabaseService dbSvc)
        {
            _logger = logger;
            _dbSvc = dbSvc;
        }

        [HttpPost]
        [Route("testconnection")]
        public ActionResult TestConnection([FromBody] AuditLogInfo auditLogInfo)
        {
            // The provider text from the request picks the database type, and that type decides
            // how the connection string is built from the rest of the request.
            var dbType = _dbSvc.GetDatabaseType(auditLogInfo.Provider);
            var connString = _dbSvc.GetConnectionString(auditLogInfo, dbType);

            // A non-empty message means the server could not be reached, so the existence and
            // table checks below are never tried on a dead connection.
            var connectErrorMsg = _dbSvc.GetConnectErrorMessage(dbType, connString);
            if (!string.IsNullOrEmpty(connectErrorMsg))
            {
                return Ok(new { success = false, message = connectErrorMsg });
            }

            if (_dbSvc.ConfirmDatabaseExsit(dbType, connString))
            {
                // Migration runs before the table checks, so the answer below describes the schema
                // as it is after migrating, not as it was found.
                AuditLogMigration.Migration(null, null, dbType, connString);

                // The three outcomes are returned as fixed message keys ("existAllExpectTable",
                // "existPartExpectTable", "noExistExpectTable", "databaseNoExsit"), and only the
                // first one counts as success.
                if (_dbSvc.ConfirmExistAllTable(dbType, connString))
                {
                    return Ok(new { success = true, message = "existAllExpectTable" });
                }
                else if (_dbSvc.ConfirmExistPartTable(dbType, connString))
                {
                    return Ok(new { success = false, message = "existPartExpectTable" });
                }
                return Ok(new { success = false, message = "noExistExpectTable" });
            }

            return Ok(new { success = false, message = "databaseNoExsit" });
        }

        [HttpPost]
        [Route("createdatabase")]
        public ActionResult CreateDatabase([FromBody] AuditLogInfo auditLogInfo)
        {
            var dbType = _dbSvc.GetDatabaseType(auditLogInfo.Provider);
            var connString = _dbSvc.GetConnectionString(auditLogInfo, dbType);
            // The service returns null on success and an error text otherwise, so a null check
            // alone decides the outcome; failures still return HTTP 200 with success false.
            var errorMessage = _dbSvc.CreateDatabase(dbType, connString);
            if(null == errorMessage)
            {
                return Ok(new { success = true });
            }
            return Ok(new { success = false, message = errorMessage });
        }

        [HttpPost]
        [Route("createtable")]
        public ActionResult CreateTable([FromBody] AuditLogInfo auditLogInfo)
        {
            var dbType = _dbSvc.GetDatabaseType(auditLogInfo.Provider);
            var connString = _dbSvc.GetConnectionString(auditLogInfo, dbType);
            // Same null-means-success contract as CreateDatabase, here for creating the audit
            // tables in an existing database.
            var errorMessage = _dbSvc.CreateTable(dbType, connString);
            if (null == errorMessage)
            {
                return Ok(new { success = true });
            }
            return Ok(new { success = false, message = errorMessage });
        }

        [HttpGet]
        [Route("auditlog/builtindocumentstatus")]
        public async Task<ActionResult> BuiltInDocumentStatus([FromServices] IStorageSession storageSession)
        {
            // Only the datasource is checked, so the status is true even if one of the two
            // datasets has been removed by some other means.
            return Ok(new { status = storageSession.Fetch<Document>(BuiltInDatasourceId) != null });
        }

        [HttpPost]
        [Route("auditlog/addbuiltindocument")]
        public async Task<ActionResult> AddBuiltInDocument(
            [FromBody] AuditLogInfo auditLogInfo,
            [FromServices] IServiceProvider serviceProvider,
            [FromServices] IConfiguration configuration)
        {
            try
            {
                // Any failure in resolving the connection, reading the zip or running the importer
                // is reported as success false with the exception text, still with HTTP 200.
                var dbType = _dbSvc.GetDatabaseType(auditLogInfo.Provider);
                var connString = _dbSvc.GetConnectionString(auditLogInfo, dbType);
                // The "ProductEdition" setting picks the language folder of the templates inside
                // ImportBuiltInDocuments.
                await ImportBuiltInDocuments(dbType, connString, serviceProvider, configuration["ProductEdition"]);
            }
            catch (System.Exception ex)
            {
                return Ok(new { success = false, message = ex.Message });
            }
            return Ok(new { success = true });
        }

        [HttpPut]
        [Route("auditlog/updatebuiltindocument")]
        public async Task<ActionResult> UpdateBuiltInDocument(
            [FromBody] AuditLogInfo auditLogInfo,
            [FromServices] IServiceProvider serviceProvider,
            [FromServices] IConfiguration configuration,
            [FromServices] IStorageSession storageSession)
        {
            try
            {
                // Re-imports only when the built-in datasource already exists; without it the call
                // does nothing and still reports success.
                var doc = storageSession.Get<Document>(BuiltInDatasourceId);
                if (doc != null)
                {
                    var dbType = _dbSvc.GetDatabaseType(auditLogInfo.Provider);
                    var connString = _dbSvc.GetConnectionString(auditLogInfo, dbType);
                    await ImportBuiltInDocuments(dbType, connString, serviceProvider, configuration["ProductEdition"]);
                }
            }
            catch (System.Exception ex)
            {
                return Ok(new { success = false, message = ex.Message });
            }
            return Ok(new { success = true });
        }

        [HttpDelete]
        [Route("auditlog/deletebuiltindocument")]
        public ActionResult DeleteBuiltInDocument([FromServices] IStorageSession storageSession)
        {
            try
            {
                // The datasets are deleted before the datasource they are generated with, and
                // ApplyChanges then commits all three deletes together.
                storageSession.Delete<Document>(BuiltInDatasetForReportId);
                storageSession.Delete<Document>(BuiltInDatasetForDashboardId);
                storageSession.Delete<Document>(BuiltInDatasourceId);
                storageSession.ApplyChanges();
            }
            catch (System.Exception ex)
            {
                return Ok(new { success = false, message = ex.Message });
            }
            return Ok(new { success = true });
        }

        [HttpPost]
        [Route("auditlog/enable")]
        public async Task<IActionResult> EnableAuditLog(
            [FromBody] EnableAuditLogModel model, [FromServices] IHttpLoopback2 httpLoopback,
            [FromServices] IServiceProvider serviceProvider, [FromServices] IConfiguration configuration)
        {
            // Unlike the setup endpoints above, this one answers every validation and setup
            // failure with HTTP 400 and a message.
            if (model == null)
            {
                return BadRequest(new { message = "Invalid payload detected." });
            }

            if (string.IsNullOrWhiteSpace(model.DbType))
            {
                return BadRequest(new { message = "Database type cannot be empty." });
            }

            // An unrecognised database name maps to Unknown, which is rejected here, before any
            // connection is attempted.
            var dbType = _dbSvc.GetDatabaseType(model.DbType);
            if (dbType == AuditLogDatabaseType.Unknown)
            {
                return BadRequest(new { message = $"Unknown database type '{model.DbType}' detected, the available values are: 'PostgresSQL', 'MS SQL Server', 'MySQL' and 'Oracle'." });
            }

            if (string.IsNullOrWhiteSpace(model.DbConnectionString))
            {
                return BadRequest(new { message = "Database connection string cannot be empty." });
            }

            // The retention period is in days; for example 0 or 10000 is rejected, while 1 and
            // 9999 are accepted.
            if (model.DataRetentionPeriod < 1 || model.DataRetentionPeriod > 9999)
            {
                return BadRequest(new { message = "The data retention period should be between 1 and 9999 days." });
            }

            // An existing database is migrated and its missing tables created; a missing database
            // is created instead, and the tables are not checked again on that path.
            if (_dbSvc.ConfirmDatabaseExsit(dbType, model.DbConnectionString))
            {
                AuditLogMigration.Migration(null, null, dbType, model.DbConnectionString);

                if (!_dbSvc.ConfirmExistAllTable(dbType, model.DbConnectionString))
                {
                    var errorMessage = _dbSvc.CreateTable(dbType, model.DbConnectionString);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return BadRequest(new { message = $"Try to create database tables failed, error: {errorMessage}" });
                    }
                }
            }
            else
            {
                var errorMessage = _dbSvc.CreateDatabase(dbType, model.DbConnectionString);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return BadRequest(new { message = $"Try to create database failed, error: {errorMessage}" });
                }
            }

            // The settings are saved through a loopback call to the portal settings endpoint
            // rather than written directly, in the form that endpoint takes ({data,
            // useParentSettings}) with the "auditlog" group's own field names.
            using var requestMessage = new HttpRequestMessage(HttpMethod.Post, "admin/api/settings/portal/auditlog")
            {
                Content = new StringContent(JsonConvert.SerializeObject(new
                {
                    useParentSettings = false,
                    data = new
                    {
                        turnOnAuditing = true,
                        storeDays = model.DataRetentionPeriod,
                        provider = model.DbType,
                        openAdvancedOption = true,
                        connectionString = model.DbConnectionString
                    }
                }), Encoding.UTF8, "application/json")
            };

            // The loopback call goes through the application's own HTTP pipeline, so a non-success
            // status or an exception both abort before any built-in documents are imported.
            try
            {
                using (var enableResp = await httpLoopback.SendAsync(requestMessage, System.Net.Http.HttpCompletionOption.ResponseContentRead, true))
                {
                    if (!enableResp.IsSuccessStatusCode)
                    {
                        return BadRequest(new { message = "Persist the settings of audit log failed." });
                    }
                }
            }
            catch (System.Exception ex)
            {
                var errorMessage = "Persist the settings of audit log failed.";
                _logger?.LogError(ex, errorMessage);
                return BadRequest(new { message = errorMessage });
            }

            // A failure while importing the documents is reported as HTTP 200, because auditing is
            // already on at this point; the reply then carries only a message and no success flag.
            if (model.AddBuiltInDocuments)
            {
                try
                {
                    await ImportBuiltInDocuments(dbType, model.DbConnectionString, serviceProvider, configuration["ProductEdition"]);
                }
                catch (System.Exception ex)
                {
                    _logger?.LogError(ex, "Create the built-in documents for audit log failed.");
                    return Ok(new { message = "Enable audit log succeeded, but error occurs when creating the built-in data source and datasets, error: " + ex.Message });
                }
            }

            return Ok(new { success = true });
        }

        /// <summary>
        /// Order matters: the zip in the edition folder is updated and closed before it is copied
        /// over the one in the root folder, and only then does the importer read it.
        /// </summary>
        private async Task ImportBuiltInDocuments(AuditLogDatabaseType dbType, string dbConnectionString, IServiceProvider serviceProvider, string edition)
        {
            var branchDir = "AuditLogDocuments";
            // An edition of "ZH" in any letter case selects the "CN" templates; every other value
            // selects "EN". The dataset templates then come from a subfolder named after the
            // database type.
            var editionDir = Path.Combine(branchDir, edition.ToUpper() == "ZH" ? "CN" : "EN");
            var auditDbTypeDir = Path.Combine(editionDir, dbType.ToString());

            var documentsZipName = "AuditLogDocuments.zip";
            var datasouceDocumentName = $"{BuiltInDatasourceId}.dsc";
            var datasetForReportDocumentName = $"{BuiltInDatasetForReportId}.dst";
            var datasetForDashboardDocumentName = $"{BuiltInDatasetForDashboardId}.cdst";

            // The zip is opened in Update mode, so the deleted and recreated entries are written
            // back to the same file when the archive is disposed.
            using (var fs = new FileStream(Path.Combine(editionDir, documentsZipName), FileMode.Open))
            using (var arch = new ZipArchive(fs, ZipArchiveMode.Update))
            {
                // The three entries are removed first so that CreateEntry below does not leave two
                // entries with the same name in the archive.
                var oldEntry = arch.GetEntry(datasouceDocumentName);
                oldEntry?.Delete();

                oldEntry = arch.GetEntry(datasetForReportDocumentName);
                oldEntry?.Delete();

                oldEntry = arch.GetEntry(datasetForDashboardDocumentName);
                oldEntry?.Delete();

                // On MySQL the server variable lower_case_table_names is read; only the value "1"
                // makes the generated documents use lowercase names.
                var lowerDatabaseName = false;
                if (dbType == AuditLogDatabaseType.MySql)
                {
                    using (var cn = new MySqlConnection(dbConnectionString))
                    {
                        cn.Open();
                        var cmd = cn.CreateCommand();
                        cmd.CommandText = "show variables like 'lower_case_table_names';";
                        using (var dr = cmd.ExecuteReader())
                        {
                            using (var dt = new DataTable())
                            {
                                dt.Load(dr);
                                // The SHOW VARIABLES result has a name column and a value column,
                                // so ItemArray[1] is the setting's value. Any value other than
                                // "1", such as "0" or "2", leaves names as they are.
                                var row = dt.Rows[0];
                                lowerDatabaseName = (string)row.ItemArray[1] == "1";
                            }
                        }
                    }
                }

                AddDatasourceDocument(arch, dbType, dbConnectionString, datasouceDocumentName, lowerDatabaseName);
                AddDatasetDocument(arch, dbType, dbConnectionString, datasetForReportDocumentName, auditDbTypeDir, lowerDatabaseName);
                AddDatasetDocument(arch, dbType, dbConnectionString, datasetForDashboardDocumentName, auditDbTypeDir, lowerDatabaseName);
            }

            // The copy overwrites any zip already in the root folder with the one just updated.
            System.IO.File.Copy(Path.Combine(editionDir, documentsZipName), Path.Combine(branchDir, documentsZipName), true);
            // The importer is given an empty callback, so no extra step runs after the import.
            await BuiltInDataImporter.Execute(serviceProvider, BuiltInDataImporter.ImportType.AuditLogDocuments, () => { });
        }

        private void AddDatasourceDocument(ZipArchive archive, AuditLogDatabaseType auditLogDatabaseType, string connectionString, string datasourceDocumentName, bool lowerDatabaseName)
        {
            // When MySQL lowercases names, the database name in the stored connection string is
            // lowercased to match what the server will report.
            if (lowerDatabaseName && auditLogDatabaseType == AuditLogDatabaseType.MySql)
            {
                var connStrBuilder = new MySqlConnectionStringBuilder(connectionString);
                connStrBuilder.Database = connStrBuilder.Database.ToLower();
                connectionString = connStrBuilder.ConnectionString;
            }

            var datasourceEntry = archive.CreateEntry(datasourceDocumentName);
            using (var datasourceSw = new StreamWriter(datasourceEntry.Open()))
            {
                datasourceSw.WriteLine("{");
                datasourceSw.WriteLine("\"Name\": null,");
                datasourceSw.WriteLine($"\"Provider\": \"{auditLogDatabaseType.ToString()}\",");
                // Double quotes in the connection string are escaped so the value stays inside its
                // JSON string literal.
                datasourceSw.WriteLine("\"ConnectionString\": \"" + connectionString.Replace("\"", "\\\"") + "\",");
                datasourceSw.WriteLine("\"UseAdvancedConfig\": true,");
                datasourceSw.WriteLine("\"IsMultiTenant\": false");
                datasourceSw.WriteLine("}");
            }
        }

        /// <summary>
        /// The dataset file is loaded from the template folder as text, adapted by plain string
        /// replacement, and written into the zip under the same name.
        /// </summary>
        private void AddDatasetDocument(ZipArchive archive, AuditLogDatabaseType dbType, string dbConnectionString, string datasetDocumentName, string datasetDirectory, bool lowerDatabaseName)
        {
            var datasetEntry = archive.CreateEntry(datasetDocumentName);

            var content = System.IO.File.ReadAllText(Path.Combine(datasetDirectory, datasetDocumentName));
            if (dbType == AuditLogDatabaseType.MySql)
            {
                var connStrBuilder = new MySqlConnectionStringBuilder(dbConnectionString);
                var databaseName = connStrBuilder.Database;
                if (lowerDatabaseName)
                {
                    // With lowercase names on, one table name in the template is swapped for the
                    // all-lowercase name used instead.
                    content = content.Replace("cyravexRequestInfos", "wynrequestinfos");
                }

                // "auditlog" in the template stands for the database name, so it is replaced by
                // the MySQL database from the connection string, lowercased when the server folds
                // names.
                content = content.Replace("auditlog", lowerDatabaseName ? databaseName.ToLower() : databaseName);
            }
            else if (dbType == AuditLogDatabaseType.Oracle)
            {
                // On Oracle the same placeholder is replaced by the connection's user ID; the
                // other database types keep the template text unchanged.
                var connStrBuilder = new OracleConnectionStringBuilder(dbConnectionString);
                var databaseName = connStrBuilder.UserID;
                content = content.Replace("auditlog", databaseName);
            }

            using (var datasetSw = new StreamWriter(datasetEntry.Open()))
            {
                datasetSw.WriteLine(content);
            }
        }

        [HttpGet]
        [Route("auditlogs/pagination")]
        public ActionResult GetAuditLogsPagination(
            [FromServices] IConfiguration configuration, string Info_DocumentType, string Info_ActionType,
            long? utcTicksStart, long? utcTicksEnd, string UserName, string Info_DocumentName,
            int? pageNumber, int? pageSize, string order, string fields)
        {
            // Both paging values are required; without them the request is rejected before any
            // configuration is read.
            if (!pageNumber.HasValue || !pageSize.HasValue)
            {
                return BadRequest();
            }

            // Start and end are DateTime ticks, treated as UTC; both must be positive and the end
            // must not come before the start.
            if (!utcTicksStart.HasValue || !utcTicksEnd.HasValue ||
                utcTicksStart.Value <= 0 || utcTicksEnd.Value <= 0 || utcTicksEnd.Value < utcTicksStart.Value)
            {
                return BadRequest();
            }

            var auditLogConfig = AuditLogUtil.InitAuditLogConfig(configuration);
            // Empty 200 response when no audit settings are configured, so callers cannot tell
            // "not configured" apart from an empty page.
            if (auditLogConfig == null)
            {
                return Ok();
            }

            var connectErrorMsg = _dbSvc.GetConnectErrorMessage(auditLogConfig.AuditLogDatabaseType, auditLogConfig.ConnectionString);
            if (!string.IsNullOrEmpty(connectErrorMsg))
            {
                return Ok(new { error = new { message = connectErrorMsg } });
            }

            try
            {
                using (var db = new AuditLogContext(auditLogConfig.AuditLogDatabaseType, auditLogConfig.ConnectionString))
                {
                    DateTime utcDateStart = new DateTime(utcTicksStart.Value, DateTimeKind.Utc);
                    DateTime utcDateEnd = new DateTime(utcTicksEnd.Value, DateTimeKind.Utc);

                    var queryData = Filter(db.RequestInfos,
                        Info_DocumentType, Info_ActionType,
                        utcDateStart, utcDateEnd, UserName, Info_DocumentName);

                    // The filtered rows are counted before paging so the total, the page count and
                    // the neighbouring page numbers can be returned with the items.
                    int count = queryData.Count();
                    int pageCount = (int)(count / pageSize) + 1; // use integer divided to calculate
                    // A page number past the last page falls back to page 1. For example, 25 rows
                    // with pageSize 10 give pageCount 3, so pageNumber 5 returns page 1 with
                    // prevPageNumber -1 and nextPageNumber 2.
                    int requestPageNumber = (int)(pageNumber > pageCount ? 1 : pageNumber);

                    var orderedQueryData = Sort(queryData, order);
                    // Only the current page is fetched from the database; AsEnumerable then moves
                    // to memory so GenerateResponse can shape each row with reflection.
                    var items = orderedQueryData.Skip((requestPageNumber - 1) * (int)pageSize).Take((int)pageSize).AsEnumerable().Select(item => GenerateResponse(item, fields)).ToList();

                    return Ok(new
                    {
                        totalCount = count, pageCount = pageCount,
                        size = pageSize.Value, pageNumber = requestPageNumber,
                        prevPageNumber = requestPageNumber - 1 < 1 ? -1 : requestPageNumber - 1,
                        nextPageNumber = requestPageNumber + 1 > pageCount ? -1 : requestPageNumber + 1,
                        items
                    });
                }
            }
            catch (Exception ex)
            {
                return Ok(new { error = new { message = ex.Message } });
            }
        }

        [HttpGet]
        [Route("auditlogs/pivot")]
        public ActionResult GetAuditLogsPivot(
            [FromServices] IConfiguration configuration, string Info_DocumentType, string Info_ActionType,
            long? utcTicksStart, long? utcTicksEnd, string UserName, string Info_DocumentName, string chartTemplate)
        {
            // This endpoint, unlike pagination, accepts zero or negative ticks and only checks
            // that end is not earlier than start.
            if (!utcTicksStart.HasValue || !utcTicksEnd.HasValue || utcTicksEnd.Value < utcTicksStart.Value)
            {
                return BadRequest();
            }

            if (string.IsNullOrEmpty(chartTemplate))
            {
                return BadRequest();
            }

            var auditLogConfig = AuditLogUtil.InitAuditLogConfig(configuration);
            if (auditLogConfig == null)
            {
                return Ok();
            }

            var connectErrorMsg = _dbSvc.GetConnectErrorMessage(auditLogConfig.AuditLogDatabaseType, auditLogConfig.ConnectionString);
            if (!string.IsNullOrEmpty(connectErrorMsg))
            {
                return Ok(new { error = new { message = connectErrorMsg } });
            }

            try
            {
                using (var db = new AuditLogContext(auditLogConfig.AuditLogDatabaseType, auditLogConfig.ConnectionString))
                {
                    DateTime utcStart = new DateTime(utcTicksStart.Value, DateTimeKind.Utc);
                    DateTime utcEnd = new DateTime(utcTicksEnd.Value, DateTimeKind.Utc);

                    var filteredQueryData = Filter(db.RequestInfos,
                        Info_DocumentType, Info_ActionType,
                        utcStart, utcEnd, UserName, Info_DocumentName);

                    // The span between start and end selects the time bucket size for the
                    // time-based chart template.
                    var dateRange = utcEnd - utcStart;
                    var chartData = ExecuteChartTemplate(filteredQueryData, chartTemplate, dateRange);
                    // Serialized with default Newtonsoft settings, so the anonymous members keep
                    // their exact names, such as Info_ActionType and Value.
                    return Json(chartData, new JsonSerializerSettings());
                }
            }
            catch (Exception ex)
            {
                return Ok(new { error = new { message = ex.Message } });
            }            
        }

        /// <summary>
        /// Builds a single Where predicate over the whole set. Comma-separated types and actions
        /// must match exactly, while the user and document names match by case-insensitive
        /// substring.
        /// </summary>
        private IQueryable<RequestInfoEntity> Filter(
            DbSet<RequestInfoEntity> queryData, string Info_DocumentType, string Info_ActionType,
            DateTime utcDateStart, DateTime utcDateEnd, string UserName, string Info_DocumentName)
        {
            // An empty type or action filter becomes an empty array, and the Length == 0 test in
            // the predicate then lets every value through.
            var documentTypes = string.IsNullOrEmpty(Info_DocumentType) ? new string[] { } : Info_DocumentType.Split(',');
            var actionTypes = string.IsNullOrEmpty(Info_ActionType) ? new string[] { } : Info_ActionType.Split(',');
            var documentName = string.IsNullOrEmpty(Info_DocumentName) ? "" : Info_DocumentName;
            // An empty name filter becomes "", and every string contains "", so that condition
            // then matches every row.
            var userName = string.IsNullOrEmpty(UserName) ? "" : UserName;

            return queryData.Where(item =>
                (
                    (documentTypes.Length == 0 || documentTypes.Contains(item.Info.DocumentType)) &&
                    (actionTypes.Length == 0 || actionTypes.Contains(item.Info.ActionType)) &&
                    utcDateStart <= item.UTCTime && item.UTCTime <= utcDateEnd &&
                    item.UserName.ToUpper().Contains(userName.ToUpper()) &&
                    item.Info.DocumentName.ToUpper().Contains(documentName.ToUpper())
                )
            );
        }

        private object GetAuditLogEntityPropertyValue(object auditLogEntity, string propertyPath)
        {
            // Paths use "_" to reach the nested Info object. For example, "Info_DocumentName"
            // reads Info and then DocumentName; any first segment with more than one part is
            // treated as Info, and parts after the second are ignored.
            var propertyNames = propertyPath.Split('_');
            var auditLogEntityType = typeof(RequestInfoEntity);
            if (propertyNames.Length == 1)
            {
                // An unknown property name makes GetProperty return null, and the exception that
                // follows is swallowed in GenerateResponse, so the field is just left out.
                var propInfo = auditLogEntityType.GetProperty(propertyPath);
                return propInfo.GetValue(auditLogEntity);
            }
            else
            {
                var compositePropInfo = auditLogEntityType.GetProperty("Info");
                var compositeEntity = compositePropInfo.GetValue(auditLogEntity);

                var subPropInfo = compositePropInfo.PropertyType.GetProperty(propertyNames[1]);
                return subPropInfo.GetValue(compositeEntity);
            }
        }

        /// <summary>
        /// Cached on first use for the whole process; it lists top-level properties by name and
        /// each property of Info with an "Info_" prefix, in the same format that the fields and
        /// order parameters use.
        /// </summary>
        private static List<string> _allRequestInfoEntityFieldNames;
        private static List<string> AllRequestInfoEntityFieldNames
        {
            get
            {
                if (_allRequestInfoEntityFieldNames == null)
                {
                    var fieldNames = new List<string>();
                    var entityType = typeof(RequestInfoEntity);
                    entityType.GetProperties().ToList().ForEach(propInfo =>
                    {
                        if (propInfo.Name == "Info")
                        {
                            propInfo.PropertyType.GetProperties().ToList().ForEach(subPropInfo =>
                            {
                                fieldNames.Add("Info_" + subPropInfo.Name);
                            });
                        }
                        else
                        {
                            fieldNames.Add(propInfo.Name);
                        }
                    });
                    _allRequestInfoEntityFieldNames = fieldNames;
                }

                return _allRequestInfoEntityFieldNames;
            }
        }

        private object GenerateResponse(RequestInfoEntity item, string fields)
        {
            var requestFields = new List<string>();
            // With no fields requested, every entity field is returned in the prefixed form, for
            // example "UserName" and "Info_ActionType".
            if (string.IsNullOrEmpty(fields))
            {
                requestFields = AllRequestInfoEntityFieldNames;
            }
            else
            {
                var fieldNames = fields.Split(',');
                requestFields.AddRange(fieldNames);
            }

            var builder = new JObject();
            // Each field is added on its own, so a bad name or a value that fails to convert drops
            // only that field, not the whole row.
            requestFields.ForEach(field =>
            {
                try
                {
                    builder[field] = JToken.FromObject(this.GetAuditLogEntityPropertyValue(item, field));
                }
                catch (Exception _)
                {
                    // ignored
                }
            });
            return builder;
        }

        /// <summary>
        /// Each template name returns one fixed aggregate of the filtered rows; an unknown name
        /// returns an empty array rather than an error.
        /// </summary>
        private object ExecuteChartTemplate(IQueryable<RequestInfoEntity> queryData, string chartTemplate, TimeSpan dateRange)
        {
            switch (chartTemplate)
            {
                case "template1":
                    // Count of distinct user names, wrapped in a one-element array so every
                    // template returns a list.
                    var count = queryData.Select(item => item.UserName)
                        .Distinct().Count();
                    return new[] { new { count = count } };
                case "template2":
                    // First finds the ten users with the most rows, then counts rows per user and
                    // action type for just those users.
                    var userNameCounts = queryData.GroupBy(item => item.UserName)
                        .Select(item => new { UserName = item.Key, Value = item.Select(i => i.ID).Count() })
                        .OrderByDescending(item => item.Value).Take(10).ToList()
                        .Select(item => item.UserName).ToList();
                    var data2 = queryData.Where(item => userNameCounts.Contains(item.UserName))
                        .GroupBy(item => new { UserName = item.UserName, ActionType = item.Info.ActionType })
                        .Select(item => new { UserName = item.Key.UserName, Info_ActionType = item.Key.ActionType, UserNameSortField = userNameCounts.IndexOf(item.Key.UserName), Value = item.Select(i => i.ID).Count() })
                        .ToList();
                    return data2;
                case "template3":
                    // Number of rows for each request device.
                    var data3 = queryData.GroupBy(item => new { RequestDevice = item.Info.RequestDevice })
                        .Select(item => new { Info_RequestDevice = item.Key.RequestDevice, Value = item.Select(i => i.ID).Count() })
                        .ToList();
                    return data3;
                case "template4":
                    // Number of rows for each document type.
                    var data4 = queryData.GroupBy(item => new { DocumentType = item.Info.DocumentType })
                        .Select(item => new { Info_DocumentType = item.Key.DocumentType, Value = item.Select(i => i.ID).Count() })
                        .ToList();
                    return data4;
                case "template5":
                    // The same two-step pattern as template2, but for the ten documents with the
                    // most rows, counted per document and action type.
                    var documentNameCounts = queryData.GroupBy(item => item.Info.DocumentName)
                        .Select(item => new { DocumentName = item.Key, Value = item.Select(i => i.ID).Count() })
                        .OrderByDescending(item => item.Value).Take(10).ToList()
                        .Select(item => item.DocumentName).ToList();
                    var data5 = queryData.Where(item => documentNameCounts.Contains(item.Info.DocumentName))
                        .GroupBy(item => new { DocumentName = item.Info.DocumentName, ActionType = item.Info.ActionType })
                        .Select(item => new { Info_DocumentName = item.Key.DocumentName, Info_ActionType = item.Key.ActionType, Info_DocumentNameSortField = documentNameCounts.IndexOf(item.Key.DocumentName), Value = item.Select(i => i.ID).Count() })
                        .ToList();
                    return data5;
                case "template6":
                    // Number of rows for each pair of document type and action type.
                    var data6 = queryData.GroupBy(item => new { DocumentType = item.Info.DocumentType, ActionType = item.Info.ActionType })
                        .Select(item => new { Info_DocumentType = item.Key.DocumentType, Info_ActionType = item.Key.ActionType, Value = item.Select(i => i.ID).Count() })
                        .ToList();
                    return data6;
                case "template7":
                    // Group By YEAR(UTCTime), MONTH(UTCTime), DAY(UTCTime)
                    // Group By YEAR(UTCTime), MONTH(UTCTime), DAY(UTCTime), HOUR(UTCTime)
                    // Group By YEAR(UTCTime), MONTH(UTCTime), DAY(UTCTime), HOUR(UTCTime), MINUTE(UTCTime)
                    // The rows of the range are grouped here, as the EF Core the code was written for
                    // did: the build's one translates neither this key nor the distinct count over it.
                    IEnumerable<IGrouping<Tuple<string, string>, RequestInfoEntity>> queryResult = null;
                    // Bucket size follows the whole days in the range. For example, 3.5 days
                    // truncates to 3, which is not over 3, so hourly buckets are used (84 hours);
                    // ranges of three hours or less use minute buckets.
                    if ((int)dateRange.TotalDays > 3)
                    {
                        // The time key is year-month-day without zero padding, so month 3 appears
                        // as "-3-". The keys are labels for grouping, not sortable dates.
                        queryResult = queryData.AsEnumerable().GroupBy(item =>
                            new Tuple<string, string>(item.Info.DocumentType, item.UTCTime.Year + "-" + item.UTCTime.Month + "-" + item.UTCTime.Day));
                    }
                    else if ((int)dateRange.TotalHours > 3)
                    {
                        queryResult = queryData.AsEnumerable().GroupBy(item =>
                            new Tuple<string, string>(item.Info.DocumentType, item.UTCTime.Year + "-" + item.UTCTime.Month +
                                                                              "-" + item.UTCTime.Day + " " + item.UTCTime.Hour));
                    }
                    else
                    {
                        queryResult = queryData.AsEnumerable().GroupBy(item =>
                            new Tuple<string, string>(item.Info.DocumentType, item.UTCTime.Year + "-" + item.UTCTime.Month +
                                                                              "-" + item.UTCTime.Day + " " + item.UTCTime.Hour + ":" + item.UTCTime.Minute));
                    }

                    // Value is the number of different action types seen in each document-type and
                    // time bucket, not the number of rows.
                    var data7 = queryResult
                        .Select(item => new { Info_DocumentType = item.Key.Item1, UTCTime = item.Key.Item2, Value = item.Select(i => i.Info.ActionType).Distinct().Count() })
                        .ToList();
                    return data7;
                default:
                    return new string[] { };
            }
        }

        /// <summary>
        /// Walks the "_"-separated path one property at a time, so "Info_DocumentName" builds x
        /// =&gt; x.Info.DocumentName and returns the type of the last property for the generic
        /// OrderBy call.
        /// </summary>
        private (LambdaExpression, Type) CreateExpression(Type type, string propertyName)
        {
            var param = System.Linq.Expressions.Expression.Parameter(type, "x");
            Type valueType = null;
            var body = param as System.Linq.Expressions.Expression;
            foreach (var p in propertyName.Split('_'))
            {
                // A segment that is not a property of the current type makes GetProperty return
                // null and throws here; in pagination the caller's catch turns that into an error
                // message.
                valueType = type.GetProperty(p).PropertyType;
                body = System.Linq.Expressions.Expression.PropertyOrField(body, p);
                type = valueType;
            }
            return (Expression.Lambda(body, param), valueType);
        }

        /// <summary>
        /// Orders by one "_"-separated property path, for example "Info_DocumentName"; a leading
        /// "-" sorts descending, a leading "+" or none ascending. An empty order leaves the query
        /// as it is. (Written for the build from the call in GetAuditLogsPagination.)
        /// </summary>
        private IQueryable<TEntity> Sort<TEntity>(IQueryable<TEntity> source, string order)
        {
            // A blank order keeps the database's own row order for the page.
            if (string.IsNullOrWhiteSpace(order))
            {
                return source;
            }
            order = order.Trim();
            // For example, "-UTCTime" sorts newest first, while "UTCTime" or "+UTCTime" sorts
            // oldest first.
            var desc = order.StartsWith("-");
            var property = order.TrimStart('-', '+').Trim();
            return OrderBy(source, property, desc);
        }

        private IOrderedQueryable<TEntity> OrderBy<TEntity>(IQueryable<TEntity> source, string orderByProperty, bool desc)
        {
            string command = desc ? "OrderByDescending" : "OrderBy";
            var type = typeof(TEntity);
            var (expression, valueType) = CreateExpression(type, orderByProperty);
            // Calls Queryable.OrderBy or OrderByDescending through an expression tree, so the sort
            // is added to the query and still runs in the database, before Skip and Take.
            var resultExpression = Expression.Call(typeof(Queryable), command,
                        new Type[] { type, valueType },
                        source.Expression, Expression.Quote(expression));
            return (IOrderedQueryable<TEntity>)source.Provider.CreateQuery<TEntity>(resultExpression);
        }
    }
}
