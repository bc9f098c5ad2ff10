/*
 * Holds a joined intermediate table whose rows are arrays of row arrays, one inner array per
 * source table, so cell k of group i is read as row[i][k]. Columns mirrors that shape, with one
 * ColumnInfo group per owner table. CreateDataContext turns the groups into a lookup from (table,
 * column) to (group, cell), and the filtering, sorting, grouping, projecting and function-apply
 * steps compile their expressions against it. Join and the apply methods append one more group to
 * both rows and columns and return a new CompositeTable. Where, OrderBy and Limit replace Rows and
 * return the same instance, while Select flattens the result into a BasicTable.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    /// <summary>
    /// Acts as a table whose row type is object[][] and whose column type is ColumnInfo[]: each row
    /// and each column set is split into one group per source table.
    /// </summary>
    internal sealed class CompositeTable : TableContext, IBaseTable<object[][], ColumnInfo[]>
    {
        /// <summary>
        /// Index i of this array describes index i of every row, so a group's length must equal the
        /// length of the matching inner row array.
        /// </summary>
        public ColumnInfo[][] Columns { get; }

        /// <summary>
        /// The private setter lets Where, OrderBy and Limit wrap the sequence again in place;
        /// nothing is enumerated here.
        /// </summary>
        public IEnumerable<object[][]> Rows { get; private set; }

        /// <summary>
        /// Stores the arguments as given, without copying or checking that the row shapes match the
        /// column groups.
        /// </summary>
        public CompositeTable(string tableName, ColumnInfo[][] columnGroups, IEnumerable<object[][]> rows)
        {
            TableIdentifier = tableName;
            Columns = columnGroups;
            Rows = rows;
        }

        public ExecuteDataContext<object[][]> CreateDataContext(GlobalExecuteContext globalContext)
        {
            // Outer key is the owner table identifier and inner key is the column name, both
            // case-insensitive; the value keeps the column plus its group index (RowNumber) and
            // its position inside the group (CellNumber).
            Dictionary<string, Dictionary<string, (ColumnInfo Column, int RowNumber, int CellNumber)>> columns = new Dictionary<string, Dictionary<string, (ColumnInfo Column, int RowNumber, int CellNumber)>>(StringComparer.InvariantCultureIgnoreCase);
            int i = 0;
            // The empty-string entry serves column references with no table qualifier and ends up
            // holding only names that occur in exactly one group.
            columns.Add(String.Empty, new Dictionary<string, (ColumnInfo Column, int RowNumber, int CellNumber)>(StringComparer.InvariantCultureIgnoreCase));
            List<string> emptyTableDuplicatedList = new List<string>();
            foreach (ColumnInfo[] colGroup in Columns)
            {
                // A group must come from a single owner table, so more than one distinct owner
                // throws; an empty group makes First below throw InvalidOperationException.
                var targetTableNames = colGroup.Select((g) => g.OwnerTableIdentifier).Distinct();
                if (targetTableNames.Count() > 1)
                {
                    throw new GcException(GcErrorCode.DATA_SOURCE_UNKNOWN_ERROR);
                }
                string targetTableName = targetTableNames.First();
                // Two groups with the same owner share one inner dictionary, so any column name
                // they have in common makes Add below throw.
                if (!columns.TryGetValue(targetTableName, out Dictionary<string, (ColumnInfo Column, int RowNumber, int CellNumber)> targetTable))
                {
                    targetTable = new Dictionary<string, (ColumnInfo Column, int RowNumber, int CellNumber)>(StringComparer.InvariantCultureIgnoreCase);
                    columns[targetTableName] = targetTable;
                }
                int k = 0;
                foreach (ColumnInfo col in colGroup)
                {
                    // For groups [[A.id, A.name], [B.id]] this yields A.id → (0,0), A.name →
                    // (0,1), B.id → (1,0).
                    var columnInfoTuple = (col, i, k++);
                    targetTable.Add(col.ColumnName, columnInfoTuple);
                    // Names seen in an earlier group are only noted here and removed after the
                    // loop; with A.id and B.id, an unqualified "id" becomes unresolvable, while
                    // "name" still resolves to (0,1).
                    if (columns[String.Empty].ContainsKey(col.ColumnName))
                    {
                        emptyTableDuplicatedList.Add(col.ColumnName);
                    }
                    else
                    {
                        columns[String.Empty].Add(col.ColumnName, columnInfoTuple);
                    }                    
                }
                // i advances once per group, so RowNumber matches the outer index of each row.
                i++;
            }
            // remove duplications
            emptyTableDuplicatedList.ForEach((v) => { columns[String.Empty].Remove(v); });

            // The lambdas capture the dictionary built above, so the context reflects Columns as
            // they were when it was created.
            return new ExecuteDataContext<object[][]>()
            {
                FuncGetColumnInfo = (ColumnIdentity colId) =>
                {
                    // A reference whose owner identifier is the empty string resolves against the
                    // unqualified entries kept above.
                    if (!columns.TryGetValue(colId.OwnerTableIdentifier, out var colInfo) ||
                    !colInfo.TryGetValue(colId.ColumnName, out var c))
                    {
                        // The error lists every column as owner.column so the caller can see which
                        // names were available.
                        throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_COLUMNNAME_NOTFOUND)
                            .AddInfo("TargetTableName", colId.OwnerTableIdentifier)
                            .AddInfo("TargetColumnName", colId.ColumnName)
                            .AddInfo("AvailableColumns", string.Join(",", GetFlattenColumns().Select((c) => $"{c.OwnerTableIdentifier}.{c.ColumnName}")));
                    }
                    // Item1 is the ColumnInfo part of the stored tuple.
                    return c.Item1;
                },
                FuncGetParamValueAndType = (p) => globalContext.ParameterContext.FuncGetParamValueAndType(p),
                MakeFuncGetRowCell = (col) =>
                {
                    if (columns.TryGetValue(col.OwnerTableIdentifier, out var colInfo) &&
                        colInfo.TryGetValue(col.ColumnName, out var c))
                    {
                        // The group and cell positions are resolved once when the accessor is
                        // made, and each row is then read with two direct index operations.
                        return (row) => row[c.RowNumber][c.CellNumber];
                    }
                    throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_COLUMNNAME_NOTFOUND)
                            .AddInfo("TargetTableName", col.OwnerTableIdentifier)
                            .AddInfo("TargetColumnName", col.ColumnName)
                            .AddInfo("AvailableColumns", string.Join(",", GetFlattenColumns().Select((c) => $"{c.OwnerTableIdentifier}.{c.ColumnName}")));
                }
            };
        }

        /// <summary>
        /// Builds one row with the same shape as Columns, filled with DBNull; groups of lengths 2
        /// and 1 give [[DBNull, DBNull], [DBNull]].
        /// </summary>
        public object[][] CreateDefaultEmptyRow()
        {
            object[][] result = new object[Columns.Length][];
            for (int i = 0; i < Columns.Length; i++)
            {
                result[i] = Enumerable.Repeat(DBNull.Value, Columns[i].Length).ToArray();
            }
            return result;
        }

        /// <summary>
        /// Concatenates the groups in order, so flat index order follows group order and then cell
        /// order.
        /// </summary>
        public ColumnInfo[] GetFlattenColumns()
        {
            return Columns.SelectMany((g) => g).ToArray();
        }

        /// <summary>
        /// Keys come from the first column of each group; two groups with the same owner make
        /// ToDictionary throw, and an empty group makes First throw.
        /// </summary>
        public Dictionary<string, IEnumerable<string>> GetTableColumnIdenties()
        {
            return Columns.ToDictionary(
                (g) => g.First().OwnerTableIdentifier,
                (g) => g.Select((ci) => ci.ColumnName),
                StringComparer.InvariantCultureIgnoreCase
            );
        }

        /// <summary>
        /// Applies a BasicTable to every row of this table and returns a new composite with the
        /// applied table's columns and rows appended as one more group.
        /// </summary>
        internal override TableContext ApplyTable(TableContext secondTable, JoinType joinType, GlobalExecuteContext globalExecuteContext)
        {
            // The applied table's identifier must not already own any column here, compared
            // case-insensitively, or lookups by table name would collide.
            if (Columns.Any((g) => g.Any((c) => c.OwnerTableIdentifier.Equals(secondTable.TableIdentifier, StringComparison.OrdinalIgnoreCase))))
            {
                throw new GcException(GcErrorCode.DATA_SOURCE_DUPLICATE_TABLE_IDENTIFIER);
            }

            // Only a BasicTable can be applied here, because its flat rows and columns can be
            // appended as a single group.
            if (!(secondTable is BasicTable appliedTable))
            {
                throw new GcException(GcErrorCode.DATA_SOURCE_UNSUPPORTED_USAGE)
                    .AddInfo("TableContextType", secondTable.GetType().Name)
                    .AddInfo("ClauseType", "APPLY");
            }

            // With this table "A", CrossApply and applied table "B", the result is named
            // "A_CrossApplyB".
            var composedIdentifier = $"{TableIdentifier}_{joinType}{appliedTable.TableIdentifier}";

            // The combiner takes a nested array and a single array and returns a nested array; the
            // same kind of combiner is used for columns below, so row groups and column groups
            // stay aligned.
            var addGroupFunc = CompilerHelper.MakeExpandArrayFunc_CompositeAddSingle<object>();

            IEnumerable<object[][]> rows;
            switch (joinType)
            {
                case JoinType.CrossApply:
                    // The right-side selector ignores the left row, so every left row is paired
                    // with the same applied rows.
                    rows = CompilerCore.CrossApplyCore<object[][], object[][], object[]>(
                        Rows,
                        (_) => appliedTable.Rows,
                        addGroupFunc);
                    break;

                case JoinType.OuterApply:
                    // The all-DBNull row shaped like the applied table is handed to OuterApplyCore
                    // as the right-side row to use when no applied rows are produced.
                    rows = CompilerCore.OuterApplyCore<object[][], object[][], object[]>(
                        Rows,
                        (_) => appliedTable.Rows,
                        addGroupFunc,
                        appliedTable.CreateDefaultEmptyRow());
                    break;
                default:
                    throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_UNSUPPORTED_JOIN_TYPE);
            }

            // The columns are combined the same way as the rows, so the new group sits at the same
            // outer index as the appended row cells.
            var columns = CompilerHelper
                .MakeExpandArrayFunc_CompositeAddSingle<ColumnInfo>()
                .Invoke(Columns, appliedTable.Columns);
            return new CompositeTable(composedIdentifier, columns, rows);
        }

        /// <summary>
        /// Applies a table-valued function per row of this table; its arguments may refer to this
        /// table's columns, and the rows it returns become a new group named by the alias.
        /// </summary>
        internal override TableContext ApplyTableValuedFunction(TableValuedFunctionQuery tableValuedFunctionQuery, string secondTableAlias, JoinType joinType, GlobalExecuteContext globalExecuteContext)
        {
            // The alias must not already own a column here, compared case-insensitively.
            if (Columns.Any((g) => g.Any((c) => c.OwnerTableIdentifier.Equals(secondTableAlias, StringComparison.OrdinalIgnoreCase))))
            {
                throw new GcException(GcErrorCode.DATA_SOURCE_DUPLICATE_TABLE_IDENTIFIER);
            }
            var tableValuedFunctionExp = tableValuedFunctionQuery;
            // determin the function definition
            var funcDefs = TableValuedFunctions.GetFunctionDefs(tableValuedFunctionExp.FunctionExpression.FunctionName);

            // Arguments are compiled against this table's context so that they can read cells of
            // the current left row.
            var dataContext = this.CreateDataContext(globalExecuteContext);
            var compiledSubFuncs = tableValuedFunctionExp.FunctionExpression.SubExpressions?.Select((exp) => new ExecuteContext<object[][]>(dataContext, exp).MakeFunc()).ToList();
            // A call with no arguments gets an empty list, so signature matching and binding still
            // receive a list.
            compiledSubFuncs = compiledSubFuncs ?? new List<CompiledFunc>();
            //match the function to available definition
            var funcDef = ExpressionCompilationHelper.MatchSignature(tableValuedFunctionExp.FunctionExpression.FunctionName, compiledSubFuncs, funcDefs) as TableValuedFunctionDef;

            // A function that requires an explicit schema needs a WITH column list, and one for
            // which a schema does not apply must not have one; either mismatch throws with the
            // function name.
            if (funcDef.ExplicitSchemaRequirement == ExplicitSchemaRequirement.One && tableValuedFunctionExp.WithColumnDefs.Any() == false)
            {
                throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_TVF_EXPLICI_TSCHEMA_REQUIRED)
                    .AddInfo("FunctionName", tableValuedFunctionExp.FunctionExpression.FunctionName);
            }
            if (funcDef.ExplicitSchemaRequirement == ExplicitSchemaRequirement.NotApplicable && tableValuedFunctionExp.WithColumnDefs.Any() == true)
            {
                throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_TVF_NOT_SCHEMABOUND)
                    .AddInfo("FunctionName", tableValuedFunctionExp.FunctionExpression.FunctionName);
            }

            var determinedColumns = tableValuedFunctionExp.DeterminReturnedColumns();
            //bind the parameters
            var boundParams = ExpressionCompilationHelper.BindParameters(funcDef.Parameters, compiledSubFuncs, true);
            // Gathers the WITH definitions, the raw argument expressions, the bound parameters and
            // the compiled arguments for the function implementation.
            var compiledParamContext = new TableValuedFunctionCompiledParameterContext(tableValuedFunctionExp.WithColumnDefs, tableValuedFunctionExp.FunctionExpression.SubExpressions?.ToList(), boundParams, compiledSubFuncs);
            //build collection result compiled func
            var collectionFunc = funcDef.Implement(compiledParamContext);
            // The DataRow input type means the built function is evaluated with one left row at a
            // time.
            var boundCompiledFunc = ExpressionCompilationHelper.BuildResultFunc(funcDef, collectionFunc, compiledSubFuncs, CompiledFunctionInputType.DataRow);

            var newTableAlias = secondTableAlias;
            // With this table "A", OuterApply and alias "f", the result is named "A_OuterApply_f".
            var newTableId = $"{TableIdentifier}_{joinType}_{newTableAlias}";
            // Sets the owner of each returned column to the alias in place, so later references
            // such as f.col resolve through CreateDataContext.
            foreach (var col in determinedColumns)
            {
                col.OwnerTableIdentifier = newTableAlias;
            }
            var newColumns = CompilerHelper
                .MakeExpandArrayFunc_CompositeAddSingle<ColumnInfo>()
                .Invoke(Columns, determinedColumns);

            IEnumerable<object[][]> resultRows = null;
            // A DBNull row with one cell per returned column is used by the outer apply.
            var nullArray = Enumerable.Repeat<object>(DBNull.Value, determinedColumns.Length).ToArray();
            var addGroupFunc = CompilerHelper.MakeExpandArrayFunc_CompositeAddSingle<object>();
            switch (joinType)
            {
                case JoinType.CrossApply:
                    resultRows = CompilerCore.CrossApplyCore<object[][], object[][], object[]>(
                        Rows,
                        (left) => boundCompiledFunc.Function(left) as IEnumerable<object[]>,
                        addGroupFunc
                    );
                    break;

                case JoinType.OuterApply:
                    resultRows = CompilerCore.OuterApplyCore<object[][], object[][], object[]>(
                        Rows,
                        (left) => boundCompiledFunc.Function(left) as IEnumerable<object[]>,
                        addGroupFunc,
                        nullArray
                    );
                    break;
                default:
                    break;
            }

            return new CompositeTable(newTableId, newColumns, resultRows);
        }

        /// <summary>
        /// Groups the rows by the given expressions and returns a CompositeGroupTable with the same
        /// identifier and the same column-group layout.
        /// </summary>
        public override TableContext GroupBy(IList<ColumnExpression> expressions, GlobalExecuteContext globalContext)
        {
            var dataContext = this.CreateDataContext(globalContext);
            var groupingResult = CompilerCore.GroupByCore<object[][]>(Rows, dataContext, expressions);
            var groups = groupingResult.groups;
            var keys = groupingResult.keys;
            // A column is marked as a group key when its name appears in the grouping keys; the
            // owner table is not compared.
            var colGroups = Columns.Select((colGroup) => colGroup.Select((c) => new GroupTableColumn()
            {
                ColumnName = c.ColumnName,
                DataType = c.DataType,
                OwnerTableIdentifier = c.OwnerTableIdentifier,
                IsGroupKey = keys.Contains(c.ColumnName)
            }).ToArray()).ToArray();

            return new CompositeGroupTable(TableIdentifier, colGroups, groups);
        }

        /// <summary>
        /// Joins a BasicTable onto this table with an equality constraint and returns a
        /// CompositeTable whose rows gain the right row as a new group.
        /// </summary>
        public override TableContext Join(TableContext secondTable, JoinType joinType, IExpression joinConstraint, GlobalExecuteContext globalExecuteContext)
        {
            // Only an OperationExpression whose operator is exactly "=" is accepted; any other
            // constraint throws before the second table is examined.
            if (!(joinConstraint is OperationExpression opExp) || opExp.Operator != "=")
            {
                throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_UNSUPPORTED_JOIN_CONSTRAINT);
            }

            if (secondTable is BasicTable basicTable)
            {
                var columnArrayExpandFunc = CompilerHelper.MakeExpandArrayFunc_CompositeAddSingle<ColumnInfo>();
                // These wrappers give the combiners the explicit delegate types that JoinCore
                // expects for columns and rows.
                Func<ColumnInfo[][], ColumnInfo[], ColumnInfo[][]> nestedColumnAddGroup =
                    (ColumnInfo[][] nestedLeftColumnArray, ColumnInfo[] rightColumnArray) =>
                    {
                        return columnArrayExpandFunc.Invoke(nestedLeftColumnArray, rightColumnArray);
                    };

                var rowArrayExpandFunc = CompilerHelper.MakeExpandArrayFunc_CompositeAddSingle<object>();
                Func<object[][], object[], object[][]> nestedRowsAddGroup =
                    (object[][] leftNestedObjectArrayRow, object[] rightObjectArrayRow) =>
                    {
                        return rowArrayExpandFunc.Invoke(leftNestedObjectArrayRow, rightObjectArrayRow);
                    };

                // The type arguments describe the left table (composite), the right table (basic)
                // and the result (composite), and the lambda lets JoinCore build the result table.
                var newTable = CompilerCore.JoinCore
                    <
                        CompositeTable, object[][], ColumnInfo[],
                        BasicTable, object[], ColumnInfo,
                        CompositeTable, object[][], ColumnInfo[]
                    >(
                        this, basicTable, joinType, joinConstraint, nestedColumnAddGroup, nestedRowsAddGroup,
                        (string tableName, ColumnInfo[][] nestedColumns, IEnumerable<object[][]> nestedRows) =>
                        {
                            return new CompositeTable(tableName, nestedColumns, nestedRows);
                        },
                        globalExecuteContext
                    );
                return newTable;
            }

            throw new GcException(GcErrorCode.DATA_SOURCE_UNSUPPORTED_USAGE)
                .AddInfo("TableContextType", secondTable.GetType().Name)
                .AddInfo("ClauseType", "JOIN");
        }

        /// <summary>
        /// Wraps Rows with the offset and limit and returns this same instance.
        /// </summary>
        public override TableContext Limit(int offset, int limit, GlobalExecuteContext globalExecuteContext)
        {
            this.Rows = CompilerCore.LimitCore(Rows, offset, limit);
            return this;
        }

        /// <summary>
        /// The context is built from the current Columns, and OrderByCore sorts the current Rows
        /// before they are replaced.
        /// </summary>
        public override TableContext OrderBy(IList<OrderbyColumn> orderByColumns, GlobalExecuteContext globalExecuteContext)
        {
            var dataContext = this.CreateDataContext(globalExecuteContext);
            this.Rows = CompilerCore.OrderByCore(Rows, dataContext, orderByColumns);
            return this;
        }

        /// <summary>
        /// Projects the selected expressions into a new BasicTable with flat rows and a new
        /// randomly named table identifier.
        /// </summary>
        public override TableContext Select(IList<ColumnExpression> columnExpressions, GlobalExecuteContext globalExecuteContext)
        {
            // extend * clause to each column
            var colExps = CompilerHelper.ExpandCommonAsterisk(this.Columns.SelectMany((g) => g).ToArray(), columnExpressions);

            var tableIdentifier = $"NewTable_{ExpressionCompilationHelper.MakeShortGuid()}";
            var dataContext = this.CreateDataContext(globalExecuteContext);
            var compiledFuncs = colExps.Select((colExp) => new ExecuteContext<object[][]>(dataContext, colExp).MakeFunc()).ToList();

            // An expression that yields several values per row cannot fill one cell, so it throws
            // a syntax error.
            if (compiledFuncs.Any((f) => f.FunctionOutputType == CompiledFunctionOutputType.MultipleValues))
            {
                throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_SYNTAX_ERROR);
            }
            // The check reports whether the select list is aggregated or made only of constants,
            // and this picks one of the three branches below.
            var (IsAggreagated, Constness) = CompilerHelper.CheckSelectReturnInfo(compiledFuncs);

            // all aggregated
            if (IsAggreagated)
            {
                // In the aggregated branch, DataScope functions receive the whole row sequence and
                // constants receive null, producing exactly one result row; any other input type
                // throws.
                var newRow = compiledFuncs.Select((f) =>
                {
                    if (f.FunctionInputType == CompiledFunctionInputType.DataScope)
                    {
                        return f.Function(this.Rows);
                    }
                    else if (f.FunctionInputType == CompiledFunctionInputType.Constant)
                    {
                        return f.Function(null);
                    }
                    throw new GcException(GcErrorCode.DATA_SOURCE_SQLSERVER_UNEXPECTED_INPUT_TYPE)
                        .AddInfo("ExpectedTypes", "DataScope,Constant");
                }).ToArray();
                ColumnInfo[] info = CreateSelectedColumnInfo(colExps, compiledFuncs, tableIdentifier);

                object[][] rows = new object[][]
                {
                    newRow
                };
                return new BasicTable(tableIdentifier, info, rows);
            }
            // all const
            else if (Constness)
            {
                // In the constant branch, each value is computed once and the same array is
                // yielded for every source row, so the row count is kept.
                var onlyRow = compiledFuncs.Select((f) => f.Function(null)).ToArray();
                ColumnInfo[] info = CreateSelectedColumnInfo(colExps, compiledFuncs, tableIdentifier);
                var rows = this.Rows.Select((r) => onlyRow);
                return new BasicTable(tableIdentifier, info, rows);
            }
            // normal
            else
            {
                // In the normal branch, every function runs per row, and the selector builds one
                // flat object array for each nested row.
                var funcs = compiledFuncs.Select((f) => f.Function).ToList();
                var rowFunc = TupleArrayUtility.MakeFuncsToArraySelector(funcs);
                var rows = Rows.Select((row) => rowFunc(row));
                ColumnInfo[] info = CreateSelectedColumnInfo(colExps, compiledFuncs, tableIdentifier);
                return new BasicTable(tableIdentifier, info, rows);
            }
        }

        /// <summary>
        /// Pairs each expression with the compiled function at the same index, so both lists must
        /// have the same order and length; the name is the alias when present, otherwise the column
        /// name.
        /// </summary>
        private ColumnInfo[] CreateSelectedColumnInfo(IList<ColumnExpression> columnExpression, List<CompiledFunc> compiledFuncs, string newTableName)
        {
            return columnExpression.Select((colExp, i) => new ColumnInfo
            {
                ColumnName = colExp.Alias ?? colExp.ColumnName,
                DataType = compiledFuncs[i].ResultValueType,
                OwnerTableIdentifier = newTableName
            }).ToArray();
        }

        /// <summary>
        /// Unions with a BasicTable or another CompositeTable, passing true for UNION ALL; any
        /// other table type throws.
        /// </summary>
        public override TableContext Union(TableContext secondTable, CompoundType compoundType, GlobalExecuteContext globalExecuteContext)
        {

            if (secondTable is BasicTable basicTable)
            {
                var result = CompilerCore.UnionCore<CompositeTable, object[][], ColumnInfo[], BasicTable, object[], ColumnInfo>(this, basicTable, compoundType == CompoundType.UnionAll);
                return result;
            }

            if (secondTable is CompositeTable nestedCompositeTable)
            {
                var result = CompilerCore.UnionCore<CompositeTable, object[][], ColumnInfo[], CompositeTable, object[][], ColumnInfo[]>(this, nestedCompositeTable, compoundType == CompoundType.UnionAll);
                return result;
            }

            throw new GcException(GcErrorCode.DATA_SOURCE_UNSUPPORTED_USAGE)
                .AddInfo("TableContextType", secondTable.GetType().Name)
                .AddInfo("ClauseType", "UNION");
        }

        /// <summary>
        /// Compiles the predicate against the current columns, wraps Rows with the filter and
        /// returns this same instance.
        /// </summary>
        public override TableContext Where(IExpression expression, GlobalExecuteContext globalExecuteContext)
        {
            var dataContext = this.CreateDataContext(globalExecuteContext);
            this.Rows = CompilerCore.WhereCore(Rows, dataContext, expression);
            return this;
        }
    }
}
