/*
 * Turns a dataset description (selected fields, a first table, join relations and group-by fields)
 * into a tree of ResultSet objects that a SQL generator can render. BuildResultSet first runs
 * Initialize, which fills the per-table field map, the temporary aliases for join columns and
 * referenced expression columns, and the native table metadata. It then calls BuildSetInternal,
 * which folds the tables into raw, join and union results. When there is aggregation, an implicit
 * column or a union, it wraps that tree in an outer query. The ToResultSet overloads read the
 * shared dictionaries, so they give correct output only after Initialize has run for the same
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Data.Abstraction;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.DatasetManager.SqlGeneration;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    // 构建ORM模型用于生成SQL，该构建器用于构建和连接数据库无关的模型
    internal class ModelGeneratorDefault
    {
        /// <summary>
        /// 用于处理jointable时，把用到的table的column放到一个统一的名字里
        /// 比如getnext(tablename.columnName)这个代表tablename这个table的columnName,通过getnext取出其下一行的数值是啥
        /// </summary>
        public Dictionary<ColumnIdentity, string> ImplictReferenceColumnsAliasDict { get; set; }
        /// <summary>
        /// Selected fields, plus group-by columns that were not selected, keyed by table name under
        /// IdentifierComparer; a union field is also listed under each member table.
        /// </summary>
        private Dictionary<string, IEnumerable<DataSetField>> TableFieldsDict { get; set; }
        /// <summary>
        /// Every table reachable from the first table and the joins, as flattened by
        /// GenerationHelper.FlattenTables during Initialize.
        /// </summary>
        private IEnumerable<TableQuery> AllTables { get; set; }
        /// <summary>
        /// Keyed by data source id; GetTableMetaInfo matches a display name in the list to get the
        /// real schema and table name, so it must be filled before BuildResultSet.
        /// </summary>
        public Dictionary<string, IEnumerable<(string displayTableName, string tableSchema, string tableName)>> DataSourceInfo { get; set; }
        /// <summary>
        /// Holds only native tables, built in Initialize with the default string comparer;
        /// GetRawTableName reads it by exact table name.
        /// </summary>
        public Dictionary<string, TableMetaInfo> TableFullNameInfoDict { get; set; }
        /// <summary>
        /// Filled from the second item returned by GroupByExpressionHelper.ParseAllReferences.
        /// </summary>
        public Dictionary<string, Regex> ColumnOfTablesRegexDict { get; set; }
        /// <summary>
        /// When true, plain and aggregation columns of the inner raw queries get an empty alias;
        /// SqlExpression columns keep theirs.
        /// </summary>
        public bool IgnoreColumnAlias { get; set; } = false;
        /// <summary>
        /// 当IgnoreColumnAlias true时，是否保持类似 as null or as ...的字段别名
        /// 主要是桥梁端查询sqlserver需要
        /// </summary>
        public bool KeepNullKeywordAliasWhenIgnoreColumnAlias { get; set; }
        /// <summary>
        /// When true, aggregation alone does not cause the outer wrapping query in
        /// BuildSetInternal.
        /// </summary>
        public bool IgnoreAggregateFunction { get; set; } = false;
        protected ILoggerFactory LoggerFactory { get; }
        protected ILogger Logger { get; }
        public DataSetDocument ViewModel { get; set; }
        private Dictionary<string, string> UnionTableNameDic { get; set; }
            = new Dictionary<string, string>(SqlGeneratorConstants.IdentifierComparer);
        /// <summary>
        /// A null factory leaves Logger null.
        /// </summary>
        public ModelGeneratorDefault(ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            Logger = loggerFactory?.CreateLogger<ModelGeneratorDefault>();
        }

        /// <summary>
        /// Joins the table's selected fields (alias taken from Name) with its temporary join or
        /// reference columns, marked IsTemp; union tables get no temporary columns here. The table
        /// must exist in AllTables with an exactly equal name, or First throws.
        /// </summary>
        private List<NormalField> GetTableFields(string tableName)
        {
            var tableFields = TableFieldsDict.TryGetValue(tableName, out var fdValue) ? fdValue : Enumerable.Empty<DataSetField>();
            IEnumerable<NormalField> result = tableFields.Select(s => new NormalField { Alias = s.Name, DataField = s.DataField });
            if (AllTables.First(s => s.TableName == tableName).UnionType == UnionType.None)
            {
                result = result.Concat(ImplictReferenceColumnsAliasDict.Where(s => SqlGeneratorConstants.IdentifierComparer.Equals(s.Key.TableName, tableName))
                         .Select(s => new NormalField { DataField = s.Key.ColumnName, Alias = s.Value, IsTemp = true }));
            }
            return result.ToList();
        }

        /// <summary>
        /// Resolves a native table's model name into its data source, schema and real name. A union
        /// table, a name that cannot be parsed, an unknown data source id or an unmatched display
        /// name each throw KeyNotFoundException.
        /// </summary>
        protected virtual TableMetaInfo GetTableMetaInfo(string fullName)
        {
            var table = AllTables.FirstOrDefault(s => SqlGeneratorConstants.IdentifierComparer.Equals(s.TableName, fullName));
            if (table.UnionType != UnionType.None)
            {
                throw new KeyNotFoundException($"{fullName} type is not as expected.");
            }
            var ok = GenerationHelper.TryParseModelTableName(fullName, out var displayTableName, out var dataSourceId, out var tableAlias);
            if (!ok)
                throw new KeyNotFoundException($"{fullName} not found.");
            if (!DataSourceInfo.TryGetValue(dataSourceId, out var list))
            {
                throw new KeyNotFoundException($"{fullName} not found.");
            }
            var infoTuple = list.FirstOrDefault(s => SqlGeneratorConstants.IdentifierComparer.Equals(s.displayTableName, displayTableName));
            // When no display name matches, FirstOrDefault returns a default tuple whose
            // displayTableName is null, and this check turns that case into the not-found error.
            if (string.IsNullOrEmpty(infoTuple.displayTableName))
            {
                throw new KeyNotFoundException($"{fullName} not found.");
            }
            return new TableMetaInfo
            {
                DbTableSchema = infoTuple.tableSchema,
                DatasourceId = dataSourceId,
                DbTableName = infoTuple.tableName,
                DisplayTableName = displayTableName,
                TableAlias = tableAlias
            };
        }

        /// <summary>
        /// The indexer throws for names that are absent, and only native tables are stored;
        /// ToResultSet sends union tables to HandleUnionQuery before reaching this call.
        /// </summary>
        protected virtual (string schema, string tableName) GetRawTableName(string fullName)
        {
            var value = this.TableFullNameInfoDict[fullName];
            return (value.DbTableSchema, value.DbTableName);
        }
        /// <summary>
        /// Null lists become empty ones, so the later Any, Select and Exists calls never see null.
        /// Initialize must come first because BuildSetInternal reads the dictionaries it fills.
        /// </summary>
        public ResultSet BuildResultSet(List<DataSetField> selectedFields, TableQuery firstTable,
            List<JoinQuery> joinRelations, List<DataSetField> groupFields)
        {
            selectedFields = selectedFields ?? new List<DataSetField>();
            joinRelations = joinRelations ?? new List<JoinQuery>();
            groupFields = groupFields ?? new List<DataSetField>();
            Initialize(selectedFields, firstTable, joinRelations, groupFields);
            return BuildSetInternal(selectedFields, firstTable, joinRelations, groupFields);
        }
        private void Initialize(List<DataSetField> selectedFields, TableQuery firstTable,
            List<JoinQuery> joinRelations, List<DataSetField> groupFields)
        {
            var tables = GenerationHelper.FlattenTables(firstTable, joinRelations);
            this.AllTables = tables;
            // Keeps the plain group-by columns that are not already selected as non-aggregation
            // fields of the same table and column. For example, grouping by Orders.Region without
            // selecting it adds Region to the Orders fields, so the inner query exposes it for the
            // outer GROUP BY.
            var ignoredGroupFields = groupFields
                .Where(s => s.FieldType != "AggregationSqlExpression" && s.FieldType != "GroupBySqlExpression")
                .Where(s => !selectedFields.Exists(v => v.FieldType != "Aggregation" && v.TableName == s.TableName && v.DataField == s.DataField));

            // Expression-type fields are excluded because they are handled only by the outer query
            // built in OuterResltToNormalFiled.
            this.TableFieldsDict = selectedFields.Where(s => s.FieldType != "AggregationSqlExpression" && s.FieldType != "GroupBySqlExpression")
                .Concat(ignoredGroupFields)
                .Select(s =>
                {
                    // Throws if a field names a table that is not among the flattened tables.
                    var table = tables.First(v => SqlGeneratorConstants.IdentifierComparer.Equals(v.TableName, s.TableName));

                    IEnumerable<DataSetField> fields = new[] { s };
                    // A field of a union table keeps its own entry and gains one entry per member
                    // table, mapped through the union map. An empty Name falls back to each
                    // member's display column name.
                    if (table.UnionType != UnionType.None)
                    {
                        var tempRes = FlattenUnionTable(s.DataField, table).Select(v => new DataSetField
                        {
                            TableName = v.tableName,
                            DataField = v.colummName,
                            Name = string.IsNullOrEmpty(s.Name) ? v.displayColumnName : s.Name,
                            FieldType = "Normal"
                        });
                        fields = fields.Concat(tempRes);
                    }
                    return fields;
                }).SelectMany(s => s).GroupBy(s => s.TableName, SqlGeneratorConstants.IdentifierComparer)
                .ToDictionary(s => s.Key, v => v.AsEnumerable(), SqlGeneratorConstants.IdentifierComparer);

            var t = joinRelations ?? Enumerable.Empty<JoinQuery>();
            // Every column on either side of every join condition gets a fresh temporary alias.
            // The member columns of a union table share the alias of the union column, so each
            // member query exposes the join key under one name.
            ImplictReferenceColumnsAliasDict = t
                .SelectMany(s => s.Conditions.Select(s => new[] { s.LeftColumn, s.RightColumn })
                .SelectMany(s => s)
                .Select(s =>
                {
                    var table = AllTables.First(t => t.TableName == s.TableName);
                    // A new alias is made for each occurrence. When the same column appears in
                    // several conditions, the GroupBy below keeps only the first alias, so each
                    // column maps to one name.
                    var parsedName = GenerationHelper.GetUniqueTempColumnName();
                    var tempRes = new List<KeyValuePair<ColumnIdentity, string>>() { new KeyValuePair<ColumnIdentity, string>(s,  parsedName )};
                    if (table.UnionType != UnionType.None)
                    {
                        var res = FlattenUnionTable(s.ColumnName, table).Select(v =>
                             new ColumnIdentity { TableName = v.tableName, ColumnName = v.colummName });
                        tempRes.AddRange(res
                            .Select(v => new KeyValuePair<ColumnIdentity, string>(v, parsedName)));
                    }
                    return tempRes;
                }).SelectMany(s => s))
                .GroupBy(s => s.Key, new ColumnIdentityComparer())
                .Select(s => s.First())
                .ToDictionary(s => s.Key, v => v.Value, new ColumnIdentityComparer());

            // GetTableMetaInfo throws for any native table it cannot resolve, so bad table names
            // stop Initialize here rather than during generation.
            TableFullNameInfoDict = tables.Where(s => s.TableType == TableType.NativeTable)
                .ToDictionary(s => s.TableName, v => GetTableMetaInfo(v.TableName));


            var result = GroupByExpressionHelper.ParseAllReferences(TableFullNameInfoDict, selectedFields, groupFields);
            this.ColumnOfTablesRegexDict = result.Item2;
            // Columns referenced by expressions get a temporary alias only if a join has not
            // already given them one; existing join aliases are kept.
            foreach (var md in result.Item1)
            {
                if (!this.ImplictReferenceColumnsAliasDict.ContainsKey(md))
                {
                    this.ImplictReferenceColumnsAliasDict[md] = GenerationHelper.GetUniqueTempColumnName();
                }
            }
        }

        /// <summary>
        /// A lazy iterator that yields nothing for a non-union table and one (table, column,
        /// display name) tuple per member table otherwise, using the union's UnionMap.
        /// </summary>
        private IEnumerable<(string tableName, string colummName, string displayColumnName)> FlattenUnionTable(string unionTableDataField, TableQuery table)
        {
            if (table.UnionType == UnionType.None) yield break;
            foreach (var unionedTable in table.Tables)
            {
                var res = GenerationHelper.FlattenUnionField(unionTableDataField,
                        unionedTable.TableName, table.UnionMap);
                yield return res;

            }
        }
        /// <summary>
        /// Two identities are equal when both the table and column names match under
        /// IdentifierComparer; the null-conditional operators let a null identity be compared
        /// without throwing.
        /// </summary>
        public class ColumnIdentityComparer : IEqualityComparer<ColumnIdentity>
        {
            public bool Equals(ColumnIdentity x, ColumnIdentity y)
            {
                return SqlGeneratorConstants.IdentifierComparer.Equals(x?.TableName, y?.TableName) &&
                    SqlGeneratorConstants.IdentifierComparer.Equals(x?.ColumnName, y?.ColumnName);
            }

            public int GetHashCode(ColumnIdentity obj)
            {
                return (obj?.TableName + obj?.ColumnName).GetHashCode();
            }
        }
        private ResultSet BuildSetInternal(List<DataSetField> selectedFields, TableQuery firstTable,
            List<JoinQuery> joinRelations, List<DataSetField> groupFields)
        {
            // Aggregation is present if there are any group fields or any selected field of type
            // Aggregation.
            var aggregated = (groupFields != null && groupFields.Any()) || selectedFields.Any(s => s.FieldType == "Aggregation");
            ResultSet resultSet = ToResultSet(firstTable, joinRelations);
            // Only a result with no effective aggregation, no temporary columns and no union at
            // the top is returned bare. For example, a single table with no joins, no groups and
            // no parsed expression references gives its RawTableResult directly, while a join with
            // any condition adds aliases and so forces the wrapper.
            if ((!aggregated || IgnoreAggregateFunction) && !ImplictReferenceColumnsAliasDict.Any() && !(resultSet is UnionResult))
                return resultSet;
            // 聚合、存在隐式引用列或union时，使用OuterTableResult包着内层结果
            var result = new OuterTableResult
            {
                InnerResultSet = resultSet,
                Columns = selectedFields.Select(s =>
                OuterResltToNormalFiled(s, OuterColumnType.Select)).ToList(),
                GroupBy = groupFields.Select(s =>
                    OuterResltToNormalFiled(s, OuterColumnType.GroupBy)).ToList()
            };
            return result;
        }
        private enum OuterColumnType
        {
            Select, GroupBy
        }

        /// <summary>
        /// Builds the outer-query form of a field. The inner query already exposes the column under
        /// field.Name, so the outer level refers to that name rather than the original data field.
        /// </summary>
        private NormalField OuterResltToNormalFiled(DataSetField field, OuterColumnType outerColumnType)
        {
            if (field.FieldType == "Aggregation")
            {
                // DataField is set to Name, so the aggregate is applied to the inner column that
                // carries that alias.
                var f2 = new AggregationField()
                {
                    Aggregation = field.Aggregation,
                    Alias = field.Name,
                    DataField = field.Name
                };
                return f2;
            }
            else if (field.FieldType == "AggregationSqlExpression")
            {
                // ignore table name

                var dataField = field.DataField;
                var f2 = new AggregationExpressionField()
                {
                    Aggregation = field.Aggregation,
                    Alias = field.Name,
                    Expression = dataField
                };
                return f2;
            }
            else if (field.FieldType == "GroupBySqlExpression")
            {
                var dataField = field.DataField;
                // In GROUP BY context the alias is dropped, because grouping items carry no alias;
                // in select context the expression keeps the field name.
                var res = new SqlExpressionField()
                {
                    Alias = outerColumnType == OuterColumnType.GroupBy ? null : field.Name,
                    Expression = dataField,
                    IsGroupExpression = true,
                };
                return res;
            }
            // A plain field is referenced by its alias when one exists, and by its data field
            // otherwise.
            return new NormalField()
            {
                DataField = string.IsNullOrEmpty(field.Name) ? field.DataField : field.Name
            };
        }
        /// <summary>
        /// Builds the inner-query form of a field. Any type other than the three cases below
        /// returns null, and that null becomes a column entry in ToResultSet.
        /// </summary>
        private NormalField ToNormalFiled(DataSetField field)
        {
            // limit these three types
            switch (field.FieldType)
            {
                case "Normal":
                    return new NormalField()
                    {
                        Alias = (IgnoreColumnAlias && !(KeepNullKeywordAliasWhenIgnoreColumnAlias && field.DataField == "NULL")) ? string.Empty : field.Name,
                        DataField = field.DataField
                    };

                // Inside the raw query an aggregation field is a plain column; the aggregate
                // itself is applied by the outer query.
                case "Aggregation":
                    return new NormalField()
                    {
                        Alias = IgnoreColumnAlias ? string.Empty : field.Name,
                        DataField = field.DataField
                    };
                case "SqlExpression":
                    return new SqlExpressionField()
                    {
                        Alias = field.Name,
                        Expression = field.DataField
                    };

            }
            return null;
        }

        /// <summary>
        /// These are flag values and can be combined: HandleUnionQuery ORs in Union, so a union
        /// inside a join carries Join|Union (3). The default code only passes the context along.
        /// </summary>
        [Flags]
        protected enum TableContext
        {
            Outer = 0, Join = 1, Union = 2
        }
        /// <summary>
        /// Builds the result for one table. A union becomes a UnionResult; any other table becomes
        /// a raw table query over its selected columns plus its temporary columns.
        /// </summary>
        protected ResultSet ToResultSet(TableQuery table, TableContext context)
        {
            if (table.UnionType != UnionType.None)
            {
                return HandleUnionQuery(table, context);
            }
            var (schema, tableName) = GetRawTableName(table.TableName);
            // The implicit columns are matched by exact table name, and each exposes the original
            // column under its temporary alias.
            var implicitFields = ImplictReferenceColumnsAliasDict.Where(s => s.Key.TableName == table.TableName)
                        .Select(s => new NormalField { Alias = s.Value, DataField = s.Key.ColumnName });

            // A table with no selected fields still yields a query over its temporary columns, or
            // an empty column list.
            TableFieldsDict.TryGetValue(table.TableName, out var normalFields);
            var columns = (normalFields ?? Enumerable.Empty<DataSetField>())
                .Select(s => ToNormalFiled(s))
                .Concat(implicitFields).ToList();

            // Only table-level filters are pushed into the raw query; a null Filters list leaves
            // Filter null.
            var result = new RawTableResult
            {
                TableName = tableName,
                TableSchema = schema,
                Filter = table.Filters?.Where(s => s.FilterType == FilterType.Table).ToList(),
                Columns = columns
            };

            return result;
        }

        /// <summary>
        /// Folds the joins from left to right. With A joined to B and then C, the result is one
        /// JoinResult whose first set is A and whose joined sets are B then C. Without joins, the
        /// first table is built in Outer context.
        /// </summary>
        public virtual ResultSet ToResultSet(TableQuery firstTable, List<JoinQuery> joinRelations)
        {
            if (joinRelations != null && joinRelations.Any())
            {
                var firstTableSet = ToResultSet(firstTable, TableContext.Join);
                var joinedResultSetItem = new List<JoinedResultSetItem>();
                var leftSet = firstTableSet;
                foreach (var relation in joinRelations)
                {
                    var rightSet = ToResultSet(relation.RightTable, TableContext.Join);
                    leftSet = HandledJoinQuery(relation.JoinType, relation.Conditions, leftSet, rightSet);

                }
                return leftSet;
            }

            return ToResultSet(firstTable, TableContext.Outer);
        }

        /// <summary>
        /// The join type must be one of the four lower-case strings; any other value, including
        /// "Inner", leaves joinText empty.
        /// </summary>
        protected virtual ResultSet HandledJoinQuery(string joinType, List<JoinCondition> conditions, ResultSet leftSet, ResultSet rightSet)
        {
            string joinText = string.Empty;
            switch (joinType)
            {
                case "inner":
                    joinText = "INNER JOIN";
                    break;
                case "left":
                    joinText = "LEFT JOIN";
                    break;
                case "right":
                    joinText = "RIGHT JOIN";
                    break;
                case "full":
                    joinText = "FULL OUTER JOIN";
                    break;
            }
            var joinedItem = new JoinedResultSetItem
            {
                RightResultSet = rightSet,
                JoinType = joinText,
                Conditions = conditions,
            };
            // left and right都是库里面的一个table的情况，用left join方式合成一条sql，而不是用子查询
            if (leftSet is JoinResult joinResult)
            {
                joinResult.JoinedResultSets.Add(joinedItem);
                return leftSet;
            }

            // The first join wraps whatever result is on the left, such as a raw table or a union,
            // into a new JoinResult.
            var result = new JoinResult
            {
                FirstResultSet = leftSet,
                JoinedResultSets = new List<JoinedResultSetItem> { joinedItem }
            };
            return result;
        }

        /// <summary>
        /// UnionType.Union gives "Union" and every other union type gives "Union All". Each member
        /// is built through ToResultSet with the Union flag added, so a nested union recurses the
        /// same way.
        /// </summary>
        protected virtual ResultSet HandleUnionQuery(TableQuery table, TableContext context)
        {
            var orderRes = new UnionResult
            {
                UnionType = table.UnionType == UnionType.Union ? "Union" : "Union All",
                UnionedResults = table.Tables.Select(s => ToResultSet(s, context | TableContext.Union)).ToList()
            };

            return orderRes;
        }
    }
}
