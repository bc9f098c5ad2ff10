/*
 * Splits a parsed SELECT into parts a data provider can fetch and a statement to run in memory
 * over the fetched tables. Optimize starts a shared counter and calls OptimizeInner, which clones
 * the statement and routes it by shape. Compound statements, joins and sub-queries are taken
 * apart, and their pieces are sent back through OptimizeInner; plain single-table selects go to
 * SimpleSelectOptimizer. Each step returns an OptimizationResult holding the fetched tables keyed
 * by generated name, either a fetched table name or an in-memory statement, and the output column
 * names. Parents rewrite their own statement to point at what the children produced, then merge
 * the children's table dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction.SqlOptimizer;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression.ExpressionExtensions;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize
{
    /// <summary>
    /// Generic over the provider's table type; TOptimizedTable is whatever RetrieveData returns,
    /// and this class only stores it in dictionaries and passes it along, never inspecting it.
    /// </summary>
    public class PrimitiveSqlOptimizer<TOptimizedTable>
        where TOptimizedTable : class
    {
        /// <summary>
        /// Provider hooks used to decide join push-down and to fetch rows and column names; the
        /// same instance is handed to the simple-select optimizer.
        /// </summary>
        private ProviderCapabilities<TOptimizedTable> _providerCapabilities;
        /// <summary>
        /// Handles the leaf case of a single table without a sub-query, sharing the provider
        /// capabilities and, per call, the dataIndex counter with this class.
        /// </summary>
        private SimpleSelectOptimizer<TOptimizedTable> _simpleSelectOptimizer;

        public PrimitiveSqlOptimizer(ProviderCapabilities<TOptimizedTable> providerCapabilities)
        {
            _providerCapabilities = providerCapabilities;
            _simpleSelectOptimizer = new SimpleSelectOptimizer<TOptimizedTable>(_providerCapabilities);
        }

        /// <summary>
        /// Entry point for a whole statement; keys that ProcessJoin generates for fetched tables
        /// are numbered from the counter seeded here.
        /// </summary>
        public PrimitiveSqlOptimizationResult<TOptimizedTable> Optimize(SelectStatement selectStatement)
        {
            // Passed by ref through every recursive call so all branches draw from one sequence;
            // ProcessJoin post-increments it, so 1 becomes key PrimitiveData_1 and leaves 2 for
            // the next fetch.
            var dataIndex = 1;
            return OptimizeInner(selectStatement, ref dataIndex);
        }

        /// <summary>
        /// Recursive dispatcher used by every branch below; work is done on the value returned by
        /// Clone. The checks run in a fixed order: a compound statement goes to ProcessUnion even
        /// if its first arm is a join, and a join goes to ProcessJoin even if its main source is a
        /// sub-query, since ProcessJoin handles sub-query sources itself.
        /// </summary>
        private OptimizationResult<TOptimizedTable> OptimizeInner(SelectStatement selectStatement, ref int dataIndex)
        {
            SelectStatement select = selectStatement.Clone();

            if (select.IsCompound) // collection stmt
            {
                return ProcessUnion(select, ref dataIndex);
            } 
            else if (select.IsJoin) // join stmt
            {
                return ProcessJoin(select, ref dataIndex);
            }
            else if (select.TableOrSubquery.SubQueryStatement != null) // table stmt with sub-clause
            {
                return ProcessSubClause(select, ref dataIndex);
            }
            else // table without sub-clause
            {
                return ProcessSimpleSelect(select, ref dataIndex);
            }
        }

        /// <summary>
        /// Optimizes each arm of a compound statement on its own and rebuilds the compound over the
        /// results. The result never carries a fetched table name and is always an in-memory
        /// statement. The table dictionaries of all arms are merged, and the output columns are
        /// taken from the first arm, because the first SELECT names the columns of a compound
        /// result.
        /// </summary>
        private OptimizationResult<TOptimizedTable> ProcessUnion(SelectStatement select, ref int dataIndex)
        {
            var result = new OptimizationResult<TOptimizedTable>();

            // The first arm is the outer statement with its compound parts removed; without
            // clearing IsCompound, the recursive call would route straight back here.
            var union_first_stmt = select.Clone();
            union_first_stmt.IsCompound = false;
            union_first_stmt.CompoundStatements = null;

            var union_first_optimized = OptimizeInner(union_first_stmt, ref dataIndex);


            // If the arm needs in-memory work, its rewritten statement becomes the arm. Otherwise
            // the provider already produced the arm's rows, so the arm becomes SELECT * over the
            // fetched table name.
            if (union_first_optimized.MemoryExecuteSelectStatement != null)
            {
                union_first_stmt = union_first_optimized.MemoryExecuteSelectStatement;
            }
            else
            {
                union_first_stmt.TableOrSubquery.SubQueryStatement = null;
                union_first_stmt.TableOrSubquery.Name = union_first_optimized.OutputTableName;
                union_first_stmt.Columns = new List<ColumnExpression> { new ColumnExpression { ColumnName = "*" } }; // select *
            }
            result.OutputTableName = null;
            result.OptimizedTableDataDict = union_first_optimized.OptimizedTableDataDict;
            result.OutputColumns = union_first_optimized.OutputColumns;

            // The compound flags are set again only after the first arm is optimized, and the list
            // starts empty so the loop refills it in the original order.
            union_first_stmt.IsCompound = true;
            union_first_stmt.CompoundStatements = new List<CompoundSelectStatement>();

            foreach (var compound_stmt in select.CompoundStatements)
            {
                // Each later arm goes through the same recursion, sharing dataIndex so its
                // generated keys continue the sequence.
                var compound_stmt_optimized = OptimizeInner(compound_stmt.Statement, ref dataIndex);
                if (compound_stmt_optimized.MemoryExecuteSelectStatement != null)
                {
                    compound_stmt.Statement = compound_stmt_optimized.MemoryExecuteSelectStatement;
                }
                else
                {
                    compound_stmt.Statement.TableOrSubquery.SubQueryStatement = null;
                    compound_stmt.Statement.TableOrSubquery.Name = compound_stmt_optimized.OutputTableName;
                    compound_stmt.Statement.Columns = new List<ColumnExpression> { new ColumnExpression { ColumnName = "*" } }; // select *
                }

                // ToDictionary throws if two arms produce the same key, so keys must differ across
                // arms; keys made in ProcessJoin stay distinct through the shared counter.
                result.OptimizedTableDataDict = result.OptimizedTableDataDict.Concat(compound_stmt_optimized.OptimizedTableDataDict).ToDictionary(p => p.Key, p => p.Value);
                // A fresh CompoundSelectStatement keeps the arm's original CompoundType next to
                // the rewritten statement.
                union_first_stmt.CompoundStatements.Add(new CompoundSelectStatement { Statement = compound_stmt.Statement, CompoundType = compound_stmt.CompoundType });
            }

            result.MemoryExecuteSelectStatement = union_first_stmt;
            return result;
        }

        /// <summary>
        /// Handles a statement whose source includes joins. The provider is asked first whether it
        /// can run the join as written. If it cannot, each joined source is optimized separately
        /// and the join itself is left for in-memory execution.
        /// </summary>
        private OptimizationResult<TOptimizedTable> ProcessJoin(SelectStatement select, ref int dataIndex)
        {
            // When the provider can run the whole join itself, the join is fetched as one table
            // and no in-memory statement is left. OutputTableName is the dictionary key, so the
            // caller can refer to the fetched table by that name.
            if (_providerCapabilities.SupportJoin(select))
            {
                try
                {
                    var data = _providerCapabilities.RetrieveData(select);
                    // Post-increment: the key uses the current counter value, and the next fetch
                    // anywhere in the recursion gets the following number.
                    var dataKey = string.Format("PrimitiveData_{0}", dataIndex++);
                    return new OptimizationResult<TOptimizedTable>
                    {
                        MemoryExecuteSelectStatement = null,
                        OptimizedTableDataDict = new Dictionary<string, TOptimizedTable> { { dataKey, data } },
                        OutputColumns = _providerCapabilities.RetrieveColumns(data).Select(c => c.Item1).ToArray(),
                        OutputTableName = dataKey
                    };
                }
                catch(Exception e)
                {
                    // Any failure while fetching the pushed-down join or reading its columns
                    // becomes a GcException with the join-not-supported code, and the original
                    // exception is passed along with it.
                    throw new GcException(GcErrorCode.GcEngine_CombinedSql_NotSupport_Join, e);
                }
            }
            else
            {
                // The per-table column trimming of the well-formatted path needs every reference
                // to name its table, which IsWellFormatted checks.
                if (IsWellFormatted(select))
                {
                    return ProcessJoinWellFormatted(select, ref dataIndex);
                }
                else
                {
                    return ProcessJoinNonWellFormatted(select, ref dataIndex);
                }
            }
        }

        /// <summary>
        /// Optimizes each source of a join whose column references are all qualified. For a plain
        /// table, it builds a single-table select of just the columns the outer statement refers to
        /// under that table's qualifier. Sources fetched as finished tables are renamed to their
        /// generated keys, and qualifiers are rewritten to match. The join stays as an in-memory
        /// statement over the results.
        /// </summary>
        private OptimizationResult<TOptimizedTable> ProcessJoinWellFormatted(SelectStatement select, ref int dataIndex)
        {
            // Output column names per source, keyed by alias or table name; GetOutputColumns
            // checks references and expands '*' against it. Keys compare without regard to case.
            var innerColumnsDict = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase);

            // Each source's table dictionary, kept apart and merged only at the end.
            var innerDataDictList = new List<Dictionary<string, TOptimizedTable>>();

            // Maps an unaliased table's original name to the generated name it is fetched under,
            // so FixColumnOwners can rewrite qualifiers such as orders.id.
            var map = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            // Collected before any source is renamed, so it is keyed by the qualifiers as written
            // in the query.
            var referredTableColumns = GetReferredTableColumns(select);

            OptimizationResult<TOptimizedTable> tableOrSubqueryOptimizeResult;

            // Set only for a table-valued function source, which is not fetched here and keeps its
            // name and place in the statement.
            bool isTvfOrSubquery = false;

            if (select.TableOrSubquery.SubQueryStatement != null)
            {
                tableOrSubqueryOptimizeResult = OptimizeInner(select.TableOrSubquery.SubQueryStatement, ref dataIndex);
            }
            else if (select.TableOrSubquery.TableValuedFunctionQuery != null)
            {
                // A table-valued function is stood for by a result named by its alias, with the
                // columns the function reports, no data and no in-memory statement.
                isTvfOrSubquery = true;
                tableOrSubqueryOptimizeResult = new OptimizationResult<TOptimizedTable>
                {
                    OutputTableName = select.TableOrSubquery.Alias,
                    OutputColumns = select.TableOrSubquery.TableValuedFunctionQuery.DeterminReturnedColumns().Select(c => c.ColumnName).ToArray(),
                    OptimizedTableDataDict = new Dictionary<string, TOptimizedTable>(),
                    MemoryExecuteSelectStatement = null
                };
            }
            else
            {
                // The lookup key is the alias when present, else the table name. At least one
                // qualified reference to this source must appear in the statement, or the indexer
                // throws KeyNotFoundException.
                var parsed = SelectStatementParser.Parse(select.TableOrSubquery.Name, referredTableColumns[string.IsNullOrEmpty(select.TableOrSubquery.Alias) ? select.TableOrSubquery.Name : select.TableOrSubquery.Alias]);
                tableOrSubqueryOptimizeResult = OptimizeInner(parsed, ref dataIndex);
            }

            // A null in-memory statement means the source was fetched as a finished table under
            // OutputTableName.
            if (tableOrSubqueryOptimizeResult.MemoryExecuteSelectStatement == null)
            {
                if (!isTvfOrSubquery)
                {
                    select.TableOrSubquery.SubQueryStatement = null;
                    // Only unaliased tables need a mapping: references to them use the table name,
                    // which is about to change, while references through an alias stay valid.
                    // map.Add throws if the same unaliased name appears twice.
                    if (string.IsNullOrEmpty(select.TableOrSubquery.Alias))
                    {
                        map.Add(select.TableOrSubquery.Name, tableOrSubqueryOptimizeResult.OutputTableName);
                    }
                    // Example: orders without an alias, fetched as PrimitiveData_2, becomes FROM
                    // PrimitiveData_2, and map holds orders → PrimitiveData_2.
                    select.TableOrSubquery.Name = tableOrSubqueryOptimizeResult.OutputTableName;
                }
            }
            else
            {
                // Otherwise the source's in-memory statement is nested as a sub-query in its
                // place.
                select.TableOrSubquery.SubQueryStatement = tableOrSubqueryOptimizeResult.MemoryExecuteSelectStatement;
            }

            // For an unaliased fetched table, Name is already the generated key here, which is
            // also what FixColumnOwners turns its qualifiers into, so GetOutputColumns can match
            // them. Add throws on a repeated key, such as two sources with the same alias.
            innerColumnsDict.Add(string.IsNullOrEmpty(select.TableOrSubquery.Alias) ? select.TableOrSubquery.Name : select.TableOrSubquery.Alias, tableOrSubqueryOptimizeResult.OutputColumns);
            innerDataDictList.Add(tableOrSubqueryOptimizeResult.OptimizedTableDataDict);

            // Each joined source goes through the same three cases as the main source, with the
            // flag reset for each one.
            for (int i = 0; i < select.JoinTables.Count; i++)
            {
                var tableOrSubquery = select.JoinTables[i];
                
                OptimizationResult<TOptimizedTable> optimizeResult;

                isTvfOrSubquery = false;

                if (tableOrSubquery.Table.SubQueryStatement != null)
                {
                    optimizeResult = OptimizeInner(tableOrSubquery.Table.SubQueryStatement, ref dataIndex);
                }
                else if (tableOrSubquery.Table.TableValuedFunctionQuery != null)
                {
                    optimizeResult = new OptimizationResult<TOptimizedTable>
                    {
                        OutputTableName = tableOrSubquery.Table.Alias,
                        OutputColumns = tableOrSubquery.Table.TableValuedFunctionQuery.DeterminReturnedColumns().Select(c => c.ColumnName).ToArray(),
                        OptimizedTableDataDict = new Dictionary<string, TOptimizedTable>(),
                        MemoryExecuteSelectStatement = null
                    };
                    isTvfOrSubquery = true;
                }
                else
                {
                    // Same lookup as for the main source: this join's alias or name must appear as
                    // a qualifier somewhere in the statement.
                    var parsed = SelectStatementParser.Parse(tableOrSubquery.Table.Name, referredTableColumns[string.IsNullOrEmpty(tableOrSubquery.Table.Alias) ? tableOrSubquery.Table.Name : tableOrSubquery.Table.Alias]);
                    optimizeResult = OptimizeInner(parsed, ref dataIndex);
                }

                if (optimizeResult.MemoryExecuteSelectStatement == null)
                {
                    if (!isTvfOrSubquery)
                    {
                        tableOrSubquery.Table.SubQueryStatement = null;
                        if (string.IsNullOrEmpty(tableOrSubquery.Table.Alias))
                        {
                            map.Add(tableOrSubquery.Table.Name, optimizeResult.OutputTableName);
                        }
                        tableOrSubquery.Table.Name = optimizeResult.OutputTableName;
                    }
                }
                else
                {
                    tableOrSubquery.Table.SubQueryStatement = optimizeResult.MemoryExecuteSelectStatement;
                }

                innerColumnsDict.Add(string.IsNullOrEmpty(tableOrSubquery.Table.Alias) ? tableOrSubquery.Table.Name : tableOrSubquery.Table.Alias, optimizeResult.OutputColumns);
                innerDataDictList.Add(optimizeResult.OptimizedTableDataDict);
            }

            // Runs after all sources are renamed, so every qualifier that named an original
            // unaliased table now names its generated key.
            FixColumnOwners(select, map);

            // The join is always returned as an in-memory statement; the sources' dictionaries are
            // merged, and ToDictionary throws if two sources produced the same key.
            return new OptimizationResult<TOptimizedTable>
            {
                MemoryExecuteSelectStatement = select,
                OptimizedTableDataDict = innerDataDictList.SelectMany(d => d).ToDictionary(d => d.Key, d => d.Value),
                OutputColumns = GetOutputColumns(select.Columns, innerColumnsDict),
                OutputTableName = null,
            };
        }

        /// <summary>
        /// Counterpart of ProcessJoinWellFormatted for joins that use '*' or unqualified columns,
        /// where needed columns cannot be traced to one table. The steps are the same, except that
        /// a plain table is parsed from its name alone, without the referred-column list.
        /// </summary>
        private OptimizationResult<TOptimizedTable> ProcessJoinNonWellFormatted(SelectStatement select, ref int dataIndex)
        {
            var innerColumnsDict = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase);

            var innerDataDictList = new List<Dictionary<string, TOptimizedTable>>();

            var map = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            OptimizationResult<TOptimizedTable> tableOrSubqueryOptimizeResult;

            bool isTvfOrSubquery = false;
            if (select.TableOrSubquery.SubQueryStatement != null)
            {
                tableOrSubqueryOptimizeResult = OptimizeInner(select.TableOrSubquery.SubQueryStatement, ref dataIndex);
            }
            else if (select.TableOrSubquery.TableValuedFunctionQuery != null)
            {
                isTvfOrSubquery = true;
                tableOrSubqueryOptimizeResult = new OptimizationResult<TOptimizedTable>
                {
                    OutputTableName = select.TableOrSubquery.Alias,
                    OutputColumns = select.TableOrSubquery.TableValuedFunctionQuery.DeterminReturnedColumns().Select(c => c.ColumnName).ToArray(),
                    OptimizedTableDataDict = new Dictionary<string, TOptimizedTable>(),
                    MemoryExecuteSelectStatement = null
                };
            }
            else
            {
                // Built from the table name only; no column list is passed here, unlike the
                // well-formatted path.
                var parsed = SelectStatementParser.Parse(select.TableOrSubquery.Name);
                tableOrSubqueryOptimizeResult = OptimizeInner(parsed, ref dataIndex);
            }

            if (tableOrSubqueryOptimizeResult.MemoryExecuteSelectStatement == null)
            {
                if (!isTvfOrSubquery)
                {
                    select.TableOrSubquery.SubQueryStatement = null;
                    if (string.IsNullOrEmpty(select.TableOrSubquery.Alias))
                    {
                        map.Add(select.TableOrSubquery.Name, tableOrSubqueryOptimizeResult.OutputTableName);
                    }

                    select.TableOrSubquery.Name = tableOrSubqueryOptimizeResult.OutputTableName;
                }
            }
            else
            {
                select.TableOrSubquery.SubQueryStatement = tableOrSubqueryOptimizeResult.MemoryExecuteSelectStatement;
            }

            innerColumnsDict.Add(string.IsNullOrEmpty(select.TableOrSubquery.Alias) ? select.TableOrSubquery.Name : select.TableOrSubquery.Alias, tableOrSubqueryOptimizeResult.OutputColumns);
            innerDataDictList.Add(tableOrSubqueryOptimizeResult.OptimizedTableDataDict);

            for (int i = 0; i < select.JoinTables.Count; i++)
            {
                var tableOrSubquery = select.JoinTables[i];

                OptimizationResult<TOptimizedTable> optimizeResult;

                isTvfOrSubquery = false;

                if (tableOrSubquery.Table.SubQueryStatement != null)
                {
                    optimizeResult = OptimizeInner(tableOrSubquery.Table.SubQueryStatement, ref dataIndex);
                }
                else if (tableOrSubquery.Table.TableValuedFunctionQuery != null)
                {
                    optimizeResult = new OptimizationResult<TOptimizedTable>
                    {
                        OutputTableName = tableOrSubquery.Table.Alias,
                        OutputColumns = tableOrSubquery.Table.TableValuedFunctionQuery.DeterminReturnedColumns().Select(c => c.ColumnName).ToArray(),
                        OptimizedTableDataDict = new Dictionary<string, TOptimizedTable>(),
                        MemoryExecuteSelectStatement = null
                    };
                    isTvfOrSubquery = true;
                }
                else
                {
                    var parsed = SelectStatementParser.Parse(tableOrSubquery.Table.Name);
                    optimizeResult = OptimizeInner(parsed, ref dataIndex);
                }

                if (optimizeResult.MemoryExecuteSelectStatement == null)
                {
                    if (!isTvfOrSubquery)
                    {
                        tableOrSubquery.Table.SubQueryStatement = null;
                        if (string.IsNullOrEmpty(tableOrSubquery.Table.Alias))
                        {
                            map.Add(tableOrSubquery.Table.Name, optimizeResult.OutputTableName);
                        }
                        tableOrSubquery.Table.Name = optimizeResult.OutputTableName;
                    }
                }
                else
                {
                    tableOrSubquery.Table.SubQueryStatement = optimizeResult.MemoryExecuteSelectStatement;
                }

                innerColumnsDict.Add(string.IsNullOrEmpty(tableOrSubquery.Table.Alias) ? tableOrSubquery.Table.Name : tableOrSubquery.Table.Alias, optimizeResult.OutputColumns);
                innerDataDictList.Add(optimizeResult.OptimizedTableDataDict);
            }

            FixColumnOwners(select, map);

            return new OptimizationResult<TOptimizedTable>
            {
                MemoryExecuteSelectStatement = select,
                OptimizedTableDataDict = innerDataDictList.SelectMany(d => d).ToDictionary(d => d.Key, d => d.Value),
                OutputColumns = GetOutputColumns(select.Columns, innerColumnsDict),
                OutputTableName = null,
            };
        }

        /// <summary>
        /// Handles a single source that is a sub-query. The sub-query is optimized first, and the
        /// outer statement then reads either from the fetched table or from the nested in-memory
        /// statement. The outer statement is itself always returned as an in-memory statement.
        /// </summary>
        private OptimizationResult<TOptimizedTable> ProcessSubClause(SelectStatement select, ref int dataIndex)
        {
            var result = new OptimizationResult<TOptimizedTable>();

            var subClauseOptimizedResult = OptimizeInner(select.TableOrSubquery.SubQueryStatement, ref dataIndex);

            var outputColumns = new Dictionary<string, string[]>(StringComparer.InvariantCultureIgnoreCase);
            if (subClauseOptimizedResult.MemoryExecuteSelectStatement == null)
            {
                select.TableOrSubquery.SubQueryStatement = null;
                select.TableOrSubquery.Name = subClauseOptimizedResult.OutputTableName;
                // The sub-query's columns are filed under its alias, so the alias must be non-null
                // for Dictionary.Add; outer references qualified by that alias resolve against
                // this list.
                outputColumns.Add(select.TableOrSubquery.Alias, subClauseOptimizedResult.OutputColumns);
            }
            else
            {
                select.TableOrSubquery.SubQueryStatement = subClauseOptimizedResult.MemoryExecuteSelectStatement;
                outputColumns.Add(select.TableOrSubquery.Alias, subClauseOptimizedResult.OutputColumns);
            }

            // Callers see the outer projection, so the output columns come from its select list
            // checked against the sub-query's columns. Example: SELECT s.a, b AS x over a
            // sub-query s giving [a, b] yields [a, x].
            result.OutputTableName = null;
            result.OptimizedTableDataDict = subClauseOptimizedResult.OptimizedTableDataDict;
            result.OutputColumns = GetOutputColumns(select.Columns, outputColumns);
            result.MemoryExecuteSelectStatement = select;

            return result;
        }

        /// <summary>
        /// The leaf case is delegated to SimpleSelectOptimizer, which receives the same counter by
        /// ref.
        /// </summary>
        private OptimizationResult<TOptimizedTable> ProcessSimpleSelect(SelectStatement selectStatement, ref int dataIndex)
        {
            return _simpleSelectOptimizer.ProcessSimpleSelect(selectStatement, ref dataIndex);
        }

        /// <summary>
        /// Rewrites in place each table qualifier found in map to its mapped name across the select
        /// list, WHERE, ORDER BY, GROUP BY, HAVING, join constraints and table-valued function
        /// arguments. It edits the ColumnExpression nodes yielded by GetColumnReferences, which are
        /// the statement's own objects. Qualifiers not in map, including aliases, are left
        /// unchanged.
        /// </summary>
        private static void FixColumnOwners(SelectStatement select, Dictionary<string, string> map)
        {
            foreach (var c in select.Columns)
            {
                foreach (var col in GetColumnReferences(c, true))
                {
                    // '*' entries reach this loop because GetColumnReferences is called with
                    // asteriskAsColumn set to true.
                    if (col.ColumnName == "*")
                    {
                        if (col.TableName != null && map.ContainsKey(col.TableName)) // select a.*
                        {
                            col.TableName = map[col.TableName];
                        }
                        else if (string.IsNullOrEmpty(col.TableName))
                        {
                            // An unqualified "*" stays a plain "*".
                            col.TableName = null; // select *
                        }
                    }
                    else if (col.TableName != null && map.ContainsKey(col.TableName)) // select a.c1
                    {
                        col.TableName = map[col.TableName];
                    }
                }
            }

            // Example: with map orders → PrimitiveData_2, a condition on orders.status now reads
            // PrimitiveData_2.status.
            if (select.Where != null) // where condition
            {
                foreach (var col in GetColumnReferences(select.Where, true))
                {
                    if (col.TableName != null && map.ContainsKey(col.TableName))
                    {
                        col.TableName = map[col.TableName];
                    }
                }
            }

            // ORDER BY and GROUP BY entries are handled as single column objects, without walking
            // into sub-expressions.
            if (select.Orderby != null && select.Orderby.Any()) // Sort fields
            {
                foreach (var o in select.Orderby)
                {
                    var col = o.Column;
                    if (col.TableName != null && map.ContainsKey(col.TableName))
                    {
                        col.TableName = map[col.TableName];
                    }
                }
            }

            if (select.Groupby != null)
            {
                foreach (var o in select.Groupby.Columns)
                {
                    var col = o;
                    if (col.TableName != null && map.ContainsKey(col.TableName))
                    {
                        col.TableName = map[col.TableName];
                    }
                }

                if (select.Groupby.Having != null) // having condition
                {
                    foreach (var col in GetColumnReferences(select.Groupby.Having, true))
                    {
                        if (col.TableName != null && map.ContainsKey(col.TableName))
                        {
                            col.TableName = map[col.TableName];
                        }
                    }
                }
            }

            // Join constraints and the arguments of a table-valued function join can refer to
            // renamed tables, so both are rewritten.
            if (select.IsJoin)
            {
                foreach (var join in select.JoinTables) // Related fields
                {
                    foreach (var col in GetColumnReferences(join.JoinContraints, true))
                    {
                        if (col.TableName != null && map.ContainsKey(col.TableName))
                        {
                            col.TableName = map[col.TableName];
                        }
                    }
                    if (join.Table.TableValuedFunctionQuery != null)
                    {
                        foreach (var col in GetColumnReferences(join.Table.TableValuedFunctionQuery.FunctionExpression, true))
                        {
                            if (col.TableName != null && map.ContainsKey(col.TableName))
                            {
                                col.TableName = map[col.TableName];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates each column reference in the select list against the sources' columns, then
        /// returns the names the statement outputs. A qualified reference needs a known qualifier
        /// and, unless it is '*', a column of that source. An unqualified reference must belong to
        /// exactly one source, and any failure throws a GcException naming the table or column.
        /// </summary>
        private static string[] GetOutputColumns(IEnumerable<ColumnExpression> columns, Dictionary<string, string[]> innerColumnDict)
        {
            var allCols = columns.SelectMany(c => GetColumnReferences(c, true)).ToList();
            foreach (var c in allCols)
            {
                if (!string.IsNullOrEmpty(c.TableIdentifier()))
                {
                    if (!innerColumnDict.ContainsKey(c.TableIdentifier()))
                    {
                        throw new GcException(GcErrorCode.GcEngine_CombinedSql_Error_TableNotExist).AddInfo("TableName", c.TableIdentifier());
                    }
                    // Example: with a → [id, name], a.qty throws the column-not-exist error and
                    // x.id throws the table-not-exist error.
                    if (!c.IsKeywordExpr() && !innerColumnDict[c.TableIdentifier()].Contains(c.ColumnName, StringComparer.InvariantCultureIgnoreCase))
                    {
                        throw new GcException(GcErrorCode.GcEngine_CombinedSql_Error_ColumnNotExistInTable).AddInfo("ColumnName", c.ColumnName);
                    }
                }
                else
                {
                    if (!c.IsKeywordExpr()) // c is not '*'
                    {
                        // Example: with a → [id, name] and b → [id, qty], qty belongs to one
                        // source and passes, while id is found in two and throws the
                        // ambiguous-column error.
                        var ownedTables = innerColumnDict.Values.Where(cols => cols.Contains(c.ColumnName, StringComparer.InvariantCultureIgnoreCase)).ToList();
                        if (ownedTables.Count == 0)
                        {
                            throw new GcException(GcErrorCode.GcEngine_CombinedSql_Error_ColumnNotExistInTable).AddInfo("ColumnName", c.ColumnName);
                        }
                        if (ownedTables.Count > 1)
                        {
                            throw new GcException(GcErrorCode.GcEngine_CombinedSql_Error_ColumnAmbiguous).AddInfo("ColumnName", c.ColumnName);
                        }
                    }
                }
            }
            // The second pass builds the names: '*' expands to source column lists, and every
            // other entry gives its alias, or its column name when it has none. Distinct ignoring
            // case then drops repeats.
            return columns.SelectMany(c =>
            {
                if (c.IsKeywordExpr()) // '*' only
                {
                    if (!string.IsNullOrEmpty(c.TableIdentifier())) // select a.* from ...
                    {
                        return innerColumnDict[c.TableIdentifier()];
                    }
                    // A bare '*' takes the columns of all sources; with a → [id, name] and b →
                    // [id, qty], this gives id twice, and Distinct leaves three names.
                    return innerColumnDict.SelectMany(v => v.Value); // select * from ...
                }
                return new[] { string.IsNullOrEmpty(c.Alias) ? c.ColumnName : c.Alias };
            }).Distinct(StringComparer.InvariantCultureIgnoreCase).ToArray();
        }

        /// <summary>
        /// Compares ColumnExpression values by ColumnName alone, ignoring case; GetHashCode
        /// lowercases the name so that names equal under Equals hash alike.
        /// </summary>
        private class ColumnNameEqualityComparer : IEqualityComparer<ColumnExpression>
        {
            public bool Equals(ColumnExpression x, ColumnExpression y)
            {
                return StringComparer.InvariantCultureIgnoreCase.Equals(x.ColumnName, y.ColumnName);
            }

            public int GetHashCode(ColumnExpression obj)
            {
                return obj.ColumnName.ToLower().GetHashCode();
            }
        }

        /// <summary>
        /// Collects, per table qualifier, the column names the statement uses in its select list,
        /// WHERE, ORDER BY, GROUP BY, HAVING and join parts. Unqualified references are skipped.
        /// The sets ignore case, so "ID" and "id" count once.
        /// </summary>
        private static Dictionary<string, HashSet<string>> GetReferredTableColumns(SelectStatement select)
        {
            // Qualifiers come from TableName as written. A qualified a.* would record '*' in a's
            // set, but the well-formatted path that reads this map only runs when no '*' is
            // present.
            var result = new Dictionary<string, HashSet<string>>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var colExp in select.Columns)
            {
                foreach (var col in GetColumnReferences(colExp, true))
                {
                    if (!string.IsNullOrEmpty(col.TableName))
                    {
                        if (!result.ContainsKey(col.TableName))
                        {
                            result[col.TableName] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                        }

                        result[col.TableName].Add(col.ColumnName);
                    }
                }
            }

            if (select.Where != null) // where condition
            {
                foreach (var col in GetColumnReferences(select.Where, true))
                {
                    if (!string.IsNullOrEmpty(col.TableName))
                    {
                        if (!result.ContainsKey(col.TableName))
                        {
                            result[col.TableName] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                        }

                        result[col.TableName].Add(col.ColumnName);
                    }
                }
            }

            if (select.Orderby != null && select.Orderby.Any()) // Sort fields
            {
                foreach (var o in select.Orderby)
                {
                    var col = o.Column;
                    if (!string.IsNullOrEmpty(col.TableName))
                    {
                        if (!result.ContainsKey(col.TableName))
                        {
                            result[col.TableName] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                        }

                        result[col.TableName].Add(col.ColumnName);
                    }
                }
            }

            if (select.Groupby != null)
            {
                foreach (var o in select.Groupby.Columns)
                {
                    var col = o;
                    if (!string.IsNullOrEmpty(col.TableName))
                    {
                        if (!result.ContainsKey(col.TableName))
                        {
                            result[col.TableName] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                        }

                        result[col.TableName].Add(col.ColumnName);
                    }
                }

                if (select.Groupby.Having != null) // having condition
                {
                    foreach (var col in GetColumnReferences(select.Groupby.Having, true))
                    {
                        if (!string.IsNullOrEmpty(col.TableName))
                        {
                            if (!result.ContainsKey(col.TableName))
                            {
                                result[col.TableName] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                            }

                            result[col.TableName].Add(col.ColumnName);
                        }
                    }
                }
            }

            if (select.IsJoin && select.JoinTables.Any())
            {
                foreach (var join in select.JoinTables) // Related fields
                {
                    // For a table-valued function join, its argument expressions are scanned
                    // instead of its join constraints.
                    if (join.Table.TableValuedFunctionQuery != null)
                    {
                        foreach (var expr in join.Table.TableValuedFunctionQuery.FunctionExpression.SubExpressions)
                        {
                            foreach (var col in GetColumnReferences(expr, true))
                            {
                                if (!string.IsNullOrEmpty(col.TableName))
                                {
                                    if (!result.ContainsKey(col.TableName))
                                    {
                                        result[col.TableName] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                                    }

                                    result[col.TableName].Add(col.ColumnName);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (var col in GetColumnReferences(join.JoinContraints, true))
                        {
                            if (!string.IsNullOrEmpty(col.TableName))
                            {
                                if (!result.ContainsKey(col.TableName))
                                {
                                    result[col.TableName] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                                }

                                result[col.TableName].Add(col.ColumnName);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True only when every column reference in the select list, WHERE, ORDER BY, GROUP BY,
        /// HAVING, join constraints and function arguments is qualified and is not "*". A single
        /// bare or "*" reference sends the join down the path that fetches whole tables.
        /// </summary>
        private static bool IsWellFormatted(SelectStatement select)
        {
            // Each later part is combined with &&, so once a part fails, the parts after it are
            // not evaluated.
            var isWellFormatted = select.Columns.All(colExp => GetColumnReferences(colExp, true).All(c => !c.IsKeywordExpr() && !string.IsNullOrEmpty(c.TableIdentifier())));

            if (select.Where != null)
            {
                isWellFormatted = isWellFormatted && GetColumnReferences(select.Where, true).All(c => !c.IsKeywordExpr() && !string.IsNullOrEmpty(c.TableIdentifier()));
            }

            if (select.Orderby != null && select.Orderby.Any()) // Sort fields
            {
                isWellFormatted = isWellFormatted && select.Orderby.All(o => GetColumnReferences(o.Column, true).All(c => !c.IsKeywordExpr() && !string.IsNullOrEmpty(c.TableIdentifier())));
            }

            if (select.Groupby != null)
            {
                isWellFormatted = isWellFormatted && select.Groupby.Columns.All(gc => GetColumnReferences(gc, true).All(c => !c.IsKeywordExpr() && !string.IsNullOrEmpty(c.TableIdentifier())));

                if (select.Groupby.Having != null)
                {
                    isWellFormatted = isWellFormatted && GetColumnReferences(select.Groupby.Having, true).All(c => !c.IsKeywordExpr() && !string.IsNullOrEmpty(c.TableIdentifier()));
                }
            }

            // The constraints of every join, whether or not it is a table-valued function, must
            // also be fully qualified.
            if (select.JoinTables != null)
            {
                foreach (var t in select.JoinTables) // Related fields
                {
                    if (t.Table.TableValuedFunctionQuery != null && t.Table.TableValuedFunctionQuery.FunctionExpression.SubExpressions != null)
                    {
                        isWellFormatted = isWellFormatted && t.Table.TableValuedFunctionQuery.FunctionExpression.SubExpressions.All(exp => GetColumnReferences(exp, true).All(c => !c.IsKeywordExpr() && !string.IsNullOrEmpty(c.TableIdentifier())));
                    }
                    isWellFormatted = isWellFormatted && GetColumnReferences(t.JoinContraints, true).All(c => !c.IsKeywordExpr() && !string.IsNullOrEmpty(c.TableIdentifier()));
                }
            }
            return isWellFormatted;
        }

        /// <summary>
        /// Lazy recursive walk that yields the column nodes inside an expression tree as the same
        /// instances, so callers can edit them in place. A null expression yields nothing, which
        /// lets callers pass optional parts such as join constraints directly.
        /// </summary>
        private static IEnumerable<ColumnExpression> GetColumnReferences(IExpression expr, bool asteriskAsColumn = true)
        {
            if (expr != null)
            {
                switch (expr.Type)
                {
                    // Literal values and the NeverUsed marker hold no column references.
                    case ExpressionType.Value:
                    case ExpressionType.NeverUsed:
                        yield break;
                    // Function arguments and operation lists are walked recursively. The nested
                    // calls always pass true, so asteriskAsColumn only affects a '*' at the top
                    // level.
                    case ExpressionType.Function:
                        {
                            var o = expr;
                            foreach (var e in o.SubExpressions)
                            {
                                foreach (var c in GetColumnReferences(e, true))
                                {
                                    yield return c;
                                }
                            }
                            yield break;
                        }
                    case ExpressionType.OperationList:
                        {
                            foreach (var e in expr.SubExpressions)
                            {
                                foreach (var c in GetColumnReferences(e, true))
                                {
                                    yield return c;
                                }
                            }
                            yield break;
                        }
                    // Only the Column case leaves the switch for the handling below; every other
                    // type ends the sequence.
                    case ExpressionType.Column:
                        break;
                    case ExpressionType.Unknown:
                    default:
                        yield break;
                }

                // A Column-typed expression is taken to be a ColumnExpression.
                var c1 = expr as ColumnExpression;

                // A column that wraps an expression yields the references inside its first
                // sub-expression instead of itself.
                if (c1.IsExpression)
                {
                    foreach (var c in GetColumnReferences(c1.SubExpressions[0], true))
                    {
                        yield return c;
                    }
                }
                else if (c1.ColumnName == "*") // '*'
                {
                    // With asteriskAsColumn false, a '*' yields nothing; every call in this class
                    // passes true.
                    if (asteriskAsColumn)
                    {
                        yield return c1;
                    }
                }
                else
                {
                    yield return c1;
                }
            }
        }
    }
}
