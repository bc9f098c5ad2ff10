/*
 * Bridges dataset callers to database providers. It checks the provider name and the current
 * user's claim-based contexts against the connection string, then obtains a connection from the
 * provider manager, or an in-memory connection for Json memorydb mode. Over that connection it
 * runs schema queries, connection tests or SQL previews. Each schema method follows the same
 * order: check contexts, create the connection, open it, query it, and dispose the connection at
 * the end. Failures at each stage are wrapped in DataProviderServiceException with their own error
 * code, so callers can tell creation, opening, execution and reading failures apart.
 */
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;
using BelrovanAnalysisService_Facade = GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security.Claims;
using AnalysisServiceEntityParameterDataType =
    GrapeCity.Enterprise.AnalysisService.Facade.EntityParameterDataType;
using EntityParameterDataType =
    GrapeCity.Enterprise.AnalysisModel.Provider.Facade.EntityParameterDataType;
using IEntityParameter =
    GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IEntityParameter;
using IColumnInfo =
    GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IColumnInfo;
using IPreviewResult =
    GrapeCity.Enterprise.AnalysisModel.Provider.Facade.IPreviewResult;
using Microsoft.Extensions.Logging.Abstractions;


namespace Grapecity.Enterprise.Server.Dataset.Services.Interactions
{
    internal sealed class DataProviderService : IDataSourceBridge
    {

        /// <summary>
        /// Source of provider info and connections; ValidateProvider, CreateConnectionImpl,
        /// TestConnection, FillContextIntoConnectionString and GetEntityParameters all consult it.
        /// </summary>
        private readonly IProviderManager _providerManager;
        /// <summary>
        /// Claims of the user; only their Type values are read, by ValidateContexts, to compare
        /// against the contexts a connection string requires.
        /// </summary>
        private readonly IEnumerable<Claim> _userClaims;
        private readonly ILogger _logger;

        /// <summary>
        /// Read only by TestConnection, for the proxy URI and authentication header passed to the
        /// connection tester.
        /// </summary>
        private readonly IProviderManagerFactory _providerManagerFactory;

        //MemoryDB变更处理
        private readonly IMemoryDbProvider _memoryDbProvider;
        /// <summary>
        /// Dependency-injection entry point: takes the claims of the current HTTP request's user
        /// and forwards to the internal constructor, which binds the service to that request's
        /// user.
        /// </summary>
        public DataProviderService(
            IProviderManager providerManager,
            ILoggerFactory loggerFactory,
            IHttpContextAccessor httpContextAccessor,
            IProviderManagerFactory providerManagerFactory,
            IDatabaseOperationService databaseOperationService
            )
            : this(providerManager, loggerFactory, httpContextAccessor.HttpContext.User.Claims,providerManagerFactory, databaseOperationService)
        {
        }

        /// <summary>
        /// Lets callers supply claims directly. A null logger factory falls back to a no-op logger.
        /// The memory-db provider is read once from the database operation service and reused for
        /// every Json memorydb connection.
        /// </summary>
        internal DataProviderService(
            IProviderManager providerManager,
            ILoggerFactory loggerFactory,
            IEnumerable<Claim> userClaims,
            IProviderManagerFactory providerManagerFactory,
              IDatabaseOperationService databaseOperationService)
        {
            _providerManager = providerManager;
            _userClaims = userClaims;
            _logger = loggerFactory?.CreateLogger<DataProviderService>() ?? NullLogger<DataProviderService>.Instance;
            _providerManagerFactory = providerManagerFactory;
            _memoryDbProvider= databaseOperationService.MemoryDbProvider;
        }

        /// <summary>
        /// Validates the provider name, then returns only the connection and discards the provider
        /// info.
        /// </summary>
        public DbConnection CreateConnection(string providerName, string connectionString)
        {
            var (connection, providerInfo) = CreateConnectionImpl(providerName, connectionString);
            return connection;
        }

        /// <summary>
        /// Same as CreateConnection but skips ValidateProvider, so the provider name reaches
        /// connection creation without the empty or registration checks.
        /// </summary>
        public DbConnection CreateLocalEntityConnection(string providerName, string connectionString)
        {
            var (connection, providerInfo) =
                CreateConnectionImpl(providerName, connectionString, ignoreValidate: true);
            return connection;
        }

