/*
 * Compiles SQL-style math functions (Ceiling, Atan2, Atan, Asin, Acos, Abs) and string functions
 * into CompiledFunc delegates for the expression executor. ExecuteStringFunctionContext.MakeFunc
 * first compiles every sub-expression through a fresh ExecuteContext, rejects multi-valued
 * arguments, derives one input type from the arguments and then dispatches on the upper-cased
 * function name to a builder. Every builder shown here follows the same sequence: describe one or
 * more candidate overloads as FunctionDef objects, let ExpressionCompilationHelper.MatchSignature
 * pick one against the compiled arguments, bind the arguments to that overload's parameters,
 * invoke its Implement to get a delegate and wrap it with BuildResultFunc. The math builders are
 * static and share no state; the string builders are instance methods but only use their
 * arguments.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {

        partial class ExecuteMathFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Offers two Ceiling overloads so that MatchSignature can keep decimal inputs in
            /// decimal instead of forcing them through double; Math.Ceiling rounds toward positive
            /// infinity, so 2.1 gives 3 and -2.1 gives -2.
            /// </summary>
            static CompiledFunc MakeMathCeilingFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The Parameters list must agree with the Signature string and with the generic
                // arguments of Signature<double, double>, since binding uses Parameters while the
                // call goes through Implement.
                var doubleFunction = new FunctionDef
                {
                    Signature = "public static double Ceiling(double number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(double), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Ceiling),
                    ResultValueType = typeof(double),
                };
                // Same shape as the double overload; Math.Ceiling(decimal) returns a decimal, so
                // 12.30m gives 13m with no floating-point conversion.
                var decimalFunction = new FunctionDef
                {
                    Signature = "public static decimal Ceiling(decimal number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(decimal), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, decimal>(Math.Ceiling),
                    ResultValueType = typeof(decimal),
                };

                // MatchSignature receives the function name together with the compiled arguments
                // and the candidate list, and returns the FunctionDef whose Parameters and
                // Implement are used by every later step in this method.
                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        doubleFunction,
                        decimalFunction,
                    });

                // Binding is driven by the chosen overload's Parameters, so the result lines up
                // with that overload and not with whichever candidate was listed first.
                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                // Implement is the factory produced by ExpressionCompilationHelper.Signature;
                // invoking it with the bound parameters yields the delegate that performs the
                // actual Math call.
                var func = finalFunc.Implement.Invoke(boundParameters);
                // BuildResultFunc wraps the delegate using the caller's inputType, which MakeFunc
                // derived from the arguments (Constant, DataRow or DataScope), so the wrapped
                // result is tagged with how its inputs vary.
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Atan2 takes two doubles in the order y then x, matching Math.Atan2; for example y =
            /// 1 and x = 1 give about 0.785 (a quarter of pi), while y = 1 and x = -1 give about
            /// 2.356 because the signs of both values select the quadrant.
            /// </summary>
            static CompiledFunc MakeMathAtn2Func(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // There is only one candidate, so MatchSignature here just checks the arguments
                // against two required double parameters.
                var function = new FunctionDef
                {
                    Signature = "public static double Atan2(double y, double x)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("y", typeof(double), null, ParameterType.Required),
                        new ParameterDef("x", typeof(double), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double, double>(Math.Atan2),
                    ResultValueType = typeof(double),
                };

                // With a single candidate the outcome of matching is either this FunctionDef or
                // whatever MatchSignature does when the arguments do not fit.
                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Math.Atan returns an angle in radians within the range minus pi/2 to pi/2; Atan(1)
            /// is about 0.785.
            /// </summary>
            static CompiledFunc MakeMathATanFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Only a double overload exists, so decimal or integer arguments must be accepted
                // by MatchSignature for double or the match fails.
                var function = new FunctionDef
                {
                    Signature = "public static double Atan(double number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(double), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Atan),
                    ResultValueType = typeof(double),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Math.Asin is defined for inputs from -1 to 1 and returns NaN outside that range, so
            /// Asin(2) yields NaN rather than an exception; Asin(1) is about 1.571 (pi/2).
            /// </summary>
            static CompiledFunc MakeMathASinFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Single double overload, built exactly like the Atan definition above.
                var function = new FunctionDef
                {
                    Signature = "public static double Asin(double number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(double), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Asin),
                    ResultValueType = typeof(double),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Math.Acos has the same -1 to 1 domain as Asin and returns NaN beyond it; Acos(1) is
            /// 0 and Acos(-1) is about 3.142.
            /// </summary>
            static CompiledFunc MakeMathACosFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Single double overload; the steps after this definition are the shared match,
                // bind, invoke and wrap sequence.
                var function = new FunctionDef
                {
                    Signature = "public static double Acos(double number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(double), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Acos),
                    ResultValueType = typeof(double),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }


            /// <summary>
            /// Abs lists seven overloads (decimal, double, short, int, long, sbyte, float) so
            /// MatchSignature can return a result of the same numeric type as the argument.
            /// </summary>
            static CompiledFunc MakeMathAbsFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Decimal overload; Math.Abs(decimal) keeps the scale, so -1.50m becomes 1.50m.
                var DecimalFunction = new FunctionDef
                {
                    Signature = "public static decimal Abs(decimal number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(decimal), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<decimal, decimal>(Math.Abs),
                    ResultValueType = typeof(decimal),
                };
                // For double, Math.Abs returns positive infinity for negative infinity and NaN for
                // NaN without throwing.
                var doubleFunction = new FunctionDef
                {
                    Signature = "public static double Abs(double number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(double), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<double, double>(Math.Abs),
                    ResultValueType = typeof(double),
                };
                // For the integral overloads Math.Abs throws OverflowException on the type's
                // minimum value, because its positive counterpart does not fit: for short, -32768
                // throws while -32767 gives 32767.
                var shortFunction = new FunctionDef
                {
                    Signature = "public static short Abs(short number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(short), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<short, short>(Math.Abs),
                    ResultValueType = typeof(short),
                };

                // int overload; Math.Abs(int.MinValue) throws OverflowException, any other int
                // returns its magnitude.
                var intFunction = new FunctionDef
                {
                    Signature = "public static int Abs(int number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(int), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int>(Math.Abs),
                    ResultValueType = typeof(int),
                };

                // long overload, with the same OverflowException on long.MinValue.
                var longFunction = new FunctionDef
                {
                    Signature = "public static long Abs(long number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(long), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<long, long>(Math.Abs),
                    ResultValueType = typeof(long),
                };

                // sbyte overload; -128 throws OverflowException, -127 gives 127.
                var sbyteFunction = new FunctionDef
                {
                    Signature = "public static sbyte Abs(sbyte number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(sbyte), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<sbyte, sbyte>(Math.Abs),
                    ResultValueType = typeof(sbyte),
                };

                // float overload, behaving like the double one for infinities and NaN.
                var floatFunction = new FunctionDef
                {
                    Signature = "public static float Abs(float number)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("number", typeof(float), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<float, float>(Math.Abs),
                    ResultValueType = typeof(float),
                };

                // The candidate order here is decimal, double, short, int, long, sbyte, float; how
                // ties between widening conversions are settled is up to MatchSignature.
                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        DecimalFunction,
                        doubleFunction,
                        shortFunction,
                        intFunction,
                        longFunction,
                        sbyteFunction,
                        floatFunction,
                    });

                // The remaining steps are the same as in the other builders and act only on
                // whichever overload was matched.
                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }
        }

        partial class ExecuteStringFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Holds nothing of its own; the data context and the function expression go to the
            /// base class, and MakeFunc reads them back through DataContext and Expression.
            /// </summary>
            public ExecuteStringFunctionContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression)
                    : base(dataContext, expression)
            {
            }

            /// <summary>
            /// Compiles a string function call: its arguments are compiled first, then the builder
            /// named by the function name turns them into one CompiledFunc.
            /// </summary>
            public override CompiledFunc MakeFunc()
            {
                // The cast assumes this context was created for a FunctionExpression; any other
                // expression type makes the cast throw InvalidCastException.
                var me = (FunctionExpression)Expression;
                // Each argument is compiled recursively through a new ExecuteContext sharing the
                // same DataContext, and ToList runs that compilation once, so the checks below and
                // the chosen builder all see the same list.
                var innerCompiledFuncs = me.SubExpressions.Select(
                        f => new ExecuteContext<TSourceRow>(DataContext, f).MakeFunc()).ToList();

                // The name is kept in its original casing because it goes into error info and to
                // the builders; only the switch below compares it upper-cased.
                var funcName = me.FunctionName;

                // An argument that produces multiple values cannot be fed into a string function,
                // so compilation stops here with the function name attached to the exception.
                if (innerCompiledFuncs.Any(f => f.FunctionOutputType == CompiledFunctionOutputType.MultipleValues))
                {
                    throw new GcException(GcExceptionMessage.OutputParametersIsNotSupportedInInnerStringFunc)
                        .AddInfo("FunctionName", funcName);
                }

                // The combined input type is the most variable of the arguments' types: any
                // DataScope argument wins, all Constant stays Constant, and anything else becomes
                // DataRow.
                CompiledFunctionInputType inputType;
                // Checked first so that one DataScope argument decides the result even if other
                // arguments are DataRow or Constant; for example [Constant, DataScope] gives
                // DataScope.
                if (innerCompiledFuncs.Any(f => f.FunctionInputType == CompiledFunctionInputType.DataScope))
                {
                    inputType = CompiledFunctionInputType.DataScope;
                }
                else if (innerCompiledFuncs.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant))
                {
                    // All returns true for an empty list, so a call with no arguments is also
                    // treated as Constant.
                    inputType = CompiledFunctionInputType.Constant;
                }
                else
                {
                    // Reached when at least one argument is DataRow and none is DataScope, for
                    // example [Constant, DataRow].
                    inputType = CompiledFunctionInputType.DataRow;
                }

                // ToUpper() makes the match case-insensitive, so "len", "Len" and "LEN" all reach
                // the same builder. It uses the invariant culture, so the match does not depend on
                // the casing rules of the current culture.
                switch (funcName.ToUpperInvariant())
                {
                    // Each case hands the original funcName and the same compiled arguments and
                    // input type to its builder, which picks the overload by argument count and
                    // types.
                    case "CONCAT":
                        return MakeStringConcatFunc(innerCompiledFuncs, funcName, inputType);
                    case "FORMAT":
                        return MakeStringFormatFunc(innerCompiledFuncs, funcName, inputType);
                    case "INDEXOF":
                        return MakeStringIndexOfFunc(innerCompiledFuncs, funcName, inputType);
                    case "ISNULL":
                        return MakeStringIsNullFunc(innerCompiledFuncs, funcName, inputType);
                    case "LEFT":
                        return MakeStringLeftFunc(innerCompiledFuncs, funcName, inputType);
                    case "LEN":
                        return MakeStringLenFunc(innerCompiledFuncs, funcName, inputType);
                    case "LOWER":
                        return MakeStringLowerFunc(innerCompiledFuncs, funcName, inputType);
                    case "LTRIM":
                        return MakeStringLTrimFunc(innerCompiledFuncs, funcName, inputType);
                    case "REPLACE":
                        return MakeStringReplaceFunc(innerCompiledFuncs, funcName, inputType);
                    case "REPLICATE":
                        return MakeStringReplicateFunc(innerCompiledFuncs, funcName, inputType);
                    case "REVERSE":
                        return MakeStringReverseFunc(innerCompiledFuncs, funcName, inputType);
                    case "RIGHT":
                        return MakeStringRightFunc(innerCompiledFuncs, funcName, inputType);
                    case "RTRIM":
                        return MakeStringRTrimFunc(innerCompiledFuncs, funcName, inputType);
                    case "SUBSTRING":
                        return MakeStringSubStringFunc(innerCompiledFuncs, funcName, inputType);
                    case "TOSTRING":
                        return MakeStringToStringFunc(innerCompiledFuncs, funcName, inputType);
                    case "TRIM":
                        return MakeStringTrimFunc(innerCompiledFuncs, funcName, inputType);
                    case "UPPER":
                        return MakeStringUpperFunc(innerCompiledFuncs, funcName, inputType);
                    case "TOTIMESPANSTRING":
                        return MakeStringToTimeSpanString(innerCompiledFuncs, funcName, inputType);

                    // Names outside the list, such as an unknown or misspelled function, fail here
                    // with the original name attached.
                    default:
                        throw new GcException(GcExceptionMessage.InnerStringFuncNotExist)
                            .AddInfo("FunctionName", funcName);
                }
            }

            /// <summary>
            /// ToUpper with no culture argument is culture-sensitive and follows the current
            /// culture of the running thread when it converts characters.
            /// </summary>
            CompiledFunc MakeStringUpperFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Single overload taking and returning string, so the argument must be matched as
                // a string by MatchSignature.
                var function = new FunctionDef
                {
                    Signature = "public static string Upper(string value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(
                       s => s.ToUpper()),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Removes only space, tab, carriage return and line feed from both ends; other
            /// whitespace characters such as a non-breaking space are kept, so "  a\t\n" becomes
            /// "a".
            /// </summary>
            CompiledFunc MakeStringTrimFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The explicit character array restricts trimming to these four characters instead
                // of every Unicode whitespace character that the parameterless Trim would remove.
                var function = new FunctionDef
                {
                    Signature = "public static string Trim(string value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(
                       s => s.Trim(new char[] {' ', '\t', '\r', '\n'})),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Declares its parameter as object, so an argument of any type can match and is turned
            /// into text through its own ToString override, for example 42 gives "42".
            /// </summary>
            CompiledFunc MakeStringToStringFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The result type is string regardless of the argument type, which lets the outer
                // expression treat the value as text.
                var function = new FunctionDef
                {
                    Signature = "public static string ToString(object value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(object), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, string>(
                       s => s.ToString()),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Offers a three-argument overload (value, start, length) and a two-argument overload
            /// (value, start); MatchSignature chooses between them by the argument count and types.
            /// </summary>
            CompiledFunc MakeStringSubStringFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Passes startIndex and length to FunctionHelper.Substring as given, and casts its
                // result to string.
                var function1 = new FunctionDef
                {
                    Signature = "public static string SubString(string value, int startIndex, int length)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("startIndex", typeof(int), null, ParameterType.Required),
                        new ParameterDef("length", typeof(int), null, ParameterType.Required)

                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, int, string>(
                        (str, startIndex, length) => (string)FunctionHelper.Substring(str, startIndex, length)),
                    ResultValueType = typeof(string),
                };
                // The two-argument form takes the rest of the string: a start of 1 or below is
                // raised to 1, so SUBSTRING(value, 0) and SUBSTRING(value, -3) both start at 1,
                // while SUBSTRING(value, 5) starts at 5; the full string length is passed as the
                // length argument.
                var function2 = new FunctionDef
                {
                    Signature = "public static string SubString(string value, int startIndex)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("startIndex", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(
                        (str, startIndex) => (string)FunctionHelper.Substring(
                        str,
                        (startIndex > 1) ? startIndex : 1, // 与SQLvb保持一致
                        str.Length)),
                    ResultValueType = typeof(string),
                };


                // Both overloads are offered together so a call with two arguments and a call with
                // three arguments are both accepted under the same function name.
                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function1, function2,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Mirrors TRIM but only removes the four characters from the end, so " a \r\n" becomes
            /// " a".
            /// </summary>
            CompiledFunc MakeStringRTrimFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var function = new FunctionDef
                {
                    Signature = "public static string RTrim(string value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(
                       s => s.TrimEnd(new char[] {' ', '\t', '\r', '\n'})),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// The extraction logic lives in FunctionHelper.Right; this builder only declares the
            /// (string, int) signature for it.
            /// </summary>
            CompiledFunc MakeStringRightFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The length parameter is int, so a non-integer argument must be accepted as int
                // by MatchSignature.
                var function = new FunctionDef
                {
                    Signature = "public static string Right(string value, int length)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("length", typeof(int), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(FunctionHelper.Right),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Reverses the string character by character through LINQ Reverse, so "abc" becomes
            /// "cba".
            /// </summary>
            CompiledFunc MakeStringReverseFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // ToArray materializes the reversed sequence because the string constructor needs
                // a char array.
                var function = new FunctionDef
                {
                    Signature = "public static string Reverse(string value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(
                       s => new string(s.Reverse().ToArray())),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Repeats the value the given number of times: ("ab", 3) gives "ababab" and ("ab", 0)
            /// gives an empty string; Enumerable.Repeat throws ArgumentOutOfRangeException for a
            /// negative count.
            /// </summary>
            CompiledFunc MakeStringReplicateFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The delegate is built as a local before the FunctionDef, which is why the later
                // invoked delegate is named func2 instead of func.
                var func = new Func<string, int, string>((value, times) => string.Concat(Enumerable.Repeat(value, times)));
                var function = new FunctionDef
                {
                    Signature = "public static string Replicate(string value, int times)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("times", typeof(int), null, ParameterType.Required)

                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(func),
                    ResultValueType = typeof(string),
                };

                // Single candidate; value must match string and times must match int.
                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                // Invoking Implement yields the delegate that wraps func; func2 is the one passed
                // on to BuildResultFunc.
                var func2 = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func2, innerCompiledFuncs, inputType);
            }


            /// <summary>
            /// Uses string.Replace, which replaces every occurrence and compares ordinally and
            /// case-sensitively, so ("a-b-c", "-", "+") gives "a+b+c"; string.Replace throws
            /// ArgumentException when the pattern is empty.
            /// </summary>
            CompiledFunc MakeStringReplaceFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // All three parameters are strings and required, so a call must supply value,
                // pattern and replacement in that order.
                var function = new FunctionDef
                {
                    Signature = "public static string Replace(string value, string pattern, string replacement)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("pattern", typeof(string), null, ParameterType.Required),
                        new ParameterDef("replacement", typeof(string), null, ParameterType.Required)

                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, string, string>(
                    (value, pattern, replacement) => value.Replace(pattern, replacement)),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Mirrors TRIM but only removes the four characters from the start, so "\t a " becomes
            /// "a ".
            /// </summary>
            CompiledFunc MakeStringLTrimFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The character set here is the same as in TRIM and RTRIM, so the three trimming
                // functions agree on what counts as blank.
                var function1 = new FunctionDef
                {
                    Signature = "public static string LTrim(string value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(
                       s => s.TrimStart(new char[] {' ', '\t', '\r', '\n'})),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function1,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// ToLower with no culture argument follows the current culture, in the same way as the
            /// UPPER builder.
            /// </summary>
            CompiledFunc MakeStringLowerFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var function = new FunctionDef
                {
                    Signature = "public static string Lower(string value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>(
                        s => s.ToLower()),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Returns the number of UTF-16 code units, counting leading and trailing spaces, so "
            /// ab " gives 5; the result type is int, not string.
            /// </summary>
            CompiledFunc MakeStringLenFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Declaring ResultValueType as int lets the outer expression use the length in
                // numeric comparisons and arithmetic.
                var function = new FunctionDef
                {
                    Signature = "public static int Len(string value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int>(
                        s => s.Length),
                    ResultValueType = typeof(int),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Like RIGHT, the work is done by FunctionHelper.Left and this builder only declares
            /// its (string, int) signature.
            /// </summary>
            CompiledFunc MakeStringLeftFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var function = new FunctionDef
                {
                    Signature = "public static string Left(string value, int length)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("length", typeof(int), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, int, string>(FunctionHelper.Left),
                    ResultValueType = typeof(string),
                };

                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function,
                    });

                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }


            /// <summary>
            /// Two overloads share the name: with one argument it returns a bool from
            /// FunctionHelper.IsNull, with two arguments it returns an object from the other
            /// FunctionHelper.IsNull overload.
            /// </summary>
            CompiledFunc MakeStringIsNullFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // Only the IsNull parameters in this file carry ConfigNullValueStrategy, with
                // allowNullValue set to true and defaultNullValueIsDBNull set to false; every
                // other ParameterDef uses the constructor alone.
                var function1 = new FunctionDef
                {
                    Signature = "public static bool IsNull(object value)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value", typeof(object), null, ParameterType.Required).
                        ConfigNullValueStrategy(allowNullValue:true,defaultNullValueIsDBNull:false)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, bool>(
                        FunctionHelper.IsNull),
                    ResultValueType = typeof(bool),
                };
                // Both parameters get the same null strategy; the Type that FunctionHelper.IsNull
                // reports through its out parameter is discarded, so only the returned object
                // reaches the result.
                var function2 = new FunctionDef
                {
                    Signature = "public static object IsNull(object value1, object value2)",
                    Parameters = new List<ParameterDef> {
                        new ParameterDef("value1", typeof(object), null, ParameterType.Required).ConfigNullValueStrategy(allowNullValue:true,defaultNullValueIsDBNull:false),
                        new ParameterDef("value2", typeof(object), null, ParameterType.Required).ConfigNullValueStrategy(allowNullValue:true,defaultNullValueIsDBNull:false),
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, object, object>(
                        (o1, o2) => FunctionHelper.IsNull(o1, o2, out Type _)),
                    ResultValueType = typeof(object),
                };

                // Because the overloads differ in argument count, a one-argument call and a
                // two-argument call resolve to different result types, bool or object.
                var finalFunc = ExpressionCompilationHelper.MatchSignature(
                    funcName,
                    innerCompiledFuncs,
                    new[]
                    {
                        function1, function2
                    });

                // The remaining steps are the shared sequence, applied to whichever of the two
                // IsNull overloads was matched.
                var boundParameters = ExpressionCompilationHelper.BindParameters(
                    finalFunc.Parameters, innerCompiledFuncs, true);
                var func = finalFunc.Implement.Invoke(boundParameters);
                return ExpressionCompilationHelper.BuildResultFunc(finalFunc, func, innerCompiledFuncs, inputType);
            }
        }

    }
}
