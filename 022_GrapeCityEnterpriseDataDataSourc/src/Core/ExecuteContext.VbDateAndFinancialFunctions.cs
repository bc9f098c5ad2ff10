/*
 * Turns date-and-time and financial function calls in an expression into CompiledFunc objects,
 * with one static factory per function. Each factory describes its one supported signature as a
 * FunctionDef. The FunctionDef's ordered ParameterDef list mirrors the argument types of a
 * delegate over a VisualBasicReplacement DateAndTime or Financial member. Every factory then runs
 * the same four ExpressionCompilationHelper steps: match the call's name and already-compiled
 * argument funcs against that single definition, bind the arguments to its parameters, pass the
 * bound parameters to Implement, and wrap the result with BuildResultFunc for the requested input
 * type. The factories share no state; each call builds a fresh FunctionDef.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {
        private partial class ExecuteVBFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Builds Timer, which takes no arguments. Its empty Parameters list is the shape
            /// handed to both matching and binding, so a call to it carries no argument funcs that
            /// need a parameter.
            /// </summary>
            static CompiledFunc MakeFunc_Timer(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // A property has no method group that could be converted to a delegate, so
                // Implement wraps the property read in a parameterless lambda. The factories for
                // functions with arguments use the new Func<...>(member) form instead.
                var funcDef = new FunctionDef
                {
                    Signature = "public static DateTime Timer (Property)",
                    Parameters = new List<ParameterDef>
                    {
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        () => GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.Timer
                    ),
                    ResultValueType = typeof(double)
                };

                // Only this one candidate definition is offered. The returned definition, not
                // funcDef, feeds the later steps, so binding and building follow whatever the
                // match selected.
                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                // Binding works from the matched definition's parameter list and the call's
                // argument funcs. Every factory here passes true, so changing it in one place
                // would make that function bind differently from all the others.
                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                // Implement receives the bound parameters in the order of the Parameters list. For
                // Timer that list is empty, so nothing is bound.
                var binaryFunc = matchedFuncDef.Implement(paras);

                // The matched definition, the implementation, the original argument funcs and the
                // input type all go to BuildResultFunc together, so all four must come from this
                // same call.
                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds TimeOfDay in the same way as Timer: there are no parameters, and the property
            /// read is wrapped in a lambda. Its ResultValueType is DateTime.
            /// </summary>
            static CompiledFunc MakeFunc_TimeOfDay(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static DateTime TimeOfDay (Property)",
                    Parameters = new List<ParameterDef>
                    {
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        () => GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.TimeOfDay
                    ),
                    ResultValueType = typeof(DateTime)
                };

                // The name checked against this definition is the caller's funcName. The
                // FunctionDef itself carries only the descriptive Signature text.
                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Second from one required DateTime parameter named timeValue. The parameter's
            /// default value is null because it is Required. A call such as Second(x) has x's
            /// compiled func bound to timeValue, and that value becomes the only argument of the
            /// Func&lt;DateTime, int&gt; delegate.
            /// </summary>
            static CompiledFunc MakeFunc_Second(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The ParameterDef type, typeof(DateTime), must stay equal to the delegate's first
                // type argument. The values bound from this list are exactly what Implement passes
                // to that delegate.
                var funcDef = new FunctionDef
                {
                    Signature = "public static int Second(DateTime timeValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("timeValue", typeof(DateTime), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<DateTime, int>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.Second)
                    ),
                    ResultValueType = typeof(int)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Now as another zero-parameter property read. The lambda takes no input, so
            /// its result depends on nothing in the source row. The call's argument list is still
            /// passed through every step unchanged.
            /// </summary>
            static CompiledFunc MakeFunc_Now(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static DateTime Now (Property)",
                    Parameters = new List<ParameterDef>
                    {
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        () => GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.Now
                    ),
                    ResultValueType = typeof(DateTime)
                };

                // For a property-style function a successful match implies the call supplied no
                // arguments, because the single candidate declares none.
                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds MonthName with a required int named month and an optional bool named
            /// abbreviate, whose declared default is false. MonthName(m) supplies only month and
            /// leaves abbreviate to its declared default. MonthName(m, true) supplies both.
            /// </summary>
            static CompiledFunc MakeFunc_MonthName(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static string MonthName(int month, bool abbreviate = false)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("month", typeof(int), null, ParameterType.Required),
                        new ParameterDef("abbreviate", typeof(bool), false, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<int, bool, string>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.MonthName)
                    ),
                    ResultValueType = typeof(string)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Month from one required DateTime named dateValue and returns int. Month and
            /// Day name their parameter dateValue, while Second, Minute and Hour use timeValue. The
            /// name is part of each ParameterDef that binding receives.
            /// </summary>
            static CompiledFunc MakeFunc_Month(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static int Month(DateTime dateValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("dateValue", typeof(DateTime), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<DateTime, int>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.Month)
                    ),
                    ResultValueType = typeof(int)
                };

                // Matching gets the single Month definition, so any call that reaches the later
                // steps is treated as the one-argument form.
                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Minute with the same shape as Second and Hour: one required DateTime named
            /// timeValue and an int result. Only the DateAndTime member that the delegate targets
            /// differs.
            /// </summary>
            static CompiledFunc MakeFunc_Minute(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static int Minute(DateTime timeValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("timeValue", typeof(DateTime), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<DateTime, int>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.Minute)
                    ),
                    ResultValueType = typeof(int)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                // The delegate that Implement returns is built from the one bound timeValue.
                // Adding a parameter here would require matching changes to the ParameterDef list
                // and to the Func type arguments.
                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Hour with one required DateTime timeValue and an int result, in the same
            /// pattern as Minute and Second.
            /// </summary>
            static CompiledFunc MakeFunc_Hour(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static int Hour(DateTime timeValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("timeValue", typeof(DateTime), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<DateTime, int>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.Hour)
                    ),
                    ResultValueType = typeof(int)
                };

                // If this shape changes, the Signature text, the ParameterDef list, the Func type
                // arguments and ResultValueType all describe the same function and must be changed
                // together.
                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Day from one required DateTime named dateValue and returns int, mirroring
            /// Month.
            /// </summary>
            static CompiledFunc MakeFunc_Day(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static int Day(DateTime dateValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("dateValue", typeof(DateTime), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<DateTime, int>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.Day)
                    ),
                    ResultValueType = typeof(int)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                // The bound dateValue is the only input of the resulting delegate.
                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds DateValue, the only factory in this group whose sole parameter is a string.
            /// The required stringDate becomes the argument of a Func&lt;string, DateTime&gt;, and
            /// the result type is DateTime.
            /// </summary>
            static CompiledFunc MakeFunc_DateValue(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static DateTime DateValue(string stringDate)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("stringDate", typeof(string), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<string, DateTime>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.DateValue)
                    ),
                    ResultValueType = typeof(DateTime)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds DateString as a zero-parameter property read that yields a string. Like Now,
            /// Timer and TimeOfDay, it is wrapped in a lambda because a property cannot be passed
            /// as a method group.
            /// </summary>
            static CompiledFunc MakeFunc_DateString(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static string DateString (Property)",
                    Parameters = new List<ParameterDef>
                    {
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        () => GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.DateString
                    ),
                    ResultValueType = typeof(string)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds DateSerial from three required ints in the order year, month, day. A call
            /// DateSerial(y, m, d) binds y to year, m to month and d to day, and the Func&lt;int,
            /// int, int, DateTime&gt; receives them in that order. None of the three has a default.
            /// </summary>
            static CompiledFunc MakeFunc_DateSerial(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static DateTime DateSerial(int year, int month, int day)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("year", typeof(int), null, ParameterType.Required),
                        new ParameterDef("month", typeof(int), null, ParameterType.Required),
                        new ParameterDef("day", typeof(int), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<int, int, int, DateTime>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.DateSerial)
                    ),
                    ResultValueType = typeof(DateTime)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds DatePart with two required parameters, interval and dateValue, and two
            /// optional ones, firstDayOfWeekValue and firstWeekOfYearValue, whose declared defaults
            /// are Sunday and Jan1. DatePart(i, d) leaves both optional parameters to those
            /// defaults. DatePart(i, d, w) leaves only firstWeekOfYearValue to its default Jan1.
            /// </summary>
            static CompiledFunc MakeFunc_DatePart(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static int DatePart(DateInterval interval, DateTime dateValue, FirstDayOfWeek firstDayOfWeekValue = FirstDayOfWeek.Sunday, FirstWeekOfYear firstWeekOfYearValue = FirstWeekOfYear.Jan1)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("interval", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateInterval), null, ParameterType.Required),
                        new ParameterDef("dateValue", typeof(DateTime), null, ParameterType.Required),
                        new ParameterDef("firstDayOfWeekValue", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek), GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Sunday, ParameterType.Optional),
                        new ParameterDef("firstWeekOfYearValue", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear), GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear.Jan1, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<GrapeCity.Enterprise.Data.VisualBasicReplacement.DateInterval, DateTime, GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek, GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear, int>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.DatePart)
                    ),
                    ResultValueType = typeof(int)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds DateDiff with three required parameters (interval, date1, date2) and two
            /// optional ones whose declared defaults are Sunday and Jan1. The optional parameters
            /// are named dayOfWeek and weekOfYear here, not DatePart's longer names. The result is
            /// long, not int.
            /// </summary>
            static CompiledFunc MakeFunc_DateDiff(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static long DateDiff(DateInterval interval, DateTime date1, DateTime date2, FirstDayOfWeek dayOfWeek = FirstDayOfWeek.Sunday, FirstWeekOfYear weekOfYear = FirstWeekOfYear.Jan1)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("interval", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateInterval), null, ParameterType.Required),
                        new ParameterDef("date1", typeof(DateTime), null, ParameterType.Required),
                        new ParameterDef("date2", typeof(DateTime), null, ParameterType.Required),
                        new ParameterDef("dayOfWeek", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek), GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek.Sunday, ParameterType.Optional),
                        new ParameterDef("weekOfYear", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear), GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear.Jan1, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<GrapeCity.Enterprise.Data.VisualBasicReplacement.DateInterval, DateTime, DateTime, GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstDayOfWeek, GrapeCity.Enterprise.Data.VisualBasicReplacement.FirstWeekOfYear, long>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.DateDiff)
                    ),
                    ResultValueType = typeof(long)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds DateAdd with three required parameters: the interval, a double number and the
            /// DateTime to shift. Because number is declared as double, a call can pass a
            /// fractional amount through binding. No parameter is optional.
            /// </summary>
            static CompiledFunc MakeFunc_DateAdd(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static DateTime DateAdd(DateInterval interval, double number, DateTime dateValue)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("interval", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateInterval), null, ParameterType.Required),
                        new ParameterDef("number", typeof(double), null, ParameterType.Required),
                        new ParameterDef("dateValue", typeof(DateTime), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<GrapeCity.Enterprise.Data.VisualBasicReplacement.DateInterval, double, DateTime, DateTime>(GrapeCity.Enterprise.Data.VisualBasicReplacement.DateAndTime.DateAdd)
                    ),
                    ResultValueType = typeof(DateTime)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds SYD from four required doubles in the order Cost, Salvage, Life, Period. The
            /// Func has five double type arguments: the four inputs in that order and then the
            /// result.
            /// </summary>
            static CompiledFunc MakeFunc_SYD(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static double SYD(double Cost, double Salvage, double Life, double Period)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("Cost", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Salvage", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Life", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Period", typeof(double), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<double, double, double, double, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.SYD)
                    ),
                    ResultValueType = typeof(double)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                // With no optional parameters, the bound list always holds four entries when the
                // call matches, one per ParameterDef.
                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds SLN from three required doubles, Cost, Salvage and Life, in the same order
            /// they take in SYD but without Period. The result is double.
            /// </summary>
            static CompiledFunc MakeFunc_SLN(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static double SLN(double Cost, double Salvage, double Life)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("Cost", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Salvage", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Life", typeof(double), null, ParameterType.Required),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<double, double, double, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.SLN)
                    ),
                    ResultValueType = typeof(double)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                // The delegate receives the three bound values in the order Cost, Salvage, Life.
                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Rate with three required doubles (NPer, Pmt, PV) and three optional
            /// parameters with declared defaults: FV 0.0, Due 0 and Guess 0.1. Rate(n, p, v) leaves
            /// all three optional parameters to their defaults. Rate(n, p, v, f) supplies FV and
            /// leaves Due and Guess to theirs.
            /// </summary>
            static CompiledFunc MakeFunc_Rate(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static double Rate(double NPer, double Pmt, double PV, double FV = 0.0, DueDate Due = 0, double Guess = 0.1)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("NPer", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Pmt", typeof(double), null, ParameterType.Required),
                        new ParameterDef("PV", typeof(double), null, ParameterType.Required),
                        new ParameterDef("FV", typeof(double), 0.0, ParameterType.Optional),
                        new ParameterDef("Due", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate), 0, ParameterType.Optional),
                        new ParameterDef("Guess", typeof(double), 0.1, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<double, double, double, double, GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate, double, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.Rate)
                    ),
                    ResultValueType = typeof(double)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds PV with three required doubles (Rate, NPer, Pmt) and two optional parameters,
            /// FV with declared default 0.0 and Due with declared default 0. PV(r, n, p) leaves
            /// both optional parameters to their defaults.
            /// </summary>
            static CompiledFunc MakeFunc_PV(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static double PV(double Rate, double NPer, double Pmt, double FV = 0.0, DueDate Due = 0)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("Rate", typeof(double), null, ParameterType.Required),
                        new ParameterDef("NPer", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Pmt", typeof(double), null, ParameterType.Required),
                        new ParameterDef("FV", typeof(double), 0.0, ParameterType.Optional),
                        new ParameterDef("Due", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate), 0, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<double, double, double, double, GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.PV)
                    ),
                    ResultValueType = typeof(double)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds PPmt with four required doubles (Rate, Per, NPer, PV) and the same two
            /// optional parameters as PV, FV and Due. A call needs four to six arguments. With five
            /// arguments, only Due is left to its declared default.
            /// </summary>
            static CompiledFunc MakeFunc_PPmt(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static double PPmt(double Rate, double Per, double NPer, double PV, double FV = 0.0, DueDate Due = 0)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("Rate", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Per", typeof(double), null, ParameterType.Required),
                        new ParameterDef("NPer", typeof(double), null, ParameterType.Required),
                        new ParameterDef("PV", typeof(double), null, ParameterType.Required),
                        new ParameterDef("FV", typeof(double), 0.0, ParameterType.Optional),
                        new ParameterDef("Due", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate), 0, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<double, double, double, double, double, GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.PPmt)
                    ),
                    ResultValueType = typeof(double)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }

            /// <summary>
            /// Builds Pmt with three required doubles followed by the optional FV, declared default
            /// 0.0, and Due, declared default 0. The delegate has five inputs, one per ParameterDef
            /// in list order, plus the double result.
            /// </summary>
            static CompiledFunc MakeFunc_Pmt(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var funcDef = new FunctionDef
                {
                    Signature = "public static double Pmt(double Rate, double NPer, double PV, double FV = 0.0, DueDate Due = 0)",
                    Parameters = new List<ParameterDef>
                    {
                        new ParameterDef("Rate", typeof(double), null, ParameterType.Required),
                        new ParameterDef("Pmt", typeof(double), null, ParameterType.Required),
                        new ParameterDef("PV", typeof(double), null, ParameterType.Required),
                        new ParameterDef("FV", typeof(double), 0.0, ParameterType.Optional),
                        new ParameterDef("Due", typeof(GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate), 0, ParameterType.Optional),
                    },
                    Implement = ExpressionCompilationHelper.Signature(
                        new Func<double, double, double, double, GrapeCity.Enterprise.Data.VisualBasicReplacement.DueDate, double>(GrapeCity.Enterprise.Data.VisualBasicReplacement.Financial.Pmt)
                    ),
                    ResultValueType = typeof(double)
                };

                var matchedFuncDef = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs,
                    new[] {funcDef});

                var paras = ExpressionCompilationHelper.BindParameters(matchedFuncDef.Parameters, innerCompiledFuncs,
                    true);

                var binaryFunc = matchedFuncDef.Implement(paras);

                // As in every factory here, the argument funcs go to BuildResultFunc as well as to
                // matching and binding, so the same list serves all three helper calls.
                return ExpressionCompilationHelper.BuildResultFunc(
                    matchedFuncDef, binaryFunc, innerCompiledFuncs, inputType
                );
            }
        }
    }
}
