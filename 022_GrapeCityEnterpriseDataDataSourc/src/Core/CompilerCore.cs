/*
 * Runs the in-memory relational operators of a SQL executor over enumerable row sequences: cross
 * and outer apply, group by, having, join, limit, order by, union and where. Most operators
 * compile an expression with ExecuteContext.MakeFunc and then branch on the compiled function's
 * input type (constant, single row, or whole group scope) and output type, throwing a GcException
 * for combinations the operator cannot evaluate. Joins first ask JoinConstraintOptimizer to split
 * the constraint into constant, one-sided and equality parts, and fall back to evaluating the
 * whole constraint over pairs of key tuples when it returns no result. Results are mostly deferred
 * LINQ sequences, so the compiled functions run only when the caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    /// <summary>
    /// Holds no fields, so its methods share no state and can be called in any order.
    /// </summary>
    internal static class CompilerCore
    {
        /// <summary>
        /// Pairs each left row with every row that funcGetRightRows returns for it, like SQL CROSS
        /// APPLY. A left row whose right sequence is null or empty contributes nothing. For
        /// example, left rows A and B with A giving [1, 2] and B giving null yield (A,1) and (A,2).
        /// As an iterator it does no work until enumerated, and funcGetRightRows is called once per
        /// left row on each enumeration.
        /// </summary>
        public static IEnumerable<TResultRow> CrossApplyCore<TResultRow, TLeftRow, TRightRow>(IEnumerable<TLeftRow> leftRows, 
            Func<TLeftRow, IEnumerable<TRightRow>> funcGetRightRows, Func<TLeftRow, TRightRow, TResultRow> rowCombinator)
        {
            foreach (var leftRow in leftRows)
            {
                IEnumerable<TRightRow> rightRows = funcGetRightRows(leftRow);
                // A null right sequence is treated the same as an empty one rather than throwing.
                if (rightRows != null)
                {
                    foreach (var rightRow in rightRows)
                    {
                        yield return rowCombinator(leftRow, rightRow);
                    }
                }
            }
        }

        /// <summary>
        /// Works like CrossApplyCore but keeps every left row, like SQL OUTER APPLY. A left row
        /// with no right rows (null or empty) yields exactly one row combined with defaultRightRow.
        /// For example, A giving [] and B giving [x] yields (A, default) and (B, x).
        /// </summary>
        public static IEnumerable<TResultRow> OuterApplyCore<TResultRow, TLeftRow, TRightRow>(
            IEnumerable<TLeftRow> leftRows, Func<TLeftRow, IEnumerable<TRightRow>> funcGetRightRows,
            Func<TLeftRow, TRightRow, TResultRow> rowCombinator, TRightRow defaultRightRow)
        {
            foreach (var leftRow in leftRows)
            {
                // The flag is reset for each left row and set only inside the loop, so the default
                // row is emitted only when that row's right sequence produced nothing.
                var gotRightRows = false;
                IEnumerable<TRightRow> rightRows = funcGetRightRows(leftRow);
                if (rightRows != null)
                {
                    foreach (var rightRow in rightRows)
                    {
                        gotRightRows = true;
                        yield return rowCombinator(leftRow, rightRow);
                    }
                }

                if (!gotRightRows)
                {
                    yield return rowCombinator(leftRow, defaultRightRow);
                }
            }
        }


        /// <summary>
        /// Compiles every grouping expression against the row data context, then builds a single
        /// composite key per row from all of them. It returns the deferred grouping together with
        /// the column names that the key expressions refer to. The name set uses a case-insensitive
        /// comparer, so a column named in several expressions, or written in different case,
        /// appears once.
        /// </summary>
        public static (IEnumerable<IGrouping<object, TRow>> groups, HashSet<string> keys) GroupByCore<TRow>(IEnumerable<TRow> rows, ExecuteDataContext<TRow> dataContext, IList<ColumnExpression> expressions)
        {
            List<CompiledFunc> functions =
                expressions.Select(exp => new ExecuteContext<TRow>(dataContext, exp).MakeFunc()).ToList();
            // Aggregates are checked first, so an expression that is both aggregating and
            // multi-valued reports the aggregate error.
            if (functions.Any(f => f.FunctionInputType == CompiledFunctionInputType.DataScope))
            {
                throw new GcException(GcErrorCode.CompilerException_GroupbyWithAggregateingFunction);
            }
            else if (functions.Any(f => f.FunctionOutputType == CompiledFunctionOutputType.MultipleValues))
            {
                throw new GcException(GcErrorCode.CompilerException_GroupbyWithMultipleReturningFunction); 
            }

            // Each compiled function is wrapped as a Func<TRow, object>, and the tuple selector
            // combines their results into one key object, so GroupBy separates rows by the whole
            // combined key using its default equality.
            var keySelector = TupleArrayUtility.MakeFuncsToTupleSelector(functions.Select(func => (Func<TRow, object>)(r => func.Function(r))).ToList());
            var referredColumns = new HashSet<string>(functions.SelectMany(f => f.ReferredColumns.Select(rc => rc.ColumnName)), System.StringComparer.InvariantCultureIgnoreCase);

            // GroupBy is deferred: no keys are computed until the caller enumerates the groups.
            return (rows.GroupBy(keySelector), referredColumns);
        }

        /// <summary>
        /// Filters groups with a compiled HAVING predicate. The branch taken depends on the
        /// function's input type: per-row functions, group-scope (aggregate) functions, and
        /// constants are each evaluated differently. Multi-valued predicates are rejected up front.
        /// </summary>
        public static IEnumerable<IGrouping<object, TRow>> HavingCore<TRow>(IEnumerable<IGrouping<object, TRow>> rows, ExecuteDataContext<TRow> dataContext, IExpression expression) where TRow : class
        {
            var compiledFunc = new ExecuteContext<TRow>(dataContext, expression).MakeFunc();
            if (compiledFunc.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
            {
                throw new GcException(GcErrorCode.CompilerException_HavingWithMultipleReturningFunction);
            }

            // For a per-row predicate, a group passes when at least one of its rows makes the
            // predicate true after conversion through GCTypes' bool converter. For example, rows
            // giving false, true keep the group. An empty group can never pass, because Any on an
            // empty sequence is false.
            if (compiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
            {
                var make_sure_bool = GCTypes.GetConverter<bool>();
                return rows.Where(grp => grp.Any(row => (bool) make_sure_bool(compiledFunc.Function(row))));
            }
            else if (compiledFunc.FunctionInputType == CompiledFunctionInputType.DataScope)
            {
                // For an aggregate predicate, the whole group is passed in as the input, and the
                // result is cast straight to bool with no converter.
                return rows.Where(grp => (bool) compiledFunc.Function(grp));
            }
            else
            {
                // Only the constant branch checks the result type, because here the value decides
                // the fate of every group at once.
                if (compiledFunc.ResultValueType != typeof(bool))
                {
                    throw new GcException(GcErrorCode.CompilerException_HavingWithInvalidExpression);
                }

                // The constant is evaluated immediately with a null input, unlike the other
                // branches, which run lazily. True keeps all groups; false returns an empty
                // sequence.
                var filtered = ((bool) (compiledFunc.Function(null)));
                return filtered ? rows : System.Linq.Enumerable.Empty<IGrouping<object, TRow>>();
            }
        }

        /// <summary>
        /// Dispatches an equality-keyed join to the matching TableJoinHelper.WithEqualCondition
        /// method. Left and LeftOuter share one path. Outer joins receive the empty row of the side
        /// that may be missing as padding for unmatched rows, and the full join receives both. Only
        /// Inner, Left, LeftOuter, Right and FullOuter are handled; any other value throws
        /// CompilerException_UnknownJoinType with the join type attached.
        /// </summary>
        public static IEnumerable<TResult> JoinWithEqualCondition<TLeftRow, TRightRow, TKey, TResult>(
            IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows, JoinType joinType,
            Func<TLeftRow, TKey> leftKeySelector, Func<TRightRow, TKey> rightKeySelector,
            Func<TLeftRow, TRightRow, TResult> resultSelector,
            TLeftRow emptyLeftTableRow, TRightRow emptyRightTableRow)
        {
            IEnumerable<TResult> finalJoinedRows;
            switch (joinType)
            {
                case JoinType.Inner:
                    finalJoinedRows = TableJoinHelper.WithEqualCondition.InnerJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector);
                    break;
                case JoinType.Left:
                case JoinType.LeftOuter:
                    finalJoinedRows = TableJoinHelper.WithEqualCondition.LeftJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector, emptyRightTableRow);
                    break;
                case JoinType.Right:
                    finalJoinedRows = TableJoinHelper.WithEqualCondition.RightJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector, emptyLeftTableRow);
                    break;
                case JoinType.FullOuter:
                    finalJoinedRows = TableJoinHelper.WithEqualCondition.FullJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector, emptyLeftTableRow, emptyRightTableRow);
                    break;
                default:
                    throw new GcException(GcErrorCode.CompilerException_UnknownJoinType).AddInfo("JoinType", joinType);
            }

            return finalJoinedRows;
        }

        /// <summary>
        /// Same dispatch as JoinWithEqualCondition, but keyValueComparer decides whether a left key
        /// and a right key match. This lets the two keys have different types. The unoptimized join
        /// path uses it with tuples of the referenced column values as keys.
        /// </summary>
        public static IEnumerable<TResult> JoinWithOtherCondition<TLeftRow, TRightRow, TLeftKey, TRightKey, TResult>(
            IEnumerable<TLeftRow> leftTableRows, IEnumerable<TRightRow> rightTableRows, JoinType joinType,
            Func<TLeftRow, TLeftKey> leftKeySelector, Func<TRightRow, TRightKey> rightKeySelector,
            Func<TLeftRow, TRightRow, TResult> resultSelector,
            TLeftRow emptyLeftTableRow, TRightRow emptyRightTableRow, Func<TLeftKey, TRightKey, bool> keyValueComparer)
        {
            IEnumerable<TResult> finalJoinedRows;
            switch (joinType)
            {
                case JoinType.Inner:
                    finalJoinedRows = TableJoinHelper.WithOtherCondition.InnerJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector, keyValueComparer);
                    break;
                case JoinType.Left:
                case JoinType.LeftOuter:
                    finalJoinedRows = TableJoinHelper.WithOtherCondition.LeftJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector, keyValueComparer, emptyRightTableRow);
                    break;
                case JoinType.Right:
                    finalJoinedRows = TableJoinHelper.WithOtherCondition.RightJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector, keyValueComparer, emptyLeftTableRow);
                    break;
                case JoinType.FullOuter:
                    finalJoinedRows = TableJoinHelper.WithOtherCondition.FullJoin(leftTableRows, rightTableRows,
                        leftKeySelector, rightKeySelector, resultSelector, keyValueComparer, emptyLeftTableRow,
                        emptyRightTableRow);
                    break;
                default:
                    throw new GcException(GcErrorCode.CompilerException_UnknownJoinType).AddInfo("JoinType", joinType);
            }

            return finalJoinedRows;
        }

        /// <summary>
        /// Builds the result table of a join. The name joins both identifiers with "_JOIN_", so
        /// tables A and B give "A_JOIN_B", and columnCombinator merges the two column lists. If the
        /// optimizer returns a result, the join uses its decomposed constraint. Otherwise the whole
        /// constraint is compiled as a pairwise predicate. Either way the rows handed to
        /// resultTableConstructor are deferred.
        /// </summary>
        public static TResultTable JoinCore<TLeftTable, TLeftTableRow, TLeftTableColumn,
            TRightTable, TRightTableRow, TRightTableColumn, TResultTable, TResultTableRow, TResultTableColumn>(
            TLeftTable leftTableContext, TRightTable rightTableContext,
            JoinType joinType, IExpression joinConstraint,
            Func<TLeftTableColumn[], TRightTableColumn[], TResultTableColumn[]> columnCombinator,
            Func<TLeftTableRow, TRightTableRow, TResultTableRow> rowCombinator,
            Func<string, TResultTableColumn[], IEnumerable<TResultTableRow>, TResultTable> resultTableConstructor,
            GlobalExecuteContext globalExecuteContext)
            where TLeftTable : TableContext, IBaseTable<TLeftTableRow, TLeftTableColumn>
            where TRightTable : TableContext, IBaseTable<TRightTableRow, TRightTableColumn>
            where TResultTable : TableContext, IBaseTable<TResultTableRow, TResultTableColumn>
        {
            var newTableName = leftTableContext.TableIdentifier + "_JOIN_" + rightTableContext.TableIdentifier;
            var resultTableColumns = columnCombinator(leftTableContext.Columns, rightTableContext.Columns);
            var resultRowCombinator = rowCombinator;
            var leftTable = leftTableContext;
            var rightTable = rightTableContext;
            JoinConstraintOptimizer.JoinConstraintOptimizationResult optimizationResult = null;
            {
                // These data contexts only supply column lookups for the optimizer;
                // JoinCoreOptimized creates its own contexts later.
                var leftRowDataContext = leftTableContext.CreateDataContext(globalExecuteContext);
                var rightRowDataContext = rightTableContext.CreateDataContext(globalExecuteContext);

                var optimizer = new JoinConstraintOptimizer(
                    leftTableContext.GetTableColumnIdenties(), rightTableContext.GetTableColumnIdenties(),
                    leftRowDataContext.FuncGetColumnInfo, rightRowDataContext.FuncGetColumnInfo,
                    joinType == JoinType.Inner);
                // A null result means the constraint could not be decomposed, which sends control
                // to the unoptimized block below.
                optimizationResult = optimizer.Optimize(joinConstraint);
            }

            if (optimizationResult != null)
            {
                //---------------------------
                // Optimized Join Logic
                //---------------------------
                if (ReturningEmptyTable(optimizationResult, joinConstraint, globalExecuteContext))
                {
                    // When any pure constant part of the constraint is false, null or DBNull, the
                    // join returns a table with the full column list and no rows, without reading
                    // either side.
                    var emptyRows = System.Linq.Enumerable.Empty<TResultTableRow>();
                    return resultTableConstructor(newTableName, resultTableColumns, emptyRows);
                }

                foreach (var exp in optimizationResult.LeftTable_HalfConstantExpressions)
                {
                    leftTable = leftTable.Where(exp, globalExecuteContext) as TLeftTable;
                }

                foreach (var exp in optimizationResult.RightTable_HalfConstantExpressions)
                {
                    rightTable = rightTable.Where(exp, globalExecuteContext) as TRightTable;
                }

                // The optimizer result carries the equality pairs that become join keys inside
                // JoinCoreOptimized.
                var joinedRows = JoinCoreOptimized<TLeftTable, TLeftTableRow,
                    TLeftTableColumn, TRightTable, TRightTableRow, TRightTableColumn,
                    TResultTableRow>(leftTableContext, rightTableContext, joinType,
                    resultRowCombinator, optimizationResult, globalExecuteContext);
                return resultTableConstructor(newTableName, resultTableColumns, joinedRows);
            }

            //---------------------------
            // Un-Optimized Join Logic
            //---------------------------
            {
                // A throwaway table with an empty name and null rows is built only to get the
                // flattened ColumnInfo list of the combined columns. The unoptimized path uses
                // that list to resolve column references across both sides.
                var concatedColumns = resultTableConstructor("", resultTableColumns, null).GetFlattenColumns();

                var joinedRows = JoinCoreNotOptimized<TLeftTable, TLeftTableRow, TLeftTableColumn,
                    TRightTable, TRightTableRow, TRightTableColumn, TResultTableRow>(
                    leftTableContext, rightTableContext, joinType,
                    joinConstraint, resultRowCombinator, concatedColumns, globalExecuteContext);

                return resultTableConstructor(newTableName, resultTableColumns, joinedRows);
            }
        }

        /// <summary>
        /// Chooses join keys by the number of equality pairs from the optimizer. Item1 of each pair
        /// is compiled against the left row context and Item2 against the right. One pair gives
        /// single-value keys; several pairs give tuple keys; none gives the constant key 1 on both
        /// sides. The padding rows for outer joins come from CreateDefaultEmptyRow on each side.
        /// </summary>
        private static IEnumerable<TJoinResultRow> JoinCoreOptimized<TLeftTable, TLeftTableRow, TLeftTableColumn,
            TRightTable, TRightTableRow, TRightTableColumn, TJoinResultRow>(TLeftTable leftTableContext,
            TRightTable rightTableContext, JoinType joinType,
            Func<TLeftTableRow, TRightTableRow, TJoinResultRow> resultSelector,
            JoinConstraintOptimizer.JoinConstraintOptimizationResult optimizationResult,
            GlobalExecuteContext globalExecuteContext)
            where TLeftTable : TableContext, IBaseTable<TLeftTableRow, TLeftTableColumn>
            where TRightTable : TableContext, IBaseTable<TRightTableRow, TRightTableColumn>
        {
            IEnumerable<TJoinResultRow> finalJoinedRows;
            var leftTableRows = leftTableContext.Rows;
            var rightTableRows = rightTableContext.Rows;
            var leftDataContext = leftTableContext.CreateDataContext(globalExecuteContext);
            var rightDataContext = rightTableContext.CreateDataContext(globalExecuteContext);
            var leftEmptyRow = leftTableContext.CreateDefaultEmptyRow();
            var rightEmptyRow = rightTableContext.CreateDefaultEmptyRow();
            if (optimizationResult.EquationExpressions.Count == 1)
            {
                var compiledLeft =
                    new ExecuteContext<TLeftTableRow>(leftDataContext,
                        optimizationResult.EquationExpressions.First().Item1).MakeFunc();
                var compiledRight =
                    new ExecuteContext<TRightTableRow>(rightDataContext,
                        optimizationResult.EquationExpressions.First().Item2).MakeFunc();
                var leftType = compiledLeft.ResultValueType;
                var rightType = compiledRight.ResultValueType;
                // Both compiled functions and their result types go to BuildEquatableKeySelectors,
                // which returns the left and right key selectors that the equality join compares.
                var (keySelectorForLeftRow, keySelectorForRightRow) =
                    CompilerHelper.BuildEquatableKeySelectors<TLeftTableRow, TRightTableRow>(compiledLeft,
                        compiledRight, leftType, rightType);
                finalJoinedRows = JoinWithEqualCondition(leftTableRows, rightTableRows, joinType,
                    keySelectorForLeftRow, keySelectorForRightRow, resultSelector,
                    leftEmptyRow, rightEmptyRow);
            }
            else if (optimizationResult.EquationExpressions.Count > 1)
            {
                // The selector pairs stay in equation order, so the i-th left selector lines up
                // with the i-th right selector after the two ToList calls split them.
                var keySelectors = optimizationResult.EquationExpressions.Select(exp =>
                {
                    var compiledLeft =
                        new ExecuteContext<TLeftTableRow>(leftDataContext, exp.Item1).MakeFunc();
                    var compiledRight =
                        new ExecuteContext<TRightTableRow>(rightDataContext, exp.Item2).MakeFunc();
                    return CompilerHelper.BuildEquatableKeySelectors<TLeftTableRow, TRightTableRow>(
                        compiledLeft, compiledRight, compiledLeft.ResultValueType,
                        compiledRight.ResultValueType);
                });
                var leftSelectors = keySelectors.Select(s => s.Item1).ToList();
                var rightSelectors = keySelectors.Select(s => s.Item2).ToList();
                // For equations a.x = b.x and a.y = b.y, the left key is the tuple of (a.x, a.y)
                // and the right key is the tuple of (b.x, b.y), so a pair of rows must agree on
                // every component to match.
                var combinator = TupleArrayUtility.MakeFuncsToTupleSelector(leftSelectors);
                var combinator2 = TupleArrayUtility.MakeFuncsToTupleSelector(rightSelectors);
                finalJoinedRows = JoinWithEqualCondition(leftTableRows, rightTableRows, joinType,
                    combinator, combinator2, resultSelector,
                    leftEmptyRow, rightEmptyRow);
            }
            else
            {
                // With the constant key 1 on both sides, every left row matches every right row.
                // An inner join of 3 left rows and 4 right rows therefore yields 12 rows.
                var innerKeySelector = new System.Func<TLeftTableRow, int>(o => 1);
                var innerKeySelector2 = new System.Func<TRightTableRow, int>(o => 1);
                finalJoinedRows = JoinWithEqualCondition(leftTableRows, rightTableRows, joinType,
                    innerKeySelector, innerKeySelector2, resultSelector,
                    leftEmptyRow, rightEmptyRow);
            }

            return finalJoinedRows;
        }

        /// <summary>
        /// Evaluates an arbitrary join constraint pair by pair. The constraint is first validated
        /// against the combined columns: it must return bool and must not aggregate. A constant
        /// constraint yields either no rows or the full pairing. Any other constraint is recompiled
        /// into a predicate over a pair of key tuples that hold only the columns it references from
        /// each side.
        /// </summary>
        private static IEnumerable<TJoinResultRow> JoinCoreNotOptimized<TLeftTable, TLeftTableRow, TLeftTableColumn,
            TRightTable, TRightTableRow, TRightTableColumn, TJoinResultRow>(TLeftTable leftTableContext,
            TRightTable rightTableContext, JoinType joinType, IExpression joinConstraint,
            Func<TLeftTableRow, TRightTableRow, TJoinResultRow> resultSelector, ColumnInfo[] concatColumns,
            GlobalExecuteContext globalExecuteContext)
            where TLeftTable : TableContext, IBaseTable<TLeftTableRow, TLeftTableColumn>
            where TRightTable : TableContext, IBaseTable<TRightTableRow, TRightTableColumn>
        {
            var leftTableRows = leftTableContext.Rows;
            var rightTableRows = rightTableContext.Rows;
            var leftEmptyRow = leftTableContext.CreateDefaultEmptyRow();
            var rightEmptyRow = rightTableContext.CreateDefaultEmptyRow();

            // This compilation is used for checking and for its ReferredColumns list, which
            // decides the cells each side's key must carry.
            var checkedJoinConstraint = CompilerHelper.CompileForChecking(joinConstraint, concatColumns, globalExecuteContext);

            if (checkedJoinConstraint.ResultValueType != typeof(bool))
            {
                throw new GcException(GcErrorCode.CompilerException_JoinWithNonBooleanCondition);
            }

            if (checkedJoinConstraint.FunctionInputType == CompiledFunctionInputType.DataScope)
            {
                throw new GcException(GcErrorCode.CompilerException_JoinWithAggregatingCondition);
            }

            IEnumerable<TJoinResultRow> finalJoinedRows;
            if (checkedJoinConstraint.FunctionInputType == CompiledFunctionInputType.Constant)
            {
                // The constant is evaluated once with a null input and converted with
                // Convert.ChangeType. A false result returns no rows at once, for outer join types
                // as well.
                var condFilterPassed = (bool) System.Convert.ChangeType(checkedJoinConstraint.Function(null), typeof(bool));
                if (!condFilterPassed) return System.Linq.Enumerable.Empty<TJoinResultRow>();
                // Equal constant keys pair every left row with every right row once the constant
                // condition has passed.
                var constKeySelector = new System.Func<TLeftTableRow, int>(r => 1);
                var constKeySelector2 = new System.Func<TRightTableRow, int>(r => 1);
                finalJoinedRows = JoinWithEqualCondition(leftTableRows, rightTableRows, joinType,
                    constKeySelector, constKeySelector2, resultSelector, leftEmptyRow, rightEmptyRow);
            }
            else
            {
                //--------------------------------------
                // we have to deal with some pre-processing for generating the parameterized outer boolean predicate 
                // the pre-processing can decrease the number of parameters in the predicate to a minimal level
                // and the resulted predicate is semantically equivalent to the original predicate
                //--------------------------------------
                ExecuteDataContext<(object, object)> comparisonDataContext = new ExecuteDataContext<(object, object)>();

                // Decides whether a referenced column belongs to the side whose table names are
                // given. An unqualified column takes its owner from the one combined column with
                // the same name, compared case-insensitively. Single throws if no column or more
                // than one column has that name. A qualified column keeps its own owner.
                System.Func<System.Collections.Generic.List<string>, ColumnInfo, bool> inferReferredColumnOwner =
                    (matchNames, rc) =>
                    {
                        string inferedOwnerTableName;
                        if (string.IsNullOrEmpty(rc.OwnerTableIdentifier))
                        {
                            inferedOwnerTableName = concatColumns.Single(c =>
                                    c.ColumnName.Equals(rc.ColumnName, System.StringComparison.InvariantCultureIgnoreCase))
                                .OwnerTableIdentifier;
                        }
                        else
                        {
                            inferedOwnerTableName = rc.OwnerTableIdentifier;
                        }
                        return matchNames.Contains(inferedOwnerTableName, System.StringComparer.InvariantCultureIgnoreCase);
                    };
                var leftDataContext = leftTableContext.CreateDataContext(globalExecuteContext);
                // The keys of GetTableColumnIdenties are the table names that count as belonging
                // to the left side.
                var leftInnerTableNames = leftTableContext.GetTableColumnIdenties().Keys.ToList();
                var leftReferredColumns = checkedJoinConstraint.ReferredColumns
                    .Where(rc => inferReferredColumnOwner(leftInnerTableNames, rc)).ToList();
                // There is one cell getter per referenced left column, in the order of
                // leftReferredColumns. That order is the position index i recorded in columnDict
                // below.
                var leftFuncTupleComps = leftReferredColumns.Select(c => leftDataContext.MakeFuncGetRowCell(c)).ToList();

                var rightDataContext = rightTableContext.CreateDataContext(globalExecuteContext);
                var rightInnerTableNames = rightTableContext.GetTableColumnIdenties().Keys.ToList();
                var rightReferredColumns = checkedJoinConstraint.ReferredColumns
                    .Where(rc => inferReferredColumnOwner(rightInnerTableNames, rc)).ToList();
                var rightFuncTupleComps = rightReferredColumns.Select(c => rightDataContext.MakeFuncGetRowCell(c)).ToList();

                // The keys are tuples of the referenced cells. For a constraint a.x < b.y + b.z,
                // the left key holds (a.x) and the right key holds (b.y, b.z).
                var leftKeySelector = TupleArrayUtility.MakeFuncsToTupleSelector(leftFuncTupleComps);
                var rightKeySelector = TupleArrayUtility.MakeFuncsToTupleSelector(rightFuncTupleComps);

                //-------------------------------------
                // Build cache and construct data context to materialized the function in outer condition
                // the following code do aliased-values caching for searching the original columnInfo
                // and construct the level structure for dissembler
                //-------------------------------------
                var columnDict = new Dictionary<string, Dictionary<string, (ColumnInfo, int, int)>>(System.StringComparer.InvariantCultureIgnoreCase);
                // columnDict maps a column name, then an owner table, to (ColumnInfo, side,
                // position). Side is 0 for left and 1 for right; position is the index in that
                // side's key tuple. For example, left column a.x at index 0 is stored as
                // columnDict["x"]["a"] = (ci, 0, 0). Dictionary.Add throws if the same owner is
                // added twice under one name.
                for (var i = 0; i < leftReferredColumns.Count; i++)
                {
                    var ci = leftReferredColumns[i];
                    if (!columnDict.TryGetValue(ci.ColumnName, out var tupleDict))
                    {
                        tupleDict = new Dictionary<string, (ColumnInfo, int, int)>(System.StringComparer.InvariantCultureIgnoreCase);
                        columnDict.Add(ci.ColumnName, tupleDict);
                    }
                    tupleDict.Add(ci.OwnerTableIdentifier, (ci, 0, i));
                }
                for (var i = 0; i < rightReferredColumns.Count; i++)
                {
                    var ci = rightReferredColumns[i];
                    if (!columnDict.TryGetValue(ci.ColumnName, out var tupleDict))
                    {
                        tupleDict = new Dictionary<string, (ColumnInfo, int, int)>(System.StringComparer.InvariantCultureIgnoreCase);
                        columnDict.Add(ci.ColumnName, tupleDict);
                    }
                    tupleDict.Add(ci.OwnerTableIdentifier, (ci, 1, i));
                }

                // A name with a single owner also gets an empty-string entry, so an unqualified
                // reference such as x resolves to a.x. A name owned by both sides gets no such
                // entry, so an unqualified lookup of it fails with ColumnNotFound.
                foreach (var (_, aliasDict) in columnDict)
                {
                    if (aliasDict.Count == 1)
                    {
                        aliasDict.Add(string.Empty, aliasDict.First().Value);
                    }
                }

                // Resolves column references while the constraint is compiled against the key
                // pair. A null owner is looked up under the empty string. A miss throws
                // ColumnNotFound listing every owner.column pair that is available.
                comparisonDataContext.FuncGetColumnInfo = ci =>
                {
                    if (!columnDict.TryGetValue(ci.ColumnName, out var innerDict))
                    {
                        throw new GcException(GcErrorCode.CompilerException_ColumnNotFound).AddInfo("TargetTableName", ci.OwnerTableIdentifier).AddInfo("TargetColumnName", ci.ColumnName).AddInfo("AvailableColumns", string.Join(",", columnDict.SelectMany(p => p.Value).Select(v => v.Value.Item1.OwnerTableIdentifier + "." + v.Value.Item1.ColumnName + ")")));
                    }

                    if (!innerDict.TryGetValue(ci.OwnerTableIdentifier ?? string.Empty, out var column))
                    {
                        throw new GcException(GcErrorCode.CompilerException_ColumnNotFound).AddInfo("TargetTableName", ci.OwnerTableIdentifier).AddInfo("TargetColumnName", ci.ColumnName).AddInfo("AvailableColumns", string.Join(",", columnDict.SelectMany(p => p.Value).Select(v => v.Value.Item1.OwnerTableIdentifier + "." + v.Value.Item1.ColumnName + ")")));
                    }

                    return column.Item1;
                };

                // Parameter lookups are delegated to the global parameter context, so the
                // recompiled constraint sees the same query parameters.
                comparisonDataContext.FuncGetParamValueAndType = (p) => globalExecuteContext.ParameterContext.FuncGetParamValueAndType(p);

                // tupleDissemblers[side][i] reads column i of one side from a (leftKey, rightKey)
                // pair. The outer selector picks item 0 or 1 of the 2-tuple, and the inner
                // selector picks position i from that side's key tuple, whose size is that side's
                // referenced-column count. For a right column at index 1 of 2, it takes item 1 of
                // the pair, then item 1 of the right key.
                var tupleDissemblers = new[]
                {
                    leftReferredColumns.Select((col) =>
                    {
                        var outerDissembler = TupleArrayUtility.MakeItemSelector(2, 0);

                        var innerDissembler = TupleArrayUtility.MakeItemSelector(leftReferredColumns.Count,
                            columnDict[col.ColumnName][col.OwnerTableIdentifier].Item3);
                        return (System.Func<object, object>)((nestedTup) => innerDissembler(outerDissembler(nestedTup)));
                    }).ToArray(),
                    rightReferredColumns.Select((col) =>
                    {
                        var outerDissembler = TupleArrayUtility.MakeItemSelector(2, 1);
                        var innerDissembler = TupleArrayUtility.MakeItemSelector(rightReferredColumns.Count,
                            columnDict[col.ColumnName][col.OwnerTableIdentifier].Item3);
                        return (System.Func<object, object>)((nestedTup) => innerDissembler(outerDissembler(nestedTup)));
                    }).ToArray()
                };

                // Turns a column reference into its dissembler, using the side (Item2) and
                // position (Item3) cached in columnDict. The row it receives is the (leftKey,
                // rightKey) pair, not a table row.
                comparisonDataContext.MakeFuncGetRowCell = ci =>
                {
                    var cache = columnDict[ci.ColumnName][ci.OwnerTableIdentifier ?? string.Empty];
                    var funcDissembler = tupleDissemblers[cache.Item2][cache.Item3];
                    return row => funcDissembler(row);
                };

                // The original joinConstraint is compiled again, this time against the pair
                // context, so its column references read from the key tuples instead of full rows.
                var spCompiledFunc = new ExecuteContext<(object, object)>(comparisonDataContext, joinConstraint).MakeFunc();
                var makeSureBoolConverter = GCTypes.GetConverter<bool>();
                // The comparer packs each left and right key into a value tuple, runs the compiled
                // constraint on it, and converts the result through GCTypes' bool converter before
                // casting.
                finalJoinedRows = JoinWithOtherCondition(leftTableRows,
                    rightTableRows, joinType, leftKeySelector, rightKeySelector,
                    resultSelector, leftEmptyRow, rightEmptyRow,
                    (left, right) => (bool)(makeSureBoolConverter(spCompiledFunc.Function.Invoke((left, right)))));

            }

            return finalJoinedRows;
        }

        /// <summary>
        /// Evaluates the pure constant parts of the constraint in order. It returns true at the
        /// first one that is null, DBNull, or false after Convert.ChangeType to bool. For parts [1
        /// = 1, 1 = 0], it returns true at the second. With no parts, or all of them true, it
        /// returns false.
        /// </summary>
        private static bool ReturningEmptyTable(
            JoinConstraintOptimizer.JoinConstraintOptimizationResult optimizationResult, IExpression joinConstraint,
            GlobalExecuteContext globalExecuteContext)
        {
            if (optimizationResult.PureConstantExpressions.Any())
            {
                foreach (var exp in optimizationResult.PureConstantExpressions)
                {
                    var (value, _) = CompilerHelper.EvaluateConstantExpressions(exp, globalExecuteContext);
                    if (value == null || value == System.DBNull.Value ||
                        !(bool) System.Convert.ChangeType(value, typeof(bool)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies OFFSET and LIMIT after rejecting negative values for either. Skip and Take are
        /// deferred. Offset 2 with limit 3 over 10 rows yields the 3rd to 5th rows. Limit 0, or an
        /// offset past the end, yields an empty sequence.
        /// </summary>
        public static IEnumerable<TSourceRow> LimitCore<TSourceRow>(IEnumerable<TSourceRow> rows, int offset,
            int limit)
        {
            if (offset < 0)
            {
                throw new GcException(GcErrorCode.CompilerException_LimitOffsetCannotBeNegtive);
            }

            if (limit < 0)
            {
                throw new GcException(GcErrorCode.CompilerException_LimitValueCannotBeNegtive);
            }

            // With offset 0, Skip is left out; the rows produced are the same either way.
            if (offset != 0)
            {
                return rows.Skip(offset).Take(limit);
            }
            else
            {
                return rows.Take(limit);
            }
        }

        /// <summary>
        /// Sorts plain rows by the compiled ORDER BY expressions. Directions are upper-cased and
        /// aggregates are rejected. Only per-row keys take part in the sort, each using the GCTypes
        /// comparer for its result type. The first key uses OrderBy or OrderByDescending, and later
        /// keys chain with ThenBy or ThenByDescending, so earlier columns take precedence.
        /// </summary>
        public static IEnumerable<TSourceRow> OrderByCore<TSourceRow>(IEnumerable<TSourceRow> rows,
            ExecuteDataContext<TSourceRow> dataContext, IList<OrderbyColumn> orderByColumns)
        {
            List<(CompiledFunc Func, string Order)> orderbyFuncs = orderByColumns.Select(c =>
                (new ExecuteContext<TSourceRow>(dataContext, c.Column).MakeFunc(), c.Order.ToUpper())).ToList();

            if (orderbyFuncs.Any(f => f.Func.FunctionInputType == CompiledFunctionInputType.DataScope))
            {
                throw new GcException(GcErrorCode.CompilerException_OrderbyWithAggregateFunction);
            }

            // Constant-input keys are dropped because they give every row the same value. If every
            // key is constant, the rows come back unsorted.
            var rowFuncInfos = orderbyFuncs.Where(f => f.Func.FunctionInputType == CompiledFunctionInputType.DataRow)
                .ToList();

            // firstKey makes the first per-row key start a new ordering. The IOrderedEnumerable
            // casts on later keys hold because sorted was already produced by an OrderBy call by
            // then.
            var firstKey = true;
            IEnumerable<TSourceRow> sorted = rows;
            foreach (var info in rowFuncInfos)
            {
                var comparer = GCTypes.GetComparer(info.Func.ResultValueType);
                // The direction must be exactly ASC or DESC after ToUpper, so "asc" is accepted.
                // Anything else throws while the ordering is being built, before enumeration.
                if (info.Order == "ASC")
                {
                    // Each lambda captures that iteration's info, because foreach variables are
                    // scoped per iteration, so every key uses its own compiled function.
                    sorted = firstKey
                        ? sorted.OrderBy(row => info.Func.Function(row), comparer)
                        : ((IOrderedEnumerable<TSourceRow>) sorted).ThenBy(row => info.Func.Function(row), comparer);
                }
                else if (info.Order == "DESC")
                {
                    sorted = firstKey
                        ? sorted.OrderByDescending(row => info.Func.Function(row), comparer)
                        : ((IOrderedEnumerable<TSourceRow>) sorted).ThenByDescending(row => info.Func.Function(row), comparer);
                }
                else
                {
                    throw new GcException(GcErrorCode.CompilerException_InvalidOrderByDirection)
                        .AddInfo("Direction", info.Order);
                }

                if (firstKey)
                {
                    firstKey = false;
                }
            }

            return sorted;
        }

        /// <summary>
        /// Sorts groups rather than rows. It chooses an input for each key from the function's
        /// input type: per-row expressions get the group's first row, aggregates get the whole
        /// group, and constants get the value 1. No comparer is passed, so keys are compared with
        /// the default comparer for object. Unlike the row overload, aggregates are allowed here
        /// and constant keys stay in the chain.
        /// </summary>
        public static IEnumerable<IGrouping<object, TSourceRow>> OrderByCore<TSourceRow>(
            IEnumerable<IGrouping<object, TSourceRow>> rows, ExecuteDataContext<TSourceRow> dataContext,
            IList<OrderbyColumn> orderByColumns)
        {
            List<(CompiledFunc Func, string Order)> orderbyFuncs = orderByColumns.Select(c =>
                (new ExecuteContext<TSourceRow>(dataContext, c.Column).MakeFunc(), c.Order.ToUpper())).ToList();

            var firstKey = true;
            IEnumerable<IGrouping<object, TSourceRow>> sorted = rows;
            foreach (var info in orderbyFuncs)
            {
                System.Func<IGrouping<object, TSourceRow>, object> rowScopeShaper = null;
                switch (info.Func.FunctionInputType)
                {
                    case CompiledFunctionInputType.DataRow:
                        // A per-row expression sees only the group's first row, so a column that
                        // varies within the group sorts by whatever value that row holds.
                        rowScopeShaper = g => g.First();
                        break;
                    case CompiledFunctionInputType.DataScope:
                        rowScopeShaper = g => g;
                        break;
                    case CompiledFunctionInputType.Constant:
                        rowScopeShaper = g => 1;
                        break;
                    default:
                        throw new GcException(GcErrorCode.CompilerException_InvalidOrderbyFunctionInputType);
                }

                if (info.Order == "ASC")
                {
                    sorted = firstKey
                        ? sorted.OrderBy(g => info.Func.Function(rowScopeShaper(g)))
                        : ((IOrderedEnumerable<IGrouping<object, TSourceRow>>) sorted).ThenBy(g => info.Func.Function(rowScopeShaper(g)));
                }
                else if (info.Order == "DESC")
                {
                    sorted = firstKey
                        ? sorted.OrderByDescending(g => info.Func.Function(rowScopeShaper(g)))
                        : ((IOrderedEnumerable<IGrouping<object, TSourceRow>>) sorted).ThenByDescending(g => info.Func.Function(rowScopeShaper(g)));
                }
                else
                {
                    throw new GcException(GcErrorCode.CompilerException_InvalidOrderByDirection)
                        .AddInfo("Direction", info.Order);
                }

                if (firstKey)
                {
                    firstKey = false;
                }
            }

            return sorted;
        }

        /// <summary>
        /// Implements UNION and UNION ALL over flattened columns. After the column counts are
        /// checked, each column with differing types gets a converter on one side, and every row of
        /// both sides becomes a tuple of converted cells. The tuples are concatenated or
        /// de-duplicated, then repacked as object arrays in a BasicTable named left_Union_right.
        /// Column names come from the left table.
        /// </summary>
        public static TableContext UnionCore<TLeftTable, TLeftRow, TLeftColumn, TRightTable, TRightRow, TRightColumn>(
            TLeftTable leftTable, TRightTable rightTable,
            bool unionAll)
            where TLeftTable : TableContext, IBaseTable<TLeftRow, TLeftColumn>
            where TRightTable : TableContext, IBaseTable<TRightRow, TRightColumn>
        {
            string newTableName = leftTable.TableIdentifier + "_Union_" + rightTable.TableIdentifier;
            {
                var leftColumns = leftTable.GetFlattenColumns();
                var rightColumns = rightTable.GetFlattenColumns();
                if (leftColumns.Length != rightColumns.Length)
                {
                    throw new GcException(GcErrorCode.KCE_TABLE_CONTEXT_UNION_COLUMNS_COUNT_MISMATCH);
                }

                GetValueConvertersForUnion(leftColumns, rightColumns, out var leftConverters,
                    out var rightConverters);

                // Each merged column takes the left name, the new table as owner, and the left
                // converter's target type when one exists, otherwise the left column type.
                var mergedColumns = leftTable.GetFlattenColumns().Select((c, i) => new ColumnInfo()
                {
                    ColumnName = c.ColumnName, OwnerTableIdentifier = newTableName,
                    DataType = leftConverters.TryGetValue(i, out var converter) ? converter.Item2 : c.DataType
                }).ToArray();

                // A fresh GlobalExecuteContext is enough here, because these data contexts are
                // used only to read cell values.
                var globalExecuteContext = new GlobalExecuteContext();
                var leftDataRowContext = leftTable.CreateDataContext(globalExecuteContext);
                var rightDataRowContext = rightTable.CreateDataContext(globalExecuteContext);

                // Index i matches the key of leftConverters, so a converted column's getter is
                // wrapped and the others pass through unchanged.
                var leftProjectors = leftColumns.Select((c, i) =>
                {
                    var funcGetCell = leftDataRowContext.MakeFuncGetRowCell(c);
                    if (leftConverters.TryGetValue(i, out var convertInfo))
                    {
                        var convertFunc = convertInfo.Item1;
                        return row => convertFunc(funcGetCell(row));
                    }
                    else
                    {
                        return funcGetCell;
                    }
                }).ToList();
                var rightProjectors = rightColumns.Select((c, i) =>
                {
                    var funcGetCell = rightDataRowContext.MakeFuncGetRowCell(c);
                    if (rightConverters.TryGetValue(i, out var convertInfo))
                    {
                        var convertFunc = convertInfo.Item1;
                        return row => convertFunc(funcGetCell(row));
                    }
                    else
                    {
                        return funcGetCell;
                    }
                }).ToList();
                var leftProjector = TupleArrayUtility.MakeFuncsToTupleSelector<TLeftRow>(leftProjectors);
                var rightProjector = TupleArrayUtility.MakeFuncsToTupleSelector<TRightRow>(rightProjectors);


                var projectedLeftRows = leftTable.Rows.Select(leftProjector);
                var projectedRightRows = rightTable.Rows.Select(rightProjector);
                // Union removes duplicates using the default equality of the projected tuple
                // objects; Concat keeps every row. Both are deferred.
                var unioned = unionAll
                    ? projectedLeftRows.Concat(projectedRightRows)
                    : projectedLeftRows.Union(projectedRightRows);

                var itemCount = leftColumns.Length;
                // Builds one item selector per position 0 to n-1, so each unioned tuple becomes an
                // object[] of n values in column order.
                var arrayBoxer = TupleArrayUtility.MakeFuncsToArraySelector(Enumerable.Range(0, itemCount)
                    .Select(i => TupleArrayUtility.MakeItemSelector(itemCount, i)).ToList());
                var arrayRows = unioned.Select(arrayBoxer);
                var unionedTable = new BasicTable(newTableName, mergedColumns, arrayRows);
                return unionedTable;
            }
        }

        /// <summary>
        /// For each column position where the left and right types differ, asks
        /// DataTypeConverterMatrix which side to convert and to what type. It stores the converter
        /// under that index in that side's dictionary and throws Error_NoAvailableValueConverter
        /// when the chosen side has no converter. Equal types, and any other side result, add no
        /// entry. Both arrays are indexed by the left length, which the caller has checked against
        /// the right.
        /// </summary>
        private static void GetValueConvertersForUnion(ColumnInfo[] leftTableColumns, ColumnInfo[] rightTableColumns,
            out Dictionary<int, (System.Func<object, object>, System.Type)> leftConverters,
            out Dictionary<int, (System.Func<object, object>, System.Type)> rightConverters)
        {
            var columnCount = leftTableColumns.Length;
            var leftDataTypes = leftTableColumns.Select(c => c.DataType).ToList();
            var rightDataTypes = rightTableColumns.Select(c => c.DataType).ToList();

            leftConverters = new Dictionary<int, (System.Func<object, object>, System.Type)>();
            rightConverters = new Dictionary<int, (System.Func<object, object>, System.Type)>();

            for (var i = 0; i < columnCount; i++)
            {
                var leftDataType = leftDataTypes[i];
                var rightDataType = rightDataTypes[i];
                if (leftDataType != rightDataType)
                {
                    var (converterSide, targetType, getValueFunc) =
                        DataTypeConverterMatrix.GetCompatibleTypeConverter(leftDataType, rightDataType);
                    switch (converterSide)
                    {
                        case ConverterSide.LeftSide:
                            if (getValueFunc == null)
                            {
                                throw new GcException(GcErrorCode.Error_NoAvailableValueConverter)
                                    .AddInfo("OriginType", leftDataType.Name).AddInfo("TargetType", targetType.Name);
                            }

                            leftConverters.Add(i, (getValueFunc, targetType));
                            break;
                        case ConverterSide.RightSide:
                            if (getValueFunc == null)
                            {
                                throw new GcException(GcErrorCode.Error_NoAvailableValueConverter)
                                    .AddInfo("OriginType", rightDataType.Name).AddInfo("TargetType", targetType.Name);
                            }

                            rightConverters.Add(i, (getValueFunc, targetType));
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one array selector from the converter list and maps each object[] row through it
        /// lazily.
        /// </summary>
        private static IEnumerable<object[]> ConvertColumnValues(System.Collections.Generic.List<System.Func<object, object>> converters,
            IEnumerable<object[]> rows)
        {
            var convertRouter = TupleArrayUtility.MakeFuncsToArraySelector(converters);
            return rows.Select(convertRouter);
        }

        /// <summary>
        /// Applies a WHERE predicate whose result type must be bool. A constant predicate is
        /// evaluated once: a true bool keeps all rows, while DBNull or anything else yields none.
        /// Aggregate predicates are rejected. Any other predicate filters lazily per row.
        /// </summary>
        public static IEnumerable<TRow> WhereCore<TRow>(IEnumerable<TRow> rows, ExecuteDataContext<TRow> dataContext,
            IExpression expression)
        {
            var compiledFunc = new ExecuteContext<TRow>(dataContext, expression).MakeFunc();
            if (compiledFunc.ResultValueType != typeof(bool))
            {
                throw new GcException(GcErrorCode.CompilerException_WhereWithInvalidExpression);
            }

            if (compiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
            {
                object filtered=compiledFunc.Function(null);
                if (filtered!=System.DBNull.Value && filtered is bool && (bool)filtered)
                {
                    return rows;
                }
                else
                {
                    return System.Linq.Enumerable.Empty<TRow>();
                }
            }
            else if (compiledFunc.FunctionInputType == CompiledFunctionInputType.DataScope)
            {
                throw new GcException(GcErrorCode.CompilerException_WhereWithAggregatingCondition);
            }

            // DBNull, such as a comparison with NULL, counts as false, so the row is excluded; any
            // other value is cast to bool.
            return rows.Where(row => { object filtered=compiledFunc.Function(row);
                return filtered != System.DBNull.Value &&  ((bool) filtered); });
        }
    }
}
