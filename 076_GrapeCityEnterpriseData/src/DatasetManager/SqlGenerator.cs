/*
 * Turns a dataset document into SQL statements and writes them back into that document. Generate
 * first decides between two modes. In single mode it builds one statement for the whole query,
 * joins and grouping included, and stores it in viewModel.Query as CommandType.Sql. In model mode
 * it builds one standalone statement per native table and stores it on that TableQuery, and it
 * reads parameters for custom SQL tables. GetSqlGenerator picks a dialect generator by provider
 * name and wires in that provider's quoting and concatenation. ReadDatasourceInfo supplies each
 * generator with the table and view names of every data source.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Modify by #debug-sc-4179
    /// </summary>
    public partial class SqlGenerator
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger<SqlGenerator> _logger;
        /// <summary>
        /// loggerFactory may be null; _logger is then null too, but _loggerFactory is still handed
        /// to every generator created here.
        /// </summary>
        public SqlGenerator(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
            _logger = loggerFactory?.CreateLogger<SqlGenerator>();
        }

        /// <summary>
        /// 生成所有的SQL语句，<see cref="DataSetDocument"/> 与 <see cref="DataSetDocument"/> 中的 <see cref="TableQuery"/> 和参数将被设置
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="datasources"></param>
        /// <returns></returns>
        public List<string> Generate(DataSetDocument viewModel, IEnumerable<DataSourceInfo> datasources, IProviderManager providerMgr)
        {
            // 名为 Document 的 ViewModel 是上一步输入的参数
            Dictionary<string, DataSourceInfo> documents = datasources.ToDictionary(p => p.Id);

            // The rest of Generate filters this sequence by TableType into union, native and
            // custom SQL tables and matches it by name.
            IEnumerable<TableQuery> allTables = GenerationHelper.FlattenTables(viewModel.Query.CommandModel!.FirstTable, viewModel.Query.CommandModel.JoinRelations);

            IEnumerable<TableQuery> unionTables = allTables.Where(s => s.TableType == TableType.UnionTable);
            IEnumerable<TableQuery> nativeTables = allTables.Where(s => s.TableType == TableType.NativeTable);
            // 多张表 | 结果集过滤 时生成模型
            bool hasMultipleTables = nativeTables.Any(s => s.DataSourceId != nativeTables.First().DataSourceId)
                || allTables.Any(s => s.TableType == TableType.CustomSqlTable);
            // A datasource-type filter on any table forces model mode even when all tables share
            // one data source.
            bool hasDatasourceFilter = allTables.Any(t => t.Filters != null && t.Filters.Any(f => f.FilterType == FilterType.Datasource));
            hasMultipleTables |= hasDatasourceFilter; // 多表、有数据源过滤时生成模型，不向前端暴露过滤模式，减少联动操作

            // Only fields of these five FieldType values reach the generators; fields of any other
            // type are left out of both modes.
            IEnumerable<DataSetField> modelGenerateFields = viewModel.Fields.Where(s =>
                s.FieldType == "Normal" || s.FieldType == "Aggregation" || s.FieldType == "SqlExpression" || s.FieldType == "AggregationSqlExpression" ||
                s.FieldType == "GroupBySqlExpression");
            // True when there are group fields, or when any field has a non-empty Aggregation string.
            bool hasAggregation = viewModel.GroupFields?.Any() == true
                || viewModel.Fields.Any(s => !string.IsNullOrEmpty(s.Aggregation));

            // Schema names are read unless model mode was chosen with no native tables at all, as
            // when every table is custom SQL; in that case the generators get null.
            Dictionary<string, IEnumerable<(string TableSchema, string TableName, string DisplayName)>>?
                tableSchemaUniqueNames = (!hasMultipleTables || nativeTables.Any()) ? ReadDatasourceInfo(documents, providerMgr) : null;

            List<string> result = new List<string>();
            if (hasMultipleTables)
            {
                // 1. 多表则生成模型
                viewModel.Query.CommandType = CommandType.Model;
                // Drops a field when an earlier field has the same DataField and TableName under
                // IdentifierComparer, unless the field is itself a SqlExpression. A field on a
                // union table becomes one Normal field per member table, named by
                // FlattenUnionField. The result is grouped by table name.
                var fieldGroupByTable = modelGenerateFields
                    .Where((s, index) => !modelGenerateFields.Take(index).Any(v => s.FieldType != "SqlExpression" && SqlGeneratorConstants.IdentifierComparer.Equals(v.DataField, s.DataField) && SqlGeneratorConstants.IdentifierComparer.Equals(v.TableName, s.TableName)))// 去重，和“明细模式”保持一致
                    .SelectMany(s =>
                    {
                        // First throws if a field names a table that is not in allTables.
                        var table = allTables.First(v => SqlGeneratorConstants.IdentifierComparer.Equals(v.TableName, s.TableName));
                        return (table.UnionType == UnionType.None)
                            ? Enumerable.Repeat(s, 1)
                            : table.Tables!.Select(unionedTable =>
                            {
                                var field = GenerationHelper.FlattenUnionField(s.DataField, unionedTable.TableName, table.UnionMap!);
                                return new DataSetField
                                {
                                    TableName = field.TableName,
                                    DataField = field.ColumnName,
                                    Name = field.FieldName,
                                    FieldType = "Normal",
                                };
                            });
                    })
                    .Select(s => s)
                    .GroupBy(s => s.TableName, SqlGeneratorConstants.IdentifierComparer);
                var joinRelations = viewModel.Query.CommandModel.JoinRelations;
                // Both the left and the right column of every join condition are gathered and
                // grouped by their own table name; null JoinRelations gives no groups.
                var joinColumnGroupByTable = (joinRelations ?? Enumerable.Empty<JoinQuery>())
                    .SelectMany(s => s.Conditions)
                    .SelectMany(s => Enumerable.Repeat(s.LeftColumn, 1).Concat(Enumerable.Repeat(s.RightColumn, 1)))
                    .Select(s => s)
                    .GroupBy(s => s.TableName, SqlGeneratorConstants.IdentifierComparer);

                // Each native table gets its own SQL, and its outputs must include the columns
                // that the join conditions use, so that the model can join the separate result
                // sets later.
                foreach (TableQuery table in nativeTables)
                {
                    // 修复Bug：DSET-5155 【结果集参数】为联合查询时历史一主多从模式下主题发布到企业版/BI产品预览仪表盘异常
                    // 此种场景会存在 allTables 和 nativeTables 数据源ID不一致、或者 TableName 不同的情况
                    // 需要保证构建结果集时可以获取到关联关系中的字段
                    var originalDataSetFields = fieldGroupByTable.FirstOrDefault(s => SqlGeneratorConstants.IdentifierComparer.Equals(s.Key, table.TableName))?.AsEnumerable() ?? Enumerable.Empty<DataSetField>();
                    // A native table counts as a union member when some union table's Tables list
                    // holds it by ==.
                    var parentUnionTable = unionTables.FirstOrDefault(s => s.Tables!.Any(v => v == table));
                    bool isCurrentTableInUnion = parentUnionTable != null;

                    List<DataSetField>? outputColumns = null;
                    // With aggregation on a union member, every column in the union map for this
                    // table is output, not just the selected fields.
                    if (hasAggregation && isCurrentTableInUnion)
                    {
                        // 生成SQL时会设置原始连接字段、连接条件等所有字段
                        // 还原Union Output列名
                        outputColumns = GenerationHelper.FlattenUnionFields(table.TableName, parentUnionTable!.UnionMap!).Select(s => new DataSetField
                        {
                            TableName = table.TableName,
                            DataField = s.ColumnName,
                            Name = s.FieldName,
                            FieldType = "Normal",
                        }).ToList();
                    }
                    else
                    {

                        // from inputFields to foreign/dimension
                        var joins = joinColumnGroupByTable.FirstOrDefault(s =>
                            SqlGeneratorConstants.IdentifierComparer.Equals(s.Key,
                                isCurrentTableInUnion ? parentUnionTable!.TableName : table.TableName));
                        // For a union member the join columns are looked up under the union
                        // table's name and then mapped through the union map to this member's
                        // column.
                        var joinColumns = joins ?? Enumerable.Empty<ColumnIdentity>();
                        var joinItems = joinColumns.Select(s => isCurrentTableInUnion
                            ? GenerationHelper.FlattenUnionField(s.ColumnName, table.TableName, parentUnionTable!.UnionMap!)
                            : (table.TableName, s.ColumnName, null))
                            .Select(s => s);
                        outputColumns = new List<DataSetField>(originalDataSetFields);
                        foreach (var joinItem in joinItems)
                        {
                            // A join column is added only when no output has the same DataField. A
                            // literal "NULL" column is also added when no output has its Name, so
                            // two NULL placeholders named A and B both appear.
                            if (!outputColumns.Exists(v => SqlGeneratorConstants.IdentifierComparer.Equals(v.DataField, joinItem.Item2)) ||
                                (joinItem.Item2 == @"NULL" && !outputColumns.Exists(v => SqlGeneratorConstants.IdentifierComparer.Equals(v.Name, joinItem.Item3))))
                            {
                                outputColumns.Add(new DataSetField
                                {
                                    TableName = table.TableName,
                                    DataField = joinItem.Item2,
                                    Name = joinItem.Item3,
                                    FieldType = "Normal",
                                });
                            }
                        }
                    }

                    // The indexer throws KeyNotFoundException when the table's DataSourceId is not
                    // among the supplied datasources.
                    var dataSource = documents[table.DataSourceId];
                    var provider = dataSource.Provider;
                    var sqlGenerator = GetSqlGenerator(provider, dataSource.ConnectionString, providerMgr);
                    sqlGenerator.DataSourceInfo = tableSchemaUniqueNames;
                    // 生成模型时禁止表名未用引号时无法执行的问题
                    sqlGenerator.IgnoreColumnAlias = !isCurrentTableInUnion;
                    sqlGenerator.KeepNullKeywordAliasWhenIgnoreColumnAlias = true;
                    sqlGenerator.IgnoreAggregateFunction = true;// 这个变量默认为 true （DSET-4989）
                    sqlGenerator.ViewModel = viewModel;
                    // No joins or group fields are passed, so each statement reads one table; its
                    // parameters are stored on that table together with the SQL.
                    var sql = sqlGenerator.BuildResultSet(
                        outputColumns,
                        table,
                        null,
                        null,
                        out var param);
                    table.Sql = sql;
                    table.Parameters = param;
                    result.Add(sql);
                }

                // Custom SQL tables get their stored SQL text and parameters, but their SQL is not
                // added to the returned list.
                foreach (TableQuery table in allTables.Where(s => s.TableType == TableType.CustomSqlTable))
                {
                    var customTable = viewModel.CustomSqlTables.FirstOrDefault(s =>
                    {
                        // The table name is parsed back into a custom name and a data source id;
                        // the custom table must match both.
                        GenerationHelper.TryParseModelTableName(table.TableName, out var customName, out var dataSourceId, out _);
                        return s.CustomName == customName && s.DataSourceId == dataSourceId;
                    });
                    if (customTable == null)
                        throw new KeyNotFoundException($"{table.TableName} not found.");

                    var dataSource = documents[table.DataSourceId];
                    var provider = dataSource.Provider;
                    var customParameters = ReadParametersInCustomSql(customTable.SqlCommand);
                    // TargetType is taken from the query parameter whose Name equals the
                    // identifier under ordinal comparison, and is null when none matches.
                    customParameters.ForEach(p => p.TargetType = viewModel.Query.QueryParameters
                        .FirstOrDefault(v => string.Equals(v.Name, p.ParameterIdentifier))?.DataType);
                    var sql = customTable.SqlCommand;
                    table.Sql = sql;
                    table.Parameters = customParameters;
                }
            }
            else
            {
                // With a union as the first table, the data source of its first member is used.
                var dataSource = documents[
                    viewModel.Query.CommandModel.FirstTable.UnionType == UnionType.None ?
                        viewModel.Query.CommandModel.FirstTable.DataSourceId :
                        viewModel.Query.CommandModel.FirstTable.Tables[0].DataSourceId];
                var provider = dataSource.Provider;
                var sqlGenerator = GetSqlGenerator(provider, dataSource.ConnectionString, providerMgr);
                sqlGenerator.DataSourceInfo = tableSchemaUniqueNames;
                sqlGenerator.IgnoreColumnAlias = false; // #debug-sc-5135 解决同名字段未补充别名问题
                sqlGenerator.IgnoreAggregateFunction = false;// 生成Ex模式使用接口该变量也会设置为 true，导致所有聚合函数都无法生成
                sqlGenerator.ViewModel = viewModel;
                // The whole query goes into one statement here, with joins and group fields.
                var sql = sqlGenerator.BuildResultSet(
                    modelGenerateFields,
                    viewModel.Query.CommandModel.FirstTable,
                    viewModel.Query.CommandModel.JoinRelations,
                    viewModel.GroupFields,
                    out var p);
                viewModel.Query.CommandText = sql;
                viewModel.Query.SqlParameters = p;
                viewModel.Query.CommandType = CommandType.Sql;
                result.Add(sql);
            }
            return result;
        }

        /// <summary>
        /// 读取结果集自定义 SQL 语句的参数信息
        /// </summary>
        /// <param name="sqlCommand"></param>
        /// <returns></returns>
        public List<DataSetQueryValue> ReadParametersInCustomSql(string sqlCommand)
        {
            // Every leading '@' is trimmed, so "@id" gives ParameterIdentifier "id" and
            // ParameterName "@id".
            var parameters = GenerationHelper.ReadParametersInCustomSqlTable(sqlCommand);
            var p = parameters.Select(s => s.TrimStart('@')).Select(s => new DataSetQueryValue
            {
                ParameterIdentifier = s,
                ParameterName = $"@{s}",
                Value = null
            }).ToList();
            return p;
        }

        private SqlGeneratorDefault GetSqlGenerator(string provider, string connectionString, IProviderManager providerMgr)
        {
            // IMPORTANT：必须将这里和 QueryPlan 中的 Switch 语句同步
            SqlGeneratorDefault? sqlGenerator = null;
            // Matching is case-sensitive, so "SQLite" reaches SQLiteGenerator while "Sqlite"
            // reaches RDBMSSqlGenerator.
            switch (provider)
            {
                case "MySql":
                    sqlGenerator = new MySqlSqlGenerator(_loggerFactory);
                    break;
                case "SQLite":
                    sqlGenerator = new SQLiteGenerator(_loggerFactory);
                    break;
                case "ClickHouse":
                    sqlGenerator = new ClickHouseGenerator(_loggerFactory);
                    break;
                //rdbms
                case "SqlServer":
                case "Postgres":
                case "Oracle":
                case "Sqlite":
                case "ALIAnalyticDBMySql":
                case "TimeScale":
                case "Snowflake":
                case "TiDB":
                case "GreenPlum":
                case "Kingbase":
                case "DM":
                case "GBase8a":
                case "GBase8s":
                case "Hive":
                case "SparkSQL":
                case "Hana":
                case "ElasticSearch":
                case "ElasticSearchDSL":
                    sqlGenerator = new RDBMSSqlGenerator(_loggerFactory);
                    break;
            }

            // An unlisted provider falls back by category: "RDBMS" gets the RDBMS generator and
            // any other category gets the default generator.
            if (sqlGenerator == null)
                sqlGenerator = (providerMgr.GetProviderInfo(provider).Category == "RDBMS") ? new RDBMSSqlGenerator(_loggerFactory) : new SqlGeneratorDefault(_loggerFactory);

            // The provider info resolved for this connection string is captured by the quoting and
            // concatenation delegates below.
            var providerInfo = providerMgr.GetExecutingProviderInfo(provider, connectionString);
            // Parameters are written by name with the same prefix on both sides, e.g. "p1" becomes
            // ("@p1", "@p1"), and they are not matched by position.
            sqlGenerator.GetQuoteParameter = param => ("@" + param, "@" + param);
            sqlGenerator.ParameteresMatchByIndex = false;
            sqlGenerator.QuoteFunc =
                input =>
                    providerInfo.FuncQuoteTableName(null!, input, null!);
            sqlGenerator.StrConcatFunc = s => providerInfo.FuncStrConcate(s);
            return sqlGenerator;
        }

        private Dictionary<string, IEnumerable<(string TableSchema, string TableName, string DisplayName)>> ReadDatasourceInfo(
            Dictionary<string, DataSourceInfo> documents, IProviderManager providerManager)
        {
            // Yields one entry per data source id, each listing the tables and views found in that
            // source.
            var s = documents.ToDictionary(s => s.Key, t =>
            {
                var info = t.Value;
                using SchemaHelper schemaHelper = new SchemaHelper(providerManager, info.Provider,
                    info.ConnectionString);
                var tables = new System.Data.DataTable();
                var views = new System.Data.DataTable();
                // 获取表和视图的 Schema，因此需排除已经模型化的预置数据源
                if (!new[] { "ElasticSearchDSL" }.Contains(info.Provider))
                {
                    // The schema tables are loaded here, before schemaHelper is disposed at the
                    // end of the lambda; the row projection below runs lazily over these loaded
                    // tables.
                    tables = schemaHelper.GetUnifiedSchema("tables");
                    views = schemaHelper.GetUnifiedSchema("views");
                }

                // 获取所有可以表示一个表或视图的 Schema，设置形如 [dbo].[UserInfo] 的 DisplayName
                var tableSchemas = tables.Rows.OfType<System.Data.DataRow>()
                    .Concat(views.Rows.OfType<System.Data.DataRow>())
                    .Select(v =>
                    {
                        // The as-casts yield null for DBNull or non-string cells.
                        string schemaName = (v["TableSchema"] as string)!;
                        string tableName = (v["TableName"] as string)!;
                        return (BuildDisplayTableName(schemaName, tableName), schemaName, tableName);
                    });
                return tableSchemas;
            });
            return s;
        }

        /// <summary>
        /// An empty or null schema gives just the table name, or "" if that is null; schema "sales"
        /// with table "orders" gives "[sales].[orders]".
        /// </summary>
        protected string BuildDisplayTableName(string schemaName, string tableName)
        {
            if (string.IsNullOrEmpty(schemaName))
                return tableName ?? "";
            return $"[{schemaName}].[{tableName}]";
        }
    }

    public static class SqlGeneratorConstants
    {
        /// <summary>
        /// The default comparer is culture-invariant and case-sensitive. The property is settable
        /// and static, so changing it changes every table and field match in Generate.
        /// </summary>
        public static StringComparer IdentifierComparer { get; set; } = StringComparer.InvariantCulture;
    }
}
