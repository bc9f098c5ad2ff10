/*
 * Runs a parsed SelectStatement against in-memory source tables. The Execute overloads wrap
 * optional parameters in a GlobalExecuteContext. ExecuteImpl then rebuilds the name-to-table map
 * and, when the query may read a table more than once, caches the rows of OneTimeLoad tables in a
 * linked list. ExecuteStatementBody applies the clauses in SQL order: source, joins and applies,
 * WHERE, GROUP BY/HAVING, ORDER BY, projection, DISTINCT, LIMIT. It then renames the result to its
 * alias. Compound parts are unioned afterwards, followed by one ORDER BY over the combined rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    public class MemorySqlExecutor
    {
        private List<SourceTable> _sourceTables;
        /// <summary>
        /// Keyed case-insensitively by table name; replaced by each ExecuteImpl call and read by
        /// every table lookup during it.
        /// </summary>
        private Dictionary<string, BasicTable> _sourceData;

        public MemorySqlExecutor(IEnumerable<SourceTable> sourceTables,bool populateSchemaOnly=false)
        {
            // Schema-only copies keep the name, columns and OneTimeLoad flag but have no rows, so
            // column names and types stay available while source tables yield nothing.
            if (populateSchemaOnly)
            {
                 _sourceTables = sourceTables?.Select(st=>new SourceTable(st.OneTimeLoad) {Rows = Enumerable.Empty<object[]>(),Columns = st.Columns,TableName = st.TableName})?.ToList()??new List<SourceTable>();
                return;
            }

            // A null sequence gives an empty table list, so any named table lookup then fails with
            // TableNotExist.
            _sourceTables = sourceTables?.ToList() ?? new List<SourceTable>();
        }

        public IResultProvider Execute(SelectStatement selectStatement)
        {
            // No parameters are given, so ParameterContext stays null in this context.
            return ExecuteImpl(selectStatement, new GlobalExecuteContext());
        }
        public IResultProvider Execute(SelectStatement selectStatement,Dictionary<string,object> parameters)
        {
            var gec=new GlobalExecuteContext(){ParameterContext = new ParameterContext(parameters)};
            return ExecuteImpl(selectStatement, gec);
        }
        public IResultProvider Execute(SelectStatement selectStatement, Dictionary<string, string> parameters)
        {
            var gec = new GlobalExecuteContext() { ParameterContext = new ParameterContext(parameters) };
            return ExecuteImpl(selectStatement, gec);
        }
        public IResultProvider Execute(SelectStatement selectStatement, IEnumerable<DbParameter> parameters)
        {
            var gec = new GlobalExecuteContext() { ParameterContext = new ParameterContext(parameters) };
            return ExecuteImpl(selectStatement, gec);
        }

        /// <summary>
        /// Decides whether source rows may be enumerated more than once and should therefore be
        /// cached.
        /// </summary>
        private bool RequireMultipleLoad(SelectStatement selectStatement)
        {
            // Computed first, so the nested FROM subquery's answer is available to every return
            // below.
            var requireMultipleLoad = HasMuiltiLoadCondition(selectStatement.TableOrSubquery);
            if (selectStatement.IsCompound && selectStatement.IsJoin)
            {
                return true;
            }

            //判断是否使用关联子查询
            foreach (var column in selectStatement.Columns)
            {
                // The loop returns on the first column: a plain column ends the check with the
                // subquery result, and an expression column decides by its first sub-expression
                // or the subquery result.
                if (!column.IsExpression) return requireMultipleLoad;
                foreach (var subExp in column.SubExpressions)
                {
                    // For example, a first column whose first sub-expression contains an aggregate
                    // such as COUNT gives true even without a subquery.
                    return subExp.ContainsAggregationFunc() || requireMultipleLoad;
                }
            }

            // Reached only when the statement has no columns.
            return requireMultipleLoad;
        }

        /// <summary>
        /// True only for an unnamed subquery in FROM whose own statement needs multiple loads; the
        /// recursion follows the nesting depth.
        /// </summary>
        private bool HasMuiltiLoadCondition(TableOrSubquery tableOrSubquery)
        {
            return string.IsNullOrEmpty(tableOrSubquery.Name) && tableOrSubquery.SubQueryStatement!=null
                                                              && RequireMultipleLoad(tableOrSubquery.SubQueryStatement);
        }

        private IResultProvider ExecuteImpl(SelectStatement selectStatement, GlobalExecuteContext globalExecuteContext)
        {
            // Copies rows into a singly linked list behind a dummy head. Memorize is not an
            // iterator, so the source is read fully at the call, and empty input returns null,
            // which EnumerateRows treats as no rows.
            ValueRowNode Memorize(IEnumerable<object[]> rows)
            {
                var head = new ValueRowNode();
                var current = head;
                foreach (var row in rows)
                {
                    current.Next = new ValueRowNode() { Value = row };
                    current = current.Next;
                }
                return head.Next;
            }

            if (selectStatement == null)
            {
                throw new GcException(GcErrorCode.ParameterIsNull);
            }

            // A fresh dictionary on each call; two source tables whose names differ only by case
            // make Add throw.
            _sourceData = new Dictionary<string, BasicTable>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var sourceTable in _sourceTables)
            {
                // Item1 of each column tuple is the name and Item2 the type; the owner is the
                // source table's name.
                var columns = sourceTable.Columns.Select(c =>
                    new ColumnInfo() {ColumnName = c.Item1, DataType = c.Item2, OwnerTableIdentifier = sourceTable.TableName}).ToArray();


                // The cached rows are wrapped by EnumerateRows, so every later enumeration replays
                // the list instead of reading sourceTable.Rows again.
                if (RequireMultipleLoad(selectStatement) && sourceTable.OneTimeLoad)
                {
                    IEnumerable<object[]> rows = EnumerateRows(Memorize(sourceTable.Rows));
                    _sourceData.Add(sourceTable.TableName, new BasicTable(sourceTable.TableName, columns, rows));
                }
                else
                {
                    // Here the rows are passed through as given, and each enumeration reads the
                    // source sequence again.
                    _sourceData.Add(sourceTable.TableName, new BasicTable(sourceTable.TableName, columns, sourceTable.Rows));
                }
            }
            // The outermost result is always named "ResultTable".
            return ExecuteStatement(selectStatement, "ResultTable", globalExecuteContext);
        }

        private TableContext ExecuteStatement(SelectStatement statement, string alias, GlobalExecuteContext globalExecuteContext)
        {
            // For a compound statement the body skips its ORDER BY, so ordering applies to the
            // combined rows instead.
            TableContext currentTable = ExecuteStatementBody(statement, alias, globalExecuteContext, statement.IsCompound);

            if (statement.IsCompound)
            {
                int index = 0;
                foreach (var compoundStat in statement.CompoundStatements)
                {
                    // Parts are aliased TMP_0, TMP_1 and so on, and may themselves be compound
                    // because this call recurses.
                    var subTable = ExecuteStatement(compoundStat.Statement, $"TMP_{index}", globalExecuteContext);
                    index++;
                    // Parts are folded left to right: with parts B and C after body A the result
                    // is Union(Union(A, B), C), each step using that part's own compound type.
                    currentTable = currentTable.Union(subTable, compoundStat.CompoundType, globalExecuteContext);
                }

                //order by
                if (statement.Orderby != null && statement.Orderby.Any())
                {
                    currentTable = currentTable.OrderBy(statement.Orderby, globalExecuteContext);
                }
                // RenameTable throws for anything but a BasicTable, so the union and ordering
                // results must be BasicTable here.
                currentTable = RenameTable(currentTable, alias, false);
            }

            return currentTable;
        }

        private TableContext ExecuteStatementBody(SelectStatement statement, string alias, GlobalExecuteContext globalExecuteContext, bool ignoreOrderBy = false)
        {
            TableContext currentTable;
            if (statement.TableOrSubquery.TableValuedFunctionQuery != null)
            {
                // A contextual function reads values from an outer table, so it cannot stand alone
                // in FROM; the error names the function.
                if (statement.TableOrSubquery.TableValuedFunctionQuery.IsContextual())
                {
                    throw new GcException(GcErrorCode.SyntaxErrorTableValuedFunctionReferredAsStandAloneTableInFrom)
                        .AddInfo("FunctionName", statement.TableOrSubquery.TableValuedFunctionQuery.FunctionExpression.FunctionName);
                }
                // A non-contextual function is evaluated once into a table under the FROM alias.
                currentTable = statement.TableOrSubquery.TableValuedFunctionQuery.EvaluateStaticQuery(statement.TableOrSubquery.Alias, globalExecuteContext);
            }
            else
            {
                currentTable = ExecuteTableOrSubQuery(statement.TableOrSubquery, globalExecuteContext);
            }
            if (statement.IsJoin)
            {

                //joinTypes
                foreach (var joinTable in statement.JoinTables)
                {
                    TableValuedFunctionQuery tableValFunc = joinTable.Table.TableValuedFunctionQuery;
                    // The join type and whether the target is a table-valued function together
                    // pick one of four cases below.
                    bool isApply = joinTable.JoinType == JoinType.CrossApply || joinTable.JoinType == JoinType.OuterApply;
                    var isTableValueFunc = tableValFunc != null;
                    // Ordinary join: the target table or subquery is executed and joined using the
                    // ON constraints.
                    if (!isApply && !isTableValueFunc)
                    {
                        var targetTable = ExecuteTableOrSubQuery(joinTable.Table, globalExecuteContext);
                        currentTable = currentTable.Join(targetTable, joinTable.JoinType, joinTable.JoinContraints, globalExecuteContext);
                    }
                    else if (isApply && isTableValueFunc)
                    {
                        // A contextual function depends on the current table, so it is handed to
                        // that table rather than evaluated on its own.
                        if (tableValFunc.IsContextual())
                        {
                            //(Table[{item}] Or table[{root.array1}], Cross Outer) Apply
                            currentTable = currentTable.ApplyTableValuedFunction(joinTable.Table.TableValuedFunctionQuery, joinTable.Table.Alias, joinTable.JoinType, globalExecuteContext);
                        }
                        else
                        {
                            //Table[{1,2,3}], Cross|Outer Apply
                            var valuesTable = tableValFunc.EvaluateStaticQuery(joinTable.Table.Alias, globalExecuteContext);
                            currentTable = currentTable.ApplyTable(valuesTable, joinTable.JoinType, globalExecuteContext);
                        }
                    }
                    else if (isApply && !isTableValueFunc)
                    {
                        // Apply with a plain table or subquery: the target is executed first and
                        // then applied.
                        var valuesTable = ExecuteTableOrSubQuery(joinTable.Table, globalExecuteContext);
                        currentTable = currentTable.ApplyTable(valuesTable, joinTable.JoinType, globalExecuteContext);
                    }
                    else
                    {
                        // The remaining case is a non-apply join against a table-valued function.
                        throw new GcException(GcErrorCode.SyntaxErrorInvalidFrom);
                    }
                }
            }

            if (statement.Where != null)
            {
                currentTable = currentTable.Where(statement.Where, globalExecuteContext);
            }

            if (statement.Groupby != null)
            {
                // HAVING is read only from the GROUP BY clause, so it is applied only after
                // grouping.
                currentTable = currentTable.GroupBy(statement.Groupby.Columns, globalExecuteContext);

                if (statement.Groupby.Having != null)
                {
                    currentTable = currentTable.Having(statement.Groupby.Having, globalExecuteContext);
                }
            }
            // Ordering runs before the projection, so it sees the pre-projection columns; it is
            // skipped for compound bodies.
            if (!ignoreOrderBy && statement.Orderby != null && statement.Orderby.Any())
            {
                currentTable = currentTable.OrderBy(statement.Orderby, globalExecuteContext);
            }

            currentTable = currentTable.Select(statement.Columns, globalExecuteContext);
            // DISTINCT follows the projection, so duplicates are judged on the selected columns
            // only.
            if (statement.IsDistinct)
            {
                currentTable = currentTable.Distinct(globalExecuteContext);
            }

            if(statement.Limit.HasValue)
            {
                if(statement.Limit.HasValue)
                {
                    // OFFSET defaults to 0 and is ignored without LIMIT; LIMIT 10 OFFSET 20
                    // becomes Limit(20, 10).
                    var offset = statement.Offset.HasValue ? statement.Offset.Value : 0;
                    currentTable = currentTable.Limit(offset, statement.Limit.Value, globalExecuteContext);
                }
            }

            // In-place rename: the table and its column owners take the statement's alias.
            currentTable = RenameTable(currentTable, alias, false);
            return currentTable;
        }

        private TableContext ExecuteTableOrSubQuery(TableOrSubquery tableOrQuery, GlobalExecuteContext globalExecuteContext)
        {
            // A derived table in FROM must have an alias.
            if (tableOrQuery.SubQueryStatement != null && string.IsNullOrEmpty(tableOrQuery.Alias))
            {
                throw new GcException(GcErrorCode.SyntaxErrorSubQueryWithoutAlias);
            }

            if (string.IsNullOrEmpty(tableOrQuery.Name) && tableOrQuery.SubQueryStatement != null)
            {
                return ExecuteStatement(tableOrQuery.SubQueryStatement, tableOrQuery.Alias, globalExecuteContext);
            }
            else if (!string.IsNullOrEmpty(tableOrQuery.Name) && tableOrQuery.SubQueryStatement == null)
            {
                // The lookup is case-insensitive, as the dictionary is built that way.
                if (!_sourceData.ContainsKey(tableOrQuery.Name))
                {
                    throw new GcException(GcErrorCode.TableNotExist).AddInfo("TargetTableName", tableOrQuery.Name);
                }
                var table = _sourceData[tableOrQuery.Name];
                // Duplicating gives the table fresh ColumnInfo objects. A later in-place rename
                // therefore cannot change the shared columns held in _sourceData, and only the
                // rows are shared. For FROM Orders o, the table and its column owners become "o".
                return RenameTable(new BasicTable(table.TableIdentifier, table.Columns, table.Rows), string.IsNullOrEmpty(tableOrQuery.Alias) ? tableOrQuery.Name : tableOrQuery.Alias, true);
            }
            else
            {
                //Normally it cannot go to here because the check had been done at the time the statement is parsed
                throw new GcException(GcErrorCode.SyntaxErrorInvalidFrom);
            }
        }

        /// <summary>
        /// With duplicate set, a new table with copied columns is returned. Otherwise the given
        /// table and its columns are changed in place and the same instance is returned.
        /// </summary>
        private static TableContext RenameTable(TableContext table, string name, bool duplicate)
        {
            if (table is BasicTable basicTable)
            {
                if (duplicate)
                {
                    var cols = basicTable.Columns.Select(c => new ColumnInfo() { ColumnName = c.ColumnName, DataType = c.DataType ,OwnerTableIdentifier = name}).ToArray();
                    return new BasicTable(name, cols, basicTable.Rows);
                }
                else
                {
                    basicTable.TableIdentifier = name;
                    foreach (var column in basicTable.Columns)
                    {
                        column.OwnerTableIdentifier = name;
                    }
                    return basicTable;
                }
            }
            else
            {
                //常规情况下不会运行到这一行代码，因为到这里的table是ExecuteSubquery得到的结果（返回BasicTable），最后再调用RenameTable
                throw new GcException(GcErrorCode.Unexpected_internal_error)
                    .AddInfo("TableContextType",table.GetType().Name);
            }
        }

        private static BasicTable ConvertToBasicTable(SourceTable st)
        {
            // Builds columns the same way ExecuteImpl does, with each column owned by the source
            // table's name.
            return new BasicTable(st.TableName,
                st.Columns.Select(c => new ColumnInfo { ColumnName = c.Item1, DataType = c.Item2 ,OwnerTableIdentifier = st.TableName}).ToArray(),
                st.Rows);
        }

        /// <summary>
        /// this method is to make a dynamic delay load object[] from a static ValueRowNode list
        /// </summary>
        internal static IEnumerable<object[]> EnumerateRows(ValueRowNode rootNode)
        {
            // Each enumeration starts again from rootNode, so the cached list can be read any
            // number of times; a null root yields no rows.
            var node = rootNode;
            while (node != null)
            {
                yield return node.Value;
                node = node.Next;
            }
        }
    }
}