        /// <exception cref="DataProviderServiceException"></exception>
        private (DbConnection connection, ProviderInfoBase providerInfo) CreateConnectionImpl(string providerName, string connectionString, bool ignoreValidate = false)
        {
            // Validation sits outside the try block, so ProviderNotAssigned and
            // ProviderNotRegistered reach the caller as they are instead of being rewrapped as
            // CreateConnectionFailed.
            if (!ignoreValidate)
            {
                this.ValidateProvider(providerName);
            }

            try
            {
                //Memorydb统一管理逻辑处理
                if (providerName=="Json"&& connectionString.Contains("queryMode=memorydbSerivce",StringComparison.OrdinalIgnoreCase))
                {
                    // A Json provider whose connection string contains queryMode=memorydbSerivce,
                    // in any letter case, gets a MemorydbConnection over the shared memory-db
                    // provider instead of a provider-manager connection. Provider info is still
                    // looked up because PreviewBySQL needs it to build preview SQL.
                    var providerInfo = _providerManager.GetProviderInfo(providerName);
                    return (new Grapecity.Enterprise.Server.Dataset.AnalysisPluginInteraction.MemorydbInteraction.MemorydbConnection(connectionString,_memoryDbProvider),providerInfo);
                }
                else
                {
                    return _providerManager.CreateConnection(providerName, connectionString);
                }
               
            }

            catch (Exception ex)
            {
                // A failure in either branch becomes CreateConnectionFailed, with the original
                // exception kept as the inner exception.
                throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.CreateConnectionFailed, ex);
            }
        }

