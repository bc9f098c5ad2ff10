/*
 * Compiles aggregate calls such as SUM, COUNT, MIN, MAX, AVG and COUNT_DISTINCT into functions
 * that take a whole set of rows. MakeFunc compiles the single inner argument first and rejects it
 * if it yields multiple values or already needs a data scope, which rules out nesting one
 * aggregate inside another. It then dispatches on the function name. The builders shown turn a
 * per-row inner function into one that enumerates the scope as IEnumerable<TSourceRow>. A constant
 * inner function is evaluated once when the aggregate is built.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow>
    {
        private partial class ExecuteAggregationFunctionContext: ExecuteContextBase<TSourceRow>
        {
            public ExecuteAggregationFunctionContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression)
                :base(dataContext, expression)
            {
            }

            public override CompiledFunc MakeFunc()
            {
                // Only the first subexpression is compiled; it is the one value being aggregated,
                // and it is compiled in a fresh context that shares this DataContext.
                var innerExecuteContext = new ExecuteContext<TSourceRow>(this.DataContext, this.Expression.SubExpressions[0]);
                var innerCompiledFunc = innerExecuteContext.MakeFunc();
                // The inner function must produce one value per call, so a multi-valued inner
                // result is rejected.
                if (innerCompiledFunc.FunctionOutputType == CompiledFunctionOutputType.MultipleValues)
                {
                    throw new GcException(GcErrorCode.AggregationFunction_OutterFunctionResultInvalid);
                }
                // An inner function that already consumes a data scope would be an aggregate
                // inside an aggregate, which is rejected here.
                if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataScope)
                {
                    throw new GcException(GcErrorCode.AggregationFunction_InnerFunctionResultInvalid);
                }
                var fname = (this.Expression as FunctionExpression).FunctionName;
                // The name is upper-cased with the invariant culture, so "sum", "Sum" and "SUM"
                // all select the same builder.
                switch (fname.ToUpperInvariant())
                {
                    case "SUM":
                        return MakeAggSumFunc(innerCompiledFunc);
                    case "COUNT":
                        return MakeAggCountFunc(innerCompiledFunc);
                    case "MIN":
                        return MakeAggMinFunc(innerCompiledFunc);
                    case "MAX":
                        return MakeAggMaxFunc(innerCompiledFunc);
                    case "AVG":
                        return MakeAggAvgFunc(innerCompiledFunc);
                    case "COUNT_DISTINCT":
                        return MakeAggCountDistinctFunc(innerCompiledFunc);
                    default:
                        // Any other name fails, with the name attached to the exception for
                        // reporting.
                        throw new GcException(GcErrorCode.UnknownAggregationFunctionName)
                            .AddInfo("FunctionName", fname);
                }
            }
            /// <summary>
            /// AVG accepts only numeric operands, checked on the inner result type before any row
            /// is read. The result keeps the inner type, and the averaging itself is done by the
            /// Average&lt;TSourceRow&gt; helper.
            /// </summary>
            private CompiledFunc MakeAggAvgFunc(CompiledFunc innerCompiledFunc)
            {
                if (!DataTypeHelper.IsNumericType(innerCompiledFunc.ResultValueType))
                {
                    throw new GcException(GcErrorCode.AggregationFunction_InvalidOperandDataType)
                              .AddInfo("FunctionName", "AVG")
                              .AddInfo("OperandDataType", innerCompiledFunc.ResultValueType.Name);
                }

                // For a per-row inner function the result is rebuilt on every call: the scope is
                // cast to the row sequence and each row goes through the inner function.
                if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                {
                    return new CompiledFunc()
                    {
                        Function = scope =>
                        {
                            var dt = (IEnumerable<TSourceRow>)scope;
                            return Average<TSourceRow>(dt, innerCompiledFunc.ResultValueType, row => innerCompiledFunc.Function(row));
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = innerCompiledFunc.ResultValueType,
                        ReferredColumns = innerCompiledFunc.ReferredColumns
                    };
                }
                else if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                {
                    // The average of a constant is the constant, so it is evaluated once here and
                    // returned for every scope.
                    var result = innerCompiledFunc.Function(null);
                    return new CompiledFunc()
                    {
                        Function = (scope) => result,
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = innerCompiledFunc.ResultValueType
                    };
                }
                else
                {
                    throw new GcException(GcErrorCode.InvalidInnerAggregationFunction);
                }
            }
            private CompiledFunc MakeAggMaxFunc(CompiledFunc innerCompiledFunc)
            {
                // MAX over per-row values: the result type and referred columns come from the
                // inner function.
                if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                {
                    return new CompiledFunc()
                    {
                        Function = scope =>
                        {
                            var dt = (IEnumerable<TSourceRow>)scope;
                            // Null values, as judged by FunctionHelper.IsNotNull, are dropped
                            // before comparing, so nulls never become the maximum.
                            var values = dt.Select(row => innerCompiledFunc.Function(row))
                                                    .Where(value => FunctionHelper.IsNotNull(value));
                            // An empty scope, or one whose values are all null, gives DBNull.Value
                            // instead of throwing.
                            if (!values.Any())
                            {
                                return DBNull.Value;
                            }
                            // The maximum is taken over the boxed values through the default
                            // comparer, so the surviving values must be comparable with each
                            // other.
                            return values.Max();
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = innerCompiledFunc.ResultValueType,
                        ReferredColumns = innerCompiledFunc.ReferredColumns
                    };
                }
                else if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                {
                    // The constant case evaluates the inner function once, when the aggregate
                    // is built.
                    var literalValue = innerCompiledFunc.Function(null);
                    // A constant reads no columns, so its ReferredColumns is an empty set.
                    var resultValueType = innerCompiledFunc.ResultValueType;
                    return new CompiledFunc()
                    {
                        Function = (scope) => literalValue,
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = resultValueType,
                        ReferredColumns = new HashSet<ColumnInfo>()
                    };
                }
                else
                {
                    throw new GcException(GcErrorCode.InvalidInnerAggregationFunction);
                }
            }
        }
    }
}
