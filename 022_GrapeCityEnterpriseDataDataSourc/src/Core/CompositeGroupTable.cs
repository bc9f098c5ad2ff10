/*
 * Holds a grouped table whose rows are object[][] values, with one inner array per column group in
 * Columns. It runs Having, OrderBy, Limit and Select the same way as the flat group table. The
 * first three replace Rows and return this instance so they chain, and Having and OrderBy compile
 * against a row-less CompositeTable built from the same column groups. Select rejects
 * non-aggregate references to non-key columns and flattens the result into a BasicTable of
 * object[] rows, one per group.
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

    internal sealed class CompositeGroupTable : TableContext
    {
        /// <summary>
        /// Each element of a grouping is one row split into inner arrays, and the i-th inner array
        /// lines up with Columns[i]. Having, OrderBy and Limit reassign this.
        /// </summary>
        public IEnumerable<IGrouping<object, object[][]>> Rows { get; private set; }

        public GroupTableColumn[][] Columns { get; }

        public CompositeGroupTable(
            string tableName,
            GroupTableColumn[][] columnGroups,
            IEnumerable<IGrouping<object, object[][]>> rows)
        {
            this.TableIdentifier = tableName;

            this.Columns = columnGroups;

            this.Rows = rows;
        }

        public ExecuteDataContext<object[][]> CreateDataContext(GlobalExecuteContext globalContext)
        {
            // An empty CompositeTable with the same identifier and column groups supplies the
            // column layout for compiling without carrying any rows.
            var emptyTable = new CompositeTable(this.TableIdentifier,
                this.Columns,
                Enumerable.Empty<object[][]>());

            return emptyTable.CreateDataContext(globalContext);
        }

        public IGrouping<object, object[][]> CreateDefaultEmptyRow()
        {
            throw new GcException(GcErrorCode.NotImplemented_FeatureInFunctionCalc);
        }

        public ColumnInfo[] GetFlattenColumns()
        {
            // This concatenates the column groups in order. With groups of 2 and 3 columns, for
            // example, the flat positions are 0-1 for the first group and 2-4 for the second.
            ColumnInfo[] columns = this.Columns
                .SelectMany(g => g)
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
            // Expansion and compilation use the flattened list, so expressions see one column list
            // that spans all groups.
            var expandedColumnExpressions = CompilerHelper.ExpandCommonAsterisk(this.GetFlattenColumns(), columnExpressions);

            var dataContext = this.CreateDataContext(globalExecuteContext);

            var compiledFuncs = expandedColumnExpressions
                .Select(exp => new ExecuteContext<object[][]>(dataContext, exp).MakeFunc())
                .ToList();

            // Key names are gathered from every column group and matched by name alone, ignoring
            // case. The Cast works because the flattened elements are the GroupTableColumn objects
            // taken from Columns.
            var keyColumns = new HashSet<string>(
                    this.GetFlattenColumns().Cast<GroupTableColumn>().Where(c => c.IsGroupKey).Select(c => c.ColumnName),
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
                    // A per-row expression passes only if every column it reads is a group key and
                    // so has one value per group. Otherwise the first offending column is reported
                    // with its owner table in SQL_ILLEGAL_UNKNOWN_COLUMN.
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
                    // GroupRows functions are later called with the whole grouping of object[][]
                    // rows.
                    aggregatePrjs.Add(compiledFunc);
                }
            }

            // The projection gets its own short-GUID table name, which each output column records
            // as its owner.
            var newTableName = "NewTable_" + ExpressionCompilationHelper.MakeShortGuid();

            var newColumns = expandedColumnExpressions.Select(
                (colExp, i) => new ColumnInfo
                {
                    ColumnName = colExp.Alias ?? colExp.ColumnName,
                    DataType = compiledFuncs[i].ResultValueType,
                    OwnerTableIdentifier = newTableName
                }).ToArray();

            // The selector takes a group of object[][] rows but emits one flat object[], which is
            // why the result is a BasicTable rather than a composite one.
            Func<IGrouping<object, object[][]>, object[]> arrayMaker = null;

            if (!constPrjs.Any())
            {
                arrayMaker = aggregatePrjs.Select(f => new Func<IGrouping<object, object[][]>, object>(rows => f.Function(rows))).ToList()
                       .MakeFuncsToArraySelector();
            }
            else if (!aggregatePrjs.Any())
            {
                var funcs_2 = constPrjs.Select(f => new Func<object[][], object>(singleRow => f.Function(singleRow))).ToList();

                var caseTwo_arraySelector = funcs_2.MakeFuncsToArraySelector();

                // The group's first object[][] row feeds every constant. First throws on an empty
                // grouping, so every group needs at least one row.
                arrayMaker = (g) => caseTwo_arraySelector(g.First());
            }
            else //aggregatePrjs and constPrj are both not empty.
            {
                var funcs_3 = new List<Func<object, object>>();

                // Walking compiledFuncs keeps the mixed output in select-list order: constants and
                // key columns read the first row, and aggregates read the whole group.
                foreach (var compiledFunc in compiledFuncs)
                {
                    if (constPrjs.Contains(compiledFunc))
                    {
                        funcs_3.Add(new Func<object, object>(rows => compiledFunc.Function(((IEnumerable<object[][]>)rows).First())));
                    }
                    else
                    {
                        funcs_3.Add(new Func<object, object>(rows => compiledFunc.Function((IEnumerable<object[][]>)rows)));
                    }
                }

                arrayMaker = funcs_3.MakeFuncsToArraySelector();
            }

            // The projection is deferred, so the compiled functions run when the returned table's
            // rows are enumerated.
            var newRows = this.Rows.Select(arrayMaker);

            return new BasicTable(newTableName, newColumns, newRows);
        }
    }
}
