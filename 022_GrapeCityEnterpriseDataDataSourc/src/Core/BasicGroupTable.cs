/*
 * Holds a grouped intermediate table whose rows are groupings of flat object[] rows, and runs the
 * clauses that come after grouping. Having, OrderBy and Limit each replace Rows with the sequence
 * CompilerCore returns and give back this same instance, so the calls chain and each later step
 * sees the earlier filtering or ordering. Select ends the chain: it compiles each projected
 * expression against a row-less BasicTable built from the same columns, rejects plain column
 * references to non-key columns, and returns a new BasicTable with one output row per group.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
    using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

    using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
    using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

    internal sealed class BasicGroupTable : TableContext
    {
        /// <summary>
        /// Each grouping is one group, and its elements are source rows laid out in the order of
        /// Columns. Having, OrderBy and Limit reassign this.
        /// </summary>
        public IEnumerable<IGrouping<object, object[]>> Rows { get; private set; }

        public GroupTableColumn[] Columns { get; }

        public BasicGroupTable(
            string tableName,
            GroupTableColumn[] columns,
            IEnumerable<IGrouping<object, object[]>> rows)
        {
            this.TableIdentifier = tableName;

            this.Columns = columns;

            this.Rows = rows;
        }

        public ExecuteDataContext<object[]> CreateDataContext(GlobalExecuteContext globalContext)
        {
            // An empty BasicTable with the same identifier and columns gives a compile context
            // that knows the column layout without holding any group rows.
            var emptyTable = new BasicTable(this.TableIdentifier,
                this.Columns,
                Enumerable.Empty<object[]>());

            return emptyTable.CreateDataContext(globalContext);
        }

        public IGrouping<object, object[]> CreateDefaultEmptyRow()
        {
            throw new GcException(GcErrorCode.NotImplemented_FeatureInFunctionCalc);
        }

        public ColumnInfo[] GetFlattenColumns()
        {
            ColumnInfo[] columns = this.Columns
                .Select(c => c)
                .ToArray();

            return columns;
        }

        public Dictionary<string, IEnumerable<string>> GetTableColumnIdenties()
        {
            throw new GcException(GcErrorCode.NotImplemented_FeatureInFunctionCalc);
        }

        public override TableContext Having(IExpression expression, GlobalExecuteContext globalExecuteContext)
        {
            var context = this.CreateDataContext(globalExecuteContext);

            this.Rows = CompilerCore.HavingCore(this.Rows, context, expression);

            return this;
        }

        public override TableContext Limit(int offset, int limit, GlobalExecuteContext globalExecuteContext)
        {
            this.Rows = CompilerCore.LimitCore(this.Rows, offset, limit);

            return this;
        }

        public override TableContext OrderBy(IList<OrderbyColumn> orderByColumns, GlobalExecuteContext globalExecuteContext)
        {
            var calcContext = this.CreateDataContext(globalExecuteContext);

            this.Rows = CompilerCore.OrderByCore(this.Rows, calcContext, orderByColumns);

            return this;
        }

        public override TableContext Select(IList<ColumnExpression> columnExpressions, GlobalExecuteContext globalExecuteContext)
        {
            // All later index lookups use this expanded list rather than columnExpressions, so the
            // output may have more columns than were passed in.
            var expandedColumnExpressions = CompilerHelper.ExpandCommonAsterisk(this.GetFlattenColumns(), columnExpressions);

            var dataContext = this.CreateDataContext(globalExecuteContext);

            // compiledFuncs keeps the order of expandedColumnExpressions, and newColumns below
            // reads compiledFuncs[i] by the same index.
            var compiledFuncs = expandedColumnExpressions
                .Select(exp => new ExecuteContext<object[]>(dataContext, exp).MakeFunc())
                .ToList();

            // Group-key names are matched ignoring case, so a reference to DEPT matches a key
            // column named Dept.
            var keyColumns = new HashSet<string>(
                    this.Columns.Where(c => c.IsGroupKey).Select(c => c.ColumnName),
                    StringComparer.InvariantCultureIgnoreCase);

            var constPrjs = new List<CompiledFunc>();
            var aggregatePrjs = new List<CompiledFunc>();

            foreach (var compiledFunc in compiledFuncs)
            {
                if (compiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                {
                    constPrjs.Add(compiledFunc);
                }
                else if (compiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                {
                    // A per-row expression is accepted only when every column it reads is a group
                    // key, whose value is shared across the group. With key dept, for example,
                    // 'dept' becomes a per-group constant, while 'salary' throws
                    // SQL_ILLEGAL_UNKNOWN_COLUMN carrying that column's table and name.
                    var badRefColumn = compiledFunc.ReferredColumns.FirstOrDefault(rc => !keyColumns.Contains(rc.ColumnName));

                    if (badRefColumn == null)
                    {
                        constPrjs.Add(compiledFunc);
                    }
                    else
                    {
                        throw new GcException(GcErrorCode.SQL_ILLEGAL_UNKNOWN_COLUMN)
                            .AddInfo("BadReferenceTableName", badRefColumn.OwnerTableIdentifier)
                            .AddInfo("BadReferenceColumnName", badRefColumn.ColumnName);
                    }
                }
                else if (compiledFunc.FunctionInputType == CompiledFunctionInputType.GroupRows)
                {
                    // GroupRows functions are later called with the whole grouping as their input.
                    aggregatePrjs.Add(compiledFunc);
                }
            }

            // A fresh short-GUID suffix gives the projection its own table identifier, which every
            // new column records as its owner.
            var newTableName = "NewTable_" + ExpressionCompilationHelper.MakeShortGuid();

            // An output column takes its alias if one is given and otherwise the source column
            // name; its type comes from the compiled function at the same index.
            var newColumns = expandedColumnExpressions.Select(
                (colExp, i) => new ColumnInfo
                {
                    ColumnName = colExp.Alias ?? colExp.ColumnName,
                    DataType = compiledFuncs[i].ResultValueType,
                    OwnerTableIdentifier = newTableName
                }).ToArray();

            Func<IGrouping<object, object[]>, object[]> arrayMaker = null;

            // With no per-group constants, each aggregate receives the whole group, and the values
            // are emitted in list order.
            if (!constPrjs.Any())
            {
                arrayMaker = aggregatePrjs.Select(f => new Func<IGrouping<object, object[]>, object>(rows => f.Function(rows))).ToList()
                        .MakeFuncsToArraySelector();
            }
            else if (!aggregatePrjs.Any())
            {
                var funcs_2 = constPrjs.Select(f => new Func<object[], object>(singleRow => f.Function(singleRow))).ToList();

                var caseTwo_arraySelector = funcs_2.MakeFuncsToArraySelector();

                // With only constants, the group's first row stands in for the whole group. First
                // throws on an empty grouping, so every group must hold at least one row.
                arrayMaker = (g) => caseTwo_arraySelector(g.First());
            }
            else //aggregatePrjs and constPrj are both not empty.
            {
                var funcs_3 = new List<Func<object, object>>();

                // In the mixed case the loop walks compiledFuncs rather than the two split lists,
                // so values stay in select-list order and match newColumns. For example, SELECT
                // dept, COUNT(*) yields [dept taken from the first row, count over the group].
                foreach (var compiledFunc in compiledFuncs)
                {
                    if (constPrjs.Contains(compiledFunc))
                    {
                        funcs_3.Add(new Func<object, object>(rows => compiledFunc.Function(((IEnumerable<object[]>)rows).First())));
                    }
                    else
                    {
                        funcs_3.Add(new Func<object, object>(rows => compiledFunc.Function((IEnumerable<object[]>)rows)));
                    }
                }

                arrayMaker = funcs_3.MakeFuncsToArraySelector();
            }

            // This produces one output row per remaining group. LINQ Select is deferred, so the
            // compiled functions run only when the new table's rows are enumerated.
            var newRows = this.Rows.Select(arrayMaker);

            return new BasicTable(newTableName, newColumns, newRows);
        }
    }
}
