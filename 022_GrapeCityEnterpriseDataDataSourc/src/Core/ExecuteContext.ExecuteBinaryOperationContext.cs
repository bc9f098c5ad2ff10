/*
 * Compiles a two-operand operation expression into a CompiledFunc that is evaluated once for
 * constants or once per row. MakeFunc compiles the left subexpression first and offers it to the
 * IS/NOT IS handler before the right side is compiled at all. It then compiles the right side and
 * tries IN/NOT IN, then AND/OR, and otherwise wraps a type-matched binary operator with NULL
 * propagation. Each path asks DataTypeConverterMatrix which operand, if any, must be converted to
 * a common type, and rejects pairs with no converter. Constant operands are evaluated at compile
 * time and captured in closures, so constant cases fold into fixed results or prebuilt hash sets.
 */
#pragma warning disable 1591
#pragma warning disable 1573

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Data.DataSource.Common.Abstraction;
using System.Numerics;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {
        private partial class ExecuteBinaryOperationContext : ExecuteContextBase<TSourceRow>
        {
            #region Implements
            /// <summary>
            /// Builds the compiled function for IN and NOT IN, choosing one of four shapes by
            /// whether each side is a constant or row data. It returns false with a null output for
            /// any other operator, and also when no input-type combination matches. In that case
            /// MakeFunc goes on to its generic path, which throws for a multi-valued right operand.
            /// </summary>
            private bool TryProcess_IN_NOTIN(string op, CompiledFunc leftCompiledFunc, CompiledFunc rightCompiledFunc, out CompiledFunc output)
            {
                // The out value must be assigned on every path, including the false return at the
                // end.
                output = null;
                if (op == "IN" || op == "NOT IN")
                {
                    // The left side of IN must be a single value, for example a column, not a
                    // list.
                    if (leftCompiledFunc.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
                    {
                        throw new GcException(GcErrorCode.ExpressionIsInvalidReason_ColumnInCompiled);
                    }

                    // The right side must produce a set of values. A plain scalar on the right is
                    // rejected rather than treated as a one-item list.
                    if (rightCompiledFunc.FunctionOutputType == CompiledFunctionOutputType.SingleValue)
                    {
                        throw new GcException(GcErrorCode.ExpressionIsInvalidReason_ColumnListInCompiled);
                    }
                    // NOT IN reuses the same membership test and negates it through this delegate,
                    // so every branch below computes the IN result first.
                    var oppositeFunc = op == "NOT IN" ? new Func<bool, bool>(b => !b) : new Func<bool, bool>(b => b);

                    // 注意传入的参数顺序
                    var (transformSide, typeAfterConverter, converter) =
                        DataTypeConverterMatrix.GetCompatibleTypeConverter(leftCompiledFunc.ResultValueType,
                            rightCompiledFunc.ResultValueType);
                    // A side that needs conversion must have a converter. Each check reports that
                    // side's own type as OriginType.
                    if (transformSide == ConverterSide.Left && converter == null)
                    {
                        throw new GcException(GcErrorCode.NotSupportedCast)
                            .AddInfo("OriginType", leftCompiledFunc.ResultValueType.Name)
                            .AddInfo("TargetType", typeAfterConverter.Name);
                    }

                    if (transformSide == ConverterSide.Right && converter == null)
                    {
                        throw new GcException(GcErrorCode.NotSupportedCast)
                            .AddInfo("OriginType", rightCompiledFunc.ResultValueType.Name)
                            .AddInfo("TargetType", typeAfterConverter.Name);
                    }

                    // 如果左侧为常量，右侧为常量，可以直接进行判断
                    if (leftCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant &&
                        rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                    {
                        // Both sides are constants, so they are evaluated once here with a null
                        // row, and the answer is fixed at compile time.
                        var leftValue = leftCompiledFunc.Function(null);
                        // The right constant is expected to be an object sequence; the cast fails
                        // at compile time if it is not.
                        var rightValues = (IEnumerable<object>)rightCompiledFunc.Function(null);
                        if (transformSide == ConverterSide.Left)
                        {
                            // Only the left value is converted in this branch. NULL values skip
                            // the converter and become DBNull.Value.
                            leftValue = leftValue == null || leftValue == DBNull.Value
                                ? DBNull.Value
                                : converter(leftValue);
                            // Right-side nulls are normalised to DBNull.Value so that a C# null
                            // and a database NULL land on the same hash set entry.
                            rightValues = rightValues.Select(x => x == null || x == DBNull.Value
                                ? DBNull.Value
                                : x);
                        }
                        else if (transformSide == ConverterSide.Right)
                        {
                            leftValue = leftValue == null || leftValue == DBNull.Value
                                ? DBNull.Value
                                : leftValue;
                            rightValues = rightValues.Select(x => x == null || x == DBNull.Value
                                ? DBNull.Value
                                : converter(x));
                        }
                        else
                        {
                            // With no conversion needed the left value is used as it is. Only the
                            // list is normalised here.
                            rightValues = rightValues.Select(x => x == null || x == DBNull.Value ? DBNull.Value : x);
                        }

                        // The hash set uses default object equality, so values must already share
                        // a runtime type to match. For example, an int 1 does not match a long 1,
                        // which is why conversion happens before this point.
                        var hash = new HashSet<object>(rightValues);
                        // Because NULLs are normalised on both sides, a NULL left value counts as
                        // a match when the list holds a NULL. NOT IN then yields false.
                        var result = oppositeFunc(hash.Contains(leftValue));
                        // The folded result is exposed as a constant with no referred columns, so
                        // enclosing expressions can fold it further.
                        output = new CompiledFunc
                        {
                            Function = anyObj => result,
                            FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                            ResultValueType = typeof(bool),
                            ReferredColumns = new HashSet<ColumnInfo>(),
                            FunctionInputType = CompiledFunctionInputType.Constant
                        };
                        return true;
                    }

                    // 左侧为常量，右侧为输入数据
                    if (leftCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant &&
                        rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                    {
                        // The constant left value is computed once. Only the right side is
                        // evaluated per row.
                        var leftValue = leftCompiledFunc.Function(null);
                        // 最终等式判等函数
                        Func<object, object> rowFunc;
                        if (transformSide == ConverterSide.Left)
                        {
                            leftValue = leftValue == null || leftValue == DBNull.Value
                                ? DBNull.Value
                                : converter(leftValue);
                            rowFunc = row =>
                            {
                                // In this branch only the constant left value is converted; the
                                // right-hand row value is compared as it is.
                                var rightValue = rightCompiledFunc.Function(row);
                                return oppositeFunc(FunctionHelper.Equal(leftValue, rightValue));
                            };
                        }
                        else if (transformSide == ConverterSide.Right)
                        {
                            // Only nulls are normalised here; the conversion is applied per row to
                            // the right-hand value instead.
                            leftValue = leftValue == null || leftValue == DBNull.Value
                                ? DBNull.Value
                                : leftValue;
                            rowFunc = row =>
                            {
                                // The converter receives the raw row value, including NULL,
                                // because no null check happens before it here.
                                var rightValue = converter(rightCompiledFunc.Function(row));
                                return oppositeFunc(FunctionHelper.Equal(leftValue, rightValue));
                            };
                        }
                        else
                        {
                            leftValue = leftValue == null || leftValue == DBNull.Value ? DBNull.Value : leftValue;

                            rowFunc = row =>
                            {
                                var rightValue = rightCompiledFunc.Function(row);
                                return oppositeFunc(FunctionHelper.Equal(leftValue, rightValue));
                            };
                        }

                        // The result depends only on the right side's row data, so only its
                        // referred columns are reported.
                        output = new CompiledFunc
                        {
                            Function = rowFunc,
                            FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                            ResultValueType = typeof(bool),
                            ReferredColumns = rightCompiledFunc.ReferredColumns,
                            FunctionInputType = CompiledFunctionInputType.DataRow
                        };

                        return true;
                    }

                    // 左侧为输入数据，右侧为常量
                    if ((leftCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow ||
                         leftCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant) &&
                        rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                    {
                        // The right list is constant, so it is read once and hashed, making each
                        // row's check a single lookup.
                        var rightValues = (IEnumerable<object>)rightCompiledFunc.Function(null);
                        Func<object, object> rowFunc;
                        // Because the constant/constant case returned earlier, the left side in
                        // this block is row data.
                        if (transformSide == ConverterSide.Right)
                        {
                            // Every list value, NULL included, is passed through the converter
                            // before hashing, so row values are looked up in the converted type.
                            var rightValuesHash = new HashSet<object>(rightValues.Select(x => converter(x)));
                            rowFunc = row =>
                            {
                                var leftValue = leftCompiledFunc.Function(row);
                                return oppositeFunc(rightValuesHash.Contains(leftValue));
                            };
                        }
                        else if (transformSide == ConverterSide.Left)
                        {
                            // When the left side is converted instead, the list is only
                            // null-normalised and keeps its own type.
                            rightValues = rightValues.Select(x => x == null || x == DBNull.Value
                                ? DBNull.Value
                                : x);
                            var rightValuesHash = new HashSet<object>(rightValues);
                            rowFunc = row =>
                            {
                                // The converter runs on every row's left value, so each lookup
                                // compares values of the common type.
                                var leftValue = converter(leftCompiledFunc.Function(row));
                                return oppositeFunc(rightValuesHash.Contains(leftValue));
                            };
                        }
                        else
                        {
                            // With no conversion, both sides are compared by default equality on
                            // their runtime values.
                            var rightValuesHash = new HashSet<object>(rightValues.Select(x => x == null || x == DBNull.Value ? DBNull.Value : x));
                            rowFunc = row =>
                            {
                                var leftValue = leftCompiledFunc.Function(row);
                                return oppositeFunc(rightValuesHash.Contains(leftValue));
                            };
                        }

                        // The input type and referred columns come from the left side, because the
                        // right list is fully folded into the closure.
                        output = new CompiledFunc
                        {
                            Function = rowFunc,
                            ResultValueType = typeof(bool),
                            FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                            FunctionInputType = leftCompiledFunc.FunctionInputType,
                            ReferredColumns = leftCompiledFunc.ReferredColumns
                        };

                        return true;
                    }

                    // 左右都是输入数据
                    if (leftCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow &&
                        rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                    {
                        // Both sides vary per row. The right side's per-row result is compared to
                        // the left with FunctionHelper.Equal, not with a hash set.
                        Func<object, object> func;
                        if (transformSide == ConverterSide.Left)
                        {
                            func = row =>
                            {
                                var leftValue = converter(leftCompiledFunc.Function(row));
                                var rightValue = rightCompiledFunc.Function(row);
                                return oppositeFunc(FunctionHelper.Equal(leftValue, rightValue));
                            };
                        }
                        else if (transformSide == ConverterSide.Right)
                        {
                            func = row =>
                            {
                                var leftValue = leftCompiledFunc.Function(row);
                                var rightValue = converter(rightCompiledFunc.Function(row));
                                return oppositeFunc(FunctionHelper.Equal(leftValue, rightValue));
                            };
                        }
                        else
                        {
                            func = row =>
                            {
                                var leftValue = leftCompiledFunc.Function(row);
                                var rightValue = rightCompiledFunc.Function(row);
                                return oppositeFunc(FunctionHelper.Equal(leftValue, rightValue));
                            };
                        }

                        // The result depends on both rows' columns, so their referred columns are
                        // merged into one set and duplicates collapse.
                        output = new CompiledFunc
                        {
                            Function = func,
                            ResultValueType = typeof(bool),
                            FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                            FunctionInputType = CompiledFunctionInputType.DataRow,
                            ReferredColumns = new HashSet<ColumnInfo>(leftCompiledFunc.ReferredColumns.Concat(
                                rightCompiledFunc.ReferredColumns))
                        };
                        return true;
                    }
                }

                // Not handled here. MakeFunc falls through to the logical and generic binary
                // paths.
                return false;
            }
            #endregion

            /// <summary>
            /// Compiles the operation by compiling each operand through a fresh ExecuteContext and
            /// then combining the two results. The order matters: IS/NOT IS is resolved with only
            /// the left operand, and IN/NOT IN runs before the multi-value check on the right,
            /// because IN is the only operator that accepts a list there.
            /// </summary>
            public override CompiledFunc MakeFunc()
            {
                // The expression is assumed to be an OperationExpression with at least two
                // subexpressions for every operator except the IS forms.
                var expression = this.Expression as OperationExpression;
                // The operator is upper-cased once, so "in", "In" and "IN" all reach the same
                // handler.
                var op = expression.Operator.ToUpper();

                // Each operand gets its own context sharing this DataContext, so nested
                // expressions compile recursively.
                var e1 = new ExecuteContext<TSourceRow>(this.DataContext, expression.SubExpressions[0]);
                var leftCompiledFunc = e1.MakeFunc();
                // No binary operator accepts a list as its left operand, IN included, so this
                // check runs before any handler.
                if (leftCompiledFunc.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
                {
                    throw new GcException(GcErrorCode.ExpressionIsInvalidReason_MultipleItemForOperation)
                        .AddInfo("Operation", op);
                }

                // IS/NOT IS is tried before the second subexpression is compiled, so that handler
                // never sees a right CompiledFunc.
                if (TryProcess_IS_NOTIS(op, leftCompiledFunc, out var isNotis))
                {
                    return isNotis;
                }

                var e2 = new ExecuteContext<TSourceRow>(this.DataContext, expression.SubExpressions[1]);
                var rightCompiledFunc = e2.MakeFunc();

                // IN/NOT IN gets the first chance at the right operand, since it is the only
                // operator that needs a multi-valued one.
                if (TryProcess_IN_NOTIN(op, leftCompiledFunc, rightCompiledFunc, out var inNotIn))
                {
                    return inNotIn;
                }

                // Past this point every remaining operator needs a single value on each side.
                if (rightCompiledFunc.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
                {
                    throw new GcException(GcErrorCode.ExpressionIsInvalidReason_MultipleItemForRightOperand)
                        .AddInfo("Operation", op);
                }

                var leftRowFunc = leftCompiledFunc.Function;
                var leftValueType = leftCompiledFunc.ResultValueType;
                var rightRowFunc = rightCompiledFunc.Function;
                var rightValueType = rightCompiledFunc.ResultValueType;

                // The combined input and output kinds are derived from both operands, for example
                // whether the result is constant or per-row.
                var (inputType, outputType) =
                    InferBinaryOperationResultFunctionInfo(
                        leftCompiledFunc.FunctionInputType,
                        leftCompiledFunc.FunctionOutputType,
                        rightCompiledFunc.FunctionInputType,
                        rightCompiledFunc.FunctionOutputType);

                // The converter is looked up for every remaining operator. Because the cast checks
                // below come before the logical branch, AND/OR operands also need a compatible
                // pair.
                var (transformSide, typeAfterConverter, converter) =
                    DataTypeConverterMatrix.GetCompatibleTypeConverter(leftValueType, rightValueType);
                if (transformSide == ConverterSide.Left && converter == null)
                {
                    throw new GcException(GcErrorCode.NotSupportedCast)
                        .AddInfo("OriginType", leftValueType.Name)
                        .AddInfo("TargetType", typeAfterConverter.Name);
                }

                if (transformSide == ConverterSide.Right && converter == null)
                {
                    throw new GcException(GcErrorCode.NotSupportedCast)
                        .AddInfo("OriginType", rightValueType.Name)
                        .AddInfo("TargetType", typeAfterConverter.Name);
                }

                // The result type is set by whichever branch below builds the row function.
                Func<object, object> rowFunc;
                Type resultValueType = null;
                // 如果是逻辑运算符，重写rowFunc
                if (ProcessLogicalOperation(op, leftCompiledFunc, rightCompiledFunc, out var logicalFunc))
                {
                    // Logical operators always produce booleans regardless of the operand types.
                    rowFunc = logicalFunc;
                    resultValueType = typeof(bool);
                }
                else
                {
                    // The operator function receives values that are already known to be non-NULL.
                    // The converter and the side it applies to are handed to
                    // MakeBinaryOperationFunc.
                    Func<object, object, object> binaryOperationFunc = null;
                    (binaryOperationFunc, resultValueType) =
                        MakeBinaryOperationFunc(
                            op,
                            transformSide,
                            typeAfterConverter,
                            converter,
                            leftValueType,
                            rightValueType);
                    // NULL propagates: a NULL on either side makes the result DBNull.Value without
                    // calling the operator.
                    rowFunc = row =>
                    {
                        var leftValue = leftRowFunc(row);
                        // The left operand is checked first. When it is NULL the right operand is
                        // never evaluated for that row.
                        if (FunctionHelper.IsNull(leftValue))
                        {
                            return DBNull.Value;
                        }

                        var rightValue = rightRowFunc(row);
                        if (FunctionHelper.IsNull(rightValue))
                        {
                            return DBNull.Value;
                        }

                        // For example, with left 3 and right NULL the function returns
                        // DBNull.Value; with both non-NULL it returns the operator result of type
                        // resultValueType.
                        return binaryOperationFunc(leftValue, rightValue);
                    };
                }

                // The referred columns of both operands are merged so callers know every column
                // the expression reads.
                return new CompiledFunc
                {
                    Function = rowFunc,
                    FunctionInputType = inputType,
                    FunctionOutputType = outputType,
                    ResultValueType = resultValueType,
                    ReferredColumns = new HashSet<ColumnInfo>(
                        leftCompiledFunc.ReferredColumns.Concat(rightCompiledFunc.ReferredColumns))
                };
            }

            /// <summary>
            /// Builds short-circuiting AND/OR row functions and returns false for any other
            /// operator. A NULL operand counts as false and values go through Convert.ToBoolean, so
            /// the result is always a bool, never DBNull. For example, 0 becomes false and a
            /// nonzero number becomes true. Constant operands are evaluated once here, which lets a
            /// deciding constant replace the whole expression with a fixed answer.
            /// </summary>
            private static bool ProcessLogicalOperation(string op, CompiledFunc leftCompiledFunc, CompiledFunc rightCompiledFunc,out Func<object, object> rowFunc )
            {
                // The AND branch folds away a false constant on either side, because it decides
                // the result no matter what the other side holds.
                if (op.ToUpper() == "AND")
                {
                    // 如果左侧是常量
                    if (leftCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                    {
                        // The constant left operand is evaluated once with a null row.
                        var leftValue = leftCompiledFunc.Function(null);
                        // 不满足and前面的条件 返回语句结果：false
                        if (FunctionHelper.IsNull(leftValue) || !Convert.ToBoolean(leftValue))
                        {
                            // A false or NULL constant on the left makes AND false for every row,
                            // and the right side is never evaluated.
                            rowFunc = (_) => {return false; };
                        }
                        else if (rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                        {
                            var rightValue = rightCompiledFunc.Function(null);
                            // 满足左侧条件，不满足右侧条件，返回语句结果：false
                            if (FunctionHelper.IsNull(rightValue) || !Convert.ToBoolean(rightValue))
                            {
                                rowFunc = (_) => { return false; };
                            }
                            else
                            {
                                rowFunc = (_) => { return true; };
                            }
                        }
                        else
                        {
                            // The left constant is true, so AND reduces to the truth of the right
                            // operand per row.
                            rowFunc = row =>
                            {
                                var rightValue = rightCompiledFunc.Function(row);
                                return FunctionHelper.IsNotNull(rightValue) && Convert.ToBoolean(rightValue);
                            };
                        }
                    }
                    else if (rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                    {
                        // 如果右侧是常量
                        var rightValue = rightCompiledFunc.Function(null);
                        // 不满足条件 返回语句结果：false
                        if (FunctionHelper.IsNull(rightValue) || !Convert.ToBoolean(rightValue))
                        {
                            // A false or NULL constant on the right makes AND false for every row,
                            // without evaluating the left side.
                            rowFunc = _ => { return false; };
                        }
                        else
                        {
                            // The right constant is true, so only the left operand decides.
                            rowFunc = row =>
                            {
                                var leftValue = leftCompiledFunc.Function(row);
                                return FunctionHelper.IsNotNull(leftValue) && Convert.ToBoolean(leftValue);
                            };
                        }
                    }
                    else
                    {
                        // 左右都是数据
                        rowFunc = row =>
                        {
                            // The left operand is evaluated first; a false or NULL left skips the
                            // right operand for that row.
                            var leftValue = leftCompiledFunc.Function(row);
                            if (FunctionHelper.IsNotNull(leftValue) && Convert.ToBoolean(leftValue))
                            {
                                var rightValue = rightCompiledFunc.Function(row);
                                return FunctionHelper.IsNotNull(rightValue) && Convert.ToBoolean(rightValue);
                            }

                            // Reached when the left value is NULL or false.
                            return false;
                        };
                    }
                }
                else if (op.ToUpper() == "OR")
                {
                    // 如果左侧是常量
                    if (leftCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                    {
                        // The OR branch mirrors AND: a true constant on either side decides the
                        // result on its own.
                        var leftValue = leftCompiledFunc.Function(null);
                        // 满足or前面的条件 返回语句结果：true
                        if (FunctionHelper.IsNotNull(leftValue) && Convert.ToBoolean(leftValue))
                        {
                            // A true constant on the left makes OR true for every row, and the
                            // right side is never evaluated.
                            rowFunc = _ => { return true; };
                        }
                        else if (rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                        {
                            // The left constant is false or NULL, so a constant right operand
                            // fully decides the result.
                            var rightValue = rightCompiledFunc.Function(null);
                            // 不满足or前面的条件，但满足右侧or的条件 返回语句结果：true
                            if (FunctionHelper.IsNotNull(rightValue) && Convert.ToBoolean(rightValue))
                            {
                                rowFunc = _ => { return true; };
                            }
                            else
                            {
                                // 都不满足 返回语句结果：false
                                rowFunc = _ => { return false; };
                            }
                        }
                        else
                        {
                            // The left constant is false or NULL, so OR reduces to the truth of
                            // the right operand per row.
                            rowFunc = row =>
                            {
                                var rightValue = rightCompiledFunc.Function(row);
                                return FunctionHelper.IsNotNull(rightValue) && Convert.ToBoolean(rightValue);
                            };
                        }
                    }
                    else if (rightCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                    {
                        // 如果右侧是常量
                        var rightValue = rightCompiledFunc.Function(null);
                        // 满足or后面的条件 返回语句结果：true
                        if (FunctionHelper.IsNotNull(rightValue) && Convert.ToBoolean(rightValue))
                        {
                            // A true constant on the right makes OR true for every row, and the
                            // left side is never evaluated.
                            rowFunc = _ => { return true; };
                        }
                        else
                        {
                            // The right constant is false or NULL, so only the left operand
                            // decides.
                            rowFunc = row =>
                            {
                                var leftValue = leftCompiledFunc.Function(row);
                                return FunctionHelper.IsNotNull(leftValue) && Convert.ToBoolean(leftValue);
                            };
                        }
                    }
                    else
                    {
                        // Both operands vary per row, so only per-row short-circuiting is
                        // possible.
                        rowFunc = row =>
                        {
                            var leftValue = leftCompiledFunc.Function(row);
                            if (FunctionHelper.IsNotNull(leftValue) && Convert.ToBoolean(leftValue))
                            {
                                return true;
                            }
                            else
                            {
                                // The right operand is evaluated only when the left is false or
                                // NULL. A NULL right yields false, not NULL.
                                var rightValue = rightCompiledFunc.Function(row);
                                return FunctionHelper.IsNotNull(rightValue) && Convert.ToBoolean(rightValue);
                            }

                        };
                    }
                }
                else
                {
                    // The out parameter is cleared so the caller's other branch builds the row
                    // function instead.
                    rowFunc = null;
                    return false;
                }

                // Both the AND and OR branches assign rowFunc on every path before reaching this
                // line.
                return true;
            }
        }
    }
}
