/*
 * Splits a join condition into pieces a join can apply separately. Optimize walks nested binary
 * ANDs down to leaf conditions. The two operands of each leaf are compiled through ExecuteContext
 * with a resolver that uses hr to place every column on the left or right side. From the compiled
 * input types, a leaf is filed as a row-independent comparison, a constant compared with one side,
 * or an equality between a left and a right expression. If any leaf fits none of these, Optimize
 * returns null, so the condition has to be kept whole.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal class JoinConstraintOptimizer
    {
        /// <summary>
        /// Maps each table identifier to its column names; both keys and names are compared
        /// case-insensitively after the constructor copies them.
        /// </summary>
        Dictionary<string, HashSet<string>> _leftTableColumns;
        Dictionary<string, HashSet<string>> _rightTableColumns;

        /// <summary>
        /// Called by the compile-time resolver once hr has placed a column on that side, to get its
        /// real ColumnInfo.
        /// </summary>
        private Func<ColumnIdentity, ColumnInfo> _leftGetColumnFunc;
        private Func<ColumnIdentity, ColumnInfo> _rightGetColumnFunc;

        /// <summary>
        /// Constant-versus-column comparisons are filed only for inner joins; for other joins they
        /// reach return false and make Optimize fail.
        /// </summary>
        private bool _isInnerJoin;

        public JoinConstraintOptimizer(
            Dictionary<string, IEnumerable<string>> leftTableColumns,
            Dictionary<string, IEnumerable<string>> rightTableColumns,
            Func<ColumnIdentity,ColumnInfo> leftGetColumnFunc,
            Func<ColumnIdentity,ColumnInfo> rightGetColumnFunc,
            bool isInnerJoin)
        {
            _leftGetColumnFunc = leftGetColumnFunc;
            _rightGetColumnFunc = rightGetColumnFunc;
            _isInnerJoin = isInnerJoin;
            // Copying into case-insensitive sets lets T1.Id match t1.id; two keys that differ only
            // in case make ToDictionary throw.
            _leftTableColumns = leftTableColumns.ToDictionary(p => p.Key, p => new HashSet<string>(p.Value, StringComparer.InvariantCultureIgnoreCase),StringComparer.InvariantCultureIgnoreCase);
            _rightTableColumns = rightTableColumns.ToDictionary(p => p.Key, p => new HashSet<string>(p.Value, StringComparer.InvariantCultureIgnoreCase), StringComparer.InvariantCultureIgnoreCase);
        }


        public class JoinConstraintOptimizationResult
        {
            public List<IExpression> PureConstantExpressions = new List<IExpression>();
            public List<IExpression> LeftTable_HalfConstantExpressions = new List<IExpression>();
            public List<IExpression> RightTable_HalfConstantExpressions = new List<IExpression>();

            /// <summary>
            /// Each pair is stored as (left-side operand, right-side operand), whatever order the
            /// condition wrote them in.
            /// </summary>
            public List<(IExpression expr1,IExpression expr2)> EquationExpressions = new List<(IExpression expr1, IExpression expr2)>();

        }

        public JoinConstraintOptimizationResult Optimize(IExpression expression)
        {
            var result = new JoinConstraintOptimizationResult();
            
            // Any unclassifiable conjunct discards the whole result rather than returning a
            // partial split.
            if (!ParseLogicalExpression(expression, result))
                return null;

            return result;
        }

        bool ParseLogicalExpression(IExpression expression, JoinConstraintOptimizationResult result)
        {
            if (expression is OperationExpression op)
            {
                // Only a binary with the exact operator "AND" is descended; OR and every other
                // operator is treated as one leaf.
                if (op.OperationType == OperationType.Binary && op.Operator == "AND")
                {
                    var left = op.SubExpressions[0];
                    var right = op.SubExpressions[1];
                    // The first failing conjunct stops the walk; entries already added are dropped
                    // along with the result by Optimize.
                    if (!ParseLogicalExpression(left, result)) return false;
                    if (!ParseLogicalExpression(right, result)) return false;
                    return true;
                }

            }
            return ParseBooleanExpression(expression, result);
        }


        bool ParseBooleanExpression(IExpression expression, JoinConstraintOptimizationResult result)
        {
            static bool IsComparerOperator(string op)
            {

                return op == "=" || op == "==" ||
                       op == "!=" || op == "<>" ||
                       op == "LIKE" || op == "NOT LIKE" ||
                       op == "IN" || op == "NOT IN" ||
                       op == ">" || op == ">=" ||
                       op == "<" || op == "<=";
            }

            // Only "=" forms an equi-join pair; "==" is accepted as a comparison but not as an
            // equation.
            static bool IsEQOperator(string op) => op == "=";

            if (expression is OperationExpression opExpr && opExpr.OperationType == OperationType.Binary)
            {
                var oprator = opExpr.Operator;
                var oprand1 = opExpr.SubExpressions[0];
                var oprand2 = opExpr.SubExpressions[1];
                // The context only resolves columns; parameter values and row cells are left null,
                // since the compiled functions here are inspected, not run.
                var executeDataContext = new ExecuteDataContext<object>
                {                    
                    FuncGetColumnInfo = (ci) =>
                    {
                        // Wraps the column with type object so hr can test which side owns it
                        // before asking that side for the real ColumnInfo.
                        var UnresolvedColumn = new ColumnInfo
                        {
                            DataType = typeof(object),
                            ColumnName = ci.ColumnName,
                            OwnerTableIdentifier = ci.OwnerTableIdentifier
                        };

                        var referedColumns = new HashSet<ColumnInfo> { UnresolvedColumn };
                        // Left is tried first, so a name found once on each side resolves to the
                        // left; a name found nowhere, or in several tables of each side, throws.
                        if (hr(referedColumns, _leftTableColumns))
                        {
                            return _leftGetColumnFunc(ci);
                        }
                        if (hr(referedColumns, _rightTableColumns))
                        {
                            return _rightGetColumnFunc(ci);
                        }
                        throw new GcException(GcErrorCode.SQL_EXEC_COLUMN_NAME_AMBIGUOUS);
                    },
                    FuncGetParamValueAndType = null,
                    MakeFuncGetRowCell = null
                };
                // Both operands are compiled separately with the same context; their input types
                // decide the bucket below.
                var ctx = new ExecuteContext<object>(executeDataContext, oprand1);
                var f1 = ctx.MakeFunc();
                ctx = new ExecuteContext<object>(executeDataContext, oprand2);
                var f2 = ctx.MakeFunc();

                // Neither operand reads a row, e.g. 1 = 1, so the comparison can be evaluated
                // once.
                if (f1.FunctionInputType == CompiledFunctionInputType.Constant &&
                        f2.FunctionInputType == CompiledFunctionInputType.Constant &&
                        IsComparerOperator(oprator))
                {
                    result.PureConstantExpressions.Add(expression);
                    return true;
                }

                else if (f1.FunctionInputType == CompiledFunctionInputType.Constant &&
                        f2.FunctionInputType == CompiledFunctionInputType.DataRow &&
                        IsComparerOperator(oprator))
                {
                    if (_isInnerJoin)
                    {
                        // A row-dependent operand with no referred columns is filed to the right
                        // side here and to the left in the mirrored branch.
                        if (!f2.ReferredColumns.Any())
                        {
                            result.RightTable_HalfConstantExpressions.Add(expression);
                            return true;
                        }
                        else
                        {
                            // For an inner join, 'x' = L.a goes left and 5 < R.b goes right; 'x' =
                            // L.a + R.b matches neither side and falls through to false.
                            if (hr(f2.ReferredColumns, _leftTableColumns))
                            {
                                result.LeftTable_HalfConstantExpressions.Add(expression);
                                return true;
                            }
                            else if (hr(f2.ReferredColumns, _rightTableColumns))
                            {
                                result.RightTable_HalfConstantExpressions.Add(expression);
                                return true;
                            }                            
                        }
                    }                    
                }
                else if (f1.FunctionInputType == CompiledFunctionInputType.DataRow &&
                        f2.FunctionInputType == CompiledFunctionInputType.Constant &&
                        IsComparerOperator(oprator))
                {
                    if (_isInnerJoin)
                    {
                        if(!f1.ReferredColumns.Any())
                        {
                            result.LeftTable_HalfConstantExpressions.Add(expression);
                            return true;
                        }
                        else
                        {
                            if (hr(f1.ReferredColumns, _leftTableColumns))
                            {
                                result.LeftTable_HalfConstantExpressions.Add(expression);
                                return true;
                            }
                            else if (hr(f1.ReferredColumns, _rightTableColumns))
                            {
                                result.RightTable_HalfConstantExpressions.Add(expression);
                                return true;
                            }                            
                        }
                    }
                }
                else if (f1.FunctionInputType == CompiledFunctionInputType.DataRow &&
                         f2.FunctionInputType == CompiledFunctionInputType.DataRow &&
                         IsEQOperator(oprator))
                {
                    // L.id = R.id is stored as (L.id, R.id), and R.id = L.id is also stored as
                    // (L.id, R.id) after the swap below.
                    if (hr(f1.ReferredColumns, _leftTableColumns) && 
                        hr(f2.ReferredColumns, _rightTableColumns))
                    {
                        result.EquationExpressions.Add((oprand1, oprand2));
                        return true;
                    }
                    else if (hr(f1.ReferredColumns, _rightTableColumns) && 
                             hr(f2.ReferredColumns, _leftTableColumns))
                    {
                        result.EquationExpressions.Add((oprand2, oprand1));
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Returns true only when every referred column resolves to exactly one table of the given
        /// map and all of them resolve to the same table. A qualified column is looked up only in
        /// its owner table; an unqualified one is looked up across all tables. With T1{a,b} and
        /// T2{a}, an unqualified a gives two matches and fails, while T2.a gives one. An empty set
        /// leaves no table IDs and returns false.
        /// </summary>
        internal static bool hr(
            HashSet<ColumnInfo> referredColumns,
            Dictionary<string, HashSet<string>> tableColumns)
        {
            var tableIDs = new List<string>();

            foreach (var rc in referredColumns)
            {
                var filteredTableColumns = string.IsNullOrEmpty(rc.OwnerTableIdentifier) ?
                                              tableColumns.Where(tc => tc.Value.Contains(rc.ColumnName)).Select(tc => tc.Key).ToList() :
                                              tableColumns.Where(tc => tc.Key.Equals(rc.OwnerTableIdentifier, StringComparison.InvariantCultureIgnoreCase) && tc.Value.Contains(rc.ColumnName)).Select(tc => tc.Key).ToList()
                                              ;
                if (filteredTableColumns.Count != 1)
                    return false;
                tableIDs.Add(filteredTableColumns.First());
            }


            // Columns from two tables of the same side, e.g. T1.a + T2.b, also fail.
            if (tableIDs.Distinct().Count() == 1)
                return true;
            return false;
        }

    }
}
