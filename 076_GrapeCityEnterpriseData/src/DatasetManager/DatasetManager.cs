/*
 * Runs dataset queries and previews against configured data sources, and copies a data source's
 * tables into extraction storage. Dataset queries go from the public QueryData variants into
 * QueryDataImpl, which fetches a table context without calculated or category fields, then adds
 * calculated fields, filters and a row limit before wrapping the result. Preview and query methods
 * open their own connection per call and return a ResourceCleanUp with an added action that closes
 * it, so callers must run that cleanup after reading the result. ProviderManager, set only by the
 * parameterised constructor, supplies connections, provider info and the extractor.
 */
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using System.Collections;
using Microsoft.Extensions.Logging.Abstractions;
using CommandType = GrapeCity.Enterprise.Data.Abstraction.CommandType;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Implements both the dataset manager contract and incremental retrieval; the incremental
    /// entry point is an explicit interface member, so it is reachable only through
    /// IIncrementalDataRetriever.
    /// </summary>
    public class DatasetManager : IDatasetManager, IIncrementalDataRetriever
    {
        /// <summary>
        /// Created from ProviderManager in the constructor; runs every dataset whose query is not a
        /// SQL command, inside GetTableContext.
        /// </summary>
        private FennetixModelQuery _fennetixSqlQuery;
        /// <summary>
        /// Runs raw command text on an already created connection; used by the preview methods and
        /// by SQL-command datasets.
        /// </summary>
        private PrimitiveSqlQuery _primitiveSqlQuery;
        /// <summary>
        /// Stays null when the provider manager has no logger factory, which is why each use goes
        /// through the null-conditional operator.
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Extracts a data source document under a generated id and version 0, then returns an
        /// action that renames that stored data to the id and version passed to it. Callers invoke
        /// the action once the real data source id is known; until then the data stays stored under
        /// the generated id.
        /// </summary>
        public Action<string, int> ExtractData(DataSourceDocument datasourceDoc)
        {
            // fake DataSourceInfo for extraction methods.
            var rand = new Random();
            // Eight random integers from 65 to 122 joined as decimal text, e.g. 70, 101, 65, ...
            // gives "7010165...", so the id is 16 to 24 digits long and differs per call.
            var fakeDatasourceId = string.Concat(Enumerable.Range(0, 8).Select(i => rand.Next(65, 123)));
            var dataSourceInfo = new DataSourceInfo
            {
                Id = fakeDatasourceId,
                Name = datasourceDoc.Name,
                Provider = datasourceDoc.Provider,
                ConnectionString = datasourceDoc.ConnectionString
            };
            // Captured, together with the generated id, by the returned lambda, so the rename
            // targets exactly the key used by the extraction below.
            var fakeVersion = 0;

            // Extraction happens now, before the action is returned; nothing is stored if the
            // provider manager has no extractor.
            ExtractData(dataSourceInfo, fakeVersion);

            Action<string, int> action = (dsId, ver) =>
            {
                // The extractor is looked up again when the action runs rather than captured from
                // the extraction call.
                var extractor = this.ProviderManager.GetDataExtractor();
                extractor.RenameExtractedData(this.ProviderManager.ExtractionConfig.ConnectionString, fakeDatasourceId, fakeVersion, dsId, ver);
            };

            return action;
        }

        public void ExtractData(DataSourceInfo dataSourceInfo, int version)
        {
            // A null extractor makes this call do nothing, without error.
            var extractor = this.ProviderManager.GetDataExtractor();
            if (extractor != null)
            {
                // The sequence is lazy: each table is queried only when the extractor enumerates
                // it.
                var importingTables = GetImportingTables(extractor, dataSourceInfo);
                extractor.ExtractData(this.ProviderManager.ExtractionConfig.ConnectionString, dataSourceInfo.Id, version, importingTables);
            }
        }
        /// <summary>
        /// Pairs a source table name with an open reader over all of that table's rows, as handed
        /// to the extractor.
        /// </summary>
        private class ImportingTableInstance : IImportingTable
        {
            public string TableName { get; set; }
            public DbDataReader Reader { get; set; }
        }

        /// <summary>
        /// Iterator: the connection is opened on first enumeration and disposed when enumeration
        /// ends or the enumerator is disposed. Each table's reader is disposed as soon as the
        /// consumer moves on, so the extractor must finish reading one table before asking for the
        /// next.
        /// </summary>
        IEnumerable<IImportingTable> GetImportingTables(IDataExtractor extractor, DataSourceInfo dataSourceInfo)
        {
            using (var fileDataSourceConnection = ProviderManager.CreateConnection(dataSourceInfo.Provider, dataSourceInfo.ConnectionString).Item1)
            {
                fileDataSourceConnection.Open();
                // The connection must implement IGetUnifiedSchema or the cast throws
                // InvalidCastException; names come from the "TableName" column of the unified
                // "tables" schema.
                var fileDataSourceTableNames = ((IGetUnifiedSchema)fileDataSourceConnection).GetSchema("tables").Rows.OfType<DataRow>().Select(s => s["TableName"] as string).ToList();
                var providerInfo = this.ProviderManager.GetProviderInfo(dataSourceInfo.Provider);
                foreach (var unquotedFileDataSourceTableName in fileDataSourceTableNames)
                {
                    // Quoting is used only to build the SQL text; the extractor receives the
                    // unquoted name.
                    var quotedFileDataSourceTableName = providerInfo.FuncQuoteTableName(null, unquotedFileDataSourceTableName, null);
                    var fileDataSourceCommand = fileDataSourceConnection.CreateCommand();
                    fileDataSourceCommand.CommandText = "SELECT * FROM " + quotedFileDataSourceTableName;
                    using (var fileDataSourceTableReader = fileDataSourceCommand.ExecuteReader())
                    {
                        yield return new ImportingTableInstance
                        {
                            TableName = unquotedFileDataSourceTableName,
                            Reader = fileDataSourceTableReader
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no extractor is configured, otherwise whatever the extractor reports
        /// for dropping the data stored under that id.
        /// </summary>
        public bool ClearLocalStorageSchema(string datasourceId)
        {
            var extractor = this.ProviderManager.GetDataExtractor();
            if (extractor == null)
            {
                return false;
            }
            return extractor.DropExtractedData(this.ProviderManager.ExtractionConfig.ConnectionString, datasourceId);
        }

        /// <summary>
        /// Set only by the IProviderManager constructor; an instance built with the parameterless
        /// constructor has no provider manager, logger or query helpers, so that constructor must
        /// not be followed by query, preview or extraction calls.
        /// </summary>
        public IProviderManager ProviderManager { get; private set; }
        public ILoggerFactory LoggerFactory { get; }
        
        public DatasetManager()
        {
        }
        
        public DatasetManager(IProviderManager providerManager)
        {
            ProviderManager = providerManager;
            // The factory may be null, in which case the logger is null and PrimitiveSqlQuery
            // receives null.
            LoggerFactory = providerManager.LoggerFactory;
            _logger = LoggerFactory?.CreateLogger<DatasetManager>();
            _fennetixSqlQuery = new FennetixModelQuery(ProviderManager);
            _primitiveSqlQuery = new PrimitiveSqlQuery(LoggerFactory);
        }

        /// <summary>
        /// Passes row limit 0, which QueryDataImpl treats as unlimited because only positive limits
        /// are applied.
        /// </summary>
        public (IResultProvider Result, ResourceCleanUp ResourceCleanUp) QueryDataInIndexedMode(FennetixQueryParameter parameter)
        {
            (var resultWrapper, var resourceCleanUp) = QueryDataImpl(parameter, 0, indexMode: true);
            return (resultWrapper.FuncConvertToResult(), resourceCleanUp);
        }

        /// <summary>
        /// Validation passes row limit 1 and validation mode, which for SQL-command datasets forces
        /// a one-row fetch in GetTableContext; index mode follows the document's Indexed flag.
        /// </summary>
        public (IResultProvider Result, ResourceCleanUp ResourceCleanUp) QueryDataForValidation(FennetixQueryParameter parameter)
        {
            (var resultWrapper, var resourceCleanUp) = QueryDataImpl(parameter, 1, indexMode: parameter.DataSetDocument.Indexed, isValidationMode: true);
            return (resultWrapper.FuncConvertToResult(), resourceCleanUp);
        }

        /// <summary>
        /// A null rowLimit becomes 0, meaning no limit.
        /// </summary>
        public (IResultProvider Result, ResourceCleanUp ResourceCleanUp) QueryData(FennetixQueryParameter parameter, int? rowLimit)
        {
            (var resultWrapper, var resourceCleanUp) = QueryDataImpl(parameter, rowLimit ?? 0);
            return (resultWrapper.FuncConvertToResult(), resourceCleanUp);
        }

        /// <summary>
        /// Same as the public QueryData but forwards validation mode, always with index mode off.
        /// </summary>
        private (IResultProvider Result, ResourceCleanUp ResourceCleanUp) QueryData(FennetixQueryParameter parameter, int? rowLimit, bool isValidationMode)
        {
            (var resultWrapper, var resourceCleanUp) = QueryDataImpl(parameter, rowLimit ?? 0, isValidationMode: isValidationMode);
            return (resultWrapper.FuncConvertToResult(), resourceCleanUp);
        }

        /// <summary>
        /// Runs the same SQL generation that QueryDataImpl performs when OptimizeSql is set,
        /// without running a query; any returned value from Generate is discarded.
        /// </summary>
        public void GenerateSqlCommand(FennetixQueryParameter queryArgument)
        {
            new SqlGenerator(LoggerFactory).Generate(queryArgument.DataSetDocument, queryArgument.DataSourceInfos, ProviderManager);
        }
        /// <summary>
        /// Tries each candidate statement the provider produces, in order, and keeps the first that
        /// executes. If none succeeds, it runs "select * from" on the quoted table name. The
        /// connection is closed by the returned cleanup, or at once if that last attempt throws.
        /// </summary>
        public (IResultProvider Result, ResourceCleanUp ResourceCleanUp) PreviewTableData(DataSourceInfo dataSource, string schemaName,string tableName, int rowLimit, DataSourceParameter[] datasourceParameters, Dictionary<string, (string, string, List<CustomTableProcedureParameter>)> procedureParametersDic)
        {
            var (connection, connectionProviderInfo) = ProviderManager.CreateConnection(dataSource.Provider, dataSource.ConnectionString);

            // Despite the name, each entry is a complete SQL statement executed as text; a
            // provider may return several variants.
            var fullTableNames = connectionProviderInfo.FuncGetTablePreviewSql(schemaName, tableName, rowLimit, connection);

            IResultProvider result = null;
            ResourceCleanUp resourceCleanUp = null;

            Dictionary<string, string> datasourceParameterDic = null;
            if (datasourceParameters != null)
            {
                // ToDictionary throws ArgumentException if two data source parameters share a
                // name.
                datasourceParameterDic = datasourceParameters.ToDictionary(p => p.Name, p => p.Value);
            }

            // handle elasticsearch preview
            if (connectionProviderInfo.ProviderName == "ElasticSearch" || connectionProviderInfo.ProviderName == "ElasticSearchDSL")
            {
                // The restriction array filters columns by table name in the third position.
                var columnsList = connection.GetSchema("columns", new[] { null, null, tableName, null });
                // Indexes that have no data do not have field mapping either.
                if (columnsList.Rows.Count == 0)
                {
                    // Callers receive a table with zero columns and zero rows instead of a query
                    // error.
                    var emptyTable = new SourceTable()
                    {
                        TableName = tableName,
                        Columns = new List<(string Name, Type DataType)>(),
                        Rows = new List<object[]>()
                    };
                    var ret = ((IResultProvider)emptyTable.ToTableContext(), new ResourceCleanUp());
                    return ret;
                }
            }

            // Created only on the first failure; failures are kept so they can be logged only if
            // no candidate succeeds.
            List<(Exception, string)> listException = null;
            foreach (var fullTableName in fullTableNames)
            {
                try
                {
                    (result, resourceCleanUp) =
                        _primitiveSqlQuery.Execute(connection, connectionProviderInfo, tableName, fullTableName,
                            QueryType.Text, null, datasourceParameterDic, procedureParametersDic);
                }
                catch (Exception ex)
                {
                    if (listException == null)
                        listException = new List<(Exception, string)>();
                    listException.Add((ex, fullTableName));
                    // Each failure is printed to the console immediately, even if a later
                    // candidate succeeds.
                    Console.WriteLine(ex.Message);
                    continue;
                }

                // The first successful candidate ends the loop; later ones are not tried.
                break;
            }

            // Logged only when every candidate failed; when one succeeded, earlier failures appear
            // only on the console.
            if (result == null && listException != null && listException.Count > 0)
            {
                for (int i = 0; i < listException.Count; i++)
                {
                    _logger?.LogError(listException[i].Item1, $"[PreviewTableData]Execute cmd text failed. CmdText[{i}]=\"{listException[i].Item2}\"");
                }
            }
            // Also reached when the provider returned no candidates, since the loop then never
            // ran.
            if (result == null)
            {
                try
                {
                    // rowLimit plays no part in this statement; the whole table is read.
                    string newFullTableName = "select * from " +
                                              connectionProviderInfo.FuncQuoteTableName(schemaName, tableName, connection);
                    (result, resourceCleanUp) =
                        _primitiveSqlQuery.Execute(connection, connectionProviderInfo, tableName, newFullTableName,
                            QueryType.Text, null, datasourceParameterDic, procedureParametersDic);
                }
                catch (Exception)
                {
                    try
                    {
                        // Closing errors are swallowed so the original query exception is what
                        // propagates.
                        if (connection.State != ConnectionState.Closed) connection.Close();
                    }
                    catch { }

                    throw;
                }
            }
            // Appended to the cleanup returned by Execute, so running that cleanup after the
            // result is read also closes the connection.
            resourceCleanUp.Add(() =>
            {
                try
                {
                    if (connection.State != ConnectionState.Closed) connection.Close();
                }
                catch { }
            });

            return (result, resourceCleanUp);
        }
        
        /// <summary>
        /// Only text queries with rowLimit 0 are handled here; any other combination goes to
        /// PreviewDataBySqlLegacy. For providers without native query support it first runs the
        /// command as a subquery that returns no rows, giving the column layout; only if that
        /// throws does it run the command unchanged.
        /// </summary>
        public (IResultProvider Result, ResourceCleanUp ResourceCleanUp) PreviewDataBySql(string providerName, string connectionString, string tableName, string commandText, QueryType queryType, int rowLimit, List<(string ColumnName, object value, Type type, string targeType)> parameters, DataSourceParameter[] datasourceParameters, Dictionary<string, (string, string, List<CustomTableProcedureParameter>)> procedureParametersDic)
        {
            if (rowLimit != 0 || queryType != QueryType.Text)
            {
                return PreviewDataBySqlLegacy(
                    providerName,
                    connectionString,
                    tableName,
                    commandText,
                    queryType,
                    rowLimit,
                    parameters,
                    datasourceParameters,
                    procedureParametersDic);
            }

            var (connection, connectionProviderInfo) = ProviderManager.CreateConnection(providerName, connectionString);
            IResultProvider result = null;
            ResourceCleanUp resourceCleanUp = null;
            TableContext tableContext = null;

            Dictionary<string, string> datasourceParameterDic = null;
            if (datasourceParameters != null)
            {
                datasourceParameterDic = datasourceParameters.ToDictionary(p => p.Name, p => p.Value);
            }


            List<(Exception, string)> listException = null;
            if (queryType == QueryType.Text)
            {
                // Example: "select a from t" becomes "select * from (select a from t) tmp where
                // 1=0;", which yields the columns of the inner query and no rows; native-query
                // providers get the command text as is.
                string cmdText = connectionProviderInfo.SupportNativeQuery
                    ? commandText
                    : @"select * from (" + commandText + ") tmp where 1=0;";
                try
                {
                    (result, resourceCleanUp) =
                        _primitiveSqlQuery.Execute(connection, connectionProviderInfo, tableName, cmdText, queryType,
                            parameters, datasourceParameterDic, procedureParametersDic);
                }
                catch (Exception ex)
                {
                    // Failure of the first attempt is recorded rather than rethrown, so the
                    // unchanged command gets its chance below.
                    if (listException == null)
                        listException = new List<(Exception, string)>();
                    listException.Add((ex, cmdText));
                    Console.WriteLine(ex.Message);
                }
            }
            // Logged only when the first attempt failed, just before the retry.
            if (result == null && listException != null && listException.Count > 0)
            {
                for (int i = 0; i < listException.Count; i++)
                {
                    _logger?.LogError(listException[i].Item1, $"[PreviewDataBySql]Execute cmd text failed. CmdText[{i}]=\"{listException[i].Item2}\"");
                }
            }
            // Reached only when the first attempt threw; the command then runs once more,
            // unmodified.
            if (result == null)
            {
                try
                {
                    (tableContext, resourceCleanUp) =
                        _primitiveSqlQuery.Execute(connection, connectionProviderInfo, tableName, commandText, queryType,
                            parameters, datasourceParameterDic,
                            procedureParametersDic);
                    
                    // The limit is applied as a decorator on the already executed result rather
                    // than inside the SQL.
                    result = rowLimit > 0
                        ? RowLimitDecorator.ApplyRowLimit(tableContext, rowLimit)
                        : tableContext;
                }
                catch (Exception)
                {
                    try
                    {
                        if (connection.State != ConnectionState.Closed) connection.Close();
                    }
                    catch { }

                    // Rethrows the retry's exception after the connection is closed; the first
                    // attempt's exception is only logged.
                    throw;
                }
            }

            // Running the returned cleanup also closes the connection created above.
            resourceCleanUp.Add(() =>
            {
                try
                {
                    if (connection.State != ConnectionState.Closed)
                    {
                        connection.Close();
                    }
                }
                catch { }
            });

            return (result, resourceCleanUp);
        }

        /// <summary>
        /// Runs the command through the provider's preview SQL for rowLimit (cut in memory when no
        /// preview SQL runs); the connection is closed by the returned cleanup.
        /// </summary>
        private (IResultProvider Result, ResourceCleanUp ResourceCleanUp) PreviewDataBySqlLegacy(string providerName, string connectionString, string tableName, string commandText, QueryType queryType, int rowLimit, List<(string ColumnName, object value, Type type, string targeType)> parameters, DataSourceParameter[] datasourceParameters, Dictionary<string, (string, string, List<CustomTableProcedureParameter>)> procedureParametersDic)
        {
            // Unlike the other preview path, rowLimit is handed to Execute, and there is no schema
            // probe or retry.
            var (connection, connectionProviderInfo) = ProviderManager.CreateConnection(providerName, connectionString);
            // Null when no data source parameters are given; duplicate names throw.
            Dictionary<string, string> datasourceParameterDic = datasourceParameters?.ToDictionary(p => p.Name, p => p.Value);

            var (result, resourceCleanUp) = _primitiveSqlQuery.Execute(connection, connectionProviderInfo, tableName, commandText, queryType,
                parameters, datasourceParameterDic, procedureParametersDic, rowLimit);
            resourceCleanUp.Add(() =>
            {
                try
                {
                    if (connection.State != ConnectionState.Closed) connection.Close();
                }
                catch { }
            });

            return (result, resourceCleanUp);
        }

        private (TableContext result, GlobalExecuteContext globalExecuteContext, ResourceCleanUp resourceCleanUp) GetTableContext(FennetixQueryParameter queryArgument, bool enableRowLimit, int rowLimit, bool isValidationMode)
        {
            // Caller values come first: null becomes DBNull.Value, and any IEnumerable<object> is
            // copied to an array so its recorded type is object[]. A List<object> {1, 2} becomes
            // object[] {1, 2}; a string is not IEnumerable<object>, so it is kept as is.
            Dictionary<string, (object Value, Type Type)> nonFixedParams = (queryArgument.Parameters?.Any() ?? false)
                ? queryArgument.Parameters.ToDictionary(p => p.Key, p =>
                {
                    var pv = p.Value ?? DBNull.Value;
                    if (pv is IEnumerable<object> e) pv = e.ToArray();
                    return (pv, pv.GetType());
                })
                : new Dictionary<string, (object Value, Type Type)>();

            // Constant query parameters only fill names the caller did not supply; surrounding '@'
            // is trimmed so "@id" and "id" refer to the same entry.
            foreach (var param in queryArgument.DataSetDocument.Query.QueryParameters?
                .Where(p => p.ParameterType == "Constant") ?? new List<DataSetQueryParameter>())
            {
                var paramName = param.Name.Trim('@');
                if (!nonFixedParams.ContainsKey(paramName))
                {
                    // ParameterValue is JSON text: "5" yields a long, "\"x\"" a string, and
                    // "[1,2]" a JArray.
                    var paramValue = JsonConvert.DeserializeObject(param.ParameterValue);

                    nonFixedParams.Add(paramName, (paramValue, paramValue.GetType()));
                }
            }
            // Keyed by custom table name; duplicate names throw, and the dictionary is null when
            // the document has no custom tables.
            var customTableParameters = queryArgument.DataSetDocument.CustomSqlTables?
                .ToDictionary(p => p.CustomName, p => (p.ProcedureSchema, p.ProcedureName, p.ProcedureParameters?.Parameters?.ToList()));

            if (queryArgument.DataSetDocument.Query.CommandType == CommandType.Sql)
            {
                var commandpara = new List<(string ColumnName, object value, Type type, string targeType)>();
                // Each SQL parameter needs exactly one source: no fixed Value and a matching
                // resolved parameter, or a fixed Value and no resolved parameter with that
                // identifier. Having both or neither throws ArgumentException.
                foreach (var sqlPara in queryArgument.DataSetDocument.Query.SqlParameters)
                {
                    if (sqlPara.Value == null && nonFixedParams.TryGetValue(sqlPara.ParameterIdentifier, out var nonFixedParamInfo))
                    {
                        commandpara.Add((sqlPara.ParameterName, nonFixedParamInfo.Value, nonFixedParamInfo.Type, sqlPara.TargetType));
                    }
                    else if (sqlPara.Value != null && !nonFixedParams.ContainsKey(sqlPara.ParameterIdentifier))
                    {
                        // A JSON array is passed as an object[] of its tokens, with type object[].
                        if (sqlPara.Value is JArray jarr)
                        {
                            var arr = jarr.ToArray();
                            commandpara.Add((sqlPara.ParameterName, arr, typeof(object[]), sqlPara.TargetType));
                        }
                        else
                        {
                            commandpara.Add((sqlPara.ParameterName, sqlPara.Value, sqlPara.Value.GetType(), sqlPara.TargetType));
                        }
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }

                var globalExecuteContext = new GlobalExecuteContext();
                // nonFixedParams is never null at this point, so only emptiness decides whether a
                // parameter context exists.
                if (nonFixedParams == null || !nonFixedParams.Any())
                {
                    globalExecuteContext.ParameterContext = null;
                }
                else
                {
                    var arrayDbParameters = new List<DbParameter>();
                    foreach (var nonFixedParamPair in nonFixedParams)
                    {
                        // "id" and "@id" both become "@id".
                        var paramName = "@" + nonFixedParamPair.Key.TrimStart('@');
                        var attachedParameter = new GCDbParameter(paramName,nonFixedParamPair.Value.Value);
                        arrayDbParameters.Add(attachedParameter);
                    }
                    globalExecuteContext.ParameterContext = new ParameterContext(arrayDbParameters);
                }
                // Validation overrides the caller's limit with a single row.
                if (isValidationMode)
                {
                    enableRowLimit = true;
                    rowLimit = 1;
                }
                var firstTable = queryArgument.DataSetDocument.Query.CommandModel.FirstTable;
                // For a union, the data source of the first member table is used; all member
                // tables are assumed to share it.
                var datasourceId = firstTable.UnionType == UnionType.None
                    ? firstTable.DataSourceId
                    : firstTable.Tables.FirstOrDefault()?.DataSourceId;
                if (string.IsNullOrEmpty(datasourceId))
                {
                    throw new InvalidOperationException("Internal server error. dataSourceId is invalid.");
                }
                // Single throws if no data source info, or more than one, has that id.
                var dataSourceInfo =
                    queryArgument.DataSourceInfos.Single(
                        ds => ds.Id == datasourceId);

                // Built before any connection is opened, so a filter naming an unresolved
                // parameter throws without touching the database.
                var datasourceParameters = PrepareDsParametersForSqlMode(queryArgument, nonFixedParams);

                // The two branches differ only in whether rowLimit is passed to Execute.
                if (enableRowLimit && rowLimit > 0)
                {
                    var (connection, connectionProviderInfo) = ProviderManager.CreateConnection(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
                    ResourceCleanUp resourceCleanUp = null;
                    TableContext tableContext = null;
                    try
                    {
                        (tableContext, resourceCleanUp) =
                            _primitiveSqlQuery.Execute(
                                connection,
                                connectionProviderInfo,
                                null,
                                queryArgument.DataSetDocument.Query.CommandText,
                                QueryType.Text,
                                commandpara,
                                datasourceParameters,
                                customTableParameters,
                                rowLimit);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            // Closing errors are swallowed so the query exception is what
                            // propagates.
                            if (connection.State != ConnectionState.Closed) connection.Close();
                        }
                        catch { }

                        throw e;
                    }            
                    // The returned cleanup owns the connection from here on.
                    resourceCleanUp.Add(() =>
                    {
                        try
                        {
                            if (connection.State != ConnectionState.Closed)
                            {
                                connection.Close();
                            }
                        }
                        catch { }
                    });
                    return (tableContext, globalExecuteContext, resourceCleanUp);
                }
                else
                {
                    // Reached when the limit is disabled or not positive; QueryDataImpl's filter
                    // path passes false and -1 so filters see every row.
                    var (connection, connectionProviderInfo) = ProviderManager.CreateConnection(dataSourceInfo.Provider, dataSourceInfo.ConnectionString);
                    ResourceCleanUp resourceCleanUp = null;
                    TableContext tableContext = null;
                    try
                    {
                       (tableContext, resourceCleanUp) =
                        _primitiveSqlQuery.Execute(
                            connection,
                            connectionProviderInfo,
                            null,
                            queryArgument.DataSetDocument.Query.CommandText,
                            QueryType.Text,
                            commandpara,
                            datasourceParameters,
                            customTableParameters);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            if (connection.State != ConnectionState.Closed) connection.Close();
                        }
                        catch { }

                        throw e;
                    }            
                    resourceCleanUp.Add(() =>
                    {
                        try
                        {
                            if (connection.State != ConnectionState.Closed)
                            {
                                connection.Close();
                            }
                        }
                        catch { }
                    });

                    return (tableContext, globalExecuteContext, resourceCleanUp);
                }
               
            }
            
            // Every data source is supplied by id; validation mode goes to the model query itself
            // rather than forcing a one-row limit as the SQL path does.
            var (fennetixResult, fennetixResourceCleanUp) = _fennetixSqlQuery.Execute(
                queryArgument.DataSourceInfos.ToDictionary(p => p.Id, p => (p.Provider, p.ConnectionString)),
                queryArgument.DataSetDocument,
                nonFixedParams,
                customTableParameters, isValidationMode);

            // The limit is applied after execution as a decorator on the model result.
            if (enableRowLimit && rowLimit > 0)
            {
                fennetixResult = RowLimitDecorator.ApplyRowLimit(fennetixResult, rowLimit);
            }

            GlobalExecuteContext fennetixGlobalExecuteContext = new GlobalExecuteContext();
            if (nonFixedParams==null ||!nonFixedParams.Any())
            {
                fennetixGlobalExecuteContext.ParameterContext = null;
            }
            else
            {
                var arrayDbParameters = new List<DbParameter>();
                foreach (var nonFixedParamPair in nonFixedParams)
                {
                    var paramName = "@" + nonFixedParamPair.Key.TrimStart('@');
                    // Builds the same "@name" parameters as the SQL path.
                    var attachedParameter = new GCDbParameter(){ParameterName = paramName, Value = nonFixedParamPair.Value.Value};
                    arrayDbParameters.Add(attachedParameter);
                }
                fennetixGlobalExecuteContext.ParameterContext = new ParameterContext(arrayDbParameters);
            }
            return (fennetixResult,fennetixGlobalExecuteContext, fennetixResourceCleanUp);

        }

        /// <summary>
        /// Turns data-source filters on the first table into column-to-text values. Constant
        /// filters take their first filter value; Parameter filters read their first value as a
        /// parameter name and use that parameter's resolved value. Other filter value types are
        /// skipped. A repeated column or an unresolved parameter name throws; a DBNull value
        /// becomes an empty string.
        /// </summary>
        private Dictionary<string,string> PrepareDsParametersForSqlMode(FennetixQueryParameter queryArgument, Dictionary<string,(object Value, Type Type)> parameterValues)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            var dataSetQueryTableQuery = queryArgument.DataSetDocument.Query.CommandModel.FirstTable;
            if (dataSetQueryTableQuery.Filters != null)
            {
                foreach (var filter in dataSetQueryTableQuery.Filters.Where(f=>f.FilterType==FilterType.Datasource))
                {
                    if (filter.FilterValueDataType == "Constant")
                    {
                        ret.Add(filter.Column, filter.FilterValue.First.ToString());
                    }
                    else if (filter.FilterValueDataType == "Parameter")
                    {
                        var paraName = filter.FilterValue.First.ToString();
                        var paraValue = parameterValues[paraName].Value.ToString();
                        ret.Add(filter.Column, paraValue);
                    }
                }
            }

            return ret;
        }
        
        /// <summary>
        /// With filters, all rows are fetched, calculated and category fields added, filters
        /// applied, and only then is rowLimit applied, so the limit counts filtered rows. Without
        /// filters, the limit is passed to the fetch. When both filter formats are present, the old
        /// Filters list is used and FilterConditions is ignored.
        /// </summary>
        private (ResultWrapper ResultWrapper, ResourceCleanUp resourceCleanUp) QueryDataImpl(FennetixQueryParameter queryArgument, int rowLimit, bool indexMode = false, bool isValidationMode = false)
        {
            // Regenerates SQL before fields and filters are read, so both later steps see the
            // generated form.
            if (queryArgument.OptimizeSql)
            {
                new SqlGenerator(LoggerFactory).Generate(queryArgument.DataSetDocument, queryArgument.DataSourceInfos, ProviderManager);
            }

            // Fields of these types, compared case-insensitively, are computed by the source
            // query, so they are rewritten as Normal fields that decorators read by name instead
            // of evaluating an expression.
            var needsConversionFieldTypes = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
            {
                "SQLExpression",
                "Aggregation",
                "GroupBySqlExpression",
                "AggregationSqlExpression"
            };
            // The processed list only feeds the calculated-field decorator; the document's own
            // Fields are not changed here.
            var processedFields = queryArgument.DataSetDocument.Fields
                .Select(f =>
                {
                    if (needsConversionFieldTypes.Contains(f.FieldType))
                    {
                        // SQL expression has no converter, convert it on application layer.
                        return new DataSetField
                        {
                            DataField = f.Name,
                            FieldType = "Normal",
                            Description = f.Description,
                            Name = f.Name,
                            TableName = f.TableName,
                            TypeName = f.TypeName
                        };
                    }
                    return f;
                })
                .ToList();
            
            // Old version
            var filters = queryArgument.DataSetDocument.Filters;

            // New version
            var filterConditions = queryArgument.DataSetDocument.FilterConditions;

            bool hasFilter = filters != null && filters.Any();
            bool hasFilterConditions = filterConditions != null && !filterConditions.IsEmpty();

            if (hasFilter || hasFilterConditions)
            {
                // false and -1 disable the fetch limit so filtering sees every row.
                var (tableContext,globalExecuteContext, resourceClean) = GetTableContextWithoutCalcAndCatFields(queryArgument, false, -1, isValidationMode);

                // Calculated and category fields are both handled by the calculated-field
                // decorator, after the fetch that excluded them.
                if (processedFields.Any(f => f.FieldType.Equals("Calculated", StringComparison.InvariantCultureIgnoreCase)) ||
                    processedFields.Any(f => f.FieldType.Equals("Category", StringComparison.InvariantCultureIgnoreCase)))
                {
                    tableContext = new CalculatedFieldsDecorator(LoggerFactory).ApplyCalculatedFields(tableContext,
                        processedFields.Select(f => new DataSetFieldExt(f, true)).ToList(),globalExecuteContext);
                }

                if (hasFilter)
                {
                    // Old-format filters are applied without the query parameters that the
                    // FilterConditions branch passes along.
                    tableContext = new FilterDecorator(LoggerFactory).ApplyFilters(tableContext, filters, globalExecuteContext, indexMode);
                }else
                {
                    tableContext = new FilterDecorator(LoggerFactory).ApplyFilters(tableContext, filterConditions, globalExecuteContext, indexMode, queryArgument.DataSetDocument.Query.QueryParameters);
                }

                // Zero and -1 mean no limit.
                if (rowLimit > 0)
                {
                    tableContext = RowLimitDecorator.ApplyRowLimit(tableContext, rowLimit);
                }
                
                return (new ResultWrapper(tableContext), resourceClean);
            }
            else
            {
                // Row limit goes to the fetch here; in validation mode SQL-command datasets still
                // get one row.
                var (tableContext, globalExecuteContext, resourceClean) = GetTableContextWithoutCalcAndCatFields(queryArgument, true, rowLimit, isValidationMode);

                if (processedFields.Any(f => f.FieldType.Equals("Calculated", StringComparison.InvariantCultureIgnoreCase)) ||
                    processedFields.Any(f => f.FieldType.Equals("Category", StringComparison.InvariantCultureIgnoreCase)))
                {
                    tableContext = new CalculatedFieldsDecorator(LoggerFactory).ApplyCalculatedFields(tableContext,
                        processedFields.Select(f => new DataSetFieldExt(f, true)).ToList(),globalExecuteContext);
                }   
                
                return (new ResultWrapper(tableContext), resourceClean);
            }
        }

        /// <summary>
        /// Temporarily removes calculated and category fields from the document so the source query
        /// does not select them, and restores the original list in finally even if the query
        /// throws. The document is modified during the call, so anything else reading it at the
        /// same time sees the shortened list.
        /// </summary>
        private (TableContext result,GlobalExecuteContext globalExecuteContext, ResourceCleanUp resourceCleanUp) GetTableContextWithoutCalcAndCatFields(FennetixQueryParameter queryArgument, bool enableRowLimit, int rowLimit, bool isValidationMode)
        {
            var origFields = queryArgument.DataSetDocument.Fields;
            try
            {
                queryArgument.DataSetDocument.Fields = queryArgument.DataSetDocument.Fields
                    .Where(f => !StringComparer.InvariantCultureIgnoreCase.Equals(f.FieldType, "Calculated") &&
                                !StringComparer.InvariantCultureIgnoreCase.Equals(f.FieldType, "Category"))
                    .ToList();
                
                return GetTableContext(queryArgument, enableRowLimit, rowLimit, isValidationMode);
            }
            finally
            {
                queryArgument.DataSetDocument.Fields = origFields;
            }
        }

        (IResultProvider,ResourceCleanUp) IIncrementalDataRetriever.QueryIncrementalData(FennetixQueryParameter parameter, object[] decodedHistoricContextValues)
        {
            // Modifies the document's incremental filters before the query reads them.
            RefreshParameters(parameter, decodedHistoricContextValues);
            
            (var resultWrapper, var resourceCleanUp) = QueryDataImpl(parameter, indexMode: true, rowLimit: -1);
            return (resultWrapper.FuncConvertToResult(), resourceCleanUp);
        }

        /// <summary>
        /// Fills missing filter names, then, when historic values are given, replaces each
        /// incremental filter with a copy carrying the value at the same index. The values must be
        /// in filter order and number at least as many as the filters; fewer throws
        /// IndexOutOfRangeException and extra values are ignored.
        /// </summary>
        private void RefreshParameters(FennetixQueryParameter queryParameter, object[] decodedHistoricContextValues)
        {
            var doc = queryParameter.DataSetDocument;
            RefreshIncrementalUpdateAlias(doc);
            if (decodedHistoricContextValues != null && decodedHistoricContextValues.Any())
            {
                doc.IncrementalUpdateSettings.Filters = doc.IncrementalUpdateSettings.Filters
                    .Select((f, i) => new IncrementalUpdateFilterEx
                    {
                        Field = f.Field,
                        FilterType = f.FilterType,
                        Name = f.Name,
                        Operator = f.Operator,
                        Table = f.Table,
                        Value = decodedHistoricContextValues[i]
                    })
                    .ToList<IncrementalUpdateFilter>();
            }
        }

        /// <summary>
        /// Matches each incremental filter to a field by DataField and TableName, ignoring case. A
        /// filter keeps a non-empty Name; otherwise it takes the field's Name, then its DataField,
        /// then the filter's own Field if no field matches. Example: filter Field "price", Table
        /// "t", field Name "" and DataField "price" gives Name "price".
        /// </summary>
        private void RefreshIncrementalUpdateAlias(DataSetDocument doc)
        {
            var fields = doc.Fields;
            // A document without incremental settings yields an empty list, so nothing is renamed.
            var filters = doc.IncrementalUpdateSettings?.Filters ?? new List<IncrementalUpdateFilter>();
            foreach (var filter in filters)
            {
                var field = fields
                    .Where(x => x.DataField.Equals(filter.Field, StringComparison.OrdinalIgnoreCase)
                        && x.TableName.Equals(filter.Table, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();
                // As long as it is not empty, it must be overwritten.
                // This is because the previous inspection process was missed, causing an error at runtime.
                string name = field != null ? (string.IsNullOrEmpty(field.Name) ? field.DataField : field.Name) : filter.Field;
                filter.Name = !string.IsNullOrEmpty(filter.Name) ? filter.Name : name;
            }
        }
    }
}