        /// <summary>
        /// Returns the column schema with an IsUnique column appended.
        /// </summary>
        public DataTable ListColumns(string providerName, string connectionString, (string? schema, string? table)[]? restrictions = null)
        {
            this.ValidateContexts(connectionString);
            using (var connection = this.CreateConnection(providerName, connectionString))
            {
                OpenConnection(connection);

                try
                {
                    DataTable columnDataTable;
                    DataTable uniqueColumnDataTable = null;
                    // One to five restrictions are sent to the provider as one columns query each,
                    // with catalog and column left null and schema and table from the pair, and
                    // the results are merged. No restrictions, or more than five, fetches every
                    // column and filters in memory.
                    if (restrictions != null && restrictions.Length > 0 && restrictions.Length <= 5)
                    {
                        columnDataTable = GetSchemaWithRestrictions(
                            (restriction) => ((IGetUnifiedSchema)connection).GetSchema("columns", new string?[] { null, restriction.schema, restriction.table, null }),
                            restrictions);
                        // Unique columns are fetched only when some column came back, so
                        // uniqueColumnDataTable is set whenever the IsUnique check below reads it.
                        if (columnDataTable.Rows.Count > 0)
                            uniqueColumnDataTable = GetSchemaWithRestrictions(
                            (restriction) => ((IGetUnifiedSchema)connection).GetSchema("uniquecolumns", new string?[] { null, restriction.schema, restriction.table, null }),
                            restrictions);
                    }
                    else
                    {
                        columnDataTable = ((IGetUnifiedSchema)connection).GetSchema("columns");
                        FilterDataRows(columnDataTable, r => r["TableSchema"] as string, r => r["TableName"] as string, restrictions);
                        if (columnDataTable.Rows.Count > 0)
                        {
                            uniqueColumnDataTable = ((IGetUnifiedSchema)connection).GetSchema("uniquecolumns");
                            FilterDataRows(uniqueColumnDataTable, r => r["Schema"] as string, r => r["Table"] as string, restrictions);
                        }
                    }

                    // The column is added to every result. All rows stay DBNull when there are no
                    // columns or no unique-column rows; otherwise each row gets true or false.
                    columnDataTable.Columns.Add("IsUnique", typeof(bool));
                    if (columnDataTable.Rows.Count > 0 && uniqueColumnDataTable.Rows.Count > 0)
                    {
                        foreach (DataRow colDr in columnDataTable.Rows)
                        {
                            // A column is unique when some uniquecolumns row has the same schema,
                            // table and column name; for example, dbo.Orders.Id is true only if a
                            // row (dbo, Orders, Id) exists. Every unique row is scanned for each
                            // column.
                            colDr["IsUnique"] = uniqueColumnDataTable.Rows.Cast<DataRow>().Any(unq =>
                                colDr["TableSchema"] as string == unq["Schema"] as string &&
                                colDr["TableName"] as string == unq["Table"] as string &&
                                colDr["ColumnName"] as string == unq["Column"] as string);
                        }
                    }

                    return columnDataTable;
                }
                catch (Exception ex)
                {
                    throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.GetColumnsFailed, ex);
                }
            }
        }

        /// <summary>
        /// Returns foreign keys. The schema is always fetched whole and then filtered in memory.
        /// </summary>
        public DataTable ListForeignKeys(string providerName, string connectionString, (string? schema, string? table)[]? restrictions = null)
        {
            this.ValidateContexts(connectionString);
            using (var connection = this.CreateConnection(providerName, connectionString))
            {
                OpenConnection(connection);

                try
                {
                    DataTable foreignKeyTable;
                    foreignKeyTable = ((IGetUnifiedSchema)connection).GetSchema("foreignkeys");
                    if (restrictions != null && restrictions.Any())
                    {
                        // The two filters run one after the other, so a key survives only if both
                        // its own table and its referenced table match some restriction. With the
                        // single restriction (null, Orders), a key from Orders to Customers is
                        // dropped; adding (null, Customers) keeps it.
                        FilterDataRows(foreignKeyTable, r => r["Schema"] as string, r => r["Table"] as string, restrictions);
                        FilterDataRows(foreignKeyTable, r => r["ReferencedSchema"] as string, r => r["ReferencedTable"] as string, restrictions);
                    }

                    return foreignKeyTable;
                }
                catch (Exception ex)
                {
                    throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.GetForeignKeysFailed, ex);
                }
            }
        }

        /// <summary>
        /// Returns the tables schema unfiltered. The connection must implement IGetUnifiedSchema;
        /// otherwise the cast fails inside the try and is reported as GetTablesFailed, and
        /// ListViews handles it the same way.
        /// </summary>
        public DataTable ListTables(string providerName, string connectionString)
        {
            this.ValidateContexts(connectionString);
            using (var connection = this.CreateConnection(providerName, connectionString))
            {
                OpenConnection(connection);
                try
                {
                    return ((IGetUnifiedSchema)connection).GetSchema("tables");
                }
                catch (Exception ex)
                {
                    throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.GetTablesFailed, ex);
                }
            }
        }

        public DataTable ListViews(string providerName, string connectionString)
        {
            this.ValidateContexts(connectionString);
            using (var connection = this.CreateConnection(providerName, connectionString))
            {
                OpenConnection(connection);
                try
                {
                    return ((IGetUnifiedSchema)connection).GetSchema("views");
                }
                catch (Exception ex)
                {
                    throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.GetViewsFailed, ex);
                }
            }
        }

        /// <summary>
        /// Checks contexts and provider, then blocks on the asynchronous connection test, which
        /// goes through the provider factory's proxy.
        /// </summary>
        public void TestConnection(string providerName, string connectionString)
        {
            this.ValidateContexts(connectionString);
            this.ValidateProvider(providerName);
            try
            {
                var connectResult = ConnectionTester.TryToConnectAsync(providerName, connectionString, _providerManager, _providerManagerFactory.ProxyProvider.ProxyUri, _providerManagerFactory.ProxyProvider.AuthenticationHeaderValue).Result;
                // The tester reports a connection without a database by returning the string
                // NoConfigedDatabase rather than by throwing.
                if (connectResult == "NoConfigedDatabase")
                {
                    throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.DatabaseNotConfigured, null);
                }
            }
            catch (Exception ex)
            {
                // Everything thrown here, including the DatabaseNotConfigured exception just
                // above, becomes TestConnectionFailed. Blocking on Result wraps task failures in
                // an AggregateException, so its inner exception is unwrapped; a
                // DataProviderServiceException is kept whole as the inner exception.
                throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.TestConnectionFailed, ex.InnerException != null && ex is not DataProviderServiceException ? ex.InnerException : ex);
            }
        }

        /// <summary>
        /// Runs SQL and returns its columns and rows as an in-memory preview. A null rowLimit is
        /// treated as 0; -1 asks for columns only. On the fallback path, only a positive limit caps
        /// the rows.
        /// </summary>
        public IPreviewResult PreviewBySQL(
            string providerName, string connectionString, string sql, int? rowLimit, bool formatResult = false, IList<(string name, object value, bool isDate)>? parameters = null)
        {
            this.ValidateContexts(connectionString);
            this.ValidateProvider(providerName);
            // Declared outside the try so the outer finally can dispose it, including when
            // creation or opening fails partway.
            DbConnection? connection = null;
            try
            {
                var (conn, providerInfo) = this.CreateConnectionImpl(providerName, connectionString);
                connection = conn;
                OpenConnection(connection);

                int limitCount = rowLimit ?? 0;
                // For -1, the SQL is wrapped so it returns no rows but still yields its columns.
                // Otherwise the provider supplies candidate preview statements, which are tried in
                // order.
                string[] queryCandidateSqlList = limitCount == -1 ? 
                    new[] { AddWhereFalseCondition(sql) }
                    : providerInfo.FuncGetPreviewSql(sql, limitCount);
                // sourceTable and resourceCleanUp are captured by GetTableContext; each reader it
                // opens registers a close action there, so readers can be released once the rows
                // have been read.
                SourceTable? sourceTable = null;
                // 读取数据之后需要释放资源
                ResourceCleanUp resourceCleanUp = new ResourceCleanUp();

                // 从原始SQL拼接普通WHERE条件预览SQL
                IResultProvider? tableContext = null;
                // The first candidate that executes is used. A failing candidate is written to the
                // console and the next one is tried.
                foreach (var primitiveSql in queryCandidateSqlList)
                {
                    try
                    {
                        tableContext = GetTableContext(primitiveSql);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // 取不到时，异常处理（silently失败）
                        System.Console.WriteLine(ex.Message);
                    }
                }

                // When no candidate ran, the original SQL is executed as written and a positive
                // limit is applied through Limit(0, limitCount). A failure here is reported as
                // ExecuteSqlFailed.
                if (tableContext == null)
                {
                    try
                    {
                        var tableContextWhereTop = GetTableContext(sql);
                        tableContext = 
                            limitCount > 0 ? tableContextWhereTop.Limit(0, limitCount, new GlobalExecuteContext()) : tableContextWhereTop;
                    }
                    catch (Exception ex)
                    {
                        throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.ExecuteSqlFailed, ex);
                    }
                }

                try
                {
                    // formatResult wraps the result with the preview formatter config; otherwise
                    // the table context is read directly.
                    IResultProvider resultProvider =
                        formatResult
                            ? tableContext.FormatData(new BelrovanPreviewDataFormatterConfig())
                            : tableContext;

                    // Columns and rows are materialized here, before the finally below closes the
                    // readers and the outer finally disposes the connection.
                    return new PreviewResult()
                    {
                        Columns = resultProvider.GetColumns().Select(c => new ColumnInfo() { Name = c.ColumnName, ReaderFieldType = c.DataType }).ToList(),
                        Rows = resultProvider.GetRows().ToList()
                    };
                }
                catch (Exception ex)
                {
                    throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.ReadSqlDataFailed, ex);
                }
                finally
                {
                    try
                    {
                        // A release failure is only logged, so it does not replace the returned
                        // preview or the ReadSqlDataFailed exception.
                        resourceCleanUp?.Release();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, "Failed to release connection resource.");
                    }
                }

                // Supplementary method.
                TableContext GetTableContext(string primitiveSql)
                {
                    // Runs one statement on the shared connection with every caller parameter
                    // attached. Each parameter's IsDate flag is set through GCDbParameter.
                    DbCommand command = connection.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = primitiveSql;
                    if (parameters != null && parameters.Count > 0)
                    {
                        foreach (var parameter in parameters)
                        {
                            var commandParameter = command.CreateParameter();
                            commandParameter.ParameterName = parameter.name;
                            commandParameter.Value = parameter.value;
                            (commandParameter as GCDbParameter).IsDate = parameter.isDate;
                            command.Parameters.Add(commandParameter);
                        }
                    }
                    var reader = command.ExecuteReader();
                    // The reader is loaded into a SourceTable and its close action is registered
                    // for later. A statement that throws in ExecuteReader registers nothing.
                    sourceTable = SourceTable.InitiateFromReader(reader, null, null);
                    resourceCleanUp.Add(() =>
                    {
                        if (!reader.IsClosed)
                        {
                            reader.Close();
                        }
                    });

                    return sourceTable.ToTableContext();
                }
            }
            finally
            {
                // Runs after the inner finally, so registered readers are closed before the
                // connection is disposed.
                connection?.Dispose();
            }
        }

        /// <summary>
        /// Turns SELECT a FROM t into SELECT * FROM (SELECT a FROM t) TMP WHERE 1 = 0, which
        /// returns zero rows but keeps the column list.
        /// </summary>
        static string AddWhereFalseCondition(string sql)
        {
            return "SELECT * FROM (" + sql + ") TMP WHERE 1 = 0";
        }


        /// <summary>
        /// Collects the user's distinct claim types and asks ConnectionStringChecker which contexts
        /// the connection string needs but the user lacks. Missing names are joined with commas,
        /// for example Region,Dept, into the contexts placeholder of UserContextMissed.
        /// </summary>
        private void ValidateContexts(string connectionString)
        {
            var userContexts = _userClaims.Select(c => c.Type).Distinct().ToList();
            var missedContexts = ConnectionStringChecker.CheckContexts(connectionString, userContexts);
            if (missedContexts.Count > 0)
            {
                var missedCtxValue = string.Join(",", missedContexts);
                throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.UserContextMissed, "contexts", missedCtxValue, null);
            }
        }

        /// <summary>
        /// Open failures become OpenConnectionFailed, so they stay distinct from the schema and
        /// query errors raised after opening.
        /// </summary>
        private static void OpenConnection(DbConnection connection)
        {
            try
            {
                connection.Open();
            }
            catch (Exception ex)
            {
                throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.OpenConnectionFailed, ex);
            }
        }

        /// <summary>
        /// Runs one schema query per restriction and appends its rows to the first returned table.
        /// Rows are copied as value arrays, because a DataRow can belong to only one table. The
        /// result is null only for an empty restriction list, which ListColumns never passes.
        /// </summary>
        private static DataTable GetSchemaWithRestrictions(
            Func<(string? schema, string table), DataTable> funcGetSchema,
            (string? schema, string table)[] restrictions)
        {
            DataTable? resultDataTable = null;
            foreach (var restriction in restrictions)
            {
                var dt = funcGetSchema.Invoke(restriction);
                if (resultDataTable == null)
                {
                    resultDataTable = dt;
                    continue;
                }

                foreach (DataRow row in dt.Rows)
                {
                    resultDataTable.Rows.Add(row.ItemArray);
                }
            }

            return resultDataTable;
        }

        /// <summary>
        /// Keeps rows that match any restriction; a null or empty schema or table part matches
        /// anything. For example, (null, Orders) keeps Orders in every schema. Null or empty
        /// restrictions leave the table unchanged.
        /// </summary>
        private static void FilterDataRows(DataTable dataTable, Func<DataRow, string?> funcGetSchema,
            Func<DataRow, string?> funcGetTable, (string? schema, string? table)[]? restrictions)
        {
            if (restrictions != null && restrictions.Any())
            {
                var filteredRowItemArrays = dataTable.Rows.Cast<DataRow>().Where(
                        r => restrictions.Any(restriction =>
                            (string.IsNullOrEmpty(restriction.schema) || restriction.schema == funcGetSchema(r)) &&
                            (string.IsNullOrEmpty(restriction.table) || restriction.table == funcGetTable(r)))).Select(r => r.ItemArray)
                    .ToArray();

                // Matching rows were copied to value arrays first, because Clear removes the
                // DataRow objects themselves from the table.
                dataTable.Rows.Clear();
                foreach (var rowArray in filteredRowItemArrays)
                {
                    dataTable.Rows.Add(rowArray);
                }
            }
        }

        /// <summary>
        /// A null or empty name is rejected as ProviderNotAssigned. A name for which the provider
        /// manager returns no info is rejected as ProviderNotRegistered, with the name filled into
        /// the message.
        /// </summary>
        private void ValidateProvider(string providerName)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.ProviderNotAssigned,
                    null);
            }

            var providerInfo = _providerManager.GetProviderInfo(providerName);
            if (providerInfo == null)
            {
                throw new DataProviderServiceException(
                    DataProviderServiceException.ErrorCodes.ProviderNotRegistered, "provider", providerName, null);
            }
        }

        /// <summary>
        /// Lists databases through IGetDatabases. A connection without that interface fails the
        /// cast inside the try and is reported as GetDatabasesFailed.
        /// </summary>
        public IReadOnlyList<string> ListDatabases(string providerName, string connectionString)
        {
            this.ValidateContexts(connectionString);
            using (var connection = this.CreateConnection(providerName, connectionString))
            {
                OpenConnection(connection);
                try
                {
                    return ((IGetDatabases)connection).GetDatabases();
                }
                catch (Exception ex)
                {
                    throw new DataProviderServiceException(DataProviderServiceException.ErrorCodes.GetDatabasesFailed, ex);
                }
            }
        }

        /// <summary>
        /// Delegates to the provider manager with no context or provider validation.
        /// </summary>
        public string FillContextIntoConnectionString(string connectionString)
        {
            return _providerManager.FillContextWithConnectionString(connectionString);
        }

        /// <summary>
        /// Sets IsDate on a GCDbParameter; any other parameter, or null, is returned unchanged.
        /// </summary>
        public DbParameter MarkCommandParameterIsDate(DbParameter commandParameter)
        {
            if (commandParameter is GCDbParameter gCDbParameter && commandParameter != null)
            {
                gCDbParameter.IsDate = true;
                return gCDbParameter;
            }
            return commandParameter;
        }


        /// <summary>
        /// Copies the helper's parameter lists into a new dictionary under the same keys, wrapping
        /// each analysis-service parameter in a facade parameter. An unsupported value type throws
        /// during that conversion.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyList<IEntityParameter>> GetEntityParameters(string provider, string connectionString)
        {
            var entityParameterDickTionary = EntityParameterDictionaryHelper.GetEntityParameterDictionary(_providerManager, provider, connectionString);
            var dictionary = new Dictionary<string, IReadOnlyList<IEntityParameter>>();
            foreach (var entityParameters in entityParameterDickTionary)
            {
                dictionary.Add(entityParameters.Key, entityParameters.Value.Select(v => new ProviderFacadeEntityParameter(v)).ToList());
            }
            return dictionary;
        }

        private class ProviderFacadeEntityParameter : IEntityParameter
        {
            public string ParameterName { get; }
            public string LiteralValue { get; }
            public EntityParameterDataType ValueType { get; }
            public bool IsMultivalued { get; }

            public ProviderFacadeEntityParameter(BelrovanAnalysisService_Facade.IEntityParameter parameter)
            {
                ParameterName = parameter.ParameterName;
                LiteralValue = parameter.LiteralValue;
                ValueType = ConvertEnumType(parameter.ValueType);
                IsMultivalued = parameter.IsMultivalued;
            }

            /// <summary>
            /// Date and DateTime both map to DateTime, Number to Float, Boolean to Bit and Text to
            /// String. Any other value throws InvalidOperationException, which then surfaces from
            /// GetEntityParameters.
            /// </summary>
            private static EntityParameterDataType ConvertEnumType(AnalysisServiceEntityParameterDataType dataType) => dataType switch
            {
                AnalysisServiceEntityParameterDataType.Number => EntityParameterDataType.Float,
                AnalysisServiceEntityParameterDataType.Date => EntityParameterDataType.DateTime,
                AnalysisServiceEntityParameterDataType.DateTime => EntityParameterDataType.DateTime,
                AnalysisServiceEntityParameterDataType.Boolean => EntityParameterDataType.Bit,
                AnalysisServiceEntityParameterDataType.Text => EntityParameterDataType.String,
                _ => throw new InvalidOperationException("Unsupported EntityParameterDataType enumeration value."),
            };
        }


        /// <summary>
        /// Settable holder that PreviewBySQL fills with materialized columns and rows.
        /// </summary>
        private class PreviewResult : IPreviewResult
        {
            public IReadOnlyList<IColumnInfo> Columns { get; set; }
            public IEnumerable<IEnumerable<object>> Rows { get; set; }
        }

        private class ColumnInfo : IColumnInfo
        {
            public string Name { get; set; }
            public Type ReaderFieldType { get; set; }
        }

    }
}
