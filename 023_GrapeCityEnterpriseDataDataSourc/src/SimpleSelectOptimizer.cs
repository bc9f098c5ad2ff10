/*
 * Splits one simple SELECT between a data provider and in-memory execution. The provider
 * capabilities are asked whether each clause is supported, and the answers become Spt flags. Those
 * flags select an OptimizerProcess, whose operations are applied to a database clone and a memory
 * clone of the statement. Data fetched from the provider is stored under a name PrimitiveData_N
 * taken from the caller's dataIndex. The result carries the memory statement (null when the
 * database alone suffices), the fetched data and the output column names.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlOptimize;

internal class SimpleSelectOptimizer<TOptimizedTable> where TOptimizedTable : class
{
    ProviderCapabilities<TOptimizedTable> _caps;
    public SimpleSelectOptimizer(ProviderCapabilities<TOptimizedTable> providerCapabilities)
    {
        _caps = providerCapabilities;
    }

    public OptimizationResult<TOptimizedTable> ProcessSimpleSelect(SelectStatement selectStatement, ref int dataIndex)
    {
        // table value function
        if (selectStatement.TableOrSubquery.TableValuedFunctionQuery != null)
        {
            // A table-valued function query is returned for memory execution as a whole. Nothing
            // is fetched, so the data dictionary is empty and dataIndex is not advanced.
            var memSelect = selectStatement.Clone();
            var insideColumns = selectStatement.TableOrSubquery.TableValuedFunctionQuery
                .DeterminReturnedColumns()
                .Select(c => c.ColumnName)
                .ToArray();

            var outputColumns = new HashSet<string>();
            foreach (var col in memSelect.Columns)
            {
                // A '*' expands to every column the function returns, and other columns report
                // their alias if set, else their name. The HashSet drops repeats, so SELECT *, a
                // over a function returning a and b gives a and b.
                if (col.ColumnName == "*") // *
                {
                    foreach (var name in insideColumns)
                    {
                        outputColumns.Add(name);
                    }
                }
                else
                {
                    outputColumns.Add(string.IsNullOrEmpty(col.Alias) ? col.ColumnName : col.Alias);
                }
            }

            return new OptimizationResult<TOptimizedTable>
            {
                MemoryExecuteSelectStatement = memSelect,
                OptimizedTableDataDict = new Dictionary<string, TOptimizedTable>(),
                OutputColumns = outputColumns.ToArray(),
                OutputTableName = null
            };
        }

        Spt columnSpt;
        // True only if the provider accepts every column; an empty column list also yields True
        // because All holds on an empty sequence. Column support is therefore never None here, so
        // the matrix row that maps to Fault is not reached from this method.
        if (selectStatement.Columns.All(c => _caps.SupportColumnExpression(c)))
        {
            columnSpt = Spt.True;
        }
        else
        {
            columnSpt = Spt.False;
        }

        Spt whereSpt;
        if (selectStatement.Where == null)
        {
            whereSpt = Spt.None;
        }
        else
        {
            whereSpt = _caps.SupportWhere(selectStatement.Where) ?
                Spt.True : Spt.False;
        }

        Spt groupbySpt;
        if (selectStatement.Groupby == null)
        {
            groupbySpt = Spt.None;
        }
        else
        {
            groupbySpt = _caps.SupportGroupBy(selectStatement.Groupby) ?
                Spt.True : Spt.False;
        }

        Spt orderspt;
        // An empty ORDER BY list counts as absent, the same as null.
        if (selectStatement.Orderby == null || selectStatement.Orderby.Count == 0)
        {
            orderspt = Spt.None;
        }
        else
        {
            orderspt = _caps.SupportOrderBy(selectStatement.Orderby) ?
                Spt.True : Spt.False;
        }

        // The offset is checked only together with a limit; an offset without a limit gives None.
        Spt limitspt = !selectStatement.Limit.HasValue ?
            Spt.None : (_caps.SupportLimit(selectStatement.Limit, selectStatement.Offset) ? Spt.True : Spt.False);

        // The matrix table is static and filled once, so creating an instance here only provides
        // access to the indexer.
        var optFuncs = (new OptimizerProcessFlowMatrix())[columnSpt, whereSpt, groupbySpt, orderspt, limitspt];
        var memSelectStatement = selectStatement.Clone();
        var dbSelectStatement = selectStatement.Clone();
        foreach (var operationBuilder in optFuncs.OperationBuilders)
        {
            // Builders receive the original statement, while the transforms act on the clones in
            // list order.
            var operation = operationBuilder.Invoke(selectStatement);
            memSelectStatement = operation.MemSelectChanges(memSelectStatement);
            dbSelectStatement = operation.DbSelectChanges(dbSelectStatement);
        }

        // no need to go to the memory execution
        if (memSelectStatement == null)
        {
            // execute on database directly
            TOptimizedTable dbParsedData = _caps.RetrieveData(dbSelectStatement);
            // The post-increment uses the current value and then advances it, so successive
            // fetches sharing the counter get PrimitiveData_0, PrimitiveData_1 and so on.
            string dbTableName = $"PrimitiveData_{dataIndex++}";

            return new OptimizationResult<TOptimizedTable>()
            {
                MemoryExecuteSelectStatement = null,
                OptimizedTableDataDict = new Dictionary<string, TOptimizedTable>() { { dbTableName, dbParsedData } },
                OutputColumns = _caps.RetrieveColumns(dbParsedData).Select(c => c.Item1).ToArray(),
                OutputTableName = dbTableName
            };
        }

        // hasColumns, no need to explicitly dencide to use all db columns, cause the number of columns is only one
        if (!dbSelectStatement.Columns?.Any() ?? true)
        {
            // A database statement left with no columns gets one literal column named 0 holding
            // the string 0, so the statement sent to the provider always has a select list.
            dbSelectStatement.Columns = new List<ColumnExpression>()
            {
                new ColumnExpression()
                {
                    ColumnName = "0",
                    SubExpressions = new List<IExpression>()
                    {
                        new LiteralValueExpression(){Value="0", ValueType=LiteralValueType.String}
                    }
                }
            };
        }

        TOptimizedTable dbParsedData_M = _caps.RetrieveData(dbSelectStatement);
        string dbTableName_M = $"PrimitiveData_{dataIndex++}";

        // change origin table name of memory select statement to dbParsedData table name
        string originTableName = memSelectStatement.TableOrSubquery.Name;
        // The memory statement now reads from the fetched table; the original name is kept to
        // retarget qualified references below.
        memSelectStatement.TableOrSubquery.Name = dbTableName_M;

        // normalize region
        var allReferedMemColumns = new List<ColumnExpression>();
        // Top-level select columns skip a bare '*'. GROUP BY columns are added as they stand,
        // without walking into their sub-expressions.
        allReferedMemColumns.AddRange(memSelectStatement.Columns.SelectMany(col => Helper.GetColumnReferences(col, false)));
        if (memSelectStatement.Where != null)
        {
            allReferedMemColumns.AddRange(Helper.GetColumnReferences(memSelectStatement.Where));
        }
        if (memSelectStatement.Groupby != null && memSelectStatement.Groupby.Columns != null)
        {
            allReferedMemColumns.AddRange(memSelectStatement.Groupby.Columns);
            if (memSelectStatement.Groupby.Having != null)
            {
                allReferedMemColumns.AddRange(Helper.GetColumnReferences(memSelectStatement.Groupby.Having));
            }
        }
        if (null != memSelectStatement.Orderby && memSelectStatement.Orderby.Any())
        {
            allReferedMemColumns.AddRange(memSelectStatement.Orderby.Select(o => o.Column));
        }

        // Only references qualified with the original table name, compared ignoring case, are
        // renamed. These are the same objects held by memSelectStatement, so the statement changes
        // in place.
        foreach (var r in allReferedMemColumns.Where(r => r.TableName != null && r.TableName.Equals(originTableName, StringComparison.InvariantCultureIgnoreCase)))
        {
            r.TableName = dbTableName_M;
        }
        // normalize region over

        // output columns
        var outputColumns_M = new HashSet<string>();
        foreach (var col in memSelectStatement.Columns)
        {
            if (col.ColumnName == "*") // not supported columns exists, resolve according to memory statement
            {
                // A '*' is resolved against the columns the provider actually returned, using the
                // first item of each RetrieveColumns tuple.
                foreach (var t in _caps.RetrieveColumns(dbParsedData_M).Select(t => t.Item1))
                {
                    outputColumns_M.Add(t);
                }
                continue;
            }

            outputColumns_M.Add(string.IsNullOrEmpty(col.Alias) ? col.ColumnName : col.Alias);
        }

        // OutputTableName stays null here because the final rows come from running
        // MemoryExecuteSelectStatement over the fetched table.
        return new OptimizationResult<TOptimizedTable>()
        {
            MemoryExecuteSelectStatement = memSelectStatement,
            OptimizedTableDataDict = new Dictionary<string, TOptimizedTable>() { { dbTableName_M, dbParsedData_M } },
            OutputColumns = outputColumns_M.ToArray(),
            OutputTableName = null
        };
    }
}
