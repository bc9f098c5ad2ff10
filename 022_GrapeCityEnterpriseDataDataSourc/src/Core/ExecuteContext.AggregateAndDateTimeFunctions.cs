/*
 * Builds the compiled functions for the MIN, COUNT, COUNT DISTINCT and SUM aggregates and for the
 * date and time functions. Each aggregate builder takes the already compiled operand and returns a
 * DataScope function. That function treats its scope as the rows of one group and folds the
 * per-row operand values into a single value. The date and time context first compiles every
 * argument through a fresh ExecuteContext that shares the same DataContext, and works out one
 * input type for the whole call. It then picks a builder by upper-cased name. Each builder passes
 * a FunctionDef through MatchSignature, BindParameters, Implement and BuildResultFunc in that
 * order.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {
        #region Aggregation Functions

        partial class ExecuteAggregationFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// A DataRow operand is evaluated on every row of the scope, and the smallest non-null
            /// value is returned; an empty scope or all-null values give DBNull.Value. A Constant
            /// operand is evaluated once, here, and that value is returned for any scope. Any other
            /// input type throws a GcException.
            /// </summary>
            private CompiledFunc MakeAggMinFunc(CompiledFunc innerCompiledFunc)
            {
                if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                {
                    return new CompiledFunc()
                    {
                        Function = (scope) => {
                            // The query is lazy, so Any and Min each enumerate it, and the operand
                            // function runs on every row for both of them.
                            var values = ((IEnumerable<TSourceRow>)scope).Select((row) =>
                            {
                                var value = innerCompiledFunc.Function(row);
                                return value;
                            }).Where(value => value.IsNotNull());

                            // Example: values null, 5, 3 give the sequence {5, 3}, and Min returns
                            // 3. Three null values give an empty sequence, and the result is
                            // DBNull.Value.
                            if (!values.Any())
                            {
                                return DBNull.Value;
                            }

                            // Min over object elements uses the default comparer, so the values
                            // must be comparable with one another, which in practice means they
                            // share one runtime type.
                            var min = values.Min();
                            return min;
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
                    // The result type and the literal are captured here, so the returned function
                    // never calls the operand again and reads no column, which is why
                    // ReferredColumns is empty.
                    var literalValueType = innerCompiledFunc.ResultValueType;
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // The literal is returned even for an empty scope, so MIN of a
                            // constant over zero rows is the constant, not DBNull.Value.
                            return literalValue;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = literalValueType,
                        ReferredColumns = new HashSet<ColumnInfo>()
                    };
                }
                else
                {
                    // Any input type other than DataRow and Constant is rejected when the
                    // aggregate is built, before any row is read.
                    throw new GcException(GcErrorCode.AggCountError);
                }
            }

            /// <summary>
            /// COUNT has three forms. The keyword form counts every row, a DataRow operand counts
            /// rows whose value is not null, and a constant operand counts every row.
            /// </summary>
            private CompiledFunc MakeAggCountFunc(CompiledFunc innerCompiledFunc)
            {
                // Count(*)
                if (Expression.Type == ExpressionType.KeywordOfSelect)
                {
                    // Expression is this context's own expression, not the operand's. Only the
                    // keyword "*" is accepted; any other keyword throws, and the exception carries
                    // the function name and the keyword.
                    var keyword = (this.Expression as KeywordExpression).Keyword;
                    if (keyword != "*") { throw new GcException(GcErrorCode.InvalidKeywordUsage).AddInfo("FunctionName", "COUNT").AddInfo("BadKeyword", keyword); }
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // Rows are counted whatever their contents, so null columns still
                            // count. Example: a group of 4 rows gives 4.
                            var count = ((IEnumerable<TSourceRow>)scope).Count();
                            return count;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = typeof(int),
                        ReferredColumns = innerCompiledFunc.ReferredColumns,
                    };
                }
                else if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                {
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // Example: operand values null, 2, null, 7 give 2, because only the
                            // non-null rows are counted.
                            var count = ((IEnumerable<TSourceRow>)scope).Count((row) =>
                            {
                                var value = innerCompiledFunc.Function(row);
                                return value.IsNotNull();
                            });
                            return count;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = typeof(int),
                        ReferredColumns = innerCompiledFunc.ReferredColumns
                    };
                }
                else if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                {
                    // Note the number/string is treated as constant column
                    // For COUNT, the constant is applied to every row count, so the result is still row count.
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // The constant is never evaluated, so the result is the row count
                            // whatever the literal is, a null literal included.
                            var count = ((IEnumerable<TSourceRow>)scope).Count();
                            return count;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = typeof(int),
                        ReferredColumns = new HashSet<ColumnInfo>()
                    };
                }
                else
                {
                    // Any input type other than the keyword, DataRow and Constant forms is
                    // rejected when the function is built.
                    throw new GcException(GcErrorCode.AggCountError);
                }
            }

            /// <summary>
            /// Unlike COUNT, every keyword is rejected here, "*" included.
            /// </summary>
            private CompiledFunc MakeAggCountDistinctFunc(CompiledFunc innerCompiledFunc)
            {
                if (Expression.Type == ExpressionType.KeywordOfSelect)
                {
                    var keyword = (this.Expression as KeywordExpression).Keyword;
                    throw new GcException(GcErrorCode.InvalidKeywordUsage).AddInfo("FunctionName", "CountDistinct").AddInfo("BadKeyword", keyword);
                }
                else if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.DataRow)
                {
                    // The comparer is built once and then shared by every evaluation of the
                    // returned function. It compares rows by their operand value after converting
                    // it to the operand's result type.
                    var comparer = new TSourceRowEqualityComparer(innerCompiledFunc);
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // Rows whose inner value is null are dropped before the distinct
                            // count, as COUNT does.
                            var count = ((IEnumerable<TSourceRow>)scope).Where(row => innerCompiledFunc.Function(row).IsNotNull()).Distinct(comparer).Count();
                            // Example: values 1, 1, 2, null drop the null and then collapse the
                            // two 1s, so the count is 2.
                            return count;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = typeof(int),
                        ReferredColumns = innerCompiledFunc.ReferredColumns,
                    };
                }
                else if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                {
                    // Note the number/string is treated as constant column
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // The result is always 1, for any scope, an empty one included,
                            // because a constant has exactly one distinct value.
                            return 1;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = typeof(int),
                        ReferredColumns = new HashSet<ColumnInfo>()
                    };
                }
                else
                {
                    // Any input type other than DataRow and Constant is rejected when the function
                    // is built.
                    throw new GcException(GcErrorCode.AggCountError);
                }
            }

            /// <summary>
            /// The numeric check comes before the input-type check, so a non-numeric operand throws
            /// even when it is a constant. The error carries the function name and the operand type
            /// name.
            /// </summary>
            private CompiledFunc MakeAggSumFunc(CompiledFunc innerCompiledFunc)
            {
                if (!innerCompiledFunc.ResultValueType.IsNumericType())
                {
                    throw new GcException(GcErrorCode.SumAggOperandTypeNotSupported).AddInfo("FunctionName", "SUM").AddInfo("OperandDataType", innerCompiledFunc.ResultValueType.Name);
                }
                else if (innerCompiledFunc.FunctionInputType == CompiledFunctionInputType.Constant)
                {
                    // If the operand is a literal constant, just use a simplified multiplication.
                    // This is to avoid `0.0000.....4` strange result due to floating point inaccuracy:

                    var constantValue = innerCompiledFunc.Function(null); // This is the constant value itself.

                    // The constant is evaluated once, when the aggregate is built. The function
                    // then multiplies the group's row count by that constant, so the values are
                    // never added one by one.
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // Both operands are dynamic, so the result type follows C# arithmetic
                            // for int times the constant's runtime type. Example: 4 rows times 2.5
                            // gives the double 10.0, and an empty scope gives 0 times the
                            // constant.
                            return (dynamic)((IEnumerable<TSourceRow>)scope).Count() * (dynamic)constantValue;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = innerCompiledFunc.ResultValueType,
                        ReferredColumns = new HashSet<ColumnInfo>()
                    };
                }
                else
                {
                    // A non-constant operand is summed row by row through Sum, using the operand's
                    // declared result type to pick the accumulator.
                    return new CompiledFunc()
                    {
                        Function = (scope) =>
                        {
                            // The selector only forwards each row to the operand function; Sum
                            // does the null filtering.
                            var value = Sum((IEnumerable<TSourceRow>)scope, innerCompiledFunc.ResultValueType, (row) =>
                            {
                                var value = innerCompiledFunc.Function(row); // Returns a Nullable<T> value
                                return value;
                            });

                            return value;
                        },
                        FunctionInputType = CompiledFunctionInputType.DataScope,
                        FunctionOutputType = CompiledFunctionOutputType.SingleValue,
                        ResultValueType = innerCompiledFunc.ResultValueType,
                        ReferredColumns = innerCompiledFunc.ReferredColumns
                    };
                }
            }

            /// <summary>
            /// Drops null values first, then converts each remaining value to one accumulator type
            /// chosen from the declared type and adds them with Enumerable.Sum.
            /// </summary>
            private object Sum<TSource>(IEnumerable<TSource> source, Type type, Func<TSource, object> selector)
            {
                var base1 = source.Select(selector).Where(o => !o.IsNull());
                if (!base1.Any())
                {
                    // An empty or all-null input gives the double 0, even when the declared type
                    // is an integer type. This differs from Average, which gives DBNull.Value.
                    return 0d;
                }
                else if (type == typeof(Int16) || type == typeof(UInt16) || type == typeof(Int32) || type == typeof(UInt32))
                {
                    // All four of these types are summed as Int32. Enumerable.Sum over int is
                    // checked, so a total outside the Int32 range throws OverflowException.
                    // Convert.ToInt32 also throws on a UInt32 value above Int32.MaxValue.
                    return base1.Select(o => Convert.ToInt32(o)).Sum();
                }
                else if (type == typeof(Int64))
                {
                    // Int64 sums are checked too and throw OverflowException when the total leaves
                    // the Int64 range.
                    return base1.Select(o => Convert.ToInt64(o)).Sum();
                }
                else if (type == typeof(float))
                {
                    return base1.Select(o => Convert.ToSingle(o)).Sum();
                }
                else if (type == typeof(double))
                {
                    return base1.Select(o => Convert.ToDouble(o)).Sum();
                }
                else if (type == typeof(decimal))
                {
                    return base1.Select(o => Convert.ToDecimal(o)).Sum();
                }
                else
                {
                    // Any other declared type, such as Byte or UInt64, throws when the first
                    // non-null group is summed, not when the function is built.
                    throw new GcException(GcErrorCode.AggNumericOperationOperandTypeNotSupport).AddInfo("ValueType", type.Name).AddInfo("Aggregation", "AVG");
                }
            }

            /// <summary>
            /// Follows the same null filtering and type selection as Sum, but empty input gives
            /// DBNull.Value instead of zero.
            /// </summary>
            private object Average<TSource>(IEnumerable<TSource> source, Type type, Func<TSource, object> selector)
            {
                var base1 = source.Select(selector).Where(o => !o.IsNull());
                if (!base1.Any())
                {
                    return DBNull.Value;
                }
                else if (type == typeof(Int16) || type == typeof(UInt16) || type == typeof(Int32) || type == typeof(UInt32))
                {
                    // The average is computed as a double and converted back with Convert.ToInt32,
                    // which rounds to nearest with ties to even. Example: values 2 and 3 average
                    // 2.5, which becomes 2; values 1 and 2 average 1.5, which becomes 2.
                    return Convert.ToInt32(base1.Select(o => Convert.ToInt32(o)).Average());
                }
                else if (type == typeof(Int64))
                {
                    // Int64 averages are rounded back to Int64 the same way, so any fractional
                    // part is not kept.
                    return Convert.ToInt64(base1.Select(o => Convert.ToInt64(o)).Average());
                }
                else if (type == typeof(float))
                {
                    return base1.Select(o => Convert.ToSingle(o)).Average();
                }
                else if (type == typeof(double))
                {
                    return base1.Select(o => Convert.ToDouble(o)).Average();
                }
                else if (type == typeof(decimal))
                {
                    return base1.Select(o => Convert.ToDecimal(o)).Average();
                }
                else
                {
                    // Types outside this list throw, and unlike Sum the exception carries no extra
                    // info.
                    throw new GcException(GcErrorCode.AggNumericOperationOperandTypeNotSupport);
                }
            }

            /// <summary>
            /// Makes two rows equal when their operand values are equal after conversion, so that
            /// Distinct groups rows by value and not by row identity. Distinct calls GetHashCode
            /// first and Equals only within a bucket, so the two methods must agree.
            /// </summary>
            private class TSourceRowEqualityComparer : IEqualityComparer<TSourceRow>
            {
                private CompiledFunc _func;
                public TSourceRowEqualityComparer(CompiledFunc innerCompiledFunc)
                {
                    _func = innerCompiledFunc;
                }
                public bool Equals(TSourceRow x, TSourceRow y)
                {
                    // Both rows are evaluated again on every comparison. Because both values are
                    // first converted to the result type, a boxed Int32 5 and a boxed Int64 5
                    // compare equal when the result type is Int64.
                    return Eval(x).Equals(Eval(y));
                }

                private object Eval(TSourceRow row)
                {
                    // The operand function runs again here, once for each hash and each
                    // comparison, so its per-row cost is paid several times during Distinct.
                    var value = _func.Function(row);
                    // Every null value maps to DBNull.Value, so all null rows collapse into a
                    // single distinct entry.
                    if (value.IsNull())
                    {
                        // Mapping every null to DBNull.Value makes all null rows equal to one
                        // another.
                        return DBNull.Value;
                    }
                    else
                    {
                        // Convert.ChangeType throws InvalidCastException or FormatException when a
                        // value cannot be converted to the result type.
                        return Convert.ChangeType(value, _func.ResultValueType);
                    }
                }

                public int GetHashCode(TSourceRow obj)
                {
                    var hash = Eval(obj);
                    // Eval already maps null values to DBNull.Value, so every null row gets the
                    // same hash, which matches Equals treating them as equal.
                    if (hash.IsNull())
                    {
                        return DBNull.Value.GetHashCode();
                    }

                    return hash.GetHashCode();
                }
            }
        }

        #endregion

        #region DateTime functions

        /// <summary>
        /// Compiles the built-in date and time functions. Every builder shares the same four-step
        /// pipeline and differs only in its FunctionDef.
        /// </summary>
        class ExecuteDateTimeFunctionContext : ExecuteContextBase<TSourceRow>
        {
            public ExecuteDateTimeFunctionContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression) { }

            /// <summary>
            /// The argument list is compiled and checked before the name is looked up, so an
            /// argument error is reported ahead of an unknown function name.
            /// </summary>
            public override CompiledFunc MakeFunc()
            {
                var fnExpr = (FunctionExpression)Expression;
                // Each sub-expression gets its own ExecuteContext over the shared DataContext, and
                // the list keeps the argument order that signature matching relies on.
                var innerCompiledFuncs = fnExpr.SubExpressions.Select(f => new ExecuteContext<TSourceRow>(DataContext, f).MakeFunc()).ToList();
                var funcName = fnExpr.FunctionName;

                // An argument that yields several values per evaluation cannot feed a scalar date
                // function, so it is rejected with the function name.
                if (innerCompiledFuncs.Any(f => f.FunctionOutputType == CompiledFunctionOutputType.MultipleValues))
                {
                    throw new GcException(GcErrorCode.InvalidFunctionArugmentOutputType).AddInfo("FunctionName", funcName);
                }

                CompiledFunctionInputType inputType;
                // Example: DATEADD(day, 1, OrderDate) has two constants and one DataRow argument,
                // which gives DataRow. Any DataScope argument makes the whole call DataScope. With
                // no arguments, All returns true, so the call is Constant.
                if (innerCompiledFuncs.Any(f => f.FunctionInputType == CompiledFunctionInputType.DataScope))
                {
                    inputType = CompiledFunctionInputType.DataScope;
                }
                else if (innerCompiledFuncs.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant))
                {
                    inputType = CompiledFunctionInputType.Constant;
                }
                else
                {
                    inputType = CompiledFunctionInputType.DataRow;
                }

                // The name is matched case-insensitively, so "dateAdd" and "DATEADD" select the
                // same builder.
                switch (funcName.ToUpperInvariant())
                {
                    case "DATEADD":
                        return MakeDateTimeDateAddFunc(innerCompiledFuncs, funcName, inputType);
                    case "DATEDIFF":
                        return MakeDateTimeDateDiffFunc(innerCompiledFuncs, funcName, inputType);
                    case "DATEFROMPARTS":
                        return MakeDateTimeDateFromPartsFunc(innerCompiledFuncs, funcName, inputType);
                    case "DATEPART":
                        return MakeDateTimeDatePartFunc(innerCompiledFuncs, funcName, inputType);
                    case "EOMONTH":
                        return MakeDateTimeEOMonthFunc(innerCompiledFuncs, funcName, inputType);
                    case "GETDATE":
                        // The two builders without arguments ignore the computed input type and
                        // always build a Constant function.
                        return MakeDateTimeGetDateFunc(innerCompiledFuncs, funcName);
                    case "GETUTCDATE":
                        return MakeDateTimeGetUTCDateFunc(innerCompiledFuncs, funcName);
                }

                // Reached only when no case matches, so any other name throws, with the original
                // spelling of the name.
                throw new GcException(GcErrorCode.InvocationMethodNotFound).AddInfo("FunctionName", funcName);
            }

            /// <summary>
            /// Describes DateAdd with three required parameters and delegates the date arithmetic
            /// to FunctionHelper.DateAdd.
            /// </summary>
            private CompiledFunc MakeDateTimeDateAddFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var dateAdd = new FunctionDef
                {
                    Signature = "public static DateTime DateAdd(EDatePart datepart, int num, DateTime o)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("datepart", typeof(EDatePart), null, ParameterType.Required),
                        new ParameterDef("num", typeof(int), null, ParameterType.Required),
                        new ParameterDef("o", typeof(DateTime), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<EDatePart, int, DateTime, DateTime>(FunctionHelper.DateAdd),
                    ResultValueType = typeof(DateTime)
                };

                // The object returned by MatchSignature, not dateAdd itself, supplies the
                // parameters and the implementation for the later steps. Implement receives the
                // bound parameters, and BuildResultFunc wraps the result with the input type
                // worked out in MakeFunc.
                var matched = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, dateAdd);
                var bindedParameters = ExpressionCompilationHelper.BindParameters(matched.Parameters, innerCompiledFuncs, true);
                var func = matched.Implement(bindedParameters);
                return ExpressionCompilationHelper.BuildResultFunc(matched, func, innerCompiledFuncs, inputType);
            }

            private CompiledFunc MakeDateTimeDateDiffFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // DateDiff returns a double, so its result type is double rather than an integer
                // type.
                var dateDiff = new FunctionDef
                {
                    Signature = "public static double DateDiff(EDatePart datepart, DateTime dt1, DateTime dt2)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("datepart", typeof(EDatePart), null, ParameterType.Required),
                        new ParameterDef("dt1", typeof(DateTime), null, ParameterType.Required),
                        new ParameterDef("dt2", typeof(DateTime), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<EDatePart, DateTime, DateTime, double>(FunctionHelper.DateDiff),
                    ResultValueType = typeof(double)
                };

                var matched = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, dateDiff);
                var bindedParameters = ExpressionCompilationHelper.BindParameters(matched.Parameters, innerCompiledFuncs, true);
                var func = matched.Implement(bindedParameters);
                return ExpressionCompilationHelper.BuildResultFunc(matched, func, innerCompiledFuncs, inputType);
            }

            private CompiledFunc MakeDateTimeDateFromPartsFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The implementation calls the DateTime constructor directly, so an invalid
                // combination such as month 13 or 30 February throws ArgumentOutOfRangeException
                // when it is evaluated.
                var dateFromParts = new FunctionDef
                {
                    Signature = "public static DateTime DateFromParts(int year, int month, int day)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("year", typeof(int), null, ParameterType.Required),
                        new ParameterDef("month", typeof(int), null, ParameterType.Required),
                        new ParameterDef("day", typeof(int), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int, int, DateTime>((y, m, d) => new DateTime(y, m, d)),
                    ResultValueType = typeof(DateTime)
                };

                var matched = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, dateFromParts);
                var bindedParameters = ExpressionCompilationHelper.BindParameters(matched.Parameters, innerCompiledFuncs, true);
                var func = matched.Implement(bindedParameters);
                return ExpressionCompilationHelper.BuildResultFunc(matched, func, innerCompiledFuncs, inputType);
            }

            private CompiledFunc MakeDateTimeDatePartFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // DatePart takes two required arguments and returns an int computed by
                // FunctionHelper.DatePart.
                var datePart = new FunctionDef
                {
                    Signature = "public static int DatePart(EDatePart datepart, DateTime dt)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("datepart", typeof(EDatePart), null, ParameterType.Required),
                        new ParameterDef("dt", typeof(DateTime), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<EDatePart, DateTime, int>(FunctionHelper.DatePart),
                    ResultValueType = typeof(int)
                };

                var matched = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, datePart);
                var bindedParameters = ExpressionCompilationHelper.BindParameters(matched.Parameters, innerCompiledFuncs, true);
                var func = matched.Implement(bindedParameters);
                return ExpressionCompilationHelper.BuildResultFunc(matched, func, innerCompiledFuncs, inputType);
            }

            private CompiledFunc MakeDateTimeEOMonthFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The second parameter is optional with a default of 0, so EOMONTH may be called
                // with one or two arguments.
                var dateAdd = new FunctionDef
                {
                    Signature = "public static DateTime EOMonth(DateTime dt, [int addMonth = 0])",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("dt", typeof(DateTime), null, ParameterType.Required),
                        new ParameterDef("addMonth", typeof(int), 0, ParameterType.Optional)
                    },
                    Implement = ExpressionCompilationHelper.Signature<DateTime, int, DateTime>(FunctionHelper.EOMonth),
                    ResultValueType = typeof(DateTime)
                };

                var matched = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, dateAdd);
                var bindedParameters = ExpressionCompilationHelper.BindParameters(matched.Parameters, innerCompiledFuncs, true);
                var func = matched.Implement(bindedParameters);
                return ExpressionCompilationHelper.BuildResultFunc(matched, func, innerCompiledFuncs, inputType);
            }

            private CompiledFunc MakeDateTimeGetDateFunc(List<CompiledFunc> innerCompiledFuncs, string funcName)
            {
                // The local time is read once, when the function is built, so every row and every
                // call of this compiled function sees the same instant.
                var now = DateTime.Now;
                var getDate = new FunctionDef
                {
                    Signature = "public static DateTime GetDate()",
                    Parameters = new List<ParameterDef>(),
                    Implement = ExpressionCompilationHelper.Signature(() => now),
                    ResultValueType = typeof(DateTime)
                };

                var matched = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, getDate);
                var bindedParameters = ExpressionCompilationHelper.BindParameters(matched.Parameters, innerCompiledFuncs, true);
                var func = matched.Implement(bindedParameters);
                // Constant is passed explicitly because this function reads no row and no scope.
                return ExpressionCompilationHelper.BuildResultFunc(matched, func, innerCompiledFuncs, CompiledFunctionInputType.Constant);
            }

            private CompiledFunc MakeDateTimeGetUTCDateFunc(List<CompiledFunc> innerCompiledFuncs, string funcName)
            {
                // Works like GETDATE, except that it captures UTC time once when the function is
                // built.
                var now = DateTime.UtcNow;
                var getDate = new FunctionDef
                {
                    Signature = "public static DateTime GetDate()",
                    Parameters = new List<ParameterDef>(),
                    Implement = ExpressionCompilationHelper.Signature(() => now),
                    ResultValueType = typeof(DateTime)
                };

                var matched = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, getDate);
                var bindedParameters = ExpressionCompilationHelper.BindParameters(matched.Parameters, innerCompiledFuncs, true);
                var func = matched.Implement(bindedParameters);
                return ExpressionCompilationHelper.BuildResultFunc(matched, func, innerCompiledFuncs, CompiledFunctionInputType.Constant);
            }
        }

        #endregion

        #region Mathemetical functions

        partial class ExecuteMathFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Only the constructor is declared in this part; it passes the data context and
            /// expression to the base class.
            /// </summary>
            public ExecuteMathFunctionContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression) : base(dataContext, expression) { }
        }

        #endregion

    }
}
