/*
 * Loads each table of a dataset's query from its data source and then runs the dataset's joins,
 * unions and fields over those tables in memory, returning the result together with a cleanup
 * holder. Execute walks the query's first table and each join's right table, turning every
 * non-union table into an unstarted task that opens a connection, builds a command and reads the
 * table. File-category sources run one after another, others run concurrently, and both groups run
 * side by side. The loaded tables then feed a converted statement that an in-memory executor runs.
 * Readers and connections stay open until the caller releases the returned cleanup.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using CommandType = System.Data.CommandType;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Stateless between calls apart from the provider manager; all per-query state lives in locals
    /// of Execute, so one instance can serve several queries.
    /// </summary>
    internal class FennetixModelQuery
    {

        /// <summary>
        /// Resolves provider info and opens connections for each source table; its LoggerFactory
        /// also feeds the statement converter.
        /// </summary>
        private IProviderManager _providerMgr;
        private readonly ILogger _logger;

        private static string GetViewModelTableName(string datasourceId, string tableName)
        {
            // Builds the Name(DataSourceId) key used to match custom SQL tables, e.g. "Orders" and
            // "ds1" give "Orders(ds1)".
            return $"{tableName}({datasourceId})";
        }

        public FennetixModelQuery(IProviderManager providerManager)
        {
            _providerMgr = providerManager;
            // Null when the provider manager has no logger factory.
            _logger = providerManager.LoggerFactory?.CreateLogger<FennetixModelQuery>();
        }

        /// <summary>
        /// Keys of connectionStringModel and procedureParametersDic are data source ids and table
        /// names; runtimeParamValues is keyed by parameter identifier. In validation mode each
        /// table is first tried with preview queries. The returned ResourceCleanUp owns every open
        /// reader and connection, so the caller must release it once done with the result.
        /// </summary>
        public (TableContext result, ResourceCleanUp resourceCleanUp) Execute(Dictionary<string, (string providerName, string connectionString)> connectionStringModel, DataSetDocument datasetDoc,
            Dictionary<string, (object value, Type type)> runtimeParamValues,
            Dictionary<string, (string providerName, string noquoteName, List<CustomTableProcedureParameter> ParametersList)> procedureParametersDic,
            bool isValidationMode)
        {
            // Shared by all table tasks, which may run concurrently, and filled while commands are
            // built; it maps a table name to its result-set cursor parameter.
            ConcurrentDictionary<string, GCDbParameter> _gcDbParameterDic = new ConcurrentDictionary<string, GCDbParameter>();
            var query = datasetDoc.Query.CommandModel;
            // Tasks are only collected here while the query tree is walked; none is started until
            // every table has been visited.
            List<Task<SourceTable>> remoteTasks = new List<Task<SourceTable>>();
            List<Task<SourceTable>> localTasks = new List<Task<SourceTable>>();
            var resourceCleanUp = new ResourceCleanUp();

            // Union tables are never loaded themselves; only their member tables become tasks.
            // usedColumns and dbNullColumnIndexes travel from a union down to its members.
            void RecursiveTableTasks(TableQuery tableQuery, IEnumerable<(string name, string expr)> usedColumns = null, int[] dbNullColumnIndexes = null)
            {
                if (tableQuery.TableType == TableType.UnionTable)
                {
                    // Null indexes are computed for every member, but custom SQL members get the
                    // flattened union fields instead, so their columns are reshaped by selection
                    // rather than by typing.
                    tableQuery.Tables.ForEach((t) =>
                    {
                        //查找对应表是否需要空列
                        dbNullColumnIndexes = GetUnionNullColumnIndexs(t.TableName, tableQuery.UnionMap);
                        if (t.TableType == TableType.CustomSqlTable)
                        {
                            RecursiveTableTasks(t, GenerationHelper.FlattenUnionFields(t.TableName, tableQuery.UnionMap), null);
                        }
                        else
                        {
                            RecursiveTableTasks(t, null, dbNullColumnIndexes);
                        }
                    });
                }
                else
                {
                    // The data source id must be a key of connectionStringModel, or the indexer
                    // throws KeyNotFoundException.
                    var providerName = connectionStringModel[tableQuery.DataSourceId].providerName;
                    var connectionString = connectionStringModel[tableQuery.DataSourceId].connectionString;
                    var sql = tableQuery.Sql;
                    var newTableName = tableQuery.TableName;
                    // When the name parses into table and data source parts, it is rebuilt in the
                    // form GetViewModelTableName produces so it can match a custom SQL table
                    // below.
                    if (GenerationHelper.TryParseModelTableName(newTableName, out var tableName1, out var dataSourceName, out var desScope))
                    {
                        newTableName = GetViewModelTableName(dataSourceName, tableName1);
                    }
                    // Exactly one custom SQL table must match the rebuilt name, since Single
                    // throws on none or several; every other table is queried as text.
                    var queryType = tableQuery.TableType == TableType.CustomSqlTable
                        ? datasetDoc.CustomSqlTables.Single(s => GetViewModelTableName(s.DataSourceId, s.CustomName) == newTableName).QueryType
                        : QueryType.Text;
                    List<DataSourceParameter> datasourceParameters = new List<DataSourceParameter>();
                    if (tableQuery.Filters != null)
                    {
                        // Only datasource-type filters become datasource parameters; all are sent
                        // as strings.
                        foreach (var filter in tableQuery.Filters.Where(f => f.FilterType == FilterType.Datasource))
                        {
                            if (filter.FilterValueDataType.Equals("Constant", StringComparison.OrdinalIgnoreCase))
                            {
                                // A constant filter passes its first value as text, or an empty
                                // string when there is none.
                                datasourceParameters.Add(new DataSourceParameter { Name = filter.Column, Value = filter.FilterValue.First?.ToString() ?? string.Empty });
                            }
                            else if (filter.FilterValueDataType.Equals("Parameter", StringComparison.OrdinalIgnoreCase))
                            {
                                // The first filter value names a runtime parameter, which must
                                // exist in runtimeParamValues.
                                var value = runtimeParamValues[filter.FilterValue.First.ToString()].value;
                                var valText = runtimeParamValues[filter.FilterValue.First.ToString()].value?.ToString() ?? String.Empty;
                                // Array values are joined with commas, e.g. {1, 2, 3} becomes
                                // "1,2,3"; a null value becomes an empty string.
                                if (value is object[] arr)
                                {
                                    valText = string.Join(",", arr.Select(o => o.ToString()));
                                }
                                datasourceParameters.Add(new DataSourceParameter { Name = filter.Column, Value = valText });
                            }
                        }
                    }

                    RecursiveTableContextTask(providerName, connectionString,
                        sql, queryType, tableQuery.TableName,
                        GetDatabaseCommandParameters(tableQuery.Parameters),
                        datasourceParameters,
                        usedColumns, dbNullColumnIndexes);
                }
            }

            // Text commands get the table-level parameters; stored procedures get their name
            // quoted by the provider and the parameters recorded for the table name. Any other
            // command type gets no text or parameters.
            DbCommand CreateConnectionCommand(DbConnection connection, string commandText, CommandType commandType, List<(string name, object value, Type type, string targetType)> ps, ProviderInfoBase providerInfo, string tableName)
            {
                var command = connection.CreateCommand();
                command.CommandType = commandType;
                if (commandType == CommandType.Text)
                {
                    command.CommandText = commandText;

                    foreach (var p in ps)
                    {
                        var name = p.name;
                        var value = p.value;
                        var type = p.type;
                        var targetType = p.targetType;
                        var gcDbParameter = command.CreateParameter();
                        // A leading "@" is stripped, so "@id" becomes "id"; the parameter is
                        // flagged as a date when its target type is "date" in any case.
                        gcDbParameter.ParameterName = name.TrimStart('@');
                        gcDbParameter.Value = value;
                        ((GCDbParameter)gcDbParameter).IsDate = StringComparer.InvariantCultureIgnoreCase.Equals("date", targetType);
                        command.Parameters.Add(gcDbParameter);
                    }

                }
                else if (commandType == CommandType.StoredProcedure)
                {
                    command.CommandText = providerInfo.FuncQuoteTableName(procedureParametersDic[tableName].providerName, procedureParametersDic[tableName].noquoteName, null);
                    if (procedureParametersDic != null && procedureParametersDic.Keys.Contains(tableName))
                    {
                        // Distinct drops repeated entries from the procedure's parameter list
                        // before parameters are added.
                        foreach (var p in procedureParametersDic[tableName].ParametersList.Distinct())
                        {
                            var dbParameter = command.CreateParameter();
                            dbParameter.ParameterName = p.ParameterName;
                            // Cursor parameters get no value; only OUT cursors are marked and
                            // given output direction.
                            if (p.ParameterType == "CursorParameter")
                            {
                                if (p.ParameterMode == "OUT")
                                {
                                    ((GCDbParameter)dbParameter).IsCursor = true;
                                    dbParameter.Direction = ParameterDirection.Output;
                                    if (p.IsOutResultSet)
                                    {
                                        // Only cursor parameters marked as the result set are
                                        // recorded here, keyed by table name. Only the first one
                                        // for a table name is kept; later ones are ignored.
                                        _gcDbParameterDic.TryAdd(tableName, (GCDbParameter)dbParameter);
                                    }
                                }
                            }
                            else
                            {
                                // IN parameters take either the configured constant or the runtime
                                // value whose key equals the configured default value.
                                if (p.ParameterMode == "IN")
                                {
                                    if (p.ParameterValueType == "Constant")
                                    {
                                        dbParameter.Value = p.ParameterDefaultValue;
                                        ((GCDbParameter)dbParameter).IsDate = StringComparer.InvariantCultureIgnoreCase.Equals("date", p.ParameterType);
                                    }
                                    else
                                    {
                                        // With no matching key, FirstOrDefault yields a default
                                        // pair, so the parameter value is null.
                                        var parameter = runtimeParamValues.Where(parameter => parameter.Key == p.ParameterDefaultValue).FirstOrDefault();
                                        dbParameter.Value = parameter.Value.value;
                                        ((GCDbParameter)dbParameter).IsDate = StringComparer.InvariantCultureIgnoreCase.Equals("date", p.ParameterType);
                                    }
                                }
                                else if (p.ParameterMode == "OUT" || p.ParameterMode == "INOUT")
                                {
                                    dbParameter.Direction = ParameterDirection.Output;
                                    dbParameter.Value = p.ParameterDefaultValue;
                                }
                            }

                            command.Parameters.Add(dbParameter);
                        }
                    }
                }
                return command;
            }

            // Builds one unstarted task that produces the table and registers its own cleanup; the
            // task is filed under local or remote by provider category.
            void RecursiveTableContextTask(string providerName, string connectionString, string sql, QueryType queryType, string newTableName, List<(string name, object value, Type type, string targetType)> parameters, List<DataSourceParameter> datasourceParameters, IEnumerable<(string name, string expr)> usedColumns, int[] dbNullColumnIndexes)
            {
                // Resolved outside the task so its category can choose the task list right away;
                // it is also used to quote procedure names.
                var providerInfo = _providerMgr.GetExecutingProviderInfo(providerName, connectionString);
                var ldTask = new Task<SourceTable>(() =>
                {
                    DbConnection con = null;
                    ProviderInfoBase provider = null;
                    try
                    {
                        DbCommand command = null;
                        (con, provider) = _providerMgr.CreateConnection(providerName, connectionString);
                        con.Open();
                        List<(string name, object value, Type type, string targetType)> parametersT = new List<(string name, object value, Type type, string targetType)>();
                        if (parameters != null && parameters.Any())
                        {
                            // Keeps the first parameter of each case-insensitive name, so "Id" and
                            // "id" collapse to one entry.
                            parametersT = parameters.GroupBy(p => p.name.ToLower()).Select(g => g.First()).ToList(); // Parameters instance may have duplicated names in web iframe integration scenario. (implicit parameters)
                        }
                        // Only the table part of the name is used to look up procedure parameters
                        // and the recorded cursor.
                        GenerationHelper.TryParseModelTableName(newTableName, out var tableName, out var _, out var _);
                        DbDataReader cmdReader = null;
                        if (isValidationMode)
                        {
                            // Each preview query is tried in turn; the first one that runs
                            // supplies the reader and ends the loop.
                            var querys = provider.FuncGetPreviewSql(sql, 1);
                            foreach (var limitQuery in querys)
                            {
                                try
                                {
                                    command = CreateConnectionCommand(con, limitQuery,queryType.ToDBCommandType(),parametersT,providerInfo,tableName);
                                    foreach (var p in datasourceParameters)
                                    {
                                        var gcDbParameter = command.CreateParameter() as GCDbParameter;
                                        gcDbParameter.ParameterName = p.Name;
                                        gcDbParameter.Value = p.Value;
                                        gcDbParameter.DbType = DbType.String;
                                        gcDbParameter.IsDataSourceParameter = true;
                                        command.Parameters.Add(gcDbParameter);
                                    }
                                    //如果_gcDbParameterDic字典中存在对应表名的DbParameter,则进行DbDataReader的生成,又遍历的逻辑存在只需处理第一个出参游标
                                    if (_gcDbParameterDic.Count>0 && _gcDbParameterDic.Keys.Contains(tableName))
                                    {
                                        var getCursor = _gcDbParameterDic[tableName];
                                        // The command is executed, then the reader is taken from
                                        // the recorded cursor parameter rather than from the
                                        // command's own result.
                                        var res = command.ExecuteReader();
                                        cmdReader = getCursor.Read() ;
                                    }
                                    else
                                    {
                                        cmdReader = command.ExecuteReader();
                                    }
                                    break;
                                }
                                catch
                                {
                                }
                            }
                        }

                        // Runs the full query when not in validation mode or when every preview
                        // query failed.
                        if (cmdReader == null)
                        {
                            command = CreateConnectionCommand(con, sql, queryType.ToDBCommandType(), parametersT, providerInfo, tableName);
                            foreach (var p in datasourceParameters)
                            {
                                var gcDbParameter = command.CreateParameter() as GCDbParameter;
                                gcDbParameter.ParameterName = p.Name;
                                gcDbParameter.Value = p.Value;
                                gcDbParameter.DbType = DbType.String;
                                gcDbParameter.IsDataSourceParameter = true;
                                command.Parameters.Add(gcDbParameter);
                            }
                            //如果_gcDbParameterDic字典中存在对应表名的DbParameter,则进行DbDataReader的生成,又遍历的逻辑存在只需处理第一个出参游标
                            if (_gcDbParameterDic.Count>0 && _gcDbParameterDic.Keys.Contains(tableName))
                            {
                                var getCursor = _gcDbParameterDic[tableName];
                                var res = command.ExecuteReader();
                                cmdReader = getCursor.Read() ;
                            }
                            else
                            {
                                cmdReader = command.ExecuteReader();
                            }
                        }
                        // Built from the live reader, which stays open and is closed only by the
                        // registered cleanup.
                        var stable = SourceTable.InitiateFromReader(cmdReader, newTableName, null);
                        if (dbNullColumnIndexes !=null && dbNullColumnIndexes.Any())
                        {
                            // Columns at the listed union positions keep their names but take the
                            // DBNull type, e.g. indexes [1] retype only the second column.
                            stable.Columns = stable.Columns.Select((col, index) => dbNullColumnIndexes.Contains(index) ? (col.ColumnName, typeof(DBNull)) : col).ToList();
                        }
                        if (usedColumns != null && usedColumns.Any())
                        {
                            // Each used column is selected by name and renamed to its expression;
                            // a column named "null" in any case becomes a null literal.
                            var columns = usedColumns.Select(v => new ColumnExpression
                            {
                                ColumnName = v.name,
                                Alias = v.expr,
                                SubExpressions = StringComparer.InvariantCultureIgnoreCase.Equals(v.name, "null")
                                    ? new List<IExpression>
                                    {
                                        new LiteralValueExpression { ValueType = LiteralValueType.Null,
                                            Value = v.name}
                                    }
                                    : null
                            }).ToList();
                            // The selection runs in memory over the loaded table, and the result
                            // is read again into a new source table under the same name.
                            var res = stable.ToTableContext().Select(columns, new GlobalExecuteContext());
                            var resReader = res.ToDbDataReader();
                            var sourceTable = SourceTable.InitiateFromReader(resReader, newTableName, null);
                            // Closes the selection reader, the source reader and the connection;
                            // errors from closing the connection are swallowed.
                            resourceCleanUp.Add(() =>
                            {
                                if (!resReader.IsClosed) resReader.Close();
                                if (!cmdReader.IsClosed) cmdReader.Close();
                                if (con.State != ConnectionState.Closed)
                                {
                                    try
                                    {
                                        con.Close();
                                    }
                                    catch { }
                                }
                            });
                            return sourceTable;
                        }

                        // Cancels the command before closing a still-open reader; failures in
                        // either step are swallowed so the connection close still runs.
                        resourceCleanUp.Add(() =>
                        {
                            if (!cmdReader.IsClosed)
                            {
                                try
                                {
                                    command?.Cancel();
                                }
                                catch { }
                                try
                                {
                                    cmdReader.Close();
                                }
                                catch { }
                            }
                            if (con.State != ConnectionState.Closed)
                            {
                                try
                                {
                                    con.Close();
                                }
                                catch { }
                            }
                        });
                        return stable;
                    }
                    catch
                    {
                        // Closes the connection on any failure, then rethrows with the original
                        // stack; no cleanup is registered for a failed table.
                        if (con != null && con.State != ConnectionState.Closed)
                        {
                            try
                            {
                                con.Close();
                            }
                            catch
                            {
                            }
                        }
                        throw;
                    }
                });
                if (providerInfo.Category == "File")
                {
                    localTasks.Add(ldTask);
                }
                else
                {
                    remoteTasks.Add(ldTask);
                }
            }

            // Each table-level parameter must have exactly one source: a null Value with a runtime
            // value for its identifier, or a Value with no runtime value. Both or neither throws
            // ArgumentException.
            List<(string name, object value, Type type, string targetType)> GetDatabaseCommandParameters(List<DataSetQueryValue> tableLevelParamValues)
            {
                List<(string name, object value, Type type, string targetType)> ps = new List<(string name, object value, Type type, string targetType)>();
                foreach (var param in tableLevelParamValues)
                {
                    if (param.Value == null && runtimeParamValues.TryGetValue(param.ParameterIdentifier, out var v))
                    {
                        ps.Add((param.ParameterName, v.value, v.type, param.TargetType));
                    }
                    else if (param.Value != null && !runtimeParamValues.ContainsKey(param.ParameterIdentifier))
                    {
                        ps.Add((param.ParameterName, param.Value, param.Value.GetType(), param.TargetType));
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
                return ps;
            }

            // Only the first table and each join's right table are walked; nested union members
            // are reached through recursion.
            RecursiveTableTasks(query.FirstTable);
            query.JoinRelations?.ForEach(t => RecursiveTableTasks(t.RightTable));
            // Already-complete placeholders let WaitAll below work when either list is empty.
            Task ldWaitingTask = Task.Delay(0);
            if (localTasks.Any())
            {
                // File-source tables are started and awaited one by one on a pool thread, running
                // alongside the remote batch.
                ldWaitingTask = Task.Run(() =>
                {
                    foreach (var t in localTasks)
                    {
                        t.Start();
                        t.Wait();
                    }
                });
            }
            Task dbWaitingTask = Task.Delay(0);
            if (remoteTasks.Any())
            {
                // Remote tables all start at once and are awaited together.
                dbWaitingTask = Task.Run(() =>
                {
                    remoteTasks.ForEach(t => t.Start());
                    var remoteTaskArray = remoteTasks.ToArray();
                    Task.WaitAll(remoteTaskArray);
                });
            }

            try
            {
                Task.WaitAll(ldWaitingTask, dbWaitingTask);
            }
            catch (AggregateException ae)
            {
                // Only the first inner exception is rethrown, so the caller sees the real failure
                // rather than an AggregateException; any other failures are dropped. The caller
                // never gets the cleanup, so the tables that did load are released here.
                resourceCleanUp.Release();
                throw ae.InnerException;
            }
            List<SourceTable> tables = new List<SourceTable>();
            // Every task has completed by now, so reading Result does not block; remote tables
            // come first, then local ones.
            tables.AddRange(remoteTasks.ToList().Select(t => t.Result));
            tables.AddRange(localTasks.ToList().Select(t => t.Result));

            // Each SQL-expression field is added again as a Normal field whose DataField is its
            // own name, alongside the original fields.
            var customFields = datasetDoc.Fields.Where(f => f.FieldType.Equals("SQLExpression", StringComparison.InvariantCultureIgnoreCase))
                .Select(f => new DataSetField
                {
                    Aggregation = f.Aggregation,
                    DataField = f.Name,
                    Name = f.Name,
                    Description = f.Description,
                    FieldType = "Normal",
                    TableName = f.TableName,
                    TypeName = f.TypeName
                }).ToList();
            var queryToSqlConverter = new QueryToSqlConverter(_providerMgr.LoggerFactory);

            var statement = queryToSqlConverter.Convert(query, datasetDoc.Fields.Concat(customFields).ToList(), datasetDoc.GroupFields);

            // Runs the converted statement over the loaded tables without touching the data
            // sources again.
            var executor = new MemorySqlExecutor(tables, false);
            var result = executor.Execute(statement);
            // The "as" cast yields null when the executor's result is not a TableContext, and that
            // null is returned with the cleanup.
            var resultContext = result as TableContext;
            return (resultContext, resourceCleanUp);
        }

        /// <summary>
        /// Each unionMap entry maps member table names to the source expression of one union output
        /// column; the index of every entry whose value for this table is "null" in any case is
        /// collected. E.g. [{A:"id",B:"id"},{A:"name",B:"null"}] gives [1] for B.
        /// </summary>
        private int[] GetUnionNullColumnIndexs(string tableName, List<Dictionary<string, string>> unionMap)
        {
            List<int> dbNullColumnIndexes = new List<int>();
            int index = 0;
            foreach (var union in unionMap)
            {
                var v = union.Where(v => v.Key == tableName).FirstOrDefault();
                if (v.Value.ToString().Equals("null", StringComparison.InvariantCultureIgnoreCase))
                {
                    dbNullColumnIndexes.Add(index);
                }

                index++;
            }
            var dbNullColumnIndexArray = dbNullColumnIndexes.ToArray();
            return dbNullColumnIndexArray;
        }
    }
}
