/*
 * Serves HTTP endpoints that validate an incremental-cache setting, report which cached analysis
 * models have data in the MonetDb cluster, and browse a data source's connection, databases,
 * tables, views and columns. The data-source endpoints follow one sequence: reject a missing or
 * malformed body, run ReviseDataSourceInfo with the storage session, run CheckDataSourceInfo with
 * the bridge factory, then call IDataSourceBridge or a provider utility inside a try. Failures in
 * that try are wrapped in an endpoint-specific AnalysisControllerException and returned as a JSON
 * body through BuildResultOnException. The cache-status endpoint compares the stored cached-model
 * documents against the schema names collected from every reachable cluster node.
 */
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Analysis.Modeling;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices;
using GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;
using GrapeCity.Enterprise.Server.AnalysisModel.ViewModels;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Server.AnalysisModel.Enum;
using Grapecity.Enterprise.MonetDb.Cluster.Client;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.AnalysisModel
{
    public partial class AnalysisController : NoCacheControllerBase<AnalysisController>
    {
        // API for validating incremental-setting configuration in instance properties..
        [HttpPost("/api/analysis/cachemode/incrementalsetting/validate")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ValidateIncrementalSetting(
            [FromBody] ValidateIncrementalSettingRequestViewModel viewModel,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IStorageSession storageSession,
            [FromServices] IHttpContextAccessor httpContextAccessor,
            [FromServices] IBindingValidatorFactory validatorFactory
        )
        {
            // Both bindings must carry a non-empty Binding string, because each is passed straight
            // into a BindingStruct below; a missing body or binding is reported as BadRequestBody
            // rather than thrown.
            if (viewModel == null ||
                viewModel.EntityBinding == null ||
                string.IsNullOrEmpty(viewModel.EntityBinding.Binding) ||
                viewModel.AttributeBinding == null ||
                string.IsNullOrEmpty(viewModel.AttributeBinding.Binding))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            // Only physical-table entities are accepted here; custom SQL and local entities get
            // the same BadRequestBody response as a malformed body.
            if (viewModel.EntityBinding.BindingType != ViewModelEntityBindingType.PhysicalTable)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }
            // ReviseDataSourceInfo runs before CheckDataSourceInfo, so the check sees
            // DataSourceInfo after the revise step has acted on it; its table-mapping output is
            // discarded because this endpoint does not need it.
            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out _, out var dataSourceReviseException))
            {
                return Json(BuildResultOnException(dataSourceReviseException));
            }
            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException dataSourceCheckException))
            {
                return Json(BuildResultOnException(dataSourceCheckException));
            }
            try
            {
                var datasourceUtility = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                var characterResolver =
                    new DataSourceCharacterResolver(datasourceUtility, viewModel.DataSourceInfo.Provider).Resolve();

                var embeddedDataSource = new EmbeddedDataSource
                {
                    ConnectionString = viewModel.DataSourceInfo.ConnectionString,
                    Provider = viewModel.DataSourceInfo.Provider,
                };

                // The validator is built from an EmbeddedDataSource holding only the connection
                // string and provider, and the using declaration disposes it when the try block
                // exits, whether by return or by exception.
                using var validator = validatorFactory.CreateValidator(embeddedDataSource);

                // The entity binding names the table and the attribute binding names the column
                // whose incremental setting is checked; the validator reports its reason through
                // the out error instead of throwing.
                if (!validator.ValidateIncrementalSetting(
                        new BindingStruct(viewModel.EntityBinding.Binding),
                        new BindingStruct(viewModel.AttributeBinding.Binding),
                        out var error))
                {
                    // This throw is caught by the catch below, which builds the response from
                    // ValidateIncrementalSettingFailed(e) with this exception as its argument.
                    throw AnalysisControllerException.ValidateIncrementalSettingFailed(error);
                }

                // Success carries no payload; the client only checks Succeeded.
                return Json(new ModelingApiResponse
                {
                    Succeeded = true,
                    Result = null
                });
            }
            catch (Exception e)
            {
                // Any failure, including provider lookup, resolver construction and the validation
                // failure thrown above, ends up here as a ValidateIncrementalSettingFailed
                // response.
                return Json(BuildResultOnException(AnalysisControllerException.ValidateIncrementalSettingFailed(e)));
            }
        }

        /// <summary>
        /// Get the cache data status of the cached models
        /// </summary>
        [HttpGet("/api/analysis/cachemode/cache/status")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        [Authorize("AdminOnly")]
        public async Task<IActionResult> GetAnalysisModelCacheStatus(
            [FromServices] IStorageSession session,
            [FromServices] IMonetDbClusterClient monetDbClusterClient,
            [FromServices] ILogger<AnalysisController> logger)
        {
            // Errors from the cluster are logged and swallowed inside the helpers, so a node that
            // cannot be reached only shrinks the schema set; only AnalysisControllerException is
            // caught here, and any other exception leaves this action unhandled.
            try
            {
                // The schema set is gathered before the documents are read, so each model is
                // checked against one snapshot of the cluster.
                var schemaNameSet = await GetSchemaNameSetAsync(monetDbClusterClient, logger);
                var documents = await GetCachedModelDocumentAsync(session);
                // A model is VALID when the schema name PatchSchemaName produces from its document
                // Id exists on any node; if the cluster is unreachable the set is empty and every
                // model is reported INVALID.
                var infoList = documents.Select(document => new CacheStatusInfo
                {
                    Id = document.Id,
                    Title = document.Title,
                    Modified = document.Modified,
                    CreatedBy = document.CreatedBy,
                    CacheDataStatus = schemaNameSet.Contains(PatchSchemaName(document.Id)) ? CacheDataStatus.VALID : CacheDataStatus.INVALID
                }).ToList();
                return Json(new CacheStatusResponseViewModel()
                {
                    Succeeded = true,
                    CacheStatusInfos = infoList
                });
            }
            catch (AnalysisControllerException e)
            {
                logger.LogError(e, "Failed to get Cached model status.");
                return Json(new CacheStatusResponseViewModel()
                {
                    Succeeded = false,
                    ErrorCode = e.ErrorCode
                });
            }
        }

        /// <summary>
        /// Reads every cached model through CacheModeManager and flattens each into a
        /// CachedModelDocument, taking Title from the stored document's Value while Id, CreatedBy
        /// and Modified come from the document itself.
        /// </summary>
        private static async Task<List<CachedModelDocument>> GetCachedModelDocumentAsync(IStorageSession session)
        {
            var cachedModels = await CacheModeManager.GetAllModels(session, session.Query<Grapecity.Enterprise.Server.Storage.Document>()).ConfigureAwait(false);

            return cachedModels.Select(document => new CachedModelDocument
                {
                    Id = document.Id,
                    CreatedBy = document.CreatedBy,
                    Modified = document.Modified,
                    Title = document.Value.Title
                }).ToList();
        }

        /// <summary>
        /// Builds the union of schema names across all cluster nodes; the nodes are queried one
        /// after another, and the HashSet removes names that appear on several nodes.
        /// </summary>
        private async Task<HashSet<string>> GetSchemaNameSetAsync(IMonetDbClusterClient monetDbClusterClient, ILogger<AnalysisController> logger)
        {
            var schemaNameSet = new HashSet<string>();

            // If the node list cannot be fetched this is an empty array, so the loop does nothing
            // and an empty set is returned.
            var nodes = await GetDbNodesAsync(monetDbClusterClient, logger);

            foreach (var monetDbNode in nodes)
            {
                // A node whose metadata request fails contributes no schemas, and the remaining
                // nodes are still queried.
                var schemaMetas = await GetMonetDbSchemaMetas(monetDbClusterClient, logger, monetDbNode);
                foreach (var schema in schemaMetas)
                {
                    schemaNameSet.Add(schema.Name);
                }
            }
            return schemaNameSet;
        }

        /// <summary>
        /// Returns all cluster nodes, or an empty array after logging when the client throws.
        /// </summary>
        private async Task<MonetDbNode[]> GetDbNodesAsync(IMonetDbClusterClient monetDbClusterClient, ILogger<AnalysisController> logger)
        {
            MonetDbNode[] monetDbNodes;
            try
            {
                // RequestAborted ties the call to the client connection; a cancellation exception
                // raised by it is also caught below, so an aborted request yields an empty node
                // list.
                monetDbNodes = await monetDbClusterClient.GetAllMonetDbNodesAsync(HttpContext.RequestAborted);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get monetDb nodes.");
                monetDbNodes = Array.Empty<MonetDbNode>();
            }

            return monetDbNodes;
        }

        /// <summary>
        /// Returns the schema metadata of one node, or an empty array after logging the node id
        /// when the request throws.
        /// </summary>
        private async Task<MonetDbSchemaMeta[]> GetMonetDbSchemaMetas(IMonetDbClusterClient monetDbClusterClient, ILogger<AnalysisController> logger, MonetDbNode monetDbNode)
        {
            MonetDbSchemaMeta[] monetDbSchemas;
            try
            {

                // The node's metadata is fetched as a whole and only its Schemas array is used.
                var monetDbMeta = await monetDbClusterClient.GetMonetDbMeta(monetDbNode, HttpContext.RequestAborted);
                monetDbSchemas = monetDbMeta.Schemas;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get monetDb meta，nodeId=" + monetDbNode.NodeID);
                monetDbSchemas = Array.Empty<MonetDbSchemaMeta>();
            }

            return monetDbSchemas;
        }

        // API for testing connection with specified DataSource Provider and ConnectionString
        [HttpPost("/api/analysis/connect")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult TestConnection(
            [FromBody] TestConnectionRequestViewModel viewModel,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IStorageSession storageSession)
        {
            // The null check covers only the body; a missing DataSourceInfo is left to the revise
            // and check steps below.
            if (viewModel == null)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out _, out var dataSourceReviseException))
            {
                return Json(BuildResultOnException(dataSourceReviseException));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException dataSourceCheckException))
            {
                return Json(BuildResultOnException(dataSourceCheckException));
            }

            try
            {
                // TestConnection returns nothing; success is the absence of an exception, and any
                // exception is reported as ConnectToDatabaseFailed.
                datasourceBridge.TestConnection(viewModel.DataSourceInfo.Provider, viewModel.DataSourceInfo.ConnectionString);
                return Json(new ModelingApiResponse { Succeeded = true });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(AnalysisControllerException.ConnectToDatabaseFailed(ex)));
            }
        }

        // API for listing database names from specified DataSource Provider and ConnectionString
        [HttpPost("/api/analysis/databases")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ListDataBases(
            [FromBody] ListDataBasesRequestViewModel viewModel,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IStorageSession storageSession)
        {
            if (viewModel == null)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out _, out var dataSourceReviseException))
            {
                return Json(BuildResultOnException(dataSourceReviseException));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException dataSourceCheckException))
            {
                return Json(BuildResultOnException(dataSourceCheckException));
            }

            try
            {
                // The database list is wrapped in an anonymous object, so the JSON result has a
                // single Databases property.
                var result = datasourceBridge.ListDatabases(viewModel.DataSourceInfo.Provider, viewModel.DataSourceInfo.ConnectionString);
                return Json(new ModelingApiResponse { Succeeded = true, Result = new { Databases = result } });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(AnalysisControllerException.GetDatabasesFailed(ex)));
            }
        }

        // API for listing table names from specified DataSource Provider and ConnectionString
        [HttpPost("/api/analysis/tables")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ListTableNames(
            [FromBody] ListTableNamesRequestViewModel viewModel,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IStorageSession storageSession)
        {
            if (viewModel == null)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Unlike the other endpoints, this one keeps the table-mapping info from
            // ReviseDataSourceInfo, because it supplies the aliases shown next to each table and
            // view.
            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out var tableMappingInfo, out var dataSourceReviseException))
            {
                return Json(BuildResultOnException(dataSourceReviseException));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException dataSourceCheckException))
            {
                return Json(BuildResultOnException(dataSourceCheckException));
            }

            try
            {
                // The map goes from a table's original name to its display name; it stays empty
                // when no mapping info is returned, which leaves every alias empty.
                Dictionary<string, string> mappingConfigsDic = new Dictionary<string, string>();
                if (tableMappingInfo != null)
                {
                    // define selecteed tables for a specific database
                    foreach (var selectedTable in tableMappingInfo)
                    {
                        // Dictionary.Add throws on a repeated TableOriginalName, so a duplicate
                        // entry makes the whole request fail through the outer catch as
                        // GetTablesFailed.
                        mappingConfigsDic.Add(selectedTable.TableOriginalName, selectedTable.TableDisplayName);
                    }
                }

                // The utility builds each Binding in the provider's own form of a fully qualified
                // name.
                var dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                // Tables and views are read as DataTables whose rows expose TableName and
                // TableSchema columns, accessed by name below.
                var tables = datasourceBridge.ListTables(viewModel.DataSourceInfo.Provider, viewModel.DataSourceInfo.ConnectionString);
                var views = datasourceBridge.ListViews(viewModel.DataSourceInfo.Provider, viewModel.DataSourceInfo.ConnectionString);
                var result = new ListTableNamesResponseViewModel
                {
                    Tables = tables.Rows.Cast<DataRow>().Select(dr =>
                    {
                        var tableName = dr["TableName"].ToString();
                        // Providers listed in PROVIDER_WITH_NO_SCHEMA, matched on the lower-cased
                        // provider name, get a null schema, so both Schema and the qualified
                        // Binding leave it out.
                        var tableSchmea = Constants.PROVIDER_WITH_NO_SCHEMA.Contains(viewModel.DataSourceInfo.Provider.ToLower())
                            ? null : dr["TableSchema"]?.ToString();
                        string aliasTableName = string.Empty;
                        try
                        {
                            // The lookup key is "schema.table" when the row has a schema and the
                            // bare table name otherwise; the row's TableSchema is used here even
                            // when the displayed schema was nulled above.
                            var mappingTableName = string.IsNullOrEmpty(dr["TableSchema"]?.ToString()) ? tableName : dr["TableSchema"]?.ToString() + "." + tableName;
                            // Only the last dot-separated segment of the display name becomes the
                            // alias: a display name of "sales.Orders" gives "Orders", and "Orders"
                            // stays "Orders".
                            string[] spiltTableName = mappingConfigsDic[mappingTableName].Split('.');
                            aliasTableName = spiltTableName[spiltTableName.Length - 1];
                        }
                        catch
                        {
                            // A table without a mapping entry makes the indexer throw
                            // KeyNotFoundException, and this catch turns that into an empty alias
                            // instead of failing the listing.
                            aliasTableName = string.Empty;
                        }

                        return new TableNameViewModel
                        {
                            Table = tableName,
                            Schema = tableSchmea,
                            Alias = aliasTableName,
                            Binding = dsUtil.GetFullyQualifiedName(tableSchmea, tableName),
                        };
                    }).ToList(),
                    Views = views.Rows.Cast<DataRow>().Select(dr =>
                    {
                        // Views are resolved exactly like tables: the same schema rule, the same
                        // alias lookup against the same map, and the same Binding construction.
                        var viewName = dr["TableName"].ToString();
                        var viewSchema = Constants.PROVIDER_WITH_NO_SCHEMA.Contains(viewModel.DataSourceInfo.Provider.ToLower()) 
                            ? null : dr["TableSchema"]?.ToString();
                        string aliasViewName = string.Empty;
                        try
                        {
                            // Views share the mapping dictionary with tables, so a view is aliased
                            // only if its qualified name was listed among the mapped tables.
                            var mappingTableName = string.IsNullOrEmpty(dr["TableSchema"]?.ToString()) ? viewName : dr["TableSchema"]?.ToString() + "." + viewName;
                            string[] spiltTableName = mappingConfigsDic[mappingTableName].Split('.');
                            aliasViewName = spiltTableName[spiltTableName.Length - 1];
                        }
                        catch
                        {
                            // As with tables, an unmapped view keeps an empty alias.
                            aliasViewName = string.Empty;
                        }

                        return new ViewNameViewModel
                        {
                            Table = viewName,
                            Schema = viewSchema,
                            Alias = aliasViewName,
                            Binding = dsUtil.GetFullyQualifiedName(viewSchema, viewName),
                        };
                    }).ToList(),
                };

                // The result holds both lists, each in the order the bridge returned its rows.
                return Json(new ModelingApiResponse { Succeeded = true, Result = result });
            }
            catch (Exception ex)
            {
                return Json(BuildResultOnException(AnalysisControllerException.GetTablesFailed(ex)));
            }
        }

        /// <summary>
        /// API for listing column names from specified DataSource Provider and ConnectionString
        /// </summary>
        [HttpPost("/api/analysis/columns")]
        [ProducesResponseType(typeof(ModelingApiResponse), 200)]
        public IActionResult ListColumnNames(
            [FromBody] ListColumnNamesRequestViewModel viewModel,
            [FromServices] IDataSourceBridgeFactory datasourceBridgeFactory,
            [FromServices] IDataSourceBridge datasourceBridge,
            [FromServices] IStorageSession storageSession)
        {
            // The entity binding must be present with a non-empty Binding, since it is either the
            // SQL text or the table reference used below.
            if (viewModel == null || viewModel.EntityBinding == null || string.IsNullOrEmpty(viewModel.EntityBinding.Binding))
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            // Local entities are rejected; physical tables and custom SQL tables continue to the
            // data source.
            if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.LocalEntity)
            {
                return Json(BuildResultOnException(AnalysisControllerException.BadRequestBody));
            }

            if (!ReviseDataSourceInfo(viewModel.DataSourceInfo, storageSession, out var tableMappingInfo, out var dataSourceReviseException))
            {
                return Json(BuildResultOnException(dataSourceReviseException));
            }

            if (!CheckDataSourceInfo(viewModel.DataSourceInfo, datasourceBridgeFactory, out AnalysisControllerException dataSourceCheckException))
            {
                return Json(BuildResultOnException(dataSourceCheckException));
            }
            // Both branches below return column names paired with a Binding quoted by the provider
            // utility, so callers can insert each Binding into SQL unchanged.
            try
            {
                var dsUtil = datasourceBridgeFactory.GetUtility(viewModel.DataSourceInfo.Provider);
                var characterResolver = new DataSourceCharacterResolver(dsUtil, viewModel.DataSourceInfo.Provider).Resolve();

                // For a custom SQL entity the columns come from running the SQL rather than from
                // schema metadata, because the result shape is known only after execution.
                if (viewModel.EntityBinding.BindingType == ViewModelEntityBindingType.CustomSQLTable)
                {
                    // The utility may return several candidate preview statements, each limited to
                    // one row; they are tried in order until one runs.
                    string[] columnGenerateSQLs = dsUtil.GeneratePreviewSQLs(viewModel.EntityBinding.Binding, RowCountLimit: 1);
                    Exception executeSqlExecption = null;
                    foreach (string columnGenerateSQL in columnGenerateSQLs)
                    {
                        try
                        {
                            // The first statement that runs decides the result: its column names
                            // are read from the preview result and returned at once, so later
                            // candidates are not tried.
                            var previewResult = datasourceBridge.PreviewBySQL(viewModel.DataSourceInfo.Provider, viewModel.DataSourceInfo.ConnectionString, columnGenerateSQL, 1, false, null);
                            var sqlColumnNameList = new List<string>();
                            foreach (var column in previewResult.Columns)
                            {
                                sqlColumnNameList.Add(column.Name);
                            }
                            var sqlColumnNames = sqlColumnNameList.Select(colName => new ColumnNameViewModel()
                            {
                                Column = colName,
                                Binding = dsUtil.QuoteName(colName)
                            }).ToList();
                            return Json(new ModelingApiResponse { Succeeded = true, Result = new ListColumnNamesResponseViewModel { Columns = sqlColumnNames } });
                        }
                        catch (Exception e)
                        {
                            // Only the most recent failure is kept, so if every candidate fails
                            // the last statement's error is the one reported.
                            executeSqlExecption = e;
                        }
                    }
                    // The stored exception is rethrown into the outer catch, which reports it as
                    // GetColumnsFailed.
                    throw executeSqlExecption;
                }

                // Other binding types read their column metadata through GetColumnInfos, which
                // receives the bridge, the provider utility and the resolved identifier-character
                // rules.
                var columns = GetColumnInfos(viewModel.EntityBinding, viewModel.DataSourceInfo, datasourceBridge, characterResolver, dsUtil);
                var columnNames = columns.Select(col => new ColumnNameViewModel()
                {
                    Column = col.ColumnName,
                    Binding = dsUtil.QuoteName(col.ColumnName)
                }).ToList();
                // The column order follows the order GetColumnInfos returned them in.
                return Json(new ModelingApiResponse { Succeeded = true, Result = new ListColumnNamesResponseViewModel { Columns = columnNames } });
            }
            catch (Exception ex)
            {
                // Every failure, from provider lookup to the rethrown preview error, is reported
                // as GetColumnsFailed.
                return Json(BuildResultOnException(AnalysisControllerException.GetColumnsFailed(ex)));
            }
        }
    }
}
