/*
 * Implements the executor's advanced scalar functions: fiscal year, month and quarter from a date,
 * bucketing a number into interval labels (Category and CustomCategory), building and indexing
 * arrays, and reading a scalar or a JSON fragment from a JSON value by path. Each MakeFunc_ method
 * describes one function as a FunctionDef. It then lets ExpressionCompilationHelper match that
 * description against the already compiled argument functions, binds the arguments to the
 * parameters, and wraps the produced delegate for the requested input type. The static methods in
 * the implementation region are the per-call bodies those delegates run. They read only their
 * arguments, apart from the _tokenTypes set used by the two JSON functions.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow>
    {
        private partial class ExecuteAdvancedFunctionContext: ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Choices for where Category gathers values outside [min, max]. All carries both bits
            /// of LessThanMin and GreaterThanMax, but Category tests each value by equality, so All
            /// is matched by name rather than by bit tests.
            /// </summary>
            private enum OutsideRangeOption
            {
                None = 0,
                LessThanMin = 0x1,
                GreaterThanMax = 0x2,
                All = 0x3
            }
            /// <summary>
            /// Chooses which end of each bucket is closed. IncludeLeft_ExcludeRight gives buckets
            /// like [a,b) and ExcludeLeft_IncludeRight gives (a,b]; Category and CustomCategory
            /// both use it.
            /// </summary>
            private enum RangeOption
            {
                IncludeLeft_ExcludeRight,
                ExcludeLeft_IncludeRight
            }
            /// <summary>
            /// Compiles FiscalYear from its argument functions, following the same four steps used
            /// by every MakeFunc_ method in this class: describe the candidate signatures, match
            /// one, bind the arguments, then wrap the implementation delegate.
            /// </summary>
            private static CompiledFunc MakeFunc_FiscalYear(List<CompiledFunc> innerCompiledFuncs,
                                                           string funcName,
                                                           CompiledFunctionInputType inputType)
            {
                var signature1 =
                     new FunctionDef()
                     {
#pragma warning disable format
                         Signature = $"public static int FiscalYear(DateTime date, int startMonthOfFiscalYear)",
                         Parameters = new List<ParameterDef>()
                         {
                            new ParameterDef("date", typeof(DateTime), null, ParameterType.Required),
                            new ParameterDef("startMonthOfFiscalYear", typeof(int), null, ParameterType.Required),
                         },
                         Implement = ExpressionCompilationHelper.Signature<DateTime, int, int>(FiscalYear),
                         ResultValueType = typeof(int)
#pragma warning restore format
                     };

                // Picks the FunctionDef that fits funcName and the compiled arguments; its
                // Parameters then drive the binding step, so matching must come first.
                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                      innerCompiledFuncs,
                      new[] { signature1 });

                // Binds each compiled argument function to a parameter of the chosen signature;
                // the bindings are what Implement needs to build the per-call delegate.
                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                    innerCompiledFuncs,
                                                                    true);

                // Implement was set from ExpressionCompilationHelper.Signature over the static
                // body, so this yields a delegate that evaluates the bound arguments and calls
                // FiscalYear.
                var compiledFunc = signature.Implement(paramBindings);

                // Wraps the delegate with the signature's result type and the compiled arguments,
                // shaped for the requested input type.
                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                     compiledFunc,
                                                     innerCompiledFuncs,
                                                     inputType);
            }

            /// <summary>
            /// Compiles CustomCategory. The trailing categoryDefinitions parameter is of the Params
            /// kind, so every argument after rangeOption is gathered into one object array. The
            /// result type is object because a value that fits no category yields DBNull.Value
            /// rather than a string.
            /// </summary>
            private static CompiledFunc MakeFunc_CustomCategory(List<CompiledFunc> innerCompiledFuncs,
                                                           string funcName,
                                                           CompiledFunctionInputType inputType)
            {
                var signature1 =
                     new FunctionDef()
                     {
#pragma warning disable format
                         Signature = $"public static string CustomCategory(double value, RangeOption rangeOption, params object[] categoryDefinitions)",
                         Parameters = new List<ParameterDef>()
                         {
                            new ParameterDef("value", typeof(double), null, ParameterType.Required),
                            new ParameterDef("rangeOption", typeof(RangeOption), null, ParameterType.Required),
                            new ParameterDef("categoryDefinitions", typeof(object[]), null, ParameterType.Params),
                         },
                         Implement = ExpressionCompilationHelper.Signature<double, RangeOption, object[], object>(CustomCategory),
                         ResultValueType = typeof(object)
#pragma warning restore format
                     };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                      innerCompiledFuncs,
                      new[] { signature1 });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                    innerCompiledFuncs,
                                                                    true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                     compiledFunc,
                                                     innerCompiledFuncs,
                                                     inputType);
            }
            /// <summary>
            /// Compiles Category, whose six arguments are all required; the result is the bucket
            /// label as a string, empty when the value falls in no labelled bucket.
            /// </summary>
            private static CompiledFunc MakeFunc_Category(List<CompiledFunc> innerCompiledFuncs,
                                                          string funcName,
                                                          CompiledFunctionInputType inputType)
            {
                var signature1 =
                     new FunctionDef()
                     {
#pragma warning disable format
                         Signature = $"public static string Category(double value, RangeOption rangeOption, OutsideRangeOption outsideRangeOption, double min, double max, double step)",
                         Parameters = new List<ParameterDef>()
                         {
                            new ParameterDef("value", typeof(double), null, ParameterType.Required),
                            new ParameterDef("rangeOption", typeof(RangeOption), null, ParameterType.Required),
                            new ParameterDef("outsideRangeOption", typeof(OutsideRangeOption), null, ParameterType.Required),
                            new ParameterDef("min", typeof(double), null, ParameterType.Required ),
                            new ParameterDef("max", typeof(double), null, ParameterType.Required ),
                            new ParameterDef("step", typeof(double), null, ParameterType.Required ),
                         },
                         Implement = ExpressionCompilationHelper.Signature<double, RangeOption, OutsideRangeOption, double, double, double, string>(Category),
                         ResultValueType = typeof(string)
#pragma warning restore format
                     };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                      innerCompiledFuncs,
                      new[]{
                          signature1,
                          signature1,
                      });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                               innerCompiledFuncs,
                                                                               true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                                   compiledFunc,
                                                                   innerCompiledFuncs,
                                                                   inputType);
            }
            /// <summary>
            /// Compiles Array, whose single Params parameter collects any number of arguments; it
            /// is declared with an empty object array as its default and with
            /// ConfigNullValueStrategy(true, true).
            /// </summary>
            private static CompiledFunc MakeFunc_Array(List<CompiledFunc> innerCompiledFuncs,
                                                        string funcName,
                                                        CompiledFunctionInputType inputType)
            {
                var signature1 =
                    new FunctionDef()
                    {
#pragma warning disable format
                        Signature = $"public static object[] Array(params object[] objects)",
                        Parameters = new List<ParameterDef>()
                        {
                            new  ParameterDef("objects", typeof(object[]), new object[0], ParameterType.Params).ConfigNullValueStrategy(true, true)
                        },
                        Implement = ExpressionCompilationHelper.Signature<object[], object[]>(Array),
                        ResultValueType = typeof(object[])
#pragma warning restore format
                    };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                                                                           innerCompiledFuncs,
                                                                           new[] { signature1 });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                               innerCompiledFuncs,
                                                                               true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                                    compiledFunc,
                                                                    innerCompiledFuncs,
                                                                    inputType);
            }
            /// <summary>
            /// Compiles FiscalMonth over a date and the starting month of the fiscal year, with an
            /// int result.
            /// </summary>
            private static CompiledFunc MakeFunc_FiscalMonth(List<CompiledFunc> innerCompiledFuncs,
                                                            string funcName,
                                                            CompiledFunctionInputType inputType)
            {
                var signature1 =
                     new FunctionDef()
                     {
#pragma warning disable format
                         Signature = $"public static int FiscalMonth(DateTime date, int startMonthOfFiscalYear)",
                         Parameters = new List<ParameterDef>()
                         {
                            new ParameterDef("date", typeof(DateTime), null, ParameterType.Required),
                            new ParameterDef("startMonthOfFiscalYear", typeof(int), null, ParameterType.Required),
                         },
                         Implement = ExpressionCompilationHelper.Signature<DateTime, int, int>(FiscalMonth),
                         ResultValueType = typeof(int)
#pragma warning restore format
                     };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                      innerCompiledFuncs,
                      new[] { signature1 });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                    innerCompiledFuncs,
                                                                    true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                     compiledFunc,
                                                     innerCompiledFuncs,
                                                     inputType);
            }

            /// <summary>
            /// Compiles FiscalQuarter; the same two arguments as FiscalMonth, since the quarter is
            /// derived from the fiscal month.
            /// </summary>
            private static CompiledFunc MakeFunc_FiscalQuarter(List<CompiledFunc> innerCompiledFuncs,
                                                             string funcName,
                                                             CompiledFunctionInputType inputType)
            {
                var signature1 =
                     new FunctionDef()
                     {
#pragma warning disable format
                         Signature = $"public static int FiscalQuarter(DateTime date, int startMonthOfFiscalYear)",
                         Parameters = new List<ParameterDef>()
                         {
                            new ParameterDef("date", typeof(DateTime), null, ParameterType.Required),
                            new ParameterDef("startMonthOfFiscalYear", typeof(int), null, ParameterType.Required),
                         },
                         Implement = ExpressionCompilationHelper.Signature<DateTime, int, int>(FiscalQuarter),
                         ResultValueType = typeof(int)
#pragma warning restore format
                     };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                      innerCompiledFuncs,
                      new[] { signature1 });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                    innerCompiledFuncs,
                                                                    true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                     compiledFunc,
                                                     innerCompiledFuncs,
                                                     inputType);
            }
            
            #region 实现
            /// <summary>
            /// Returns the interval label for value. The label is an open-ended interval when the
            /// outside-range option catches a value below min or above max. Otherwise it is the
            /// step-sized bucket between min and max that holds the value, or an empty string.
            /// Bounds are written with the value's default double formatting, so min=0.5 appears as
            /// "0.5".
            /// </summary>
            private static string Category(double value,
                                           RangeOption rangeOption,
                                           OutsideRangeOption outsideRangeOption,
                                           double min,
                                           double max,
                                           double step)
            {
                //范围外的值统一归类

                if (outsideRangeOption == OutsideRangeOption.LessThanMin ||
                    outsideRangeOption == OutsideRangeOption.All)
                {
                    //包含左边界
                    if (rangeOption == RangeOption.IncludeLeft_ExcludeRight)
                    {
                        // With left-closed buckets, min itself belongs to the first in-range
                        // bucket, so only values strictly below min go to "(-∞,min)".
                        if (value < min)
                        {
                            return $"(-∞,{min})";
                        }
                    }
                    //包含右边界
                    else if (rangeOption == RangeOption.ExcludeLeft_IncludeRight)
                    {
                        // With right-closed buckets, min is not inside any in-range bucket, so a
                        // value equal to min joins the below-range group "(-∞,min]".
                        if (value <= min)
                        {
                            return $"(-∞,{min}]";
                        }
                    }
                }
                if (outsideRangeOption == OutsideRangeOption.GreaterThanMax ||
                    outsideRangeOption == OutsideRangeOption.All)
                {
                    //包含左边界
                    if (rangeOption == RangeOption.IncludeLeft_ExcludeRight)
                    {
                        // With left-closed buckets, the last in-range bucket excludes max, so max
                        // itself is caught here as "[max,∞)".
                        if (value >= max)
                        {
                            return $"[{max},∞)";
                        }
                    }
                    //包含右边界
                    else if (rangeOption == RangeOption.ExcludeLeft_IncludeRight)
                    {
                        // With right-closed buckets, max closes the last in-range bucket, so only
                        // values strictly above max go to "(max,∞)".
                        if (value > max)
                        {
                            return $"({max},∞)";
                        }
                    }
                }

                //范围内的归类
                //包含左边界
                if (rangeOption == RangeOption.IncludeLeft_ExcludeRight)
                {
                    // double.MinValue marks the pseudo-bucket below min. A value landing there
                    // gets an empty string, which happens when the outside-range option did not
                    // already claim it.
                    var lower = double.MinValue;
                    // Example: min=0, max=10, step=3 gives the buckets [0,3), [3,6), [6,9), then
                    // [9,10) from the tail check after the loop. A step of zero or less never
                    // moves upper forward, so the loop gives up after its first pass.
                    for (double upper = min; upper < max; upper += step)
                    {
                        // Buckets are tested in ascending order and the first hit wins, so each
                        // value maps to exactly one label.
                        if (lower <= value && value < upper)
                        {
                            // This is the (MinValue, min) pseudo-bucket, so the value is below min
                            // and there is no in-range label to give.
                            if (lower == double.MinValue)
                            {
                                return string.Empty;
                            }
                            return $"[{lower},{upper})";
                        }
                        // The check runs after the first bucket test, so a zero or negative step
                        // still reports a value below min, but returns empty for anything else
                        // instead of looping without advancing.
                        if (step <= 0)
                        {
                            return string.Empty;
                        }
                        lower = upper;
                    }

                    // Covers the partial bucket between the last step boundary and max when max -
                    // min is not a multiple of step. When it is a multiple, lower already equals
                    // max here and the test fails.
                    if (lower <= value && value < max)
                    {
                        return $"[{lower},{max})";
                    }
                }
                //包含右边界
                else if (rangeOption == RangeOption.ExcludeLeft_IncludeRight)
                {
                    // Example with min=0, max=10, step=5: the loop tests (MinValue,0], then (0,5],
                    // then (5,10]. A value of 7 returns "(5,10]" and a value of 0 returns empty.
                    // The tail check below is only reached for a value above 10 and does not match
                    // it.
                    var lower = double.MinValue;
                    // The loop runs while upper <= max, unlike the left-closed branch, so a bucket
                    // ending exactly at max is produced inside the loop.
                    for (double upper = min; upper <= max; upper += step)
                    {
                        if (lower < value && value <= upper)
                        {
                            if (lower == double.MinValue)
                            {
                                return string.Empty;
                            }
                            return $"({lower},{upper}]";
                        }
                        if (step <= 0)
                        {
                            return string.Empty;
                        }
                        lower = upper;
                    }

                    // Catches the partial last bucket ending at max when the step boundaries
                    // overshoot it.
                    if (lower < value && value <= max)
                    {
                        return $"({lower},{max}]";
                    }
                }

                // Reached for values above max when GreaterThanMax is not set, for max itself
                // under None with left-closed buckets, and for an unknown rangeOption.
                return string.Empty;
            }
            /// <summary>
            /// Finds the first category whose bounds contain value. categoryDefinitions is read as
            /// consecutive triples of left bound, label and right bound. Example with
            /// IncludeLeft_ExcludeRight and ["min","Low",10, 10,"Mid",20, 20,"High","max"]: a value
            /// of 15 fails [MinValue,10) and passes [10,20), so it returns "Mid". The label is
            /// converted with Convert.ToString.
            /// </summary>
            private static object CustomCategory(double value, RangeOption rangeOption, params object[] categoryDefinitions)
            {
                // Every category needs exactly three entries, so a count that is not a multiple of
                // three is rejected before any lookup, even when an earlier triple would have
                // matched.
                if (categoryDefinitions.Length % 3 != 0)
                {
                    throw new ArgumentException(nameof(categoryDefinitions));
                }

                // For seven definitions this check has already thrown; for nine, n is 3.
                int n = categoryDefinitions.Length / 3;


                //包含左边界
                Func<double, double, double, bool> validateCategoryByDefinition =
                       rangeOption == RangeOption.IncludeLeft_ExcludeRight
                    ? (v, left, right) => left <= v && v < right
                    : (v, left, right) => left < v && v <= right;

                // Triples are tried in their given order and the first match returns, so
                // overlapping ranges resolve to the earlier label.
                for (int i = 0; i < n; i++)
                {
                    var left_obj = categoryDefinitions[i * 3];
                    var left = left_obj is string r1 && StringComparer.InvariantCultureIgnoreCase.Equals(r1, "min")
                            ? double.MinValue
                            : Convert.ToDouble(left_obj);
                    var right_obj = categoryDefinitions[i * 3 + 2];
                    // Likewise "max" in any case becomes double.MaxValue for an unbounded upper
                    // end.
                    var right = right_obj is string r2 && StringComparer.InvariantCultureIgnoreCase.Equals(r2, "max")
                            ? double.MaxValue
                            : Convert.ToDouble(right_obj);
                    // Uses the bound comparison chosen once from rangeOption, so a value equal to
                    // a shared boundary belongs to the category on its closed side.
                    if (validateCategoryByDefinition(value, left, right))
                    {
                        return Convert.ToString(categoryDefinitions[i * 3 + 1]);
                    }
                }

                // No triple matched; DBNull.Value is why the compiled result type is object, not
                // string.
                return DBNull.Value;
            }
            /// <summary>
            /// Returns the params array as received, so Array(1, "a") yields a two-element object
            /// array and a call with no arguments yields an empty one.
            /// </summary>
            private static object[] Array(params object[] objects)
            {
                return objects;
            }
            /// <summary>
            /// Months before the start month count toward the previous fiscal year. With start
            /// month 4, a month-2 date in year Y gives Y - 1 and a month-5 date gives Y. This
            /// method does not check the range of startMonthOfFiscalYear.
            /// </summary>
            private static int FiscalYear(DateTime date, int startMonthOfFiscalYear)
            {
                // 当前日期的月份小于会计开始月，则认为是上一个会计年
                if (date.Month < startMonthOfFiscalYear)
                {
                    // Example: startMonthOfFiscalYear=10 and a month-9 date in year Y gives Y - 1.
                    return date.Year - 1;
                }
                return date.Year;
            }
            /// <summary>
            /// Returns the 1-based position of the date's month within a fiscal year that starts at
            /// startMonthOfFiscalYear.
            /// </summary>
            private static int FiscalMonth(DateTime date, int startMonthOfFiscalYear)
            {
                // The start month must lie within 1 to 12; both checks below throw the same
                // GcException for a value outside that range.
                if (startMonthOfFiscalYear > 12)
                {
                    throw new GcException(GcErrorCode.FiscalMonth_StartMonthOfFiscalYearGreaterThan12);
                }

                if (startMonthOfFiscalYear < 1)
                {
                    throw new GcException(GcErrorCode.FiscalMonth_StartMonthOfFiscalYearGreaterThan12);
                }

                // Counts months from the start month. With a start of 4, month 4 gives 1 and month
                // 12 gives 9.
                var month = date.Month - startMonthOfFiscalYear + 1;
                if (month > 0)
                {
                    return month;
                }

                // A non-positive count means the month comes before the start month in the
                // calendar year, so 12 is added. With a start of 4, month 3 gives 0 and then 12.
                return month + 12;
            }
            /// <summary>
            /// Integer division groups fiscal months 1-3, 4-6, 7-9 and 10-12 into quarters 1 to 4.
            /// With a start of 4, month 12 gives fiscal month 9, then (8 / 3) + 1 = 3. Range checks
            /// come from FiscalMonth.
            /// </summary>
            private static int FiscalQuarter(DateTime date, int startMonthOfFiscalYear)
            {
                return ((FiscalMonth(date, startMonthOfFiscalYear) - 1) / 3) + 1;
            }
            /// <summary>
            /// Compiles JsonValue. jsonExpression is declared as object rather than string, so JSON
            /// held in other value types reaches JsonHelper.TryGetJToken unconverted.
            /// </summary>
            private static CompiledFunc MakeFunc_JsonValue(List<CompiledFunc> innerCompiledFuncs,
                                                           string funcName,
                                                           CompiledFunctionInputType inputType)
            {
                var signature1 =
                     new FunctionDef()
                     {
#pragma warning disable format
                         Signature = $"string JsonValue(string jsonExpression, string jsonPath)",
                         Parameters = new List<ParameterDef>()
                         {
                            new ParameterDef("jsonExpression", typeof(object), null, ParameterType.Required),
                            new ParameterDef("jsonPath", typeof(string), null, ParameterType.Required),
                         },
                         Implement = ExpressionCompilationHelper.Signature<object, string, string>(JsonValue),
                         ResultValueType = typeof(string)
#pragma warning restore format
                     };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                      innerCompiledFuncs,
                      new[] { signature1 });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                    innerCompiledFuncs,
                                                                    true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                     compiledFunc,
                                                     innerCompiledFuncs,
                                                     inputType);
            }
            /// <summary>
            /// Returns the scalar at jsonPath inside jsonObj as a string. Strict mode, taken from
            /// the JPathDescriptor, turns a missing match, a non-scalar match or unreadable JSON
            /// into a GcException; otherwise each of these yields null.
            /// </summary>
            private static string JsonValue(object jsonObj, string jsonPath)
            {
                JPathDescriptor jpath = new JPathDescriptor(jsonPath);

                // An empty or null path throws in both modes, before the input is looked at.
                if (string.IsNullOrEmpty(jsonPath))
                {
                    throw new GcException(GcErrorCode.JsonValue_InvalidJsonPathExpression);
                }

                // DBNull and the exact text "{}" short-circuit to null before parsing, even in
                // strict mode, so no strict-mode error is raised for them.
                if (jsonObj == DBNull.Value || (jsonObj is string strJsonObj && strJsonObj.Equals("{}")))
                {
                    return null;
                }

                // When the input cannot be read as a JToken, control skips to the strict-mode
                // check at the end.
                if (JsonHelper.TryGetJToken(jsonObj, out var token))
                {
                    // The path must resolve to a single token; no match gives a strict-mode error
                    // carrying the path, or null.
                    if (!JsonHelper.TryGetSingleJToken(token, jpath, out var node))
                    {
                        if (jpath.IsStrictMode)
                        {
                            throw new GcException(GcErrorCode.JsonValue_NoMatchedJsonNode).AddInfo(nameof(jpath.JsonPath), jpath.JsonPath);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (node.Type == JTokenType.Array || node.Type == JTokenType.Object)
                    {
                        // Arrays and objects are not scalars; JsonQuery is the function that
                        // returns them.
                        if (jpath.IsStrictMode)
                        {
                            throw new GcException(GcErrorCode.JsonValue_NonBasicType);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (_tokenTypes.Contains(node.Type))
                    {
                        // Node types in _tokenTypes give null without an error, in either mode.
                        return null;
                    }
                    else
                    {
                        // The as cast yields null if JTokenToStringValue returns anything other
                        // than a string.
                        return JsonHelper.JTokenToStringValue(node) as string;
                    }
                }

                // Reached only when TryGetJToken failed, so the input itself was not usable as
                // JSON.
                if (jpath.IsStrictMode)
                {
                    throw new GcException(GcErrorCode.JsonValue_InvalidJsonExpression);
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Compiles JsonQuery with the same parameters as JsonValue; only the implementation
            /// differs.
            /// </summary>
            private static CompiledFunc MakeFunc_JsonQuery(List<CompiledFunc> innerCompiledFuncs,
                                                           string funcName,
                                                           CompiledFunctionInputType inputType)
            {
                var signature1 =
                     new FunctionDef()
                     {
#pragma warning disable format
                         Signature = $"string JsonQuery(string jsonExpression, string jsonPath)",
                         Parameters = new List<ParameterDef>()
                         {
                            new ParameterDef("jsonExpression", typeof(object), null, ParameterType.Required),
                            new ParameterDef("jsonPath", typeof(string), null, ParameterType.Required),
                         },
                         Implement = ExpressionCompilationHelper.Signature<object, string, string>(JsonQuery),
                         ResultValueType = typeof(string)
#pragma warning restore format
                     };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                      innerCompiledFuncs,
                      new[] { signature1 });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                    innerCompiledFuncs,
                                                                    true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                     compiledFunc,
                                                     innerCompiledFuncs,
                                                     inputType);
            }

            /// <summary>
            /// Returns the JSON text of the single node at jsonPath. The null, empty-path, parse
            /// and no-match rules are the same as in JsonValue. The difference is that the match
            /// must produce JSON text from JsonHelper.JTokenAsJsonText rather than a scalar value.
            /// </summary>
            private static string JsonQuery(object jsonObj, string jsonPath)
            {
                JPathDescriptor jpath = new JPathDescriptor(jsonPath);

                if (string.IsNullOrEmpty(jsonPath))
                {
                    throw new GcException(GcErrorCode.JsonValue_InvalidJsonPathExpression);
                }

                // DBNull and the literal "{}" return null before parsing, as in JsonValue.
                if (jsonObj == DBNull.Value || (jsonObj is string strJsonObj && strJsonObj.Equals("{}")))
                {
                    return null;
                }

                // A failed parse falls through to the strict-mode check at the end.
                if (JsonHelper.TryGetJToken(jsonObj, out var token))
                {
                    if (!JsonHelper.TryGetSingleJToken(token, jpath, out var node))
                    {
                        if (jpath.IsStrictMode)
                        {
                            throw new GcException(GcErrorCode.JsonValue_NoMatchedJsonNode).AddInfo(nameof(jpath.JsonPath), jpath.JsonPath);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else if (_tokenTypes.Contains(node.Type))
                    {
                        return null;
                    }
                    else
                    {
                        // JsonHelper.JTokenAsJsonText is the one step that differs from JsonValue;
                        // its DBNull result is handled below.
                        var jsonvalue = JsonHelper.JTokenAsJsonText(node);
                        // DBNull.Value from JTokenAsJsonText is reported as
                        // JsonQuery_NonComplexType in strict mode and as null otherwise.
                        if (DBNull.Value == jsonvalue)
                        {
                            if (jpath.IsStrictMode)
                            {
                                throw new GcException(GcErrorCode.JsonQuery_NonComplexType);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            return jsonvalue as string;
                        }
                    }
                }

                // Reached only when the input could not be read as a JToken.
                if (jpath.IsStrictMode)
                {
                    throw new GcException(GcErrorCode.JsonValue_InvalidJsonExpression);
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Compiles GetItem. The array parameter is declared as System.Array, so any array
            /// value can be bound, and the index must be an int.
            /// </summary>
            private static CompiledFunc MakeFunc_GetItem(List<CompiledFunc> innerCompiledFuncs,
                                                        string funcName,
                                                        CompiledFunctionInputType inputType)
            {
                var signature1 =
                    new FunctionDef()
                    {
#pragma warning disable format
                        Signature = $"public static object GetItem(object[] array, int index)",
                        Parameters = new List<ParameterDef>()
                        {
                            new ParameterDef("array", typeof(Array), null, ParameterType.Required),
                            new ParameterDef("index", typeof(int), null, ParameterType.Required)
                        },
                        Implement = ExpressionCompilationHelper.Signature<object[], int, object>(GetItem),
                        ResultValueType = typeof(object)
#pragma warning restore format
                    };

                var signature = ExpressionCompilationHelper.MatchSignature(funcName,
                                                                           innerCompiledFuncs,
                                                                           new[] { signature1 });

                var paramBindings = ExpressionCompilationHelper.BindParameters(signature.Parameters,
                                                                               innerCompiledFuncs,
                                                                               true);

                var compiledFunc = signature.Implement(paramBindings);

                return ExpressionCompilationHelper.BuildResultFunc(signature,
                                                                    compiledFunc,
                                                                    innerCompiledFuncs,
                                                                    inputType);
            }
            /// <summary>
            /// Returns the element at a 0-based index. Any index outside 0 to Length - 1 throws
            /// GetItem_IndexOutOfRange instead of the runtime's own exception. Example: for a
            /// three-element array, index 2 is the last item and index 3 throws.
            /// </summary>
            private static object GetItem(Array array, int index)
            {
                // The bounds are checked before Array.GetValue, so a negative index and an index
                // equal to Length both produce the same GcException.
                if (index < 0 || index >= array.Length)
                {
                    throw new GcException(GcErrorCode.GetItem_IndexOutOfRange);
                }
                return array.GetValue(index);
            }
            #endregion
        }
    }
}
