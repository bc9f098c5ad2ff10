using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    /// <summary>
    /// Builds the SQL of a query table in the dialect of the model's provider: the table becomes a
    /// query statement over a join tree of the model's entities, with the security and global
    /// filters that apply to it, and the statement is written as SQL.
    /// </summary>
    public class QueryModelActuator
    {
        private readonly IModelContext _modelContext;
        private readonly ILogger _logger;
        private readonly QueryStatementBuilder _statementBuilder;
        private readonly QueryEntityContext _queryContext;

        public QueryModelActuator(IModelContext modelContext, ILoggerFactory loggerFactory = null)
        {
            _modelContext = modelContext ?? throw new ArgumentNullException(nameof(modelContext));
            _logger = loggerFactory?.CreateLogger<QueryModelActuator>() ?? NullLogger<QueryModelActuator>.Instance;
            _statementBuilder = new QueryStatementBuilder(modelContext, loggerFactory);
            _queryContext = new QueryEntityContext(modelContext);
        }

        public void SetGlobalFilter(ExpressionItem filter, IParameterCollection parameters)
        {
            _statementBuilder.SetGlobalFilter(filter, parameters);
        }

        public void SetSecurityFilter(IReadOnlyDictionary<string, IFilter> filters, IParameterCollection parameters)
        {
            _statementBuilder.SetSecurityFilter(filters, parameters);
        }

        /// <summary>
        /// The SQL of a query table. A table whose columns read other query tables, or are
        /// measures evaluated in a query context (pivots), reads each such table as a sub-query.
        /// </summary>
        public QueryResult BuildQueryModel(QueryTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }
            return Build(table, column => column.Name);
        }

        /// <summary>Each column of the table is returned under the name the alias function gives it.</summary>
        private QueryResult Build(QueryTable table, Func<QueryColumn, string> alias, bool readFilterTables = true)
        {
            var columns = table.QueryColumns.ToList();
            if (columns.Count == 0 && !(table is CombinationTable) && _modelContext.GetEntity(table.BaseEntity) is { } entity)
            {
                // A bare table ('entity', FILTER('entity', …)) answers each attribute of its entity by name.
                columns.AddRange(entity.Attributes.Select(attribute => new AttributeColumn(table.BaseEntity + "." + attribute.Name, attribute.Name)));
            }
            if (table is UnionTable union && union.BaseTable != null && !union.FilterTables.Any() && union.FilterContext?.Filter == null)
            {
                return BuildUnion(union, columns, alias);
            }
            if (table is CombinationTable || columns.Any(column => !(column is AttributeColumn) && !(column is CalculatedColumn)))
            {
                throw new NotSupportedException($"Query table '{table.GetType().Name}' is not supported.");
            }
            if (readFilterTables && !_filtering && table.FilterTables.Any())
            {
                return BuildFiltered(table, columns, alias);
            }
            if (columns.Any(column => column is CalculatedColumn calculated && calculated.QueryContext != null)
                || columns.Select(column => column.QueryItem).Append(table.FilterContext?.Filter).Any(item => References(item).Any()))
            {
                return BuildNested(table, columns, alias);
            }

            var statement = _statementBuilder.CreateQueryFromQueryTable(table, null);
            var baseEntity = statement.BaseEntity;
            statement.Distinct |= table.Distinct;
            statement.QueryItems.AddRange(columns.Select(column => ToPath(baseEntity, column.QueryItem, alias(column))));
            if (columns.Any(column => column.IsAggregate()))
            {
                statement.GroupList.AddRange(columns.Where(column => !column.IsAggregate()).Select(column => ToPath(baseEntity, column.QueryItem, alias(column))));
            }
            var orders = statement.OrderList.Select(item => ToPath(baseEntity, item, item.Alias)).ToList();
            statement.OrderList.Clear();
            statement.OrderList.AddRange(orders);
            statement.SetFilter(ToPath(baseEntity, statement.Filter, null));

            var syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
            var info = new SqlCommandBuilder(_queryContext, syntaxProvider).Build(statement);
            if (table.Limit.HasValue || table.Offset.HasValue)
            {
                var sort = table.OrderByContext.Columns.Select(item => new SortDataField(SortName(columns, item, alias), item.IsASC));
                info = syntaxProvider.LimitOffset(info, sort, table.Limit, table.Offset);
            }
            _logger.LogDebug("SQL of query table: {0}", info.Query);

            var parameters = _statementBuilder.UsedParameters.ToList();
            if (table.LocalFilterParameters != null)
            {
                parameters.AddRange(table.LocalFilterParameters.Parameters);
            }
            var entities = new[] { baseEntity }
                .Concat(columns.SelectMany(column => column.QueryItem.GetReferencedAttributes()).Select(item => item.GetEntityName()))
                .Where(name => !string.IsNullOrEmpty(name)).Distinct().ToList();
            return new QueryResult
            {
                Query = info.Query,
                DataFields = info.DataFields,
                PrimaryKeys = table.GetPrimaryKeyFromModel(_modelContext).ToList(),
                Entities = entities,
                Parameters = parameters
            };
        }

        /// <summary>The rows of each of the union's tables, their columns named by position as the union's.</summary>
        private QueryResult BuildUnion(UnionTable union, List<QueryColumn> columns, Func<QueryColumn, string> alias)
        {
            var parts = union.UnionTables.Prepend(union.BaseTable).Select(part =>
            {
                var own = part.QueryColumns.ToList();
                return Build(part, column => own.FindIndex(c => ReferenceEquals(c, column)) is var i && i >= 0 && i < columns.Count ? alias(columns[i]) : column.Name);
            }).ToList();
            var syntax = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
            var info = new QueryInfo(string.Join(Environment.NewLine + (union.UnionAll ? "UNION ALL" : "UNION") + Environment.NewLine, parts.Select(part => part.Query)), parts[0].DataFields);
            var sort = union.OrderByContext.Columns.Select(item => new SortDataField(SortName(columns, item, alias), item.IsASC)).ToList();
            if (union.Limit.HasValue || union.Offset.HasValue)
            {
                info = syntax.LimitOffset(info, sort, union.Limit, union.Offset);
            }
            else if (sort.Any())
            {
                info = new QueryInfo(info.Query + " ORDER BY " + string.Join(", ", sort.Select(field => syntax.Format(field.Name) + (field.Ascending ? " ASC" : " DESC"))), info.DataFields);
            }
            return new QueryResult
            {
                Query = info.Query,
                DataFields = info.DataFields,
                PrimaryKeys = new List<string>(),
                Entities = parts.SelectMany(part => part.Entities).Distinct().ToList(),
                Parameters = parts.SelectMany(part => part.Parameters).Distinct().ToList()
            };
        }

        /// <summary>
        /// The SQL of a parsed DQL statement (QueryParser.ParseQuery). Attributes written as
        /// "entity.attribute" (AttributeMode.TableAttribute) become paths from the base entity;
        /// the security and global filters that apply to the base entity are merged in.
        /// </summary>
        public QueryResult BuildQueryModel(QueryStatement statement)
        {
            if (statement == null)
            {
                throw new ArgumentNullException(nameof(statement));
            }
            var baseEntity = statement.BaseEntity;
            Func<ExpressionItem, ExpressionItem> path = item => statement.AttributeModel == AttributeMode.TableAttribute ? ToPath(baseEntity, item, item?.Alias) : item;
            var filters = _statementBuilder.CreateQueryFromQueryTable(new AttributeQueryTable(baseEntity), null);
            var query = new QueryStatement { BaseEntity = baseEntity, Distinct = statement.Distinct || filters.Distinct };
            query.QueryItems.AddRange(statement.QueryItems.Select(path));
            query.GroupList.AddRange(statement.GroupList.Select(path));
            query.OrderList.AddRange(statement.OrderList.Select(path));
            query.SetFilter(path(statement.Filter));
            query.MergeFilter(ToPath(baseEntity, filters.Filter, null));

            var syntaxProvider = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
            var info = new SqlCommandBuilder(_modelContext, syntaxProvider).Build(query);
            if (statement.Limit.HasValue)
            {
                info = syntaxProvider.LimitOffset(info, Enumerable.Empty<SortDataField>(), (long)statement.Limit.Value, null);
            }
            _logger.LogDebug("SQL of DQL statement: {0}", info.Query);

            // Each attribute path is walked from the base entity to find the entities it joins.
            var entities = new List<string> { baseEntity };
            foreach (var item in query.QueryItems.Concat(query.GroupList).Concat(query.OrderList).Append(query.Filter).Where(item => item != null).SelectMany(Flatten).Where(item => IsAttribute(item.Type)))
            {
                var entity = _modelContext.GetEntity(baseEntity);
                foreach (var relationName in item.Value.ToString().Split('.').SkipLast(1))
                {
                    entity = entity?.GetSourceRelation(relationName)?.TargetEntity;
                    entities.Add(entity?.Name);
                }
            }
            return new QueryResult
            {
                Query = info.Query,
                DataFields = info.DataFields,
                PrimaryKeys = new AttributeQueryTable(baseEntity).GetPrimaryKeyFromModel(_modelContext).ToList(),
                Entities = entities.Where(name => !string.IsNullOrEmpty(name)).Distinct().ToList(),
                Parameters = _statementBuilder.UsedParameters.ToList()
            };
        }

        private static IEnumerable<ExpressionItem> Flatten(ExpressionItem item)
        {
            return new[] { item }.Concat(item.Arguments.SelectMany(Flatten));
        }

        /// <summary>
        /// The rows of the table's plain columns, each measure column joined to them from a
        /// sub-query that evaluates it over its context's base table, grouped by the context's
        /// group-by columns and matched to the row columns that read the same.
        /// </summary>
        private QueryResult BuildNested(QueryTable table, List<QueryColumn> columns, Func<QueryColumn, string> alias)
        {
            var results = new List<QueryResult>();
            if (References(table.FilterContext?.Filter).Any(column => SameTable(column.Table, table)))
            {
                // The filter reads the table's own columns (a row number): the table is read as a sub-query
                // under the conditions that read only model attributes, and filtered over it by the others.
                var own = table.FilterContext.Expressions.Where(item => References(item).Any(column => SameTable(column.Table, table))).ToList();
                var inner = CalculatedTable.CloneTable(table);
                inner.SetFilterContext(new FilterContext(table.FilterContext.Expressions.Except(own)));
                inner.OrderByContext = new OrderByContext();
                inner.Limit = inner.Offset = null;
                var outer = TableOver(table.BaseEntity, inner.QueryColumns.Select(column => (column.Name, new ExpressionItem(column, ExpressionType.Column))), new FilterContext(own).Filter, results);
                outer.Distinct = table.Distinct;
                outer.Limit = table.Limit;
                outer.Offset = table.Offset;
                var outerColumns = outer.QueryColumns.ToList();
                var filtered = Build(outer, column => alias(columns[outerColumns.FindIndex(c => ReferenceEquals(c, column))]));
                filtered.Entities = results.SelectMany(result => result.Entities).Where(name => _queryContext.GetEntity(name) is not QueryEntity).Distinct().ToList();
                filtered.Parameters = results.SelectMany(result => result.Parameters).Concat(filtered.Parameters).Distinct().ToList();
                return filtered;
            }
            var measures = columns.OfType<CalculatedColumn>().Where(column => column.QueryContext != null).ToList();
            var rowColumns = columns.Where(column => !measures.Contains(column)).ToList();
            var sources = new List<string>();
            if (rowColumns.Any())
            {
                var rows = TableOver(table.BaseEntity, rowColumns.Select((column, i) => ("r" + i, column.QueryItem)), table.FilterContext?.Filter, results);
                rows.Distinct = table.Distinct;
                results.Add(Build(rows, column => column.Name));
                sources.Add($"({results.Last().Query}) r");
            }

            var syntax = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
            for (var m = 0; m < measures.Count; m++)
            {
                var context = measures[m].QueryContext;
                // A measure that reads its base table's columns, or a window over its rows (COUNTW(table, 1)), reads its groups
                // there too; one read row by row (a window) with no groups is matched to the rows by the base table's columns.
                var reads = References(measures[m].QueryItem).Any() || Flatten(measures[m].QueryItem).Any(node => node.Type == ExpressionType.Function && "Over".Equals(node.Value));
                var groups = (reads && !measures[m].IsAggregate() && context.GroupByContext.IsEmpty() ? context.BaseTable.QueryColumns : context.GroupByContext.Columns).ToList();
                var items = groups.Select((column, i) => ("g" + i, (column.Table == context.BaseTable ? column : reads ? context.BaseTable.GetColumn(column) : null) is { } own ? new ExpressionItem(own, ExpressionType.Column) : column.QueryItem))
                    .Append(("v", measures[m].QueryItem)).ToList();
                var filter = context.FilterContext?.Filter;
                if (!items.Any(item => References(item.Item2).Any()))
                {
                    // Nothing reads the base table's columns: the measure is evaluated on the model.
                    filter = new FilterContext(new[] { context.BaseTable.FilterContext?.Filter, filter }.Where(item => item != null)).Filter;
                }
                // A measure read row by row (not aggregated) has one value for each of its groups.
                var over = TableOver(context.BaseTable.BaseEntity, items, filter, results, context.BaseTable);
                over.Distinct = !measures[m].IsAggregate();
                results.Add(Build(over, column => column.Name));
                // A group and a row column of one name, either computed (a shifted date part), are matched.
                var keys = groups.Select((column, i) => (row: rowColumns.FindIndex(row => Read(row.QueryItem).ExprEquals(Read(column.QueryItem)) || (column is CalculatedColumn || row is CalculatedColumn) && row.Name.IEquals(column.Name)), i)).Where(key => key.row >= 0)
                    .Select(key => $"({Field("r", "r" + key.row)} = {Field("a" + m, "g" + key.i)} OR ({Field("r", "r" + key.row)} IS NULL AND {Field("a" + m, "g" + key.i)} IS NULL))");
                sources.Add(sources.Count == 0 ? $"({results.Last().Query}) a{m}" : $"LEFT OUTER JOIN ({results.Last().Query}) a{m} ON {string.Join(" AND ", keys.DefaultIfEmpty("1 = 1"))}");
            }

            var fields = columns.Select(column => measures.Contains(column) ? Field("a" + measures.IndexOf((CalculatedColumn)column), "v") : Field("r", "r" + rowColumns.IndexOf(column)));
            var info = new QueryInfo($"SELECT {string.Join(", ", fields.Zip(columns, (field, column) => field + " AS " + syntax.Format(alias(column))))} FROM {string.Join(" ", sources)}",
                columns.Select(column => new DataField(column.Name, alias(column), typeof(object))).ToArray());
            var sort = table.OrderByContext.Columns.Select(item => new SortDataField(SortName(columns, item, alias), item.IsASC)).ToList();
            if (table.Limit.HasValue || table.Offset.HasValue)
            {
                info = syntax.LimitOffset(info, sort, table.Limit, table.Offset);
            }
            else if (sort.Any())
            {
                info = new QueryInfo(info.Query + " ORDER BY " + string.Join(", ", sort.Select(field => syntax.Format(field.Name) + (field.Ascending ? " ASC" : " DESC"))), info.DataFields);
            }
            _logger.LogDebug("SQL of query table: {0}", info.Query);

            return new QueryResult
            {
                Query = info.Query,
                DataFields = info.DataFields,
                PrimaryKeys = table.GetPrimaryKeyFromModel(_modelContext).ToList(),
                Entities = results.SelectMany(result => result.Entities).Where(name => _queryContext.GetEntity(name) is not QueryEntity).Distinct().ToList(),
                Parameters = results.SelectMany(result => result.Parameters).Concat(table.LocalFilterParameters?.Parameters ?? Enumerable.Empty<IQueryParameter>()).Distinct().ToList()
            };

            string Field(string source, string name) => source + "." + syntax.Format(name);
        }

        /// <summary>What a column reads under any name: the model column or expression of the column it renames.</summary>
        private static ExpressionItem Read(ExpressionItem item) => item.Value is QueryColumn read ? Read(read.QueryItem) : item;

        /// <summary>True while BuildFiltered builds a table's rows and filter tables.</summary>
        private bool _filtering;

        /// <summary>
        /// The rows of the table that each of its filter tables keeps: those whose columns read as
        /// a filter table's columns (not its measures) meet one of its rows.
        /// </summary>
        private QueryResult BuildFiltered(QueryTable table, List<QueryColumn> columns, Func<QueryColumn, string> alias)
        {
            // The tables that the rows and the filter tables read hold the same filter tables: the rows are filtered here once.
            _filtering = true;
            try
            {
                var syntax = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
                var rows = Build(table, alias, false);
                var results = new List<QueryResult> { rows };
                var conditions = new List<string>();
                foreach (var filterTable in table.FilterTables)
                {
                    var filterColumns = filterTable.QueryColumns.ToList();
                    Func<QueryColumn, string> name = column => "c" + filterColumns.FindIndex(c => ReferenceEquals(c, column));
                    results.Add(Build(filterTable, name));
                    var f = "f" + conditions.Count;
                    var keys = columns.Select(column => (column, key: filterColumns.FirstOrDefault(c => c is not CalculatedColumn { QueryContext: not null } && Read(c.QueryItem).ExprEquals(Read(column.QueryItem)))))
                        .Where(pair => pair.key != null)
                        .Select(pair => $"(t.{syntax.Format(alias(pair.column))} = {f}.{syntax.Format(name(pair.key))} OR (t.{syntax.Format(alias(pair.column))} IS NULL AND {f}.{syntax.Format(name(pair.key))} IS NULL))");
                    conditions.Add($"EXISTS (SELECT 1 FROM ({results.Last().Query}) {f} WHERE {string.Join(" AND ", keys.DefaultIfEmpty("1 = 1"))})");
                }
                return new QueryResult
                {
                    Query = $"SELECT * FROM ({rows.Query}) t WHERE {string.Join(" AND ", conditions)}",
                    DataFields = rows.DataFields,
                    PrimaryKeys = rows.PrimaryKeys,
                    Entities = results.SelectMany(result => result.Entities).Distinct().ToList(),
                    Parameters = results.SelectMany(result => result.Parameters).Distinct().ToList()
                };
            }
            finally
            {
                _filtering = false;
            }
        }

        /// <summary>
        /// A table of the named columns over the model entity, or, when the items read the columns
        /// of a query table, over the query entity of that table. A column that the own table holds
        /// is read from it, though another table holding the same column object became its parent.
        /// Beside an item that reads a model attribute alone that no column of the query table reads,
        /// the query table's columns are read as what they stand for: a query entity has no path to the model's entities.
        /// </summary>
        private QueryTable TableOver(string baseEntity, IEnumerable<(string Name, ExpressionItem Item)> items, ExpressionItem filter, List<QueryResult> results, QueryTable own = null)
        {
            var list = items.ToList();
            var tables = new List<QueryTable>();
            foreach (var referenced in list.SelectMany(item => References(item.Item)).Select(column => Holds(own, column) ? own : column.Table).Where(t => !tables.Any(known => SameTable(known, t))))
            {
                tables.Add(referenced);
            }
            if (tables.Count > 1)
            {
                throw new NotSupportedException("Columns that read more than one query table are not supported.");
            }
            var entity = tables.Count == 1 && !list.Any(item => !References(item.Item).Any() && Flatten(item.Item).Any(node => IsAttribute(node.Type) && !tables[0].QueryColumns.Any(c => Read(c.QueryItem).ExprEquals(node)))) ? Wrap(tables[0], results) : null;
            var table = new AttributeQueryTable(entity?.Name ?? baseEntity);
            table.AddColumns(list.Select(item => new CalculatedColumn(Replace(item.Item, entity, tables.FirstOrDefault()), null, item.Name)));
            table.SetFilterContext(new FilterContext(Replace(filter, entity, tables.FirstOrDefault())));
            return table;
        }

        /// <summary>The query table as a query entity, its columns named c0, c1 … in their order.</summary>
        private QueryEntity Wrap(QueryTable table, List<QueryResult> results)
        {
            var columns = table.QueryColumns.ToList();
            var result = Build(table, column => "c" + columns.FindIndex(c => ReferenceEquals(c, column)));
            results.Add(result);
            var fields = columns.Select((column, i) => new DataField("c" + i, "c" + i, TypeOf(column.QueryItem))).ToArray();
            var entity = new QueryEntity(new QueryResult { Query = result.Query, DataFields = fields, PrimaryKeys = new string[0] }, "cte" + _queryContext.Count);
            _queryContext.Add(entity);
            return entity;
        }

        /// <summary>
        /// A copy of the expression in which each column of the table reads the query entity's
        /// field, and a column of another table is replaced by the expression it stands for.
        /// </summary>
        private static ExpressionItem Replace(ExpressionItem item, QueryEntity entity, QueryTable table)
        {
            if (item == null)
            {
                return null;
            }
            if (entity != null && item.Value is string && item.Arguments.Count == 0 && table.QueryColumns.FirstOrDefault(c => Read(c.QueryItem).ExprEquals(item)) is { } same)
            {
                // A model attribute that a column of the table reads (TOPN's order over a whole table) is read as that column.
                item = new ExpressionItem(same, ExpressionType.Column) { IsASC = item.IsASC };
            }
            if (item.Value is QueryColumn column)
            {
                ExpressionItem read;
                if (entity == null || !SameTable(column.Table, table) && !Holds(table, column))
                {
                    read = column is CalculatedColumn calculated && calculated.QueryContext != null
                        ? throw new NotSupportedException($"A measure column '{column.Name}' read from another query table is not supported.")
                        : Replace(column.QueryItem, entity, table);
                }
                else
                {
                    var index = table.QueryColumns.ToList().FindIndex(c => ReferenceEquals(c, column));
                    read = new ExpressionItem(entity.Name + ".c" + (index < 0 ? table.QueryColumns.ToList().FindIndex(c => c.Equals(column)) : index), ExpressionType.Attribute);
                }
                // A sort key (a window function's order argument) keeps its direction.
                read.IsASC = item.IsASC;
                return read;
            }
            var copy = new ExpressionItem(item.Value, item.Type, item.Arguments.Select(argument => Replace(argument, entity, table)));
            copy.IsASC = item.IsASC;
            return copy;
        }

        /// <summary>True when the table lists the very column object.</summary>
        private static bool Holds(QueryTable table, QueryColumn column) => table != null && table.QueryColumns.Any(c => ReferenceEquals(c, column));

        /// <summary>
        /// True for one table or a copy of it: a build context reads a copy of its base table
        /// (CalculatedTable.CloneTable), whose columns equal the table's.
        /// </summary>
        private static bool SameTable(QueryTable table, QueryTable other)
        {
            return ReferenceEquals(table, other) || table != null && other != null && table.GetType() == other.GetType()
                && table.BaseEntity == other.BaseEntity && table.QueryColumns.SequenceEqual(other.QueryColumns);
        }

        /// <summary>The name a sort item is returned under: that of the column of its name.</summary>
        private static string SortName(List<QueryColumn> columns, ExpressionItem item, Func<QueryColumn, string> alias)
        {
            var column = columns.FirstOrDefault(c => c.Name == item.DisplayName());
            return column == null ? item.DisplayName() : alias(column);
        }

        /// <summary>The columns of other query tables that the expression reads.</summary>
        private static IEnumerable<QueryColumn> References(ExpressionItem item)
        {
            return item == null ? Enumerable.Empty<QueryColumn>() : Flatten(item).Select(node => node.Value).OfType<QueryColumn>();
        }

        /// <summary>
        /// The type of a model attribute or of a column read through; a row number, rank, count
        /// or date part is a long, a cast to float a double, a literal its value's type, an IF or
        /// SWITCH its results' type, and another function takes its first argument's type, a
        /// literal's only when no other argument has one.
        /// </summary>
        private Type TypeOf(ExpressionItem item)
        {
            if (item.Value is QueryColumn column)
            {
                return TypeOf(column.QueryItem);
            }
            if (item.Type == ExpressionType.Function && item.Value is "RowNumber" or "Rank" or "DenseRank" or "Count"
                or "Year" or "Quarter" or "Month" or "Week" or "Day" or "DayOfWeek" or "DayOfYear" or "Hour" or "Minute" or "Second")
            {
                return typeof(long);
            }
            if (item.Type == ExpressionType.Function && item.Value is "Float")
            {
                return typeof(double);
            }
            if (item.Arguments.Count == 0 && item.Type == ExpressionType.Constant)
            {
                return item.Value.GetDataType().ToSystemType();
            }
            if (item.Arguments.Count == 0)
            {
                // A calculated column of a model entity (a date part) has no CLR type; its data type names one.
                var attribute = _modelContext.GetEntity(item.GetEntityName())?.GetAttribute(item.Value?.ToString().LastName());
                return attribute?.TypeName is { } type && type != typeof(object) ? type
                    : attribute == null || attribute.DataType == DataType.Unidentified ? typeof(object) : attribute.DataType.ToSystemType() ?? typeof(object);
            }
            // A SWITCH's arguments are condition and result pairs, then maybe an else result.
            var results = item.Value is "If" ? item.Arguments.Skip(1) : item.Value is "Switch" ? item.Arguments.Where((_, i) => i % 2 == 1 || i == item.Arguments.Count - 1) : item.Arguments;
            return results.OrderBy(argument => argument.Type == ExpressionType.Constant).Select(TypeOf).FirstOrDefault(type => type != typeof(object)) ?? typeof(object);
        }

        /// <summary>True when joining one of the entities to the base entity can repeat base rows.</summary>
        public bool HasOneToManyRelation(IEnumerable<string> queryEntities, string baseTableName)
        {
            foreach (var entity in queryEntities.Where(entity => entity != baseTableName))
            {
                var (endEntity, paths) = _modelContext.GetPaths(baseTableName, entity);
                if (paths == null)
                {
                    continue;
                }
                if (endEntity?.Name != baseTableName || _modelContext.HasToManyPath(endEntity, paths))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A copy of the expression in which each attribute named "entity.attribute" is named by
        /// the relations leading to it from the base entity ("relation.attribute").
        /// </summary>
        private ExpressionItem ToPath(string baseEntity, ExpressionItem item, string alias)
        {
            if (item == null)
            {
                return null;
            }
            ExpressionItem copy;
            var entity = item.GetEntityName();
            if (item.Arguments.Count == 0 && IsAttribute(item.Type) && !string.IsNullOrEmpty(entity))
            {
                var attribute = item.Value.ToString().LastName();
                var path = string.Equals(entity, baseEntity, StringComparison.OrdinalIgnoreCase)
                    ? new[] { attribute }
                    : _modelContext.GetPath(baseEntity, entity, attribute);
                copy = new ExpressionItem(path == null ? item.Value : string.Join(".", path), item.Type);
            }
            else
            {
                copy = new ExpressionItem(item.Value, item.Type, item.Arguments.Select(argument => ToPath(baseEntity, argument, argument.Alias)));
            }
            copy.Alias = string.IsNullOrEmpty(alias) ? item.Alias : alias;
            copy.IsASC = item.IsASC;
            return copy;
        }

        private static bool IsAttribute(ExpressionType type)
        {
            return type == ExpressionType.Attribute || type == ExpressionType.Property || type == ExpressionType.Reference;
        }
    }
}
