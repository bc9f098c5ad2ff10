/*
 * Static helpers for compiling a SQL-like query into delegates. The code expands "*" select items
 * against a known column list and builds join key selectors that convert one side's key through a
 * type converter. It makes array-joining functions for combining row arrays and classifies a
 * select list as per-row or scope-level. Its last three methods compile or evaluate an expression
 * through a throwaway ExecuteContext whose callbacks only resolve column metadata or parameters;
 * in two of them any attempt to read a row cell throws.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression.ExpressionExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    //用于为Compiler模块提供便捷函数
    public static class CompilerHelper
    {
        /// <summary>
        /// 用于为合并通用Asterisk进行支持,当且仅当提供所有列，与SELECT语句中声明的columnExpression，方法拆分后返回结果
        /// </summary>
        public static List<ColumnExpression> ExpandCommonAsterisk(ColumnInfo[] allColumns, IList<ColumnExpression> columnExpressions)
        {
            // The output keeps the select order, and each "*" is replaced in place by columns in
            // allColumns order; duplicates are not removed, so "*, a" yields column a twice.
            List<ColumnExpression> finalColumns = new List<ColumnExpression>();
            foreach (var colExp in columnExpressions)
            {
                if (colExp.ColumnName == "*")
                {
                    // A qualified star such as t.* keeps only columns whose OwnerTableIdentifier
                    // equals the qualifier under ordinal, case-sensitive string equality, unlike
                    // the case-insensitive lookup in CompileForChecking.
                    if (!string.IsNullOrEmpty(colExp.TableIdentifier()))//拓展超表
                    {
                        var columns = allColumns.Where(c => c.OwnerTableIdentifier == colExp.TableIdentifier())
                                                .Select(c => new ColumnExpression() { ColumnName = c.ColumnName, TableName = c.OwnerTableIdentifier }).ToList();
                        // No match means the qualifier names no owner in allColumns; the error
                        // lists each distinct owner found there.
                        if (!columns.Any())//没有找到对应超表，报错
                        {
                            throw new GcException(GcErrorCode.ExecuteError_TableNotExists)
                                            .AddInfo("TargetTableName", colExp.TableIdentifier())
                                            .AddInfo("AvailableTableNames", string.Join(",", allColumns.Select(c => c.OwnerTableIdentifier).Distinct()));
                        }
                        finalColumns.AddRange(columns);
                    }
                    else
                    {
                        // An unqualified star expands to every column of every owner, and each new
                        // expression records that owner in TableName.
                        finalColumns.AddRange(allColumns.Select(c => new ColumnExpression() { ColumnName = c.ColumnName, TableName = c.OwnerTableIdentifier })); 
                    }
                }
                else
                {
                    // Non-star items are passed through as the same instance, not copied.
                    finalColumns.Add(colExp);
                }
            }
            return finalColumns;
        }

        /// <summary>
        /// Extract cast-able lambda for join
        /// 将用于Join的左右表达式强制转换为同类型
        /// </summary>
        public static (Func<TLeftTableRow, object> LeftKeySelector, Func<TRightTableRow, object> RightKeySelector) BuildEquatableKeySelectors<TLeftTableRow, TRightTableRow>
           (CompiledFunc leftCompiledFunc, CompiledFunc rightCompiledFunc, Type leftType, Type rightType)
        {
            Func<TLeftTableRow, object> leftKeySelector;
            Func<TRightTableRow, object> rightKeySelector;
            // The converter matrix decides which side's key needs converting; the second tuple
            // element is ignored. Keys are returned as object, and boxed values of different
            // types, such as int 1 and long 1, are not equal under object.Equals.
            var (convertSide, _, converter) = DataTypeConverterMatrix.GetCompatibleTypeConverter(leftCompiledFunc.ResultValueType, rightCompiledFunc.ResultValueType);

            if (convertSide == ConverterSide.None)
            {
                // With ConverterSide.None, both functions are wrapped unchanged.
                leftKeySelector = row => leftCompiledFunc.Function(row);
                rightKeySelector = row => rightCompiledFunc.Function(row);
            }
            else if (convertSide == ConverterSide.Left)
            {
                // Only the left key passes through the converter; any side value other than None
                // or Left falls to the else branch, which converts the right key instead.
                leftKeySelector = row => converter(leftCompiledFunc.Function(row));
                rightKeySelector = row => rightCompiledFunc.Function(row);
            }
            else
            {
                leftKeySelector = row => leftCompiledFunc.Function(row);
                rightKeySelector = row => converter(rightCompiledFunc.Function(row));
            }
            return (leftKeySelector, rightKeySelector);
        }

        /// <summary>
        /// Helper for generate array expanding function
        /// 定义函数: 数组[] + 数组[] -> 数组[][]
        /// </summary>
        public static Func<T[][], T[], T[][]> MakeExpandArrayFunc_CompositeAddSingle<T>()
        {
            return (T[][] origin, T[] append) =>
            {
                // With two arrays in origin, the result has three, with append last; Array.Copy
                // copies the inner array references, so they are shared with origin.
                var final = new T[origin.Length + 1][];
                Array.Copy(origin, final, origin.Length);
                final[origin.Length] = append;
                return final;
            };
        }

        /// <summary>
        /// Helper for generate array expanding function
        /// 定义函数: 数组[] + 数组[][] -> 数组[][]
        /// </summary>
        public static Func<T[], T[][], T[][]> MakeExpandArrayFunc_SingleAddComposite<T>()
        {
            return (T[] append, T[][] composite) =>
            {
                var final = new T[composite.Length + 1][];
                // The composite is shifted one slot right so that append occupies index 0.
                Array.Copy(composite, 0, final, 1, composite.Length);//最左侧腾出空位
                final[0] = append;
                return final;
            };
        }

        /// <summary>
        /// Helper for generate array expanding function
        /// 定义函数: 数组[][] + 数组[][] -> 数组[][]
        /// </summary>
        public static Func<T[][], T[][], T[][]> MakeExpandArrayFunc_CompositeAddComposite<T>()
        {
            return (T[][] c1, T[][] c2) =>
            {
                // For c1 of length 2 and c2 of length 3, the result has length 5, with c2 starting
                // at index 2.
                var final = new T[c1.Length + c2.Length][];
                Array.Copy(c1, final, c1.Length);
                Array.Copy(c2, 0, final, c1.Length, c2.Length);
                return final;
            };
        }

        /// <summary>
        /// Detect Scalar return
        /// </summary>
        public static (bool IsScalar, bool IsBooleanScalar) CheckSelectReturnInfo(List<CompiledFunc> funcs)
        {
            // This is true only when every function is a constant; for an empty list All returns
            // true, so it is true as well.
            bool isBooleanScalar = funcs.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant);
            bool isScalar;
            // Branch order matters: an all-constant or empty list matches this first test, so it
            // is reported as not scalar, e.g. an empty list gives (false, true).
            if (funcs.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant || f.FunctionInputType == CompiledFunctionInputType.DataRow))
            {
                isScalar = false;
            }
            else if (funcs.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant || f.FunctionInputType == CompiledFunctionInputType.DataScope))
            {
                isScalar = true;
            }
            else
            {
                // Reached when DataRow and DataScope inputs are mixed, or when any other input
                // type appears.
                throw new GcException(GcErrorCode.SelectParseError_ExpressionMixSingleRowAndMultipleRow);
            }
            return (isScalar, isBooleanScalar);
        }

        /// <summary>
        /// 用于 WITH 语句别名解析 (没有后面上下文的数据，不存在从上下文推导变量类型，因此直接基于BINDING报错)
        /// </summary>
        public static CompiledFunc StaticCompile(IExpression expression, Func<string, Type> typeResolver)
        {
            // No parameter resolver is supplied, column metadata comes only from typeResolver, and
            // any cell read throws.
            var dummyContext = new ExecuteContext<object>(new ExecuteDataContext<object>()
            {
                FuncGetParamValueAndType = null,
                MakeFuncGetRowCell = ci => row => throw new GcException(GcErrorCode.NotSupported_ValueEvaluateOnAggregateFunction),
                FuncGetColumnInfo = ci =>
                {
                    try
                    {
                        // This first call only probes the name, so a resolver failure becomes
                        // ColumnNotExists; the resolver is called again below, so it runs twice
                        // per column.
                        typeResolver(ci.ColumnName);
                    }
                    catch
                    {
                        throw new GcException(GcErrorCode.ExecuteError_ColumnNotExists)
                                              .AddInfo("TargetColumnName", ci.ColumnName);
                    }
                    // There is no table context, so the owner is left empty.
                    return new ColumnInfo()
                    {
                        OwnerTableIdentifier = string.Empty,
                        ColumnName = ci.ColumnName,
                        DataType = typeResolver(ci.ColumnName)
                    };
                }
            }, expression);
            return dummyContext.MakeFunc();
        }

        /// <summary>
        /// 用于联合查询的检查
        /// </summary>
        public static CompiledFunc CompileForChecking(IExpression expression, ColumnInfo[] columns, GlobalExecuteContext globalExecuteContext)
        {
            var virtualContextAllColumns = columns;
            // Builds a two-level index from owner to column name to column, with both levels
            // case-insensitive; Dictionary.Add throws if one owner has two columns whose names
            // differ only by case or not at all.
            var virtualContextColumns = new Dictionary<string, Dictionary<string, ColumnInfo>>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var col in virtualContextAllColumns)
            {
                if (!virtualContextColumns.TryGetValue(col.OwnerTableIdentifier, out var _))
                {
                    virtualContextColumns.Add(col.OwnerTableIdentifier, new Dictionary<string, ColumnInfo>(StringComparer.InvariantCultureIgnoreCase));
                }
                virtualContextColumns[col.OwnerTableIdentifier].Add(col.ColumnName, col);
            }

            var dummyContext = new ExecuteContext<object>(new ExecuteDataContext<object>()
            {
                FuncGetParamValueAndType = p => globalExecuteContext.ParameterContext.FuncGetParamValueAndType(p),
                MakeFuncGetRowCell = _ => row => throw new GcException(GcErrorCode.NotSupported_ValueEvaluateOnAggregateFunction),
                FuncGetColumnInfo = ci =>
                {
                    if (string.IsNullOrEmpty(ci.OwnerTableIdentifier))//未指定超表
                    {
                        // An unqualified name is matched by a linear scan over all columns; a
                        // count of zero also raises the ambiguity error, because any count other
                        // than one fails.
                        var candidateColumns = virtualContextAllColumns.Where(c => c.ColumnName.Equals(ci.ColumnName, StringComparison.InvariantCultureIgnoreCase));
                        if (candidateColumns.Count() != 1)
                        {
                            throw new GcException(GcErrorCode.ExecuteError_ColumnIdentityAmbiguity)
                                             .AddInfo("TargetColumnName", ci.ColumnName);
                        }
                        return candidateColumns.First();
                    }
                    else//指定了超表
                    {
                        // A qualified name is resolved table first, then column, and each step
                        // reports the names that were available.
                        if (!virtualContextColumns.TryGetValue(ci.OwnerTableIdentifier, out var colsInTargetTable))
                        {
                            throw new GcException(GcErrorCode.ExecuteError_TableNotExists)
                                                  .AddInfo("TargetTableName", ci.OwnerTableIdentifier)
                                                  .AddInfo("AvailableTableNames", string.Join(",", virtualContextColumns.Keys));
                        }
                        if (!colsInTargetTable.TryGetValue(ci.ColumnName, out var realColumn))
                        {
                            throw new GcException(GcErrorCode.ExecuteError_ColumnNotExists)
                                                  .AddInfo("TargetColumnName", ci.ColumnName)
                                                  .AddInfo("AvailableColumnNames", string.Join(",", colsInTargetTable.Values.Select(v => v.ColumnName)));
                        }
                        return realColumn;
                    }
                }
            }, expression);
            return dummyContext.MakeFunc();
        }

        /// <summary>
        /// 用于为常量表达式进行求值(包括带参数表达式)
        /// Example: parameter.@p++
        /// </summary>
        public static (object Value, Type ValueType) EvaluateConstantExpressions(IExpression expression, GlobalExecuteContext globalContext = null)
        {
            // Only a parameter resolver is set; if globalContext or its ParameterContext is null,
            // the ?. chain leaves the resolver null.
            var dummyContext = new ExecuteContext<object>(new ExecuteDataContext<object>()
            {
                FuncGetParamValueAndType = globalContext?.ParameterContext?.FuncGetParamValueAndType
            }, expression);
            var func = dummyContext.MakeFunc();
            // The function is invoked with a null row, since the expression is expected to be
            // constant apart from parameters.
            return (func.Function(null), func.ResultValueType);
        }
    }
}
