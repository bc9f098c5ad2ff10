/*
 * Builds compiled evaluators for a set of string helper functions and for function calls written
 * in Visual Basic style inside query expressions. Every maker here follows the same four steps: it
 * declares one or more FunctionDef candidates, asks ExpressionCompilationHelper.MatchSignature to
 * pick the one that fits the compiled arguments, binds those arguments to the chosen definition's
 * Parameters, then passes the bound functions through Implement and BuildResultFunc. The VB
 * context's MakeFunc first compiles every argument recursively through a new ExecuteContext. It
 * then works out a single input type from those arguments and dispatches on the upper-cased
 * function name to one of the MakeFunc_ makers, throwing GcException for names it does not know.
 * Both nested context classes are partial and derive from ExecuteContextBase, so their remaining
 * makers sit beside them in the same class.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.VisualBasicReplacement;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal sealed partial class ExecuteContext<TSourceRow> : ExecuteContextBase<TSourceRow>
    {
        #region Inner Class

        /// <summary>
        /// 字符串函数执行上下文
        /// </summary>
        private partial class ExecuteStringFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Offers two IndexOf overloads, one with a start index and one without, and hands both
            /// to MatchSignature, which returns the candidate that fits the compiled argument list.
            /// Both overloads call FunctionHelper.IndexOf, so each form returns the same kind of
            /// int result.
            /// </summary>
            private CompiledFunc MakeStringIndexOfFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The entries in Parameters appear in the same order and with the same types as
                // the generic arguments of Signature<string, string, int> and the lambda's
                // parameters. Signature holds only descriptive text.
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static int IndexOf(string value, string search)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("search", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, int>((string str, string search) =>
                    {
                        // The two-argument form fixes the start at 0, so IndexOf(s, t) gives the
                        // same result as IndexOf(s, t, 0).
                        return FunctionHelper.IndexOf(str, search, 0);
                    }),
                    ResultValueType = typeof(int)
                };

                // Three-argument overload; startIndex is required here, so this candidate only
                // differs from the first by that extra int.
                var functionDef_2 = new FunctionDef()
                {
                    Signature = $"public static int IndexOf(string value, string search, int startIndex)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required),
                        new ParameterDef("search", typeof(string), null, ParameterType.Required),
                        new ParameterDef("startIndex", typeof(int), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string, int, int>((string str, string search, int startIndex) =>
                    {
                        // startIndex is passed through as given; how out-of-range values behave is
                        // decided by FunctionHelper.IndexOf.
                        return FunctionHelper.IndexOf(str, search, startIndex);
                    }),
                    ResultValueType = typeof(int)
                };

                // fd is one of the candidate definitions passed in. From here on, its Parameters
                // list, not the caller's argument list, drives binding and result building.
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1, functionDef_2);
                // Pairs each compiled argument with the matched definition's parameters; the
                // resulting list is what Implement consumes next, so this call must come before
                // fd.Implement.
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                // Implement wraps the lambda above so it runs over the bound argument functions
                // rather than over fixed values.
                var localFunc = fd.Implement(bindFuncs);
                // The inputType computed by the caller (Constant, DataRow or DataScope) is applied
                // here, so the maker itself never inspects its arguments' kinds.
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Format has a single candidate whose value parameter is typed object, so an argument
            /// of any type can be paired with it, while format must be a string.
            /// </summary>
            private CompiledFunc MakeStringFormatFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static string Format(object value, string format)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("value", typeof(object), null, ParameterType.Required),
                        new ParameterDef("format", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<object, string, string>((object obj, string format) =>
                    {
                        // Formatting is delegated entirely to FunctionHelper.Format.
                        return FunctionHelper.Format(obj, format);
                    }),
                    ResultValueType = typeof(string)
                };
                // With only one candidate supplied, a successful match can only yield
                // functionDef_1.
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Concat takes a variable number of arguments gathered into one string[] parameter.
            /// </summary>
            private CompiledFunc MakeStringConcatFunc(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // This is the only definition in the file that uses ParameterType.Params and sets
                // a null-value strategy with ConfigNullValueStrategy(true, false). That setting
                // applies to the items parameter alone.
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static string Concat(params string[] items)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("items", typeof(string[]), null, ParameterType.Params)
                            .ConfigNullValueStrategy(true, false)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string[], string>(FunctionHelper.Concat),
                    ResultValueType = typeof(string)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Converts a duration string to TimeSpan's default text form, trying two parsers in
            /// turn and falling back to the input itself.
            /// </summary>
            private CompiledFunc MakeStringToTimeSpanString(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The single parameter is a string, so the conversion always works on text, never
                // on a TimeSpan value.
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static string ToTimeSpanString(string value)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("value", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, string>((s) =>
                    {
                        // XmlConvert.ToTimeSpan reads XML Schema duration text, so "PT1H30M"
                        // becomes a TimeSpan of 1 hour 30 minutes, and ts.ToString() returns
                        // "01:30:00".
                        try
                        {
                            var ts = System.Xml.XmlConvert.ToTimeSpan(s);
                            return ts.ToString();
                        }
                        catch
                        {
                            // The bare catch catches every exception from the first parser. Text
                            // such as "1:30:00", which XmlConvert rejects, is then read by
                            // TimeSpan.TryParse and also gives "01:30:00". Text neither parser
                            // accepts, such as "abc", is returned unchanged rather than raising an
                            // error.
                            return System.TimeSpan.TryParse(s, out var ts1) ? ts1.ToString() : s;
                        }
                    }),
                    ResultValueType = typeof(string)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }
        }

        /// <summary>
        /// VB函数执行上下文
        /// </summary>
        private partial class ExecuteVBFunctionContext : ExecuteContextBase<TSourceRow>
        {
            /// <summary>
            /// Only forwards the shared data context and the expression to the base; all work
            /// happens in MakeFunc.
            /// </summary>
            public ExecuteVBFunctionContext(ExecuteDataContext<TSourceRow> dataContext, IExpression expression)
                : base(dataContext, expression)
            {

            }

            /// <summary>
            /// Compiles one VB-style function call. It compiles the arguments first, classifies
            /// them into one input type, then selects a maker by name.
            /// </summary>
            public override CompiledFunc MakeFunc()
            {
                // The ! only silences the nullable warning. If the expression is not a
                // FunctionExpression, the as cast yields null and the SubExpressions access below
                // throws.
                var expression = (this.Expression as FunctionExpression)!;

                //在生成运行时的VB函数时，仅仅构建各个参数的调用即可。
                //运行时函数库中，会预先编译好每个函数的逻辑。
                var innerCompiledFuncs = expression.SubExpressions.Select(f =>
                {
                    // Each argument gets its own ExecuteContext over the same DataContext, so
                    // nested calls compile depth-first, and the list keeps the arguments in their
                    // written order.
                    var ctx = new ExecuteContext<TSourceRow>(this.DataContext, f);
                    return ctx.MakeFunc();
                }).ToList();

                // funcName keeps its original casing; only the switch uses an upper-cased copy, so
                // makers and the error below see the name as written.
                var funcName = expression.FunctionName;

                // Decided once here and passed to every maker, which hands it on to
                // BuildResultFunc.
                CompiledFunctionInputType inputType;

                //如果函数的参数中，有一个是DataScope，则函数包含了聚合逻辑，返回值是聚合逻辑
                if (innerCompiledFuncs.Any(f => f.FunctionInputType == CompiledFunctionInputType.DataScope))
                {
                    // DataScope takes priority over everything else. For arguments (Constant,
                    // DataScope) the call is treated as aggregating and gets DataScope.
                    inputType = CompiledFunctionInputType.DataScope;
                }
                //如果函数参数中，如果都是常量，则计算后返回值类型是常量
                else if (innerCompiledFuncs.All(f => f.FunctionInputType == CompiledFunctionInputType.Constant))
                {
                    // All returns true on an empty list, so calls with no arguments, such as NOW,
                    // TODAY, TIMER or TIMESTRING, are classed as Constant.
                    inputType = CompiledFunctionInputType.Constant;
                }
                else //否则都用最普通的DataRow类型，表示为针对行进行计算
                {
                    // Any mix without DataScope lands here. For example, (Constant, DataRow) gives
                    // DataRow, so the call is computed per row.
                    inputType = CompiledFunctionInputType.DataRow;
                }

                // Upper-casing with the invariant culture makes the names case-insensitive:
                // "Year", "year" and "YEAR" all reach MakeFunc_Year.
                switch (funcName.ToUpperInvariant())
                {
                    #region 转换VB函数

                    //https://docs.microsoft.com/zh-cn/dotnet/visual-basic/misc/check-1-visual-basic

                    case "CBOOL":
                        // Type-conversion functions; each case only forwards the compiled
                        // arguments, the name and the input type, and returns the maker's result
                        // directly.
                        return MakeFunc_CBool(innerCompiledFuncs, funcName, inputType);
                    case "CBYTE":
                        return MakeFunc_CByte(innerCompiledFuncs, funcName, inputType);
                    case "CCHAR":
                        return MakeFunc_CChar(innerCompiledFuncs, funcName, inputType);
                    case "CDATE":
                        return MakeFunc_CDate(innerCompiledFuncs, funcName, inputType);
                    case "CDBL":
                        return MakeFunc_CDbl(innerCompiledFuncs, funcName, inputType);
                    case "CDEC":
                        return MakeFunc_CDec(innerCompiledFuncs, funcName, inputType);
                    case "CINT":
                        return MakeFunc_CInt(innerCompiledFuncs, funcName, inputType);
                    case "CLNG":
                        return MakeFunc_CLng(innerCompiledFuncs, funcName, inputType);
                    case "COBJ":
                        return MakeFunc_CObj(innerCompiledFuncs, funcName, inputType);
                    case "CSHORT":
                        return MakeFunc_CShort(innerCompiledFuncs, funcName, inputType);
                    case "CSNG":
                        return MakeFunc_CSng(innerCompiledFuncs, funcName, inputType);
                    case "CSTR":
                        return MakeFunc_CStr(innerCompiledFuncs, funcName, inputType);
                    case "FIX":
                        return MakeFunc_Fix(innerCompiledFuncs, funcName, inputType);
                    case "HEX":
                        return MakeFunc_Hex(innerCompiledFuncs, funcName, inputType);
                    case "INT":
                        return MakeFunc_Int(innerCompiledFuncs, funcName, inputType);
                    case "OCT":
                        return MakeFunc_Oct(innerCompiledFuncs, funcName, inputType);
                    case "STR":
                        return MakeFunc_Str(innerCompiledFuncs, funcName, inputType);
                    case "VAL":
                        return MakeFunc_Val(innerCompiledFuncs, funcName, inputType);

                    #endregion 转换VB函数

                    #region 字符串VB函数

                    // String functions, including the three STRLIKE variants, which are dispatched
                    // like any other name.
                    case "ASC":
                        return MakeFunc_Asc(innerCompiledFuncs, funcName, inputType);
                    case "ASCW":
                        return MakeFunc_AscW(innerCompiledFuncs, funcName, inputType);
                    case "CHR":
                        return MakeFunc_Chr(innerCompiledFuncs, funcName, inputType);
                    case "CHRW":
                        return MakeFunc_ChrW(innerCompiledFuncs, funcName, inputType);
                    case "FILTER":
                        return MakeFunc_Filter(innerCompiledFuncs, funcName, inputType);
                    case "FORMAT":
                        return MakeFunc_Format(innerCompiledFuncs, funcName, inputType);
                    case "FORMATCURRENCY":
                        return MakeFunc_FormatCurrency(innerCompiledFuncs, funcName, inputType);
                    case "FORMATDATETIME":
                        return MakeFunc_FormatDateTime(innerCompiledFuncs, funcName, inputType);
                    case "FORMATNUMBER":
                        return MakeFunc_FormatNumber(innerCompiledFuncs, funcName, inputType);
                    case "FORMATPERCENT":
                        return MakeFunc_FormatPercent(innerCompiledFuncs, funcName, inputType);
                    case "GETCHAR":
                        return MakeFunc_GetChar(innerCompiledFuncs, funcName, inputType);
                    case "INSTR":
                        return MakeFunc_InStr(innerCompiledFuncs, funcName, inputType);
                    case "INSTRREV":
                        return MakeFunc_InStrRev(innerCompiledFuncs, funcName, inputType);
                    case "JOIN":
                        return MakeFunc_Join(innerCompiledFuncs, funcName, inputType);
                    case "LCASE":
                        return MakeFunc_LCase(innerCompiledFuncs, funcName, inputType);
                    case "LEFT":
                        return MakeFunc_Left(innerCompiledFuncs, funcName, inputType);
                    case "LEN":
                        return MakeFunc_Len(innerCompiledFuncs, funcName, inputType);
                    case "LSET":
                        return MakeFunc_LSet(innerCompiledFuncs, funcName, inputType);
                    case "LTRIM":
                        return MakeFunc_LTrim(innerCompiledFuncs, funcName, inputType);
                    case "MID":
                        return MakeFunc_Mid(innerCompiledFuncs, funcName, inputType);
                    case "REPLACE":
                        return MakeFunc_Replace(innerCompiledFuncs, funcName, inputType);
                    case "RIGHT":
                        return MakeFunc_Right(innerCompiledFuncs, funcName, inputType);
                    case "RSET":
                        return MakeFunc_RSet(innerCompiledFuncs, funcName, inputType);
                    case "RTRIM":
                        return MakeFunc_RTrim(innerCompiledFuncs, funcName, inputType);
                    case "SPACE":
                        return MakeFunc_Space(innerCompiledFuncs, funcName, inputType);
                    case "SPLIT":
                        return MakeFunc_Split(innerCompiledFuncs, funcName, inputType);
                    case "STRCOMP":
                        return MakeFunc_StrComp(innerCompiledFuncs, funcName, inputType);
                    case "STRDUP":
                        return MakeFunc_StrDup(innerCompiledFuncs, funcName, inputType);
                    case "STRREVERSE":
                        return MakeFunc_StrReverse(innerCompiledFuncs, funcName, inputType);
                    case "TRIM":
                        return MakeFunc_Trim(innerCompiledFuncs, funcName, inputType);
                    case "UCASE":
                        return MakeFunc_UCase(innerCompiledFuncs, funcName, inputType);
                    case "STRLIKE":
                        return MakeFunc_StrLike(innerCompiledFuncs, funcName, inputType);
                    case "STRLIKEBINARY":
                        return MakeFunc_StrLikeBinary(innerCompiledFuncs, funcName, inputType);
                    case "STRLIKETEXT":
                        return MakeFunc_StrLikeText(innerCompiledFuncs, funcName, inputType);

                    #endregion 字符串VB函数

                    #region 日期VB函数

                    // Date and time functions; several of them, such as NOW, TODAY, TIMER and
                    // TIMESTRING, take no arguments and are therefore classed as Constant above.
                    case "DATEADD":
                        return MakeFunc_DateAdd(innerCompiledFuncs, funcName, inputType);
                    case "DATEDIFF":
                        return MakeFunc_DateDiff(innerCompiledFuncs, funcName, inputType);
                    case "DATEPART":
                        return MakeFunc_DatePart(innerCompiledFuncs, funcName, inputType);
                    case "DATESERIAL":
                        return MakeFunc_DateSerial(innerCompiledFuncs, funcName, inputType);
                    case "DATESTRING":
                        return MakeFunc_DateString(innerCompiledFuncs, funcName, inputType);
                    case "DATEVALUE":
                        return MakeFunc_DateValue(innerCompiledFuncs, funcName, inputType);
                    case "DAY":
                        return MakeFunc_Day(innerCompiledFuncs, funcName, inputType);
                    case "HOUR":
                        return MakeFunc_Hour(innerCompiledFuncs, funcName, inputType);
                    case "MINUTE":
                        return MakeFunc_Minute(innerCompiledFuncs, funcName, inputType);
                    case "MONTH":
                        return MakeFunc_Month(innerCompiledFuncs, funcName, inputType);
                    case "MONTHNAME":
                        return MakeFunc_MonthName(innerCompiledFuncs, funcName, inputType);
                    case "NOW":
                        return MakeFunc_Now(innerCompiledFuncs, funcName, inputType);
                    case "SECOND":
                        return MakeFunc_Second(innerCompiledFuncs, funcName, inputType);
                    case "TIMEOFDAY":
                        return MakeFunc_TimeOfDay(innerCompiledFuncs, funcName, inputType);
                    case "TIMER":
                        return MakeFunc_Timer(innerCompiledFuncs, funcName, inputType);
                    case "TIMESERIAL":
                        return MakeFunc_TimeSerial(innerCompiledFuncs, funcName, inputType);
                    case "TIMESTRING":
                        return MakeFunc_TimeString(innerCompiledFuncs, funcName, inputType);
                    case "TIMEVALUE":
                        return MakeFunc_TimeValue(innerCompiledFuncs, funcName, inputType);
                    case "TODAY":
                        return MakeFunc_Today(innerCompiledFuncs, funcName, inputType);
                    case "WEEKDAY":
                        return MakeFunc_Weekday(innerCompiledFuncs, funcName, inputType);
                    case "WEEKDAYNAME":
                        return MakeFunc_WeekdayName(innerCompiledFuncs, funcName, inputType);
                    case "YEAR":
                        return MakeFunc_Year(innerCompiledFuncs, funcName, inputType);

                    #endregion 日期VB函数

                    #region 数学VB函数

                    // RND is the only math function reachable from this switch.
                    case "RND":
                        return MakeFunc_Rnd(innerCompiledFuncs, funcName, inputType);

                    #endregion 数学VB函数

                    #region 决策VB函数

                    // Decision functions CHOOSE, IIF and SWITCH are compiled like the others:
                    // their arguments were all compiled beforehand in the Select above.
                    case "CHOOSE":
                        return MakeFunc_Choose(innerCompiledFuncs, funcName, inputType);
                    case "IIF":
                        return MakeFunc_IIf(innerCompiledFuncs, funcName, inputType);
                    case "SWITCH":
                        return MakeFunc_Switch(innerCompiledFuncs, funcName, inputType);

                    #endregion 决策VB函数

                    #region 检查VB函数

                    // Inspection functions, including PARTITION, which is grouped here rather than
                    // with the math functions.
                    case "PARTITION":
                        return MakeFunc_Partition(innerCompiledFuncs, funcName, inputType);
                    case "ISARRAY":
                        return MakeFunc_IsArray(innerCompiledFuncs, funcName, inputType);
                    case "ISDATE":
                        return MakeFunc_IsDate(innerCompiledFuncs, funcName, inputType);
                    case "ISNOTHING":
                        return MakeFunc_IsNothing(innerCompiledFuncs, funcName, inputType);
                    case "ISNUMERIC":
                        return MakeFunc_IsNumeric(innerCompiledFuncs, funcName, inputType);
                    case "ISERROR":
                        return MakeFunc_IsError(innerCompiledFuncs, funcName, inputType);
                    case "ISDBNULL":
                        return MakeFunc_IsDBNull(innerCompiledFuncs, funcName, inputType);

                    #endregion 检查VB函数

                    #region 财务VB函数

                    // Financial functions; as with every case, any argument-count or type mismatch
                    // is left to the maker's MatchSignature call.
                    case "DDB":
                        return MakeFunc_DDB(innerCompiledFuncs, funcName, inputType);
                    case "FV":
                        return MakeFunc_FV(innerCompiledFuncs, funcName, inputType);
                    case "IPMT":
                        return MakeFunc_IPmt(innerCompiledFuncs, funcName, inputType);
                    case "NPER":
                        return MakeFunc_NPer(innerCompiledFuncs, funcName, inputType);
                    case "PMT":
                        return MakeFunc_Pmt(innerCompiledFuncs, funcName, inputType);
                    case "PPMT":
                        return MakeFunc_PPmt(innerCompiledFuncs, funcName, inputType);
                    case "PV":
                        return MakeFunc_PV(innerCompiledFuncs, funcName, inputType);
                    case "RATE":
                        return MakeFunc_Rate(innerCompiledFuncs, funcName, inputType);
                    case "SLN":
                        return MakeFunc_SLN(innerCompiledFuncs, funcName, inputType);
                    case "SYD":
                        return MakeFunc_SYD(innerCompiledFuncs, funcName, inputType);

                        #endregion 财务VB函数
                }

                // Reached only when no case matched. The error carries the function name in its
                // original casing under the "FunctionName" key.
                throw new GcException(GcErrorCode.SqlParse_UnSupportFunc)
                    .AddInfo("FunctionName", funcName);
            }

            /// <summary>
            /// Static, like the other MakeFunc_ makers in this class, so it uses no instance state;
            /// it maps one DateTime argument straight onto DateAndTime.Year.
            /// </summary>
            private static CompiledFunc MakeFunc_Year(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                // The date argument is declared as DateTime and the result as int, matching
                // Signature<DateTime, int>.
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static int Year(DateTime dateValue)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("dateValue", typeof(DateTime), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<DateTime, int>(DateAndTime.Year),
                    ResultValueType = typeof(int)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// The weekday argument is required, while abbreviate and firstDayOfWeekValue are
            /// Optional. Their ParameterDef defaults, false and FirstDayOfWeek.System, are the same
            /// values written in the Signature text.
            /// </summary>
            private static CompiledFunc MakeFunc_WeekdayName(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static string WeekdayName(int weekday, bool abbreviate = false, FirstDayOfWeek firstDayOfWeekValue = FirstDayOfWeek.System)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("weekday", typeof(int), null, ParameterType.Required),
                        new ParameterDef("abbreviate", typeof(bool), false, ParameterType.Optional),
                        new ParameterDef("firstDayOfWeekValue", typeof(FirstDayOfWeek), FirstDayOfWeek.System, ParameterType.Optional)
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, bool, FirstDayOfWeek, string>(DateAndTime.WeekdayName),
                    ResultValueType = typeof(string)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// The optional dayOfWeek default here is FirstDayOfWeek.Sunday, which differs from
            /// WeekdayName's FirstDayOfWeek.System default, so the two functions do not share a
            /// default first day.
            /// </summary>
            private static CompiledFunc MakeFunc_Weekday(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static int Weekday(DateTime dateValue, FirstDayOfWeek dayOfWeek = FirstDayOfWeek.Sunday)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("dateValue", typeof(DateTime), null, ParameterType.Required),
                        new ParameterDef("dayOfWeek", typeof(FirstDayOfWeek), FirstDayOfWeek.Sunday, ParameterType.Optional)
                    },
                    Implement = ExpressionCompilationHelper.Signature<DateTime, FirstDayOfWeek, int>(DateAndTime.Weekday),
                    ResultValueType = typeof(int)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Declares an empty Parameters list. Since MakeFunc classes an argument-less call as
            /// Constant, TODAY reaches BuildResultFunc with that input type.
            /// </summary>
            private static CompiledFunc MakeFunc_Today(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static DateTime Today (Property)",
                    Parameters = new List<ParameterDef>(),
                    Implement = ExpressionCompilationHelper.Signature<DateTime>(() =>
                    {
                        // DateAndTime.Today is read inside the lambda, so it is evaluated whenever
                        // the built function runs, not when this definition is created.
                        return DateAndTime.Today;
                    }),
                    ResultValueType = typeof(DateTime)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Takes one required string and returns DateTime; parsing rules are those of
            /// DateAndTime.TimeValue.
            /// </summary>
            private static CompiledFunc MakeFunc_TimeValue(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static DateTime TimeValue(string stringTime)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("stringTime", typeof(string), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<string, DateTime>(DateAndTime.TimeValue),
                    ResultValueType = typeof(DateTime)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// Like TODAY, a property-style function with no parameters, whose value is read inside
            /// the lambda each time it runs.
            /// </summary>
            private static CompiledFunc MakeFunc_TimeString(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static string TimeString (Property)",
                    Parameters = new List<ParameterDef>(),
                    Implement = ExpressionCompilationHelper.Signature<string>(() =>
                    {
                        return DateAndTime.TimeString;
                    }),
                    ResultValueType = typeof(string)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }

            /// <summary>
            /// All three parts are required ints, bound in the order hour, minute, second to
            /// DateAndTime.TimeSerial, so TimeSerial(1, 2, 3) passes 1, 2 and 3 in that order.
            /// </summary>
            private static CompiledFunc MakeFunc_TimeSerial(List<CompiledFunc> innerCompiledFuncs, string funcName, CompiledFunctionInputType inputType)
            {
                var functionDef_1 = new FunctionDef()
                {
                    Signature = $"public static DateTime TimeSerial(int hour, int minute, int second)",
                    Parameters = new List<ParameterDef>()
                    {
                        new ParameterDef("hour", typeof(int), null, ParameterType.Required),
                        new ParameterDef("minute", typeof(int), null, ParameterType.Required),
                        new ParameterDef("second", typeof(int), null, ParameterType.Required)
                    },
                    Implement = ExpressionCompilationHelper.Signature<int, int, int, DateTime>(DateAndTime.TimeSerial),
                    ResultValueType = typeof(DateTime)
                };
                var fd = ExpressionCompilationHelper.MatchSignature(funcName, innerCompiledFuncs, functionDef_1);
                var bindFuncs = ExpressionCompilationHelper.BindParameters(fd.Parameters, innerCompiledFuncs, true);
                var localFunc = fd.Implement(bindFuncs);
                return ExpressionCompilationHelper.BuildResultFunc(fd, localFunc, innerCompiledFuncs, inputType);
            }
        }

        #endregion Inner Class
    }
}
