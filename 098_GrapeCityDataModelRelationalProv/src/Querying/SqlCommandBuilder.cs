/*
 * Turns semantic query trees into one SQL text plus its named parameters, built from nested SELECT
 * statements. Add queues trees; the first read of Info converts them to SqlTrees, then builds each
 * one in turn: a recursive pass over the tree's nodes writes the innermost SELECT with its joined
 * subqueries, and the filter, grouping and sorting steps wrap or extend it. When there is more
 * than one tree, each tree's statement becomes a Query, and CombineQueries inner-joins them on
 * their shared grouping columns. The per-tree state (_fieldList, _fieldNameHash, _select,
 * _needGroupBy) passes results between the recursive steps and is reset for every tree. The
 * stored-procedure, temporary-variable and command-parameter collections feed the header and
 * BuildCommand. Every tree must be added before Info, BuildCommand or BuildFieldMaps is first
 * used, because the result is cached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.RelationalProvider.Querying.Expressing;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticProvider.Extensibility;
using GrapeCity.DataModel.SemanticProvider.Querying;
using Microsoft.Extensions.Logging;
using IServiceProvider = GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider;
using RelationalColumn = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Column;
using RelationalDataSourceView = GrapeCity.DataModel.RelationalProvider.Definition.RelationalDataSourceView;
using TableType = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.TableType;
using Field = GrapeCity.DataModel.SemanticProvider.Querying.Field;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal sealed class SqlCommandBuilder : ISqlCommandBuilder
    {
        /// <summary>
        /// Templates that the statement classes fill in; the {0}, {1} and {2} placeholders receive
        /// the field list, source, alias and clauses.
        /// </summary>
        private readonly SelectSyntax _selectSyntax = new SelectSyntax("SELECT {0} FROM {1}", " {0}", "WHERE {0}", "GROUP BY {0}", "ORDER BY {0}");
        private readonly JoinSyntax _joinSyntax = new JoinSyntax("LEFT OUTER JOIN {0} {1} ON {2}", "INNER JOIN {0} {1} ON {2}");
        private readonly DeclareSyntax _declareSyntax = new DeclareSyntax("DECLARE");
        private readonly SetSyntax _setSyntax = new SetSyntax("SET");
        private readonly ExecSyntax _execSyntax = new ExecSyntax("EXEC", "", "", ",");
        private readonly InsertSyntax _insertSyntax = new InsertSyntax("INSERT INTO", "VALUES");
        private readonly AggregateManager _aggregateManager = new SqlAggregateManager();

        private readonly RelationalDataSourceView _dataSourceView;
        private readonly SyntaxProvider _syntaxProvider;
        private readonly DataProviderFactory _dataProviderFactory;
        private readonly IServiceProvider _serviceProvider;
        private readonly ExpressionBuilderManager _expressionBuilder;
        /// <summary>
        /// Output aliases already used in the current tree. ProcessName adds a numeric suffix on a
        /// clash, and Clear empties the set for each tree.
        /// </summary>
        private readonly Dictionary<string, ushort> _fieldNameHash;
        /// <summary>
        /// The expressions exposed by the SELECT level built most recently, in emission order.
        /// Join, grouping, data-field and CreateQuery steps read it, and the join step also removes
        /// entries from it.
        /// </summary>
        private readonly SqlExpressionCollection _fieldList;
        private readonly List<QueryTree> _queryTrees = new List<QueryTree>();
        /// <summary>
        /// Table variables to declare and fill from stored procedure calls. The list is emptied at
        /// the start of each BuildQuery(SqlTree[]) call.
        /// </summary>
        private readonly IList<StoredProcedureElement> _storedProcedureElements;
        /// <summary>
        /// Scalar variables for function-valued stored procedure parameters. This list is never
        /// cleared, so entries live as long as the builder, and a name check prevents duplicates.
        /// </summary>
        private readonly IList<TemporaryVariableElement> _temporaryVariableElements;
        private readonly List<string> _storedProcedureNames;
        /// <summary>
        /// Single-valued parameters keyed by name. A parameter met twice keeps its last instance,
        /// and BuildCommand attaches each one once.
        /// </summary>
        private readonly Dictionary<string, SqlParameter> _commandParameters = new Dictionary<string, SqlParameter>();
        private readonly ILogger<SqlCommandBuilder> _logger;
        /// <summary>
        /// The statement produced by the latest build step. After recursing into a child node, the
        /// caller reads it at once, before the next call overwrites it.
        /// </summary>
        private SelectStatement _select;
        /// <summary>
        /// Set when the tree has aggregates and the root has non-constant fields. Aggregate
        /// functions are then held back from the inner levels and computed in an outer GROUP BY
        /// wrapper.
        /// </summary>
        private bool _needGroupBy;
        private bool _discourageDistinct;
        private SqlTree _tableTree;
        /// <summary>
        /// When set, every node gets an explicit alias and plain tables are read through the
        /// statistics provider's sampling syntax.
        /// </summary>
        private int? _tableSampleRows;
        /// <summary>
        /// Caches the result of the first build. Trees added later do not change it.
        /// </summary>
        private QueryInfo _info;

        /// <summary>
        /// The view must be a RelationalDataSourceView, or the cast below throws
        /// InvalidCastException. serviceProvider may be null, in which case no logger is created.
        /// </summary>
        internal SqlCommandBuilder(DataSourceView dataSourceView, DataProviderFactory factory, IServiceProvider serviceProvider)
        {
            if (dataSourceView == null)
            {
                throw new ArgumentNullException(nameof(dataSourceView));
            }

            if (factory == null)
            {
                throw new ArgumentNullException(nameof(factory));
            }

            this._dataSourceView = (RelationalDataSourceView) dataSourceView;
            this._dataProviderFactory = factory;
            this._syntaxProvider = this._dataProviderFactory.CreateSyntaxProvider();
            this._serviceProvider = serviceProvider;
            this._expressionBuilder = new ExpressionBuilderManager(
                this._syntaxProvider.LiteralFormatter,
                this._syntaxProvider.FunctionFormatter,
                this._serviceProvider);
            this._fieldNameHash = new Dictionary<string, ushort>();
            this._fieldList = new SqlExpressionCollection();
            this._storedProcedureElements = new List<StoredProcedureElement>();
            this._temporaryVariableElements = new List<TemporaryVariableElement>();
            this._storedProcedureNames = new List<string>();
            // Logging is optional. A missing or failing logger factory leaves _logger null, and
            // every log call uses ?. to allow for that.
            try
            {
                this._logger = serviceProvider?.Get<ILoggerFactory>()?.CreateLogger<SqlCommandBuilder>();
            }
            catch
            {
                // ignored
            }
        }

        public int? CommandTimeout { get; set; }

        internal QueryInfo Info
        {
            // The first read builds from the trees queued so far and stores the result. Later
            // reads return that same object.
            get { return this._info ?? (this._info = this.BuildQuery(this._queryTrees.ToArray())); }
        }

        internal SqlExpressionCollection FieldList
        {
            get { return this._fieldList; }
        }

        public void Add(QueryTree queryTree)
        {
            this._queryTrees.Add(queryTree);
        }

        public IEnumerable<Field> BuildFieldMaps()
        {
            return this.Info.SemanticFields;
        }

        public IDbCommand BuildCommand()
        {
            var command = this._dataProviderFactory.CreateDbProviderFactory().CreateCommand();
            // Reading Info.Query first runs the build, which fills _commandParameters; the loop
            // below depends on that having happened.
            command.CommandText = this.Info.Query;
            // The query refers to its single-valued parameters by name; their values go with it.
            foreach (var parameter in this._commandParameters.Values)
            {
                var dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.ParameterName;
                // ADO.NET represents SQL NULL as DBNull.Value, so a null parameter value is
                // converted to it.
                dbParameter.Value = parameter.ParameterValue ?? DBNull.Value;
                command.Parameters.Add(dbParameter);
            }
            // The adapter receives the built data fields so that result columns can be mapped back
            // to the names and types collected in BuildQuery.
            var result = new DbCommandAdapter(command, this.Info.DataFields, null, this._dataProviderFactory);
            if (this.CommandTimeout.HasValue)
            {
                result.CommandTimeout = this.CommandTimeout.Value;
            }

            return result;
        }

        /// <summary>
        /// One tree yields its SELECT directly with ORDER BY added. Two or more trees are each
        /// turned into a Query and joined by CombineQueries. An empty array takes the combined path
        /// with no queries; the QueryTree overload returns early before that can happen.
        /// </summary>
        public QueryInfo BuildQuery(SqlTree[] sqlTrees)
        {
            this._storedProcedureElements.Clear();
            this._storedProcedureNames.Clear();
            List<Query> complexQuery = null;
            Dictionary<int, QuerySortFieldPair> complexQuerySortFields = null;
            if (sqlTrees.Length != 1)
            {
                complexQuery = new List<Query>();
                complexQuerySortFields = new Dictionary<int, QuerySortFieldPair>();
            }

            var fieldMaps = new List<SqlFieldMap>();
            var dataFields = new Dictionary<string, DataField>();
            for (var treeIndex = 0; treeIndex < sqlTrees.Length; treeIndex++)
            {
                this._tableTree = sqlTrees[treeIndex];
                this._discourageDistinct = this._tableTree.DiscourageDistinct;

                // Field maps are de-duplicated by Name across trees, and the first tree that
                // defines a name wins.
                foreach (var fieldMap in this._tableTree.FieldMaps)
                {
                    if (fieldMaps.Any(map => fieldMap.Name == map.Name))
                    {
                        continue;
                    }

                    fieldMaps.Add(fieldMap);
                }

                this.BuildQuery(this._tableTree.Root);

                // Output data fields are keyed by FieldName, and the first tree to produce a name
                // wins. Float columns keep float; every other type is derived from the SQL data
                // type.
                foreach (var field in this._fieldList.Where(field => field.IsField && !dataFields.ContainsKey(field.FieldName)))
                {
                    var type = field is SqlColumn column && column.Type == typeof(float)
                        ? typeof(float)
                        : ExpressionHelper.GetType(field.SqlDataType);

                    dataFields.Add(field.FieldName, new DataField(field.Alias, field.FieldName, type));
                }

                if (complexQuery != null)
                {
                    complexQuery.Add(this.CreateQuery(this._tableTree.Root, complexQuerySortFields));
                    // Only the first tree contributes non-aggregate sort columns, because the
                    // combined statement exposes their groupers under that tree's alias. Aggregate
                    // sort columns from every tree come from CreateQuery. A sort index registered
                    // twice makes Dictionary.Add throw.
                    if (treeIndex == 0)
                    {
                        foreach (var field in this._fieldList)
                        {
                            if (field is SqlFunction function && function.IsAggregate)
                            {
                                continue;
                            }

                            var fieldIndex = this._tableTree.SortFields.IndexOf(field);
                            if (fieldIndex != -1)
                            {
                                complexQuerySortFields.Add(fieldIndex, new QuerySortFieldPair(complexQuery[treeIndex], field.Alias, this._tableTree.SortFields[fieldIndex].SortDirection));
                            }
                        }
                    }
                }
            }

            if (complexQuery != null)
            {
                this.CombineQueries(complexQuery, complexQuerySortFields);
            }
            else
            {
                // In the single-tree path, ORDER BY goes straight onto the final statement. In the
                // combined path, CombineQueries adds it.
                this.BuildSortCondition(this._tableTree.Root);
            }

            var fields = new List<Field>();
            foreach (var map in fieldMaps)
            {
                var aliasFields = new List<string>();
                var linkFields = new List<string>();
                foreach (var field in map.Fields)
                {
                    var alias = field.Alias;
                    // When a data field was created from this alias, the map refers to the field
                    // by FieldName; otherwise it uses the alias. Hidden fields go to the link list
                    // and visible ones to the alias list.
                    if (dataFields.Values.Any(x => x.Name == alias))
                    {
                        if (!field.IsHidden)
                        {
                            aliasFields.Add(field.FieldName);
                        }
                        else
                        {
                            linkFields.Add(field.FieldName);
                        }
                    }
                    else
                    {
                        if (!field.IsHidden)
                        {
                            aliasFields.Add(field.Alias);
                        }
                        else
                        {
                            linkFields.Add(field.Alias);
                        }
                    }
                }

                fields.Add(new ComplexField(map.Name, aliasFields, linkFields));
            }

            // Output fields that have every Category bit set and are not already named get a
            // string-typed SimpleField of their own.
            foreach (var field in this._fieldList.Where(x => x.IsField && (x.SqlDataType & SqlDataType.Category) == SqlDataType.Category))
            {
                var alias = field.Alias;
                var name = dataFields.Values.Any(x => x.Name == alias) ? field.FieldName : field.Alias;
                if (fields.All(x => x.Name != name))
                {
                    fields.Add(new SimpleField(name, DataType.String, name));
                }
            }

            var queryHeader = this.CreateQueryHeader();
            // The header of DECLARE, SET and INSERT statements precedes the main SELECT. When no
            // statement was built, ?. leaves only the header.
            return new QueryInfo(queryHeader + this._select?.ToString(), fields, dataFields.Values.ToArray());
        }

        public void ApplyTableSample(int count)
        {
            // This affects builds made after the call; a cached Info is not rebuilt.
            this._tableSampleRows = count;
        }

        /// <summary>
        /// Resets only the per-tree state. Stored procedure, temporary variable and command
        /// parameter collections are untouched.
        /// </summary>
        private void Clear()
        {
            this._fieldNameHash.Clear();
            this._fieldList.Clear();
            this._select = null;
            this._needGroupBy = false;
        }

        private QueryInfo BuildQuery(QueryTree[] queryTrees)
        {
            if (queryTrees.Length == 0)
            {
                // An empty result with no data fields, so callers never reach the multi-tree path
                // with zero trees.
                return new QueryInfo(string.Empty, new List<Field>(), null);
            }

            var count = queryTrees.Length;
            var sqlTrees = new SqlTree[count];
            for (var i = 0; i < count; i++)
            {
                sqlTrees[i] = SqlTree.Create(this._dataSourceView, queryTrees[i]);
            }

            var result = this.BuildQuery(sqlTrees);
            this._logger?.LogDebug("Native SQL of semantic command: " + result.Query);

            return result;
        }

        private void BuildQuery(SqlNode root)
        {
            this.Clear();
            // Grouping is needed only if aggregates exist and there is something non-constant to
            // group by. If every field is constant, no GROUP BY wrapper is added.
            this._needGroupBy = this._tableTree.ContainsAggregates && root.ContainsNonConstantFields;
            this.BuildQuery(root, null);
            if (this._tableTree.Filter == null)
            {
                this.BuildGrouping(root);
            }
            else
            {
                // A non-aggregate filter becomes a WHERE clause at the innermost level, where
                // SELECT aliases are not visible. Its logical columns that have no table alias are
                // therefore switched back to their expression text.
                ResetColumnsAliasUsage(this._tableTree.Filter);
                var filter = this.BuildExpression(this._tableTree.Filter, root);
                // A plain filter goes into WHERE before grouping wraps the statement. An aggregate
                // filter has to be evaluated after grouping, so ApplyAggregateFilter handles it
                // instead.
                if (!filter.IsAggregate)
                {
                    this._select.AppendWhere(filter.SqlExpression);
                    this.BuildGrouping(root);
                }
                else
                {
                    this.ApplyAggregateFilter(root);
                }
            }
        }

        private static void ResetColumnsAliasUsage(SqlFunction filter)
        {
            foreach (var column in EnumerateNestedFields(filter).OfType<SqlColumn>().Where(x => x.LogicalColumn != null && string.IsNullOrEmpty(x.TableAlias)))
            {
                column.MustUseAlias = false;
            }
        }

        /// <summary>
        /// Yields depth-first: the contents of a nested function come before the function itself.
        /// For example, F(a, G(b)) yields a, b, G.
        /// </summary>
        private static IEnumerable<SqlExpression> EnumerateNestedFields(SqlFunction func)
        {
            foreach (var field in func.Fields)
            {
                if (field is SqlFunction nestedFunc)
                {
                    foreach (var nestedField in EnumerateNestedFields(nestedFunc))
                    {
                        yield return nestedField;
                    }
                }

                yield return field;
            }
        }
    
        /// <summary>
        /// Builds the SELECT for one node, with its children as joined subqueries, and leaves it in
        /// _select. It returns the aliases of this node's relation key columns so the parent can
        /// write the ON conditions. Each call uses its own aliasHash, so join aliases are unique
        /// only among the children of one node.
        /// </summary>
        private string[] BuildQuery(SqlNode tableTreeNode, SqlRelation tableTreeRelation)
        {
            var aliasHash = new Dictionary<string, ushort>();
            // The node's table name is registered in aliasHash even when it is not used. A child
            // of the same table therefore gets a suffix: Orders under Orders becomes Orders1.
            var alias = this.ProcessName(aliasHash, tableTreeNode.Table.DbTableName);
            if (this._tableSampleRows.HasValue || tableTreeNode.Table is Definition.StoredProcedureTable)
            {
                tableTreeNode.Alias = alias;
            }

            var select = new SelectStatement(this._selectSyntax);
            // DISTINCT is added only at the outermost level, and only when the tree allows it and
            // no GROUP BY wrapper will follow.
            if (tableTreeRelation == null && !this._discourageDistinct && !this._needGroupBy)
            {
                select.Modifiers.Add("DISTINCT");
            }

            // Plain columns go out first. They enter _fieldList before the child recursion, so the
            // lastIndex boundary below separates them from the fields the children contribute.
            this.AppendFields(select, tableTreeNode);

            if (tableTreeNode.Table is Definition.LogicalTable logicalTable)
            {
                // A logical table is its own query text, embedded as a parenthesised subquery
                // under the delimited table name.
                select.From = Embrace(logicalTable.QueryText);
                select.Alias = this.Format(logicalTable.DbTableName);
            }
            else if (tableTreeNode.Table is Definition.StoredProcedureTable storedProcedureTable)
            {
                // Stored procedure tables are supported only when the factory's Name is SQLCLIENT;
                // otherwise this throws NotSupportedException.
                this.VerifyUsageOfMsSqlProvider();

                var variableName = this.RemoveRestrictedSymbols(FormatTemporaryVariableName($"{storedProcedureTable.DbSchemaName}_{storedProcedureTable.DbTableName}"));
                this._storedProcedureNames.Add(variableName);

                var tableName = this.FormatTable(storedProcedureTable);

                foreach (var parameter in tableTreeNode.Parameters)
                {
                    // A parameter computed by a function is evaluated once into a scalar variable
                    // whose name is the table variable name, "_", and the parameter name minus its
                    // first character. For example, "@from" contributes "from".
                    if (parameter.Expression is SqlFunction)
                    {
                        var tempVarName = variableName + "_" + parameter.Name.Remove(0, 1);
                        if (!this._temporaryVariableElements.Any(tv => tv.Name == tempVarName))
                        {
                            var tempVar = new TemporaryVariableElement
                            {
                                Name = tempVarName,
                                Type = storedProcedureTable.Parameters.First(p => p.Name == parameter.Name).NativeType,
                                Value = this.BuildExpression((SqlFunction) parameter.Expression, tableTreeNode)
                                    .SqlExpression
                            };
                            this._temporaryVariableElements.Add(tempVar);
                        }

                        // The parameter now refers to the variable, so FormatParameterValues emits
                        // the variable's name in the EXEC call.
                        parameter.Expression = new SqlVariable(tempVarName);
                    }
                }

                var formattedParameters = this.FormatParameterValues(tableTreeNode.Parameters);

                // Calls with the same procedure and the same ordered parameter strings share one
                // table variable. A different parameter set for an already-used procedure gets a
                // count suffix: the second becomes V1, the third V2.
                if (!this._storedProcedureElements.Any(s => s.TableName == tableName && formattedParameters.SequenceEqual(s.Parameters)))
                {
                    var storedProcedureCount = this._storedProcedureElements.Count(p => p.TableName == tableName);
                    if (storedProcedureCount > 0)
                    {
                        variableName = variableName + storedProcedureCount.ToString();
                    }

                    var storedProcedure = new StoredProcedureElement
                    {
                        TableName = tableName,
                        VariableName = variableName,
                        Parameters = formattedParameters,
                        Columns = storedProcedureTable.Columns.Select(c => new RelationalColumn(c.DbColumnName, c.Type, c.Size, c.IsNullable, c.AutoIncrement, c.IsBlob) { IsReadOnly = c.IsReadOnly, NumericPrecision = c.NumericPrecision, NumericScale = c.NumericScale, ProviderType = c.ProviderTypeCode })
                    };
                    this._storedProcedureElements.Add(storedProcedure);
                }
                else
                {
                    variableName = this._storedProcedureElements.First(s => s.TableName == tableName && formattedParameters.SequenceEqual(s.Parameters)).VariableName;
                }

                select.From = variableName;
                // The node alias was assigned above for stored procedure tables, so the table
                // variable is always read under a delimited alias.
                select.Alias = this.Format(tableTreeNode.Alias);
            }
            else
            {
                var tableName = this.FormatTable(tableTreeNode.Table);
                if (this._tableSampleRows.HasValue)
                {
                    // The server version comes from the first data source, which requires
                    // DataSources to be a List<DataSource>. Any failure leaves the version empty,
                    // and the statistics provider receives that empty value.
                    var serverVersion = string.Empty;
                    try
                    {
                       var connection = this._dataProviderFactory.CreateConnection(((List<DataSource>) this._dataSourceView.DataSources)[0].ConnectionString) as IRelationalDbConnection;
                       try
                       {
                           serverVersion = connection != null ? connection.ServerVersion : string.Empty;
                       }
                       finally
                       {
                           (connection as IDisposable)?.Dispose();
                       }
                    }
                    catch
                    {
                       // nothing
                    }

                    var sql = this._dataProviderFactory.CreateStatisticsProvider()
                                   .GetSampleFormat(serverVersion, tableName, 
                                                    this.Format(tableTreeNode.Alias), 
                                                    tableTreeNode.Table.Type,
                                                    this._tableSampleRows.Value);
                    // If the statistics provider returns no sampling syntax, the plain table name
                    // is used.
                    select.From = sql ?? tableName;
                }
                else
                {
                    select.From = tableName;
                }
            }

            foreach (var tableTreeRelationChild in tableTreeNode.Children)
            {
                var join = new JoinStatement(this._joinSyntax)
                {
                    Type = tableTreeRelationChild.IsMultipleCardinality || IsRelationNullable(tableTreeRelationChild.Relation)
                        ? JoinStatement.JoinType.LeftOuter
                        : JoinStatement.JoinType.Inner
                };

                var innerAlias = this.ProcessName(aliasHash, tableTreeRelationChild.Target.Table.DbTableName);

                // Fields at or beyond this index in _fieldList are those added while the child
                // subtree is built.
                var lastIndex = this._fieldList.Count;
                var referencesValues = this.BuildQuery(tableTreeRelationChild.Target, tableTreeRelationChild);
                // The recursion just replaced _select with the child's statement, so it is
                // captured here as the join body before anything else overwrites it.
                join.Body = Embrace(this._select.ToString());

                join.Alias = this.Format(this.RemoveRestrictedSymbols(innerAlias));
                var aggregatedFunctionFields = new HashSet<SqlExpression>();
                // Under grouping, the arguments of this node's aggregate functions must pass
                // through the child subquery even when their depth is exhausted, because the outer
                // GROUP BY level computes the aggregate from them.
                if (this._needGroupBy)
                {
                    foreach (var aggregatedFunctionField in tableTreeNode.Fields.OfType<SqlFunction>().Where(x => x.IsAggregate).SelectMany(x => x.Fields))
                    {
                        aggregatedFunctionFields.Add(aggregatedFunctionField);
                    }
                }

                var dependentFields = new List<SqlExpression>();
                // Each field the child exposes is re-pointed at the join alias. If it is still
                // needed above this level, it is re-selected as alias.name. AccessibilityDepth
                // counts the remaining levels, and non-output fields lose one per level. Fields no
                // longer needed drop out of _fieldList and stay inside the subquery.
                for (var i = lastIndex; i < this._fieldList.Count; i++)
                {
                    if (this._fieldList[i] is SqlColumn column)
                    {
                        column.TableAlias = innerAlias;

                        if (column.AccessibilityDepth > 0 || aggregatedFunctionFields.Contains(column))
                        {
                            // Refers to the child's output name, which is its alias or, when the
                            // alias is empty, its field name, and re-exposes it under the same
                            // alias.
                            select.Fields.Add(this.FormatAliased(this.Format(column.TableAlias, string.IsNullOrEmpty(column.Alias)? column.FieldName : column.Alias), column.Alias));
                            if (column.AccessibilityDepth > 0 && !column.IsField)
                            {
                                column.AccessibilityDepth--;
                            }
                        }
                        else if(this._fieldList.Contains(column)) 
                        {
                            dependentFields.Add(column);
                        }
                    }

                    if (this._fieldList[i] is SqlCustomColumn customColumn)
                    {
                        customColumn.TableAlias = innerAlias;

                        if (customColumn.AccessibilityDepth > 0 || aggregatedFunctionFields.Contains(customColumn))
                        {
                            select.Fields.Add(this.FormatAliased(this.Format(customColumn.TableAlias, customColumn.Alias), customColumn.Alias));
                            if (customColumn.AccessibilityDepth > 0 && !customColumn.IsField)
                            {
                                customColumn.AccessibilityDepth--;
                            }
                        }
                        else if (this._fieldList.Contains(customColumn))
                        {
                            dependentFields.Add(customColumn);
                        }
                    }

                    if (this._fieldList[i] is SqlFunction function)
                    {
                        function.TableAlias = innerAlias;

                        if (function.AccessibilityDepth > 0 || aggregatedFunctionFields.Contains(function))
                        {
                            // Functions are re-selected as alias.alias with no AS clause, so the
                            // outer column keeps the child's name.
                            select.Fields.Add(this.Format(function.TableAlias, function.Alias));
                            if (function.AccessibilityDepth > 0 && !function.IsField)
                            {
                                function.AccessibilityDepth--;
                            }
                        }
                        else if (this._fieldList.Contains(function))
                        {
                            dependentFields.Add(function);
                        }
                    }
                }

                // Removal is deferred until after the index loop so that the indexes stay valid
                // during the scan.
                foreach (var dependentField in dependentFields)
                {
                    this._fieldList.Remove(dependentField);
                }

                // The sides mirror FindUniqueKeyAliases. A one-to-many relation puts the
                // destination columns on this node and the source columns on the child, and a
                // single-valued relation does the reverse. Pairs are matched by position, so both
                // lists must have the same length.
                var sourceColumns = tableTreeRelationChild.IsMultipleCardinality
                    ? tableTreeRelationChild.Relation.DestinationColumns
                    : tableTreeRelationChild.Relation.SourceColumns;
                for (var i = 0; i < sourceColumns.Count; i++)
                {
                    var leftExpression = string.IsNullOrEmpty(tableTreeNode.Alias)
                        ? this.Format(tableTreeNode.Table.DbSchemaName, tableTreeNode.Table.DbTableName, sourceColumns[i].DbColumnName)
                        : this.Format(tableTreeNode.Alias, sourceColumns[i].DbColumnName);
                    var rightExpression = this.Format(innerAlias, referencesValues[i]);
                    join.Conditions.Add($"{leftExpression} = {rightExpression}");
                }

                select.Joins.Add(join); 
            }

            var hasLogicalColumns = false;
            foreach (var tableTreeField in tableTreeNode.Fields)
            {
                if (tableTreeField is SqlColumn {LogicalColumn: not null})
                {
                    hasLogicalColumns = true;
                }

                if (tableTreeField is SqlCustomColumn customColumn)
                {
                    if (customColumn.AccessibilityDepth > 0)
                    {
                        select.Fields.Add(this.FormatField(tableTreeNode, customColumn));

                        if (!customColumn.IsField)
                        {
                            customColumn.AccessibilityDepth--;
                        }
                    }
                }
                else if (tableTreeField is SqlFunction function)
                {
                    if (!function.IsAggregate || !this._needGroupBy)
                    {
                        select.Fields.Add(this.FormatExpression(function, tableTreeNode, false));
                    }
                    else
                    {
                        this._fieldList.Add(function);
                    }
                }
                else if (tableTreeField is SqlLiteral literal)
                {
                    select.Fields.Add(this.FormatLiteral(literal));
                }
                else if (tableTreeField is SqlNull sqlNull)
                {
                    select.Fields.Add(this.FormatNull(sqlNull));
                }
            }

            if (hasLogicalColumns)
            {
                // After this level has rendered its expressions, logical columns are marked so
                // that later references from outer levels, such as grouping and sorting, use the
                // alias instead of the raw expression.
                foreach (var column in tableTreeNode.Fields.OfType<SqlColumn>().Where(column => column.LogicalColumn != null))
                {
                    column.MustUseAlias = true;
                }
            }

            if (tableTreeNode.SecurityFilter != null)
            {
                // The security filter is a WHERE clause on this level, so the same alias reset as
                // for the tree filter applies before it is rendered.
                ResetColumnsAliasUsage((SqlFunction) tableTreeNode.SecurityFilter);
                var filter = this.BuildExpression((SqlFunction) tableTreeNode.SecurityFilter, tableTreeNode);
                select.AppendWhere(filter.SqlExpression);
            }

            this._select = select;

            // The root has no relation, so it returns an empty array; a child returns its key
            // aliases for the parent's ON conditions.
            return FindUniqueKeyAliases(tableTreeRelation, tableTreeNode.Fields);
        }
        
        /// <summary>
        /// Scalar variables are declared and set first, because stored procedure calls may pass
        /// them as arguments. Each procedure then gets a table variable declared with its columns
        /// and filled by INSERT ... EXEC with the formatted parameters.
        /// </summary>
        private string CreateQueryHeader()
        {
            var resultQueryHeader = new StringBuilder();
            foreach (var temporaryVariableElement in this._temporaryVariableElements)
            {
                var declare = new DeclareStatement(this._declareSyntax)
                {
                    VariableName = temporaryVariableElement.Name,
                    VariableType = temporaryVariableElement.Type
                };
                resultQueryHeader.AppendLine(declare.ToString());

                var set = new SetStatement(this._setSyntax)
                {
                    Name = temporaryVariableElement.Name,
                    Value = temporaryVariableElement.Value
                };
                resultQueryHeader.AppendLine(set.ToString());
            }

            foreach (var storedProcedureElement in this._storedProcedureElements)
            {
                var declare = new DeclareStatement(this._declareSyntax)
                {
                    VariableName = storedProcedureElement.VariableName,
                    VariableType = this.FormatTableType(storedProcedureElement.Columns)
                };
                resultQueryHeader.AppendLine(declare.ToString());

                var exec = new ExecStatement(this._execSyntax)
                {
                    ProcedureName = storedProcedureElement.TableName,
                    Parameters = storedProcedureElement.Parameters
                };

                var insert = new InsertStatement(this._insertSyntax) {From = exec.ToString(), Where = storedProcedureElement.VariableName};
                resultQueryHeader.AppendLine(insert.ToString());
            }

            return resultQueryHeader.ToString();
        }

        /// <summary>
        /// Each per-tree query is renamed to a unique alias. Groupers are taken once by name, from
        /// the first query that has them, and aggregates are taken from every query with
        /// de-duplicated output names. The first query is the FROM source, and each later query is
        /// inner-joined on its groupers by position. Every query must therefore list at least as
        /// many groupers, in the same order, as the queries after the first.
        /// </summary>
        private void CombineQueries(IList<Query> queries, IDictionary<int, QuerySortFieldPair> sortings)
        {
            var groupers = new Dictionary<string, string>();
            var aggregateFunctions = new List<string>();
            var aliasHash = new Dictionary<string, ushort>();
            var fieldNameHash = new Dictionary<string, ushort>();

            foreach (var query in queries)
            {
                query.Alias = this.ProcessName(aliasHash, query.Alias);

                foreach (var grouper in query.Groupers.Where(grouper => !groupers.ContainsKey(grouper)))
                {
                    groupers.Add(grouper, this.FormatAliased(this.Format(query.Alias, grouper), grouper));
                }

                foreach (var aggregate in query.Aggregates)
                {
                    var name = this.ProcessName(fieldNameHash, aggregate);
                    aggregateFunctions.Add(this.FormatAliased(this.Format(query.Alias, aggregate), name));
                }
            }

            var select = new SelectStatement(this._selectSyntax);
            foreach (var item in groupers.Values.Concat(aggregateFunctions))
            {
                select.Fields.Add(item);
            }

            select.From = Embrace(queries[0].Text);
            select.Alias = this.Format(queries[0].Alias);

            for (var i = 1; i < queries.Count; i++)
            {
                var query = queries[i];
                var join = new JoinStatement(this._joinSyntax) {Type = JoinStatement.JoinType.Inner, Body = Embrace(query.Text), Alias = this.Format(query.Alias)};
                for (var j = 0; j < query.Groupers.Count; j++)
                {
                    var leftExpression = this.Format(queries[0].Alias, queries[0].Groupers[j]);
                    var rightExpression = this.Format(query.Alias, query.Groupers[j]);
                    // Plain = is never true when either side is NULL, so the explicit IS NULL pair
                    // lets NULL groups from different queries match.
                    join.Conditions.Add(string.Format("({0} = {1} OR {0} IS NULL AND {1} IS NULL)", leftExpression, rightExpression));
                }

                select.Joins.Add(join);
            }

            // Sort entries are read by key from 0 to Count - 1, so the keys must be contiguous
            // from 0; a gap throws KeyNotFoundException. Each entry holds a Query reference, so
            // the alias assigned above is the one used.
            for (var i = 0; i < sortings.Count; i++)
            {
                var sorting = sortings[i];
                var field = this.Format(sorting.Query.Alias, sorting.Field);

                switch (sorting.SortDirection)
                {
                    case SortDirection.Unsorted:
                        break;
                    case SortDirection.Ascending:
                        select.OrderBy.Add($"{field} ASC");
                        break;
                    case SortDirection.Descending:
                        select.OrderBy.Add($"{field} DESC");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            this._select = select;
        }
      
        /// <summary>
        /// The filter is added as a computed column named Filter at the grouping level. Another
        /// wrapper then keeps only the collected fields and tests that column against 1. The field
        /// list is taken before the filter is added, so the filter never appears in the output.
        /// Grouping is forced even if it was not otherwise needed.
        /// </summary>
        private void ApplyAggregateFilter(SqlNode root)
        {
            var tableName = this.RemoveRestrictedSymbols(root.Table.DbTableName);

            this._tableTree.Filter.Alias = "Filter";

            var fields = new List<string>();
            foreach (var field in this._fieldList)
            {
                field.TableAlias = tableName;
                if (field.AccessibilityDepth > 0 || field is SqlFunction)
                {
                    fields.Add(this.Format(field.TableAlias, field.Alias));
                }
            }

            this._fieldList.Add(this._tableTree.Filter);

            this._needGroupBy = true;
            this.BuildGrouping(root);
            this._select = this.WrapQuery(fields.ToArray(), this._select.ToString(), tableName);
            this._select.AppendWhere($"{this.Format(tableName, this._tableTree.Filter.Alias)} = 1");
        }

        /// <summary>
        /// Wraps a statement as a parenthesised subquery under a delimited alias and selects the
        /// given, already formatted fields from it.
        /// </summary>
        private SelectStatement WrapQuery(IEnumerable<string> fields, string query, string alias)
        {
            var select = new SelectStatement(this._selectSyntax);
            select.From = Embrace(query);
            select.Alias = this.Format(alias);
            select.Fields.AddRange(fields);

            return select;
        }

        /// <summary>
        /// Wraps the current statement in an outer SELECT that groups by every non-aggregate field
        /// and computes each aggregate function. For an aggregate-flagged function whose own name
        /// is not a known aggregate, such as F(A(x), y) with A an aggregate, x counts as aggregated
        /// and y is added to GROUP BY.
        /// </summary>
        private void BuildGrouping(SqlNode root)
        {
            if (!this._needGroupBy)
            {
                return;
            }

            var tableName = this.RemoveRestrictedSymbols(root.Table.DbTableName);
            var fields = new List<string>();
            var groupers = new List<string>();
            foreach (var field in this._fieldList)
            {
                if (!(field is SqlFunction function))
                {
                    this.BuildField(field, tableName, fields, groupers);
                    continue;
                }

                if (!function.IsAggregate)
                {
                    this.BuildField(field, tableName, fields, groupers);
                }
            }

            var groupersInFunction = new List<SqlExpression>();
            var aggregatesInFunction = new List<SqlExpression>();
            foreach (var field in this._fieldList)
            {
                if (!(field is SqlFunction function) || !function.IsAggregate)
                {
                    continue;
                }

                if (!this._aggregateManager.IsAggregate(function.FunctionName))
                {
                    this.ExtractGroupersAndAggregates(function, false, groupersInFunction, aggregatesInFunction);
                }

                // Passing true keeps the function from being added to _fieldList a second time
                // while _fieldList is being enumerated.
                fields.Add(this.FormatExpression(function, root, true));
            }

            foreach (var grouper in groupersInFunction)
            {
                var field = this.Format(grouper.TableAlias, grouper.Alias);
                if (!groupers.Contains(field))
                {
                    groupers.Add(field);
                }
            }

            this._select = this.WrapQuery(fields.ToArray(), this._select.ToString(), tableName);
            foreach (var grouper in groupers)
            {
                this._select.GroupBy.Add(grouper);
            }
        }

        /// <summary>
        /// Blob columns are not grouped directly. A binary blob becomes a null cast and is left out
        /// of GROUP BY. A text blob is converted through the "Text" function, and that expression
        /// is grouped. Other fields are projected and grouped only when still accessible, or when
        /// they are functions.
        /// </summary>
        private void BuildField(SqlExpression field, string tableName, ICollection<string> fields, ICollection<string> groupers)
        {
            if (field is SqlColumn column && column.Column.IsBlob)
            {
                field.TableAlias = tableName;
                string blobExpression;
                if (column.SqlDataType == SqlDataType.Binary)
                {
                    blobExpression = "CAST(null as CHAR)";
                }
                else
                {
                    var aliasStringDescriptor = new SqlExpressionDescriptor(this.Format(column.TableAlias, column.Alias), SqlDataType.PlainText, true);
                    blobExpression = this.BuildExpression("Text", aliasStringDescriptor).SqlExpression;
                    groupers.Add(blobExpression);
                }

                fields.Add(this.FormatAliased(blobExpression, field.Alias));
            }
            else
            {
                field.TableAlias = tableName;
                if (field.AccessibilityDepth > 0 || field is SqlFunction)
                {
                    var item = string.IsNullOrEmpty(field.Alias)
                        ? this.Format(field.TableAlias, field.FieldName)
                        : this.Format(field.TableAlias, field.Alias);
                    fields.Add(this.FormatAliased(item, field.Alias));
                    groupers.Add(this.Format(field.TableAlias, field.Alias));
                }
            }
        }

        /// <summary>
        /// A column inside any aggregate (isAggregate is inherited downward) is an aggregate input,
        /// and one found first as a grouper is moved to aggregates. A column already aggregated is
        /// never added back as a grouper.
        /// </summary>
        private void ExtractGroupersAndAggregates(SqlFunction function, bool isAggregate, ICollection<SqlExpression> groupersInFunction, ICollection<SqlExpression> aggregatesInFunction)
        {
            foreach (var field in function.Fields)
            {
                if (field is SqlColumn || field is SqlCustomColumn)
                {
                    if (!isAggregate)
                    {
                        if (!aggregatesInFunction.Contains(field) && !groupersInFunction.Contains(field))
                        {
                            groupersInFunction.Add(field);
                        }
                    }
                    else
                    {
                        if (!aggregatesInFunction.Contains(field))
                        {
                            aggregatesInFunction.Add(field);
                            if (groupersInFunction.Contains(field))
                            {
                                groupersInFunction.Remove(field);
                            }
                        }
                    }
                }
                else if (field is SqlFunction nestedFunction)
                {
                    ExtractGroupersAndAggregates(nestedFunction, isAggregate || this._aggregateManager.IsAggregate(nestedFunction.FunctionName), groupersInFunction, aggregatesInFunction);
                }
            }
        }
        
        /// <summary>
        /// Resolves each sort field in order of preference: a reference to its table alias, the raw
        /// column on the root table, or the function rebuilt as an expression. Fields that resolve
        /// to none of these, and Unsorted ones, add nothing.
        /// </summary>
        private void BuildSortCondition(SqlNode root)
        {
            if (this._tableTree.SortFields.Count == 0)
            {
                return;
            }

            for (var sortFieldIndex = 0; sortFieldIndex < this._tableTree.SortFields.Count; sortFieldIndex++)
            {
                var sortField = this._tableTree.SortFields[sortFieldIndex];
                string field = null;
                if (!string.IsNullOrEmpty(sortField.TableTreeField.TableAlias))
                {
                    field = this.Format(sortField.TableTreeField.TableAlias, sortField.TableTreeField.Alias);
                }
                else if (sortField.TableTreeColumn != null)
                {
                    field = this.Format(root.Table.DbSchemaName, root.Table.DbTableName, sortField.TableTreeColumn.DbColumnName);
                }
                else if (sortField.TableTreeFunction != null)
                {
                    field = this.BuildExpression(sortField.TableTreeFunction, root).SqlExpression;
                }

                if (field != null)
                {
                    switch (sortField.SortDirection)
                    {
                        case SortDirection.Unsorted:
                            break;
                        case SortDirection.Ascending:
                            this._select.OrderBy.Add($"{field} ASC");
                            break;
                        case SortDirection.Descending:
                            this._select.OrderBy.Add($"{field} DESC");
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        private void AppendFields(SelectStatement select, SqlNode node)
        {
            foreach (var field in node.Fields)
            {
                // Only columns that still have accessibility depth are selected. Non-output
                // columns lose one level here, and output fields keep their depth so that they
                // reach the top.
                if (field is SqlColumn column && column.AccessibilityDepth > 0)
                {
                    select.Fields.Add(this.ProcessField(node, column));

                    if (!column.IsField)
                    {
                        column.AccessibilityDepth--;
                    }
                }
            }
        }

        /// <summary>
        /// Records the column, gives it a unique alias, and renders the column with that alias. A
        /// logical column uses its expression text; otherwise the column is qualified by the node
        /// alias if there is one, or else by schema and table.
        /// </summary>
        private string ProcessField(SqlNode tableTreeNode, SqlColumn tableTreeColumn)
        {
            this._fieldList.Add(tableTreeColumn);
            tableTreeColumn.Alias = this.ProcessName(this._fieldNameHash, tableTreeColumn.Alias);
            if (tableTreeColumn.LogicalColumn != null)
            {
                return this.FormatAliased(tableTreeColumn.LogicalColumn.ExpressionText, tableTreeColumn.Alias);
            }

            if (!string.IsNullOrEmpty(tableTreeNode.Alias))
            {
                return this.FormatAliased(this.Format(tableTreeNode.Alias, tableTreeColumn.DbColumnName), tableTreeColumn.Alias);
            }

            return this.FormatAliased(this.Format(tableTreeNode.Table.DbSchemaName, tableTreeNode.Table.DbTableName, tableTreeColumn.DbColumnName), tableTreeColumn.Alias);
        }

        private string FormatField(SqlNode tableTreeNode, SqlCustomColumn customColumn)
        {
            this._fieldList.Add(customColumn);
            // The alias is derived from FieldName rather than the existing Alias.
            customColumn.Alias = this.ProcessName(this._fieldNameHash, customColumn.FieldName);
            return this.FormatAliased(this.BuildCustomColumnExpression(customColumn, tableTreeNode).SqlExpression, customColumn.Alias);
        }

        private string FormatExpression(SqlFunction tableTreeFunction, SqlNode tableTreeNode, bool isGroupingLevel)
        {
            tableTreeFunction.Alias = this.ProcessName(this._fieldNameHash, tableTreeFunction.Alias);
            var function = this.BuildExpression(tableTreeFunction, tableTreeNode);
            // The type is recorded before any wrapping, so the field keeps the predicate's type.
            tableTreeFunction.SqlDataType = function.ExpressionReturnType;
            // A Boolean predicate is wrapped in If(predicate, TrueConstant, FalseConstant), so the
            // select list carries a value built from the provider's constants rather than a bare
            // condition.
            if (function.ExpressionReturnType == SqlDataType.Boolean)
            {
                function = this.BuildExpression(
                    "If",
                    new SqlExpressionDescriptor(function.SqlExpression, function.ExpressionReturnType, false),
                    new SqlExpressionDescriptor(this._syntaxProvider.TrueConstant, SqlDataType.SystemBoolean, false),
                    new SqlExpressionDescriptor(this._syntaxProvider.FalseConstant, SqlDataType.SystemBoolean, false));
            }

            if (!isGroupingLevel)
            {
                this._fieldList.Add(tableTreeFunction);
            }

            return this.FormatAliased(function.SqlExpression, tableTreeFunction.Alias);
        }

        private string FormatLiteral(SqlLiteral tableTreeLiteral)
        {
            tableTreeLiteral.Alias = this.ProcessName(this._fieldNameHash, tableTreeLiteral.Alias);
            tableTreeLiteral.SqlDataType = ExpressionHelper.GetSqlDataType(tableTreeLiteral.DataType);
            // An array literal is rendered as its formatted elements inside braces, such as {a,
            // b}. Only literals that are output fields are recorded.
            var value = tableTreeLiteral.IsArray
                ? "{" + string.Join(", ", tableTreeLiteral.GetValues(this._syntaxProvider.LiteralFormatter)) + "}"
                : tableTreeLiteral.GetValue(this._syntaxProvider.LiteralFormatter);

            if (tableTreeLiteral.IsField)
            {
                this._fieldList.Add(tableTreeLiteral);
            }

            return this.FormatAliased(value, tableTreeLiteral.Alias);
        }

        private string FormatNull(SqlExpression nullExpression)
        {
            nullExpression.Alias = this.ProcessName(this._fieldNameHash, nullExpression.FieldName);
            if (nullExpression.IsField)
            {
                this._fieldList.Add(nullExpression);
            }

            return this.FormatAliased("NULL", nullExpression.Alias);
        }

        /// <summary>
        /// Converts each argument into a descriptor and then builds the function. A nested function
        /// named "Filter" is taken out and applied to the whole result instead of being passed as
        /// an argument. A select-all parameter replaces the whole expression, and that check comes
        /// before the filter.
        /// </summary>
        private SqlExpressionDescriptor BuildExpression(SqlFunction tableTreeFunction, SqlNode tableTreeNode)
        {
            var fields = new List<SqlExpressionDescriptor>();
            SqlFunction filter = null;
            SqlParameter selectAll = null;
            foreach (var field in tableTreeFunction.Fields)
            {
                if (field is SqlFunction function)
                {
                    if (function.FunctionName == "Filter")
                    {
                        filter = function;
                    }
                    else
                    {
                        fields.Add(this.BuildExpression(function, tableTreeNode));
                    }
                }
                else if (field is SqlColumn column)
                {
                    string columnExpression;
                    if (column.LogicalColumn != null)
                    {
                        // MustUseAlias is set once the expression has been selected at a lower
                        // level; the alias is then referenced instead of repeating the expression.
                        columnExpression = column.MustUseAlias
                            ? this.Format(column.TableAlias, column.Alias)
                            : column.LogicalColumn.ExpressionText;
                    }
                    else
                    {
                        var name = string.IsNullOrEmpty(column.Alias) ? column.FieldName : column.Alias;
                        
                        // Scalar tables use the column's table alias with its name, or otherwise
                        // the bare table and column, without a schema.
                        if (tableTreeNode.Table.Type == TableType.Scalar)
                        {                            
                            columnExpression = !string.IsNullOrEmpty(column.TableAlias)
                                ? this.Format(column.TableAlias, name)                                
                                : this.Format(tableTreeNode.Table.DbTableName, column.DbColumnName);
                        }
                        else
                        {
                            // Under a node alias, aggregate functions read the name the child
                            // projected, while other functions read the raw column. Without a node
                            // alias, the column's table alias is tried first, then the schema,
                            // table and column.
                            columnExpression = !string.IsNullOrEmpty(tableTreeNode.Alias)
                                ? this.Format(tableTreeNode.Alias, tableTreeFunction.IsAggregate ? name : column.DbColumnName)
                                : !string.IsNullOrEmpty(column.TableAlias)
                                    ? this.Format(column.TableAlias, name)
                                    : this.Format(tableTreeNode.Table.DbSchemaName, tableTreeNode.Table.DbTableName, column.DbColumnName);
                        }
                    }

                    // Byte and Int16 columns are cast through "Int". Guid columns pass through
                    // "Guid" except as direct EqualTo or NotEqualTo operands.
                    var typeCode = Type.GetTypeCode(column.Type);
                    if (typeCode == TypeCode.Byte || typeCode == TypeCode.Int16)
                    {
                        columnExpression = this.BuildExpression("Int", new SqlExpressionDescriptor(columnExpression, SqlDataType.PlainText, false)).SqlExpression;
                    }
                    else if (typeCode == TypeCode.Object && column.Type == typeof(Guid) && tableTreeFunction.FunctionName != "EqualTo" && tableTreeFunction.FunctionName != "NotEqualTo")
                    {
                        columnExpression = this.BuildExpression("Guid", new SqlExpressionDescriptor(columnExpression, SqlDataType.PlainText, false)).SqlExpression;
                    }

                    fields.Add(new SqlExpressionDescriptor(columnExpression, ExpressionHelper.GetSqlDataType(column.Type), column.IsNullable));
                }
                else if (field is SqlCustomColumn customColumn)
                {
                    fields.Add(string.IsNullOrEmpty(customColumn.TableAlias)
                        ? this.BuildCustomColumnExpression(customColumn, tableTreeNode)
                        : new SqlExpressionDescriptor(this.Format(customColumn.TableAlias, customColumn.Alias), customColumn.SqlDataType, customColumn.IsNullable));
                }
                else if (field is SqlLiteral literal)
                {
                    // An array literal expands into one argument per element. LiteralValue is set
                    // only for scalar literals, and is null unless Value is a string.
                    var values = literal.IsArray ? literal.GetValues(this._syntaxProvider.LiteralFormatter) : new[] {literal.GetValue(this._syntaxProvider.LiteralFormatter)};
                    fields.AddRange(values.Select(value =>
                    {
                        var dataType = ExpressionHelper.GetSqlDataType(literal.DataType);
                        var result = new SqlLiteralExpressionDescriptor(value, dataType, IsNull(value));
                        if (!literal.IsArray)
                        {
                            result.LiteralValue = literal.Value as string;
                        }

                        return result;
                    }));
                }
                else if (field is SqlParameter parameter)
                {
                    // A select-all parameter overrides the expression. Multi-value parameters are
                    // expanded inline as formatted literals and never become command parameters.
                    // Only single-value parameters are sent by name.
                    if (parameter.IsSelectAll)
                    {
                        selectAll = parameter;
                    }
                    else if (parameter.IsMultiValue)
                    {
                        var arrayValues = this._syntaxProvider.LiteralFormatter.Format(parameter.DataType, parameter.ParameterValue);
                        fields.AddRange(arrayValues.Select(value => 
                        {
                            var dataType = ExpressionHelper.GetSqlDataType(parameter.DataType);
                            return new SqlExpressionDescriptor(value, dataType, IsNull(value));
                        }));
                    }
                    else
                    {
                        fields.Add(this.BuildParameterExpression(parameter));
                    }
                }
                else if (field is SqlNull)
                {
                    fields.Add(new SqlExpressionDescriptor(null, SqlDataType.None, true));
                }
            }

            var arguments = fields.ToArray();
            if (selectAll != null)
            {
                return this.BuildSelectAllExpression(selectAll, arguments);
            }

            if (filter != null)
            {
                var function = this.BuildExpression(tableTreeFunction.FunctionName, arguments);
                var filterFunction = this.BuildExpression(filter, tableTreeNode);
                // Flags are tested bitwise, so either Boolean or SystemBoolean is accepted;
                // anything else throws.
                if ((filterFunction.ExpressionReturnType & (SqlDataType.Boolean | SqlDataType.SystemBoolean)) == 0)
                {
                    throw new InvalidOperationException("Filter must be of SystemBoolean type.");
                }

                return ExpressionHelper.ApplyFilter(filterFunction, function);
            }

            return this.BuildExpression(tableTreeFunction.FunctionName, arguments);
        }

        private SqlExpressionDescriptor BuildExpression(string functionName, params SqlExpressionDescriptor[] arguments)
        {
            return this._expressionBuilder.Build(functionName, arguments);
        }

        /// <summary>
        /// The parameter is referenced through the provider's format and registered, so
        /// BuildCommand later attaches its value.
        /// </summary>
        private SqlExpressionDescriptor BuildParameterExpression(SqlParameter parameter)
        {
            var value = string.Format(this._syntaxProvider.ParameterReferenceFormat, parameter.ParameterName);
            this._commandParameters[parameter.ParameterName] = parameter;
            var dataType = ExpressionHelper.GetSqlDataType(parameter.DataType);
            return new SqlExpressionDescriptor(value, dataType, parameter.Nullable);
        }

        /// <summary>
        /// Turns "select all" into a condition on the single argument. A not-null test is added
        /// when either the parameter or the column is non-nullable. A not-blank test is added for
        /// string parameters that disallow blanks. With neither test, the result is the always-true
        /// (1=1), and with both, they are combined with And.
        /// </summary>
        private SqlExpressionDescriptor BuildSelectAllExpression(SqlParameter parameter, params SqlExpressionDescriptor[] arguments)
        {
            if (arguments.Length != 1)
            {
                throw new NotSupportedException("Select all expression on arguments more than one element is not supported.");
            }

            var columnDescriptor = arguments[0];
            var notNullCondition = !parameter.Nullable || !columnDescriptor.IsNullable;
            var notEmptyCondition = !parameter.AllowBlank && parameter.DataType == DataType.String;
            var conditions = new List<SqlExpressionDescriptor>();
            if (notNullCondition)
            {
                conditions.Add(this._expressionBuilder.Build(
                    "NotEqualTo",
                    columnDescriptor,
                    new SqlExpressionDescriptor(null, SqlDataType.None, true)));
            }

            if (notEmptyCondition)
            {
                // The first string the formatter produces for an empty string serves as the
                // comparison operand.
                var wordArray = this._syntaxProvider.LiteralFormatter.Format(DataType.String, string.Empty)[0];
                conditions.Add(this._expressionBuilder.Build("NotEqualTo", columnDescriptor, new SqlExpressionDescriptor(wordArray, SqlDataType.PlainText, false)));
            }

            switch (conditions.Count)
            {
                case 0:
                    return new SqlExpressionDescriptor("(1=1)", SqlDataType.Boolean, false);
                case 1:
                    return conditions[0];
                default:
                    return this._expressionBuilder.Build("And", conditions[0], conditions[1]);
            }
        }

        /// <summary>
        /// Builds the expression behind a custom column from its underlying field. As a side
        /// effect, it copies the resulting type and nullability onto the column. An unsupported
        /// underlying kind throws InvalidOperationException.
        /// </summary>
        private SqlExpressionDescriptor BuildCustomColumnExpression(SqlCustomColumn customColumn, SqlNode tableTreeNode)
        {
            SqlExpressionDescriptor expression = null;
            if (customColumn.UnderlayingField is SqlFunction function)
            {
                expression = this.BuildExpression(function, tableTreeNode);
            }
            else if (customColumn.UnderlayingField is SqlLiteral literal)
            {
                var values = literal.IsArray
                    ? literal.GetValues(this._syntaxProvider.LiteralFormatter)
                    : new[] {literal.GetValue(this._syntaxProvider.LiteralFormatter)};
                if (values.Length > 1)
                {
                    // A custom column over a literal takes only a single value, so arrays of more
                    // than one element throw.
                    throw new NotImplementedException("Literal array length above one elemenent is not supported.");
                }

                foreach (var value in values)
                {
                    var dataType = ExpressionHelper.GetSqlDataType(literal.DataType);
                    var literalExpression = new SqlLiteralExpressionDescriptor (value, dataType, IsNull(value));
                    if (!literal.IsArray)
                    {
                        literalExpression.LiteralValue = literal.Value as string;
                    }

                    expression = literalExpression;
                }
            }
            else if (customColumn.UnderlayingField is SqlColumn tableTreeColumn)
            {
                var formatColumn = this.FormatColumn(tableTreeColumn);
                var typeCode = Type.GetTypeCode(tableTreeColumn.Type);
                if (typeCode == TypeCode.Byte || typeCode == TypeCode.Int16)
                {
                    formatColumn = this.BuildExpression("Int", new SqlExpressionDescriptor(formatColumn, SqlDataType.Number, false)).SqlExpression;
                }

                expression = new SqlExpressionDescriptor(formatColumn, ExpressionHelper.GetSqlDataType(tableTreeColumn.Type), tableTreeColumn.IsNullable);
            }
            else if (customColumn.UnderlayingField is SqlCustomColumn column)
            {
                expression = new SqlExpressionDescriptor(this.Format(column.TableAlias, column.Alias), column.SqlDataType, column.IsNullable);
            }

            if (expression == null)
            {
                throw new InvalidOperationException();
            }

            customColumn.SqlDataType = expression.ExpressionReturnType;
            customColumn.IsNullable = expression.IsNullable;
            return expression;
        }

        /// <summary>
        /// For a child node, returns the aliases of its relation columns in relation order: source
        /// columns for one-to-many, destination columns otherwise. The order matches the parent's
        /// list, so the ON conditions pair by position.
        /// </summary>
        private static string[] FindUniqueKeyAliases(SqlRelation tableTreeRelation, SqlExpressionCollection tableTreeFields)
        {
            if (tableTreeRelation != null)
            {
                var columns = tableTreeRelation.IsMultipleCardinality ? tableTreeRelation.Relation.SourceColumns : tableTreeRelation.Relation.DestinationColumns;
                return columns.Select(column => FindAlias(column, tableTreeFields)).ToArray();
            }

            return new string[0];
        }

        /// <summary>
        /// Throws InvalidOperationException when the key column is not among the node's fields, so
        /// relation keys must be selected in the child node.
        /// </summary>
        private static string FindAlias(Definition.Column column, SqlExpressionCollection fields)
        {
            var sqlColumn = fields.OfType<SqlColumn>().FirstOrDefault(c => c.Column == column);
            if (sqlColumn != null)
            {
                return sqlColumn.Alias;
            }

            throw new InvalidOperationException();
        }
        
        /// <summary>
        /// Removes every occurrence of each restricted character. If ' ' and '.' were restricted,
        /// "Order Details" would become "OrderDetails", and "." would fall back to "Field".
        /// </summary>
        internal static string RemoveRestrictedSymbols(string alias, char[] restrictedSymbols)
        {
            alias = restrictedSymbols.Aggregate<char, string>(alias, (current, restrictedSymbol) => current.Replace(restrictedSymbol.ToString(CultureInfo.InvariantCulture), string.Empty));

            if (!string.IsNullOrEmpty(alias))
            {
                return alias;
            }

            return "Field";
        }

        private string RemoveRestrictedSymbols(string alias)
        {
            return RemoveRestrictedSymbols(alias, this._syntaxProvider.RestrictedSymbols);
        }

        /// <summary>
        /// Strips restricted characters, truncates, then makes the name unique within aliasHash.
        /// Starting empty: "Name" gives "Name"; a second "Name" raises the counter to 1 and gives
        /// "Name1"; a third gives "Name2". A suffix that is already taken is skipped. Truncation to
        /// maxLength - 5 leaves room for any ushort suffix, which has at most five digits. With
        /// maxLength 30, a 40-character name keeps 25.
        /// </summary>
        internal static string ProcessName(Dictionary<string, ushort> aliasHash, string name, int maxLength, char[] restrictedSymbols)
        {
            name = RemoveRestrictedSymbols(name, restrictedSymbols);
            if (name.Length > maxLength - 5)
            {
                name = name.Substring(0, maxLength - 5);
            }

            if (aliasHash.ContainsKey(name))
            {
                ushort nameIndex = ++aliasHash[name];
                while (aliasHash.ContainsKey(name + nameIndex))
                {
                    nameIndex++;
                }

                name += nameIndex;
                aliasHash[name] = 0;
            }
            else
            {
                aliasHash[name] = 0;
            }

            return name;
        }

        private string ProcessName(Dictionary<string, ushort> aliasHash, string name)
        {
            return ProcessName(aliasHash, name, this._syntaxProvider.MaxIdentifierLength, this._syntaxProvider.RestrictedSymbols);
        }

        /// <summary>
        /// Literals expand to one or more formatted strings, a null uses the formatter's output for
        /// a null value, and variables contribute their names. Other expression kinds add nothing.
        /// The array result is compared element by element with SequenceEqual.
        /// </summary>
        private IEnumerable<string> FormatParameterValues(IEnumerable<SqlNodeParameter> parameters)
        {
            var result = new List<string>();

            foreach (var parameter in parameters)
            {
                if (parameter.Expression is SqlLiteral literal)
                {
                    result.AddRange(this._syntaxProvider.LiteralFormatter.Format(literal.DataType, literal.Value));
                }
                else if (parameter.Expression is SqlNull)
                {
                    result.AddRange(this._syntaxProvider.LiteralFormatter.Format(default(DataType), null));
                }
                else if (parameter.Expression is SqlVariable variable)
                {
                    result.Add(variable.FieldName);
                }
            }

            return result.ToArray();
        }

        private static bool IsRelationNullable(Definition.Relation relation)
        {
            // True if any source column of the relation is nullable; this chooses a left outer
            // join.
            return relation.SourceColumns.Any(column => column.IsNullable);
        }

        private static bool IsNull(string value)
        {
            // Compares exactly, and case-sensitively, with the literal text NULL produced by the
            // formatter.
            return value == "NULL";
        }

        private static string Embrace(string expression)
        {
            return $"({expression})";
        }

        private Query CreateQuery(SqlNode root, IDictionary<int, QuerySortFieldPair> querySortFields)
        {
            // Uses the root table name as the alias; CombineQueries makes it unique. Accessible
            // non-aggregates become groupers. Aggregates are listed, and those being sorted are
            // registered by sort index; an index seen twice makes Dictionary.Add throw.
            var query = new Query(root.Table.DbTableName, this._select.ToString());
            foreach (var field in this._fieldList)
            {
                if (!(field is SqlFunction function) || !function.IsAggregate)
                {
                    if (field.AccessibilityDepth > 0)
                    {
                        query.Groupers.Add(field.Alias);
                    }
                }
                else
                {
                    query.Aggregates.Add(field.Alias);
                    var sortIndex = this._tableTree.SortFields.IndexOf(field);
                    if (sortIndex != -1)
                    {
                        querySortFields.Add(sortIndex, new QuerySortFieldPair(query, field.Alias, this._tableTree.SortFields[sortIndex].SortDirection));
                    }
                }
            }

            return query;
        }

        private string Format(string value)
        {
            // Delimits a single identifier using the provider's format.
            return string.Format(this._syntaxProvider.DelimitedIdentifierFormat, value);
        }

        private string Format(string value1, string value2)
        {
            // An empty first part is left out, so ("", "Col") gives just the delimited Col, while
            // ("T", "Col") gives the delimited T, a dot, and the delimited Col.
            return !string.IsNullOrEmpty(value1)
                ? $"{this.Format(value1)}.{this.Format(value2)}"
                : this.Format(value2);
        }

        private string Format(string value1, string value2, string value3)
        {
            return !string.IsNullOrEmpty(value1)
                ? $"{this.Format(value1, value2)}.{this.Format(value3)}"
                : this.Format(value2, value3);
        }

        private string FormatColumn(SqlColumn column)
        {
            // A logical column is its expression. With a table alias, the column is read by its
            // alias, or by FieldName when the alias is empty. Without one, it is read from the
            // schema-qualified table by its database column name.
            if (column.LogicalColumn != null)
            {
                return column.LogicalColumn.ExpressionText;
            }

            var tableName = string.IsNullOrEmpty(column.TableAlias) ? this.FormatTable(column.Column.Table) : this.Format(column.TableAlias);
            var columnName = string.IsNullOrEmpty(column.TableAlias)
                ? this.Format(column.DbColumnName)
                : string.IsNullOrEmpty(column.Alias)
                    ? this.Format(column.FieldName)
                    : this.Format(column.Alias);
            return $"{tableName}.{columnName}";
        }

        private string FormatTable(Definition.Table table)
        {
            return !string.IsNullOrEmpty(table.DbSchemaName) ? this.Format(table.DbSchemaName, table.DbTableName) : this.Format(table.DbTableName);
        }

        private string FormatAliased(string value, string alias)
        {
            return $"{value} AS {this.Format(alias)}";
        }

        private void VerifyUsageOfMsSqlProvider()
        {
            if (this._dataProviderFactory.Name != "SQLCLIENT")
            {
                throw new NotSupportedException("Stored procedures supported only for builtin MSSQL provider.");
            }
        }

        private static string FormatTemporaryVariableName(string variableName)
        {
            return "@" + variableName;
        }

        private string FormatTableType(IEnumerable<RelationalColumn> columns)
        {
            var dataTypeResolver = new MsSqlDataTypeResolver();
            // The columns are joined with ", " into TABLE (c1 t1, c2 t2). Aggregate without a seed
            // throws InvalidOperationException when there are no columns.
            var columnDefinition = columns.Select(column => $"{this.Format(column.Name)} {dataTypeResolver.Resolve(column)}").Aggregate((current, next) => current + ", " + next);
            return $"TABLE ({columnDefinition})";
        }

        #region Supporting Classes

        /// <summary>
        /// One tree's statement in the combined path. Alias can be changed because CombineQueries
        /// renames it after the query has been referenced by sort entries.
        /// </summary>
        private sealed class Query
        {
            public string Alias;
            public readonly string Text;
            public readonly List<string> Groupers;
            public readonly List<string> Aggregates;

            public Query(string alias, string text)
            {
                this.Alias = alias;
                this.Text = text;
                this.Groupers = new List<string>();
                this.Aggregates = new List<string>();
            }
        }

        /// <summary>
        /// Holds the Query by reference, so the sort reads the query's final alias.
        /// </summary>
        private struct QuerySortFieldPair
        {
            public readonly Query Query;
            public readonly string Field;
            public readonly SortDirection SortDirection;

            public QuerySortFieldPair(Query query, string field, SortDirection sortDirection)
            {
                this.Query = query;
                this.Field = field;
                this.SortDirection = sortDirection;
            }
        }

        /// <summary>
        /// A scalar variable declared with Type and assigned Value, which is SQL expression text,
        /// in the header.
        /// </summary>
        private sealed class TemporaryVariableElement
        {
            public string Name { get; set; }

            public string Type { get; set; }

            public string Value { get; set; }
        }

        /// <summary>
        /// One table variable filled from a procedure call. Parameters holds the formatted argument
        /// strings, and it is the identity used to share calls.
        /// </summary>
        private sealed class StoredProcedureElement
        {
            public string TableName { get; set; }

            public string VariableName { get; set; }

            public IEnumerable<string> Parameters { get; set; }

            public IEnumerable<RelationalColumn> Columns { get; set; }
        }

        #endregion
    }
}
