/*
 * An in-memory table whose rows are flat object arrays, with cell i of each row belonging to
 * Columns[i], that carries out the SQL executor's query operations. Where, OrderBy, Limit and
 * Distinct replace the Rows sequence with one built on the old sequence and return this same
 * instance, so later calls see the composed pipeline. Select, GroupBy, Join, the apply methods and
 * Union build and return new table contexts. Compiled expressions find columns through
 * CreateDataContext, which maps column names to array positions and is rebuilt by each operation
 * that compiles expressions. Joins and applies pair a left row with a right row as a two-element
 * nested array and wrap the result in a CompositeTable.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
    using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
    using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;
    using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

    internal sealed class BasicTable : TableContext, IBaseTable<object?[], ColumnInfo>
    {
        /// <summary>
        /// The setter is private so the query methods can rebind the sequence in place; a null
        /// passed to the constructor is stored as an empty sequence.
        /// </summary>
        public IEnumerable<object?[]> Rows { get; private set; }

        #region ITable

        public ColumnInfo[] Columns { get; }

        #endregion

        public BasicTable(string tableName, ColumnInfo[] columns, IEnumerable<object?[]> rows)
        {
            TableIdentifier = tableName;
            Columns = columns;
            // Storing an empty sequence instead of null lets every later LINQ call on Rows
            // enumerate without a null check.
            Rows = rows ?? Enumerable.Empty<object?[]>();
        }

        public ExecuteDataContext<object?[]> CreateDataContext(GlobalExecuteContext globalContext)
        {
            // The map is keyed by column name only, without the owner table, and ignores case.
            // Columns [Id, Name] give {Id:0, Name:1}, so "name" resolves to 1. ToDictionary throws
            // if two columns share a name, even one that differs only in case.
            var colDict = Columns
                .Select((col, i) => (col.ColumnName, i))
                .ToDictionary(tup => tup.ColumnName, tup => tup.i, StringComparer.InvariantCultureIgnoreCase);
            return new ExecuteDataContext<object?[]>
            {
                FuncGetColumnInfo = info =>
                {
                    // The owner table in the request is not checked, only the name; on a miss the
                    // error lists every column as Owner.Column so the caller can see what was
                    // available.
                    if (!colDict.TryGetValue(info.ColumnName, out var i))
                        throw new GcException(GcErrorCode.SqlExecute_InvalidColumnName)
                            .AddInfo("TargetTableName", info.OwnerTableIdentifier)
                            .AddInfo("TargetColumnName", info.ColumnName)
                            .AddInfo("AvailableColumns",
                                string.Join(",",
                                    Columns.Select(c => $"{c.OwnerTableIdentifier}.{c.ColumnName}")));
                    return Columns[i];
                },
                FuncGetParamValueAndType = p =>
                {
                    // Parameters do not belong to the table, so they are resolved through the
                    // global execution context.
                    return globalContext.ParameterContext.FuncGetParamValueAndType(p);
                },
                MakeFuncGetRowCell = col =>
                {
                    // The index is looked up once, when the accessor is built, so the returned
                    // delegate reads each row with a plain array index.
                    if (!colDict.TryGetValue(col.ColumnName, out var index))
                        throw new GcException(GcErrorCode.SqlExecute_InvalidColumnName)
                            .AddInfo("TargetTableName", col.OwnerTableIdentifier)
                            .AddInfo("TargetColumnName", col.ColumnName)
                            .AddInfo("AvailableColumns",
                                string.Join(",",
                                    Columns.Select(c => $"{c.OwnerTableIdentifier}.{c.ColumnName}")));
                    return row => row[index];
                }
            };
        }

        public object?[] CreateDefaultEmptyRow()
        {
            // One DBNull per column, so three columns give [DBNull, DBNull, DBNull]. ApplyTable
            // passes this row to OuterApplyCore as the right-hand default.
            var emptyRow = Enumerable.Repeat(DBNull.Value, Columns.Length).ToArray();
            return emptyRow;
        }

        public ColumnInfo[] GetFlattenColumns()
        {
            // A flat table has no nesting, so the same Columns array is returned rather than a
            // copy.
            return Columns;
        }

        public Dictionary<string, IEnumerable<string>> GetTableColumnIdenties()
        {
            // Groups column names by owner table, ignoring case. Columns a.x, A.y, b.z give {a:[x,
            // y], b:[z]}, and the key keeps the casing of the first column seen. Every value is
            // created as a List here, and the cast below depends on that.
            var result = new Dictionary<string, IEnumerable<string>>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var c in Columns)
            {
                if (!result.TryGetValue(c.OwnerTableIdentifier, out var cols))
                {
                    cols = new List<string>();
                    result.Add(c.OwnerTableIdentifier, cols);
                }

                ((List<string>) cols).Add(c.ColumnName);
            }

            return result;
        }

        public override IEnumerable<IEnumerable<object?>> GetRows()
        {
            // Each object array row is handed out as its own IEnumerable<object?>, with the same
            // array instances.
            return Rows;
        }

        public override (string ColumnName, Type DataType)[] GetColumns()
        {
            return Columns.Select(ci => (ci.ColumnName, ci.DataType)).ToArray();
        }

        public override SourceTable ToSourceTable()
        {
            // The current Rows sequence is passed as it is, and only name and type are kept for
            // each column; owner identifiers are dropped.
            return new SourceTable(false)
            {
                TableName = TableIdentifier,
                Rows = Rows,
                Columns = Columns.Select(c => (c.ColumnName, c.DataType)).ToArray()
            };
        }

        public override DbDataReader ToDbDataReader()
        {
            // The rows are already flat, so the reader's row selector is the identity.
            return new TableContextReader<BasicTable, object?[], ColumnInfo>(this, row => row);
        }

        internal override TableContext ApplyTable(TableContext secondTable, JoinType joinType, GlobalExecuteContext globalExecuteContext)
        {
            // The alias clash is checked, ignoring case, before the type of the second table, so
            // duplicate aliases report that error first.
            if (secondTable.TableIdentifier.Equals(TableIdentifier, StringComparison.OrdinalIgnoreCase))
                throw new GcException(GcErrorCode.SqlExecute_DuplicateTableAlias);
            if (!(secondTable is BasicTable appliedTable))
                throw new GcException(GcErrorCode.SqlExecute_IncompatibleTableContext).AddInfo("TableContextType", secondTable.GetType().Name).AddInfo("ClauseType", "APPLY");
            // The join type's enum name goes into the new name, so t1 cross-applied with t2 is
            // named "t1_CrossApply_t2".
            var newTableName = $"{TableIdentifier}_{joinType}_{appliedTable.TableIdentifier}";
            Func<object?[], object?[], object?[][]> constructNestedRowFunc = (left, right) => new[] { left, right };
            // The right-hand selector ignores the left row, so every left row is offered the whole
            // of the applied table's rows. For outer apply, the default row is sized from the
            // applied table's columns.
            IEnumerable<object?[][]> nestedRows = joinType switch
            {
                JoinType.CrossApply => CompilerCore.CrossApplyCore(Rows, _ => appliedTable.Rows, constructNestedRowFunc),
                JoinType.OuterApply => CompilerCore.OuterApplyCore(Rows, _ => appliedTable.Rows, constructNestedRowFunc, appliedTable.CreateDefaultEmptyRow()),
                _ => throw new GcException(GcErrorCode.RuntimeInternalError)
            };
            // The order of the column groups matches the nested rows: index 0 is this table and
            // index 1 is the applied one.
            return new CompositeTable(newTableName, new[] { Columns, appliedTable.Columns }, nestedRows);
        }

        internal override TableContext ApplyTableValuedFunction(TableValuedFunctionQuery tableValuedFunctionQuery, string secondTableAlias, JoinType joinType, GlobalExecuteContext globalExecuteContext)
        {
            if (secondTableAlias.Equals(TableIdentifier, StringComparison.OrdinalIgnoreCase))
                throw new GcException(GcErrorCode.SqlExecute_DuplicateTableAlias);

            // type-resolve
            var functionExp = tableValuedFunctionQuery;
            
            // Definitions are looked up by function name. The arguments are then compiled against
            // this table's data context, so they can refer to the current left row's columns.
            var functionDefs = TableValuedFunctions.GetFunctionDefs(functionExp.FunctionExpression.FunctionName);
            var dataContext = CreateDataContext(globalExecuteContext);
            var exp = functionExp.FunctionExpression.SubExpressions;
            // A call with no argument expressions compiles to an empty list, so the signature is
            // matched as a zero-argument call.
            var inputExpCompiled = exp?.Select(exp =>
            {
                var expContext = new ExecuteContext<object?[]>(dataContext, exp);
                return expContext.MakeFunc();
            })?.ToList() ?? new List<CompiledFunc>();

            // The overload is chosen by matching the compiled argument list against every
            // definition registered under that name.
            var function = ExpressionCompilationHelper.MatchSignature(functionExp.FunctionExpression.FunctionName, inputExpCompiled, functionDefs) as TableValuedFunctionDef;
            //检查是否有相应列定义
            if (function.ExplicitSchemaRequirement == ExplicitSchemaRequirement.One && functionExp.WithColumnDefs.Any() == false)
                throw new GcException(GcErrorCode.SqlExecute_MissingColumnDefinedForFunction).AddInfo("FunctionName", functionExp.FunctionExpression.FunctionName);
            if (function.ExplicitSchemaRequirement == ExplicitSchemaRequirement.None && functionExp.WithColumnDefs.Any())
                throw new GcException(GcErrorCode.SqlExecute_RedundantColumnDefinedForFunction).AddInfo("FunctionName", functionExp.FunctionExpression.FunctionName);

            // determin return columns
            var returnedColumns = functionExp.DeterminReturnedColumns();
            
            // 绑定参数
            var boundParams = ExpressionCompilationHelper.BindParameters(function.Parameters, inputExpCompiled, true);
            // The implementation receives the WITH column definitions, the raw argument
            // expressions, the bound parameters and the compiled arguments together.
            var compilationContext = new TableValuedFunctionCompiledParameterContext(functionExp.WithColumnDefs, functionExp.FunctionExpression.SubExpressions?.ToList(), boundParams, inputExpCompiled );
            var funcCore = function.Implement(compilationContext);
            // The DataRow input type makes the result function take a single left row, which is
            // how it is called in the switch below.
            var boundCompiledFunc = ExpressionCompilationHelper.BuildResultFunc(function, funcCore, inputExpCompiled, CompiledFunctionInputType.DataRow);
            var newAlias = secondTableAlias;

            var newTableName = $"{TableIdentifier}_{joinType}_{newAlias}";
            // The returned column objects are changed in place to carry the alias, so references
            // qualified by the alias resolve to them.
            foreach (var col in returnedColumns) col.OwnerTableIdentifier = newAlias;

            Func<object?[], object?[], object?[][]> constructNestedRowFunc = (left, right) => new[] { left, right };
            // The outer-apply default row is sized from the function's returned columns, not from
            // this table's columns.
            var emptyRow = Enumerable.Repeat((object)DBNull.Value, returnedColumns.Length).ToArray();
            // Unlike ApplyTable, the function runs once for each left row, so the right-hand rows
            // can depend on that row's values.
            IEnumerable<object?[][]> nestedRows = joinType switch
            {
                JoinType.CrossApply => CompilerCore.CrossApplyCore(Rows, left => boundCompiledFunc.Function(left) as IEnumerable<object?[]>, constructNestedRowFunc),
                JoinType.OuterApply => CompilerCore.OuterApplyCore(Rows, left => boundCompiledFunc.Function(left) as IEnumerable<object?[]>, constructNestedRowFunc, emptyRow),
                _ => throw new GcException(GcErrorCode.RuntimeInternalError)
            };
            return new CompositeTable(newTableName, new[] { Columns, returnedColumns }, nestedRows);
        }

        public override TableContext Distinct(GlobalExecuteContext globalExecuteContext)
        {
            // Duplicates are decided by ArrayComparer over the row arrays, and the new sequence
            // replaces Rows on this same instance.
            Rows = Rows.Distinct(new ArrayComparer<object>());
            return this;
        }

        public override TableContext GroupBy(IList<ColumnExpression> expressions, GlobalExecuteContext globalContext)
        {
            var context = CreateDataContext(globalContext);
            // GroupByCore returns the nested groups along with the key column names. A column is
            // flagged as a group key when its name is among those keys: grouping [City, Sales] by
            // City flags City only.
            var (nestedGroups, keys) = CompilerCore.GroupByCore(Rows, context, expressions);
            var newColumns = Columns.Select(c => new GroupTableColumn
            {
                ColumnName = c.ColumnName,
                DataType = c.DataType,
                OwnerTableIdentifier = c.OwnerTableIdentifier,
                IsGroupKey = keys.Contains(c.ColumnName)
            }).ToArray();
            return new BasicGroupTable(TableIdentifier, newColumns, nestedGroups);
        }

        public override TableContext Join(TableContext secondTable, JoinType joinType, IExpression joinConstraint, GlobalExecuteContext globalExecuteContext)
        {
            // Only a constraint whose operator is "=" is accepted, such as a.id = b.id; a
            // constraint like a.id < b.id throws.
            if (!(joinConstraint is OperationExpression {Operator: "="} op))
                throw new GcException(GcErrorCode.SqlExecute_UnsupportedJoinConstraints);
            if (secondTable is BasicTable appended)
            {
                // These three delegates tell the generic JoinCore how to nest the columns and rows
                // of two flat tables and how to wrap the result in a CompositeTable.
                Func<ColumnInfo[], ColumnInfo[], ColumnInfo[][]> constructNestedColumnFunc = (leftColumnArray, rightColumnArray) => new ColumnInfo[][] { leftColumnArray, rightColumnArray };
                Func<object?[], object?[], object?[][]> constructNestedRowFunc = (leftObjectArrayRow, rightObjectArrayRow) => new object?[][] { leftObjectArrayRow, rightObjectArrayRow };
                Func<string, ColumnInfo[][], IEnumerable<object?[][]>, CompositeTable> constructCompositeTable = (tableName, nestedColumns, nestedRows) => new CompositeTable(tableName, nestedColumns, nestedRows);

                return CompilerCore.JoinCore(this, appended, joinType, joinConstraint, constructNestedColumnFunc,
                    constructNestedRowFunc, constructCompositeTable, globalExecuteContext);
            }

            // Only a BasicTable can be joined on the right; any other context type throws, and the
            // error names it.
            throw new GcException(GcErrorCode.SqlExecute_IncompatibleTableContext).AddInfo("TableContextType", secondTable.GetType().Name).AddInfo("ClauseType", "JOIN");
        }

        public override TableContext Limit(int offset, int limit, GlobalExecuteContext globalExecuteContext)
        {
            // The offset and limit are applied by LimitCore, and the result replaces Rows on this
            // instance.
            Rows = CompilerCore.LimitCore(Rows, offset, limit);
            return this;
        }

        public override TableContext OrderBy(IList<OrderbyColumn> orderByColumns, GlobalExecuteContext globalExecuteContext)
        {
            var context = CreateDataContext(globalExecuteContext);
            // The ordering expressions are compiled against a fresh data context, so they can
            // refer to this table's columns by name.
            Rows = CompilerCore.OrderByCore(Rows, context, orderByColumns);
            return this;
        }

        public override TableContext Select(IList<ColumnExpression> columnExpressions, GlobalExecuteContext globalExecuteContext)
        {
            // Only a lone "*" skips compilation; it returns this instance with its name and
            // columns unchanged.
            if (columnExpressions.Count == 1 && columnExpressions[0].ColumnName == "*")
                return this;
            // Asterisk entries are expanded into concrete column expressions, so each compiled
            // function maps to exactly one output column.
            var expandedCommonAsterisk = CompilerHelper.ExpandCommonAsterisk(Columns, columnExpressions);

            var rowContext = CreateDataContext(globalExecuteContext);
            var compiledFuncs = expandedCommonAsterisk
                .Select(colExp =>
                {
                    var execContext = new ExecuteContext<object?[]>(rowContext, colExp);
                    return execContext.MakeFunc();
                })
                .ToList();
            // Any function that outputs multiple values is rejected before the result shape is
            // chosen.
            if (compiledFuncs.Any(f => f.FunctionOutputType == CompiledFunctionOutputType.MultipleValues))
                throw new GcException(GcErrorCode.SqlExecute_MultipleValuesMixWithSingleValue);

            // There are three shapes. With mixWithSingleValue, DataScope functions run over all of
            // Rows and constants run once, giving exactly one row. With singleValueOnly, every
            // function runs once with null and the result is repeated for each input row.
            // Otherwise every function runs on each row.
            var (mixWithSingleValue, singleValueOnly) = CompilerHelper.CheckSelectReturnInfo(compiledFuncs);
            // A fresh random-suffixed name gives the result columns a new owner table, distinct
            // from this table's.
            var newTableName = "NewTable_" + ExpressionCompilationHelper.MakeShortGuid();
            if (mixWithSingleValue)
            {
                var onlyRow = compiledFuncs.Select(f =>
                {
                    return f.FunctionInputType switch
                    {
                        CompiledFunctionInputType.DataScope => f.Function(Rows),
                        CompiledFunctionInputType.Constant => f.Function(null),
                        _ => throw new GcException(GcErrorCode.SqlExecute_UnexpectedCompiledFunctionInputType).AddInfo("ExpectedTypes", "DataScope,Constant")
                    };
                }).ToArray();
                var newColumns = CreateSelectedColumnInfo(expandedCommonAsterisk, compiledFuncs, newTableName);
                var newRows = new[]{onlyRow};
                return new BasicTable(newTableName, newColumns, newRows);
            }
            else
            {
                if (singleValueOnly)
                {
                    var onlyRow = compiledFuncs.Select(f => f.Function(null)).ToArray();
                    var newColumns = CreateSelectedColumnInfo(expandedCommonAsterisk, compiledFuncs, newTableName);
                    // The same onlyRow array is shared by every output row, and the output has as
                    // many rows as the input. Three input rows with SELECT 1 give three rows, each
                    // [1].
                    var newRows = Rows.Select(r => onlyRow);
                    return new BasicTable(newTableName, newColumns, newRows);
                }
                else
                {
                    var rowFunctions = compiledFuncs.Select(f => f.Function).ToList();
                    // The per-row functions are merged into one selector that builds each output
                    // row as an array, in column order.
                    var rowFunc = rowFunctions.MakeFuncsToArraySelector<object?>();
                    var newColumns = CreateSelectedColumnInfo(expandedCommonAsterisk, compiledFuncs, newTableName);
                    var newRows = Rows.Select(row => rowFunc(row));
                    return new BasicTable(newTableName, newColumns, newRows);
                }
            }
        }

        private ColumnInfo[] CreateSelectedColumnInfo(IList<ColumnExpression> columnExpression, List<CompiledFunc> compiledFuncs, string newTableName)
        {
            // The name is the alias, or the column name if there is no alias, and the type comes
            // from the compiled function at the same index. This relies on compiledFuncs having
            // been built one-to-one from the same expression list.
            var newColumns = columnExpression.Select((colExp, i) => new ColumnInfo
            {
                ColumnName = colExp.Alias ?? colExp.ColumnName,
                DataType = compiledFuncs[i].ResultValueType,
                OwnerTableIdentifier = newTableName
            }).ToArray();
            return newColumns;
        }

        public override TableContext Union(TableContext secondTable, CompoundType compoundType, GlobalExecuteContext globalExecuteContext)
        {
            switch (secondTable)
            {
                case BasicTable appended:
                    // The flag passed to UnionCore is true only for UnionAll.
                    return CompilerCore.UnionCore<BasicTable, object[], ColumnInfo, BasicTable, object[], ColumnInfo>(this, appended, compoundType == CompoundType.UnionAll);
                case CompositeTable appendedNested:
                    // A CompositeTable is also accepted as the second table, with nested rows and
                    // column groups as its type arguments.
                    return CompilerCore.UnionCore<BasicTable, object[], ColumnInfo, CompositeTable, object[][], ColumnInfo[]>(this, appendedNested, compoundType == CompoundType.UnionAll);
                default:
                    throw new GcException(GcErrorCode.SqlExecute_IncompatibleTableContext).AddInfo("TableContextType", secondTable.GetType().Name).AddInfo("ClauseType", "UNION");
            }
        }

        public override TableContext Where(IExpression expression, GlobalExecuteContext globalExecuteContext)
        {
            var context = CreateDataContext(globalExecuteContext);
            // The predicate is compiled against a fresh data context, and the filtered sequence
            // replaces Rows on this instance.
            Rows = CompilerCore.WhereCore(Rows, context, expression);
            return this;
        }
    }
}
